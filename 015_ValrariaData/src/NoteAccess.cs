/*
 * Reads, writes, counts and deletes notes through one shared Notes access object, and mirrors each
 * record into Note or DefaultNote objects. Every operation clears that shared object, sets key or
 * filter values, selects, and calls EndSelect after a successful select, so calls must not overlap
 * on one instance. Inserts and updates also refresh the parent's modify date and, for notes on
 * cases or opportunities, build and queue a plain-text notification email. Per-user default notes
 * are stored as ordinary note records under a composite client id, with their font name and size
 * kept in config settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using BridaTix;


namespace Valraria.Data
{
	public class NoteAccess : MxAbAccess
	{
		/// <summary>
		/// Shared cursor for all note reads and writes; each method clears it first, because
		/// filters and field values left by an earlier call would otherwise carry into the next
		/// select.
		/// </summary>
		private INotes m_pNotes;
		/// <summary>
		/// Created on first use by Insert, Update or InsertJournalNoteForList, then kept for later
		/// calls so parent modify dates can be updated without building a new accessor each time.
		/// </summary>
		private AbEntryAccess m_pAbEntryAccess;

		/// <summary>
		/// Maps a note's entity type to the option-list variable that drives its category list.
		/// Types 1, 2 and 3 map to 1, 3 and 4, type 5 maps to 2, and any unlisted type gives 0. For
		/// type 0 the client id decides: ids with the "MAXRBCP" prefix are checked for "AbEntry"
		/// (gives 1) or "Case" (gives 2), and any other id is looked up: a case's gives 2, any other 1.
		/// </summary>
		private int GetCategoryOptionListVariable(int iEntityType, string sClientId, int iContactNumber)
		{
			int iOptionListVariable = 0;
			switch (iEntityType)
			{
			    case 0:
			        // Ids built by ReadDefaultNote and SetDefaultNote take this branch, so
			        // "MAXRBCP" + value + "Opp" or + "Campaign" matches neither marker and keeps
			        // 0.
			        if (sClientId.StartsWith("MAXRBCP"))
			        {
			            if (sClientId.IndexOf("AbEntry") > -1)
			            {
			                iOptionListVariable = 1;
			            }
			            else if (sClientId.IndexOf("Case") > -1)
			            {
			                iOptionListVariable = 2;
			            }
			        }
			        else
			        {
			            // Only non-prefixed ids need this lookup, and the accessor is built just
			            // for this one call.
			            AbEntryAccess abEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
			            string sAbEntryType = abEntryAccess.GetAbEntryType(sClientId, iContactNumber);
			            if (sAbEntryType.CompareTo(ar.coe(19219)) == 0)
			            {
			                iOptionListVariable = 2;
			            }
			            else
			            {
			                iOptionListVariable = 1;
			            }
			            ((IDisposable) abEntryAccess).Dispose();
			        }
			        break;

			    case 1:
			        iOptionListVariable = 1;
			        break;

			    case 2:
			        iOptionListVariable = 3;
			        break;

			    case 3:
			        iOptionListVariable = 4;
			        break;

			    case 5:
			        iOptionListVariable = 2;
			        break;

			    default:
			        iOptionListVariable = 0;
			        break;
			}
			return iOptionListVariable;
		}

		/// <summary>
		/// Loads a user's default note for one parent kind, e.g. a key value of "42" and type "Opp"
		/// give the id "MAXRBCP42Opp". Font name and size come from config settings, and the rest
		/// comes from the note record with that id and contact number 0. If there is no record and
		/// the last event code is 2007, a note holding only the defaults is returned; any other
		/// code is raised as a read error.
		/// </summary>
		private DefaultNote ReadDefaultNote(string sAbEntryType, string sUserKey, [MarshalAs(UnmanagedType.U1)] bool bTextOnly)
		{
			MxKey userKey = new MxKey(sUserKey);
			// Only keys for the Job object are accepted, since the key value becomes part of the
			// default-note id.
			if (!userKey.IsForObject("Job"))
			{
				throw new MxKeyTypeException(sUserKey);
			}
			DefaultNote ret = new DefaultNote();
			ret.bTextOnly = bTextOnly;
			ret.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
			// Used until a stored record is read; if ReadPropertiesFromMAAccess succeeds, it is
			// replaced below.
			ret.EntityType.m_iValue = 9;
			string sDefaultNoteId = string.Concat("MAXRBCP", userKey.Value, sAbEntryType);
			ConfigSettingAccess access = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
			ConfigSetting setting = access.GetConfigSetting("", sDefaultNoteId, "DEFAULT_FOR_NEW", "FONT_NAME");
			if (setting != null)
			{
				ret.FontName.m_sValue = setting.StringValue.m_sValue;
			}
			setting = access.GetConfigSetting("", sDefaultNoteId, "DEFAULT_FOR_NEW", "FONT_SIZE");
			if (setting != null)
			{
				ret.FontSize.m_sValue = setting.StringValue.m_sValue;
			}
			try
			{
				m_pNotes.Clear();
				m_pNotes.Client_Id = sDefaultNoteId;
				m_pNotes.Contact_Number = 0;
				if (m_pNotes.Select(1))
				{
					// Computed before the properties are copied, from the same selected record, so
					// the category list matches it.
					int iOptionListVariable = GetCategoryOptionListVariable(m_pNotes.Entity_Type, m_pNotes.Client_Id, m_pNotes.Contact_Number);
					if (ret.ReadPropertiesFromMAAccess(m_pNotes))
					{
						ret.Category.m_iOptionListVariable = iOptionListVariable;
						int iEntityType = MxAbObject.WidgetKeyToForeignAccessTypeForAddressBook("", true);
						ret.EntityType.m_iValue = iEntityType;
					}
					m_pNotes.EndSelect();
				}
				else if (2007 != m_pNotes.GetLastEventCode())
				{
					throw new MxMaAccessReadException(m_pNotes.GetLastEventDesc());
				}
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
			return ret;
		}

		/// <summary>
		/// Saves a default note under the same composite id that ReadDefaultNote uses. The font
		/// settings are written first. Then an existing record is updated only if
		/// FillPropertiesIntoMAAccess reports a change, and a missing record is inserted. Empty
		/// keys, non-Job keys and keys with an empty value are all rejected before anything is
		/// written.
		/// </summary>
		private void SetDefaultNote(string sAbEntryType, DefaultNote pDefaultNote, string sUserKey)
		{
			try
			{
				if (sUserKey.Length <= 0)
				{
					throw new MxKeyTypeException(sUserKey);
				}
				MxKey userKey = new MxKey(sUserKey);
				if (!userKey.IsForObject("Job"))
				{
					throw new MxKeyTypeException(sUserKey);
				}
				if (userKey.Value.Length <= 0)
				{
					throw new MxKeyTypeException(sUserKey);
				}
				string sDefaultNoteId = string.Concat("MAXRBCP", userKey.Value, sAbEntryType);
				ConfigSettingAccess access = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
				access.SetConfigSetting("", sDefaultNoteId, "DEFAULT_FOR_NEW", "FONT_NAME", pDefaultNote.FontName.m_sValue);
				access.SetConfigSetting("", sDefaultNoteId, "DEFAULT_FOR_NEW", "FONT_SIZE", pDefaultNote.FontSize.m_sValue);
				m_pNotes.Clear();
				m_pNotes.Client_Id = sDefaultNoteId;
				m_pNotes.Contact_Number = 0;
				if (m_pNotes.Select(1))
				{
					bool bChanged = false;
					if (!pDefaultNote.FillPropertiesIntoMAAccess(m_pNotes, false, ref bChanged))
					{
						throw new MxSaveObjectPropsException();
					}
					int iEntityType = MxAbObject.WidgetKeyToForeignAccessTypeForAddressBook("", true);
					pDefaultNote.EntityType.m_iValue = iEntityType;
					// With no change the stored record is left as is and pDefaultNote is not read
					// back, but the entity type above has already been set.
					if (bChanged)
					{
						if (!m_pNotes.Update())
						{
							throw new MxMaAccessUpdateException(m_pNotes.GetLastEventDesc());
						}
						int iOptionListVariable = GetCategoryOptionListVariable(m_pNotes.Entity_Type, m_pNotes.Client_Id, m_pNotes.Contact_Number);
						pDefaultNote.ReadPropertiesFromMAAccess(m_pNotes);
						pDefaultNote.Category.m_iOptionListVariable = iOptionListVariable;
					}
					m_pNotes.EndSelect();
					return;
				}
				// The failed select may have left state on the shared object, so it is cleared
				// before the insert values are filled in.
				m_pNotes.Clear();
				bool bInsertChanged = false;
				if (!pDefaultNote.FillPropertiesIntoMAAccess(m_pNotes, true, ref bInsertChanged))
				{
					throw new MxSaveObjectPropsException();
				}
				// Set after filling, so the record is stored under the default-note id with
				// contact 0 whatever FillPropertiesIntoMAAccess wrote there.
				m_pNotes.Client_Id = sDefaultNoteId;
				m_pNotes.Contact_Number = 0;
				if (!m_pNotes.Insert())
				{
					throw new MxMaAccessInsertException(m_pNotes.GetLastEventDesc());
				}
				pDefaultNote.ReadPropertiesFromMAAccess(m_pNotes);
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
		}

		/// <summary>
		/// Builds and queues an email about a note on a case. The message holds the resolved parent
		/// and contact names, assigned user, owner, product and category, then the description, the
		/// note category and the note text. Type 0 gives the "added" subject, 1 gives "modified",
		/// and any other value leaves the subject empty. No email is queued when there are no
		/// recipients or the address list would not fit the To field. Exceptions from building or
		/// inserting the email are swallowed, so the note operation that called this still
		/// completes.
		/// </summary>
		private void SendCaseNotification(int iNotificationType, CSCase pCase, Note pNote, string sNoteHistAndLog)
		{
			EmailAccess emailAccess = null;
			string sSubject = "";
			AbEntryAccess abEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
			CSCaseAccess access = new CSCaseAccess(m_pMaHost, m_sLoginString);
			UserAccess userAccess = new UserAccess(m_pMaHost, m_sLoginString);
			ResourceManager manager = new ResourceManager("Valraria.Data.CSCaseNotificationPlainTxtEmail", GetType().Assembly);
			pCase.OwnerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
			pCase.OwnerAddressBookUserId = GetLoggedInUserKey();
			MxKey parentKey = new MxKey();
			string sParentName = "";
			string sContactName = "";
			string sAssignedTo = "";
			string sCaseOwner = "";
			string sCaseNumber = pCase.CaseNumber.m_sValue;
			parentKey.ObjectName = "AbEntry";
			// The parent key value is "clientId;clientNumber", the same two-part form that Value1
			// and Value2 read elsewhere in this class.
			parentKey.Value = string.Concat(pCase.ClientId.ToString(), ";", pCase.ClientNumber.ToString());
			AbEntryList entryList = abEntryAccess.ReadList(MxSearchString.MakeKEY(parentKey.ToString()), 0);
			if (entryList.Count > 0)
			{
				// Exact type checks: an entry of any other type, including a subclass, leaves the
				// name empty.
				if (entryList[0].GetType().Equals(typeof(Individual)))
				{
					sParentName = (entryList[0] as Individual).FullName.m_sValue;
				}
				else if (entryList[0].GetType().Equals(typeof(Contact)))
				{
					sParentName = (entryList[0] as Contact).FullName.m_sValue;
				}
				else if (entryList[0].GetType().Equals(typeof(Company)))
				{
					sParentName = (entryList[0] as Company).FullName.m_sValue;
				}
			}
			string sContactKey = pCase.ContactKey.m_sValue;
			if (0 < sContactKey.Length)
			{
				entryList = abEntryAccess.ReadList(MxSearchString.MakeKEY(pCase.ContactKey.m_sValue), 0);
				if (entryList.Count > 0)
				{
					if (entryList[0].GetType().Equals(typeof(Individual)))
					{
						sContactName = (entryList[0] as Individual).FullName.m_sValue;
					}
					else if (entryList[0].GetType().Equals(typeof(Contact)))
					{
						sContactName = (entryList[0] as Contact).FullName.m_sValue;
					}
					else if (entryList[0].GetType().Equals(typeof(Company)))
					{
						sContactName = (entryList[0] as Company).FullName.m_sValue;
					}
				}
			}
			if (!string.IsNullOrEmpty(pCase.AssignedTo.m_sValue))
			{
				UserList assignedToList = userAccess.ReadListLight(MxSearchString.MakeKEY(pCase.AssignedTo.m_sValue), 1);
				if (assignedToList.Count > 0)
				{
					sAssignedTo = assignedToList[0].DisplayName;
				}
			}
			if (!string.IsNullOrEmpty(pCase.CaseOwner.m_sValue))
			{
				UserList ownerList = userAccess.ReadListLight(MxSearchString.MakeKEY(pCase.CaseOwner.m_sValue), 1);
				if (ownerList.Count > 0)
				{
					sCaseOwner = ownerList[0].DisplayName;
				}
			}
			string sProduct = "";
			string sCategory = "";
			access.ReadProductAndCategory(pCase.m_key.ToString(), ref sProduct, ref sCategory);
			string sCaseSubject = pCase.Subject.m_sValue;
			string sDetails = access.CreateNotificationSubject(manager, false, pCase, sCaseNumber, sCaseSubject, sParentName, sContactName, sAssignedTo, sCaseOwner, sCategory, sProduct);
			string sDescription = access.CreateNotificationDescription(manager, pCase, pCase.Description.ToString());
			switch (iNotificationType)
			{
			    case 0:
			        // The subject has the form "<opening label>: <case number>: <note added
			        // label>".
			        sSubject = string.Concat(pCase.GetRidOfColon(manager, "RESOURCE_OPENING_NOTIFICATION") + ": ", sCaseNumber, ": " + pCase.GetRidOfColon(manager, "RESOURCE_NOTE_ADDED"));
			        break;

			    case 1:
			        sSubject = string.Concat(pCase.GetRidOfColon(manager, "RESOURCE_OPENING_NOTIFICATION") + ": ", sCaseNumber, ": " + pCase.GetRidOfColon(manager, "RESOURCE_NOTE_MODIFIED"));
			        break;
			}
			StringBuilder builder = new StringBuilder();
			builder.Append(sDetails);
			builder.Append("\r\n");
			builder.Append(sDescription);
			builder.Append("\r\n\r\n");
			builder.Append("-----------------------------------------------");
			builder.Append("\r\n\r\n");
			builder.Append(pCase.GetRidOfColon(manager, "RESOURCE_TYPE"));
			builder.Append(": ");
			builder.Append(pNote.Category.ToString());
			builder.Append("\r\n\r\n");
			builder.Append(pCase.GetRidOfColon(manager, "NOTES"));
			builder.Append("\r\n");
			builder.Append(sNoteHistAndLog);
			string sMailContent = builder.ToString();
			access.SetupDataReaderForRecipientEmailNotifications(pCase);
			List<User> recipientList = access.ReadRecipientEmailInfoFromDataReader(pCase, false);
			string sRecipients = string.Empty;
			foreach (User user in recipientList)
			{
				string sEmailAddress = user.Details.EmailAddress.m_sValue;
				Email.AddToEmailAddressString(ref sRecipients, user.DisplayName, sEmailAddress, "");
			}
			if (sRecipients.Length <= 0)
			{
				return;
			}
			Email email = new Email();
			// An address list at or over the field's maximum length is not truncated; the email is
			// dropped.
			if (email.To.m_iMaximumLength <= sRecipients.Length)
			{
				return;
			}
			try
			{
				emailAccess = new EmailAccess(m_pMaHost, m_sLoginString);
				email.From.Value = access.m_sDefaultFromAddress;
				email.To.Value = sRecipients;
				email.Subject.Value = sSubject;
				email.Body.Value = sMailContent;
				email.Type.Value = 0;
				emailAccess.Insert(email);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Same flow as SendCaseNotification, but for opportunities. The team leader's display name
		/// is looked up first in the team's option list, comparing keys without regard to case, and
		/// then in the full user list. The body uses the objective and comment text, and the From
		/// address is the opportunity accessor's notify address.
		/// </summary>
		private void SendOpportunityNotification(int iNotificationType, Opportunity pOpp, Note pNote, string sNoteHistAndLog)
		{
			EmailAccess emailAccess = null;
			string sSubject = "";
			AbEntryAccess abEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
			OpportunityAccess access = new OpportunityAccess(m_pMaHost, m_sLoginString);
			UserAccess userAccess = new UserAccess(m_pMaHost, m_sLoginString);
			ResourceManager manager = new ResourceManager("Valraria.Data.CSCaseNotificationPlainTxtEmail", GetType().Assembly);
			pOpp.OwnerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
			pOpp.OwnerAddressBookUserId = GetLoggedInUserKey();
			string sParentName = "";
			string sContactName = "";
			string sOppId = pOpp.OpportunityId.m_sValue;
			string sTeamLeader = "";
			string sTeamName = pOpp.TeamName.m_sValue;
			// ParentKey is used as it stands here, while the case version builds its key from the
			// client id and number.
			AbEntryList entryList = abEntryAccess.ReadList(MxSearchString.MakeKEY(pOpp.ParentKey), 0);
			if (entryList.Count > 0)
			{
				if (entryList[0].GetType().Equals(typeof(Individual)))
				{
					sParentName = (entryList[0] as Individual).FullName.m_sValue;
				}
				else if (entryList[0].GetType().Equals(typeof(Contact)))
				{
					sParentName = (entryList[0] as Contact).FullName.m_sValue;
				}
				else if (entryList[0].GetType().Equals(typeof(Company)))
				{
					sParentName = (entryList[0] as Company).FullName.m_sValue;
				}
			}
			string sContactKey = pOpp.ContactKey.m_sValue;
			if (0 < sContactKey.Length)
			{
				entryList = abEntryAccess.ReadList(MxSearchString.MakeKEY(pOpp.ContactKey.m_sValue), 0);
				if (entryList.Count > 0)
				{
					if (entryList[0].GetType().Equals(typeof(Individual)))
					{
						sContactName = (entryList[0] as Individual).FullName.m_sValue;
					}
					else if (entryList[0].GetType().Equals(typeof(Contact)))
					{
						sContactName = (entryList[0] as Contact).FullName.m_sValue;
					}
					else if (entryList[0].GetType().Equals(typeof(Company)))
					{
						sContactName = (entryList[0] as Company).FullName.m_sValue;
					}
				}
			}
			OptionList teamUserList = access.ReadUserList(pOpp.Team.m_sValue);
			if (!string.IsNullOrEmpty(pOpp.TeamLeader.m_sValue))
			{
				bool bFound = false;
				foreach (Option option in teamUserList)
				{
					string sTeamLeaderKey = pOpp.TeamLeader.m_sValue;
					if (string.Compare(option.m_sFieldVal, sTeamLeaderKey, true) == 0)
					{
						bFound = true;
						sTeamLeader = option.m_sDisplayVal;
						break;
					}
				}
				if (!bFound)
				{
					UserList userList = userAccess.ReadListLight("", 0);
					string sTeamLeaderKey = pOpp.TeamLeader.m_sValue;
					sTeamLeader = User.GetDisplayName(userList, null, sTeamLeaderKey);
				}
			}
			string sProduct = "";
			string sCategory = "";
			access.ReadProductAndCategory(pOpp.m_key.ToString(), ref sProduct, ref sCategory);
			string sObjective = pOpp.Objective.m_sValue;
			string sDetails = access.BuildNotificationDetails(manager, pOpp, sOppId, sObjective, sParentName, sContactName, sTeamLeader, sTeamName, sCategory, sProduct);
			string sComment = pOpp.Comment.m_sValue;
			string sCommentText = access.BuildNotificationComment(manager, pOpp, sComment);
			switch (iNotificationType)
			{
			    case 0:
			        sSubject = string.Concat(pOpp.GetRidOfColon(manager, "RESOURCE_OPENING_NOTIFICATION") + ": ", sOppId, ": " + pOpp.GetRidOfColon(manager, "RESOURCE_NOTE_ADDED"));
			        break;

			    case 1:
			        sSubject = string.Concat(pOpp.GetRidOfColon(manager, "RESOURCE_OPENING_NOTIFICATION") + ": ", sOppId, ": " + pOpp.GetRidOfColon(manager, "RESOURCE_NOTE_MODIFIED"));
			        break;
			}
			StringBuilder builder = new StringBuilder();
			builder.Append(sDetails);
			builder.Append("\r\n");
			builder.Append(sCommentText);
			builder.Append("\r\n\r\n");
			builder.Append("-----------------------------------------------");
			builder.Append("\r\n\r\n");
			builder.Append(pOpp.GetRidOfColon(manager, "RESOURCE_TYPE"));
			builder.Append(": ");
			builder.Append(pNote.Category.ToString());
			builder.Append("\r\n\r\n");
			builder.Append(pOpp.GetRidOfColon(manager, "NOTES"));
			builder.Append("\r\n");
			builder.Append(sNoteHistAndLog);
			string sMailContent = builder.ToString();
			// Called before GetNotificationUserList, in the same order the case version uses to
			// prepare its recipient reader.
			access.GetNotificationEmailList(pOpp);
			List<User> recipientList = access.GetNotificationUserList(pOpp, false);
			string sRecipients = string.Empty;
			foreach (User user in recipientList)
			{
				string sEmailAddress = user.Details.EmailAddress.m_sValue;
				Email.AddToEmailAddressString(ref sRecipients, user.DisplayName, sEmailAddress, "");
			}
			if (sRecipients.Length <= 0)
			{
				return;
			}
			Email email = new Email();
			if (email.To.m_iMaximumLength <= sRecipients.Length)
			{
				return;
			}
			try
			{
				emailAccess = new EmailAccess(m_pMaHost, m_sLoginString);
				email.From.Value = access.m_sNotifyFromAddress;
				email.To.Value = sRecipients;
				email.Subject.Value = sSubject;
				email.Body.Value = sMailContent;
				email.Type.Value = 0;
				emailAccess.Insert(email);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Looks up the case whose id equals the note's client id. It returns null when no case is
		/// found, and the COM object is released in both outcomes.
		/// </summary>
		private CSCase ReadCaseForNote(Note pNote)
		{
			CSCase ret = new CSCase();
			ret.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
			bool bFound = false;
			ICSCase pCase = m_pMaHost.CreateObject("CSCase", m_sLoginString) as ICSCase;
			pCase.Clear();
			pCase.Case_Id = pNote.ClientId.m_sValue;
			if (pCase.Select(1))
			{
				bFound = true;
				CSCaseAccess access = new CSCaseAccess(m_pMaHost, m_sLoginString);
				ret.Reset(pCase, access.ReadStatusOptionListForResolve());
				((IDisposable) access).Dispose();
				pCase.EndSelect();
			}
			pCase.Clear();
			MxAccess.ReleaseComObject(pCase);
			if (!bFound)
			{
				ret = null;
			}
			return ret;
		}

		/// <summary>
		/// Looks up the opportunity whose id equals the note's client id and returns null when
		/// there is none. The searcher is cleared and released whether or not a row was found.
		/// </summary>
		private Opportunity ReadOpportunityForNote(Note pNote)
		{
			Opportunity ret = new Opportunity();
			ret.SetFieldLabels(m_pMaHost, m_sLoginString, fieldNamesResource);
			bool bFound = false;
			IOppSearcher pOpp = m_pMaHost.CreateObject("OppSearcher", m_sLoginString) as IOppSearcher;
			pOpp.Clear();
			pOpp.Opp_Id = pNote.ClientId.m_sValue;
			if (pOpp.Select(1))
			{
				bFound = true;
				OpportunityAccess access = new OpportunityAccess(m_pMaHost, m_sLoginString);
				ret.GetOpportunity(pOpp);
				((IDisposable) access).Dispose();
				pOpp.EndSelect();
			}
			pOpp.Clear();
			MxAccess.ReleaseComObject(pOpp);
			if (!bFound)
			{
				ret = null;
			}
			return ret;
		}

		public void Update(Note pNote)
		{
			this.Update(pNote, true);
		}

		/// <summary>
		/// Re-selects the stored note by its key, writes the changed fields, and reads the record
		/// back, so pNote reflects what was saved. If nothing changed, the method returns before
		/// updating, touching the parent modify date or sending any email.
		/// </summary>
		internal void Update(Note pNote, [MarshalAs(UnmanagedType.U1)] bool bSendNotification)
		{
			try
			{
				m_pNotes.Clear();
				string key = pNote.m_key.ToString();
				Note.KeyStrToMAAccessAttrs(ref m_pNotes, key);
				if (!m_pNotes.Select(1))
				{
					throw new MxFindObjectException();
				}
				bool bChanged = false;
				// Captured before the read-back, so the notification carries the text as the
				// caller supplied it.
				string sNoteText = pNote.Text.m_sValue;
				if (!pNote.FillPropertiesIntoMAAccess(m_pNotes, false, ref bChanged))
				{
					throw new MxSaveObjectPropsException();
				}
				if (!bChanged)
				{
					return;
				}
				if (!m_pNotes.Update())
				{
					throw new MxMaAccessUpdateException(m_pNotes.GetLastEventDesc());
				}
				int iOptionListVariable = GetCategoryOptionListVariable(m_pNotes.Entity_Type, m_pNotes.Client_Id, m_pNotes.Contact_Number);
				pNote.ReadPropertiesFromMAAccess(m_pNotes);
				pNote.Category.m_iOptionListVariable = iOptionListVariable;
				if (m_pAbEntryAccess == null)
				{
					m_pAbEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
				}
				int iEntityType = pNote.EntityType.m_iValue;
				int iContactNumber = pNote.ContactNumber.m_iValue;
				string sClientId = pNote.ClientId.m_sValue;
				m_pAbEntryAccess.UpdateParentModifyDate(sClientId, iContactNumber, iEntityType);
				// For case notes (entity type 5) a "modified" email goes out whatever the note's
				// Type is; for opportunity notes (entity type 2) it goes out only when Type is 0.
				if (5 == m_pNotes.Entity_Type)
				{
					CSCase csCase = this.ReadCaseForNote(pNote);
					if (csCase != null && bSendNotification)
					{
						this.SendCaseNotification(1, csCase, pNote, sNoteText);
					}
					return;
				}
				if (2 != m_pNotes.Entity_Type || 0 != m_pNotes.Type)
				{
					return;
				}
				Opportunity opp = this.ReadOpportunityForNote(pNote);
				if (opp != null && bSendNotification)
				{
					this.SendOpportunityNotification(1, opp, pNote, sNoteText);
				}
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
		}

		/// <summary>
		/// Adds a single journal note to the given parent, stamped with the current time in the Mx
		/// pattern under the invariant culture and with the logged-in user as creator. Insert(note,
		/// true) also updates the parent modify date and may send a notification.
		/// </summary>
		internal Note InsertJournalNote(string sRecordingsKey, Note.JournalType udtJournalType, string sNoteHistoryText)
		{
			DateTime now = GetCurrentDateTime();
			string sDateTime = now.ToString(MxDateTime.MxDateTimePattern, DateTimeFormatInfo.InvariantInfo);
			Note note = new Note(sRecordingsKey);
			note.Type.m_iValue = (int) udtJournalType;
			string loggedInUserKey = this.GetLoggedInUserKey();
			note.Creator.m_sValue = loggedInUserKey;
			note.DateTime.ValueNoCheck = sDateTime;
			note.Text.m_sValue = sNoteHistoryText;
			this.Insert(note, true);
			return note;
		}

		/// <summary>
		/// Inserts one journal note shared by several parents in a single InsertWithList call; the
		/// note itself is keyed by the first parent. pListParentKey must have at least as many
		/// entries as pListBuffer, because entries are paired by index. Afterwards the modify date
		/// of every parent is updated, including any extra parents beyond the buffer count.
		/// </summary>
		internal void InsertJournalNoteForList(List<string> pListParentKey, Note.JournalType journalType, List<string> pListBuffer)
		{
			if (pListParentKey.Count == 0 || pListBuffer.Count == 0)
			{
				return;
			}
			DateTime now = GetCurrentDateTime();
			string sDateTime = now.ToString(MxDateTime.MxDateTimePattern, DateTimeFormatInfo.InvariantInfo);
			Note pNote = new Note(pListParentKey[0]);
			pNote.Type.m_iValue = (int) journalType;
			string loggedInUserKey = this.GetLoggedInUserKey();
			pNote.Creator.m_sValue = loggedInUserKey;
			pNote.DateTime.ValueNoCheck = sDateTime;
			pNote.Text.m_sValue = "";
			try
			{
				// Each entry is a 30-byte header followed by its UTF-16 text. The header holds
				// bytes 0-23 for the client id, 24-25 for the contact number (low byte first) and
				// 26-29 for the text byte length (low byte first).
				int headerSize = 30;
				int bufferSize = 0;
				foreach (string text in pListBuffer)
				{
					// E.g. texts "ab" and "xyz" encode to 4 and 6 bytes, giving 34 + 36 = 70 bytes
					// in all.
					bufferSize = Encoding.Unicode.GetBytes(text).Length + headerSize + bufferSize;
				}
				byte[] buffer = new byte[bufferSize];
				int offset = 0;
				for (int entryIndex = 0; entryIndex < pListBuffer.Count; entryIndex++)
				{
					byte[] textBuf = Encoding.Unicode.GetBytes(pListBuffer[entryIndex]);
					MxKey parentKey = new MxKey(pListParentKey[entryIndex]);
					string clientId = parentKey.Value1;
					int contactNumber = int.Parse(parentKey.Value2);
					// Ids longer than 24 characters are cut to 24, and each character keeps only
					// its low byte. Shorter ids leave the rest zero, since a new array starts
					// zeroed.
					for (int charIndex = 0; charIndex < 24 && charIndex < clientId.Length; charIndex++)
					{
						buffer[charIndex + offset] = (byte) clientId[charIndex];
					}
					// Only the low 16 bits of the contact number fit, so 70000 is stored as 4464.
					buffer[offset + 24] = (byte) contactNumber;
					buffer[offset + 25] = (byte) (contactNumber >> 8);
					int textLength = textBuf.Length;
					buffer[offset + 26] = (byte) textLength;
					buffer[offset + 27] = (byte) (textLength >> 8);
					buffer[offset + 28] = (byte) (textLength >> 16);
					buffer[offset + 29] = (byte) ((uint) textLength >> 24);
					offset = headerSize + offset;
					for (int byteIndex = 0; byteIndex < textBuf.Length; byteIndex++)
					{
						buffer[offset] = textBuf[byteIndex];
						offset++;
					}
				}
				m_pNotes.Clear();
				bool bChanged = false;
				if (!pNote.FillPropertiesIntoMAAccess(m_pNotes, true, ref bChanged))
				{
					throw new MxSaveObjectPropsException();
				}
				if (!m_pNotes.InsertWithList(buffer))
				{
					throw new MxMaAccessInsertException(m_pNotes.GetLastEventDesc());
				}
				if (m_pAbEntryAccess == null)
				{
					m_pAbEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
				}
				for (int parentIndex = 0; parentIndex < pListParentKey.Count; parentIndex++)
				{
					MxKey key = new MxKey(pListParentKey[parentIndex]);
					string value1 = key.Value1;
					int contactNumber = int.Parse(key.Value2);
					int entityType = pNote.EntityType.m_iValue;
					m_pAbEntryAccess.UpdateParentModifyDate(value1, contactNumber, entityType);
				}
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
		}

		/// <summary>
		/// If InitAbFields or creating the Notes object throws, the finally block disposes the base
		/// so anything it had already set up is released.
		/// </summary>
		public NoteAccess(IMaHost pMaHost, string sLoginString)
		{
			bool bConstructed = false;
			try
			{
				this.InitAbFields(ref pMaHost, sLoginString);
				this.m_pNotes = pMaHost.CreateObject("Notes", sLoginString) as INotes;
				this.m_pAbEntryAccess = null;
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

		private void ReleaseNotes()
		{
			this.m_pNotes.Clear();
			MxAccess.ReleaseComObject(this.m_pNotes);
		}

		/// <summary>
		/// Returns every note matching the search string, or all notes for an empty or null string.
		/// If nothing is selected and the last event code is 2007, an empty list is returned; any
		/// other code is raised as a read error.
		/// </summary>
		public NoteList ReadList(string sSearchString, int iMaxRecords)
		{
			NoteList list = new NoteList();
			try
			{
				this.m_pNotes.Clear();
				if (sSearchString != null && sSearchString.Length > 0)
				{
					new NoteSearchString(this.m_pMaHost, this.m_sLoginString, sSearchString).SetFilters(ref this.m_pNotes);
				}
				if (this.m_pNotes.Select(iMaxRecords))
				{
					// Computed once, from the first selected record, and then set on every note in
					// the list.
					int iOptionListVariable = GetCategoryOptionListVariable(this.m_pNotes.Entity_Type, this.m_pNotes.Client_Id, this.m_pNotes.Contact_Number);
					string sAddressBookKey = MxAbObject.GetAddressBookKeyFromConnectionId(this.m_pMaHost, this.m_sLoginString);
					string loggedInUserKey = this.GetLoggedInUserKey();
					do
					{
						Note item = new Note();
						// Field labels are set on each item only when full-text searching is
						// supported for code 2.
						if (this.IsFullTextSearchingSupported())
						{
							item.SetFieldLabels(sAddressBookKey, loggedInUserKey, this.fieldNamesResource, null);
						}
						if (item.ReadPropertiesFromMAAccess(this.m_pNotes))
						{
							item.Category.m_iOptionListVariable = iOptionListVariable;
							int iMxJournalTypeValue = item.Type.m_iValue;
							item.TypeName.m_sValue = item.GetJournalTypeNameStr((Note.JournalType) iMxJournalTypeValue);
							list.Add(item);
						}
					}
					while (this.m_pNotes.GetNext());
					this.m_pNotes.EndSelect();
				}
				else if (2007 != this.m_pNotes.GetLastEventCode())
				{
					throw new MxMaAccessReadException(this.m_pNotes.GetLastEventDesc());
				}
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
			return list;
		}

		public NoteList ReadList(string sSearchString)
		{
			return this.ReadList(sSearchString, 0);
		}

		public NoteList ReadList()
		{
			return this.ReadList("", 0);
		}

		/// <summary>
		/// Builds a note filter from a parent key and an ArrayList that must hold at least eight
		/// entries, read by position. With bShowAll the contact number stays -1; otherwise it is
		/// parsed from the key's second value. The select, empty-result and error handling then
		/// match ReadList.
		/// </summary>
		public NoteList ReadListFromSearch(string ParentKey, [MarshalAs(UnmanagedType.U1)] bool bShowAll, ArrayList SearchDic, int iMaxRecords)
		{
			NoteList list = new NoteList();
			MxKey key = new MxKey(ParentKey);
			int iContactNumber = -1;
			try
			{
				this.m_pNotes.Clear();
				int iEntityType = MxAbObject.WidgetKeyToForeignAccessTypeForAddressBook(ParentKey, false);
				string sClientId = key.Value1;
				if (!bShowAll)
				{
					iContactNumber = Convert.ToInt32(key.Value2);
				}
				string sSearchText = SearchDic[0].ToString();
				string str = SearchDic[1].ToString();
				string sDate = SearchDic[2].ToString();
				string str9 = SearchDic[3].ToString();
				string str8 = SearchDic[4].ToString();
				string sItem = SearchDic[5].ToString();
				string str3 = SearchDic[6].ToString();
				string str6 = SearchDic[7].ToString();
				string str4;
				// An empty value becomes null, "(empty)" (any case) becomes an empty string, and
				// any other value has its * wildcards turned into %.
				if (string.Compare(str3, "", false) == 0)
				{
					str4 = null;
				}
				else if (string.Compare(str3, "(empty)", true) == 0)
				{
					str4 = "";
				}
				else
				{
					str4 = str3.Replace("*", "%");
				}
				string itemStr = "";
				string str11 = "";
				int itemInt = -1;
				// An empty item keeps itemInt at -1, "(ANY)" in any case gives 0, and any other
				// value gives 1 with that key's value. If the key cannot be parsed, "ACTION<MG>"
				// is used instead.
				if (0 < sItem.Length)
				{
					if (0 == sItem.ToUpperInvariant().CompareTo("(ANY)"))
					{
						itemInt = 0;
						itemStr = "";
					}
					else
					{
						itemInt = 1;
						try
						{
							itemStr = new MxKey(sItem).Value;
						}
						catch (Exception)
						{
							itemStr = "ACTION<MG>";
						}
					}
				}
				if (0 < str8.Length)
				{
					try
					{
						str11 = new MxKey(str8).Value;
					}
					catch (Exception)
					{
						str11 = "ACTION<MG>";
					}
				}
				string sFilterDate = sDate;
				if (0 < sDate.Length)
				{
					sFilterDate = MxDateTime.ConvertFromLocaleToACTDateFormat(sDate);
				}
				bool bAllDayEvent = false;
				// The flag is set only when the options contain ALLDAYEVENT (any case) and the
				// search text is not blank.
				if (0 < str6.Length && -1 < str6.ToUpper().IndexOf("ALLDAYEVENT"))
				{
					bAllDayEvent = (0 >= sSearchText.Trim().Length) ? bAllDayEvent : true;
				}
				string sQuote = "\"";
				// The search text is passed wrapped in double quotes, e.g. budget becomes
				// "budget".
				this.m_pNotes.SetNoteFilter(iEntityType, sClientId, iContactNumber, str, sFilterDate, str9, string.Concat(sQuote, sSearchText, sQuote), str11, itemStr, itemInt, str4, bAllDayEvent, false);
				if (this.m_pNotes.Select(iMaxRecords))
				{
					int iOptionListVariable = GetCategoryOptionListVariable(this.m_pNotes.Entity_Type, this.m_pNotes.Client_Id, this.m_pNotes.Contact_Number);
					string sAddressBookKey = MxAbObject.GetAddressBookKeyFromConnectionId(this.m_pMaHost, this.m_sLoginString);
					string loggedInUserKey = GetLoggedInUserKey();
					do
					{
						Note item = new Note();
						if (this.IsFullTextSearchingSupported())
						{
							item.SetFieldLabels(sAddressBookKey, loggedInUserKey, this.fieldNamesResource, null);
						}
						if (item.ReadPropertiesFromMAAccess(this.m_pNotes))
						{
							item.Category.m_iOptionListVariable = iOptionListVariable;
							int iJournalType = item.Type.m_iValue;
							item.TypeName.m_sValue = item.GetJournalTypeNameStr((Note.JournalType) iJournalType);
							list.Add(item);
						}
					}
					while (this.m_pNotes.GetNext());
					this.m_pNotes.EndSelect();
				}
				else if (2007 != this.m_pNotes.GetLastEventCode())
				{
					throw new MxMaAccessReadException(this.m_pNotes.GetLastEventDesc());
				}
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
			return list;
		}

		public DefaultNote ReadDefaultAbEntryNote(string sUserKey)
		{
			return this.ReadDefaultNote("AbEntry", sUserKey, false);
		}

		public DefaultNote ReadDefaultOpportunityNote(string sUserKey)
		{
			return this.ReadDefaultNote("Opp", sUserKey, false);
		}

		public DefaultNote ReadDefaultCSCaseNote(string sUserKey)
		{
			return this.ReadDefaultNote("Case", sUserKey, false);
		}

		public DefaultNote ReadDefaultCampaignNote(string sUserKey)
		{
			return this.ReadDefaultNote("Campaign", sUserKey, false);
		}

		public DefaultNote ReadDefaultAbEntryNoteText(string sUserKey)
		{
			return this.ReadDefaultNote("AbEntry", sUserKey, true);
		}

		public DefaultNote ReadDefaultOpportunityNoteText(string sUserKey)
		{
			return this.ReadDefaultNote("Opp", sUserKey, true);
		}

		public DefaultNote ReadDefaultCSCaseNoteText(string sUserKey)
		{
			return this.ReadDefaultNote("Case", sUserKey, true);
		}

		public DefaultNote ReadDefaultCampaignNoteText(string sUserKey)
		{
			return this.ReadDefaultNote("Campaign", sUserKey, true);
		}

		public void SetDefaultAbEntryNote(DefaultNote pDefaultNote, string sUserKey)
		{
			this.SetDefaultNote("AbEntry", pDefaultNote, sUserKey);
		}

		public void SetDefaultOpportunityNote(DefaultNote pDefaultNote, string sUserKey)
		{
			this.SetDefaultNote("Opp", pDefaultNote, sUserKey);
		}

		public void SetDefaultCSCaseNote(DefaultNote pDefaultNote, string sUserKey)
		{
			this.SetDefaultNote("Case", pDefaultNote, sUserKey);
		}

		public void SetDefaultCampaignNote(DefaultNote pDefaultNote, string sUserKey)
		{
			this.SetDefaultNote("Campaign", pDefaultNote, sUserKey);
		}

		/// <summary>
		/// Counts the notes for a parent key of one of the listed object kinds by walking the whole
		/// selection. Empty keys, other kinds and empty client ids give 0. Any exception, such as a
		/// second key value that is not an integer, also gives 0.
		/// </summary>
		public int ReadNoteCount(string parentKey)
		{
			int iCount = 0;
			try
			{
				if (parentKey.Length > 0)
				{
					MxKey key = new MxKey(parentKey);
					if (key.IsForObject("AbEntry") || key.IsForObject("Opp") || key.IsForObject("Case") || key.IsForObject("Campaign") || key.IsForObject("CSCase") || key.IsForObject("Plan") || key.IsForObject("Journal") || key.IsForObject("Recording"))
					{
						int iContactNumber = int.Parse(key.Value2);
						string sClientId = key.Value1;
						if (sClientId.Length > 0)
						{
							this.m_pNotes.Clear();
							this.m_pNotes.Client_Id = sClientId;
							this.m_pNotes.Contact_Number = iContactNumber;
							if (this.m_pNotes.Select(0))
							{
								do
								{
									iCount++;
								}
								while (this.m_pNotes.GetNext());
								this.m_pNotes.EndSelect();
							}
						}
					}
				}
			}
			catch (Exception)
			{
				iCount = 0;
			}
			// Runs on every path, including after an exception, so no filter is left on the shared
			// object.
			this.m_pNotes.Clear();
			return iCount;
		}

		/// <summary>
		/// Fills and inserts a new note, then reads the record back into pNote.
		/// bLastModifyDateUpdated controls whether the parent's modify date is refreshed. An
		/// "added" email is sent only for notes with Type 0 whose entity type is 5 (case) or 2
		/// (opportunity).
		/// </summary>
		public void Insert(Note pNote, [MarshalAs(UnmanagedType.U1)] bool bLastModifyDateUpdated)
		{
			try
			{
				this.m_pNotes.Clear();
				bool bChanged = false;
				// Taken before the read-back, so the email carries the caller's text.
				string uiNote = pNote.Text.m_sValue;
				if (!pNote.FillPropertiesIntoMAAccess(m_pNotes, true, ref bChanged))
				{
					throw new MxSaveObjectPropsException();
				}
				if (!m_pNotes.Insert())
				{
					throw new MxMaAccessInsertException(m_pNotes.GetLastEventDesc());
				}
				pNote.ReadPropertiesFromMAAccess(m_pNotes);
				if (bLastModifyDateUpdated)
				{
					if (m_pAbEntryAccess == null)
					{
						m_pAbEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
					}
					int iEntityType = pNote.EntityType.m_iValue;
					int iContactNumber = pNote.ContactNumber.m_iValue;
					string sClientId = pNote.ClientId.m_sValue;
					m_pAbEntryAccess.UpdateParentModifyDate(sClientId, iContactNumber, iEntityType);
				}
				if (5 == m_pNotes.Entity_Type && 0 == m_pNotes.Type)
				{
					CSCase csCase = this.ReadCaseForNote(pNote);
					if (csCase != null)
					{
						this.SendCaseNotification(0, csCase, pNote, uiNote);
					}
					return;
				}
				if (2 != m_pNotes.Entity_Type || 0 != m_pNotes.Type)
				{
					return;
				}
				Opportunity opp = this.ReadOpportunityForNote(pNote);
				if (opp != null)
				{
					this.SendOpportunityNotification(0, opp, pNote, uiNote);
				}
			}
			catch (COMException exception)
			{
				throw new MxMaAccessComException(exception.ToString());
			}
		}

		public void Insert(Note pNote)
		{
			this.Insert(pNote, true);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsFullTextSearchingSupported()
		{
			return this.IsFullTextSearchingSupportedForCode(2);
		}

		/// <summary>
		/// Rejects keys that are not for the Note object before touching the store. It then selects
		/// the single note the key names and deletes it, and raises MxFindObjectException if no
		/// note is found.
		/// </summary>
		public void Delete(string sKey)
		{
			try
			{
				bool bIsNoteKey;
				using (MxKey key = new MxKey(sKey))
				{
					bIsNoteKey = key.IsForObject("Note");
				}
				if (!bIsNoteKey)
				{
					throw new MxKeyTypeException(sKey);
				}
				this.m_pNotes.Clear();
				Note.KeyStrToMAAccessAttrs(ref this.m_pNotes, sKey);
				if (!this.m_pNotes.Select(1))
				{
					throw new MxFindObjectException();
				}
				if (10 == this.m_pNotes.Entity_Type)
				{
					this.m_pNotes.Entity_Type = 10;
				}
				if (!this.m_pNotes.Delete())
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
		/// Same as the string overload, but the key comes from pNote and its object type is not
		/// checked.
		/// </summary>
		public void Delete(Note pNote)
		{
			try
			{
				this.m_pNotes.Clear();
				string key = pNote.m_key.ToString();
				Note.KeyStrToMAAccessAttrs(ref this.m_pNotes, key);
				if (!this.m_pNotes.Select(1))
				{
					throw new MxFindObjectException();
				}
				if (10 == this.m_pNotes.Entity_Type)
				{
					this.m_pNotes.Entity_Type = 10;
				}
				if (!this.m_pNotes.Delete())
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
		/// Only disposing calls release the Notes COM object, and base disposal runs in the finally
		/// block even if that release throws.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.ReleaseNotes();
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
