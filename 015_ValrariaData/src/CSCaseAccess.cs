using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Resources;
using System.Text;
using System.Runtime.InteropServices;
using BridaTix;

namespace Valraria.Data
{
	/// <summary>
	/// Customer-service cases. One ICSCase COM cursor (m_pCase) is reused by every method, so each
	/// operation clears it first and calls must not interleave on one instance.
	/// </summary>
	public class CSCaseAccess : MxAbAccess
	{
		internal ICSCase m_pCase;

		// Set by CSCase.EmailNotificationLogHelper: bit 4 marks a change of the assignee.
		internal int m_ReadKind;

		// The availability of each case status for assigning, escalating and resolving: one
		// configuration row per status code (SubKeyCode), its flags in IntegerValue.
		internal const string STATUS_AVAILABILITY_KEY_CODE = "CSCASE / STATUS AVAILABILITY";
		internal const int STATUS_FOR_ASSIGN = 1;
		internal const int STATUS_FOR_ESCALATE = 2;
		internal const int STATUS_FOR_RESOLVE = 4;

		/// <summary>
		/// If initialisation throws, the base class is disposed before the exception leaves the
		/// constructor, so a half-built instance does not keep COM resources.
		/// </summary>
		public CSCaseAccess(IMaHost pMaHost, string sLoginString)
		{
			bool bConstructed = false;
			try
			{
				this.InitAbFields(ref pMaHost, sLoginString);
				this.m_pCase = pMaHost.CreateObject("CSCase", sLoginString) as ICSCase;
				bConstructed = true;
			}
			finally
			{
				if (!bConstructed)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// Reads the cases that match the search string; an empty or null string reads all cases.
		/// </summary>
		public CSCaseList ReadList(string sSearchString, int iMaxRecords)
		{
			CSCaseList list = new CSCaseList();
			try
			{
				OptionList resolveStatuses = ReadStatusOptionListForResolve();
				m_pCase.Clear();
				if (sSearchString != null && sSearchString.Length > 0)
				{
					new CSCaseSearchString(m_pMaHost, m_sLoginString, sSearchString).SetFilters(ref m_pCase);
				}
				if (m_pCase.Select(iMaxRecords))
				{
					do
					{
						CSCase item = new CSCase();
						if (item.Reset(m_pCase, resolveStatuses))
						{
							list.Add(item);
						}
					}
					while (m_pCase.GetNext());
					m_pCase.EndSelect();
				}
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
			return list;
		}

		public CSCaseList ReadList(string sSearchString)
		{
			return ReadList(sSearchString, 0);
		}

		/// <summary>
		/// The user's default case: the stored case whose id is the user's default-entry key value
		/// (DefaultCSCaseEntry.GetDefaultEntryKey), else an empty one; either carries that key.
		/// </summary>
		public DefaultCSCaseEntry ReadDefaultCSCaseEntry(string sUserKey)
		{
			DefaultCSCaseEntry entry = new DefaultCSCaseEntry();
			MxKey defaultKey = new MxKey(DefaultCSCaseEntry.GetDefaultEntryKey(sUserKey));
			try
			{
				m_pCase.Clear();
				m_pCase.Case_Id = defaultKey.Value;
				if (m_pCase.Select(1))
				{
					entry.Reset(m_pCase, ReadStatusOptionListForResolve());
					m_pCase.EndSelect();
				}
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
			entry.m_key = defaultKey;
			return entry;
		}

		/// <summary>
		/// Saves the text logged on the case since the last save as one note of the case (entity
		/// type 5, client id the case id), dated dtnow; as OpportunityAccess.FinishUnifiedNoteLogging.
		/// The action (0 create, 1 update) doesn't change the note. Failures are swallowed.
		/// </summary>
		public void FinishUnifiedNoteLogging(CSCase pCase, int action, DateTime dtnow)
		{
			string sText = pCase.m_NoteTextLogInsert.ToString();
			pCase.m_NoteTextLogInsert.Clear();
			if (0 == sText.Length)
			{
				return;
			}
			if (9215 < sText.Length)
			{
				sText = sText.Substring(0, 9212) + "...";
			}
			try
			{
				Note data = new Note();
				data.ClientId.m_sValue = pCase.CaseId.m_sValue;
				data.EntityType.m_iValue = 5;
				data.Type.m_iValue = EInteractionType.InternalNote;
				data.Creator.m_sValue = GetLoggedInUserKey();
				data.DateTime.ValueNoCheck = dtnow.ToString(MxDateTime.MxDateTimePattern, CultureInfo.InvariantCulture);
				data.Text.m_sValue = sText;
				data.Attr.m_iValue = EInteractionAttr.Status;
				using (NoteAccess noteAccess = new NoteAccess(m_pMaHost, m_sLoginString))
				{
					noteAccess.Insert(data);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>Writes a new case and reads its stored values (id, dates) back into it.</summary>
		public void Insert(CSCase pCase)
		{
			try
			{
				m_pCase.Clear();
				bool bModified = false;
				if (!pCase.UpdateICSCase(m_pCase, true, ref bModified, this))
				{
					throw new MxSaveObjectPropsException();
				}
				if (!m_pCase.Insert())
				{
					throw new MxMaAccessInsertException(m_pCase.GetLastEventDesc());
				}
				pCase.Reset(m_pCase, ReadStatusOptionListForResolve());
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
		}

		/// <summary>
		/// Writes a changed case back and logs its changes. If nothing changed, it returns without
		/// writing.
		/// </summary>
		public void Update(CSCase pCase)
		{
			try
			{
				m_pCase.Clear();
				CSCase.SetKeyToICSCase(ref m_pCase, pCase.m_key.ToString());
				if (!m_pCase.Select(1))
				{
					throw new MxFindObjectException();
				}
				bool bModified = false;
				if (!pCase.UpdateICSCase(m_pCase, false, ref bModified, this))
				{
					throw new MxSaveObjectPropsException();
				}
				if (bModified)
				{
					if (!m_pCase.Update())
					{
						throw new MxMaAccessUpdateException(m_pCase.GetLastEventDesc());
					}
					pCase.Reset(m_pCase, ReadStatusOptionListForResolve());
				}
				m_pCase.EndSelect();
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
		}

		/// <summary>Deletes by key string. The key must be a case key, and the case must exist.</summary>
		public void Delete(string sKey)
		{
			try
			{
				bool bIsCaseKey;
				using (MxKey key = new MxKey(sKey))
				{
					bIsCaseKey = key.IsForObject(CSCase.KeyName);
				}
				if (!bIsCaseKey)
				{
					throw new MxKeyTypeException(sKey);
				}
				m_pCase.Clear();
				CSCase.SetKeyToICSCase(ref m_pCase, sKey);
				if (!m_pCase.Select(1))
				{
					throw new MxFindObjectException();
				}
				if (!m_pCase.Delete())
				{
					throw new MxMaAccessDeleteException();
				}
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
		}

		/// <summary>
		/// Writes the case back like Update(CSCase). With bSendNotificationEmail the users to be
		/// told of the case are mailed its details and description, followed by the product and
		/// category text and the user-defined field text of the change when given.
		/// </summary>
		public void Update(CSCase pCase, string sProductCategoryStringToLog, string sUdfStringToLog, bool bSendNotificationEmail)
		{
			Update(pCase);
			if (!bSendNotificationEmail)
			{
				return;
			}
			SetupDataReaderForRecipientEmailNotifications(pCase);
			string sRecipients = "";
			foreach (User user in ReadRecipientEmailInfoFromDataReader(pCase, true))
			{
				Email.AddToEmailAddressString(ref sRecipients, user.DisplayName, user.Details.EmailAddress.m_sValue, "");
			}
			Email email = new Email();
			if (0 == sRecipients.Length || email.To.m_iMaximumLength <= sRecipients.Length)
			{
				return;
			}
			ResourceManager rm = new ResourceManager("Valraria.Data.CSCaseNotificationPlainTxtEmail", GetType().Assembly);
			StringBuilder body = new StringBuilder();
			body.Append(CreateNotificationSubject(rm, false, pCase, pCase.CaseNumber.m_sValue, pCase.Subject.m_sValue, pCase.ParentName.m_sValue, "", pCase.AssignedTo.m_sValue, pCase.CaseOwner.m_sValue, "", ""));
			body.Append(CreateNotificationDescription(rm, pCase, pCase.Description.m_sValue));
			foreach (string sText in new string[] { sProductCategoryStringToLog, sUdfStringToLog })
			{
				if (!string.IsNullOrEmpty(sText)) body.Append(sText).Append("\r\n");
			}
			email.From.Value = m_sDefaultFromAddress;
			email.To.Value = sRecipients;
			email.Subject.Value = pCase.CaseNumber.m_sValue + ": " + pCase.Subject.m_sValue;
			email.Body.Value = body.ToString();
			email.Type.Value = 0;
			using (EmailAccess emailAccess = new EmailAccess(m_pMaHost, m_sLoginString))
			{
				emailAccess.Insert(email);
			}
		}

		/// <summary>
		/// Assigns the case: sAssignTo (a user key) becomes its assignee and iStatus its status, the
		/// case is written back (with bSendNotificationEmail the users to be told are mailed, as
		/// Update(pCase, "", "", true) does) and sNote is logged as a note of the case. The four
		/// further flags (other notices of the assignment) are not used by this data layer.
		/// </summary>
		public void Assign(CSCase pCase, bool bSendNotificationEmail, int iStatus, string sAssignTo, string sNote, bool bFlag1, bool bFlag2, bool bFlag3, bool bFlag4)
		{
			pCase.AssignedTo.Value = sAssignTo;
			pCase.Status.Value = iStatus;
			Update(pCase, "", "", bSendNotificationEmail);
			if (!string.IsNullOrEmpty(sNote))
			{
				pCase.m_NoteTextLogInsert.Append(sNote);
				FinishUnifiedNoteLogging(pCase, 1, DateTime.Now);
			}
		}

		/// <summary>The solution note of a stored case.</summary>
		public string GetSolutionNote(CSCase pCase)
		{
			string solutionNote = "";
			try
			{
				m_pCase.Clear();
				CSCase.SetKeyToICSCase(ref m_pCase, pCase.m_key.ToString());
				if (!m_pCase.Select(1))
				{
					throw new MxFindObjectException();
				}
				object note;
				m_pCase.GetSolutionNote(out note);
				solutionNote = Convert.ToString(note);
				m_pCase.EndSelect();
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
			return solutionNote;
		}

		/// <summary>Replaces the solution note of a stored case.</summary>
		public void SetSolutionNote(CSCase pCase, string sSolutionNote)
		{
			try
			{
				m_pCase.Clear();
				CSCase.SetKeyToICSCase(ref m_pCase, pCase.m_key.ToString());
				if (!m_pCase.Select(1))
				{
					throw new MxFindObjectException();
				}
				m_pCase.SetSolutionNote(sSolutionNote);
				m_pCase.EndSelect();
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
		}

		/// <summary>
		/// The key of the case with the given data-machine id and sequence number, or an empty
		/// string when there is none.
		/// </summary>
		public string ReadCSCaseKeyFromIds(long dataMachineId, long sequenceNumber)
		{
			string key = "";
			try
			{
				m_pCase.Clear();
				m_pCase.Data_Machine_Id = unchecked((int)Convert.ToUInt32(dataMachineId));
				m_pCase.Sequence_Number = unchecked((int)Convert.ToUInt32(sequenceNumber));
				if (m_pCase.Select(1))
				{
					using (MxKey caseKey = new MxKey())
					{
						caseKey.ObjectName = CSCase.KeyName;
						caseKey.Value = m_pCase.Case_Id + MxKey.DELIM + StringRes.GetString("FIELD_VALUE_BLANK");
						key = caseKey.ToString();
					}
					m_pCase.EndSelect();
				}
			}
			catch (OverflowException)
			{
				key = "";
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
			return key;
		}

		public OptionList ReadStatusOptionListForAssign()
		{
			return ReadStatusOptionList(STATUS_FOR_ASSIGN);
		}

		public OptionList ReadStatusOptionListForEscalate()
		{
			return ReadStatusOptionList(STATUS_FOR_ESCALATE);
		}

		/// <summary>The statuses that count as resolved (their cases stop ageing).</summary>
		public OptionList ReadStatusOptionListForResolve()
		{
			return ReadStatusOptionList(STATUS_FOR_RESOLVE);
		}

		/// <summary>
		/// Stores for which steps a status of the case status list may be chosen. The status is
		/// given as its setup table item.
		/// </summary>
		public void SaveStatusAvbailability(UdfSetupTableItem pStatusItem, bool bForAssign, bool bForEscalate, bool bForResolve)
		{
			string sStatusCode;
			using (OptionAccess optionAccess = new OptionAccess(m_pMaHost, m_sLoginString))
			{
				sStatusCode = Convert.ToString(optionAccess.UdfSetupTableItemKeyToInt(pStatusItem.Key));
			}
			using (ConfigSettingAccess configAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString))
			{
				foreach (ConfigSetting oConfigSetting in configAccess.ReadList(MxSearchString.MakeAND(
					MxSearchString.MakeEQ(ConfigSetting.KEY_CODE, STATUS_AVAILABILITY_KEY_CODE),
					MxSearchString.MakeEQ("SubKeyCode", sStatusCode)), 0))
				{
					configAccess.Delete(oConfigSetting.m_key.ToString());
				}
				ConfigSetting pSetting = new ConfigSetting();
				pSetting.ApplicationCode.Value = "";
				pSetting.TaskCode.Value = "";
				pSetting.KeyCode.Value = STATUS_AVAILABILITY_KEY_CODE;
				pSetting.SubKeyCode.Value = sStatusCode;
				pSetting.KeyName.Value = "";
				pSetting.KeyDescription.Value = "";
				pSetting.Flag.m_iValue = 0;
				pSetting.IntegerValue.m_iValue = (bForAssign ? STATUS_FOR_ASSIGN : 0) | (bForEscalate ? STATUS_FOR_ESCALATE : 0) | (bForResolve ? STATUS_FOR_RESOLVE : 0);
				pSetting.StringValue.Value = "";
				configAccess.Insert(pSetting);
			}
		}

		/// <summary>Drops the stored availability of the status the setup table item key names.</summary>
		public void RemoveStatusAvbailability(string sStatusItemKey)
		{
			string sStatusCode;
			using (OptionAccess optionAccess = new OptionAccess(m_pMaHost, m_sLoginString))
			{
				sStatusCode = Convert.ToString(optionAccess.UdfSetupTableItemKeyToInt(sStatusItemKey));
			}
			using (ConfigSettingAccess configAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString))
			{
				ConfigSetting pSetting = configAccess.GetConfigSetting("", "", STATUS_AVAILABILITY_KEY_CODE, sStatusCode);
				if (null != pSetting)
				{
					configAccess.Delete(pSetting);
				}
			}
		}

		#region case settings

		// Configuration rows of the case settings below: one per sub key (an action or option
		// number where there are several).
		internal const string RESPONSE_TIME_KEY_CODE = "CSCASE / DEFAULT RESPONSE TIME";
		internal const string ASSIGNED_TO_KEY_CODE = "CSCASE / ASSIGNED TO";
		internal const string CUSTOMER_TEMPLATE_KEY_CODE = "CSCASE / CUSTOMER EMAIL TEMPLATE";
		internal const string USER_TEMPLATE_KEY_CODE = "CSCASE / USER EMAIL TEMPLATE";
		internal const string NOTIFICATION_OPTION_KEY_CODE = "CSCASE / NOTIFICATION OPTION";

		private ConfigSetting ReadCaseSetting(string sKeyCode, string sSubKeyCode)
		{
			using (ConfigSettingAccess configAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString))
			{
				return configAccess.GetConfigSetting("", "", sKeyCode, sSubKeyCode);
			}
		}

		/// <summary>Writes the row of the key and sub key, creating it when there is none.</summary>
		private void WriteCaseSetting(string sKeyCode, string sSubKeyCode, int iValue, string sValue, string sName)
		{
			using (ConfigSettingAccess configAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString))
			{
				ConfigSetting pSetting = configAccess.GetConfigSetting("", "", sKeyCode, sSubKeyCode);
				bool bNew = null == pSetting;
				if (bNew)
				{
					pSetting = new ConfigSetting();
					pSetting.ApplicationCode.Value = "";
					pSetting.TaskCode.Value = "";
					pSetting.KeyCode.Value = sKeyCode;
					pSetting.SubKeyCode.Value = sSubKeyCode;
					pSetting.KeyDescription.Value = "";
					pSetting.Flag.m_iValue = 0;
				}
				pSetting.IntegerValue.m_iValue = iValue;
				pSetting.StringValue.Value = sValue ?? "";
				pSetting.KeyName.Value = sName ?? "";
				if (bNew) configAccess.Insert(pSetting);
				else configAccess.Update(pSetting);
			}
		}

		/// <summary>The default response time of a new case and, in sUnit, its unit code (W, D, H or I); 0 and "D" when none is set.</summary>
		public int GetCSCaseDefaultResponseTime(ref string sUnit)
		{
			ConfigSetting pSetting = ReadCaseSetting(RESPONSE_TIME_KEY_CODE, "");
			sUnit = (null == pSetting || 0 == pSetting.StringValue.m_sValue.Length) ? "D" : pSetting.StringValue.m_sValue;
			return null == pSetting ? 0 : pSetting.IntegerValue.m_iValue;
		}

		/// <summary>The deadline of a case opened at <paramref name="dtNow"/>: the default response time later
		/// (unit D days, H hours, I minutes), as a date-time value.</summary>
		public string GenerateDeadlineDateByResponseTimePreference(DateTime dtNow)
		{
			string sUnit = "";
			int iTime = GetCSCaseDefaultResponseTime(ref sUnit);
			DateTime deadline = "H" == sUnit ? dtNow.AddHours(iTime) : "I" == sUnit ? dtNow.AddMinutes(iTime) : dtNow.AddDays(iTime);
			return deadline.ToString("yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
		}

		public void SetCSCaseDefaultResponseTime(int iTime, string sUnit)
		{
			WriteCaseSetting(RESPONSE_TIME_KEY_CODE, "", iTime, sUnit, "");
		}

		/// <summary>The status a new case starts with (0 when none is set), as CSCase reads it.</summary>
		public int GetCSCaseDefaultStatus()
		{
			using (ConfigSettingAccess configAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString))
			{
				return configAccess.GetDefaultCaseStatus();
			}
		}

		public void SetCSCaseDefaultStatus(int iStatus)
		{
			WriteCaseSetting(ConfigSettingAccess.KEY_CASE_STATUS, ConfigSettingAccess.SUBKEY_DEFAULT, iStatus, "", "");
		}

		/// <summary>Whether the status of a new case may be changed, as CSCase reads it.</summary>
		public bool GetCSCaseStatusModifiable()
		{
			using (ConfigSettingAccess configAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString))
			{
				return configAccess.IsCaseStatusModifiable();
			}
		}

		public void SetCSCaseStatusModifiable(bool bModifiable)
		{
			WriteCaseSetting(ConfigSettingAccess.KEY_CASE_STATUS, ConfigSettingAccess.SUBKEY_MODIFIABLE, bModifiable ? 1 : 0, "", "");
		}

		/// <summary>Whether the assignee of a new case may be changed (yes unless set off).</summary>
		public bool GetCSCaseAssignedToModifiable()
		{
			ConfigSetting pSetting = ReadCaseSetting(ASSIGNED_TO_KEY_CODE, ConfigSettingAccess.SUBKEY_MODIFIABLE);
			return null == pSetting || 0 != pSetting.IntegerValue.m_iValue;
		}

		public void SetCSCaseAssignedModifiable(bool bModifiable)
		{
			WriteCaseSetting(ASSIGNED_TO_KEY_CODE, ConfigSettingAccess.SUBKEY_MODIFIABLE, bModifiable ? 1 : 0, "", "");
		}

		/// <summary>The template the customer is mailed with for the action; a template with no id (disabled) when none is set.</summary>
		public CSCase.NotificationEmailTemplate GetCustomerEmailTemplate(CSCase.NotificationActionType actionType)
		{
			return ReadEmailTemplate(CUSTOMER_TEMPLATE_KEY_CODE, actionType, false);
		}

		/// <summary>The template users are mailed with for the action; the default template when none is set.</summary>
		public CSCase.NotificationEmailTemplate GetUserEmailTemplate(CSCase.NotificationActionType actionType)
		{
			return ReadEmailTemplate(USER_TEMPLATE_KEY_CODE, actionType, true);
		}

		public void SetCustomerEmailTemplate(CSCase.NotificationActionType actionType, CSCase.NotificationEmailTemplate template)
		{
			WriteCaseSetting(CUSTOMER_TEMPLATE_KEY_CODE, Convert.ToString((int)actionType), template.ItemNumber, template.ItemId, template.Name);
		}

		public void SetUserEmailTemplate(CSCase.NotificationActionType actionType, CSCase.NotificationEmailTemplate template)
		{
			WriteCaseSetting(USER_TEMPLATE_KEY_CODE, Convert.ToString((int)actionType), template.ItemNumber, template.ItemId, template.Name);
		}

		private CSCase.NotificationEmailTemplate ReadEmailTemplate(string sKeyCode, CSCase.NotificationActionType actionType, bool bUserTemplate)
		{
			CSCase.NotificationEmailTemplate template = new CSCase.NotificationEmailTemplate(bUserTemplate);
			ConfigSetting pSetting = ReadCaseSetting(sKeyCode, Convert.ToString((int)actionType));
			if (null != pSetting)
			{
				template.ItemId = pSetting.StringValue.m_sValue;
				template.ItemNumber = pSetting.IntegerValue.m_iValue;
				template.Name = pSetting.KeyName.m_sValue;
			}
			return template;
		}

		/// <summary>Whether the notification option is on (off when never set).</summary>
		public bool GetNotificationOptionSetting(CSCase.NotificationOption option)
		{
			ConfigSetting pSetting = ReadCaseSetting(NOTIFICATION_OPTION_KEY_CODE, Convert.ToString((int)option));
			return null != pSetting && 0 != pSetting.IntegerValue.m_iValue;
		}

		public void SetNotificationOptionSetting(CSCase.NotificationOption option, bool bOn)
		{
			WriteCaseSetting(NOTIFICATION_OPTION_KEY_CODE, Convert.ToString((int)option), bOn ? 1 : 0, "", "");
		}

		/// <summary>The templates in the library the customer may be mailed with (library items of type Template_CS_Notify_Customer).</summary>
		public List<CSCase.NotificationEmailTemplate> GetCustomerEmailTemplateList()
		{
			return ReadEmailTemplateList(LibraryItemType.Template_CS_Notify_Customer, false);
		}

		/// <summary>The templates in the library users may be mailed with (library items of type Template_CS_Notify_User).</summary>
		public List<CSCase.NotificationEmailTemplate> GetUserEmailTemplateList()
		{
			return ReadEmailTemplateList(LibraryItemType.Template_CS_Notify_User, true);
		}

		private List<CSCase.NotificationEmailTemplate> ReadEmailTemplateList(LibraryItemType itemType, bool bUserTemplate)
		{
			List<CSCase.NotificationEmailTemplate> templates = new List<CSCase.NotificationEmailTemplate>();
			object oLibrary = m_pMaHost.CreateObject("Library", m_sLoginString);
			ILibrary oItem = (ILibrary)oLibrary;
			BridaTix.Library oRows = (BridaTix.Library)oLibrary;
			oItem.Clear();
			oItem.Item_Type = (int)itemType;
			if (oItem.Select(0))
			{
				do
				{
					CSCase.NotificationEmailTemplate template = new CSCase.NotificationEmailTemplate(bUserTemplate);
					template.ItemId = oItem.Item_Id;
					template.ItemNumber = oItem.Item_Number;
					template.Name = oItem.Name;
					templates.Add(template);
				}
				while (oRows.GetNext());
				oItem.EndSelect();
			}
			MxAccess.ReleaseComObject(oItem);
			return templates;
		}

		/// <summary>The key field lists of cases, for the drop downs (the admin site's entry type 8); a null case gives none.</summary>
		public OptionList ReadKeyFieldListList(CSCase pCase, OptionAccess optAccess)
		{
			return null == pCase ? new OptionList() : optAccess.ReadFavoriteOptions(8);
		}

		#endregion

		/// <summary>The options of the case status list whose stored availability has the flag.</summary>
		internal OptionList ReadStatusOptionList(int iFlag)
		{
			Hashtable availability = new Hashtable();
			using (ConfigSettingAccess configAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString))
			{
				foreach (ConfigSetting oConfigSetting in configAccess.ReadList(MxSearchString.MakeEQ(ConfigSetting.KEY_CODE, STATUS_AVAILABILITY_KEY_CODE), 0))
				{
					availability[oConfigSetting.SubKeyCode.m_sValue] = oConfigSetting.IntegerValue.m_iValue;
				}
			}
			OptionList result = new OptionList();
			if (availability.Count == 0)
			{
				return result;
			}
			CSCase pCase = new CSCase();
			OptionList statuses;
			using (OptionAccess optionAccess = new OptionAccess(m_pMaHost, m_sLoginString))
			{
				statuses = optionAccess.ReadList(pCase.Status);
			}
			foreach (Option option in statuses)
			{
				object flags = availability[option.m_sFieldVal];
				if (flags != null && 0 != ((int)flags & iFlag))
				{
					result.Add(option);
				}
			}
			return result;
		}

		/// <summary>The culture values are read and written in; the same as m_oObjectCulture.</summary>
		internal CultureInfo currentCultureInfo
		{
			get { return m_oObjectCulture; }
			set { m_oObjectCulture = value; }
		}

		/// <summary>
		/// Like ReadList, and each case also carries the values of the user-defined fields whose
		/// type ids pUdfTypeIdList holds, under their type ids.
		/// </summary>
		public CSCaseList ReadListFull(string sSearchString, ArrayList pUdfTypeIdList, int iMaxRecords)
		{
			CSCaseList list = ReadList(sSearchString, iMaxRecords);
			if (pUdfTypeIdList == null || pUdfTypeIdList.Count == 0 || list.Count == 0)
			{
				return list;
			}
			List<int> typeIds = new List<int>();
			foreach (object typeId in pUdfTypeIdList)
			{
				int id;
				if (int.TryParse(Convert.ToString(typeId), out id)) typeIds.Add(id);
			}
			m_pCase.Clear();
			if (sSearchString != null && sSearchString.Length > 0)
			{
				new CSCaseSearchString(m_pMaHost, m_sLoginString, sSearchString).SetFilters(ref m_pCase);
			}
			UdfAccess udfAccess = new UdfAccess(m_pMaHost, m_sLoginString);
			udfAccess.m_oObjectCulture = m_oObjectCulture;
			Dictionary<string, MxFieldList> udfs = udfAccess.GetUdfFromCSCaseCondition(m_pCase, typeIds);
			foreach (CSCase pCase in list)
			{
				MxFieldList fields;
				if (udfs.TryGetValue(pCase.CaseId.m_sValue + Consts.AllowDot + "0", out fields))
				{
					foreach (MxField field in fields) pCase.FieldList.Add(field);
				}
			}
			return list;
		}

		/// <summary>
		/// At most numberOfRows rows (0: all) of the cases the saved search selects, sorted by sortBy
		/// (sortOrder 0 ascending) when the table has that column. With groupBy: one row per value
		/// of groupBy with the primaryField of its cases counted (COUNT), averaged (AVERAGE) or
		/// summed (any other function). Without: one row per case of the fields (',' or ';'
		/// separated). Columns are named by the fields' labels; an unknown search gives an empty table.
		/// </summary>
		public DataTable GetSearchMetricValueForListControl(string savedSearchToUse, string function, string primaryField, string groupBy, int numberOfRows, string fields, string sortBy, int sortOrder)
		{
			DataTable table = new DataTable();
			SearchCatalogAccess searchCatalogAccess = new SearchCatalogAccess(m_pMaHost, m_sLoginString);
			string sCatalogKey = searchCatalogAccess.ReadSearchCatalogKey(savedSearchToUse);
			if (string.IsNullOrEmpty(sCatalogKey))
			{
				return table;
			}
			CSCaseList cases = ReadList(searchCatalogAccess.ReadFullSearchString(sCatalogKey), 0);
			CSCase labels = new CSCase();
			labels.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
			if (!string.IsNullOrEmpty(groupBy))
			{
				table.Columns.Add(GetFieldLabel(labels, groupBy), typeof(string));
				table.Columns.Add(GetFieldLabel(labels, primaryField ?? ""), typeof(double));
				Dictionary<string, List<double>> groups = new Dictionary<string, List<double>>();
				foreach (CSCase pCase in cases)
				{
					string sGroup = ReadFieldText(pCase, groupBy);
					if (!groups.ContainsKey(sGroup)) groups.Add(sGroup, new List<double>());
					groups[sGroup].Add(ReadFieldNumber(pCase, primaryField));
				}
				foreach (KeyValuePair<string, List<double>> group in groups)
					table.Rows.Add(group.Key, AggregateMetric(function, group.Value));
			}
			else
			{
				string[] fieldList = (fields ?? "").Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
				foreach (string field in fieldList)
				{
					string label = GetFieldLabel(labels, field);
					while (table.Columns.Contains(label)) label = label + " ";
					table.Columns.Add(label, typeof(string));
				}
				foreach (CSCase pCase in cases)
				{
					DataRow row = table.NewRow();
					for (int i = 0; i < fieldList.Length; i++) row[i] = ReadFieldText(pCase, fieldList[i]);
					table.Rows.Add(row);
				}
			}
			return SortAndCut(table, string.IsNullOrEmpty(sortBy) ? "" : GetFieldLabel(labels, sortBy), sortOrder, numberOfRows);
		}

		#region notifications

		// The sender of case notifications (the logged-in user) and the users to be told, both set
		// by SetupDataReaderForRecipientEmailNotifications.
		internal string m_sDefaultFromAddress = "";
		private List<string> m_NotifyUserKeys = new List<string>();

		/// <summary>The display texts of the product and the category of the case the key names; both stay as given when there is no such case.</summary>
		internal void ReadProductAndCategory(string sCaseKey, ref string sProduct, ref string sCategory)
		{
			CSCaseList list = ReadList(MxSearchString.MakeKEY(sCaseKey), 1);
			if (list.Count > 0)
			{
				sProduct = GetFieldDisplayValue(list[0].Product);
				sCategory = GetFieldDisplayValue(list[0].Category);
			}
		}

		/// <summary>
		/// The details part of a case notification: a "label: value" line for each non-empty value,
		/// labelled like the case's own field for it; lines end in a break with bHtml.
		/// </summary>
		internal string CreateNotificationSubject(ResourceManager rm, bool bHtml, CSCase pCase, string sCaseNumber, string sSubject, string sParentName, string sContactName, string sAssignedTo, string sCaseOwner, string sCategory, string sProduct)
		{
			StringBuilder text = new StringBuilder();
			AppendNotificationLine(text, rm, bHtml, pCase, pCase.CaseNumber, sCaseNumber);
			AppendNotificationLine(text, rm, bHtml, pCase, pCase.Subject, sSubject);
			AppendNotificationLine(text, rm, bHtml, pCase, pCase.ParentName, sParentName);
			AppendNotificationLine(text, rm, bHtml, pCase, pCase.ContactKey, sContactName);
			AppendNotificationLine(text, rm, bHtml, pCase, pCase.AssignedTo, sAssignedTo);
			AppendNotificationLine(text, rm, bHtml, pCase, pCase.CaseOwner, sCaseOwner);
			AppendNotificationLine(text, rm, bHtml, pCase, pCase.Category, sCategory);
			AppendNotificationLine(text, rm, bHtml, pCase, pCase.Product, sProduct);
			return text.ToString();
		}

		/// <summary>The description part of a case notification, labelled like the Description field; empty without a description.</summary>
		internal string CreateNotificationDescription(ResourceManager rm, CSCase pCase, string sDescription)
		{
			StringBuilder text = new StringBuilder();
			AppendNotificationLine(text, rm, false, pCase, pCase.Description, sDescription);
			return text.ToString();
		}

		private static void AppendNotificationLine(StringBuilder text, ResourceManager rm, bool bHtml, CSCase pCase, MxField field, string value)
		{
			if (string.IsNullOrEmpty(value))
				return;
			string label = string.IsNullOrEmpty(field.ResourceId) ? field.FieldLabel : pCase.GetRidOfColon(rm, field.ResourceId);
			if (string.IsNullOrEmpty(label))
				label = field.FieldName;
			text.Append(label).Append(": ").Append(bHtml ? System.Net.WebUtility.HtmlEncode(value) : value).Append(bHtml ? "<br />" : "\r\n");
		}

		/// <summary>
		/// Sets the sender (the logged-in user) and collects who is told of a change of the case:
		/// its assignee and its owner, once each; nobody when the case asks for no notification.
		/// </summary>
		internal void SetupDataReaderForRecipientEmailNotifications(CSCase pCase)
		{
			User loggedInUser = GetLoggedInUser(m_sLoginString);
			m_sDefaultFromAddress = "";
			Email.AddToEmailAddressString(ref m_sDefaultFromAddress, loggedInUser.DisplayName, loggedInUser.Details.EmailAddress.m_sValue);
			m_NotifyUserKeys = new List<string>();
			if (pCase.NotifyFlag.m_iValue == (int)Email.NoteNotification.No_Notification)
				return;
			foreach (string sUserKey in new string[] { pCase.AssignedTo.m_sValue, pCase.CaseOwner.m_sValue })
			{
				if (!string.IsNullOrEmpty(sUserKey) && !m_NotifyUserKeys.Contains(sUserKey))
					m_NotifyUserKeys.Add(sUserKey);
			}
		}

		/// <summary>
		/// The users collected by SetupDataReaderForRecipientEmailNotifications that are to be told.
		/// Without a monitoring rule a user is told; with one, the rule decides: by the changed
		/// fields with bAutoUpdateReportsAndNotifications, else by its note-change flag.
		/// </summary>
		internal List<User> ReadRecipientEmailInfoFromDataReader(CSCase pCase, bool bAutoUpdateReportsAndNotifications)
		{
			List<User> users = new List<User>();
			MonitoringRuleAccess monitoringRuleAccess = new MonitoringRuleAccess(m_pMaHost, m_sLoginString);
			UserAccess userAccess = new UserAccess(m_pMaHost, m_sLoginString);
			foreach (string sUserKey in m_NotifyUserKeys)
			{
				MonitoringRule rule = monitoringRuleAccess.Read(sUserKey, MonitoringRuleType.CSCase);
				bool bNotify = rule == null || (bAutoUpdateReportsAndNotifications ? MonitoringRule.HasMonitoredChanges(rule, pCase) : rule.RecvNotificationOnNoteChanges.Value);
				if (!bNotify)
					continue;
				UserList userList = userAccess.ReadList(MxSearchString.MakeKEY(sUserKey), 1);
				if (userList != null && userList.Count > 0)
					users.Add(userList[0]);
			}
			return users;
		}

		#endregion

		private void ReleaseCase()
		{
			if (m_pCase != null)
			{
				m_pCase.Clear();
				MxAccess.ReleaseComObject(m_pCase);
				m_pCase = null;
			}
		}

		/// <summary>
		/// Releases the shared COM cursor. The base class is still disposed even if releasing it
		/// throws.
		/// </summary>
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					ReleaseCase();
				}
				finally
				{
					base.Dispose(true);
				}
				return;
			}
			base.Dispose(false);
		}
	}
}
