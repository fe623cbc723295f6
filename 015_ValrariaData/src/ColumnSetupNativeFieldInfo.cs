/*
 * Holds one field's description: its identifier, type code, display name, merge field and icon
 * number, all set once by the constructor. ColumnList.GetColSetupFieldInfo reads FieldId and
 * FieldType from the instances stored in its prefix lookup table.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
	[Serializable]
	public class ColumnSetupNativeFieldInfo : IDisposable
	{
		public int FieldType;
		public string FieldId;
		public string FriendlyName;
		public string MergeField;
		public int TypeIcon;

		public ColumnSetupNativeFieldInfo(string sFieldId, string sFriendlyName,
			string sMergeField, int iFieldType, int iTypeIcon)
		{
			FieldType = iFieldType;
			FieldId = sFieldId;
			FriendlyName = sFriendlyName;
			MergeField = sMergeField;
			TypeIcon = iTypeIcon;
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
