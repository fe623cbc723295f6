using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using Valraria.SharedUtilities;
using System.Collections.Generic;
using System.Text;

using System.Globalization;
using BridaTix;

namespace Valraria.Data
{
	public partial class ColumnSetupAccess : MxAbAccessFiscal
	{
		/// <summary>
		/// Reads the tasks that match the search string, then reads the contacts/companies/
		/// cases/opportunities/leads and action plans referenced by those tasks, and combines
		/// the fields of each task and its references to create the TaskView.  To limit the
		/// number of records read, use the iMaxRecords parameter.
		/// </summary>
		/// <param name="sColumnSetupKey">
		/// The key of the ColumnSetup whose metadata defines what should be read
		/// </param>
		/// <param name="sSearchString">
		/// A simple search string that should be used to filter the tasks (for example,
		/// a value of "Task.Completed == 1" would retrieve only those tasks that have been
		/// completed).
		/// </param>
		/// <param name="iMaxRecords">
		/// The maximum number of records that should be read from the data model
		/// </param>
		/// <param name="sCultureString">
		/// A string indicating the culture that should be used to select locale-specific
		/// parts of the ColumnSetup.
		/// </param>
		/// <param name="pUsersAndGroupsHash">
		/// A hashtable contains User and UserGroup records fetched from the database, pass this
		/// param could save time querying User and UserGroup information frequently, pass null 
		/// is acceptable.
		/// </param>
		/// <param name="bCarryForward">
		/// Whether carried forward tasks should be taken into account when reading the tasks.
		/// </param>
		/// <param name="bCompletedTask">
		/// Whether show completed task or only show uncompleted task.
		/// </param>
		/// <param name="pTaskList">
		/// Receives the tasks that were read for the task view.
		/// </param>
		/// <param name="pApptList">
		/// Receives the appointments that were read for the task view.
		/// </param>
		/// <param name="bIncludeAppointment">
		/// A boolean flag indicating whether the appointments should also be included
		/// when the task view is being created.
		/// </param>
		/// <param name="bCarryForwardApp">
		/// Whether carried forward appointments should be taken into account when reading the
		/// appointments.
		/// </param>
		/// <param name="bCompletedApp">
		/// Whether show completed appointments or only show uncompleted appointments.
		/// </param>
		/// <param name="sApptSearchString">
		/// A search string that should be used to filter the appointments.  Several filter
		/// statements may be separated by ';'.
		/// </param>
		/// <param name="onReadViewDelegate">
		/// This is the caller-supplied delegate for notification of read progress. 
		/// </param>
		/// <param name="OwnerKey">
		/// The key of the owner of the appointments.
		/// </param>
		/// <returns>
		/// The DataTable holding the task view.
		/// </returns>
		public DataTable ReadTaskView(string sColumnSetupKey, string sSearchString, int iMaxRecords,
			string sCultureString, Hashtable pUsersAndGroupsHash, bool bCarryForward, bool bCompletedTask, 
			ref TaskList pTaskList, ref AppointmentList pApptList,
			bool bIncludeAppointment, bool bCarryForwardApp, bool bCompletedApp, string sApptSearchString,
			OnReadViewDelegate onReadViewDelegate, string OwnerKey)
		{
#if DEBUG
			Debug.WriteLine(StringTable.GetString(80006));
			//Create a stopwatch to measure timing
			System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
			System.TimeSpan ts;//For timings
			stopwatch.Start();
#endif

			//Create a fresh hashtable
			m_pRunningTotals = new Hashtable();

			//Convert the lcidString into a CultureInfo object; use it 
			//to set the access objects' CultureInfo objects
			CultureInfo pCultureInfo = MxField.CreateCI(sCultureString);
			this.m_oObjectCulture = pCultureInfo;
			this.OpenDB = false;

			//Read in the ColumnList that pertains to the specified task view key
			ColumnList cols = ReadColumnList(sColumnSetupKey, false);

			//If the Column list size is zero then quit since there can be no
			//columns to be read!
			if(cols.Count == 0) return (new DataTable());

			MxDurationNames durationNames = MxDuration.GetDurationNames(MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString), GetLoggedInUserId());

#if DEBUG
			//Show elapsed time spent
			ts = stopwatch.Elapsed;
			Debug.WriteLine(StringTable.GetString(80026) + ts);
			stopwatch.Reset();
			stopwatch.Start();
#endif

			//Initialize the columns
			for (int i = 0; i < cols.Count; ++i)
				(cols.GetByIndex(i) as Column).FindMergePatterns();

#if DEBUG
			//Show elapsed time spent
			ts = stopwatch.Elapsed;
			Debug.WriteLine(StringTable.GetString(80056) + ts);
			stopwatch.Reset();
			stopwatch.Start();
#endif

			//determine the fields that have to be retrieved
			ArrayList requiredFields = GetSortedColumns(cols);
#if DEBUG
			//Show elapsed time spent
			ts = stopwatch.Elapsed;
			Debug.WriteLine(StringTable.GetString(79968) + ts);
			stopwatch.Reset();
			stopwatch.Start();
#endif

			//Prepare ColumnSetup for view (returns a datatable, updates the source data
			//table with information in cols)
			FilterDetailFieldColumns(ref cols, requiredFields);
			DataTable dataTable = CreateDataTable(cols);

			// Use the caller's users and groups table if one was passed in,
			// otherwise read it from the database.
			Hashtable pUsersAndGroupsHashTable = pUsersAndGroupsHash;

			if (pUsersAndGroupsHash == null)
				pUsersAndGroupsHashTable = this.GetUsersAndGroupsHash();
#if DEBUG
			//Show elapsed time spent
			ts = stopwatch.Elapsed;
			Debug.WriteLine(StringTable.GetString(79872) + ts);
			stopwatch.Reset();
			stopwatch.Start();
#endif
			Hashtable pCorporateCurrencyHashTable = new Hashtable();
			string corporateCurrencyKey = this.ReadCorporateCurrencyKey();
			if (0 < corporateCurrencyKey.Length)
			{
				string corporateCurrencyPrefix = this.ReadCurrencyPrefix(corporateCurrencyKey);
				string slash = StringTable.GetString(17518);
				string t = StringTable.GetString(23521);
				pCorporateCurrencyHashTable.Add("", t + slash + t + slash + corporateCurrencyPrefix);
			}
			Hashtable pCurrencyPrefixHashTable = new Hashtable();

			//Read in the tasklist
			TaskAccess taskAccess = new TaskAccess(m_pMaHost, m_sLoginString);
			taskAccess.OpenDB = false;

			taskAccess.CarryForward	= bCarryForward;
			//Fetch one more than the user wanted
			if (iMaxRecords > 0)
				iMaxRecords++;

			pTaskList = taskAccess.ReadTaskList(sSearchString, requiredFields, null, iMaxRecords, false);

			TaskList taskList = new TaskList();
			//Only show uncompleted tasks
			if(!bCompletedTask)
			{
				for(int i=0; i<pTaskList.Count; i++)
				{
					Task task = pTaskList[i] as Task;
					if(task.Completed.m_iValue == 0)
					{
						taskList.Add(task);
					}
				}
				pTaskList = taskList;
			}
#if DEBUG
			//Show elapsed time spent
			ts = stopwatch.Elapsed;
			Debug.WriteLine(StringTable.GetString(79909) + ts);
			stopwatch.Reset();
			stopwatch.Start();
#endif

			// Determine if we will exceed maximum records is less than one.
			bool bExceededTasksMaximum;
			if (iMaxRecords < 1)
			{
				bExceededTasksMaximum = false;
			}
			else
			{
				bExceededTasksMaximum = (pTaskList != null && pTaskList.Count > 0 && pTaskList.Count > iMaxRecords - 1)? true : false;
			}
			//If we exceed the number of records, we need to remove the last one!
			if (bExceededTasksMaximum)
				pTaskList.Remove(pTaskList.Count - 1);

			//Determine which tables we should join to. For example,
			//if there are no SQL columns relating to the Case table,
			//there is no point in joining to that table!
			bool caseViewTable = false;
			bool oppViewTable = false;
			bool actPlanViewTable = false;
			bool chkBoxMappedToTaskTable = false;
			bool accountManagerViewTable = false;
			Module1.DetermineJoinedTables(cols, ref actPlanViewTable, ref oppViewTable, ref caseViewTable, ref chkBoxMappedToTaskTable, ref accountManagerViewTable);

			AbEntryAccess abEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString); 
			abEntryAccess.OpenDB = false;

			//No more use of taskAccess.
			if(taskAccess != null)
				((IDisposable)taskAccess).Dispose();

			//For each task in the list, we should look it up
			//and fetch it. 
			IEnumerator taskEnumerator = pTaskList.GetEnumerator();

			ArrayList actPlanIdArray = new ArrayList();

			HashSet<string> contactKeySet = new HashSet<string>();
			ArrayList caseReferenceArray = new ArrayList();
			ArrayList oppReferenceArray = new ArrayList();
			HashSet<string> leadReferenceSet = new HashSet<string>();

#if DEBUG
			//Show elapsed time spent
			ts = stopwatch.Elapsed;
			Debug.WriteLine(StringTable.GetString(81866) + ts);
			stopwatch.Reset();
			stopwatch.Start();
#endif
			while(taskEnumerator.MoveNext())
			{
				Task task		= taskEnumerator.Current as Task;
				//Parent Key;
				string parentKey = task.ParentKey.m_sValue;
				//Lead Key;
				string leadKey = task.LeadKey.m_sValue;

				if (!String.IsNullOrEmpty(parentKey))
				{
					MxKey fetchKey = new MxKey(parentKey);
					try
					{
						if (fetchKey.IsForObject(StringTable.GetString(19318)))
						{
							if (!contactKeySet.Contains(parentKey))
							{
								contactKeySet.Add(parentKey);
							}
						}
						else if (fetchKey.IsForObject(StringTable.GetString(19219)))
						{
							if (caseViewTable || chkBoxMappedToTaskTable)
							{
								if(!caseReferenceArray.Contains(parentKey))
									caseReferenceArray.Add(parentKey);
							}
						}
						else if (fetchKey.IsForObject(StringTable.GetString(19326)))
						{
							if (oppViewTable || chkBoxMappedToTaskTable)
							{
								if(!oppReferenceArray.Contains(parentKey))
									oppReferenceArray.Add(parentKey);
							}
						}
						else if (fetchKey.IsForObject(StringTable.GetString(19210)))
						{
							//It's a company.
						}
					}
					catch (Exception)
					{

					}
				}
				//Parent key is empty, check lead key
				else if (!String.IsNullOrEmpty(leadKey))
				{
					MxKey fetchLeadKey = new MxKey(leadKey);
					try
					{
						if (fetchLeadKey.IsForObject(StringTable.GetString(22913)))
						{
							if (!leadReferenceSet.Contains(leadKey))
								leadReferenceSet.Add(leadKey);
						}
					}
					catch (Exception)
					{

					}
				}

				if (actPlanViewTable)
				{
					if (task.PlanId.m_sValue.Length != 0)
					{
						int actSubPlan = task.PlanNumber.m_iValue;
						string actPlanId = ActionPlan.ComposeKey(task.PlanId.m_sValue, actSubPlan);
						if (!actPlanIdArray.Contains(actPlanId))
							actPlanIdArray.Add(actPlanId);
					}
				}
			}
			taskEnumerator.Reset();
#if DEBUG
			//Show elapsed time spent
			ts = stopwatch.Elapsed;
			Debug.WriteLine(StringTable.GetString(81889) + ts);
			stopwatch.Reset();
			stopwatch.Start();
#endif

			string[] contactRefs = new string[contactKeySet.Count];
			int ri = 0;
			foreach(string key in contactKeySet)
			{
				contactRefs[ri++] = MxSearchString.MakeKEY(key);
			}
#if DEBUG
			//Show elapsed time spent
			ts = stopwatch.Elapsed;
			Debug.WriteLine(StringTable.GetString(81919) + ts);
			stopwatch.Reset();
			stopwatch.Start();
#endif
			AbEntryList contacts = null;
			string s = MxSearchString.MakeOR(contactRefs);
#if DEBUG
			//Show elapsed time spent
			ts = stopwatch.Elapsed;
			Debug.WriteLine(StringTable.GetString(81823) + ts);
			stopwatch.Reset();
			stopwatch.Start();
#endif
			if (contactRefs.Length > 0)
				contacts = abEntryAccess.ReadListFull(s, requiredFields, true /* bForRead */, 0);
			contactKeySet.Clear();
#if DEBUG
			//Show elapsed time spent
			ts = stopwatch.Elapsed;
			Debug.WriteLine(StringTable.GetString(81734) + ts);
			stopwatch.Reset();
			stopwatch.Start();
#endif

			string[] caseRefs = new string[caseReferenceArray.Count];
			for (int i = 0; i < caseReferenceArray.Count; ++i)
				caseRefs[i] = (string) caseReferenceArray[i];
			CSCaseList cases = null;
			if (caseRefs.Length > 0)
			{
				try
				{
					CSCaseAccess ca = new CSCaseAccess(this.m_pMaHost, this.m_sLoginString);
					ca.OpenDB = false;
					cases = ca.ReadListFull(MxSearchString.MakeLIST(caseRefs), requiredFields, 0);
#if DEBUG
					//Show elapsed time spent
					ts = stopwatch.Elapsed;
					Debug.WriteLine(StringTable.GetString(81770) + ts);
					stopwatch.Reset();
					stopwatch.Start();
#endif
				}
				catch (Exception)
				{

				}
			}

			string[] opportunityRefs = new string[oppReferenceArray.Count];
			for (int i = 0; i < oppReferenceArray.Count; ++i)
			{
				opportunityRefs[i] = MxSearchString.MakeKEY((string) oppReferenceArray[i]);
			}
			OpportunityList opportunities = null;
			if (opportunityRefs.Length > 0)
			{
				try
				{
					OpportunityAccess oa = new OpportunityAccess(m_pMaHost, m_sLoginString);
					oa.OpenDB = false;
					opportunities = oa.ReadListFull(MxSearchString.MakeOR(opportunityRefs), requiredFields, 0);
#if DEBUG
					//Show elapsed time spent
					ts = stopwatch.Elapsed;
					Debug.WriteLine(StringTable.GetString(81673) + ts);
					stopwatch.Reset();
					stopwatch.Start();
#endif
				}
				catch (Exception)
				{

				}
			}

			//Collect the parents of the contacts, cases and opportunities
			if (contacts != null)
			{
				IEnumerator contactsEnum = contacts.GetEnumerator();
				while(contactsEnum.MoveNext())
				{
					AbEntry ab = contactsEnum.Current as AbEntry;
					if(ab.m_key.IsForObject(StringTable.GetString(17412)))
					{
						string parentCompanyKey = (ab as Contact).ParentKey.m_sValue;
						if (!contactKeySet.Contains(parentCompanyKey))
							contactKeySet.Add(parentCompanyKey);
					}
				}
#if DEBUG
				//Show elapsed time spent
				ts = stopwatch.Elapsed;
				Debug.WriteLine(StringTable.GetString(81712) + ts);
				stopwatch.Reset();
				stopwatch.Start();
#endif
			}
			if (cases != null)
			{
				IEnumerator caseEnum = cases.GetEnumerator();
				while(caseEnum.MoveNext())
				{
					CSCase occase = caseEnum.Current as CSCase;
					bool haveContact = (occase.ContactKey.ToString().Length > 0)? true : false;
					if(haveContact)
					{
						string contactKey = occase.ContactKey.ToString();
						if (!contactKeySet.Contains(contactKey))
							contactKeySet.Add(contactKey);
					}
					else
					{
						if(occase.ParentKey.Length > 0 && !contactKeySet.Contains(occase.ParentKey))
							contactKeySet.Add(occase.ParentKey);
					}
				}
#if DEBUG
				//Show elapsed time spent
				ts = stopwatch.Elapsed;
				Debug.WriteLine(StringTable.GetString(81619) + ts);
				stopwatch.Reset();
				stopwatch.Start();
#endif
			}
			if (opportunities != null)
			{
				IEnumerator opEnum = opportunities.GetEnumerator();
				while(opEnum.MoveNext())
				{
					Opportunity opportunity = opEnum.Current as Opportunity;
					string contactKey = opportunity.ContactKey.ToString();
					bool haveContact = (contactKey.Length > 0)? true : false;
					if(haveContact)
					{
						if (!contactKeySet.Contains(contactKey))
							contactKeySet.Add(contactKey);
					}
					else 
					{
						if(opportunity.ParentKey.Length > 0 && !contactKeySet.Contains(opportunity.ParentKey))
							contactKeySet.Add(opportunity.ParentKey);
					}
				}
#if DEBUG
				//Show elapsed time spent
				ts = stopwatch.Elapsed;
				Debug.WriteLine(StringTable.GetString(81656) + ts);
				stopwatch.Reset();
				stopwatch.Start();
#endif
			}

			contactRefs = new string[contactKeySet.Count];
			ri = 0;
			foreach(string key in contactKeySet)
			{
				contactRefs[ri++] = MxSearchString.MakeKEY(key);
			}

			AbEntryList parentContacts = null;
			s = MxSearchString.MakeOR(contactRefs);
#if DEBUG
			//Show elapsed time spent
			ts = stopwatch.Elapsed;
			Debug.WriteLine(StringTable.GetString(81823) + ts);
			stopwatch.Reset();
			stopwatch.Start();
#endif
			if (contactRefs.Length > 0)
				parentContacts = abEntryAccess.ReadListFull(s, requiredFields, true /* bForRead */, 0);
			contactKeySet.Clear();

			//Handle leads
			string[] leadRefs = new string[leadReferenceSet.Count];
			ri = 0;
			foreach(string key in leadReferenceSet)
			{
				leadRefs[ri++] = MxSearchString.MakeKEY(key);
			}
			LeadList leads = null;
			if (leadRefs.Length > 0)
			{
				try
				{
					LeadAccess leadAccess = new LeadAccess(m_pMaHost, m_sLoginString);
					leadAccess.OpenDB = false;
					leads = leadAccess.ReadListFull(MxSearchString.MakeOR(leadRefs), requiredFields, 0);
				}
				catch (Exception)
				{

				}
			}

#if DEBUG
			//Show elapsed time spent
			ts = stopwatch.Elapsed;
			Debug.WriteLine(StringTable.GetString(81574) + ts);
			stopwatch.Reset();
			stopwatch.Start();
#endif
			ActionPlanList plans = null; 
			if (actPlanIdArray.Count > 0)
			{
				try
				{
					ActionPlanAccess actPlanAccess = new ActionPlanAccess(m_pMaHost, m_sLoginString);
					plans = actPlanAccess.ActionPlanReadList(actPlanIdArray);
				}
				catch (Exception)
				{

				}
			}
#if DEBUG
			//Show elapsed time spent
			ts = stopwatch.Elapsed;
			Debug.WriteLine(StringTable.GetString(81483) + ts);
			stopwatch.Reset();
			stopwatch.Start();
#endif
			AbEntryList cntabs = new AbEntryList();
			Hashtable cntabshash = new Hashtable();
			if(contacts != null)
			{
				IEnumerator contactsEnum = contacts.GetEnumerator();
				while(contactsEnum.MoveNext())
				{
					AbEntry ab = contactsEnum.Current as AbEntry;
					string abkey = AbEntry.ToAbEntryKey(ab.Key);
					cntabshash.Add(abkey, ab);
					cntabs.Add(ab);
				}
			}
			if (parentContacts != null)
			{
				IEnumerator contactsEnum = parentContacts.GetEnumerator();
				while(contactsEnum.MoveNext())
				{
					AbEntry ab = contactsEnum.Current as AbEntry;
					string abkey = AbEntry.ToAbEntryKey(ab.Key);
					if(!cntabshash.Contains(abkey))
					{
						cntabshash.Add(abkey, ab);
						cntabs.Add(ab);
					}
				}
			}
			Hashtable casehash = new Hashtable();
			if(cases != null)
			{
				IEnumerator caseEnum = cases.GetEnumerator();
				while(caseEnum.MoveNext())
				{
					CSCase occase = caseEnum.Current as CSCase;
					casehash.Add(occase.Key, occase);
				}
			}
			Hashtable opphash = new Hashtable();
			if(opportunities != null)
			{
				IEnumerator opEnum = opportunities.GetEnumerator();
				while(opEnum.MoveNext())
				{
					Opportunity opportunity = opEnum.Current as Opportunity;
					opphash.Add(opportunity.Key, opportunity);
				}
			}
			Hashtable planhash = new Hashtable();
			if(plans != null)
			{
				IEnumerator plansEnum = plans.GetEnumerator();
				while(plansEnum.MoveNext())
				{
					ActionPlan actPlan = plansEnum.Current as ActionPlan;
					planhash.Add(actPlan.Key, actPlan);
				}
			}
			Hashtable leadHash = new Hashtable();
			if(leads != null)
			{
				IEnumerator leadEnum = leads.GetEnumerator();
				while(leadEnum.MoveNext())
				{
					Lead olead = leadEnum.Current as Lead;
					leadHash.Add(olead.Key, olead);
				}
			}
#if DEBUG
			//Show elapsed time spent
			ts = stopwatch.Elapsed;
			Debug.WriteLine(StringTable.GetString(81521) + ts);
			stopwatch.Reset();
			stopwatch.Start();
#endif
			Dictionary<string, List<string>> abEntryAccountManagerHash = null;
			// get account manager for Contact/Company
			if (accountManagerViewTable && cntabs.Count > 0)
			{
				abEntryAccountManagerHash = this.GetAbEntryAccountManagerTable(cntabs);
			}

			ArrayList referencedAb = new ArrayList();
			ArrayList referencedParentAb = new ArrayList();
			ArrayList referencedAs = new ArrayList();
			while(taskEnumerator.MoveNext())
			{
				Task task		= taskEnumerator.Current as Task;
				//Parent Key;
				string parentKey = task.ParentKey.m_sValue;
				//Parent contact key;
				string parentContactKey	= task.ParentContactKey.m_sValue;
				//Lead Key;
				string leadKey = task.LeadKey.m_sValue;

				AbEntry parentAbEntry = null;
				Lead	 referenceLead = null;
				CSCase occase = null;
				Opportunity references = null;

				if (!String.IsNullOrEmpty(parentKey))
				{
					MxKey fetchKey = new MxKey(parentKey);
					try
					{
						if (fetchKey.IsForObject(StringTable.GetString(19318)))
						{
							if(cntabshash.Contains(parentKey))
							{
								parentAbEntry = (AbEntry) cntabshash[parentKey];
							}
						}
						else if (fetchKey.IsForObject(StringTable.GetString(19219)))
						{
							if ((caseViewTable || chkBoxMappedToTaskTable) && casehash.Contains(parentKey))
							{
								occase = (CSCase)casehash[parentKey];
							}
						}
						else if (fetchKey.IsForObject(StringTable.GetString(19326)))
						{
							if ((oppViewTable || chkBoxMappedToTaskTable) && opphash.Contains(parentKey))
							{
								references = (Opportunity) opphash[parentKey];
							}
						}
					}
					catch (Exception)
					{

					}

					if (parentAbEntry != null)
					{
						if (parentAbEntry.m_key.IsForObject(StringTable.GetString(17412)))
						{
							string parentCompanyKey = (parentAbEntry as Contact).ParentKey.m_sValue;
							if (cntabshash.Contains(parentCompanyKey))
								referencedParentAb.Add(cntabshash[parentCompanyKey]);
							else if (parentCompanyKey != null && cntabshash.Contains(AbEntry.ToAbEntryKey(parentCompanyKey)))
								referencedParentAb.Add(cntabshash[AbEntry.ToAbEntryKey(parentCompanyKey)]);
							else
								referencedParentAb.Add(StringTable.GetString(81419));
						}
						else
						{
							referencedParentAb.Add(StringTable.GetString(81419));
						}
						referencedAb.Add(parentAbEntry);
					}
					else if (occase != null)
					{
						referencedAb.Add(occase);
						bool haveContact = (occase.ContactKey.ToString().Length > 0)? true : false;
						parentAbEntry = null;
						if(haveContact)
						{
							if(cntabshash.Contains(occase.ContactKey.ToString()))
							{
								parentAbEntry = (AbEntry) cntabshash[occase.ContactKey.ToString()];
							}
							if(parentAbEntry == null)
							{
								if(task.ParentContactKey.m_sValue.Length > 0)
								{
									string[] contactRef = new string[1];
									string pkeyvalue = task.ParentContactKey.m_sValue;
									contactRef[0] = MxSearchString.MakeKEY(pkeyvalue);
									if(contactRef[0].Length > 0)
									{						
										AbEntryList contactList = abEntryAccess.ReadListFull(MxSearchString.MakeOR(contactRef), requiredFields, true /* bForRead */, 0);
										if(contactList != null && contactList.Count > 0)
										{
											parentAbEntry = contactList[0] as AbEntry;
										}
									}
								}
							}
						}
						else
						{
							if(occase.ParentKey.Length > 0 && cntabshash.Contains(occase.ParentKey))
							{
								parentAbEntry = (AbEntry) cntabshash[occase.ParentKey];
							}
						}

						if(parentAbEntry != null) referencedParentAb.Add(parentAbEntry);
						else referencedParentAb.Add(StringTable.GetString(81419));
					}
					else if(references != null)
					{
						parentAbEntry = null;
						referencedAb.Add(references);
						string contactKey = references.ContactKey.ToString();
						bool haveContact = (contactKey.Length > 0)? true : false;
						if(haveContact)
						{
							if(cntabshash.Contains(contactKey))
							{
								parentAbEntry = (AbEntry) cntabshash[contactKey];
							}
							if(parentAbEntry == null)
							{								
								if(task.ParentContactKey.m_sValue.Length > 0)
								{
									string[] contactRef = new string[1];
									string pkeyvalue = task.ParentContactKey.m_sValue;
									contactRef[0] = MxSearchString.MakeKEY(pkeyvalue);
									AbEntryList contactList = abEntryAccess.ReadListFull(MxSearchString.MakeOR(contactRef), requiredFields, true /* bForRead */, 0);
									if(contactList != null && contactList.Count > 0)
									{
										parentAbEntry = contactList[0] as AbEntry;
									}
								}
							}
						}
						else
						{
							if(references.ParentKey.Length > 0 && cntabshash.Contains(references.ParentKey))
							{
								parentAbEntry = (AbEntry) cntabshash[references.ParentKey];
							}
						}

						if(parentAbEntry != null) referencedParentAb.Add(parentAbEntry);
						else referencedParentAb.Add(StringTable.GetString(81419));
					}
					else
					{
						referencedAb.Add(StringTable.GetString(81419));
						referencedParentAb.Add(StringTable.GetString(81419));
					}
				}
				//Parent key is empty, check lead key
				else if (!String.IsNullOrEmpty(leadKey))
				{
					if (leadHash.Contains(leadKey))
					{
						referenceLead = (Lead)leadHash[leadKey];
					}

					if (referenceLead != null)
						referencedAb.Add(referenceLead);
					else
						referencedAb.Add(StringTable.GetString(81419));

					referencedParentAb.Add(StringTable.GetString(81419));
				}
				else
				{
					referencedAb.Add(StringTable.GetString(81419));
					referencedParentAb.Add(StringTable.GetString(81419));
				}

				if (actPlanViewTable && task.PlanId.m_sValue.Length != 0)
				{
					int actSubPlan = task.PlanNumber.m_iValue;
					string actPlanId = ActionPlan.ComposeKey(task.PlanId.m_sValue, actSubPlan);
					if (planhash.ContainsKey(actPlanId))
						referencedAs.Add(planhash[actPlanId]);
					else
						referencedAs.Add(StringTable.GetString(81419));
				}
				else
				{
					referencedAs.Add(StringTable.GetString(81419));
				}
			}
			taskEnumerator.Reset();
#if DEBUG
			//Show elapsed time spent
			ts = stopwatch.Elapsed;
			Debug.WriteLine(StringTable.GetString(81424) + ts);
			stopwatch.Reset();
			stopwatch.Start();
#endif
			//for each task in out list, perform the fancy join that we created
			int count = 0;
			ResourceAccess mResourceAccess = new ResourceAccess(m_pMaHost, m_sLoginString);
			while (taskEnumerator.MoveNext())
			{
				ActionPlan actPlanObject	= null;
				if(actPlanViewTable)
				{
					if(!referencedAs[count].ToString().Equals(StringTable.GetString(81419)))
					{
						actPlanObject = referencedAs[count] as ActionPlan;					
					}
				}

				Task task		= taskEnumerator.Current as Task;
				string prefix		= "";
				string type		= task.GetType().ToString().Replace(StringTable.GetString(80142), prefix) + StringTable.GetString(17522) + prefix;
				int iconType	= task.IconType.m_iValue;
				type += StringTable.GetString(81459) + iconType;
				int alarm		= task.Alarm.m_iValue;
				type += StringTable.GetString(81465) + alarm;

				if(!referencedAb[count].ToString().Equals(StringTable.GetString(81419)))
				{
					MxKey abKey = (referencedAb[count] as MxAbObject).m_key;
					//entry without a parent
					if(abKey.IsForObject(StringTable.GetString(17532)) || abKey.IsForObject(StringTable.GetString(17420)))
					{
						AbEntry abEntry = (referencedAb[count] as AbEntry);
						FillDataTable(dataTable, task, null, abEntry, actPlanObject, pUsersAndGroupsHashTable, pCorporateCurrencyHashTable, pCurrencyPrefixHashTable, cols, durationNames, type, m_oObjectCulture, mResourceAccess, abEntryAccountManagerHash);
					}
					//contact type
					else if(abKey.IsForObject(StringTable.GetString(17412)))
					{
						AbEntry abEntry = (referencedAb[count] as AbEntry);
						AbEntry parentAbEntry = (referencedParentAb[count] as AbEntry);
						FillDataTable(dataTable, task, parentAbEntry, abEntry, actPlanObject, pUsersAndGroupsHashTable, pCorporateCurrencyHashTable, pCurrencyPrefixHashTable, cols, durationNames, type, m_oObjectCulture, mResourceAccess, abEntryAccountManagerHash);					
					}
					//CSCase type
					else if(abKey.IsForObject(StringTable.GetString(19219)))
					{
						CSCase occase = (referencedAb[count] as CSCase);
						AbEntry parentAbEntry = (referencedParentAb[count] as AbEntry);
						FillDataTable(dataTable, task, occase, parentAbEntry, actPlanObject, pUsersAndGroupsHashTable, pCorporateCurrencyHashTable, pCurrencyPrefixHashTable, cols, durationNames, type, m_oObjectCulture, mResourceAccess, abEntryAccountManagerHash);
					}
					//Opporunity type
					else if(abKey.IsForObject(StringTable.GetString(19326)))
					{
						Opportunity references = (referencedAb[count] as Opportunity);
						AbEntry parentAbEntry = (referencedParentAb[count] as AbEntry);
						FillDataTable(dataTable, task, references, parentAbEntry, actPlanObject, pUsersAndGroupsHashTable, pCorporateCurrencyHashTable, pCurrencyPrefixHashTable, cols, durationNames, type, m_oObjectCulture, mResourceAccess, abEntryAccountManagerHash);
					}
					//Lead type
					else if (abKey.IsForObject(StringTable.GetString(22913)))
					{
						prefix = "";
						type = task.GetType().ToString().Replace(StringTable.GetString(80142), prefix) + StringTable.GetString(17522) + prefix;
						iconType	= task.IconType.m_iValue;
						type += StringTable.GetString(81459) + iconType;
						alarm		= task.Alarm.m_iValue;
						type += StringTable.GetString(81344) + alarm;
						Lead lead = (referencedAb[count] as Lead);
						AbEntry leadOwnerAbEntry = (referencedParentAb[count] as AbEntry);		
						FillDataTable(dataTable, task, lead, leadOwnerAbEntry, actPlanObject, pUsersAndGroupsHashTable, pCorporateCurrencyHashTable, pCurrencyPrefixHashTable, cols, durationNames, type, m_oObjectCulture, mResourceAccess, abEntryAccountManagerHash);
					}
				}
				else if(actPlanObject != null)
				{
					FillDataTable(dataTable, task, null, null, actPlanObject, pUsersAndGroupsHashTable, pCorporateCurrencyHashTable, pCurrencyPrefixHashTable, cols, durationNames, type, m_oObjectCulture, mResourceAccess, abEntryAccountManagerHash);
				}
				else
				{
					if(!String.IsNullOrEmpty(task.ParentContactKey.m_sValue))
					{
						FillDataTable(dataTable, task, null, null, null,
							pUsersAndGroupsHashTable, pCorporateCurrencyHashTable, pCurrencyPrefixHashTable, cols, durationNames, type, m_oObjectCulture,
							false, false, false, mResourceAccess, abEntryAccountManagerHash);
					}
					else
					{
						String refKey = task.m_key.ToString();
						FillDataTable(dataTable, task, null,
							pUsersAndGroupsHashTable, pCorporateCurrencyHashTable, pCurrencyPrefixHashTable, cols, durationNames,
							refKey, type, m_oObjectCulture, null, false);
					}
				}

				count++;

				// Do the call back to let the caller know that another record has been added.
				if (onReadViewDelegate != null)
				{
					onReadViewDelegate(count, dataTable, bExceededTasksMaximum);
				}
			}
#if DEBUG
			//Show elapsed time spent
			ts = stopwatch.Elapsed;
			Debug.WriteLine(StringTable.GetString(81356) + ts);
			stopwatch.Reset();
			stopwatch.Start();
#endif

			//We should now have the complete join
			if (abEntryAccess != null)
				((IDisposable)abEntryAccess).Dispose();

			if(bIncludeAppointment)
			{
				String[] apptSearchStringArray;
				char[] semi = { ';' };
				apptSearchStringArray = sApptSearchString.Split(semi);
				if (apptSearchStringArray.Length > 1)
				{
					// This search string contains multiple filter statements.
					// We must remove any duplicate appointments.
					HashSet<string> apptKeyHSet = new HashSet<string>();
					for (int i = 0; i < apptSearchStringArray.Length; i++)
					{
						addAppointmentsToTable(apptSearchStringArray[i], OwnerKey, dataTable, pUsersAndGroupsHashTable, pCorporateCurrencyHashTable,
							pCurrencyPrefixHashTable, cols, m_oObjectCulture, requiredFields, iMaxRecords, ref pApptList, 
							bCarryForwardApp, bCompletedApp, onReadViewDelegate, actPlanViewTable, accountManagerViewTable, apptKeyHSet);
					}
				}
				else
				{
					addAppointmentsToTable(sApptSearchString, OwnerKey, dataTable, pUsersAndGroupsHashTable, pCorporateCurrencyHashTable,
						pCurrencyPrefixHashTable, cols, m_oObjectCulture, requiredFields, iMaxRecords, ref pApptList, 
						bCarryForwardApp, bCompletedApp, onReadViewDelegate, actPlanViewTable, accountManagerViewTable, null);
				}
#if DEBUG
				//Show elapsed time spent
				ts = stopwatch.Elapsed;
				Debug.WriteLine(StringTable.GetString(81384) + ts);
				stopwatch.Reset();
				stopwatch.Start();
#endif
			}

#if DEBUG
			stopwatch.Stop();
#endif

			dataTable.CaseSensitive = true;
			return (dataTable);
		}
	}
}
