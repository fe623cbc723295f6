using System;
using System.Data.SqlClient;
using Valraria.Data;

namespace Valraria.Wireless {
	/// <summary>
	/// Type of field
	/// </summary>
	public struct MaxFieldType
	{
		/// <summary>
		/// These values act as the field kind code; a field is exactly one of them.
		/// </summary>
		public const int Simple = 0;				        // Normal field eg Contact.City
		public const int UDF = 1;                           // User defined field
        public const int SimpleTable = 2;                   // Table field eg AbEntry.Intl (if AbEntry.HomeIntlEnable->true)
        public const int Boolean = 3;                       // Boolean fiels eg Campaign.IsProspectContactCampaign

	}

	/// <summary>
	/// Owner names are upper-case tokens that name an owning record type.
	/// </summary>
	public struct MaxFieldOwnerType {
		public const string AbEntry = "ABENTRY";
		public const string Opportunity = "OPPORTUNITY";
		public const string CustomerCase = "CSCASE";
		public const string Task = "TASK";
		public const string Campaign = "CAMPAIGN";
	}

	/// <summary>
	/// -1 means the field is neither a UDF nor a common field; 1 and 2 say which table the field
	/// appears on.
	/// </summary>
	public struct MaxFieldUDFClass{
		/// <summary>Field not defined as UDF or common field</summary>
		public const int None = -1;
		/// <summary>UDF</summary>
		public const int Common = 0;
		/// <summary>Appears onthe Details table</summary>
		public const int Details = 1;
		/// <summary>Appears on the Essential table</summary>
		public const int Essential = 2;
	}


}
