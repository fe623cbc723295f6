/*
 * An untyped ArrayList that collects ColumnSetupNativeRecord rows in the order
 * ColumnList.GetNativeCollection adds them, column by column and then row by row. Disposing it
 * does not dispose the records it holds.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Valraria.Data
{
	[Serializable]
	[DefaultMember("Item")]
	public class ColumnSetupNativeRecordList : ArrayList, IDisposable
	{
		public ColumnSetupNativeRecordList()
		{
		}

		private void ReleaseManagedResources()
		{
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseManagedResources();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
