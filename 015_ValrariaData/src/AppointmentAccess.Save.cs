using System.Runtime.InteropServices;
using BridaTix;
using System.Collections;
using System.Collections.Generic;
using System;
using Valraria.Services;

namespace Valraria.Data
{
	#region persistable
	public partial class AppointmentAccess : MxAbAccessFiscal
	{
		#region public methods

		/// <summary>
		/// Stores a new appointment: a fresh id when it has none, the index rows of its users,
		/// resources and location, then the schedule note (op code 0).
		/// </summary>
		public void Insert(Appointment pAppointment)
		{
			if (0 == pAppointment.AppointmentId.m_sValue.Length)
			{
				pAppointment.AppointmentId.m_sValue = CreateNewAppointmentId();
			}
			if (0 == pAppointment.OwnerId.m_sValue.Length)
			{
				pAppointment.OwnerId.m_sValue = m_sCurrentUserId;
			}
			SetOwnerAsMember(pAppointment);
			AppointmentSave(pAppointment, true, true, false, 0);
			pAppointment.ComposeKeyString();
			_GetPersonalMessage(0, pAppointment);
		}

		/// <summary>The key of the same appointment in <paramref name="sUserId"/>'s calendar: an appointment key's
		/// value is id, number and owner (Appointment.ComposeKeyString); the owner part is replaced.</summary>
		public string TranslateKeyForUser(string sKey, string sUserId)
		{
			MxKey key = new MxKey(sKey);
			key.Value = key.Value1 + MxKey.DELIM + key.Value2 + MxKey.DELIM + sUserId;
			return key.ToString();
		}

		/// <summary>Marks the appointment <paramref name="sKey"/> names complete (or not), with the other attendees'
		/// copies when <paramref name="bForAllGroup"/> is set.</summary>
		public void MarkCompleteFull(string sKey, bool bForAllGroup, bool bComplete)
		{
			AppointmentList list = ReadListSpecial(sKey, "", "", "", "", false, 0);
			if (list == null || list.Count == 0)
				throw new MxFindObjectException();
			Appointment appointment = list[0];
			appointment.Completed.m_iValue = bComplete ? 1 : 0;
			Update(appointment, bForAllGroup, false);
		}

		/// <summary>
		/// Saves a changed appointment over its stored rows, then the modification note (op code
		/// 1). With bForAllGroup or bForAllRecurring the text, priority and completion are also
		/// written to the other rows GetAppointmentKeysAffected names (other attendees' copies,
		/// other occurrences).
		/// </summary>
		public void Update(Appointment pAppointment, bool bForAllGroup, bool bForAllRecurring)
		{
			SetOwnerAsMember(pAppointment);
			AppointmentSave(pAppointment, false, true, true, 0);
			pAppointment.ComposeKeyString();
			if (bForAllGroup || bForAllRecurring)
			{
				string sOwnKey = pAppointment.m_key.ToString();
				foreach (string sKey in GetAppointmentKeysAffected(sOwnKey, bForAllGroup, bForAllRecurring))
				{
					if (IsTheSameAppointment(sKey, sOwnKey)) continue;
					m_pAppointments.Clear();
					Appointment.ApplyKeyToRecord(ref m_pAppointments, sKey);
					if (m_pAppointments.Select(0))
					{
						do
						{
							m_pAppointments.Text = pAppointment.Text.m_sValue;
							m_pAppointments.Priority = pAppointment.Priority.m_sValue;
							m_pAppointments.Completed = pAppointment.Completed.m_iValue;
							if (!m_pAppointments.Update())
							{
								throw new MxMaAccessUpdateException(m_pAppointments.GetLastEventDesc());
							}
						} while (m_pAppointments.GetNext());
						m_pAppointments.EndSelect();
					}
				}
				m_pAppointments.Clear();
			}
			_GetPersonalMessage(1, pAppointment);
		}

		/// <summary>
		/// Saves a changed appointment as Update(pAppointment, bForAllGroup, false) does. sKeyOldDC and
		/// sValueOldDC are the primary contact (entry key, name) before the change: when
		/// bPrimaryContactChanged, the old contact is no longer linked to the appointment. The note
		/// (sNote) is the caller's to store (SetDescription).
		/// </summary>
		public void Update(Appointment pAppointment, string sKeyOldDC, string sValueOldDC, string sNote, bool bForAllGroup, bool bPrimaryContactChanged)
		{
			if (bPrimaryContactChanged && !string.IsNullOrEmpty(sKeyOldDC))
			{
				pAppointment.m_pAbEntryKeys.Remove(sKeyOldDC);
			}
			Update(pAppointment, bForAllGroup, false);
		}

		/// <summary>
		/// Removes the index rows of the appointment the key names (and, with bForAllGroup or
		/// bForAllRecurring, of the rows GetAppointmentKeysAffected adds); an appointment left with
		/// no row loses its notes and user-defined field values too.
		/// </summary>
		public void Delete(string sAppointmentKey, bool bForAllGroup, bool bForAllRecurring)
		{
			ArrayList keys = GetAppointmentKeysAffected(sAppointmentKey, bForAllGroup, bForAllRecurring);
			if (0 == keys.Count)
			{
				keys.Add(sAppointmentKey);
			}
			foreach (string sKey in keys)
			{
				MxKey key = new MxKey(sKey);
				string sId = key.Value1;
				int iNumber = int.Parse(key.Value2);
				m_pAppointments.Clear();
				m_pAppointments.Appointment_Id = sId;
				m_pAppointments.Appointment_Number = iNumber;
				m_pAppointments.Owner_Id = key.Value3;
				if (m_pAppointments.Select(0))
				{
					do
					{
						m_pAppointments.Delete();
					} while (m_pAppointments.GetNext());
					m_pAppointments.EndSelect();
				}
				m_pAppointments.Clear();
				m_pAppointments.Appointment_Id = sId;
				m_pAppointments.Appointment_Number = iNumber;
				bool bRowsLeft = m_pAppointments.Select(1);
				if (bRowsLeft)
				{
					m_pAppointments.EndSelect();
				}
				else
				{
					DeleteNotesAndUDFValues(sId, iNumber);
				}
			}
			m_pAppointments.Clear();
		}

		/// <summary>Sets the e-mail address of each member that is a user to the address stored for that user.</summary>
		public void PopulateUserEmailAddresses(AppMemberList pUsers)
		{
			Hashtable addresses = new Hashtable();
			foreach (User user in new UserAccess(m_pMaHost, m_sLoginString).ReadList("", 0))
			{
				addresses[user.Key.ToUpper()] = user.Details.EmailAddress.m_sValue;
				addresses[user.UserId.m_sValue.ToUpper()] = user.Details.EmailAddress.m_sValue;
			}
			foreach (AppMember member in pUsers)
			{
				string sAddress = (addresses[(member.Key ?? "").ToUpper()] ?? addresses[(member.Id ?? "").ToUpper()]) as string;
				if (null != sAddress)
				{
					member.EmailAddress = sAddress;
				}
			}
		}

		#endregion

		#region private methods

		//Save the Appointment to the database, both appointments and appointments_idx tables are maintained
		private void AppointmentSave(Appointment pAppointment, bool bForceNew, bool bFirstIteration, bool bKeepPrivacyDetails, int iKeepTimeZone)
		{
			//if the appointment needs to be saved as a brand new appointment or
			//the date has changed then a re-save of the existing appointment detaled
			AppointmentNativeRecord pDbAppointment = UpdateAppointmentNativeRecordTable(pAppointment);
			// With no users left the appointment keeps no index rows, so only its notes and custom
			// field values are removed and nothing is written.
			if (pAppointment.m_pUsers.Count == 0)
			{
				DeleteNotesAndUDFValues(pAppointment.AppointmentId.m_sValue, pAppointment.AppointmentNumber.m_iValue);
				return;
			}

			// A single user means the appointment is saved as new, which turns off keeping
			// existing details and changes which early return applies below.
			if (pAppointment.m_pUsers.Count == 1)
			{
				bForceNew = true;
			}

			bool bAppDateChanged = false;

			if (null != pDbAppointment)
			{
				// bAppDateChanged stays false when no stored record is found, so an unsaved
				// appointment never takes the split path.
				pAppointment.CheckDateChanged(pDbAppointment.App_Date, pAppointment.DateTime.Value, ref bAppDateChanged);
			}

			//all details to be saved for a new appointment or when the date is unchanged
			if (bForceNew || !bAppDateChanged)
			{
				MaybeAddLeadandorEntityRelations(pAppointment);

				// Existing details are kept only on a re-save, never when the appointment is
				// forced new.
				bool bKeepDetails = !bForceNew;
				AppointmentNativeRecordList appMemberDecoder = RemoveAndMaybeAddAppointmentNativeRecord(pAppointment, bKeepDetails, pDbAppointment, bAppDateChanged, iKeepTimeZone);
				string sEntryNumber = "";
				int iEntryNumber = 0;
				// Only the first linked contact and the first lead are used; resources and the
				// location get index rows carrying just these keys.
				System.Collections.IEnumerator keys = pAppointment.m_pAbEntryKeys.GetEnumerator();
				if (keys.MoveNext())
				{
					MxKey key = new MxKey(keys.Current.ToString());
					sEntryNumber = key.Value1;
					// int.Parse throws when the second part of the key is not a number.
					iEntryNumber = int.Parse(key.Value2);
				}
				string sLeadId = "";
				int iLeadCn = 0;
				System.Collections.IEnumerator keysLead = pAppointment.m_pLeadKeys.GetEnumerator();
				if (keysLead.MoveNext())
				{
					MxKey key = new MxKey(keysLead.Current.ToString());
					sLeadId = key.Value1;
					iLeadCn = int.Parse(key.Value2);
				}

				// Users get one index row per linked contact, otherwise one per lead, otherwise a
				// single row with empty link keys; contacts win when both exist.
				for (int i = 0; i < pAppointment.m_pUsers.Count; i++)
				{
					//one index entry per user for each AB Entry of this appointment
					if (pAppointment.m_pAbEntryKeys.Count > 0)
					{
						System.Collections.IEnumerator appMembKeyEnum = pAppointment.m_pAbEntryKeys.GetEnumerator();
						if (appMembKeyEnum.MoveNext())
						{
							do
							{
								MxKey appMemberAbKey = new MxKey(appMembKeyEnum.Current.ToString());
								AddAppointmentOwner(pAppointment, appMemberDecoder, pAppointment.m_pUsers[i].m_key.Value, 0, appMemberAbKey.Value1, int.Parse(appMemberAbKey.Value2), "", 0, bKeepPrivacyDetails);
							}
							while (appMembKeyEnum.MoveNext());
						}
					}
					//otherwise one index entry per user for each Lead of this appointment
					else if (pAppointment.m_pLeadKeys.Count > 0)
					{
						System.Collections.IEnumerator appMembKeyEnum = pAppointment.m_pLeadKeys.GetEnumerator();
						if (appMembKeyEnum.MoveNext())
						{

							do
							{
								MxKey appMemberAbKey = new MxKey(appMembKeyEnum.Current.ToString());
								AddAppointmentOwner(pAppointment, appMemberDecoder, pAppointment.m_pUsers[i].m_key.Value, 0, "", 0, appMemberAbKey.Value1, int.Parse(appMemberAbKey.Value2), bKeepPrivacyDetails);
							}
							while (appMembKeyEnum.MoveNext());
						}
					}
					else
					{
						string sEmpty = "";
						AddAppointmentOwner(pAppointment, appMemberDecoder, pAppointment.m_pUsers[i].m_key.Value, 0, sEmpty, 0, sEmpty, 0, bKeepPrivacyDetails);
					}
				}

				for (int i = 0; i < pAppointment.m_pResources.Count; i++)
				{
					// Member type 2 marks a resource row.
					AddAppointmentOwner(pAppointment, appMemberDecoder, pAppointment.m_pResources[i].m_key.Value, 2, sEntryNumber, iEntryNumber, sLeadId, iLeadCn, false);
				}

				if (pAppointment.m_pLocations.Count > 0)
				{
					// A location stored as an AppMember is indexed by its key as type 1; any other
					// entry is indexed by its text as type 101.
					AppMember pTmpLocation = pAppointment.m_pLocations[0] as AppMember;
					if (pTmpLocation != null)
					{
						AddAppointmentOwner(pAppointment, appMemberDecoder, pTmpLocation.m_key.Value, 1, sEntryNumber, iEntryNumber, sLeadId, iLeadCn, false);
					}
					else
					{
						AddAppointmentOwner(pAppointment, appMemberDecoder, pAppointment.m_pLocations[0].ToString(), 101, sEntryNumber, iEntryNumber, sLeadId, iLeadCn, false);
					}
				}

				// A forced-new save stops here unless this is the first pass of a recurring
				// appointment, which still runs the date-change split below.
				if (bForceNew && (!bFirstIteration || pAppointment.RecurringId.m_iValue == 0))
				{
					return;
				}
			}

			//if the date is changed then create an additional appointment
			if ((pDbAppointment != null) && bAppDateChanged)
			{
				// Record id 0 and a fresh appointment id make the recursive save write a separate
				// record instead of overwriting the stored one.
				pAppointment.RecordId.m_iValue = 0;

				string sNewAppId = CreateNewAppointmentId(); // CreateAppId
				pAppointment.AppointmentId.m_sValue = sNewAppId;
				pAppointment.Type.m_iValue = 0;
				pAppointment.RecurringId.m_iValue = 0;

				AppMemberList oldUsersList = new AppMemberList();
				AppMemberList oldResourceList = pAppointment.m_pResources;
				LocationList oldLocationList = pAppointment.m_pLocations;
				if (bForceNew)
				{
					//if this is a new appointment, keep the logged in user as the owner
					oldUsersList = pAppointment.m_pUsers;
				}
				else
				{
					//if the date is changed for an existing appointment, move the logged in user to new object
					for (int i = 0; i < pAppointment.m_pUsers.Count; i++)
					{
						string sUserKey = pAppointment.m_pUsers[i].m_key.ToString();
						// Users other than the logged-in user move to oldUsersList; removing at i
						// shifts the list, so i is stepped back to avoid skipping the next user.
						if (0 != sUserKey.CompareTo(GetLoggedInUserKey()))
						{
							oldUsersList.Add(pAppointment.m_pUsers[i]);
							pAppointment.m_pUsers.RemoveAt(i);
							i--;
						}
					}
					//let the new appointment object own the attendees
					pAppointment.m_pResources = new AppMemberList();
					pAppointment.m_pLocations = new LocationList();
				}

				// The recursive call passes bFirstIteration false and type 0, so it returns at the
				// early exit and never splits a second time.
				AppointmentSave(pAppointment, true, false, false, 0);	//create a new appointment, don't re-save second time

				// Notes and custom field values must be copied only after the new appointment has
				// its id and number.
				AppointmentUpdateNativeLinks(pDbAppointment.Appointment_Id, pDbAppointment.Appointment_Number, pAppointment.AppointmentId.m_sValue, pAppointment.AppointmentNumber.m_iValue);

				MxKey key = new MxKey();
				key.ObjectName = Constants.ktypeAppointment;
				key.Value = pAppointment.AppointmentId.m_sValue + "." + pAppointment.AppointmentNumber.m_iValue + "." + pAppointment.OwnerId.m_sValue;
				if (!m_pCache.ContainsKey(key.ToString()))
				{
					m_pCache.Add(key.ToString(), key.ToString());
				}
				string sDescription = GetDescription(pDbAppointment.ComposeKey());
				SetDescription(key.ToString(), sDescription, false);
				

				//revert the object
				pAppointment.m_pUsers = oldUsersList;
				pAppointment.m_pResources = oldResourceList;
				pAppointment.m_pLocations = oldLocationList;
				// The object's id, record and member lists are restored so the caller keeps
				// working with the original stored appointment.
				pAppointment.RecordId.m_iValue = pDbAppointment.Record_Id;
				pAppointment.AppointmentId.m_sValue = pDbAppointment.Appointment_Id;
				pAppointment.Type.m_iValue = pDbAppointment.Type;

				m_pAppointments.Clear();
				//		if we are converting a recurring instance to a single instance 
				//			then the recurring instance should be removed from the idx but
				//			master should be kept
				//		converting a master to single instance should include the master in the typ=0 break (all should be converted)
				m_pAppointments.Type = pDbAppointment.Type;
				// The owner filter is only applied for re-saves or single appointments, so a
				// forced-new recurring master removes index rows for all owners.
				if (!bForceNew || pDbAppointment.Type == 0)
				{
					m_pAppointments.Owner_Id = pAppointment.OwnerId.m_sValue;
					m_pAppointments.Owner_Type = 0;
				}

				m_pAppointments.Appointment_Id = pDbAppointment.Appointment_Id;
				m_pAppointments.Appointment_Number = pDbAppointment.Appointment_Number;
				// Deletes every index row of the original appointment that matches the filter; the
				// filter fields are cleared first so old values from earlier calls cannot narrow
				// the selection.
				if (m_pAppointments.Select(0))
				{
					do
					{
						m_pAppointments.Delete();
					} while (m_pAppointments.GetNext());

					m_pAppointments.EndSelect();
				}
			}
		}

		//Generate a new appointment Id for the appointment
		private string CreateNewAppointmentId()
		{
			return m_pAppointments.CreateAppId();
		}
		
		/// <summary>
		/// sClientId and iContactNum are the appointment id and number, because notes and custom
		/// field values are keyed by them.
		/// </summary>
		void DeleteNotesAndUDFValues(string sClientId, int iContactNum)
		{
			INotes pAppNotes = m_pMaHost.CreateObject(Constants.ktypeNotes, m_sLoginString) as BridaTix.INotes;
			BridaTix.IUDFValuesTbl pAppUdfValues = m_pMaHost.CreateObject(Constants.ktypeUDFValues, m_sLoginString) as BridaTix.IUDFValuesTbl;
			try
			{
				pAppNotes.Clear();
				pAppUdfValues.Clear();

				pAppNotes.Client_Id = sClientId;
				pAppNotes.Contact_Number = iContactNum;

				pAppUdfValues.Client_Id = sClientId;
				pAppUdfValues.Contact_Number = iContactNum;

				//delete all the notes
				if (pAppNotes.Select(0))
				{
					do
					{
						pAppNotes.Delete();
					} while (pAppNotes.GetNext());

					pAppNotes.EndSelect();
				}

				//delete all the udf values
				if (pAppUdfValues.Select(0))
				{
					do
					{
						pAppUdfValues.Delete();
					} while (pAppUdfValues.GetNext());

					pAppUdfValues.EndSelect();
				}
				
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				// COM failures are rethrown as MxMaAccessComException; the finally block still
				// releases both interface objects.
				throw new MxMaAccessComException(e.ToString());
			}
			finally
			{
				MxAccess.ReleaseComObject(pAppNotes);
				MxAccess.ReleaseComObject(pAppUdfValues);
			}
		}

		void AppointmentUpdateNativeLinks(string orgAppointmentId, int orgAppointmentNum, string newAppointmentId, int newAppointmentNum) 
		{
			INotes notesConnection = m_pMaHost.CreateObject(Constants.ktypeNotes, m_sLoginString) as INotes;
			IUDFValuesTbl udfValuesConnection = m_pMaHost.CreateObject(Constants.ktypeUDFValues, m_sLoginString) as IUDFValuesTbl;

			try
			{
				notesConnection.Clear();

				notesConnection.Client_Id = orgAppointmentId; 
				notesConnection.Contact_Number = orgAppointmentNum; 

				if (notesConnection.Select(0)) 
				{
					do 
					{
						// Each matching note is inserted again under the new id. Machine id and
						// sequence set to 0 let the insert assign fresh values, and the original
						// note stays in place.
						notesConnection.Client_Id = newAppointmentId; 
						notesConnection.Contact_Number = newAppointmentNum;
						
						notesConnection.Data_Machine_Id = 0;
						notesConnection.Sequence_Number = 0;

						notesConnection.Insert();
					} while (notesConnection.GetNext());

					notesConnection.EndSelect();
				}
				//Update UDF Values
				udfValuesConnection.Clear();
				// Custom field values are selected by the original appointment id and inserted
				// again under the new key.
				udfValuesConnection.Client_Id = orgAppointmentId;
				udfValuesConnection.Contact_Number = orgAppointmentNum;
				if (udfValuesConnection.Select(0))
				{
					do
					{
						udfValuesConnection.Client_Id = newAppointmentId;
						udfValuesConnection.Contact_Number = newAppointmentNum;
						udfValuesConnection.Insert();
					} while (udfValuesConnection.GetNext());
					udfValuesConnection.EndSelect();
				}
			}
			catch(System.Runtime.InteropServices.COMException e)
			{
				throw new MxMaAccessComException(e.ToString());
			}      
			finally
			{
				MxAccess.ReleaseComObject(notesConnection);
				MxAccess.ReleaseComObject(udfValuesConnection);
			}
		}


		#endregion private methods
		#region protected methods, properties and member variables

		/// <summary>
		/// Disposes the object.
		/// </summary>
		/// <param name="disposing"></param>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]

		override protected void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// Pending changes are flushed before the base release; base.Dispose runs even
					// if UpdateDefaultCalendarName throws.
					UpdateDefaultCalendarName();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		#endregion protected methods, properties and member variables
	}
	#endregion persistable

}
