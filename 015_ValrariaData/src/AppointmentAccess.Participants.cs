using System;
using System.Resources;
using System.Runtime.InteropServices;
using System.Collections;

namespace Valraria.Data
{
	/*==========================================================================

		AppointmentAccess.cs
		
		This class implements all database functionality relating to
		reading, writing, updating, and deleting Valraria appointment activities.

	============================================================================*/
    public partial class AppointmentAccess : MxAbAccessFiscal
    {
        //---------------------------------------------------------------------
        // Methods
        //---------------------------------------------------------------------
		/// <summary>
		/// Returns the display text of the participating contacts and adds
		/// their e-mail addresses to sAddresses, deliminated by ;
		/// If nothing found, return blank string, not null
		/// </summary>
		private string GetContacts( System.Resources.ResourceManager rm, Appointment app, ref string sAddresses, bool bToForceEmailSearch, ref ArrayList alUsersWithNoE )
		{
			// Builds the "parti" label, then one line per contact as "First Last", followed by "
			// (Company" for Contact entries. Each name and its preferred-channel address go into
			// sAddresses. With no keys in m_pAbEntryKeys the result is an empty string and
			// sAddresses is left untouched.
			string sConstraints;
			string sContactName;
			string[] sKeySet;
			AbEntry abEntryFull;
			System.Text.StringBuilder strBuild = new System.Text.StringBuilder();

			if (app.m_pAbEntryKeys.Count > 0)
			{
				AbEntryAccess abEntry = new AbEntryAccess(m_pMaHost, m_sLoginString);
				strBuild.Append(app.GetStringValue(rm, "parti"));
				strBuild.Append("\r\n");
				sKeySet = new string[app.m_pAbEntryKeys.Count];

				int idx = 0;
				foreach (Object obj in app.m_pAbEntryKeys)
				{
					sKeySet[idx] = obj.ToString();
					idx++;
				}

				System.Collections.ArrayList arrFieldsToSelect = new System.Collections.ArrayList();
				// Only field 58850 is requested besides the defaults; the same number is used as
				// the FieldList key below, so both must change together.
				arrFieldsToSelect.Add(58850); //Preferred Channel

				System.Collections.IEnumerator ienum = abEntry.ReadListFull(MxSearchString.MakeLIST(sKeySet), arrFieldsToSelect, 0).GetEnumerator();
				while (ienum.MoveNext())
				{
					abEntryFull = (AbEntry)ienum.Current;
					sContactName = abEntryFull.FullName.m_sValue;
					// A "Last, First" name is turned around: "Smith, Anna" becomes "Anna Smith".
					// The code assumes the comma is followed by exactly one space, because two
					// characters are removed after it.
					if (-1 < sContactName.IndexOf(","))
					{
						string sLastName;
						sLastName = sContactName.Substring(0 , sContactName.IndexOf(","));
						sContactName = sContactName.Remove(0, sContactName.IndexOf(",") + 2);
						sContactName = sContactName + " " + sLastName;
					}

					string addr = "";
					// A contact without a preferred channel still gets added to sAddresses, but
					// with an empty address.
					if (abEntryFull.FieldList["58850"] != null)
					{
						addr = abEntryFull.FieldList["58850"].ToString();
					}

					Email.AddToEmailAddressString(ref sAddresses, sContactName, addr );

					// Append for display purposes in internal multiple address display in grid.
					// Don't externally display it - just for user to see.
					strBuild.Append(sContactName);

					// Append the Company name if present
					if ( abEntryFull.GetType().Equals(typeof(Contact)))
					{
						// Only an opening parenthesis is appended before the company name; nothing
						// in this method closes it.
						strBuild.Append(" (");
						strBuild.Append( ((Contact)abEntryFull).CompanyName.ToString() );
					}

					strBuild.Append("\r\n");

					// Append them to the users list
					if( bToForceEmailSearch && 0 == addr.Trim().Length)
						alUsersWithNoE.Add( sContactName );
				}

				// Dispose is skipped if ReadListFull or the loop throws.
				abEntry.Dispose();
			}

			sConstraints = strBuild.ToString();
			return sConstraints;
		}

		/// <summary>
		/// Returns the display text of the participating leads and adds
		/// their e-mail addresses to sAddresses, deliminated by ;
		/// If nothing found, return blank string, not null
		/// </summary>
		private string GetLeads( System.Resources.ResourceManager rm, Appointment app, ref string sAddresses, bool bToForceEmailSearch, ref ArrayList alUsersWithNoE )
		{
			// Same output shape as GetContacts, for leads. Each key is read on its own, and a key
			// that finds no lead is skipped with no line and no address.
			string sConstraints;
			string sContactName;

			System.Text.StringBuilder strBuild = new System.Text.StringBuilder();

			if (app.m_pLeadKeys.Count > 0)
			{
				LeadAccess lAccessss = new LeadAccess(m_pMaHost, m_sLoginString);
				strBuild.Append(app.GetStringValue(rm, "parti"));
				strBuild.Append("\r\n");
				string[]	sKeySet = new string[app.m_pLeadKeys.Count];
				
				int idx = 0;
				foreach (Object obj in app.m_pLeadKeys)
				{
					sKeySet[idx] = obj.ToString();
					idx++;
				}

				for( int ctLike = 0; ctLike < sKeySet.Length; ctLike++ )
				{
					string sKey = sKeySet[ctLike];
					LeadList leads = lAccessss.ReadList(MxSearchString.MakeKEY(sKey), 0);
					if (leads.Count > 0)
					{
						Lead lead = (Lead)leads[0];
						// With no first name, the display name is the last name alone, so no
						// leading space is produced.
						if (lead.FirstName.m_sValue.Length > 0)
						{
							string sLastName = lead.LastName.m_sValue;
							sContactName =  lead.FirstName.m_sValue + " " + sLastName;
						}
						else
							sContactName = lead.LastName.m_sValue;

						string sEmailAddress = lead.EmailAddress1.m_sValue;
						Email.AddToEmailAddressString( ref sAddresses, sContactName, sEmailAddress );

						// Append for display purposes.

						strBuild.Append(sContactName);
						// The company is shown only when it is non-empty, again as " (Company"
						// with no closing parenthesis.
						if (lead.Company.m_sValue.Length > 0)
						{
							strBuild.Append(" (");
							strBuild.Append(lead.Company.m_sValue);
						}
						strBuild.Append("\r\n");

						if( bToForceEmailSearch && 0 == sEmailAddress.Trim().Length )
							alUsersWithNoE.Add( sContactName );
					}
				}

				lAccessss.Dispose();
			}
			sConstraints = strBuild.ToString();
			return sConstraints;
		}

		/// <summary>
		/// One line per location under the "Locati" label. An empty list gives an empty string.
		/// </summary>
		private string GetLocations(System.Resources.ResourceManager rm, Appointment app)
		{
            System.Text.StringBuilder strBuild = new System.Text.StringBuilder();

			if (0 < app.m_pLocations.Count)
			{
				strBuild.Append(app.GetStringValue(rm, "Locati"));
				strBuild.Append("\r\n");
				for (int j = 0; j < app.m_pLocations.Count; j++)
				{
					// When an entry is not an AppMember, "as" yields null, DisplayName throws, and
					// the catch falls back to the entry's ToString().
					try 
					{
						// Since these match up to users and resources via. arrays, let us
						// double check that they are in the right order and do not throw exception.
						AppMember apm = app.m_pLocations[j] as AppMember;
						strBuild.Append(apm.DisplayName);
					}
					catch (Exception)
					{
						LocationList apmList = app.m_pLocations;
						strBuild.Append(apmList[j].ToString());
					}
					strBuild.Append("\r\n");
				}
			}

			return strBuild.ToString();
		}

		/// <summary>
		/// One line per resource under the "Resour" label. Entries are cast with "as" and are not
		/// checked for null, so a non-AppMember entry throws here.
		/// </summary>
		private string GetUsers(System.Resources.ResourceManager rm, Appointment app)
		{
			System.Text.StringBuilder strBuild = new System.Text.StringBuilder();
			int count = app.m_pResources.Count;

			if (count > 0)
			{
				strBuild.Append(app.GetStringValue(rm, "Resour"));
				strBuild.Append("\r\n");
				if (app.m_pResources.Count > 0)
				{
					for (int j = 0; j < app.m_pResources.Count; j++)
					{
						AppMember apm = app.m_pResources[j] as AppMember;
						strBuild.Append(apm.DisplayName);
						strBuild.Append("\r\n");
					}
				}
			}
			return strBuild.ToString();
		}

		/// <summary>
		/// Builds the note block (the "Notein" label plus sPlan) and the details block (the
		/// "Detail" label plus sDetails). Each block appears only when its text is non-empty. A
		/// blank line separates the two only when both are present. Neither argument may be null.
		/// </summary>
		private string AppendNoteIfPresent(System.Resources.ResourceManager rm, Appointment app, string sPlan, string sDetails )
		{
			System.Text.StringBuilder strBuild = new System.Text.StringBuilder();
			
			if( 0 < sPlan.Length )
			{
				strBuild.Append( app.GetStringValue( rm, "Notein" ) );
				strBuild.Append("\r\n");
				strBuild.Append(sPlan);
				strBuild.Append("\r\n");

				// Add an extra blank line if we have more info to display
				if( 0 < sDetails.Length && 0 < sPlan.Length )
					strBuild.Append("\r\n");
			}

			// Append other details if present
			if( 0	< sDetails.Length )
			{
				strBuild.Append( app.GetStringValue( rm, "Detail" ) );
				strBuild.Append("\r\n");
				strBuild.Append(sDetails);
				strBuild.Append("\r\n");
			}

			return strBuild.ToString();
		}

        //This is here mostly for backwards compatibility.
        //Rest Services have display names, but the browser Appointment.js object
        //is trying to access the email of the resource
        private string GetOwnerEmail(AppMemberList a_members)
        {
            // Builds a ";"-style address string of the members' owners. Any member whose user
            // lookup fails or finds no user is silently skipped, so the result can be shorter than
            // a_members.
            string sOwners = "";
            UserAccess uAccess = new UserAccess(m_pMaHost, m_sLoginString);

            for (int i = 0; i < a_members.Count; i++)
            {
                AppMember apm = a_members[i];
                try
                {
                    // Indexing [0] on an empty ReadList result throws; the catch below turns that
                    // into a skip.
                    User user = uAccess.ReadList(MxSearchString.MakeKEY(apm.Key))[0];
                    Email.AddToEmailAddressString(ref sOwners, user.DisplayName, user.Details.EmailAddress.ToString());
                }
                catch (Exception)
                { 
                }
            }

            uAccess.Dispose();
            return sOwners.ToString();
        }

		/// <summary>
		/// use when sending a reply to a task
		/// the original record is duplicated for every id not yet present.
		/// </summary>
		private void AddDuplicates(ref AppointmentNativeRecordList nativeRecordList, System.Collections.ArrayList hash, System.Collections.ArrayList hashExternal, int ownerType, AppointmentNativeRecord record)
		{
			// A record is added for each id in hashExternal whose string form is not already in
			// hash. Ids listed twice in hashExternal are added twice, because hash is not updated
			// here.
			foreach ( object id in hashExternal )
			{
				if (!hash.Contains(id.ToString()))
				{
					nativeRecordList.Add(ConvertAppointment(record, id.ToString(), ownerType));
				}
			}
		}

		/// <summary>
		/// Copies record into a new row for owner "name". Owner type 101 stores the name in Text
		/// and leaves Owner_Id empty; any other type stores the name as Owner_Id. Type 0 also
		/// forces Alert_Flag to 2.
		/// </summary>
		private AppointmentNativeRecord ConvertAppointment(AppointmentNativeRecord record, string name, int type)
		{
			AppointmentNativeRecord newRecord = new AppointmentNativeRecord();
			if (101 != type)
			{
				newRecord.Owner_Id = name;
			}
			else
			{
				newRecord.Owner_Id = "";
			}

            newRecord.App_Date = record.App_Date.ToString();
			newRecord.Lead_Date = record.Lead_Date.ToString();
			newRecord.End_Date = record.End_Date.ToString();
			newRecord.Client_Id = record.Client_Id.ToString();
            newRecord.Contact_Number = record.Contact_Number;

			if( 0 == type )
				newRecord.Alert_Flag = 2;
			else
				newRecord.Alert_Flag = record.Alert_Flag;
			
			newRecord.Priority = record.Priority.ToString();
			newRecord.Completed = record.Completed;
			newRecord.Icon_Type = record.Icon_Type;
			if (101 == type)
			{
				newRecord.Text = name;
			}
			else
			{
				newRecord.Text = record.Text.ToString();
			}
			newRecord.Private = record.Private;
			newRecord.Type = record.Type;
			// Rsvp is 1 only when the new owner is m_sCurrentUserId, which is also written as Creator_Id below.
			// For type 101, Owner_Id is empty, so Rsvp is 1 only if m_sCurrentUserId is empty as well.
			newRecord.Rsvp = (0 == m_sCurrentUserId.CompareTo(newRecord.Owner_Id)? 1 : 0 );

			newRecord.Recurring_Id = record.Recurring_Id;
			newRecord.Appt_Rec_Freq = record.Appt_Rec_Freq;
			newRecord.Appt_Num_Occur = record.Appt_Num_Occur;
			newRecord.Appt_Day_Of_Week = record.Appt_Day_Of_Week;
            newRecord.Skip_Weekend = record.Skip_Weekend;
			newRecord.Move_To_Weekday = record.Move_To_Weekday;
			newRecord.Rec_Start_Date = record.Rec_Start_Date.ToString();
			newRecord.Rec_End_Date = record.Rec_End_Date.ToString();
			newRecord.PegBoardState = record.PegBoardState;
			newRecord.Creator_Id = m_sCurrentUserId;
			DateTime dDate = DateTime.Now;
			// Create_Date is the local time of the copy, not the time of the source record.
			newRecord.Create_Date = dDate.ToString( MxDateTime.MxDateTimePattern );
			// Snooze is reset on the copy.
			newRecord.Snooze_End_Date = "";
			newRecord.Email_Date = record.Email_Date.ToString();
			newRecord.Email_Flag = record.Email_Flag;
			newRecord.Owner_Type = type;
			newRecord.Plan_Id = record.Plan_Id.ToString();
			newRecord.Plan_Number = record.Plan_Number;

			newRecord.Master_Id = record.Master_Id.ToString();
			newRecord.Master_Number = record.Master_Number;

			newRecord.Lead_Id = record.Lead_Id.ToString();
			newRecord.Lead_Number = record.Lead_Number;
			newRecord.Entity_Type = record.Entity_Type;

			newRecord.Appointment_Id = record.Appointment_Id.ToString();
			newRecord.Appointment_Number = record.Appointment_Number;
			
			return newRecord;
		}

		private void ReadAppointments(ArrayList alAppointments, bool bFirstOption, bool bSecondOption, DateTime dDate)
		{
			ReadAppointments(alAppointments, bFirstOption, bSecondOption, dDate, true, 0);
		}

		/// <summary>
		/// Adds the appointments of the day dDate to alAppointments: only the logged-in user's with
		/// bOwnOnly, completed ones left out with bDontShowCompleted.
		/// </summary>
		private void ReadAppointments(ArrayList alAppointments, bool bDontShowCompleted, bool bIncludeContactAppointments, DateTime dDate, bool bOwnOnly, int iMaxRecords)
		{
			string sStart = dDate.Date.ToString(MxDateTime.MxDateTimePattern, System.Globalization.DateTimeFormatInfo.InvariantInfo);
			string sEnd = dDate.Date.AddDays(1).AddSeconds(-1).ToString(MxDateTime.MxDateTimePattern, System.Globalization.DateTimeFormatInfo.InvariantInfo);
			string sOwnerKey = bOwnOnly ? GetLoggedInUserKey() : "";
			foreach (Appointment pAppointment in ReadListSpecial("", sOwnerKey, "", new ArrayList(), sStart, sEnd, bDontShowCompleted, bIncludeContactAppointments, iMaxRecords))
			{
				alAppointments.Add(pAppointment);
			}
		}

		/// <summary>
		/// Moves the appointment of the first attendee to the attendee given in resources
		/// and removes the appointments of the other attendees.
		/// </summary>
		private void DeleteAppointment(string key, string resources, bool bIsMasterRec, bool bSeries)
		{
			// The key holds appointment id, number and owner; resources holds the new client id
			// and contact number. An unparsable key leaves the defaults, which fail the check
			// below, so nothing is touched.
			string 	sApptId = "";
			int 	nApptNum = -1;
			string 	sOwnerId = "";
			string  tempKey = "";
			int		nContactNum = -1;
			
			try
			{
				MxKey pKey = new MxKey(key);
				sApptId = pKey.Value1;
				nApptNum = System.Int32.Parse(pKey.Value2);
				sOwnerId = pKey.Value3;
			}
			catch(Exception)
			{
				sApptId = "";
				nApptNum = -1;
				sOwnerId = "";
			}

			try
			{
                MxKey pTempKey = new MxKey(resources);
				tempKey = pTempKey.Value1;
				nContactNum = System.Int32.Parse(pTempKey.Value2);
			}
			catch (Exception)
			{
				tempKey = "";
				// An unparsable resources string gives an empty client id with number 0, and
				// matching rows are still updated to these values.
				nContactNum = 0;
			}

			if (0 < sApptId.Length && 
				-1 < nApptNum && 
				0 < sOwnerId.Length )
			{
				// Only look for the requested owner
				m_pAppointments.Clear();
				m_pAppointments.Appointment_Id = sApptId;
				
				// For a master record all owners are matched, not only sOwnerId.
				if (!bIsMasterRec)
				{
					m_pAppointments.Owner_Id = sOwnerId;
				}

				// For a series only get the events that are not completed and not yet past
				if ( !bSeries )
				{
					m_pAppointments.Appointment_Number = nApptNum;
				}
				else
				{
					// For a series the filter is: not completed, this appointment number, and
					// App_Date from now on, so past occurrences are kept.
					m_pAppointments.SubFilterStart(false, false);
					m_pAppointments.Completed = 0;
					m_pAppointments.Appointment_Number = nApptNum;
					DateTime dDate = DateTime.Now;
					m_pAppointments.SetMinValue( "App_Date", dDate.ToString( MxDateTime.MxDateTimePattern ), true);
					m_pAppointments.SubFilterEnd();
				}
				m_pAppointments.Owner_Type = 0;

				// if we are delting the primary record, copy over the key
				bool	bFirst = false;
				string  sContactId = "";
				int		nContactNumber = 0;

				if ( m_pAppointments.Select(0) )
				{
					do 
					{
						// for a series only the recurring appointments are handled
						if (!bSeries || 0 != m_pAppointments.Recurring_Id)
						{
							// The first qualifying row fixes which client and contact are
							// "primary". Rows sharing that client and contact are moved to the new
							// attendee; every other attendee's row is deleted. The result
							// therefore depends on the select order.
							if (!bFirst )
							{
								sContactId = m_pAppointments.Client_Id;
								nContactNumber = m_pAppointments.Contact_Number;
								bFirst = true;
							}

							if( 0 == m_pAppointments.Client_Id.CompareTo(sContactId) && 
								m_pAppointments.Contact_Number == nContactNumber )
							{
								m_pAppointments.Client_Id = tempKey;
								m_pAppointments.Contact_Number = nContactNum;
								m_pAppointments.Update();
							}
							else
							{
								m_pAppointments.Delete();
							}							
						}
					} while ( m_pAppointments.GetNext() );	

					m_pAppointments.EndSelect();
				}

				m_pAppointments.Clear();
			}
		}

        /// <summary>
        /// Reads every matching row into memory first, ends the select, and only then inserts
        /// through the same m_pAppointments object. The order matters because UpdateAppointment clears and
        /// reuses m_pAppointments.
        /// </summary>
        private void RemoveAppointments(string sKey, ArrayList resources, bool bIsMasterRec, bool bSeries)
		{
			string			sApptId = "";
			int 			nApptNum = -1;
			string 			sOwnerId = "";
		
			try
			{
				MxKey pKey  = new MxKey(sKey);
				sApptId		= pKey.Value1;
				nApptNum	= System.Int32.Parse(pKey.Value2);
				sOwnerId	= pKey.Value3;

			}
			catch (Exception)
			{
				sApptId = "";
				nApptNum = -1;
				sOwnerId = "";
			}

			if(	0 < sApptId.Length && 
				-1 < nApptNum && 
				0 < sOwnerId.Length )
			{
				// Only look for the requested owner
				m_pAppointments.Clear();
				m_pAppointments.Appointment_Id = sApptId;
					
				if (!bIsMasterRec)
				{
					m_pAppointments.Owner_Id = sOwnerId;
				}

				// Unlike DeleteAppointment, a series here has no date or completed filter, so all
				// numbers of the appointment are read.
				if ( !bSeries )
				{
					m_pAppointments.Appointment_Number = nApptNum;
				}
				m_pAppointments.Owner_Type = 0;

				AppointmentNativeRecordList alist = new AppointmentNativeRecordList();
				if ( m_pAppointments.Select(0) )
				{
					do 
					{
						ConvertAppointments( alist, m_pAppointments );
					} 
					while( m_pAppointments.GetNext() );	
					m_pAppointments.EndSelect();
				}

				m_pAppointments.Clear();

				UpdateAppointment(m_pAppointments, alist, resources);
			}
		}

		/// <summary>
		/// Snapshot of the current row of the table cursor. Reading it after the cursor moves would
		/// give another row.
		/// </summary>
		private AppointmentNativeRecord AddAppToNativeRecord( BridaTix.IAppointmentsTbl m_pAppRead )
		{
			AppointmentNativeRecord record = new AppointmentNativeRecord();

			record.Appointment_Id=m_pAppRead.Appointment_Id;
			record.Appointment_Number=m_pAppRead.Appointment_Number;
			record.Client_Id=m_pAppRead.Client_Id;
			record.Contact_Number=m_pAppRead.Contact_Number;
			record.Owner_Id=m_pAppRead.Owner_Id;
			record.App_Date=m_pAppRead.App_Date;
			record.Lead_Date=m_pAppRead.Lead_Date;
			record.End_Date=m_pAppRead.End_Date;
			record.Alert_Flag=m_pAppRead.Alert_Flag;
			record.Priority=m_pAppRead.Priority;
			record.Completed=m_pAppRead.Completed;
			record.Icon_Type=m_pAppRead.Icon_Type;
			record.Text=m_pAppRead.Text;
			record.Private=m_pAppRead.Private;
			record.Type=m_pAppRead.Type;
			record.Rsvp=m_pAppRead.Rsvp;
			record.Recurring_Id=m_pAppRead.Recurring_Id;
			record.Appt_Rec_Freq=m_pAppRead.Appt_Rec_Freq;
			record.Appt_Num_Occur=m_pAppRead.Appt_Num_Occur;
			record.Appt_Day_Of_Week=m_pAppRead.Appt_Day_Of_Week;
            record.Skip_Weekend=m_pAppRead.Skip_Weekend;
			record.Move_To_Weekday=m_pAppRead.Move_To_Weekday;
			record.Rec_Start_Date=m_pAppRead.Rec_Start_Date;
			record.Rec_End_Date=m_pAppRead.Rec_End_Date;
			record.PegBoardState=m_pAppRead.PegBoardState;
			record.Creator_Id=m_pAppRead.Creator_Id;
			record.Create_Date=m_pAppRead.Create_Date;
			record.Snooze_End_Date=m_pAppRead.Snooze_End_Date;
			record.Email_Date=m_pAppRead.Email_Date;
			record.Email_Flag=m_pAppRead.Email_Flag;
			record.Owner_Type=m_pAppRead.Owner_Type;
			record.Plan_Id=m_pAppRead.Plan_Id;
			record.Plan_Number=m_pAppRead.Plan_Number;
			record.Master_Id=m_pAppRead.Master_Id;
			record.Master_Number=m_pAppRead.Master_Number;
			record.Entity_Type=m_pAppRead.Entity_Type;
			record.Lead_Id=m_pAppRead.Lead_Id;
			record.Lead_Number=m_pAppRead.Lead_Number;
			record.Record_Id=m_pAppRead.Record_Id;

			return record;
		}

        private void ConvertAppointments(AppointmentNativeRecordList alist, BridaTix.IAppointmentsTbl pAppointments)
        {
            alist.Add(AddAppToNativeRecord(pAppointments));
        }

		private void UpdateAppointment(BridaTix.IAppointmentsTbl app, AppointmentNativeRecordList nativeRecordList, ArrayList resources)
		{
			int nType = 0;
			bool bNewType = false;

			// Appointments shared by several attendees are grouped by a common type
			if ( 0 < resources.Count || 1 < nativeRecordList.Count )
			{
				if ( 0 < nativeRecordList.Count )
				{
					nType = (nativeRecordList[0] as AppointmentNativeRecord).Type;
				}

				if ( 0 == nType )
				{
					bNewType = true;
					// Only when a new type is drawn are already-present attendee rows updated with
					// it, below.
					nType = MxObject.GetRandomNumber(1, int.MaxValue);
				}
			}

			// Find out whether master & single appointments are mixed in the Native Appointment Record.
			bool bHasMasters = false;
			bool bHasSingles = false;
			foreach( AppointmentNativeRecord nativeRecord in nativeRecordList )
			{
				if ( nativeRecord.Recurring_Id > 0)
				{
					bHasMasters = true;
				}
				if ( 0 == nativeRecord.Recurring_Id )
				{
					bHasSingles = true;
				}
			}
			// Despite its name, this is true only when both masters and singles exist; then the
			// singles are skipped.
			bool bMastersOnly = bHasMasters && bHasSingles;

			foreach ( object res in resources )
			{
				MxKey key	= new MxKey( res.ToString() );
				string id	= key.Value1;
				// Parse throws on a non-numeric second key part; this exception is not caught
				// here.
				int apptNum	= System.Int32.Parse( key.Value2 );
				if ( 0 < id.Length )
				{
					foreach( AppointmentNativeRecord nativeRecord in nativeRecordList )
					{
						// Skip the single appointments when masters are present too
						if ( bMastersOnly && 0 == nativeRecord.Recurring_Id )
						{
							continue;
						}

						// For each record, a resource that already matches that record's client
						// and contact only gets the type; for every other record the resource gets
						// a new row. With several records, a resource can therefore receive
						// several rows.
						if ( 0 == nativeRecord.Client_Id.CompareTo( id ) &&
							nativeRecord.Contact_Number == apptNum )
						{
							// Already there, only give it the common type
							if ( bNewType )
							{
								app.Clear();
								app.Appointment_Id = nativeRecord.Appointment_Id;
								app.Appointment_Number = nativeRecord.Appointment_Number;
								app.Owner_Id = nativeRecord.Owner_Id;
								if ( app.Select(1) )
								{
									app.Type = nType;
									app.Update();
									app.EndSelect();
								}
								app.Clear();
							}
						}
						else
						{
							app.Clear();
							app.Client_Id = id;
							app.Contact_Number = apptNum;
							app.Owner_Id = nativeRecord.Owner_Id;
							app.App_Date = nativeRecord.App_Date;
							app.Lead_Date = nativeRecord.Lead_Date;
							app.End_Date = nativeRecord.End_Date;
							app.Alert_Flag = nativeRecord.Alert_Flag;
							app.Priority = nativeRecord.Priority;
							app.Completed = nativeRecord.Completed;
							app.Icon_Type = nativeRecord.Icon_Type;
							app.Text = nativeRecord.Text;
							app.Private = nativeRecord.Private;
							app.Type = nType;
							app.Rsvp = nativeRecord.Rsvp;
							app.Recurring_Id = nativeRecord.Recurring_Id;
							app.Appt_Rec_Freq = nativeRecord.Appt_Rec_Freq;
							app.Appt_Num_Occur = nativeRecord.Appt_Num_Occur;
							app.Appt_Day_Of_Week = nativeRecord.Appt_Day_Of_Week;
                            app.Skip_Weekend = nativeRecord.Skip_Weekend;
							app.Move_To_Weekday = nativeRecord.Move_To_Weekday;
							app.Rec_Start_Date = nativeRecord.Rec_Start_Date;
							app.Rec_End_Date = nativeRecord.Rec_End_Date;
							app.PegBoardState = nativeRecord.PegBoardState;
							app.Creator_Id = nativeRecord.Creator_Id;
							app.Create_Date = nativeRecord.Create_Date;
							app.Snooze_End_Date = nativeRecord.Snooze_End_Date;
							app.Email_Date = nativeRecord.Email_Date;
							app.Email_Flag = nativeRecord.Email_Flag;
							app.Owner_Type = nativeRecord.Owner_Type;

							app.Plan_Id = nativeRecord.Plan_Id;
							app.Plan_Number = nativeRecord.Plan_Number;

							app.Master_Id = nativeRecord.Master_Id;
							app.Master_Number = nativeRecord.Master_Number;

							app.Entity_Type = nativeRecord.Entity_Type;
							// Lead_Id and Lead_Number are taken from the record's own lead fields.
							app.Lead_Id = nativeRecord.Lead_Id;
							app.Lead_Number = nativeRecord.Lead_Number;

							app.Appointment_Id = nativeRecord.Appointment_Id;
							app.Appointment_Number = nativeRecord.Appointment_Number;
							app.Insert();
						}
					}
				}
			}
		}

        /// <summary>
        /// Insert the users into the ResourceList class
        /// </summary>
		private void	AddUsers()
		{
			// The lists are loaded once; if either m_pResourceMembers or m_pUserMembers is empty, both are cleared and
			// reloaded from sz.
			if( 0 == m_pResourceMembers.Count || 0 == m_pUserMembers.Count )
			{
				try
				{
					AppMember appmember = null;
					m_pResourceMembers.Clear();
					m_pUserMembers.Clear();
					m_pResources.Clear();
                    if ( m_pResources.Select( 0 ) )
					{
						do
						{
							switch( m_pResources.Record_Type )
							{
								// Record type 2 goes to the user members and type 3 to the resource members; all other types
								// are ignored. Ids are upper-cased, while the key keeps the
								// original case.
								case 2: //user
								{
                                    appmember = new AppMember();
                                    appmember.Id = m_pResources.Resource_Id.ToUpper();
                                    appmember.ComposeKey("user", m_pResources.Resource_Id );
                                    appmember.InternalDisplayName = m_pResources.Name;
                                    AddExtraUserInfo(appmember, m_pResources.Resource_Id);
									m_pUserMembers.Add( appmember );
									break;
								}
								case 3:	// resource
								{
									appmember = new AppMember();
                                    appmember.Id = m_pResources.Resource_Id.ToUpper();
                                    appmember.ComposeKey("resource", m_pResources.Resource_Id );
                                    appmember.InternalDisplayName =  m_pResources.Name;
                                    AddExtraUserInfo(appmember, m_pResources.Resource_Id);
									m_pResourceMembers.Add( appmember );
									break;
								}
								default:
								{
									break;
								}
							}
						} while ( m_pResources.GetNext() );
						
						m_pResources.EndSelect();

						// Sort everything alphabetically
						ArraySORT(m_pUserMembers);
						ArraySORT(m_pResourceMembers);
					}
					else if (2007 != m_pResources.GetLastEventCode())
					{
						// 2007 means legitimately no records
						throw new MxMaAccessReadException(m_pResources.GetLastEventDesc());
					}
				}
				catch( System.Runtime.InteropServices.COMException e )
				{
					throw new MxMaAccessComException( e.ToString() );
				}
			}
			// else users have been added, do nothing
		}

		/// <summary>
		/// Adds Human readable name values to Internal (ie MAS) users
		/// </summary>
		private void AddMasterUsers()
		{
			// Runs only while m_pLocationMembers is empty. m_pUserTable gets every m_pLocationMembers id once, and the first entry wins for
			// duplicates.
			bool bAlreadyAddedMasters = (0 < m_pLocationMembers.Count);

			if( !bAlreadyAddedMasters )
			{
				try
				{
					// Create read and write user objects
					BridaTix.IUsers users;
					AppMember appmember								= null;
					BridaTix.IResources resources				= null;
					int j											= 0;
					OptionListUser ol;
					System.Collections.IEnumerator myEnumerator;
					Hashtable hashPasswd = new Hashtable();

					// Open Master resources
					resources = m_pMaHost.CreateObject(Constants.RESOURCES_RESOURCE,m_sLoginString) as BridaTix.IResources;

					// Get the internal valraria resource list, there are passwords associated
					resources.Clear();
					// Names of record type 1 resources override the user-table display name for
					// the same user id.
					resources.Record_Type = 1;
					if (resources.Select(0))
					{
						do 
						{
							// Store in hash
							hashPasswd.Add( resources.Resource_Id, resources.Name );

						}while( resources.GetNext() );

						resources.EndSelect();
					}

					// Wrap up resource object
					resources.Clear();
					MxAccess.ReleaseComObject( resources );

					// OPTION LIST USERS
					if( null != m_pSortedUserList )
					{
						myEnumerator = m_pSortedUserList.GetEnumerator();

						while ( myEnumerator.MoveNext() )
						{
							ol = myEnumerator.Current as OptionListUser;
            
							appmember = new AppMember();
							appmember.Id = ol.sUserId;
							appmember.ComposeKey( "user", ol.sUserId );
							appmember.InternalDisplayName = ol.sDisplayName;
							AddExtraUserInfo(appmember, ol.sUserId);
							m_pLocationMembers.Add (appmember);
						}
					}
					else	// otherwise the userlist comes from the users table
					{
						// Open Users
						users = m_pMaHost.CreateObject(Constants.USERS_RESOURCE,m_sLoginString) as BridaTix.IUsers;
            
						// Clear and set up Select
						users.Clear();

						// Go through all the users and add them
						if (users.Select(0))
						{
							do
							{
								appmember = new AppMember();

								appmember.Id = users.User_Id;
								appmember.ComposeKey( "user", users.User_Id );

								if( hashPasswd != null && true == hashPasswd.Contains( users.User_Id ) )
									appmember.InternalDisplayName = hashPasswd[ users.User_Id ] as string;
								else if( 0 >= users.User_FirstName.Length && 0 >= users.User_Name.Length)
									appmember.InternalDisplayName = users.User_Id;
								else
									appmember.InternalDisplayName = users.User_FirstName + " " + users.User_Name;
                            
								AddExtraUserInfo( appmember, users.User_Id );
								m_pLocationMembers.Add (appmember); 
							}while	(users.GetNext());
                            
							users.EndSelect();

							// Sort everything alphabetically
							ArraySORT(m_pLocationMembers);
						}

						// Wrap up user object
						MxAccess.ReleaseComObject( users );
					}

					// Add Master values to hashtable for a contains check later
					while( j < m_pLocationMembers.Count )
					{
						if( !m_pUserTable.Contains( m_pLocationMembers[j].Id ) )
							m_pUserTable.Add( m_pLocationMembers[j].Id, m_pLocationMembers[j] );

						j++;
					}
				}
				catch( System.Runtime.InteropServices.COMException e )
				{
					throw new MxMaAccessComException( e.ToString() );
				}
			}
		}



		/// <summary>
		/// Reads the users default calendar from the ValraRia settings and sets the member string variable
		/// Default retrieval returns "" if no value is located
		/// </summary>
		private void GetDefaultCalendarName()
		{
			// Reads only while m_sOwnerFilter is empty. When no row exists m_sOwnerFilter stays empty, so the read is
			// tried again on the next call.
			if( 0 == m_sOwnerFilter.Length )
			{
				// Create new config object
				BridaTix.IConfig itemRead = m_pMaHost.CreateObject("Valraria.Config", m_sLoginString) as BridaTix.IConfig;
				try
				{
					// Locate calendar key name if possible
					itemRead.Clear();
					itemRead.TaskCode = m_sCurrentUserId;
					itemRead.KeyCode = MxConst.APPT_DEFAULT_CALENDAR_NAME;
					itemRead.SubKeyCode = MxConst.APPT_DATACODE;

					if (itemRead.Select(1))
					{
						m_sOwnerFilter = itemRead.CharValue;
						itemRead.EndSelect();
					}
				}
				catch( System.Runtime.InteropServices.COMException e )
				{
					throw new MxMaAccessComException( e.ToString() );
				}

				// Release is skipped when the COM call throws, because it is not in a finally
				// block.
				MxAccess.ReleaseComObject( itemRead );
			}
		}

		/// <summary>
		/// Upsert of m_sOwnerFilter for user m_sCurrentUserId. The row is not closed with EndSelect after the update, and
		/// release is skipped on a COM error.
		/// </summary>
		private void UpdateDefaultCalendarName()
		{
			BridaTix.IConfig itemUpdate = m_pMaHost.CreateObject(Constants.CONFIG_RESOURCE, m_sLoginString) as BridaTix.IConfig;
			try
			{
				itemUpdate.Clear();
				itemUpdate.TaskCode = m_sCurrentUserId;
				itemUpdate.KeyCode = MxConst.APPT_DEFAULT_CALENDAR_NAME;
				itemUpdate.SubKeyCode = MxConst.APPT_DATACODE;
				if ( itemUpdate.Select(1) )
				{
					// Already has one in database, update
					itemUpdate.CharValue = m_sOwnerFilter;
					itemUpdate.Update();
				}
				else
				{
					// New one, add it
					itemUpdate.Clear();
					itemUpdate.TaskCode = m_sCurrentUserId;
					itemUpdate.KeyCode = MxConst.APPT_DEFAULT_CALENDAR_NAME;
					itemUpdate.SubKeyCode = MxConst.APPT_DATACODE;
					itemUpdate.CharValue = m_sOwnerFilter;
					itemUpdate.Insert();
				}
			}
			catch( System.Runtime.InteropServices.COMException e )
			{
				throw new MxMaAccessComException( e.ToString() );
			}
			MxAccess.ReleaseComObject( itemUpdate );
		}

        private void AddExtraUserInfo(AppMember appmember, string Email)
        {
        }
    }
}
