using System;

namespace QuaneTec.Client.Object
{
	/// <summary> Used by various entries that need user information stored with the uid and display name. (originally MxUidObject). </summary>
	public class MxUidKey : MxUidKeyBase
	{
		public static readonly MxUidKey Public;
		public static readonly MxUidKey CurrentUser;
		static MxUidKey()
		{
			// Public has the uid "*" and a fixed packed value. CurrentUser uses its marker as both
			// uid and value, unpacked.
			Public = new MxUidKey() { Uid = "*", Value = "VXNlcgkq" };
			CurrentUser = new MxUidKey() { Uid = "$CURRENTUSER()", Value = "$CURRENTUSER()" };
		}

		public string DisplayName { get; set; }

		public MxUidKey() : base() { }
		public MxUidKey(string uid) : base(uid) { }

		public override void Clear()
		{
			DisplayName = null; base.Clear();
		}

		public override bool TryParse(string value)
		{
			try
			{
				// The 'current user' marker is special
				if (MX.CaselessSysEqual(CurrentUser.Value, value))
				{
					// The marker is matched caselessly and then stored in its canonical form.
					Value = CurrentUser.Value;
					Uid = CurrentUser.Uid;
				}
				else
				{
					string[] comp;
					if (!MxKey.Unpack(out comp, value)) return false;

					// Test #elements
					if (comp.Length != 2) return false;

					// Test object name
					if (!MxKey.IsForObject(comp, "User", "Group")) return false;

					// Only two-part keys for "User" or "Group" reach this point. The uid is the
					// second part.
					Value = value;
					Uid = comp[1];
				}
			}
			catch { return false; }
			return true;
		}

		public override bool Assign(string uid)
		{
			// The 'current user' marker is special
			if (MX.CaselessSysEqual(CurrentUser.Uid, uid))
			{
				Value = CurrentUser.Value;
				Uid = CurrentUser.Uid;
			}
			else
			{
				if (string.IsNullOrEmpty(uid)) return false;
				// Uids longer than 12 characters are rejected. A uid starting with '.' is packed
				// as "Group", any other as "User".
				if (uid.Length > 12) return false;

				// ".101.Reps" is a uid group...
				// "RNS" is a user...
				Value = MxKey.Pack(new string[] { (uid.StartsWith(".") ? "Group" : "User"), "\t", uid });
				Uid = uid;
			}

			return true;
		}

		/// <summary>
		/// Returns the current-user marker when the uid matches this key's uid caselessly.
		/// Otherwise returns the packed value.
		/// </summary>
		public string Evaluate(string uid)
		{
			// Say the use asks the key with their uid... it should already 
			// tell them this!
			if (MX.CaselessSysEqual(uid, Uid)) return CurrentUser.Value;
			// Otherwise send back the uid -- this should be the *real* result
			// for all other users.
			return Value;
		}

		public static bool IsPublic(MxUidKey key)
		{
			return IsPublic(key.Uid);
		}

		/// <summary>
		/// With mxKey set, compares against the packed public value. Otherwise an empty string or
		/// "*" counts as public. Both comparisons are case-sensitive.
		/// </summary>
		public static bool IsPublic(string v, bool mxKey = false)
		{
			if (mxKey) return v == MxUidKey.Public.Value;
			return (v == "" || v == MxUidKey.Public.Uid);
		}

		public override string ToString()
		{
			string ret;
			if (!string.IsNullOrEmpty(DisplayName)) ret = string.Format("{0} ({1})", base.ToString(), DisplayName);
			else ret = base.ToString();

			return ret;
		}
	}
}
