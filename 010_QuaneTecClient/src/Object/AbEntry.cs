namespace QuaneTec.Client.Object
{
	using System;

	using MX = global::QuaneTec.Client.MX;


	/// <summary>
	/// Represents an AbEntry address book entry object constructed from an AddressBookEntry service response.
	/// </summary>
	public class AbEntry : MxEntry<AbEntrySchema, AbEntryKey>
	{
		public AbEntry(AbEntrySchema sch)
			: base(sch) { }

		public override string ToString()
		{
			if (HasValue)
			{
				// The label comes from the first of key, companyName or lastName that has a value.
				if (HasPropertyValue("key")) return "Key=" + this.Key.ToString();
				if (HasPropertyValue("companyName")) return "CompanyName=" + this.Property("companyName").ToString();
				if (HasPropertyValue("lastName")) return "LastName=" + this.Property("lastName").ToString();
			}
			return base.ToString();
		}
	}
}
