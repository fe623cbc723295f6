using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

using Valraria.SharedUtilities.Calculation;
using BridaTix;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Resources;

namespace Valraria.Data
{
    /// <summary>
    /// A class for accessing UDF definitions and field setting data for Valraria.
    /// </summary>
    public partial class UdfAccess : MxAbAccess
    {
        internal bool m_bListOldestFirst;  // For UDF Note fields

        // Access to other objects
        private AbEntryAccess m_pAbEntryAccess = null;

        private UdfCalculation m_pUdfCalculation = null;  // Convenience object

        private UserAccess m_pUserAccess = null;

        // Access to the users
        private string m_sUserCode;
        private string m_sUserCodeForAccess;

        bool m_bOverridePriv;

        // Set by DetailFieldAccess, which reads udf values.
        internal bool bAllowUdfRead;

        // For UDF Sheets
        private string m_sPreviousUdfSheetType;
        private string m_sPreviousUdfSheetParentKey;

        // For quick lookup
        private SortedList m_UdfSheetTitles;

        // The last Sheet Type requested through ReadUdfDefinitionList
        private string m_sRequestedSheetType;

        // A hashtable to help with fast access
        private Hashtable m_CachedUdfDefinitions;

        /// <summary>
        /// Constructs a <c>UdfAccess</c> object.
        /// </summary>
        public UdfAccess(IMaHost pMaHost, string sLoginString)
        {
            bool bSuccess = false;

            try
            {
                InitAbFields(ref pMaHost, sLoginString);

                m_CachedUdfDefinitions = new Hashtable();

                m_bListOldestFirst = false;
                m_sUserCode = GetLoggedInUserId();
                m_sUserCodeForAccess = User.GetUserCodeForOwnerComparisonAndChecking(m_sUserCode);

                m_pUserAccess = new UserAccess(m_pMaHost, m_sLoginString);
                
                m_sRequestedSheetType = null;

                m_sPreviousUdfSheetParentKey = "";
                m_UdfSheetTitles = new SortedList();

                m_pAbEntryAccess = null;

                bSuccess = true;
            }
            finally
            {
                if (!bSuccess)
                    base.Dispose(true);
            }
        }

        /// <summary>
        /// Clears the saved UDF definitions and UDF Sheet titles. Does not affect the values of any UDF fields--only ReadUdfDefinitionList and ReadUdfSheet end up affected.
        /// </summary>
        private void ClearOwnUdfSavedData()
        {
            // Dispose any dispensable objects created in ReadUdfDefinitionList
            AbEntryAccess pTemp = m_pAbEntryAccess;
            IDisposable pDisposable = pTemp;
            if (pDisposable != null)
                pDisposable.Dispose();

            m_CachedUdfDefinitions.Clear();  // Clear the table

            m_UdfSheetTitles.Clear();
        }

        #region UDF FIELDS
        /// <summary>
        /// Reads the UDF field settings and titles for a specified type of information with a specified parent. No special checking or validation is done with the parentKey.
        /// </summary>
        /// <param name="sParentKey">A valid parent key for the desired UDF field settings.</param>
        /// <param name="sFieldKey">The key of the (UDF) field to be read. If the specified field does not exist, all the UDF field settings and titles will be read.</param>
        public MxFieldList ReadUdfList(string sParentKey, string sFieldKey)
        {
            return ReadUdfValues(sParentKey, sFieldKey, false, null);
        }

        /// <summary>
        /// Reads the UDF field settings and titles for a specified type of information with a specified parent. No special checking or validation is done with the parentKey.
        /// </summary>
        /// <param name="sParentKey">A valid parent key for the desired UDF field settings.</param>
        public MxFieldList ReadUdfList(string sParentKey)
        {
            return ReadUdfValues(sParentKey, "", false, null);
        }
        #endregion


        #region UDF DEFINITIONS AND LISTS
        internal UdfDefinitionList ReadUdfDefinitionList(string sParentKey, bool bForLeads, bool bIncludeItems, List<int> udfDefinitionIds)
        {
            UdfDefinitionList udfDefinitions = new UdfDefinitionList();

            var parentKey = new MxKey(sParentKey);
            int iUdfTableId;
            string s;

            // Make sure that the Parent Key has the correct meaning
            if (parentKey.IsForObject(MxClass.sxMxcAddrbook)) { iUdfTableId = 1; s = IT_MASK_ADDRESSBOOK; }
            else if (parentKey.IsForObject(MxClass.sxMxcContact)) { iUdfTableId = 2; s = IT_MASK_CONTACT; }
            else if (parentKey.IsForObject(MxClass.sxMxcOpportunity)) { iUdfTableId = 4; s = IT_MASK_OPPORTUNITY_NO_QUOTES; }
            else if (parentKey.IsForObject(MxClass.sxMxcProblem)) { iUdfTableId = 7; s = IT_MASK_PROBLEM; }
            else if (parentKey.IsForObject(MxClass.sxMxcServiceItem)) { iUdfTableId = 7; s = IT_MASK_SERVICEITEM; }
            else if (parentKey.IsForObject(MxClass.sxMxcServiceRequest)) { iUdfTableId = 32768; s = IT_MASK_SERVICE; }
            else if (parentKey.IsForObject(MxClass.sxMxcSearch)) { iUdfTableId = 16; s = IT_MASK_SEARCH; }
            else if (parentKey.IsForObject(MxClass.sxMxcSchedule)) { iUdfTableId = 32; s = IT_MASK_SCHEDULE; }
            else if (parentKey.IsForObject(MxClass.sxMxcSalesGroup)) { iUdfTableId = 256; s = IT_MASK_SALESGROUP; }
            else if (parentKey.IsForObject(MxClass.sxMxcLeadList)) { iUdfTableId = 32; s = IT_MASK_LEADLIST; }
            else if (parentKey.IsForObject(MxClass.sxMxcSalesTeam) || parentKey.IsForObject(MxClass.sxMxcContactPool)) { iUdfTableId = 128; s = IT_MASK_SALES_TEAM; }
            else if (parentKey.IsForObject(MxClass.sxMxcCompetitor)) { iUdfTableId = 512; s = IT_MASK_COMPETITOR; }
            else if (parentKey.IsForObject(MxClass.sxMxcHierarchyGroup)) { iUdfTableId = 512; s = IT_MASK_COMPETITOR; }
            else if (parentKey.IsForObject(MxClass.sxMxcUser)) { iUdfTableId = 7; s = IT_MASK_PROBLEM; }
            else
                throw new MxKeyTypeException(sParentKey);

            string sHiddenType;
            if (bIncludeItems)
                sHiddenType = "2";
            else
                sHiddenType = "0";

            // Cache key joins the table id, the mask and the hidden-type flag. For example, table
            // id 512 with the competitor mask and bIncludeItems true gives "512" + mask + "2".
            // Different parent classes that share a table id and mask also share one cache entry.
            string cacheKey = Convert.ToString(iUdfTableId) + s + sHiddenType;

            // The cache is only used for unfiltered reads. A read restricted to particular UDF ids
            // never comes from the cache and is never stored in it.
            if ((udfDefinitionIds == null) && m_CachedUdfDefinitions.Contains(cacheKey))
            {
                // Found cached UDF Definitions.  Clone them.
                var ud = new UdfDefinitionList();
                // Each cached definition is copy-constructed, so callers can change the returned
                // list without changing the cached list.
                foreach (UdfDefinition def in (UdfDefinitionList)m_CachedUdfDefinitions[cacheKey])
                    ud.Add(new UdfDefinition(def));

                return ud;
            }

            // Not found in the cache.  Create the list.
            NameValueCollection pLocalUserInfo = MxAbObject.GetCustomizedSharedStrings(MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString), m_sUserCode);

            GroupList pGroupList = GetGroupListForLoggedInUser(m_sLoginString);

            StringBuilder code = new StringBuilder();
            // Builds a delimited list of the user code and then each group id. For example, user
            // "AB" with group 7 gives "||AB||||7||", which the Replace below turns into
            // "||AB||7||".
            code.Append("||" + m_sUserCode.ToUpper() + "||");

            foreach (Group group in pGroupList)
            {
                code.Append("||");
                code.Append(group.InternalGroupId.ToString().ToUpper());
                code.Append("||");
            }

            string userCodeAndGroups = code.ToString();
            // Adjacent delimiters are collapsed so that each entry is surrounded by exactly one
            // "||" pair.
            userCodeAndGroups = userCodeAndGroups.Replace("||||", "||");

            // Create a hash of the UDF Ids to read
            HashSet<int> doNotReadTypeIds = null;

            // When udfDefinitionIds is given, only those type ids are kept in the first pass.
            // Duplicates in the input are dropped here.
            if (udfDefinitionIds != null)
            {
                doNotReadTypeIds = new HashSet<int>();

                foreach (int f in udfDefinitionIds)
                    if (!doNotReadTypeIds.Contains(f))
                        doNotReadTypeIds.Add(f);
            }

            IDetailDefs pDetailDefs = (IDetailDefs)m_pMaHost.CreateObject(MxClass.sxMxcCtDetDef, m_sLoginString);

            string typeIdMask = "";

            try
            {
                pDetailDefs.Clear();

                pDetailDefs.Table_Id = 1;

                if (!bForLeads)
                {
                    // The type range depends on m_bListOldestFirst. When it is set, types from
                    // 59899 upward are selected; otherwise types up to 59898 are selected. Lead
                    // reads skip this range filter entirely.
                    if (m_bListOldestFirst)
                        pDetailDefs.SetMinValue(MxField.sxM_IF_ENUM_TYPE, Convert.ToString(59899), true);
                    else
                        pDetailDefs.SetMaxValue(MxField.sxM_IF_ENUM_TYPE, Convert.ToString(59898), true);
                }

                if (0 < s.Length)
                    pDetailDefs.SetEnumValue(MxField.sxM_IF_ENUM_TABLE, s);

                // System users skip this sub-filter and see every definition.
                if (!IsSystemUser())
                {
                    // Only fields that are shared or readable by the user or the user's groups
                    pDetailDefs.SubFilterStart(false, false);

                    pDetailDefs.Priv = 0;
                    pDetailDefs.ReadPriv = 0;

                    pDetailDefs.SetEnumValue(MxField.sxM_IF_READONLY_ID, userCodeAndGroups);
                    pDetailDefs.SetEnumValue(MxField.sxM_IF_READ_ONLY_GROUP, userCodeAndGroups);

                    pDetailDefs.SubFilterEnd();
                }

                // Loop through each to make a list of the type IDs
                if (pDetailDefs.Select(0))
                {
                    StringBuilder type = new StringBuilder();

                    do
                    {
                        int iTypeId = pDetailDefs.Type_Id;
                        // Bits 8 to 12 of Style_Id hold the detail type. For example, Style_Id
                        // 0x0400 gives (0x04 & 31) = 4, a group heading.
                        int iDetailType = (System.Byte)(pDetailDefs.Style_Id >> 8) & 31;

                        // Keep the requested types and the group headings
                        if ((doNotReadTypeIds == null || doNotReadTypeIds.Contains(iTypeId)) || 4 == iDetailType)
                        {
                            // Type 60036 is never added to the type mask.
                            if (iTypeId != 60036)
                            {
                                type.Append(",");

                                type.Append(Convert.ToString(iTypeId));
                            }
                        }
                    }
                    while (pDetailDefs.GetNext());

                    pDetailDefs.EndSelect();

                    typeIdMask = type.ToString();  // For the next query
                }

                // Release the query
                pDetailDefs.Clear();
            }
            catch (Exception pException)
            {
                // If the first pass fails, the mask becomes empty. The second query then falls
                // back to sAllTypes instead of failing.
                typeIdMask = "";
            }

            // Each id was added with a leading comma, so the first comma is removed. For example,
            // ",12,15" becomes "12,15".
            typeIdMask = typeIdMask.TrimStart(",".ToCharArray());

            // Use query to get the Udf Definitions
            try
            {
                pDetailDefs.Clear();

                if (0 < typeIdMask.Length)
                    pDetailDefs.SetEnumValue(MxField.sxM_IF_ENUM_TYPE, typeIdMask);
                else
                    pDetailDefs.SetEnumValue(MxField.sxM_IF_ENUM_TYPE, sAllTypes);

                // Without items, only SO type "2" rows are read. With items, the group heading
                // name rows are included as well.
                if (bIncludeItems)
                    pDetailDefs.SetEnumValue(MxField.sxM_IF_SO_TYPE, sxM_IT_SO_GROUP_HEADING_NAME);
                else
                    pDetailDefs.SetEnumValue(MxField.sxM_IF_SO_TYPE, "2");

                // Sort by groups and fields
                pDetailDefs.SetSortOrder(MxField.sxM_IF_ENUM_TYPE);
                pDetailDefs.SetSortOrder(MxField.sxM_IF_SO_TYPE);

                if (pDetailDefs.Select(0))
                {
                    AbCalculationList pAbCalcs = new AbCalculationList();
                    UdfDefinition pLastUdfField = null;

                    do
                    {
                        int iTableId = pDetailDefs.Table_Id;
                        int iTypeId = pDetailDefs.Type_Id;
                        int iPrivacy = pDetailDefs.Priv;
                        string sOwner = pDetailDefs.Owner_Id;
                        int iStyleId = (System.Byte)(pDetailDefs.Style_Id >> 8) & 31;

                        // Group heading rows are not returned as fields. They become AbCalculation
                        // entries that are used only to build folder paths.
                        if (4 == iStyleId)
                        {
                            // Make lookup
                            var pAbCalc = new AbCalculation();

                            pAbCalc.m_iMyTypeId = iTypeId;
                            pAbCalc.m_iMyCodeId = pDetailDefs.Code_Id;
                            pAbCalc.m_sMyDescription = pDetailDefs.Description;
                            pAbCalc.m_iMySortOrder = pDetailDefs.CustomSort;

                            pAbCalcs.Add(pAbCalc);
                        }
                        else
                        {
                            // Ignore private fields the user may not read
                            if ((1 == iPrivacy)
                                && (!ComputerAliasAccess(sOwner))
                                && (1 == pDetailDefs.ReadPriv)
                                && (!ComputerAliasAccess(pDetailDefs.ReadOnly_Id))
                                && (!IsSystemUser())
                                )
                                continue;

                            if (0 != iStyleId)
                            {
                                var pUdfDefinition = new UdfDefinition();
                                pUdfDefinition.SetValuesUdfDef(pDetailDefs, pLocalUserInfo);

                                // Non-shared private fields can be read by other users but cannot
                                // be changed by them.
                                if (0 != iPrivacy && !ComputerAliasAccess(sOwner) && !IsSystemUser())
                                {
                                    pUdfDefinition.m_bModifiable = false;
                                }
                                else
                                {
                                    pUdfDefinition.m_bModifiable = true;
                                }

                                udfDefinitions.Add(pUdfDefinition);
                            }
                            else if (1 == iTableId)
                            {
                                // Only the first table 1 row of each type creates a definition.
                                // Repeated rows for the same type are skipped.
                                if (!(pLastUdfField != null && pLastUdfField.m_iTypeId == iTypeId))
                                {
                                    pLastUdfField = new UdfDefinition();
                                    pLastUdfField.SetValuesUdfDef(pDetailDefs, pLocalUserInfo);

                                    if (0 != iPrivacy && !ComputerAliasAccess(sOwner) && !IsSystemUser())
                                    {
                                        pLastUdfField.m_bModifiable = false;
                                    }
                                    else
                                    {
                                        pLastUdfField.m_bModifiable = true;
                                    }
                                    udfDefinitions.Add(pLastUdfField);
                                }
                            }
                            else if (2 == iTableId)
                            {
                                // An option row is attached only if it directly follows its
                                // field's definition row. Options whose field was skipped or
                                // filtered out are dropped.
                                if (pLastUdfField != null && pLastUdfField.m_iTypeId == iTypeId)
                                {
                                    // Options with no custom sort use a 12-character "D" prefix,
                                    // so they sort after every padded numeric value.
                                    string sSortOption = "DDDDDDDDDDDD";

                                    if (0 != pDetailDefs.CustomSort)
                                    {
                                        // Use the absolute value
                                        int iCustomSort = pDetailDefs.CustomSort;

                                        if (0 > iCustomSort)
                                            iCustomSort = -iCustomSort;

                                        // The absolute custom sort is padded to 12 digits so that
                                        // string order matches numeric order. For example, -37
                                        // becomes "000000000037".
                                        sSortOption = iCustomSort.ToString().PadLeft(12, '0');
                                    }

                                    string sOptionTitle = pDetailDefs.Description;
                                    sSortOption += sortDelimiterRegex.Replace(sOptionTitle, "");

                                    bool bInactive = (pDetailDefs.Inactive == 1);
                                    var pOption = new Option(iTypeId, sOptionTitle, Convert.ToString(pDetailDefs.Code_Id), sSortOption, bInactive);
                                    bool bIsDefault = (1 == pDetailDefs.Mandatory);

                                    pOption.m_isDefault = bIsDefault;

                                    // Options of type 60031 have their display text replaced with
                                    // a localized string for code ids 60001 to 60004.
                                    if (iTypeId == 60031)
                                    {
                                        pOption.OwnerAddressBook = MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString);
                                        pOption.OwnerAddressBookUserId = GetLoggedInUserId();

                                        ResourceManager resourceManager = new ResourceManager("Dbl.Data.Strings", this.GetType().Assembly);

                                        if (pDetailDefs.Code_Id == 60001)
                                        {
                                            pOption.m_sDisplayVal = pOption.getRidOfAccelerator(resourceManager, sxM_STR_R_BUYING_STATUS);
                                        }
                                        else if (pDetailDefs.Code_Id == 60002)
                                        {
                                            pOption.m_sDisplayVal = pOption.getRidOfAccelerator(resourceManager, sxM_STR_INFLUENCE);
                                        }
                                        else if (pDetailDefs.Code_Id == 60003)
                                        {
                                            pOption.m_sDisplayVal = pOption.getRidOfAccelerator(resourceManager, sxM_STR_R_PREF_COMMUNICATION);
                                        }
                                        else if (pDetailDefs.Code_Id == 60004)
                                        {
                                            pOption.m_sDisplayVal = pOption.getRidOfAccelerator(resourceManager, sxM_STR_R_TITLE);
                                        }                                        
                                    }

                                    OptionList pOptions = pLastUdfField.m_pItems;
                                    pOptions.Add(pOption);
                                }
                            }
                        }
                    } while (pDetailDefs.GetNext());

                    pDetailDefs.EndSelect();

                    // Only complete, unfiltered reads are cached. The cached list is the same
                    // object that is returned here, and later code in this method changes its
                    // entries.
                    if (udfDefinitionIds == null)
                        m_CachedUdfDefinitions.Add(cacheKey, udfDefinitions);  // Saving the list in a hashtable

                    // Associate child calculations with their parent and set up folders
                    int i;

                    // Set up the parent lookup
                    for (i = 0; i < pAbCalcs.Count; ++i)
                    {
                        AbCalculation pChildAbCalc = pAbCalcs[i];

                        for (int j = 0; j < pAbCalcs.Count; ++j)
                        {
                            AbCalculation pParentAbCalc = pAbCalcs[j];

                            int iChildCodeId = pChildAbCalc.m_iMyCodeId;
                            if (iChildCodeId > 0 && pParentAbCalc.m_iMyTypeId == iChildCodeId)
                            {
                                pChildAbCalc.m_pParentAbCalculation = pParentAbCalc;
                                break;
                            }
                        }
                    }

                    // Look for fields associated with AbCalculations and set them up
                    for (int j = 0; j < udfDefinitions.Count; ++j)
                    {
                        // Only look at the calculation fields
                        UdfDefinition pUdfDefinition = udfDefinitions[j];

                        if (pUdfDefinition.m_iCodeId > 0)
                        {
                            for (i = 0; i < pAbCalcs.Count; ++i)
                            {
                                AbCalculation pAbCalc = pAbCalcs[i];

                                if (pAbCalc.m_iMyTypeId == pUdfDefinition.m_iCodeId)
                                {
                                    // Folder strings are built only once per heading and reused by
                                    // every field that uses it.
                                    if (!pAbCalc.m_bFoldersSet)
                                    {
                                        // Set the folder names for the tree
                                        AbCalculation pParentCalc = pAbCalc.m_pParentAbCalculation;

                                        string sSortedDescription = pAbCalc.m_sMyDescription;
                                        string sFolder = sSortedDescription;
                                        // Each level is padded to 60 characters with underscores,
                                        // so that headings of different lengths still sort by
                                        // level.
                                        string sWeightedDescription = UdfDefinition.getAlternateSortValue(pAbCalc.m_iMySortOrder) + sSortedDescription.PadRight(60, '_');

                                        // The loop walks up through the parents and prepends each
                                        // one's name and weighted sort. It stops early at a parent
                                        // whose folders are already set, because that parent's own
                                        // text has not been folded in here.
                                        while (pParentCalc != null)
                                        {
                                            sWeightedDescription = UdfDefinition.getAlternateSortValue(pParentCalc.m_iMySortOrder) + pParentCalc.m_sMyDescription.PadRight(60, '_') + sWeightedDescription;
                                            sFolder = pParentCalc.m_sMyDescription + sxM_LIST_SEP + sFolder;
                                            if (pParentCalc.m_bFoldersSet)
                                                break;

                                            pParentCalc = pParentCalc.m_pParentAbCalculation;
                                        }

                                        pAbCalc.m_sMyDescription = sFolder;
                                        pAbCalc.m_sSortDescription = sWeightedDescription;
                                        pAbCalc.m_bFoldersSet = true;
                                    }

                                    // Set item folder and alternate sort values
                                    // Item sort order is:
                                    // Weighted sort order of Folders
                                    // Alternate Sort Value of Definition
                                    // User Field Name of Definition
                                    pUdfDefinition.m_Folder = pAbCalc.m_sMyDescription;
                                    // The sort value combines the folder weighting, the field's
                                    // own alternate sort value, and its name with
                                    // IT_SORT_DELIMITER removed.
                                    pUdfDefinition.m_sAlternateSortValue = pAbCalc.m_sSortDescription + pUdfDefinition.m_sAlternateSortValue + pUdfDefinition.m_sFieldName.Replace(IT_SORT_DELIMITER, "");

                                    break;
                                }
                            }
                        }
                    }
                }
                else if (2007 != pDetailDefs.GetLastEventCode())
                {
                    string sReadError = pDetailDefs.GetLastEventDesc().ToString();
                    ReleaseComObject(pDetailDefs);

                    throw new MxMaAccessReadException(sReadError);
                }
            }
            catch (COMException pException)
            {
                ReleaseComObject(pDetailDefs);
                throw new MxMaAccessComException(pException.ToString());
            }

            ReleaseComObject(pDetailDefs);

            return udfDefinitions;
        }

        /// <summary>
        /// Reads the UDF Definition List for a specified type of information with a specified parent.  The UDFs are created with their items and calculations.  No special checking or validation is done with the parentKey.
        /// </summary>
        /// <param name="sParentKey">A valid parent key for the desired UDF definitions.</param>
        /// <param name="sFieldKey">Possible KeyField or a field key for an AB System User field.</param>
        /// <param name="bIncludeItems">True to include UDF field items and their values; false not to include them.</param>
        public UdfDefinitionList ReadUdfDefinitionList(string sParentKey, string sFieldKey, bool bIncludeItems)
        {
            List<int> pUdfIds = null;

            // With an empty field key all definitions are read. Otherwise the key must be a key
            // field or detail definition key, and only its Value1 id is requested.
            if (sFieldKey.Length > 0)
            {
                MxKey sMyUserFieldKey = new MxKey(sFieldKey);
                if (!sMyUserFieldKey.IsForObject(MxClass.sxMxcKeyfield) && !sMyUserFieldKey.IsForObject(MxClass.sxMxcDetDef))
                    throw new MxKeyTypeException(sFieldKey);

                pUdfIds = new List<int>();
                pUdfIds.Add(Convert.ToInt32(sMyUserFieldKey.Value1));
            }

            return ReadUdfDefinitionList(sParentKey, false, bIncludeItems, pUdfIds);
        }

        /// <summary>
        /// Reads the UDF Definition List for a specified type of information with a specified parent.  The UDFs are created with their items.
        /// </summary>
        /// <param name="sParentKey">A valid parent key for the desired UDF definitions.</param>
        /// <param name="sFieldKey">Possible KeyField or a field key for an AB System User field.</param>
        public UdfDefinitionList ReadUdfDefinitionList(string sParentKey, string sFieldKey)
        {
            return ReadUdfDefinitionList(sParentKey, sFieldKey, true);
        }

        /// <summary>
        /// Reads the UDF Definition List for a specified type of information with a specified parent.
        /// </summary>
        /// <param name="sParentKey">A valid parent key for the desired UDF definitions.</param>
        /// <param name="bIncludeItems">True to include UDF field items and their values; false not to include them.</param>
        public UdfDefinitionList ReadUdfDefinitionList(string sParentKey, bool bIncludeItems)
        {
            return ReadUdfDefinitionList(sParentKey, false, bIncludeItems, null);
        }

        /// <summary>
        /// Reads the UDF Definition List for a specified type of information with a specified parent.  The UDFs are created with their items and calculations.
        /// </summary>
        /// <param name="sParentKey">A valid parent key for the desired UDF definitions.</param>
        public UdfDefinitionList ReadUdfDefinitionList(string sParentKey)
        {
            return ReadUdfDefinitionList(sParentKey, false, true, null);
        }

        /// <summary>
        /// Reads the UDF Definitions for a given type of information.
        /// </summary>
        /// <param name="sParentKey">A valid parent key for the desired UDF definitions.</param>
        /// <param name="bEvenEmpty">If true, returns all UDFs; if false, only returns answered UDFs.</param>
        /// <param name="bForLeads">If true, returns only UDF titles and sheets; if false, returns all.</param>
        public UdfDefinitionList ReadUdfDefinitionAndUdfList(string sParentKey, bool bEvenEmpty, bool bForLeads)
        {
            return ReadUdfDefinitionAndUdfList(sParentKey, bEvenEmpty, bForLeads, false);
        }

        /// <summary>
        /// Reads the UDF Definitions for a given type of information.
        /// </summary>
        /// <param name="sParentKey">A valid parent key for the desired UDF definitions.</param>
        /// <param name="bEvenEmpty">If true, returns all UDFs; if false, only returns answered UDFs.</param>
        public UdfDefinitionList ReadUdfDefinitionAndUdfList(string sParentKey, bool bEvenEmpty)
        {
            return ReadUdfDefinitionAndUdfList(sParentKey, bEvenEmpty, false, false);
        }

        /// <summary>
        /// Reads the UDF Definition for a specified type of information.
        /// </summary>
        /// <param name="udfDefKey">A UDF key that can be from the UdfDefinition or a Udf Field setting.</param>
        public UdfDefinition ReadUdfDefinition(string udfDefKey)
        {
            var pKey = new MxKey(udfDefKey);

            // Keys of any other class return null instead of throwing.
            if (!pKey.IsForObject(MxClass.sxMxcDetDef))
            {
                return null;
            }

            UdfDefinition pUdfDefinition = null;

            IDetailDefs pIDetailDefs = (IDetailDefs)m_pMaHost.CreateObject(MxClass.sxMxcCtDetDef, m_sLoginString);

            pIDetailDefs.Clear();
            pIDetailDefs.Type_Id = Convert.ToInt32(pKey.Value1);
            pIDetailDefs.Table_Id = 1;

            // Returns null when no table 1 row matches the type id.
            if (pIDetailDefs.Select(1))
            {
                pUdfDefinition = new UdfDefinition();
                pUdfDefinition.SetValuesUdfDef(pIDetailDefs, null);

                pIDetailDefs.EndSelect();
            }

            ReleaseComObject(pIDetailDefs);

            return pUdfDefinition;
        }

        /// <summary>
        /// Reads the UDF Definition alternate ID - the unique identifier that is used for arguments to PowerObject Call functions - from a key.
        /// </summary>
        /// <param name="udfDefinitionKey">A UDF Def key that can be from the UDF Definition </param>
        public string ReadUdfDefinitionAlternateID(string udfDefinitionKey)
        {
            var sId = "";

            IDetailDefs pIDetailDefs = (IDetailDefs)m_pMaHost.CreateObject(MxClass.sxMxcCtDetDef, m_sLoginString);

            MxKey pKey = new MxKey(udfDefinitionKey);

            if (!pKey.IsForObject(MxClass.sxMxcKeyfield) && !pKey.IsForObject(MxClass.sxMxcDetDef))
                throw new MxKeyTypeException(udfDefinitionKey);

            int iTypeId = System.Convert.ToInt32(pKey.Value1);

            try
            {
                pIDetailDefs.Clear();
                pIDetailDefs.Type_Id = iTypeId;
                if (pIDetailDefs.Select(1))
                {
                    // The alternate ID is the machine id and the sequence number, both read as
                    // unsigned, joined by the delimiter. An empty string is returned when no row
                    // matches.
                    sId = Convert.ToString((uint)pIDetailDefs.Data_Machine_Id) + sxM_ALTERNATE_KEY_DELIMITER + Convert.ToString((uint)pIDetailDefs.Sequence_Number);
                    pIDetailDefs.EndSelect();
                }
                pIDetailDefs.Clear();

                ReleaseComObject(pIDetailDefs);

            }
            catch (Exception ex)
            {
                throw ex;
            }

            return sId;
        }

        /// <summary>
        /// Reads the key from the UDF Definition alternate ID - the unique identifier that is used for arguments to PowerObject Call functions.
        /// </summary>
        /// <param name="udfDefinitionAlternateID">The Alternate id, usually read from UDF Definition Alternate ID</param>
        public string ReadUdfDefinitionKey(string udfDefinitionAlternateID)
        {
            var sKey = "";

            IDetailDefs pIDetailDefs = (IDetailDefs)m_pMaHost.CreateObject(MxClass.sxMxcCtDetDef, m_sLoginString);

            // The input must contain exactly one "/" separator. Any other form returns an empty
            // key.
            string[] a = udfDefinitionAlternateID.Split("/".ToCharArray());

            if (a.Length == 2)
            {
                try
                {
                    NameValueCollection pUserInfo = MxAbObject.GetCustomizedSharedStrings(MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString), m_sUserCode);

                    pIDetailDefs.Clear();
                    try
                    {
                        // Values are first parsed as unsigned and then stored as int bits, which
                        // matches the unsigned form written by ReadUdfDefinitionAlternateID. If
                        // that parse throws, signed parsing is tried instead.
                        pIDetailDefs.Data_Machine_Id = (int)Convert.ToUInt32(a[0]);
                        pIDetailDefs.Sequence_Number = (int)Convert.ToUInt32(a[1]);
                    }
                    catch (Exception)
                    {
                        pIDetailDefs.Data_Machine_Id = Convert.ToInt32(a[0]);
                        pIDetailDefs.Sequence_Number = Convert.ToInt32(a[1]);
                    }

                    if (pIDetailDefs.Select(1))
                    {
                        UdfDefinition udfDef = new UdfDefinition();
                        udfDef.SetValuesUdfDef(pIDetailDefs, pUserInfo);
                        sKey = udfDef.Key;

                        pIDetailDefs.EndSelect();
                    }
                    pIDetailDefs.Clear();

                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            ReleaseComObject(pIDetailDefs);

            return sKey;
        }

        /// <summary>
        /// Reads a list of key fields defined for a possibly-default key field list.  Any UDF entries will have populated titles and settings.
        /// </summary>
        /// <param name="sKeyFieldListKey">A KeyFieldList key</param>
        /// <param name="bDefaultList">If length of string is 0, pass in true to get the default key field list</param>
        public UdfDefinitionList ReadKeyFieldList(string sKeyFieldListKey, bool bDefaultList)
        {
            // Setting owner column
            NameValueCollection pLocalUserInfo = MxAbObject.GetCustomizedSharedStrings(MxAbObject.GetAddressBookKeyFromConnectionId(m_pMaHost, m_sLoginString), m_sUserCode);
            
            // Get query id
            var pConfigSettingAccess = new ConfigSettingAccess(m_pMaHost, m_sLoginString);
            ConfigSettingList pConfigSettingList = new ConfigSettingList();
            ConfigSetting pConfigSetting = new ConfigSetting();

            int iFavoritesConfigSettingId = -1;

            // For the default list, the favorites process id comes from the keyfield definition
            // config setting. If any step fails, an empty list is returned.
            if (bDefaultList)
            {
                try
                {
                    iFavoritesConfigSettingId = pConfigSettingAccess.ReadList(MxSearchString.MakeEQ(MxField.sxM_IF_SETTING_ID, SYS_CNFG_KEYFIELD_DEFINITION_TYPE_ID.ToString()))[0].IntegerValue.m_iValue;

                    IFavorites pIFavorites = (IFavorites)m_pMaHost.CreateObject(MxClass.sxMxcFavoritesDef, m_sLoginString);
                    int iQueryTypeId = 0;

                    // An empty key gives related-to 0. A non-numeric key throws and produces the
                    // empty list.
                    if (sKeyFieldListKey.Length > 0)
                        iQueryTypeId = Convert.ToInt32(sKeyFieldListKey);

                    pIFavorites.Clear();
                    pIFavorites.Process_Id = iFavoritesConfigSettingId;
                    pIFavorites.Data_Type = 1;
                    pIFavorites.Related_To = iQueryTypeId;

                    if (pIFavorites.Select(0))
                    {
                        // When a favorites row is found, its Type_Id replaces the config setting
                        // id for the data query. Otherwise the config setting id itself is used.
                        iFavoritesConfigSettingId = pIFavorites.Type_Id;
                    }
                    
                    pIFavorites.Clear();
                    ReleaseComObject(pIFavorites);
                }
                catch (Exception)
                {
                    return new UdfDefinitionList();
                }
            }
            else
            {
                // For a non-default list, an empty key or a key that is not numeric returns an
                // empty list.
                if (0 == sKeyFieldListKey.Length)
                    return new UdfDefinitionList();

                var pMxKey = new MxKey(sKeyFieldListKey);

                try
                {
                    iFavoritesConfigSettingId = Convert.ToInt32(pMxKey.Value);
                }
                catch (Exception)
                {
                    return new UdfDefinitionList();
                }
            }

            IFavoritesData pIFavoritesData = (IFavoritesData)m_pMaHost.CreateObject(MxClass.sxMxcFavoritesface, m_sLoginString);
            IDetailDefs pIDetailDefs = (IDetailDefs)m_pMaHost.CreateObject(MxClass.sxMxcCtDetDef, m_sLoginString);

            UdfDefinitionList pColumnKeys = new UdfDefinitionList();
            UdfDefinitionList pListOfFields = new UdfDefinitionList();

            bool bHasUdf = false;

            pIFavoritesData.Clear();
            pIFavoritesData.SubFilterStart(true, false);
            pIFavoritesData.SetSortOrder(MxField.sxMx_T_PROCESS_INFO_type_name);
            pIFavoritesData.Type_Id = iFavoritesConfigSettingId;
            pIFavoritesData.SubFilterEnd();

            if (pIFavoritesData.Select(0))
            {
                do
                {
                    uint iDetailFieldDataMachineId = (uint)pIFavoritesData.Data_Machine_Id_Ref;
                    uint iDetailFieldSeqNumber = (uint)pIFavoritesData.Sequence_Number_Ref;
                    // Only the upper 16 bits of Display_Sequence are kept. Any nonzero value there
                    // places the column on the right.
                    int iLayout = (System.Int32)(pIFavoritesData.Display_Sequence & 0xFFFF0000);  // Saved layout value

                    if (pIFavoritesData.Key_Field_Data_Type > 0)
                    {
                        // This type id is overwritten in both branches below, so it never reaches
                        // the result.
                        int iKeyFieldDataType = -800 - pIFavoritesData.Key_Field_Data_Type;

                        var pUdfDefinition = new KeyFieldDefinition();

                        pUdfDefinition.m_IsUdfField = false;
                        pUdfDefinition.bUdfLoaded = false;
                        pUdfDefinition.iDataMachineId = 0;
                        pUdfDefinition.iSequenceNumber = 0;
                        pUdfDefinition.m_sFieldName = "";
                        pUdfDefinition.m_iTypeId = iKeyFieldDataType;

                        // A machine ref of 6 marks the primary key column, which gets type 99999
                        // and a localized name.
                        if (pIFavoritesData.Data_Machine_Id_Ref == 6)
                        {
                            pUdfDefinition.m_iTypeId = 99999;
                            pUdfDefinition.m_sFieldName = Strings.GetString(Strings.ID.PRIMARY_KEY);
                            pUdfDefinition.m_iCodeId = 6;
                        }
                        else
                        {
                            pUdfDefinition.m_iTypeId = pIFavoritesData.Sequence_Number_Ref;
                            pUdfDefinition.m_iCodeId = pIFavoritesData.Key_Field_Data_Type;
                        }

                        pUdfDefinition.m_bModifiable = false;

                        pUdfDefinition.m_bRightCol = iLayout != 0 ? true : false;
                        pColumnKeys.Add(pUdfDefinition);
                    }
                    else
                    {
                        KeyFieldDefinition pUdfDefinition = new KeyFieldDefinition();

                        pUdfDefinition.m_IsUdfField = true;
                        pUdfDefinition.bUdfLoaded = false;
                        pUdfDefinition.iDataMachineId = iDetailFieldDataMachineId;
                        pUdfDefinition.iSequenceNumber = iDetailFieldSeqNumber;

                        pUdfDefinition.m_bRightCol = iLayout != 0 ? true : false;

                        pColumnKeys.Add(pUdfDefinition);

                        bHasUdf = true;
                    }
                }
                while (pIFavoritesData.GetNext());

                pIFavoritesData.EndSelect();

                if (bHasUdf)
                {
                    // Read the definitions of all Udf fields in this keyfield list

                    pIDetailDefs.Clear();
                    // Builds an OR-style group with one sub-filter per UDF column, matched on
                    // machine id and sequence number, so all the definitions are read in one
                    // select.
                    pIDetailDefs.SubFilterStart(false, false);

                    foreach (KeyFieldDefinition pUdfDefinition in pColumnKeys)
                    {
                        bool bIsUdfField = pUdfDefinition.m_IsUdfField;

                        if (bIsUdfField)
                        {
                            pIDetailDefs.SubFilterStart(true, false);
                            pIDetailDefs.Data_Machine_Id = (int)pUdfDefinition.iDataMachineId;
                            pIDetailDefs.Sequence_Number = (int)pUdfDefinition.iSequenceNumber;
                            pIDetailDefs.SubFilterEnd();
                        }
                    }

                    pIDetailDefs.SubFilterEnd();

                    if (pIDetailDefs.Select(0))
                    {
                        do
                        {
                            // The same privacy rule as in ReadUdfDefinitionList decides which
                            // definitions are kept. UDF columns the user may not read stay
                            // unloaded and are left out of the result.
                            if (1 != pIDetailDefs.Priv || ComputerAliasAccess(pIDetailDefs.Owner_Id) || 1 != pIDetailDefs.ReadPriv
                                || ComputerAliasAccess(pIDetailDefs.ReadOnly_Id) || IsSystemUser())
                            {
                                // Find matching field to assign attributes to
                                uint iDataMachineId = (uint)pIDetailDefs.Data_Machine_Id;
                                uint iSequenceNumber = (uint)pIDetailDefs.Sequence_Number;

                                foreach (KeyFieldDefinition pKeyFieldDef in pColumnKeys)
                                {
                                    if (iDataMachineId == pKeyFieldDef.iDataMachineId && iSequenceNumber == pKeyFieldDef.iSequenceNumber)
                                    {
                                        pKeyFieldDef.SetAttributesFromStudioApi(pIDetailDefs, Convert.ToString(pIFavoritesData.Display_Sequence), pLocalUserInfo);

                                        pKeyFieldDef.m_bModifiable = (0 != pIDetailDefs.Priv && !ComputerAliasAccess(pIDetailDefs.Owner_Id) && !IsSystemUser()) ? false : true;
                                        pKeyFieldDef.bUdfLoaded = true;
                                    }
                                }
                            }
                        }
                        while (pIDetailDefs.GetNext());

                        pIDetailDefs.EndSelect();
                    }
                }

                // Put fields in list
                foreach (KeyFieldDefinition pUdfDefinition in pColumnKeys)
                {
                    bool bIsUdfField = pUdfDefinition.m_IsUdfField;

                    // Non-UDF columns are always kept. UDF columns are kept only if their
                    // definition was loaded.
                    if (!bIsUdfField || pUdfDefinition.bUdfLoaded)
                    {
                        pListOfFields.Add(pUdfDefinition);
                    }
                }
            }

            pIFavoritesData.Clear();
            pIDetailDefs.Clear();

            ReleaseComObject(pIFavoritesData);
            ReleaseComObject(pIDetailDefs);

            return pListOfFields;
        }

        /// <summary>
        /// Reads a list of key fields defined for a possibly-default key field list.  Any UDF entries will have populated titles and settings.
        /// </summary>
        /// <param name="sKeyFieldListKey">A KeyFieldList key</param>
        public UdfDefinitionList ReadKeyFieldList(string sKeyFieldListKey)
        {
            return ReadKeyFieldList(sKeyFieldListKey, false);
        }

        /// <summary>
        /// Reads the revised key label of selected key fields.
        /// </summary>
        /// <param name="selectedKeyfieldKey">A selected keyfield key</param>        
        public string ReadKeyFieldListGroupTitles(string selectedKeyfieldKey)
        {
            IMisc pAccessMisc = (IMisc)m_pMaHost.CreateObject(MxClass.sxMxcMisc, m_sLoginString);

            // The loop body always returns on its first pass. An empty key skips the loop and
            // returns an empty string.
            for (int iSelectedKeyfieldKeyIndex = 0, iSelectedKeyfieldKeyLimit = selectedKeyfieldKey.Length; iSelectedKeyfieldKeyIndex != iSelectedKeyfieldKeyLimit; ++iSelectedKeyfieldKeyIndex)
            {
                var pMxKey = new MxKey(selectedKeyfieldKey);

                int iTypeId = -1;

                try
                {
                    iTypeId = Convert.ToInt32(pMxKey.Value);
                }
                catch (Exception)
                {
                    return "";
                }

                pAccessMisc.Clear();
                // Group titles are read from table 22, keyed by the selected key's type id. A
                // missing row or a non-numeric key returns an empty string.
                pAccessMisc.Table_Id = 22;
                pAccessMisc.Type_Id = iTypeId;

                if (pAccessMisc.Select(1))
                    return pAccessMisc.TextCol;

                return "";
            }

            return "";
        }

        /// <summary>
        /// Move Udf definition in key fields list up or down.
        /// </summary>
        /// <param name="KeyFieldsList">The list containing the Udf Definitions to be moved</param>
        /// <param name="KeyFieldDefinitionKey">key of the key definition to be moved</param>
        /// <param name="DirectionUp">Direction - Up or down</param>
        public UdfDefinitionList MoveUdfDefinitionInKeyFieldsList(UdfDefinitionList KeyFieldsList, string KeyFieldDefinitionKey, bool DirectionUp)
        {
            IEnumerator mEnumerator = KeyFieldsList.GetEnumerator();
            bool ret = mEnumerator.MoveNext();
            int i = 0;

            while (ret)
            {
                UdfDefinition tmp = (UdfDefinition)mEnumerator.Current;
                if (KeyFieldDefinitionKey == tmp.Key)
                {
                    if (DirectionUp)
                    {
                        // An item that is already at the top is not moved. The search then
                        // continues with the later items.
                        if (i > 0) // Top
                        {
                            // The item is inserted one place higher. The original copy has now
                            // shifted to i + 1, so that copy is the one removed.
                            KeyFieldsList.Insert(i - 1, tmp);
                            KeyFieldsList.Remove(i + 1);
                            break;
                        }
                    }
                    else
                    {
                        if (i < KeyFieldsList.Count - 1) // Bottom
                        {
                            // The item is inserted after its successor, at i + 2, before the
                            // original at i is removed. This leaves it one place lower.
                            KeyFieldsList.Insert(i + 2, tmp);
                            KeyFieldsList.Remove(i);
                            break;
                        }
                    }
                }

                i++;
                ret = mEnumerator.MoveNext();
            }

            return KeyFieldsList;
        }
        #endregion
        #region Members the pieces call
        // Constants: each holds its own name.
        internal const string IT_MASK_ADDRESSBOOK = "IT_MASK_ADDRESSBOOK";
        internal const string IT_MASK_CONTACT = "IT_MASK_CONTACT";
        internal const string IT_MASK_OPPORTUNITY_NO_QUOTES = "IT_MASK_OPPORTUNITY_NO_QUOTES";
        internal const string IT_MASK_PROBLEM = "IT_MASK_PROBLEM";
        internal const string IT_MASK_SERVICEITEM = "IT_MASK_SERVICEITEM";
        internal const string IT_MASK_SERVICE = "IT_MASK_SERVICE";
        internal const string IT_MASK_SEARCH = "IT_MASK_SEARCH";
        internal const string IT_MASK_SCHEDULE = "IT_MASK_SCHEDULE";
        internal const string IT_MASK_SALESGROUP = "IT_MASK_SALESGROUP";
        internal const string IT_MASK_LEADLIST = "IT_MASK_LEADLIST";
        internal const string IT_MASK_SALES_TEAM = "IT_MASK_SALES_TEAM";
        internal const string IT_MASK_COMPETITOR = "IT_MASK_COMPETITOR";
        internal const string IT_SORT_DELIMITER = "IT_SORT_DELIMITER";
        internal const string sAllTypes = "sAllTypes";
        internal const string sxM_IT_SO_GROUP_HEADING_NAME = "sxM_IT_SO_GROUP_HEADING_NAME";
        internal const string sxM_STR_R_BUYING_STATUS = "sxM_STR_R_BUYING_STATUS";
        internal const string sxM_STR_INFLUENCE = "sxM_STR_INFLUENCE";
        internal const string sxM_STR_R_PREF_COMMUNICATION = "sxM_STR_R_PREF_COMMUNICATION";
        internal const string sxM_STR_R_TITLE = "sxM_STR_R_TITLE";
        internal const string sxM_LIST_SEP = "sxM_LIST_SEP";
        internal const string sxM_ALTERNATE_KEY_DELIMITER = "sxM_ALTERNATE_KEY_DELIMITER";
        // The config setting id of the key field definitions.
        internal const int SYS_CNFG_KEYFIELD_DEFINITION_TYPE_ID = 1;

        // Logging of udf changes to a note: on or off, the text logged last, the changes logged
        // since InitModule, the module InitModule was given.
        private bool m_bLogToNote;
        private string m_sLogNote = "";
        private SortedList m_pChangeLogList = new SortedList();
        private string m_sModule;
        // The owner address book OpenEntryAccess set on m_pAbEntryAccess last.
        private string m_sOwnerAddressBook;
        // Takes the sort delimiter out of option titles, as it is taken out of field names.
        private static readonly Regex sortDelimiterRegex = new Regex(Regex.Escape(IT_SORT_DELIMITER));

        // The system user ("MASTER") sees and changes every definition, private ones included.
        private bool IsSystemUser()
        {
            return string.Compare(m_sUserCode.Trim(), "MASTER", StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Reads the definitions of a parent's kind with their values: a definition without a value
        /// gets an empty field when bEvenEmpty is set and is left out otherwise.
        /// </summary>
        public UdfDefinitionList ReadUdfDefinitionAndUdfList(string sParentKey, bool bEvenEmpty, bool bForLeads, bool bIncludeItems)
        {
            UdfDefinitionList pDefinitions = ReadUdfDefinitionList(sParentKey, bForLeads, bIncludeItems, null);
            MxFieldList pValues = ReadUdfValues(sParentKey, -1, true, pDefinitions);
            UdfDefinitionList pResult = new UdfDefinitionList();

            foreach (UdfDefinition pDefinition in pDefinitions)
            {
                MxField pValue = null;
                foreach (MxField pField in pValues)
                {
                    if (pField != null && pField.m_iOptionListId == pDefinition.m_iTypeId)
                    {
                        pValue = pField;
                        break;
                    }
                }

                if (pValue != null)
                    pDefinition.SetField(pValue);
                else if (bEvenEmpty)
                    pDefinition.NewEmptyField(true);
                else
                    continue;

                pResult.Add(pDefinition);
            }
            return pResult;
        }

        // One setup of a module, by its type id; types from 59899 up are the oldest-first range.
        private UdfSetup ReadUdfSetup(int iTableId, int iTypeId)
        {
            bool bListOldestFirst = m_bListOldestFirst;
            UdfSetupList pList;
            try
            {
                m_bListOldestFirst = (59899 <= iTypeId);
                pList = ReadUdfSetupList(iTableId, MxSearchString.MakeKEY(UdfSetup.ToUdfSetupKey(iTypeId)), true);
            }
            finally
            {
                m_bListOldestFirst = bListOldestFirst;
            }

            foreach (UdfSetup pSetup in pList)
            {
                if (pSetup.TypeId.m_iValue == iTypeId)
                    return pSetup;
            }
            throw new MxFindObjectException(UdfSetup.ToUdfSetupKey(iTypeId));
        }

        // Whether another setup of the module in the folder carries the name (case ignored).
        private bool NameAlreadyTakenInFolder(int iTableId, string folderKey, string name, string ignoreKey)
        {
            foreach (UdfSetup pSetup in ReadUdfSetupList(iTableId, "", false))
            {
                if (pSetup.ParentFolder.m_sValue == folderKey
                    && string.Compare(pSetup.Name.m_sValue, name, StringComparison.OrdinalIgnoreCase) == 0
                    && pSetup.m_key.ToString() != ignoreKey)
                    return true;
            }
            return false;
        }

        // The folder path of a key, root first, from the folders read; notes an inactive folder.
        private string AppendParentPathRecursively(UdfSetupList folderList, string key, ref bool anyParentInactive)
        {
            foreach (UdfSetup pFolder in folderList)
            {
                if (pFolder.m_key.ToString() != key)
                    continue;

                if (pFolder.Inactive.Value)
                    anyParentInactive = true;

                string sParent = pFolder.ParentFolder.m_sValue;
                if (sParent.Length == 0 || sParent == key)
                    return pFolder.Name.m_sValue;
                return AppendParentPathRecursively(folderList, sParent, ref anyParentInactive) + sxM_LIST_SEP + pFolder.Name.m_sValue;
            }
            return "";
        }

        // Keeps a changed udf value for the note, when logging is on.
        private void LogNote(string sParentKey, string sFieldName, string sOldValue, string sNewValue, int iTypeId, int iStyleId)
        {
            if (!m_bLogToNote)
                return;

            string sLine = sFieldName + ": " + sOldValue + " -> " + sNewValue;
            m_pChangeLogList[m_pChangeLogList.Count] = sLine;
            m_sLogNote = (m_sLogNote.Length == 0) ? sLine : m_sLogNote + Environment.NewLine + sLine;
        }

        // The note text of the changes logged; the log starts again afterwards.
        private string LogUDFNote(int iNoteType, bool bUnifiedNoteLogging)
        {
            string sNote = m_sLogNote;
            if (!bUnifiedNoteLogging)
                m_sLogNote = "";
            return sNote;
        }
        // The formula table of a parent record: opportunities, cases and campaigns have their
        // own; every address book kind uses the address book's.
        private static TableID GetTableIdForParent(MxAbObject parent)
        {
            if (parent is Opportunity)
                return TableID.Opportunity;
            if (parent is CSCase)
                return TableID.Case;
            if (parent is Campaign)
                return TableID.Campaign;
            return TableID.AbEntry;
        }

        // The id of a key field definition list is the value of its key.
        private int GetKeyFieldDefinitionListId(string sKeyFieldDefinitionListKey)
        {
            return Convert.ToInt32(new MxKey(sKeyFieldDefinitionListKey).Value);
        }

        // The e-mail address one udf of a record holds (its alphanumeric detail row); empty when
        // the record has none.
        private string GetBestEmailAddress(IDetail detail, string sClientId, int iContactNumber, int iTypeId)
        {
            string sAddress = "";
            detail.Clear();
            detail.Client_Id = sClientId;
            detail.Contact_Number = iContactNumber;
            detail.Type_Id = iTypeId;
            if (detail.Select(1))
            {
                sAddress = detail.AlphaNumericCol ?? "";
                detail.EndSelect();
            }
            detail.Clear();
            return sAddress;
        }
        // Loads the formula of a formula setup, which its definition row does not hold.
        private void InitFormulaDefinition(UdfSetup udfSetup)
        {
            uint iSequenceNumber = 0;
            uint iDataMachineId = GetFieldReferenceFromTypeId((uint)udfSetup.TypeId.m_iValue, ref iSequenceNumber);
            if (0 == iDataMachineId || 0 == iSequenceNumber)
                return;

            string sFormula = "";
            new UdfCalculation().LoadFormula(ref sFormula, iDataMachineId, iSequenceNumber, m_sLoginString, m_pMaHost);

            MxString formula = null;
            if (udfSetup is UdfSetupAlphanumericFormula)
                formula = ((UdfSetupAlphanumericFormula)udfSetup).Formula;
            else if (udfSetup is UdfSetupNumericFormula)
                formula = ((UdfSetupNumericFormula)udfSetup).Formula;
            else if (udfSetup is UdfSetupDateFormula)
                formula = ((UdfSetupDateFormula)udfSetup).Formula;
            if (formula != null)
                formula.m_sValue = sFormula ?? "";
        }

        // The sort value of an option, as ReadUdfDefinitionList builds it: the custom sort padded
        // to 12 digits ("D"s without one), then the title without the sort delimiter.
        private string SortOption(string sCustomSort, string sTitle)
        {
            int iCustomSort;
            int.TryParse(sCustomSort, out iCustomSort);
            string sSortOption = "DDDDDDDDDDDD";
            if (0 != iCustomSort)
                sSortOption = Math.Abs(iCustomSort).ToString().PadLeft(12, '0');
            return sSortOption + sortDelimiterRegex.Replace(sTitle ?? "", "");
        }
        /// <summary>
        /// Deletes every value of a udf from a record (bDelAllValues is not used) and logs the
        /// removal as Insert and Update log theirs.
        /// </summary>
        public void Delete(MxField pField, string sParentKey, bool bDelAllValues, ref string noteLogged, bool UnifiedNoteLogging)
        {
            MxKey objKey = new MxKey(sParentKey);
            string sClientId;
            int iContactNumber = 0;
            if (objKey.IsForObject(MxAbAccess.ContactKeyName))
                sClientId = objKey.Value;
            else
            {
                sClientId = objKey.Value1;
                iContactNumber = Convert.ToInt32(objKey.Value2);
            }

            string sOldValue = pField.ToFriendlyString(m_oObjectCulture);
            bool bDeleted = false;
            BridaTix.IDetail pDetail = m_pMaHost.CreateObject(MaAccess.MACLSID_MaDetail, m_sLoginString) as BridaTix.IDetail;
            try
            {
                pDetail.Clear();
                pDetail.Client_Id = sClientId;
                pDetail.Contact_Number = iContactNumber;
                pDetail.Type_Id = pField.m_iOptionListId;
                if (pDetail.Select(0))
                {
                    do
                    {
                        bDeleted |= pDetail.Delete();
                    } while (pDetail.GetNext());
                    pDetail.EndSelect();
                }
            }
            catch (COMException exc)
            {
                pDetail.Clear();
                ReleaseComObject(pDetail);
                throw new MxMaAccessComException(exc.ToString());
            }
            pDetail.Clear();
            ReleaseComObject(pDetail);

            if (bDeleted)
            {
                UpdateParentRecord(sParentKey);
                LogNote(sParentKey, pField.m_sFieldName, sOldValue, "", pField.m_iOptionListId, -1);
                noteLogged = LogUDFNote(-1, UnifiedNoteLogging);
            }

            // Check for trigger changes
            CalculateAffectedFormulaUDFsForOneUDFChange(sParentKey, pField.m_iOptionListId);
        }

        // The codes a table udf of a record holds.
        private ArrayList ReadTableValues(string sClientId, int iContactNumber, int iTypeId)
        {
            ArrayList codes = new ArrayList();
            BridaTix.IUDFValuesTbl pValues = m_pMaHost.CreateObject(MaAccess.MACLSID_MaUDFValuesTbl, m_sLoginString) as BridaTix.IUDFValuesTbl;
            pValues.Clear();
            pValues.Client_Id = sClientId;
            pValues.Contact_Number = iContactNumber;
            pValues.Type_Id = iTypeId;
            if (pValues.Select(0))
            {
                do
                {
                    codes.Add(Convert.ToString(pValues.Code_Id));
                } while (pValues.GetNext());
                pValues.EndSelect();
            }
            pValues.Clear();
            ReleaseComObject(pValues);
            return codes;
        }

        // Marks the parent record changed, through the address book access that does it.
        private void UpdateParentRecord(string sParentKey)
        {
            if (m_pAbEntryAccess == null)
                m_pAbEntryAccess = new AbEntryAccess(m_pMaHost, m_sLoginString);
            m_pAbEntryAccess.UpdateParentModifyDate(sParentKey);
        }
        // The client type of a setup, from its definition row.
        private int GetClientTypeFromUdfSetupKey(string udfSetupKey)
        {
            int nTypeId = GetTypeIdFromUdfSetupKey(udfSetupKey);
            int nClientType = 0;
            bool bFound = false;
            IUDFDefsTbl udfDefs = m_pMaHost.CreateObject(MaxTypes.UdfSetupLib, m_sLoginString) as IUDFDefsTbl;
            udfDefs.Clear();
            udfDefs.Type_Id = nTypeId;
            udfDefs.Table_Id = UdfDefinition.SpecialTableId.TableMaMain.GetHashCode();
            if (udfDefs.Select(1))
            {
                nClientType = udfDefs.Client_Type;
                bFound = true;
                udfDefs.EndSelect();
            }
            udfDefs.Clear();
            ReleaseComObject(udfDefs);
            if (!bFound)
                throw new MxFindObjectException(udfSetupKey);
            return nClientType;
        }
        // Sets the custom sort of one table item row; false when the item is not found.
        private bool PutTableItemSort(IUDFDefsTbl udfDefs, int nTypeId, int nCodeId, int nCustomSort)
        {
            bool bFound = false;
            udfDefs.Clear();
            udfDefs.Table_Id = UdfDefinition.SpecialTableId.TableMaTableOption.GetHashCode();
            udfDefs.Type_Id = nTypeId;
            udfDefs.Code_Id = nCodeId;
            if (udfDefs.Select(1))
            {
                bFound = true;
                if (udfDefs.CustomSort != nCustomSort)
                {
                    udfDefs.CustomSort = nCustomSort;
                    if (!udfDefs.Update())
                        throw new MxMaAccessUpdateException(udfDefs.GetLastEventDesc());
                }
                udfDefs.EndSelect();
            }
            udfDefs.Clear();
            return bFound;
        }

        /// <summary>
        /// Moves a table item one place up or down among its setup's items, which are listed by
        /// custom sort: the item and its neighbour exchange their sort values.
        /// </summary>
        private void UdfSetupTableItemScrollOrder(bool up, string udfSetupTableItemKey)
        {
            MxKey key = new MxKey(udfSetupTableItemKey);
            int nTypeId = Convert.ToInt32(key.Value1);
            int nCodeId = Convert.ToInt32(key.Value2);

            List<int> codes = new List<int>();
            List<int> sorts = new List<int>();
            IUDFDefsTbl udfDefs = m_pMaHost.CreateObject(MaxTypes.UdfSetupLib, m_sLoginString) as IUDFDefsTbl;
            try
            {
                udfDefs.Clear();
                udfDefs.Table_Id = UdfDefinition.SpecialTableId.TableMaTableOption.GetHashCode();
                udfDefs.Type_Id = nTypeId;
                if (udfDefs.Select(0))
                {
                    do
                    {
                        int i = 0;
                        while (i < sorts.Count && sorts[i] <= udfDefs.CustomSort)
                            ++i;
                        codes.Insert(i, udfDefs.Code_Id);
                        sorts.Insert(i, udfDefs.CustomSort);
                    } while (udfDefs.GetNext());
                    udfDefs.EndSelect();
                }

                int nIndex = codes.IndexOf(nCodeId);
                if (nIndex < 0)
                    throw new MxFindObjectException(udfSetupTableItemKey);
                int nOther = up ? nIndex - 1 : nIndex + 1;
                if (0 <= nOther && nOther < codes.Count)
                {
                    int nNewSort = sorts[nOther];
                    int nOtherSort = sorts[nIndex];
                    // Equal sort values would leave the order as it is: the item steps past its
                    // neighbour by one.
                    if (nNewSort == nOtherSort)
                        nNewSort += up ? -1 : 1;
                    PutTableItemSort(udfDefs, nTypeId, nCodeId, nNewSort);
                    PutTableItemSort(udfDefs, nTypeId, codes[nOther], nOtherSort);
                }
            }
            catch (COMException ex)
            {
                throw new MxMaAccessComException(ex.ToString());
            }
            ReleaseComObject(udfDefs);
        }

        // Resets an item's place: its custom sort becomes the given sequence, which then moves on.
        private void UdfSetupTableItemPutSequence(int nTypeId, int nCodeId, ref int nSequence)
        {
            IUDFDefsTbl udfDefs = m_pMaHost.CreateObject(MaxTypes.UdfSetupLib, m_sLoginString) as IUDFDefsTbl;
            try
            {
                if (!PutTableItemSort(udfDefs, nTypeId, nCodeId, nSequence))
                    throw new MxFindObjectException(UdfSetupTableItem.ToUdfSetupTableItemKey(nTypeId, nCodeId));
                ++nSequence;
            }
            catch (COMException ex)
            {
                throw new MxMaAccessComException(ex.ToString());
            }
            ReleaseComObject(udfDefs);
        }

        /// <summary>
        /// Before an item is deleted: when it is its setup's default (Mandatory) item and no other
        /// item is, the first other item becomes the default, so a setup keeps one.
        /// </summary>
        private void UdfSetupTableItemResetMandatoryOrder(int nTypeId, int nItemCodeId)
        {
            bool bRemovedIsDefault = false;
            bool bOtherIsDefault = false;
            int nFirstOther = 0;
            IUDFDefsTbl udfDefs = m_pMaHost.CreateObject(MaxTypes.UdfSetupLib, m_sLoginString) as IUDFDefsTbl;
            try
            {
                udfDefs.Clear();
                udfDefs.Table_Id = UdfDefinition.SpecialTableId.TableMaTableOption.GetHashCode();
                udfDefs.Type_Id = nTypeId;
                if (udfDefs.Select(0))
                {
                    do
                    {
                        bool bDefault = (int)UdfSetupTableItem.UdfDefault.UdfDefaultChecked == udfDefs.Mandatory;
                        if (udfDefs.Code_Id == nItemCodeId)
                            bRemovedIsDefault = bDefault;
                        else
                        {
                            bOtherIsDefault |= bDefault;
                            if (0 == nFirstOther)
                                nFirstOther = udfDefs.Code_Id;
                        }
                    } while (udfDefs.GetNext());
                    udfDefs.EndSelect();
                }

                if (bRemovedIsDefault && !bOtherIsDefault && 0 != nFirstOther)
                {
                    udfDefs.Clear();
                    udfDefs.Table_Id = UdfDefinition.SpecialTableId.TableMaTableOption.GetHashCode();
                    udfDefs.Type_Id = nTypeId;
                    udfDefs.Code_Id = nFirstOther;
                    if (udfDefs.Select(1))
                    {
                        udfDefs.Mandatory = (int)UdfSetupTableItem.UdfDefault.UdfDefaultChecked;
                        if (!udfDefs.Update())
                            throw new MxMaAccessUpdateException(udfDefs.GetLastEventDesc());
                        udfDefs.EndSelect();
                    }
                }
                udfDefs.Clear();
            }
            catch (COMException ex)
            {
                throw new MxMaAccessComException(ex.ToString());
            }
            ReleaseComObject(udfDefs);
        }
        #endregion
    }
}
