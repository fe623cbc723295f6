/*
 * Keeps the per-owner rows of an appointment in the appointments table in step with the
 * Appointment object, and builds the note and message texts that describe it. getPersonalMessage
 * puts together a plain note body and an HTML-broken message from the Format helpers and other
 * text builders. It stores the address list and the message in m_sContextKey, then inserts the
 * note for the linked master, leads or address-book entries and for the user's journal, as the
 * user's logging flags allow. The table methods all drive the shared m_pAppointments cursor: each
 * clears it, sets a filter, selects, walks with GetNext and calls EndSelect, so their loops must
 * not overlap. m_pKeySet caches the users whose calendars the logged-in user may modify.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text;
using System.Net;
using System.Web;
using Dart.PowerTCP.Mail;
using BridaTix;
using MimeKit;
using OpenMcdf;

namespace Valraria.Data
{
	public partial class AppointmentAccess : MxAbAccessFiscal
	{
		/// <summary>
		/// Reads the user-defined field list of a schedule key and returns, through the two ref
		/// strings, the culture-formatted value of the definition with type id 60028 as the name
		/// and of 60025 as the assistant.
		/// </summary>
		private void _GetSchedulingInfo(string _sScheduleKey, ref string _rsScheduleName, ref string _rsScheduleAssistant)
		{
			// Both outputs start empty, so a schedule without those definitions, or with a null
			// field, yields empty strings.
			_rsScheduleName = "";
			_rsScheduleAssistant = "";
			MxKey scheduleKey = new MxKey(_sScheduleKey);
			// The key must be for the expected object type; any other key throws before anything
			// is read.
			if(!scheduleKey.IsForObject(ar.coe(23077)))
			{
				throw new MxKeyTypeException(_sScheduleKey);
			}
			// If a type id occurs more than once, the last definition with a non-null field wins,
			// since each match overwrites the output.
			IEnumerator enumerator = new DetailFieldAccess(m_pMaHost, m_sLoginString).ReadUdfDefinitionAndUdfList(_sScheduleKey, false).GetEnumerator();
			while(enumerator.MoveNext())
			{
				UdfDefinition udfDefinition = enumerator.Current as UdfDefinition;
				int udfTypeId = udfDefinition.m_iTypeId;
				if(udfTypeId == 60028)
				{
					MxField field = udfDefinition.m_Field;
					if(field != null)
					{
						_rsScheduleName = field.ToFriendlyString(m_oObjectCulture);
					}
				}
				else if(udfTypeId == 60025)
				{
					MxField field = udfDefinition.m_Field;
					if(field != null)
					{
						_rsScheduleAssistant = field.ToFriendlyString(m_oObjectCulture);
					}
				}
			}
		}
		/// <summary>
		/// Builds two texts: noteText becomes the note body, messageText the message
		/// stored in m_sContextKey, prefixed by the comma-trimmed address list. Any exception is swallowed, so
		/// a failure leaves m_sContextKey partly built and notes possibly half inserted.
		/// </summary>
		private void getPersonalMessage(int _iOpCode, Appointment _pAppointment, string _strUsername, string _strPassword, string _strPort, bool _isSuntimeTimeZone, Appointment _pOldAppt, bool _sendUpdates)
		{
			// Label texts come from this resource manager, looked up through the appointment's
			// GetStringValue.
			ResourceManager resourceManager = new ResourceManager(ar.coe(30809), GetType().Assembly);
			// The appointment is stamped with the caller's address book and user id before the try
			// block, so these fields are set even when building the texts fails.
			_pAppointment.OwnerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
			_pAppointment.OwnerAddressBookUserId = GetLoggedInUserId();
			m_sContextKey = "";
			// Notes are written unless this is op code 0 for an appointment that belongs to a
			// plan, that is, one with a non-empty PlanId.
			bool bLogEntries = true;
			if(_iOpCode == 0 && 0 < _pAppointment.PlanId.m_sValue.Length)
			{
				bLogEntries = false;
			}
			StringBuilder noteText = new StringBuilder();
			StringBuilder messageText = new StringBuilder();
			bool flag = false;
			bool flag2 = false;
			bool flag3 = false;
			bool flag4 = false;
			// For an appointment not yet completed, op code 3 is treated as 1, so the texts use
			// the code-1 heading and the modified-logging flags. Example: _iOpCode 3 with
			// Completed 0 becomes 1 and sets flag2 instead of flag4.
			if(_pAppointment.Completed.m_iValue == 0)
			{
				int iOpCode;
				if(_iOpCode == 3)
				{
					iOpCode = 1;
				}
				else
				{
					iOpCode = _iOpCode;
				}
				_iOpCode = iOpCode;
			}
			// Op codes 0 to 3 each pick a heading label and one of four flags that later select
			// the logging setting; any other code adds no heading and sets no flag, so no note is
			// inserted.
			switch(_iOpCode)
			{
				case 0:
					noteText.Append(_pAppointment.GetStringValue(resourceManager, ar.coe(5889)));
					flag = true;
					break;
				case 1:
					noteText.Append(_pAppointment.GetStringValue(resourceManager, ar.coe(5906)));
					flag2 = true;
					break;
				case 2:
					noteText.Append(_pAppointment.GetStringValue(resourceManager, ar.coe(5924)));
					flag3 = true;
					break;
				case 3:
					noteText.Append(_pAppointment.GetStringValue(resourceManager, ar.coe(5941)));
					flag4 = true;
					break;
			}
			noteText.Append(ar.coe(5832));
			// The message starts with a copy of the heading as it is at this point; later appends
			// to noteText don't reach it.
			messageText.Append(noteText.ToString());
			try
			{
				string inviteeAddresses = "";
				string contactAddresses = "";
				ArrayList usersWithNoEmail = new ArrayList();
				Note note = new Note();
				note.DateTime.Value = GetUserLocalTime().ToString(MxDateTime.MxDateTimePattern);
				NoteAccess noteAccess = new NoteAccess(m_pMaHost, m_sLoginString);
				noteAccess.m_oObjectCulture = m_oObjectCulture;
				UserAccess userAccess = new UserAccess(m_pMaHost, m_sLoginString);
				userAccess.m_oObjectCulture = m_oObjectCulture;
				User loggedInUser = GetLoggedInUser(m_sLoginString);
				// timeZone stays null when the user has none, and the label is then empty unless
				// m_sContextText is set.
				TimeZoneInfo timeZone = null;
				bool autoAdjustDaylightSaving = false;
				userAccess.GetUserTimeZoneInfo(loggedInUser.Key, ref timeZone, ref autoAdjustDaylightSaving);
				string timeZoneLabel = "";
				// A preset time zone label in m_sContextText wins; otherwise the label uses the user's
				// daylight name only when the appointment falls in daylight time and the user's
				// flag allows it.
				if(m_sContextText != null)
				{
					timeZoneLabel = m_sContextText;
				}
				else if(timeZone != null)
				{
					// An unparsable appointment date makes DateTime.Parse throw; the empty catch
					// below swallows it before m_sContextKey is filled, so it stays empty.
					DateTime time = DateTime.Parse(_pAppointment.DateTime.ToString());
					if(timeZone.IsDaylightSavingTime(time) && autoAdjustDaylightSaving)
					{
						timeZoneLabel = ar.coe(5835) + timeZone.DaylightName + ar.coe(29781);
					}
					else
					{
						timeZoneLabel = ar.coe(5835) + timeZone.StandardName + ar.coe(29781);
					}
				}
				// The note body is the appointment text, an optional port line, then the
				// date-time, owner, parent, contact, invitee and plan parts, joined by the same
				// separator string.
				noteText.Append(_pAppointment.Text);
				AppendNewLineString(ref noteText);
				if(!string.IsNullOrEmpty(_strPort))
				{
					noteText.Append(_pAppointment.GetStringValue(resourceManager, ar.coe(5838)) + ar.coe(31526));
					noteText.Append(_strPort);
					AppendNewLineString(ref noteText);
				}
				noteText.Append(_pAppointment.GetStringValue(resourceManager, ar.coe(5852)));
				noteText.Append(ar.coe(31526));
				noteText.Append(VerifyDateTimesRecurring(resourceManager, _pAppointment, _pOldAppt, timeZoneLabel, _sendUpdates));
				noteText.Append(FormatEndTimeDesc(resourceManager, _pAppointment));
				noteText.Append(ar.coe(31526));
				noteText.Append(FormatOwnerDesc(resourceManager, _pAppointment));
				noteText.Append(ar.coe(31526));
				noteText.Append(FormatParentDesc(resourceManager, _pAppointment));
				noteText.Append(ar.coe(31526));
				// GetContacts and VerifyNewUsersEx fill contactAddresses, inviteeAddresses and
				// usersWithNoEmail through ref; the false flag here asks for the note form.
				noteText.Append(GetContacts(resourceManager, _pAppointment, ref contactAddresses, false, ref usersWithNoEmail));
				noteText.Append(ar.coe(31526));
				noteText.Append(VerifyNewUsersEx(resourceManager, _pAppointment, _pOldAppt, ref inviteeAddresses, false, ref usersWithNoEmail, _isSuntimeTimeZone, true));
				noteText.Append(ar.coe(31526));
				noteText.Append(FormatPlanDesc(resourceManager, _pAppointment, _strUsername, _strPassword));
				// The addresses gathered during the note pass are dropped so the message pass
				// collects them afresh; usersWithNoEmail is not cleared and keeps what the note
				// pass added.
				contactAddresses = "";
				inviteeAddresses = "";
				// The message repeats the same parts with the HTML flag set and new lines between
				// them, adds the task id and the leads, and ends with an HTML break and the
				// details block.
				AppendNewLineString(ref messageText);
				messageText.Append(ar.coe(5869));
				messageText.Append(_pAppointment.GetStringValue(resourceManager, ar.coe(5852)));
				messageText.Append(ar.coe(31526));
				messageText.Append(VerifyDateTimesRecurring(resourceManager, _pAppointment, _pOldAppt, timeZoneLabel, _sendUpdates));
				messageText.Append(FormatEndTimeDesc(resourceManager, _pAppointment));
				AppendNewLineString(ref messageText);
				messageText.Append(FormatOwnerDesc(resourceManager, _pAppointment));
				AppendNewLineString(ref messageText);
				messageText.Append(FormatParentDesc(resourceManager, _pAppointment));
				AppendNewLineString(ref messageText);
				messageText.Append(FormatTaskId(resourceManager, _pAppointment, true));
				AppendNewLineString(ref messageText);
				messageText.Append(GetContacts(resourceManager, _pAppointment, ref contactAddresses, true, ref usersWithNoEmail));
				messageText.Append(GetLeads(resourceManager, _pAppointment, ref contactAddresses, true, ref usersWithNoEmail));
				AppendNewLineString(ref messageText);
				messageText.Append(VerifyNewUsersEx(resourceManager, _pAppointment, _pOldAppt, ref inviteeAddresses, true, ref usersWithNoEmail, _isSuntimeTimeZone, false));
				AppendNewLineString(ref messageText);
				messageText.Append(FormatPlanDesc(resourceManager, _pAppointment, _strUsername, _strPassword));
				AppendHtmlLineBreak(ref messageText);
				messageText.Append(FormatDetails(resourceManager, _pAppointment, usersWithNoEmail));
				// The two address lists are joined with a separator, and the separator's
				// characters are trimmed from both ends, so an empty side leaves no stray
				// separator. Example: no contacts and invitees "a" give "a".
				string addressList = (contactAddresses + ar.coe(5768) + inviteeAddresses).Trim(ar.coe(5768).ToCharArray());
				// m_sContextKey ends up as the address list, a second separator, then the whole
				// message.
				m_sContextKey = addressList + ar.coe(5771) + messageText.ToString();
				// Type 5 and the text are set once; the same Note object is then inserted once per
				// target, with only its client fields changed between inserts.
				note.Type.m_iValue = 5;
				note.Text.m_sValue = noteText.ToString();
				if(bLogEntries)
				{
					// The contact note is written when the logging setting for this kind of change
					// is on: schedule for flag, modified for flag2 or flag3, complete for flag4.
					if(flag && loggedInUser.Logging.ScheduleTaskToNote.Value || ((flag2 || flag3) && loggedInUser.Logging.ModifiedTaskToNote.Value || flag4 && loggedInUser.Logging.CompleteTaskToNote.Value))
					{
						// Target choice: the master entry if one is set, else each lead key with
						// entity type 19, else each address-book entry key with entity type 1;
						// each key splits into an id and a number parsed as int.
						if(0 < _pAppointment.MasterId.m_sValue.Length)
						{
							note.ClientId.m_sValue = _pAppointment.MasterId.m_sValue;
							note.ContactNumber.m_iValue = _pAppointment.MasterNumber.m_iValue;
							note.EntityType.m_iValue = MxAbObject.GetEntityTypeFromKey(_pAppointment.ParentKey.m_sValue, false);
							noteAccess.Insert(note);
						}
						else if(0 < _pAppointment.m_pLeadKeys.Count)
						{
							IEnumerator enumerator = _pAppointment.m_pLeadKeys.GetEnumerator();
							while(enumerator.MoveNext())
							{
								MxKey key = new MxKey(enumerator.Current.ToString());
								note.ClientId.m_sValue = key.Value1;
								note.ContactNumber.m_iValue = int.Parse(key.Value2);
								note.EntityType.m_iValue = 19;
								noteAccess.Insert(note);
							}
						}
						else
						{
							IEnumerator enumerator = _pAppointment.m_pAbEntryKeys.GetEnumerator();
							while(enumerator.MoveNext())
							{
								MxKey key = new MxKey(enumerator.Current.ToString());
								note.ClientId.m_sValue = key.Value1;
								note.ContactNumber.m_iValue = int.Parse(key.Value2);
								note.EntityType.m_iValue = 1;
								noteAccess.Insert(note);
							}
						}
					}
					// Independently of the contact note, a journal copy goes under the logged-in
					// user's own id with contact number 0 when the matching journal setting is on.
					if(flag && loggedInUser.Logging.ScheduleTaskToJournal.Value || ((flag2 || flag3) && loggedInUser.Logging.ModifiedTaskToJournal.Value || flag4 && loggedInUser.Logging.CompleteTaskToJournal.Value))
					{
						note.ClientId.m_sValue = loggedInUser.UserId.ToString();
						note.ContactNumber.m_iValue = 0;
						note.EntityType.m_iValue = MxAbObject.GetEntityTypeFromKey(loggedInUser.Key, false);
						noteAccess.Insert(note);
					}
				}
			}
			catch(Exception)
			{
			}
		}
		/// <summary>
		/// Calls getPersonalMessage with an empty port and no old appointment, with updates sent.
		/// </summary>
		private void _GetSingleUserResourceSchedulingInfo(int _iOpCode, Appointment _pAppointment, string _strUsername, string _strPassword)
		{
			getPersonalMessage(_iOpCode, _pAppointment, _strUsername, _strPassword, "", true, null, true);
		}
		/// <summary>
		/// Calls getPersonalMessage with no credentials, port or old appointment, with updates not
		/// sent.
		/// </summary>
		private void _GetPersonalMessage(int _iOpCode, Appointment _pAppointment)
		{
			getPersonalMessage(_iOpCode, _pAppointment, "", "", "", true, null, false);
		}
		/// <summary>
		/// For each address-book entry key with a non-empty client id, asks AbEntryAccess to add
		/// the lead-entity relation; with no keys it returns before creating the access object.
		/// </summary>
		private void MaybeAddLeadandorEntityRelations(Appointment _pAppointment)
		{
			ArrayList abEntryKeys = _pAppointment.m_pAbEntryKeys;
			if(abEntryKeys.Count <= 0)
			{
				return;
			}
			AbEntryAccess abEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
			IEnumerator enumerator = _pAppointment.m_pAbEntryKeys.GetEnumerator();
			while(enumerator.MoveNext())
			{
				MxKey key = new MxKey(enumerator.Current.ToString());
				string clientId = key.Value1;
				// The key's second value is parsed as the contact number; a non-numeric value
				// throws FormatException.
				int contactNumber = int.Parse(key.Value2);
				if(0 < clientId.Length)
				{
					abEntryAccess.AddLeadEntityRelation(clientId, contactNumber);
				}
			}
			((IDisposable)abEntryAccess).Dispose();
		}
		/// <summary>
		/// Collects the distinct, non-empty member key values in first-seen order; Contains keeps
		/// duplicates out, at a linear cost per item.
		/// </summary>
		private ArrayList GetUserArray(AppMemberList _pAppMemberList)
		{
			ArrayList userIds = new ArrayList();
			IEnumerator enumerator = _pAppMemberList.GetEnumerator();
			while(enumerator.MoveNext())
			{
				string userId = (enumerator.Current as AppMember).m_key.Value;
				if(!userIds.Contains(userId) && 0 < userId.Length)
				{
					userIds.Add(userId);
				}
			}
			return userIds;
		}
		/// <summary>
		/// Plain string items are added as they are, duplicates included, and set _gbTextObtained;
		/// member items add their distinct, non-empty key value.
		/// </summary>
		private ArrayList GetLocationList(LocationList _gLocationList, ref bool _gbTextObtained)
		{
			_gbTextObtained = false;
			ArrayList locations = new ArrayList();
			IEnumerator enumerator = _gLocationList.GetEnumerator();
			while(enumerator.MoveNext())
			{
				if(enumerator.Current.GetType().Equals(typeof(string)))
				{
					locations.Add(enumerator.Current.ToString());
					_gbTextObtained = true;
					continue;
				}
				// An item that is neither a string nor an AppMember makes the as cast null and the
				// key access throw; the empty catch skips that item.
				try
				{
					string locationId = (enumerator.Current as AppMember).m_key.Value;
					if(!locations.Contains(locationId) && 0 < locationId.Length)
					{
						locations.Add(locationId);
					}
				}
				catch(Exception)
				{
				}
			}
			return locations;
		}
		/// <summary>
		/// Rewrites Master_Id, Master_Number and Entity_Type on the rows of one appointment. It
		/// returns at once when an old master id or number is present, and also when old and new
		/// master are equal and non-follower rows are not being protected.
		/// </summary>
		private void UpdateDataEntityTable(string _sAppointmentKey, string _sOldMasterId, int _iOldMasterNumber, string _sMasterId, int _iMasterNumber, int _iEntityType, bool _bAvoidNonFollowerModification)
		{
			if(0 < _sOldMasterId.Length || 0 < _iOldMasterNumber)
			{
				return;
			}
			if(_sOldMasterId.CompareTo(_sMasterId) == 0 && _iOldMasterNumber == _iMasterNumber && !_bAvoidNonFollowerModification)
			{
				return;
			}
			// Clear drops any filter left on the shared cursor before the key fields are set.
			m_pAppointments.Clear();
			MxKey key = new MxKey(_sAppointmentKey);
			if(!key.IsForObject(ar.coe(23077)))
			{
				throw new MxKeyTypeException(_sAppointmentKey);
			}
			m_pAppointments.Appointment_Id = key.Value1;
			// Without protection, the filter is only the appointment id and number; with it, a
			// sub-filter also requires Completed 0 and a minimum value taken from the current
			// time.
			if(!_bAvoidNonFollowerModification)
			{
				m_pAppointments.Appointment_Number = int.Parse(key.Value2);
			}
			else
			{
				m_pAppointments.SubFilterStart(false, false);
				m_pAppointments.Completed = 0;
				m_pAppointments.Appointment_Number = int.Parse(key.Value2);
				DateTime now = DateTime.Now;
				m_pAppointments.SetMinValue(ar.coe(7653), now.ToString(ar.coe(19272)), true);
				m_pAppointments.SubFilterEnd();
			}
			if(m_pAppointments.Select(0))
			{
				do
				{
					// Under protection, rows with Recurring_Id 0 are skipped and left unchanged.
					if(_bAvoidNonFollowerModification && m_pAppointments.Recurring_Id == 0)
					{
						continue;
					}
					bool masterChanged = false;
					if(0 != m_pAppointments.Master_Id.CompareTo(_sMasterId))
					{
						m_pAppointments.Master_Id = _sMasterId;
						masterChanged = true;
					}
					if(m_pAppointments.Master_Number != _iMasterNumber)
					{
						m_pAppointments.Master_Number = _iMasterNumber;
						masterChanged = true;
					}
					// A row is written only when at least one of the three fields differs;
					// otherwise the loop moves on to the next row.
					if(m_pAppointments.Entity_Type != _iEntityType)
					{
						m_pAppointments.Entity_Type = _iEntityType;
					}
					else if(!masterChanged)
					{
						continue;
					}
					m_pAppointments.Update();
				}
				while(m_pAppointments.GetNext());
				m_pAppointments.EndSelect();
			}
			// Clearing afterwards leaves the shared cursor without this filter for later queries.
			m_pAppointments.Clear();
		}
		/// <summary>
		/// Returns true when the owner is the current user or one of the users whose calendars the
		/// current user may modify; that list is loaded once and cached in m_pKeySet.
		/// </summary>
		private bool IsThereIsAmbiguousOwnerIdentity(string _sOwnerId)
		{
			string loggedInUserId = GetLoggedInUserId();
			// The logged-in id is normalised with ParseUserId before the exact comparison;
			// _sOwnerId is compared as given.
			if(User.ParseUserId(loggedInUserId) == _sOwnerId)
			{
				return true;
			}
			if(m_pKeySet == null)
			{
				// The set is built only on the first call and compares case-sensitively; later
				// changes to the modify list are not seen by this instance.
				m_pKeySet = new HashSet<string>();
				m_pUsers.Clear();
				m_pUsers.User_Id = loggedInUserId;
				if(m_pUsers.SelectCalendarUserModifyList())
				{
					do
					{
						string userId = User.ParseUserId(m_pUsers.User_Id);
						if(!m_pKeySet.Contains(userId))
						{
							m_pKeySet.Add(userId);
						}
					}
					while(m_pUsers.GetNext());
					m_pUsers.EndSelect();
				}
			}
			return m_pKeySet.Contains(_sOwnerId);
		}
		/// <summary>
		/// Case-insensitive count of rows owned by ownerId; true as soon as a second match is seen.
		/// </summary>
		private bool HasDuplicateOwnerKeys(AppointmentNativeRecordList records, string ownerId)
		{
			int matches = 0;
			for(int i = 0; i < records.Count; i++)
			{
				AppointmentNativeRecord appointmentNativeRecord = records[i] as AppointmentNativeRecord;
				// Both sides are upper-cased with the current culture. Example: owners "ab" and
				// "AB" count as two matches, so the method returns true.
				if(ownerId.ToUpper() == appointmentNativeRecord.Owner_Id.ToUpper())
				{
					matches++;
					if(matches > 1)
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Loads every row related to the record id and deletes the rows the appointment does not
		/// own. It then drops or detaches rows whose address-book entry is no longer on the
		/// appointment, and returns the owner row to keep. Returns null without touching the table
		/// when RecordId is 0.
		/// </summary>
		private AppointmentNativeRecord UpdateAppointmentNativeRecordTable(Appointment pAppt)
		{
			AppointmentNativeRecord ownerRecord = null;
			if(pAppt.RecordId.m_iValue == 0)
			{
				return ownerRecord;
			}
			AppointmentNativeRecordList records = new AppointmentNativeRecordList();
			m_pAppointments.Clear();
			m_pAppointments.Record_Id = pAppt.RecordId.m_iValue;
			if(m_pAppointments.SelectAllRelated(false))
			{
				do
				{
					AppointmentNativeRecord record = AddAppToNativeRecord(m_pAppointments);
					if(pAppt.IsOwnedBy(record))
					{
						// Among owner-type-0 rows the first one is taken, then replaced by any row
						// whose owner id matches the appointment's owner, ignoring case.
						if(record.Owner_Type == 0 && (ownerRecord == null || pAppt.OwnerId.m_sValue.ToUpper() == record.Owner_Id.ToUpper()))
						{
							ownerRecord = record;
						}
						records.Add(record);
					}
					else
					{
						// Deleting the current row during the select; if it was the appointment's
						// own record, RecordId is zeroed so a replacement is chosen later.
						m_pAppointments.Delete();
						if(record.Record_Id == pAppt.RecordId.m_iValue)
						{
							pAppt.RecordId.m_iValue = 0;
						}
					}
				}
				while(m_pAppointments.GetNext());
				m_pAppointments.EndSelect();
			}
			MxInteger recordId = pAppt.RecordId;
			// When the appointment lost its record id, the chosen owner row supplies it.
			if(recordId.m_iValue == 0 && ownerRecord != null)
			{
				recordId.m_iValue = ownerRecord.Record_Id;
			}
			AppointmentNativeRecord fallbackRecord = null;
			int index = 0;
			if(0 < records.Count)
			{
				do
				{
					AppointmentNativeRecord record = records[index] as AppointmentNativeRecord;
					// Rows whose client id and contact number are still on the appointment are
					// left as they are.
					if(!pAppt.ContainsAbEntry(record.Client_Id, record.Contact_Number))
					{
						m_pAppointments.Clear();
						m_pAppointments.Record_Id = record.Record_Id;
						if(m_pAppointments.Select(1))
						{
							// An owner row whose owner appears more than once in the list is
							// deleted and removed from it; index-- keeps the loop on the element
							// that slid into this slot.
							if(record.Owner_Type == 0 && HasDuplicateOwnerKeys(records, record.Owner_Id))
							{
								m_pAppointments.Delete();
								int record_Id = record.Record_Id;
								if(record_Id == pAppt.RecordId.m_iValue)
								{
									// When the deleted row was the owner record, the previous row
									// in the list becomes the fallback; index > 0 keeps records[index
									// - 1] in range.
									if(fallbackRecord == null && ownerRecord != null && ownerRecord.Record_Id == record_Id && record.Owner_Type == 0 && index > 0)
									{
										fallbackRecord = records[index - 1] as AppointmentNativeRecord;
									}
									pAppt.RecordId.m_iValue = 0;
								}
								records.RemoveAt(index);
								index--;
							}
							else
							{
								// Otherwise the row is kept but detached from its address-book
								// entry, both in memory and in the table, and may become the
								// fallback owner row, preferring one whose owner matches the
								// appointment's owner.
								record.Client_Id = "";
								record.Contact_Number = 0;
								m_pAppointments.Client_Id = "";
								m_pAppointments.Contact_Number = 0;
								m_pAppointments.Update();
								if(record.Owner_Type == 0 && (fallbackRecord == null || pAppt.OwnerId.m_sValue.ToUpper() == record.Owner_Id.ToUpper()))
								{
									fallbackRecord = record;
								}
							}
							m_pAppointments.EndSelect();
						}
						else
						{
							// A row that can no longer be selected is dropped from the list in the
							// same way.
							if(record.Record_Id == pAppt.RecordId.m_iValue)
							{
								pAppt.RecordId.m_iValue = 0;
							}
							records.RemoveAt(index);
							index--;
						}
					}
					index++;
				}
				while(index < records.Count);
			}
			recordId = pAppt.RecordId;
			// The fallback replaces the owner record and supplies the id only when RecordId is
			// still 0 after the pruning.
			if(recordId.m_iValue == 0 && fallbackRecord != null)
			{
				ownerRecord = fallbackRecord;
				recordId.m_iValue = fallbackRecord.Record_Id;
			}
			return ownerRecord;
		}
		/// <summary>
		/// Decides whether the appointment is a group one from its count of users, locations and
		/// resources. A single participant counts as two when there is more than one address-book
		/// entry key or lead key. Example: one user and two entry keys give 2, so Type 0 gets a
		/// value from GetRandomNumber(1, int.MaxValue). A non-zero Type with one participant is
		/// reset to 0; a count of 0 changes nothing.
		/// </summary>
		private void SetOwnerAsMember(Appointment _pAppt)
		{
			AppMemberList users = _pAppt.m_pUsers;
			LocationList locations = _pAppt.m_pLocations;
			AppMemberList resources = _pAppt.m_pResources;
			int locationAndResourceCount = locations.Count + resources.Count;
			int participantCount = users.Count + locationAndResourceCount;
			if(participantCount == 1)
			{
				if(_pAppt.m_pAbEntryKeys.Count > 1)
				{
					participantCount = 2;
				}
				else if(_pAppt.m_pLeadKeys.Count > 1)
				{
					participantCount = 2;
				}
			}
			MxInteger type = _pAppt.Type;
			int groupType = type.m_iValue;
			if(groupType == 0 && participantCount > 1)
			{
				_pAppt.Type.m_iValue = MxObject.GetRandomNumber(1, int.MaxValue);
			}
			else if(groupType != 0 && participantCount == 1)
			{
				type.m_iValue = 0;
			}
		}
		/// <summary>
		/// Copies the appointment's fields onto every row related to its record id, then selects
		/// those rows again and returns them as native records; returns an empty list when RecordId
		/// is 0.
		/// </summary>
		private AppointmentNativeRecordList RemoveAndMaybeAddAppointmentNativeRecord(Appointment appt, bool setOwnerAsModifier, AppointmentNativeRecord keepOwnerKey, bool avoidReparenting, int appointmentNumber)
		{
			AppointmentNativeRecordList appointmentNativeRecordList = new AppointmentNativeRecordList();
			if(appt.RecordId.m_iValue == 0)
			{
				return appointmentNativeRecordList;
			}
			m_pAppointments.Clear();
			m_pAppointments.Record_Id = appt.RecordId.m_iValue;
			if(m_pAppointments.SelectAllRelated(false))
			{
				// Only the first address-book entry key and the first lead key are used; they fill
				// rows whose Client_Id or Lead_Id is empty.
				string clientId = "";
				int contactNumber = 0;
				IEnumerator enumerator = appt.m_pAbEntryKeys.GetEnumerator();
				if(enumerator.MoveNext())
				{
					MxKey abEntryKey = new MxKey(enumerator.Current.ToString());
					clientId = abEntryKey.Value1;
					contactNumber = int.Parse(abEntryKey.Value2);
				}
				string _sLeadKeyUUID = "";
				int _iLeadKeyNumber = 0;
				IEnumerator leadKeyEnumerator = appt.m_pLeadKeys.GetEnumerator();
				if(leadKeyEnumerator.MoveNext())
				{
					MxKey leadKey = new MxKey(leadKeyEnumerator.Current.ToString());
					_sLeadKeyUUID = leadKey.Value1;
					_iLeadKeyNumber = int.Parse(leadKey.Value2);
				}
				do
				{
					bool status = false;
					// With setOwnerAsModifier, only the owner-type-0 row of the appointment's
					// owner gets the appointment fields; otherwise every row does, with
					// keepOwnerKey passed through.
					if(setOwnerAsModifier)
					{
						if(m_pAppointments.Owner_Type == 0 && appt.OwnerId.m_sValue.ToUpper() == m_pAppointments.Owner_Id.ToUpper())
						{
							status = appt.UpdateAppointmentsTblRecord(m_pAppointments, false, null);
						}
					}
					else
					{
						status = appt.UpdateAppointmentsTblRecord(m_pAppointments, false, keepOwnerKey);
					}
					if(appt.Type.m_iValue != m_pAppointments.Type)
					{
						m_pAppointments.Type = appt.Type.m_iValue;
						status = true;
					}
					if(m_pAppointments.Client_Id == "" && clientId != "")
					{
						m_pAppointments.Client_Id = clientId;
						m_pAppointments.Contact_Number = contactNumber;
						status = true;
					}
					if(m_pAppointments.Lead_Id == "" && _sLeadKeyUUID != "")
					{
						m_pAppointments.Lead_Id = _sLeadKeyUUID;
						m_pAppointments.Lead_Number = _iLeadKeyNumber;
						status = true;
					}
					// With avoidReparenting, rows of other owners get Rsvp 0 and Alert_Flag 2 when
					// the given appointment number matches the appointment's.
					if(avoidReparenting && appt.OwnerId.m_sValue.ToUpper() != m_pAppointments.Owner_Id.ToUpper())
					{
						if(appointmentNumber == appt.AppointmentNumber.m_iValue)
						{
							m_pAppointments.Rsvp = 0;
							m_pAppointments.Alert_Flag = 2;
							status = true;
						}
					}
					// status records whether anything changed, so unchanged rows are never
					// written; a failed update throws.
					if(status && !m_pAppointments.Update())
					{
						throw new MxMaAccessInsertException(m_pAppointments.GetLastEventDesc());
					}
				}
				while(m_pAppointments.GetNext());
				m_pAppointments.EndSelect();
			}
			// The rows are read again after the updates, so the returned list shows what is
			// stored.
			m_pAppointments.Clear();
			m_pAppointments.Record_Id = appt.RecordId.m_iValue;
			if(m_pAppointments.SelectAllRelated(false))
			{
				do
				{
					appointmentNativeRecordList.Add(AddAppToNativeRecord(m_pAppointments));
				}
				while(m_pAppointments.GetNext());
				m_pAppointments.EndSelect();
			}
			return appointmentNativeRecordList;
		}
		/// <summary>
		/// Inserts a row for an owner unless records already holds a match: any type-101 row for
		/// type 101; the same owner with the same non-zero type; or, for type 0, the same owner,
		/// client, contact, lead id and lead number. Ids are compared ignoring case.
		/// </summary>
		private void AddAppointmentOwner(Appointment _pAppt, AppointmentNativeRecordList records, string _sOwnerId, int _iType, string _sClientKey, int _iContactNumber, string _sLeadKeyUUID, int _iLeadKeyNumber, bool _bSendUpdates)
		{
			bool ownerPresent = false;
			for(int index = 0; index < records.Count; index++)
			{
				AppointmentNativeRecord existing = records[index] as AppointmentNativeRecord;
				if(existing.Owner_Type == _iType && _iType == 101 || existing.Owner_Id.ToUpper() == _sOwnerId.ToUpper() && existing.Owner_Type == _iType && _iType != 0 || existing.Owner_Id.ToUpper() == _sOwnerId.ToUpper() && existing.Owner_Type == _iType && _iType == 0 && existing.Client_Id.ToUpper() == _sClientKey.ToUpper() && existing.Contact_Number == _iContactNumber && existing.Lead_Id.ToUpper() == _sLeadKeyUUID.ToUpper() && existing.Lead_Number == _iLeadKeyNumber)
				{
					return;
				}
				if(existing.Owner_Id.ToUpper() == _sOwnerId.ToUpper())
				{
					ownerPresent = true;
				}
			}
			// A type-0 owner that already has a row of any type gets a copy of its first row with
			// the new client and lead fields, and Data_Machine_Id and Sequence_Number set to 0
			// before the insert.
			if(ownerPresent && _iType == 0)
			{
				AppointmentNativeRecord ownerRow = null;
				for(int index = 0; index < records.Count; index++)
				{
					AppointmentNativeRecord candidate = records[index] as AppointmentNativeRecord;
					if(candidate.Owner_Id.ToUpper() == _sOwnerId.ToUpper())
					{
						ownerRow = candidate;
						break;
					}
				}
				if(ownerRow == null)
				{
					return;
				}
				m_pAppointments.Clear();
				m_pAppointments.Record_Id = ownerRow.Record_Id;
				if(!m_pAppointments.Select(1))
				{
					return;
				}
				m_pAppointments.Data_Machine_Id = 0;
				m_pAppointments.Sequence_Number = 0;
				m_pAppointments.Client_Id = _sClientKey;
				m_pAppointments.Contact_Number = _iContactNumber;
				m_pAppointments.Lead_Id = _sLeadKeyUUID;
				m_pAppointments.Lead_Number = _iLeadKeyNumber;
				if(!m_pAppointments.Insert())
				{
					throw new MxMaAccessInsertException(m_pAppointments.GetLastEventDesc());
				}
				return;
			}
			// Otherwise a fresh row is built from the appointment's fields.
			m_pAppointments.Clear();
			_pAppt.UpdateAppointmentsTblRecord(m_pAppointments, true, null);
			// For type 101 the owner id is a fixed string and _sOwnerId goes into Text.
			if(_iType == 101)
			{
				m_pAppointments.Owner_Id = ar.coe(5983);
				m_pAppointments.Text = _sOwnerId;
			}
			else
			{
				m_pAppointments.Owner_Id = _sOwnerId;
				// The appointment's own owner, matched exactly, keeps its Rsvp; other owners get
				// Alert_Flag 2 only when updates are sent.
				if(0 == _pAppt.OwnerId.m_sValue.CompareTo(_sOwnerId))
				{
					m_pAppointments.Rsvp = _pAppt.Rsvp.m_iValue;
				}
				else if(_bSendUpdates)
				{
					m_pAppointments.Alert_Flag = 2;
				}
			}
			m_pAppointments.Owner_Type = _iType;
			m_pAppointments.Client_Id = _sClientKey;
			m_pAppointments.Contact_Number = _iContactNumber;
			m_pAppointments.Lead_Id = _sLeadKeyUUID;
			m_pAppointments.Lead_Number = _iLeadKeyNumber;
			m_pAppointments.Type = _pAppt.Type.m_iValue;
			m_pAppointments.Recurring_Id = _pAppt.RecurringId.m_iValue;
			if(!m_pAppointments.Insert())
			{
				throw new MxMaAccessInsertException(m_pAppointments.GetLastEventDesc());
			}
		}

		// Line breaks of the appointment texts: a plain new line, and one for the HTML of the e-mail.
		/// <summary>
		/// The end of an appointment that ends on a later day than it starts, as " - " and its date
		/// and time; empty for an all-day appointment or one ending on its start day.
		/// </summary>
		private string FormatEndTimeDesc(ResourceManager rm, Appointment appt)
		{
			DateTime start, end;
			// Unparsable start or end values also give an empty string. Example: a start on one
			// day and an end on the next gives " - " plus the end date and short end time.
			if (1 == appt.IsAllDay.m_iValue || !DateTime.TryParse(appt.DateTime.Value, out start) || !DateTime.TryParse(appt.EndDateTime.Value, out end) || end.Date == start.Date)
			{
				return "";
			}
			return " - " + FormatDateTimeForAppEmail(end) + " " + end.ToShortTimeString();
		}

		/// <summary>The owner line: the owner's display name, or the owner id when no user has it.</summary>
		private string FormatOwnerDesc(ResourceManager rm, Appointment appt)
		{
			string sOwner = appt.OwnerId.m_sValue;
			UserList users = new UserAccess(m_pMaHost, m_sLoginString).ReadListLight(MxSearchString.MakeKEY(User.GetUserKeyFromId(sOwner)), 1);
			if (users.Count > 0 && users[0].DisplayName.Length > 0)
			{
				sOwner = users[0].DisplayName;
			}
			// The "Owner" label is resolved through the resource manager via GetStringValue.
			return appt.GetStringValue(rm, "Owner") + ": " + sOwner;
		}

		/// <summary>The parent line: the name of the address-book entry the appointment hangs off; empty without one.</summary>
		private string FormatParentDesc(ResourceManager rm, Appointment appt)
		{
			if (string.IsNullOrEmpty(appt.ParentKey.m_sValue))
			{
				return "";
			}
			string sName = "";
			try
			{
				// An MxException during the lookup leaves the name empty; an entry that is not an
				// Individual, Contact or Company gives no name either, and an empty name gives an
				// empty line.
				AbEntryList entries = new AbEntryAccess(m_pMaHost, m_sLoginString).ReadList(MxSearchString.MakeKEY(appt.ParentKey.m_sValue), 1);
				if (entries.Count > 0)
				{
					if (entries[0] is Individual) sName = (entries[0] as Individual).FullName.m_sValue;
					else if (entries[0] is Contact) sName = (entries[0] as Contact).FullName.m_sValue;
					else if (entries[0] is Company) sName = (entries[0] as Company).FullName.m_sValue;
				}
			}
			catch (MxException)
			{
			}
			return sName.Length == 0 ? "" : appt.GetStringValue(rm, "Parent") + ": " + sName;
		}

		/// <summary>The activity id line, its value HTML-encoded with bHtml.</summary>
		private string FormatTaskId(ResourceManager rm, Appointment appt, bool bHtml)
		{
			// Example: id "X" with number 3 gives "X.3".
			string sId = appt.AppointmentId.m_sValue + "." + appt.AppointmentNumber.m_iValue;
			return appt.GetStringValue(rm, "ActivityId") + ": " + (bHtml ? WebUtility.HtmlEncode(sId) : sId);
		}

		/// <summary>The plan block: the description (or name) of the action plan the appointment belongs to; empty without a plan.</summary>
		private string FormatPlanDesc(ResourceManager rm, Appointment appt, string sUserName, string sPassword)
		{
			string sPlan = "";
			// A plan is looked up only when PlanId is non-empty and PlanNumber is non-zero; a
			// lookup MxException leaves the text empty.
			if (!string.IsNullOrEmpty(appt.PlanId.m_sValue) && 0 != appt.PlanNumber.m_iValue)
			{
				ArrayList planKeys = new ArrayList();
				planKeys.Add(ActionPlan.ComposeKey(appt.PlanId.m_sValue, appt.PlanNumber.m_iValue));
				try
				{
					ActionPlanList plans = new ActionPlanAccess(m_pMaHost, m_sLoginString).ActionPlanReadList(planKeys);
					if (plans.Count > 0)
					{
						sPlan = plans[0].Description.m_sValue.Length > 0 ? plans[0].Description.m_sValue : plans[0].Name.m_sValue;
					}
				}
				catch (MxException)
				{
				}
			}
			// The plan text goes in as the third argument with an empty fourth; FormatDetails
			// passes its text the other way round.
			return AppendNoteIfPresent(rm, appt, sPlan, "");
		}

		/// <summary>The details block: the appointment's description, then the invitees found without an e-mail address.</summary>
		private string FormatDetails(ResourceManager rm, Appointment appt, ArrayList alUsersWithNoEmail)
		{
			// Names without an e-mail address follow the description one per line, with a CRLF
			// only when something comes before them.
			StringBuilder details = new StringBuilder(GetDescription(appt.m_key.ToString()));
			foreach (object name in alUsersWithNoEmail)
			{
				if (details.Length > 0) details.Append("\r\n");
				details.Append(name);
			}
			return AppendNoteIfPresent(rm, appt, "", details.ToString());
		}

		private static void AppendNewLineString(ref StringBuilder sb)
		{
			sb.Append(Environment.NewLine);
		}

		/// <summary>
		/// Appends a literal HTML break, used once in the message just before the details block.
		/// </summary>
		private static void AppendHtmlLineBreak(ref StringBuilder sb)
		{
			sb.Append("<br/>");
		}
	}
}
