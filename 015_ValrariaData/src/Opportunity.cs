using System;
using System.Collections;
using System.Globalization;
using System.Resources;
using System.Text;
using BridaTix;
using System.Collections.Generic;

namespace Valraria.Data
{
    /// <summary>
    /// Interface class to a customer's opportunity
    /// </summary>	
    [Serializable]
    public class Opportunity : MxAbObject
    {
        // The object names of opportunity keys (see ReconstructMainKey)
        internal static string KeyName { get { return ar.coe(19326); } }
        /// <summary>
        /// Its value is the same text as its own identifier; unlike KeyName it is not read through
        /// an ar.coe lookup.
        /// </summary>
        internal const string SecondaryKeyName = "SecondaryKeyName";
        // Statuses from won (3) on are closed; below it an opportunity is still open.
        internal const int Status_NOTOPEN = (int)OppStatusType.OST_WON;
        // An open opportunity is saved as in progress (2); see CompareOpportunity.
        internal const int Status_OPEN = 2;
        // NotifyFlag values: 2 notifies the record's own MonitoringUsers list by e-mail.
        internal enum NotifyFlagEnum { EMAIL = 2 }
		/// <summary>
		/// Called only from Dispose(true), inside a try whose finally still runs
		/// base.Dispose(true), so any clean-up added here cannot stop the base disposal.
		/// </summary>
		private void ReleaseResources()
		{
		}
        
		/// <summary>
		/// Explicit constructor
        /// </summary>
		/// <param name="sParentKey">Parent key</param>
		/// <param name="sourceOpportunity"></param>
		/// <param name="populateFieldLabels"></param>
		internal Opportunity(string sParentKey, Opportunity sourceOpportunity, bool populateFieldLabels) : base(populateFieldLabels)
		{
			// The try wraps all setup so that a failure part-way through disposes the base object
			// before the exception leaves the constructor; every constructor below repeats the
			// same guard.
			try
			{
				// Initialize must run first: it calls Reset to create the field objects and reads
				// the parent key into ClientId and ContactNumber; the default-entry argument is
				// null, so no defaults are applied.
				Initialize(sParentKey, null, null);
				// Copies values, not field objects, from the source. ClientId, ContactNumber and
				// OpportunityId are not copied, so they keep what the parent key gave them and the
				// new object has no id of its own; a null source throws here and is caught below.
				IntialiseFromOtherOpportunity(sourceOpportunity);
			}
			catch
			{
				// Calls the base Dispose directly, so this class's Dispose override and its
				// ReleaseResources step are skipped on this path.
				base.Dispose(true);
				// A bare throw rethrows the same exception with its original stack trace once the
				// clean-up is done.
				throw;
			}
		}
        
		/// <summary>
		/// Explicit constructor
        /// </summary>
		/// <param name="sParentKey">Parent key</param>
		/// <param name="pDefaultOpportunityEntry">Default opportunity</param>
		/// <param name="pOpportunityAccess">Opportunity Access</param>
		internal Opportunity(string sParentKey, DefaultOpportunityEntry pDefaultOpportunityEntry, OpportunityAccess pOpportunityAccess, bool populateFieldLabels) : base(populateFieldLabels)
		{
			// Same guard as above; here the access object is passed on so Initialize can read the
			// default entry's monitoring users when its NotifyFlag is 2.
			try
			{
				// Defaults are applied only when pDefaultOpportunityEntry is not null; a null
				// access object just skips the monitoring-user lookup.
				Initialize(sParentKey, pDefaultOpportunityEntry, pOpportunityAccess);
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}
        
		/// <summary>
		/// Explicit constructor
        /// </summary>
		/// <param name="sParentKey">Parent key</param>
		/// <param name="pDefaultOpportunityEntry">Default opportunity</param>
		internal Opportunity(string sParentKey, DefaultOpportunityEntry pDefaultOpportunityEntry, bool populateFieldLabels) : base(populateFieldLabels)
		{
			try
			{
				// With no access object the default entry's values are still copied, but
				// MonitoringUsers stays empty even when the default's NotifyFlag is 2.
				Initialize(sParentKey, pDefaultOpportunityEntry, null);
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}
        
		/// <summary>
		/// Explicit constructor
        /// </summary>
		/// <param name="sParentKey">Parent key</param>
		internal Opportunity(string sParentKey, bool populateFieldLabels) : base(populateFieldLabels)
		{
			try
			{
				// Only the parent key is applied; every other field keeps the empty or zero value
				// Reset gave it, with NotifyFlag at 1.
				Initialize(sParentKey, null, null);
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}		
        
		/// <summary>
		/// Parameterless constructor
		/// </summary>
		internal Opportunity(bool populateFieldLabels) : base(populateFieldLabels)
		{
			try
			{
				// No parent key is read, so ClientId and ContactNumber stay empty; the base
				// constructor has received the label flag that Reset reads when it picks field
				// labels, and when false every label is an empty string.
				Reset();
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}
        
        /// <summary>
        /// Parameterless constructor
        /// </summary>
        public Opportunity()
        {
			try
			{
				// Public constructors call the base constructor without an argument, so the label
				// flag is whatever the base class sets by default.
				Reset();
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}  

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sParentKey">Parent key</param>
        /// <param name="sourceOpportunity"></param>
        public Opportunity(string sParentKey, Opportunity sourceOpportunity)
        {
			try
			{
				// Same order as the internal copy constructor: Reset and the parent key first,
				// then the source's values written over the cleared fields.
				Initialize(sParentKey, null, null);
				IntialiseFromOtherOpportunity(sourceOpportunity);
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sParentKey">Parent key</param>
        /// <param name="pDefaultOpportunityEntry">Default opportunity</param>
        /// <param name="pOpportunityAccess">Opportunity Access</param>
        public Opportunity(string sParentKey, DefaultOpportunityEntry pDefaultOpportunityEntry, OpportunityAccess pOpportunityAccess)
        {
			try
			{
				// Same setup as the internal overload with an access object, using the base
				// class's default label flag.
				Initialize(sParentKey, pDefaultOpportunityEntry, pOpportunityAccess);
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sParentKey">Parent key</param>
        /// <param name="pDefaultOpportunityEntry">Default opportunity</param>
        public Opportunity(string sParentKey, DefaultOpportunityEntry pDefaultOpportunityEntry)
        {
			try
			{
				// Default entry applied without monitoring users, as in the internal overload
				// without an access object.
				Initialize(sParentKey, pDefaultOpportunityEntry, null);
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sParentKey">Parent key</param>
        public Opportunity(string sParentKey)
        {
			try
			{
				// Parent key only; the remaining fields keep Reset's values.
				Initialize(sParentKey, null, null);
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// Reset all fields to their default values
		/// </summary>
		public void Reset()
		{
			// New containers are made on every call, so a reset object drops the changes recorded
			// before; they are replaced rather than cleared, so a caller still holding an old list
			// or builder keeps its contents.
			m_ChangedFieldIdList = new System.Collections.Generic.List<int>();
			m_NotesToBeLogged = new StringBuilder();
			m_NoteTextLogInsert = new StringBuilder();

			// Emptied here and again at the start of each CompareOpportunity, which appends to it
			// through ReplaceSpecialCharacters.
			m_sChangedFieldsNote = "";
			// Both contact keys start empty, so String.Compare in CompareOpportunity finds no
			// contact change until that method sets them.
			m_sPrevContactKey = string.Empty;
			m_sNewContactKey = string.Empty;
		
			/* 
			 * Populate the field list with all the fields
			 * Set data type to MxString and set maximum length to 60
			 */
			if (ClientId == null) { ClientId = new MxString(ar.coe(27965), populateFieldLabels ? ar.coe(15987) : "", 0, 60, false); ClientId.m_PhysicalName = ar.coe(15884); FieldList.Add(ClientId); } else ClientId.m_sValue = "";

			/*
			 * Populate the field list with all the fields
			 * Set data type to MxInteger and set minimum value to 0 and maximum value to 59999
			 */
			if (ContactNumber == null) { ContactNumber = new MxInteger(ar.coe(27872), populateFieldLabels ? ar.coe(15915) : "", 0, 59999, false); ContactNumber.m_PhysicalName = ar.coe(15817); FieldList.Add(ContactNumber); } else ContactNumber.m_iValue = 0;

            // Every field follows one pattern: on the first Reset the field object is built with
            // its name, a label that is empty when populateFieldLabels is false, a length or value
            // range and a flag, given a physical name when one applies and appended to FieldList;
            // on later Resets only its value is cleared. FieldList therefore never gets
            // duplicates, and the order of these lines sets the field order.
            if (OpportunityId == null) { OpportunityId = new MxString(ar.coe(15755), populateFieldLabels ? ar.coe(15853) : "", 0, 60, false); OpportunityId.m_PhysicalName = ar.coe(15769); FieldList.Add(OpportunityId); } else OpportunityId.m_sValue = "";

            if (Owner == null) { Owner = new MxString(ar.coe(25757), populateFieldLabels ? ar.coe(15797) : "", 0, 500, false); Owner.m_PhysicalName = ar.coe(15691); FieldList.Add(Owner); } else Owner.m_sValue = "";

            // Created without a physical name, like TeamName, StatusName, EstimatedCloseDate,
            // DisplayCloseDate and the other fields below that skip that step.
            if (StrategyName == null) { StrategyName = new MxString(ar.coe(15622), populateFieldLabels ? ar.coe(15721) : "", 0, 60, false); FieldList.Add(StrategyName); } else StrategyName.m_sValue = "";

            if (TeamName == null) { TeamName = new MxString(ar.coe(15660), populateFieldLabels ? ar.coe(15635) : "", 0, 60, false); FieldList.Add(TeamName); } else TeamName.m_sValue = "";

            if (Objective == null) { Objective = new MxString(ar.coe(15567), populateFieldLabels ? ar.coe(15669) : "", 0, 253, true); Objective.m_PhysicalName = ar.coe(15577); FieldList.Add(Objective); } else Objective.m_sValue = "";
			
            if (Comment == null) { Comment = new MxString(ar.coe(15504), populateFieldLabels ? ar.coe(15608) : "", 0, 507, true); Comment.m_PhysicalName = ar.coe(15512); FieldList.Add(Comment); } else Comment.m_sValue = "";

            if (Creator == null) { Creator = new MxString(ar.coe(25896), populateFieldLabels ? ar.coe(15541) : "", 0, 500, false); Creator.m_PhysicalName = ar.coe(15437); FieldList.Add(Creator); } else Creator.m_sValue = "";

            if (ModifiedBy == null) { ModifiedBy = new MxString(ar.coe(25826), populateFieldLabels ? ar.coe(15469) : "", 0, 500, true); ModifiedBy.m_PhysicalName = ar.coe(15368); FieldList.Add(ModifiedBy); } else ModifiedBy.m_sValue = "";

            if (CompletionComment == null) { CompletionComment = new MxString(ar.coe(13261), populateFieldLabels ? ar.coe(15403) : "", 0, 507, true); CompletionComment.m_PhysicalName = ar.coe(13279); FieldList.Add(CompletionComment); } else CompletionComment.m_sValue = "";

            // Status accepts 0 to 8; GetStatusName has names for codes 0 to 6 and returns an empty
            // string for any other code.
            if (Status == null) { Status = new MxInteger(ar.coe(5266), populateFieldLabels ? ar.coe(13191) : "", 0, 8, true); Status.m_PhysicalName = ar.coe(13214); FieldList.Add(Status); } else Status.m_iValue = 0;

            if (StatusName == null) { StatusName = new MxString(ar.coe(8564), populateFieldLabels ? ar.coe(13242) : "", 0, 500, false); FieldList.Add(StatusName); } else StatusName.m_sValue = "";

            // Reason takes the whole int range; CompareOpportunity looks a reason name up only
            // when the id is above 0.
            if (Reason == null) { Reason = new MxInteger(ar.coe(11862), populateFieldLabels ? ar.coe(13141) : "", int.MinValue, int.MaxValue, true); Reason.m_PhysicalName = ar.coe(13164); FieldList.Add(Reason); } else Reason.m_iValue = 0;

            // The money fields share the range 0 to 9.999999999e+9, and each MxDouble here passes
            // 2 as its fifth argument.
            if (Cost == null) { Cost = new MxDouble(ar.coe(13088), populateFieldLabels ? ar.coe(13067) : "", 0, 9.999999999e+9, 2, true); Cost.m_PhysicalName = ar.coe(13093); FieldList.Add(Cost); } else Cost.m_dValue = 0;

            if (ActualRevenue == null) { ActualRevenue = new MxDouble(ar.coe(13021), populateFieldLabels ? ar.coe(13119) : "", 0, 9.999999999e+9, 2, true); ActualRevenue.m_PhysicalName = ar.coe(13035); FieldList.Add(ActualRevenue); } else ActualRevenue.m_dValue = 0;

            if (ForecastRevenue == null) { ForecastRevenue = new MxDouble(ar.coe(12975), populateFieldLabels ? ar.coe(12943) : "", 0, 9.999999999e+9, 2, true); ForecastRevenue.m_PhysicalName = ar.coe(12991); FieldList.Add(ForecastRevenue); } else ForecastRevenue.m_dValue = 0;

            // A whole number from 0 to 100, tied further down to an option list whose exclusive
            // flag is false.
            if (ProbabilityClosing == null) { ProbabilityClosing = new MxInteger(ar.coe(12808), populateFieldLabels ? ar.coe(12901) : "", 0, 100, true); ProbabilityClosing.m_PhysicalName = ar.coe(12827); FieldList.Add(ProbabilityClosing); } else ProbabilityClosing.m_iValue = 0;

            // Dates are cleared by assigning an empty string to ValueNoCheck rather than through
            // the checked setter; the two bool arguments differ between date fields, for example
            // EstimatedCloseDate passes false as the second.
            if (StartDate == null) { StartDate = new MxDateTime(ar.coe(2730), populateFieldLabels ? ar.coe(12740) : "", true, true); StartDate.m_PhysicalName = ar.coe(12766); FieldList.Add(StartDate); } else StartDate.ValueNoCheck = "";

            if (CloseDate == null) { CloseDate = new MxDateTime(ar.coe(12696), populateFieldLabels ? ar.coe(12798) : "", true, true); CloseDate.m_PhysicalName = ar.coe(12706); FieldList.Add(CloseDate); } else CloseDate.ValueNoCheck = "";

            // EstimatedCloseDate and DisplayCloseDate have no physical name; GetOpportunity fills
            // both from the stored record's close and modify dates.
            if (EstimatedCloseDate == null) { EstimatedCloseDate = new MxDateTime(ar.coe(12645), populateFieldLabels ? ar.coe(12610) : "", true, false); FieldList.Add(EstimatedCloseDate); } else EstimatedCloseDate.ValueNoCheck = "";

            if (DisplayCloseDate == null) { DisplayCloseDate = new MxDateTime(ar.coe(12569), populateFieldLabels ? ar.coe(12664) : "", true, false); FieldList.Add(DisplayCloseDate); } else DisplayCloseDate.ValueNoCheck = "";

            if (CreationDate == null) { CreationDate = new MxDateTime(ar.coe(25930), populateFieldLabels ? ar.coe(12586) : "", true, true); CreationDate.m_PhysicalName = ar.coe(12487); FieldList.Add(CreationDate); } else CreationDate.ValueNoCheck = "";

            if (LastModifyDate == null) { LastModifyDate = new MxDateTime(ar.coe(26080), populateFieldLabels ? ar.coe(12425) : "", true, true); LastModifyDate.m_PhysicalName = ar.coe(12456); FieldList.Add(LastModifyDate); } else LastModifyDate.ValueNoCheck = "";

            if (Rating == null) { Rating = new MxString(ar.coe(12294), populateFieldLabels ? ar.coe(12399) : "", 0, 60, false); Rating.m_PhysicalName = ar.coe(12827); FieldList.Add(Rating); } else Rating.m_sValue = "";

            if (TeamLeader == null) { TeamLeader = new MxString(ar.coe(12328), populateFieldLabels ? ar.coe(12301) : "", 0, 500, true); FieldList.Add(TeamLeader); } else TeamLeader.m_sValue = "";

            if (Strategy == null) { Strategy = new MxString(ar.coe(14284), populateFieldLabels ? ar.coe(12339) : "", 0, 500, true); FieldList.Add(Strategy); } else Strategy.m_sValue = "";

            if (Team == null) { Team = new MxString(ar.coe(14314), populateFieldLabels ? ar.coe(14293) : "", 0, 500, true); Team.m_PhysicalName = ar.coe(14319); FieldList.Add(Team); } else Team.m_sValue = "";

            if (ReasonName == null) { ReasonName = new MxString(ar.coe(11618), populateFieldLabels ? ar.coe(14220) : "", 0, 60, true); FieldList.Add(ReasonName); } else ReasonName.m_sValue = "";

            // ContactKey holds a full MxKey string, not a number; CheckAccess and GetOpportunity
            // write it, and CompareOpportunity splits it back into client id and contact number.
            if (ContactKey == null) { ContactKey = new MxString(ar.coe(11178), populateFieldLabels ? ar.coe(14247) : "", 0, 500, true); FieldList.Add(ContactKey); } else ContactKey.m_sValue = "";

            if (NextAction == null) { NextAction = new MxString(ar.coe(14173), populateFieldLabels ? ar.coe(14146) : "", 0, 79, true); NextAction.m_PhysicalName = ar.coe(14184); FieldList.Add(NextAction); } else NextAction.m_sValue = "";

            if (EstimatedNextAction == null) { EstimatedNextAction = new MxString(ar.coe(14088), populateFieldLabels ? ar.coe(14146) : "", 0, 79, false); EstimatedNextAction.m_PhysicalName = ar.coe(14108); FieldList.Add(EstimatedNextAction); } else EstimatedNextAction.m_sValue = "";

            // LostTo holds a composite key of a competitor's client id and contact number, built
            // by GetOpportunity and split again by CompareOpportunity.
            if (LostTo == null) { LostTo = new MxString(ar.coe(14045), populateFieldLabels ? ar.coe(14022) : "", 0, 500, true); LostTo.m_PhysicalName = ar.coe(14052); FieldList.Add(LostTo); } else LostTo.m_sValue = "";

            if (RevenueCurrencyKey == null) { RevenueCurrencyKey = new MxString(ar.coe(13992), populateFieldLabels ? ar.coe(13960) : "", 0, 500, true); RevenueCurrencyKey.m_PhysicalName = ar.coe(14011); FieldList.Add(RevenueCurrencyKey); } else RevenueCurrencyKey.m_sValue = "";

            if (CorporateActualRevenue == null) { CorporateActualRevenue = new MxDouble(ar.coe(13924), populateFieldLabels ? ar.coe(13119) : "", 0, 9.999999999e+9, 2, false); FieldList.Add(CorporateActualRevenue); } else CorporateActualRevenue.m_dValue = 0;

            if (CorporateForecastRevenue == null) { CorporateForecastRevenue = new MxDouble(ar.coe(13947), populateFieldLabels ? ar.coe(12943) : "", 0, 9.999999999e+9, 2, false); FieldList.Add(CorporateForecastRevenue); } else CorporateForecastRevenue.m_dValue = 0;

            // NotifyFlag is limited to 0, 1 or 2; CompareOpportunity builds the notified-user
            // lists from different sources for 1 and for 2.
            if (NotifyFlag == null) { NotifyFlag = new MxInteger(ar.coe(10953), populateFieldLabels ? ar.coe(11059) : "", 0, 2, true); NotifyFlag.m_PhysicalName = ar.coe(13844); FieldList.Add(NotifyFlag); } else NotifyFlag.m_iValue = 0;

            if (ParentName == null) { ParentName = new MxString(ar.coe(11438), populateFieldLabels ? ar.coe(13877) : "", 0, 500, false); ParentName.m_PhysicalName = ar.coe(13776); FieldList.Add(ParentName); } else ParentName.m_sValue = "";

            if (ContactName == null) { ContactName = new MxString(ar.coe(8975), populateFieldLabels ? ar.coe(13487) : "", 0, 500, false); ContactName.m_PhysicalName = ar.coe(8987); FieldList.Add(ContactName); } else ContactName.m_sValue = "";

            // Category and Product hold option ids from 0 to 1000000, each tied to an exclusive
            // option list below.
            if (Category == null) { Category = new MxInteger(ar.coe(5576), populateFieldLabels ? ar.coe(13387) : "", 0, 1000000, true); FieldList.Add(Category); } else Category.m_iValue = 0;

            if (Product == null) { Product = new MxInteger(ar.coe(11771), populateFieldLabels ? ar.coe(13412) : "", 0, 1000000, true); FieldList.Add(Product); } else Product.m_iValue = 0;

            if (ProductName == null) { ProductName = new MxString(ar.coe(11460), populateFieldLabels ? ar.coe(13436) : "", 0, 500, false); FieldList.Add(ProductName); } else ProductName.m_sValue = "";

            if (CategoryName == null) { CategoryName = new MxString(ar.coe(11496), populateFieldLabels ? ar.coe(13336) : "", 0, 500, false); FieldList.Add(CategoryName); } else CategoryName.m_sValue = "";

            // CompetitorAssigned and PartnerAssigned are one character long; the mandatory-field
            // mask refers to them as entries 9 and 10.
            if (CompetitorAssigned == null) { CompetitorAssigned = new MxString(ar.coe(52177), populateFieldLabels ? ar.coe(13365) : "", 0, 1, false); FieldList.Add(CompetitorAssigned); } else CompetitorAssigned.m_sValue = "";

            if (PartnerAssigned == null) { PartnerAssigned = new MxString(ar.coe(52221), populateFieldLabels ? ar.coe(52196) : "", 0, 1, false); FieldList.Add(PartnerAssigned); } else PartnerAssigned.m_sValue = "";

            if (CampaignAssigned == null) { CampaignAssigned = new MxString(ar.coe(52142), populateFieldLabels ? ar.coe(52109) : "", 0, 500, true); CampaignAssigned.m_PhysicalName = ar.coe(52159); FieldList.Add(CampaignAssigned); } else CampaignAssigned.m_sValue = "";

            if (CampaignName == null) { CampaignName = new MxString(ar.coe(51969), populateFieldLabels ? ar.coe(52068) : "", 0, 500, true); CampaignName.m_PhysicalName = ar.coe(52159); FieldList.Add(CampaignName); } else CampaignName.m_sValue = "";

            if (SalesProcessKey == null) { SalesProcessKey = new MxString(ar.coe(52014), populateFieldLabels ? ar.coe(51982) : "", 0, 500, false); FieldList.Add(SalesProcessKey); } else SalesProcessKey.m_sValue = "";

            if (SalesProcessName == null) { SalesProcessName = new MxString(ar.coe(51935), populateFieldLabels ? ar.coe(52030) : "", 0, 500, true); FieldList.Add(SalesProcessName); } else SalesProcessName.m_sValue = "";
          
            // OpportunityAge is an MxIntegerAge that can also be given a StartDate, as
            // GetOpportunity does for open records; its range allows negative values.
            if (OpportunityAge == null) { OpportunityAge = new MxIntegerAge(ar.coe(51855), populateFieldLabels ? ar.coe(51952) : "", -999999999, 999999999, true); FieldList.Add(OpportunityAge); } else OpportunityAge.m_iValue = 0;
		
			/*
			 * Mandatory fields
			 */
			ClientId.m_bMandatory = true;
            // Option-list fields get their list id here; the exclusive flag is set true for
            // RevenueCurrencyKey, Reason, Status, Category and Product and false for Objective,
            // ProbabilityClosing, NextAction, Strategy, SalesProcessName and Rating.
            int intempvalue = Convert.ToInt32(OptionListID.OPTIONLIST_CURRENCY);
            RevenueCurrencyKey.m_iOptionListId = intempvalue;
            RevenueCurrencyKey.m_bOptionListExclusive = true;
            intempvalue = Convert.ToInt32(OptionListID.OPTIONLIST_OPPOBJECTIVE);
            Objective.m_iOptionListId = intempvalue;
            Objective.m_bOptionListExclusive = false;
            intempvalue = Convert.ToInt32(OptionListID.OPTIONLIST_OPPREASON);
            Reason.m_iOptionListId = intempvalue;
            Reason.m_bOptionListExclusive = true;
            intempvalue = Convert.ToInt32(OptionListID.OPTIONLIST_OPPSTATUS);
            Status.m_iOptionListId = intempvalue;
            Status.m_bOptionListExclusive = true;
            intempvalue = Convert.ToInt32(OptionListID.OPTIONLIST_OPP_RATING);
            ProbabilityClosing.m_iOptionListId = intempvalue;
            ProbabilityClosing.m_bOptionListExclusive = false;
            intempvalue = Convert.ToInt32(OptionListID.OPTIONLIST_OPP_NEXTACTION);
            NextAction.m_iOptionListId = intempvalue;
            NextAction.m_bOptionListExclusive = false;
            intempvalue = Convert.ToInt32(OptionListID.OPTIONLIST_OPP_STRATEGY);
            Strategy.m_iOptionListId = intempvalue;
            Strategy.m_bOptionListExclusive = false;
            intempvalue = Convert.ToInt32(OptionListID.OPTIONLIST_OPP_PROCESS);
            SalesProcessName.m_iOptionListId = intempvalue;
            SalesProcessName.m_bOptionListExclusive = false;
            intempvalue = Convert.ToInt32(OptionListID.OPTIONLIST_OPP_STAGE);
            Rating.m_iOptionListId = intempvalue;
            Rating.m_bOptionListExclusive = false;

            intempvalue = Convert.ToInt32(OptionListID.OPTIONLIST_CS_CATEGORY);
            Category.m_iOptionListId = intempvalue;
            intempvalue = Convert.ToInt32(OptionListID.OPTIONLIST_CS_PRODUCT);
            Product.m_iOptionListId = intempvalue;

            // Category and Product get their exclusive flag after both list ids are set.
            Category.m_bOptionListExclusive = true;
            Product.m_bOptionListExclusive = true;

            intempvalue = Convert.ToInt32(OptionListID.OPTIONLIST_CS_ASSIGNEDTO);
            // ModifiedBy, TeamLeader, Creator, TeamName and Team receive a list id only; their
            // exclusive flag is left as the field constructor set it.
            ModifiedBy.m_iOptionListId = intempvalue;

			// For account managers
            intempvalue = Convert.ToInt32(OptionListID.OPTIONLIST_AB_ACCOUNTMANAGER);
            TeamLeader.m_iOptionListId = intempvalue;

			// Creator
            intempvalue = Convert.ToInt32(OptionListID.OPTIONLIST_CREATOR);
            Creator.m_iOptionListId = intempvalue;

            // TeamName and Team use the same option list; TeamName holds the stored team name and
            // Team holds the team key.
            intempvalue = Convert.ToInt32(OptionListID.OPTIONLIST_OPPTEAMNAME);
            TeamName.m_iOptionListId = intempvalue;
            intempvalue = Convert.ToInt32(OptionListID.OPTIONLIST_OPPTEAMNAME);
            Team.m_iOptionListId = intempvalue;

            //Control emailing of notification

            bSuppressEmail = false;

            // Turned off on every reset, so a caller that wants unified note logging must set it
            // again after Reset.
            UnifiedNoteLogging = false;
			//Notify flag has default value of 1 'copy', it may be overwritten 
			//by the setting of a opportunity default library.
			NotifyFlag.m_iValue = 1;
			// Dropped so GetFieldId rebuilds the name-to-id map on next use instead of keeping one
			// from before the reset.
			m_FieldNameToIdMap = null;
			// A new list, so monitoring user keys from a default entry or an earlier record are
			// gone until Initialize or a caller fills it again.
			MonitoringUsers = new System.Collections.ArrayList();
			// Rebuilds m_key from OpportunityId, which is empty at this point, so the key names an
			// opportunity with no id.
			ReconstructMainKey();
        }

		/// <summary>
		/// Sets up a new opportunity under a parent in a fixed order: Reset, then CheckAccess reads
		/// the parent key, then the default entry fills the rest; this order lets a contact named
		/// in the parent key win over the default entry's contact.
		/// </summary>
		private void Initialize(string sParentKey, DefaultOpportunityEntry defaultOpportunityEntry, OpportunityAccess opportunityAccess)
        {
			Reset();
			// May throw MxKeyTypeException for a key of an unsupported type; the calling
			// constructor then disposes the base object and rethrows.
			CheckAccess(sParentKey);

			/*
		    * Initialise fields from default opportunity
		    */
			if(defaultOpportunityEntry != null)
			{
				// ContactKey is non-empty here only when CheckAccess received a contact key, so
				// the default's contact is used only when the parent key did not name one.
				if(ContactKey.m_sValue.Length == 0)
				{	
					ContactKey.m_sValue = defaultOpportunityEntry.ContactKey.m_sValue;
					ContactName.m_sValue = defaultOpportunityEntry.ContactName.m_sValue;
				}
			
				// The default's values overwrite the cleared fields one by one; fields not listed
				// here, such as Strategy, the dates and the corporate revenues, keep Reset's empty
				// values.
				Owner.m_sValue = defaultOpportunityEntry.Owner.m_sValue;
				StrategyName.m_sValue = defaultOpportunityEntry.StrategyName.m_sValue;
				TeamName.m_sValue = defaultOpportunityEntry.TeamName.m_sValue;
				Objective.m_sValue = defaultOpportunityEntry.Objective.m_sValue;
				Comment.m_sValue = defaultOpportunityEntry.Comment.m_sValue;
				CompletionComment.m_sValue = defaultOpportunityEntry.CompletionComment.m_sValue;
				Status.m_iValue = defaultOpportunityEntry.Status.m_iValue;
				Reason.m_iValue = defaultOpportunityEntry.Reason.m_iValue;
				Cost.m_dValue = defaultOpportunityEntry.Cost.m_dValue;
				ActualRevenue.m_dValue = defaultOpportunityEntry.ActualRevenue.m_dValue;
				ForecastRevenue.m_dValue = defaultOpportunityEntry.ForecastRevenue.m_dValue;
				ProbabilityClosing.m_iValue = defaultOpportunityEntry.ProbabilityClosing.m_iValue;
				Rating.m_sValue = defaultOpportunityEntry.Rating.m_sValue;
				TeamLeader.m_sValue = defaultOpportunityEntry.TeamLeader.m_sValue;
				StatusName.m_sValue = defaultOpportunityEntry.StatusName.m_sValue;
				ReasonName.m_sValue = defaultOpportunityEntry.ReasonName.m_sValue;
				NextAction.m_sValue = defaultOpportunityEntry.NextAction.m_sValue;
				LostTo.m_sValue = defaultOpportunityEntry.LostTo.m_sValue;
				Team.m_sValue = defaultOpportunityEntry.Team.m_sValue;
				RevenueCurrencyKey.m_sValue = defaultOpportunityEntry.RevenueCurrencyKey.m_sValue;
				// Replaces the 1 set by Reset and decides whether the monitoring users below are
				// read.
				NotifyFlag.m_iValue = defaultOpportunityEntry.NotifyFlag.m_iValue;

				SalesProcessKey.m_sValue = defaultOpportunityEntry.SalesProcessKey.m_sValue;
				SalesProcessName.m_sValue = defaultOpportunityEntry.SalesProcessName.m_sValue;
				
				// Stage id and number are plain members, not MxFields, so they are copied directly
				// and are not part of FieldList.
				CurrentStageId = defaultOpportunityEntry.CurrentStageId;
				CurrentStageNumber = defaultOpportunityEntry.CurrentStageNumber;

				CampaignAssigned.m_sValue = defaultOpportunityEntry.CampaignAssigned.m_sValue;
				CampaignName.m_sValue = defaultOpportunityEntry.CampaignName.m_sValue;
				
				// Only flag 2 together with an access object reads the default entry's monitoring
				// users; for flag 0 or 1 MonitoringUsers stays empty.
				if(NotifyFlag.m_iValue == 2 && opportunityAccess != null)
				{
					// The UserAccess is built from the same host and login string the access
					// object holds.
					UserAccess userAccess = new UserAccess(opportunityAccess.m_pMaHost, opportunityAccess.m_sLoginString);
					UserList userList = userAccess.ReadOppMonitoringUserList(defaultOpportunityEntry);
					MonitoringUsers.Clear();
					foreach(User user in userList)
					{
						// Only each user's key string is kept; CompareOpportunity later compares
						// these strings with User.Key values and resolves them with GetUser.
						string s = user.Key;
						MonitoringUsers.Add(s);
					}
				}

				// Inside the null check, so mandatory flags come from the default entry only when
				// one was given.
				SetMandatoryFields(defaultOpportunityEntry);
			}
			// Left editable because a new record still needs its id; GetOpportunity makes it
			// read-only when a stored record is loaded.
			OpportunityId.m_bModifiable = true;
        }

		/// <summary>
		/// Reads a parent key into the client fields: address book, individual and client keys give
		/// ClientId and a contact number, while a contact key gives ClientId, contact number 0 and
		/// the whole key as ContactKey. An empty key changes nothing, and any other object type
		/// throws MxKeyTypeException.
		/// </summary>
		private void CheckAccess(String sKey)
        {
            if (!MxKey.IsEmpty(sKey))
            {
                MxKey key = new MxKey(sKey);

                if (key.IsForObject(ar.coe(19318)) || key.IsForObject(ar.coe(17532)) || key.IsForObject(ar.coe(17420)))   //address book, individual or client
                {
                    string client = key.Value1;
                    ClientId.m_sValue = client; ClientId.m_bModifiable = true;
                    // Value2 must be numeric; otherwise Convert.ToInt32 throws FormatException,
                    // which leaves the constructor after the base object is disposed.
                    int number = Convert.ToInt32(key.Value2);
                    ContactNumber.m_iValue = number; ContactNumber.m_bModifiable = true;
                }
                else if (key.IsForObject(ar.coe(17412)))    //contact
                {
                    string client = key.Value1; ClientId.m_sValue = client; ClientId.m_bModifiable = true;
                    // The contact number is set to 0 and the contact itself is kept only as
                    // ContactKey.
                    ContactNumber.m_iValue = 0; ContactNumber.m_bModifiable = true;

                    ContactKey.m_sValue = sKey;
                }
                else
                    throw new MxKeyTypeException(sKey);
            }

			/*
			 * We need to make sure that ClientId and ContactNumber are not read-only
			 * so we can construct a key when we need it.
			 */
            if (MxKey.IsEmpty(m_key.ToString()))
            {
				// Makes the client fields editable when the object's own key is empty, so later
				// writers that check the flag, such as the ParentKey setter, can still set them.
				ClientId.m_bModifiable = true;
				ContactNumber.m_bModifiable = true;
			}
        }

		/// <summary>
		/// Copies the source's values into this object's existing fields; the source must not be
		/// null. Dates go through ValueNoCheck, so they are taken without the checked setter, and
		/// ClientId, ContactNumber, OpportunityId, MonitoringUsers and the stage members are not
		/// copied.
		/// </summary>
		private void IntialiseFromOtherOpportunity(Opportunity sourceOpportunity)
		{
			Owner.m_sValue = sourceOpportunity.Owner.m_sValue;
			StrategyName.m_sValue = sourceOpportunity.StrategyName.m_sValue;
			TeamName.m_sValue = sourceOpportunity.TeamName.m_sValue;
			Objective.m_sValue = sourceOpportunity.Objective.m_sValue;
			Comment.m_sValue = sourceOpportunity.Comment.m_sValue;
			CompletionComment.m_sValue = sourceOpportunity.CompletionComment.m_sValue;
			Status.m_iValue = sourceOpportunity.Status.m_iValue;
			Reason.m_iValue = sourceOpportunity.Reason.m_iValue;
			Cost.m_dValue = sourceOpportunity.Cost.m_dValue;
			ActualRevenue.m_dValue = sourceOpportunity.ActualRevenue.m_dValue;
			ForecastRevenue.m_dValue = sourceOpportunity.ForecastRevenue.m_dValue;
			ProbabilityClosing.m_iValue = sourceOpportunity.ProbabilityClosing.m_iValue;
			Rating.m_sValue = sourceOpportunity.Rating.m_sValue;
			TeamLeader.m_sValue = sourceOpportunity.TeamLeader.m_sValue;
			Strategy.m_sValue = sourceOpportunity.Strategy.m_sValue;
			StatusName.m_sValue = sourceOpportunity.StatusName.m_sValue;
			ReasonName.m_sValue = sourceOpportunity.ReasonName.m_sValue;
			NextAction.m_sValue = sourceOpportunity.NextAction.m_sValue;
			LostTo.m_sValue = sourceOpportunity.LostTo.m_sValue;
			Team.m_sValue = sourceOpportunity.Team.m_sValue;			
			RevenueCurrencyKey.m_sValue = sourceOpportunity.RevenueCurrencyKey.m_sValue;
			ParentName.m_sValue = sourceOpportunity.ParentName.m_sValue;
			Creator.m_sValue = sourceOpportunity.Creator.m_sValue;
			ModifiedBy.m_sValue = sourceOpportunity.ModifiedBy.m_sValue;
			StartDate.ValueNoCheck = sourceOpportunity.StartDate.Value;
			CloseDate.ValueNoCheck = sourceOpportunity.CloseDate.Value;
			EstimatedCloseDate.ValueNoCheck = sourceOpportunity.EstimatedCloseDate.Value;
			DisplayCloseDate.ValueNoCheck = sourceOpportunity.DisplayCloseDate.Value;
			CreationDate.ValueNoCheck = sourceOpportunity.CreationDate.Value;
			LastModifyDate.ValueNoCheck = sourceOpportunity.LastModifyDate.Value;
			EstimatedNextAction.m_sValue = sourceOpportunity.EstimatedNextAction.m_sValue;
			ContactKey.m_sValue = sourceOpportunity.ContactKey.m_sValue;
			ContactName.m_sValue = sourceOpportunity.ContactName.m_sValue;
			CorporateActualRevenue.m_dValue = sourceOpportunity.CorporateActualRevenue.m_dValue;
			CorporateForecastRevenue.m_dValue = sourceOpportunity.CorporateForecastRevenue.m_dValue;
			Category.m_iValue = sourceOpportunity.Category.m_iValue;
			Product.m_iValue = sourceOpportunity.Product.m_iValue;
			ProductName.m_sValue = sourceOpportunity.ProductName.m_sValue;
			CategoryName.m_sValue = sourceOpportunity.CategoryName.m_sValue;
			NotifyFlag.m_iValue = sourceOpportunity.NotifyFlag.m_iValue;
			CampaignAssigned.m_sValue = sourceOpportunity.CampaignAssigned.m_sValue;
			CampaignName.m_sValue = sourceOpportunity.CampaignName.m_sValue;
			SalesProcessKey.m_sValue = sourceOpportunity.SalesProcessKey.m_sValue;
			SalesProcessName.m_sValue = sourceOpportunity.SalesProcessName.m_sValue;
			OpportunityAge.m_iValue = sourceOpportunity.OpportunityAge.m_iValue;
		}

		/// <summary>
		/// Append a field change to the changed fields note, replacing empty values
		/// and special labels with their display text, and remember the changed field
		/// </summary>		
		private void ReplaceSpecialCharacters(ResourceManager resourceManager, String sFieldName, 
			String FieldLabel, String sOldValue, String sNewValue)
		{
			// A null field name, as UpdateBuffer passes for its extra Rating entry, falls back to
			// the label, so the field id lookup below is then done by label.
			if (sFieldName == null)
				sFieldName = FieldLabel;

			// A second resource set, created on each call from this type's assembly, supplies one
			// of the labels compared below.
			ResourceManager fieldResourceManager = new ResourceManager(ar.coe(23052), GetType().Assembly);

			// Empty old or new values are replaced with a resource text so neither side of a note
			// entry is blank.
			if (sOldValue.Length <= 0)
				sOldValue = GetStringValue(resourceManager, ar.coe(51870));

			if (sNewValue.Length <= 0)
				sNewValue = GetStringValue(resourceManager, ar.coe(51870));

			// Two labels are swapped for other texts before formatting; the comparison is an exact
			// string match, so it only hits when the label came from the same resources and
			// culture.
			if (FieldLabel == GetStringValue(resourceManager, ar.coe(51884)))
				FieldLabel = GetStringValue(resourceManager, ar.coe(51810));
			else if (FieldLabel == fieldResourceManager.GetString(ar.coe(12798)))
				FieldLabel = fieldResourceManager.GetString(ar.coe(51740));

			// The format string's token from resource 8474 is first replaced with the separator,
			// then string.Format receives label, old value and new value in that order; the
			// separator is also appended after each entry so entries stay apart as the note grows.
			string separator = ar.coe(31526);
			m_sChangedFieldsNote = string.Concat(m_sChangedFieldsNote,
				string.Format(GetStringValue(resourceManager, ar.coe(51772)).Replace(ar.coe(8474), separator), FieldLabel, sOldValue, sNewValue),
				separator);

			// ForecastRevenue's field name (resource 12975) is mapped to ActualRevenue's (resource
			// 13021) before the lookup, so a forecast change is recorded under ActualRevenue's
			// field id.
			if (sFieldName == ar.coe(12975))
				sFieldName = ar.coe(13021);

			// GetFieldId returns -1 for unknown names; such changes still reach the note text but
			// add no id.
			int fieldId = GetFieldId(sFieldName);
			if (fieldId != -1)
				m_ChangedFieldIdList.Add(fieldId);
		}

		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// On explicit disposal ReleaseResources runs first and the finally makes the base
			// disposal happen even if it throws; during finalization only the base runs.
			if (disposing)
			{
				try
				{
					ReleaseResources();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}

		#region Internal Data Members

		/// <summary>
		/// Holds the entries for all changes found by the last CompareOpportunity, one formatted
		/// entry per change, each followed by a separator.
		/// </summary>
		internal System.String m_sChangedFieldsNote;

        /// <summary>
        /// Set by CompareOpportunity to the current ContactKey when the stored contact differs;
        /// compared with m_sPrevContactKey to detect a contact change.
        /// </summary>
        internal string m_sNewContactKey;

		/// <summary>
		/// The contact key rebuilt from the stored record's client id and contact number when they
		/// differ from ContactKey; empty otherwise.
		/// </summary>
		internal string m_sPrevContactKey;
        
		/// <summary>
		/// The private fields store the text to be logged in a 
		/// contact activity note and the data which tells it what 
		/// fields and text to log from the templates
		/// </summary> 
		internal StringBuilder m_NotesToBeLogged; 
		internal StringBuilder m_NoteTextLogInsert;

		/// <summary>
		/// Merge the transform types
		/// </summary>

		private static int MergeTransformTypeNone = 0;

		/// <summary>
		/// Transform codes passed to CSCase.GetMacroValue; GetMergeFieldValue uses 1 for Creator
		/// and ModifiedBy, 2 for dates and 3 for the current time, and 0 elsewhere.
		/// </summary>
		private static int MergeTransformTypeFriendlyUserName = 1;

		private static int MergeTransformTypeDateOnly = 2;

		private static int MergeTransformTypeTimeOnly = 3;

		/// <summary>
		/// List to store field labels to be saved in the optional ChangedFieldsNote 
		/// field
		/// </summary>
		internal System.Collections.Generic.List<int> m_ChangedFieldIdList;

		/// <summary>
		/// Cache of field name to field ID
		/// </summary>
		internal Dictionary<string, int> m_FieldNameToIdMap;

		/// <summary>
		/// Filled from the stored record's Owner_Id by GetOpportunity; CompareOpportunity writes
		/// Owner_Id back from the TeamLeader key, not from this field.
		/// </summary>
		internal MxString Owner;

		/// <summary>
		/// Stage id and number come from the default entry or the stored searcher record; the
		/// IOpportunity overload of GetOpportunity sets them to empty and 0.
		/// </summary>
		internal string CurrentStageId;

		internal int CurrentStageNumber;

		/// <summary>
		/// Set to the current UTC time when the stored value is empty or cannot be parsed.
		/// </summary>
		internal DateTime CurrentStageChangeDate;

		/// <summary>
        /// Set to true to force notification email and workflow event prevention
        /// </summary>
		internal bool bSuppressEmail;

		/// <summary>
		/// Cache the mandatory fields to save performance hit from separating for every new/save
		/// </summary>
        internal static Dictionary<string, MandatoryFieldMask> m_MandatoryFieldsMaskDict = new System.Collections.Generic.Dictionary<string, MandatoryFieldMask>();

		/// <summary>
		/// Polymorphic function to convert from IOpportunity to Opportunity
		/// </summary>
        internal bool GetOpportunity(BridaTix.IOppSearcher refData, bool bModifiable)
        {
            // Runs first so the mandatory flags match the mask cached for m_AddrBookKey; with no
            // address book key nothing changes.
            CheckMandatoryFields();

            string sContactKey = "";
            // Each related id becomes an MxKey string only when its client id is non-empty,
            // otherwise the field gets an empty string. Example: client id C1 and contact number 7
            // give a key whose value is C1, the resource 17518 separator and 7.
            if (0 < refData.Cont_Client_Id.Length)
            {
                using (MxKey key = new MxKey())
                {
                    key.ObjectName = ar.coe(19318); key.Value = refData.Cont_Client_Id + ar.coe(17518) + System.Convert.ToString(refData.Cont_Cont_No);
                    sContactKey = key.ToString();
                }
            }

            string sCompetitorId = "";
            if (0 < refData.Comp_Client_Id.Length)
            {
                using (MxKey key = new MxKey())
                {
                    key.ObjectName = ar.coe(19318); key.Value = refData.Comp_Client_Id + ar.coe(17518) + System.Convert.ToString(refData.Comp_Cont_No);
                    sCompetitorId = key.ToString();
                }
            }

            // The currency id becomes an MxKey under resource 7869's object name; an empty id
            // gives an empty RevenueCurrencyKey, which CompareOpportunity treats as the corporate
            // currency.
            string revenueCurrencyKey = "";
            if (0 < refData.Revenue_Currency_Id.Length)
            {
                using (MxKey key = new MxKey())
                {
                    key.ObjectName = ar.coe(7869); key.Value = refData.Revenue_Currency_Id.ToString(); revenueCurrencyKey = key.ToString();
                }
            }
            RevenueCurrencyKey.m_sValue = revenueCurrencyKey;

            ClientId.m_sValue = refData.Client_Id;
            ContactNumber.m_iValue = refData.Contact_Number;
            OpportunityId.m_sValue = refData.Opp_Id;
            // Loaded records get a read-only id, while Initialize leaves it editable for new ones.
            OpportunityId.m_bModifiable = false;
            ParentName.m_sValue = refData.AccName;
            Owner.m_sValue = refData.Owner_Id;
            StrategyName.m_sValue = refData.Strategy_Name;
            TeamName.m_sValue = refData.Team_Name;
            Objective.m_sValue = refData.Objective;
            Comment.m_sValue = refData.Comment;
            // Creator and ModifiedBy hold friendly names from User.ReplaceUserIdWithFriendlyName
            // rather than raw user ids.
            Creator.m_sValue = User.ReplaceUserIdWithFriendlyName(refData.Creator_Id);
            ModifiedBy.m_sValue = User.ReplaceUserIdWithFriendlyName(refData.Updated_By_Id);
            CompletionComment.m_sValue = refData.Completion_Comment;
            Status.m_iValue = refData.Status;
            Reason.m_iValue = refData.Reason_Id;
            Cost.m_dValue = refData.Cost;
            ActualRevenue.m_dValue = refData.Actual_Revenue;
            ForecastRevenue.m_dValue = refData.Forecast_Revenue;
            ProbabilityClosing.m_iValue = refData.Probability_Closing;
            StartDate.ValueNoCheck = refData.Start_Date;
            // EstimatedCloseDate takes the stored Close_Date and CloseDate takes Last_Modify_Date;
            // CompareOpportunity writes CloseDate back into both of those stored dates.
            EstimatedCloseDate.ValueNoCheck = refData.Close_Date;
            CloseDate.ValueNoCheck = refData.Last_Modify_Date;
            CreationDate.ValueNoCheck = refData.Create_Date;
            LastModifyDate.ValueNoCheck = refData.Last_Update_Date;
            Rating.m_sValue = refData.Rating;
            // Must follow the Status assignment, since the name is derived from the code just
            // read.
            StatusName.m_sValue = GetStatusName(Status.m_iValue);

            ReasonName.m_sValue = refData.Completion_Reason;
            ContactKey.m_sValue = sContactKey;
            NextAction.m_sValue = refData.NextAction;
            EstimatedNextAction.m_sValue = refData.NextAction_Projected;
            LostTo.m_sValue = sCompetitorId;
            ContactName.m_sValue = refData.Contact_Name;
            NotifyFlag.m_iValue = refData.Notify_Flag;

            // The campaign key's second part is the fixed resource 17500, the same suffix
            // opportunity keys use; CompareOpportunity reads only Value1 back.
            if (!string.IsNullOrEmpty(refData.Opp_Campaign_Id))
            {
                MxKey key = new MxKey();
                key.ObjectName = ar.coe(19210);
                key.Value = refData.Opp_Campaign_Id.ToString() + ar.coe(17518) + ar.coe(17500);
                string s = key.ToString();
                CampaignAssigned.m_sValue = s;
            }

            // Copied even when there is no campaign id, in which case CampaignAssigned keeps its
            // earlier value.
            CampaignName.m_sValue = refData.Opp_Campaign_Name;

            if (!string.IsNullOrEmpty(refData.Process_Id))
            {
                MxKey key = new MxKey();
                key.ObjectName = ar.coe(51678);
                // The process key joins Process_Id and Process_Number with the usual separator.
                key.Value = refData.Process_Id.ToString() + ar.coe(17518) + refData.Process_Number;
                string s = key.ToString();
                SalesProcessKey.m_sValue = s;
            }

            SalesProcessName.m_sValue = refData.Process_Name;
            CurrentStageId = refData.Current_Stage_Id;
            CurrentStageNumber = refData.Current_Stage_Number;

            string modifyChangeDateString = refData.Current_Stage_Change_Date;
            // Starts as the current UTC time and is replaced only by a stored value that parses
            // with the invariant culture; a parse failure is swallowed and the UTC time stays.
            CurrentStageChangeDate = DateTime.UtcNow;
            
            if (!string.IsNullOrEmpty(modifyChangeDateString))
            {
                try
                {
                    DateTime currentStageChangeDate2 = DateTime.Parse(modifyChangeDateString, CultureInfo.InvariantCulture);
                    CurrentStageChangeDate = currentStageChangeDate2;
                }
                catch (Exception)
                {
                }
            }

            string s2 = "";

            // The leader name becomes a key under resource 23504's object name, the type
            // CompareOpportunity expects when it reads TeamLeader back as the owner id; an empty
            // name leaves TeamLeader empty.
            if (0 < refData.Leader_Name.Length)
            {
                MxKey key2 = new MxKey(); key2.ObjectName = ar.coe(23504); key2.Value = refData.Leader_Name; s2 = key2.ToString();
            }
            
            TeamLeader.m_sValue = s2;

            // Strategy_Id 0 leaves Strategy unchanged. The unchecked cast to uint and back gives
            // the original int, so the test keeps only non-negative ids: 7 becomes a strategy key
            // with value 7, while -1 becomes 4294967295, returns to -1 and is skipped.
            if (refData.Strategy_Id != 0)
            {
                uint iStrategyId;
                unchecked { iStrategyId = (uint)refData.Strategy_Id; }

                if (unchecked((int)iStrategyId) > -1)
                {
                    MxKey strategyKey = new MxKey();
                    strategyKey.ObjectName = ar.coe(15948);
                    strategyKey.Value = Convert.ToString(unchecked((int)iStrategyId));
                    string strategy = strategyKey.ToString();
                    Strategy.m_sValue = strategy;
                }
            }

            // 65535 is treated as no team here and is also the default team id CompareOpportunity
            // writes back when Team is empty; any other id becomes a team key.
            if (65535 != refData.Team_Id)
            {
                MxKey key = new MxKey();
                key.ObjectName = ar.coe(51691);
                key.Value = Convert.ToString(refData.Team_Id);
                string s = key.ToString();
                Team.m_sValue = s;
            }
			else
				Team.m_sValue = "";

            // The displayed close date prefers Last_Modify_Date and falls back to Close_Date when
            // it is empty.
            if (refData.Last_Modify_Date.Length > 0)
                DisplayCloseDate.ValueNoCheck = refData.Last_Modify_Date;
            else
                DisplayCloseDate.ValueNoCheck = refData.Close_Date;

            int opportunityAge = refData.Opportunity_Age;
            OpportunityAge.m_iValue = opportunityAge;

            // Only statuses below 3 with a start date give the age field a StartDate; higher
            // statuses keep only the stored age number.
            if (Status.m_iValue < 3 && !string.IsNullOrEmpty(refData.Start_Date))    // If not a past opportunity
                OpportunityAge.StartDate = refData.Start_Date;

            // Statuses 3 to 6 each select an option-list variable for Reason; for other statuses
            // the variable is not touched and keeps any earlier value.
            switch (Status.m_iValue)
            {
                case 3:
                    Reason.m_iOptionListVariable = 10;
                    break;
                case 4:
                    Reason.m_iOptionListVariable = 11;
                    break;
                case 5:
                    Reason.m_iOptionListVariable = 12;
                    break;
                case 6:
                    Reason.m_iOptionListVariable = 16;
                    break;
            }

            // ProbabilityClosing is made editable whatever bModifiable says; only
            // EstimatedNextAction follows the argument.
            this.ProbabilityClosing.m_bModifiable = true;
            this.EstimatedNextAction.m_bModifiable = bModifiable;
            // Rebuilt last, from the OpportunityId just loaded.
            ReconstructMainKey();

            // Returns true on every path that does not throw.
            return true;
        }

        /// <summary>
        /// Polymorphic function to convert from IOpportunity to Opportunity
        /// </summary>
        internal bool GetOpportunity(BridaTix.IOppSearcher refData)
        {
            // Loads with EstimatedNextAction read-only.
            return GetOpportunity(refData, false);
        }

		/// <summary>
		/// Polymorphic function to convert from IOpportunity to Opportunity
		/// </summary>
		internal bool GetOpportunity(BridaTix.IOpportunity refData)
		{
            // Loads only the ids, keys and a few values from this record type; fields such as
            // Objective, Cost, Status and the dates keep whatever they already hold.
            string sClientId = "";

            if (0 < refData.Cont_Client_Id.Length)
            {
                using (MxKey key = new MxKey())
                {
                    key.ObjectName = ar.coe(19318); key.Value = refData.Cont_Client_Id + ar.coe(17518) + System.Convert.ToString(refData.Cont_Cont_No);
                    sClientId = key.ToString();
                }
            }

            string sCompetitorId = "";
            if (0 < refData.Comp_Client_Id.Length)
            {
                using (MxKey key = new MxKey())
                {
                    key.ObjectName = ar.coe(19318); key.Value = refData.Comp_Client_Id + ar.coe(17518) + System.Convert.ToString(refData.Comp_Cont_No);
                    sCompetitorId = key.ToString();
                }
            }

            string revenueCurrencyKey = "";
            if (0 < refData.Revenue_Currency_Id.Length)
            {
                using (MxKey key = new MxKey())
                {
                    key.ObjectName = ar.coe(7869); key.Value = refData.Revenue_Currency_Id.ToString(); revenueCurrencyKey = key.ToString();
                }
            }
            RevenueCurrencyKey.m_sValue = revenueCurrencyKey;

			OpportunityId.m_sValue = refData.Opp_Id;
			OpportunityId.m_bModifiable = false;
			CompletionComment.m_sValue = refData.Completion_Comment;
			// Status is not read from refData in this overload, so the name reflects the Status
			// value the object already holds.
			this.StatusName.m_sValue = GetStatusName(Status.m_iValue);	// Set status name from status code
			ContactKey.m_sValue = sClientId;
			LostTo.m_sValue = sCompetitorId;
			this.NotifyFlag.m_iValue = refData.Notify_Flag;

            if (!string.IsNullOrEmpty(refData.Opp_Campaign_Id))
            {
                MxKey key = new MxKey();
                key.ObjectName = ar.coe(19210);
                key.Value = refData.Opp_Campaign_Id.ToString() + ar.coe(17518) + ar.coe(17500);
                string s = key.ToString();
                CampaignAssigned.m_sValue = s;
            }

            CampaignName.m_sValue = refData.Opp_Campaign_Name;

            if (!string.IsNullOrEmpty(refData.Process_Id))
            {
                MxKey key = new MxKey();
                key.ObjectName = ar.coe(51678);
                key.Value = refData.Process_Id.ToString() + ar.coe(17518) + refData.Process_Number;
                string s = key.ToString();
                SalesProcessKey.m_sValue = s;
            }
            
            SalesProcessName.m_sValue = refData.Process_Name;
			
			// Stage members are cleared because this record type does not supply them.
			CurrentStageId = "";
			CurrentStageNumber = 0;
			// curent stage change not applicable here
			CurrentStageChangeDate = DateTime.UtcNow;

			ReconstructMainKey();

			return true;
        }

		/// <summary>
		/// Compare with a stored opportunity, copy the changed values into it and record
		/// the changes in the changed fields note
		/// </summary>
		internal virtual bool CompareOpportunity(BridaTix.IOpportunity refData, bool _bDetectChangeCurrentStageAndModifiedDt, ref bool _bModificationCurrentStageOrModifiedDt, OpportunityAccess oppAccess)
		{
			// Runs only when the upper-cased full type name does not contain the resource 51701
			// text; in that case an empty ClientId is passed to its Initialize method.
			if (this.GetType().ToString().ToUpper().IndexOf(ar.coe(51701)) < 0)
				if(ClientId.m_sValue.Length == 0)
					ClientId.Initialize();

			// Outputs start cleared: the ref flag begins false and the FieldPublicEqual calls
			// below may set it, and contact keys and note text from an earlier call are dropped.
			// m_ChangedFieldIdList is not cleared here, so ids accumulate until Reset.
			_bModificationCurrentStageOrModifiedDt = false;
			m_sPrevContactKey = "";
			m_sNewContactKey = "";
			m_sChangedFieldsNote = "";
									
			int startingLevelNumber;

			// -1 means no strategy; a strategy key's value must parse as an int or
			// MxFindObjectException is thrown, and a key of another type throws
			// MxKeyTypeException.
			startingLevelNumber = -1;
						
			if (Strategy.m_sValue.Length > 0)
			{
				MxKey strategyKey = new MxKey(Strategy.m_sValue);
													
				if (strategyKey.IsForObject(ar.coe(15948)))
				{
					try
					{
						startingLevelNumber = int.Parse(strategyKey.Value);
					}
					catch (Exception)
					{
						throw new MxFindObjectException();
					}
				}
				else
					throw new MxKeyTypeException(Strategy.Value);
			}

            // Resource set for note labels and values, created per call from this type's assembly.
            ResourceManager resourceManager = new ResourceManager(ar.coe(30809), this.GetType().Assembly);

            // oppAccess is used without a null check from here on; the address book key stored
            // here is what CheckMandatoryFields and SetBasicFieldMandatoryProperty use to find the
            // mask.
            m_AddrBookKey = MxAbObject.GetAddressBookKeyFromConnectionId(oppAccess.m_pMaHost, oppAccess.m_sLoginString);
			m_CustomizationUserId = oppAccess.GetLoggedInUserId();
			
			// Detect mode prepares refData for a change check only: the strategy id is normalised,
			// the stored Status is set to 2 so the later status comparison runs against 2, and the
			// completion comment is cleared; UpdateBuffer is skipped in this mode throughout.
			if (_bDetectChangeCurrentStageAndModifiedDt)
			{
				// A strategy number of 0 or -1 is written as -1.
				if (startingLevelNumber != -1 && startingLevelNumber != 0)
					refData.Strategy_Id = startingLevelNumber;
				else
					refData.Strategy_Id = -1;

				refData.Status = 2;

                if (FieldPublicEqual(refData.Completion_Comment, "", ref _bModificationCurrentStageOrModifiedDt))
                {
                    refData.Completion_Comment = "";
                }
			}
			else
			{
                // Outside detect mode a status of 0 on both sides, or 1 on both sides, is raised
                // to 2 through the checked setter; e.g. stored 1 and current 1 then compare as 1
                // against 2 at the status step.
                if ((refData.Status == 0 && Status.m_iValue == 0) || (refData.Status == 1 && Status.m_iValue == 1))
                    Status.SetCheckedValue(2);
				
				// Outside detect mode the strategy id is copied when FieldPublicEqual returns
				// true; in detect mode it was set above.
				if (FieldPublicEqual(refData.Strategy_Id, startingLevelNumber, ref _bModificationCurrentStageOrModifiedDt))
				{
					refData.Strategy_Id = startingLevelNumber;
				}
			}
			
			// Defaults to 65535, the no-team value GetOpportunity also uses; a Team key must be of
			// the team type and its value must parse as an int.
			int teamId = 65535;
			if (Team.m_sValue.Length > 0)
			{
				MxKey teamKey = new MxKey(Team.m_sValue);
													
				if (teamKey.IsForObject(ar.coe(51691)))
				{
					try
					{
						teamId = int.Parse(teamKey.Value);
					}
					catch (Exception)
					{
						throw new MxFindObjectException();
					}
				}
				else
					throw new MxKeyTypeException(Team.Value);
			}

            // The owner id written to the stored record comes from TeamLeader's user key; a key of
            // another type throws MxKeyTypeException.
            string ownerId = "";
            if (TeamLeader.m_sValue.Length > 0 )
            {
                MxKey teamLeaderKey = new MxKey(TeamLeader.m_sValue);
                
                if ( teamLeaderKey.IsForObject(ar.coe(23504)) ) //user
                    ownerId = teamLeaderKey.Value;
                else
                    throw new MxKeyTypeException(TeamLeader.Value);
            }
            else
            {
                ownerId = "";
            }
			
			int iContactNumber;
			string strClientId;
			strClientId = "";
			iContactNumber = 0;
			// Splits ContactKey into client id and contact number; any exception is caught and
			// ignored, keeping whatever was assigned before it.
			try
			{
				MxField eccmField = ContactKey;
				if (eccmField.m_sValue.Length > 0)
				{
					MxField ecmField = ContactKey;
					MxKey key = new MxKey(ecmField.m_sValue);

					strClientId = key.Value1;
					iContactNumber = int.Parse(key.Value2);
				}

				// When the stored contact differs, the previous contact key is rebuilt from
				// refData under the contact object name and the new one is the current ContactKey;
				// e.g. stored C1 and 7 against a ContactKey for C1 and 8 sets both keys.
				if (refData.Cont_Client_Id != strClientId || refData.Cont_Cont_No != iContactNumber)
				{
					MxKey newContactKey;
					newContactKey = new MxKey();
					newContactKey.ObjectName = ar.coe(17412);
					newContactKey.Value = refData.Cont_Client_Id + ar.coe(17518) + System.Convert.ToString(refData.Cont_Cont_No);
					m_sPrevContactKey = newContactKey.ToString();
					MxField eoMxField = ContactKey;
					m_sNewContactKey = eoMxField.m_sValue;
				}
			}
			catch (Exception)
			{
				// Contact may have been deleted.
			}

			// Different keys record ContactName's field id; when the contact matched, both keys
			// are empty and nothing is added.
			if (String.Compare(m_sPrevContactKey, m_sNewContactKey) != 0)
				m_ChangedFieldIdList.Add(this.GetFieldId(ar.coe(8975)));

            string sLostCompetitorClientId;
            int iLostCompetitorContactNumber;
            sLostCompetitorClientId = "";
            iLostCompetitorContactNumber = 0;

            // Splits LostTo into competitor client id and contact number; any failure is caught,
            // keeping the values assigned before it.
            try
            {
                MxField ecmField = LostTo;
                MxKey key = new MxKey(ecmField.m_sValue);

                sLostCompetitorClientId = key.Value1;
                iLostCompetitorContactNumber = int.Parse(key.Value2);
            }
            catch (Exception)
            {
                // Competitor may have been deleted.
            }

            // UpdateBuffer takes the current value as new and the stored value as old, so the note
            // reads from the stored status to the current one.
            bool statusChanged = FieldPublicEqual(refData.Status, Status.m_iValue, ref _bModificationCurrentStageOrModifiedDt);

            if (statusChanged)
            {
                if (_bDetectChangeCurrentStageAndModifiedDt == false)
                    UpdateBuffer(resourceManager, Status, Convert.ToString(Status.m_iValue), Convert.ToString(refData.Status), oppAccess);

                refData.Status = Status.m_iValue;
            }

            // CloseDate, with its time part removed by MxDateTime.ZeroTime, is compared with and
            // written to Last_Modify_Date.
            if (FieldPublicEqual(refData.Last_Modify_Date, MxDateTime.ZeroTime(CloseDate.DateValue), ref _bModificationCurrentStageOrModifiedDt))
            {
                if (_bDetectChangeCurrentStageAndModifiedDt == false)
                    UpdateBuffer(resourceManager, CloseDate, Convert.ToString(MxDateTime.ZeroTime(CloseDate.DateValue)), Convert.ToString(refData.Last_Modify_Date), oppAccess);

                refData.Last_Modify_Date = MxDateTime.ZeroTime(CloseDate.DateValue);
            }

            // For any status other than 4 the competitor values are blanked, so the writes further
            // down clear the stored competitor.
            if (Status.m_iValue != 4)		// If we're not closing as a loss, ignore these fields
            {
                sLostCompetitorClientId = "";
                iLostCompetitorContactNumber = 0;
            }

            #region Age determined at creation

            // Date strings are captured here for the age calculation below.
            string sStartDate= StartDate.DateValue;
            string sCloseDate = CloseDate.DateValue;

			// The same zeroed CloseDate is also compared with and written to Close_Date.
			if ( FieldPublicEqual ( refData.Close_Date, MxDateTime.ZeroTime(CloseDate.DateValue), ref _bModificationCurrentStageOrModifiedDt ) )
			{
				if ( _bDetectChangeCurrentStageAndModifiedDt == false )
					UpdateBuffer ( resourceManager, CloseDate, Convert.ToString(MxDateTime.ZeroTime(CloseDate.DateValue)), Convert.ToString(refData.Close_Date), oppAccess );

				refData.Close_Date = MxDateTime.ZeroTime(CloseDate.DateValue);
			}
			
			// Statuses above 2 keep and log the completion comment; lower statuses clear the
			// stored comment without a note entry.
			if ( Status.m_iValue > 2 )
			{
                string complComment = CompletionComment.m_sValue;
                if ( FieldPublicEqual ( refData.Completion_Comment, complComment, ref _bModificationCurrentStageOrModifiedDt ) )
				{
					if ( _bDetectChangeCurrentStageAndModifiedDt == false )
                        UpdateBuffer(resourceManager, CompletionComment, Convert.ToString(CompletionComment.m_sValue), Convert.ToString(refData.Completion_Comment), oppAccess);

                    refData.Completion_Comment = CompletionComment.m_sValue;
				}
			}
			else if ( FieldPublicEqual ( refData.Completion_Comment, "", ref _bModificationCurrentStageOrModifiedDt))
			{
				refData.Completion_Comment = "";
			}
			//reset opportunity age for completed
            try
            {
			    // Age is the number of days from start to close, truncated by the int cast, and a
			    // missing date counts as now, so a record without a close date ages up to today.
			    // Example: 36 hours apart gives 1. A date DateTime.Parse cannot read leaves the
			    // previous age.
			    DateTime dtStartDate = System.DateTime.Now;
		        DateTime dtCloseDate = System.DateTime.Now;
                if (0 < sStartDate.Length)
                {
                    dtStartDate = DateTime.Parse(sStartDate);
                }
                if(0 < sCloseDate.Length)
                {
                    dtCloseDate = DateTime.Parse(sCloseDate);
                }

                TimeSpan age = dtCloseDate - dtStartDate;
                int confAge = (int)age.TotalDays;

                OpportunityAge.m_iValue = confAge;
            }
            catch(Exception)
            {}
            #endregion Age determined at creation

            // Age, client id, contact number, opportunity id, team and owner are written without
            // note entries.
            if ( FieldPublicEqual ( refData.Opportunity_Age, OpportunityAge.m_iValue, ref _bModificationCurrentStageOrModifiedDt))	{
				refData.Opportunity_Age = OpportunityAge.m_iValue;
            }
			if (FieldPublicEqual(refData.Client_Id, ClientId.m_sValue, ref _bModificationCurrentStageOrModifiedDt))
            {
				refData.Client_Id = ClientId.m_sValue;
            }
			if (FieldPublicEqual(refData.Contact_Number, ContactNumber.m_iValue, ref _bModificationCurrentStageOrModifiedDt))
            {
				refData.Contact_Number = ContactNumber.m_iValue;
            }
			if (FieldPublicEqual(refData.Opp_Id, OpportunityId.m_sValue, ref _bModificationCurrentStageOrModifiedDt))
            {
				refData.Opp_Id = OpportunityId.m_sValue;
            }
			if (FieldPublicEqual(refData.Team_Id, teamId, ref _bModificationCurrentStageOrModifiedDt))
			{
				refData.Team_Id = teamId;
			}
			if (FieldPublicEqual(refData.Owner_Id, ownerId, ref _bModificationCurrentStageOrModifiedDt))
			{
				refData.Owner_Id = ownerId;
			}
			
			// Objective is logged as well as written, outside detect mode; Comment below follows
			// the same pattern.
			if (FieldPublicEqual(refData.Objective, Objective.m_sValue, ref _bModificationCurrentStageOrModifiedDt))
			{
				if ( _bDetectChangeCurrentStageAndModifiedDt == false )
                    UpdateBuffer(resourceManager, Objective, Convert.ToString(Objective.m_sValue), Convert.ToString(refData.Objective), oppAccess);

				refData.Objective = Objective.m_sValue;
			}
			
			if (FieldPublicEqual(refData.Comment, Comment.m_sValue, ref _bModificationCurrentStageOrModifiedDt))
			{
				if ( _bDetectChangeCurrentStageAndModifiedDt == false )
                    UpdateBuffer(resourceManager, Comment, Convert.ToString(Comment.m_sValue), Convert.ToString(refData.Comment), oppAccess);

				refData.Comment = Comment.m_sValue;
			}

			// A different reason id adds a note entry in both modes, with names read from the
			// access object for ids above 0 and the resource placeholder shown for an empty name.
			if(Reason.m_iValue != refData.Reason_Id )
			{	
				String sReasonValueTwo = "", sReasonValueOne = "";
				
				if(refData.Reason_Id > 0)
					sReasonValueOne = oppAccess.ReadReasonNameFromId(refData.Reason_Id);
				
				if(Reason.m_iValue > 0)
				{
					sReasonValueTwo =  oppAccess.ReadReasonNameFromId(Reason.m_iValue);
				}

				// Adds Reason's m_iOptionListId to the changed ids before ReplaceSpecialCharacters
				// does its own field id lookup.
				m_ChangedFieldIdList.Add(Reason.m_iOptionListId);
				ReplaceSpecialCharacters(resourceManager, Reason.m_sFieldName, Reason.m_sFieldLabel, sReasonValueOne, sReasonValueTwo);
			}

			if (FieldPublicEqual(refData.Reason_Id, Reason.m_iValue, ref _bModificationCurrentStageOrModifiedDt))
			{
				refData.Reason_Id = Reason.m_iValue;
			}

            // Prefixes start empty and stay empty when no corporate currency is set, so money
            // values are then shown without a prefix.
            string corporateCurrencyPrefix = "";
            string sourceCurrencyPrefix = "";
            string destinationCurrencyPrefix = "";
            string corporateCurrency = "";

            corporateCurrency = oppAccess.ReadCorporateCurrencyKey();
            if (0 < corporateCurrency.Length)
            {
                corporateCurrencyPrefix = oppAccess.ReadCurrencyPrefix(corporateCurrency);

                string sourceCurrency;
                // The stored currency id becomes a currency key; when it is empty the source is
                // taken as the corporate currency.
                if(refData.Revenue_Currency_Id.ToString().Length > 0)
                {
                    MxKey key = new MxKey(); key.ObjectName= ar.coe(7869); key.Value = refData.Revenue_Currency_Id.ToString();
				    sourceCurrency = key.ToString();
                }
                else
                {
                    // Not enough information to convert, so assume the source is corporate currency.
                    sourceCurrency = corporateCurrency;
                }

                // An empty RevenueCurrencyKey also falls back to the corporate currency.
                string destinationCurrency = RevenueCurrencyKey.m_sValue.ToString();
                if (destinationCurrency.Length == 0)
                    destinationCurrency = corporateCurrency;

                sourceCurrencyPrefix = oppAccess.ReadCurrencyPrefix(sourceCurrency);
                destinationCurrencyPrefix = oppAccess.ReadCurrencyPrefix(destinationCurrency);
            }

			// Cost is shown with the corporate prefix on both sides, whatever the revenue currency
			// is, and its note entry is made in both modes.
			if (Cost.m_dValue != refData.Cost)
			{
				m_ChangedFieldIdList.Add(Cost.m_iOptionListId);
				ReplaceSpecialCharacters(resourceManager, Cost.m_sFieldName, Cost.m_sFieldLabel,
										   MxDouble.ToCurrencyString(Convert.ToDouble(refData.Cost), oppAccess.m_oObjectCulture, corporateCurrencyPrefix),
										   MxDouble.ToCurrencyString(Convert.ToDouble(Cost.m_dValue), oppAccess.m_oObjectCulture, corporateCurrencyPrefix) );
			}

			if (FieldPublicEqual(refData.Cost, Cost.m_dValue, ref _bModificationCurrentStageOrModifiedDt))
            {
				refData.Cost = Cost.m_dValue;
            }

			// Only the currency key's Value is stored in the record; any failure to parse the key
			// gives an empty id.
			string newCurrencyKey;
			try
			{
				MxField eoMxField1 = RevenueCurrencyKey;
				MxKey key1 = new MxKey(eoMxField1.m_sValue);
				newCurrencyKey = key1.Value;
			}
			catch (Exception)
			{
				newCurrencyKey = "";
			}

			if (FieldPublicEqual(refData.Revenue_Currency_Id, newCurrencyKey, ref _bModificationCurrentStageOrModifiedDt))
			{
				if ( _bDetectChangeCurrentStageAndModifiedDt == false )
					UpdateBuffer ( resourceManager, RevenueCurrencyKey, Convert.ToString(newCurrencyKey), Convert.ToString(refData.Revenue_Currency_Id), oppAccess );
				refData.Revenue_Currency_Id = newCurrencyKey;
			}

			// Revenue amounts use the source prefix for the stored value and the destination
			// prefix for the current one, so after a currency change each side of the entry
			// carries its own prefix; the entry is made in both modes.
			if (ActualRevenue.m_dValue != refData.Actual_Revenue)
			{
				m_ChangedFieldIdList.Add(ActualRevenue.m_iOptionListId);
				ReplaceSpecialCharacters(resourceManager, ActualRevenue.m_sFieldName, ActualRevenue.m_sFieldLabel,
										 MxDouble.ToCurrencyString(Convert.ToDouble(refData.Actual_Revenue), oppAccess.m_oObjectCulture, sourceCurrencyPrefix),
										 MxDouble.ToCurrencyString(Convert.ToDouble(ActualRevenue.m_dValue), oppAccess.m_oObjectCulture, destinationCurrencyPrefix));
			}

			if (FieldPublicEqual(refData.Actual_Revenue, ActualRevenue.m_dValue, ref _bModificationCurrentStageOrModifiedDt))
            {
				refData.Actual_Revenue = ActualRevenue.m_dValue;
            }

			if (ForecastRevenue.m_dValue != refData.Forecast_Revenue)
			{
				m_ChangedFieldIdList.Add(ForecastRevenue.m_iOptionListId);
				ReplaceSpecialCharacters(resourceManager, ForecastRevenue.m_sFieldName, ForecastRevenue.m_sFieldLabel,
										 MxDouble.ToCurrencyString(Convert.ToDouble(refData.Forecast_Revenue), oppAccess.m_oObjectCulture, sourceCurrencyPrefix),
										 MxDouble.ToCurrencyString(Convert.ToDouble(ForecastRevenue.m_dValue), oppAccess.m_oObjectCulture, destinationCurrencyPrefix) );
			}

			if (FieldPublicEqual(refData.Forecast_Revenue, ForecastRevenue.m_dValue, ref _bModificationCurrentStageOrModifiedDt))
            {
				refData.Forecast_Revenue = ForecastRevenue.m_dValue;
            }

            // The start date is zeroed the same way as the close dates before comparing and
            // writing.
            if (FieldPublicEqual(refData.Start_Date, MxDateTime.ZeroTime(StartDate.DateValue), ref _bModificationCurrentStageOrModifiedDt))
            {
				if ( _bDetectChangeCurrentStageAndModifiedDt == false )
					UpdateBuffer ( resourceManager, StartDate, Convert.ToString(MxDateTime.ZeroTime(StartDate.DateValue)), Convert.ToString(refData.Start_Date), oppAccess );

				refData.Start_Date = MxDateTime.ZeroTime(StartDate.DateValue);
			}

            // Client id and contact number come from the ContactKey split above; the competitor
            // ids below were blanked unless the status is 4.
            if (FieldPublicEqual(refData.Cont_Client_Id, strClientId, ref _bModificationCurrentStageOrModifiedDt))
            {
                refData.Cont_Client_Id = strClientId;
            }
            if (FieldPublicEqual(refData.Cont_Cont_No, iContactNumber, ref _bModificationCurrentStageOrModifiedDt))
            {
                refData.Cont_Cont_No = iContactNumber;
            }
            if (FieldPublicEqual(refData.Comp_Client_Id, sLostCompetitorClientId, ref _bModificationCurrentStageOrModifiedDt))
            {
                refData.Comp_Client_Id = sLostCompetitorClientId;
            }
            if (FieldPublicEqual(refData.Comp_Cont_No, iLostCompetitorContactNumber, ref _bModificationCurrentStageOrModifiedDt))
            {
                refData.Comp_Cont_No = iLostCompetitorContactNumber;
            }

            // NextAction is logged and written like Objective.
            if (FieldPublicEqual(refData.NextAction, NextAction.m_sValue, ref _bModificationCurrentStageOrModifiedDt))
            {
				if ( _bDetectChangeCurrentStageAndModifiedDt == false )
                    UpdateBuffer(resourceManager, NextAction, Convert.ToString(NextAction.m_sValue), Convert.ToString(refData.NextAction), oppAccess);

				refData.NextAction = NextAction.m_sValue;
			}

			// Builds readable member lists for the stored and current NotifyFlag values so a
			// change in who is notified can be shown in the note.
			String sOldTeamStr = "", sNewSmartGroupsStr = "";
			UserAccess userAccess = new UserAccess(oppAccess.m_pMaHost, oppAccess.m_sLoginString);

			if (refData.Notify_Flag != 0)
			{
				// For a stored flag of 1 the list comes from ReadOppMonitoringUserList with no
				// arguments; for 2 from CalculateOppNotificationUsersForCopy on the stored record.
				if (refData.Notify_Flag == 1)
				{
					foreach (User userTemp in userAccess.ReadOppMonitoringUserList())
					{
						string sUserId = userTemp.UserId.m_sValue;
						User.DetailsClass details = userTemp.Details;
						// Each user adds its id, a separator, last name, another separator, first
						// name and a closing text.
						sOldTeamStr += (sUserId + ar.coe(18642) + details.LastName + ar.coe(23515) + details.FirstName + ar.coe(8507));
					}
				}
				else
				{
					foreach (User userTemp in userAccess.CalculateOppNotificationUsersForCopy(refData))
					{
						string sUserId = userTemp.UserId.m_sValue;
						User.DetailsClass details = userTemp.Details;
						sOldTeamStr += (sUserId + ar.coe(18642) + details.LastName + ar.coe(23515) + details.FirstName + ar.coe(8507));
					}
				}
				// TrimEnd treats the separator text as a set of characters and removes any run of
				// them at the end.
				sOldTeamStr = sOldTeamStr.TrimEnd(ar.coe(23515).ToCharArray());
			}
			
			if (NotifyFlag.m_iValue != 0)
			{
				// A current flag of 1 reads the same monitoring list as the stored side; for 2 the
				// list is rebuilt from the keys in MonitoringUsers, skipping keys GetUser cannot
				// resolve.
				if (NotifyFlag.m_iValue == 1)
				{
					foreach (User userTemp in userAccess.ReadOppMonitoringUserList())
					{
						string sUserId = userTemp.UserId.m_sValue;
						User.DetailsClass details = userTemp.Details;
						sNewSmartGroupsStr += (sUserId + ar.coe(18642) + details.LastName + ar.coe(23515) + details.FirstName + ar.coe(8507));
					}
				}
				else
				{
					foreach (string user in MonitoringUsers)
					{
						User userTemp = userAccess.GetUser(user);
						
						if (userTemp != null)
						{
							string sUserId = userTemp.UserId.m_sValue;
							User.DetailsClass details = userTemp.Details;
							sNewSmartGroupsStr += (sUserId + ar.coe(18642) + details.LastName + ar.coe(23515) + details.FirstName + ar.coe(8507));
						}
					}
				}
				sNewSmartGroupsStr = sNewSmartGroupsStr.TrimEnd(ar.coe(23515).ToCharArray());
			}

            // When the flag changed, each side is replaced by a heading for its flag value, with
            // the member list appended for 1 and 2 and dropped for 0; one note entry then shows
            // both sides.
            if (refData.Notify_Flag != NotifyFlag.m_iValue)
			{
                if (refData.Notify_Flag == 0)
                {
					sOldTeamStr = ar.coe(30096) + GetStringValue(resourceManager, ar.coe(51597)) + ar.coe(30096);
                }
                else if (refData.Notify_Flag == 1)
                {
					sOldTeamStr = ar.coe(30096) + GetStringValue(resourceManager, ar.coe(51625)) + ar.coe(8326) + GetStringValue(resourceManager, ar.coe(51538)) + ar.coe(23521) + sOldTeamStr;
                }
                else if (refData.Notify_Flag == 2)
                {
                    sOldTeamStr = ar.coe(30096) + GetStringValue(resourceManager, ar.coe(51564)) + ar.coe(8326) + GetStringValue(resourceManager, ar.coe(51538)) + ar.coe(23521) + sOldTeamStr;
                }

                if (NotifyFlag.m_iValue == 0)
                {
					sNewSmartGroupsStr = ar.coe(30096) + GetStringValue(resourceManager, ar.coe(51597)) + ar.coe(30096);
                }
                else if (NotifyFlag.m_iValue == 1)
                {
					sNewSmartGroupsStr = ar.coe(30096) + GetStringValue(resourceManager, ar.coe(51625)) + ar.coe(8326) + GetStringValue(resourceManager, ar.coe(51538)) + ar.coe(23521) + sNewSmartGroupsStr;
                }
                else if (NotifyFlag.m_iValue == 2)
                {
					sNewSmartGroupsStr = ar.coe(30096) + GetStringValue(resourceManager, ar.coe(51564)) + ar.coe(8326) + GetStringValue(resourceManager, ar.coe(51538)) + ar.coe(23521) + sNewSmartGroupsStr;
                }

				ReplaceSpecialCharacters(resourceManager, ar.coe(8270), GetStringValue(resourceManager, ar.coe(51476)), sOldTeamStr, sNewSmartGroupsStr);
			}
            else if (refData.Notify_Flag == 2 && NotifyFlag.m_iValue == 2 &&
					sOldTeamStr!=sNewSmartGroupsStr)
			{
                // When both flags are 2 and only the member strings differ, the entry uses a
                // different label.
                ReplaceSpecialCharacters(resourceManager, ar.coe(8270), GetStringValue(resourceManager, ar.coe(51500)), sOldTeamStr, sNewSmartGroupsStr);
			}

            // UpdateBuffer returns early for a field with NotifyFlag's name (resource 10953), so
            // this call adds no note entry; the entries above record the flag change.
            if (FieldPublicEqual(refData.Notify_Flag, NotifyFlag.m_iValue, ref _bModificationCurrentStageOrModifiedDt))
			{
				if ( _bDetectChangeCurrentStageAndModifiedDt == false )
                    UpdateBuffer(resourceManager, NotifyFlag, Convert.ToString(NotifyFlag.m_iValue), Convert.ToString(refData.Notify_Flag), oppAccess);

                refData.Notify_Flag = NotifyFlag.m_iValue;
			}

			//Check if smart groups list has changed
            if (!_bModificationCurrentStageOrModifiedDt && !_bDetectChangeCurrentStageAndModifiedDt && 
				(NotifyFlag.m_iValue == 2))
			{
				// Runs only outside detect mode, with flag 2 and no change found yet: the users
				// computed from the stored record are compared with MonitoringUsers by count and
				// then by key. Example: three users on each side with one key missing sets the
				// flag.
				UserList newAssociatedUsers = new UserAccess(oppAccess.m_pMaHost, oppAccess.m_sLoginString).CalculateOppNotificationUsersForCopy(refData);
	
				if(newAssociatedUsers.Count != MonitoringUsers.Count)
				{
					_bModificationCurrentStageOrModifiedDt=true;
				}
				else
				{
					foreach(User newUser in newAssociatedUsers)
					{
						string newUserKey = newUser.Key;
						bool isUserFound=false;
						foreach(string monitoringUser in MonitoringUsers)
						{
							if(newUserKey==monitoringUser)
							{
								isUserFound=true;
								break;
							}
						}
						if(!isUserFound)
						{
							_bModificationCurrentStageOrModifiedDt=true;
							break;
						}				
					}
				}
			}
			
			// The campaign id is Value1 of CampaignAssigned; a difference adds CampaignName's
			// field id and a note entry with the stored and current campaign names, in both modes.
			string oppCampaignId = string.Empty;
            if (!string.IsNullOrEmpty(CampaignAssigned.m_sValue))
                oppCampaignId = new MxKey(CampaignAssigned.m_sValue).Value1;

            if (oppCampaignId != refData.Opp_Campaign_Id)
			{
                m_ChangedFieldIdList.Add(GetFieldId(ar.coe(51969)));
                MxString oppName = CampaignName;
                ReplaceSpecialCharacters(resourceManager, ar.coe(51969), oppName.m_sFieldLabel, refData.Opp_Campaign_Name, oppName.m_sValue);
			}

            if (FieldPublicEqual(refData.Opp_Campaign_Id, oppCampaignId, ref _bModificationCurrentStageOrModifiedDt))
			{
                refData.Opp_Campaign_Id = oppCampaignId;
			}

			// Returns true on every path that does not throw; the results are the changes to
			// refData, the ref flag, the note text and the changed ids.
			return true;
		}

		/// <summary>
		/// Record a field change in the changed fields note, using display values
		/// for dates and option list entries
		/// </summary>
		internal void UpdateBuffer(ResourceManager resourceManager, MxField field, string sNewValue, string sOldValue, OpportunityAccess oppAccess)
		{
			// With no access object nothing is logged.
			if (oppAccess == null)
				return;

			// do not use OpportunityId.IndexOf(). .NET collides this with System.String.IndexOf.
			if (OpportunityId.m_sValue.IndexOf(ar.coe(17437)) > 0)
				return;

            // The object culture formats dates and option values below.
            System.Globalization.CultureInfo cultureInfo = oppAccess.m_oObjectCulture;

			string sNewDisplayValue = sNewValue;
			string sOldDisplayValue = sOldValue;
            string sFieldNameUpper = field.m_sFieldName.ToUpper();

            // For date fields, whichever branch is taken, non-empty values are parsed with
            // DateTime.Parse in the current culture and rewritten in the object culture's short
            // date pattern; a value that cannot be parsed throws out of this method and out of
            // CompareOpportunity.
            if (field.GetType().Equals(typeof(MxDateTime)))
			{
                if (sFieldNameUpper.CompareTo(ar.coe(51237)) == 0 || sFieldNameUpper.CompareTo(ar.coe(51252)) == 0 || sFieldNameUpper.CompareTo(ar.coe(51262)) == 0 || sFieldNameUpper.CompareTo(ar.coe(53192)) == 0 || sFieldNameUpper.CompareTo(ar.coe(53207)) == 0)
                {
                    if (0 < sNewValue.Length)
                    {
                        DateTime newValue = System.DateTime.Parse(sNewValue);
                        sNewDisplayValue = newValue.ToString(cultureInfo.DateTimeFormat.ShortDatePattern, cultureInfo);
                    }

                    if (0 < sOldValue.Length)
                    {
                        DateTime origValue = System.DateTime.Parse(sOldValue);
                        sOldDisplayValue = origValue.ToString(cultureInfo.DateTimeFormat.ShortDatePattern, cultureInfo);
                    }
                }
                else
                {
                    if (0 < sNewValue.Length)
                    {
                        DateTime newValue = System.DateTime.Parse(sNewValue);
                        sNewDisplayValue = newValue.ToString(cultureInfo.DateTimeFormat.ShortDatePattern, cultureInfo);
                    }

                    if (0 < sOldValue.Length)
                    {
                        DateTime origValue = System.DateTime.Parse(sOldValue);
                        sOldDisplayValue = origValue.ToString(cultureInfo.DateTimeFormat.ShortDatePattern, cultureInfo);
                    }
                }
			}
			else if (field.m_sFieldName.CompareTo(ar.coe(10953)) == 0)
			{
				// A field with NotifyFlag's name returns without a note entry; CompareOpportunity
				// logs that flag with its own entries.
				return;
			}

			// Get Option values
			try
			{
				// Option-list fields show option display texts: the old value is parsed from its
				// string, the new one read from the field as an MxInteger. Example: old 1 and new
				// 3 become the display texts of options 1 and 3. For text fields the parse or cast
				// fails, the exception is caught and raw values stay.
				int OptionListId = field.m_iOptionListId;

				if (OptionListId > 0)
				{
					OptionList optionList = oppAccess.ReadOptionList(OptionListId);

					Int32 iOldValue = Convert.ToInt32(sOldValue), iNewValue = (field as MxInteger).m_iValue;
					for (Int32 i = 0; i < optionList.Count; i++)
					{
						Option anOption = (Option)optionList[i];
						Int32 iCurrentValue = Convert.ToInt32(anOption.m_sFieldVal);

						// Because of the else-if, when old and new are the same option only the
						// old side gets its display text.
						if (iCurrentValue == iOldValue)
							sOldDisplayValue = anOption.m_sDisplayVal;
						else if (iCurrentValue == iNewValue)
							sNewDisplayValue = anOption.m_sDisplayVal;
					}
				}
			}
			catch (Exception)
			{
				// Cannot obtain option description
			}

			// One upper-cased field name gets two entries: first under Rating's label with the
			// display values and a null name, then under its own label with the raw values
			// followed by resource 53245's text.
			if (sFieldNameUpper == ar.coe(53226))
			{
				ReplaceSpecialCharacters(resourceManager, null, this.Rating.m_sFieldLabel, sOldDisplayValue, sNewDisplayValue);
				ReplaceSpecialCharacters(resourceManager, field.m_sFieldName, field.m_sFieldLabel, string.Concat(sOldValue, ar.coe(53245)), string.Concat(sNewValue, ar.coe(53245)));
				return;
			}

			// Every other field gets one entry with its display values.
			ReplaceSpecialCharacters(resourceManager, field.m_sFieldName, field.m_sFieldLabel, sOldDisplayValue, sNewDisplayValue);
		}

		#endregion //Internal Data Members

		#region Public Methods

		/// <summary>
		/// Get key for opportunity
		/// </summary>
		public string ParentKey
        {

			// Builds an address-book style key from the current ClientId and ContactNumber texts,
			// joined by the separator used for all composite keys.
			get 
			{
                MxKey key = new MxKey(); key.ObjectName = ar.coe(19318); key.Value = ClientId.ToString() + ar.coe(17518) + ContactNumber.ToString();
                return key.ToString(); } 
			// The setter splits the key and applies it only while ClientId is editable;
			// ContactNumber goes through the checked setter, so its 0 to 59999 range applies, and
			// a non-numeric second part makes Convert.ToInt32 throw.
			set 
			{
				MxKey key = new MxKey(value);

				if (ClientId.m_bModifiable)
				{
					ClientId.Value = key.Value1;
					int number = System.Convert.ToInt32(key.Value2);
                    ContactNumber.SetCheckedValue(number);
				}
			} 
		}

        /// <summary>
        /// A notification heading (see GetStringValue) in a block that runs in the writing
        /// direction of the current UI culture, so right-to-left texts read correctly in e-mails.
        /// </summary>
        internal string CreateBidiNotification(ResourceManager resourceManager, string stringName)
        {
            // Direction follows the thread's current UI culture, not the culture of the resource
            // manager passed in.
            string direction = CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? "rtl" : "ltr";
            return "<div dir=\"" + direction + "\">" + GetStringValue(resourceManager, stringName) + "</div>";
        }

        /// <summary>
        /// Return the status name of the idx-th status
        /// </summary>
        public string GetStatusName(int idx)
        {
			// A new resource manager per call; codes 0 to 6 return their resource text and any
			// other code an empty string. SetStatusName uses the same resource ids.
			ResourceManager resourceManager = new ResourceManager(ar.coe(30809), this.GetType().Assembly);
            switch (idx)
            {
                case 0:
					return GetStringValue(resourceManager, ar.coe(51408));
                case 1:
					return GetStringValue(resourceManager, ar.coe(51435));
                case 2:
					return GetStringValue(resourceManager, ar.coe(51338));
                case 3:
					return GetStringValue(resourceManager, ar.coe(51372));
                case 4:
					return GetStringValue(resourceManager, ar.coe(51271));
                case 5:
					return GetStringValue(resourceManager, ar.coe(51299));
                case 6:
					return GetStringValue(resourceManager, ar.coe(51204));
                default:
					return "";
            }
        }

        /// <summary>
        /// Reset the key
        /// </summary>
        public override void ResetKey(string sKey)
        {
            // Accepts only opportunity keys; only Value1 is used as the id and the key is rebuilt
            // with its fixed second part, so any number in the given key is dropped.
            MxKey key1 = new MxKey(sKey);

            if (key1.IsForObject(ar.coe(19326)))
            {
                string sOpportunityId = key1.Value1;
                OpportunityId.m_sValue = sOpportunityId;
            }
            else
                throw new MxKeyTypeException(sKey);

            this.ReconstructMainKey();
        }

        /// <summary>
        /// Explicit default mandatory fields.  Used to override the DLL implementation
        /// </summary>
        public void CheckMandatoryFields()
        {
            // Reads the mask as id:flag pairs separated by commas; splitting on both delimiters
            // gives one flat sequence read two tokens at a time, so 2:1,5:2 gives 2,1,5,2 and
            // marks Objective and CloseDate mandatory.
            Char[] delimiter = { ',', ':' };

            string mandatoryValues;

            // Only an existing cached mask is read; unlike GetMandatoryFieldMask no entry is
            // created, and an empty address book key means no mask.
            if (this.m_AddrBookKey != null && this.m_AddrBookKey.Length > 0)
            {
                // The shared dictionary is locked only for the lookup.
                System.Threading.Monitor.Enter(m_MandatoryFieldsMaskDict);
                if (m_MandatoryFieldsMaskDict.ContainsKey(this.m_AddrBookKey))
                    mandatoryValues = m_MandatoryFieldsMaskDict[this.m_AddrBookKey].Mask;
                else
                    mandatoryValues = "";
                System.Threading.Monitor.Exit(m_MandatoryFieldsMaskDict);
            }
            else
                mandatoryValues = "";


            System.Collections.IEnumerator strings = mandatoryValues.Split(delimiter).GetEnumerator();

            // An empty mask splits into one empty token with no partner, so the loop ends without
            // changes; an odd trailing token is ignored the same way.
            if (strings.MoveNext())
            {
                do
                {
                    string strIsMandatory = strings.Current.ToString();
                    if (strings.MoveNext()) //move to read true/false value
                    {
                        const Char cM = '1';
                        const Char cOptional = '2';

                        // Only the flag's first character is checked; an empty flag token throws
                        // when that character is read, and a non-numeric id token makes
                        // Convert.ToInt32 throw.
                        Char chIsMandatory = strings.Current.ToString()[0];

                        switch (Convert.ToInt32(strIsMandatory))
                        {
                            case 1:
                                // Flags 1 and 2 both mark the field mandatory and any other flag
                                // leaves it as it was, so this method never clears a mandatory
                                // flag.
                                if (cM == chIsMandatory || cOptional == chIsMandatory)
                                    this.ContactName.m_bMandatory = true;
                                break;

                            case 2:
                                if (cM == chIsMandatory || cOptional == chIsMandatory)
                                    this.Objective.m_bMandatory = true;
                                break;

                            case 3:
                                if (cM == chIsMandatory || cOptional == chIsMandatory)
                                    this.Comment.m_bMandatory = true;
                                break;

                            case 4:
                                if (cM == chIsMandatory || cOptional == chIsMandatory)
                                    this.Rating.m_bMandatory = true;
                                break;

                            case 5:
                                if (cM == chIsMandatory || cOptional == chIsMandatory)
                                    this.CloseDate.m_bMandatory = true;
                                break;

                            case 6:
                                if (cM == chIsMandatory || cOptional == chIsMandatory)
                                    this.NextAction.m_bMandatory = true;
                                break;

                            case 7:
                                if (cM == chIsMandatory || cOptional == chIsMandatory)
                                    this.Product.m_bMandatory = true;
                                break;

                            case 8:
                                if (cM == chIsMandatory || cOptional == chIsMandatory)
                                    this.Category.m_bMandatory = true;
                                break;

                            case 9:
                                if (cM == chIsMandatory || cOptional == chIsMandatory)
                                    this.CompetitorAssigned.m_bMandatory = true;
                                break;

                            case 10:
                                if (cM == chIsMandatory || cOptional == chIsMandatory)
                                    this.PartnerAssigned.m_bMandatory = true;
                                break;

                            case 11:
                                if (cM == chIsMandatory || cOptional == chIsMandatory)
                                    this.Reason.m_bMandatory = true;
                                break;

                            case 12:
                                if (cM == chIsMandatory || cOptional == chIsMandatory)
                                    this.CompletionComment.m_bMandatory = true;
                                break;

                            // Ids 13 and 14 each cover a key field together with its name field.
                            case 13:
                                if (cM == chIsMandatory || cOptional == chIsMandatory)
                                {
                                    this.CampaignAssigned.m_bMandatory = true;
                                    this.CampaignName.m_bMandatory = true;
                                }
                                break;

                            case 14:
                                if (cM == chIsMandatory || cOptional == chIsMandatory)
                                {
                                    this.SalesProcessKey.m_bMandatory = true;
                                    this.SalesProcessName.m_bMandatory = true;
                                }
                                break;
                        }
                    }
                } while (strings.MoveNext());
            }
        }

        /// <summary>
        /// Set the mandatory property of a user defined field that stands for a basic field
        /// </summary>
        public void SetBasicFieldMandatoryProperty(UdfDefinition udfField)
        {
            // Reads the same mask format for a user defined field through GetMandatoryFieldMask,
            // which adds an empty mask for an address book not seen before; without an address
            // book key the empty string gives no entries.
            string mandatoryValues = "";

            if (this.m_AddrBookKey != null && this.m_AddrBookKey.Length > 0)
                mandatoryValues = GetMandatoryFieldMask(this.m_AddrBookKey).Mask;

            if (mandatoryValues == null)
                return;

            string[] entries = mandatoryValues.Split(',');
            for (int i = 0; i < entries.Length; i++)
            {
                string entry = entries[i];
                if (string.IsNullOrEmpty(entry))
                    continue;

                // Each entry must contain a colon; an entry without one throws when the second
                // part is read.
                string[] parts = entry.Split(':');
                int fieldHash = Convert.ToInt32(parts[0]);
                // Here only flag 1 means mandatory and any other flag sets it false, unlike
                // CheckMandatoryFields, which accepts 1 or 2 and never clears.
                int isMandatory = Convert.ToInt32(parts[1]);

                // Ids 4, 7 and 8 are the Rating, Product and Category entries of
                // CheckMandatoryFields; each applies only to a user defined field with the
                // matching type id.
                switch (fieldHash)
                {
                    case 4:
                        if (udfField.m_iTypeId == 60045)
                            udfField.m_bMandatory = isMandatory == 1;
                        break;

                    case 7:
                        if (udfField.m_iTypeId == 60028)
                            udfField.m_bMandatory = isMandatory == 1;
                        break;

                    case 8:
                        if (udfField.m_iTypeId == 60025)
                            udfField.m_bMandatory = isMandatory == 1;
                        break;
                }
            }
        }

        /// <summary>
        /// Set the cost to the sum of the costs of the steps of a scheduled strategy
        /// </summary>
        public void RecalculateCostByScheduledStrategy(OpportunityStrategy scheduledStrategy)
        {
            // A null strategy leaves Cost untouched and a strategy with no steps sets it to 0.
            // Example: steps costing 100.5 and 20 give 120.5.
            if (scheduledStrategy == null)
                return;

            double totalCost = 0;
            foreach (OpportunityStep step in scheduledStrategy.Steps)
            {
                totalCost = step.Cost.m_dValue + totalCost;
            }
            Cost.m_dValue = totalCost;
        }

        /// <summary>
        /// Convert from opportunity ID to opportunity key
        /// </summary>
        public string ConstructKeyEquivalent(string opportunityId)
        {
            // Builds the same key shape as ReconstructMainKey, with the fixed second part instead
            // of a number.
            MxKey key = new MxKey();
            key.ObjectName = ar.coe(19326);
            key.Value = opportunityId.ToString() + ar.coe(17518) + ar.coe(17500);
            return key.ToString();
        }

        /// <summary>
        /// Get the opportunity ID and number from an opportunity key
        /// </summary>
        public static string GetOpportunityIdFromKey(string key, ref int number)
        {
            // number is written only for opportunity keys; for other key types it keeps the
            // caller's value while Value1 is still returned. Any exception gives -1 and null.
            try
            {
                MxKey opportunityKey = new MxKey(key);

                if (opportunityKey.IsForObject(ar.coe(19326)))
                    number = Convert.ToInt32(opportunityKey.Value2);

                return opportunityKey.Value1;
            }
            catch (Exception)
            {
                number = -1;
                return null;
            }
        }

        /// <summary>
        /// Convert from ID and number to opportunity key
        /// </summary>
        public static string ToOpportunityKey(string Id, int Number)
        {
            // Unlike ConstructKeyEquivalent, the number becomes the key's second part.
            return ConstructKey(Id, Number);
        }

        #endregion

        #region Static Members

        /// <summary>
        /// Convert from ID and number to composite key
        /// </summary>
        internal static string ConstructKey(string Id, Int32 number)
        {
			// Id must not be null, since ToString is called on it; the number is converted with
			// Convert.ToString.
			MxKey key = new MxKey();
            key.ObjectName = ar.coe(19326);
            key.Value = Id.ToString() + ar.coe(17518) + Convert.ToString(number);
            return key.ToString();
        }

        /// <summary>
        /// Replace the merge fields in braces of a template with their values
        /// </summary>
        internal static string MergeTemplate(string template, Opportunity opportunity, User user, Company company, Individual individual,
                                             Contact contact, UserList users, string additionalValue1, string additionalValue2,
                                             string additionalValue3, CultureInfo culture)
        {
            // Scans the template one character at a time: text outside braces is copied, and text
            // between an opening and a closing brace is collected as a field name and replaced
            // with its value.
            StringBuilder result = new StringBuilder();
            StringBuilder fieldName = new StringBuilder();
            bool inField = false;

            foreach (char c in template.ToCharArray())
            {
                if (!inField)
                {
                    // Braces are neither nested nor escaped: an opening brace inside a field
                    // becomes part of the name, and a closing brace outside a field is copied as
                    // text.
                    if ('{' == c)
                        inField = true;
                    else
                        result.Append(c);
                }
                else if ('}' == c)
                {
                    // Empty braces produce nothing, and a template ending inside an open field
                    // drops the unfinished text.
                    if (0 < fieldName.Length)
                        result.Append(GetMergeFieldValue(fieldName.ToString(), opportunity, user, company, individual, contact, users, additionalValue1, additionalValue2, additionalValue3, culture));

                    // The name buffer is emptied before the next field.
                    fieldName.Remove(0, fieldName.Length);
                    inField = false;
                }
                else
                    fieldName.Append(c);
            }

            // Example: a template reading Dear {X}, thanks gives Dear, then the value of X, then
            // the rest of the text.
            return result.ToString();
        }

        /// <summary>
        /// Get the value of a single merge field
        /// </summary>
        internal static string GetMergeFieldValue(string fieldName, Opportunity opportunity, User user, Company company, Individual individual,
                                                  Contact contact, UserList users, string additionalValue1, string additionalValue2,
                                                  string additionalValue3, CultureInfo culture)
        {
            // Tries each macro in turn and returns the first value GetMacroValue accepts; each
            // value argument is computed before its call, so every earlier field value is read
            // even when only a later macro matches.
            string result = "";

            if (fieldName.Length == 0)
                return result;

            // user is dereferenced before any macro is tried, so a null user throws even for names
            // that need no user data.
            bool useShortDateFormat = user.Calendar.UseShortDateFormat.Value;

            if (CSCase.GetMacroValue(fieldName, users, ar.coe(53247), additionalValue2, MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(53142), opportunity.CloseDate.ToString(), MergeTransformTypeDateOnly, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9921), opportunity.FieldViewValue(ar.coe(11438), culture).ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(53153), opportunity.FieldViewValue(ar.coe(13261), culture).ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(53172), additionalValue3, MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9959), opportunity.FieldViewValue(ar.coe(8975), culture).ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(13088), opportunity.FieldViewValue(ar.coe(13088), culture).ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9972), opportunity.FieldViewValue(ar.coe(25930), culture).ToString(), MergeTransformTypeDateOnly, ref result, culture)) return result;
            // Creator uses the user-name transform, as ModifiedBy does below.
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(53074), opportunity.FieldViewValue(ar.coe(25896), culture).ToString(), MergeTransformTypeFriendlyUserName, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(27932), opportunity.FieldViewValue(ar.coe(27932), culture).ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            // Resource 15213 is tried here with the opportunity id and again in the address book
            // group below; only this earlier entry takes effect when it matches.
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(15213), opportunity.FieldViewValue(ar.coe(15755), culture).ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            // Some dates pass useShortDateFormat to FieldViewValue and then the date-only
            // transform.
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(53094), opportunity.FieldViewValue(ar.coe(26080), culture, useShortDateFormat).ToString(), MergeTransformTypeDateOnly, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(53113), opportunity.FieldViewValue(ar.coe(25826), culture).ToString(), MergeTransformTypeFriendlyUserName, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(53009), opportunity.FieldViewValue(ar.coe(14173), culture).ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(15567), opportunity.FieldViewValue(ar.coe(15567), culture).ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(53021), opportunity.FieldViewValue(ar.coe(12328), culture).ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(53040), opportunity.FieldViewValue(ar.coe(12808), culture).ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            // The three extra values from the caller each fill one fixed macro.
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(52932), additionalValue1, MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(52962), opportunity.FieldViewValue(ar.coe(12645), culture, useShortDateFormat).ToString(), MergeTransformTypeDateOnly, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(11862), opportunity.FieldViewValue(ar.coe(11862), culture).ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(52983), opportunity.FieldViewValue(ar.coe(13021), culture).ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(52991), opportunity.FieldViewValue(ar.coe(52991), culture).ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(52869), opportunity.FieldViewValue(ar.coe(2730), culture, useShortDateFormat).ToString(), MergeTransformTypeDateOnly, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(14284), opportunity.FieldViewValue(ar.coe(14284), culture).ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(52880), opportunity.FieldViewValue(ar.coe(15660), culture).ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(52890), opportunity.FieldViewValue(ar.coe(52906), culture, useShortDateFormat).ToString(), MergeTransformTypeDateOnly, ref result, culture)) return result;

            // User fields
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9774), user.Details.AddressLine1.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9664), user.Details.AddressLine2.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9682), user.Details.City.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9690), user.Details.Company.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9701), user.Details.Country.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9712), user.Details.Department.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9726), user.DisplayName.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9614), user.Details.Division.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9626), user.Details.EmailAddress.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9643), user.Details.FirstName.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9657), user.Details.LastName.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9542), user.Details.Initial.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9553), user.Details.MrMs.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9562), user.Details.Phone1.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9573), user.Details.Phone1Extension.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9594), user.Details.Phone2.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9477), user.Details.Phone2Extension.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9498), user.Details.Phone3.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9509), user.Details.Phone3Extension.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9530), user.Details.Phone4.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9413), user.Details.Phone4Extension.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9434), user.Details.Position.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9446), user.Details.Salutation.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9460), user.Details.StateProvince.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9370), user.Details.WebSite.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9381), user.Details.ZipCode.ToString(), MergeTransformTypeNone, ref result, culture)) return result;
            // Some macros resolve to an empty string.
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9293), "", MergeTransformTypeNone, ref result, culture)) return result;

            // Current date and time
            DateTime currentDate = System.DateTime.Now;
            // The current date and time both come from the local clock in MxDateTime's pattern;
            // the transform keeps only the date part or the time part.
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9312), currentDate.ToString(MxDateTime.MxDateTimePattern), MergeTransformTypeDateOnly, ref result, culture)) return result;
            DateTime currentTime = System.DateTime.Now;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9325), currentTime.ToString(MxDateTime.MxDateTimePattern), MergeTransformTypeTimeOnly, ref result, culture)) return result;

            // Address book entry fields
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9236), CSCase.GetAbEntryFieldViewValue(ar.coe(25653), company, individual, contact, culture), MergeTransformTypeFriendlyUserName, ref result, culture)) return result;
            // Address book macros read their values through CSCase from the company, individual
            // and contact passed in.
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(9268), CSCase.GetAbEntryFieldViewValue(ar.coe(24423), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(15299), CSCase.GetAbEntryFieldViewValue(ar.coe(24323), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(5576), "", MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(24336), CSCase.GetAbEntryFieldViewValue(ar.coe(24336), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(17532), CSCase.GetAbEntryFieldViewValue(ar.coe(31529), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(15326), CSCase.GetAbEntryFieldViewValue(ar.coe(27872), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(24259), CSCase.GetAbEntryFieldViewValue(ar.coe(24259), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(24388), CSCase.GetAbEntryFieldViewValue(ar.coe(24388), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(24399), CSCase.GetAbEntryFieldViewValue(ar.coe(24399), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(24088), "", MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(31311), "", MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(31397), "", MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(15256), CSCase.GetAbEntryFieldViewValue(ar.coe(26329), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(15274), CSCase.GetAbEntryFieldViewValue(ar.coe(26292), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(15294), CSCase.GetAbEntryFieldViewValue(ar.coe(26127), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(15186), "", MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(15190), CSCase.GetAbEntryFieldViewValue(ar.coe(24478), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(15201), CSCase.GetAbEntryFieldViewValue(ar.coe(25757), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(15213), CSCase.GetAbEntryFieldViewValue(ar.coe(27965), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(15115), "", MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(15143), CSCase.GetAbEntryFieldViewValue(ar.coe(24575), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(15153), CSCase.GetAbEntryFieldViewValue(ar.coe(31107), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(15165), CSCase.GetAbEntryFieldViewValue(ar.coe(24462), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(15043), "", MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(24276), CSCase.GetAbEntryFieldViewValue(ar.coe(24284), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(24197), CSCase.GetAbEntryFieldViewValue(ar.coe(24205), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(24246), CSCase.GetAbEntryFieldViewValue(ar.coe(24254), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            // Three macros map to the same address book field, resource 24671; the group below
            // does the same with resource 24309.
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(15060), CSCase.GetAbEntryFieldViewValue(ar.coe(24671), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(15080), CSCase.GetAbEntryFieldViewValue(ar.coe(24671), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(15100), CSCase.GetAbEntryFieldViewValue(ar.coe(24671), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(24291), CSCase.GetAbEntryFieldViewValue(ar.coe(24309), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(24212), CSCase.GetAbEntryFieldViewValue(ar.coe(24309), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(24133), CSCase.GetAbEntryFieldViewValue(ar.coe(24309), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(14992), CSCase.GetAbEntryFieldViewValue(ar.coe(25616), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(24496), CSCase.GetAbEntryFieldViewValue(ar.coe(24496), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(1808), "", MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(15003), CSCase.GetAbEntryFieldViewValue(ar.coe(25683), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(15015), CSCase.GetAbEntryFieldViewValue(ar.coe(32485), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(15026), CSCase.GetAbEntryFieldViewValue(ar.coe(31735), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(24505), CSCase.GetAbEntryFieldViewValue(ar.coe(24505), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(15037), "", MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(14931), CSCase.GetAbEntryFieldViewValue(ar.coe(24356), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(14972), "", MergeTransformTypeNone, ref result, culture)) return result;
            if (CSCase.GetMacroValue(fieldName, users, ar.coe(14853), CSCase.GetAbEntryFieldViewValue(ar.coe(24379), company, individual, contact, culture), MergeTransformTypeNone, ref result, culture)) return result;

            // With no match, result is whatever the last GetMacroValue call left in it, starting
            // from the empty string.
            return result;
        }

        /// <summary>
        /// Get the cached mandatory field mask of an address book, creating it when missing
        /// </summary>
        internal static MandatoryFieldMask GetMandatoryFieldMask(string addressBookKey)
        {
            // Locks the shared dictionary, creates an empty mask on first request for this address
            // book, reads it and unlocks.
            System.Threading.Monitor.Enter(m_MandatoryFieldsMaskDict);
            if (!m_MandatoryFieldsMaskDict.ContainsKey(addressBookKey))
                m_MandatoryFieldsMaskDict.Add(addressBookKey, new MandatoryFieldMask());
            MandatoryFieldMask mask = m_MandatoryFieldsMaskDict[addressBookKey];
            System.Threading.Monitor.Exit(m_MandatoryFieldsMaskDict);
            return mask;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Reconstruct the main key
        /// </summary>
        internal void ReconstructMainKey()
        {
            // m_key gets the opportunity object name, OpportunityId as its first part and the
            // fixed resource 17500 second part.
            m_key.ObjectName = ar.coe(19326); m_key.Value = OpportunityId.ToString() + ar.coe(17518) + ar.coe(17500);
        }

        /// <summary>
        /// Reconstruct an IOpportunity key
        /// </summary>
        internal void ReconstructMainKey(ref BridaTix.IOpportunity refData)
        {
            // Passes the object's own key to the static overload.
            ReconstructMainKey(ref refData, m_key.ToString());
        }

        /// <summary>
        /// Reconstruct an IOpportunity key
        /// </summary>
        internal static void ReconstructMainKey(ref BridaTix.IOpportunity refData, string sKey)
        {
			MxKey key = new MxKey(sKey);

            // Opportunity keys set the record's id and reset Opp_Number to 0; address book,
            // individual, client and contact keys set Client_Id and reset Contact_Number to 0 even
            // when the key carries a number; other keys throw MxKeyTypeException.
            if (key.IsForObject(ar.coe(19326))) //opportunity
            {
				refData.Opp_Id = key.Value1;
				refData.Opp_Number = 0;
			}
            else if (key.IsForObject(ar.coe(19318)) || key.IsForObject(ar.coe(17532)) || key.IsForObject(ar.coe(17420)) || key.IsForObject(ar.coe(17412)))
			{
				refData.Client_Id = key.Value1;
				refData.Contact_Number = 0;
			}
            else
                throw new MxKeyTypeException(sKey);
		}

        /// <summary>
        /// Reconstruct an IOpportunity search key
        /// </summary>
        internal void ReconstructMainSearchKey(ref BridaTix.IOppSearcher refData)
        {
            ReconstructMainSearchKey(ref refData, m_key.ToString());
        }

        /// <summary>
        /// Reconstruct an IOpportunity search key
        /// </summary>
        internal static void ReconstructMainSearchKey(ref BridaTix.IOppSearcher refData, string sKey)
        {
            MxKey key = new MxKey(sKey);

            if (key.IsForObject(ar.coe(19326))) //opportunity
            {
                // Same choice as ReconstructMainKey, with each pair of assignments placed between
                // SubFilterStart and SubFilterEnd calls on the searcher.
                refData.SubFilterStart(true, false);
                refData.Opp_Id = key.Value1;
                refData.Opp_Number = 0;
                refData.SubFilterEnd();
            }
            else if (key.IsForObject(ar.coe(19318)) || key.IsForObject(ar.coe(17532)) || key.IsForObject(ar.coe(17420)) || key.IsForObject(ar.coe(17412)))
            { //address in various forms
                refData.SubFilterStart(true, false);
                refData.Client_Id = key.Value1;
                refData.Contact_Number = 0;
                refData.SubFilterEnd();
            }
            else
                throw new MxKeyTypeException(sKey);
        }

        /// <summary>
        /// Setup the mandatory fields based on a mandatory bit string
        /// </summary>
        internal void SetMandatoryFields(DefaultOpportunityEntry defaultOpportunity)
        {
            // Copies twelve mandatory flags from the default entry; the campaign and sales process
            // flags, which CheckMandatoryFields can set, are not copied.
            this.ContactName.m_bMandatory = defaultOpportunity.ContactName.m_bMandatory;
            this.Objective.m_bMandatory = defaultOpportunity.Objective.m_bMandatory;
            this.Comment.m_bMandatory = defaultOpportunity.Comment.m_bMandatory;
            this.Rating.m_bMandatory = defaultOpportunity.Rating.m_bMandatory;
            this.CloseDate.m_bMandatory = defaultOpportunity.CloseDate.m_bMandatory;
            this.NextAction.m_bMandatory = defaultOpportunity.NextAction.m_bMandatory;
            this.Product.m_bMandatory = defaultOpportunity.Product.m_bMandatory;
            this.Category.m_bMandatory = defaultOpportunity.Category.m_bMandatory;
            this.CompetitorAssigned.m_bMandatory = defaultOpportunity.CompetitorAssigned.m_bMandatory;
            this.PartnerAssigned.m_bMandatory = defaultOpportunity.PartnerAssigned.m_bMandatory;
            this.Reason.m_bMandatory = defaultOpportunity.Reason.m_bMandatory;
            this.CompletionComment.m_bMandatory = defaultOpportunity.CompletionComment.m_bMandatory;
        }

        /// <summary>
        /// Get the field ID from the field name.  This is a little bit more efficient than walking through
        /// fields in the DataFields table every time.
        /// </summary>
        internal int GetFieldId(string sFieldName)
        {
            // The map is built once per instance from MxFieldDef.GetMxFields and reused until
            // Reset sets it to null; Dictionary.Add throws if two definitions share a name.
            if (m_FieldNameToIdMap == null)
            {
                m_FieldNameToIdMap = new Dictionary<string, int>();
                foreach (MxFieldDef currentFieldDef in MxFieldDef.GetMxFields(null, null))
                {
                    m_FieldNameToIdMap.Add(currentFieldDef.FieldName, currentFieldDef.FieldId);
                }
            }

            // Unknown names give -1, which ReplaceSpecialCharacters treats as no field.
            if (m_FieldNameToIdMap.ContainsKey(sFieldName))
                return m_FieldNameToIdMap[sFieldName];
            else
                return -1;
        }

        /// <summary>
        /// Set the status name from the status code
        /// </summary>
        internal void SetStatusName(ResourceManager resourceManager)
        {
            // Same resource ids as GetStatusName but with the caller's resource manager; codes
            // outside 0 to 6 leave StatusName unchanged.
            switch (Status.m_iValue)
            {
                case 0:
                    StatusName.m_sValue = GetStringValue(resourceManager, ar.coe(51408));
                    break;
                case 1:
                    StatusName.m_sValue = GetStringValue(resourceManager, ar.coe(51435));
                    break;
                case 2:
                    StatusName.m_sValue = GetStringValue(resourceManager, ar.coe(51338));
                    break;
                case 3:
                    StatusName.m_sValue = GetStringValue(resourceManager, ar.coe(51372));
                    break;
                case 4:
                    StatusName.m_sValue = GetStringValue(resourceManager, ar.coe(51271));
                    break;
                case 5:
                    StatusName.m_sValue = GetStringValue(resourceManager, ar.coe(51299));
                    break;
                case 6:
                    StatusName.m_sValue = GetStringValue(resourceManager, ar.coe(51204));
                    break;
            }
        }

		#endregion //Internal Methods

		#region Pubilc Properties

		/// <summary>
		/// Marked mandatory by Reset; filled from the parent key or the stored record.
		/// </summary>
		public MxString ClientId;

        /// <summary>
        /// Range 0 to 59999; a contact parent key sets it to 0.
        /// </summary>
        public MxInteger ContactNumber;

        public MxString OpportunityId;

        public MxString ParentName;

        public MxString StrategyName;

        public MxString TeamName;			//  Opp Team Name

        public MxString Objective;

        public MxString Comment;

        public MxString Creator;

        public MxString ModifiedBy;

        public MxString CompletionComment;

        /// <summary>
        /// Checked range 0 to 8; CompareOpportunity can raise 0 or 1 to 2.
        /// </summary>
        public MxInteger Status;

        public MxInteger Reason;

        public MxDouble Cost;

        public MxDouble ActualRevenue;

        public MxDouble ForecastRevenue;

        public MxInteger ProbabilityClosing;

        public MxDateTime StartDate;

        /// <summary>
        /// CompareOpportunity writes it, time removed, to both Close_Date and Last_Modify_Date of
        /// the stored record.
        /// </summary>
        public MxDateTime CloseDate;

        public MxDateTime EstimatedCloseDate;

        /// <summary>
        /// Display value only: Last_Modify_Date, or Close_Date when that is empty.
        /// </summary>
        public MxDateTime DisplayCloseDate;

        public MxDateTime CreationDate;

        public MxDateTime LastModifyDate;

        public MxString Rating;

        /// <summary>
        /// Holds a user key; CompareOpportunity writes its Value as the stored Owner_Id.
        /// </summary>
        public MxString TeamLeader;

        /// <summary>
        /// Holds a strategy key whose Value is the numeric strategy id.
        /// </summary>
        public MxString Strategy;

        public MxString StatusName;

        public MxString ReasonName;

        public MxString ContactKey;

        public MxString NextAction;

        public MxString EstimatedNextAction;

        public MxString LostTo;

        public MxString ContactName;

        /// <summary>
        /// Holds a team key; an empty value means team 65535 in the stored record.
        /// </summary>
        public MxString Team;

        public MxString RevenueCurrencyKey;

        public MxDouble CorporateActualRevenue;

        public MxDouble CorporateForecastRevenue;

		public MxString CompetitorAssigned;

		public MxString PartnerAssigned;

		public MxString CampaignAssigned;

		public MxString CampaignName;

        public MxString SalesProcessKey;

        public MxString SalesProcessName;

		/// <summary>
		/// Age in days; CompareOpportunity recomputes it from StartDate and CloseDate.
		/// </summary>
		public MxIntegerAge OpportunityAge;

        public MxInteger Category;

        public MxInteger Product;

		public MxString ProductName;

        public MxString CategoryName;	 

		/// <summary>
		/// 0, 1 or 2, and 1 after Reset; a default entry can replace it.
		/// </summary>
		public MxInteger NotifyFlag;

        /// <summary>
        /// Stores monitoring users for notification
        /// </summary>
		public ArrayList MonitoringUsers;
		
        /// <summary>
		/// Set to true to use a UdfValueTable for unified note logging
        /// Set to false to use a UdfValueVector traditional note logging
		/// </summary>
        public bool UnifiedNoteLogging;

        #endregion //Public properties

    }
}
