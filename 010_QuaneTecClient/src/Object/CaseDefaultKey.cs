/*
 * Converts between a user uid and a default case entry id of the form Prefix + uid + Suffix, and
 * fills the key's Uid, Id, Number and Value together. TryParse reads a packed three-part key, and
 * Assign builds one from an id or a uid. Both keep the current-user marker unpacked.
 */
using System;

namespace QuaneTec.Client.Object
{
	/// <summary> Key of a user's default case entry. The id has the form '@uid.CS'. </summary>
	public class CaseDefaultKey : CaseKey
	{
		private const string Prefix = "@";
		private const string Suffix = ".CS";

		public string Uid { get; protected set; }

		public CaseDefaultKey() { }

		public CaseDefaultKey(string id, int number) : base(id, number) { }

		public override bool TryParse(string value)
		{
			bool ret = true;
			try
			{
				// The current-user marker is stored verbatim, with number 0.
				if (MxUidKey.CurrentUser.Equals(value))
				{
					Uid = value;
					Id = value;
					Number = 0;
					Value = value;
				}
				else
				{
					string[] comp;
					if (!MxKey.Unpack(out comp, value)) return false;

					// Test #elements
					if (comp.Length != 3) return false;

					// Test object name
					if (!MxKey.IsForObject(comp, ObjectName)) return false;

					if (!MX.StartWith(comp[1], Prefix) && !MX.EndWith(comp[1], Suffix)) return false;

					Value = value;
					Id = comp[1];
					// A non-numeric number makes Convert.ToInt32 throw, which the catch turns into
					// false.
					Number = Convert.ToInt32(comp[2]);
					Uid = Id2UserId(Id);
				}
			}
			catch { ret = false; }

			return ret;
		}

		public override bool Assign(string id, int number)
		{
			if (string.IsNullOrEmpty(id)) return false;

			if (MxUidKey.CurrentUser.Equals(id))
			{
				Uid = id;
				Id = id;
				Number = number;
				Value = id;
			}
			else if (MX.StartWith(id, Prefix))
			{
				string uid = Id2UserId(id);
				// Returns false when no uid lies between the markers.
				if (uid == null) return false;

				Uid = uid;
				Id = id;
				Number = number;
				Value = MxKey.Pack(new string[] { ObjectName + "\t" + id + "\t" + Convert.ToString(number) });
			}
			else
			{
				// Any other id is taken as a uid, so 'RNS' becomes id '@RNS.CS'.
				Uid = id;
				Id = UserId2Id(id);
				Number = number;
				Value = MxKey.Pack(new string[] { ObjectName + "\t" + Id + "\t" + Convert.ToString(number) });
			}

			return true;
		}

		public override string GetDefaultEntryUid()
		{
			return Id2UserId(Id);
		}

		public static string UserId2Id(string uid)
		{
			if (string.IsNullOrEmpty(uid)) return null;
			return Prefix + uid + Suffix;
		}

		public static string Id2UserId(string value)
		{
			if (!MX.StartWith(value, Prefix) || !MX.EndWith(value, Suffix)) return null;

			// '@RNS.CS' has length 7, so Substring(1, 3) gives 'RNS'; '@.CS' leaves an empty uid
			// and yields null.
			string uid = value.Substring(Prefix.Length, value.Length - Suffix.Length - Prefix.Length);
			if (string.IsNullOrEmpty(uid)) return null;

			return uid;
		}
	}
}
