using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Resources;

using BridaTix;

namespace Valraria.Data
{
	/// <summary>
	/// Summary description for OpportunityAccess.
	/// </summary>
	public partial class OpportunityAccess : MxAbAccessFiscal
	{
		#region List and notification helpers
        /// <summary>
        /// Sorts step IDs into three lists. A source ID that is also in the target goes to
        /// updateIDs, otherwise to deleteFromTargetIDs. A target ID that is in neither list goes to
        /// addToTargetIDs. The matching uses m_iValue, but the lists store the ToString() form. The
        /// lists are appended to and never cleared, so IDs already in them count in the second
        /// pass.
        /// </summary>
        private void MigrateList(OpportunityStepList sourceList, OpportunityStepList targetList, ref ArrayList addToTargetIDs, ref ArrayList deleteFromTargetIDs, ref ArrayList updateIDs)
        {
            foreach (OpportunityStep s in sourceList)
            {
                bool match = false;
                foreach (OpportunityStep S in targetList)
                {
                    // Matching is by the integer ID value only. Each source step is compared
                    // against every target step, so the cost is source count times target count.
                    if (s.OpportunityStepId.m_iValue == S.OpportunityStepId.m_iValue)
                    {
                        match = true;
                        break;
                    }
                }
                if (match == true)
                    updateIDs.Add(s.OpportunityStepId.ToString());
                else
                    deleteFromTargetIDs.Add(s.OpportunityStepId.ToString());
            }
            // A target ID already recorded by the source pass is skipped. Only IDs that exist in
            // the target alone are added. With source {1,2} and target {2,3}, update gets 2,
            // delete gets 1 and add gets 3.
            foreach (OpportunityStep t in targetList)
            {
                if (updateIDs.Contains(t.OpportunityStepId.ToString()))
                    continue;
                else if (deleteFromTargetIDs.Contains(t.OpportunityStepId.ToString()))
                    continue;
                else
                    addToTargetIDs.Add(t.OpportunityStepId.ToString());
            }
        }
        /// <summary>
        /// Same three-way sort as the step overload, applied to success-factor IDs.
        /// </summary>
        private void MigrateList(OpportunitySuccessFactorList sourceList, OpportunitySuccessFactorList targetList, ref ArrayList addToTargetIDs, ref ArrayList deleteFromTargetIDs, ref ArrayList updateIDs)
        {
            foreach (OpportunitySuccessFactor s in sourceList)
            {
                bool match = false;
                foreach (OpportunitySuccessFactor S in targetList)
                {
                    if (s.OpportunitySuccessFactorId.m_iValue == S.OpportunitySuccessFactorId.m_iValue)
                    {
                        match = true;
                        break;
                    }
                }
                if (match == true)
                    updateIDs.Add(s.OpportunitySuccessFactorId.ToString());
                else
                    deleteFromTargetIDs.Add(s.OpportunitySuccessFactorId.ToString());
            }
            foreach (OpportunitySuccessFactor t in targetList)
            {
                if (updateIDs.Contains(t.OpportunitySuccessFactorId.ToString()))
                    continue;
                else if (deleteFromTargetIDs.Contains(t.OpportunitySuccessFactorId.ToString()))
                    continue;
                else
                    addToTargetIDs.Add(t.OpportunitySuccessFactorId.ToString());
            }
        }
        /// <summary>
        /// Same three-way sort as the step overload, applied to role IDs.
        /// </summary>
        private void MigrateList(OpportunityRoleList sourceList, OpportunityRoleList targetList, ref ArrayList addToTargetIDs, ref ArrayList deleteFromTargetIDs, ref ArrayList updateIDs)
        {
            foreach (OpportunityRole s in sourceList)
            {
                bool match = false;
                foreach (OpportunityRole S in targetList)
                {
                    if (s.OpportunityRoleId.m_iValue == S.OpportunityRoleId.m_iValue)
                    {
                        match = true;
                        break;
                    }
                }
                if (match == true)
                    updateIDs.Add(s.OpportunityRoleId.ToString());
                else
                    deleteFromTargetIDs.Add(s.OpportunityRoleId.ToString());
            }
            foreach (OpportunityRole t in targetList)
            {
                if (updateIDs.Contains(t.OpportunityRoleId.ToString()))
                    continue;
                else if (deleteFromTargetIDs.Contains(t.OpportunityRoleId.ToString()))
                    continue;
                else
                    addToTargetIDs.Add(t.OpportunityRoleId.ToString());
            }
        }

		/// <summary>
        /// Get the list of 'monitored users' or 'owner and monitored users' that need to be notified of a 
        /// change to an Opportunity full-detail record. It might be the case that the _additional_ e-mail recipients
        /// are also in the 'monitored users' list, but we want to the semi-colon-separated string to be distinct.
        /// </summary>
        internal void GetNotificationEmailList(Opportunity oppRecord)
        {
            // Works only when both cached strings are empty. If either has been filled by an
            // earlier call, nothing is rebuilt.
            if (0 != m_sNotifyFromAddress.Length || 0 != m_sNotifyToList.Length)
                return;

            IOppLink pOppLink = m_pMaHost.CreateObject(ar.coe(82891), m_sLoginString) as IOppLink;
            UserAccess l_ua = new UserAccess(m_pMaHost, m_sLoginString);
            User l_user;

            try
            {
                // Always true once the early return above has passed. The logged-in user's address
                // is put into m_sNotifyFromAddress first.
                if ((0 == m_sNotifyFromAddress.Length))
                {
                        l_user = GetLoggedInUser(m_sLoginString);
                        string l_sLoggedInUserEmailAddr = l_user.Details.EmailAddress.m_sValue;
                        Email.AddToEmailAddressString(ref m_sNotifyFromAddress, l_user.DisplayName, l_sLoggedInUserEmailAddr);
                }

                int iType = 0;
                switch (oppRecord.NotifyFlag.m_iValue)
                {
                    // Notification flags map to link types: group is 24, monitored individuals is
                    // 25.
                    case (int)Email.NoteNotification.Notify_Group:
                        iType = 24;
                        break;
                    case (int)Email.NoteNotification.Notify_Monitored_Individuals:
                        iType = 25;
                        break;
                    case (int)Email.NoteNotification.No_Notification:
                    default:
                        // With no notification, or an unknown flag, the recipient string is
                        // cleared and the link object is released before returning.
                        m_sNotifyToList = "";
                        MxAccess.ReleaseComObject(pOppLink);
                        return;
                }
                // Type 25 first takes recipients from the record's own MonitoringUsers list. The
                // link table is queried only if that list produced no address.
                if (25 == iType && (0 == m_sNotifyToList.Length))
                {
                    foreach (string sPpltUserID in oppRecord.MonitoringUsers)
                    {
                            string sPpltUserKey = MxSearchString.MakeKEY(sPpltUserID);
                            // Reads at most one user per key. IDs that match no user are skipped
                            // without error.
                            UserList l_userList = l_ua.ReadList(sPpltUserKey, 1);
                            if (l_userList.Count > 0)
                            {
                                l_user = l_userList[0];
                                string l_sEmailAddress = l_user.Details.EmailAddress.m_sValue;
                                Email.AddToEmailAddressString(ref m_sNotifyToList, l_user.DisplayName, l_sEmailAddress, TYPE_DISPLAYNAME );
                            }
                    }
                }

                if ((0 == m_sNotifyToList.Length))
                {
                    pOppLink.Clear();
                    pOppLink.Type = iType;
                    // Only type 25 links are filtered by opportunity ID. Type 24 selects every
                    // group link of that type.
                    if (25 == iType)
                    {
                        string sOppId = oppRecord.OpportunityId.m_sValue;
                        pOppLink.Opp_Id = sOppId;
                    }
                    bool bOk = pOppLink.Select(0);
                    if (true == bOk)
                    {
                        // do/while is used because a successful Select(0) already points at the
                        // first row.
                        do
                        {
                            MxKey pMxKey = new MxKey();
                            string sKey = null;
                            pMxKey.ObjectName = m_sMOB_Person;
                            pMxKey.Value = pOppLink.Client_Id;
                            sKey = MxSearchString.MakeKEY(pMxKey.ToString());
                            UserList l_userList = l_ua.ReadList(sKey, 1);
                            if (l_userList.Count > 0)
                            {
                                l_user = l_userList[0];
                                string l_sEmailAddress = l_user.Details.EmailAddress.m_sValue;
                                Email.AddToEmailAddressString(ref m_sNotifyToList, l_user.DisplayName, l_sEmailAddress, TYPE_DISPLAYNAME);
                            }
                        } while (pOppLink.GetNext());
                        pOppLink.EndSelect();
                    }
                    else if (2007 != pOppLink.GetLastEventCode())
                    {
                        throw new MxMaAccessReadException(pOppLink.GetLastEventDesc());
                    }
                }
            }
            catch (COMException comEx)
            {
                // The COM exception is rewrapped. On this path, and on the read-exception path,
                // pOppLink is not released.
                throw new MxMaAccessComException(comEx.ToString());
            }

            MxAccess.ReleaseComObject(pOppLink);
        }

        /// <summary>
        /// Get the list of 'monitored users' or 'owner and monitored users' that need to be notified of a 
        /// change to an Opportunity full-detail record.
        /// </summary>
        internal List<User> GetNotificationUserList(Opportunity oppRecord, bool autoUpdateReportsAndNotifications)
        {
            // An empty list is returned when notifications are off. Callers get an empty list,
            // never null.
            List<User> userList = new List<User>();

            if (oppRecord.NotifyFlag.m_iValue == (int)Email.NoteNotification.No_Notification)
                return userList;

            MonitoringRuleAccess monitoringRuleAccess = new MonitoringRuleAccess(m_pMaHost, m_sLoginString);
            try
            {
                UserAccess l_ua = new UserAccess(m_pMaHost, m_sLoginString);
                IOppLink pOppLink = m_pMaHost.CreateObject(ar.coe(82891), m_sLoginString) as IOppLink;

                pOppLink.Clear();
                if (oppRecord.NotifyFlag.m_iValue == (int)Email.NoteNotification.Notify_Monitored_Individuals)
                {
                    pOppLink.Type = 25;
                    string str = oppRecord.OpportunityId.m_sValue;
                    pOppLink.Opp_Id = str;
                }
                else
                    pOppLink.Type = 24;

                if (pOppLink.Select(0))
                {
                    do
                    {
                        bool sendNotification;
                        MxKey mxKey = new MxKey();
                        string sKey = null;
                        mxKey.ObjectName = m_sMOB_Person;
                        mxKey.Value = pOppLink.Client_Id;

                        // Without a monitoring rule for this person, they are notified. With a
                        // rule, the rule decides.
                        MonitoringRule rule = monitoringRuleAccess.Read(mxKey.ToString(), MonitoringRuleType.Opportunity);
                        sendNotification = rule == null;

                        if (rule != null)
                        {
                            // With auto-update on, the opportunity must match the rule's criteria.
                            // Otherwise the rule's note-change flag alone decides.
                            if (autoUpdateReportsAndNotifications)
                            {
                                sendNotification = MonitoringRule.HasMonitoredChanges(rule, oppRecord);
                            }
                            else
                            {
                                sendNotification = rule.RecvNotificationOnNoteChanges.Value;
                            }
                        }

                        // continue inside do/while jumps to the GetNext() condition, so skipped
                        // people still advance the cursor.
                        if (!sendNotification)
                            continue;

                        sKey = MxSearchString.MakeKEY(mxKey.ToString());
                        UserList uList = l_ua.ReadList(sKey, 1);
                        // Unlike the e-mail list, a null result from ReadList is also guarded
                        // here.
                        if (uList != null && uList.Count > 0)
                        {
                            userList.Add(uList[0]);
                        }
                    } while (pOppLink.GetNext());
                    pOppLink.EndSelect();
                }

                MxAccess.ReleaseComObject(pOppLink);
            }
            catch (COMException comEx)
            {
                throw new MxMaAccessComException(comEx.ToString());
            }
            return userList;
        }

        internal List<User> GetNotificationUserList(Opportunity oppRecord)
        {
            // Defaults to matching each monitoring rule against the record.
            return GetNotificationUserList(oppRecord, true);
        }

        /// <summary>
        /// Get the e-mail notification body for a broadexed, full-detail changed notification e-mail.
        /// </summary>
        internal string GetNotificationEmailBody(ResourceManager rm, Opportunity oppRecord, string sChangesList,
            string source_rels, string target_rels, 
            string source_steps, string target_steps,
            string source_sfs, string target_sfs,
            string sDisplayChanges)
        {
            System.Text.StringBuilder sbResult = new System.Text.StringBuilder();
            string sEmptyDivEnd = "</div>";
            string sEmptyDiv = "<div>";

            // Each section is added only when its text is non-empty. An empty argument omits both
            // the heading and its div. A null argument throws.
            if (0 < sChangesList.Length)
                sbResult.Append(oppRecord.CreateBidiNotification(rm, "OpportunityChangesHtml") + sEmptyDiv + sChangesList + sEmptyDivEnd);

            if (0 < source_rels.Length)
                sbResult.Append(oppRecord.CreateBidiNotification(rm, "OpportunityRoleChangesHtml") + sEmptyDiv + source_rels + sEmptyDivEnd);

            if (0 < target_rels.Length)
                sbResult.Append(oppRecord.CreateBidiNotification(rm, "OpportunityRoleChangesAfterHtml") + sEmptyDiv + target_rels + sEmptyDivEnd);

            if (0 < source_steps.Length)
                sbResult.Append(oppRecord.CreateBidiNotification(rm, "OpportunityStepChangesHtml") + sEmptyDiv + source_steps + sEmptyDivEnd);

            if (0 < target_steps.Length)
                sbResult.Append(oppRecord.CreateBidiNotification(rm, "OpportunityStepChangesAfterHtml") + sEmptyDiv + target_steps + sEmptyDivEnd);

            if (0 < source_sfs.Length)
                sbResult.Append(oppRecord.CreateBidiNotification(rm, "OpportunitySuccessFactorChangesHtml") + sEmptyDiv + source_sfs + sEmptyDivEnd);

            if (0 < target_sfs.Length)
                sbResult.Append(oppRecord.CreateBidiNotification(rm, "OpportunitySuccessFactorChangesAfterHtml") + sEmptyDiv + target_sfs + sEmptyDivEnd);

            if (0 < sDisplayChanges.Length)
                sbResult.Append(oppRecord.CreateBidiNotification(rm, "Changes") + sEmptyDiv + sDisplayChanges + sEmptyDivEnd);

            return sbResult.ToString();
        }

        /// <summary>
        /// Get the e-mail notification body for a new opportunity notification.
        /// </summary>
        internal string GetNotificationEmailBody(ResourceManager rm, Opportunity oppRecord, string addChangesList)
        {
            string sEmptyDivEnd = "</div>";
            
            StringBuilder messageBuffer = new StringBuilder();
            // This body opens with a closing div and has no opening one. The changes list is
            // wrapped in a second closing div.
            messageBuffer.Append(oppRecord.CreateBidiNotification(rm,
                "NewOpportunityNotificationTextHtml"));
            messageBuffer.Append(sEmptyDivEnd);
            messageBuffer.Append(addChangesList);
            messageBuffer.Append(sEmptyDivEnd);
            return messageBuffer.ToString();
        }
		#endregion

		#region Constructor and overrides
		/// <summary>
		/// Constructor.
		/// </summary>
		public OpportunityAccess(BridaTix.IMaHost pMaHost, string sLoginString)
		{
            // Set only after every COM object is created. If any step throws, the finally block
            // disposes the base so a half-built instance releases its resources.
            bool bCallBaseDispose = false;

            try 
            { 
                this.InitAbFields(ref pMaHost, sLoginString); 
			
                m_opportunity = pMaHost.CreateObject(ar.coe(19326), sLoginString) as BridaTix.IOpportunity;
                m_oppSearcher = pMaHost.CreateObject(m_sMOB_OppSearcher, sLoginString) as BridaTix.IOppSearcher;
                m_oppLink = pMaHost.CreateObject(ar.coe(82891), sLoginString) as BridaTix.IOppLink;
                m_account = pMaHost.CreateObject(ar.coe(52448), sLoginString) as BridaTix.IAccount;

                m_partnerSearcher = pMaHost.CreateObject(m_sMOB_PartnerSearcher, sLoginString) as BridaTix.IPartnerSearcher;
                
                m_opportunityTable = pMaHost.CreateObject(ar.coe(65662), sLoginString) as BridaTix.IOpportunityTbl;

                // These must start empty. GetNotificationEmailList fills m_sNotifyFromAddress and m_sNotifyToList only while
                // both are empty.
                m_sNotifyFromAddress = "";
                m_sNotifyToList = "";
                m_sStatusSubject_OppStatusChanged = "";
                m_OldOwnerId = "";

                bCallBaseDispose = true;
           }
           finally
           {
              if (!bCallBaseDispose) 
                 base.Dispose(true);
           }
		}  // public OpportunityAccess function

        /// <summary>
        /// m_opportunity and m_oppSearcher are cleared before release. The other objects are released as they are.
        /// </summary>
        private void DisposeMaAccessResources()
        {
            this.m_opportunity.Clear();
            this.m_oppSearcher.Clear();
            MxAccess.ReleaseComObject(this.m_opportunity);
            MxAccess.ReleaseComObject(this.m_oppSearcher);
            MxAccess.ReleaseComObject(this.m_oppLink);
            MxAccess.ReleaseComObject(this.m_account);
            MxAccess.ReleaseComObject(this.m_partnerSearcher);
            MxAccess.ReleaseComObject(this.m_opportunityTable);
        }

		#endregion

		#region Opportunity Search/List/Read Methods

		/// <summary>
		/// Returns a collection of opportunities found by search
		/// </summary>
		/// <param name="sSearchString">The Valraria Search String</param>
		/// <param name="iMaxRecords">Number of Records to return, 0 for unlimited</param>
		/// <returns>An Opportunity List</returns>
		public OpportunityList ReadList(string sSearchString, int iMaxRecords)
		{
			// Passes an empty extra-field list, so only the standard fields are read.
			ArrayList extra = new ArrayList();
			return this.ReadListFull(sSearchString, extra, iMaxRecords);
		}  // ReadList function

		/// <summary>
		/// Returns a collection of opportunities found by search
		/// </summary>
		/// <param name="sSearchString">The Valraria Search String</param>
		/// <returns>An Opportunity List</returns>
		public OpportunityList ReadList(string sSearchString)
		{
			return this.ReadList(sSearchString, 0);
		}  //  ReadList function

		/// <summary>
		/// Returns all opportunities
		/// </summary>
		/// <returns>An Opportunity List</returns>
		public OpportunityList ReadList()
		{
			// An empty search string with 0 as the limit returns every opportunity.
			return this.ReadList("", 0);
		}  // ReadList function

		/// <summary>
		/// Returns a list of keys to the records found by search
		/// </summary>
		/// <param name="sSearchString">The Valraria Search String</param>
		/// <returns>An ArrayList containing the keys of the matching records</returns>
		public ArrayList ReadKeyList(string sSearchString)
		{
			return this.ReadKeyList(sSearchString, 0);
		}  // ReadKeyList function

		#endregion

		#region Opportunity Search (old-fashioned, notification e-mail notification)

		/// <summary>
		/// Read the list of data Options for the given Opportunity field based on its 
		/// defined list in the system.
		/// </summary>
		internal OptionList ReadOptionList(int iOptionListID)
		{
			 // A blank integer field is built only to carry the option-list ID into
			 // OptionAccess.ReadList.
			 MxInteger mxInteger = new MxInteger("", "", 0, 0, false);
			OptionAccess optionAccess = new OptionAccess(m_pMaHost, m_sLoginString);
			mxInteger.m_iOptionListId = iOptionListID;
			return optionAccess.ReadList(mxInteger);
		}

		/// <summary>
		/// Collect the entries linked to the given opportunities (link types 8 and 20) and the
		/// names of those entries, as a data set of single-row dictionaries.
		/// </summary>
		internal ValueDataSet ReadOpportunityLinkedEntries(OpportunityList opportunities)
		{
			Dictionary<string, List<string>> linksType20 = new Dictionary<string, List<string>>();
			Dictionary<string, List<string>> linksType8 = new Dictionary<string, List<string>>();
			Dictionary<string, List<string>> entryDetails = new Dictionary<string, List<string>>();

			// Opportunity IDs in batches of 512.
			List<EntryIdentityBuf> oppBuffers = new List<EntryIdentityBuf>();
			EntryIdentityBuf oppBuffer = null;
			// Splits the IDs into buffers of 512. A new buffer starts on the next item after one
			// fills, so 1025 opportunities give buffers of 512, 512 and 1. An empty list gives no
			// buffers and no query.
			for (int iIndex = 0; iIndex < opportunities.Count; iIndex++)
			{
				if (oppBuffer == null)
				{
					oppBuffer = new EntryIdentityBuf();
					oppBuffers.Add(oppBuffer);
				}
				oppBuffer.Add(opportunities[iIndex].OpportunityId.m_sValue, 0);
				if (oppBuffer.Buffer.Count == 512)
					oppBuffer = null;
			}

			Dictionary<string, EntryIdentity> linkedEntries = new Dictionary<string, EntryIdentity>();
			foreach (EntryIdentityBuf buffer in oppBuffers)
			{
				StringBuilder sbOppIds = new StringBuilder();
				bool bFirst = true;
				foreach (EntryIdentity oppIdentity in buffer.Buffer)
				{
					if (!bFirst)
						sbOppIds.Append(",");
					string sQuote = "'";
					// Each ID is quoted and joined with commas, e.g. '7','9', for the Opp_Id enum
					// filter.
					sbOppIds.Append(sQuote + oppIdentity.ID + sQuote);
					bFirst = false;
				}

				if (sbOppIds.Length > 0)
				{
					m_oppLink.Clear();
					m_oppLink.SetEnumValue("Opp_Id", sbOppIds.ToString());
					if (m_oppLink.Select(0))
					{
						do
						{
							// Only link types 8 and 20 are kept. Other link rows from the same
							// select are ignored.
							if (m_oppLink.Type == 8 || m_oppLink.Type == 20)
							{
								string sOppKey = string.Format("{0}", m_oppLink.Opp_Id);
								// Entry key is "client|contact". It groups links per opportunity
								// and de-duplicates entries across every batch.
								string sEntryKey = string.Format("{0}|{1}", m_oppLink.Client_Id, m_oppLink.Contact_Number);
								if (m_oppLink.Type == 8)
								{
									if (linksType8.ContainsKey(sOppKey))
										linksType8[sOppKey].Add(sEntryKey);
									else
										linksType8.Add(sOppKey, new List<string> { sEntryKey });
								}
								else if (m_oppLink.Type == 20)
								{
									if (linksType20.ContainsKey(sOppKey))
										linksType20[sOppKey].Add(sEntryKey);
									else
										linksType20.Add(sOppKey, new List<string> { sEntryKey });
								}

								// Each entry is fetched once, even when several opportunities link
								// to it.
								if (!linkedEntries.ContainsKey(sEntryKey))
									linkedEntries.Add(sEntryKey, new EntryIdentity(m_oppLink.Client_Id, m_oppLink.Contact_Number));
							}
						} while (m_oppLink.GetNext());
					}
				}
			}

			// Linked entries in batches of 512.
			List<EntryIdentityBuf> entryBuffers = new List<EntryIdentityBuf>();
			EntryIdentityBuf entryBuffer = null;
			foreach (EntryIdentity entryIdentity in linkedEntries.Values)
			{
				if (entryBuffer == null)
				{
					entryBuffer = new EntryIdentityBuf();
					entryBuffers.Add(entryBuffer);
				}
				entryBuffer.Add(entryIdentity);
				// Same 512-per-batch split as above, here for the entry identities sent to
				// SelectWithList.
				if (entryBuffer.Buffer.Count == 512)
					entryBuffer = null;
			}

			BridaTix.IAccount pAccount = m_pMaHost.CreateObject(ar.coe(52448), m_sLoginString) as BridaTix.IAccount;
			foreach (EntryIdentityBuf buffer in entryBuffers)
			{
				pAccount.Clear();
				byte[] abEntryList = buffer.ToArray();
				if (pAccount.SelectWithList(abEntryList))
				{
					do
					{
						string sEntryKey = string.Format("{0}|{1}", pAccount.Client_Id, pAccount.Contact_Number);
						List<string> details = new List<string>();
						details.Add(pAccount.Record_Type);
						details.Add(pAccount.First_Name);
						details.Add(pAccount.Initial);
						details.Add(pAccount.Name);
						// The first row for a key wins. Details are Record_Type, First_Name,
						// Initial and Name, in that order.
						if (!entryDetails.ContainsKey(sEntryKey))
							entryDetails.Add(sEntryKey, details);
					} while (pAccount.GetNext());
				}
			}

			ValueDataSet result = new ValueDataSet();
			result.AddSingleRowDictionary("Entries", entryDetails);
			result.AddSingleRowDictionary("OppLinksType8", linksType8);
			result.AddSingleRowDictionary("OppLinksType20", linksType20);

			MxAccess.ReleaseComObject(pAccount);

			return result;
		}

		public OptionList ReadSalesTeamList()
		{
			return this.ReadSalesTeamList(false);
		}

		/// <summary>
		/// Get a list of Sales Teams that are the union of all Valraria Teams for the current 
		/// logged-in user and all Valraria 'Sales Team' definitions.
		/// </summary>
		internal OptionList ReadSalesTeamList(bool bGetTeamOfCurrentUserOnly)
		{
            OptionList pOptionListResult = new OptionList();

            BridaTix.ITeam pTeam = m_pMaHost.CreateObject(this.m_sMOB_Team, m_sLoginString) as BridaTix.ITeam;
			BridaTix.ITeamMember pTeamMember = m_pMaHost.CreateObject(this.m_sMOB_TeamMember, m_sLoginString) as BridaTix.ITeamMember;

			User l_user = GetLoggedInUser(m_sLoginString);
			MxKey pMxKey = new MxKey();

			// The Default behaviour: Get all sales teams that this user is a member of, and the global ones.
			SortedList htLookup = new SortedList();

            // Users who may modify others' private entries skip the membership filter and see
            // every sales team, unless the current-user-only mode is asked for.
            if (bGetTeamOfCurrentUserOnly || !l_user.Rights.AllowModifyOtherUsersPrivateEntries.Value)
			{
               pTeamMember.Clear();
					pTeamMember.Team_Type = 0;  // Sales Team
					pTeamMember.Owner_Id = l_user.UserId.m_sValue;
					pTeamMember.Dynamic_Team = 0;  // Regular Sales Team
					if (pTeamMember.Select(0))
					{
						do
						{
							// SortedList rejects duplicate keys, so each team ID is added only
							// once.
							if (false == htLookup.Contains(System.Convert.ToString(pTeamMember.Team_Id)))
								htLookup.Add(System.Convert.ToString(pTeamMember.Team_Id), System.Convert.ToString(pTeamMember.Team_Id));  // Value
						} while (pTeamMember.GetNext());
						pTeamMember.EndSelect();
					}
			}

			pTeam.Clear();
				pTeam.Rec_Id = 1;
				pTeam.Team_Type = 0;  // Sales Team
				pTeam.Dynamic_Team = 0;  // Regular Sales Team
         // Restricts the team query to the collected IDs. With no memberships, team ID -5 is used
         // so that no team can match.
         if (bGetTeamOfCurrentUserOnly || !l_user.Rights.AllowModifyOtherUsersPrivateEntries.Value)
         {
            if (0 < htLookup.Values.Count)
               pTeam.SetEnumValue(Team.m_sPOpp_TeamId_Field, JoinValues(htLookup));
            else
               pTeam.Team_Id = -5;
               
         }

			if (pTeam.Select(0))
			{
				do
				{
					// Rows with a non-positive ID or an empty name are dropped.
					if (0 < pTeam.Team_Id && 0 < pTeam.Name.ToString().Length)
					{
						pMxKey = new MxKey();
						pMxKey.ObjectName = m_sMOB_SalesTeam;
						pMxKey.Value = System.Convert.ToString(pTeam.Team_Id);

						pOptionListResult.Add(new Option(0, pTeam.Name.ToString(), pMxKey.ToString()));
					}
				} while (pTeam.GetNext());
				pTeam.EndSelect();
			}

			MxAccess.ReleaseComObject(pTeam);
			MxAccess.ReleaseComObject(pTeamMember);

			return pOptionListResult;
		}

		/// <summary>
		/// After completing the editing of an existing Opportunity, update the 'stage division suggestions'.
		/// </summary>
		internal void UpdateStage(Opportunity targetRecord, string stageDivisionTitle, string specificStageDivision)
		{
			ISalesProcessTbl pSalesProcessTbl = m_pMaHost.CreateObject(m_sMOB_SalesProcessTbl, m_sLoginString) as BridaTix.ISalesProcessTbl;
			ISalesProcessStageTbl pSalesProcessStageTbl = m_pMaHost.CreateObject(m_sMOB_SalesProcessStageTbl, m_sLoginString) as BridaTix.ISalesProcessStageTbl;

			System.Resources.ResourceManager rm = new System.Resources.ResourceManager("Valraria.Data.Resources.AfxStr", this.GetType().Assembly);

			System.DateTime transactionDateUtc = GetCurrentUtcTimeAsDateTime();

			MxKey myMxKey = new MxKey(specificStageDivision);
			// The stage key must be a sales-process-stage key. Any other key throws
			// MxKeyTypeException.
			if (myMxKey.IsForObject(m_sMOB_SalesProcessStage))
			{
				int myStageRecordID = System.Convert.ToInt32(myMxKey.Value);
				string pTargetStageID = null, pTargetStageDescriptionIfMissing = null;
				int pTargetStageNumber = 0, pTargetStageProbability = 0;
				string ts;
				int tn;

				// Get Target Process Description etc...
				pSalesProcessTbl.Clear();
				SalesProcess.PopulatePhysicalDataObjectWithKeys(ref pSalesProcessTbl, stageDivisionTitle);
				pSalesProcessTbl.Type = 0;  // IProcess::kTGetProcess
				if (pSalesProcessTbl.Select(0))
				{
					string sSourceProcessDescription = pSalesProcessTbl.Description;
					string sSourceProcessID = pSalesProcessTbl.Process_Id;
					int iSourceProcessNumber = pSalesProcessTbl.Process_Number;
					pSalesProcessTbl.EndSelect();

					// An opportunity ID starting with "&&" uses the source process directly. Any
					// other ID gets its own copy of the process and all of its stages.
					if (m_opportunity.Opp_Id.StartsWith("&&"))
					{
						ts = sSourceProcessID;
						tn = iSourceProcessNumber;

						// Get Target Stage Description etc...
						pSalesProcessStageTbl.Clear();
						pSalesProcessStageTbl.Process_Id = sSourceProcessID;
						pSalesProcessStageTbl.Process_Number = iSourceProcessNumber;
						if (pSalesProcessStageTbl.Select(0))
						{
							do
							{
								// No break here, so if several rows share this Record_Id, the last
								// one wins. If none match, the stage ID stays null and the number
								// and probability stay 0.
								if (pSalesProcessStageTbl.Record_Id == myStageRecordID)
								{
									pTargetStageID = pSalesProcessStageTbl.Stage_Id;
									pTargetStageDescriptionIfMissing = pSalesProcessStageTbl.Description;

									pTargetStageNumber = pSalesProcessStageTbl.Stage_Number;
									pTargetStageProbability = pSalesProcessStageTbl.Probability_Close;
								}
							} while (pSalesProcessStageTbl.GetNext());

							pSalesProcessStageTbl.EndSelect();
						}
					}
					else
					{
						/* Insert a new copy record, and insert new copy of the stages for the contextual Opportunity, then keek your
							* pointer as the target process ID et al for the Opportunity record. The goal is to have the Opportunity
							* be attached to a sales process stage 'global library shell' that is global within itself for future guided
							* selling.*/
						// Make copy of full sales process:
						pSalesProcessTbl.Clear();
						pSalesProcessTbl.Type = 1; // IProcess::kTNewProcess
						pSalesProcessTbl.Description = sSourceProcessDescription;

						//Record Triple Identifiers for original process so that stages can be tied to it.
						pSalesProcessTbl.Original_Process_Id = sSourceProcessID;
						pSalesProcessTbl.Original_Process_Number = iSourceProcessNumber;
						// After Insert the table holds the new process's ID and number, which are
						// read back next as the target.
						pSalesProcessTbl.Insert();

						ts = pSalesProcessTbl.Process_Id;
						tn = pSalesProcessTbl.Process_Number;

						// Make copy of stages for the sales process which is complete in and of itself, to be contextual
						// to the Opportunity on save.
						SalesProcessStageList pSalesProcessStageList = new SalesProcessStageList();

						// logic: make the full set of stages available in this new process, for guided selling.
						// Copy the process that has a stage for this Opportunity.
						pSalesProcessStageTbl.Clear();
						pSalesProcessStageTbl.Process_Id = sSourceProcessID;
						pSalesProcessStageTbl.Process_Number = iSourceProcessNumber;
						if (pSalesProcessStageTbl.Select(0))
						{
							do
							{
								SalesProcessStage s = new SalesProcessStage();
								// Only stages that build from the buffer are copied or can become
								// the target stage.
								if (s.PopulateByPhysicalDataObject(pSalesProcessStageTbl))
								{
									pSalesProcessStageList.Add(s);

									// Is it the activated stage?
									// Also, for good measure adopt it as the desired stage:
									if (pSalesProcessStageTbl.Record_Id == myStageRecordID)
									{
										pTargetStageID = pSalesProcessStageTbl.Stage_Id;
										pTargetStageDescriptionIfMissing = pSalesProcessStageTbl.Description;

										pTargetStageNumber = pSalesProcessStageTbl.Stage_Number;
										pTargetStageProbability = pSalesProcessStageTbl.Probability_Close;
									}
								}
							} while (pSalesProcessStageTbl.GetNext());
							// The select must end before the same table object is reused for the
							// inserts below.
							pSalesProcessStageTbl.EndSelect();


							// Create the local copy for the Opportunity:
							foreach (SalesProcessStage s in pSalesProcessStageList)
							{
								pSalesProcessStageTbl.Clear();
								pSalesProcessStageTbl.Process_Id = ts;
								pSalesProcessStageTbl.Process_Number = tn;

								// this is useful to have a unique ID to the Opportunities' contextual process that refreshes based on a full library, not just a few miss-match stages.
								pSalesProcessStageTbl.Original_Process_Id = sSourceProcessID;
								pSalesProcessStageTbl.Original_Process_Number = iSourceProcessNumber;
								// Make a copy and tie it to the NEW base-global process which the opportunity will adopt.
								pSalesProcessStageTbl.Stage_Id = s.StageId;
								pSalesProcessStageTbl.Stage_Number = s.StageNumber;
								pSalesProcessStageTbl.Description = s.Description.m_sValue;
								pSalesProcessStageTbl.Probability_Close = s.ProbabilityClose.m_iValue;
								pSalesProcessStageTbl.Target_Age = s.TargetAge.m_iValue;
								// Copied stages restart with zero elapsed days.
								pSalesProcessStageTbl.Elapsed_Days = 0;
								pSalesProcessStageTbl.Insert();

							}
						}
						else if (2007 != pSalesProcessStageTbl.GetLastEventCode())
						{
							// 2007 == "No match found..."
							throw new MxMaAccessReadException(pSalesProcessStageTbl.GetLastEventDesc());
						}
					}

					// Now init the pointers in the target record to set its new stage:
					m_opportunity.Process_Id = ts;
					// Only the m_opportunity buffer is changed here. targetRecord receives just the change
					// stamps below.
					m_opportunity.Process_Number = tn;
					m_opportunity.Current_Stage_Id = pTargetStageID;
					m_opportunity.Current_Stage_Number = pTargetStageNumber;
					m_opportunity.Current_Stage_Change_Date = transactionDateUtc.ToString(MxDateTime.MxDateTimePattern, System.Globalization.DateTimeFormatInfo.InvariantInfo);
					m_opportunity.Probability_Closing = pTargetStageProbability;

					// Stamps are written only when the process has a description. The stage
					// description is stamped onto the Rating field.
					if (!string.IsNullOrEmpty(sSourceProcessDescription))
					{
						targetRecord.UpdateBuffer(
							rm, 
							targetRecord.SalesProcessName,
							sSourceProcessDescription,
							"",
							this);

						targetRecord.UpdateBuffer(
							rm,
							targetRecord.Rating,
							pTargetStageDescriptionIfMissing,
							"",
							this);
					}
				}
				else
				{
					// An unknown process title throws here, and the two table objects created
					// above are not released.
					throw new MxFindObjectException();
				}

				MxAccess.ReleaseComObject(pSalesProcessTbl);
				MxAccess.ReleaseComObject(pSalesProcessStageTbl);
			}
			else
			{
				throw new MxKeyTypeException(specificStageDivision);
			}
		}

		#endregion

	}  // class OpportunityAccess
}  // namespace Valraria.Data
