/*
 * Builds and fills an application user record: a user id, an alternate display name and eight
 * section objects (details, rights, logging, calendar, pegboard, email, default column setups,
 * hidden fields), each reset and loaded as a unit. Both constructors create every section before
 * calling Reset, because Reset clears each section in turn; Reset creates the two MxString fields
 * only on its first run, which is also when it adds them to FieldList. The copying constructor
 * then copies chosen sections from another user through the three Clone methods, while the two
 * Load overloads fill the record from an IUserDetails or an IUsers source. Reset and both Load
 * overloads end with UpdateKey. Static helpers turn a user or group key into a display name,
 * falling back to a "deleted" form when the key matches no listed user or group.
 */
using System;
using System.Runtime.InteropServices;
using BridaTix;
using Valraria.SharedUtilities;

namespace Valraria.Data
{
	[Serializable()]
	public partial class User : AppMember
	{
		/// <summary>
		/// Makes a new user from another, copying only the sections whose flag is set. The new user
		/// keeps its own empty UserId and AlternateDisplayName, because no Clone method copies
		/// them. Each bool is marshalled as a one-byte value for interop callers. Example: flags
		/// (true, false, false) copy the details strings plus Rights.Disabled and
		/// AllowPublicAccess, and leave every other right at its Reset value.
		/// </summary>
		public User(User user, [MarshalAs(UnmanagedType.U1)] bool cloneDetailInfo, [MarshalAs(UnmanagedType.U1)] bool cloneAccessSettings, [MarshalAs(UnmanagedType.U1)] bool clonePreferenceSettings)
		{
			// Set only after every step succeeds. If any line throws, the finally block sees false
			// and disposes the partly built object, and the exception still leaves the
			// constructor.
			var createdSuccessfully = false;
			try
			{
				// All sections must exist before Reset runs, because Reset calls Reset on each of
				// them.
				Details = new DetailsClass();
				Rights = new RightsClass();
				Logging = new LoggingClass();
				Calendar = new CalendarClass();
				Pegboard = new PegboardClass();
				Email = new EmailClass();
				DefaultColumnSetups = new DefaultColumnSetupsClass();
				HiddenFields = new HiddenFieldsClass();
				// Reset runs before the copies so the source values overwrite the defaults. In the
				// other order, Reset would clear what had just been copied.
				Reset();
				// The user argument is only read when at least one flag is set; with all three
				// flags false it is never touched.
				if (cloneDetailInfo)
				{
					CloneDetailInfo(user);
				}

				if (cloneAccessSettings)
				{
					CloneAccessSettings(user);
				}

				if (clonePreferenceSettings)
				{
					ClonePreferences(user);
				}

				createdSuccessfully = true;
			}
			finally
			{
				if (!createdSuccessfully)
				{
					Dispose(true);
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of the User class.
		/// </summary>
		public User()
		{
			// Uses the same guard as the copying constructor: a throw from any section constructor
			// or from Reset leads to Dispose(true) before the exception propagates.
			var createdSuccessfully = false;
			try
			{
				Details = new DetailsClass();
				Rights = new RightsClass();
				Logging = new LoggingClass();
				Calendar = new CalendarClass();
				Pegboard = new PegboardClass();
				Email = new EmailClass();
				DefaultColumnSetups = new DefaultColumnSetupsClass();
				HiddenFields = new HiddenFieldsClass();
				Reset();
				createdSuccessfully = true;
			}
			finally
			{
				if (!createdSuccessfully)
				{
					Dispose(true);
				}
			}
		}

		private void Group_Reset()
		{

		}
		/// <summary>
		/// Returns the user to an empty state. On the first call both fields are null, so it
		/// creates them and registers them in FieldList. Later calls only blank their values, so
		/// each field is added to FieldList once however often Reset runs.
		/// </summary>
		public override void Reset() 
		{
			if(UserId == null)
			{
				UserId = new MxString("", "", 0, 11, true);
				FieldList.Add(UserId);
			}
			else
			{
				// Only the value is cleared; the object already in FieldList stays registered.
				UserId.m_sValue="";
			}

			if(AlternateDisplayName == null)
			{
				// The field gets its label text only when populateFieldLabels is true; otherwise
				// it is created with an empty label.
				AlternateDisplayName = new MxString("",(populateFieldLabels? "ALTERNATE_DISPLAY_NAME":""),0,30,true);
				FieldList.Add(AlternateDisplayName);
			}
			else
			{
				AlternateDisplayName.m_sValue="";
			}


			// Each section clears its own fields. This relies on the constructors having created
			// every section first.
			Details.Reset();
			Rights.Reset();
			Logging.Reset();
			Calendar.Reset();
			Pegboard.Reset();
			Email.Reset();
			DefaultColumnSetups.Reset();
			HiddenFields.Reset();
			
			// Runs after every field and section has been cleared, so it works on the reset
			// values.
			UpdateKey();
		}

		/// <summary>
		/// Resolves a user or group key to a display name. An empty key returns an empty string,
		/// and a null key throws when Length is read. The key's tag chooses which list is searched
		/// linearly, and the first entry whose key string matches wins. A user match returns
		/// DisplayName; a group match returns the name in brackets, so group Sales gives [Sales]. A
		/// key of neither kind throws MxKeyTypeException; a correctly tagged key that matches
		/// nothing falls through to the deleted form.
		/// </summary>
		public static string GetDisplayName(UserList oUserList, GroupList oGroupList, string sKey)
		{
			var result = "";
			if(sKey.Length == 0)
			{
				return result;
			}
			// Lets see if it is a user or group
			var oKey = new MxKey(sKey);
			// Only the list for the tagged kind is read, so oGroupList is ignored for a user key
			// and oUserList is ignored for a group key.
			if(oKey.IsForObject(MxKey.USER_TAG))
			{
				// Search user list
				for(var i=0; i<oUserList.Count; i++)
				{
					// Each entry's m_key is turned into a string and compared with CompareTo,
					// which counts as a match only when it returns 0.
					var user = oUserList[i] as User;
					// Build key
					var key = user.m_key.ToString();
					// Do comparison
					if(sKey.CompareTo(key) == 0)
					{
						// found it
						return user.DisplayName;
					}
				}
			}
			else if(oKey.IsForObject(MxKey.GROUP_TAG))
			{
				// Search group list
				for(var i=0; i<oGroupList.Count; i++)
				{
					var group = oGroupList[i] as Group;
					// Build key
					var key = group.m_key.ToString();
					// Do comparison
					if(sKey.CompareTo(key) == 0)
					{
						// found it
						return string.Format(COMPOSED_GROUP_DISPLAY_NAME, group.Name);
					}
				}
			}
			else
			{
				// Reached only when the key carries neither tag. The throw happens before any
				// fallback, so such keys never get a deleted name.
				throw new MxKeyTypeException(sKey);
			}

			// Both tagged cases end here when no entry matched, so a key for a removed user or
			// group still shows a readable name.
			return ComposeDeletedUserDisplayName(sKey);
		}

		/// <summary>
		/// Builds the deleted-name text from the key's own value, uppercased. Example: a user key
		/// whose Value is abc gives ABC (deleted). For a group key, square brackets are stripped
		/// first, so a Value of [sales] becomes SALES and then [SALES] (deleted), and the format
		/// supplies the only brackets. Any other key kind returns an empty string rather than
		/// throwing.
		/// </summary>
		public static string ComposeDeletedUserDisplayName(string sKey)
		{
			var result = "";
			var oKey = new MxKey(sKey);
			if(oKey.IsForObject(MxKey.USER_TAG))
			{
				result = string.Format(COMPOSED_DELETED_USER_DISPLAY_NAME, oKey.Value.ToUpper());
			}
			else if(oKey.IsForObject(MxKey.GROUP_TAG))
			{
				const string empty = "";
				result = string.Format(COMPOSED_DELETED_GROUP_USER_DISPLAY_NAME, oKey.Value.ToUpper().Replace("[", empty).Replace("]", empty));
			}
			return result;
		}

		/// <summary>
		/// Copies the contact and address strings from the source's Details by assigning each
		/// field's raw m_sValue. It also copies two Rights members that sit outside Details,
		/// Disabled and AllowPublicAccess. UserId is not copied, and UpdateKey is not called here.
		/// </summary>
		public void CloneDetailInfo(User user)
		{
			Details.Salutation.m_sValue = user.Details.Salutation.m_sValue;
			Details.Company.m_sValue = user.Details.Company.m_sValue;
			Details.Department.m_sValue = user.Details.Department.m_sValue;
			Details.Division.m_sValue = user.Details.Division.m_sValue;
			Details.AddressLine1.m_sValue = user.Details.AddressLine1.m_sValue;
			Details.AddressLine2.m_sValue = user.Details.AddressLine2.m_sValue;
			Details.City.m_sValue = user.Details.City.m_sValue;
			Details.StateProvince.m_sValue = user.Details.StateProvince.m_sValue;
			Details.ZipCode.m_sValue = user.Details.ZipCode.m_sValue;
			Details.Country.m_sValue = user.Details.Country.m_sValue;
			Details.Phone1.m_sValue = user.Details.Phone1.m_sValue;
			Details.Phone1Extension.m_sValue = user.Details.Phone1Extension.m_sValue;
			Details.Phone2.m_sValue = user.Details.Phone2.m_sValue;
			Details.Phone2Extension.m_sValue = user.Details.Phone2Extension.m_sValue;
			Details.Phone3.m_sValue = user.Details.Phone3.m_sValue;
			Details.Phone3Extension.m_sValue = user.Details.Phone3Extension.m_sValue;
			Details.Phone4.m_sValue = user.Details.Phone4.m_sValue;
			Details.Phone4Extension.m_sValue = user.Details.Phone4Extension.m_sValue;
			Details.WebSite.m_sValue = user.Details.WebSite.m_sValue;
			Rights.Disabled.m_iValue = user.Rights.Disabled.m_iValue;
			// AllowPublicAccess is set through ValueNoCheck from the source's Value, unlike the
			// raw field copies above it.
			Rights.AllowPublicAccess.ValueNoCheck = user.Rights.AllowPublicAccess.Value;
		}

		/// <summary>
		/// Copies each right listed here as the raw m_iValue integer from user.Rights. Disabled and
		/// AllowPublicAccess are not in this list; CloneDetailInfo copies them instead, so copying
		/// access settings alone leaves them at their Reset values.
		/// </summary>
		public void CloneAccessSettings(User user)
		{
			Rights.RightsClient.m_iValue = user.Rights.RightsClient.m_iValue;
			Rights.RightsDesc.m_iValue = user.Rights.RightsDesc.m_iValue;
			Rights.RightsDescSet.m_iValue = user.Rights.RightsDescSet.m_iValue;
			Rights.RightsNotes.m_iValue = user.Rights.RightsNotes.m_iValue;
			Rights.RightsLetters.m_iValue = user.Rights.RightsLetters.m_iValue;
			Rights.RightsAltAddr.m_iValue = user.Rights.RightsAltAddr.m_iValue;
			Rights.RightsTransferExport.m_iValue = user.Rights.RightsTransferExport.m_iValue;
			Rights.RightsStrategyLib.m_iValue = user.Rights.RightsStrategyLib.m_iValue;
			Rights.RightsOpportunities.m_iValue = user.Rights.RightsOpportunities.m_iValue;
			Rights.RightsMarketingLib.m_iValue = user.Rights.RightsMarketingLib.m_iValue;
			Rights.RightsCampaigns.m_iValue = user.Rights.RightsCampaigns.m_iValue;
			Rights.RightsOrderDesk.m_iValue = user.Rights.RightsOrderDesk.m_iValue;
			Rights.RightsCustomerService.m_iValue = user.Rights.RightsCustomerService.m_iValue;
			Rights.RightsKnowledgeBase.m_iValue = user.Rights.RightsKnowledgeBase.m_iValue;
			Rights.RestrictGroupEdit.m_iValue = user.Rights.RestrictGroupEdit.m_iValue;
			Rights.NoUpdateOtherNotes.m_iValue = user.Rights.NoUpdateOtherNotes.m_iValue;
			Rights.RightsUsers.m_iValue = user.Rights.RightsUsers.m_iValue;
			Rights.MaxUDRights.m_iValue = user.Rights.MaxUDRights.m_iValue;
			Rights.OutlookSynchronization.m_iValue = user.Rights.OutlookSynchronization.m_iValue;
			Rights.MgrCurrencies.m_iValue = user.Rights.MgrCurrencies.m_iValue;
			Rights.RightsAccounting.m_iValue = user.Rights.RightsAccounting.m_iValue;
			Rights.RightsActionPlanLibrary.m_iValue = user.Rights.RightsActionPlanLibrary.m_iValue;
			Rights.RightsPrintDest.m_iValue = user.Rights.RightsPrintDest.m_iValue;
			Rights.RightsProductCatalog.m_iValue = user.Rights.RightsProductCatalog.m_iValue;
			Rights.RightsContact.m_iValue = user.Rights.RightsContact.m_iValue;
			Rights.ApptRights.m_iValue = user.Rights.ApptRights.m_iValue;
			Rights.RightsDates.m_iValue = user.Rights.RightsDates.m_iValue;
			Rights.ClientCMergeRights.m_iValue = user.Rights.ClientCMergeRights.m_iValue;
			Rights.ClientIMergeRights.m_iValue = user.Rights.ClientIMergeRights.m_iValue;
			Rights.ContactMergeRights.m_iValue = user.Rights.ContactMergeRights.m_iValue;
			Rights.AltAddrMergeRights.m_iValue = user.Rights.AltAddrMergeRights.m_iValue;
		}

		/// <summary>
		/// Copies the logging, calendar, email and hidden-field settings from user. Pegboard and
		/// DefaultColumnSetups are not copied, so a copied user keeps their Reset state. Most
		/// values go through the raw m_iValue or m_sValue fields; SuppressFollowUp uses
		/// ValueNoCheck, and the HiddenFields members are assigned directly.
		/// </summary>
		public void ClonePreferences(User user)
		{
			Logging.LoggingCSCase.m_iValue = user.Logging.LoggingCSCase.m_iValue;
			Logging.LoggingEmail.m_iValue = user.Logging.LoggingEmail.m_iValue;
			Logging.LoggingDocuments.m_iValue = user.Logging.LoggingDocuments.m_iValue;
			Logging.LoggingLetters.m_iValue = user.Logging.LoggingLetters.m_iValue;
			Logging.LoggingScheduleTask.m_iValue = user.Logging.LoggingScheduleTask.m_iValue;
			Logging.LoggingModifiedTask.m_iValue = user.Logging.LoggingModifiedTask.m_iValue;
			Logging.LoggingCompleteTask.m_iValue = user.Logging.LoggingCompleteTask.m_iValue;
			Logging.LoggingOpportunities.m_iValue = user.Logging.LoggingOpportunities.m_iValue;
			Logging.LoggingLabels.m_iValue = user.Logging.LoggingLabels.m_iValue;
			Logging.LoggingEnvelopes.m_iValue = user.Logging.LoggingEnvelopes.m_iValue;
			Logging.LoggingTimers.m_iValue = user.Logging.LoggingTimers.m_iValue;
			Logging.LoggingCampaigns.m_iValue = user.Logging.LoggingCampaigns.m_iValue;
			Logging.LoggingPhoneCalls.m_iValue = user.Logging.LoggingPhoneCalls.m_iValue;
			Logging.PhoneCallsViewResult.m_iValue = user.Logging.PhoneCallsViewResult.m_iValue;
			Logging.SaveEmailToDocuments.m_iValue = user.Logging.SaveEmailToDocuments.m_iValue;

			Calendar.DateFormat.m_iValue = user.Calendar.DateFormat.m_iValue;
			Calendar.AddressFormat.m_sValue = user.Calendar.AddressFormat.m_sValue;
			Calendar.StartOfWeekDay.m_iValue = user.Calendar.StartOfWeekDay.m_iValue;
			Calendar.WorkSundayMaster.m_iValue = user.Calendar.WorkSundayMaster.m_iValue;
			Calendar.WorkMondayMaster.m_iValue = user.Calendar.WorkMondayMaster.m_iValue;
			Calendar.WorkTuesdayMaster.m_iValue = user.Calendar.WorkTuesdayMaster.m_iValue;
			Calendar.WorkWednesdayMaster.m_iValue = user.Calendar.WorkWednesdayMaster.m_iValue;
			Calendar.WorkThursdayMaster.m_iValue = user.Calendar.WorkThursdayMaster.m_iValue;
			Calendar.WorkFridayMaster.m_iValue = user.Calendar.WorkFridayMaster.m_iValue;
			Calendar.WorkSaturdayMaster.m_iValue = user.Calendar.WorkSaturdayMaster.m_iValue;
			Calendar.DefaultAlarmOn.m_iValue = user.Calendar.DefaultAlarmOn.m_iValue;
			Calendar.DefaultAlarmLeadValue.m_iValue = user.Calendar.DefaultAlarmLeadValue.m_iValue;
			Calendar.DefaultAlarmLeadUnits.m_iValue = user.Calendar.DefaultAlarmLeadUnits.m_iValue;
			Calendar.UserModify.m_sValue = user.Calendar.UserModify.m_sValue;
			Calendar.UserBusy.m_sValue = user.Calendar.UserBusy.m_sValue;
			Calendar.HotlistUserModify.m_sValue = user.Calendar.HotlistUserModify.m_sValue;
			Calendar.HotlistUserBusy.m_sValue = user.Calendar.HotlistUserBusy.m_sValue;
			Calendar.IntervalMinutes.m_iValue = user.Calendar.IntervalMinutes.m_iValue;
			Calendar.DefaultCalendarView.m_iValue = user.Calendar.DefaultCalendarView.m_iValue;
			Calendar.ForwardUnfinished.m_iValue = user.Calendar.ForwardUnfinished.m_iValue;
			Calendar.IgnoreHolidays.m_iValue = user.Calendar.IgnoreHolidays.m_iValue;
			Calendar.IgnoreConflictChecking.m_iValue = user.Calendar.IgnoreConflictChecking.m_iValue;
			Calendar.DateFormat.m_iValue = user.Calendar.DateFormat.m_iValue;
			Calendar.ShowNonWorkDaysMaster.m_iValue = user.Calendar.ShowNonWorkDaysMaster.m_iValue;
			Calendar.IncABsInEmailRemindersMaster.m_iValue = user.Calendar.IncABsInEmailRemindersMaster.m_iValue;
			Calendar.IgnoreAllAlarms.m_iValue = user.Calendar.IgnoreAllAlarms.m_iValue;
			Calendar.GroupApptRights.m_iValue = user.Calendar.GroupApptRights.m_iValue;
			Calendar.SuppressFollowUp.ValueNoCheck = user.Calendar.SuppressFollowUp.Value;
			Calendar.EmailAppointmentNotification.m_iValue = user.Calendar.EmailAppointmentNotification.m_iValue;
			Calendar.IncludeiCalAttachmentMaster.m_iValue = user.Calendar.IncludeiCalAttachmentMaster.m_iValue;
			Calendar.WorkingHoursFrom.m_iValue = user.Calendar.WorkingHoursFrom.m_iValue;
			Calendar.WorkingHoursTo.m_iValue = user.Calendar.WorkingHoursTo.m_iValue;
			Calendar.FirstWeekOfYear.m_iValue = user.Calendar.FirstWeekOfYear.m_iValue;

			Email.EmailUnreadBlue.m_iValue = user.Email.EmailUnreadBlue.m_iValue;
			Email.EmailDefaultCompose.m_iValue = user.Email.EmailDefaultCompose.m_iValue;
			Email.EmailDelAfterSave.m_iValue = user.Email.EmailDelAfterSave.m_iValue;
			Email.EmailAutoSave.m_iValue = user.Email.EmailAutoSave.m_iValue;
			Email.AutoSaveMinutes.m_iValue = user.Email.AutoSaveMinutes.m_iValue;

			// HiddenFields is internal, yet this public method lets callers outside the assembly
			// copy its contents between users.
			HiddenFields.Use_Modify_Flags = user.HiddenFields.Use_Modify_Flags;
			HiddenFields.EmailDefaultEdit = user.HiddenFields.EmailDefaultEdit;
			HiddenFields.NewEmailAction = user.HiddenFields.NewEmailAction;
			HiddenFields.Email_Auto_Signature = user.HiddenFields.Email_Auto_Signature;
			HiddenFields.Email_No_Auto_Signature = user.HiddenFields.Email_No_Auto_Signature;
			HiddenFields.Email_Simple_MAPI = user.HiddenFields.Email_Simple_MAPI;
			HiddenFields.Email_Suppress_Notification = user.HiddenFields.Email_Suppress_Notification;
			HiddenFields.Roadie_Over_Ride = user.HiddenFields.Roadie_Over_Ride;
			HiddenFields.Reset_Modify_Flag = user.HiddenFields.Reset_Modify_Flag;
			HiddenFields.MWD_LAYOUT = user.HiddenFields.MWD_LAYOUT;
			HiddenFields.MWD_STARTUP = user.HiddenFields.MWD_STARTUP;
			HiddenFields.MaxMergeMessage = user.HiddenFields.MaxMergeMessage;
			HiddenFields.MaxMergeCheckOut = user.HiddenFields.MaxMergeCheckOut;
			HiddenFields.LoggingMaxMerge = user.HiddenFields.LoggingMaxMerge;
			
			HiddenFields.Use_Tap1 = user.HiddenFields.Use_Tap1;
			HiddenFields.Tapi_Device_Id = user.HiddenFields.Tapi_Device_Id;
			HiddenFields.Tapi_Monitor = user.HiddenFields.Tapi_Monitor;
			HiddenFields.Local_Area_Code = user.HiddenFields.Local_Area_Code;
			HiddenFields.Current_Area_Code = user.HiddenFields.Current_Area_Code;
			HiddenFields.Long_Distance_Prefix = user.HiddenFields.Long_Distance_Prefix;
			HiddenFields.Hang_Up_Str = user.HiddenFields.Hang_Up_Str;
			HiddenFields.Modem_Init_1 = user.HiddenFields.Modem_Init_1;
			HiddenFields.Modem_Init_2 = user.HiddenFields.Modem_Init_2;
			HiddenFields.Dialing = user.HiddenFields.Dialing;
			HiddenFields.Active_Prefix = user.HiddenFields.Active_Prefix;
			HiddenFields.Active_Suffix = user.HiddenFields.Active_Suffix;
			HiddenFields.Prefix_1 = user.HiddenFields.Prefix_1;
			HiddenFields.Prefix_2 = user.HiddenFields.Prefix_2;
			HiddenFields.Suffix_1 = user.HiddenFields.Suffix_1;
			HiddenFields.Suffix_2 = user.HiddenFields.Suffix_2;
			HiddenFields.Com_Port = user.HiddenFields.Com_Port;
			HiddenFields.Baud = user.HiddenFields.Baud;
			HiddenFields.Data_Bits = user.HiddenFields.Data_Bits;
			HiddenFields.Parity = user.HiddenFields.Parity;
			HiddenFields.Stop_Bits = user.HiddenFields.Stop_Bits;
			HiddenFields.Auto_Minimize_Dial = user.HiddenFields.Auto_Minimize_Dial;
			
			HiddenFields.Prt1_Name = user.HiddenFields.Prt1_Name;
			HiddenFields.Prt2_Name = user.HiddenFields.Prt2_Name;
			HiddenFields.Prt3_Name = user.HiddenFields.Prt3_Name;
			HiddenFields.Prt4_Name = user.HiddenFields.Prt4_Name;
			HiddenFields.Prt1_Port = user.HiddenFields.Prt1_Port;
			HiddenFields.Prt2_Port = user.HiddenFields.Prt2_Port;
			HiddenFields.Prt3_Port = user.HiddenFields.Prt3_Port;
			HiddenFields.Prt4_Port = user.HiddenFields.Prt4_Port;
			HiddenFields.Prt1_Type_Face = user.HiddenFields.Prt1_Type_Face;
			HiddenFields.Prt2_Type_Face = user.HiddenFields.Prt2_Type_Face;
			HiddenFields.Prt3_Type_Face = user.HiddenFields.Prt3_Type_Face;
			HiddenFields.Prt4_Type_Face = user.HiddenFields.Prt4_Type_Face;
			HiddenFields.Prt1_Type_Size = user.HiddenFields.Prt1_Type_Size;
			HiddenFields.Prt2_Type_Size = user.HiddenFields.Prt2_Type_Size;
			HiddenFields.Prt3_Type_Size = user.HiddenFields.Prt3_Type_Size;
			HiddenFields.Prt4_Type_Size = user.HiddenFields.Prt4_Type_Size;
			HiddenFields.Prt1_Type = user.HiddenFields.Prt1_Type;
			HiddenFields.Prt2_Type = user.HiddenFields.Prt2_Type;
			HiddenFields.Prt3_Type = user.HiddenFields.Prt3_Type;
			HiddenFields.Prt4_Type = user.HiddenFields.Prt4_Type;
			HiddenFields.Prt1_1st_Bin = user.HiddenFields.Prt1_1st_Bin;
			HiddenFields.Prt2_1st_Bin = user.HiddenFields.Prt2_1st_Bin;
			HiddenFields.Prt3_1st_Bin = user.HiddenFields.Prt3_1st_Bin;
			HiddenFields.Prt4_1st_Bin = user.HiddenFields.Prt4_1st_Bin;
			HiddenFields.Prt1_2nd_Bin = user.HiddenFields.Prt1_2nd_Bin;
			HiddenFields.Prt2_2nd_Bin = user.HiddenFields.Prt2_2nd_Bin;
			HiddenFields.Prt3_2nd_Bin = user.HiddenFields.Prt3_2nd_Bin;
			HiddenFields.Prt4_2nd_Bin = user.HiddenFields.Prt4_2nd_Bin;
			HiddenFields.Prt1_Duplex = user.HiddenFields.Prt1_Duplex;
			HiddenFields.Prt2_Duplex = user.HiddenFields.Prt2_Duplex;
			HiddenFields.Prt3_Duplex = user.HiddenFields.Prt3_Duplex;
			HiddenFields.Prt4_Duplex = user.HiddenFields.Prt4_Duplex;
			HiddenFields.Prt1_Orientation = user.HiddenFields.Prt1_Orientation;
			HiddenFields.Prt2_Orientation = user.HiddenFields.Prt2_Orientation;
			HiddenFields.Prt3_Orientation = user.HiddenFields.Prt3_Orientation;
			HiddenFields.Prt4_Orientation = user.HiddenFields.Prt4_Orientation;
			HiddenFields.Prt1_Size = user.HiddenFields.Prt1_Size;
			HiddenFields.Prt2_Size = user.HiddenFields.Prt2_Size;
			HiddenFields.Prt3_Size = user.HiddenFields.Prt3_Size;
			HiddenFields.Prt4_Size = user.HiddenFields.Prt4_Size;
			HiddenFields.Prt1_Paper_Width = user.HiddenFields.Prt1_Paper_Width;
			HiddenFields.Prt2_Paper_Width = user.HiddenFields.Prt2_Paper_Width;
			HiddenFields.Prt3_Paper_Width = user.HiddenFields.Prt3_Paper_Width;
			HiddenFields.Prt4_Paper_Width = user.HiddenFields.Prt4_Paper_Width;
			HiddenFields.Prt1_Paper_Height = user.HiddenFields.Prt1_Paper_Height;
			HiddenFields.Prt2_Paper_Height = user.HiddenFields.Prt2_Paper_Height;
			HiddenFields.Prt3_Paper_Height = user.HiddenFields.Prt3_Paper_Height;
			HiddenFields.Prt4_Paper_Height = user.HiddenFields.Prt4_Paper_Height;
			HiddenFields.Prt1_Top_Margin = user.HiddenFields.Prt1_Top_Margin;
			HiddenFields.Prt2_Top_Margin = user.HiddenFields.Prt2_Top_Margin;
			HiddenFields.Prt3_Top_Margin = user.HiddenFields.Prt3_Top_Margin;
			HiddenFields.Prt4_Top_Margin = user.HiddenFields.Prt4_Top_Margin;
			HiddenFields.Prt1_Bottom_Margin = user.HiddenFields.Prt1_Bottom_Margin;
			HiddenFields.Prt2_Bottom_Margin = user.HiddenFields.Prt2_Bottom_Margin;
			HiddenFields.Prt3_Bottom_Margin = user.HiddenFields.Prt3_Bottom_Margin;
			HiddenFields.Prt4_Bottom_Margin = user.HiddenFields.Prt4_Bottom_Margin;
			HiddenFields.Prt1_Left_Margin = user.HiddenFields.Prt1_Left_Margin;
			HiddenFields.Prt2_Left_Margin = user.HiddenFields.Prt2_Left_Margin;
			HiddenFields.Prt3_Left_Margin = user.HiddenFields.Prt3_Left_Margin;
			HiddenFields.Prt4_Left_Margin = user.HiddenFields.Prt4_Left_Margin;
			HiddenFields.Prt1_Right_Margin = user.HiddenFields.Prt1_Right_Margin;
			HiddenFields.Prt2_Right_Margin = user.HiddenFields.Prt2_Right_Margin;
			HiddenFields.Prt3_Right_Margin = user.HiddenFields.Prt3_Right_Margin;
			HiddenFields.Prt4_Right_Margin = user.HiddenFields.Prt4_Right_Margin;
			HiddenFields.Prt1_Inch_Cm = user.HiddenFields.Prt1_Inch_Cm;
			HiddenFields.Prt2_Inch_Cm = user.HiddenFields.Prt2_Inch_Cm;
			HiddenFields.Prt3_Inch_Cm = user.HiddenFields.Prt3_Inch_Cm;
			HiddenFields.Prt4_Inch_Cm = user.HiddenFields.Prt4_Inch_Cm;
			HiddenFields.Prt1_Lab_Env_Type = user.HiddenFields.Prt1_Lab_Env_Type;
			HiddenFields.Prt2_Lab_Env_Type = user.HiddenFields.Prt2_Lab_Env_Type;
			HiddenFields.Prt3_Lab_Env_Type = user.HiddenFields.Prt3_Lab_Env_Type;
			HiddenFields.Prt4_Lab_Env_Type = user.HiddenFields.Prt4_Lab_Env_Type;
			HiddenFields.New_Prt_Ports0 = user.HiddenFields.New_Prt_Ports0;
			HiddenFields.New_Prt_Ports1 = user.HiddenFields.New_Prt_Ports1;
			HiddenFields.New_Prt_Ports2 = user.HiddenFields.New_Prt_Ports2;
			
			HiddenFields.Sheet_Top_Margin = user.HiddenFields.Sheet_Top_Margin;
			HiddenFields.Sheet_Left_Margin = user.HiddenFields.Sheet_Left_Margin;
			HiddenFields.Label_Width = user.HiddenFields.Label_Width;
			HiddenFields.Label_Height = user.HiddenFields.Label_Height;
			HiddenFields.Label_Gap = user.HiddenFields.Label_Gap;
			HiddenFields.Num_Down = user.HiddenFields.Num_Down;
			HiddenFields.Num_Across = user.HiddenFields.Num_Across;
			HiddenFields.Inch_Cm = user.HiddenFields.Inch_Cm;
		}

		/// <summary>
		/// Fills UserId and the Details section from an IUserDetails source and leaves every other
		/// section untouched. It always returns true, marshalled as a one-byte bool.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal bool Load(IUserDetails user) 
		{
			UserId.m_sValue = user.User_Id;
			Details.Load(user);
			// Called after UserId is assigned, so it runs with the loaded id rather than the
			// previous one.
			UpdateKey();
			return true;
		}

		/// <summary>
		/// Fills UserId and every section except Details from an IUsers source. Loading a full user
		/// needs both overloads, and since both assign UserId, the last one called decides it. It
		/// always returns true.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		internal bool Load(IUsers users) 
		{
			UserId.m_sValue = users.User_Id;
			Rights.Load(users);
			Logging.Load(users);
			Calendar.Load(users);
			Pegboard.Load(users);
			Email.Load(users);
			DefaultColumnSetups.Load(users);
			HiddenFields.Load(users);
			UpdateKey();
			return true;
		}

		/// <summary>
		/// In this file the section fields are assigned only in the constructors. Reset, the Clone
		/// methods and the Load methods change the sections' contents but never replace the
		/// objects.
		/// </summary>
		public User.DetailsClass Details;
		public User.RightsClass Rights;
		public User.CalendarClass Calendar;
		public User.PegboardClass Pegboard;
		public User.EmailClass Email;
		public User.LoggingClass Logging;
		public User.DefaultColumnSetupsClass DefaultColumnSetups;
		/// <summary>
		/// Internal, unlike the other sections, so code outside this assembly cannot reach it
		/// directly.
		/// </summary>
		internal User.HiddenFieldsClass HiddenFields;
		/// <summary>
		/// UserId and AlternateDisplayName start null and are created by the first Reset call,
		/// which also adds them to FieldList.
		/// </summary>
		public MxString UserId;
		public MxString AlternateDisplayName;
	    // An id for an IN list of a search: the exporter's null record (no id) gives an empty item,
	    // a real id stays as it is.
	    internal static string ConvertMaExporterNullRecToInQItem(string sId)
	    {
	        // The group search reads it as a users key (Group.Read).
	        return GetUserKeyFromId(sId ?? "");
	    }

	    // Constants the callers use: each holds its own name.
	    internal const string BUILTIN_DEFAULT = "BUILTIN_DEFAULT";
	    internal const string TableName = "TableName";
	    // Display formats for groups and for users or groups that no longer exist.
	    internal const string COMPOSED_GROUP_DISPLAY_NAME = "[{0}]";
	    /// <summary>
	    /// The {0} in the two deleted formats receives the uppercased key value from
	    /// ComposeDeletedUserDisplayName; for a group key the brackets have already been stripped,
	    /// so only the format's own brackets remain.
	    /// </summary>
	    internal const string COMPOSED_DELETED_USER_DISPLAY_NAME = "{0} (deleted)";
	    internal const string COMPOSED_DELETED_GROUP_USER_DISPLAY_NAME = "[{0}] (deleted)";
	}
}
