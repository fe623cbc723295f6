/*
 * Holds one saved search catalog as a set of Mx field objects, and moves it between those fields,
 * a BridaTix.ISearchCatalog record and an MxKey. Every constructor calls Reset. On the first call
 * Reset builds the fields and registers them in FieldList; on later calls it zeroes them. Each
 * constructor then sets the RelatedTo type code, either directly or from the object an MxKey
 * names. LoadFromRecord and SaveToRecord translate record columns to fields and back, turning user
 * ids into keys and a zero Private or ReadPriv flag into an empty Owner or ReadAccess. RelatedTo
 * decides which of five bit masters holds the record's single Property word, and UpdateKey,
 * ResetKey and ConvertToId keep the key's id and type in step with the fields.
 */
namespace Valraria.Data
{
    using System;
    using System.Runtime.ExceptionServices;

    /// <summary>
    /// Builds on MxAbObject, whose FieldList, m_key, populateFieldLabels, FieldPublicEqual and
    /// Dispose are used throughout. The catalog keeps one Property flag word per catalog family,
    /// and only the word matching RelatedTo is read, written or saved.
    /// </summary>
    [Serializable]
    public class SearchCatalog: MxAbObject
    {
        /// <summary>
        /// Type codes for RelatedTo and record.Type, assigned in the static constructor. The
        /// switches and branches in this class compare against the literal numbers 3, 6, 9, 10, 11,
        /// 20 to 24, not against these fields, so changing a field's value does not change how the
        /// class routes that type.
        /// </summary>
        public static int CatalogTypeAbEntry;
        public static int CatalogTypeOpportunity;
        public static int CatalogTypeCampaign;
        public static int CatalogTypeCSCase;
        public static int CatalogTypeTerritory;
        public static int CatalogTypeColoringRule;
        public static int CatalogTypeActivity;
        public static int CatalogTypeQuota;
        public static int CatalogTypeImportMapping;
        public static int CatalogTypeWebFormMapping;
        public static int CatalogTypeCustomIndependent;
        public static int CatalogTypeCustomChild;
        public static int CatalogTypeImportMappingOpportunity;
        /// <summary>
        /// Stored catalog id. Reset sets it to 0, and LoadFromRecord or ResetKey fill it.
        /// SaveToRecord returns false without writing when an existing record is saved while this
        /// is still 0. It forms the first part of the key built by UpdateKey.
        /// </summary>
        internal MxInteger m_SearchCatalogId;
        /// <summary>
        /// Catalog type code, one of the CatalogType values or any number passed to the int
        /// constructor. It selects which bit master PropertyFlag, LoadFromRecord and SaveToRecord
        /// use, and it forms the second part of the key.
        /// </summary>
        internal MxInteger RelatedTo;
        /// <summary>
        /// Owner user or group key. Empty means the record is saved with Private 0; non-empty means
        /// Private 1 with the id converted from this key.
        /// </summary>
        public MxString Owner;
        /// <summary>
        /// Read-access user or group key, handled like Owner but through the record's ReadPriv and
        /// ReadOnly_Id columns.
        /// </summary>
        public MxString ReadAccess;
        /// <summary>
        /// Saved as record.Description and returned by DisplayName. Reset marks it mandatory, and
        /// SaveToRecord hands an empty value to checkMandatory first.
        /// </summary>
        public MxString Name;
        public MxString Creator;
        /// <summary>
        /// Saved as record.RowLimit. Reset sets it to 1000, so a new catalog starts with that row
        /// limit.
        /// </summary>
        public MxInteger MaximumNumberOfRecords;
        /// <summary>
        /// Saved as record.ListOption. Reset ties it to the modify-current-list option list as an
        /// exclusive choice.
        /// </summary>
        public MxInteger ModifyCurrentListOption;
        public MxString Tag;
        /// <summary>
        /// Flag word for catalogs of type 3 and 11. The eight PropertyAbEntry booleans are each
        /// built against it by ref with a distinct bit value: 1, 2, 16, 4, 8, 32, 64 and 128 in
        /// creation order.
        /// </summary>
        MxBitMaster AbEntryProperty;
        public MxBoolean PropertyAbEntryOr;
        public MxBoolean PropertyAbEntryPromptValues;
        public MxBoolean PropertyAbEntryContact;
        public MxBoolean PropertyAbEntryIndividual;
        public MxBoolean PropertyAbEntryCompany;
        public MxBoolean PropertyAbEntryNotLeadsOnly;
        public MxBoolean PropertyAbEntryLeadsOnly;
        public MxBoolean PropertyAbEntryMyLeadsOnly;
        /// <summary>
        /// Flag word for type 6 catalogs. Its eight booleans use bits 1, 2, 4, 8, 16, 32, 64 and
        /// 128 in creation order.
        /// </summary>
        MxBitMaster OpportunityProperty;
        public MxBoolean PropertyOpportunityOr;
        public MxBoolean PropertyOpportunityPromptValues;
        public MxBoolean PropertyOpportunityNew;
        public MxBoolean PropertyOpportunityInProgress;
        public MxBoolean PropertyOpportunityWon;
        public MxBoolean PropertyOpportunityLost;
        public MxBoolean PropertyOpportunityAbandoned;
        public MxBoolean PropertyOpportunitySuspended;
        /// <summary>
        /// Flag word for type 9 catalogs. Its seven booleans use bits 1, 2, 4, 8, 16, 64 and 128;
        /// no Campaign boolean is built on bit 32.
        /// </summary>
        MxBitMaster CampaignProperty;
        public MxBoolean PropertyCampaignOr;
        public MxBoolean PropertyCampaignPromptValues;
        public MxBoolean PropertyCampaignNew;
        public MxBoolean PropertyCampaignInProgress;
        public MxBoolean PropertyCampaignCompleted;
        public MxBoolean PropertyCampaignAbandoned;
        public MxBoolean PropertyCampaignSuspended;
        /// <summary>
        /// Flag word for type 10 catalogs, with booleans on bits 1 and 2.
        /// </summary>
        MxBitMaster CSCaseProperty;
        public MxBoolean PropertyCSCaseOr;
        public MxBoolean PropertyCSCasePromptValues;
        /// <summary>
        /// Flag word shared by types 22 and 23, with a single boolean on bit 1.
        /// </summary>
        MxBitMaster CustomProperty;
        public MxBoolean PropertyCustomOr;
        /// <summary>
        /// Column setup key. LoadFromRecord sets it to empty when the record's Ref_Setup_Id is 0,
        /// and SaveToRecord turns it back into an id, saving 0 when the conversion throws.
        /// </summary>
        public MxString AssociatedColumnSetup;
        internal string m_ColumnSetupName;
        /// <summary>
        /// Sets RelatedTo from the object that sKeyToSpecifyType names. A key for any of the first
        /// four names tested gives 3. The next names give 10, 6, 9, 20, 24, 21, 22 and 23, tested
        /// in that order, and the first match wins. A key naming none of them also falls back to 3.
        /// </summary>
        public SearchCatalog(string sKeyToSpecifyType)
        {
            bool constructed = false;
            try
            {
                this.Reset();
                MxKey key = new MxKey(sKeyToSpecifyType);
                // If Reset, the MxKey constructor or any IsForObject call throws, constructed is
                // still false. The finally block then disposes the base object before the
                // exception leaves the constructor.
                if (!key.IsForObject(ar.coe(19318)) && !key.IsForObject(ar.coe(17532)) && !key.IsForObject(ar.coe(17420)) && !key.IsForObject(ar.coe(17412)))
                {
                    if (key.IsForObject(ar.coe(19219)))
                    {
                        this.RelatedTo.m_iValue = 10;
                        // constructed is set before each return because the finally block runs on
                        // return too; without it, a successfully built object would be disposed.
                        constructed = true;
                        return;
                    }
                    if (key.IsForObject(ar.coe(19326)))
                    {
                        this.RelatedTo.m_iValue = 6;
                        constructed = true;
                        return;
                    }
                    if (key.IsForObject(ar.coe(19210)))
                    {
                        this.RelatedTo.m_iValue = 9;
                        constructed = true;
                        return;
                    }
                    if (key.IsForObject(ar.coe(76502)))
                    {
                        this.RelatedTo.m_iValue = 20;
                        constructed = true;
                        return;
                    }
                    if (key.IsForObject(ar.coe(76516)))
                    {
                        this.RelatedTo.m_iValue = 24;
                        constructed = true;
                        return;
                    }
                    if (key.IsForObject(ar.coe(76541)))
                    {
                        this.RelatedTo.m_iValue = 21;
                        constructed = true;
                        return;
                    }
                    if (key.IsForObject(ar.coe(22991)))
                    {
                        this.RelatedTo.m_iValue = 22;
                        constructed = true;
                        return;
                    }
                    if (key.IsForObject(ar.coe(23009)))
                    {
                        this.RelatedTo.m_iValue = 23;
                        constructed = true;
                        return;
                    }
                    // Fallback for keys naming none of the listed objects. ApplyKeyToRecord maps
                    // keys the same way but throws for this case instead of choosing 3.
                    this.RelatedTo.m_iValue = 3;
                    constructed = true;
                    return;
                }
                this.RelatedTo.m_iValue = 3;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }
        /// <summary>
        /// Stores nRelatedTo as given, so any code, including ones without a bit master such as 12,
        /// can be set here. A failure in Reset leads to disposal in finally, as in the other
        /// constructors.
        /// </summary>
        public SearchCatalog(int nRelatedTo)
        {
            bool constructed = false;
            try
            {
                this.Reset();
                this.RelatedTo.m_iValue = nRelatedTo;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }
        /// <summary>
        /// Builds a catalog of type 3, CatalogTypeAbEntry, so PropertyFlag works on
        /// AbEntryProperty.
        /// </summary>
        public SearchCatalog()
        {
            bool constructed = false;
            try
            {
                this.Reset();
                this.RelatedTo.m_iValue = 3;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }
        void ReleaseManagedResources()
        {
        }
        /// <summary>
        /// Every field follows the same pattern. If the object exists, its value is cleared to 0 or
        /// empty; if not, it is created, stored in its member and appended to FieldList. The first
        /// call, made from a constructor, therefore builds the field set once, and later calls
        /// return everything to defaults without adding FieldList entries twice. Labels are filled
        /// only when populateFieldLabels is true; otherwise each label is the empty string.
        /// </summary>
        public void Reset()
        {
            MxInteger searchCatalogId = this.m_SearchCatalogId;
            if (searchCatalogId != null)
            {
                searchCatalogId.m_iValue = 0;
            }
            else
            {
                // The name and label arguments here and below come from lookups that are not
                // explained in this class; the same name argument is reused in the label position
                // for the boolean flags.
                MxInteger mxInteger2 = new MxInteger(ar.coe(76462), (populateFieldLabels ? ar.coe(76428) : ""), 0, 1000000, false);
                this.m_SearchCatalogId = mxInteger2;
                this.FieldList.Add(mxInteger2);
            }
            MxInteger relatedTo = this.RelatedTo;
            if (relatedTo != null)
            {
                relatedTo.m_iValue = 0;
            }
            else
            {
                MxInteger mxInteger3 = new MxInteger(ar.coe(93324), (populateFieldLabels ? ar.coe(76352) : ""), 0, 99, false);
                this.RelatedTo = mxInteger3;
                this.FieldList.Add(mxInteger3);
            }
            MxString owner = this.Owner;
            if (owner != null)
            {
                owner.m_sValue = "";
            }
            else
            {
                MxString mxString = new MxString(ar.coe(25757), (populateFieldLabels ? ar.coe(76380) : ""), 0, 500, true);
                this.Owner = mxString;
                this.FieldList.Add(mxString);
            }
            MxString readAccess = this.ReadAccess;
            if (readAccess != null)
            {
                readAccess.m_sValue = "";
            }
            else
            {
                MxString mxString2 = new MxString(ar.coe(25683), (populateFieldLabels ? ar.coe(76404) : ""), 0, 500, true);
                this.ReadAccess = mxString2;
                this.FieldList.Add(mxString2);
            }
            MxString name = this.Name;
            if (name != null)
            {
                name.m_sValue = "";
            }
            else
            {
                MxString mxString3 = new MxString(ar.coe(2801), (populateFieldLabels ? ar.coe(76305) : ""), 0, 39, true);
                this.Name = mxString3;
                this.FieldList.Add(mxString3);
            }
            MxString creator = this.Creator;
            if (creator != null)
            {
                creator.m_sValue = "";
            }
            else
            {
                MxString mxString4 = new MxString(ar.coe(25896), (populateFieldLabels ? ar.coe(76328) : ""), 0, 500, true);
                this.Creator = mxString4;
                this.FieldList.Add(mxString4);
            }
            MxInteger maximumNumberOfRecords = this.MaximumNumberOfRecords;
            if (maximumNumberOfRecords != null)
            {
                maximumNumberOfRecords.m_iValue = 0;
            }
            else
            {
                MxInteger mxInteger4 = new MxInteger(ar.coe(85733), (populateFieldLabels ? ar.coe(76226) : ""), 0, 5000, true);
                this.MaximumNumberOfRecords = mxInteger4;
                this.FieldList.Add(mxInteger4);
            }
            MxInteger modifyCurrentListOption = this.ModifyCurrentListOption;
            if (modifyCurrentListOption != null)
            {
                modifyCurrentListOption.m_iValue = 0;
            }
            else
            {
                MxInteger mxInteger5 = new MxInteger(ar.coe(76181), (populateFieldLabels ? ar.coe(76267) : ""), 0, 2, true);
                this.ModifyCurrentListOption = mxInteger5;
                this.FieldList.Add(mxInteger5);
            }
            // The bit master must exist before the booleans that follow, because each one receives
            // this member by ref. Creating it first means the ref points at a non-null object. On
            // later calls the master is zeroed instead.
            MxBitMaster mxBitMaster = this.AbEntryProperty;
            if (mxBitMaster != null)
            {
                mxBitMaster.m_iValue = 0;
            }
            else
            {
                this.AbEntryProperty = new MxBitMaster(0);
            }
            MxBoolean mxBoolean = this.PropertyAbEntryOr;
            if (mxBoolean != null)
            {
                // For a flag that already exists, clearing goes through the flag's master value
                // rather than through a value on the flag itself.
                mxBoolean.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean2 = new MxBoolean(ar.coe(76205), (populateFieldLabels ? ar.coe(76205) : ""), ref this.AbEntryProperty, 1, false, true);
                this.PropertyAbEntryOr = mxBoolean2;
                this.FieldList.Add(mxBoolean2);
            }
            MxBoolean mxBoolean3 = this.PropertyAbEntryPromptValues;
            if (mxBoolean3 != null)
            {
                mxBoolean3.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean4 = new MxBoolean(ar.coe(76223), (populateFieldLabels ? ar.coe(76223) : ""), ref this.AbEntryProperty, 2, false, true);
                this.PropertyAbEntryPromptValues = mxBoolean4;
                this.FieldList.Add(mxBoolean4);
            }
            MxBoolean mxBoolean5 = this.PropertyAbEntryContact;
            if (mxBoolean5 != null)
            {
                mxBoolean5.master.m_iValue = 0;
            }
            else
            {
                // Contact gets 16 and Individual gets 4, so bit values do not follow creation
                // order. The values are distinct powers of two, so a stored Property of 20 is
                // exactly 16 plus 4, with no other combination giving it.
                MxBoolean mxBoolean6 = new MxBoolean(ar.coe(76123), (populateFieldLabels ? ar.coe(76123) : ""), ref this.AbEntryProperty, 16, false, true);
                this.PropertyAbEntryContact = mxBoolean6;
                this.FieldList.Add(mxBoolean6);
            }
            MxBoolean mxBoolean7 = this.PropertyAbEntryIndividual;
            if (mxBoolean7 != null)
            {
                mxBoolean7.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean8 = new MxBoolean(ar.coe(76146), (populateFieldLabels ? ar.coe(76146) : ""), ref this.AbEntryProperty, 4, false, true);
                this.PropertyAbEntryIndividual = mxBoolean8;
                this.FieldList.Add(mxBoolean8);
            }
            MxBoolean mxBoolean9 = this.PropertyAbEntryCompany;
            if (mxBoolean9 != null)
            {
                mxBoolean9.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean10 = new MxBoolean(ar.coe(76044), (populateFieldLabels ? ar.coe(76044) : ""), ref this.AbEntryProperty, 8, false, true);
                this.PropertyAbEntryCompany = mxBoolean10;
                this.FieldList.Add(mxBoolean10);
            }
            MxBoolean mxBoolean11 = this.PropertyAbEntryNotLeadsOnly;
            if (mxBoolean11 != null)
            {
                mxBoolean11.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean12 = new MxBoolean(ar.coe(76067), (populateFieldLabels ? ar.coe(76067) : ""), ref this.AbEntryProperty, 32, false, true);
                this.PropertyAbEntryNotLeadsOnly = mxBoolean12;
                this.FieldList.Add(mxBoolean12);
            }
            MxBoolean mxBoolean13 = this.PropertyAbEntryLeadsOnly;
            if (mxBoolean13 != null)
            {
                mxBoolean13.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean14 = new MxBoolean(ar.coe(76095), (populateFieldLabels ? ar.coe(76095) : ""), ref this.AbEntryProperty, 64, false, true);
                this.PropertyAbEntryLeadsOnly = mxBoolean14;
                this.FieldList.Add(mxBoolean14);
            }
            MxBoolean mxBoolean15 = this.PropertyAbEntryMyLeadsOnly;
            if (mxBoolean15 != null)
            {
                mxBoolean15.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean16 = new MxBoolean(ar.coe(75992), (populateFieldLabels ? ar.coe(75992) : ""), ref this.AbEntryProperty, 128, false, true);
                this.PropertyAbEntryMyLeadsOnly = mxBoolean16;
                this.FieldList.Add(mxBoolean16);
            }
            // Opportunity flags follow creation order. For example, a Property of 48 is made only
            // of 16 (Won) and 32 (Lost).
            MxBitMaster mxBitMaster2 = this.OpportunityProperty;
            if (mxBitMaster2 != null)
            {
                mxBitMaster2.m_iValue = 0;
            }
            else
            {
                this.OpportunityProperty = new MxBitMaster(0);
            }
            MxBoolean mxBoolean17 = this.PropertyOpportunityOr;
            if (mxBoolean17 != null)
            {
                mxBoolean17.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean18 = new MxBoolean(ar.coe(76019), (populateFieldLabels ? ar.coe(76019) : ""), ref this.OpportunityProperty, 1, false, true);
                this.PropertyOpportunityOr = mxBoolean18;
                this.FieldList.Add(mxBoolean18);
            }
            MxBoolean mxBoolean19 = this.PropertyOpportunityPromptValues;
            if (mxBoolean19 != null)
            {
                mxBoolean19.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean20 = new MxBoolean(ar.coe(75913), (populateFieldLabels ? ar.coe(75913) : ""), ref this.OpportunityProperty, 2, false, true);
                this.PropertyOpportunityPromptValues = mxBoolean20;
                this.FieldList.Add(mxBoolean20);
            }
            MxBoolean mxBoolean21 = this.PropertyOpportunityNew;
            if (mxBoolean21 != null)
            {
                mxBoolean21.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean22 = new MxBoolean(ar.coe(75945), (populateFieldLabels ? ar.coe(75945) : ""), ref this.OpportunityProperty, 4, false, true);
                this.PropertyOpportunityNew = mxBoolean22;
                this.FieldList.Add(mxBoolean22);
            }
            MxBoolean mxBoolean23 = this.PropertyOpportunityInProgress;
            if (mxBoolean23 != null)
            {
                mxBoolean23.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean24 = new MxBoolean(ar.coe(75840), (populateFieldLabels ? ar.coe(75840) : ""), ref this.OpportunityProperty, 8, false, true);
                this.PropertyOpportunityInProgress = mxBoolean24;
                this.FieldList.Add(mxBoolean24);
            }
            MxBoolean mxBoolean25 = this.PropertyOpportunityWon;
            if (mxBoolean25 != null)
            {
                mxBoolean25.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean26 = new MxBoolean(ar.coe(75870), (populateFieldLabels ? ar.coe(75870) : ""), ref this.OpportunityProperty, 16, false, true);
                this.PropertyOpportunityWon = mxBoolean26;
                this.FieldList.Add(mxBoolean26);
            }
            MxBoolean mxBoolean27 = this.PropertyOpportunityLost;
            if (mxBoolean27 != null)
            {
                mxBoolean27.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean28 = new MxBoolean(ar.coe(75893), (populateFieldLabels ? ar.coe(75893) : ""), ref this.OpportunityProperty, 32, false, true);
                this.PropertyOpportunityLost = mxBoolean28;
                this.FieldList.Add(mxBoolean28);
            }
            MxBoolean mxBoolean29 = this.PropertyOpportunityAbandoned;
            if (mxBoolean29 != null)
            {
                mxBoolean29.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean30 = new MxBoolean(ar.coe(75789), (populateFieldLabels ? ar.coe(75789) : ""), ref this.OpportunityProperty, 64, false, true);
                this.PropertyOpportunityAbandoned = mxBoolean30;
                this.FieldList.Add(mxBoolean30);
            }
            MxBoolean mxBoolean31 = this.PropertyOpportunitySuspended;
            if (mxBoolean31 != null)
            {
                mxBoolean31.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean32 = new MxBoolean(ar.coe(75818), (populateFieldLabels ? ar.coe(75818) : ""), ref this.OpportunityProperty, 128, false, true);
                this.PropertyOpportunitySuspended = mxBoolean32;
                this.FieldList.Add(mxBoolean32);
            }
            // Campaign bits: Completed is 16 and Abandoned is 64. A Campaign Property of 80 adds
            // up from exactly those two.
            MxBitMaster mxBitMaster3 = this.CampaignProperty;
            if (mxBitMaster3 != null)
            {
                mxBitMaster3.m_iValue = 0;
            }
            else
            {
                this.CampaignProperty = new MxBitMaster(0);
            }
            MxBoolean mxBoolean33 = this.PropertyCampaignOr;
            if (mxBoolean33 != null)
            {
                mxBoolean33.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean34 = new MxBoolean(ar.coe(77767), (populateFieldLabels ? ar.coe(77767) : ""), ref this.CampaignProperty, 1, false, true);
                this.PropertyCampaignOr = mxBoolean34;
                this.FieldList.Add(mxBoolean34);
            }
            MxBoolean mxBoolean35 = this.PropertyCampaignPromptValues;
            if (mxBoolean35 != null)
            {
                mxBoolean35.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean36 = new MxBoolean(ar.coe(77786), (populateFieldLabels ? ar.coe(77786) : ""), ref this.CampaignProperty, 2, false, true);
                this.PropertyCampaignPromptValues = mxBoolean36;
                this.FieldList.Add(mxBoolean36);
            }
            MxBoolean mxBoolean37 = this.PropertyCampaignNew;
            if (mxBoolean37 != null)
            {
                mxBoolean37.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean38 = new MxBoolean(ar.coe(77815), (populateFieldLabels ? ar.coe(77815) : ""), ref this.CampaignProperty, 4, false, true);
                this.PropertyCampaignNew = mxBoolean38;
                this.FieldList.Add(mxBoolean38);
            }
            MxBoolean mxBoolean39 = this.PropertyCampaignInProgress;
            if (mxBoolean39 != null)
            {
                mxBoolean39.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean40 = new MxBoolean(ar.coe(77707), (populateFieldLabels ? ar.coe(77707) : ""), ref this.CampaignProperty, 8, false, true);
                this.PropertyCampaignInProgress = mxBoolean40;
                this.FieldList.Add(mxBoolean40);
            }
            MxBoolean mxBoolean41 = this.PropertyCampaignCompleted;
            if (mxBoolean41 != null)
            {
                mxBoolean41.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean42 = new MxBoolean(ar.coe(77734), (populateFieldLabels ? ar.coe(77734) : ""), ref this.CampaignProperty, 16, false, true);
                this.PropertyCampaignCompleted = mxBoolean42;
                this.FieldList.Add(mxBoolean42);
            }
            MxBoolean mxBoolean43 = this.PropertyCampaignAbandoned;
            if (mxBoolean43 != null)
            {
                mxBoolean43.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean44 = new MxBoolean(ar.coe(77632), (populateFieldLabels ? ar.coe(77632) : ""), ref this.CampaignProperty, 64, false, true);
                this.PropertyCampaignAbandoned = mxBoolean44;
                this.FieldList.Add(mxBoolean44);
            }
            MxBoolean mxBoolean45 = this.PropertyCampaignSuspended;
            if (mxBoolean45 != null)
            {
                mxBoolean45.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean46 = new MxBoolean(ar.coe(77658), (populateFieldLabels ? ar.coe(77658) : ""), ref this.CampaignProperty, 128, false, true);
                this.PropertyCampaignSuspended = mxBoolean46;
                this.FieldList.Add(mxBoolean46);
            }
            MxBitMaster mxBitMaster4 = this.CSCaseProperty;
            if (mxBitMaster4 != null)
            {
                mxBitMaster4.m_iValue = 0;
            }
            else
            {
                this.CSCaseProperty = new MxBitMaster(0);
            }
            MxBoolean mxBoolean47 = this.PropertyCSCaseOr;
            if (mxBoolean47 != null)
            {
                mxBoolean47.master.m_iValue = 0;
            }
            else
            {
                // This is the only flag built with true as its fifth argument; every other boolean
                // in Reset passes false there.
                MxBoolean mxBoolean48 = new MxBoolean(ar.coe(77684), (populateFieldLabels ? ar.coe(77684) : ""), ref this.CSCaseProperty, 1, true, true);
                this.PropertyCSCaseOr = mxBoolean48;
                this.FieldList.Add(mxBoolean48);
            }
            MxBoolean mxBoolean49 = this.PropertyCSCasePromptValues;
            if (mxBoolean49 != null)
            {
                mxBoolean49.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean50 = new MxBoolean(ar.coe(77573), (populateFieldLabels ? ar.coe(77573) : ""), ref this.CSCaseProperty, 2, false, true);
                this.PropertyCSCasePromptValues = mxBoolean50;
                this.FieldList.Add(mxBoolean50);
            }
            MxBitMaster mxBitMaster5 = this.CustomProperty;
            if (mxBitMaster5 != null)
            {
                mxBitMaster5.m_iValue = 0;
            }
            else
            {
                this.CustomProperty = new MxBitMaster(0);
            }
            MxBoolean mxBoolean51 = this.PropertyCustomOr;
            if (mxBoolean51 != null)
            {
                mxBoolean51.master.m_iValue = 0;
            }
            else
            {
                MxBoolean mxBoolean52 = new MxBoolean(ar.coe(77600), (populateFieldLabels ? ar.coe(77600) : ""), ref this.CustomProperty, 1, false, true);
                this.PropertyCustomOr = mxBoolean52;
                this.FieldList.Add(mxBoolean52);
            }
            MxString associatedColumnSetup = this.AssociatedColumnSetup;
            if (associatedColumnSetup != null)
            {
                associatedColumnSetup.m_sValue = "";
            }
            else
            {
                MxString mxString5 = new MxString(ar.coe(71503), (populateFieldLabels ? ar.coe(71607) : ""), 0, 500, true);
                this.AssociatedColumnSetup = mxString5;
                this.FieldList.Add(mxString5);
            }
            MxString tag = this.Tag;
            if (tag != null)
            {
                tag.m_sValue = "";
            }
            else
            {
                MxString mxString6 = new MxString(ar.coe(2372), (populateFieldLabels ? ar.coe(77617) : ""), 0, 255, true);
                this.Tag = mxString6;
                this.FieldList.Add(mxString6);
            }
            // Field rules are applied after the create-or-clear steps, so every member
            // dereferenced here already exists, even on the first call.
            this.Name.m_bMandatory = true;
            // Owner and ReadAccess must hold user or group keys and are limited to their own
            // option lists, chosen through System.Convert.ToInt32 of the OptionListID values.
            this.Owner.m_bMustBeUserOrGroupKey = true;
            int iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_OWNER);
            this.Owner.m_iOptionListId = iOptionListId;
            this.Owner.m_bOptionListExclusive = true;
            this.ReadAccess.m_bMustBeUserOrGroupKey = true;
            iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_READACCESS);
            this.ReadAccess.m_iOptionListId = iOptionListId;
            this.ReadAccess.m_bOptionListExclusive = true;
            iOptionListId = System.Convert.ToInt32(OptionListID.OPTIONLIST_MODIFYCURRENTLISTOPTION);
            this.ModifyCurrentListOption.m_iOptionListId = iOptionListId;
            this.ModifyCurrentListOption.m_bOptionListExclusive = true;
            // Overrides the 0 written earlier in Reset, so both new and reset catalogs start with
            // a row limit of 1000.
            this.MaximumNumberOfRecords.m_iValue = 1000;
            // Rebuilds m_key from the current id and RelatedTo, so the key matches the values
            // Reset just wrote.
            this.UpdateKey();
        }
        /// <summary>
        /// Copies a stored record into the fields: Catalog_Id, Type, Description, RowLimit and
        /// ListOption directly, and Creator_Id through User.GetUserKeyFromId. A null Tag becomes an
        /// empty string.
        /// </summary>
        internal bool LoadFromRecord(BridaTix.ISearchCatalog record)
        {
            this.m_SearchCatalogId.m_iValue = record.Catalog_Id;
            this.RelatedTo.m_iValue = record.Type;
            this.Name.m_sValue = record.Description;
            this.Creator.m_sValue = User.GetUserKeyFromId(record.Creator_Id);
            this.MaximumNumberOfRecords.m_iValue = record.RowLimit;
            this.ModifyCurrentListOption.m_iValue = record.ListOption;
            this.Tag.m_sValue = ((record.Tag == null) ? "" : record.Tag);
            this.AssociatedColumnSetup.m_sValue = "";
            // A Ref_Setup_Id of 0 means no column setup and leaves AssociatedColumnSetup empty.
            // Any other id is turned into a ColumnSetup key.
            if (0 != record.Ref_Setup_Id)
            {
                string value = ColumnSetup.ConvertToKey(record.Ref_Setup_Id);
                this.AssociatedColumnSetup.m_sValue = value;
            }
            // The record has one Property word. It goes into the master for this type, and every
            // other master is zeroed, so PropertyFlag reads back exactly the stored value. For
            // example, type 6 with Property 48 leaves OpportunityProperty at 48 and the other four
            // at 0. Types with no family, such as 20 or 24, zero all five masters and drop the
            // Property value.
            switch (this.RelatedTo.m_iValue)
            {
                case 3:
                case 11:
                    this.AbEntryProperty.m_iValue = record.Property;
                    this.OpportunityProperty.m_iValue = 0;
                    this.CampaignProperty.m_iValue = 0;
                    this.CSCaseProperty.m_iValue = 0;
                    this.CustomProperty.m_iValue = 0;
                    break;
                case 6:
                    this.AbEntryProperty.m_iValue = 0;
                    this.OpportunityProperty.m_iValue = record.Property;
                    this.CampaignProperty.m_iValue = 0;
                    this.CSCaseProperty.m_iValue = 0;
                    this.CustomProperty.m_iValue = 0;
                    break;
                case 9:
                    this.AbEntryProperty.m_iValue = 0;
                    this.OpportunityProperty.m_iValue = 0;
                    this.CampaignProperty.m_iValue = record.Property;
                    this.CSCaseProperty.m_iValue = 0;
                    this.CustomProperty.m_iValue = 0;
                    break;
                case 10:
                    this.AbEntryProperty.m_iValue = 0;
                    this.OpportunityProperty.m_iValue = 0;
                    this.CampaignProperty.m_iValue = 0;
                    this.CSCaseProperty.m_iValue = record.Property;
                    this.CustomProperty.m_iValue = 0;
                    break;
                case 22:
                case 23:
                    this.AbEntryProperty.m_iValue = 0;
                    this.OpportunityProperty.m_iValue = 0;
                    this.CampaignProperty.m_iValue = 0;
                    this.CSCaseProperty.m_iValue = 0;
                    this.CustomProperty.m_iValue = record.Property;
                    break;
                default:
                    this.AbEntryProperty.m_iValue = 0;
                    this.OpportunityProperty.m_iValue = 0;
                    this.CampaignProperty.m_iValue = 0;
                    this.CSCaseProperty.m_iValue = 0;
                    this.CustomProperty.m_iValue = 0;
                    break;
            }
            // A Private of 0 means no owner, giving an empty Owner. Any other value is read as
            // owned, and Owner_Id is converted to a user key.
            if (0 == record.Private)
            {
                this.Owner.m_sValue = "";
            }
            else
            {
                string value2 = User.GetUserKeyFromId(record.Owner_Id);
                this.Owner.m_sValue = value2;
            }
            // Same rule as Owner: a ReadPriv of 0 gives an empty ReadAccess, and any other value
            // converts ReadOnly_Id to a user key.
            if (0 == record.ReadPriv)
            {
                this.ReadAccess.m_sValue = "";
            }
            else
            {
                string value3 = User.GetUserKeyFromId(record.ReadOnly_Id);
                this.ReadAccess.m_sValue = value3;
            }
            // The key is rebuilt so it carries the loaded id and type. Every path that reaches
            // here returns true.
            this.UpdateKey();
            return true;
        }
        /// <summary>
        /// Writes the fields into the record, assigning each column only when FieldPublicEqual
        /// returns true for it. That call also receives changed by ref. For an existing record
        /// (isNew false), a zero id returns false before any column is written. Type is written
        /// only for new records, so an existing record keeps the type it was stored with. All other
        /// paths return true.
        /// </summary>
        internal virtual bool SaveToRecord(BridaTix.ISearchCatalog record, bool isNew, ref bool changed)
        {
            // An empty Name is handed to checkMandatory before anything is written, because Name is mandatory.
            if (0 == this.Name.m_sValue.Length)
            {
                this.Name.checkMandatory();
            }
            // changed is cleared after the mandatory check and before the first FieldPublicEqual
            // call, so it reflects only the column comparisons below.
            changed = false;
            if (!isNew)
            {
                if (this.m_SearchCatalogId.m_iValue == 0)
                {
                    return false;
                }
            }
            else if (this.FieldPublicEqual(record.Type, this.RelatedTo.m_iValue, ref changed))
            {
                record.Type = this.RelatedTo.m_iValue;
            }
            if (this.FieldPublicEqual(record.Description, this.Name.m_sValue, ref changed))
            {
                record.Description = this.Name.m_sValue;
            }
            if (this.FieldPublicEqual(record.RowLimit, this.MaximumNumberOfRecords.m_iValue, ref changed))
            {
                record.RowLimit = this.MaximumNumberOfRecords.m_iValue;
            }
            if (this.FieldPublicEqual(record.ListOption, this.ModifyCurrentListOption.m_iValue, ref changed))
            {
                record.ListOption = this.ModifyCurrentListOption.m_iValue;
            }
            if (this.FieldPublicEqual(record.Tag, this.Tag.m_sValue, ref changed))
            {
                record.Tag = this.Tag.m_sValue;
            }
            // An AssociatedColumnSetup that ColumnSetup.ConvertToId rejects with any exception is
            // saved as 0. LoadFromRecord reads that same value as no setup.
            int num = 0;
            try
            {
                num = ColumnSetup.ConvertToId(this.AssociatedColumnSetup.m_sValue);
            }
            catch (Exception)
            {
                num = 0;
            }
            if (this.FieldPublicEqual(record.Ref_Setup_Id, num, ref changed))
            {
                record.Ref_Setup_Id = num;
            }
            // Property is taken from the master matching RelatedTo, tested in the order 3 or 11,
            // 6, 10, 9, then 22 or 23. For any other type, record.Property is left untouched.
            if (11 == this.RelatedTo.m_iValue || 3 == this.RelatedTo.m_iValue)
            {
                int property = this.AbEntryProperty.m_iValue;
                if (this.FieldPublicEqual(record.Property, property, ref changed))
                {
                    record.Property = this.AbEntryProperty.m_iValue;
                }
            }
            else if (6 == this.RelatedTo.m_iValue)
            {
                int property = this.OpportunityProperty.m_iValue;
                if (this.FieldPublicEqual(record.Property, property, ref changed))
                {
                    record.Property = this.OpportunityProperty.m_iValue;
                }
            }
            else if (10 == this.RelatedTo.m_iValue)
            {
                int property = this.CSCaseProperty.m_iValue;
                if (this.FieldPublicEqual(record.Property, property, ref changed))
                {
                    record.Property = this.CSCaseProperty.m_iValue;
                }
            }
            else if (9 == this.RelatedTo.m_iValue)
            {
                int property = this.CampaignProperty.m_iValue;
                if (this.FieldPublicEqual(record.Property, property, ref changed))
                {
                    record.Property = this.CampaignProperty.m_iValue;
                }
            }
            else if (22 == this.RelatedTo.m_iValue || 23 == this.RelatedTo.m_iValue)
            {
                int property = this.CustomProperty.m_iValue;
                if (this.FieldPublicEqual(record.Property, property, ref changed))
                {
                    record.Property = this.CustomProperty.m_iValue;
                }
            }
            // The creator key is converted to an id twice: once for the comparison and once for
            // the assignment.
            if (this.FieldPublicEqual(record.Creator_Id, User.GetUserIdFromKey(this.Creator.m_sValue), ref changed))
            {
                record.Creator_Id = User.GetUserIdFromKey(this.Creator.m_sValue);
            }
            // This reverses LoadFromRecord. An empty Owner is saved as Private 0 together with a
            // fixed Owner_Id value; a non-empty Owner is saved as Private 1 with the id converted
            // from its key.
            if (0 == this.Owner.m_sValue.Length)
            {
                if (this.FieldPublicEqual(record.Private, 0, ref changed))
                {
                    record.Private = 0;
                }
                if (this.FieldPublicEqual(record.Owner_Id, ar.coe(25247), ref changed))
                {
                    record.Owner_Id = ar.coe(25247);
                }
            }
            else
            {
                string ownerId = User.GetUserIdFromKey(this.Owner.m_sValue);
                if (this.FieldPublicEqual(record.Private, 1, ref changed))
                {
                    record.Private = 1;
                }
                if (this.FieldPublicEqual(record.Owner_Id, ownerId, ref changed))
                {
                    record.Owner_Id = ownerId;
                }
            }
            // ReadAccess follows the same rule through ReadPriv and ReadOnly_Id, using the same
            // fixed id value when it is empty.
            if (0 == this.ReadAccess.m_sValue.Length)
            {
                if (this.FieldPublicEqual(record.ReadPriv, 0, ref changed))
                {
                    record.ReadPriv = 0;
                }
                if (this.FieldPublicEqual(record.ReadOnly_Id, ar.coe(25247), ref changed))
                {
                    record.ReadOnly_Id = ar.coe(25247);
                }
            }
            else
            {
                string readOnlyId = User.GetUserIdFromKey(this.ReadAccess.m_sValue);
                if (this.FieldPublicEqual(record.ReadPriv, 1, ref changed))
                {
                    record.ReadPriv = 1;
                }
                if (this.FieldPublicEqual(record.ReadOnly_Id, readOnlyId, ref changed))
                {
                    record.ReadOnly_Id = readOnlyId;
                }
            }
            return true;
        }
        /// <summary>
        /// Returns the catalog id held in the first value of a search-catalog key. An empty string,
        /// or a key naming another object, throws MxKeyTypeException. A first value that
        /// Convert.ToInt32 cannot convert throws from that call.
        /// </summary>
        public static int ConvertToId(string searchCatalogKey)
        {
            if (searchCatalogKey.Length == 0)
            {
                throw new MxKeyTypeException(searchCatalogKey);
            }
            MxKey mxKey = new MxKey(searchCatalogKey);
            if (!mxKey.IsForObject(ar.coe(73710)))
            {
                throw new MxKeyTypeException(searchCatalogKey);
            }
            int result = System.Convert.ToInt32(mxKey.Value1);
            if (mxKey != null)
            {
                ((IDisposable)mxKey).Dispose();
            }
            return result;
        }
        /// <summary>
        /// Builds m_key from the object name that ConvertToId, ResetKey and ApplyKeyToRecord test
        /// for. Its value is the id text, a middle part, then the RelatedTo text. ResetKey reads
        /// these back as Value1 and Value2, so the id must stay first and the type second for the
        /// round trip to hold.
        /// </summary>
        internal void UpdateKey()
        {
            this.m_key.ObjectName = ar.coe(73710);
            this.m_key.Value = this.m_SearchCatalogId.ToString() + ar.coe(17518) + this.RelatedTo.ToString();
        }
        /// <summary>
        /// Passes the text of this catalog's own m_key to ApplyKeyToRecord. That method sets
        /// Catalog_Id when the key names a search catalog.
        /// </summary>
        internal void ApplyKey(ref BridaTix.ISearchCatalog record)
        {
            SearchCatalog.ApplyKeyToRecord(ref record, this.m_key.ToString());
        }
        /// <summary>
        /// Writes one column from a key. A search-catalog key sets Catalog_Id from its first value.
        /// A key for another object sets record.Type, using the same mapping as the string
        /// constructor. Unlike that constructor, a key naming none of the listed objects throws
        /// MxKeyTypeException.
        /// </summary>
        internal static void ApplyKeyToRecord(ref BridaTix.ISearchCatalog record, string key)
        {
            MxKey mxKey = new MxKey(key);
            if (mxKey.IsForObject(ar.coe(73710)))
            {
                record.Catalog_Id = System.Convert.ToInt32(mxKey.Value1);
                return;
            }
            if (mxKey.IsForObject(ar.coe(19318)) || mxKey.IsForObject(ar.coe(17532)) || mxKey.IsForObject(ar.coe(17420)) || mxKey.IsForObject(ar.coe(17412)))
            {
                record.Type = 3;
                return;
            }
            if (mxKey.IsForObject(ar.coe(19219)))
            {
                record.Type = 10;
                return;
            }
            if (mxKey.IsForObject(ar.coe(19326)))
            {
                record.Type = 6;
                return;
            }
            if (mxKey.IsForObject(ar.coe(19210)))
            {
                record.Type = 9;
                return;
            }
            if (mxKey.IsForObject(ar.coe(76502)))
            {
                record.Type = 20;
                return;
            }
            if (mxKey.IsForObject(ar.coe(76516)))
            {
                record.Type = 24;
                return;
            }
            if (mxKey.IsForObject(ar.coe(76541)))
            {
                record.Type = 21;
                return;
            }
            if (mxKey.IsForObject(ar.coe(22991)))
            {
                record.Type = 22;
                return;
            }
            if (mxKey.IsForObject(ar.coe(23009)))
            {
                record.Type = 23;
                return;
            }
            throw new MxKeyTypeException(key);
        }
        /// <summary>
        /// Points this object at another stored catalog. The key must name a search catalog; Value1
        /// becomes the id, Value2 becomes the type, and the key is rebuilt. For example, a key
        /// whose values are 42 and 6 leaves SearchCatalogId at 42 and RelatedToValue at 6, while
        /// all other fields keep their values.
        /// </summary>
        public override void ResetKey(string sKey)
        {
            MxKey mxKey = new MxKey(sKey);
            if (!mxKey.IsForObject(ar.coe(73710)))
            {
                throw new MxKeyTypeException(sKey);
            }
            int iValue = System.Convert.ToInt32(mxKey.Value1);
            this.m_SearchCatalogId.m_iValue = iValue;
            int iValue2 = System.Convert.ToInt32(mxKey.Value2);
            this.RelatedTo.m_iValue = iValue2;
            this.UpdateKey();
        }
        /// <summary>
        /// Returns Name, which is the value stored in the record's Description column.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this.Name.m_sValue;
            }
        }
        public string AssociatedColumnSetupName
        {
            get
            {
                return this.m_ColumnSetupName;
            }
        }
        /// <summary>
        /// Stays 0 until LoadFromRecord or ResetKey sets an id.
        /// </summary>
        public int SearchCatalogId
        {
            get
            {
                return this.m_SearchCatalogId.m_iValue;
            }
        }
        /// <summary>
        /// Reads or writes the flag word of the family that RelatedTo selects, using the same
        /// mapping as LoadFromRecord and SaveToRecord. For a type with no family, the getter
        /// returns 0 and the setter does nothing. For example, with RelatedTo 9, setting 20 stores
        /// 20 in CampaignProperty, and reading then returns 20.
        /// </summary>
        public int PropertyFlag
        {
            get
            {
                switch (this.RelatedTo.m_iValue)
                {
                    case 3:
                    case 11:
                        return this.AbEntryProperty.m_iValue;
                    case 6:
                        return this.OpportunityProperty.m_iValue;
                    case 9:
                        return this.CampaignProperty.m_iValue;
                    case 10:
                        return this.CSCaseProperty.m_iValue;
                    case 22:
                    case 23:
                        return this.CustomProperty.m_iValue;
                    default:
                        return 0;
                }
            }
            set
            {
                switch (this.RelatedTo.m_iValue)
                {
                    case 3:
                    case 11:
                        this.AbEntryProperty.m_iValue = value;
                        break;
                    case 6:
                        this.OpportunityProperty.m_iValue = value;
                        break;
                    case 9:
                        this.CampaignProperty.m_iValue = value;
                        break;
                    case 10:
                        this.CSCaseProperty.m_iValue = value;
                        break;
                    case 22:
                    case 23:
                        this.CustomProperty.m_iValue = value;
                        break;
                }
            }
        }
        public int RelatedToValue
        {
            get
            {
                return this.RelatedTo.m_iValue;
            }
        }
        /// <summary>
        /// With disposing false, only the base runs. With true, ReleaseManagedResources runs first,
        /// and the base disposal sits in finally so it still happens if that call throws.
        /// Constructors that fail call base.Dispose(true) directly instead.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(false);
                return;
            }
            try
            {
                this.ReleaseManagedResources();
            }
            finally
            {
                base.Dispose(true);
            }
        }
        /// <summary>
        /// Sets the type codes named by the fields. Codes 12, 13 and 14 have no bit master, so
        /// PropertyFlag returns 0 for them. None of the key names the string constructor tests maps
        /// to them.
        /// </summary>
        static SearchCatalog()
        {
            SearchCatalog.CatalogTypeAbEntry = 3;
            SearchCatalog.CatalogTypeOpportunity = 6;
            SearchCatalog.CatalogTypeCampaign = 9;
            SearchCatalog.CatalogTypeCSCase = 10;
            SearchCatalog.CatalogTypeTerritory = 11;
            SearchCatalog.CatalogTypeColoringRule = 12;
            SearchCatalog.CatalogTypeActivity = 13;
            SearchCatalog.CatalogTypeQuota = 14;
            SearchCatalog.CatalogTypeImportMapping = 20;
            SearchCatalog.CatalogTypeWebFormMapping = 21;
            SearchCatalog.CatalogTypeCustomIndependent = 22;
            SearchCatalog.CatalogTypeCustomChild = 23;
            SearchCatalog.CatalogTypeImportMappingOpportunity = 24;
        }
    }
}
