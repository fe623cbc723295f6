/*
 * Holds one row of a column setup for the native layer: its setup, column and row numbers, width,
 * field type and identifier, header text (kept in FieldPrefix) and style bits. The constructor
 * leaves no string null.
 */
using Valraria.Utilities;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
	[Serializable]
	public class ColumnSetupNativeRecord : IDisposable
	{
		public int SetupId;
		/// <summary>
		/// AddNativeRecord stores the field's prefix number here, for example 12 for code Ca12, or
		/// -999 when that number fails to parse.
		/// </summary>
		public int TypeId;
		public int ColumnId;
		public int RowId;
		public int ColumnWidth;
		public int FieldType;
		public string FieldId;
		public string FieldPrefix;
		public int StyleId;

		public ColumnSetupNativeRecord()
		{
			SetupId = 0;
			TypeId = 0;
			ColumnId = 0;
			RowId = 0;
			ColumnWidth = 0;
			FieldType = 0;
			FieldId = "";
			FieldPrefix = "";
			StyleId = 0;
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
