/*
 * Builds grid rows for appointments by reading the appointments and every record they point to,
 * then adding one row per visible appointment to a DataTable. Appointments come either from a
 * paged list read, when the key string has three pipe-separated parts, or from a comma-separated
 * list of keys. The related keys are gathered by type and read in one search per type. A second
 * read adds the companies of contacts and the contacts or parents of cases and opportunities. All
 * results are indexed in hashtables keyed by record key, and a second loop over the appointments
 * picks each row's related record from those tables before calling FillDataTable. An optional
 * callback reports progress after each row, and Dispose clears the column objects before base
 * disposal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Resources;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using BridaTix;

namespace Valraria.Data
{
	public partial class ColumnSetupAccess : MxAbAccessFiscal
	{
		/// <summary>
		/// Called once for each appointment that reaches the row-filling step. rowIndex continues
		/// counting from the rows already in the table, and hasMore reports whether the paged read
		/// found items beyond maxCount.
		/// </summary>
		public delegate void OnReadViewDelegate(int rowIndex, System.Data.DataTable table, [MarshalAs(UnmanagedType.U1)] bool hasMore);

		/// <summary>
		/// The appointments argument is replaced by the list read here, so the caller receives it,
		/// including any changed RSVP text. The same table instance is returned with rows added.
		/// shownKeys may be null; when it is shared across calls, each appointment is added at most
		/// once.
		/// </summary>
		private DataTable addAppointmentsToTable(string keyString, string reserved, System.Data.DataTable table, Hashtable lookup1, Hashtable lookup2, Hashtable lookup3, ColumnList columns, System.Globalization.CultureInfo culture, System.Collections.ArrayList fields, int maxCount, ref AppointmentList appointments, [MarshalAs(UnmanagedType.U1)] bool carryForward, [MarshalAs(UnmanagedType.U1)] bool specialFlag, ColumnSetupAccess.OnReadViewDelegate onReadView, [MarshalAs(UnmanagedType.U1)] bool includePlans, [MarshalAs(UnmanagedType.U1)] bool includeAccountManagers, HashSet<string> shownKeys)
		{
			AppointmentAccess appointmentAccess = new AppointmentAccess(m_pMaHost, m_sLoginString);
			ResourceAccess resourceAccess = new ResourceAccess(m_pMaHost, m_sLoginString);
			AbEntryAccess abEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
			CSCaseAccess caseAccess = new CSCaseAccess(m_pMaHost, m_sLoginString);
			OpportunityAccess opportunityAccess = new OpportunityAccess(m_pMaHost, m_sLoginString);
			CampaignAccess campaignAccess = new CampaignAccess(m_pMaHost, m_sLoginString);
			LeadAccess leadAccess = new LeadAccess(m_pMaHost, m_sLoginString);
			// Key lists are kept per record type. abEntryKeys is cleared after the first entry
			// read and reused to collect the second-round parent and contact keys.
			ArrayList abEntryKeys = new ArrayList();
			ArrayList caseKeys = new ArrayList();
			ArrayList opportunityKeys = new ArrayList();
			ArrayList campaignKeys = new ArrayList();
			ArrayList planKeys = new ArrayList();
			ArrayList leadKeys = new ArrayList();
			bool hasMore = false;
			// userId is used later to decide whether a private appointment is visible, and here to
			// look up duration names.
			string userId = GetLoggedInUserId();
			User.GetUserKeyFromId(userId);

			string[] parts = keyString.Split(new char[] { '|' });
			MxDurationNames durationNames = MxDuration.GetDurationNames(MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString), userId);
			appointmentAccess.SetSortedUserList(m_pSortedUserList);

			// With two parts or more than three, neither branch runs and appointments keeps the
			// list the caller passed in.
			if (parts.Length == 3)
			{
				string listKey = parts[0];
				appointmentAccess.CarryForward = carryForward;
				if (maxCount > 0)
				{
					// One extra item is requested so the method can tell whether more exist.
					// Example: maxCount 50 reads up to 51; if 51 come back, hasMore is true and
					// the 51st is dropped. A maxCount of 0 or less means no limit, and hasMore
					// stays false.
					maxCount = maxCount + 1;
				}

				string empty = "";
				AppointmentList readList = appointmentAccess.ReadListSpecial(empty, listKey, empty, parts[1], parts[2], specialFlag, maxCount);
				appointments = readList;
				if (maxCount < 1)
				{
					hasMore = false;
				}
				else if (readList != null && readList.Count > 0 && appointments.Count > maxCount - 1)
				{
					hasMore = true;
				}
				else
				{
					hasMore = false;
				}

				if (hasMore)
				{
					// Removes the probe item so that at most the requested number of appointments
					// is shown.
					appointments.Remove(appointments.Count - 1);
				}
			}
			else if (parts.Length == 1)
			{
				// A single part is treated as a comma-separated key list. Keys that fail the
				// object-type check are dropped without error.
				string[] keys = keyString.Split(new char[] { ',' });
				ArrayList appointmentKeys = new ArrayList();
				for (int k = 0; k < keys.Length; k++)
				{
					if (new MxKey(keys[k]).IsForObject(ar.coe(23077)))
					{
						appointmentKeys.Add(keys[k]);
					}
				}

				appointments = appointmentAccess.ReadListRefresh(appointmentKeys);
			}

			// First pass: collects the keys of related records from every appointment. Plan keys
			// are deduplicated here so each plan is read only once.
			foreach (Appointment appointment in appointments)
			{
				Module1.AddAbEntryKey(appointment, abEntryKeys);
				Module1.SortAppointmentKeys(appointment, abEntryKeys, caseKeys, opportunityKeys, campaignKeys, leadKeys);
				// remember plan.
				if (includePlans && appointment.PlanId.m_sValue.Length != 0)
				{
					string planKey = ActionPlan.ComposeKey(appointment.PlanId.m_sValue, appointment.PlanNumber.m_iValue);
					if (!planKeys.Contains(planKey))
					{
						planKeys.Add(planKey);
					}
				}
			}

			string[] abEntrySearch = new string[abEntryKeys.Count];
			string[] caseSearch = new string[caseKeys.Count];
			string[] opportunitySearch = new string[opportunityKeys.Count];
			string[] campaignSearch = new string[campaignKeys.Count];
			string[] leadSearch = new string[leadKeys.Count];

			AbEntryList abEntries = null;
			CSCaseList cases = null;
			OpportunityList opportunities = null;
			CampaignList campaigns = null;
			LeadList leads = null;

			for (int k = 0; k < abEntryKeys.Count; k++)
			{
				// Each key becomes its own KEY term, and the terms are joined with OR so that all
				// entries come back in one read.
				abEntrySearch[k] = MxSearchString.MakeKEY((string) abEntryKeys[k]);
			}

			if (abEntrySearch.Length > 0)
			{
				abEntryAccess.m_bPopulateFieldLabels = false;
				abEntries = abEntryAccess.ReadListFull(MxSearchString.MakeOR(abEntrySearch), fields, true, 0);
			}

			// The first-round entry keys have been used, so the list is cleared to collect the
			// second-round keys.
			abEntryKeys.Clear();
			for (int k = 0; k < caseKeys.Count; k++)
			{
				// Case keys are passed as they are and combined with MakeLIST, not wrapped with
				// MakeKEY and joined with OR.
				caseSearch[k] = (string) caseKeys[k];
			}

			if (caseSearch.Length > 0)
			{
				// If this read throws, cases stays null, and appointments whose parent is a case
				// are filled with a null case.
				try
				{
					caseAccess.OpenDB = false;
					cases = caseAccess.ReadListFull(MxSearchString.MakeLIST(caseSearch), fields, 0);
				}
				catch (Exception)
				{
				}
			}

			for (int k = 0; k < opportunityKeys.Count; k++)
			{
				opportunitySearch[k] = MxSearchString.MakeKEY((string) opportunityKeys[k]);
			}

			if (opportunitySearch.Length > 0)
			{
				try
				{
					opportunityAccess.m_bPopulateFieldLabels = false;
					opportunities = opportunityAccess.ReadListFull(MxSearchString.MakeOR(opportunitySearch), fields, 0);
				}
				catch (Exception)
				{
				}
			}

			for (int k = 0; k < campaignKeys.Count; k++)
			{
				campaignSearch[k] = MxSearchString.MakeKEY((string) campaignKeys[k]);
			}

			if (campaignSearch.Length > 0)
			{
				try
				{
					campaignAccess.bHandlingUnknownField = false;
					campaigns = campaignAccess.ReadListFull(MxSearchString.MakeOR(campaignSearch), fields, 0);
				}
				catch (Exception)
				{
				}
			}

			for (int k = 0; k < leadKeys.Count; k++)
			{
				leadSearch[k] = MxSearchString.MakeKEY((string) leadKeys[k]);
			}

			if (leadSearch.Length > 0)
			{
				try
				{
					leadAccess.m_bPopulateFieldLabels = false;
					leads = leadAccess.ReadListFull(MxSearchString.MakeOR(leadSearch), fields, 0);
				}
				catch (Exception)
				{
				}
			}

			ActionPlanList plans = null;
			if (planKeys.Count > 0)
			{
				try
				{
					// Plans are read only when includePlans found at least one plan key.
					ActionPlanAccess planAccess = new ActionPlanAccess(m_pMaHost, m_sLoginString);
					planAccess.m_bPopulateFieldLabels = false;
					plans = planAccess.ActionPlanReadList(planKeys);
				}
				catch (Exception)
				{
				}
			}

			// Second round: for each contact, its parent company is queued so that rows can show
			// the company when the appointment has no parent key of its own.
			if (abEntries != null)
			{
				foreach (AbEntry entry in abEntries)
				{
					// If this is a contact, remember its company so it can be read too.
					if (entry.m_key.IsForObject(ar.coe(17412)))
					{
						string parentKey = (entry as Contact).ParentKey.m_sValue;
						if (!abEntryKeys.Contains(parentKey))
						{
							abEntryKeys.Add(parentKey);
						}
					}
				}
			}

			if (cases != null)
			{
				foreach (CSCase csCase in cases)
				{
					// A case's contact takes precedence, and its parent key is queued only when it
					// has no contact. Opportunities below follow the same rule.
					bool hasContact = csCase.ContactKey.ToString().Length > 0;
					if (hasContact)
					{
						string contactKey = csCase.ContactKey.ToString();
						if (!abEntryKeys.Contains(contactKey))
						{
							abEntryKeys.Add(contactKey);
						}
					}
					else if (csCase.ParentKey.Length > 0 && !abEntryKeys.Contains(csCase.ParentKey))
					{
						abEntryKeys.Add(csCase.ParentKey);
					}
				}
			}

			if (opportunities != null)
			{
				foreach (Opportunity opportunity in opportunities)
				{
					string contactKey = opportunity.ContactKey.ToString();
					bool hasContact = contactKey.Length > 0;
					if (hasContact)
					{
						if (!abEntryKeys.Contains(contactKey))
						{
							abEntryKeys.Add(contactKey);
						}
					}
					else if (opportunity.ParentKey.Length > 0 && !abEntryKeys.Contains(opportunity.ParentKey))
					{
						abEntryKeys.Add(opportunity.ParentKey);
					}
				}
			}

			string[] parentSearch = new string[abEntryKeys.Count];
			for (int k = 0; k < abEntryKeys.Count; k++)
			{
				parentSearch[k] = MxSearchString.MakeKEY((string) abEntryKeys[k]);
			}

			AbEntryList parents = null;
			if (parentSearch.Length > 0)
			{
				abEntryAccess.m_bPopulateFieldLabels = false;
				// Parents and contacts are read in one OR search, just like the first-round
				// entries.
				parents = abEntryAccess.ReadListFull(MxSearchString.MakeOR(parentSearch), fields, true, 0);
			}

			abEntryKeys.Clear();
			// Each table maps a record key to its record. Entry keys are normalised with
			// ToAbEntryKey so that lookups from appointment and contact keys match.
			Hashtable abEntryTable = new Hashtable();
			Hashtable caseTable = new Hashtable();
			Hashtable opportunityTable = new Hashtable();
			Hashtable campaignTable = new Hashtable();
			Hashtable leadTable = new Hashtable();
			Hashtable planTable = new Hashtable();
			// Holds each distinct entry once, from the first or second round, as input to the
			// account-manager lookup.
			AbEntryList allEntries = new AbEntryList();
			if (abEntries != null)
			{
				foreach (AbEntry entry in abEntries)
				{
					string entryKey = AbEntry.ToAbEntryKey(entry.Key);
					abEntryTable.Add(entryKey, entry);
					allEntries.Add(entry);
				}
			}

			if (parents != null)
			{
				foreach (AbEntry entry in parents)
				{
					string entryKey = AbEntry.ToAbEntryKey(entry.Key);
					// Entries from the first read win; a parent that was already read directly is
					// not added again.
					if (!abEntryTable.Contains(entryKey))
					{
						abEntryTable.Add(entryKey, entry);
						allEntries.Add(entry);
					}
				}
			}

			if (cases != null)
			{
				foreach (CSCase csCase in cases)
				{
					caseTable.Add(csCase.Key, csCase);
				}
			}

			if (opportunities != null)
			{
				foreach (Opportunity opportunity in opportunities)
				{
					opportunityTable.Add(opportunity.Key, opportunity);
				}
			}

			if (campaigns != null)
			{
				foreach (Campaign campaign in campaigns)
				{
					campaignTable.Add(campaign.Key, campaign);
				}
			}

			if (leads != null)
			{
				foreach (Lead lead in leads)
				{
					leadTable.Add(lead.Key, lead);
				}
			}

			if (plans != null)
			{
				foreach (ActionPlan plan in plans)
				{
					planTable.Add(plan.Key, plan);
				}
			}

			Dictionary<string, List<string>> accountManagers = null;
			if (includeAccountManagers && allEntries.Count > 0)
			{
				// Runs only when requested and when at least one entry was read; otherwise
				// accountManagers stays null.
				accountManagers = GetAbEntryAccountManagerTable(allEntries);
			}

			// The RSVP prefix is loaded from resources lazily, at most once per call, and only if
			// an appointment needs it.
			string rsvpText = null;
			// Starting from the existing row count keeps the callback's index continuous when rows
			// are appended to a table that already has data.
			int rowCount = table.Rows.Count;
			foreach (Appointment appointment in appointments)
			{
				// A private appointment is skipped unless the logged-in user is among its members.
				if (appointment.Private.m_iValue == 1)
				{
					bool isMember = false;
					foreach (AppMember member in appointment.m_pUsers)
					{
						if (member.Id == userId)
						{
							isMember = true;
							break;
						}
					}

					if (!isMember)
					{
						continue;
					}
				}

				// ignore activities we've shown before.
				if (shownKeys != null)
				{
					// The identity combines the appointment id and number. It is added after the
					// check, so the first occurrence is shown and later ones are skipped, even in
					// later calls that share the set.
					string shownKey = string.Concat(appointment.AppointmentId.ToString(), ar.coe(17518), appointment.AppointmentNumber.ToString());
					if (shownKeys.Contains(shownKey))
					{
						continue;
					}

					shownKeys.Add(shownKey);
				}

				ActionPlan actionPlan = null;
				if (includePlans)
				{
					if (appointment.PlanId.m_sValue.Length > 0)
					{
						string planKey = ActionPlan.ComposeKey(appointment.PlanId.m_sValue, appointment.PlanNumber.m_iValue);
						if (planTable.ContainsKey(planKey))
						{
							actionPlan = planTable[planKey] as ActionPlan;
						}
					}
				}

				bool multipleAbEntries = false;
				bool multipleLeads = false;
				string empty = "";
				// typeInfo starts with the runtime type name without its namespace prefix; the
				// icon type and alarm value are appended below.
				string typeInfo = string.Concat(appointment.GetType().ToString().Replace("Valraria.Data.", empty), ar.coe(17522), empty);
				// When Rsvp is 2, the appointment's own text is prefixed with the RSVP string,
				// which changes the object held in the returned list.
				if (appointment.Rsvp.m_iValue == 2)
				{
					if (rsvpText == null)
					{
						rsvpText = new ResourceManager(ar.coe(30809), GetType().Assembly).GetString(ar.coe(4527));
					}

					string text = appointment.Text.m_sValue;
					appointment.Text.Value = rsvpText + ar.coe(23521) + text;
				}

				typeInfo = typeInfo + ar.coe(81459) + appointment.IconType.m_iValue;
				typeInfo = typeInfo + ar.coe(81465) + appointment.Alarm.m_iValue;

				AbEntry abEntry = null;
				// With several linked entries, no single entry is chosen and only the flag is
				// passed on. With exactly one, it is looked up and may still be null if that read
				// returned nothing.
				if (appointment.m_pAbEntryKeys.Count > 1)
				{
					multipleAbEntries = true;
				}
				else if (appointment.m_pAbEntryKeys.Count > 0)
				{
					string entryKey = AbEntry.ToAbEntryKey(appointment.m_pAbEntryKeys[0].ToString());
					if (abEntryTable.ContainsKey(entryKey))
					{
						abEntry = (AbEntry) abEntryTable[entryKey];
					}
				}

				Lead appointmentLead = null;
				if (appointment.m_pLeadKeys.Count > 1)
				{
					multipleLeads = true;
				}
				else if (appointment.m_pLeadKeys.Count > 0)
				{
					string leadKey = appointment.m_pLeadKeys[0].ToString();
					if (leadTable.ContainsKey(leadKey))
					{
						appointmentLead = (Lead) leadTable[leadKey];
					}
				}

				// Appointments linked to leads rebuild typeInfo, putting a different separator
				// constant before the alarm value.
				if (appointment.m_pLeadKeys.Count > 0)
				{
					empty = "";
					typeInfo = string.Concat(appointment.GetType().ToString().Replace("Valraria.Data.", empty), ar.coe(17522), empty);
					typeInfo = typeInfo + ar.coe(81459) + appointment.IconType.m_iValue;
					typeInfo = typeInfo + ar.coe(81344) + appointment.Alarm.m_iValue;
				}

				// Without a parent key, a single resolved lead takes precedence as the related
				// record; otherwise the company is derived from the appointment's single contact.
				string parentKey = appointment.ParentKey.m_sValue;
				if (String.IsNullOrEmpty(parentKey))
				{
					if (appointmentLead != null)
					{
						FillDataTable(table, appointment, appointmentLead, abEntry, actionPlan, lookup1, lookup2, lookup3, columns, durationNames, typeInfo, m_oObjectCulture, multipleAbEntries, multipleLeads, false, resourceAccess, accountManagers);
					}
					else
					{
						AbEntry company = null;
						// If there's no company set via PARENTKEY check the contact's parent.
						if (!multipleAbEntries && abEntry != null && abEntry.m_key.IsForObject(ar.coe(17412)))
						{
							string contactParent = (abEntry as Contact).ParentKey.m_sValue;
							if (contactParent != null && contactParent.Length > 0)
							{
								string companyKey = AbEntry.ToAbEntryKey(contactParent);
								if (abEntryTable.ContainsKey(companyKey))
								{
									company = (AbEntry) abEntryTable[companyKey];
								}
							}
						}

						// This is the only call that passes multipleLeads through; every other
						// call passes false.
						if (multipleLeads)
						{
							FillDataTable(table, appointment, company, abEntry, actionPlan, lookup1, lookup2, lookup3, columns, durationNames, typeInfo, culture, multipleAbEntries, multipleLeads, false, resourceAccess, accountManagers);
						}
						else
						{
							FillDataTable(table, appointment, company, abEntry, actionPlan, lookup1, lookup2, lookup3, columns, durationNames, typeInfo, culture, multipleAbEntries, false, false, resourceAccess, accountManagers);
						}
					}
				}
				else
				{
					// The object type of the parent key decides which table supplies the related
					// record. If the record is missing from its table, null is passed. A parent of
					// any other type fills no row, but the callback below still fires for it.
					MxKey parent = new MxKey(parentKey);
					if (parent.IsForObject(ar.coe(19318)))
					{
						AbEntry company = null;
						string companyKey = AbEntry.ToAbEntryKey(parentKey);
						if (abEntryTable.ContainsKey(companyKey))
						{
							company = (AbEntry) abEntryTable[companyKey];
						}

						FillDataTable(table, appointment, company, abEntry, actionPlan, lookup1, lookup2, lookup3, columns, durationNames, typeInfo, m_oObjectCulture, multipleAbEntries, false, false, resourceAccess, accountManagers);
					}
					else if (parent.IsForObject(ar.coe(19326)))
					{
						Opportunity opportunity = null;
						if (opportunityTable.ContainsKey(parentKey))
						{
							opportunity = (Opportunity) opportunityTable[parentKey];
						}

						FillDataTable(table, appointment, opportunity, abEntry, actionPlan, lookup1, lookup2, lookup3, columns, durationNames, typeInfo, m_oObjectCulture, multipleAbEntries, false, false, resourceAccess, accountManagers);
					}
					else if (parent.IsForObject(ar.coe(19210)))
					{
						Campaign campaign = null;
						if (campaignTable.ContainsKey(parentKey))
						{
							campaign = (Campaign) campaignTable[parentKey];
						}

						FillDataTable(table, appointment, campaign, abEntry, actionPlan, lookup1, lookup2, lookup3, columns, durationNames, typeInfo, m_oObjectCulture, multipleAbEntries, false, false, resourceAccess, accountManagers);
					}
					else if (parent.IsForObject(ar.coe(19219)))
					{
						CSCase csCase = null;
						if (caseTable.ContainsKey(parentKey))
						{
							csCase = (CSCase) caseTable[parentKey];
						}

						FillDataTable(table, appointment, csCase, abEntry, actionPlan, lookup1, lookup2, lookup3, columns, durationNames, typeInfo, m_oObjectCulture, multipleAbEntries, false, false, resourceAccess, accountManagers);
					}
				}

				if (onReadView != null)
				{
					// rowCount advances only when a callback is set, and skipped private or
					// already-shown appointments never reach this point.
					rowCount = rowCount + 1;
					onReadView(rowCount, table, hasMore);
				}
			}

			// Disposed only after every row is filled, because each FillDataTable call uses it.
			if (resourceAccess != null)
			{
				((IDisposable) resourceAccess).Dispose();
			}

			return table;
		}

		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Both the local clean-up and the base dispose run on explicit disposal; the finally
			// keeps the base call even if ClearColumnsCBO throws.
			if (disposing)
			{
				try
				{
					ClearColumnsCBO();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				// On the finalizer path ClearColumnsCBO is not called; only the base clean-up
				// runs.
				base.Dispose(false);
			}
		}
	}
}
