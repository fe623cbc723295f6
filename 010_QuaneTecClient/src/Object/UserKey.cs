/*
 * Builds and reads user keys. Assign validates a uid and packs it with the "User" tag, and
 * TryParse accepts only a packed value that unpacks into two parts tagged "User".
 */
namespace QuaneTec.Client.Object
{
	using System;
	using MX = global::QuaneTec.Client.MX;

	/// <summary>
	/// Represents the unique ID of a User and provides methods to manipulate the key values.
	/// </summary>
	public class UserKey : MxUidKey
	{
		public UserKey() : base() { }

		public UserKey(string uid) : base(uid) { }

		public override bool Assign(string uid)
		{
			if (string.IsNullOrEmpty(uid))
				return false;

			// A uid must be 1 to 12 characters and must not start with a dot; for example "admin"
			// passes and ".sales" is rejected.
			if (uid.Length > 12)
				return false;

			if (uid.StartsWith("."))
				return false;

			Value = MxKey.Pack(new[] { "User", "\t", uid });
			Uid = uid;
			return true;
		}

		public override bool TryParse(string value)
		{
			try
			{
				if (!Unpack(out string[] packs, value))
					return false;

				if (packs.Length != 2)
					return false;

				if (!IsForObject(packs, "User"))
					return false;

				Value = value;
				Uid = packs[1];
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}
	}
}
