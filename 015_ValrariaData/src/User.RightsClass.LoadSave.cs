/*
 * Copies a user's rights between a BridaTix.IUsers record and the members of RightsClass, each
 * held in that member's m_iValue. Load reads the record's fields straight across, then widens an
 * export right of 1 to 15. It also takes MaxUDRights from the first element of an array field.
 * Save walks the same fields in the same order and writes each back only when FieldPublicEqual
 * returns true, threading one ref flag through every call. Save compares against whatever the
 * members hold at that moment, whether they came from Load or were set since.
 */
using System;
using System.Web;

namespace Valraria.Data
{
	//===================================================================
	//  Class User
	//===================================================================
	#region Class User

	public partial class User : AppMember
	{
		#region Class RightsClass

		public partial class RightsClass : MxAbObject
		{
			/// <summary>
			/// Fills every member from r in one pass, with no checks on range. So after it runs,
			/// each member mirrors the record except for the transfer export right and MaxUDRights,
			/// which get the handling below.
			/// </summary>
			internal void Load(BridaTix.IUsers r)
			{
				ApptRights.m_iValue = r.Appt_Rights;
				RightsClient.m_iValue = r.Rights_Client;
				RightsContact.m_iValue = r.Rights_Contact;
				RightsDesc.m_iValue = r.Rights_Desc;
				RightsDescSet.m_iValue = r.Rights_Desc_Set;
				RightsNotes.m_iValue = r.Rights_Notes;
				RightsDates.m_iValue = r.Rights_Dates;
				RightsAltAddr.m_iValue = r.Rights_Alt_Addr;
				RightsLetters.m_iValue = r.Rights_Letters;
				ClientCMergeRights.m_iValue = r.Client_CMerge_Rights;
				ClientIMergeRights.m_iValue = r.Client_IMerge_Rights;
				ContactMergeRights.m_iValue = r.Contact_Merge_Rights;
				AltAddrMergeRights.m_iValue = r.Alt_Addr_Merge_Rights;
				// The widening below runs after this copy, so the object can hold 15 while the
				// record still holds 1. On the next write-back, that difference is passed to FieldPublicEqual
				// like any other field.
				RightsTransferExport.m_iValue = r.Rights_Transfer_Export;

				// An export right of 1 is widened to 15.
				MxBitMaster iRightsTransferExport = RightsTransferExport;
				// Only 0 and 1 are matched. Any other stored value, for example 3 or 15, falls
				// through the switch and is kept as read.
				switch( iRightsTransferExport.m_iValue )
				{
					// Zero is listed only to show it stays zero. Removing this case would change
					// nothing.
					case 0:
						break;
					case 1:
						iRightsTransferExport.m_iValue = 15;
						break;
				}


				// The copying resumes here after the export special case, so the members below are
				// read exactly as stored.
				RightsStrategyLib.m_iValue = r.Rights_Strategy_Lib;
				RightsOpportunities.m_iValue = r.Rights_Opportunities;
				RightsMarketingLib.m_iValue = r.RightsMarketingLib;
				RightsQuota.m_iValue = r.Rights_Quota;
				RightsDashboard.m_iValue = r.Rights_Dashboard;
				RightsProductCatalog.m_iValue = r.Rights_ProductCatalog;
				RightsLead.m_iValue = r.Rights_Lead;
				RightsCampaigns.m_iValue = r.Rights_Campaigns;
				RightsOrderDesk.m_iValue = r.Rights_OrderDesk;
				RightsCustomerService.m_iValue = r.Rights_CustomerService;
				RightsKnowledgeBase.m_iValue = r.Rights_KnowledgeBase;
				RestrictGroupEdit.m_iValue = r.Restrict_Group_Edit;
				NoUpdateOtherNotes.m_iValue = r.No_Update_Other_Notes;
				RightsUsers.m_iValue = r.Rights_Users;
				Disabled.m_iValue = r.Disabled;
				// From here the member names differ from the record's field names. ReadAccess
				// reads User_ReadAccess, MgrCurrencies reads CurrencyManagment,
				// RightsActionPlanLibrary reads Rights_Action_Plan and RightsPrintDest reads
				// Rights_Printing. Save uses the same pairs, so a rename must be made in both
				// methods.
				ReadAccess.m_iValue = r.User_ReadAccess;
				OutlookSynchronization.m_iValue = r.OutlookSynchronization;
				MgrCurrencies.m_iValue = r.CurrencyManagment;
				RightsAccounting.m_iValue = r.Rights_Accounting;
				RightsActionPlanLibrary.m_iValue = r.Rights_Action_Plan;
				RightsPrintDest.m_iValue = r.Rights_Printing;

				// The value is reset first so that an empty array leaves MaxUDRights at 0 instead
				// of a value kept from an earlier Load.
				MaxUDRights.m_iValue = 0;
				// The cast throws InvalidCastException if the field does not hold an array. If the
				// cast yields null, the foreach throws NullReferenceException.
				foreach ( object n in (System.Array)r.Max_UD_Rights )
				{
					// Only the first element is used, and the break ends the loop at once. An
					// array holding 5 and 9 gives 5. Convert.ToInt16 throws OverflowException for
					// a number outside -32768 to 32767, and throws if the element cannot be
					// converted at all.
					MaxUDRights.m_iValue = System.Convert.ToInt16( n );
					break;
				}
			}
			/// <summary>
			/// Writes each right back to the record, one field at a time. A field is assigned only
			/// when FieldPublicEqual returns true for that pair of values. The same f is passed by reference to
			/// every call, so it carries across all fields of the record. Disabled is written as it
			/// stands, with the login bits it was loaded or set with.
			/// </summary>
			internal void Save(BridaTix.IUsers r, ref bool f)
			{
				// The record's value is passed first and the member's second, in every call below.
				// This method never assigns f itself, so any change to it comes from
				// FieldPublicEqual.
				if(FieldPublicEqual(r.Appt_Rights, ApptRights.m_iValue, ref f))
				{
					r.Appt_Rights = ApptRights.m_iValue;
				}
				if(FieldPublicEqual(r.Rights_Client, RightsClient.m_iValue, ref f))
				{
					r.Rights_Client = RightsClient.m_iValue;
				}
				if(FieldPublicEqual(r.Rights_Contact, RightsContact.m_iValue, ref f))
				{
					r.Rights_Contact = RightsContact.m_iValue;
				}
				if(FieldPublicEqual(r.Rights_Desc, RightsDesc.m_iValue, ref f))
				{
					r.Rights_Desc = RightsDesc.m_iValue;
				}
				if(FieldPublicEqual(r.Rights_Desc_Set, RightsDescSet.m_iValue, ref f))
				{
					r.Rights_Desc_Set = RightsDescSet.m_iValue;
				}
				if(FieldPublicEqual(r.Rights_Notes, RightsNotes.m_iValue, ref f))
				{
					r.Rights_Notes = RightsNotes.m_iValue;
				}
				if(FieldPublicEqual(r.Rights_Dates, RightsDates.m_iValue, ref f))
				{
					r.Rights_Dates = RightsDates.m_iValue;
				}
				if(FieldPublicEqual(r.Rights_Alt_Addr, RightsAltAddr.m_iValue, ref f))
				{
					r.Rights_Alt_Addr = RightsAltAddr.m_iValue;
				}
				if(FieldPublicEqual(r.Rights_Letters, RightsLetters.m_iValue, ref f))
				{
					r.Rights_Letters = RightsLetters.m_iValue;
				}
				if(FieldPublicEqual(r.Client_CMerge_Rights, ClientCMergeRights.m_iValue, ref f))
				{
					r.Client_CMerge_Rights = ClientCMergeRights.m_iValue;
				}
				if(FieldPublicEqual(r.Client_IMerge_Rights, ClientIMergeRights.m_iValue, ref f))
				{
					r.Client_IMerge_Rights = ClientIMergeRights.m_iValue;
				}
				if(FieldPublicEqual(r.Contact_Merge_Rights, ContactMergeRights.m_iValue, ref f))
				{
					r.Contact_Merge_Rights = ContactMergeRights.m_iValue;
				}
				if(FieldPublicEqual(r.Alt_Addr_Merge_Rights, AltAddrMergeRights.m_iValue, ref f))
				{
					r.Alt_Addr_Merge_Rights = AltAddrMergeRights.m_iValue;
				}
				if(FieldPublicEqual(r.Rights_Transfer_Export, RightsTransferExport.m_iValue, ref f))
				{
					r.Rights_Transfer_Export = RightsTransferExport.m_iValue;
				}
				if(FieldPublicEqual(r.Rights_Strategy_Lib, RightsStrategyLib.m_iValue, ref f))
				{
					r.Rights_Strategy_Lib = RightsStrategyLib.m_iValue;
				}
				if(FieldPublicEqual(r.Rights_Opportunities, RightsOpportunities.m_iValue, ref f))
				{
					r.Rights_Opportunities = RightsOpportunities.m_iValue;
				}
				if(FieldPublicEqual(r.RightsMarketingLib, RightsMarketingLib.m_iValue, ref f))
				{
					r.RightsMarketingLib = RightsMarketingLib.m_iValue;
				}
				if(FieldPublicEqual(r.Rights_Quota, RightsQuota.m_iValue, ref f))
				{
					r.Rights_Quota = RightsQuota.m_iValue;
				}
				if(FieldPublicEqual(r.Rights_Dashboard, RightsDashboard.m_iValue, ref f))
				{
					r.Rights_Dashboard = RightsDashboard.m_iValue;
				}
				if(FieldPublicEqual(r.Rights_ProductCatalog, RightsProductCatalog.m_iValue, ref f))
				{
					r.Rights_ProductCatalog = RightsProductCatalog.m_iValue;
				}
				if(FieldPublicEqual(r.Rights_Lead, RightsLead.m_iValue, ref f))
				{
					r.Rights_Lead = RightsLead.m_iValue;
				}
				if(FieldPublicEqual(r.Rights_Campaigns, RightsCampaigns.m_iValue, ref f))
				{
					r.Rights_Campaigns = RightsCampaigns.m_iValue;
				}
				if(FieldPublicEqual(r.Rights_OrderDesk, RightsOrderDesk.m_iValue, ref f))
				{
					r.Rights_OrderDesk = RightsOrderDesk.m_iValue;
				}
				if(FieldPublicEqual(r.Rights_CustomerService, RightsCustomerService.m_iValue, ref f))
				{
					r.Rights_CustomerService = RightsCustomerService.m_iValue;
				}
				if(FieldPublicEqual(r.Rights_KnowledgeBase, RightsKnowledgeBase.m_iValue, ref f))
				{
					r.Rights_KnowledgeBase = RightsKnowledgeBase.m_iValue;
				}
				if(FieldPublicEqual(r.Restrict_Group_Edit, RestrictGroupEdit.m_iValue, ref f))
				{
					r.Restrict_Group_Edit = RestrictGroupEdit.m_iValue;
				}
				if(FieldPublicEqual(r.No_Update_Other_Notes, NoUpdateOtherNotes.m_iValue, ref f))
				{
					r.No_Update_Other_Notes = NoUpdateOtherNotes.m_iValue;
				}
				if(FieldPublicEqual(r.Rights_Users, RightsUsers.m_iValue, ref f))
				{
					r.Rights_Users = RightsUsers.m_iValue;
				}
				if(FieldPublicEqual(r.Disabled, Disabled.m_iValue, ref f))
				{
					r.Disabled = Disabled.m_iValue;
				}
				if(FieldPublicEqual(r.User_ReadAccess, ReadAccess.m_iValue, ref f))
				{
					r.User_ReadAccess = ReadAccess.m_iValue;
				}

				if(FieldPublicEqual(r.OutlookSynchronization, OutlookSynchronization.m_iValue, ref f))
				{
					r.OutlookSynchronization = OutlookSynchronization.m_iValue;
				}

				// The record field CurrencyManagment is paired with the member MgrCurrencies, the
				// same pair Load reads.
				if(FieldPublicEqual(r.CurrencyManagment, MgrCurrencies.m_iValue, ref f))
				{
					r.CurrencyManagment = MgrCurrencies.m_iValue;
				}

				if(FieldPublicEqual(r.Rights_Accounting, RightsAccounting.m_iValue, ref f))
				{
					r.Rights_Accounting = RightsAccounting.m_iValue;
				}
				if(FieldPublicEqual(r.Rights_Action_Plan, RightsActionPlanLibrary.m_iValue, ref f))
				{
					r.Rights_Action_Plan = RightsActionPlanLibrary.m_iValue;
				}

				// Last field written. Every field Load copies has a matching comparison here
				// except MaxUDRights, which this method does not touch.
				if (FieldPublicEqual(r.Rights_Printing, RightsPrintDest.m_iValue, ref f))
				{
					r.Rights_Printing = RightsPrintDest.m_iValue;
				}
			}
			/// <summary>
			/// Overridden with an empty body, so a call with any key, null included, leaves every
			/// right unchanged.
			/// </summary>
			public override void ResetKey(string sKey) { }
		}
		#endregion
	}
	#endregion
}
