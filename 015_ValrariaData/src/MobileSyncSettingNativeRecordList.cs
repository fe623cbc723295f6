using System;
using System.Data.SqlClient;

namespace Valraria.Data
{
    /// <summary>
    /// A data object representing a collection of data objects. The
    /// is a collection of MobileSyncSettingNativeRecord objects.
    /// </summary>
    public class MobileSyncSettingNativeRecordList : System.Collections.ArrayList, IDisposable
    {
		
		/// <summary>
		/// Does not dispose the records in the list; each record must be disposed by its owner.
		/// </summary>
		protected virtual void Dispose(bool dispose)
		{
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		public void Dispose()
		{
			// Disposing leaves the list and its items in place.
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
    }
}
