// Int32 twin of MxInt64Key.cs.
using System;

namespace QuaneTec.Client.Object
{
	/// <summary>
	/// Holds an integer key in two forms: Id for code, and the packed Value (keyid, a tab, the
	/// decimal id) for the service. For keyid "User" and id 42, Value is the Base64 of "User\t42".
	/// An Id of 0 means no id.
	/// </summary>
	public abstract class MxInt32Key : MxKey
	{
		protected string keyid;
		public int Id { get; protected set; }

		public MxInt32Key(string keyid)
		{
			this.keyid = keyid;
		}

		public MxInt32Key(string keyid, string value)
		{
			this.keyid = keyid;
			if (!TryParse(value)) throw new MxException(string.Format("MxInt32Key, invalid key: {0}", value));
		}

		public MxInt32Key(string keyid, int id)
		{
			this.keyid = keyid;
			if (!Assign(id)) throw new MxException(string.Format("MxInt32Key, invalid key: {0}", id));
		}

		public override void Clear()
		{
			Id = 0;
			base.Clear();
		}

		public virtual bool Assign(int id)
		{
			// Zero is refused, because Clear uses 0 for a key with no value.
			if (id == 0) return false;

			Id = id;
			Value = MxKey.Pack(new string[] { keyid, "\t", Convert.ToString(id) });
			return true;
		}

		public override bool TryParse(string value)
		{
			if (string.IsNullOrEmpty(value)) return false;
			string[] comp;
			if (!MxKey.Unpack(out comp, value)) return false;
			if (!MxKey.IsForObject(comp, keyid)) return false;

			// Test #elements
			if (comp.Length != 2) return false;

			// A second part that is not a valid int throws here instead of returning false.
			Id = Convert.ToInt32(comp[1]);
			// The string is kept exactly as given, not repacked, and Equals compares this text.
			Value = value;
			return true;
		}

		public override string ToString()
		{
			// Shows the decimal Id rather than the packed text that the base class shows.
			if (HasValue) return string.Format("{0}", Id);
			return "NoValue";
		}
	}
}
