/*
 * Pushes a user's detail values into backend user records and declares the rights flags a user can
 * hold. DetailsClass has two Save overloads that walk the same detail fields in the same order,
 * passing each record value and form value to FieldPublicEqual and threading one updateRequired
 * flag by reference through every call. The public overload targets an IUserDetails record and
 * also handles the ReportTo key. The internal overload targets an IUsers record and has no
 * ReportTo step. RightsClass is a serializable holder of MxBitMaster and MxBoolean fields that no
 * code in this file reads or assigns.
 */
using BridaTix;
using System;

namespace Valraria.Data
{
    public partial class User : AppMember
    {
        public partial class DetailsClass : MxAbObject
        {
            /// <summary>
            /// Copies each detail field into the backend user record, one field at a time.
            /// FieldPublicEqual gets the record's current value, the new value and the shared
            /// updateRequired flag. The record's property is assigned only when FieldPublicEqual returns
            /// true, so unchanged fields are not written back to the COM object. Callers must set
            /// updateRequired before the call. This method passes it on to every FieldPublicEqual call
            /// and never resets it, so it builds up across all fields.
            /// </summary>
            public void Save(IUserDetails maUserDetail, ref bool updateRequired)
            {
                // Every block below has the same shape: the record's current value goes first,
                // this object's field value goes second, and updateRequired is shared by
                // reference. For example, if FieldPublicEqual returns true while LastName holds
                // "Doe", User_Name is set to "Doe". If it returns false, User_Name keeps what the
                // record already had. To add a field, copy one block and keep the compared
                // property and the assigned property the same.
                if (FieldPublicEqual(maUserDetail.User_Name, this.LastName.m_sValue, ref updateRequired))
                {
                    maUserDetail.User_Name = this.LastName.m_sValue;
                }
                if (FieldPublicEqual(maUserDetail.User_MrMs, this.MrMs.m_sValue, ref updateRequired))
                {
                    maUserDetail.User_MrMs = this.MrMs.m_sValue;
                }
                if (FieldPublicEqual(maUserDetail.User_FirstName, this.FirstName.m_sValue, ref updateRequired))
                {
                    maUserDetail.User_FirstName = this.FirstName.m_sValue;
                }
                if (FieldPublicEqual(maUserDetail.User_Init, this.Initial.m_sValue, ref updateRequired))
                {
                    maUserDetail.User_Init = this.Initial.m_sValue;
                }
                // Position is written to User_Title, not to a property with a matching name.
                // Likewise, LastName goes to User_Name above and Company goes to User_Firm below.
                // When adding or renaming fields, follow the pairings written here rather than
                // matching names.
                if (FieldPublicEqual(maUserDetail.User_Title, this.Position.m_sValue, ref updateRequired))
                {
                    maUserDetail.User_Title = this.Position.m_sValue;
                }
                if (FieldPublicEqual(maUserDetail.User_Salutation, this.Salutation.m_sValue, ref updateRequired))
                {
                    maUserDetail.User_Salutation = this.Salutation.m_sValue;
                }
                // The manager key in ReportTo is turned into the id before the comparison.
                // FieldPublicEqual therefore checks it against the form the backend stores. The same
                // conversion is repeated for the assignment, so both calls must keep using the
                // same conversion.
                if (FieldPublicEqual(maUserDetail.Reports_To, User.GetUserIdFromUserKey(this.ReportTo.m_sValue), ref updateRequired))
                {
                    maUserDetail.Reports_To = User.GetUserIdFromUserKey(this.ReportTo.m_sValue);
                }
                if (FieldPublicEqual(maUserDetail.User_Firm, this.Company.m_sValue, ref updateRequired))
                {
                    maUserDetail.User_Firm = this.Company.m_sValue;
                }
                if (FieldPublicEqual(maUserDetail.Department, this.Department.m_sValue, ref updateRequired))
                {
                    maUserDetail.Department = this.Department.m_sValue;
                }
                if (FieldPublicEqual(maUserDetail.Division, this.Division.m_sValue, ref updateRequired))
                {
                    maUserDetail.Division = this.Division.m_sValue;
                }
                if (FieldPublicEqual(maUserDetail.User_Address_Line1, this.AddressLine1.m_sValue, ref updateRequired))
                {
                    maUserDetail.User_Address_Line1 = this.AddressLine1.m_sValue;
                }
                if (FieldPublicEqual(maUserDetail.User_Address_Line2, this.AddressLine2.m_sValue, ref updateRequired))
                {
                    maUserDetail.User_Address_Line2 = this.AddressLine2.m_sValue;
                }
                if (FieldPublicEqual(maUserDetail.User_City, this.City.m_sValue, ref updateRequired))
                {
                    maUserDetail.User_City = this.City.m_sValue;
                }
                if (FieldPublicEqual(maUserDetail.User_State_Province, this.StateProvince.m_sValue, ref updateRequired))
                {
                    maUserDetail.User_State_Province = this.StateProvince.m_sValue;
                }
                if (FieldPublicEqual(maUserDetail.User_Zip_Code, this.ZipCode.m_sValue, ref updateRequired))
                {
                    maUserDetail.User_Zip_Code = this.ZipCode.m_sValue;
                }
                if (FieldPublicEqual(maUserDetail.User_Country, this.Country.m_sValue, ref updateRequired))
                {
                    maUserDetail.User_Country = this.Country.m_sValue;
                }
                // The four phone numbers and their extensions are separate properties, each
                // compared and written on its own. An extension can therefore be written while its
                // number keeps the record's value, and the other way round.
                if (FieldPublicEqual(maUserDetail.User_Phone_1, this.Phone1.m_sValue, ref updateRequired))
                {
                    maUserDetail.User_Phone_1 = this.Phone1.m_sValue;
                }
                if (FieldPublicEqual(maUserDetail.User_Phone_1_Extension, this.Phone1Extension.m_sValue, ref updateRequired))
                {
                    maUserDetail.User_Phone_1_Extension = this.Phone1Extension.m_sValue;
                }
                if (FieldPublicEqual(maUserDetail.User_Phone_2, this.Phone2.m_sValue, ref updateRequired))
                {
                    maUserDetail.User_Phone_2 = this.Phone2.m_sValue;
                }
                if (FieldPublicEqual(maUserDetail.User_Phone_2_Extension, this.Phone2Extension.m_sValue, ref updateRequired))
                {
                    maUserDetail.User_Phone_2_Extension = this.Phone2Extension.m_sValue;
                }
                if (FieldPublicEqual(maUserDetail.User_Phone_3, this.Phone3.m_sValue, ref updateRequired))
                {
                    maUserDetail.User_Phone_3 = this.Phone3.m_sValue;
                }
                if (FieldPublicEqual(maUserDetail.User_Phone_3_Extension, this.Phone3Extension.m_sValue, ref updateRequired))
                {
                    maUserDetail.User_Phone_3_Extension = this.Phone3Extension.m_sValue;
                }
                if (FieldPublicEqual(maUserDetail.User_Phone_4, this.Phone4.m_sValue, ref updateRequired))
                {
                    maUserDetail.User_Phone_4 = this.Phone4.m_sValue;
                }
                if (FieldPublicEqual(maUserDetail.User_Phone_4_Extension, this.Phone4Extension.m_sValue, ref updateRequired))
                {
                    maUserDetail.User_Phone_4_Extension = this.Phone4Extension.m_sValue;
                }
                // The email and web site blocks end the walk. Only after this last call does
                // updateRequired, as the caller sees it, reflect every comparison this method
                // made.
                if (FieldPublicEqual(maUserDetail.User_Email_Address, this.EmailAddress.m_sValue, ref updateRequired))
                {
                    maUserDetail.User_Email_Address = this.EmailAddress.m_sValue;
                }
                if (FieldPublicEqual(maUserDetail.User_WebSite, this.WebSite.m_sValue, ref updateRequired))
                {
                    maUserDetail.User_WebSite = this.WebSite.m_sValue;
                }
            }

            /// <summary>
            /// Walks the same fields as the public overload, but against an IUsers record, and can
            /// only be called inside this assembly. It has no ReportTo step, so the record's
            /// Reports_To is neither compared nor written. Like the other overload, it only passes
            /// updateRequired on and never assigns it directly. A caller that runs both overloads
            /// with the same variable therefore carries whatever the first walk left in the flag
            /// into the second.
            /// </summary>
            internal void Save(IUsers MaUserCache, ref bool updateRequired)
            {
                if (FieldPublicEqual(MaUserCache.User_Name, this.LastName.m_sValue, ref updateRequired))
                {
                    MaUserCache.User_Name = this.LastName.m_sValue;
                }
                if (FieldPublicEqual(MaUserCache.User_MrMs, this.MrMs.m_sValue, ref updateRequired))
                {
                    MaUserCache.User_MrMs = this.MrMs.m_sValue;
                }
                if (FieldPublicEqual(MaUserCache.User_FirstName, this.FirstName.m_sValue, ref updateRequired))
                {
                    MaUserCache.User_FirstName = this.FirstName.m_sValue;
                }
                if (FieldPublicEqual(MaUserCache.User_Init, this.Initial.m_sValue, ref updateRequired))
                {
                    MaUserCache.User_Init = this.Initial.m_sValue;
                }
                if (FieldPublicEqual(MaUserCache.User_Title, this.Position.m_sValue, ref updateRequired))
                {
                    MaUserCache.User_Title = this.Position.m_sValue;
                }
                if (FieldPublicEqual(MaUserCache.User_Salutation, this.Salutation.m_sValue, ref updateRequired))
                {
                    MaUserCache.User_Salutation = this.Salutation.m_sValue;
                }
                // In the public overload, the Reports_To comparison sits between Salutation and
                // Company; this overload skips it. Apart from that, both walk the fields in the
                // same order, which keeps the two lists easy to compare side by side when a field
                // is added to one of them.
                if (FieldPublicEqual(MaUserCache.User_Firm, this.Company.m_sValue, ref updateRequired))
                {
                    MaUserCache.User_Firm = this.Company.m_sValue;
                }
                if (FieldPublicEqual(MaUserCache.Department, this.Department.m_sValue, ref updateRequired))
                {
                    MaUserCache.Department = this.Department.m_sValue;
                }
                if (FieldPublicEqual(MaUserCache.Division, this.Division.m_sValue, ref updateRequired))
                {
                    MaUserCache.Division = this.Division.m_sValue;
                }
                if (FieldPublicEqual(MaUserCache.User_Address_Line1, this.AddressLine1.m_sValue, ref updateRequired))
                {
                    MaUserCache.User_Address_Line1 = this.AddressLine1.m_sValue;
                }
                if (FieldPublicEqual(MaUserCache.User_Address_Line2, this.AddressLine2.m_sValue, ref updateRequired))
                {
                    MaUserCache.User_Address_Line2 = this.AddressLine2.m_sValue;
                }
                if (FieldPublicEqual(MaUserCache.User_City, this.City.m_sValue, ref updateRequired))
                {
                    MaUserCache.User_City = this.City.m_sValue;
                }
                if (FieldPublicEqual(MaUserCache.User_State_Province, this.StateProvince.m_sValue, ref updateRequired))
                {
                    MaUserCache.User_State_Province = this.StateProvince.m_sValue;
                }
                if (FieldPublicEqual(MaUserCache.User_Zip_Code, this.ZipCode.m_sValue, ref updateRequired))
                {
                    MaUserCache.User_Zip_Code = this.ZipCode.m_sValue;
                }
                if (FieldPublicEqual(MaUserCache.User_Country, this.Country.m_sValue, ref updateRequired))
                {
                    MaUserCache.User_Country = this.Country.m_sValue;
                }
                if (FieldPublicEqual(MaUserCache.User_Phone_1, this.Phone1.m_sValue, ref updateRequired))
                {
                    MaUserCache.User_Phone_1 = this.Phone1.m_sValue;
                }
                if (FieldPublicEqual(MaUserCache.User_Phone_1_Extension, this.Phone1Extension.m_sValue, ref updateRequired))
                {
                    MaUserCache.User_Phone_1_Extension = this.Phone1Extension.m_sValue;
                }
                if (FieldPublicEqual(MaUserCache.User_Phone_2, this.Phone2.m_sValue, ref updateRequired))
                {
                    MaUserCache.User_Phone_2 = this.Phone2.m_sValue;
                }
                if (FieldPublicEqual(MaUserCache.User_Phone_2_Extension, this.Phone2Extension.m_sValue, ref updateRequired))
                {
                    MaUserCache.User_Phone_2_Extension = this.Phone2Extension.m_sValue;
                }
                if (FieldPublicEqual(MaUserCache.User_Phone_3, this.Phone3.m_sValue, ref updateRequired))
                {
                    MaUserCache.User_Phone_3 = this.Phone3.m_sValue;
                }
                if (FieldPublicEqual(MaUserCache.User_Phone_3_Extension, this.Phone3Extension.m_sValue, ref updateRequired))
                {
                    MaUserCache.User_Phone_3_Extension = this.Phone3Extension.m_sValue;
                }
                if (FieldPublicEqual(MaUserCache.User_Phone_4, this.Phone4.m_sValue, ref updateRequired))
                {
                    MaUserCache.User_Phone_4 = this.Phone4.m_sValue;
                }
                if (FieldPublicEqual(MaUserCache.User_Phone_4_Extension, this.Phone4Extension.m_sValue, ref updateRequired))
                {
                    MaUserCache.User_Phone_4_Extension = this.Phone4Extension.m_sValue;
                }
                if (FieldPublicEqual(MaUserCache.User_Email_Address, this.EmailAddress.m_sValue, ref updateRequired))
                {
                    MaUserCache.User_Email_Address = this.EmailAddress.m_sValue;
                }
                // This is the last field of this overload. Nothing links this list to the public
                // Save, so a field added there that also exists on IUsers needs its own matching
                // block here.
                if (FieldPublicEqual(MaUserCache.User_WebSite, this.WebSite.m_sValue, ref updateRequired))
                {
                    MaUserCache.User_WebSite = this.WebSite.m_sValue;
                }
            }

            /// <summary>
            /// The override has an empty body, so calling ResetKey on a DetailsClass does nothing
            /// with sKey and the base class's version does not run.
            /// </summary>
            public override void ResetKey(string sKey) { }
            
            [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
            protected override void Dispose(bool disposing)
            {
                // The try block is empty and base.Dispose sits in the finally, so
                // base.Dispose(disposing) runs on every call with disposing passed through
                // unchanged. Cleanup for this class belongs inside the try, so that the base call
                // still follows it even if that cleanup throws.
                try
                {
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }
    
        [Serializable]
        public partial class RightsClass : MxAbObject
        {

            /// <summary>
            /// The fields are laid out in groups: an internal MxBitMaster, then the public
            /// MxBoolean fields declared after it, up to the next MxBitMaster. Because the
            /// MxBitMaster fields are internal, code outside this assembly sees only the MxBoolean
            /// fields. Because the class is marked [Serializable], every instance field here,
            /// internal ones included, is part of its serialized form, so renaming, removing or
            /// retyping one changes that form.
            /// </summary>
            internal MxBitMaster ApptRights;
            internal MxBitMaster RightsClient;
            /// <summary>
            /// AbEntryRead through AbEntryDelete, like many later groups, follow a Read, Insert,
            /// Modify, Delete pattern. Some groups, such as the ones after RightsClient and
            /// RightsDescSet, add further flags that do not follow that pattern.
            /// </summary>
            public MxBoolean AbEntryRead;
            public MxBoolean AbEntryInsert;
            public MxBoolean AbEntryModify;
            public MxBoolean AbEntryDelete;
            public MxBoolean AllowPrivateEntries;
            public MxBoolean AllowModifyOtherUsersPrivateEntries;
            public MxBoolean SalesManager;
            public MxBoolean SalesRepresentative;
            public MxBoolean AllowPublicEntries;
            public MxBoolean ModifyNoteProperties;
            /// <summary>
            /// RightsContact is followed directly by RightsDesc with no MxBoolean between them. The
            /// same holds for ApptRights before RightsClient, for RightsDates before RightsAltAddr,
            /// and for the four merge-rights fields, so not every MxBitMaster has public flags
            /// declared after it.
            /// </summary>
            internal MxBitMaster RightsContact;
            internal MxBitMaster RightsDesc;
            public MxBoolean UdfRead;
            public MxBoolean UdfInsert;
            public MxBoolean UdfModify;
            public MxBoolean UdfDelete;
            internal MxBitMaster RightsDescSet;
            public MxBoolean SetupUdfRead;
            public MxBoolean SetupUdfInsert;
            public MxBoolean SetupUdfModify;
            public MxBoolean SetupUdfDelete;
            public MxBoolean AllowModifySystemTables;
            public MxBoolean AllowModifyKeyFields;
            internal MxBitMaster RightsNotes;
            public MxBoolean NoteRead;
            public MxBoolean NoteInsert;
            public MxBoolean NoteModify;
            public MxBoolean NoteDelete;
            internal MxBitMaster RightsDates;
            internal MxBitMaster RightsAltAddr;
            public MxBoolean MailingAddressRead;
            public MxBoolean MailingAddressInsert;
            public MxBoolean MailingAddressModify;
            public MxBoolean MailingAddressDelete;
            internal MxBitMaster RightsLetters;
            public MxBoolean DocumentRead;
            public MxBoolean DocumentInsert;
            public MxBoolean DocumentModify;
            public MxBoolean DocumentDelete;
            public MxBoolean AllowModifyEmailTemplates;
            internal MxBitMaster ClientCMergeRights;
            internal MxBitMaster ClientIMergeRights;
            internal MxBitMaster ContactMergeRights;
            internal MxBitMaster AltAddrMergeRights;
            internal MxBitMaster RightsTransferExport;
            /// <summary>
            /// AllowTransferImportExport is declared as its own field next to AllowTransfer,
            /// AllowImport and AllowExport. Nothing in this class ties its value to the other
            /// three.
            /// </summary>
            public MxBoolean AllowTransferImportExport;
            public MxBoolean AllowTransfer;
            public MxBoolean AllowImport;
            public MxBoolean AllowExport;
            internal MxBitMaster RightsStrategyLib;
            public MxBoolean StrategyLibraryRead;
            public MxBoolean StrategyLibraryInsert;
            public MxBoolean StrategyLibraryModify;
            public MxBoolean StrategyLibraryDelete;
            internal MxBitMaster RightsOpportunities;
            public MxBoolean OpportunityRead;
            public MxBoolean OpportunityInsert;
            public MxBoolean OpportunityModify;
            public MxBoolean OpportunityDelete;
            internal MxBitMaster RightsMarketingLib;
            public MxBoolean CompanyLibraryRead;
            public MxBoolean CompanyLibraryInsert;
            public MxBoolean CompanyLibraryModify;
            public MxBoolean CompanyLibraryDelete;
            internal MxBitMaster RightsQuota;
            public MxBoolean QuotaRead;
            public MxBoolean QuotaInsert;
            public MxBoolean QuotaModify;
            public MxBoolean QuotaDelete;
            internal MxBitMaster RightsDashboard;
            public MxBoolean DashboardRead;
            public MxBoolean DashboardInsert;
            public MxBoolean DashboardModify;
            public MxBoolean DashboardDelete;
            internal MxBitMaster RightsProductCatalog;
            public MxBoolean ProductCatalogRead;
            public MxBoolean ProductCatalogInsert;
            public MxBoolean ProductCatalogModify;
            public MxBoolean ProductCatalogDelete;
            internal MxBitMaster RightsLead;
            public MxBoolean LeadRead;
            public MxBoolean LeadInsert;
            public MxBoolean LeadModify;
            public MxBoolean LeadDelete;
            internal MxBitMaster RightsCampaigns;
            public MxBoolean CampaignRead;
            public MxBoolean CampaignInsert;
            public MxBoolean CampaignModify;
            public MxBoolean CampaignDelete;
            internal MxBitMaster RightsOrderDesk;
            public MxBoolean OrderDeskRead;
            public MxBoolean OrderDeskInsert;
            public MxBoolean OrderDeskModify;
            public MxBoolean OrderDeskDelete;
            internal MxBitMaster RightsCustomerService;
            public MxBoolean CustomerServiceRead;
            public MxBoolean CustomerServiceInsert;
            public MxBoolean CustomerServiceModify;
            public MxBoolean CustomerServiceDelete;
            public MxBoolean CustomerServiceManager;
            public MxBoolean CustomerServiceRepresentative;
            internal MxBitMaster RightsKnowledgeBase;
            public MxBoolean KnowledgeBaseRead;
            public MxBoolean KnowledgeBaseInsert;
            public MxBoolean KnowledgeBaseModify;
            public MxBoolean KnowledgeBaseDelete;
            public MxBoolean KnowledgeBaseApprover;
            /// <summary>
            /// Group names and flag names do not always read the same way: RestrictGroupEdit is
            /// followed by AllowGlobalEdit, and NoUpdateOtherNotes by
            /// AllowModifyDeleteOtherUsersNotes. Take each field as it stands. The grouping is by
            /// declaration order only, and no code in this class converts one into another.
            /// </summary>
            internal MxBitMaster RestrictGroupEdit;
            public MxBoolean AllowGlobalEdit;
            internal MxBitMaster NoUpdateOtherNotes;
            public MxBoolean AllowModifyDeleteOtherUsersNotes;
            internal MxBitMaster RightsUsers;
            public MxBoolean UserRead;
            public MxBoolean UserInsert;
            public MxBoolean UserModify;
            public MxBoolean UserDelete;
            public MxBoolean AllowModifyOtherUsersGeneralInfo;
            public MxBoolean Administrator;
            public MxBoolean AllowReadAuditLog;
            /// <summary>
            /// Disabled is followed by the login flags. As with every field here, no code in this
            /// class sets them, so each keeps its default value until code elsewhere assigns it.
            /// </summary>
            internal MxBitMaster Disabled;
            public MxBoolean AllowValrariaLogin;
            public MxBoolean AllowPortalLogin;
            public MxBoolean AllowWirelessLogin;
            public MxBoolean AllowWirelessLoginLite;
            public MxBoolean AllowServiceLogin;
            internal MxBitMaster ReadAccess;
            public MxBoolean AllowPublicAccess;
            internal MxBitMaster MaxUDRights;
            public MxBoolean AllowModifyDistributionField;
            internal MxBitMaster OutlookSynchronization;
            public MxBoolean AllowSyncContactsWithOutlook;
            internal MxBitMaster MgrCurrencies;
            public MxBoolean AllowManageCurrencies;
            internal MxBitMaster RightsAccounting;
            public MxBoolean AccountingRead;
            public MxBoolean AccountingInsert;
            public MxBoolean AccountingModify;
            public MxBoolean AccountingDelete;
            internal MxBitMaster RightsActionPlanLibrary;
            public MxBoolean ActionPlanLibRead;
            public MxBoolean ActionPlanLibInsert;
            public MxBoolean ActionPlanLibModify;
            public MxBoolean ActionPlanLibDelete;
            /// <summary>
            /// The print-destination group has seven flags and no Read, Insert, Modify or Delete
            /// set. It is the last group, so a group added at the end goes after
            /// AllowPrintingToCustomReport.
            /// </summary>
            internal MxBitMaster RightsPrintDest;
            public MxBoolean AllowPrintingToPrinter;
            public MxBoolean AllowPrintingToFileRTF;
            public MxBoolean AllowPrintingToFilePDF;
            public MxBoolean AllowPrintingToEmail;
            public MxBoolean AllowPrintingToHTML;
            public MxBoolean AllowPrintingToPreview;
            public MxBoolean AllowPrintingToCustomReport;

            #region Constructor

            /// <summary>
            /// The constructor body is empty and no field above has an initializer, so right after
            /// construction every field holds its type's default value.
            /// </summary>
            public RightsClass() { }

            private void InitRights()
            {
            }
            #endregion

        }

    }
}
