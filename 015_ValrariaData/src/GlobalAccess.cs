/*
 * Wraps one configuration-store COM object and reads from it the address books, seat limits, web
 * service credentials, module versions and subscription state. The constructor creates the object
 * in m_MaConfig, every read, write and delete goes through it, and Dispose releases it. Reads pass
 * through GetMaConfigString, which turns a missed lookup into an empty string and most COM
 * failures into MxMaConfigConnectionException. ReadAddressBookList walks the workspace list and
 * builds one AddressBook per configured SQL Server entry.
 */
using System;
using System.Runtime.InteropServices;
namespace Valraria.Data
{
	public class GlobalAccess : IDisposable
	{
		private MaConfigLib.IMaConfig m_MaConfig;
		/// <summary>
		/// Copied onto each AddressBook that ReadAddressBookList creates, before its field labels
		/// are set.
		/// </summary>
		public bool PopulateFieldLabels;

		/// <summary>
		/// Splits on dots and skips empty parts without counting them. The first four numeric parts
		/// become major, minor, priorities and build; a part that fails to parse counts as 0 and
		/// any later parts are ignored. For example, "10.2..5.7" gives 10, 2, 5 and 7.
		/// </summary>
		static private void ParseVersionString(string sVersion, ref int iMajorVersion, ref int iMinorVersion, ref int iBuildNumber, ref int iPriorities)
		{
			iMajorVersion  = 0;
			iMinorVersion = 0;
			iPriorities = 0;
			iBuildNumber = 0;
			int iPart = 0;
			foreach(var sPart in sVersion.Split(".".ToCharArray()))
			{
				if (0 == sPart.ToString().Length)
				{
					continue;
				}
				int iValue = 0;
				try
				{
					iValue = System.Int32.Parse(sPart.ToString());
				}
				catch (System.Exception)
				{
					iValue = 0;
				}
				switch (iPart)
				{
					case 0: 
					{
						iMajorVersion = iValue;
						break;
					}
					case 1: 
					{
						iMinorVersion = iValue;
						break;
					}
					case 2: 
					{
						iPriorities = iValue;
						break;
					}
					case 3: 
					{
						iBuildNumber = iValue;
						break;
					}
				}
				iPart++;
			}

		}

		public GlobalAccess()
		{
			m_MaConfig = new MaConfigLib.MaConfigClass();
		}

		private void DisposeEO()
		{
			MxAccess.ReleaseComObject(m_MaConfig);
		}

		//GetReducedLicenseCount
		public int GetReducedLicenseCount(string addressBookName, GlobalAccess.GlobalLicenseType licenseType, int maximumCount)
		{
			// The caller's maximum is both the default and the ceiling. With a maximum of 50, a
			// stored "20" gives 20, a stored "80" gives 50, and a missing, non-numeric or
			// unreadable value gives 50.
			int iLicenseCount = maximumCount;
			string sKeyType = System.String.Empty;
			// Only the three seat kinds map to a key name; any other license type looks up an
			// empty key name.
			switch (licenseType)
			{
				case GlobalAccess.GlobalLicenseType.GlobalLicenseTypeValraria: 
				{
					sKeyType = "Seats";
					break;
				}
				case GlobalAccess.GlobalLicenseType.GlobalLicenseTypePortal: 
				{
					sKeyType = "Portal Seats";
					break;
				}
				case GlobalAccess.GlobalLicenseType.GlobalLicenseTypeMaxMobile: 
				{
					sKeyType = "Mobile Seats";
					break;
				}
			}
			try
			{
				string sCount = GetMaConfigString("", addressBookName, sKeyType);
				if (sCount.Length > 0)
				{
					int iCount = System.Convert.ToInt32(sCount);
					iLicenseCount = (iCount < maximumCount) ? iCount : iLicenseCount;
				}
			}
			catch (System.Exception)
			{
			}
			return iLicenseCount;
		}

		//ReadAddressBookList
		public AddressBookList ReadAddressBookList(string sWorkspace)
		{
			var addressBooks = new AddressBookList();
			AddressBook addressBook = null;
			string sID = null;
			int iStartPosition = 0;
			string sWorkspaceChecked = null;
			if (sWorkspace != null && sWorkspace.Length > 0)
			{
				sWorkspaceChecked = sWorkspace.ToLowerInvariant();
			}
			// The Workspaces value lists address book IDs separated by the \x0017 character, and
			// each ID names the section that holds that book's settings. An empty value gives an
			// empty list.
			string sWorkspaces = GetMaConfigString("", "AddressBooks", "Workspaces");
			iStartPosition = 0;
			if (0 < sWorkspaces.Length)
			{
				while (true)
				{
					// A missing separator means the segment runs to the end. For "ab1\x0017*ab2",
					// the first pass cuts "ab1" at 3. The next pass starts at 4, finds no
					// separator and takes "*ab2", which becomes "ab2" once asterisks are removed.
					// The start then passes the length and the loop stops; a trailing separator
					// ends it the same way.
					int iEndPosition = sWorkspaces.IndexOf("\x0017", iStartPosition + 1);
					if (0 > iEndPosition)
					{
						iEndPosition = sWorkspaces.Length;
					}
					sID = sWorkspaces.Substring(iStartPosition, iEndPosition - iStartPosition);
					sID = sID.Replace("*", "");
					// A null or empty workspace takes every ID; otherwise IDs match without regard
					// to case.
					if (null == sWorkspaceChecked || sWorkspaceChecked == sID.ToLowerInvariant())
					{
						addressBook = new AddressBook();
						addressBook.populateFieldLabels = PopulateFieldLabels;
						string sName, sServer, sType, sPath, sAlternateDisplayName;
						var fieldLabels = new System.Resources.ResourceManager("Valraria.Data.FieldList", this.GetType().Assembly);
						addressBook.SetFieldLabels(System.String.Empty, System.String.Empty, fieldLabels, null);
						sName = GetMaConfigString("", sID, "dbServer");
						addressBook.Name.m_sValue = sName;
						sServer = GetMaConfigString("", sID, "sqlServer");
						addressBook.Server.m_sValue = sServer;
						sType = GetMaConfigString("", sID, "dbType");
						addressBook.Type.m_sValue = sType;
						sPath = GetMaConfigString("", sID, "fileDir");
						addressBook.Path.m_sValue = sPath;
						sAlternateDisplayName = GetMaConfigString("", sID, "sqlDisplayName");
						addressBook.AlternateDisplayName.m_sValue = sAlternateDisplayName;
						// Windows authentication is on only when ntlogins reads TRUE in any letter
						// case.
						addressBook.WindowsAuthentication.ValueNoCheck = ("TRUE" == GetMaConfigString("", sID, "ntlogins").ToUpper());
						addressBook.UpdateKey();
						string sCheckedType = addressBook.Type.m_sValue;
						// Only books whose dbType compares equal to "dbMSsql" are returned. The
						// rest are disposed here, since nothing else refers to them.
						if (0 == sCheckedType.CompareTo("dbMSsql"))
						{
							addressBooks.Add(addressBook);
						}
						else if (!(addressBook is null))
						{
							addressBook.Dispose();
						}
					}
					iStartPosition = iEndPosition + 1;
					if (!(iStartPosition < sWorkspaces.Length))
					{
						break;
					}
				}
			}
			return addressBooks;
		}

		//ReadAddressBookList
		public AddressBookList ReadAddressBookList()
		{
			return ReadAddressBookList(null);
		}

		//GetMaConfigString
		public virtual string GetMaConfigString(string sFile, string sSection, string sKey)
		{
			string sValue = "";
			try
			{
				if (!m_MaConfig.GetConfigString(sFile, sSection, sKey, out sValue))
				{
					sValue = "";
				}
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				// This one error code is absorbed and the empty starting value is returned. Any
				// other COM error becomes MxMaConfigConnectionException, and non-COM exceptions
				// pass through.
				if (-1879048181 != ex.ErrorCode)
				{
					throw new MxMaConfigConnectionException();
				}
			}
			return sValue;
		}

		/// <summary>
		/// Writes one key of the configuration store; the counterpart of GetMaConfigString, with the
		/// same handling of COM errors.
		/// </summary>
		public virtual void SetMaConfigString(string sFile, string sSection, string sKey, string sValue)
		{
			try
			{
				// The Boolean result is dropped here; WriteMaConfigString returns it.
				m_MaConfig.SetConfigString(sFile, sSection, sKey, sValue);
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				if (-1879048181 != ex.ErrorCode)
				{
					throw new MxMaConfigConnectionException();
				}
			}
		}

		//GetWebServiceInfo
		public void GetWebServiceInfo(string sAddressBook, ref string sServiceUserId, ref string sServicePassword)
		{
			try
			{
				// Nothing is written back for an empty name, and any exception is swallowed. If
				// the password read fails after the user id read succeeds, only the user id
				// changes.
				if (0 < sAddressBook.Length)
				{
					sServiceUserId = GetMaConfigString("", sAddressBook, "ServiceUserName");
					sServicePassword = GetMaConfigString("", sAddressBook, "ServicePassword");
				}
			}
			catch (System.Exception)
			{
			}
		}

		//GetModuleVersionString
		public string GetModuleVersionString(string sModuleName)
		{
			int iMajorVersion, iMinorVersion, iBuildNumber, iPriorities = 0;

			iBuildNumber = 0;
			iPriorities = 0;
			iMinorVersion = 0;
			iMajorVersion = 0;
			string sModule = sModuleName.ToUpper(new System.Globalization.CultureInfo("en-US", false));
			if (0 == sModule.CompareTo("VALRARIA"))
			{
				ParseVersionString("0.0.0.0", ref iMajorVersion, ref iMinorVersion, ref iBuildNumber, ref iPriorities);
			}
			else if (0 == sModule.CompareTo("MXACCESS"))
			{
				var host = new BridaTix.MaHostClass();
				var hostVersion = new object();
				if (host.GetFileVersionString(out hostVersion))
				{
					ParseVersionString(hostVersion.ToString(), ref iMajorVersion, ref iMinorVersion, ref iBuildNumber, ref iPriorities);
				}
				Marshal.ReleaseComObject(host);
			}
			else if (0 == sModule.CompareTo("MACONFIG"))
			{
				var configVersion = new object();
				if (m_MaConfig.GetFileVersionString(out configVersion))
				{
					ParseVersionString(configVersion.ToString(), ref iMajorVersion, ref iMinorVersion, ref iBuildNumber, ref iPriorities);
				}
			}
			// Output order is major.minor.priorities.build.
			var sb = new System.Text.StringBuilder();
			sb.Append(iMajorVersion);
			sb.Append(".");
			sb.Append(iMinorVersion);
			sb.Append(".");
			sb.Append(iPriorities);
			sb.Append(".");
			sb.Append(iBuildNumber);
			return sb.ToString();
		}

		public void CheckValrariaEnabled()
		{
			object sExpiryDate = null;
			var bEnabled = false;
			try
			{
				string sProductKey = "";
				// Enabled means not expired. Any exception, including ToString on a null expiry
				// date, counts as disabled, and a disabled product is reported as
				// MxMaConfigConnectionException.
				bEnabled = !m_MaConfig.IsSubscriptionExpired(sProductKey, out sExpiryDate);
				string sExpiry = sExpiryDate.ToString();
			}
			catch (System.Exception)
			{
				bEnabled = false;
			}
			if (!bEnabled)
			{
				throw new MxMaConfigConnectionException();
			}
		}

		//GetValrariaExpiryString
		public string GetValrariaExpiryString()
		{
			object sExpiryDate = null;
			string sResult = "";
			try
			{
				string sProductKey = "";
				// Both branches return the expiry text, expired or not; a failure gives an empty
				// string.
				if (m_MaConfig.IsSubscriptionExpired(sProductKey, out sExpiryDate))
				{
					sResult = sExpiryDate.ToString();
				}
				else
				{
					sResult = sExpiryDate.ToString();
				}
			}
			catch (System.Exception)
			{
				sResult = "";
			}
			return sResult;
		}

		//IsDashboardEnabled
		public bool IsDashboardEnabled(string AddressBookName)
		{
			// Only a stored FALSE, in any case, turns the dashboard off; a missing key reads as
			// empty and counts as enabled.
			return GetMaConfigString("", AddressBookName, "Dashboard").ToUpper() != "FALSE";
		}

		/// <summary>
		/// Builds the key text a SQL Server address book would have, without touching
		/// configuration. The database goes into Name and the server into Server.
		/// </summary>
		public string GetAddressBook(string dbServer, string database)
		{
			var addressBook = new AddressBook();
			MxString name = addressBook.Name;
			name.m_sValue = database;
			MxString server = addressBook.Server;
			server.m_sValue = dbServer;
			addressBook.Type.m_sValue = ("dbMSsql");
			addressBook.UpdateKey();
			return addressBook.m_key.ToString();
		}

		//WriteMaConfigString
		internal bool WriteMaConfigString(string sFile, string sSection, string sKey, string sValue)
		{
			bool bResult;
			try
			{
				// Returns the store's result and rethrows the tolerated error code instead of
				// absorbing it; DeleteMaConfigKey does the same.
				bResult = m_MaConfig.SetConfigString(sFile, sSection, sKey, sValue);
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				if (-1879048181 != ex.ErrorCode)
				{
					throw new MxMaConfigConnectionException();
				}
				throw ex;
			}
			return bResult;
		}

		//DeleteMaConfigKey
		internal bool DeleteMaConfigKey(string sFile, string sSection, string sKey)
		{
			bool bResult;
			try
			{
				bResult = m_MaConfig.RemoveConfigSectionKey(sFile, sSection, sKey);
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				if (-1879048181 != ex.ErrorCode)
				{
					throw new MxMaConfigConnectionException();
				}
				throw ex;
			}
			return bResult;
		}

		//DeleteMaConfigSection
		internal bool DeleteMaConfigSection(string sFile, string sSection)
		{
			bool bResult = false;
			try
			{
				// Here the tolerated error code is absorbed and false is returned.
				bResult = m_MaConfig.RemoveConfigSection(sFile, sSection);
			}
			catch (System.Runtime.InteropServices.COMException ex)
			{
				if (-1879048181 != ex.ErrorCode)
				{
					throw new MxMaConfigConnectionException();
				}
			}
			return bResult;
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				DisposeEO();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The later names share values with the first three, so GetReducedLicenseCount treats
		/// Valraria, GLOBAL_DB_LIC_PORTAL and Mobile like their longer counterparts.
		/// </summary>
		public enum GlobalLicenseType : int
		{
			GlobalLicenseTypeValraria = 0,
			GlobalLicenseTypePortal = 1,
			GlobalLicenseTypeMaxMobile = 2,
			// The names the admin site uses: the three above, and kinds that have no seat count
			// of their own in the configuration store (GetReducedLicenseCount keeps their maximum).
			Valraria = GlobalLicenseTypeValraria,
			GLOBAL_DB_LIC_PORTAL = GlobalLicenseTypePortal,
			Mobile = GlobalLicenseTypeMaxMobile,
			ProductUsers = 3,
			WebAccess = 4,
			DatabaseAccess = 5,
			ErpFactor = 6
		}

	}
}
