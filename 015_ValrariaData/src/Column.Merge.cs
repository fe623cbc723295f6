using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Valraria.Data
{
    /// <summary>
    /// Represents a table column.
    /// </summary>
    public partial class Column : MxAbObject
    {
        #region Members

        #region Private methods

        /// <summary>
        /// Expands a confidential rights list. 
        /// </summary>
        /// <param name="rights">The confidential rights.</param>
        /// <param name="usersAndGroupsHash">Hash of users used when sending custom email.</param>
        /// <returns>semicolon delimited names from the passed in rights</returns>
        internal string GetConfidentialRightsUsers(EntityRights rights, Hashtable usersAndGroupsHash)
        {
            string sKey;
            StringBuilder sb = new StringBuilder();
            bool bFirst = true;

            //For all entries in the Full Access list
            foreach (string id in rights.m_FullAccessList)
            {
                // If the public key appears anywhere in the list, the result is only the localized
                // public text, and any names gathered before it are dropped.
                if (id == EntityRights.PublicKey)
                {
                    return ValrariaSR.User2.GetString("[public]");
                }

                sKey = User.GetUserKeyFromId(id);

                //if user is in the users and Groups HashTable the display
                if (usersAndGroupsHash.ContainsKey(sKey))
                {
                    if (bFirst)
                    {
                        sb.Append(usersAndGroupsHash[sKey].ToString());
                        bFirst = false;
                    }
                    else
                    {
                        sb.Append("; " + usersAndGroupsHash[sKey].ToString());
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>Expands a read-only rights list. </summary>
        /// <param name="rights">The confidential rights.</param>
        /// <param name="usersAndGroupsHash">Hash of users used when sending custom email.</param>
        /// <returns>semicolon delimited names from the passed in rights</returns>
        internal string GetReadOnlyRightsUsers(EntityRights rights, Hashtable usersAndGroupsHash)
        {
            string sKey;
            StringBuilder sb = new StringBuilder();
            bool bFirst = true;
            foreach (string id in rights.m_ReadAccessList)
            {
                // If the public key appears, the result is only the public text, even when other
                // ids came before it.
                if (id == EntityRights.PublicKey)
                {
                    return ValrariaSR.User2.GetString("[public]");
                }
                sKey = User.GetUserKeyFromId(id);
                if (usersAndGroupsHash.ContainsKey(sKey))
                {
                    if (bFirst)
                    {
                        sb.Append(usersAndGroupsHash[sKey].ToString());
                        bFirst = false;
                    }
                    else
                    {
                        sb.Append("; " + usersAndGroupsHash[sKey].ToString());
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Receives a multi-value merge field, parses it and outputs a list of values delimited by ';'.
        /// </summary>
        /// <param name="sViewFieldValue">the sViewFieldValue</param>
        /// <param name="multivalueDictionary">the multivalueDictionary</param>
        /// <param name="multiOptionDictionary">the multiOptionDictionary</param>
        /// <returns>string</returns>
        internal string ParseMultivalueField(string sViewFieldValue, Dictionary<string, List<string>> multivalueDictionary, Hashtable multiOptionDictionary)
        {
            StringBuilder sb = new StringBuilder();

            if (multivalueDictionary != null && multivalueDictionary.ContainsKey(sViewFieldValue))
            {
                var keys = multivalueDictionary[sViewFieldValue];
                List<string> values = new List<string>();

                foreach (var key in keys)
                {
                    // A key missing from the option table is skipped. This method uses the option
                    // table without a null check.
                    if (multiOptionDictionary.ContainsKey(key))
                    {
                        values.Add(multiOptionDictionary[key].ToString());
                    }
                }

                // The names are sorted with the current culture before they are joined, so the
                // output order does not depend on the order of the keys.
                values.Sort();

                foreach (var key in values)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append("; ");
                    }
                    sb.Append(key);
                }
            }
            return sb.ToString();
        }

        internal string GetParentDepartment(AbEntry pEntry, Dictionary<string, string> deptDictionary)
        {
            string sParentDeptVal = "";

            if (deptDictionary != null)
            {
                // The client id is made into a key with a second argument of zero. A missing
                // dictionary, an empty key or no match gives an empty string.
                var key = AbEntry.ToAbEntryKey(pEntry.ClientId.m_sValue, 0);
                if (!String.IsNullOrEmpty(key))
                {
                    if (deptDictionary.ContainsKey(key))
                    {
                        sParentDeptVal = deptDictionary[key];
                    }
                }
            }
            return sParentDeptVal;
        }

        /// <summary>Looks up the entry a contact reports to in the given dictionary.</summary>
        /// <param name="pEntry">the pEntry</param>
        /// <param name="deptDictionary">the deptDictionary</param>
        /// <returns>string</returns>
        internal string GetIndividualReportsToCompany(AbEntry pEntry, Dictionary<string, string> deptDictionary)
        {
            string sParentDeptVal = "";

            if (deptDictionary != null)
            {
                // Only contacts have a reports-to value. Any other entry type gives an empty
                // string.
                if (pEntry is Contact contact)
                {
                    var key = AbEntry.ToAbEntryKey(contact.ReportsTo.m_sValue);
                    if (!String.IsNullOrEmpty(key))
                    {
                        if (deptDictionary.ContainsKey(key))
                        {
                            sParentDeptVal = deptDictionary[key];
                        }
                    }
                }
            }
            return sParentDeptVal;
        }

        /// <summary>
        /// the GetEntryIdField.
        /// </summary>
        /// <param name="addressId">the addressId.</param>
        /// <param name="dictionary">the dictionary.</param>
        /// <returns>string</returns>
        internal string GetEntryIdField(string addressId, Dictionary<string, string> dictionary)
        {
            string sParentDeptVal = "";

            if (dictionary != null)
            {
                var key = AbEntry.ToAbEntryKey(addressId);
                if (!String.IsNullOrEmpty(key))
                {
                    if (dictionary.ContainsKey(key))
                    {
                        sParentDeptVal = dictionary[key];
                    }
                }
            }
            return sParentDeptVal;
        }

        /// <summary>
        /// the sBuildMultivalueField.
        /// </summary>
        /// <param name="ds">the ds.</param>
        /// <param name="sViewFieldValue">the sViewFieldValue.</param>
        /// <param name="useCommaSeparator">the UseCommaSeparator.</param>
        /// <returns>string</returns>
        internal string sBuildMultivalueField(ValueDataSet ds, string sViewFieldValue, bool useCommaSeparator)
        {
            StringBuilder sb = new StringBuilder();

            var multivalueDictionary = useCommaSeparator
                ? ds.GetSingleRowDictionary(PrefixRuleType.Multivalue.ToJetColName())
                : ds.GetSingleRowDictionary(PrefixRuleType.UsersAndGroups.ToJetColName());
            var multiOptionDictionary = ds.GetSingleRowDictionary(VOption.ProductOptionsKey);

            if (multivalueDictionary.ContainsKey(sViewFieldValue))
            {
                List<string> keyList = new List<string>(multivalueDictionary[sViewFieldValue]);

                string sParsedValue;
                bool bfirst = true;

                foreach (var item in keyList)
                {
                    if (multiOptionDictionary.ContainsKey(item))
                    {
                        List<string> valueList = new List<string>(multiOptionDictionary[item]);

                        // A reminder drop-down shows only its fourth part. Other options show
                        // parts four, two and three joined by dashes, with encoded colons turned
                        // back into ':' and loose ': -' characters trimmed from the ends. The list
                        // must have at least four items.
                        if (valueList[0] == SharedString.ReminderDropDown)
                        {
                            sParsedValue = valueList[3];
                        }
                        else
                        {
                            sParsedValue = String.Format("{0}-{1}-{2}", valueList[3], valueList[1], valueList[2]).Replace("&#58", ":").Trim(": -".ToCharArray());
                        }

                        if (bfirst)
                        {
                            bfirst = false;
                            sb.Append(sParsedValue);
                        }
                        else
                        {
                            // Values are separated by line breaks. The later line handling in
                            // MergeData may trim or drop these lines.
                            sb.Append("\r\n");
                            sb.Append(sParsedValue);
                        }
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// the sFindUsersAndGroupsMultivalue.
        /// </summary>
        /// <param name="ds">the ds.</param>
        /// <param name="pEntry">the pEntry.</param>
        /// <returns>string</returns>
        internal string sFindUsersAndGroupsMultivalue(ValueDataSet ds, MxAbObject pEntry)
        {
            string sUserGroupId = pEntry.FieldFullValue(MaFieldName.fOwner).ToString();
            // The loop runs at most once and acts as an if statement. An owner that is empty or
            // not found gives an empty string.
            while (!string.IsNullOrEmpty(sUserGroupId))
            {
                var usersAndGroupsHash = ds.GetSingleValueDictionary(MaFieldName.fOwner);
                sUserGroupId = AbEntry.ToAbEntryKey(sUserGroupId);
                if (usersAndGroupsHash.ContainsKey(sUserGroupId))
                {
                    return usersAndGroupsHash[sUserGroupId];
                }

                break;
            }

            return "";
        }

        /// <summary>
        /// the sFindCompanyName.
        /// </summary>
        /// <param name="ds">the ds.</param>
        /// <param name="pEntry">the pEntry.</param>
        /// <param name="field">the field.</param>
        /// <returns>string</returns>
        internal string sFindCompanyName(ValueDataSet ds, MxAbObject pEntry, string field)
        {
            string sCompanyName = "";

            var individualContactsGuideKeyCompanyViewValueDict = ds.GetTwoLevelDictionary(VContact.IndividualContactsGuideKeyCompanyViewValue);
            // The company id is used as it is, without being turned into an entry key, to find the
            // company's values. A missing id or field gives an empty string.
            string sAbEntryId = pEntry.FieldFullValue(".Contact.COMPANY_ID").ToString();

            if (individualContactsGuideKeyCompanyViewValueDict.ContainsKey(sAbEntryId))
            {
                var gruideUserIdDict = individualContactsGuideKeyCompanyViewValueDict[sAbEntryId];
                if (gruideUserIdDict.ContainsKey(field))
                {
                    sCompanyName = gruideUserIdDict[field];
                }
            }

            return sCompanyName;
        }

        #endregion

        #region API

        /// <summary>
        /// API for merging entry and associate entry data for task custom reports.
        /// </summary>
        /// <param name="pEntry">the pEntry</param>
        /// <param name="pAssociateEntry">the pAssociateEntry</param>
        /// <param name="pAbEntry">the pAbEntry</param>
        /// <param name="pApEntry">the pApEntry</param>
        /// <param name="pUsersAndGroupsHash">Hash of users used when sending custom email</param>
        /// <param name="pCurrencyInfoHash">the pCurrencyInfoHash</param>
        /// <param name="pTerritoryHash">the pTerritoryHash</param>
        /// <param name="sViewFieldValue">the sViewFieldValue</param>
        /// <param name="sSortFieldValue">the sSortFieldValue</param>
        /// <param name="pCulture">the pCulture</param>
        /// <param name="ds">the ds</param>
        public void MergeData(MxAbObject pEntry, MxAbObject pAssociateEntry, MxAbObject pAbEntry, MxAbObject pApEntry, Hashtable pUsersAndGroupsHash, Hashtable pCurrencyInfoHash, Hashtable pTerritoryHash, ref string sViewFieldValue, ref string sSortFieldValue, CultureInfo pCulture, ValueDataSet ds)
        {
            MergeParameters mergeParameters = new MergeParameters
            {
                pEntry = pEntry,
                pAssociateEntry = pAssociateEntry,
                pAbEntry = pAbEntry,
                pApEntry = pApEntry,
                pUsersAndGroupsHash = pUsersAndGroupsHash,
                pCurrencyInfoHash = pCurrencyInfoHash,
                pTerritoryHash = pTerritoryHash,
                pCulture = pCulture,
                pDurationNames = MxDuration.GetDurationNames(m_AddrBookKey, m_CustomizationUserId),
                ds = ds
            };
            // This overload always uses the long date format.
            mergeParameters.bUseShortDateFormat = false;
            MergeData(mergeParameters, ref sViewFieldValue, ref sSortFieldValue);
        }

        /// <summary>
        /// API for merging entry and associate entry data for task custom reports.
        /// </summary>
        /// <param name="mp">the MergeParameters</param>
        /// <param name="sViewFieldValue">the sViewFieldValue</param>
        /// <param name="sSortFieldValue">the sSortFieldValue</param>
        public void MergeData(MergeParameters mp, ref string sViewFieldValue, ref string sSortFieldValue)
        {
            MergeData(mp, ref sViewFieldValue, ref sSortFieldValue, false);
        }

        /// <summary>
        /// API for merging entry and associate entry data for task custom reports.
        /// </summary>
        /// <param name="mp">the MergeParameters</param>
        /// <param name="sViewFieldValue">the sViewFieldValue</param>
        /// <param name="sSortFieldValue">the sSortFieldValue</param>
        /// <param name="foreCorporateCurrency">the foreCorporateCurrency</param>
        public void MergeData(MergeParameters mp, ref string sViewFieldValue, ref string sSortFieldValue,
            bool foreCorporateCurrency)
        {
            // Do not alter the base text field (e.g. ".fFull_Name").
            // Instead, alter a copy of it assigned to the string parameter.

            // Preset to the text.
            sViewFieldValue = Text.ToString();
            sSortFieldValue = SortText.ToString();

            MergeCommonData(mp, ref sViewFieldValue, ref sSortFieldValue);

            // The loop runs once and each break leaves it. Types are compared exactly, so a
            // subclass merges only the common fields.
            for (; ; )
            {
                var pEntry = mp.pEntry;
                if (pEntry.GetType().Equals(typeof(AbEntry)) || pEntry.GetType().Equals(typeof(Company)) ||
                    pEntry.GetType().Equals(typeof(Individual)) || pEntry.GetType().Equals(typeof(Contact)))
                {
                    MergeABEntryData(mp, ref sViewFieldValue, ref sSortFieldValue);
                    break;
                }

                if (pEntry.GetType().Equals(typeof(Opportunity)))
                {
                    MergeOpportunityData(mp, ref sViewFieldValue, ref sSortFieldValue, foreCorporateCurrency);

                    // An opportunity or case is merged first, and then the associate entry fills
                    // any patterns still left, using a cloned copy of the parameters.
                    if (mp.pAssociateEntry != null)
                    {
                        MergeParameters associateEntryMp = mp.Clone();
                        associateEntryMp.pEntry = mp.pAssociateEntry;
                        MergeABEntryData(associateEntryMp, ref sViewFieldValue, ref sSortFieldValue);
                    }
                    break;
                }

                if (pEntry.GetType().Equals(typeof(CSCase)))
                {
                    MergeCSCaseData(mp, ref sViewFieldValue, ref sSortFieldValue);
                    if (mp.pAssociateEntry != null)
                    {
                        MergeParameters associateEntryMp = mp.Clone();
                        associateEntryMp.pEntry = mp.pAssociateEntry;
                        MergeABEntryData(associateEntryMp, ref sViewFieldValue, ref sSortFieldValue);
                    }
                    break;
                }

                if (pEntry.GetType().Equals(typeof(Campaign)) || pEntry.GetType().Equals(typeof(AutomatedCampaign)))
                {
                    MergeCampaignData(mp, ref sViewFieldValue, ref sSortFieldValue);
                    break;
                }

                if (pEntry.GetType().Equals(typeof(Task)) || pEntry.GetType().Equals(typeof(Appointment)))
                {
                    MergeTaskData(mp, ref sViewFieldValue, ref sSortFieldValue);
                    break;
                }

                break;
            }
            // Line handling runs after all merging. It keeps every line for view text but only the
            // first line for sort text.
            ReplaceCarriageReturnLineFeed(ref sViewFieldValue, false);
            ReplaceCarriageReturnLineFeed(ref sSortFieldValue, true);
            // Null characters are turned into spaces after line handling.
            sViewFieldValue = sViewFieldValue.Replace(MaFieldName.fdash, MaFieldName.fDash).Replace("\0", " ");
        }

        /// <summary>
        /// Gets an option list containing the names of all known AbEntry merge fields.
        /// </summary>
        /// <param name="addrBookKey">AddressBook Name</param>
        /// <param name="userId">User Id</param>
        /// <returns>OptionList</returns>
        public static OptionList GetAbEntryMergeFieldList(string addrBookKey, string userId)
        {
            return GetNativeMergeFieldList(GetMergeFieldType.AbEntryMetaStructure, addrBookKey, userId);
        }

        /// <summary>
        /// Gets an option list containing the names of all known AbEntry merge fields.
        /// </summary>
        /// <returns>OptionList</returns>
        public static OptionList GetAbEntryMergeFieldList()
        {
            return GetNativeMergeFieldList(GetMergeFieldType.AbEntryMetaStructure, null, null);
        }

        /// <summary>
        /// Gets an option list containing the names of all known Opportunity merge fields.
        /// </summary>
        /// <param name="addrBookKey">AddressBook Name</param>
        /// <param name="userId">User Id</param>
        /// <returns>OptionList</returns>
        public static OptionList GetOpportunityMergeFieldList(string addrBookKey, string userId)
        {
            return GetNativeMergeFieldList(GetMergeFieldType.OpportunityMetaStructure, addrBookKey, userId);
        }

        /// <summary>
        /// Gets an option list containing the names of all known Opportunity merge fields.
        /// </summary>
        /// <returns>OptionList</returns>
        public static OptionList GetOpportunityMergeFieldList()
        {
            return GetNativeMergeFieldList(GetMergeFieldType.OpportunityMetaStructure, null, null);
        }

        /// <summary>
        /// Gets an option list containing the names of all known CSCase merge fields.
        /// </summary>
        /// <param name="addrBookKey">AddressBook Name</param>
        /// <param name="userId">User Id</param>
        /// <returns>OptionList</returns>
        public static OptionList GetCSCaseMergeFieldList(string addrBookKey, string userId)
        {
            return GetNativeMergeFieldList(GetMergeFieldType.CSCaseMetaStructure, addrBookKey, userId);
        }

        /// <summary>
        /// Gets an option list containing the names of all known CSCase merge fields.
        /// </summary>
        /// <returns>OptionList</returns>
        public static OptionList GetCSCaseMergeFieldList()
        {
            return GetNativeMergeFieldList(GetMergeFieldType.CSCaseMetaStructure, null, null);
        }

        /// <summary>
        /// Gets an option list containing the names of all known Campaign merge fields.
        /// </summary>
        /// <param name="addrBookKey">AddressBook Name</param>
        /// <param name="userId">User Id</param>
        /// <returns>OptionList</returns>
        public static OptionList GetCampaignMergeFieldList(string addrBookKey, string userId)
        {
            return GetNativeMergeFieldList(GetMergeFieldType.CampaignMetaStructure, addrBookKey, userId);
        }

        /// <summary>
        /// Gets an option list containing the names of all known Campaign merge fields.
        /// </summary>
        /// <returns>OptionList</returns>
        public static OptionList GetCampaignMergeFieldList()
        {
            return GetNativeMergeFieldList(GetMergeFieldType.CampaignMetaStructure, null, null);
        }

        /// <summary>
        /// Gets an option list containing the names of all known Task merge fields.
        /// </summary>
        /// <param name="addrBookKey">AddressBook Name</param>
        /// <param name="userId">User Id</param>
        /// <returns>OptionList</returns>
        public static OptionList GetTaskMergeFieldList(string addrBookKey, string userId)
        {
            return GetNativeMergeFieldList(GetMergeFieldType.TaskMetaStructure, addrBookKey, userId);
        }

        /// <summary>
        /// Gets an option list containing the names of all known Task merge fields.
        /// </summary>
        /// <returns>OptionList</returns>
        public static OptionList GetTaskMergeFieldList()
        {
            return GetNativeMergeFieldList(GetMergeFieldType.TaskMetaStructure, null, null);
        }

        /// <summary>
        /// Gets an option list containing the names of all known Quota merge fields.
        /// </summary>
        /// <param name="addrBookKey">AddressBook Name</param>
        /// <param name="userId">User Id</param>
        /// <returns>OptionList</returns>
        public static OptionList GetQuotaMergeFieldList(string addrBookKey, string userId)
        {
            return GetNativeMergeFieldList(GetMergeFieldType.QuotaMetaStructure, addrBookKey, userId);
        }

        /// <summary>
        /// Gets an option list containing the names of all known UserInfo merge fields.
        /// </summary>
        /// <param name="addrBookKey">AddressBook Name</param>
        /// <param name="userId">User Id</param>
        /// <returns>OptionList</returns>
        public static OptionList GetUserInfoMergeFieldList(string addrBookKey, string userId)
        {
            return GetNativeMergeFieldList(GetMergeFieldType.UserInfoMetaStructure, addrBookKey, userId);
        }

        /// <summary>
        /// Scans the <see cref="Column.Text"/> to find instances containing merge patterns ("{...}").
        /// All merge patterns are added to the <see cref="mergePatternsHashSet"/> to be used by <see cref="ContainsMergePattern(string, string)"/>.
        /// </summary>
        internal void FindMergePatterns()
        {
            mergePatternsHashSet = new HashSet<string>();
            // The set is rebuilt from the text each time, so patterns added before this call are
            // lost.
            var regexMatches = curlyBracketsInclusiveRegex.Matches(Text.ToString());
            foreach (Match regexMatch in regexMatches)
            {
                AddMergePatternIfNotPresent(regexMatch.Value);
            }
        }

        /// <summary>
        /// Looks up the value stored under <paramref name="key"/> and returns its third non-empty part.
        /// </summary>
        /// <param name="usersAndGroupsHash">Hash of users used when sending custom email</param>
        /// <param name="key">the key</param>
        /// <returns>string</returns>
        internal static string TranslateMergeFieldValue(Hashtable usersAndGroupsHash, string key)
        {
            return GetSplitUserNotesEntry(usersAndGroupsHash, key, 3);
        }

        /// <summary>
        /// Sets <see cref="Text"/> to the given string and subsequently updates <see cref="mergePatternsHashSet"/>.
        /// </summary>
        /// <param name="value">the value</param>
        internal void SetTextAndMergePattern(string value)
        {
            Text.m_sValue = value;
            // The whole new text is added as one pattern, in addition to any brace patterns
            // already collected.
            AddMergePatternIfNotPresent(value);
        }

        #endregion
        #endregion

        #region Private methods

        /// <summary>
        /// Checks whether a merge pattern, e.g. <code>Contact: {.Individual.FULL_NAME}</code>, is present.
        /// </summary>
        /// <param name="text">The text searched when no merge patterns have been collected.</param>
        /// <param name="mergePattern">A possible merge pattern.</param>
        /// <returns>If the merge pattern is present or not.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool ContainsMergePattern(string text, string mergePattern)
        {
            // When patterns have been collected, only an exact match in the set counts. Otherwise
            // the check falls back to an ordinal substring search of the text.
            return mergePatternsHashSet?.Contains(mergePattern)
                 ?? (0 <= text.IndexOf(mergePattern, StringComparison.Ordinal));
        }

        /// <summary>
        /// Adds a string to the list of merge patterns if not present.
        /// </summary>
        /// <param name="toAdd">The string to be added.</param>
        private void AddMergePatternIfNotPresent(string toAdd)
        {
            if (!mergePatternsHashSet.Contains(toAdd))
            {
                mergePatternsHashSet.Add(toAdd);
            }
        }

        private static void ReplaceCarriageReturnLineFeed(ref string subAddressBlock,
            [MarshalAs(UnmanagedType.U1)] bool sort)
        {
            // When braces are present, each piece after a '{' keeps only what follows its first
            // quote character. Pieces without a quote are kept whole.
            if (curlyBracketsRegex.Match(subAddressBlock).Success)
            {
                var endLines = subAddressBlock.Split(('{'));
                var endLinesProcssed = new StringBuilder();
                foreach (var endLine in endLines)
                {
                    if (endLine.Contains(MaFieldName.fQuote))
                    {
                        endLinesProcssed.Append(endLine.Substring(endLine.IndexOf(MaFieldName.fQuote) + 1));
                    }
                    else
                    {
                        endLinesProcssed.Append(endLine);
                    }
                }

                subAddressBlock = endLinesProcssed.ToString();
            }

            subAddressBlock = subAddressBlock.Replace(MaFieldName.fdouble_quote, MaFieldName.fQuote)
                .Replace(MaFieldName.fsingle_quote, MaFieldName.fPound);
            var eol = MaFieldName.fcarriage_return_line_feed.ToCharArray();
            var trimEof = MaFieldName.trimEof.ToCharArray();
            var blockRet = new StringBuilder();
            // Each line is trimmed, and empty lines are dropped. For sort text only the first
            // non-empty line is kept, so a sort value is a single line.
            foreach (var subSB in subAddressBlock.Split((eol)))
            {
                var trimmedSb = subSB.ToString().Trim(trimEof);
                if (0 >= trimmedSb.Length)
                {
                    continue;
                }

                blockRet.Append(trimmedSb);
                if (!sort)
                {
                    blockRet.Append(MaFieldName.fcarriage_return_line_feed);
                }
                else
                {
                    break;
                }
            }

            // The line break added after the last kept line is removed here.
            subAddressBlock = blockRet.ToString().TrimEnd((eol));
        }

        /// <summary>
        /// Gets the native merge fields for an option list.
        /// </summary>
        /// <param name="nMergeFieldType">Whether to use Individual, Company, Opportunity, Campaign, or Task data.</param>
        /// <param name="addrBookKey">AddressBook Name</param>
        /// <param name="userId">User Id</param>
        /// <returns>Option list.</returns>
        private static OptionList GetNativeMergeFieldList(int nMergeFieldType, string addrBookKey, string userId)
        {
            var column = new Column();
            var ret = new OptionList();

            // The column is created empty and used only to read the native field setup. Each
            // field's type icon is stored as the alternate sort value.
            foreach (var val in column.Set(nMergeFieldType, addrBookKey, userId, true).Values)
            {
                var nativeFieldInfo = val as ColumnSetupNativeFieldInfo;

                var option = new Option(0)
                {
                    m_sDisplayVal = nativeFieldInfo.FriendlyName,
                    m_sFieldVal = nativeFieldInfo.MergeField,
                    m_sAlternateSortValue = Convert.ToString(nativeFieldInfo.TypeIcon)
                };
                ret.Add(option);
            }

            return ret;
        }

        private static string TranslateMergeFieldFirstValue(Hashtable dataHashTable, string key)
        {
            return GetSplitUserNotesEntry(dataHashTable, key, 1);
        }

        private static string TranslateMergeFieldSecondValue(Hashtable dataHashTable, string key)
        {
            return GetSplitUserNotesEntry(dataHashTable, key, 2);
        }

        /// <summary>
        /// Parts are counted from one, and empty parts are skipped. For example, with "a||b|c"
        /// split on '|', index 2 gives "b". A missing key, an index past the end or any exception
        /// returns an empty string.
        /// </summary>
        private static string GetSplitUserNotesEntry(Hashtable dataHashTable, string key, int subValIndex)
        {
            string returnValue = "";

            if (!dataHashTable.ContainsKey(key))
            {
                return returnValue;
            }

            try
            {
                var valConcat = dataHashTable[key].ToString();
                var valSplit = valConcat.Split((SharedString.UserExpressionSplitter.ToCharArray()));

                int i = 1;
                foreach (var str in valSplit)
                {
                    if (0 >= str.Length)
                    {
                        continue;
                    }

                    if (subValIndex == i)
                    {
                        returnValue = str;
                        break;
                    }

                    ++i;
                }
            }
            catch (Exception)
            {
                returnValue = "";
            }

            return returnValue;
        }

        private static string GetUserNotesEntryPropertyValue(Hashtable dataHashTable, string key)
        {
            string retVal = "";

            if (dataHashTable.ContainsKey(key))
            {
                try
                {
                    retVal = dataHashTable[key].ToString();
                }
                catch (Exception)
                {
                    retVal = "";
                }
            }

            return retVal;
        }

        /// <summary> Merges the fields shared by all entry types.</summary>
        /// <param name="mp">Wrappers for input parameters such as TotalHash, AbEntry, Culture, and Duration Names.</param>
        /// <param name="sViewFieldValue">the sViewFieldValue</param>
        /// <param name="sSortFieldValue">the sSortFieldValue</param>
        private void MergeCommonData(MergeParameters mp, ref string sViewFieldValue, ref string sSortFieldValue)
        {
            var pEntry = mp.pEntry;
            var pAssociateEntry = mp.pAssociateEntry as MxAbObject; // RelEvenAB
            var pAbEntry = mp.pAbEntry as MxAbObject; // AbEntry

            var pTotalsHash = mp.pTotalsHash;
            var pCulture = mp.pCulture;
            int nIndex;
            string sField;
            string key;
            // An empty key reads the third non-empty part of the currency entry, if the table has
            // one.
            string sCurrencyUnit = TranslateMergeFieldValue(mp.pCurrencyInfoHash, "");
            string strValue;

            MxDurationNames pDurationNames = mp.pDurationNames;
            bool bUseShortDateFormat = mp.bUseShortDateFormat;

            nIndex = sViewFieldValue.IndexOf(MaFieldName.leftDelimiter, StringComparison.Ordinal);

            while (-1 < nIndex)
            {
                var nAssociateIndex = sViewFieldValue.IndexOf(MaFieldName.rightDelimiter, nIndex + 1, StringComparison.Ordinal);
                if (-1 >= nAssociateIndex)
                {
                    break;
                }

                int nLength = nAssociateIndex - nIndex;
                // A distance under four between the delimiters is treated as no pattern at all,
                // and every pattern after it is left unmerged. The field name is taken from three
                // characters past the left delimiter up to the right delimiter.
                if (4 > nLength)
                {
                    break; // Not found.
                }

                sField = sViewFieldValue.Substring(nIndex + 3, nLength - 3);
                // A full-name field uses the first name when there is one and the company name
                // otherwise, and the sort text follows the same choice.
                if (sField == MaFieldName.fFull_Name)
                {
                    try
                    {
                        var fname = pEntry.FieldViewValue(MaFieldName.fFirst_Name, pCulture);
                        if (0 < fname.Length)
                        {
                            // Use Person names
                            sViewFieldValue = sViewFieldValue.Replace(FormatPair(MaFieldName.mergeFieldPrefix, sField), fname);
                            var fsortName = MaFieldName.fFirst_Name;
                            string sortName = pEntry.FieldSortValue(fsortName, true);
                            sSortFieldValue = sSortFieldValue.Replace(FormatPair(MaFieldName.mergeFieldPrefix, sField), sortName);
                        }
                        else
                        {
                            // Use Company Name
                            sViewFieldValue = sViewFieldValue.Replace(FormatPair(MaFieldName.mergeFieldPrefix, sField), pEntry.FieldViewValue(MaFieldName.fcompany_name, pCulture));
                            var fsortName = MaFieldName.fcompany_name;
                            string sortName = pEntry.FieldSortValue(fsortName, true);
                            sSortFieldValue = sSortFieldValue.Replace(FormatPair(MaFieldName.mergeFieldPrefix, sField), sortName);
                        }
                    }
                    catch (Exception)
                    {
                        // If reading the name fails, both outputs are cleared, so the whole column
                        // shows as empty rather than half merged.
                        sViewFieldValue = "";
                        sSortFieldValue = "";
                    }
                }
                else if (sField == MaFieldName.fGroup_Access_Rights)
                {
                    sViewFieldValue = sViewFieldValue.Replace(FormatPair(MaFieldName.mergeFieldPrefix, sField), pEntry.FieldViewValue(MaFieldName.fOwner, pCulture));
                    var field = MaFieldName.fOwner;
                    string sField1 = pEntry.FieldSortValue(field, true);
                    sSortFieldValue = sSortFieldValue.Replace(FormatPair(MaFieldName.mergeFieldPrefix, sField), sField1);
                }
                else if (sField == MaFieldName.FieldIds[MaFieldName.fAddress2])
                {
                    string sEntryKey = pEntry.m_key.ToString();
                    string sIdValue = GetEntryIdField(sEntryKey, mp.ds.GetSingleValueDictionary(MaFieldName.fAddress2));
                    // This branch replaces the fixed address-id pattern rather than the text built
                    // from the field name. The lookup key is the entry's own key, and the result
                    // is empty when the dictionary has no match.
                    sViewFieldValue = sViewFieldValue.Replace(MaFieldName.vAddress2Id, sIdValue);
                    sSortFieldValue = sSortFieldValue.Replace(MaFieldName.vAddress2Id, sIdValue);
                }
                else
                {
                    if (pAbEntry != null)
                    {
                        sViewFieldValue = sViewFieldValue.Replace(FormatPair(MaFieldName.mergeFieldPrefix, sField), pAbEntry.FieldViewValueByTypeId(sField, pCulture, sCurrencyUnit, pDurationNames, bUseShortDateFormat));
                        string sField1 = pAbEntry.FieldSortValueByTypeId(sField);
                        sSortFieldValue = sSortFieldValue.Replace(FormatPair(MaFieldName.mergeFieldPrefix, sField), sField1);
                    }
                    else if (sField == MaFieldName.fEmailAddress && pAssociateEntry != null && pAssociateEntry.GetType() == typeof(Lead))
                    {
                        string value = (pAssociateEntry as Lead).EmailAddress1.m_sValue;
                        sViewFieldValue = sViewFieldValue.Replace(MaFieldName.vContactEmailAddress1, value);
                        string field = (pAssociateEntry as Lead).EmailAddress1.m_sValue;
                        sSortFieldValue = sSortFieldValue.Replace(MaFieldName.vContactEmailAddress1, field);
                    }
                    else if (sField == MaFieldName.fContactWebSite && pAssociateEntry != null && pAssociateEntry.GetType() == typeof(Lead))
                    {
                        string value = (pAssociateEntry as Lead).Website.m_sValue;
                        sViewFieldValue = sViewFieldValue.Replace(MaFieldName.vContactWebsite, value);
                        string field = (pAssociateEntry as Lead).Website.m_sValue;
                        sSortFieldValue = sSortFieldValue.Replace(MaFieldName.vContactWebsite, field);
                    }
                    else
                    {
                        strValue = pEntry.FieldViewValueByTypeId(sField, pCulture, sCurrencyUnit, pDurationNames, bUseShortDateFormat);
                        // The associate entry is used only when the main entry gives an empty view
                        // value. In that case the sort text also comes from the associate, so the
                        // two stay consistent.
                        if (pAssociateEntry != null && 0 == strValue.Length)
                        {
                            string strValue1 = pAssociateEntry.FieldViewValueByTypeId(sField, pCulture, sCurrencyUnit, pDurationNames, bUseShortDateFormat);
                            string sField1 = pAssociateEntry.FieldSortValueByTypeId(sField);
                            sViewFieldValue = sViewFieldValue.Replace(FormatPair(MaFieldName.mergeFieldPrefix, sField), strValue1);
                            sSortFieldValue = sSortFieldValue.Replace(FormatPair(MaFieldName.mergeFieldPrefix, sField), sField1);
                        }
                        else
                        {
                            string sField1 = pEntry.FieldSortValueByTypeId(sField);
                            sViewFieldValue = sViewFieldValue.Replace(FormatPair(MaFieldName.mergeFieldPrefix, sField), strValue);
                            sSortFieldValue = sSortFieldValue.Replace(FormatPair(MaFieldName.mergeFieldPrefix, sField), sField1);
                        }
                    }

                    // Totals.
                    if (pTotalsHash != null)
                    {
                        try
                        {
                            if (pEntry.FieldIsFloat(sField))
                            {
                                var dValue = pEntry.FieldFloatValue(sField);

                                key = sField + ":" + Key;
                                if (pTotalsHash.ContainsKey(key))
                                {
                                    // The stored value is unboxed as a double, so every entry
                                    // under a plain total key must have been stored as a double.
                                    pTotalsHash[key] = (double)pTotalsHash[key] + dValue;
                                }
                                else
                                {
                                    pTotalsHash.Add(key, dValue);
                                }

                                int nCurrencyUnitId = pEntry.FieldCurrencyUnitId(sField);
                                // The currency unit of the first value seen is kept, and later
                                // values never overwrite it.
                                if (nCurrencyUnitId != 0)
                                {
                                    key = sField + SharedString.CurrencyUnitId + ":" + Key;
                                    if (!pTotalsHash.ContainsKey(key))
                                    {
                                        pTotalsHash.Add(key, nCurrencyUnitId);
                                    }
                                }

                                if (pEntry.FieldDurationId(sField) != 0)
                                {
                                    key = sField + SharedString.DurationId + ":" + Key;
                                    if (!pTotalsHash.ContainsKey(key))
                                    {
                                        // The duration entry stores the currency-unit text, not
                                        // the duration id.
                                        pTotalsHash.Add(key, sCurrencyUnit);
                                    }
                                }
                            }
                        }
                        catch (MxNotTrueNumValueException)
                        {
                        }
                    }
                }

                // The search starts again from position zero because the replacements above change
                // the length of the view text. This only ends when every found pattern has been
                // replaced, or a break fires on a missing right delimiter or a too-short pattern.
                nIndex = sViewFieldValue.IndexOf(MaFieldName.leftDelimiter, StringComparison.Ordinal);
            }
        }
        #endregion
    }

    public partial class Column : MxAbObject
    {
        // A data-set marker: "@@" and the name of a dictionary the view loaded into the
        // ValueDataSet, optionally followed by "[Field]" or ".Field", e.g.
        // "@@EntrPartCentNo[Client_entry_number]" or "@@StatusWords.Won".
        private static readonly Regex dataSetMarkerRegex = new Regex(@"@@(\w+)(?:\[(\w+)\]|\.(\w+))?", RegexOptions.Compiled);

        /// <summary>Merges the address book values that the view read into the data set.</summary>
        private void MergeABEntryData(MergeParameters mp, ref string sViewFieldValue, ref string sSortFieldValue)
        {
            MergeDataSetMarkers(mp, ref sViewFieldValue, ref sSortFieldValue);
        }

        /// <summary>Merges the opportunity values that the view read into the data set.</summary>
        private void MergeOpportunityData(MergeParameters mp, ref string sViewFieldValue, ref string sSortFieldValue, bool foreCorporateCurrency)
        {
            MergeDataSetMarkers(mp, ref sViewFieldValue, ref sSortFieldValue);
        }

        /// <summary>Merges the case values that the view read into the data set.</summary>
        private void MergeCSCaseData(MergeParameters mp, ref string sViewFieldValue, ref string sSortFieldValue)
        {
            MergeDataSetMarkers(mp, ref sViewFieldValue, ref sSortFieldValue);
        }

        /// <summary>Merges the campaign values that the view read into the data set.</summary>
        private void MergeCampaignData(MergeParameters mp, ref string sViewFieldValue, ref string sSortFieldValue)
        {
            MergeDataSetMarkers(mp, ref sViewFieldValue, ref sSortFieldValue);
        }

        /// <summary>Merges the task and appointment values that the view read into the data set.</summary>
        private void MergeTaskData(MergeParameters mp, ref string sViewFieldValue, ref string sSortFieldValue)
        {
            MergeDataSetMarkers(mp, ref sViewFieldValue, ref sSortFieldValue);
        }

        /// <summary>
        /// Replaces each data-set marker with the entry's value: the field of a two-level
        /// dictionary, a single value, or a row of user keys and values shown as names joined by
        /// "; ". A marker whose dictionary or entry is missing becomes empty.
        /// </summary>
        private void MergeDataSetMarkers(MergeParameters mp, ref string sViewFieldValue, ref string sSortFieldValue)
        {
            if (sViewFieldValue.IndexOf("@@", System.StringComparison.Ordinal) < 0 && sSortFieldValue.IndexOf("@@", System.StringComparison.Ordinal) < 0)
                return;
            // The data sets are keyed by address book entries as well as by the records
            // themselves, so the associate and address book entries are tried after the entry.
            List<string> entryKeys = new List<string>();
            foreach (MxAbObject keyed in new MxAbObject[] { mp.pEntry, mp.pAssociateEntry, mp.pAbEntry })
            {
                if (keyed != null)
                    entryKeys.Add(keyed.m_key.ToString());
            }
            ValueDataSet ds = mp.ds;
            MatchEvaluator evaluator = delegate (Match m)
            {
                if (ds == null)
                    return "";
                string name = m.Groups[1].Value;
                string field = m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value;
                Dictionary<string, Dictionary<string, string>> twoLevel = ds.GetTwoLevelDictionary(name);
                Dictionary<string, string> single = ds.GetSingleValueDictionary(name);
                Dictionary<string, List<string>> row = ds.GetSingleRowDictionary(name);
                foreach (string entryKey in entryKeys)
                {
                    if (twoLevel != null && twoLevel.ContainsKey(entryKey) && twoLevel[entryKey].ContainsKey(field))
                        return twoLevel[entryKey][field];
                    if (single != null && single.ContainsKey(entryKey))
                        return single[entryKey];
                    if (row == null || !row.ContainsKey(entryKey))
                        continue;
                    StringBuilder sb = new StringBuilder();
                    foreach (string value in row[entryKey])
                    {
                        string userKey = User.GetUserKeyFromId(value);
                        string text = mp.pUsersAndGroupsHash != null && mp.pUsersAndGroupsHash.ContainsKey(userKey) ? mp.pUsersAndGroupsHash[userKey].ToString() : value;
                        if (sb.Length > 0)
                            sb.Append("; ");
                        sb.Append(text);
                    }
                    return sb.ToString();
                }
                return "";
            };
            sViewFieldValue = dataSetMarkerRegex.Replace(sViewFieldValue, evaluator);
            sSortFieldValue = dataSetMarkerRegex.Replace(sSortFieldValue, evaluator);
        }
    }
}
