/*
 * Flattens a user's rights settings into one RightList of security entries. ToCompoundRightList
 * reads each flag property's Value and passes it, with a numeric right code, to one of four
 * factories for permissions, privileges, roles and printing outputs. Each factory sets the code,
 * derives the entry's key from it through updateKeyFromRight, then converts the booleans to
 * RightValues through ToRightValue. A new list is built on every call.
 */
#define TRACE

using System.Security.Cryptography;

namespace Valraria.Data
{
    public partial class User : AppMember
    {
        #region --User.RightsClass--

        public partial class RightsClass : MxAbObject
        {
            /// <summary>
            /// Builds 50 entries in a fixed order: 20 permissions (codes 0 to 19), 17 privileges (0
            /// to 16), 6 roles (0 to 5) and 7 printing outputs (0 to 6). Codes repeat across kinds,
            /// so permission 0, privilege 0, role 0 and printing 0 all exist; an entry is
            /// identified by its kind together with its code, not by the code alone.
            /// </summary>
            public RightList ToCompoundRightList()
            {
                // The entries added below are new objects made by the factories, so later changes
                // to them do not alter this object's flag properties.
                RightList cl = new RightList();

                cl.Add(CreatePermissions(0, AbEntryRead.Value, AbEntryInsert.Value, AbEntryModify.Value, AbEntryDelete.Value));
                cl.Add(CreatePermissions(1, UdfRead.Value, UdfInsert.Value, UdfModify.Value, UdfDelete.Value));
                cl.Add(CreatePermissions(2, SetupUdfRead.Value, SetupUdfInsert.Value, SetupUdfModify.Value, SetupUdfDelete.Value));
                cl.Add(CreatePermissions(3, NoteRead.Value, NoteInsert.Value, NoteModify.Value, NoteDelete.Value));
                cl.Add(CreatePermissions(4, DocumentRead.Value, DocumentInsert.Value, DocumentModify.Value, DocumentDelete.Value));
                cl.Add(CreatePermissions(5, MailingAddressRead.Value, MailingAddressInsert.Value, MailingAddressModify.Value, MailingAddressDelete.Value));
                cl.Add(CreatePermissions(6, CompanyLibraryRead.Value, CompanyLibraryInsert.Value, CompanyLibraryModify.Value, CompanyLibraryDelete.Value));
                // List order does not follow the codes here: Quota (8) is added before Dashboard
                // (7).
                cl.Add(CreatePermissions(8, QuotaRead.Value, QuotaInsert.Value, QuotaModify.Value, QuotaDelete.Value));
                cl.Add(CreatePermissions(7, DashboardRead.Value, DashboardInsert.Value, DashboardModify.Value, DashboardDelete.Value));
                cl.Add(CreatePermissions(9, OrderDeskRead.Value, OrderDeskInsert.Value, OrderDeskModify.Value, OrderDeskDelete.Value));
                cl.Add(CreatePermissions(10, OpportunityRead.Value, OpportunityInsert.Value, OpportunityModify.Value, OpportunityDelete.Value));
                cl.Add(CreatePermissions(11, StrategyLibraryRead.Value, StrategyLibraryInsert.Value, StrategyLibraryModify.Value, StrategyLibraryDelete.Value));
                cl.Add(CreatePermissions(12, CampaignRead.Value, CampaignInsert.Value, CampaignModify.Value, CampaignDelete.Value));
                cl.Add(CreatePermissions(13, CustomerServiceRead.Value, CustomerServiceInsert.Value, CustomerServiceModify.Value, CustomerServiceDelete.Value));
                cl.Add(CreatePermissions(14, KnowledgeBaseRead.Value, KnowledgeBaseInsert.Value, KnowledgeBaseModify.Value, KnowledgeBaseDelete.Value));
                cl.Add(CreatePermissions(15, UserRead.Value, UserInsert.Value, UserModify.Value, UserDelete.Value));
                cl.Add(CreatePermissions(16, AccountingRead.Value, AccountingInsert.Value, AccountingModify.Value, AccountingDelete.Value));
                cl.Add(CreatePermissions(17, ActionPlanLibRead.Value, ActionPlanLibInsert.Value, ActionPlanLibModify.Value, ActionPlanLibDelete.Value));
                // Only ProductCatalogRead is checked for null, and a missing value gives Read
                // False. Every other flag is read through .Value with no check, so each of them
                // must hold a value before this method is called, or the call fails.
                cl.Add(CreatePermissions(18, ProductCatalogRead != null && ProductCatalogRead.Value, ProductCatalogInsert.Value, ProductCatalogModify.Value, ProductCatalogDelete.Value));
                cl.Add(CreatePermissions(19, LeadRead.Value, LeadInsert.Value, LeadModify.Value, LeadDelete.Value));
                cl.Add(CreatePrivilege(0, AllowGlobalEdit.Value));
                cl.Add(CreatePrivilege(1, AllowPublicEntries.Value));
                cl.Add(CreatePrivilege(2, AllowPrivateEntries.Value));
                // Privilege 13 is added between codes 2 and 3; likewise 14 and 15 come between 7
                // and 8 and 16 comes last, so a position in the list does not equal the code.
                cl.Add(CreatePrivilege(13, ModifyNoteProperties.Value));
                cl.Add(CreatePrivilege(3, AllowTransfer.Value));
                cl.Add(CreatePrivilege(4, AllowImport.Value));
                cl.Add(CreatePrivilege(5, AllowExport.Value));
                cl.Add(CreatePrivilege(6, AllowSyncContactsWithOutlook.Value));
                cl.Add(CreatePrivilege(7, AllowModifySystemTables.Value));
                cl.Add(CreatePrivilege(14, AllowModifyEmailTemplates.Value));
                cl.Add(CreatePrivilege(15, AllowModifyKeyFields.Value));
                cl.Add(CreatePrivilege(8, AllowModifyDistributionField.Value));
                cl.Add(CreatePrivilege(9, AllowModifyDeleteOtherUsersNotes.Value));
                cl.Add(CreatePrivilege(10, AllowModifyOtherUsersPrivateEntries.Value));
                cl.Add(CreatePrivilege(11, AllowModifyOtherUsersGeneralInfo.Value));
                cl.Add(CreatePrivilege(12, AllowManageCurrencies.Value));
                cl.Add(CreatePrivilege(16, AllowReadAuditLog.Value));
                // Role entries carry a single access flag per role code, built the same way as
                // privileges.
                cl.Add(CreateRole(0, Administrator.Value));
                cl.Add(CreateRole(1, CustomerServiceManager.Value));
                cl.Add(CreateRole(2, CustomerServiceRepresentative.Value));
                cl.Add(CreateRole(3, KnowledgeBaseApprover.Value));
                cl.Add(CreateRole(4, SalesManager.Value));
                cl.Add(CreateRole(5, SalesRepresentative.Value));
                // Printing entries cover one output target per code, from 0 to 6, each with its
                // own access flag.
                cl.Add(CreatePrinting(0, AllowPrintingToPrinter.Value));
                cl.Add(CreatePrinting(1, AllowPrintingToFileRTF.Value));
                cl.Add(CreatePrinting(2, AllowPrintingToFilePDF.Value));
                cl.Add(CreatePrinting(3, AllowPrintingToEmail.Value));
                cl.Add(CreatePrinting(4, AllowPrintingToHTML.Value));
                cl.Add(CreatePrinting(5, AllowPrintingToPreview.Value));
                cl.Add(CreatePrinting(6, AllowPrintingToCustomReport.Value));

                return cl;
            }

            /// <summary>
            /// Produces only RightValues.True or RightValues.False, one per boolean; no other
            /// member of RightValues comes from this conversion.
            /// </summary>
            private static RightValues ToRightValue(bool value)
            {
                return value ? RightValues.True : RightValues.False;
            }

            /// <summary>
            /// The right code is assigned before updateKeyFromRight, which builds the key from it,
            /// and the four rights after it.
            /// </summary>
            private static SecurityPermissions CreatePermissions(int rightCode, bool read, bool insert, bool modify, bool delete)
            {
                SecurityPermissions permissions = new SecurityPermissions();
                permissions.m_RightCode = rightCode;
                // If this line ran before the code was set, the key would be built from whatever
                // code the new object held instead of rightCode.
                permissions.updateKeyFromRight();
                // For example, CreatePermissions(3, true, false, false, false) for notes gives
                // Read True and Insert, Modify and Delete False.
                permissions.Read = ToRightValue(read);
                permissions.Insert = ToRightValue(insert);
                permissions.Modify = ToRightValue(modify);
                permissions.Delete = ToRightValue(delete);
                return permissions;
            }

            /// <summary>
            /// Same order as for permissions: code, then updateKeyFromRight, then the access flag.
            /// </summary>
            private static SecurityPrivilege CreatePrivilege(int rightCode, bool access)
            {
                SecurityPrivilege privilege = new SecurityPrivilege();
                privilege.m_RightCode = rightCode;
                privilege.updateKeyFromRight();
                // Access is the only value set after the key, so the key depends on the code alone
                // and not on whether access is granted.
                privilege.Access = ToRightValue(access);
                return privilege;
            }

            /// <summary>
            /// Same code, updateKeyFromRight, access order as privileges, for a role entry.
            /// </summary>
            private static SecurityRole CreateRole(int rightCode, bool access)
            {
                SecurityRole role = new SecurityRole();
                role.m_RightCode = rightCode;
                role.updateKeyFromRight();
                // A role with access false is still added to the list with Access False rather
                // than being left out.
                role.Access = ToRightValue(access);
                return role;
            }

            /// <summary>
            /// Same code, updateKeyFromRight, access order as privileges, for a printing output.
            /// </summary>
            private static SecurityPrinting CreatePrinting(int rightCode, bool access)
            {
                SecurityPrinting printing = new SecurityPrinting();
                printing.m_RightCode = rightCode;
                printing.updateKeyFromRight();
                // Printing entries follow the same code, key and access pattern, so a change to
                // the key logic affects all four kinds alike.
                printing.Access = ToRightValue(access);
                return printing;
            }

            /// <summary>
            /// Adds no cleanup of its own and passes disposing straight to the base class.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
            }
        }
        #endregion
    }
}
