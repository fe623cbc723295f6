namespace QuaneTec.Client.Object
{
	using System;
	using System.Diagnostics.CodeAnalysis;

	using MX = global::QuaneTec.Client.MX;

	/// <summary>
	/// Represents an AbEntry record's unique key value and provides methods 
	/// to Assign and extract individual components of the key.
	/// </summary>
	public class AbEntryKey : MxEntityKeyBase
	{
		internal const string DefaultType = "AbEntry";

		public AbEntryKey()
			: base(DefaultType)
		{
			EntityType = MX.EntityType.AddressBook;
		}

		public AbEntryKey(string id, int number)
			: base(DefaultType)
		{
			EntityType = MX.EntityType.AddressBook;
			if (!Assign(id, number)) throw new InvalidProgramException();
		}

		public override void Clear()
		{
			base.Clear();
			this.EntityType = MX.EntityType.AddressBook;
		}

		public override bool Assign(string id, int number)
		{
			return Assign(DefaultType, id, number);
		}
		/// <summary>
		/// Assign the key components for the given key type
		/// </summary>
		/// <param name="keyType"></param>
		/// <param name="id"></param>
		/// <param name="no"></param>
		/// <returns></returns>
		public bool Assign(string keyType, string id, int no)
		{
            // The key type must be Contact, Company, Individual or AbEntry, matched without regard
            // to case. Any other type is rejected.
            if ((MX.CaselessSysCompare(keyType, "Contact") != 0)
                && (MX.CaselessSysCompare(keyType, "Company") != 0)
                && (MX.CaselessSysCompare(keyType, "Individual") != 0)
                && (MX.CaselessSysCompare(keyType, DefaultType) != 0)
                ) return false;

            if (string.IsNullOrEmpty(id)) return false;

			// Numbering starts from 0 (ZERO) - numbers range up to 59,999

			if ((no < 0) || (no >= 60000)) return false;

			Id = id;
			Number = no;
			// A single string joined with tabs is packed, so a parse later splits it into three
			// parts: type, id and number.
			Value = MxKey.Pack(new[] { keyType + "\t" + id + "\t" + Convert.ToString(no) });
			return true;
		}

		/// <summary>
		/// Try to parse value to key value.
		/// </summary>
		/// <param name="value">Encoded(BASE64) value.</param>
		/// <returns>Key information.</returns>
		public override Boolean TryParse(string value)
		{
			Boolean success = true;
			try
			{
				if (!Unpack(out string[] packs, value)) return false;
				if (packs.Length != 3) return false;
				if (!IsForObject(packs, new[] { "Company", "Contact", "Individual", DefaultType })) return false;

				Value = value;
				Id = packs[1];
				// A number that is not numeric throws, and the method returns false. Value and Id
				// have already been overwritten by then.
				Number = Convert.ToInt32(packs[2]);
			}
			catch
			{
				success = false;
			}
			return success;
		}
	}

	/// <summary>
	/// Used for default AbEntry with user_id Non-case-sensitive
	/// </summary>
	public class AbEntryDefaultKey : AbEntryKey
	{
		/// <summary>
		/// This hides the inherited Uid, so the value read depends on the static type of the
		/// reference.
		/// </summary>
		public new string Uid { get; protected set; } = null;

		public AbEntryDefaultKey()
			: base()
		{
		}

		public AbEntryDefaultKey(string id, int number)
			: base(id, number)
		{

		}

		public override Boolean TryParse(string value)
		{
			Boolean success = true;
			try
			{
				// The current-user marker is kept as it stands, not packed, and always has number
				// 0.
				if (!MxUidKey.CurrentUser.Equals(value))
				{
					if (!Unpack(out string[] packs, value)) return false;
					if (packs.Length != 3) return false;
					if (!IsForObject(packs, DefaultType)) return false;
					// A packed default id must start with "@", which Id2UserId removes to produce
					// the uid.
					if (!MX.StartWith(packs[1], "@")) return false;

					Value = value;
					Id = packs[1];
					Number = Convert.ToInt32(packs[2]);
					Uid = Id2UserId(Id);
				}
				else
				{
					// default ab entry for current user
					Uid = value;
					Id = value;
					Number = 0;
					Value = value;
				}
			}
			catch
			{
				success = false;
			}

			return success;
		}

		public override Boolean Assign(string id, int number)
		{
			if (string.IsNullOrEmpty(id)) return false;

			if (MxUidKey.CurrentUser.Equals(id))
			{
				Uid = id; Id = id;
				Number = number;
				Value = id;
			}
			else if (MX.StartWith(id, "@"))
			{
				Uid = Id2UserId(id); Id = id;
				Number = number;
				Value = MxKey.Pack(new[] { DefaultType + "\t" + id + "\t" + Convert.ToString(number) });
			}
			else
			{
				Uid = id; Id = UserId2Id(id);
				Number = number;
				Value = MxKey.Pack(new[] { DefaultType + "\t" + Id + "\t" + Convert.ToString(number) });
			}
			return true;
		}

		public override string GetDefaultEntryUid()
		{
			return Id2UserId(Id);
		}

		/// <summary>
		/// Corresponding uid
		/// </summary>
		/// <param name="uid">uid</param>
		/// <returns>null if uid is empty</returns>
		public static string UserId2Id(string uid)
		{
			// An empty or null uid gives null, which is then packed as an empty id.
			if (string.IsNullOrEmpty(uid)) return null;
			return "@" + uid;
		}

		public static string Id2UserId(string value)
		{
			// The method returns null unless the value starts with "@". For example, "@jdoe" gives
			// "jdoe".
			if (!MX.StartWith(value, "@")) return null;
			return value.Substring(1);
		}
	}
}
