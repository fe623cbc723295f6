using System;

namespace Valraria.Wireless
{
	// Identifiers the mobile pages switch on. They are the address book's own ids (key field types, system
	// user-defined fields, appointment parents); their numbers are set here in the order the pages list them.

	/// <summary>The kinds of key field an address book entry's details show.</summary>
	public enum KeyFieldTypes
	{
		Identification = 1,
		ReportsTo,
		Territory,
		TerritoryStatus,
		AccountManager,
		FullReadAccess,
		ReadAccess,
		PartnerKey,
		LeadStatus,
		GroupTitle
	}

	/// <summary>The system user-defined fields the details and edit pages treat apart (the type ids the address book
	/// details page names; ReviewFlag and SyncID get distinct values of their own).</summary>
	public enum SystemUdfTypes
	{
		LeadStatus_CP = 57998,
		DistributionField = 59900,
		Category_CPN = 60030,
		DNSBY_CPN = 60031,
		ReviewFlag = 60100,
		SyncID = 60101
	}

	/// <summary>The appointment fields kept as detail fields.</summary>
	public enum EntrySystemFieldID
	{
		apptProduct = 1,
		apptCategory
	}

	/// <summary>What an appointment or task is linked to.</summary>
	public enum AppointmentParentType
	{
		AbEntry = 1,
		CompanyContact,
		Individual,
		Contact,
		Lead,
		CSCase,
		Opportunity
	}

	/// <summary>The lead filter of a saved search.</summary>
	public enum LeadsOnlyConst
	{
		Ignore = 0,
		Leads,
		Not_Leads,
		LeadsAndNot,
		My_Leads
	}

	/// <summary>Code ids of the field libraries the details page skips (the id of the user-name library is not in
	/// the tree; it is set here apart from the option-list codes 60001-60004 that Valraria.Data names).</summary>
	public enum UdfLibCode
	{
		Usernames = 60010
	}

	/// <summary>The address book entry types the details page tells apart by the entry's key
	/// (Valraria.Data.ObjectType.GetObjectType).</summary>
	public static class ABookConstants
	{
		public enum ObjectTypes
		{
			Company = Valraria.Data.ObjectType.COMPANYOBJECT,
			Individual = Valraria.Data.ObjectType.INDIVIDUALOBJECT
		}
	}
}
