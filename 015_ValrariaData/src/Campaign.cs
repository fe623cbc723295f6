/*
 * Holds one campaign record as a set of typed field objects and moves it between two record
 * interfaces. Reset builds each field once, gives it a label, a physical name and a place in the
 * inherited FieldList, and on later calls only clears the values; both constructors run it and
 * dispose the base object if it throws. ReadViaSearcher and ReadViaCommand fill the fields from a
 * searcher or command record, turning user ids into names, team ids into key strings and status
 * and type codes into display text. WriteViaCommand sends the values back field by field through
 * FieldPublicEqual, turning names and keys back into ids. SetUpKey rebuilds the object key from
 * CampaignId after each reset, read and ResetKey, and the static CopyKeyTo methods check a key's
 * object name before copying its id into a record.
 */
using System;
using System.Text;
using BridaTix;
using System.Reflection;
using System.Resources;
using System.Runtime;
using System.Runtime.ExceptionServices;

namespace Valraria.Data
{
    /// <summary>
    /// A campaign is an activity that covers sending communications
    /// to a number of recipients over a period of time. The communications
    /// could be a mailing using E-mail or mail merge (a web campaign).
    /// They might also involve calls to make sure that people have received
    /// the communications or gathering feedback from recipients in telesales.
    /// </summary>
    [Serializable()]
    public class Campaign : MxAbObject
    {
        #region Private instance variables
        /// <summary>
        /// Copy of the template name kept beside the TemplateName field; both reads set the two
        /// together, and WriteViaCommand writes this copy rather than the field, so code that
        /// changes one must change the other.
        /// </summary>
        internal string m_TemplateName;
        /// <summary>
        /// Raw status behind the Status property; Reset sets InProcess, reads cast the record's
        /// integer status into it, and WriteViaCommand casts it back to int.
        /// </summary>
        internal CampaignStatus m_Status;
        /// <summary>
        /// Campaign type field, reached from outside through the virtual Type property; Reset
        /// creates it like the public fields and adds it to FieldList, then sets it to
        /// FixedDateAutomatedCampaign.
        /// </summary>
        internal MxInteger m_Type;
        /// <summary>
        /// Test status copied straight from the record on both reads and written back unchanged;
        /// Reset sets it to 0.
        /// </summary>
        internal Int32 m_TestStatus;
        /// <summary>
        /// Backing value for IsCategoriesMandatory; Reset sets it to false each time it runs.
        /// </summary>
        internal bool m_IsCategroyMandatory;
        /// <summary>
        /// Backing value for IsProductsServicesMandatory; Reset sets it to false each time it runs.
        /// </summary>
        internal bool m_IsProductMandatory;
        #endregion

        #region Fields
        /// <summary>Campaign title</summary>
        public MxString Name;
        /// <summary>Detail(s) of campaign</summary>
        public MxString Description;
        /// <summary>Start date and time</summary>
        public MxDateTime StartDate;
        /// <summary>Completion date and time</summary>
        public MxDateTime CompletionDate;
        /// <summary>Creation date and time</summary>
        public MxDateTime CreationDate;
        /// <summary>Last modified date and time</summary>
        public MxDateTime LastModifyDate;
        /// <summary>Creator of campaign (can use ValrariaEntity to look up name</summary>
        public MxString Creator;
        /// <summary>Owner of campaign</summary>
        public MxString Owner;
        /// <summary>Budget for campaign</summary>
        public MxDouble Budget;
        /// <summary>Revenue forecast for campaign</summary>
        public MxDouble ForecastRevenue;
        /// <summary>Template duration as defined in the template</summary>
        /// <remarks>Currently read only</remarks>
        public MxString TemplateDuration;
        /// <summary>Template for campaign</summary>
        public MxString TemplateName;
        /// <summary>Name of selected reason (as selected from ReasonsCollection)</summary>
        public MxString Reason;
        /// <summary>Any addition information as comment</summary>
        public MxString CompletionComment;
        /// <summary>Actual and final revenue gained</summary>
        public MxDouble ActualRevenue;
        /// <summary>Date of last calculation</summary>
        public MxDateTime CalculatedRevenueDate;
        /// <summary>Calculated revenue from won targets</summary>
        public MxDouble CalculatedWonRevenue;
        /// <summary>Calculated revenue from in progress targets</summary>
        public MxDouble CalculatedInProgressRevenue;
        #region  Localized with descriptive label
        /// <summary>Localized modified by description</summary>
        public MxString ModifiedBy;
        /// <summary>Localized modified by date</summary>
        public MxDateTime LastUpdateDate;
        /// <summary>Localized campaign status</summary>
        public MxString StatusName;
        #endregion
        #region Presentation field
        /// <summary>Campaign id as used in Campaign Command Centre</summary>
        public MxString CampaignId;
        /// <summary>Localized team name</summary>
        public MxString Team;
        /// <summary>Localized template purpose, For example, a cross-selling template</summary>
        public MxString Template;
        /// <summary>Localized campaign type, For example, an HTML-based campaign</summary>
        public MxString TypeName;
        #endregion
        #endregion
        #region Constructors & destructor
        /// <summary>
        /// Constructor called only by sub class and marwallah
        /// </summary>
        internal Campaign(bool initAsMarwallah) : base(initAsMarwallah)
        {
            // Stays false until Reset returns, so the finally block can tell a normal finish from
            // an exception without catching it.
            bool bComplete = false;
            try
            {
                // Builds every field on first use; the base constructor has already run with the
                // flag passed through, so inherited members such as FieldList and
                // populateFieldLabels are set up before this call.
                this.Reset();

                bComplete = true;
            }
            finally
            {
                // Only reached with bComplete still false when Reset threw; the exception still
                // propagates after the base object is disposed.
                if (!bComplete)
                {
                    // Releases what the base constructor set up, since the caller never receives a
                    // half-built object to dispose.
                    base.Dispose(true);
                }
            }

        }

        /// <summary>
        /// Initialize a Campaign instance
        /// </summary>
        public Campaign()
        {
            // Same guard as the internal constructor, used when the base is built with its default
            // constructor.
            bool bComplete = false;
            try
            {
                Reset();

                bComplete = true;
            }
            finally
            {
                // If Reset threw, the base resources are released here before the exception leaves
                // the constructor.
                if (!bComplete)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Called from Dispose(true) before the base class is disposed; it holds no work in this
        /// class.
        /// </summary>
        private void InternalDispose()
        {
        }
        #endregion
        #region Public methods
        /// <summary>
        /// Reset a Campaign instance
        /// </summary>
        /// <remarks>
        /// All to empty and default values
        /// </remarks>
        public virtual void Reset()
        {
            // Each field follows the same pattern: on the first call it is created, labelled,
            // given its physical name and appended to FieldList; on any later call only its value
            // is cleared, so repeated resets never add duplicate entries to FieldList.
            if(Name == null)
            {
                // The label is read from the resource strings only when populateFieldLabels is
                // set; otherwise an empty label is passed and no resource lookup happens.
                Name = new MxString("hNAM", populateFieldLabels ? ResMan.GetContactString(89029) : "", 0, 80, true);
                Name.m_PhysicalName = "CMP_NAME";
                FieldList.Add(Name);
            }
            else
            {
                // Clearing the raw value directly keeps the same MxString object, so references
                // already held in FieldList stay valid.
                Name.m_sValue = "";
            }
            if (Description == null)
            {
                Description = new MxString("tDES", populateFieldLabels ? ResMan.GetContactString(89073) : "", 0, 507, true);
                Description.m_PhysicalName = "CMP_DESC";
                FieldList.Add(Description);
            }
            else
            {
                Description.m_sValue = "";
            }
            if (StartDate == null)
            {
                StartDate = new MxDateTime("dATE", populateFieldLabels ? ResMan.GetContactString(88970) : "",  false, true);
                StartDate.m_PhysicalName = "CMP_START";
                FieldList.Add(StartDate);
            }
            else
            {
                // Date fields are cleared through ValueNoCheck, which takes the empty string on
                // every later reset.
                StartDate.ValueNoCheck = "";
            }
            if (CompletionDate == null)
            {
                CompletionDate = new MxDateTime("dCOM", populateFieldLabels ? ResMan.GetContactString(88993) : "", true, true);
                CompletionDate.m_PhysicalName = "CMP_END";
                FieldList.Add(CompletionDate);
            }
            else
            {
                CompletionDate.ValueNoCheck = "";
            }
            if (CreationDate == null)
            {
                CreationDate = new MxDateTime("dCRE", populateFieldLabels ? ResMan.GetContactString(89021) : "", false, false);
                CreationDate.m_PhysicalName = "CREATED";
                FieldList.Add(CreationDate);
            }
            else
            {
                CreationDate.ValueNoCheck = "";
            }
            if (LastModifyDate == null)
            {
                LastModifyDate = new MxDateTime("dTAU", populateFieldLabels ? ResMan.GetContactString(88919) : "", false, false);
                LastModifyDate.m_PhysicalName = "LAST_UPDATE";
                FieldList.Add(LastModifyDate);
            }
            else
            {
                LastModifyDate.ValueNoCheck = "";
            }
            if (Creator == null)
            {
                Creator = new MxString("hLC", populateFieldLabels ? ResMan.GetContactString(88947) : "", 0, 500, false);
                Creator.m_PhysicalName = "CREATED_BY";
                FieldList.Add(Creator);
            }
            else
            {
                Creator.m_sValue = "";
            }
            if (Owner == null)
            {
                Owner = new MxString("hLA", populateFieldLabels ? ResMan.GetContactString(88840) : "", 0, 512, true);
                Owner.m_PhysicalName = "CMP_OWNER_ID";
                FieldList.Add(Owner);
            }
            else
            {
                Owner.m_sValue = "";
            }
            if (Budget == null)
            {
                // Money fields share the same range and precision arguments, and a reset puts
                // their raw value back to 0.0.
                Budget = new MxDouble("dBU", populateFieldLabels ? ResMan.GetContactString(88859) : "", 0.0, 9999999999.99, 2, true);
                Budget.m_PhysicalName = "CMP_COST";
                FieldList.Add(Budget);
            }
            else
            {
                Budget.m_dValue = 0.0;
            }
            if (ForecastRevenue == null)
            {
                ForecastRevenue = new MxDouble("dFRE", populateFieldLabels ? ResMan.GetContactString(88879) : "", 0.0, 9999999999.99, 2, true);
                ForecastRevenue.m_PhysicalName = "CMP_FORECAST";
                FieldList.Add(ForecastRevenue);
            }
            else
            {
                ForecastRevenue.m_dValue = 0.0;
            }
            // Type has no physical name set here, unlike most other fields.
            if (m_Type == null)
            {
                m_Type = new MxInteger("hPR", populateFieldLabels ? ResMan.GetContactString(88780) : "", 0, 100, true);
                FieldList.Add(m_Type);
            }
            else
            {
                // This zero is overwritten a few lines later when the default campaign type is
                // assigned.
                m_Type.m_iValue = 0;
            }
            if (TypeName == null)
            {
                TypeName = new MxString("hTY", populateFieldLabels ? ResMan.GetContactString(88798) : "", 0, 500, false);
                FieldList.Add(TypeName);
            }
            else
            {
                TypeName.m_sValue = "";
            }
            if (StatusName == null)
            {
                StatusName = new MxString("hST", populateFieldLabels ? ResMan.GetContactString(88820) : "", 0, 500, false);
                FieldList.Add(StatusName);
            }
            else
            {
                StatusName.m_sValue = "";
            }
            if (LastUpdateDate == null)
            {
                // LastUpdateDate gets the same physical name as LastModifyDate; both are filled
                // from separate record properties on read.
                LastUpdateDate = new MxDateTime("hHM", populateFieldLabels ? ResMan.GetContactString(88716) : "", false, false);
                LastUpdateDate.m_PhysicalName = "LAST_UPDATE";
                FieldList.Add(LastUpdateDate);
            }
            else
            {
                LastUpdateDate.ValueNoCheck = "";
            }
            if (ModifiedBy == null)
            {
                ModifiedBy = new MxString("dLM", populateFieldLabels ? ResMan.GetContactString(88654) : "", 0, 500, false);
                ModifiedBy.m_PhysicalName = "LAST_MODIFY_BY";
                FieldList.Add(ModifiedBy);
            }
            else
            {
                ModifiedBy.m_sValue = "";
            }
            if (CampaignId == null)
            {
                CampaignId = new MxString("hMPA", populateFieldLabels ? ResMan.GetContactString(88678) : "", 0, 60, false);
                CampaignId.m_PhysicalName = "CAMP_ID";
                FieldList.Add(CampaignId);
            }
            else
            {
                CampaignId.m_sValue = "";
            }
            if (TemplateDuration == null)
            {
                TemplateDuration = new MxString("hDEA", populateFieldLabels ? ResMan.GetContactString(88702) : "", 0, 60, false);
                FieldList.Add(TemplateDuration);
            }
            else
            {
                TemplateDuration.m_sValue = "";
            }
            if (TemplateName == null)
            {
                TemplateName = new MxString("hOBJ", populateFieldLabels ? ResMan.GetContactString(88621) : "", 0, 500, false);
                FieldList.Add(TemplateName);
            }
            else
            {
                TemplateName.m_sValue = "";
            }
            if (Template == null)
            {
                Template = new MxString("hSTR", populateFieldLabels ? ResMan.GetContactString(88519) : "", 0, 500, false);
                Template.m_PhysicalName = "STRAT_ID";
                FieldList.Add(Template);
            }
            else
            {
                Template.m_sValue = "";
            }
            if (Team == null)
            {
                Team = new MxString("hTEM", populateFieldLabels ? ResMan.GetContactString(88455) : "", 0, 500, true);
                Team.m_PhysicalName = "CMP_GROUP";
                FieldList.Add(Team);
            }
            else
            {
                Team.m_sValue = "";
            }
            if (ActualRevenue == null)
            {
                ActualRevenue = new MxDouble("dAPP", populateFieldLabels ? ResMan.GetContactString(88473) : "", 0.0, 9999999999.99, 2, true);
                ActualRevenue.m_PhysicalName = "CMP_REVENUE";
                FieldList.Add(ActualRevenue);
            }
            else
            {
                ActualRevenue.m_dValue = 0.0;
            }
            if (Reason == null)
            {
                Reason = new MxString("dCOR", populateFieldLabels ? ResMan.GetContactString(88500) : "", 0, 512, true);
                Reason.m_PhysicalName = "CMP_REASON";
                FieldList.Add(Reason);
            }
            else
            {
                Reason.m_sValue = "";
            }
            if (CompletionComment == null)
            {
                CompletionComment = new MxString("dACO", populateFieldLabels ? ResMan.GetContactString(88396) : "", 0, 508, true);
                CompletionComment.m_PhysicalName = "CMP_COMMENT";
                FieldList.Add(CompletionComment);
            }
            else
            {
                CompletionComment.m_sValue = "";
            }
            if (CalculatedRevenueDate == null)
            {
                CalculatedRevenueDate = new MxDateTime("dARA", populateFieldLabels ? ResMan.GetContactString(88421) : "", true, true);
                CalculatedRevenueDate.m_PhysicalName = "CMP_LAST_CAL";
                FieldList.Add(CalculatedRevenueDate);
            }
            else
            {
                CalculatedRevenueDate.ValueNoCheck = "";
            }
            if (CalculatedWonRevenue == null)
            {
                CalculatedWonRevenue = new MxDouble("dBRO", populateFieldLabels ? ResMan.GetContactString(88356) : "", 0.0, 9999999999.99, 2, true);
                CalculatedWonRevenue.m_PhysicalName = "CMP_CAL_WON_REV";
                FieldList.Add(CalculatedWonRevenue);
            }
            else
            {
                CalculatedWonRevenue.m_dValue = 0.0;
            }
            if (CalculatedInProgressRevenue == null)
            {
                CalculatedInProgressRevenue = new MxDouble("dBRO", populateFieldLabels ? ResMan.GetContactString(88299) : "", 0.0, 9999999999.99, 2, true);
                CalculatedInProgressRevenue.m_PhysicalName = "CMP_CAL_INPROG_REV";
                FieldList.Add(CalculatedInProgressRevenue);
            }
            else
            {
                CalculatedInProgressRevenue.m_dValue = 0.0;
            }

            // Defaults applied after every field exists, so a reset object reads as an in-process
            // campaign of the fixed-date automated type with test status 0.
            m_Status = CampaignStatus.InProcess;
            // Overwrites the 0 set above, so after any reset the type field always holds the
            // FixedDateAutomatedCampaign code.
            m_Type.m_iValue = Convert.ToInt32(CampaignType.FixedDateAutomatedCampaign);
            m_TestStatus = 0;

            // Name is the only field this method marks mandatory directly.
            Name.m_bMandatory = true;
            // Mandatory fields
            m_IsProductMandatory = false;
            m_IsCategroyMandatory = false;

            // Set up option lists
            Creator.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_CREATOR);
            // ModifiedBy and Owner share the same option list, so both take values from the same
            // set of user names.
            ModifiedBy.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_CS_ASSIGNEDTO);
            Owner.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_CS_ASSIGNEDTO);
            Owner.m_PhysicalName = "CMP_OWNER_ID";
            Team.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_OPPTEAMNAME);
            Reason.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_CAMPREASON);
            // Reason is the only field marked option-list exclusive here.
            Reason.m_bOptionListExclusive = true;
            // Reached through the virtual Type property rather than m_Type, so a subclass that
            // overrides Type decides which field receives the option list id.
            Type.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_CAMPTYPE);
            TemplateName.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_CAMPTEMPLATE);
            Template.m_iOptionListId = Convert.ToInt32(OptionListID.OPTIONLIST_CAMPTEMPLATE);
            // Rebuilds the object key from the now-empty CampaignId, so a reset object never keeps
            // the key of the campaign it held before.
            SetUpKey();
            // Virtual hook called last, so an override sees every field already built and reset.
            CheckMandatoryFields();
        }
        #endregion
        // Key constants the callers use: each holds its own name.
        internal const string CampaignObjectName = "CampaignObjectName";
        /// <summary>
        /// Part of every key SetUpKey builds, after the campaign id and a colon.
        /// </summary>
        internal const string CampaignVersion = "CampaignVersion";
        #region Internal methods
        /// <summary>
        /// Fills this object from a searcher record and returns whether it did; records whose
        /// Opp_Type is not 10, 15 or 20 are refused before any field is touched, so the object
        /// keeps its earlier values.
        /// </summary>
        internal virtual bool ReadViaSearcher(ICampaignSearcher pData)
        {
            // Example: a record with Opp_Type 30 returns false here even though GetHardCodedDescOf
            // has a name for type 30.
            if (pData.Opp_Type != 10 && pData.Opp_Type != 15 && pData.Opp_Type != 20)
            {
                return false;
            }
            CampaignId.m_sValue = pData.Opp_Id;
            m_TestStatus = pData.TestStatus;

            // The template id is stored in key form; m_TemplateId turns that key back into an int
            // when writing.
            Template.m_sValue = AutoCampaignTemplate.ConvertIdToKey(pData.Strategy_Id);
            
            // Sets the private copy and the public field together, so WriteViaCommand later sends
            // the same template name that was read.
            m_TemplateName = pData.Objective;
            TemplateName.m_sValue = pData.Objective;
            Name.m_sValue = pData.Name;
            Description.m_sValue = pData.Comment;
            m_Status = (CampaignStatus)pData.Status;
            // StatusName is display text derived from the status; it stays null when GetStatusName
            // has no case for the value.
            StatusName.m_sValue = GetStatusName((CampaignStatus)pData.Status);
            StartDate.ValueNoCheck = pData.Start_Date;
            CompletionDate.ValueNoCheck = pData.Close_Date;
            CreationDate.ValueNoCheck = pData.Create_Date;
            LastModifyDate.ValueNoCheck = pData.Last_Modify_Date;
            // Record fields hold user ids, while the object holds user names; WriteViaCommand
            // converts Owner back with UserNameToUserId.
            Creator.m_sValue = User.UserIdToUserName(pData.Creator_Id);
            Owner.m_sValue = User.UserIdToUserName(pData.Owner_Id);
            Budget.m_dValue = pData.Cost;
            ForecastRevenue.m_dValue = pData.Forecast_Revenue;
            m_Type.m_iValue = pData.Opp_Type;
            // Opp_Type is 10, 15 or 20 here because of the check at the top, so a type name is
            // always looked up for one of those three cases.
            TypeName.m_sValue = GetHardCodedDescOf(pData.Opp_Type);
            ModifiedBy.m_sValue =User.UserIdToUserName(pData.Updated_By_Id);
            LastUpdateDate.ValueNoCheck = pData.Last_Update_Date;

            // 65535 marks a record with no team; any other id is stored as the string form of a
            // key so Team stays in key form, which WriteViaCommand parses back.
            if (65535 != pData.Team_Id)
            {
                MxKey teamKey = new MxKey();
                teamKey.ObjectName = "mili";  // This MxKey contains a Marwallah Id as value.
                teamKey.Value = System.Convert.ToString(pData.Team_Id);
                // as marwallah ids are unique even among different types of MarwallahObjects a fake object type here is OK.

                string sKey = teamKey.ToString();

                // Example: Team_Id 12 is stored as the string form of a key whose value is "12";
                // WriteViaCommand reads that value back as 12.
                this.Team.m_sValue = sKey;
            }
            else
            {
                // An empty Team is what WriteViaCommand turns back into 65535, so a record with no
                // team keeps the same id on a read and write round trip.
                this.Team.m_sValue = "";
            }
            ActualRevenue.m_dValue = pData.Actual_Revenue;
            // A reason id of 0 means no reason; any other id takes the reason name the searcher
            // record already carries.
            if (0 != pData.Reason_Id)
            {
                String reasonName = pData.Completion_Reason;
                Reason.m_sValue = reasonName;
            }
            else
            {
                Reason.m_sValue = "";
            }

            CompletionComment.m_sValue = pData.Completion_Comment;

            // Runs after CreationDate is filled: when the record has no start date the creation
            // date is used instead, so StartDate is empty only when both are.
            if (0 == StartDate.Value.Length)
            {
                StartDate.ValueNoCheck = CreationDate.Value;
            }
            // TemplateDuration is set to this fixed text on both reads instead of a value from the
            // record.
            TemplateDuration.m_sValue = "in Automatic campaign template field is not there.";
            CalculatedRevenueDate.ValueNoCheck = pData.Last_Cal_Date;
            CalculatedWonRevenue.m_dValue = pData.Calculated_Won_Revenue;
            CalculatedInProgressRevenue.m_dValue = pData.Calculated_InProgress_Revenue;

            // Rebuilds the key from the CampaignId just read, so the object key always names the
            // record last loaded.
            SetUpKey();

            return true;
        }
        /// <summary>
        /// Fills this object from a command record; unlike ReadViaSearcher it accepts any campaign
        /// type and returns true in every case that does not throw.
        /// </summary>
        internal bool ReadViaCommand(ICampaignData pData)
        {
            CampaignId.m_sValue = pData.CampID;
            this.m_TestStatus = pData.TestStatus;

            // ProgID is the template id on this record; it goes through the same key conversion as
            // Strategy_Id in the searcher read.
            Template.m_sValue = AutoCampaignTemplate.ConvertIdToKey(pData.ProgID);

            m_TemplateName = pData.ProgName;
            TemplateName.m_sValue = pData.ProgName;
            Name.m_sValue = pData.CampName;
            Description.m_sValue = pData.Description;
            m_Status = (CampaignStatus)pData.CampStatus;
            StatusName.m_sValue = GetStatusName((CampaignStatus)pData.CampStatus);
            StartDate.ValueNoCheck = pData.Start_Date;
            CompletionDate.ValueNoCheck = pData.FinishTime;
            CreationDate.ValueNoCheck = pData.Create_Date;
            LastModifyDate.ValueNoCheck = pData.Last_Modify_Date;
            Creator.m_sValue = User.UserIdToUserName(pData.Creator_Id);
            Owner.m_sValue = User.UserIdToUserName(pData.Owner_Id);
            Budget.m_dValue = pData.Budget;
            ForecastRevenue.m_dValue = pData.Forecast_Revenue;
            m_Type.m_iValue = pData.CampType;
            TypeName.m_sValue = GetHardCodedDescOf(pData.CampType);
            ModifiedBy.m_sValue = User.UserIdToUserName(pData.Updated_By_Id);
            LastUpdateDate.ValueNoCheck = pData.Last_Update_Date;

            if (65535 != pData.Team_Id)
            {
                MxKey teamKey = new MxKey();
                teamKey.ObjectName = "mili";  // This MxKey contains a Marwallah Id as value.
                teamKey.Value = System.Convert.ToString(pData.Team_Id);
                // as marwallah ids are unique even among different types of MarwallahObjects a fake object type here is OK.

                string sKey = teamKey.ToString();

                this.Team.m_sValue = sKey;
            }
            else
            {
                this.Team.m_sValue = "";
            }
            ActualRevenue.m_dValue = pData.Actual_Revenue;
            if (0 != pData.Reason_Id)
            {
                // The command record carries only the reason id, so the name is looked up here;
                // the searcher read takes the name directly from the record.
                String reasonName = OMSObject.ReadNameObject(pData.Reason_Id, "mrsn");
                Reason.m_sValue = reasonName;
            }
            else
            {
                Reason.m_sValue = "";
            }

            CompletionComment.m_sValue = pData.Completion_Comment;
            // Same fallback as the searcher read: an empty start date takes the creation date just
            // read.
            if (0 == StartDate.Value.Length)
            {
                StartDate.ValueNoCheck = CreationDate.Value;
            }
            TemplateDuration.m_sValue = "in Automatic campaign template field is not there.";

            CalculatedRevenueDate.ValueNoCheck = pData.Last_Cal_Date;
            CalculatedWonRevenue.m_dValue = pData.Calculated_Won_Revenue;
            CalculatedInProgressRevenue.m_dValue = pData.Calculated_InProgress_Revenue;
            // Keeps the object key in step with the CampaignId read from this record.
            SetUpKey();

            return true;
        }

        /// <summary>
        /// Copies the object's values into a command record; for each field FieldPublicEqual
        /// receives the record value, the object value and FlagUpdateRecord, and the record field
        /// is assigned only when it returns true. Returns true in every case that does not throw.
        /// </summary>
        internal virtual bool WriteViaCommand(ICampaignData pData, bool tempBool, ref bool FlagUpdateRecord)
        {
            // When tempBool is true the campaign id is left out, so the record keeps whatever
            // CampID it already holds.
            if (!tempBool)
            {
                // FlagUpdateRecord is passed by reference to every comparison, so its final value
                // reflects all fields checked, not only this one.
                if (FieldPublicEqual(pData.CampID, CampaignId.m_sValue, ref FlagUpdateRecord))
                {
                    pData.CampID = CampaignId.m_sValue;
                }
            }
            // m_TemplateId turns the Template key back into an int; the read methods filled
            // Template from that id through ConvertIdToKey.
            if (FieldPublicEqual(pData.ProgID, m_TemplateId, ref FlagUpdateRecord))
            {
                pData.ProgID = m_TemplateId;
            }
            // Uses the private copy m_TemplateName, not the TemplateName field, so only the copy
            // decides what is written.
            if (FieldPublicEqual(pData.ProgName, m_TemplateName, ref FlagUpdateRecord))
            {
                pData.ProgName = m_TemplateName;
            }
            // The type is written from m_Type directly, not through the virtual Type property used
            // by Reset.
            if (FieldPublicEqual(pData.CampType, m_Type.m_iValue, ref FlagUpdateRecord))
            {
                pData.CampType = m_Type.m_iValue;
            }
            if (FieldPublicEqual(pData.CampName, Name.m_sValue, ref FlagUpdateRecord))
            {
                pData.CampName = Name.m_sValue;
            }
            if (FieldPublicEqual(pData.Description, Description.m_sValue, ref FlagUpdateRecord))
            {
                pData.Description = Description.m_sValue;
            }
            if (FieldPublicEqual(pData.CampStatus, (int)m_Status, ref FlagUpdateRecord))
            {
                pData.CampStatus = (int)m_Status;
            }
            if (FieldPublicEqual(pData.Start_Date, StartDate.Value, ref FlagUpdateRecord))
            {
                pData.Start_Date = StartDate.Value;
            }
            if (m_Status == CampaignStatus.Completed || m_Status == CampaignStatus.CompleteWithFailure || m_Status == CampaignStatus.Failed || m_Status == CampaignStatus.Abandoned || m_Status == CampaignStatus.Suspended)
            {
                if (FieldPublicEqual(pData.FinishTime, CompletionDate.Value, ref FlagUpdateRecord))
                {
                    pData.FinishTime = CompletionDate.Value;
                }
            }
            else
            {
                if (FieldPublicEqual(pData.FinishTime, CompletionDate.Value, ref FlagUpdateRecord))
                {
                    pData.FinishTime = CompletionDate.Value;
                }
            }
            // Owner holds a user name, so it is turned back into a user id before comparing and
            // again before assigning.
            if (FieldPublicEqual(pData.Owner_Id, User.UserNameToUserId(Owner.m_sValue), ref FlagUpdateRecord))
            {
                pData.Owner_Id = User.UserNameToUserId(Owner.m_sValue);
            }
            if (FieldPublicEqual(pData.Budget, Budget.m_dValue, ref FlagUpdateRecord))
            {
                pData.Budget = Budget.m_dValue;
            }
            if (FieldPublicEqual(pData.Forecast_Revenue, ForecastRevenue.m_dValue, ref FlagUpdateRecord))
            {
                pData.Forecast_Revenue = ForecastRevenue.m_dValue;
            }
            // An empty Team is written as team id 65535, the "no team" value the read methods check for.
            int teamId = string.IsNullOrEmpty(Team.m_sValue) ? 65535 : Convert.ToInt32(new MxKey(Team.m_sValue).Value);
            // Example: an empty Team gives 65535; a Team holding a key whose value is "12" gives
            // 12; a non-empty Team whose key value is not a number makes Convert.ToInt32 throw.
            if (FieldPublicEqual(pData.Team_Id, teamId, ref FlagUpdateRecord))
            {
                pData.Team_Id = teamId;
            }
            if (FieldPublicEqual(pData.Forecast_Revenue, ForecastRevenue.m_dValue, ref FlagUpdateRecord))
            {
                pData.Forecast_Revenue = ForecastRevenue.m_dValue;
            }
            if (FieldPublicEqual(pData.TestStatus, m_TestStatus, ref FlagUpdateRecord))
            {
                pData.TestStatus = m_TestStatus;
            }
            if (FieldPublicEqual(pData.Actual_Revenue, ActualRevenue.m_dValue, ref FlagUpdateRecord))
            {
                pData.Actual_Revenue = ActualRevenue.m_dValue;
            }
            // An empty Reason is written as id 0, the same value the read methods treat as no
            // reason.
            int reasonId = 0;
            if (!string.IsNullOrEmpty(Reason.m_sValue))
            {
                // The name-to-id lookup is the reverse of the ReadNameObject call made when
                // reading a command record.
                reasonId = OMSObject.FindNameObject(Reason.m_sValue);
            }
            if (FieldPublicEqual(pData.Reason_Id, reasonId, ref FlagUpdateRecord))
            {
                pData.Reason_Id = reasonId;
            }
            if (FieldPublicEqual(pData.Completion_Comment, CompletionComment.m_sValue, ref FlagUpdateRecord))
            {
                pData.Completion_Comment = CompletionComment.m_sValue;
            }
            if (FieldPublicEqual(pData.Last_Cal_Date, CalculatedRevenueDate.Value, ref FlagUpdateRecord))
            {
                pData.Last_Cal_Date = CalculatedRevenueDate.Value;
            }
            if (FieldPublicEqual(pData.Calculated_Won_Revenue, CalculatedWonRevenue.m_dValue, ref FlagUpdateRecord))
            {
                pData.Calculated_Won_Revenue = CalculatedWonRevenue.m_dValue;
            }
            if (FieldPublicEqual(pData.Calculated_InProgress_Revenue, CalculatedInProgressRevenue.m_dValue, ref FlagUpdateRecord))
            {
                pData.Calculated_InProgress_Revenue = CalculatedInProgressRevenue.m_dValue;
            }
            // The return value carries no result of the comparisons; callers learn whether
            // anything changed only through FlagUpdateRecord.
            return true;
        }

        /// <summary>
        /// Builds the object key from the campaign id; it must run after any change to CampaignId,
        /// which is why Reset, both reads and ResetKey end with it.
        /// </summary>
        internal void SetUpKey()
        {            
            m_key.ObjectName = CampaignObjectName;
            // Example: if CampaignId's string form is "C42", the key value becomes
            // "C42:CampaignVersion".
            m_key.Value = CampaignId.ToString() + ":" + CampaignVersion;            
        }
        /// <summary>
        /// Copies the campaign id out of a key string into an account-status record; the key must
        /// carry CampaignObjectName as its object name.
        /// </summary>
        internal static void CopyKeyToIds(ICampaignAccStatus pData, string sKey)
        {
            MxKey aKey = new MxKey(sKey);

            // The object-name check stops a key built for another object type from placing its id
            // in CampID.
            if (aKey.IsForObject(CampaignObjectName))
            {
                pData.CampID = aKey.Value1;
            }
            else
            {
                // Thrown for any key whose object name does not match, leaving pData unchanged.
                throw new MxKeyTypeException(sKey);
            }
        }
        /// <summary>
        /// Serializes this object's own key and passes it to the static copy, so the searcher gets
        /// the id SetUpKey last built.
        /// </summary>
        internal void CopyIdsToSearcher(ref ICampaignSearcher pData)
        {
            // Because the key always comes from SetUpKey with CampaignObjectName, the type check
            // inside cannot fail on this path.
            Campaign.CopyKeyToSearcher(ref pData, m_key.ToString());
        }
        /// <summary>
        /// Copies the campaign id from a key string into the searcher record's Opp_Id; any other
        /// object name throws MxKeyTypeException and leaves pData unchanged.
        /// </summary>
        internal static void CopyKeyToSearcher(ref ICampaignSearcher pData, string sKey)
        {
            MxKey aKey = new MxKey(sKey);

            if (aKey.IsForObject(CampaignObjectName))
            {
                pData.Opp_Id = aKey.Value1;
            }
            else
            {
                throw new MxKeyTypeException(sKey);
            }
        }
        /// <summary>
        /// Same as CopyIdsToSearcher but for a command record, writing this object's key id into
        /// CampID.
        /// </summary>
        internal void CopyIdsToCommand(ref ICampaignData pData)
        {
            Campaign.CopyKeyToCommand(ref pData, m_key.ToString());
        }
        /// <summary>
        /// Static form used when only a key string is at hand; it checks the object name before
        /// setting CampID and throws MxKeyTypeException otherwise.
        /// </summary>
        internal static void CopyKeyToCommand(ref ICampaignData pData, string sKey)
        {
            MxKey aKey = new MxKey(sKey);

            if (aKey.IsForObject(CampaignObjectName))
            {
                pData.CampID = aKey.Value1;
            }
            else
            {
                throw new MxKeyTypeException(sKey);
            }
        }
        #endregion
        /// <summary>Give a Campaign the campaign id held in a new key.</summary>
        /// <param name="sKey">Key holding the campaign id.</param>
        public override void ResetKey(string sKey)
        {
            // Parses the new key first, so a key for another object type throws before CampaignId
            // is touched.
            MxKey aKey = new MxKey(sKey);

            if (aKey.IsForObject(CampaignObjectName))
            {
                CampaignId.m_sValue = aKey.Value1;
            }
            else
            {
                throw new MxKeyTypeException(sKey);
            }
            // Rebuilds m_key from the new CampaignId so the object key and the id field agree
            // again.
            this.SetUpKey();
        }
        #region Private instance methods
        /// <summary>
        /// Template id as an int, taken from the Template field's key; it returns 0 only when the
        /// Template field is null.
        /// </summary>
        internal int m_TemplateId
        {
            get
            {
                int iRetVal = 0;

                // Reads Template directly, not through a property, so this getter works on
                // whatever field object Reset created.
                MxString aProgram = this.Template;

                if (aProgram != null)
                {
                    // The key's Value is converted with Convert.ToInt32; a Template value whose
                    // key value is not a number makes this getter throw.
                    iRetVal = Convert.ToInt32(new MxKey(aProgram.m_sValue).Value);
                }

                return iRetVal;
            }
        }
        /// <summary>
        /// Maps a status to display text; each case first asks the customized shared strings for
        /// this address book and user, and falls back to the assembly resource of the same name
        /// when the customized entry is null.
        /// </summary>
        internal string GetStatusName(CampaignStatus enumStatus)
        {
            string pstrName = null;

            // A new ResourceManager is created on each call, so repeated status lookups each build
            // one.
            ResourceManager lrmMan = new ResourceManager("Valraria.Data.Resources", Assembly.GetAssembly(typeof(Campaign)));
            switch (enumStatus)
            {
                case CampaignStatus.Abandoned:
                    // Example: Completed looks up "campChangeStatus3", first among customized
                    // strings and then in the resources; Abandoned uses "campChangeStatus4".
                    pstrName = (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campChangeStatus4"] != null) ? MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campChangeStatus4"] : lrmMan.GetString("campChangeStatus4"
);
                    break;
                case CampaignStatus.CompleteWithFailure:
                    pstrName = (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campChangeStatus5"] != null) ? MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campChangeStatus5"] : lrmMan.GetString("campChangeStatus5"
);
                    break;
                case CampaignStatus.Completed:
                    pstrName = (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campChangeStatus3"] != null) ? MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campChangeStatus3"] : lrmMan.GetString("campChangeStatus3"
);
                    break;
                case CampaignStatus.Failed:
                    pstrName = (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campExecStatus5"] != null) ? MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campExecStatus5"] : lrmMan.GetString("campExecStatus5"
);
                    break;
                case CampaignStatus.InProcess:
                    pstrName = (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campChangeStatus2"] != null) ? MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campChangeStatus2"] : lrmMan.GetString("campChangeStatus2"
);
                    break;
                case CampaignStatus.New:
                    pstrName = (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campExecStatus1"] != null) ? MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campExecStatus1"] : lrmMan.GetString("campExecStatus1"
);
                    break;
                case CampaignStatus.Suspended:
                    pstrName = (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campChangeStatus6"] != null) ? MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campChangeStatus6"] : lrmMan.GetString("campChangeStatus6"
);
                    break;
                case CampaignStatus.Updated:
                    pstrName = (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campExecStatus2"] != null) ? MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campExecStatus2"] : lrmMan.GetString("campExecStatus2"
);
                    break;
                // Any status without a case returns null, which ends up in StatusName as is.
                default:
                    break;
            }

            // Null only for statuses not listed above, or when neither source holds the name.
            return pstrName;
        }
        /// <summary>
        /// Gives the display name of a campaign type code; only codes 0, 10, 15, 20 and 30 have a
        /// name, each looked up first among customized strings and then in the resources.
        /// </summary>
        internal string GetHardCodedDescOf(int iCampType)
        {
            ResourceManager lrmMan = new ResourceManager("Valraria.Data.Resources", Assembly.GetAssembly(typeof(Campaign)));

            string pstrName = null;

            // Example: code 15 looks up "campTypeName15"; code 5 matches no case and returns null.
            switch (iCampType)
            {
                case 0:
                    pstrName = (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campTypeName0"] != null) ? MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campTypeName0"] : lrmMan.GetString("campTypeName0"
);
                    break;
                case 10:
                    pstrName = (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campTypeName10"] != null) ? MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campTypeName10"] : lrmMan.GetString("campTypeName10"
);
                    break;
                case 15:
                    pstrName = (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campTypeName15"] != null) ? MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campTypeName15"] : lrmMan.GetString("campTypeName15"
);
                    break;
                case 20:
                    pstrName = (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campTypeName20"] != null) ? MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campTypeName20"] : lrmMan.GetString("campTypeName20"
);
                    break;
                case 30:
                    pstrName = (MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campTypeName30"] != null) ? MxAbObject.GetCustomizedSharedStrings(m_AddrBookKey, m_CustomizationUserId)["campTypeName30"] : lrmMan.GetString("campTypeName30"
);
                    break;
                // Unknown codes give null, which the read methods store in TypeName.
                default:
                    break;
            }

            return pstrName;
        }
        #endregion
        #region Public properties
        /// <summary>An alias for TemplateName</summary>
        public MxString Objective
        {
            // Returns the same object as TemplateName, so a change through either name shows in
            // both; m_TemplateName is not updated by it.
            get { return this.TemplateName; }
        }
        /// <summary>An alias for Owner</summary>
        public MxString TeamLeader
        {
            // Returns the same object as Owner, so it carries Owner's option list and physical
            // name.
            get { return this.Owner; }
        }
        /// <summary>Campaign status</summary>
        public CampaignStatus Status
        {
            // Sets only the raw status; StatusName is refreshed only by the read methods, so it
            // keeps its old text after this setter.
            set { m_Status = value; }
            get { return m_Status; }
        }
        /// <summary>Campaign type</summary>
        /// <remarks>Cannot be changed after record has been written</remarks>
        public virtual MxInteger Type
        {
            // Swaps the reference only; FieldList keeps the object Reset added, and a later Reset
            // clears whatever object m_Type then holds.
            set { m_Type = value; }
            get { return m_Type; }
        }
        /// <summary>Is selecting a product mandatory</summary>
        public bool IsProductsServicesMandatory
        {
            // Reset sets this to false every time it runs.
            get { return this.m_IsProductMandatory; }
        }
        /// <summary>Is selecting a category mandatory</summary>
        public bool IsCategoriesMandatory
        {
            get { return this.m_IsCategroyMandatory; }
        }
        #endregion


        /// <summary>
        /// Called at the end of every Reset, after all fields and defaults are set; it does nothing
        /// in this class, and subclasses can override it.
        /// </summary>
        public virtual void CheckMandatoryFields()
        {
           
        }


        /// <summary>Method for completing releasing unmanaged resources</summary>
        /// <param name="disposing">True if being called from explicit call (use dispose pattern to achieve that), false if being called from garbage collector.</param>
        [HandleProcessCorruptedStateExceptions()]
        protected override void Dispose(bool disposing)
        {
            // An explicit dispose runs InternalDispose first; the finally block makes sure the
            // base class is disposed even if it throws.
            if (disposing) {
            	try
            	{
            		InternalDispose();
            	}
            	finally
            	{
            		// Runs even when InternalDispose throws, so the base resources are always
            		// released on an explicit dispose.
            		base.Dispose(true);
				}
                return;
            }

            // The finalizer path skips InternalDispose and passes false to the base class.
            base.Dispose(false);
        }
    }
}
