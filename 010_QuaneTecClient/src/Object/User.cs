/*
 * Represents a user entry. ToString reports the key, else the display name, else the last name,
 * each with a colon label; it gives "(...)" when none of these is set and "NoValue" when the entry
 * is empty.
 */
namespace QuaneTec.Client.Object
{
	using System;

	/// <summary>
	/// User
	/// </summary>
	public class User : MxEntry<UserSchema, UserKey>
	{
		public User(UserSchema sch)
			: base(sch) { }

		public override string ToString()
		{
			string str;
			if (HasValue)
			{
				if (HasPropertyValue("key"))
				{ str = "Key:" + Key.ToString(); }
				else if (HasPropertyValue("displayName"))
				{ str = "DisplayName:" + Property("displayName").ToString(); }
				else if (HasPropertyValue("lastName"))
				{ str = "LastName:" + Property("lastName").ToString(); }
				else
				{ str = "(...)"; }
			}
			else
			{
				str = "NoValue";
			}
			return str;
		}

	}
}
