/*
 * Turns appointment rows and in-memory Appointment objects into lookup keys, display labels, memo
 * text and HTML fragments for appointment change e-mails. UpdateABEntryKeys and the memo methods
 * read the shared m_pAppointments record. GetDescription and SetDescription clear that record both
 * before and after use. SetColorTable copies colour and legend settings from the m_sOwnerFilter
 * string onto member objects. The Verify* methods each return a piece of marked-up text (with "<br
 * />" and "<b>" tags) describing times, recurrence, text, priority, resources or invitees.
 * VerifyNewUsersEx also adds addresses to a caller's recipient string and collects the names that
 * have no address.
 */
using System;
using System.Collections;
using System.Net;
using System.Text;

using Valraria.SharedUtilities;
using BridaTix;

namespace Valraria.Data
{
	public partial class AppointmentAccess : Valraria.Data.MxAbAccessFiscal
	{
		/// <summary>
		/// Works from the row currently loaded in m_pAppointments, so the caller must have selected
		/// it first; keys are only gathered when Owner_Type is 0. Each new entry key is added
		/// together with its label, so m_pAbEntryKeys and m_pAbEntryNames stay index-aligned.
		/// </summary>
		private void UpdateABEntryKeys(Appointment pAppt)
		{
			int nLen = m_pAppointments.Client_Id.Length;
			if (0 < nLen && 0 == m_pAppointments.Owner_Type)
			{
				using (MxKey keyAB = new MxKey())
				{
					// Record_Type picks the object name: "AC" gives ContactMechanism, "AS" gives
					// StaffMechanism, and "SC" or "SS" gives ChannelMechanism. Any other value,
					// including an empty one, falls through to OrganizationMechanism.
					if (0 == m_pAppointments.Record_Type.CompareTo("AC"))
					{
						keyAB.ObjectName = "ContactMechanism";
					}
					else if (0 == m_pAppointments.Record_Type.CompareTo("AS"))
					{
						keyAB.ObjectName = "StaffMechanism";
					}
					else if (0 == m_pAppointments.Record_Type.CompareTo("SC") || 0 == m_pAppointments.Record_Type.CompareTo("SS"))
					{
						keyAB.ObjectName = "ChannelMechanism";
					}
					else
					{
						keyAB.ObjectName = "OrganizationMechanism";
					}
					// The value joins the id and number with a caret, e.g. Client_Id "C17" and
					// Contact_Number 3 give "C17^3".
					keyAB.Value = m_pAppointments.Client_Id + "^" + Convert.ToString(m_pAppointments.Contact_Number);
					string sKey = keyAB.ToString();
					// A key already present adds neither the key nor a second label, which keeps
					// the two lists in step.
					if (!pAppt.m_pAbEntryKeys.Contains(sKey))
					{
						pAppt.m_pAbEntryKeys.Add(sKey);
						// The label is "Name, First_Name", e.g. "Smith, Ann"; with an empty first
						// name it is just "Smith".
						string sLabel = m_pAppointments.Name;
						if (0 < m_pAppointments.First_Name.Length)
						{
							sLabel += ", " + m_pAppointments.First_Name;
						}
						pAppt.m_pAbEntryNames.Add(sLabel);
					}
				}	// using (MxKey... 
			}
			// Lead keys are collected independently of the entry key above, so one row can add to
			// both lists.
			if (0 < m_pAppointments.Lead_Id.Length && 0 == m_pAppointments.Owner_Type)
			{
				using (MxKey keyLead = new MxKey())
				{
					keyLead.ObjectName = "ApLeadJoin";
					keyLead.Value = m_pAppointments.Lead_Id + "^" + Convert.ToString(m_pAppointments.Lead_Number);
					string sKey = keyLead.ToString();
					if (!pAppt.m_pLeadKeys.Contains(sKey))
					{
						pAppt.m_pLeadKeys.Add(sKey);
					}
				}
			}
		}
		/// <summary>
		/// indx is a running best rank carried across calls: 4 for the creator, 3 for an invitee
		/// and 2 for an approved non-invitee. The method returns true only when the lookup earns a
		/// rank and is creator, approved invitee or approved-only. Trace from indx 0: an unapproved
		/// invitee sets indx to 3 and returns false. A later approved-only key then fails the indx
		/// below 2 test and also returns false.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		private bool IsSpecialContact(string sLookup, string sCreatorKey, Hashtable hashInvitees, Hashtable hashApproved, ref int indx)
		{
			int nPriorityToBreakOn = 4;
			if (indx > nPriorityToBreakOn)
				return false;

			// This is a personal appt.
			if (0 == sLookup.CompareTo(sCreatorKey))
			{
				indx = 4;
				return true;
			}
			// If we have already done a better match, return.
			if (indx > 3)
				return false;

			// An invitee raises indx to 3 whether or not approved; only the return value tells the
			// two apart.
			if (hashInvitees.ContainsKey(sLookup))
			{
				if (hashApproved.ContainsKey(sLookup))
				{
					indx = 3;
					return true;
				}
				else
				{
					indx = 3;
					return false;

				}
			}
			else if (indx < 2 && hashApproved.ContainsKey(sLookup))
			{
				indx = 2;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the smallest position in pBuys matched by any entry of pAcks, or -1. The start
		/// value pBuys.Count + 10 is above every valid index and so marks no match. Example: pBuys
		/// {"A","B","C"} and pAcks {"c","b"} find 2 then 1 and return 1. An empty pAcks returns -1.
		/// </summary>
		private int FindMatchingChannel(ArrayList pAcks, ArrayList pBuys)
		{
			int nBiggest = pBuys.Count + 10;
			int nRtn = nBiggest;
			foreach (string sLookup in pAcks)
			{
				int y = FindMatchingChannel(sLookup, pBuys);
				if (-1 != y)
					nRtn = (nRtn > y) ? y : nRtn;
			}		// foreach (string sLookup in pAcks)
			if (nRtn >= pBuys.Count + 10)
			{
				return -1;
			}
			return nRtn;
		}

		/// <summary>
		/// Both sides are upper-cased before comparing, so matching ignores case. The first
		/// matching position wins and no match gives -1.
		/// </summary>
		private int FindMatchingChannel(string sSearchFor, ArrayList pAuth)
		{
			int nCount = 0;
			string sUpper = sSearchFor.ToUpper();
			foreach (string s in pAuth)
			{
				string sAuthUpper = s.ToUpper();
				if (0 == sUpper.CompareTo(sAuthUpper))
				{
					return nCount;
				}
				nCount++;
			}
			return -1;
		}

		public AppMemberList GetAllLocations()
		{
			// The member list field itself is returned, so changes the caller makes to it are seen
			// by later calls.
			AddMasterUsers();
			return m_pLocationMembers;
		}

		internal Hashtable GetColorTable()
		{
			AddMasterUsers();
			return m_pUserTable;
		}

		public AppMemberList GetAllResources()
		{
			AddUsers();
			return m_pResourceMembers;
		}

		/// <summary>
		/// Returns the memo of the appointment row the key names, or "" when there is none.
		/// </summary>
		public string GetDescription(string sAppointmentKey)
		{
			// The shared record is cleared, keyed and selected; EndSelect runs only when Select
			// succeeded. A missing row or a null memo yields "".
			string sDescription = "";
			m_pAppointments.Clear();
			Appointment.ApplyKeyToRecord(ref m_pAppointments, sAppointmentKey);
			if (m_pAppointments.Select(1))
			{
				object Obj;
				if (m_pAppointments.GetDescription(out Obj) && null != Obj)
				{
					sDescription = Obj.ToString();
				}
				m_pAppointments.EndSelect();
			}
			// Clearing again leaves m_pAppointments empty for the next method that keys it.
			m_pAppointments.Clear();
			return sDescription;
		}

		/// <summary>
		/// Writes the memo of the appointment row the key names; with bAppend the text is added to
		/// the memo already there.
		/// </summary>
		public void SetDescription(string sAppointmentKey, string sDescription, bool bAppend)
		{
			// The existing memo is read before the record is cleared here, because GetDescription
			// itself resets m_pAppointments. No separator is inserted: "abc" appended with "def"
			// stores "abcdef". When no row matches, nothing is written.
			string sText = bAppend ? GetDescription(sAppointmentKey) + sDescription : sDescription;
			m_pAppointments.Clear();
			Appointment.ApplyKeyToRecord(ref m_pAppointments, sAppointmentKey);
			if (m_pAppointments.Select(1))
			{
				m_pAppointments.SetDescription(sText);
				m_pAppointments.EndSelect();
			}
			m_pAppointments.Clear();
		}

		internal void SetColorTable(AppMemberList pUsers)
		{
			GetDefaultCalendarName();

			char[] tokens = { ',', ';' };
			// m_sOwnerFilter is read as triples of user key, colour and bitmask split on ',' or
			// ';'. For example "u1,red,3;u2,blue,0" gives u1 ColorRef "red" and LegendCheck 3. A
			// trailing incomplete triple is dropped by the breaks.
			IEnumerator ie = m_sOwnerFilter.Split(tokens).GetEnumerator();
			while (ie.MoveNext())
			{
				string userKey = ie.Current.ToString();
				if (false == ie.MoveNext())
				{
					break;
				}
				string Color = ie.Current.ToString();
				if (false == ie.MoveNext())
				{
					break;
				}
				string BitMask = ie.Current.ToString();
				// A non-numeric bitmask makes Convert.ToInt32 throw after ColorRef is already set;
				// the exception is swallowed and the rest of the user scan for that triple stops.
				try
				{
					// Look for the user.
					for (int i = 0; i < pUsers.Count; i++)
					{
						AppMember pUser = pUsers[i];
						// Every user is checked, so each member with that key gets the values, not
						// just the first.
						if (0 == userKey.CompareTo(pUser.m_key.Value))
						{
							pUser.ColorRef = Color;
							int nValue;
							if (BitMask.Length > 0)
								nValue = Convert.ToInt32(BitMask);
							else
								nValue = 0;
							pUser.LegendCheck = nValue;
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Makes sure that the string we read in from a multi-line text ends in a carriage return.
		/// </summary>
		private void FormatForCarriageReturn(ref System.Text.StringBuilder pUserList)
		{
			// Trailing carriage returns are trimmed before "<br />" is added, e.g. "a\r" becomes
			// "a<br />"; a trailing "\n" is kept. The caller's builder is replaced through ref.
			string sText = pUserList.ToString();
			if (false == sText.EndsWith("<br />"))
			{
				sText = sText.TrimEnd("\r".ToCharArray()) + "<br />";
				pUserList = new StringBuilder(sText);
			}
		}
		private void FormatForCarriageReturnHTML(ref System.Text.StringBuilder pUserList)
		{
			string sText = pUserList.ToString();
			// EndsWith is case-sensitive, so text already ending in "<br />" still gets "<BR>"
			// appended.
			if (false == sText.EndsWith("<BR>"))
			{
				sText = sText.TrimEnd("\r".ToCharArray()) + "<BR>";
				pUserList = new StringBuilder(sText);
			}
		}

		// The date part of an appointment time for the change e-mail, in the object's culture; callers append the time.
		private string FormatDateTimeForAppEmail(DateTime pDate)
		{
			// "D" is the long date pattern of m_oObjectCulture.
			return pDate.ToString("D", m_oObjectCulture);
		}

		// Sorts the members alphabetically by display name.
		private static void ArraySORT(AppMemberList pMembers)
		{
			// The sorted copy is written back into the same list object, so every holder of
			// pMembers sees the new order. ArrayList.Sort is not stable, so members with equal
			// names may swap places.
			ArrayList pSorted = new ArrayList(pMembers);
			pSorted.Sort(new AppMemberNameComparer());
			pMembers.Clear();
			foreach (AppMember pMember in pSorted)
			{
				pMembers.Add(pMember);
			}
		}

		private class AppMemberNameComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				// Entries are cast to AppMember, so any other element type throws
				// InvalidCastException.
				return string.Compare(((AppMember)x).DisplayName, ((AppMember)y).DisplayName, StringComparison.CurrentCultureIgnoreCase);
			}
		}

		/// <summary>
		/// Despite the names, the pDateOrig* values come from pAppThis and the pDateStart/pDateEnd
		/// values come from pAppOrig. The latter are printed in bold as the "new" time when they
		/// differ. DateTime.MaxValue marks a time that could not be read, which turns the bold text
		/// off.
		/// </summary>
		private string VerifyDateTimesRecurring(System.Resources.ResourceManager pResource, Appointment pAppThis, Appointment pAppOrig, string sEmailList, bool bCreator)
		{
			StringBuilder pMessage = new StringBuilder();

			DateTime pDateStart = DateTime.MaxValue;
			DateTime pDateEnd = DateTime.MaxValue;
			DateTime pDateOrigStart = DateTime.MaxValue;
			DateTime pDateOrigEnd = DateTime.MaxValue;
			bool bIsAllDay = (1 == pAppThis.IsAllDay.m_iValue) ? true : false;
			bool bIsOrigAllDay = false;

			try
			{
				// The end is start plus DurationMinutes, e.g. 09:00 plus 90 gives 10:30. A parse
				// failure leaves both values at MaxValue and skips the hour shift.
				pDateOrigStart = DateTime.Parse(pAppThis.DateTime.Value);
				MxInteger duration = pAppThis.DurationMinutes;
				int nMin = duration.m_iValue;

				pDateOrigEnd = pDateOrigStart.AddMinutes((double)nMin);

				// The m_dContextValue hour shift is applied only when m_sContextText is not null, and it is applied to both
				// appointments so their times stay comparable.
				if (null != m_sContextText)
				{
					pDateOrigStart = pDateOrigStart.AddHours(m_dContextValue);
					pDateOrigEnd = pDateOrigEnd.AddHours(m_dContextValue);
				}
			}
			catch (Exception)
			{
			}

			try
			{
				if (null != pAppOrig)
				{
					// pAppOrig's end is read from EndDateTime rather than computed from a
					// duration; a null pAppOrig leaves both at MaxValue.
					pDateStart = DateTime.Parse(pAppOrig.DateTime.Value);
					pDateEnd = DateTime.Parse(pAppOrig.EndDateTime.Value);
					if (null != m_sContextText)
					{
						pDateStart = pDateStart.AddHours(m_dContextValue);
						pDateEnd = pDateEnd.AddHours(m_dContextValue);
					}
					MxInteger allDay = pAppOrig.IsAllDay;
					bIsOrigAllDay = (1 == allDay.m_iValue) ? true : false;
				}
			}
			catch (Exception)
			{
			}

			// A nonzero RecurringId takes the recurring branch, which returns early.
			if (0 != pAppThis.RecurringId.m_iValue)
			{
				MxInteger freq = pAppThis.RecurringFrequency;
				// Frequency 1 gives a day-of-week phrase, 2 weeks, 3 days and 4 weekdays. Any
				// value outside 0 to 4 appends no phrase, only the full stop after the switch.
				switch (freq.m_iValue)
				{
					case 0:
						pMessage.Append(pAppThis.GetStringValue(pResource, "opt_nonrecurring"));
						break;
					case 1:
					{
						// Both helpers return "" for an unknown value, so a missing occurrence
						// text is skipped. A missing day text adds nothing.
						string sOccur = GetFrequencyTypeString(freq, pAppThis.RecurringOccurrences.m_iValue);
						string sDay = GetDayOfWeekTypeString(pAppThis.RecurringFrequency, pAppThis.RecurringDayOfWeek.m_iValue);
						pMessage.Append(pAppThis.GetStringValue(pResource, "opt_on_day_of_week"));
						pMessage.Append(" ");
						if (null != sOccur && "" != sOccur)
						{
							pMessage.Append(sOccur);
							pMessage.Append(" ");
						}
						pMessage.Append(sDay);
						break;
					}
					case 2:
					{
						// Cases 2 and 3 swap the local names but make the same calls, giving
						// occurrence text, then day text, then the unit.
						string sDay = GetFrequencyTypeString(freq, pAppThis.RecurringOccurrences.m_iValue);
						string sOccur = GetDayOfWeekTypeString(pAppThis.RecurringFrequency, pAppThis.RecurringDayOfWeek.m_iValue);
						pMessage.Append(pAppThis.GetStringValue(pResource, "opt_every"));
						pMessage.Append(" ");
						if (null != sDay && "" != sDay)
						{
							pMessage.Append(sDay);
							pMessage.Append(" ");
						}
						pMessage.Append(sOccur);
						pMessage.Append(" ");
						pMessage.Append(pAppThis.GetStringValue(pResource, "opt_weeks"));
						break;
					}
					case 3:
					{
						string sDay = GetFrequencyTypeString(freq, pAppThis.RecurringOccurrences.m_iValue);
						string sOccur = GetDayOfWeekTypeString(pAppThis.RecurringFrequency, pAppThis.RecurringDayOfWeek.m_iValue);
						pMessage.Append(pAppThis.GetStringValue(pResource, "opt_every"));
						pMessage.Append(" ");
						if (null != sDay && "" != sDay)
						{
							pMessage.Append(sDay);
							pMessage.Append(" ");
						}
						pMessage.Append(sOccur);
						pMessage.Append(" ");
						pMessage.Append(pAppThis.GetStringValue(pResource, "opt_days"));
						break;
					}
					case 4:
						pMessage.Append(pAppThis.GetStringValue(pResource, "opt_weekdays"));
						break;
				}
				pMessage.Append(".");
				pMessage.Append(pAppThis.GetStringValue(pResource, "rpt_from"));
				pMessage.Append(" ");
				pMessage.Append(pAppThis.RecurringStartDate.ToFriendlyString(m_oObjectCulture));
				pMessage.Append(" ");
				pMessage.Append(pAppThis.GetStringValue(pResource, "varto"));
				pMessage.Append(" ");
				pMessage.Append(pAppThis.RecurringEndDate.ToFriendlyString(m_oObjectCulture));
				pMessage.Append(".");

				// Format start time
				try
				{
					// All-day appointments show no start time; the end section prints the all-day
					// label instead.
					if (false == bIsAllDay)
					{
						pMessage.Append(pAppThis.GetStringValue(pResource, "StartTime:"));
						pMessage.Append(" ");
						pMessage.Append(pDateOrigStart.ToShortTimeString());

						// The whole DateTime is compared, so the same clock time on another date
						// still counts as changed, though only the time is shown.
						if (pDateStart != DateTime.MaxValue
						 && pDateStart != pDateOrigStart)
						{
							// Make it bold..
							pMessage.Append("<b>");
							pMessage.Append(pAppThis.GetStringValue(pResource, "_NewText"));
							pMessage.Append(" ");
							pMessage.Append(pDateStart.ToShortTimeString());
							pMessage.Append("</b>");
						}
						pMessage.Append(".");
					}
				}
				catch (Exception)
				{
				}

				// Format end time
				try
				{
					if (false == bIsAllDay)
					{
						pMessage.Append(pAppThis.GetStringValue(pResource, "EndTime:"));
						pMessage.Append(" ");
						pMessage.Append(pDateOrigEnd.ToShortTimeString());

						if (pDateEnd != DateTime.MaxValue
						 && pDateEnd != pDateOrigEnd)
						{
							// Make it bold..
							pMessage.Append("<b>");
							pMessage.Append(pAppThis.GetStringValue(pResource, "_NewText"));
							pMessage.Append(" ");
							pMessage.Append(pDateEnd.ToShortTimeString());
							pMessage.Append("</b>");
						}
						pMessage.Append(".");
						// In this branch the recipient list is appended trimmed and only for timed
						// appointments.
						pMessage.Append(sEmailList.Trim());
					}
					else
					{
						pMessage.Append("<span style=\"color:#3366CC\">" + pAppThis.GetStringValue(pResource, "AllDayText:") + "</span> ");
					}
					pMessage.Append(".");
				}
				catch (Exception)
				{
				}
				return pMessage.ToString();
			}

			// This must be a non-recurring event.
			string sOrigStext;
			string sOrigEtext;
			string sStext;
			string sEtext;
			string sOrigStime;
			string sOrigEtime;

			// Each text is the long date, with the short time added unless pAppThis is all-day.
			sOrigStime = FormatDateTimeForAppEmail(pDateOrigStart);
			sOrigEtime = FormatDateTimeForAppEmail(pDateOrigEnd);

			if (bIsAllDay)
			{
				sOrigStext = sOrigStime;
				sOrigEtext = sOrigEtime;
			}
			else
			{
				sOrigStext = sOrigStime + " " + pDateOrigStart.ToShortTimeString();
				sOrigEtext = sOrigEtime + " " + pDateOrigEnd.ToShortTimeString();
			}
			// Clearing sOrigStime gives sStext and sEtext an empty default when pAppOrig supplied
			// no times.
			sOrigStime = "";
			sEtext = sOrigStime;
			sStext = sOrigStime;
			if (pDateStart != DateTime.MaxValue)
			{
				sStext = FormatDateTimeForAppEmail(pDateStart);
				sEtext = FormatDateTimeForAppEmail(pDateEnd);
				// Whether pAppOrig's times get a clock time depends on pAppOrig's own all-day
				// flag, not on pAppThis's.
				if (!bIsOrigAllDay)
				{
					sStext = sStext + " " + pDateStart.ToShortTimeString();
					sEtext = sEtext + " " + pDateEnd.ToShortTimeString();
				}
			}

			// Format start time
			try
			{
				pMessage.Append(pAppThis.GetStringValue(pResource, "StartTime:"));
				pMessage.Append(" ");
				pMessage.Append(sOrigStext);
				if (pDateStart != DateTime.MaxValue
				 && pDateStart != pDateOrigStart)
				{
					// Make it bold..
					pMessage.Append("<b>");
					pMessage.Append(pAppThis.GetStringValue(pResource, "_NewText"));
					pMessage.Append(" ");
					pMessage.Append(sStext);
					pMessage.Append("</b>");
				}
				pMessage.Append(".");
			}
			catch (Exception)
			{
			}

			// Format end time
			try
			{
				pMessage.Append(pAppThis.GetStringValue(pResource, "EndTime:"));
				pMessage.Append(" ");
				pMessage.Append(sOrigEtext);
				if (pDateEnd != DateTime.MaxValue
				 && pDateEnd != pDateOrigEnd)
				{
					// Make it bold..
					pMessage.Append("<b>");
					pMessage.Append(pAppThis.GetStringValue(pResource, "_NewText"));
					pMessage.Append(" ");
					pMessage.Append(sEtext);
					pMessage.Append("</b>");
				}
				pMessage.Append(".");

				// Timed appointments get sEmailList untrimmed here, unlike the recurring branch.
				if (bIsAllDay)
				{
					pMessage.Append("<span style=\"color:#3366CC\">" + pAppThis.GetStringValue(pResource, "AllDayText:") + "</span> ");
				}
				else
				{
					pMessage.Append(sEmailList);
				}
				pMessage.Append(".");
			}
			catch (Exception)
			{
			}

			return pMessage.ToString();
		}

		/// <summary>
		/// Uses the option list a new Appointment gives for rType and matches m_sFieldVal against
		/// the decimal text of nValue, e.g. 2 matches "2". It returns that option's display text,
		/// or "" when none matches. The enumerator is disposed when it supports IDisposable.
		/// </summary>
		private string GetFrequencyTypeString(MxInteger rType, int nValue)
		{
			string sOccur = "";
			Option op;

			System.Collections.IEnumerator ie = new Appointment().GetRecurringOccurrencesList(rType).GetEnumerator();
			try
			{
				while (ie.MoveNext())
				{
					op = (Option)ie.Current;
					if (op.m_sFieldVal == Convert.ToString(nValue))
					{
						sOccur = op.m_sDisplayVal;
						break;
					}
				}
			}
			finally
			{
				if (ie is IDisposable) (ie as IDisposable).Dispose();
			}

			return sOccur;
		}

		/// <summary>
		/// Same lookup as GetFrequencyTypeString, but over the day-of-week option list.
		/// </summary>
		private string GetDayOfWeekTypeString(MxInteger rType, int nValue)
		{
			string sOccur = "";
			Option op;

			System.Collections.IEnumerator ie = new Appointment().GetRecurringDayOfWeekList(rType).GetEnumerator();
			try
			{
				while (ie.MoveNext())
				{
					op = (Option)ie.Current;
					if (op.m_sFieldVal == Convert.ToString(nValue))
					{
						sOccur = op.m_sDisplayVal;
						break;
					}
				}
			}
			finally
			{
				if (ie is IDisposable) (ie as IDisposable).Dispose();
			}

			return sOccur;
		}

		private string VerifyText(System.Resources.ResourceManager pResource, Appointment pApp, bool bForceChange)
		{
			// This is to format the display text

			StringBuilder pText = new StringBuilder();
			// Text.m_sValue must be non-null since its Length is read; empty text yields "".
			// bForceChange adds the "new message" label, and the text is HTML-encoded.
			string sTemp = pApp.Text.m_sValue;
			if (0 < sTemp.Length)
			{
				if (bForceChange)
				{
					pText.Append(pApp.GetStringValue(pResource, "New_Message:"));
					pText.Append(" ");
				}
				pText.Append(WebUtility.HtmlEncode(pApp.Text.m_sValue));
				pText.Append("<br />");
			}
			return pText.ToString();
		}

		private string VerifyPriority(System.Resources.ResourceManager pResource, Appointment pApp)
		{
			// This is to format the display text

			StringBuilder pText = new StringBuilder();
			// Priority.m_sValue must be non-null; empty gives "", otherwise an encoded labelled
			// line.
			string sTemp = pApp.Priority.m_sValue;
			if (0 < sTemp.Length)
			{
				pText.Append(pApp.GetStringValue(pResource, "PriorityText:"));
				pText.Append(" ");
				pText.Append(WebUtility.HtmlEncode(pApp.Priority.m_sValue));
				pText.Append("<br />");
			}
			return pText.ToString();
		}

		private string VerifyResources(System.Resources.ResourceManager pResource, Appointment pApp, ArrayList pItems)
		{
			// This is to format the display text

			StringBuilder pText = new StringBuilder();
			// Every item is listed under the removed heading; an empty list yields "".
			if (0 < pItems.Count)
			{
				pText.Append(pApp.GetStringValue(pResource, "ResourcesText:"));
				pText.Append("<br />");
				pText.Append(pApp.GetStringValue(pResource, "_Removed:"));
				pText.Append("<br />");
				foreach (object o in pItems)
				{
					pText.Append(WebUtility.HtmlEncode(o.ToString()));
					pText.Append("<br />");
				}
			}
			return pText.ToString();
		}

		/// <summary>
		/// Lists the invitees of pApp, one per line with their RSVP. With bEmail it adds recipients
		/// to sEmail and puts names without an address in pOutInvalidEmailList. The recurring
		/// branch also compares against pOrig to list added and removed invitees.
		/// </summary>
		private string VerifyNewUsersEx(
			System.Resources.ResourceManager pResource,
			Appointment pApp,
			Appointment pOrig,
			ref string sEmail,
			bool bEmail,
			ref ArrayList pOutInvalidEmailList, 
			bool bRecurring, bool bOutputHTML)
		{
			// Output format for Invitees, Accepted, etc is "user, user"
			// in a format that can be input into the appointment class.

			// This is to format the display text
			StringBuilder pText = new StringBuilder();
			pText.Append(pApp.GetStringValue(pResource, "UsersText:"));
			pText.Append("<br />");
			AppMemberList pInvitees = pApp.m_pUsers;
			UserAccess pAccess = new UserAccess(m_pMaHost, m_sLoginString);
			// The logged-in user is matched to invitees by comparing key strings.
			User pOurs = GetLoggedInUser(m_sLoginString);
			if (false == bRecurring)
			{
				bool bMeInInvites = false;
				string sNew = "";
				string sNewRsvp = sNew;
				string sFound = sNew;
				int i;
				for (i = 0; i < pInvitees.Count; i++)
				{
					AppMember p = pInvitees[i];
					if (p.m_key.ToString() == pOurs.m_key.ToString())
					{
						bMeInInvites = true;
					}
					if (bEmail)
					{
						string sUserEmail = "";
						try
						{
							// The address comes from the first user found by key; a failed lookup
							// leaves it empty, so the name goes to the invalid list.
							sUserEmail = pAccess.ReadList(MxSearchString.MakeKEY(p.Key))[0].Details.EmailAddress.ToString().Trim();
						}
						catch (Exception)
						{
							// This exception can occur when the display name is NOT a valid username. There is 
							// no way to resolve this, so moving along...
						}

						if (0 < sUserEmail.Length)
						{
							// The output is "<contact email='Name'> <address>" with the angle
							// brackets escaped when bOutputHTML is set; the attribute holds the
							// display name, not the address.
							pText.Append("<contact email='");
							pText.Append(WebUtility.HtmlEncode(p.DisplayName));
							pText.Append("'>");
							pText.Append(" ");
							pText.Append(bOutputHTML ? "&lt;" : "<");
							pText.Append(WebUtility.HtmlEncode(sUserEmail));
							pText.Append(bOutputHTML ? "&gt;" : ">");

							// Keeps the logged-in user's address and the creator's name and
							// address for choosing the single recipient after the loop.
							if (p.m_key.ToString() == pOurs.m_key.ToString())
							{
								sFound = sUserEmail;
							}
							else if (p.m_key.ToString() == pApp.Creator.m_sValue)
							{
								sNew = p.DisplayName;
								sNewRsvp = sUserEmail;
							}
						}
						else
						{
							pText.Append(WebUtility.HtmlEncode(p.DisplayName));
							pOutInvalidEmailList.Add(p.DisplayName);
						}
					}
					else
					{
						pText.Append(WebUtility.HtmlEncode(p.DisplayName));
					}
					string sDebug = p.DisplayRsvp;
					// For the logged-in user the RSVP text comes from pApp.Rsvp rather than the
					// member's stored value.
					if (p.m_key.ToString() == pOurs.m_key.ToString())
					{
						int nNew = pApp.Rsvp.m_iValue;
						sDebug = pApp.GetRSVPName(nNew);
					}
					if (null != sDebug && sDebug.Length > 0)
					{
						pText.Append(" - ");
						pText.Append(sDebug);
					}
					pText.Append("<br />");
				}

				// At most one address is added here: the logged-in user's own when invited,
				// otherwise the creator's. The creator's is used only when the creator is not the
				// logged-in user and was found among the invitees with an address.
				if (bMeInInvites)
				{
					if (!string.IsNullOrEmpty(sFound))
					{
						Email.AddToEmailAddressString(ref sEmail, pOurs.DisplayName, sFound);
					}
				}
				else if (pApp.Creator.m_sValue != pOurs.m_key.ToString() && !string.IsNullOrEmpty(sNewRsvp))
				{
					Email.AddToEmailAddressString(ref sEmail, sNew, sNewRsvp);
				}
			}
			else
			{
				//----------------------------
				// THIS IS A RECURRING APPOINTMENT
				//
				ArrayList pInvitees1 = new ArrayList();
				// pInvitees1 gathers names in pApp but not pOrig (added), and pInvitees2 names in
				// pOrig but not pApp (removed), compared by exact key.
				ArrayList pInvitees2 = new ArrayList();
				bool bIAmNotNew = false;
				for (int i = 0; i < pInvitees.Count; i++)
				{
					AppMember p = pInvitees[i];
					bool bFround = true;

					// With a null pOrig no invitee is counted as added.
					if (pOrig != null)
					{
						bFround = true;
						foreach (AppMember pTint in pOrig.m_pUsers)
						{
							if (0 == pTint.Key.CompareTo(p.Key))
							{
								bFround = false;
								break;
							}
						}
						if (bFround)
						{
							try
							{
								User pUser = pAccess.ReadList(MxSearchString.MakeKEY(p.Key))[0];
								pInvitees1.Add(pUser.DisplayName);
							}
							catch (Exception)
							{
							}
						}
					}
					// Set when the creator is among the current invitees.
					if (0 == pApp.Creator.ToString().CompareTo(p.m_key.ToString()))
					{
						bIAmNotNew = true;
					}
					if (bEmail)
					{
						string sFdEmail = "";
						string sFound = "";
						try
						{
							User pUser = pAccess.ReadList(MxSearchString.MakeKEY(p.Key))[0];
							sFdEmail = pUser.Details.EmailAddress.ToString().Trim();
							// The contact tag here uses the user's AlternateDisplayName rather
							// than the member's display name.
							sFound = pUser.AlternateDisplayName.m_sValue;
						}
						catch (Exception)
						{
						}

						if (0 < sFdEmail.Length)
						{
							pText.Append("<contact email='");
							pText.Append(WebUtility.HtmlEncode(sFound));
							pText.Append("'>");
							pText.Append(" ");
							pText.Append(bOutputHTML ? "&lt;" : "<");
							pText.Append(WebUtility.HtmlEncode(sFdEmail));
							pText.Append(bOutputHTML ? "&gt;" : ">");

							// Use pApp since the changes may not be saved...
							int nRsvp = p.ValueRsvp;
							if (p.m_key.ToString() == pOurs.m_key.ToString())
							{
								nRsvp = pApp.Rsvp.m_iValue;
							}
							// Invitees whose RSVP value is 2 are not added to sEmail; the
							// logged-in user's value comes from pApp.
							if (nRsvp != 2) // Not_Responded
							{
								Email.AddToEmailAddressString(ref sEmail, p.DisplayName, sFdEmail);
							}
						}
						// We don't have an email address for the person.
						else if (p.DisplayName.Length == 0)
						{
							// Get the users name.
							string sLlookup = MxSearchString.MakeKEY(p.m_key.ToString());
							// This lookup has no try block, so a failed read here propagates to
							// the caller.
							User pUser = pAccess.ReadList(sLlookup, 0)[0];
							pText.Append(WebUtility.HtmlEncode(pUser.AlternateDisplayName.ToString()));
							pOutInvalidEmailList.Add(pUser.AlternateDisplayName);
						}
						else
						{
							pText.Append(WebUtility.HtmlEncode(p.DisplayName));
							pOutInvalidEmailList.Add(p.DisplayName);
						}
					}		// if (bEmail)
					else if (p.DisplayName.Length == 0)
					{
						// Get the users name.
						string sLlookup = MxSearchString.MakeKEY(p.m_key.ToString());
						User pUser = pAccess.ReadList(sLlookup, 0)[0];
						pText.Append(WebUtility.HtmlEncode(pUser.AlternateDisplayName.ToString()));
					}
					else
					{
						pText.Append(WebUtility.HtmlEncode(p.DisplayName));
					}
					string sDebug = p.DisplayRsvp;
					if (p.m_key.ToString() == pOurs.m_key.ToString())
					{
						int nNew = pApp.Rsvp.m_iValue;
						sDebug = pApp.GetRSVPName(nNew);
					}
					if (null != sDebug && sDebug.Length > 0)
					{
						pText.Append(" - ");
						pText.Append(sDebug);
					}
					pText.Append("<br />");
				}
				// Removed invitees are listed, and with bEmail their addresses are added to
				// sEmail; those without one go to the invalid list.
				if (null != pOrig)
				{
					foreach (AppMember pTint in pOrig.m_pUsers)
					{
						bool bFround = true;
						foreach (AppMember pInvitee in pInvitees)
						{
							if (0 == pTint.Key.CompareTo(pInvitee.Key))
							{
								bFround = false;
								break;
							}
						}		// foreach (AppMember pInvite in pInvitees)
						if (bFround)
						{
							pInvitees2.Add(pTint.DisplayName);
							if (bEmail)
							{
								string sFdEmail = "";
								try
								{
									User pUser = pAccess.ReadList(MxSearchString.MakeKEY(pTint.Key))[0];
									sFdEmail = pUser.Details.EmailAddress.ToString().Trim();
								}
								catch (Exception)
								{
								}

								if (0 < sFdEmail.Length)
								{
									Email.AddToEmailAddressString(ref sEmail, pTint.DisplayName, sFdEmail);
								}
								else
								{
									pOutInvalidEmailList.Add(pTint.DisplayName);
								}
							}		// if (bEmail)
						}
					}		// foreach (AppMember pTint in pOrig.m_pUsers)
				}
				if (bEmail)
				{
					// When the creator is not an invitee and is not the logged-in user, the
					// creator's address is added; any lookup failure is swallowed.
					if (false == bIAmNotNew)
					{
						try
						{
							if (pApp.Creator.m_sValue != pOurs.Key)
							{
								string sUserEmail = "";
								User pUser;
								string sCreatorKey = pApp.Creator.ToString();
								pUser = pAccess.ReadList(MxSearchString.MakeKEY(sCreatorKey))[0];
								sUserEmail = pUser.Details.EmailAddress.ToString().Trim();

								if (0 < sUserEmail.Length)
								{
									Email.AddToEmailAddressString(ref sEmail, pUser.DisplayName, sUserEmail);
								}
							}
						}
						catch (Exception)
						{
						}
					}
				}
				// The added and removed sections follow the main list, each after a blank line.
				if (0 < pInvitees1.Count)
				{
					pText.Append("<br />");
					pText.Append(pApp.GetStringValue(pResource, "_Added:"));
					pText.Append("<br />");
					foreach (object o in pInvitees1)
					{
						pText.Append(WebUtility.HtmlEncode(o.ToString()));
						pText.Append("<br />");
					}
				}
				if (0 < pInvitees2.Count)
				{
					pText.Append("<br />");
					pText.Append(pApp.GetStringValue(pResource, "_Removed:"));
					pText.Append("<br />");
					foreach (object o in pInvitees2)
					{
						pText.Append(WebUtility.HtmlEncode(o.ToString()));
						pText.Append("<br />");
					}
				}
			}		// if... Recurring / Not Recurring
			return pText.ToString();
		}
	}		// Class AppointmentAccess
}
