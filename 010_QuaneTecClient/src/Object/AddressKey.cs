namespace QuaneTec.Client.Object
{
	using System;

	/// <summary>
	/// Represents an Address record's unique key value and provides methods to Assign and extract 
	/// individual components of the key.
	/// </summary>
	public class AddressKey : MxEntityKeyBase
	{
		public AddressKey()
			: base("Address")
		{
			EntityType = MX.EntityType.Address;
		}

		public AddressKey(string id, int number)
			: base("Address")
		{
			EntityType = MX.EntityType.Address;
			if (!Assign(id, number))
			{
				throw new InvalidProgramException();
			}
		}

		public override void Clear()
		{
			base.Clear();
			EntityType = MX.EntityType.Address;
		}

		/// <summary>
		/// Try to generate unique complete key.
		/// </summary>
		/// <param name="id">Main key.</param>
		/// <param name="no">2nd key.</param>
		/// <returns>Generate status, if failed, have not change originale value.</returns>
		public override Boolean Assign(string id, int no)
		{
			// The limit is 65635, not 59999 as for AbEntryKey. Numbers outside 0 to 65635 return
			// false before the base makes any change.
			if ((no < 0) || (no > 65635))
				return false;

			return base.Assign(id, no);
		}
	}
}
