namespace QuaneTec.Client.Object
{
	using System;

	using MX = global::QuaneTec.Client.MX;

	/// <summary>
	/// Represents the unique ID of a User Group and provides methods to manipulate the key values.
	/// </summary>
	public class GroupKey : MxUidKeyBase
	{
		public GroupKey() : base() { }

		public GroupKey(string uid) : base(uid) { }

		/// <summary>
		/// A group uid must be 1 to 12 characters and must begin with "."; the leading dot is what
		/// separates it from a UserKey uid.
		/// </summary>
		public override bool Assign(string uid)
		{
			if (string.IsNullOrEmpty(uid))
				return false;

			if (uid.Length > 12)
				return false;

			if (!uid.StartsWith("."))
				return false;

			// On success Value and Uid are written together. On failure neither is changed.
			Value = MxKey.Pack(new[] { "Group", "\t", uid });
			Uid = uid;
			return true;
		}

		public override bool TryParse(string value)
		{
			try
			{
				// Any exception thrown while unpacking counts as a failed parse. Value and Uid
				// change only after every check has passed.
				if (!Unpack(out string[] packs, value))
					return false;

				if (packs.Length != 2)
					return false;

				if (!IsForObject(packs, "Group"))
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
