using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Data;
using System.Resources;
using System.Reflection;
using BridaTix;
using Valraria.SharedUtilities;


namespace Valraria.Data
{
	/// <summary>
	/// Class to read/update User and Resource records.
	/// </summary>
	public partial class UserAccess	: MxAbAccess
	{
		private Hashtable m_htID2Name;
		private IUsers m_pUsers;
		private IUserDetails m_pUserDetails;
		private IMECISyncScheduleTbl m_pMClientSyncScheduleTbl;
		private IConfig m_pConfig;
		private ConfigSettingAccess m_pConfigSettingAccess;
		private ArrayList m_pSortedUsersInSplitOwner;
		// Whether read users get their field labels attached; group readers made here inherit it.
		internal bool m_bCaching;

		/// <summary>The user id this access object's login connects as.</summary>
		private string GetLogin()
		{
			object userId = null;
			m_pMaHost.GetConnectionUserId(m_sLoginString, out userId);
			return userId == null ? "" : userId.ToString();
		}

		/// <summary>
		/// Construct a UserAccess object
		/// </summary>
		public UserAccess(IMaHost pMaHost, string sLoginString)
		{
			// Stays false until every field is set, so the finally block below can tell a failed
			// construction from a successful one.
			bool bOk = false;
			try
			{
				InitAbFields(ref pMaHost, sLoginString);
				m_pMClientSyncScheduleTbl = null;
				m_pConfig = null;
				m_pUsers = m_pMaHost.CreateObject("Users", m_sLoginString) as IUsers;
				m_pUserDetails = m_pMaHost.CreateObject("UserDtls", m_sLoginString) as IUserDetails;
				m_htID2Name = null;
				m_pConfigSettingAccess = null;
				bOk = true;
			}
			finally
			{
				// If construction throws, the caller never gets a reference to dispose, so the
				// base resources set up by InitAbFields are released here instead.
				if (!bOk) base.Dispose(true);
			}
		}

		#region Private methods

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources
		/// </summary>
		/// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions] 
		protected override void Dispose(bool disposing)
		{
			// The managed cleanup runs only on an explicit dispose. The finally block makes sure
			// the base class still releases its resources when a Clear or Release call throws.
			if ( disposing )
			{
				try
				{
					Disposing();
				}
				finally
				{
					// call base class
					base.Dispose(true);
				}
			}
			else
			{
				// call base class without doing our stuff
				base.Dispose(false);
			}
		}

		/// <summary>
		/// m_pUsers and m_pUserDetails are always created in the constructor, so they are not
		/// null-checked. The sync schedule table and config object are created lazily and may still
		/// be null.
		/// </summary>
		private void Disposing()
		{
			m_pUsers.Clear();
			m_pUserDetails.Clear();
			ReleaseComObject(m_pUsers);
			ReleaseComObject(m_pUserDetails);
			if ( null != m_pMClientSyncScheduleTbl )
			{
				m_pMClientSyncScheduleTbl.Clear();
				ReleaseComObject(m_pMClientSyncScheduleTbl);
			}
			if ( null != m_pConfig )
			{
				m_pConfig.Clear();
				ReleaseComObject(m_pConfig);
			}
		}


		#endregion


		#region Private User/UserDetails methods

		/// <summary>
		/// Fills one user with its detail row, display name and per-user config settings. The
		/// defaults are assigned before the settings are read, so a setting that is absent from the
		/// store keeps its default. If two rows share a sub key, the later row overwrites the
		/// earlier one.
		/// </summary>
		private void ReadListDetails(User pUser)
		{
			try
			{
				m_pUserDetails.Clear();
				m_pUserDetails.User_Id = User.GetUserIdFromKey(pUser.Key);
				if ( m_pUserDetails.Select(1) )
				{
					pUser.Load(m_pUserDetails);
				}
				// Runs whether or not a detail row was found.
				m_pUserDetails.EndSelect();

				using (ResourceAccess pResourceAccess = new ResourceAccess(m_pMaHost, m_sLoginString))
				{
					pUser.AlternateDisplayName.m_sValue = pResourceAccess.GetUserDisplayName(pUser.Key);
					// An empty alternate name falls back to the user id, so InternalDisplayName is
					// never left empty while the user id is set.
					if ( String.IsNullOrEmpty(pUser.AlternateDisplayName.m_sValue) )
					{
						pUser.InternalDisplayName = pUser.UserId.m_sValue;
					}
					else
					{
						pUser.InternalDisplayName = pUser.AlternateDisplayName.m_sValue;
					}
				}

				// Created on first use and then reused for the lifetime of this object.
				if ( null == m_pConfigSettingAccess )
				{
					m_pConfigSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
				}

				string sUserId = pUser.UserId.m_sValue;
				// Matches rows with an empty application code, a task code equal to this user's
				// id, and one of the four key codes handled in the loop below.
				string sSearchString = MxSearchString.MakeAND(
					MxSearchString.MakeEQ("ApplicationCode", ""),
					MxSearchString.MakeEQ("TaskCode", sUserId),
					MxSearchString.MakeOR(
						MxSearchString.MakeOR(MxSearchString.MakeEQ("KeyCode", "Calendar"), MxSearchString.MakeEQ("KeyCode", "Address")),
						MxSearchString.MakeOR(MxSearchString.MakeEQ("KeyCode", "MWD_STARTUP"), MxSearchString.MakeEQ("KeyCode", "MWD_LAYOUT"))));

				// defaults, used when the user has no stored setting
				pUser.Calendar.WorkingHoursFrom.m_iValue = 16;
				pUser.Calendar.WorkingHoursTo.m_iValue = 34;
				pUser.Calendar.AddressFormat.m_sValue = "";
				pUser.Calendar.FirstWeekOfYear.m_iValue = 3;
				pUser.Calendar.IncludeiCalAttachment.ValueNoCheck = false;
				pUser.HiddenFields.MWD_STARTUP = 1;
				pUser.HiddenFields.MWD_LAYOUT = "";

				ConfigSettingList pSettingList = m_pConfigSettingAccess.ReadList(sSearchString);
				foreach (ConfigSetting pSetting in pSettingList)
				{
					string sKeyCode = pSetting.KeyCode.m_sValue;
					string sSubKeyCode = pSetting.SubKeyCode.m_sValue;

					// Key and sub key codes are compared case-insensitively, so "calendar" and
					// "Calendar" are treated the same.
					if ( 0 == String.Compare(sKeyCode, "Calendar", true) )
					{
						if ( 0 == String.Compare(sSubKeyCode, "FirstWeekOfYear", true) )
						{
							pUser.Calendar.FirstWeekOfYear.m_iValue = pSetting.IntegerValue.m_iValue;
						}
						else if ( 0 == String.Compare(sSubKeyCode, "WorkingHoursFrom", true) )
						{
							pUser.Calendar.WorkingHoursFrom.m_iValue = pSetting.IntegerValue.m_iValue;
						}
						else if ( 0 == String.Compare(sSubKeyCode, "WorkingHoursTo", true) )
						{
							pUser.Calendar.WorkingHoursTo.m_iValue = pSetting.IntegerValue.m_iValue;
						}
						else if ( 0 == String.Compare(sSubKeyCode, "IncludeiCalAttachment", true) )
						{
							// Any nonzero stored value counts as true.
							pUser.Calendar.IncludeiCalAttachment.ValueNoCheck = 0 != pSetting.IntegerValue.m_iValue;
						}
					}
					else if ( 0 == String.Compare(sKeyCode, "Address", true) )
					{
						if ( 0 == String.Compare(sSubKeyCode, "Format", true) )
						{
							pUser.Calendar.AddressFormat.m_sValue = pSetting.StringValue.m_sValue;
						}
					}
					else if ( 0 == String.Compare(sKeyCode, "MWD_STARTUP", true) )
					{
						// The MWD keys are read only from rows with an empty sub key. Rows for
						// these keys that carry a sub key are ignored.
						if ( String.IsNullOrEmpty(sSubKeyCode) )
						{
							pUser.HiddenFields.MWD_STARTUP = pSetting.IntegerValue.m_iValue;
						}
					}
					else if ( 0 == String.Compare(sKeyCode, "MWD_LAYOUT", true) )
					{
						if ( String.IsNullOrEmpty(sSubKeyCode) )
						{
							pUser.HiddenFields.MWD_LAYOUT = pSetting.StringValue.m_sValue;
						}
					}
				}
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}

		/// <summary>
		/// Keeps both name fields in step. A non-empty resource name is used for both. An empty one
		/// makes the user id the internal name and clears the alternate name.
		/// </summary>
		private void InternalSetDisplayName(ref User pUser, string sResourceDisplayName)
		{ 
			int iLength = sResourceDisplayName.Length;
			if ( 0 < iLength )
			{
				pUser.InternalDisplayName = sResourceDisplayName;
				pUser.AlternateDisplayName.m_sValue = sResourceDisplayName;
			}
			else
			{
				pUser.InternalDisplayName = pUser.UserId.m_sValue;
				pUser.AlternateDisplayName.m_sValue = "";
			}
		}

		/// <summary>
		/// Loads e-mail addresses for the whole list, then copies UserId into Id for each entry.
		/// </summary>
		private void ReadListCalendar(ref AppMemberList pCalUserList)
		{
			AppointmentAccess cAccess = new AppointmentAccess(m_pMaHost, m_sLoginString);
			string sUserKey;
			AppMemberList pAppMemberList = pCalUserList;
			
			cAccess.PopulateUserEmailAddresses(pAppMemberList);

			// Appointment user list userid and shortname are the same thing.
			foreach ( User pCalUser in pCalUserList)
			{
				sUserKey = pCalUser.UserId.m_sValue;
				pCalUser.Id = sUserKey;
			}

		}

		/// <summary>
		/// Deletes every detail row for this user with contact number 0. Select(0) puts no limit on
		/// the number of rows.
		/// </summary>
		private void DeleteUserDetailRecords(string userKey)
		{
			try
			{
				IDetail pDetail = m_pMaHost.CreateObject("MxDetail", m_sLoginString) as IDetail;
				pDetail.Clear();
				pDetail.Client_Id = User.GetUserIdFromKey(userKey);
				pDetail.Contact_Number = 0;
				if ( pDetail.Select(0) )
				{
					do
					{
						pDetail.Delete();
					} while ( pDetail.GetNext() );
					pDetail.EndSearch();
				}
				ReleaseComObject(pDetail);
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}

		/// <summary>
		/// An empty or null target leaves all notes unchanged.
		/// </summary>
		private void TransferNoteOwnership(string userKey, string transferToKey)
		{
			if ( String.IsNullOrEmpty(transferToKey) )
			{
				return;
			}

			try
			{
				NoteAccess pNoteAccess = new NoteAccess(m_pMaHost, m_sLoginString);
				// A note matches if the user is its owner or holds its read access. Each field is
				// replaced on its own, and every matched note is written back even when only one
				// field changed.
				NoteList pNoteList = pNoteAccess.ReadList(MxSearchString.MakeOR(MxSearchString.MakeEQ("Owner", userKey), MxSearchString.MakeEQ("ReadAccess", userKey)));
				foreach (Note pNote in pNoteList)
				{
					if ( pNote.Owner.m_sValue == userKey )
					{
						pNote.Owner.Value = transferToKey;
					}
					if ( pNote.ReadAccess.m_sValue == userKey )
					{
						pNote.ReadAccess.Value = transferToKey;
					}
					pNoteAccess.Update(pNote, false);
				}
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}

		/// <summary>
		/// An empty or null target leaves case assignments unchanged.
		/// </summary>
		private void TransferCaseOwnership(string userKey, string transferToKey)
		{
			if ( String.IsNullOrEmpty(transferToKey) )
			{
				return;
			}

			try
			{
				CSCaseAccess pCaseAccess = new CSCaseAccess(m_pMaHost, m_sLoginString);
				foreach (CSCase pCase in pCaseAccess.ReadList(MxSearchString.MakeEQ("AssignedTo", userKey)))
				{
					pCase.AssignedTo.m_sValue = transferToKey;
					string sEmpty = "";
					// Each case reassigned to the user is written back with empty strings for the
					// two text arguments.
					pCaseAccess.Update(pCase, sEmpty, sEmpty, true);
				}
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}

		/// <summary>
		/// Built once and cached for the life of this object, so resources added later are not
		/// seen. Ids are stored in upper case so that lookups can ignore case. If an id appears
		/// more than once, its first name is kept.
		/// </summary>
		private void BuildUserIdToNameMap()
		{
			if ( null != m_htID2Name )
			{
				return;
			}

			m_htID2Name = new Hashtable();
			IResources pResources = m_pMaHost.CreateObject("Resources", m_sLoginString) as IResources;
			pResources.Clear();
			pResources.Record_Type = 1;
			if ( pResources.Select(0) )
			{
				do
				{
					string sId = pResources.Resource_Id.ToUpper();
					if ( !m_htID2Name.Contains(sId) )
					{
						m_htID2Name.Add(sId, pResources.Name);
					}
				} while ( pResources.GetNext() );
				pResources.EndSelect();
			}
			pResources.Clear();
			ReleaseComObject(pResources);
		}

		private void UpdateResourceDisplayName(User pUser)
		{
			try
			{
				ResourceAccess pResourceAccess = new ResourceAccess(m_pMaHost, m_sLoginString);
				pResourceAccess.UpdateUser(pUser.Key, pUser.AlternateDisplayName.m_sValue);
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}

		/// <summary>
		/// Writes the alternate display name and the calendar, address and wireless settings. An
		/// existing setting is updated only when its value differs, and its Flag is reset to 0 at
		/// that point. A missing setting is inserted.
		/// </summary>
		private void UpdateDisplayName(User pUser)
		{
			try
			{
				ResourceAccess pResourceAccess = new ResourceAccess(m_pMaHost, m_sLoginString);
				pResourceAccess.UpdateUser(pUser.Key, pUser.AlternateDisplayName.m_sValue);

				if ( null == m_pConfigSettingAccess )
				{
					m_pConfigSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
				}

				ConfigSetting pSetting = null;

				// first week of year
				pSetting = m_pConfigSettingAccess.GetConfigSetting("", pUser.UserId.m_sValue, "Calendar", "FirstWeekOfYear");
				if ( null != pSetting )
				{
					if ( pUser.Calendar.FirstWeekOfYear.m_iValue != pSetting.IntegerValue.m_iValue )
					{
						pSetting.Flag.m_iValue = 0;
						pSetting.IntegerValue.m_iValue = pUser.Calendar.FirstWeekOfYear.m_iValue;
						m_pConfigSettingAccess.Update(pSetting);
					}
				}
				else
				{
					pSetting = new ConfigSetting();
					pSetting.ApplicationCode.m_sValue = "";
					pSetting.TaskCode.m_sValue = pUser.UserId.m_sValue;
					pSetting.KeyCode.m_sValue = "Calendar";
					pSetting.SubKeyCode.m_sValue = "FirstWeekOfYear";
					pSetting.Flag.m_iValue = 0;
					pSetting.IntegerValue.m_iValue = pUser.Calendar.FirstWeekOfYear.m_iValue;
					m_pConfigSettingAccess.Insert(pSetting);
				}

				// working hours from
				pSetting = m_pConfigSettingAccess.GetConfigSetting("", pUser.UserId.m_sValue, "Calendar", "WorkingHoursFrom");
				if ( null != pSetting )
				{
					if ( pUser.Calendar.WorkingHoursFrom.m_iValue != pSetting.IntegerValue.m_iValue )
					{
						pSetting.Flag.m_iValue = 0;
						pSetting.IntegerValue.m_iValue = pUser.Calendar.WorkingHoursFrom.m_iValue;
						m_pConfigSettingAccess.Update(pSetting);
					}
				}
				else
				{
					pSetting = new ConfigSetting();
					pSetting.ApplicationCode.m_sValue = "";
					pSetting.TaskCode.m_sValue = pUser.UserId.m_sValue;
					pSetting.KeyCode.m_sValue = "Calendar";
					pSetting.SubKeyCode.m_sValue = "WorkingHoursFrom";
					pSetting.Flag.m_iValue = 0;
					pSetting.IntegerValue.m_iValue = pUser.Calendar.WorkingHoursFrom.m_iValue;
					m_pConfigSettingAccess.Insert(pSetting);
				}

				// working hours to
				pSetting = m_pConfigSettingAccess.GetConfigSetting("", pUser.UserId.m_sValue, "Calendar", "WorkingHoursTo");
				if ( null != pSetting )
				{
					if ( pUser.Calendar.WorkingHoursTo.m_iValue != pSetting.IntegerValue.m_iValue )
					{
						pSetting.Flag.m_iValue = 0;
						pSetting.IntegerValue.m_iValue = pUser.Calendar.WorkingHoursTo.m_iValue;
						m_pConfigSettingAccess.Update(pSetting);
					}
				}
				else
				{
					pSetting = new ConfigSetting();
					pSetting.ApplicationCode.m_sValue = "";
					pSetting.TaskCode.m_sValue = pUser.UserId.m_sValue;
					pSetting.KeyCode.m_sValue = "Calendar";
					pSetting.SubKeyCode.m_sValue = "WorkingHoursTo";
					pSetting.Flag.m_iValue = 0;
					pSetting.IntegerValue.m_iValue = pUser.Calendar.WorkingHoursTo.m_iValue;
					m_pConfigSettingAccess.Insert(pSetting);
				}

				// iCal attachment flag
				int iIncludeiCal = pUser.Calendar.IncludeiCalAttachment.Value ? 1 : 0;
				pSetting = m_pConfigSettingAccess.GetConfigSetting("", pUser.UserId.m_sValue, "Calendar", "IncludeiCalAttachment");
				if ( null != pSetting )
				{
					// Normalizes the stored value to 0 or 1 before comparing. For example, a
					// stored 5 with the flag true counts as equal, so nothing is written.
					int iStored = (0 == pSetting.IntegerValue.m_iValue) ? 0 : 1;
					if ( iIncludeiCal != iStored )
					{
						pSetting.Flag.m_iValue = 0;
						pSetting.IntegerValue.m_iValue = iIncludeiCal;
						m_pConfigSettingAccess.Update(pSetting);
					}
				}
				else
				{
					pSetting = new ConfigSetting();
					pSetting.ApplicationCode.m_sValue = "";
					pSetting.TaskCode.m_sValue = pUser.UserId.m_sValue;
					pSetting.KeyCode.m_sValue = "Calendar";
					pSetting.SubKeyCode.m_sValue = "IncludeiCalAttachment";
					pSetting.Flag.m_iValue = 0;
					pSetting.IntegerValue.m_iValue = iIncludeiCal;
					m_pConfigSettingAccess.Insert(pSetting);
				}

				// address format is only written when there is no setting yet
				pSetting = m_pConfigSettingAccess.GetConfigSetting("", pUser.UserId.m_sValue, "Address", "Format");
				// The address format is only inserted, never updated. A null format is not
				// written.
				if ( null == pSetting && null != pUser.Calendar.AddressFormat.m_sValue )
				{
					pSetting = new ConfigSetting();
					pSetting.ApplicationCode.m_sValue = "";
					pSetting.TaskCode.m_sValue = pUser.UserId.m_sValue;
					pSetting.KeyCode.m_sValue = "Address";
					pSetting.SubKeyCode.m_sValue = "Format";
					pSetting.Flag.m_iValue = 0;
					pSetting.StringValue.m_sValue = pUser.Calendar.AddressFormat.m_sValue;
					m_pConfigSettingAccess.Insert(pSetting);
				}

				// wireless startup
				pSetting = m_pConfigSettingAccess.GetConfigSetting("", pUser.UserId.m_sValue, "MWD_STARTUP", "");
				if ( null != pSetting )
				{
					if ( pUser.HiddenFields.MWD_STARTUP != pSetting.IntegerValue.m_iValue )
					{
						pSetting.Flag.m_iValue = 0;
						pSetting.IntegerValue.m_iValue = pUser.HiddenFields.MWD_STARTUP;
						m_pConfigSettingAccess.Update(pSetting);
					}
				}
				else
				{
					pSetting = new ConfigSetting();
					pSetting.ApplicationCode.m_sValue = "";
					pSetting.TaskCode.m_sValue = pUser.UserId.m_sValue;
					pSetting.KeyCode.m_sValue = "MWD_STARTUP";
					pSetting.SubKeyCode.m_sValue = "";
					pSetting.Flag.m_iValue = 0;
					pSetting.IntegerValue.m_iValue = pUser.HiddenFields.MWD_STARTUP;
					m_pConfigSettingAccess.Insert(pSetting);
				}

				// wireless layout
				pSetting = m_pConfigSettingAccess.GetConfigSetting("", pUser.UserId.m_sValue, "MWD_LAYOUT", "");
				if ( null != pSetting )
				{
					if ( pUser.HiddenFields.MWD_LAYOUT != pSetting.StringValue.m_sValue )
					{
						pSetting.Flag.m_iValue = 0;
						pSetting.StringValue.m_sValue = pUser.HiddenFields.MWD_LAYOUT;
						m_pConfigSettingAccess.Update(pSetting);
					}
				}
				else if ( null != pUser.HiddenFields.MWD_LAYOUT )
				{
					pSetting = new ConfigSetting();
					pSetting.ApplicationCode.m_sValue = "";
					pSetting.TaskCode.m_sValue = pUser.UserId.m_sValue;
					pSetting.KeyCode.m_sValue = "MWD_LAYOUT";
					pSetting.SubKeyCode.m_sValue = "";
					pSetting.Flag.m_iValue = 0;
					pSetting.StringValue.m_sValue = pUser.HiddenFields.MWD_LAYOUT;
					m_pConfigSettingAccess.Insert(pSetting);
				}
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}
		#endregion


		#region Read lists of users

		/// <summary>
		/// This method returns a list of users objects read from the database.
		/// The number of records returned is limited to iMaxRecords.
		/// If iMaxRecords is 0, all users of the specified name is returned.
		/// The search string is case-insensitive.
		/// </summary>
		public UserList ReadList(string sSearchString, int iMaxRecords)
		{
			User pUser = null;
			UserList pUserList = new UserList();

			try
			{
				m_pUsers.Clear();
				if(null != sSearchString)
				{
					int iStart = 0;
					int iEnd = sSearchString.Length;
					if( iStart<iEnd )
					{
						new UserSearchString(m_pMaHost,m_sLoginString,sSearchString).SetFilters(ref m_pUsers);
					}
				}
				// Event code 2007 means no rows were found, so an empty list is returned instead
				// of an exception.
				if ( m_pUsers.Select(iMaxRecords) )
				{
					do
					{
						pUser = new User();

						pUser.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

						if ( pUser.Load(m_pUsers) )
						{
							InternalSetDisplayName(ref pUser, m_pUsers.User_DisplayName);
							pUser.Details.EmailAddress.Value = m_pUsers.User_Email_Address;
						
							pUserList.Add(pUser);
						}

					} while ( m_pUsers.GetNext() );
					m_pUsers.EndSelect();

					// Details are read only after the user cursor is closed. Each user then costs
					// one detail select, one resource lookup and one settings read.
					foreach (User name in pUserList)
					{
						ReadListDetails(name);
					}

				}
				else if (2007 != m_pUsers.GetLastEventCode())
				{
					// 2007 will be returned if there are no records found.
					throw new MxMaAccessReadException(m_pUsers.GetLastEventDesc());
				}
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
			return pUserList;
		}

		/// <summary>
		/// Just a simple wrapper. Passes this call to the corresponding ReadList().
		/// The search string is case-insensitive.
		/// </summary>
		public UserList ReadList(string sSearchString)
		{
			return ReadList(sSearchString, 0);
		}

		/// <summary>
		/// Just a simple wrapper. Passes this call to the corresponding ReadList().
		/// </summary>
		public UserList ReadList()
		{
			return ReadList("");
		}


		#endregion


		#region Read lightweight lists of Users

		/// <summary>
		/// This method returns a list of lite-weight user objects read from the database.
		/// The number of records returned is limited to iMaxRecords.
		/// If iMaxRecords is 0, all users of the specified name is returned.
		/// The search string is case-insensitive.
		/// </summary>
		public UserList ReadListLight(string sSearchString, int iMaxRecords)
		{
			UserList pUserList = new UserList();
			User pUser = null;

			try
			{
				m_pUsers.Clear();
				if(null != sSearchString)
				{
					int iStart = 0;
					int iEnd = sSearchString.Length;
					if( iStart<iEnd )
					{
						new UserSearchString(m_pMaHost,m_sLoginString,sSearchString).SetFilters(ref m_pUsers);
					}
				}
				if ( m_pUsers.Select(iMaxRecords) )
				{
					// Maps each UserId to its position in pUserList. Hashtable.Add throws
					// ArgumentException if two rows share the same UserId.
					Hashtable htIndexList = new Hashtable();
					int iIndex = 0;

					do
					{
                        pUser = new User();

						// The light read attaches field caching only when m_bCaching is set.
						// ReadList always attaches it.
						if (m_bCaching)
						{
							pUser.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
						}
						
                        if ( pUser.Load(m_pUsers) )
						{
							InternalSetDisplayName(ref pUser, m_pUsers.User_DisplayName);
							pUser.Details.EmailAddress.Value = m_pUsers.User_Email_Address;
						
							pUserList.Add(pUser);

							string sIndexKey = pUser.UserId.m_sValue;
							htIndexList.Add(sIndexKey, iIndex);
							iIndex++;
						}

					} while ( m_pUsers.GetNext() );
					m_pUsers.EndSelect();

					m_pUserDetails.Clear();
					// With more than 20 users no id filter is set, so the details select scans
					// rows without that filter, and the hashtable lookup drops rows that do not
					// belong to listed users.
					int iCount = pUserList.Count;
					// Limit the enum to 20 at a go.
					if ( iCount <= 20 )
					{
						// Generate the enum list.
						StringBuilder sb = new StringBuilder();
						sb.Append("'" + User.GetUserIdFromKey(pUserList[0].Key) + "'");
						for ( int i=1; i<iCount; i++ )
						{
							sb.Append(",'");
							sb.Append(User.GetUserIdFromKey(pUserList[i].Key));
							sb.Append("'");
						}
						string sEnumKeyList = sb.ToString();
						// build the enum string for MAPI
						m_pUserDetails.SetEnumValue("User_Id", sEnumKeyList);
					}

					// The same iMaxRecords limit also applies to this details select.
					if ( m_pUserDetails.Select(iMaxRecords) )
					{
						do
						{
							// The lookup uses the exact string, so a detail User_Id that differs
							// in case from UserId is skipped.
							if ( htIndexList.ContainsKey(m_pUserDetails.User_Id) )
							{
								pUserList[(int)htIndexList[m_pUserDetails.User_Id]].Load(m_pUserDetails);
							}
						}
						while ( m_pUserDetails.GetNext() );
						m_pUserDetails.EndSelect();
					}

					// Set internal display name
		            foreach (User pUserName in pUserList)
		            {
						string sAltDisplayName = pUserName.AlternateDisplayName.m_sValue;
						if ( String.IsNullOrEmpty(sAltDisplayName) )
						{
							string sUserId =pUserName.UserId.m_sValue;
							
							pUserName.InternalDisplayName = sUserId;
						}
						else
						{
							string sResourceDisplayName = pUserName.AlternateDisplayName.m_sValue;
							pUserName.InternalDisplayName = sResourceDisplayName;
						}
		            }

				}
				else if (2007 != m_pUsers.GetLastEventCode())
				{
					// 2007 will be returned if there are no records found.
					throw new MxMaAccessReadException(m_pUsers.GetLastEventDesc());
				}
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
			return pUserList;
		}

		/// <summary>
		/// Just a simple wrapper. Passes this call to the corresponding ReadListLight().
		/// The search string is case-insensitive.
		/// </summary>
		public UserList ReadListLight(string sSearchString)
		{
			return ReadListLight(sSearchString, 0);
		}

		/// <summary>
		/// Just a simple wrapper. Passes this call to the corresponding ReadListLight().
		/// </summary>
		public UserList ReadListLight()
		{
			return ReadListLight("", 0);
		}


		#endregion


		#region User Group Methods

		/// <summary>
		/// This method returns a list of groups the user is a member of.
		/// The userKey cannot be null.
		/// </summary>
		public GroupList ReadGroupList(string sUserKey)
		{
			// The key is checked before any query, so a key that is not a user key throws
			// MxKeyTypeException.
			using(MxKey pKey = new MxKey(sUserKey))
			{
				if(pKey.IsForObject(MaGlobal.StandardObjectKeys.OBJECT_USER) == false)
				{
					throw new MxKeyTypeException(sUserKey);
				}

				using(GroupAccess pGroupAccess = new GroupAccess(m_pMaHost, m_sLoginString))
				{
					// The group reader inherits this object's caching setting.
					pGroupAccess.m_bCaching = m_bCaching;

					String sSearchString = MxSearchString.MakeKEY(sUserKey);
					return pGroupAccess.ReadList(sSearchString, 0);
				}
			}
		}

		/// <summary>
		/// This method returns a list of groups the user is a member of.
		/// The user cannot be null and must have a valid user key.
		/// </summary>
		public GroupList ReadGroupList(User pUser)
		{
			// Throws if pUser is null.
			string sUserKey = pUser.m_key.ToString();
			return ReadGroupList(sUserKey);
		}

		#endregion


		#region Very Special Methods for Valraria 10.0

		/// <summary>
		/// Reads a list of users with pegboard timers active, along
		/// with the details of their timer.
		/// </summary>
		public UserList ReadPegboardUsersList()
		{
			return ReadPegboardUsersList(0);
		}
 
		/// <summary>
		/// Reads a list of users with pegboard timers active, along
		/// with the details of their timer.  max records limit
		/// </summary>
		public UserList ReadPegboardUsersList(int iMaxRecords)
		{
			return ReadPegboardUsers(iMaxRecords);
		}
 
		#endregion
 

		#region Read Logged In User

		/// <summary>
		/// This method gets the logged in user record.
		/// </summary>
		public User ReadLoggedInUser()
		{
			try
			{
				string sLogin = GetLogin();
				// Limited to one row. The first matching user is returned, and if there is none
				// MxFindObjectException is thrown.
				using(UserList pUserList = ReadList(MxSearchString.MakeEQ("User_Id", sLogin),1))
				{
					foreach (User user in pUserList)
					{
						return user;
					}
				}
				throw new MxFindObjectException();
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}

		/// <summary>
		/// This method gets the logged in user record limited fields, for better performance.
		/// </summary>
		public User ReadLoggedInUserLight()
		{
			try
			{
				string sLogin = GetLogin();
				// Same as ReadLoggedInUser but uses the light read, so the calendar and wireless
				// settings are not loaded.
				using(UserList pUserList = ReadListLight(MxSearchString.MakeEQ("User_Id", sLogin),1))
				{
					foreach (User user in pUserList)
					{
						return user;
					}
				}
				throw new MxFindObjectException();
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}


		#endregion


		#region AppMember list methods

		/// <summary>
		/// Reads a list of calendar appmembers created by the user that have sharing read.
		/// </summary>
		public AppMemberList ReadCalendarAppMemberReadList(string sUserKey)
		{
			User pUser = null;
			AppMemberList pCalUserList = new AppMemberList();
			try
			{
				m_pUsers.Clear();
				string sUserId = GetUserId(sUserKey);
				m_pUsers.User_Id = sUserId;
				if ( m_pUsers.SelectCalendarUserReadList() )
				{
					do
					{
						pUser = new User();
						pUser.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

						if ( pUser.Load(m_pUsers) )
						{
							string sId = pUser.UserId.m_sValue;
							InternalSetDisplayName(ref pUser, GetUsersFriendlyName(sId));
							pCalUserList.Add(pUser);
						}

					} while ( m_pUsers.GetNext() );
					m_pUsers.EndSelect();

					ReadListCalendar(ref pCalUserList);
				}
				else if (2007 != m_pUsers.GetLastEventCode())
				{
					// 2007 will be returned if there are no records found.
					throw new MxMaAccessReadException(m_pUsers.GetLastEventDesc());
				}			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
			
			// The OptionAccess filter runs outside the try block, so a COMException thrown here is
			// not wrapped.
			new OptionAccess(m_pMaHost,m_sLoginString).FilterAppMembersByUniverse(ref pCalUserList);

			return pCalUserList;
		}

		/// <summary>
		/// Reads a list of calendar appmembers created by the user that have sharing modify.
		/// </summary>
		public AppMemberList ReadCalendarAppMemberModifyList(string sUserKey)
		{
			User pUser = null;
			AppMemberList pCalUserList = new AppMemberList();
			try
			{
				m_pUsers.Clear();
				string sUserId = GetUserId(sUserKey);
				m_pUsers.User_Id = sUserId;
				if ( m_pUsers.SelectCalendarUserModifyList() )
				{
					do
					{
						pUser = new User();
						pUser.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

						if ( pUser.Load(m_pUsers) )
						{
							string sId = pUser.UserId.m_sValue;
							InternalSetDisplayName(ref pUser, GetUsersFriendlyName(sId));
							pCalUserList.Add(pUser);
						}

					} while ( m_pUsers.GetNext() );
					m_pUsers.EndSelect();

					ReadListCalendar(ref pCalUserList);
				}
				else if (2007 != m_pUsers.GetLastEventCode())
				{
					// 2007 will be returned if there are no records found.
					throw new MxMaAccessReadException(m_pUsers.GetLastEventDesc());
				}			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
			
			new OptionAccess(m_pMaHost,m_sLoginString).FilterAppMembersByUniverse(ref pCalUserList);

			return pCalUserList;
		}


		#endregion


		#region User list methods


		/// <summary>
		/// Reads a list of calendar users created by the user that have sharing read.
		/// </summary>
		public UserList ReadCalendarUserReadList(string sUserKey)
		{
			User pUser = null;
			UserList pCalUserList = new UserList();
			try
			{
				m_pUsers.Clear();
				string sUserId = GetUserId(sUserKey);
				m_pUsers.User_Id = sUserId;
				if ( m_pUsers.SelectCalendarUserReadList() )
				{
					while(true)
					{
						pUser = new User();
						pUser.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

						if ( pUser.Load(m_pUsers) )
						{
							string sId = pUser.UserId.m_sValue;
							InternalSetDisplayName(ref pUser, GetUsersFriendlyName(sId));
							pCalUserList.Add(pUser);
						}

						if ( !(m_pUsers.GetNext()) )
						{
							break;
						}
					}
					m_pUsers.EndSelect();

				}
				else if (2007 != m_pUsers.GetLastEventCode())
				{
					// 2007 will be returned if there are no records found.
					throw new MxMaAccessReadException(m_pUsers.GetLastEventDesc());
				}			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
			
			new OptionAccess(m_pMaHost,m_sLoginString).FilterUsersByUniverse(ref pCalUserList);

			return pCalUserList;
		}

		/// <summary>
		/// Reads a list of calendar users created by the user that have sharing modified.
		/// </summary>
		public UserList ReadCalendarUserModifyList(string sUserKey)
		{
			User pUser = null;
			UserList pCalUserList = new UserList();
			try
			{
				m_pUsers.Clear();
				string sUserId = GetUserId(sUserKey);
				m_pUsers.User_Id = sUserId;
				if ( m_pUsers.SelectCalendarUserModifyList() )
				{
					while(true)
					{
						pUser = new User();
						pUser.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

						if ( pUser.Load(m_pUsers) )
						{
							string sId = pUser.UserId.m_sValue;
							InternalSetDisplayName(ref pUser, GetUsersFriendlyName(sId));
							pCalUserList.Add(pUser);
						}

						if ( !(m_pUsers.GetNext()) )
						{
							break;
						}
					}
					m_pUsers.EndSelect();

				}
				else if (2007 != m_pUsers.GetLastEventCode())
				{
					// 2007 will be returned if there are no records found.
					throw new MxMaAccessReadException(m_pUsers.GetLastEventDesc());
				}			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
			
			new OptionAccess(m_pMaHost,m_sLoginString).FilterUsersByUniverse(ref pCalUserList);

			return pCalUserList;
		}

		/// <summary>
		/// Reads a list of hotlist users created by the user that have sharing read.
		/// </summary>
		public UserList ReadHotlistUserReadList(string sUserKey)
		{
			User pUser = null;
			UserList pCalUserList = new UserList();
			try
			{
				string sUserId = GetUserId(sUserKey);
				m_pUsers.User_Id = sUserId;
				if ( m_pUsers.SelectHotlistUserReadList() )
				{
					while(true)
					{
						pUser = new User();
						pUser.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

						if ( pUser.Load(m_pUsers) )
						{
							string sIdum = pUser.UserId.m_sValue;
							InternalSetDisplayName(ref pUser, GetUsersFriendlyName(sIdum));
							pCalUserList.Add(pUser);
						}

						if ( !(m_pUsers.GetNext()) )
						{
							break;
						}
					}
					m_pUsers.EndSelect();

				}
				else if (2007 != m_pUsers.GetLastEventCode())
				{
					// 2007 will be returned if there are no records found.
					throw new MxMaAccessReadException(m_pUsers.GetLastEventDesc());
				}			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
			
			new OptionAccess(m_pMaHost,m_sLoginString).FilterUsersByUniverse(ref pCalUserList);

			return pCalUserList;
		}

		/// <summary>
		/// Reads a list of hotlist users created by the user that have sharing modified.
		/// </summary>
		public UserList ReadHotlistUserModifyList(string sUserKey)
		{
			User pUser = null;
			UserList pCalUserList = new UserList();
			try
			{
				string sUserId = GetUserId(sUserKey);
				m_pUsers.User_Id = sUserId;
				if ( m_pUsers.SelectHotlistUserModifyList() )
				{
					while(true)
					{
						pUser = new User();
						pUser.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);

						if ( pUser.Load(m_pUsers) )
						{
							string sIdum = pUser.UserId.m_sValue;
							InternalSetDisplayName(ref pUser, GetUsersFriendlyName(sIdum));
							pCalUserList.Add(pUser);
						}

						if ( !(m_pUsers.GetNext()) )
						{
							break;
						}
					}
					m_pUsers.EndSelect();

				}
				else if (2007 != m_pUsers.GetLastEventCode())
				{
					// 2007 will be returned if there are no records found.
					throw new MxMaAccessReadException(m_pUsers.GetLastEventDesc());
				}			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
			
			new OptionAccess(m_pMaHost,m_sLoginString).FilterUsersByUniverse(ref pCalUserList);

			return pCalUserList;
		}


		#endregion


		#region Get User

		/// <summary>
		/// Gets a user object if the user is found by the passed-in userKey.
		/// </summary>
		public User GetUser(string userKey)
		{
			try
			{
				// Unlike ReadLoggedInUser, this returns null when no user matches.
				string sUserId = User.GetUserIdFromKey(userKey);
				UserList pList = ReadList(MxSearchString.MakeEQ("User_Id", sUserId), 1);
				if(null != pList && 0 < pList.Count)
				{
					return pList[0];
				}

				return null;
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}


		#endregion


		#region Get User Email Address

		/// <summary>
		/// Gets the email address for the user with the passed-in userKey.
		/// </summary>
		public string GetUserEmailAddress(string userKey)
		{
			// Stays empty when the user is not found.
			string sEmailAddress = "";

			try
			{
				m_pUsers.Clear();
				m_pUsers.User_Id = User.GetUserIdFromKey(userKey);
				if(m_pUsers.Select(1))
				{
					sEmailAddress = m_pUsers.User_Email_Address;
				}
				m_pUsers.EndSelect();
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}

			return sEmailAddress;
		}


		#endregion


		#region CRUD Methods

		/// <summary>
		/// Inserts a new user record in the database.
		/// </summary>
		public void Insert(User pUser)
		{
			// Refuses to insert when a row with the same key already exists.
			try
			{
				m_pUsers.Clear();
				pUser.UpdateKey();
				User.SetupMemberFromKey(ref m_pUsers,pUser.m_key.ToString());
				if(m_pUsers.Select(1))
				{
					throw new MxDupKeyInsertException();
				}
				else
				{
					String Alt_Display_Name = "";
					Boolean blAnalysisRights = false;
					Alt_Display_Name = pUser.AlternateDisplayName.m_sValue;

					if (false == pUser.Save(m_pUsers,true, ref blAnalysisRights))
					{
						throw new MxSaveObjectPropsException();
					}
					if ( !m_pUsers.Insert() )
					{
						throw new MxMaAccessInsertException(m_pUsers.GetLastEventDesc());
					}

					// save user details
					m_pUserDetails.Clear();
					User.SetupMemberFromKey(ref m_pUserDetails,pUser.m_key.ToString());
					// A detail row is written only if one exists for the key once the user row is
					// inserted.
					if ( m_pUserDetails.Select(1) )
					{
						pUser.Save(m_pUserDetails,true, ref blAnalysisRights);
						if ( !m_pUserDetails.Update() )
						{
							throw new MxMaAccessUpdateException(m_pUserDetails.GetLastEventDesc());
						}
						m_pUserDetails.EndSelect();
					}
					
					UpdateDisplayName(pUser);
					
					// re-select to get extra info from server
					m_pUsers.Clear();
					User.SetupMemberFromKey(ref m_pUsers,pUser.m_key.ToString());
					if ( m_pUsers.Select(1) )
					{
						pUser.Load(m_pUsers);
						m_pUsers.EndSelect();
					}
					// Rights are reset only after the user row exists.
					new RightAccess(m_pMaHost, m_sLoginString).TryResetAllRightsForUser(pUser.Key);
									}
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}

		/// <summary>
		/// Updates an existing record in the database.
		/// </summary>
		public void Update(User pUser)
		{
			try
			{
				// update user details first
				m_pUserDetails.Clear();
				User.SetupMemberFromKey(ref m_pUserDetails,pUser.m_key.ToString());
				if ( m_pUserDetails.Select(1) )
				{
					bool isChanged = false;

					if ( pUser.Save(m_pUserDetails,false, ref isChanged) )
					{
						if ( isChanged )
						{
							if ( !m_pUserDetails.Update() )
							{
								throw new MxMaAccessUpdateException(m_pUserDetails.GetLastEventDesc());
							}
							pUser.Load(m_pUserDetails);
						}
					}
					else
					{
						throw new MxSaveObjectPropsException();
					}
				}
				else
				{
					throw new MxFindObjectException();
				}
				
				m_pUsers.Clear();
				User.SetupMemberFromKey(ref m_pUsers,pUser.m_key.ToString());
				if ( m_pUsers.Select(1) )
				{
					bool blanalysisRightsValue = false;
					if ( pUser.Save(m_pUsers,false, ref blanalysisRightsValue) )
					{
						if ( blanalysisRightsValue )
						{
							if ( !m_pUsers.Update() )
							{
								{
									throw new MxMaAccessUpdateException(m_pUsers.GetLastEventDesc());
								}

							}
							pUser.Load(m_pUsers);
						}
					}
					else
					{
						throw new MxSaveObjectPropsException();
					}
				}
				else
				{
					throw new MxFindObjectException();
				}

				// Update display name table
				UpdateDisplayName(pUser);
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}


		/// <summary>
		/// Deletes all entries from the database corresponding
		/// to the supplied User key.
		/// </summary>
		public void Delete(string sKey)
		{
			try
			{
				// The key type is checked before anything is touched. Delete(User) below does not
				// check it.
				MxKey pKey = new MxKey(sKey);
				bool objIsCorrectType = pKey.IsForObject(MaGlobal.StandardObjectKeys.OBJECT_USER);
				pKey.Dispose();
				if ( !objIsCorrectType)
				{
					throw new MxKeyTypeException(sKey);
				}

				m_pUsers.Clear();
				User.SetupMemberFromKey(ref m_pUsers, sKey);
				if ( m_pUsers.Select(1) )
				{
					if ( !m_pUsers.Delete() )
					{
						throw new MxMaAccessDeleteException();
					}
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}


		/// <summary>
		/// Deletes all entries from the database corresponding
		/// to the supplied User key.
		/// </summary>
		public void Delete(User pUser)
		{
			try
			{
				m_pUsers.Clear();
				User.SetupMemberFromKey(ref m_pUsers, pUser.m_key.ToString());
				if ( m_pUsers.Select(1) )
				{
					if ( !m_pUsers.Delete() )
					{
						throw new MxMaAccessDeleteException();
					}
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}

		}


		/// <summary>
		/// Deletes all entries from the database corresponding
		/// to the supplied User key, transferring notes and cases first.
		/// </summary>
		public void Delete(string userKey, string notesTransferTo, string casesTransferTo)
		{
			try
			{
				TransferNoteOwnership(userKey, notesTransferTo);

				TransferCaseOwnership(userKey, casesTransferTo);

				DeleteUserDetailRecords(userKey);

				TeamAccess pTeamAccess = new TeamAccess(m_pMaHost, m_sLoginString);
				foreach (Team pTeam in pTeamAccess.ReadList())
				{
					if ( pTeamAccess.IsMemberOf(pTeam.Key, userKey) )
					{
						pTeamAccess.RemoveTeamMember(pTeam.Key, userKey);
					}
				}

				GroupAccess pGroupAccess = new GroupAccess(m_pMaHost, m_sLoginString);
				foreach (Group pGroup in pGroupAccess.GetSystemGroupList())
				{
					if ( pGroupAccess.IsMemberOf(pGroup.Key, userKey) )
					{
						pGroupAccess.RemoveGroupMember(pGroup.Key, userKey);
					}
				}

				new RightAccess(m_pMaHost, m_sLoginString).RemoveRightsByOwner(userKey);

				new MonitoringRuleAccess(m_pMaHost, m_sLoginString).DeleteAllForUser(userKey);

				new ResourceAccess(m_pMaHost, m_sLoginString).DeleteUser(userKey);

				DeleteUserPhoto(userKey);

				// Removes every config row whose task code is this user's id.
				IConfig pConfig = m_pMaHost.CreateObject("MxConfigRW", m_sLoginString) as IConfig;
				pConfig.Clear();
				pConfig.TaskCode = User.GetUserIdFromKey(userKey);
				bool bOk = pConfig.Select(0);
				while ( bOk )
				{
					pConfig.Delete();
					bOk = pConfig.GetNext();
				}
				pConfig.EndSelect();
				ReleaseComObject(pConfig);

				m_pUsers.Clear();
				User.SetupMemberFromKey(ref m_pUsers, userKey);
				if ( m_pUsers.Select(1) )
				{
					if ( !m_pUsers.Delete() )
					{
						throw new MxMaAccessDeleteException(m_pUsers.GetLastEventDesc());
					}
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}
		#endregion


		#region Change Password

		/// <summary>
		/// Changes the user's password.
		/// </summary>
		public void ChangePassword(User pUser, string sOldPassword, string sNewPassword, ref string sLoginString, bool bForAllDatabases)
		{
            // The reason returned by the server is preferred over the generic event description
            // when it is not null.
            object pvtReason = null;
			try
			{
                m_pUsers.Clear();
				User.SetupMemberFromKey(ref m_pUsers, pUser.m_key.ToString());
				if ( m_pUsers.Select(1) )
				{
					pvtReason = new object();
					if ( !m_pUsers.ChangePassword(sOldPassword, sNewPassword, out pvtReason) ) 
					{
						string sReason = m_pUsers.GetLastEventDesc();
						if (pvtReason != null)
						{
							sReason = pvtReason.ToString();
						}
						throw new MxUserChangePasswordException(sReason);
					}

					if (bForAllDatabases)
					{
						GlobalAccess pGlobalAccess = new GlobalAccess();
						AddressBookList pAbList = pGlobalAccess.ReadAddressBookList();
						if ( 0 < pAbList.Count )
						{
							IEnumerator abIter = pAbList.GetEnumerator();
							string sAbFileNameList = "";
							while ( abIter.MoveNext() )
							{
								// Address book names are joined by ';' and the trailing separator
								// is trimmed. For example, books "A" and "B" give "A;B".
								sAbFileNameList += (abIter.Current as AddressBook).Name + ";";
							}
							sAbFileNameList = sAbFileNameList.TrimEnd((";").ToCharArray());
							if ( 0 < sAbFileNameList.Length )
							{
								if ( !m_pUsers.UpdatePwdInDbList(sAbFileNameList, pUser.UserId.ToString().ToUpperInvariant(),sNewPassword) )
								{
									throw new MxUserChangePasswordException(m_pUsers.GetLastEventDesc());
								}
							}
						}
					}

					// After password change, we need to re-login to refresh the login string
					pvtReason = new object();
					// The password has changed, so the old login string is stale. A successful
					// login returns the new one in pvtReason, and the caller's sLoginString is
					// updated with it.
					if ( m_pMaHost.DBLoginCheck("", pUser.UserId.ToString().ToUpperInvariant(),sNewPassword, out pvtReason) ) 
					{
						sLoginString = pvtReason.ToString();
					}
					else
					{
						throw new MxLoginException(pUser.UserId.ToString());
					}
				}
				else
				{
					throw new MxFindObjectException();
				}

			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}

		}

		#endregion


		#region Update User's portal login allowed flag

		/// <summary>
		/// Updates the flag that indicates this user is allow to login to portal.
		/// </summary>
		public void UpdateAllowPortalLogin(string userKey, bool allowPortalLogin)
		{
			int iOptions;
			// The key is checked outside the try block, so MxKeyTypeException is not wrapped.
			MxKey pKey = new MxKey(userKey);
			if(pKey.IsForObject(MaGlobal.StandardObjectKeys.OBJECT_USER) == false)
			{
				throw new MxKeyTypeException(userKey);
			}

			try
			{
				m_pUsers.Clear();
				m_pUsers.User_Id = pKey.Value;
				if ( m_pUsers.Select(1) )
				{
					if(allowPortalLogin == true)
					{
						// Bit 2 set means portal login is not allowed. For example, Disabled 3
						// with allow true becomes 1, and Disabled 1 with allow false becomes 3.
						iOptions = m_pUsers.Disabled & ~2;	// BIT 2 CLEARED
					}
					else
					{
						iOptions = m_pUsers.Disabled | 2;	// SET BIT 2
					}

					// The row is written only when the value actually changes.
					if(iOptions != m_pUsers.Disabled)
					{
						m_pUsers.Disabled = iOptions;
						m_pUsers.Update();
					}
					m_pUsers.EndSelect();
				}
				else
				{
					throw new MxFindObjectException();
				}
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
		}

		#endregion


		#region Hotlist Monitoring

		/// <summary>
		/// Updates a given userlist's pegboard with timer and current
		/// remarks.
		/// </summary>
		public void UpdatePegboardWithCurrentAppointments (ref UserList pUserList)
		{
			// An empty list returns before any query, and its pegboard fields are left as they
			// were.
			if ( 0 >= pUserList.Count)
			{
				return;
			}

			// reset user list status
			foreach(User user in pUserList)
			{
				user.Pegboard.FoundCurrentIcon.m_iValue = 0;
				user.Pegboard.FoundCurrentAddressBookEntry.m_sValue = "";
				user.Pegboard.FoundCurrentName.m_sValue = "";
				user.Pegboard.FoundCurrentRemarks.m_sValue = "";
			}

			// get appointment list for current date / time
			System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("Valraria.Data.MxLabels", this.GetType().Assembly);
			string title_personal = resourceManager.GetString("IDS_TITLE_PERSONAL");
            string title_appointment = resourceManager.GetString("IDS_TITLE_APPOINTMENT");
			DateTime current = GetCurrentDateTime();
			// The range runs from the start of today (date only) to now.
			string startDate = current.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
			string endDate = current.ToString(MxDateTime.MxDateTimePattern, System.Globalization.DateTimeFormatInfo.InvariantInfo);

			IAppointments pAppts = m_pMaHost.CreateObject("Appmnt", m_sLoginString) as IAppointments;
			pAppts.Clear();
			// get all non-completed activities between start and end
			pAppts.Completed = 0;
			pAppts.SetRange("Start_Date",startDate,endDate);
			// Rows are sorted by end date and each match overwrites the last, so the matching
			// appointment that ends latest wins for each user.
			pAppts.SetSortOrder("End_Date");
			if ( pAppts.Select(0) )
			{
				while ( true )
				{
					DateTime end = System.DateTime.Parse(pAppts.End_Date);
					// Only appointments that are still running, meaning they end after now, are
					// shown.
					if ( end.Ticks > current.Ticks )
					{
						IEnumerator userEnum = pUserList.GetEnumerator();
						while (userEnum.MoveNext())
						{
							User pUser = userEnum.Current as User;
							// Users with a status override keep their status and are skipped.
							if ( 0 == pUser.Pegboard.StatusOverride.m_iValue )
							{
								string ownerID = pUser.UserId.m_sValue;
								if ( 0 == ownerID.ToUpper().CompareTo(pAppts.Owner_Id.ToUpper()) )
								{
									StringBuilder remarks = new StringBuilder();
									remarks.Append(title_personal);
									remarks.Append(" ");
									remarks.Append(end.ToString("dd-MMM hh:mm"));
									remarks.Append(": ");
									// For a private appointment the generic appointment title
									// replaces its text.
									if ( 0 == pAppts.Private )
									{
										remarks.Append(pAppts.Text);
									}
									else
									{
										remarks.Append(title_appointment);
									}

									int icon = pAppts.Icon_Type;
									pUser.Pegboard.FoundCurrentIcon.m_iValue = icon;
									if ( 0 < pAppts.Client_Id.Length )
									{
										IAccount pAccount = m_pMaHost.CreateObject("MxAcctRO", m_sLoginString) as IAccount;
										pAccount.Clear();
										pAccount.Client_Id = pAppts.Client_Id;
										if ( pAccount.Select(0) )
										{
											string name = "";
											string company = name;
											do 
											{
												// The contact 0 row supplies the company name. The
												// row whose contact number matches the appointment
												// supplies the person's name.
												if ( 0 == (int)pAccount.Contact_Number )
												{
													if ( 0 == pAccount.Record_Type.CompareTo("C") )
													{
														company = pAccount.Name;
													}
													else if ( 0 == pAccount.Record_Type.CompareTo("P") )
													{
														company = AbEntry.ConstructFullName(pAccount.First_Name,pAccount.Initial,pAccount.Name,false);
													}
												}
												if ( pAppts.Contact_Number == (int)pAccount.Contact_Number )
												{
													if (   0 == pAccount.Record_Type.CompareTo("I")
														|| 0 == pAccount.Record_Type.CompareTo("O")
														|| 0 == pAccount.Record_Type.CompareTo("P"))
													{
														name = AbEntry.ConstructFullName(pAccount.First_Name,pAccount.Initial,pAccount.Name,false);
													}
												}
											} while ( pAccount.GetNext() );

											pAccount.EndSelect();

											pUser.Pegboard.FoundCurrentAddressBookEntry.m_sValue = company;
											pUser.Pegboard.FoundCurrentName.m_sValue = name;
										}
										pAccount.Clear();
										ReleaseComObject(pAccount);
									}
									string remarksValue = remarks.ToString();
									pUser.Pegboard.FoundCurrentRemarks.m_sValue = remarksValue;
								}
							}
						}
					}
					if ( !pAppts.GetNext() ) break;
				}
				pAppts.EndSelect();
			}
			pAppts.Clear();
			ReleaseComObject(pAppts);
		
		}


		#endregion


		#region User Preferences

		/// <summary>
		/// This method saves the columnsetup ID to the metatable so that the same column setup
		/// can be retrieved for future hotlist instances.
		/// </summary>
		public void SaveHotlistColumnSetup( MxInteger iSelColumnSetupID )
		{
			string sCurrentUserKey = GetLogin();
			if ( null == m_pConfigSettingAccess)
			{
				m_pConfigSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			}
			ConfigSettingList pConfigSettingList = new ConfigSettingList();
			ConfigSetting pConfigSetting = new ConfigSetting();
			try
			{
				// edit only the current user's preferences
				pConfigSetting = m_pConfigSettingAccess.ReadList(MxSearchString.MakeAND(MxSearchString.MakeEQ("TaskCode", sCurrentUserKey), MxSearchString.MakeEQ("KeyCode", "User" ), MxSearchString.MakeEQ("SubKeyCode", "HotlistColumnSetup" )))[0];
			}
			catch (System.Exception)
			{
				pConfigSetting = new ConfigSetting();
			}

			pConfigSetting.TaskCode.Value = sCurrentUserKey;
			pConfigSetting.KeyCode.Value = "User";
			pConfigSetting.SubKeyCode.Value = "HotlistColumnSetup";

			pConfigSetting.IntegerValue = iSelColumnSetupID;
			try
			{
				// A value above -1 is updated, anything else is inserted. A failed update also
				// falls back to an insert.
				if ( pConfigSetting.IntegerValue.m_iValue > -1 )
				{
					m_pConfigSettingAccess.Update(pConfigSetting);
				}
				else
				{
					m_pConfigSettingAccess.Insert(pConfigSetting);
				}
			}
			catch (System.Exception)
			{
				m_pConfigSettingAccess.Insert(pConfigSetting);
			}
		}

		/// <summary>
		/// This method retrieves the columnsetup ID from the metatable so that the same column setup
		/// can be retrieved for hotlist instances.
		/// </summary>
		public MxInteger LoadHotlistColumnSetup()
		{
			MxInteger pSelColumnSetupID = null;

			string sCurrentUserKey = GetLogin();

			if ( null == m_pConfigSettingAccess)
			{
				m_pConfigSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			}
			ConfigSettingList pConfigSettingList = new ConfigSettingList();
			ConfigSetting pConfigSetting = new ConfigSetting();
			try
			{
				// read only the current user's preferences
				pConfigSetting = m_pConfigSettingAccess.ReadList(MxSearchString.MakeAND(MxSearchString.MakeEQ("TaskCode", sCurrentUserKey), MxSearchString.MakeEQ("KeyCode", "User" ), MxSearchString.MakeEQ("SubKeyCode", "HotlistColumnSetup" )))[0];
			}
			catch (System.Exception)
			{
				// no record
			}
			pSelColumnSetupID = pConfigSetting.IntegerValue;
			// Values of -1 or less are returned as null.
			if ( pSelColumnSetupID.m_iValue > -1 )
			{
				return pSelColumnSetupID;
			}
			return null;
		}


		#endregion


		#region Friendly Names


		/// <summary>
		/// Gets the friendly name of the user corresponding to the passed-in userKey.
		/// This method will get the name from the user cache.
		/// </summary>
		public string GetUsersFriendlyNameByKey(string userKey)
		{
			// A non-user key or an unparsable key leaves the id empty.
			string sId = "";
			try
			{
				// get our key...
				MxKey pKey = new MxKey(userKey);

				// ..and make sure it's a user key
				if ( pKey.IsForObject(MaGlobal.StandardObjectKeys.OBJECT_USER) )
				{
					sId = pKey.Value;
				}
			}
			catch (System.Exception)
			{
				sId = "";
			}

			return GetUsersFriendlyName(sId);
		}

		/// <summary>
		/// Gets the friendly name of the user corresponding to the passed-in ID.
		/// This method will get the name from the user cache.
		/// </summary>
		public string GetUsersFriendlyName(string sId)
		{
			string sName = "";

			if ( null == m_htID2Name )
			{
				BuildUserIdToNameMap();
			}

			// Uppercased to match the keys stored by BuildUserIdToNameMap.
			if ( true == m_htID2Name.ContainsKey(sId.ToUpper()) )
			{
				sName = m_htID2Name[sId.ToUpper()] as string;
			}

			// Falls back to the id itself when no name is known or the name is empty.
			if ( 0 == sName.Length )
			{
				sName = sId;
			}

			return sName;
		}


		#endregion


		#region Get User Rights

		/// <summary>
		/// Gets rights which are owned by users with the passed-in userKey.
		/// This method will return all types of rights available to current user.
		/// </summary>
		public RightList GetUserRights(string userKey)
		{
			return new RightAccess(m_pMaHost, m_sLoginString).GetRightListByOwner(userKey);
		}

		/// <summary>
		/// Gets permission rights which are owned by users with the passed-in userKey.
		/// </summary>
		public RightList GetUserPermissionRights(string userKey)
		{
			return new RightAccess(m_pMaHost, m_sLoginString).GetSecurityPermissionListByOwner(userKey);
		}

		/// <summary>
		/// Gets privilege rights which are owned by users with the passed-in userKey.
		/// </summary>
		public RightList GetUserPrivilegeRights(string userKey)
		{
			return new RightAccess(m_pMaHost, m_sLoginString).GetSecurityPrivilegeListByOwner(userKey);
		}

		/// <summary>
		/// Gets user role rights which are owned by users with the passed-in userKey.
		/// </summary>
		public RightList GetUserUserRoleRights(string userKey)
		{
			return new RightAccess(m_pMaHost, m_sLoginString).GetSecurityRoleListByOwner(userKey);
		}

		/// <summary>
		/// Gets printing rights which are owned by users with the passed-in userKey.
		/// </summary>
		public RightList GetUserPrintingRights(string userKey)
		{
			return new RightAccess(m_pMaHost, m_sLoginString).GetSecurityPrintingListByOwner(userKey);
		}

		#endregion


		#region UpdateUserRights

		/// <summary>
		/// Updates user rights which are owned by users with the passed-in userKey.
		/// </summary>
		public void UpdateUserRights(string userKey, RightList rightList)
		{
			RightAccess rightAccess = new RightAccess(m_pMaHost, m_sLoginString);

			rightAccess.UpdateRightsByOwner(userKey, rightList);

			// Effective rights are rebuilt only after the owner's rights have been stored.
			rightAccess.RebuildUserEffectiveRights(userKey);
		}
		#endregion


		#region Setup Max Mobile For Palm

		/// <summary>
		/// Sets up max mobile for new user.
		/// </summary>
		public void InitMaxMobileWirelessDeployment(string userKey, string baseUrl, string deployTempFileFolder)
		{
			MaxMobileHelper pMaxMobileHelper = new MaxMobileHelper();
			pMaxMobileHelper.InitiateWirelessDeployment(User.GetUserIdFromKey(userKey), baseUrl, deployTempFileFolder, m_sLoginString, m_pMaHost);
		}
		#endregion


		#region Get user max sync settings


		/// <summary>
		/// Checks if MaxSync is enabled for the passed-in userKey.
		/// </summary>
		public bool IsMaxSyncUser(string userKey)
		{
			string sUserId = User.GetUserIdFromKey(userKey);

			if ( null == m_pConfigSettingAccess )
			{
				m_pConfigSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			}

			// get setting
			ConfigSetting pConfigSetting = m_pConfigSettingAccess.GetConfigSetting(null, sUserId, "MWD_SYNCSCLIENT", null);
			if ( null != pConfigSetting )
			{
				string value = pConfigSetting.StringValue.m_sValue;
				// Any non-empty value counts as enabled.
				if ( false == String.IsNullOrEmpty(value) )
				{
					return true;
				}
			}

			return false;
		}


		#endregion


		#region Check user disabled flag

		/// <summary>
		/// Checks if user state is disabled.
		/// </summary>
		public bool IsDisabledUser(string userKey)
		{
			// Returns true only when bit 1 (disabled) and bit 2 (portal login not allowed) are
			// both set. For example, 3 gives true, while 1 or 2 gives false. A missing user gives
			// false.
			BridaTix.IUsers users = m_pUsers;
			users.Clear();
			string userObjectUserKey = User.GetUserIdFromKey(userKey);
			users.User_Id = userObjectUserKey;
			if(users.Select(1))
			{
				// bit 1 (state - disabled / enabled) must be turned on.
				if((0 == (users.Disabled & 0x01)))
				{
					users.EndSelect();
					return false;
				}

				// bit 2 (portal login not allowed) must be turned on
				if((0 != (users.Disabled & 0x02)))
				{
					users.EndSelect();
					return true;
				}

				users.EndSelect();
				return false;
			}
			else
			{
				return false;
			}
		}


		#endregion


		#region Check user hidden state

		/// <summary>
		/// Checks if user state is hidden. This method will return true
		/// if there is no configuration setting for this user.
		/// </summary>
		public bool IsDisabledUserHidden(string userKey)
		{
			// get config setting for hidden logic
			string sUserId = User.GetUserIdFromKey(userKey);

			if ( null == m_pConfigSettingAccess )
			{
				m_pConfigSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			}

			// get setting
			ConfigSetting pConfigSetting = m_pConfigSettingAccess.GetConfigSetting(MaConstants.CONFIG_APPLICATIONCODE_VALRARIA,
				sUserId,
				MaConstants.CONFIG_KEYCODE_DISABLED,
				MaConstants.CONFIG_SUBKEYCODE_HIDE_DISABLED_USER);
			if ( null != pConfigSetting )
			{
				// The stored value is lowercased before the comparison. Only a match returns
				// false; a missing setting returns true.
				if ( MaConstants.CONFIG_STRINGVALUE_YES == pConfigSetting.StringValue.m_sValue.ToLower() )
				{
					return false;
				}
			}

			return true;
		}


		#endregion


		#region Get user alarms


		/// <summary>
		/// The end date is parsed with the current culture and passed on with the flag set to true.
		/// </summary>
		public System.Data.DataTable ReadAlarms(string userKey, string endDate)
		{
			DateTime endDateTime = DateTime.Parse(endDate);
			return ReadAlarms(userKey, true, endDateTime, null);
		}


		/// <summary>
		/// UTC now is converted into the user's own time zone. A user with no time zone info makes
		/// this throw.
		/// </summary>
		public System.Data.DataTable ReadAlarms(string userKey)
		{
			// no explicit end date, so use 'now' as default
			DateTime endDateTime = DateTime.UtcNow;

			// Get this user's timezone information and convert 'now' into the user's local time
			TimeZoneInfo pTimeZoneInfo = null;
			DateTime userNow;
			Boolean bautoAdjustDayLightSaving = true;

			GetUserTimeZoneInfo(userKey, ref pTimeZoneInfo, ref bautoAdjustDayLightSaving);
			if (null == pTimeZoneInfo)
			{
				throw new Exception("Failed in getting user's timezone info for query alarms.");
			}

			// For example, 12:00 UTC for a user at UTC+2 becomes 14:00.
			userNow = TimeZoneInfo.ConvertTimeFromUtc(endDateTime, pTimeZoneInfo);

			return ReadAlarms(userKey, false, userNow, null);
		}


		/// <summary>
		/// Reads the alarm record for a given alarm key.
		/// </summary>
		/// <param name="userKey">User's key.</param>
		/// <param name="alarmKey">Only the alarm with this key is read.</param>
		public System.Data.DataTable ReadAlarmByKey(string userKey, string alarmKey)
		{
			// The default DateTime is passed as the end, since only the alarm key is used to
			// select.
			DateTime endDatetime = new DateTime();
			return ReadAlarms(userKey, true, endDatetime, alarmKey);
		}


		#endregion


		#region Get user notifications

		/// <summary>
		/// Reads notifications for user.
		/// </summary>
		/// <param name="userKey">User's key. All notifications being notified will be returned.</param>
		/// <returns>DataTable of notifications with related appointment info, ordered by appointment's start date time</returns>
		public System.Data.DataTable ReadNotifications(string userKey)
		{
			return ReadNotifications(userKey, null);
		}

		
		/// <summary>
		/// Reads the notification record for a given notification key.
		/// </summary>
		/// <param name="userKey">User's key. All notifications for the user with this key will be returned.</param>
		/// <param name="notificationKey">When all getting back unnotified alarms, this will be ignored; otherwise, only this notification per this key will be returned.</param>
		/// <returns>DataTable of notifications with related appointment info, ordered by appointment's start date time</returns>
		public System.Data.DataTable ReadNotificationsByKey(string userKey, string notificationKey)
		{
			return ReadNotifications(userKey, notificationKey);
		}


		/// <summary>
		/// The user's open appointments whose alarm is set, one row each, ordered by alarm time. With
		/// an alarm key only that appointment is read; otherwise the alarms due by endDateTime.
		/// includeSnoozed keeps alarms snoozed past endDateTime; the "due now" read leaves them out.
		/// </summary>
		private System.Data.DataTable ReadAlarms(string userKey, bool includeSnoozed, DateTime endDateTime, string alarmKey)
		{
			string end = endDateTime.ToString(MxDateTime.MxDateTimePattern, DateTimeFormatInfo.InvariantInfo);
			return ReadAppointmentRows(userKey, alarmKey, "Lead_Date", delegate(IAppointments pAppts)
			{
				pAppts.Alert_Flag = 1;
				if (alarmKey == null)
				{
					pAppts.SetRange("Lead_Date", "", end);
				}
			}, delegate(IAppointments pAppts)
			{
				return includeSnoozed || alarmKey != null || pAppts.Snooze_End_Date.Length == 0
					|| string.CompareOrdinal(pAppts.Snooze_End_Date, end) <= 0;
			});
		}

		/// <summary>
		/// The user's open appointments that carry an e-mail notification, ordered by start date;
		/// with a notification key only that appointment is read.
		/// </summary>
		private System.Data.DataTable ReadNotifications(string userKey, string notificationKey)
		{
			return ReadAppointmentRows(userKey, notificationKey, "App_Date", delegate(IAppointments pAppts)
			{
				pAppts.Email_Flag = 1;
			}, null);
		}

		private System.Data.DataTable ReadAppointmentRows(string userKey, string appointmentKey, string sortOrder, Action<IAppointments> filter, Func<IAppointments, bool> keep)
		{
			System.Data.DataTable table = new System.Data.DataTable();
			foreach (string column in new string[] { "Key", "AlarmDate", "StartDate", "EndDate", "SnoozeEndDate", "EmailDate", "Text", "ClientId", "ContactNumber", "Private" })
			{
				table.Columns.Add(column, typeof(string));
			}

			IAppointments pAppts = m_pMaHost.CreateObject("Appmnt", m_sLoginString) as IAppointments;
			try
			{
				pAppts.Clear();
				pAppts.Owner_Id = User.GetUserIdFromKey(userKey);
				pAppts.Completed = 0;
				if (appointmentKey != null)
				{
					pAppts.Appointment_Id = new MxKey(appointmentKey).Value;
				}
				filter(pAppts);
				pAppts.SetSortOrder(sortOrder);
				if (pAppts.Select(0))
				{
					do
					{
						if (keep == null || keep(pAppts))
						{
							table.Rows.Add(pAppts.Appointment_Id, pAppts.Lead_Date, pAppts.App_Date, pAppts.End_Date, pAppts.Snooze_End_Date,
								pAppts.Email_Date, 0 == pAppts.Private ? pAppts.Text : "", pAppts.Client_Id,
								pAppts.Contact_Number.ToString(CultureInfo.InvariantCulture), pAppts.Private.ToString(CultureInfo.InvariantCulture));
						}
					} while (pAppts.GetNext());
					pAppts.EndSelect();
				}
			}
			catch (COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
			finally
			{
				pAppts.Clear();
				ReleaseComObject(pAppts);
			}
			return table;
		}


		#endregion


		#region Update user timezone

		/// <summary>
		/// Updates the user timezone information.
		/// </summary>
		/// <param name="userKey">User's key.</param>
		/// <param name="timezoneId">Timezone id</param>
		/// <param name="autoAjustDaylightSaving">Boolean value indicating whether to automatically ajust daylight saving</param>
		public void UpdateUserTimeZoneInfo(string userKey, string timezoneId, bool autoAjustDaylightSaving)
		{
			if (null == m_pConfigSettingAccess)
			{
				m_pConfigSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			}
			m_pConfigSettingAccess.UpdateUserTimeZoneInfo(userKey, timezoneId, autoAjustDaylightSaving);
		}

		/// <summary>
		/// Gets the user's timezone info.
		/// </summary>
		public void GetUserTimeZoneInfo(string userKey, ref TimeZoneInfo timezoneInfo, ref Boolean autoAdjustDayLightSaving)
		{
			if (null == m_pConfigSettingAccess)
			{
				m_pConfigSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			}
			m_pConfigSettingAccess.GetUserTimeZoneInfo(userKey, ref timezoneInfo, ref autoAdjustDayLightSaving);
		}

		/// <summary>
		/// Retrieves the user's timezone id
		/// </summary>
		public string GetUserTimeZoneID(string userKey)
		{
			TimeZoneInfo tzInfo = null;
			Boolean autoAdjustDayLightSaving = false;
			
			GetUserTimeZoneInfo(userKey, ref tzInfo, ref autoAdjustDayLightSaving);
			
			if (tzInfo != null)
			{
				return tzInfo.Id;
			}
			else
			{
				return null;
			}
		}

		#endregion


		#region Hiddent Calls

		/// <summary>
		/// Reads the list of users available for monitoring.
		/// </summary>
		/// <returns></returns>
		public UserList ReadMonitoringAvailableUserList()
		{
			UserList pALLUserList;
			pALLUserList = ReadList("", 0);
			new OptionAccess(m_pMaHost, m_sLoginString).FilterUsersByUniverse(ref pALLUserList);

			return pALLUserList;
		}


		/// <summary>
		/// A case with notify enabled reads its own list, keyed by case id. A null case, or a case
		/// with notify off, reads the shared list.
		/// </summary>
		public UserList ReadCaseMonitoringUserList(CSCase pCSCase)
		{
			if ( pCSCase != null)
			{
				if ( pCSCase.NotifyFlag.m_iValue == (int)MaGlobal.OpnNotifyFlags.OPN_NOTIFY_ENABLED )
				{
					return ReadNotifyTableUserList((int)MaGlobal.CaseLinkPrimaryTypes.CASE_CASENOTIFY, pCSCase.CaseId.m_sValue);
				}
			}

			return ReadNotifyTableUserList((int)MaGlobal.CaseLinkPrimaryTypes.CASE_NOTIFY, MaConstants.CASENOTIFY_CASEID_TO_READ_ALL_CCGROUP);
		}

		/// <summary>
		/// This function will use default parameter. CaseId is MaConstants.CASENOTIFY_CASEID_TO_READ_ALL_CCGROUP
		/// </summary>
		/// <returns></returns>
		public UserList ReadCaseMonitoringUserList()
		{
			return ReadCaseMonitoringUserList((CSCase)null);
		}

		internal UserList ReadCaseMonitoringUserList(ICSCase pCase)
		{
			if ( pCase != null)
			{
				if ( pCase.Notify_Flag == (int)MaGlobal.OpnNotifyFlags.OPN_NOTIFY_ENABLED )
				{
					return ReadNotifyTableUserList((int)MaGlobal.CaseLinkPrimaryTypes.CASE_CASENOTIFY, pCase.Case_Id);
				}
			}

			return ReadNotifyTableUserList((int)MaGlobal.CaseLinkPrimaryTypes.CASE_NOTIFY, MaConstants.CASENOTIFY_CASEID_TO_READ_ALL_CCGROUP);
		}

		/// <summary>
		/// A null case writes the shared list. A case with notify off returns without writing,
		/// unlike the read, which falls back to the shared list.
		/// </summary>
		internal void SaveUserIdsToNotifyTable(ArrayList userArrayList, CSCase pCase)
		{
			int primaryLinkType = (int)MaGlobal.CaseLinkPrimaryTypes.CASE_NOTIFY;
			string primaryKey = MaConstants.CASENOTIFY_CASEID_TO_READ_ALL_CCGROUP;
			if ( pCase != null)
			{
				if ( pCase.NotifyFlag.m_iValue == (int)MaGlobal.OpnNotifyFlags.OPN_NOTIFY_ENABLED )
				{
					primaryLinkType = (int)MaGlobal.CaseLinkPrimaryTypes.CASE_CASENOTIFY;
					primaryKey = pCase.CaseId.m_sValue;
				}
				else
				{
					return;
				}
			}

			SaveNotifyTableUserIds(userArrayList, primaryLinkType, primaryKey);
		}
		
		#region UpdateCaseMonitoringUserList
		/// <summary>
		/// General Method handles CC Group table and CaseMonitoring table.
		/// </summary>
		public void UpdateCaseMonitoringUserList(UserList userList, CSCase pCSCase)
		{
			int primaryLinkType = (int)MaGlobal.CaseLinkPrimaryTypes.CASE_NOTIFY;
			string primaryKey = MaConstants.CASENOTIFY_CASEID_TO_READ_ALL_CCGROUP;

			if ( pCSCase != null)
			{
				if ( pCSCase.NotifyFlag.m_iValue == (int)MaGlobal.OpnNotifyFlags.OPN_NOTIFY_ENABLED )
				{
					primaryLinkType = (int)MaGlobal.CaseLinkPrimaryTypes.CASE_CASENOTIFY;
					primaryKey = pCSCase.CaseId.m_sValue;
				}
				else
				{
					return;
				}
			}

			UpdateNotifyTableUserList(userList, primaryLinkType, primaryKey);
		}

		/// <summary>
		/// This function will use default parameter. CaseId is MaConstants.CASENOTIFY_CASEID_TO_READ_ALL_CCGROUP
		/// </summary>
		public void UpdateCaseMonitoringUserList(UserList userList)
		{
			UpdateCaseMonitoringUserList(userList,(CSCase)null);
		}
		#endregion
		#endregion
		#region OpportunityMonitoring

		/// <summary>
		/// An opportunity with notify enabled reads its own list. A null opportunity, or one with
		/// notify off, reads the shared list.
		/// </summary>
		public UserList ReadOppMonitoringUserList(Opportunity pOpportunity)
		{
			if ( pOpportunity != null)
			{
                if ( pOpportunity.NotifyFlag.m_iValue == (int)MaGlobal.OpnNotifyFlags.OPN_NOTIFY_ENABLED )
				{
					return ReadNotifyTableUserList((int)MaGlobal.OppLinkPrimaryTypes.OPP_OPNNOTIFY, pOpportunity.OpportunityId.m_sValue);
				}
			}

			return ReadNotifyTableUserList((int)MaGlobal.OppLinkPrimaryTypes.OPP_NOTIFY, MaConstants.CASENOTIFY_CASEID_TO_READ_ALL_CCGROUP);
		}

		/// <summary>
		/// This function will use default parameter. OppId is MaConstants.CASENOTIFY_CASEID_TO_READ_ALL_CCGROUP
		/// </summary>
		/// <returns></returns>
		public UserList ReadOppMonitoringUserList()
		{
			return ReadOppMonitoringUserList((Opportunity)null);
		}

		internal UserList ReadOppMonitoringUserList(IOpportunity pOpp)
		{
			if ( pOpp != null)
			{
				if ( pOpp.Notify_Flag == (int)MaGlobal.OpnNotifyFlags.OPN_NOTIFY_ENABLED )
				{
					return ReadNotifyTableUserList((int)MaGlobal.OppLinkPrimaryTypes.OPP_OPNNOTIFY, pOpp.Opp_Id);
				}
			}

			return ReadNotifyTableUserList((int)MaGlobal.OppLinkPrimaryTypes.OPP_NOTIFY, MaConstants.CASENOTIFY_CASEID_TO_READ_ALL_CCGROUP);
		}


		// These forward to ReadOppMonitoringUserList and SaveUserIdsToOppLinkTable.
		internal UserList CalculateOppNotificationUsersForCopy(IOpportunity pOpp) { return ReadOppMonitoringUserList(pOpp); }
		internal void CacheUserList(ArrayList userArrayList, Opportunity pOpp) { SaveUserIdsToOppLinkTable(userArrayList, pOpp); }
		internal void LogUserProfileActivity(ArrayList userArrayList, Opportunity pOpp) { SaveUserIdsToOppLinkTable(userArrayList, pOpp); }

		/// <summary>
		/// A null opportunity writes the shared list. One with notify off returns without writing.
		/// </summary>
		internal void SaveUserIdsToOppLinkTable(ArrayList userArrayList, Opportunity pOpp)
		{
			int primaryLinkType = (int)MaGlobal.OppLinkPrimaryTypes.OPP_NOTIFY;
			string primaryKey = MaConstants.CASENOTIFY_CASEID_TO_READ_ALL_CCGROUP;
			if ( pOpp != null)
			{
				if ( pOpp.NotifyFlag.m_iValue == (int)MaGlobal.OpnNotifyFlags.OPN_NOTIFY_ENABLED )
				{
					primaryLinkType = (int)MaGlobal.OppLinkPrimaryTypes.OPP_OPNNOTIFY;
					primaryKey = pOpp.OpportunityId.m_sValue;
				}
				else
				{
					return;
				}
			}

			SaveNotifyTableUserIds(userArrayList, primaryLinkType, primaryKey);
		}

		#region UpdateOppMonitoringUserList
		/// <summary>
		/// General Method handles CC Group table and OpportunityMonitoring table.
		/// </summary>
		public void UpdateOppMonitoringUserList(UserList userList, Opportunity pOpportunity)
		{
            int primaryLinkType = (int)MaGlobal.OppLinkPrimaryTypes.OPP_NOTIFY;
			string primaryKey = MaConstants.CASENOTIFY_CASEID_TO_READ_ALL_CCGROUP;

			if ( pOpportunity != null)
			{
               if ( pOpportunity.NotifyFlag.m_iValue == (int)MaGlobal.OpnNotifyFlags.OPN_NOTIFY_ENABLED )
				{
                    primaryLinkType = (int)MaGlobal.OppLinkPrimaryTypes.OPP_OPNNOTIFY;
					primaryKey = pOpportunity.OpportunityId.m_sValue;
				}
				else
				{
					return;
				}
			}

			UpdateNotifyTableUserList(userList, primaryLinkType, primaryKey);
		}

		/// <summary>
		/// This function will use default parameter. OppId is MaConstants.CASENOTIFY_CASEID_TO_READ_ALL_CCGROUP
		/// </summary>
		public void UpdateOppMonitoringUserList(UserList userList)
		{
			UpdateOppMonitoringUserList(userList,(Opportunity)null);
		}
		#endregion


		#endregion


		#region Very special Methods

		//------------------------------------------------------------- 
		// return a list of users with pegboard timers active and their timer details
		//
		private UserList ReadPegboardUsers(int maxRecords)
		{
			UserList pUsers = null;
			// The search string is passed unchanged to ReadList. Users hidden by the calendar
			// option are then removed.
			string searchStr = "#U";
			OptionAccess pOptions = new OptionAccess(m_pMaHost, m_sLoginString);
			pUsers = ReadList(searchStr, maxRecords);
			pOptions.FilterUsersByUniverse(ref pUsers);

			return pUsers;
		}


		#endregion


		#region Set the cached sorted user list

		/// <summary>
		/// Set the sorted user list in cache, this method
		/// is currently used by the queue portal gateway looper.
		/// </summary>
		/// <param name="pSortedUserList">The sorted user list in ArrayList</param>
		public void SetSortedUserList( object pSortedUserList )
		{
			m_pSortedUsersInSplitOwner = pSortedUserList as ArrayList;
		}
		#endregion



		#region NotificationRule - new notification feature

		/// <summary>
		/// A rule that is not stored is returned with all notifications on. It is not saved.
		/// </summary>
		public MonitoringRule ReadMonitoringRule(string userKey, MonitoringRuleType type)
		{
			MonitoringRuleAccess ruleAccess = new MonitoringRuleAccess(m_pMaHost, m_sLoginString);

			MonitoringRule rule = ruleAccess.Read(userKey,type);

			if ( rule == null)
			{
				rule = new MonitoringRule();
				
				rule.m_type = (int)type;

				rule.Owner.Value = userKey;

				rule.RecvNotificationOnNoteChanges.Value = true; 
				rule.RecvNotificationOnFieldChanges.Value = true; 
				rule.RecvNotificationOnAllFields.Value = true; 
			}

			return rule;
		}
		public void UpdateMonitoringRule(MonitoringRule rule)
		{
			MonitoringRuleAccess ruleAccess = new MonitoringRuleAccess(m_pMaHost, m_sLoginString);

			// A catalog id of 0 in the rule's key marks a rule that has never been stored.
			if (rule.m_key.Value == "0")
			{
				ruleAccess.Insert(rule);
			}
			else
			{
				ruleAccess.Update(rule);
			}
		}


		#endregion


        #region Designed for Unit Tests Only

        /// <summary>
        /// Sets the ConfigSettingAccess to be used in this UserAccess object per user timezone.
        /// </summary>
        public void SetConfigSettingAccess(ConfigSettingAccess cfgAccess)
        {
            m_pConfigSettingAccess = cfgAccess;
        }
        #endregion


		#region Check if MOCI is enabled for user
		/// <summary>
		/// Checks if MOCI is enabled for the passed-in userKey.
		/// </summary>
		public bool CheckMOCIEnabled(string userKey)
		{
			// Created on first use and reused. It is released in Disposing.
			if (null == m_pMClientSyncScheduleTbl)
			{
				m_pMClientSyncScheduleTbl = m_pMaHost.CreateObject("MxMClientSyncScheduleTbl", m_sLoginString) as IMECISyncScheduleTbl;
			}

			bool enabled = false;

			m_pMClientSyncScheduleTbl.Clear();
			m_pMClientSyncScheduleTbl.MaxUserId = User.GetUserIdFromKey(userKey);
			m_pMClientSyncScheduleTbl.SyncTable = "Appmnt";
			if (m_pMClientSyncScheduleTbl.Select(1))
			{
				// Only a value of exactly 1 counts as enabled. Having no row counts as disabled.
				enabled = (1  == m_pMClientSyncScheduleTbl.Enabled) ? true : false;
			}
			m_pMClientSyncScheduleTbl.EndSelect();

			return enabled;
		}


		#endregion


		#region Check if MaxSync is enabled for user

		/// <summary>
		/// Checks if MaxSync is enabled for the passed-in userKey.
		/// </summary>
		public bool CheckMaxSyncEnabled(string userKey)
		{
			if (null == m_pConfig)
			{
				m_pConfig = m_pMaHost.CreateObject("MxConfigRW", m_sLoginString) as IConfig;
			}
			
			bool enabled = false;

			m_pConfig.Clear();
			m_pConfig.KeyCode = "MWD_SYNCSCLIENT";
			m_pConfig.TaskCode = User.GetUserIdFromKey(userKey);
			if (m_pConfig.Select(1))
			{
				// A non-empty char value counts as enabled, matching IsMaxSyncUser.
				enabled = !String.IsNullOrEmpty(m_pConfig.CharValue);
			}
			m_pConfig.EndSelect();

			return enabled;
		}


		#endregion


		#region User Photo

		/// <summary>
		/// Photos are stored as letter documents keyed by "u_" plus the user id with contact number
		/// 0. Blobs are skipped because only existence matters here.
		/// </summary>
		public bool UserHasPhoto(string userKey)
		{
			bool result = false;

			ILetters pLetters = (ILetters)m_pMaHost.CreateObject("MxLetterDocRW", m_sLoginString);
			try
			{
				pLetters.Clear();
				pLetters.SkipBlobs = true;  // the photo blob itself is not needed here
				pLetters.Client_Id = "u_" + User.GetUserIdFromKey(userKey);
				pLetters.Contact_Number = 0;
				pLetters.Table_Id = 15; //UserGroupPhoto table
				if(pLetters.Select(1))
				{
					result = true;
					pLetters.EndSelect();
				}
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}

			ReleaseComObject(pLetters);
			return result;
		}

		public Image ReadUserPhoto(string userKey)
		{
			ILetters pLetters = (ILetters)m_pMaHost.CreateObject("MxLetterDocRW", m_sLoginString);
			Image image = null;
			try
			{
				pLetters.Clear();
				pLetters.SkipBlobs = false;
				pLetters.Client_Id = "u_" + User.GetUserIdFromKey(userKey);
				pLetters.Contact_Number = 0;
				pLetters.Table_Id = 15; //UserGroupPhoto table
				if(pLetters.Select(1))
				{
					image = Image.FromStream(new MemoryStream((byte[])pLetters.TextCol));
					pLetters.EndSelect();
				}
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}

			ReleaseComObject(pLetters);
			return image;
		}

		public void UpdateUserPhoto(string userKey, Image photo)
		{
			// A null photo means delete.
			if (null == photo)
			{
				DeleteUserPhoto(userKey);
			}
			else
			{
				ILetters pLetters = (ILetters)m_pMaHost.CreateObject("MxLetterDocRW", m_sLoginString);
				try
				{
					MemoryStream pMS = new MemoryStream();
					// Always stored as JPEG bytes.
					photo.Save(pMS, ImageFormat.Jpeg);

					pLetters.Clear();
					pLetters.SkipBlobs = false;
					pLetters.Client_Id = "u_" + User.GetUserIdFromKey(userKey);
					pLetters.Contact_Number = 0;
					pLetters.Table_Id = 15; //UserGroupPhoto table
					if(pLetters.Select(1))
					{
						pLetters.TextCol = pMS.ToArray();

						// Convert.ToInt32 throws OverflowException for a stream longer than
						// int.MaxValue bytes.
						int intValue = System.Convert.ToInt32(pMS.Length);
						pLetters.Doc_Size = intValue;
						pLetters.Update();
					}
					else
					{
						pLetters.Client_Id = "u_" + User.GetUserIdFromKey(userKey);
						pLetters.Contact_Number = 0;
						pLetters.Table_Id = 15; //UserGroupPhoto table
						pLetters.TextCol = pMS.ToArray();

						int intValue = System.Convert.ToInt32(pMS.Length);
						pLetters.Doc_Size = intValue;
			
						pLetters.Description = "User Photo";
						pLetters.Ole_Doc_Type = "png";
						pLetters.Entity_Type = 4; //Entity type corresponding to UserGroupPhoto

						pLetters.Insert();
					}

					pLetters.EndSelect();
				}
				catch(COMException ex)
				{
					throw new MxMaAccessComException(ex.ToString());
				}
				ReleaseComObject(pLetters);
			}
		}

		/// <summary>
		/// Deletes every matching photo row. Select(0) puts no limit on the number of rows.
		/// </summary>
		public void DeleteUserPhoto(string userKey)
		{
			ILetters pLetters = (ILetters)m_pMaHost.CreateObject("MxLetterDocRW", m_sLoginString);			
			
			try
			{
				
				pLetters.Clear();
				pLetters.SkipBlobs = false;
				pLetters.Client_Id = "u_" + User.GetUserIdFromKey(userKey);
				pLetters.Contact_Number = 0;
				pLetters.Table_Id = 15; //UserGroupPhoto table
				if(pLetters.Select(0))
				{
					do
					{
						pLetters.Delete();
					}while(pLetters.GetNext());
					pLetters.EndSelect();
				}
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
			ReleaseComObject(pLetters);
		}

		#endregion

		
		#region private methods
		/// <summary>
		/// Reads the users linked to the given primary key with the given link type.
		/// </summary>
		private UserList ReadNotifyTableUserList(int primaryLinkType, string primaryKey)
		{
			UserList pUserList = null;

			pUserList = new UserList();

			IOppLink pOppLink = m_pMaHost.CreateObject("MxOppLink", m_sLoginString) as IOppLink;
			pOppLink.Clear();
			pOppLink.Type = primaryLinkType;
			pOppLink.Opp_Id = primaryKey;
			if ( pOppLink.Select(0) )
			{
				do
				{
					string sUserKey = User.GetUserKeyFromId(pOppLink.Client_Id);
					User pUser = GetUser(sUserKey);
					if ( null != pUser )
					{
						pUserList.Add(pUser);
					}
				} while ( pOppLink.GetNext() );
				pOppLink.EndSelect();
			}
			pOppLink.Clear();
			ReleaseComObject(pOppLink);

			new OptionAccess(m_pMaHost, m_sLoginString).FilterUsersByUniverse(ref pUserList);

			return pUserList;
		}

		/// <summary>
		/// Syncs the stored links with the wanted list. Keys are converted to ids, ids not yet
		/// stored are inserted, and stored ids that are no longer wanted are deleted. Ids are
		/// compared with exact string equality.
		/// </summary>
		internal void SaveNotifyTableUserIds(ArrayList userArrayList, int primaryLinkType, string primaryKey)
		{
			IOppLink pOppLink = m_pMaHost.CreateObject("MxOppLink", m_sLoginString) as IOppLink;
			ArrayList storedIds = new ArrayList();

			pOppLink.Clear();
			pOppLink.Type = primaryLinkType;
			pOppLink.Opp_Id = primaryKey;
			if ( pOppLink.Select(0) )
			{
				do
				{
					storedIds.Add(pOppLink.Client_Id);
				} while ( pOppLink.GetNext() );
				pOppLink.EndSelect();
			}

			ArrayList newIds = new ArrayList();
			ArrayList wantedIds = new ArrayList();
			foreach (string sUserKey in userArrayList)
			{
				string sUserId = new MxKey(sUserKey).Value;
				if ( !storedIds.Contains(sUserId) )
				{
					// Also added to storedIds, so a key repeated in the input is inserted only
					// once.
					storedIds.Add(sUserId);
					newIds.Add(sUserId);
				}
				wantedIds.Add(sUserId);
			}

			// ids that are stored but no longer wanted
			string sRemoveList = "";
			foreach (object storedId in storedIds)
			{
				if ( !wantedIds.Contains(storedId.ToString()) )
				{
					// Built as a quoted ';' list for SetEnumValue. For example, ids A and B give
					// "'A';'B'".
					sRemoveList = sRemoveList + "'" + storedId.ToString() + "'" + ";";
				}
			}
			sRemoveList = sRemoveList.TrimEnd((";").ToCharArray());

			foreach (object newId in newIds)
			{
				// Each inserted link gets new step and activity ids.
				int iStepId = MxObject.GetRandom();
				int iActivityId = MxObject.GetRandom();
				pOppLink.Clear();
				pOppLink.Opp_Id = primaryKey;
				pOppLink.Type = primaryLinkType;
				pOppLink.Step_Id = iStepId;
				pOppLink.Activity_Id = iActivityId;
				pOppLink.Client_Id = newId.ToString();
				pOppLink.Insert();
			}

			if ( 0 < sRemoveList.Length )
			{
				pOppLink.Clear();
				pOppLink.Type = primaryLinkType;
				pOppLink.Opp_Id = primaryKey;
				pOppLink.SetEnumValue("Client_Id", sRemoveList);
				if ( pOppLink.Select(0) )
				{
					do
					{
						pOppLink.Delete();
					} while ( pOppLink.GetNext() );
				}
			}

			pOppLink.Clear();
			ReleaseComObject(pOppLink);
		}

		/// <summary>
		/// Same sync as SaveNotifyTableUserIds, but taking UserId directly from User objects.
		/// </summary>
		private void UpdateNotifyTableUserList(UserList userList, int primaryLinkType, string primaryKey)
		{
			IOppLink pOppLink = m_pMaHost.CreateObject("MxOppLink", m_sLoginString) as IOppLink;
			ArrayList storedIds = new ArrayList();

			pOppLink.Clear();
			pOppLink.Type = primaryLinkType;
			pOppLink.Opp_Id = primaryKey;
			if ( pOppLink.Select(0) )
			{
				do
				{
					storedIds.Add(pOppLink.Client_Id);
				} while ( pOppLink.GetNext() );
				pOppLink.EndSelect();
			}

			ArrayList newIds = new ArrayList();
			ArrayList wantedIds = new ArrayList();
			foreach (User pUser in userList)
			{
				string sUserId = pUser.UserId.m_sValue;
				if ( !storedIds.Contains(sUserId) )
				{
					storedIds.Add(pUser.UserId.m_sValue);
					newIds.Add(pUser.UserId.m_sValue);
				}
				wantedIds.Add(pUser.UserId.m_sValue);
			}

			// ids that are stored but no longer wanted
			string sRemoveList = "";
			foreach (object storedId in storedIds)
			{
				if ( !wantedIds.Contains(storedId.ToString()) )
				{
					sRemoveList = sRemoveList + "'" + storedId.ToString() + "'" + ";";
				}
			}
			sRemoveList = sRemoveList.TrimEnd((";").ToCharArray());

			foreach (object newId in newIds)
			{
				int iStepId = MxObject.GetRandom();
				int iActivityId = MxObject.GetRandom();
				pOppLink.Clear();
				pOppLink.Opp_Id = primaryKey;
				pOppLink.Type = primaryLinkType;
				pOppLink.Step_Id = iStepId;
				pOppLink.Activity_Id = iActivityId;
				pOppLink.Client_Id = newId.ToString();
				pOppLink.Insert();
			}

			if ( 0 < sRemoveList.Length )
			{
				pOppLink.Clear();
				pOppLink.Type = primaryLinkType;
				pOppLink.Opp_Id = primaryKey;
				pOppLink.SetEnumValue("Client_Id", sRemoveList);
				if ( pOppLink.Select(0) )
				{
					do
					{
						pOppLink.Delete();
					} while ( pOppLink.GetNext() );
				}
			}

			pOppLink.Clear();
			ReleaseComObject(pOppLink);
		}

		/// <summary>
		/// Returns a list holding the user id followed by the ids of the groups the user belongs to.
		/// </summary>
		internal static ArrayList GetUserAndGroupIds(string sUserId, IGroupMembers pGroupMembers)
		{
			ArrayList pIdList;
			try
			{
				pIdList = new ArrayList();
				pIdList.Add(sUserId);
				pGroupMembers.Clear();
				pGroupMembers.User_Id = sUserId;
				if ( pGroupMembers.Select(0) )
				{
					do
					{
						pIdList.Add(pGroupMembers.Original_Group_Id);
					} while ( pGroupMembers.GetNext() );
				}
			}
			catch(COMException ex)
			{
				throw new MxMaAccessComException(ex.ToString());
			}
			return pIdList;
		}

		/// <summary>
		/// Throws MxKeyTypeException for a key that is not a user key and returns the id part
		/// otherwise.
		/// </summary>
		internal string GetUserId(string sUserKey)
		{
			MxKey pKey = new MxKey(sUserKey);
			if ( !pKey.IsForObject(MaGlobal.StandardObjectKeys.OBJECT_USER) )
			{
				throw new MxKeyTypeException(sUserKey);
			}
			return pKey.Value;
		}

		#endregion
	}
}
