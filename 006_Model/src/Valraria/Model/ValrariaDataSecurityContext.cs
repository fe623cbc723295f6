/*
 * Supplies the security answers for one login: who the user is, which groups they belong to, whose
 * calendars and hotlists they may see or change, the role and privilege flags, and one handler per
 * record kind. The constructor only stores four strings, and each data object is built lazily on
 * first read and then cached for the life of the instance. The chain starts at AddressBookMaster,
 * obtained through ModelLoginManager with the login string and address book key. From it come
 * UserAccess and OptionAccess, then the logged-in User, which backs Role and Privilege. Each
 * handler receives this context, so its privilege checks come back through Privilege here.
 */
namespace Valraria.Model
{
    using System;
    using System.Collections.Generic;
    using Valraria.Data;
    using Valraria.Model.Security;

    public sealed class ValrariaDataSecurityContext : ISecContext
    {
        /// <summary>
        /// Each field from here to userAccess0 backs one property below and stays null until that
        /// property is first read; after that the same object is returned.
        /// </summary>
        private RoleRights roleInt;
        private PrivilegeRights privInt;
        private AbEntrySecHandler abeHdlr;
        private OpportunitySecHandler oppHdlr;
        private CaseSecHandler caseHdlr;
        private LeadSecHandler leadHdlr;
        private CustomSecHandler cusHdlr;
        private CustomChildSecHandler cucHdlr;
        private TaskSecHandler tskHdlr;
        private ApptSecHandler apptHdlr;
        private DocumentSecHandler docHdlr;
        private InteractionSecHandler intHdlr;
        private PhoneLogSecHandler phnHdlr;
        private CampaignSecHandler cpgHdlr;
        private UdfSecHandler udfHdlr;
        private UdfSetupSecHandler uciHdlr;
        private UserGroupSecHandler ugpHdlr;
        private User loginUser0;
        private UserAccess userAccess0;
        
        /// <summary>
        /// optionAccess0, userGroups and addrBookMaster are filled the same lazy way. The four
        /// strings below are set by the constructor and are never reassigned.
        /// </summary>
        private OptionAccess optionAccess0;
        private HashSet<string> userGroups;
        private AddressBookMaster addrBookMaster;
        private string loginString;
        private string loginUserId;
        private string abKey;
        private string appId;
        
        /// <summary>
        /// Uid lists filled once by the four Have...Of methods; later changes in the underlying
        /// options are not seen by this instance.
        /// </summary>
        private List<string> haveFullAccessToCalendarOf;
        private List<string> haveReadAccessToCalendarOf;
        private List<string> haveFullAccessToHotlistOf;
        private List<string> haveReadAccessToHotlistOf;
        
        /// <summary>
        /// Only stores the four values without contacting any data source; the first member that
        /// needs data starts the lazy chain.
        /// </summary>
        public ValrariaDataSecurityContext(string loginString, string appId, string addressBookKey, string loginUserId)
        {
            this.loginString = loginString;
            this.appId = appId;
            this.abKey = addressBookKey;
            this.loginUserId = loginUserId;
        }

        /// <summary>
        /// Built from the constructor's loginUserId on every read, whereas IsMe compares against
        /// the UserId of the User loaded through UserAccess; the two values come from different
        /// sources.
        /// </summary>
        public UidKey User { get { return new UidKey(this.loginUserId, false); } }
        /// <summary>
        /// Loads the logged-in User on the first call if needed. A null uid returns false, and the
        /// comparison ignores case, so "abc" matches "ABC".
        /// </summary>
        public bool IsMe(string uid)
        {
            if (uid == null)
                return false;

            return String.Compare(uid, this.loginUser.UserId.Value, StringComparison.OrdinalIgnoreCase) == 0;
        }
        /// <summary>
        /// Checks the uid against the internal group ids of the user's groups. Unlike IsMe, this
        /// lookup uses the set's default string comparer, which is case-sensitive.
        /// </summary>
        public bool IsMember(string uid)
        {
            if (uid == null)
                return false;

            return this.UserGroups.Contains(uid);
        }
        /// <summary>
        /// Builds the list once, converting each option's FieldValue with UidKey.Key2Uid, and
        /// returns the same list object on later calls. It passes true where the read variant
        /// passes false.
        /// </summary>
        public IEnumerable<string> HaveFullAccessToCalendarOf ()
        {
            if (this.haveFullAccessToCalendarOf == null)
            {
                this.haveFullAccessToCalendarOf = new List<string>();
                // The field is assigned before the query runs, so if the query throws partway, the
                // empty or partial list stays cached and later calls return it without retrying.
                foreach (Option opt in this.optionAccess.GetUsersLoggedInUserCanSeeOrModifyCalendarOf(true))
                    this.haveFullAccessToCalendarOf.Add(UidKey.Key2Uid(opt.FieldValue));
            }
            return this.haveFullAccessToCalendarOf;
        }
        /// <summary>
        /// Same pattern as the full access list, but it passes false to the option query and keeps
        /// its own cache.
        /// </summary>
        public IEnumerable<string> HaveReadAccessToCalendarOf()
        {
            if (this.haveReadAccessToCalendarOf == null)
            {
                this.haveReadAccessToCalendarOf = new List<string>();
                foreach (Option opt in this.optionAccess.GetUsersLoggedInUserCanSeeOrModifyCalendarOf(false))
                    this.haveReadAccessToCalendarOf.Add(UidKey.Key2Uid(opt.FieldValue));
            }
            return this.haveReadAccessToCalendarOf;
        }
        /// <summary>
        /// Mirrors the calendar lists for hotlists, passing true here and false in the read
        /// variant, each with its own cache.
        /// </summary>
        public IEnumerable<string> HaveFullAccessToHotlistOf()
        {
            if (this.haveFullAccessToHotlistOf == null)
            {
                this.haveFullAccessToHotlistOf = new List<string>();
                foreach (Option opt in this.optionAccess.GetUsersLoggedInUserCanSeeOrModifyHotlistOf(true))
                    this.haveFullAccessToHotlistOf.Add(UidKey.Key2Uid(opt.FieldValue));
            }
            return this.haveFullAccessToHotlistOf;
        }
        public IEnumerable<string> HaveReadAccessToHotlistOf()
        {
            if (this.haveReadAccessToHotlistOf == null)
            {
                this.haveReadAccessToHotlistOf = new List<string>();
                foreach (Option opt in this.optionAccess.GetUsersLoggedInUserCanSeeOrModifyHotlistOf(false))
                    this.haveReadAccessToHotlistOf.Add(UidKey.Key2Uid(opt.FieldValue));
            }
            return this.haveReadAccessToHotlistOf;
        }
        public string ApplicationId
        {
            get { return this.appId; }
        }
        /// <summary>
        /// The order of the tests matters: null returns false before IsNullOrEmpty is reached, so
        /// that test only catches the empty string. For example, "PUBLIC" and "1" return true,
        /// while null and "01" return false.
        /// </summary>
        public bool IsPublic(string uid)
        {
            if (uid == null)
                return false;

            if (String.Compare(uid, "Public", StringComparison.OrdinalIgnoreCase) == 0)
                return true;

            if (string.IsNullOrEmpty (uid))
                return true;

            
            // Exact, case-sensitive comparison, so " 1" with a space does not match.
            if (uid == "1")
                return true;

            return false;
        }
        /// <summary>
        /// Only a case-insensitive match of "Multi" counts, and null returns false.
        /// </summary>
        public bool IsMulti(string uid)
        {
            if (uid == null)
                return false;
            return String.Compare(uid, "Multi", StringComparison.OrdinalIgnoreCase) == 0;
        }
        
        /// <summary>
        /// Created on first read from the logged-in User. RoleRights reads the rights on each
        /// property access rather than copying them.
        /// </summary>
        public Security.IRole Role
        {
            get 
            {
                if (this.roleInt == null)
                    this.roleInt = new RoleRights(this.loginUser);
                return this.roleInt;
            }
        }
        /// <summary>
        /// Same lazy pattern as Role. The handlers below read this property through their SC for
        /// each privilege check.
        /// </summary>
        public IPrivilege Privilege
        {
            get
            {
                if (this.privInt == null)
                    this.privInt = new PrivilegeRights (this.loginUser);
                return this.privInt;
            }
        }
        /// <summary>
        /// Each handler property creates its handler once, passing this context, and returns that
        /// instance afterwards; the same pattern repeats for every handler down to
        /// UserGroupSecHandler.
        /// </summary>
        public AbEntrySecHandler AbEntryHandler
        {
            get 
            {
                if (this.abeHdlr == null)
                    this.abeHdlr = new AbEntrySecHandler(this);
                return this.abeHdlr;
            }
        }
        public OpportunitySecHandler OpportunityHandler
        {
            get
            {
                if (this.oppHdlr == null)
                    this.oppHdlr = new OpportunitySecHandler(this);
                return this.oppHdlr;
            }
        }
        public CaseSecHandler CaseHandler
        {
            get
            {
                if (this.caseHdlr == null)
                    this.caseHdlr = new CaseSecHandler(this);
                return this.caseHdlr;
            }
        }
        public LeadSecHandler LeadHandler
        {
            get
            {
                if (this.leadHdlr == null)
                    this.leadHdlr = new LeadSecHandler(this);
                return this.leadHdlr;
            }
        }
        public CustomSecHandler CustomHandler
        { 
            get 
            {
                if (this.cusHdlr == null)
                    this.cusHdlr = new CustomSecHandler(this);
                return this.cusHdlr;
            }
        }
        public CustomChildSecHandler CustomChildHandler
        {
            get
            {
                if (this.cucHdlr == null)
                    this.cucHdlr = new CustomChildSecHandler(this);
                return this.cucHdlr;
            }
        }
        public TaskSecHandler TaskHandler
        {
            get
            { 
                if (this.tskHdlr == null)
                    this.tskHdlr = new TaskSecHandler(this);
                return this.tskHdlr;
            }
        }
        public ApptSecHandler ApptHandler
        {
            get
            {
                if (this.apptHdlr == null)
                    this.apptHdlr = new ApptSecHandler(this);
                return this.apptHdlr;
            }
        }
        public DocumentSecHandler DocumentSecHandler
        {
            get
            {
                if (this.docHdlr == null)
                    this.docHdlr = new DocumentSecHandler(this);
                return this.docHdlr;
            }
        }
        public InteractionSecHandler InteractionSecHandler
        {
            get
            {
                if (this.intHdlr == null)
                    this.intHdlr = new InteractionSecHandler(this);
                return this.intHdlr;
            }
        }
        public PhoneLogSecHandler PhoneLogSecHandler
        {
            get 
            {
                if (this.phnHdlr == null)
                    this.phnHdlr = new PhoneLogSecHandler(this);
                return this.phnHdlr;
            }
        }
        public CampaignSecHandler CampaignSecHandler
        {
            get 
            {
                if (this.cpgHdlr == null)
                    this.cpgHdlr = new CampaignSecHandler(this);
                return this.cpgHdlr;
            }
        }
        public UdfSecHandler UdfHandler
        {
            get
            {
                if (this.udfHdlr == null)
                    this.udfHdlr = new UdfSecHandler(this);
                return this.udfHdlr;
            }
        }
        public UdfSetupSecHandler UdfSetupHandler
        {
            get
            {
                if (this.uciHdlr == null)
                    this.uciHdlr = new UdfSetupSecHandler(this);
                return this.uciHdlr;
            }
        }
        public UserGroupSecHandler UserGroupSecHandler
        {
            get
            {
                if (this.ugpHdlr == null)
                    this.ugpHdlr = new UserGroupSecHandler(this);
                return this.ugpHdlr;
            }
        }

        /// <summary>
        /// The first read asks UserAccess for the user matching the login string, which may in turn
        /// create UserAccess and AddressBookMaster. Role, Privilege and IsMe all depend on this.
        /// </summary>
        private User loginUser
        {
            get 
            { 
                // If GetLoggedInUser returns null, nothing is cached, and the next read asks
                // again.
                if (this.loginUser0 == null)
                    this.loginUser0 = this.userAccess.GetLoggedInUser(this.loginString);
                return this.loginUser0; 
            }
        }
        /// <summary>
        /// Created from AddressBookMaster with the login string, and shared by loginUser and
        /// UserGroups.
        /// </summary>
        private UserAccess userAccess
        {
            get
            { 
                if (this.userAccess0 == null)
                    this.userAccess0 = this.AddressBookMaster.CreateUserAccess(this.loginString);
                return this.userAccess0;
            }
        }
        
        /// <summary>
        /// Used only by the four calendar and hotlist queries.
        /// </summary>
        private OptionAccess optionAccess
        {
            get
            {
                if (this.optionAccess0 == null)
                    this.optionAccess0 = this.AddressBookMaster.CreateOptionAccess(this.loginString);
                return this.optionAccess0;
            }
        }
        /// <summary>
        /// Filled once with each group's InternalGroupId value; duplicate ids collapse in the set.
        /// </summary>
        private HashSet<string> UserGroups
        {
            get 
            {
                if (this.userGroups == null)
                {
                    // As with the uid lists, the set is assigned before the query runs, so a query
                    // that throws leaves an empty or partial set cached.
                    this.userGroups = new HashSet<string>();
                    foreach (Group grp in this.userAccess.GetGroupListForLoggedInUser(this.loginString))
                        this.userGroups.Add(grp.InternalGroupId.Value);
                }
                return this.userGroups;
            }
        }

        /// <summary>
        /// The root of the lazy chain: ModelLoginManager is called once with the login string and
        /// address book key, and every data accessor here is created from the result.
        /// </summary>
        private AddressBookMaster AddressBookMaster
        {
            get
            {
                if (this.addrBookMaster == null)
                    this.addrBookMaster = ModelLoginManager.GetAddressBookMaster(this.loginString, this.abKey);
                return this.addrBookMaster;
            }
        }
        
        /// <summary>
        /// Holds the User reference rather than its values, so each role property reads user.Rights
        /// at call time.
        /// </summary>
        private class RoleRights : Security.IRole
        {
            protected User user;
            public RoleRights (User loginUser)
            {
                this.user = loginUser;
            }
            public bool Administrator { get { return this.user.Rights.Administrator.Value; } }
            public bool SalesManager { get { return this.user.Rights.SalesManager.Value; } }
            public bool SalesRepresentative { get { return this.user.Rights.SalesRepresentative.Value; } }
    
            public bool CustomerServiceManager { get { return this.user.Rights.CustomerServiceManager.Value; } }
            public bool CustomerServiceRepresentative { get { return this.user.Rights.CustomerServiceRepresentative.Value; } }
            public bool KnowledgeBaseApprover { get { return this.user.Rights.KnowledgeBaseApprover.Value; } }
        }
        
        /// <summary>
        /// Maps IPrivilege flags onto the user's rights and reads each one at call time. Several
        /// names differ between the two sides. AllowModifySystemUdfs reads AllowModifySystemTables,
        /// and the case flags read the CustomerService rights. The product setup flags read the
        /// ProductCatalog rights, the UdfSetup flags read the SetupUdf rights, and the user group
        /// flags read the User rights.
        /// </summary>
        private class PrivilegeRights : IPrivilege
        {
            private User loginUser;
            public PrivilegeRights (User loginUser)
            {
                this.loginUser = loginUser;
            }
            public bool AllowPublicEntries { get { return this.loginUser.Rights.AllowPublicEntries.Value; } }
            public bool AllowPrivateEntries { get { return this.loginUser.Rights.AllowPrivateEntries.Value; } }
            public bool AllowModifyOtherUsersPrivateEntries { get { return this.loginUser.Rights.AllowModifyOtherUsersPrivateEntries.Value; } }
            public bool AllowModifyDeleteOtherUsersNotes { get { return this.loginUser.Rights.AllowModifyDeleteOtherUsersNotes.Value; } }
            public bool AllowModifySystemUdfs { get { return this.loginUser.Rights.AllowModifySystemTables.Value; } }

            /// <summary>
            /// AbEntrySecHandler's On methods check these address book entry flags.
            /// </summary>
            public bool InsertAbEntries { get { return this.loginUser.Rights.AbEntryInsert.Value; } }
            public bool ReadAbEntries { get { return this.loginUser.Rights.AbEntryRead.Value; } }
            public bool ModifyAbEntries { get { return this.loginUser.Rights.AbEntryModify.Value; } }
            public bool DeleteAbEntries { get { return this.loginUser.Rights.AbEntryDelete.Value; } }
            public bool ReadAddress { get { return this.loginUser.Rights.MailingAddressRead.Value; } }
            public bool InsertAddress { get { return this.loginUser.Rights.MailingAddressInsert.Value; } }
            public bool ModifyAddress { get { return this.loginUser.Rights.MailingAddressModify.Value; } }
            public bool DeleteAddress { get { return this.loginUser.Rights.MailingAddressDelete.Value; } }
            public bool InsertNotes { get { return this.loginUser.Rights.NoteInsert.Value; } }
            public bool ReadNotes { get { return this.loginUser.Rights.NoteRead.Value; } }
            public bool ModifyNotes { get { return this.loginUser.Rights.NoteModify.Value; } }
            public bool DeleteNotes { get { return this.loginUser.Rights.NoteDelete.Value; } }
            public bool InsertDocuments { get { return this.loginUser.Rights.DocumentInsert.Value; } }
            public bool ReadDocuments { get { return this.loginUser.Rights.DocumentRead.Value; } }
            public bool ModifyDocuments { get { return this.loginUser.Rights.DocumentModify.Value; } }
            public bool DeleteDocuments { get { return this.loginUser.Rights.DocumentDelete.Value; } }

            public bool InsertCsCases { get { return this.loginUser.Rights.CustomerServiceInsert.Value; } }
            public bool ReadCsCases { get { return this.loginUser.Rights.CustomerServiceRead.Value; } }
            public bool ModifyCsCases { get { return this.loginUser.Rights.CustomerServiceModify.Value; } }
            public bool DeleteCsCases { get { return this.loginUser.Rights.CustomerServiceDelete.Value; } }

            public bool InsertOpportunities { get { return this.loginUser.Rights.OpportunityInsert.Value; } }
            public bool ReadOpportunities { get { return this.loginUser.Rights.OpportunityRead.Value; } }
            public bool ModifyOpportunities { get { return this.loginUser.Rights.OpportunityModify.Value; } }
            public bool DeleteOpportunities { get { return this.loginUser.Rights.OpportunityDelete.Value; } }

            public bool InsertCampaign { get { return this.loginUser.Rights.CampaignInsert.Value; } }
            public bool ReadCampaign { get { return this.loginUser.Rights.CampaignRead.Value; } }
            public bool ModifyCampaign { get { return this.loginUser.Rights.CampaignModify.Value; } }
            public bool DeleteCampaign { get { return this.loginUser.Rights.CampaignDelete.Value; } }

            public bool InsertUdfs { get { return this.loginUser.Rights.UdfInsert.Value; } }
            public bool ReadUdfs { get { return this.loginUser.Rights.UdfRead.Value; } }
            public bool ModifyUdfs { get { return this.loginUser.Rights.UdfModify.Value; } }
            public bool DeleteUdfs { get { return this.loginUser.Rights.UdfDelete.Value; } }
            public bool InsertUdfSetups { get { return this.loginUser.Rights.SetupUdfInsert.Value; } }
            public bool ReadUdfSetups { get { return this.loginUser.Rights.SetupUdfRead.Value; } }
            public bool ModifyUdfSetups { get { return this.loginUser.Rights.SetupUdfModify.Value; } }
            public bool DeleteUdfSetups { get { return this.loginUser.Rights.SetupUdfDelete.Value; } }

            public bool InsertProductSetup { get { return this.loginUser.Rights.ProductCatalogInsert.Value; } }
            public bool ReadProductSetup { get { return this.loginUser.Rights.ProductCatalogRead.Value; } }
            public bool ModifyProductSetup { get { return this.loginUser.Rights.ProductCatalogModify.Value; } }
            public bool DeleteProductSetup { get { return this.loginUser.Rights.ProductCatalogDelete.Value; } }

            public bool InsertLead { get { return this.loginUser.Rights.LeadInsert.Value; } }
            public bool ReadLead { get { return this.loginUser.Rights.LeadRead.Value; } }
            public bool ModifyLead { get { return this.loginUser.Rights.LeadModify.Value; } }
            public bool DeleteLead { get { return this.loginUser.Rights.LeadDelete.Value; } }

            public bool InsertUserGroup { get { return this.loginUser.Rights.UserInsert.Value; } }
            public bool ReadUserGroup { get { return this.loginUser.Rights.UserRead.Value; } }
            public bool ModifyUserGroup { get { return this.loginUser.Rights.UserModify.Value; } }
            public bool DeleteUserGroup { get { return this.loginUser.Rights.UserDelete.Value; } }
        }
    }
}
