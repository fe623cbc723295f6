/*
 * Holds one settings row as public fields that the constructor sets to zero or an empty string.
 * Dispose releases nothing itself; it calls the empty virtual Dispose(bool), which subclasses can
 * override.
 */
using System;
using System.Data.SqlClient;

namespace Valraria.Data
{
    /// <summary>
    /// A data object representing a row in the mobile_sync_setting table.
    /// </summary>
    public class MobileSyncSettingNativeRecord : IDisposable
    {
		public int Record_Id;
		public int Personal;
		public int Enabled;
		public int RecurType;
		public int RecurDataInt;
		public string RecurDataDate;
		public string MaxUserId;
		public string ExtType;
		public string ExtDbUserId;
		public string ExtDbPassword;
		public string SyncTable;
		public string SyncCriteria;
		public string SyncCriteriaExt;
		public string MaxExtraInfo;
		public string ExtExtraInfo;

		public MobileSyncSettingNativeRecord()
		{
			Record_Id = 0;
			Personal = 0;
			Enabled = 0;
			RecurType = 0;
			RecurDataInt = 0;
			// The string fields start as empty strings rather than null, so a new record can be
			// read without null checks.
			RecurDataDate = "";
			MaxUserId = "";
			ExtType = "";
			ExtDbUserId = "";
			ExtDbPassword = "";
			SyncTable = "";
			SyncCriteria = "";
			SyncCriteriaExt = "";
			MaxExtraInfo = "";
			ExtExtraInfo = "";
		}

		
		/// <summary>
		/// This is empty here. Dispose() calls it with true, so an override is where a subclass
		/// would release its own resources.
		/// </summary>
		protected virtual void Dispose(bool dispose)
		{
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		public void Dispose()
		{
			// SuppressFinalize skips finalization after disposal. The class declares no finalizer.
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
    }
}
