namespace QuaneTec.Client.Object
{
	using System;
	using System.Linq;

	/// <summary>
	/// Represents an address entity object constructed from a Address service response.
	/// </summary>
	public class Address : MxEntry<AddressSchema, AddressKey>
	{
		public Address(AddressSchema sch)
			: base(sch) { }

		public override string ToString()
		{
			if (HasValue)
			{
				// The label comes from the first of key, addressLine1 or city that has a value.
				if (HasPropertyValue("key")) return "Key=" + this.Key.ToString();
				if (HasPropertyValue("addressLine1")) return "AddressLine1=" + this.Property("addressLine1").ToString();
				if (HasPropertyValue("city")) return "City=" + this.Property("city").ToString();
			}
			return base.ToString();
		}
	}
}
