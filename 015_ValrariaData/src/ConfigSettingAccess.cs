/*
 * Reads and writes configuration rows through one shared BridaTix IConfig object, and reaches
 * address-book-wide strings through GlobalAccess and other host objects through m_pMaHost.
 * ReadList, Insert, Update and Delete form the base layer: each clears the shared object before
 * use and rethrows COMException as MxMaAccessComException. Most MyWorkDay, default-startup, time
 * zone and notification helpers are built on them. ReadList returns a fully built list, so callers
 * update or delete rows while looping over it. Per-user dashboard options and MyWorkDay startup
 * options are each read once per instance and kept in fields; Dispose(true) releases the IConfig
 * object.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using BridaTix;

using Valraria.Data;

namespace Valraria.Data
{
	/// <summary>
	/// ConfigSettingAccess class, used to read and write to the registry and system settings in the Valraria database.
	/// </summary>
	public class ConfigSettingAccess : MxAbAccess
	{
		/// <summary>
		/// The one IConfig object that every read, insert, update, delete, string-resource and
		/// sort-setting call goes through. Each of those calls clears it first, so no call may rely
		/// on filters or a selection left behind by another. Created in the constructor and
		/// released through DisposeMiscellaneous in Dispose(true).
		/// </summary>
		private BridaTix.IConfig m_pIConfig;
		/// <summary>
		/// Set by the first GetMyWorkDayOption call that gets a user key for the User table; from
		/// then on that method returns at once, so the dashboard fields keep the values read for
		/// that first user for the life of this instance.
		/// </summary>
		private bool m_bSortOrdersRead;
		// Whether read settings resolve their string values (on unless a method turns it off).
		internal bool ResolveStringValue = true;
		// Set off by callers around a read and on again after. This access class reads the rows as
		// they are stored, with no write-level check and no cache, so neither changes a read.
		internal bool IsCheckWriteLevel = true;
		internal bool UseCache = true;
		/// <summary>
		/// Filled from the DashboardOption row's integer value; stays at the constructor's -1 when
		/// no such row is found or the user key is empty.
		/// </summary>
		private int m_nDashboardOption;
		/// <summary>
		/// The three dashboard view flags start true and change only when GetMyWorkDayOption finds
		/// a DashboardViews row.
		/// </summary>
		private Boolean m_bDashboardAnnouncements;
		private Boolean m_bDashboardTasksAndAppointments;
		private Boolean m_bDashboardDashboards;
		/// <summary>
		/// Guards BuildMyWorkDayStartupOption so its database reads run once per instance; the
		/// startup fields below hold its results, and none of the Set methods clears this flag.
		/// </summary>
		private Boolean m_bMyWorkDaySettingsReadOnce;
		private int m_nMyWorkDayStartupOption;
		private Boolean m_bMyWorkDayStartupAnnouncements;
		private Boolean m_bMyWorkDayStartupToDoList;
		/// <summary>
		/// Slash-separated lists of code ids such as "57998/57993", filled by
		/// BuildMyWorkDayStartupOption and left with no leading slash.
		/// </summary>
		private String m_strMyWorkDayStartupAnnounceDisabled;
		private String m_strMyWorkDayStartupToDoListDisabled;
		private String m_strMyWorkDayStartupModulesDisabled;
		/// <summary>
		/// Cache filled by GetStringResource, keyed by the upper-cased sub key code; the first
		/// value stored for a name stays.
		/// </summary>
		private Dictionary<string, string> m_stringsResource;
		bool sortByColumnSetupKey = false;

		/// <summary>
		/// Module numbers that ReadMyWorkDayModuleId maps to the sub key text "MODULE 1" through
		/// "MODULE 18".
		/// </summary>
		internal static int MyWorkDayModule1 = 1;
		internal static int MyWorkDayModule2 = 2;
		internal static int MyWorkDayModule3 = 3;
		internal static int MyWorkDayModule4 = 4;
		internal static int MyWorkDayModule5 = 5;
		internal static int MyWorkDayModule6 = 6;
		internal static int MyWorkDayModule7 = 7;
		internal static int MyWorkDayModule8 = 8;
		internal static int MyWorkDayModule9 = 9;
		internal static int MyWorkDayModule10 = 10;
		internal static int MyWorkDayModule11 = 11;
		internal static int MyWorkDayModule12 = 12;
		internal static int MyWorkDayModule13 = 13;
		internal static int MyWorkDayModule14 = 14;
		internal static int MyWorkDayModule15 = 15;
		internal static int MyWorkDayModule16 = 16;
		internal static int MyWorkDayModule17 = 17;
		internal static int MyWorkDayModule18 = 18;

		/// <summary>
		/// Fills the dashboard fields for one user from the rows found by the search text "TASK /
		/// &lt;upper-cased user value&gt;/ DashboardOption". An empty key returns with the fields
		/// unchanged; a key not for the User table, or one whose value is empty, throws
		/// MxKeyTypeException.
		/// </summary>
		private void GetMyWorkDayOption(string sUserKey)
		{
			if (m_bSortOrdersRead)
				return;
			if (0 == sUserKey.Length)
				return;
			MxKey oKeyUser = new MxKey(sUserKey);

			if (oKeyUser.IsForObject(User.TableName))
			{
				// The user value is upper-cased before it goes into the search text, so a value
				// "ab12" gives "TASK / AB12/ DashboardOption".
				string strUser = oKeyUser.Value.ToUpper();
				if (strUser.Length == 0)
				{
					throw new MxKeyTypeException(sUserKey);
				}
				oKeyUser.Dispose();
				
				// Set before the read, so a read that finds no rows, or one that throws, still
				// marks the options as read and later calls return at once without retrying.
				m_bSortOrdersRead = true;
				StringBuilder ssSearch = new StringBuilder();
				ssSearch.Append("TASK / ");
				ssSearch.Append(strUser);
				ssSearch.Append("/ DashboardOption");

				// Rows are told apart by key code: DashboardOption supplies the integer option,
				// DashboardViews supplies the string the three view flags come from, and any other
				// row is ignored.
				foreach (ConfigSetting oConfigSetting in ReadList(ssSearch.ToString()))
				{
					if (0 == oConfigSetting.KeyCode.ToString().CompareTo("DashboardOption"))
					{
						m_nDashboardOption = oConfigSetting.IntegerValue.m_iValue;
					}
					else if (0 == oConfigSetting.KeyCode.ToString().CompareTo("DashboardViews"))
					{
						// Each flag is set false only when the string holds both of its two search
						// texts, and true otherwise; IndexOf here is a case-sensitive substring
						// test.
						if (-1 != oConfigSetting.StringValue.ToString().IndexOf("ANNOUNCEMENTS") &&
							0 <= oConfigSetting.StringValue.ToString().IndexOf("TASKS AND APPOINTMENTS"))
							m_bDashboardAnnouncements = false;
						else
							m_bDashboardAnnouncements = true;
						if (-1 != oConfigSetting.StringValue.ToString().IndexOf("UPCOMING") &&
							0 <= oConfigSetting.StringValue.ToString().IndexOf("DASHBOARDS"))
							m_bDashboardTasksAndAppointments = false;
						else
							m_bDashboardTasksAndAppointments = true;
						if (-1 != oConfigSetting.StringValue.ToString().IndexOf("TASKS") &&
							0 <= oConfigSetting.StringValue.ToString().IndexOf("AND"))
							m_bDashboardDashboards = false;
						else
							m_bDashboardDashboards = true;
					}
				}
			}
			else
			{
				throw new MxKeyTypeException(sUserKey);
			}
		}

		/// <summary>
		/// Writes nDashboardOption into the user's existing DashboardOption row, found with the
		/// same search text GetMyWorkDayOption uses. A row is written only when sSubKey is
		/// "DashboardOption"; with no such row nothing is inserted.
		/// </summary>
		private void SetMyWorkDayOption(string sSubKey, string sValueName, string sUserKey, int nDashboardOption)
		{
			if (0 == sUserKey.Length)
				return;
			MxKey oKeyUser = new MxKey(sUserKey);

			if (oKeyUser.IsForObject(User.TableName))
			{
				string strUser = oKeyUser.Value.ToUpper();
				if (strUser.Length == 0)
				{
					throw new MxKeyTypeException(sUserKey);
				}
				oKeyUser.Dispose();

				StringBuilder ssSearch = new StringBuilder();
				ssSearch.Append("TASK / ");
				ssSearch.Append(strUser);
				ssSearch.Append("/ DashboardOption");

				foreach (ConfigSetting oConfigSetting in ReadList(ssSearch.ToString()))
				{
					if (sSubKey == "DashboardOption" && oConfigSetting.KeyCode.m_sValue == "DashboardOption")
					{
						// Flag is reset to 0 on every row this method writes; SetMyWorkDayView
						// does the same before saving.
						oConfigSetting.Flag.m_iValue = 0;
						oConfigSetting.IntegerValue.m_iValue = nDashboardOption;
						Update(oConfigSetting);
					}
				}
			}
			else
			{
				throw new MxKeyTypeException(sUserKey);
			}
		}

		/// <summary>
		/// Turns one dashboard view on or off in the user's DashboardViews row by editing its
		/// string value through EnableMyWorkDayDashboardView, then saves the row. Only
		/// ANNOUNCEMENTS, UPCOMING and TASKS change the string; any other name still clears Flag
		/// and updates the row with its string as it was.
		/// </summary>
		private void SetMyWorkDayView(string sSubKey, string sValueName, string sUserKey, Boolean bEnable)
		{
			if (0 == sUserKey.Length)
				return;
			MxKey oKeyUser = new MxKey(sUserKey);

			if (oKeyUser.IsForObject(User.TableName))
			{
				string strUser = oKeyUser.Value.ToUpper();
				if (strUser.Length == 0)
				{
					throw new MxKeyTypeException(sUserKey);
				}
				oKeyUser.Dispose();

				StringBuilder ssSearch = new StringBuilder();
				ssSearch.Append("TASK / ");
				ssSearch.Append(strUser);
				ssSearch.Append("/ DashboardOption");

				foreach (ConfigSetting oConfigSetting in ReadList(ssSearch.ToString()))
				{
					if (sSubKey == "DashboardViews" && oConfigSetting.KeyCode.m_sValue == "DashboardViews")
					{
						oConfigSetting.Flag.m_iValue = 0;
						switch (sValueName)
						{
							case "ANNOUNCEMENTS":
								EnableMyWorkDayDashboardView(oConfigSetting, "ANNOUNCEMENTS", bEnable);
								break;
							case "UPCOMING":
								EnableMyWorkDayDashboardView(oConfigSetting, "UPCOMING", bEnable);
								break;
							case "TASKS":
								EnableMyWorkDayDashboardView(oConfigSetting, "TASKS", bEnable);
								break;
						}
						Update(oConfigSetting);
					}
				}
			}
			else
			{
				throw new MxKeyTypeException(sUserKey);
			}
		}

		/// <summary>
		/// Edits a view list in which each view name is followed by ";" when shown and "/" when
		/// hidden, for example "ANNOUNCEMENTS;UPCOMING/". Enabling turns the name's marker into ";"
		/// and disabling turns it into "/", appending the marked name when it is absent. Only the
		/// in-memory setting changes; the caller saves it.
		/// </summary>
		private void EnableMyWorkDayDashboardView(ConfigSetting oConfigSetting, string sDashboardView, Boolean bEnable)
		{
			if (bEnable)
			{
				// n1 and nF1 compare the search result with -1, so the method returns when "NAME;"
				// is already present and enabling has nothing left to change.
				int n1 = -1;
				int nF1 = oConfigSetting.StringValue.ToString().IndexOf(sDashboardView + ";");
				if (n1 < nF1)
					return;
				int n2 = -1;
				int nF2 = oConfigSetting.StringValue.ToString().IndexOf(sDashboardView + "/");
				if (n2 < nF2)
				{
					String sNewValue;
					// Trace: enabling UPCOMING in "ANNOUNCEMENTS;UPCOMING/" gives
					// "ANNOUNCEMENTS;UPCOMING;".
					sNewValue = oConfigSetting.StringValue.ToString().Replace(sDashboardView + "/", sDashboardView + ";");
					oConfigSetting.StringValue.m_sValue = sNewValue;
				}
				else if (-1 != oConfigSetting.StringValue.ToString().IndexOf(sDashboardView))
				{
					String sNewValue;
					// The name is present with neither marker after it; String.Replace replaces
					// every occurrence, so each one gets ";" appended.
					sNewValue = oConfigSetting.StringValue.ToString().Replace(sDashboardView, sDashboardView + ";");
					oConfigSetting.StringValue.m_sValue = sNewValue;
				}
				else
				{
					String sNewValue;
					// The name is absent: a ";" separator and the marked name are appended, so an
					// empty value becomes ";TASKS;".
					sNewValue = oConfigSetting.StringValue.m_sValue + ";" + sDashboardView + ";";
					oConfigSetting.StringValue.m_sValue = sNewValue;
				}
			}
			else
			{
				// Already hidden, so there is nothing to change.
				if (-1 < oConfigSetting.StringValue.ToString().IndexOf(sDashboardView + "/"))
					return;
				if (-1 < oConfigSetting.StringValue.ToString().IndexOf(sDashboardView + ";"))
				{
					String sNewValue;
					// Trace: disabling ANNOUNCEMENTS in "ANNOUNCEMENTS;UPCOMING;" gives
					// "ANNOUNCEMENTS/UPCOMING;".
					sNewValue = oConfigSetting.StringValue.ToString().Replace(sDashboardView + ";", sDashboardView + "/");
					oConfigSetting.StringValue.m_sValue = sNewValue;
					return;
				}
				if (-1 < oConfigSetting.StringValue.ToString().IndexOf(sDashboardView))
				{
					String sNewValue;
					sNewValue = oConfigSetting.StringValue.ToString().Replace(sDashboardView, sDashboardView + "/");
					oConfigSetting.StringValue.m_sValue = sNewValue;
					return;
				}
				String sAppendedValue;
				// The absent name is appended hidden, so disabling TASKS in "UPCOMING;" gives
				// "UPCOMING;;TASKS/".
				sAppendedValue = oConfigSetting.StringValue.m_sValue + ";" + sDashboardView + "/";
				oConfigSetting.StringValue.m_sValue = sAppendedValue;
			}
		}

		/// <summary>
		/// Deletes the task's "MYWORKDAY / STARTUP ITEMS" rows one by one by key, keeping rows
		/// whose sub key code is DEFAULT or SYSTEM. ReadList builds the whole list before the first
		/// Delete, so Delete reusing the shared IConfig object does not disturb the loop.
		/// </summary>
		private void DeleteMyWorkDayStartupItem(string sTaskCode)
		{
			string sSearchExpression = MxSearchString.MakeAND(MxSearchString.MakeEQ("KeyCode", "MYWORKDAY / STARTUP ITEMS"),
								   MxSearchString.MakeEQ("TaskCode", sTaskCode));

			foreach (ConfigSetting oConfigSetting in ReadList(sSearchExpression, 0))
			{
				if (0 == oConfigSetting.SubKeyCode.ToString().CompareTo("DEFAULT"))
					continue;
				if (0 == oConfigSetting.SubKeyCode.ToString().CompareTo("SYSTEM"))
					continue;
				Delete(oConfigSetting.m_key.ToString());
			}
		}

		/// <summary>
		/// Builds the startup values once per instance. Pass one reads the DetailDefs records with
		/// Type_Id 60041 and Table_Id 2 into htMapping, from each record's property-def key text to
		/// its Code_Id, and htAppCode, holding each Code_Id below 57000. Pass two reads the
		/// MYWORKDAY rows: a STARTUP SETUP row maps back through htMapping to the startup code,
		/// STARTUP DISPLAY rows give the two booleans, and FORCE rows add code ids to the three
		/// disabled lists by their flag bits. Codes no FORCE row names are then added as disabled.
		/// </summary>
		private void BuildMyWorkDayStartupOption()
		{
			if (m_bMyWorkDaySettingsReadOnce)
				return;

			// Startup code used when the STARTUP SETUP row names no known record or its mapped
			// code cannot be parsed.
			int nUnknownKeyDefaultValue = 57999;
			bool bMyWorkDayStartupAnnounce = false;
			bool bMyWorkDayStartupAnnounceRtf = false;
			bool bMyWorkDayStartupAnnounceImg = false;
			bool bMyWorkDayStartupAnnouncePdf = false;
			bool bMyWorkDayStartupAnnounceXml = false;
			bool bMyWorkDayStartupAnnounceUrl = false;
			bool bMyWorkDayStartupAnnounceDoc = false;

			// Set before any read, so if a read throws, later calls return whatever the fields
			// hold by then and do not retry the build.
			m_bMyWorkDaySettingsReadOnce = true;
			m_nMyWorkDayStartupOption = 57999;
			m_bMyWorkDayStartupAnnouncements = true;
			m_bMyWorkDayStartupToDoList = true;
			m_strMyWorkDayStartupAnnounceDisabled = "";
			m_strMyWorkDayStartupToDoListDisabled = "";
			m_strMyWorkDayStartupModulesDisabled = "";

			// The seven code ids 57993 to 57999 as text, compared with the code ids the FORCE rows
			// resolve to.
			String strMyWorkDayStartupAnnounce = Convert.ToString(57999);
			String strMyWorkDayStartupAnnounceRtf = Convert.ToString(57998);
			String strMyWorkDayStartupAnnounceImg = Convert.ToString(57997);
			String strMyWorkDayStartupAnnouncePdf = Convert.ToString(57996);
			String strMyWorkDayStartupAnnounceXml = Convert.ToString(57995);
			String strMyWorkDayStartupAnnounceUrl = Convert.ToString(57994);
			String strMyWorkDayStartupAnnounceDoc = Convert.ToString(57993);

			Hashtable htAppCode = new Hashtable();
			Hashtable htMapping = new Hashtable();
			IDetailDefs oIDetailDefs;
			// DetailDefs is queried with Type_Id 60041 and Table_Id 2; SetMyWorkDayModuleOptions,
			// DeleteMyWorkDayModuleOptions and SetMyWorkDayStartupOption query the same set, so
			// all four build matching key text for a record.
			oIDetailDefs = m_pMaHost.CreateObject("DetailDefs", m_sLoginString) as IDetailDefs;
			oIDetailDefs.Clear();
			oIDetailDefs.Type_Id = 60041;
			oIDetailDefs.Table_Id = 2;

			if (oIDetailDefs.Select(0))
			{
				do
				{
					StringBuilder ss = new StringBuilder();
					ss.Append("PROPERTY DEF / ");
					ss.Append(Convert.ToString(oIDetailDefs.Data_Machine_Id));
					ss.Append("/");
					// Sequence_Number is read as a signed value; a negative one gets 4294967296 (2
					// to the 32nd) added, so the key carries its unsigned form. For example -1
					// becomes 4294967295, while 5 stays 5.
					long lSequence = oIDetailDefs.Sequence_Number;
					if (0L > lSequence)
						lSequence += 4294967296L;
					ss.Append(Convert.ToString(lSequence));
					// Result shape: "PROPERTY DEF / 3/5 TYPE DEF / TYPE CODE" for machine id 3 and
					// sequence 5. Config rows store this text in their string value or sub key
					// code to point at a record.
					ss.Append(" TYPE DEF / TYPE CODE");

					// Hashtable.Add throws ArgumentException on a duplicate key, so two records
					// with the same machine id and sequence stop the build.
					htMapping.Add(ss.ToString(), Convert.ToString(oIDetailDefs.Code_Id));
					// Only codes below 57000 are tracked for the pass after the loop; each is
					// stored as its own value so it can be blanked once a FORCE row names it.
					if (57000 > oIDetailDefs.Code_Id)
					{
						String strId = Convert.ToString(oIDetailDefs.Code_Id);
						if(!htAppCode.ContainsKey(strId))
							htAppCode.Add(strId, strId);
					}
				}
				while (oIDetailDefs.GetNext());
				oIDetailDefs.EndSelect();
			}

			oIDetailDefs.Clear();

			// The DetailDefs object is released before the config reads, which use the separate
			// m_pIConfig object.
			MxAccess.ReleaseComObject(oIDetailDefs);
			ResolveStringValue = false;
			foreach (ConfigSetting oConfigSetting in ReadList("MYWORKDAY / OPTION"))
			{
				// Key codes are matched by substring and the first matching branch wins, so a key
				// code holding both "STARTUP SETUP" and "FORCE" is read only as STARTUP SETUP.
				if (-1 < oConfigSetting.KeyCode.ToString().IndexOf("STARTUP SETUP"))
				{
					string strSubKey = oConfigSetting.SubKeyCode.m_sValue;
					if (0 == strSubKey.CompareTo("STARTUP OPTION"))
					{
						string strMapping = oConfigSetting.StringValue.m_sValue;
						// Trace: a string value "PROPERTY DEF / 3/5 TYPE DEF / TYPE CODE" whose
						// htMapping value is "120" sets the option to 120. Text missing from
						// htMapping, an empty string included, leaves 57999.
						if(htMapping.Contains(strMapping))
						{
							try
							{
								string strKey = oConfigSetting.StringValue.m_sValue;
								m_nMyWorkDayStartupOption = Int32.Parse(htMapping[strKey].ToString());
							}
							catch (Exception)
							{
								m_nMyWorkDayStartupOption = nUnknownKeyDefaultValue;
							}
						}
						else
						{
							m_nMyWorkDayStartupOption = nUnknownKeyDefaultValue;
						}
					}
				}
				else if (-1 < oConfigSetting.KeyCode.ToString().IndexOf("STARTUP DISPLAY"))
				{
					// FORCE ANNOUNCEMENTS rows feed the announcements flag and STARTUP OPTION rows
					// feed the to-do flag; both flags start true and change only when a matching
					// row is read.
					string strSubKey = oConfigSetting.SubKeyCode.m_sValue;
					if (0 == strSubKey.CompareTo("FORCE ANNOUNCEMENTS"))
					{
						// In this branch any non-zero integer value reads as true and 0 as
						// false.
						bool bF = 0 != oConfigSetting.IntegerValue.m_iValue ? true : false;
						m_bMyWorkDayStartupAnnouncements = bF;
					}
					else if (0 == strSubKey.CompareTo("STARTUP OPTION"))
					{
						bool bF = 0 != oConfigSetting.IntegerValue.m_iValue ? true : false;
						m_bMyWorkDayStartupToDoList = bF;
					}
				}
				else if (-1 < oConfigSetting.KeyCode.ToString().IndexOf("FORCE"))
				{
					string strSubKey = oConfigSetting.SubKeyCode.m_sValue;
					// A FORCE row's sub key code holds the property-def key text; rows whose text
					// names no DetailDefs record are skipped.
					if (htMapping.Contains(strSubKey))
					{
						strSubKey = oConfigSetting.SubKeyCode.m_sValue;
						string strAppCode = htMapping[strSubKey].ToString();
						if (htAppCode.ContainsKey(strAppCode))
						{
							// Blanking the entry marks the code as named, so the pass after the
							// loop does not add it again.
							htAppCode[strAppCode] = "";
						}
						if (0 < strAppCode.Length)
						{
							// Each of the seven flags records whether any FORCE row named that
							// code; the OR keeps it true once set.
							bMyWorkDayStartupAnnounce = bMyWorkDayStartupAnnounce || (0 == strAppCode.CompareTo(strMyWorkDayStartupAnnounce));
							bMyWorkDayStartupAnnounceRtf = bMyWorkDayStartupAnnounceRtf || (0 == strAppCode.CompareTo(strMyWorkDayStartupAnnounceRtf));
							bMyWorkDayStartupAnnounceImg = bMyWorkDayStartupAnnounceImg || (0 == strAppCode.CompareTo(strMyWorkDayStartupAnnounceImg));
							bMyWorkDayStartupAnnouncePdf = bMyWorkDayStartupAnnouncePdf || (0 == strAppCode.CompareTo(strMyWorkDayStartupAnnouncePdf));
							bMyWorkDayStartupAnnounceXml = bMyWorkDayStartupAnnounceXml || (0 == strAppCode.CompareTo(strMyWorkDayStartupAnnounceXml));
							bMyWorkDayStartupAnnounceUrl = bMyWorkDayStartupAnnounceUrl || (0 == strAppCode.CompareTo(strMyWorkDayStartupAnnounceUrl));
							bMyWorkDayStartupAnnounceDoc = bMyWorkDayStartupAnnounceDoc || (0 == strAppCode.CompareTo(strMyWorkDayStartupAnnounceDoc));
							// The row's integer value is a bit set matching
							// SetMyWorkDayModuleOptions: bit 1 adds the code to the announcement
							// list, bit 2 to the to-do list and bit 4 to the modules list. For
							// example value 6 with code "57998" appends "/57998" to the to-do and
							// modules lists only.
							if (0 != (oConfigSetting.IntegerValue.m_iValue & 0x01))
							{
								m_strMyWorkDayStartupAnnounceDisabled += '/' + strAppCode;
							}
							if (0 != (oConfigSetting.IntegerValue.m_iValue & 0x02))
							{
								m_strMyWorkDayStartupToDoListDisabled += '/' + strAppCode;
							}
							if (0 != (oConfigSetting.IntegerValue.m_iValue & 0x04))
							{
								m_strMyWorkDayStartupModulesDisabled += '/' + strAppCode;
							}
						}
					}
				}
			}
			// Each of the seven codes no FORCE row named is added to the announcement and to-do
			// lists; 57994 and 57993 are also added to the modules list.
			if (!bMyWorkDayStartupAnnounce)
			{
				m_strMyWorkDayStartupAnnounceDisabled += '/' + Convert.ToString(57999);
				m_strMyWorkDayStartupToDoListDisabled += '/' + Convert.ToString(57999);
			}
			if (!bMyWorkDayStartupAnnounceRtf)
			{
				m_strMyWorkDayStartupAnnounceDisabled += '/' + Convert.ToString(57998);
				m_strMyWorkDayStartupToDoListDisabled += '/' + Convert.ToString(57998);
			}
			if (!bMyWorkDayStartupAnnounceImg)
			{
				m_strMyWorkDayStartupAnnounceDisabled += '/' + Convert.ToString(57997);
				m_strMyWorkDayStartupToDoListDisabled += '/' + Convert.ToString(57997);
			}
			if (!bMyWorkDayStartupAnnouncePdf)
			{
				m_strMyWorkDayStartupAnnounceDisabled += '/' + Convert.ToString(57996);
				m_strMyWorkDayStartupToDoListDisabled += '/' + Convert.ToString(57996);
			}
			if (!bMyWorkDayStartupAnnounceXml)
			{
				m_strMyWorkDayStartupAnnounceDisabled += '/' + Convert.ToString(57995);
				m_strMyWorkDayStartupToDoListDisabled += '/' + Convert.ToString(57995);
			}
			if (!bMyWorkDayStartupAnnounceUrl)
			{
				m_strMyWorkDayStartupAnnounceDisabled += '/' + Convert.ToString(57994);
				m_strMyWorkDayStartupToDoListDisabled += '/' + Convert.ToString(57994);
				m_strMyWorkDayStartupModulesDisabled += '/' + Convert.ToString(57994);
			}
			if (!bMyWorkDayStartupAnnounceDoc)
			{
				m_strMyWorkDayStartupAnnounceDisabled += '/' + Convert.ToString(57993);
				m_strMyWorkDayStartupToDoListDisabled += '/' + Convert.ToString(57993);
				m_strMyWorkDayStartupModulesDisabled += '/' + Convert.ToString(57993);
			}

			// Codes below 57000 that no FORCE row named still hold their non-empty text and are
			// added to the announcement and to-do lists. Hashtable enumeration has no fixed order,
			// so their order within the lists may vary.
			foreach (Object oValue in htAppCode.Values)
			{
				String strValue = oValue.ToString();
				if (0 < strValue.Length)
				{
					m_strMyWorkDayStartupAnnounceDisabled += '/' + strValue;
					m_strMyWorkDayStartupToDoListDisabled += '/' + strValue;
				}
			}
			// Every entry was added as '/' plus the code, so trimming the leading slash turns
			// "/57998/57997" into "57998/57997".
			m_strMyWorkDayStartupAnnounceDisabled = m_strMyWorkDayStartupAnnounceDisabled.TrimStart('/');
			m_strMyWorkDayStartupToDoListDisabled = m_strMyWorkDayStartupToDoListDisabled.TrimStart('/');
			m_strMyWorkDayStartupModulesDisabled = m_strMyWorkDayStartupModulesDisabled.TrimStart('/');
			htMapping.Clear();
		}

		/// <summary>
		/// Returns the item id stored for a module number: the first row found under "MYWORKDAY /
		/// MODULE / MODULE n", cut at its first ';'. A number outside 1 to 18 searches with an
		/// empty module name, and when no row is found the result is an empty string.
		/// </summary>
		private string ReadMyWorkDayModuleId(int nModule)
		{
			string strModule = "";
			switch (nModule)
			{
				case 1: strModule = "MODULE 1"; break;
				case 2: strModule = "MODULE 2"; break;
				case 3: strModule = "MODULE 3"; break;
				case 4: strModule = "MODULE 4"; break;
				case 5: strModule = "MODULE 5"; break;
				case 6: strModule = "MODULE 6"; break;
				case 7: strModule = "MODULE 7"; break;
				case 8: strModule = "MODULE 8"; break;
				case 9: strModule = "MODULE 9"; break;
				case 10: strModule = "MODULE 10"; break;
				case 11: strModule = "MODULE 11"; break;
				case 12: strModule = "MODULE 12"; break;
				case 13: strModule = "MODULE 13"; break;
				case 14: strModule = "MODULE 14"; break;
				case 15: strModule = "MODULE 15"; break;
				case 16: strModule = "MODULE 16"; break;
				case 17: strModule = "MODULE 17"; break;
				case 18: strModule = "MODULE 18"; break;
			}

			// Only the first row counts, since the loop returns on its first pass.
			foreach (ConfigSetting oConfigSetting in ReadList(String.Format("MYWORKDAY / MODULE / {0}", strModule), 0))
			{
				string strValue = oConfigSetting.StringValue.ToString();
				int nPos = strValue.IndexOf(";");
				// Trace: "ABC;2" gives "ABC". A value with no ';', or one starting with ';' at
				// position 0, is returned whole.
				if (0 < nPos)
					return strValue.Substring(0, nPos);
				return strValue;
			}
			return "";
		}

		/// <summary>
		/// Stores a boolean as 1 or 0 in the STARTUP DISPLAY row with the given sub key code,
		/// updating the first match or inserting a new row with empty application and task codes.
		/// BuildMyWorkDayStartupOption reads these rows back and treats any non-zero value as true.
		/// </summary>
		private void SetMyWorkDayStartupFlag(string sSubKey, Boolean bValue)
		{
			ConfigSettingList oConfigSettingList = ReadList(MxSearchString.MakeAND(MxSearchString.MakeLIKE("KeyCode", "%MYWORKDAY%"),
								   MxSearchString.MakeLIKE("KeyCode", "%STARTUP DISPLAY%"), MxSearchString.MakeEQ("SubKeyCode", sSubKey)), 0);
			ConfigSetting oConfigSetting;
			bool bInsert = false;

			if (oConfigSettingList.Count > 0)
			{
				oConfigSetting = oConfigSettingList[0];
			}
			else
			{
				oConfigSetting = new ConfigSetting();
				oConfigSetting.ApplicationCode.Value = "";
				oConfigSetting.TaskCode.Value = "";
				oConfigSetting.KeyCode.Value = "MYWORKDAY / STARTUP DISPLAY";
				oConfigSetting.SubKeyCode.Value = sSubKey;
				bInsert = true;
			}
			oConfigSetting.IntegerValue.m_iValue = bValue ? 1 : 0;

			if (bInsert)
			{
				Insert(oConfigSetting);
			}
			else
			{
				Update(oConfigSetting);
			}
		}

		/// <summary>
		/// Saves the task's selected items as one comma-joined string, so items 4, 9 and 12 give
		/// "4,9,12", reusing the first existing "MYWORKDAY / SELECTED ITEMS" row when one is found.
		/// </summary>
		internal void SaveMyWorkDaySelectedItems(string sTaskCode, ArrayList alItems)
		{
			string sSearchExpression = MxSearchString.MakeAND(MxSearchString.MakeEQ("KeyCode", "MYWORKDAY / SELECTED ITEMS"),
								   MxSearchString.MakeEQ("TaskCode", sTaskCode));
			ConfigSettingList oConfigSettingList = ReadList(sSearchExpression, 0);
			ConfigSetting oConfigSetting = new ConfigSetting();
			if (oConfigSettingList.Count > 0)
				oConfigSetting = oConfigSettingList[0];

			string strItems = "";
			foreach (Object oItem in alItems)
			{
				string strItem = oItem.ToString();
				if (strItems.Length == 0)
					strItems = strItem;
				else
					strItems = strItems + "," + strItem;
			}

			oConfigSetting.ApplicationCode.Value = "";
			oConfigSetting.TaskCode.Value = sTaskCode;
			oConfigSetting.KeyCode.Value = "MYWORKDAY / SELECTED ITEMS";
			oConfigSetting.SubKeyCode.Value = "";
			oConfigSetting.KeyName.Value = "";
			oConfigSetting.KeyDescription.Value = "";
			oConfigSetting.Flag.m_iValue = 1;
			oConfigSetting.IntegerValue.m_iValue = 1;
			oConfigSetting.StringValue.Value = strItems;

			// When Update throws, for any reason, the same object is inserted instead; this covers
			// the new-object case.
			try
			{
				Update(oConfigSetting);
			}
			catch (Exception)
			{
				Insert(oConfigSetting);
			}
		}

		/// <summary>
		/// Inserts a "MYWORKDAY / ITEM LIST 1" row whose string value joins the items with '/', so
		/// items A, B and C give "A/B/C" and an empty list stores an empty string.
		/// </summary>
		internal void SaveMyWorkDayItemList1(string sTaskCode, ArrayList alItems)
		{
			DeleteMyWorkDayItemList2(sTaskCode);
			ConfigSetting oConfigSetting = new ConfigSetting();
			StringBuilder ssItems = new StringBuilder();
			foreach (Object oItem in alItems)
			{
				if (0 < ssItems.Length)
					ssItems.Append("/");
				ssItems.Append(oItem.ToString());
			}

			oConfigSetting.ApplicationCode.Value = "";
			oConfigSetting.TaskCode.Value = sTaskCode;
			oConfigSetting.KeyCode.Value = "MYWORKDAY / ITEM LIST 1";
			oConfigSetting.SubKeyCode.Value = "";
			oConfigSetting.KeyName.Value = "";
			oConfigSetting.KeyDescription.Value = "";
			oConfigSetting.Flag.m_iValue = 0;
			oConfigSetting.IntegerValue.m_iValue = 0;
			oConfigSetting.StringValue.Value = ssItems.ToString();
			Insert(oConfigSetting);
		}

		/// <summary>
		/// Deletes the task's ITEM LIST 1 rows, keeping any whose sub key code is DEFAULT or
		/// SYSTEM.
		/// </summary>
		internal void DeleteMyWorkDayItemList1(string sTaskCode)
		{
			string sSearchExpression = MxSearchString.MakeAND(MxSearchString.MakeEQ("KeyCode", "MYWORKDAY / ITEM LIST 1"),
								   MxSearchString.MakeEQ("TaskCode", sTaskCode));

			foreach (ConfigSetting oConfigSetting in ReadList(sSearchExpression, 0))
			{
				if (0 == oConfigSetting.SubKeyCode.ToString().CompareTo("DEFAULT"))
					continue;
				if (0 == oConfigSetting.SubKeyCode.ToString().CompareTo("SYSTEM"))
					continue;
				Delete(oConfigSetting.m_key.ToString());
			}
		}

		/// <summary>
		/// Same steps as SaveMyWorkDayItemList1, writing the "MYWORKDAY / ITEM LIST 2" key code.
		/// </summary>
		internal void SaveMyWorkDayItemList2(string sTaskCode, ArrayList alItems)
		{
			DeleteMyWorkDayItemList1(sTaskCode);
			ConfigSetting oConfigSetting = new ConfigSetting();
			StringBuilder ssItems = new StringBuilder();
			foreach (Object oItem in alItems)
			{
				if (0 < ssItems.Length)
					ssItems.Append("/");
				ssItems.Append(oItem.ToString());
			}

			oConfigSetting.ApplicationCode.Value = "";
			oConfigSetting.TaskCode.Value = sTaskCode;
			oConfigSetting.KeyCode.Value = "MYWORKDAY / ITEM LIST 2";
			oConfigSetting.SubKeyCode.Value = "";
			oConfigSetting.KeyName.Value = "";
			oConfigSetting.KeyDescription.Value = "";
			oConfigSetting.Flag.m_iValue = 0;
			oConfigSetting.IntegerValue.m_iValue = 0;
			oConfigSetting.StringValue.Value = ssItems.ToString();
			Insert(oConfigSetting);
		}

		/// <summary>
		/// The recently used favourite lists of a task code: one "LAST_USED_ENTRY_LIST" row whose
		/// string value joins the list ids with FavoriteList.LIST_ID_SEPARATOR, newest first.
		/// </summary>
		internal void SaveRecentEntryList(string sTaskCode, ArrayList alItems)
		{
			// The rows found for the task are removed before the insert, so the new row takes
			// their place.
			DeleteRecentEntryList(sTaskCode);
			ConfigSetting oConfigSetting = new ConfigSetting();
			StringBuilder ssItems = new StringBuilder();
			foreach (Object oItem in alItems)
			{
				if (0 < ssItems.Length)
					ssItems.Append(FavoriteList.LIST_ID_SEPARATOR);
				ssItems.Append(oItem.ToString());
			}

			oConfigSetting.ApplicationCode.Value = "";
			oConfigSetting.TaskCode.Value = sTaskCode;
			oConfigSetting.KeyCode.Value = "LAST_USED_ENTRY_LIST";
			oConfigSetting.SubKeyCode.Value = "";
			oConfigSetting.KeyName.Value = "";
			oConfigSetting.KeyDescription.Value = "";
			oConfigSetting.Flag.m_iValue = 0;
			oConfigSetting.IntegerValue.m_iValue = 0;
			oConfigSetting.StringValue.Value = ssItems.ToString();
			Insert(oConfigSetting);
		}

		/// <summary>
		/// Unlike the item list deletes, every matching row is removed, with no DEFAULT or SYSTEM
		/// exception; column names come from the ConfigSetting constants.
		/// </summary>
		internal void DeleteRecentEntryList(string sTaskCode)
		{
			string sSearchExpression = MxSearchString.MakeAND(MxSearchString.MakeEQ(ConfigSetting.KEY_CODE, "LAST_USED_ENTRY_LIST"),
								   MxSearchString.MakeEQ(ConfigSetting.TASK_CODE, sTaskCode));

			foreach (ConfigSetting oConfigSetting in ReadList(sSearchExpression, 0))
				Delete(oConfigSetting.m_key.ToString());
		}

		/// <summary>
		/// Deletes the task's ITEM LIST 2 rows, keeping any whose sub key code is DEFAULT or
		/// SYSTEM.
		/// </summary>
		internal void DeleteMyWorkDayItemList2(string sTaskCode)
		{
			string sSearchExpression = MxSearchString.MakeAND(MxSearchString.MakeEQ("KeyCode", "MYWORKDAY / ITEM LIST 2"),
								   MxSearchString.MakeEQ("TaskCode", sTaskCode));

			foreach (ConfigSetting oConfigSetting in ReadList(sSearchExpression, 0))
			{
				if (0 == oConfigSetting.SubKeyCode.ToString().CompareTo("DEFAULT"))
					continue;
				if (0 == oConfigSetting.SubKeyCode.ToString().CompareTo("SYSTEM"))
					continue;
				Delete(oConfigSetting.m_key.ToString());
			}
		}

		/// <summary>
		/// Each startup getter runs BuildMyWorkDayStartupOption first; that call reads the database
		/// only on its first run for this instance.
		/// </summary>
		internal string GetMyWorkDayStartupAnnounceDisabled()
		{
			BuildMyWorkDayStartupOption();
			return m_strMyWorkDayStartupAnnounceDisabled;
		}

		internal string GetMyWorkDayStartupToDoListDisabled()
		{
			BuildMyWorkDayStartupOption();
			return m_strMyWorkDayStartupToDoListDisabled;
		}

		internal string GetMyWorkDayStartupModulesDisabled()
		{
			BuildMyWorkDayStartupOption();
			return m_strMyWorkDayStartupModulesDisabled;
		}

		/// <summary>
		/// Reads every STRINGS RESOURCE row with empty application and task codes into
		/// m_stringsResource on each call, then looks the name up through upper-invariant keys, so
		/// the lookup ignores case. An unknown name returns an empty string.
		/// </summary>
		internal string GetStringResource(string sName)
		{
			try
			{
				m_pIConfig.Clear();
				m_pIConfig.AppCode = "";
				m_pIConfig.TaskCode = "";
				m_pIConfig.KeyCode = "STRINGS RESOURCE";
				if (m_pIConfig.Select(0))
				{
					do
					{
						string strName = m_pIConfig.SubKeyCode.ToUpperInvariant();
						string strValue = m_pIConfig.CharValue;
						// A name already cached keeps its first value, so a changed row is not
						// picked up by later calls on this instance.
						if (!m_stringsResource.ContainsKey(strName))
							m_stringsResource.Add(strName, strValue);
					}
					while (m_pIConfig.GetNext());
					m_pIConfig.EndSelect();
				}
			}
			catch (COMException ex)
			{
				// COM failures surface as MxMaAccessComException carrying the COM error text, as
				// in ReadList and the write methods.
				throw new MxMaAccessComException(ex.ToString());
			}

			string strKey = sName.ToUpperInvariant();
			if (m_stringsResource.ContainsKey(strKey))
				return m_stringsResource[strKey];
			return "";
		}

		/// <summary>
		/// Stores the three disabled switches for one DetailDefs code as a FORCE row whose sub key
		/// code is that record's property-def key text and whose integer value packs the switches
		/// as bits. When no DetailDefs record has the code, nothing is written.
		/// </summary>
		internal void SetMyWorkDayModuleOptions(int nCodeId, Boolean bAnnounceDisabled, Boolean bToDoListDisabled, Boolean bModulesDisabled)
		{
			IDetailDefs oIDetailDefs = m_pMaHost.CreateObject("DetailDefs", m_sLoginString) as IDetailDefs;
			oIDetailDefs.Clear();
			oIDetailDefs.Type_Id = 60041;
			oIDetailDefs.Table_Id = 2;
			oIDetailDefs.Code_Id = nCodeId;
			if (!oIDetailDefs.Select(0))
			{
				oIDetailDefs.Clear();
				MxAccess.ReleaseComObject(oIDetailDefs);
				return;
			}

			StringBuilder ss = new StringBuilder();
			ss.Append("PROPERTY DEF / ");
			ss.Append(Convert.ToString(oIDetailDefs.Data_Machine_Id));
			ss.Append("/");
			long lSequence = oIDetailDefs.Sequence_Number;
			if (0L > lSequence)
				lSequence += 4294967296L;
			ss.Append(Convert.ToString(lSequence));
			ss.Append(" TYPE DEF / TYPE CODE");
			string strPropertyKey = ss.ToString();
			// The DetailDefs object is closed and released before the config access; only the key
			// text is carried forward.
			oIDetailDefs.EndSelect();
			oIDetailDefs.Clear();
			MxAccess.ReleaseComObject(oIDetailDefs);

			ConfigSetting oConfigSetting;
			// The search text addresses the FORCE row by its sub key; the first row found is
			// rewritten, otherwise a new "MYWORKDAY / FORCE" row is made.
			ConfigSettingList oConfigSettingList = ReadList("CONFIG KEY / MYWORKDAY / FORCE SUBKEY / " + strPropertyKey + " ;", 0);
			if (oConfigSettingList.Count > 0)
			{
				oConfigSetting = oConfigSettingList[0];
			}
			else
			{
				oConfigSetting = new ConfigSetting();
				oConfigSetting.KeyCode.Value = "MYWORKDAY / FORCE";
				oConfigSetting.SubKeyCode.Value = strPropertyKey;
			}

			// The bit values match those BuildMyWorkDayStartupOption tests: announcements 1, to-do
			// 2, modules 4. With to-do and modules disabled the value is 6.
			int nFlags = bAnnounceDisabled ? 1 : 0;
			if (bToDoListDisabled)
				nFlags |= 2;
			if (bModulesDisabled)
				nFlags |= 4;
			oConfigSetting.IntegerValue.m_iValue = nFlags;

			// When Update throws, for any reason, the row is inserted instead.
			try
			{
				Update(oConfigSetting);
			}
			catch (Exception)
			{
				Insert(oConfigSetting);
			}
			if (oConfigSetting != null)
				((IDisposable)oConfigSetting).Dispose();
		}

		/// <summary>
		/// Builds the same property-def key text as SetMyWorkDayModuleOptions and deletes the first
		/// FORCE row found for it; an unknown code, or no row, leaves the table unchanged.
		/// </summary>
		internal void DeleteMyWorkDayModuleOptions(int nCodeId)
		{
			IDetailDefs oIDetailDefs = m_pMaHost.CreateObject("DetailDefs", m_sLoginString) as IDetailDefs;
			oIDetailDefs.Clear();
			oIDetailDefs.Type_Id = 60041;
			oIDetailDefs.Table_Id = 2;
			oIDetailDefs.Code_Id = nCodeId;
			if (!oIDetailDefs.Select(0))
			{
				oIDetailDefs.Clear();
				MxAccess.ReleaseComObject(oIDetailDefs);
				return;
			}

			StringBuilder ss = new StringBuilder();
			ss.Append("PROPERTY DEF / ");
			ss.Append(Convert.ToString(oIDetailDefs.Data_Machine_Id));
			ss.Append("/");
			long lSequence = oIDetailDefs.Sequence_Number;
			if (0L > lSequence)
				lSequence += 4294967296L;
			ss.Append(Convert.ToString(lSequence));
			ss.Append(" TYPE DEF / TYPE CODE");
			string strPropertyKey = ss.ToString();
			oIDetailDefs.EndSelect();
			oIDetailDefs.Clear();
			MxAccess.ReleaseComObject(oIDetailDefs);

			ConfigSetting oConfigSetting = null;
			ConfigSettingList oConfigSettingList = ReadList("CONFIG KEY / MYWORKDAY / FORCE SUBKEY / " + strPropertyKey + " ;", 0);
			if (oConfigSettingList.Count > 0)
			{
				oConfigSetting = oConfigSettingList[0];
				Delete(oConfigSetting.m_key.ToString());
			}
			if (oConfigSetting != null)
				((IDisposable)oConfigSetting).Dispose();
		}

		/// <summary>
		/// Loads the library item whose id is stored for the module: its data becomes text one
		/// element per character, and bIsHtml tells whether its extension is HTM or HTML. With no
		/// stored id or no library item, sContent and bIsHtml keep the values the caller passed in.
		/// </summary>
		internal void ReadMyWorkDayModuleContent(int nModule, ref string sContent, ref bool bIsHtml, Boolean bAlternate)
		{
			string strItemId = ReadMyWorkDayModuleId(nModule);
			if (0 == strItemId.Length)
				return;

			ILibrary oILibrary = m_pMaHost.CreateObject("Library", m_sLoginString) as ILibrary;
			oILibrary.Clear();
			// bAlternate picks which Item_Type is searched, 8 when set and 11 otherwise, both with
			// Item_Number 0.
			if (bAlternate)
				oILibrary.Item_Type = 8;
			else
				oILibrary.Item_Type = 11;
			oILibrary.Item_Id = strItemId;
			oILibrary.Item_Number = 0;
			if (oILibrary.Select(0))
			{
				StringBuilder ssContent = new StringBuilder();
				foreach (Object oChar in oILibrary.Data)
				{
					// Each data element goes through Convert.ToInt16 and a cast to char, so each
					// becomes one UTF-16 code unit; a numeric value above 32767 makes
					// Convert.ToInt16 throw OverflowException.
					ssContent.Append((char)Convert.ToInt16(oChar));
				}
				sContent = ssContent.ToString();
				// ToUpper makes the test ignore case, so "htm", "Htm" and "HTML" all count as
				// HTML.
				bIsHtml = 0 == oILibrary.Extension.ToUpper().CompareTo("HTM") || 0 == oILibrary.Extension.ToUpper().CompareTo("HTML");
				oILibrary.EndSelect();
			}
			oILibrary.Clear();
			MxAccess.ReleaseComObject(oILibrary);
		}

		/// <summary>
		/// Both outputs start false and are set from MYWORKDAY rows whose key code holds "OPTION A"
		/// or "OPTION B", where a non-zero integer value means true. When several rows match one
		/// option, the last row read decides.
		/// </summary>
		internal void ReadMyWorkDayDisplayOptions(ref bool bOptionA, ref bool bOptionB)
		{
			bOptionA = false;
			bOptionB = false;
			string sSearchExpression = MxSearchString.MakeAND(MxSearchString.MakeLIKE("KeyCode", "%MYWORKDAY%"),
								   MxSearchString.MakeOR(MxSearchString.MakeLIKE("KeyCode", "%OPTION A%"), MxSearchString.MakeLIKE("KeyCode", "%OPTION B%")));

			foreach (ConfigSetting oConfigSetting in ReadList(sSearchExpression, 0))
			{
				bool bValue = 0 != oConfigSetting.IntegerValue.m_iValue;
				if (-1 < oConfigSetting.KeyCode.ToString().IndexOf("OPTION A"))
					bOptionA = bValue;
				if (-1 < oConfigSetting.KeyCode.ToString().IndexOf("OPTION B"))
					bOptionB = bValue;
			}
		}

		/// <summary>
		/// Same pattern as ReadMyWorkDayDisplayOptions for OPTION C, D and E; a key code holding
		/// more than one of these texts sets each of them.
		/// </summary>
		internal void ReadMyWorkDayPanelOptions(ref bool bOptionC, ref bool bOptionD, ref bool bOptionE)
		{
			bOptionC = false;
			bOptionD = false;
			bOptionE = false;
			string sSearchExpression = MxSearchString.MakeAND(MxSearchString.MakeLIKE("KeyCode", "%MYWORKDAY%"),
								   MxSearchString.MakeOR(MxSearchString.MakeLIKE("KeyCode", "%OPTION C%"), MxSearchString.MakeLIKE("KeyCode", "%OPTION D%"),
								   MxSearchString.MakeLIKE("KeyCode", "%OPTION E%")));

			foreach (ConfigSetting oConfigSetting in ReadList(sSearchExpression, 0))
			{
				bool bValue = 0 != oConfigSetting.IntegerValue.m_iValue;
				if (-1 < oConfigSetting.KeyCode.ToString().IndexOf("OPTION D"))
					bOptionD = bValue;
				if (-1 < oConfigSetting.KeyCode.ToString().IndexOf("OPTION E"))
					bOptionE = bValue;
				if (-1 < oConfigSetting.KeyCode.ToString().IndexOf("OPTION C"))
					bOptionC = bValue;
			}
		}

		/// <summary>
		/// Returns 57999 when the STARTUP SETUP row is missing or names no known DetailDefs record.
		/// </summary>
		internal int GetMyWorkDayStartupOption()
		{
			BuildMyWorkDayStartupOption();
			return m_nMyWorkDayStartupOption;
		}

		internal bool GetMyWorkDayStartupAnnouncements()
		{
			BuildMyWorkDayStartupOption();
			return m_bMyWorkDayStartupAnnouncements;
		}

		internal bool GetMyWorkDayStartupToDoList()
		{
			BuildMyWorkDayStartupOption();
			return m_bMyWorkDayStartupToDoList;
		}

		/// <summary>
		/// Stores the startup choice as the property-def key text of the DetailDefs record with
		/// code nCodeId, in the "MYWORKDAY / STARTUP SETUP" row with sub key STARTUP OPTION;
		/// BuildMyWorkDayStartupOption maps that text back to the code.
		/// </summary>
		internal void SetMyWorkDayStartupOption(int nCodeId)
		{
			string strPropertyKey = "";
			IDetailDefs oIDetailDefs = m_pMaHost.CreateObject("DetailDefs", m_sLoginString) as IDetailDefs;
			oIDetailDefs.Clear();
			oIDetailDefs.Type_Id = 60041;
			oIDetailDefs.Table_Id = 2;
			if (oIDetailDefs.Select(0))
			{
				bool bFound = true;
				// Records are scanned in order, comparing codes as text, until one matches or the
				// selection ends; nCodeId 120 stops on the first record whose Code_Id is 120.
				while (Convert.ToString(nCodeId) != Convert.ToString(oIDetailDefs.Code_Id))
				{
					if (!oIDetailDefs.GetNext())
					{
						bFound = false;
						break;
					}
				}
				if (bFound)
				{
					StringBuilder ss = new StringBuilder();
					ss.Append("PROPERTY DEF / ");
					ss.Append(Convert.ToString(oIDetailDefs.Data_Machine_Id));
					ss.Append("/");
					long lSequence = oIDetailDefs.Sequence_Number;
					if (0L > lSequence)
						lSequence += 4294967296L;
					ss.Append(Convert.ToString(lSequence));
					ss.Append(" TYPE DEF / TYPE CODE");
					strPropertyKey = ss.ToString();
				}
				oIDetailDefs.EndSelect();
			}
			oIDetailDefs.Clear();
			MxAccess.ReleaseComObject(oIDetailDefs);

			ConfigSettingList oConfigSettingList = ReadList(MxSearchString.MakeAND(MxSearchString.MakeLIKE("KeyCode", "%MYWORKDAY%"),
								   MxSearchString.MakeLIKE("KeyCode", "%STARTUP SETUP%"), MxSearchString.MakeEQ("SubKeyCode", "STARTUP OPTION")), 0);
			ConfigSetting oConfigSetting;
			bool bInsert = false;
			if (oConfigSettingList.Count > 0)
			{
				oConfigSetting = oConfigSettingList[0];
			}
			else
			{
				oConfigSetting = new ConfigSetting();
				oConfigSetting.ApplicationCode.Value = "";
				oConfigSetting.TaskCode.Value = "";
				oConfigSetting.KeyCode.Value = "MYWORKDAY / STARTUP SETUP";
				oConfigSetting.SubKeyCode.Value = "STARTUP OPTION";
				bInsert = true;
			}
			// When no record matched, the key text stays empty; BuildMyWorkDayStartupOption then
			// finds no mapping for it and falls back to 57999.
			oConfigSetting.StringValue.Value = strPropertyKey;

			if (bInsert)
			{
				Insert(oConfigSetting);
			}
			else
			{
				Update(oConfigSetting);
			}
		}

		/// <summary>
		/// Writes the value BuildMyWorkDayStartupOption reads into
		/// m_bMyWorkDayStartupAnnouncements.
		/// </summary>
		internal void SetMyWorkDayStartupAnnouncements(Boolean bValue)
		{
			SetMyWorkDayStartupFlag("FORCE ANNOUNCEMENTS", bValue);
		}

		/// <summary>
		/// Writes the STARTUP DISPLAY / STARTUP OPTION value read into m_bMyWorkDayStartupToDoList;
		/// the STARTUP SETUP row with the same sub key has a different key code.
		/// </summary>
		internal void SetMyWorkDayStartupToDoList(Boolean bValue)
		{
			SetMyWorkDayStartupFlag("STARTUP OPTION", bValue);
		}

		/// <summary>
		/// Sets up the base fields, resets all cached option state and then creates the Config
		/// object on the host. If any step throws, the finally block calls base.Dispose(true)
		/// directly, bypassing this class's override, so no release is tried on an IConfig object
		/// that may not exist; the exception still reaches the caller.
		/// </summary>
		public ConfigSettingAccess(BridaTix.IMaHost pMaHost, string sLoginString)
		{
			bool bSuccess = false;
			try
			{
                InitAbFields(ref pMaHost, sLoginString);

                m_bSortOrdersRead = false;
				m_nDashboardOption = -1;
				m_bDashboardAnnouncements = true;
				m_bDashboardTasksAndAppointments = true;
				m_bDashboardDashboards = true;
				m_bMyWorkDaySettingsReadOnce = false;
				m_nMyWorkDayStartupOption = 0;
				m_bMyWorkDayStartupAnnouncements = true;
				m_bMyWorkDayStartupToDoList = true;
				m_strMyWorkDayStartupAnnounceDisabled = "";
				m_strMyWorkDayStartupToDoListDisabled = "";
				m_strMyWorkDayStartupModulesDisabled = "";
				m_stringsResource = new Dictionary<string, string>();
				sortByColumnSetupKey = false;

				// Created last, after every field holds its default, so all option state is reset
				// before the object exists.
				m_pIConfig = pMaHost.CreateObject("Config", sLoginString) as BridaTix.IConfig;
				bSuccess = true;
			}
			finally
			{
				if (!bSuccess)
					base.Dispose(true);
			}
		}

		/// <summary>
		/// Clears and releases the Config object; called from Dispose(true).
		/// </summary>
		private void DisposeMiscellaneous()
		{
			m_pIConfig.Clear();
			MxAccess.ReleaseComObject(m_pIConfig);
		}


		/// <summary>
		/// Determines whether the reporting service is enabled for the address book.
		/// </summary>
		/// <returns>A true if the reporting service is enabled, otherwise false.</returns>
		public bool CheckReportingServiceEnabled()
		{
			String strValue;
			// Reporting values are stored through GlobalAccess under the SQL database name of this
			// login's connection, with an empty first argument.
			String strDatabaseName = new AddressBookMaster().GetConnectionSqlDatabaseName(m_sLoginString);
			strValue = new GlobalAccess().GetMaConfigString("", strDatabaseName, "ReportingServiceEnabled");
			// Compared with "1" ignoring case; any other text, or no value, reads as disabled.
			return 0 == String.Compare("1", strValue, true) ? true : false;
		}

		/// <summary>
		/// Sets the Reporting Services on. 
		/// </summary>
		/// <param name="enabled">Whether this provider is enabled: true = enabled, false = disabled </param>
		public void SetReportingServiceStatus(bool enabled)
		{
			String strEnabled;
			String strDatabaseName = new AddressBookMaster().GetConnectionSqlDatabaseName(m_sLoginString);
			GlobalAccess ga = new GlobalAccess();
			if (enabled)
				strEnabled = "1";
			else
				strEnabled = "0";
			// Stored as the text "1" or "0", which CheckReportingServiceEnabled reads back.
			ga.SetMaConfigString("", strDatabaseName, "ReportingServiceEnabled", strEnabled);
		}

		/// <summary>
		/// Returns the value of the Report Server Web Service URL.
		/// </summary>
		public String GetReportServerWebServiceURL()
		{
			String strDatabaseName = new AddressBookMaster().GetConnectionSqlDatabaseName(m_sLoginString);
			return new GlobalAccess().GetMaConfigString("", strDatabaseName, "ReportServerURL");
		}

		/// <summary>
		/// Returns the value of the Report Manager URL. 
		/// </summary>
		public String GetReportManagerURL()
		{
			String strDatabaseName = new AddressBookMaster().GetConnectionSqlDatabaseName(m_sLoginString);
			return new GlobalAccess().GetMaConfigString("", strDatabaseName, "ReportManagerURL");
		}

		/// <summary>
		/// Sets the value for the Report Server Web Service URL.
		/// </summary>
		/// <param name="url">Active URL, for example: http://SERVERNAME/ReportServer </param>
		public void SetReportingServiceURL(String url)
		{
			String strDatabaseName = new AddressBookMaster().GetConnectionSqlDatabaseName(m_sLoginString);
			new GlobalAccess().SetMaConfigString("", strDatabaseName, "ReportServerURL", url);
		}

		/// <summary>
		/// Returns the value of the PowerPack Server Virtual System Name. 
		/// </summary>
		public String GetReportingServicePathName()
		{
			String strDatabaseName = new AddressBookMaster().GetConnectionSqlDatabaseName(m_sLoginString);
			return new GlobalAccess().GetMaConfigString("", strDatabaseName, "ReportingServicePathName");
		}

		/// <summary>
		/// Sets the value for the PowerPack reports server Virtual Directory name. 
		/// </summary>
		/// <param name="pathName">Virtual Directory name of the PowerPack reports server </param>
		public void SetReportingServicePathName(String pathName)
		{
			String strDatabaseName = new AddressBookMaster().GetConnectionSqlDatabaseName(m_sLoginString);
			new GlobalAccess().SetMaConfigString("", strDatabaseName, "ReportingServicePathName", pathName);
		}
		
		/// <summary>
		/// Returns the value of the "Hide Mobile AutoLogin" for the selected Address Book/
		/// </summary>
		public String GetHideMobileAutoLogin(string AddressBook)
		{
			// Read under the address book name the caller gives, not under this login's database
			// name.
			return new GlobalAccess().GetMaConfigString("", AddressBook, "Hide Mobile AutoLogin");
		}

		/// <summary>
		/// Returns the enabled status for the auditing of the specified audit tables.
		/// </summary>
		/// <returns>bool</returns>
		public bool GetAuditEnabled(String sqlTableName, int Module)
		{
			bool bResult;
			IAuditLogTbl auditFunctions;
			// Each audit call creates its own WAuditTbl object on the host and releases it after
			// its single call.
			auditFunctions = m_pMaHost.CreateObject("WAuditTbl", m_sLoginString) as IAuditLogTbl;
			bResult = auditFunctions.IsEnabled(sqlTableName, Module);
			MxAccess.ReleaseComObject(auditFunctions);
			return bResult;
		}

		/// <summary>
		/// Sets the enabled status for the auditing of the specified audit tables.
		/// </summary>
		/// <param name="sqlTableName">Table to Enable Auditing for. (Example: C_Company, C_Individual)
		///             <para>To Audit Others fields, set to empty string ""</para></param>
		/// <param name="Module">Module the sqlTableName belongs to:
		///             <list type="bullet">
		///             <item><description>MM_ModuleAB = Address Book</description></item>
		///             <item><description>MM_ModuleManager = Valraria Manager</description></item>
		///             <item><description>MM_ModuleMarketing = Marketing Module</description></item>
		///             <item><description>MM_ModuleSales = Sales Module</description></item>
		///             <item><description>MM_ModuleCustomer = Customer Module</description></item>
		///             <item><description>MM_ModuleProject = Project Tracker Module</description></item>
		///             <item><description>MM_ModuleAccount = Account Module</description></item>
		///             <item><description>MM_ModuleGlobal = Globals tables (those tables with no direct relationship to any module)</description></item>
		///             <item><description>MM_ModuleAll = all modules</description></item>
		///             </list></param>
		/// <param name="Enabled">Enabled Status</param>
		public void SetAuditEnabled(String sqlTableName, int Module, bool Enabled)
		{
			IAuditLogTbl auditFunctions;
			auditFunctions = m_pMaHost.CreateObject("WAuditTbl", m_sLoginString) as IAuditLogTbl;
			auditFunctions.Enable(sqlTableName, (int)Module, Enabled);
			MxAccess.ReleaseComObject(auditFunctions);
		}

		/// <summary>
		/// Deletes the audit log entries created before the purge date (the days before it).
		/// </summary>
		public void PurgeAuditLog(DateTime purgeDate)
		{
			IAuditLogTbl auditLog = m_pMaHost.CreateObject("WAuditTbl", m_sLoginString) as IAuditLogTbl;
			try
			{
				auditLog.Clear();
				// The range runs from MxDateTime.MinValue to the end of the day before purgeDate:
				// purgeDate is moved back one day, formatted with MxDatePattern in the invariant
				// culture, and given MxDateTime.m_strEndOfDayTime. Entries created on purgeDate or
				// later stay.
				auditLog.SetRange("Create_Date", MxDateTime.MinValue,
					purgeDate.AddDays(-1).ToString(MxDateTime.MxDatePattern, System.Globalization.CultureInfo.InvariantCulture) + MxDateTime.m_strEndOfDayTime);
				if (auditLog.Select(0))
				{
					do
					{
						// Each selected row is deleted in turn; the first failed delete throws
						// MxMaAccessDeleteException and ends the loop.
						if (!auditLog.Delete())
							throw new MxMaAccessDeleteException();
					}
					while (auditLog.GetNext());
					auditLog.EndSelect();
				}
			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
			finally
			{
				// Released in finally, so the WAuditTbl object is freed on success and on every
				// exception.
				MxAccess.ReleaseComObject(auditLog);
			}
		}

		/// <summary>
		/// Returns the amount of data currently storing in the Audit Log (Field AL_C_Action = 'D')
		/// </summary>
		/// <returns>int</returns>
		public int GetAuditLogSizeKB()
		{
			int nSize;
			// The host fills nSize for the named entity; the names used here are
			// "AuditLogFieldData", "Documents" and, for the whole database, an empty string.
			m_pMaHost.GetDatabaseEntitySize(m_sLoginString, "AuditLogFieldData", out nSize);
			return nSize;
		}

		/// <summary>
		/// Returns the amount of data currently stored as documents.
		/// </summary>
		/// <returns>int</returns>
		public int GetDocumentsSizeKB()
		{
			int nSize;
			m_pMaHost.GetDatabaseEntitySize(m_sLoginString, "Documents", out nSize);
			return nSize;
		}

		/// <summary>
		/// Returns database size.
		/// </summary>
		/// <returns>int</returns>
		public int GetDatabaseSizeKB()
		{
			int nSize;
			m_pMaHost.GetDatabaseEntitySize(m_sLoginString, "", out nSize);
			return nSize;
		}

		/// <summary>
		/// Returns the value of "MyWorkDay: Caption".
		/// </summary>
		/// <returns>The built-in value of the Valraria application</returns>
		public String GetMyWorkDayCaption()
		{
			String strMyWorkDayCaption = "";
			// Reads with a record limit of 1; the caption is that row's string value, and an empty
			// or missing caption gives "My WorkDay".
			ConfigSettingList configSettingList = ReadList("COMPILED / MYWORKDAY / CAPTION", 1);
			for (int n = 0, nLast = configSettingList.Count; n < nLast; ++n)
			{
				strMyWorkDayCaption = configSettingList[0].StringValue.ToString();
			}
			if(0 == strMyWorkDayCaption.Length)
				strMyWorkDayCaption = "My WorkDay";
			return strMyWorkDayCaption;
		}

		/// <summary>
		/// Determines whether "MyWorkDay: Partner Notification" is enabled.
		/// </summary>
		/// <returns>The value of "MyWorkDay: Partner Notification".</returns>
		public Boolean GetPartnerNotificationOnBool()
		{
			Boolean bOn = false;
			ConfigSettingList configSettingList = ReadList("MYWORKDAY / PARTNER NOTIFICATION", 1);
			for (int n = 0, nLast = configSettingList.Count; n < nLast; ++n)
			{
				ConfigSetting oConfigSetting = configSettingList[n];
				// Only an integer value of exactly 1 counts as on, so 0, 2 or no row give false;
				// the loop stops after the first row.
				bOn = 1 == oConfigSetting.IntegerValue.m_iValue ? true : false;
				break;
			}
			return bOn;
		}

		/// <summary>
		/// Determines whether to show "MyWorkDay" after login to Valraria.Client. 
		/// </summary>
		/// <returns>0 = "MyWorkDay" is hidden.<para> 1 = "MyWorkDay" is visible.</para><para> -1 = error.</para></returns>
		public int GetMyWorkDayForceStartup(string sUserKey)
		{
			// Returns the value cached for the first user read on this instance; -1 means no
			// DashboardOption row was found or the key was empty.
			GetMyWorkDayOption(sUserKey);
			return m_nDashboardOption;
		}

		/// <summary>
		/// Determines whether to show "Announcements" in "MyWorkDay". 
		/// </summary>
		/// <returns>True: "Announcements" are shown.
		/// <para>False: "Announcements" are hidden.</para></returns>
		public Boolean GetMyWorkDayShowAnnouncements(string sUserKey)
		{
			// All three view getters share GetMyWorkDayOption's cache, so each returns true when
			// no DashboardViews row exists.
			GetMyWorkDayOption(sUserKey);
			return m_bDashboardAnnouncements;
		}

		/// <summary>
		/// Determines whether to show "Upcoming" in "MyWorkDay". 
		/// </summary>
		/// <returns>True: "Upcoming" is shown.
		/// <para>False: "Upcoming" is hidden.</para></returns>
		public Boolean GetMyWorkDayShowTasksAndAppointments(string sUserKey)
		{
			GetMyWorkDayOption(sUserKey);
			return m_bDashboardTasksAndAppointments;
		}

		/// <summary>
		/// Determines whether to show "Tasks" in "MyWorkDay". 
		/// </summary>
		/// <returns>True: "Tasks" is shown.
		/// <para>False: "Tasks" is hidden.</para></returns>
		public Boolean GetMyWorkDayShowDashboards(string sUserKey)
		{
			GetMyWorkDayOption(sUserKey);
			return m_bDashboardDashboards;
		}

		/// <summary>
		/// Determines whether to show "MyWorkDay" after login to Valraria.Client. 
		/// </summary>
		/// <param name="iOption">0 = "MyWorkDay" is hidden.<para> 1 = "MyWorkDay" is visible.</para></param>
		public void SetMyWorkDayForceStartup(string sUserKey, int iOption)
		{
			// Only an existing DashboardOption row is written; the value GetMyWorkDayForceStartup
			// returns from its cache on this instance does not change.
			SetMyWorkDayOption("DashboardOption", "", sUserKey, iOption);
		}

		/// <summary>
		/// Determines whether to show "Announcements" in "MyWorkDay". 
		/// </summary>
		/// <param name="bOption">true: "Announcements" are shown.
		/// <para>false: "Announcements" are hidden.</para></param>
		public void SetMyWorkDayShowAnnouncements(string sUserKey, Boolean bOption)
		{
			// ANNOUNCEMENTS, UPCOMING and TASKS are the view names these three setters pass; each
			// marks its name shown or hidden in the DashboardViews string.
			SetMyWorkDayView("DashboardViews", "ANNOUNCEMENTS", sUserKey, bOption);
		}

		/// <summary>
		/// Determines whether to show "Upcoming" in "MyWorkDay". 
		/// </summary>
		/// <param name="bOption">true: "Upcoming" is shown.
		/// <para>false: "Upcoming" is hidden.</para></param>
		public void SetMyWorkDayShowTasksAndAppointments(string sUserKey, Boolean bOption)
		{
			SetMyWorkDayView("DashboardViews", "UPCOMING", sUserKey, bOption);
		}

		/// <summary>
		/// Determines whether to show "Tasks" in "MyWorkDay". 
		/// </summary>
		/// <param name="bOption">true: "Tasks" is shown.
		/// <para>false: "Tasks" is hidden.</para></param>
		public void SetMyWorkDayShowDashboards(string sUserKey, Boolean bOption)
		{
			SetMyWorkDayView("DashboardViews", "TASKS", sUserKey, bOption);
		}

		/// <summary>
		/// Sets the default startup option for module.
		/// </summary>
		public void SetDefaultStartupOption(string userKey, string moduleName, string startOption)
		{
			// Upserts the user's DEFAULT SETTING row for the module: TaskCode is the user id taken
			// from userKey and KeyCode the module name. The first row found is updated, otherwise
			// a new row is inserted; the start option is kept as the string value.
			string sSearchExpression = MxSearchString.MakeAND(MxSearchString.MakeEQ("TaskCode",User.GetUserIdFromKey(userKey)),
								   MxSearchString.MakeEQ("KeyCode", moduleName), MxSearchString.MakeEQ("SubKeyCode", "DEFAULT SETTING")		);
			ConfigSetting config1;
			ConfigSettingList oConfigSettingList1 = ReadList(sSearchExpression, 1);
			bool bDefaultSettingDoesNotExist = false;

			// A null list is treated the same as an empty one.
			if (oConfigSettingList1 == null || oConfigSettingList1.Count == 0)
			{
				config1 = new ConfigSetting();
				config1.ApplicationCode.Value = "";
				config1.TaskCode.Value = User.GetUserIdFromKey(userKey);
				config1.KeyCode.Value = moduleName;
				config1.SubKeyCode.Value = "DEFAULT SETTING";
				bDefaultSettingDoesNotExist = true;
			}
			else
			{
				config1 = oConfigSettingList1[0];
			}
			config1.StringValue.m_sValue = startOption;

			if (bDefaultSettingDoesNotExist)
			{
				Insert(config1);
			}
			else
			{
				Update(config1);
			}
			
		}

		/// <summary>
		/// Sets the default startup favorite list.
		/// </summary>
		public void SetDefaultStartupFavoriteList(string userKey, string moduleName, string favListKey)
		{
			// Same upsert as SetDefaultStartupOption with sub key DEFAULT FAVORITE LIST; the list
			// is stored as an integer code, not as its key.
			string sSearchExpression = MxSearchString.MakeAND(MxSearchString.MakeEQ("TaskCode", User.GetUserIdFromKey(userKey)),
								   MxSearchString.MakeEQ("KeyCode", moduleName), MxSearchString.MakeEQ("SubKeyCode", "DEFAULT FAVORITE LIST"));
			ConfigSetting config1;
			ConfigSettingList oConfigSettingList1 = ReadList(sSearchExpression, 1);
			bool bDefaultSettingDoesNotExist = false;

			if (oConfigSettingList1 == null || oConfigSettingList1.Count == 0)
			{
				config1 = new ConfigSetting();
				config1.ApplicationCode.Value = "";
				config1.TaskCode.Value = User.GetUserIdFromKey(userKey);
				config1.KeyCode.Value = moduleName;
				config1.SubKeyCode.Value = "DEFAULT FAVORITE LIST";
				bDefaultSettingDoesNotExist = true;
			}
			else
			{
				config1 = oConfigSettingList1[0];
			}

			// An empty key stores 0, which GetDefaultStartupFavoriteList reads back as no list;
			// otherwise FavoriteList.convertKeyToCode supplies the stored integer.
			if (String.IsNullOrEmpty(favListKey))
			{
				config1.IntegerValue.m_iValue = 0;				
			}
			else
			{
				int favoriteType = FavoriteList.convertKeyToCode(favListKey);
				config1.IntegerValue.m_iValue = favoriteType;
			}

			if (bDefaultSettingDoesNotExist)
			{
				Insert(config1);
			}
			else
			{
				Update(config1);
			}
		}

		/// <summary>
		/// Sets the default startup search catalog.
		/// </summary>
		public void SetDefaultStartupSearchCatalog(string userKey, string moduleName, string searchCatalogKey)
		{
			// Same upsert as SetDefaultStartupOption with sub key DEFAULT SEARCH CATALOG.
			string sSearchExpression = MxSearchString.MakeAND(MxSearchString.MakeEQ("TaskCode", User.GetUserIdFromKey(userKey)),
								   MxSearchString.MakeEQ("KeyCode", moduleName), MxSearchString.MakeEQ("SubKeyCode", "DEFAULT SEARCH CATALOG"));
			ConfigSetting config1;
			ConfigSettingList oConfigSettingList1 = ReadList(sSearchExpression, 1);
			bool bDefaultSettingDoesNotExist = false;

			if (oConfigSettingList1 == null || oConfigSettingList1.Count == 0)
			{
				config1 = new ConfigSetting();
				config1.ApplicationCode.Value = "";
				config1.TaskCode.Value = User.GetUserIdFromKey(userKey);
				config1.KeyCode.Value = moduleName;
				config1.SubKeyCode.Value = "DEFAULT SEARCH CATALOG";
				bDefaultSettingDoesNotExist = true;
			}
			else
			{
				config1 = oConfigSettingList1[0];
			}

			if (String.IsNullOrEmpty(searchCatalogKey))
			{
				// Clearing stores 0 and leaves the string value as it was;
				// GetDefaultStartupSearchCatalog then returns 0 whichever string is present.
				config1.IntegerValue.m_iValue = 0;				
			}
			else
			{
				// Convert Catalog Key to Int
				MxKey catalogKey = new MxKey(searchCatalogKey);                
				// The catalog key's Value1 part must parse as an integer, or Int32.Parse throws
				// FormatException before anything is written. The "CATALOG ID" string marks the
				// integer as a catalog id for GetDefaultStartupSearchCatalog.
				int catalogId = Int32.Parse(catalogKey.Value1);
				config1.StringValue.m_sValue = "CATALOG ID";
				config1.IntegerValue.m_iValue = catalogId;
			}

			if (bDefaultSettingDoesNotExist)
			{
				Insert(config1);
			}
			else
			{
				Update(config1);
			}
		}

		/// <summary>
		/// Reads the default startup option.
		/// </summary>
		public string ReadDefaultStartupOption(string moduleName)
		{
			string strReturnValue = "";
			// Unlike the other default readers, the user comes from this login, not from a key the
			// caller passes.
			String strLastUserKey = GetLoggedInUser(m_sLoginString).Key;
			String sSearchExpression = MxSearchString.MakeAND(MxSearchString.MakeEQ("TaskCode", User.GetUserIdFromKey(strLastUserKey)),
								   MxSearchString.MakeEQ("KeyCode", moduleName), MxSearchString.MakeEQ("SubKeyCode", "DEFAULT SETTING"));
			try
			{
				ConfigSettingList oConfigSettingList1 = ReadList(sSearchExpression, 1);
				ConfigSetting config1 = new ConfigSetting();
				config1 = oConfigSettingList1[0];
				if (config1.StringValue.m_sValue.Length > 0)
					strReturnValue = config1.StringValue.m_sValue;
			}
			catch (Exception)
			{
				// Any exception while reading or indexing the list returns the empty string, so a
				// missing row reads as no default.
				return strReturnValue;
			}

			return strReturnValue;
		}

		/// <summary>
		/// Reads the default startup favorite list.
		/// </summary>
		public string GetDefaultStartupFavoriteList(string userKey, string moduleName)
		{
			// Reads the DEFAULT FAVORITE LIST row and turns its integer code back into a list key
			// with FavoriteList.ConvertTypeIdToKey; a null list, no row or code 0 gives an empty
			// string.
			string sSearchExpression = MxSearchString.MakeAND(MxSearchString.MakeEQ("TaskCode", User.GetUserIdFromKey(userKey)),
								   MxSearchString.MakeEQ("KeyCode", moduleName), MxSearchString.MakeEQ("SubKeyCode", "DEFAULT FAVORITE LIST"));
			ConfigSettingList oConfigSettingList1 = ReadList(sSearchExpression, 1);

			if ((oConfigSettingList1 == null) || (oConfigSettingList1.Count == 0))
			{
				return String.Empty;
			}

			if (oConfigSettingList1[0].IntegerValue.m_iValue == 0)
			{
				return String.Empty;
			}
			else
			{
				return FavoriteList.ConvertTypeIdToKey(oConfigSettingList1[0].IntegerValue.m_iValue);
			}
		}

		/// <summary>
		/// Gets the default startup search catalog.
		/// </summary>
		public int GetDefaultStartupSearchCatalog(string userKey, string moduleName)
		{
			int iReturnValue = 0;
			string sSearchExpression = MxSearchString.MakeAND(MxSearchString.MakeEQ("TaskCode", User.GetUserIdFromKey(userKey)),
								   MxSearchString.MakeEQ("KeyCode", moduleName), MxSearchString.MakeEQ("SubKeyCode", "DEFAULT SEARCH CATALOG"));
			try
			{
				ConfigSettingList oConfigSettingList1 = ReadList(sSearchExpression, 1);
				ConfigSetting config1 = new ConfigSetting();
				config1 = oConfigSettingList1[0];
				// A value is returned only when the string value is exactly "CATALOG ID"; any
				// other string, an empty one, or an exception gives 0.
				if (config1.StringValue.m_sValue.Length > 0)
				{
					// Look for "CATALOG ID" as StringValue
					if (config1.StringValue.m_sValue.CompareTo("CATALOG ID") == 0)
						iReturnValue = config1.IntegerValue.m_iValue;
					else
						return 0;
				}
				else
					return 0;
			}
			catch (Exception)
			{
				return iReturnValue;
			}
			return iReturnValue;
		}

		/// <summary>
		/// Reads the configurable column setup sort settings.
		/// </summary>
		public SortSettings ReadColumnSetupSortSettings(string ownerKey, string application, string moduleName, string columnSetupKey)
		{
			// A null or empty key returns null before the IConfig object is touched.
			if (String.IsNullOrEmpty(columnSetupKey))
			{
				return null;
			}

			try
			{
				SortSettings setting = null;
				m_pIConfig.Clear();
				// SortSettings.SetConfigKey fills the object's key fields for the General scope
				// and the column setup id. The first match becomes a SortSettings from its integer
				// value and its character value parsed as a SortOrder name; no match returns null.
				// A name that is not a SortOrder makes Enum.Parse throw ArgumentException, which
				// is not wrapped.
				SortSettings.SetConfigKey(m_pIConfig, ownerKey, application, moduleName, SortSettings.SortScope.General, ColumnSetup.ConvertToId(columnSetupKey));
				if(m_pIConfig.Select(1) != false)
				{
					setting = new SortSettings(m_pIConfig.IntValue, (SortSettings.SortOrder)Enum.Parse(typeof(SortSettings.SortOrder), m_pIConfig.CharValue));
					m_pIConfig.EndSelect();
				}
				return setting;
			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}

		/// <summary>
		/// Updates the configurable column sort settings
		/// </summary>
		public void UpdateColumnSetupSortSettings(string ownerKey, string application, string moduleName, string columnSetupKey, SortSettings setting)
		{
			// Updates the matching row in place when Select finds one; otherwise the object is
			// cleared, the same key is set again and a new row is inserted.
			try
			{
				m_pIConfig.Clear();
				SortSettings.SetConfigKey(m_pIConfig, ownerKey, application, moduleName, SortSettings.SortScope.General, ColumnSetup.ConvertToId(columnSetupKey));
				if(m_pIConfig.Select(1) != false)
				{
					setting.WriteTo(m_pIConfig);
					m_pIConfig.Update();
					m_pIConfig.EndSelect();
				}
				else
				{
					m_pIConfig.Clear();
					SortSettings.SetConfigKey(m_pIConfig, ownerKey, application, moduleName, SortSettings.SortScope.General, ColumnSetup.ConvertToId(columnSetupKey));
					setting.WriteTo(m_pIConfig);
					m_pIConfig.Insert();
				}
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}

		/// <summary>
		/// Reads the grid sort settings.
		/// </summary>
		public SortSettings ReadGridSortSettings(string ownerKey, string application, string moduleName, int gridId)
		{
			// Same steps as ReadColumnSetupSortSettings with the Column scope and a grid id.
			try
			{
				SortSettings setting =  null;
				m_pIConfig.Clear();
				SortSettings.SetConfigKey(m_pIConfig, ownerKey, application, moduleName, SortSettings.SortScope.Column, gridId);
				if(m_pIConfig.Select(1) != false)
				{
					setting = new SortSettings(m_pIConfig.IntValue, (SortSettings.SortOrder)Enum.Parse(typeof(SortSettings.SortOrder), m_pIConfig.CharValue));
					m_pIConfig.EndSelect();
				}
				return setting;
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}

		/// <summary>
		/// Updates the grid sort settings.
		/// </summary>
		public void UpdateGridSortSettings(string ownerKey, string application, string moduleName, int gridId, SortSettings setting)
		{
			// Same update-or-insert steps as UpdateColumnSetupSortSettings, for the Column scope
			// and the grid id.
			try
			{
				m_pIConfig.Clear();
				SortSettings.SetConfigKey(m_pIConfig, ownerKey, application, moduleName, SortSettings.SortScope.Column, gridId);
				if (m_pIConfig.Select(1) != false)
				{
					setting.WriteTo(m_pIConfig);
					m_pIConfig.Update();
					m_pIConfig.EndSelect();
				}
				else
				{
					m_pIConfig.Clear();
					SortSettings.SetConfigKey(m_pIConfig, ownerKey, application, moduleName, SortSettings.SortScope.Column, gridId);
					setting.WriteTo(m_pIConfig);
					m_pIConfig.Insert();
				}
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}

        /// <summary>
        /// Deletes all sort order settings associated with the specified configurable column setup key code
        /// This method should be called when a configurable column definition is removed.
        /// Otherwise, it create trash.
        /// </summary>
        public void DeleteColumnSetupSortSettings(string columnSetupKey)
		{
			try
			{
				m_pIConfig.Clear();
				// Passes null owner, application and module with the column setup id; Select(0)
				// and GetNext then delete each selected row.
				SortSettings.SetConfigKey(m_pIConfig, null, null, null, SortSettings.SortScope.General, ColumnSetup.ConvertToId(columnSetupKey));
				if (m_pIConfig.Select(0) != false)
				{
					do
					{
						m_pIConfig.Delete();
					}
					while(m_pIConfig.GetNext() != false);
					m_pIConfig.EndSelect();
				}
			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}

		/// <summary>
		/// Deletes all user saved sort settings
		/// </summary>
		public void DeleteUserSortSettings(string ownerKey)
		{
			try
			{
				m_pIConfig.Clear();
				// Selects by the user id and the "SORT SETTINGS" key code only, so each sort row
				// of the user that the selection returns is deleted, whatever its scope.
				m_pIConfig.TaskCode = User.GetUserIdFromKey(ownerKey);
				m_pIConfig.KeyCode = "SORT SETTINGS";
				if (m_pIConfig.Select(0) != false)
				{
					do
					{
						m_pIConfig.Delete();
					}
					while (m_pIConfig.GetNext() != false);
					m_pIConfig.EndSelect();
				}
			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}

		/// <summary>
		/// Sets the default email template document.  Only applies to MW Plus Email (which requires MW Plus Server)
		/// </summary>
		public void SetDefaultEmailTemplate(string userKey, string emailTemplateKey, string format)
		{
			// A format containing "DOCX" in any case picks sub key DefaultEmailDocDocument; every
			// other format, for example "html", picks DefaultEmailDocument.
			bool formatToCheck = format.ToUpper().Contains("DOCX");
			switch (formatToCheck)
			{
				case true:
					format = "DefaultEmailDocDocument";
					break;
				default:
					format = "DefaultEmailDocument";
					break;
			}

			string sSearchExpression = MxSearchString.MakeAND(MxSearchString.MakeEQ("TaskCode", User.GetUserIdFromKey(userKey)),
								   MxSearchString.MakeEQ("KeyCode", "EMAIL / DOCUMENT TEMPLATE"), MxSearchString.MakeEQ("SubKeyCode", format));
			ConfigSetting config1;
			ConfigSettingList oConfigSettingList1 = ReadList(sSearchExpression, 1);
			bool bDefaultSettingDoesNotExist = false;

			if (oConfigSettingList1 == null || oConfigSettingList1.Count == 0)
			{
				config1 = new ConfigSetting();
				config1.ApplicationCode.Value = "";
				config1.TaskCode.Value = User.GetUserIdFromKey(userKey);
				config1.KeyCode.Value = "EMAIL / DOCUMENT TEMPLATE";
				config1.SubKeyCode.Value = format;
				// Flag 1 is set only on a newly made row; an existing row keeps its flag.
				config1.Flag.m_iValue = 1;
				bDefaultSettingDoesNotExist = true;
			}
			else
			{
				config1 = oConfigSettingList1[0];
			}

			// A null or empty template key stores an empty string, which GetDefaultEmailTemplate
			// reads as no template.
			if (emailTemplateKey == null || emailTemplateKey.Length == 0)
			{
				config1.StringValue.Value = "";
			}
			else
			{
				DocumentAccess docAccess = new DocumentAccess(m_pMaHost, m_sLoginString);
				long lDocumentId = 0, lDocumentSetId = 0;
				docAccess.ReadTemplateDocumentIdsFromKey(emailTemplateKey, ref lDocumentId, ref lDocumentSetId);
				config1.StringValue.Value = Convert.ToString(lDocumentId) + "/" + Convert.ToString(lDocumentSetId);
			}
			if (bDefaultSettingDoesNotExist)
			{
				Insert(config1);
			}
			else
			{
				Update(config1);
			}

			return;
		}

		/// <summary>
		/// Gets the default email template document.  Only applies to MW Plus Email (which requires MW Plus Server)
		/// </summary>
		public TemplateDocument GetDefaultEmailTemplate(string userKey, string format)
		{
			// Uses the same DOCX rule as SetDefaultEmailTemplate to pick the sub key.
			bool formatToCheck = format.ToUpper().Contains("DOCX");
			switch (formatToCheck)
			{
				case true:
					format = "DefaultEmailDocDocument";
					break;
				default:
					format = "DefaultEmailDocument";
					break;
			}
			
			string sSearchExpression = MxSearchString.MakeAND(MxSearchString.MakeEQ("TaskCode", User.GetUserIdFromKey(userKey)),
								   MxSearchString.MakeEQ("KeyCode", "EMAIL / DOCUMENT TEMPLATE"), MxSearchString.MakeEQ("SubKeyCode", format));
			ConfigSettingList oConfigSettingList1 = ReadList(sSearchExpression, 1);
			if (oConfigSettingList1 != null && oConfigSettingList1.Count > 0 && !String.IsNullOrEmpty(oConfigSettingList1[0].StringValue.m_sValue))
			{
				DocumentAccess docAccess = new DocumentAccess(m_pMaHost, m_sLoginString);
				char[] delim = { '/' };
				// The stored string is split on '/', and its first two parts are parsed with
				// long.Parse, which throws on non-numeric text. The ids are turned into a template
				// key, and the first template document of that key's list is returned, or null
				// when the list is empty.
				string[] sTemplateKey = oConfigSettingList1[0].StringValue.m_sValue.Split(delim);
				long lSetID = long.Parse(sTemplateKey[0]);
				long lDocID = long.Parse(sTemplateKey[1]);
				string s = docAccess.ReadTemplateDocumentKeyFromIds(lSetID, lDocID);
				TemplateDocumentList docList = docAccess.ReadTemplateDocumentList(s);
				if (docList.Count > 0)
					return (TemplateDocument)docList[0];
				else
					return null;
			}
			return null;
		}

		/// <summary>
		/// Gets user time zone.
		/// </summary>
		/// <param name="userKey">user key.</param>
		/// <param name="timezoneInfo">resulting time zone info object.</param>
		/// <param name="autoAdjustDayLightSaving">Adjust for day light saving.</param>
		public void GetUserTimeZoneInfo(string userKey, ref TimeZoneInfo timezoneInfo, ref Boolean autoAdjustDayLightSaving)
		{
			// Reads the user's TIME ZONE row, with empty application and sub key codes; its string
			// value is the system time zone id and an integer value of 1 turns daylight adjustment
			// on.
			ConfigSetting config = GetConfigSetting(string.Empty, User.GetUserIdFromKey(userKey), "TIME ZONE", string.Empty);
			string timezoneId = null;
			if (config != null)
			{
				timezoneId = config.StringValue.m_sValue;
				autoAdjustDayLightSaving = (config.IntegerValue.m_iValue == 1);
			}
			else
			{
				autoAdjustDayLightSaving = false;
			}

			try
			{
				// FindSystemTimeZoneById throws for a null or unknown id and both end as a null
				// timezoneInfo, so a missing row yields null and false.
				timezoneInfo = TimeZoneInfo.FindSystemTimeZoneById(timezoneId);
			}
			catch (Exception)
			{
				timezoneInfo = null;
			}
		}

		/// <summary>
		/// Updates user time zone.
		/// </summary>
		/// <param name="userKey">User key.</param>
		/// <param name="timezoneId">time zone id.</param>
		/// <param name="autoAjustDaylightSaving">adjust for daylight saving.</param>
		public void UpdateUserTimeZoneInfo(string userKey, string timezoneId, bool autoAjustDaylightSaving)
		{
			// A null or empty id removes the user's row when one exists. Otherwise the id is
			// checked with FindSystemTimeZoneById before any write, so an unknown id throws and
			// nothing is stored.
			ConfigSetting config = GetConfigSetting(string.Empty, User.GetUserIdFromKey(userKey), "TIME ZONE", string.Empty);
			if (string.IsNullOrEmpty(timezoneId))
			{
				if (config != null)
				{
					Delete(config);
				}
			}
			else
			{
				TimeZoneInfo timezoneInfo;
				try
				{
					timezoneInfo = TimeZoneInfo.FindSystemTimeZoneById(timezoneId);
				}
				catch (Exception ex)
				{
					throw ex;
				}
				if (config == null)
				{
					config = new ConfigSetting();
					config.TaskCode.Value = User.GetUserIdFromKey(userKey);
					config.KeyCode.Value = "TIME ZONE";
					// A new row gets the daylight flag as 1 or 0 and the id as its string value;
					// its application and sub key codes stay as a new ConfigSetting holds them.
					int val = autoAjustDaylightSaving ? 1 : 0;
					config.IntegerValue.m_iValue = val;
					config.StringValue.Value = timezoneId;
					Insert(config);
				}
				else
				{
					int val = autoAjustDaylightSaving ? 1 : 0;
					config.IntegerValue.m_iValue = val;
					config.StringValue.Value = timezoneId;
					Update(config);
				}
			}
			// The host connection is refreshed at the end of each call that does not throw,
			// including when there was nothing to delete.
			m_pMaHost.RefreshConnection(m_sLoginString);
		}

        /// <summary>
        /// Gets configuration settings for specified criteria.
        /// </summary>
        /// <param name="appCode">Application code.</param>
        /// <param name="taskCode">Task code.</param>
        /// <param name="keyCode">Key code.</param>
        /// <param name="subKeyCode">Sub key code.</param>
        /// <returns>The configuration setting.  A null config setting is returned if no configuration setting was found.</returns>
        public ConfigSetting GetConfigSetting(string appCode, string taskCode, string keyCode, string subKeyCode)
        {
            // One exact match per code; a null or empty app or task code matches the settings
            // stored without one. For example, appCode "", taskCode "U1", keyCode "TIME ZONE" and
            // subKeyCode "" match the user U1's time zone row.
            string options = MxSearchString.MakeAND(MxSearchString.MakeEQ("ApplicationCode", appCode ?? ""), MxSearchString.MakeEQ("TaskCode", taskCode ?? ""),
                                                    MxSearchString.MakeEQ("KeyCode", keyCode), MxSearchString.MakeEQ("SubKeyCode", subKeyCode));

            ConfigSettingList configSettingList;
            // ResolveStringValue is switched off for this single-row read and put back afterwards,
            // so the caller's setting holds for later ReadList calls.
            bool bResolveStringValue = ResolveStringValue;
            ResolveStringValue = false;
            // Limited to one record; when several rows match, only the first is returned.
            configSettingList = ReadList(options, 1);
            ResolveStringValue = bResolveStringValue;

            if (0 == configSettingList.Count)
            {
                return null;
            }
            else
            {
                return configSettingList[0];
            }
        }

		// Key and sub key codes of the settings read below (each holds its own name).
		internal const string KEY_OPP_NOTIFY_TEMPLATE = "KEY_OPP_NOTIFY_TEMPLATE";
		internal const string KEY_OPP_NOTIFY_RECIPIENTS = "KEY_OPP_NOTIFY_RECIPIENTS";
		internal const string SUBKEY_TEAM_LEADER = "SUBKEY_TEAM_LEADER";
		internal const string SUBKEY_ACCOUNT_MANAGER = "SUBKEY_ACCOUNT_MANAGER";
		internal const string SUBKEY_ASSIGNED_USER = "SUBKEY_ASSIGNED_USER";
		internal const string KEY_CASE_STATUS = "KEY_CASE_STATUS";
		internal const string SUBKEY_DEFAULT = "SUBKEY_DEFAULT";
		internal const string SUBKEY_MODIFIABLE = "SUBKEY_MODIFIABLE";

		// The integer value of a global setting; iDefault when there is none.
		private int ReadIntegerSetting(string keyCode, string subKeyCode, int iDefault)
		{
			// A global setting has empty application and task codes.
			ConfigSetting config = GetConfigSetting("", "", keyCode, subKeyCode);
			return null == config ? iDefault : config.IntegerValue.m_iValue;
		}

		/// <summary>
		/// The text of an opportunity notification template (sub key: the template id) and whether
		/// it is HTML (its integer value 1). With no template stored the text is empty.
		/// bResolveStringValue reads the stored text resolved, as ReadList does.
		/// </summary>
		internal void ReadOppNotifyTemplate(int templateId, out string template, out bool isHtml, bool bResolveStringValue)
		{
			bool bSaved = ResolveStringValue;
			ResolveStringValue = bResolveStringValue;
			ConfigSetting config = GetConfigSetting("", "", KEY_OPP_NOTIFY_TEMPLATE, Convert.ToString(templateId));
			ResolveStringValue = bSaved;
			template = null == config ? string.Empty : config.StringValue.m_sValue;
			// isHtml is true only for an existing row whose integer value is exactly 1.
			isHtml = null != config && 1 == config.IntegerValue.m_iValue;
		}

		/// <summary>Which users besides the team get the opportunity notifications (integer value 1: on).</summary>
		internal void ReadOppNotifyRecipients(out bool teamLeaderEnabled, out bool accountManagerEnabled, out bool assignedUserEnabled)
		{
			// Each recipient is on only when its row holds 1; a missing row counts as 0, off.
			teamLeaderEnabled = 1 == ReadIntegerSetting(KEY_OPP_NOTIFY_RECIPIENTS, SUBKEY_TEAM_LEADER, 0);
			accountManagerEnabled = 1 == ReadIntegerSetting(KEY_OPP_NOTIFY_RECIPIENTS, SUBKEY_ACCOUNT_MANAGER, 0);
			assignedUserEnabled = 1 == ReadIntegerSetting(KEY_OPP_NOTIFY_RECIPIENTS, SUBKEY_ASSIGNED_USER, 0);
		}

		// The status a new case starts with (0 when none is set).
		internal int GetDefaultCaseStatus()
		{
			return ReadIntegerSetting(KEY_CASE_STATUS, SUBKEY_DEFAULT, 0);
		}

		// Whether the status of a new case may be changed (yes unless the setting is 0).
		internal bool IsCaseStatusModifiable()
		{
			// A missing row defaults to 1, so the status stays modifiable unless a row stores 0.
			return 0 != ReadIntegerSetting(KEY_CASE_STATUS, SUBKEY_MODIFIABLE, 1);
		}

		/// <summary>
		/// Set the value of the configuration setting. Currently this function will only allow one configuration setting
		/// to be set at a time. If the configuration setting is not already present, one will be created, otherwise the
		/// current configuration setting will be updated.
		/// </summary>
		/// <param name="appCode">Application code.</param>
		/// <param name="taskCode">Task code.</param>
		/// <param name="keyCode">Key code.</param>
		/// <param name="subKeyCode">Sub key code.</param>
		/// <param name="nValue">Integer value.</param>
		public void SetConfigSetting(string appCode, string taskCode, string keyCode, string subKeyCode, int nValue)
		{
			// Reads the one matching row. A missing row is inserted with Flag 0 and the value; an
			// existing row is written only when its integer value differs, so setting 5 over a
			// stored 5 makes no database write.
			ConfigSetting config = GetConfigSetting(appCode, taskCode, keyCode, subKeyCode);

			if (null == config)
			{
				config = new ConfigSetting();

				config.ApplicationCode.m_sValue = appCode;
				config.TaskCode.m_sValue = taskCode;
				config.KeyCode.m_sValue = keyCode;
				config.SubKeyCode.m_sValue = subKeyCode;

				config.Flag.m_iValue = 0;
				config.IntegerValue.m_iValue = nValue;
				Insert(config);
			}
			else
			{
				MxInteger value = config.IntegerValue;

				if (value.m_iValue != nValue)
				{
					value.m_iValue = nValue;
					Update(config);
				}
			}
		}

		/// <summary>
		/// Set the value of the configuration setting. Currently this function will only allow one configuration setting
		/// to be set at a time. If the configuration setting is not already present, one will be created, otherwise the
		/// current configuration setting will be updated.
		/// </summary>
		/// <param name="appCode">Application code.</param>
		/// <param name="taskCode">Task code.</param>
		/// <param name="keyCode">Key code.</param>
		/// <param name="subKeyCode">Sub key code.</param>
		/// <param name="sValue">String value.</param>
		public void SetConfigSetting(string appCode, string taskCode, string keyCode, string subKeyCode, string sValue)
		{
			// String form of the same insert-or-update step; C# string inequality is ordinal and
			// case-sensitive, so "On" over a stored "on" is written.
			ConfigSetting config = GetConfigSetting(appCode, taskCode, keyCode, subKeyCode);

			if (null == config)
			{
				config = new ConfigSetting();

				config.ApplicationCode.m_sValue = appCode;
				config.TaskCode.m_sValue = taskCode;
				config.KeyCode.m_sValue = keyCode;
				config.SubKeyCode.m_sValue = subKeyCode;

				config.Flag.m_iValue = 0;
				config.StringValue.m_sValue = sValue;
				Insert(config);
			}
			else
			{
				bool bUpdate = (config.StringValue.m_sValue != sValue);

				if (bUpdate)
				{
					config.StringValue.m_sValue = sValue;
					Update(config);
				}
			}
		}

		/// <summary>
		/// Remove a configuration setting, this will instantly remove it from the database. 
		/// </summary>
		/// <param name="appCode">Application code.</param>
		/// <param name="taskCode">Task code.</param>
		/// <param name="keyCode">Key code.</param>
		/// <param name="subKeyCode">Sub key code.</param>
		public void RemoveConfigSetting(string appCode, string taskCode, string keyCode, string subKeyCode)
		{
			// A missing row is not an error; nothing happens.
			ConfigSetting config = GetConfigSetting(appCode, taskCode, keyCode, subKeyCode);

			if (null != config)
			{
				Delete(config);
			}
		}

		/// <summary>
		/// Set a Global setting value.
		/// </summary>
		/// <param name="eKey">Key</param>
		/// <param name="value">Value</param>
		public void SetGlobalSetting(string eKey, string value)
		{
			// Global settings are written through GlobalAccess with an empty first argument and
			// "AddressBook" as the second.
			new GlobalAccess().SetMaConfigString("", "AddressBook", eKey, value);
		}

		/// <summary>
		/// Set the document highlight source selected (MW or VntLib) by the current user.
		/// </summary>
		public void SetHelpContentSource(string userId, string source)
		{
            // Stored under "Config" with the user id as the name, so each user holds one value.
            new GlobalAccess().SetMaConfigString("", "Config", userId, source);
		}
        
        public void SetOauthTokens(string key, string userId, string consumer, string tokens)
        {
            // Only the key "OauthTokens", matched exactly and case-sensitively, is written, with
            // consumer as the first GlobalAccess argument; any other key does nothing.
            if (key.Equals("OauthTokens"))
            {
                GlobalAccess ga = new GlobalAccess();
                ga.SetMaConfigString(consumer, key, userId, tokens);
            }
        }

        /// <summary>
        /// Sets the value of the "Hide Mobile AutoLogin"
        /// </summary>
        public void SetHideMobileAutoLogin(string AddressBook, string value)
		{
			new GlobalAccess().SetMaConfigString("", AddressBook, "Hide Mobile AutoLogin", value);
		}

        /// <summary>
        /// Sets the value of the Mobile Credentials.
        /// </summary>
        public void SetMobileCredentials(string AddressBook, string key, string value)
        {            
            // The mobile and notification credential setters write whatever name the caller gives
            // under the address book, with no fixed setting name.
            new GlobalAccess().SetMaConfigString("", AddressBook, key, value);
        }

        /// <summary>
        /// Sets the value of the Notification Service credentials.
        /// </summary>
        public void SetNotificationServiceCredentials(string AddressBook, string key, string value)
        {
            new GlobalAccess().SetMaConfigString("", AddressBook, key, value);
        }

        /// <summary>
        /// Sets the value of the "Max Failure Attempts".
        /// </summary>
        public void SetMaxFailureAttemptNumber(string AddressBook, string value)
		{
			// The login-policy settings below are stored and read back as strings per address
			// book; callers parse any numbers themselves.
			new GlobalAccess().SetMaConfigString("", AddressBook, "Max Failure Attempts", value);
		}

		/// <summary>
		/// Sets the value of "Failure Lockout Duration"
		/// </summary>
		public void SetFailureLockoutDuration(string AddressBook, string value)
		{
			new GlobalAccess().SetMaConfigString("", AddressBook, "Failure Lockout Duration", value);
		}

		/// <summary>
		/// Sets the value of the "Password Min Length"
		/// </summary>
		public void SetPasswordMinLength(string AddressBook, string value)
		{
			new GlobalAccess().SetMaConfigString("", AddressBook, "Password Min Length", value);
		}

		/// <summary>
		/// Sets the value of the "Password Min Character Sets"
		/// </summary>
		public void SetPasswordMinCharacterSets(string AddressBook, string value)
		{
			new GlobalAccess().SetMaConfigString("", AddressBook, "Password Min Character Sets", value);
		}

		/// <summary>
		/// Returns the value of the "Max Failures Attempts"
		/// </summary>
		public String GetMaxFailureAttemptNumber(string AddressBook)
		{
			return new GlobalAccess().GetMaConfigString("", AddressBook, "Max Failure Attempts");
		}

		/// <summary>
		/// Returns the value of the "Failure Lockout Duration"
		/// </summary>
		public String GetFailureLockoutDuration(string AddressBook)
		{
			return new GlobalAccess().GetMaConfigString("", AddressBook, "Failure Lockout Duration");
		}

		/// <summary>
		/// Returns the value of the "Password Min Length"
		/// </summary>
		public String GetPasswordMinLength(string AddressBook)
		{
			return new GlobalAccess().GetMaConfigString("", AddressBook, "Password Min Length");
		}

		/// <summary>
		/// Returns the value of the "Password Min Character Sets"
		/// </summary>
		public String GetPasswordMinCharacterSets(string AddressBook)
		{
			return new GlobalAccess().GetMaConfigString("", AddressBook, "Password Min Character Sets");
		}



		/// <summary>
		/// Runs one query on the shared IConfig object and copies each selected row into a new
		/// ConfigSettingList. A null or empty search string applies no filters; otherwise
		/// ConfigSettingSearchString turns the text into filters on the object. iMaxRecords is
		/// passed straight to Select.
		/// </summary>
		public ConfigSettingList ReadList(string sSearchString, int iMaxRecords)
		{
			ConfigSetting pConfigSettingTemp;
			ConfigSettingList pConfigSettingList = new ConfigSettingList();

			try
			{
				m_pIConfig.Clear();
				if (sSearchString != null)
				{
					if (0 < sSearchString.Length)
					{
						new ConfigSettingSearchString(m_pMaHost, m_sLoginString, sSearchString).SetFilters(ref m_pIConfig);
					}
				}
				if (m_pIConfig.Select(iMaxRecords) != false)
				{
					do
					{
						pConfigSettingTemp = new ConfigSetting();
						// With ResolveStringValue on, each row object gets field labels from
						// fieldNamesResource before its values are copied in; GetConfigSetting
						// turns this off for its reads.
						if(ResolveStringValue)
							pConfigSettingTemp.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

						// A row is kept only when OverwriteFromExternalObject reports success;
						// rows it rejects are left out with no error.
						if (pConfigSettingTemp.OverwriteFromExternalObject(m_pIConfig))
						{
							pConfigSettingList.Add(pConfigSettingTemp);
						}
					}
					while (m_pIConfig.GetNext() != false);
					m_pIConfig.EndSelect();
				}
				else if (2007 != m_pIConfig.GetLastEventCode())
				{
					throw new MxMaAccessReadException(m_pIConfig.GetLastEventDesc());
				}
			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
			return pConfigSettingList;
		}

		/// <summary>
		/// Reads a list of configuration settings. Be aware that many configuration settings have encrypted data, its
		/// best to retrieve a list of config settings by "SubKey", for the config setting you need, and set the bool 
		/// ResolveStringValue to true, before you read the list, then set it to false again when you've finished.
		/// Failure to do this may result in the application becoming slow.
		/// </summary>
		/// <param name="sSearchString">The search string.</param>
		/// <returns>A list of configuration settings.</returns>
		public ConfigSettingList ReadList(string sSearchString)
		{
			return ReadList(sSearchString, 0);
		}

		/// <summary>
		/// Reads a list of configuration settings. Use with caution, as this could prove dangerous/resulting in the application
		/// to become slow, if too many config settings are returned.
		/// </summary>
		/// <returns>A list of configuration settings.</returns>
		public ConfigSettingList ReadList()
		{
			// An empty search string reaches ReadList with no filters set, so every row the
			// selection returns comes back.
			return ReadList("", 0);
		}


		/// <summary>
		/// Inserts a new Configuration Setting
		/// </summary>
		/// <param name="pConfigSetting">A Configuration Setting object containing the information to
		/// Insert.</param>
		public void Insert(ConfigSetting pConfigSetting)
		{
			// Copies pConfigSetting into the cleared object, with the second argument true where
			// Update passes false, inserts it, and copies the stored record back into
			// pConfigSetting. A failed copy throws MxSaveObjectPropsException; a failed insert
			// throws MxMaAccessInsertException with the object's event text.
			try
			{
				m_pIConfig.Clear();
				bool fieldAsses = false;
				if (pConfigSetting.CopyToExternalObject(m_pIConfig, true, ref fieldAsses))
				{
					if (m_pIConfig.Insert() != false)
					{
						pConfigSetting.OverwriteFromExternalObject(m_pIConfig);
					}
					else
					{
						throw new MxMaAccessInsertException(m_pIConfig.GetLastEventDesc());
					}
				}
				else
				{
					throw new MxSaveObjectPropsException();
				}
			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}

		/// <summary>
		/// Updates an existing Configuration Setting
		/// </summary>
		/// <param name="pConfigSetting">A Configuration Setting object containing the information to
		/// Update.</param>
		public void Update(ConfigSetting pConfigSetting)
		{
			// Finds the stored row by pConfigSetting's key, copies the object onto it and writes.
			// fieldAsses is set by CopyToExternalObject; when it comes back false nothing is
			// written and the object is not refreshed, but EndSelect still runs. No row for the
			// key throws MxFindObjectException.
			string sKeyTemp;
			bool fieldAsses = false;
			try
			{
				m_pIConfig.Clear();

				sKeyTemp = pConfigSetting.m_key.ToString();

				ConfigSetting.ConstructTypedObjectKey(ref m_pIConfig, sKeyTemp);
                if (m_pIConfig.Select(1))
				{
					if (pConfigSetting.CopyToExternalObject(m_pIConfig, false, ref fieldAsses))
					{
						if (fieldAsses)
						{
							// After a successful write the object is refreshed from the IConfig
							// object, so it carries what was stored.
							if (m_pIConfig.Update())
							{
								pConfigSetting.OverwriteFromExternalObject(m_pIConfig);
							}
							else
							{
								throw new MxMaAccessUpdateException(m_pIConfig.GetLastEventDesc());
							}
						}
					}
					else
					{
						throw new MxSaveObjectPropsException();
					}
					m_pIConfig.EndSelect();
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}


		/// <summary>
		/// Deletes a Configuration Setting
		/// </summary>
		/// <param name="sKey">A string containing the key to the Configuration Setting to delete.</param>
		public void Delete(string sKey)
		{
			// Checks the key type, then selects the single row for the key and deletes it; a
			// missing row throws MxFindObjectException and a failed delete
			// MxMaAccessDeleteException.
			try
			{
				MxKey key = new MxKey(sKey);
				bool bKeyValid = false;
				// Only configuration setting keys are accepted. The parsed key is disposed before
				// the type check throws, so an invalid key does not keep the MxKey alive.
				if (key.IsForObject(StringResourceManager.GetString("MxF3668_ConfigSetting")))
				{
					bKeyValid = true;
				}
				if (key != null)
					key.Dispose();
				if (bKeyValid == false)
				{
					throw new MxKeyTypeException(sKey);
				}
				m_pIConfig.Clear();
				ConfigSetting.ConstructTypedObjectKey(ref m_pIConfig, sKey);
				if (m_pIConfig.Select(1) != false)
				{
					if (m_pIConfig.Delete() == false)
					{
						throw new MxMaAccessDeleteException();
					}
				}
				else
				{
					throw new MxFindObjectException();
				}
            }
            catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}

		/// <summary>
		/// Deletes a Configuration Setting
		/// </summary>
		/// <param name="pConfigSetting">A configuration setting to delete.</param>
		public void Delete(ConfigSetting pConfigSetting)
		{
			// Deletes by the object's key with no key-type check, unlike Delete(string); the same
			// exceptions apply.
			try
			{
				m_pIConfig.Clear();
				ConfigSetting.ConstructTypedObjectKey(ref m_pIConfig, pConfigSetting.m_key.ToString());
				if (m_pIConfig.Select(1) != false)
				{
					if (m_pIConfig.Delete() == false)
					{
						throw new MxMaAccessDeleteException();
					}
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}

		/// <summary>
		/// With bDisposing false only the base runs and the IConfig object is left alone. With true
		/// the object is released first, and base.Dispose(true) runs in finally even when the
		/// release throws.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool bDisposing)
		{
			if (!bDisposing)
			{
				base.Dispose(false);
				return;
			}
			try
			{
				DisposeMiscellaneous();
			}
			finally
			{
				base.Dispose(true);
			}
		}
	}

}
