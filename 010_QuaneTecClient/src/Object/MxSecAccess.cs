using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaneTec.Client.Object
{
	/// <summary>
	/// List of uids granted access, where an empty list means no value. When the public key is
	/// present, it is the only element.
	/// </summary>
	public class MxSecAccess : MxValue, IEnumerable<MxUidKey>
	{
		public MxSecAccessSchema Schema { get; protected set; }
		protected List<MxUidKey> Uids;

		public override bool HasValue { get { return Count > 0; } }
		public override string DisplayValue { get; set; }

		public MxSecAccess()
		{
			Uids = new List<MxUidKey>();
		}

		/// <summary> @Internal Create an empty instance of the MxSecurityAccess object with the specified schema. </summary>
		public MxSecAccess(MxSecAccessSchema schema)
		{
			Schema = schema;
			Uids = new List<MxUidKey>();
		}

		public override void Clear()
		{
			Uids.Clear();
		}

		/// <summary> Fills an empty target with these uids; a target with uids keeps them. </summary>
		public override void CloneTo(MxObject v)
		{
			MxSecAccess v2 = v as MxSecAccess;
			if (v2 == null) throw new InvalidCastException();
			if (!v2.HasValue) v2.Uids.AddRange(Uids);
		}

		/// <summary> Add accessible uids. If the public uid is being added...the the list will be cleared first to keep a consistent state.
		/// Returns false if an entry already exists for the specified uid.
		/// </summary>
		public bool Add(MxUidKey key)
		{
			// Keys without a value are rejected.
			if (!key.HasValue) return false;

			// Adding a normal key drops the public state. A duplicate key returns false and the
			// list stays unchanged.
			if (!MX.CaselessSysEqual(MxUidKey.Public.Value, key.Value))
			{
				if (IsPublic) Uids.Clear();
				else if (Uids.Exists(k => k.Equals(key))) return false;
				Uids.Add(key); // the allow list..
			}
			else
			{
				// Adding the public key drops every other uid.
				Uids.Clear();
				Uids.Add(key);
			}

			return true;
		}

		public void MakePublic()
		{
			Uids.Clear();
			Uids.Add(MxUidKey.Public);
		}

		public bool IsPublic
		{
			get
			{
				// Public only when the list has exactly one element and it matches the public
				// value, compared caselessly.
				if (Count != 1) return false;

				return MX.CaselessSysEqual(Uids[0].Value, MxUidKey.Public.Value);
			}
		}

		public int Count
		{
			get { return Uids.Count; }
		}

		#region IEnumerable<MxUidKey> 

		public IEnumerator<MxUidKey> GetEnumerator()
		{
			// Yields nothing when the list is empty.
			if (HasValue)
			{
				foreach (MxUidKey k in Uids) yield return k;
			}
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		public override string ToString()
		{
			string ret;
			if (HasValue)
			{
				switch (Uids.Count)
				{
					case 1: if (IsPublic) ret = string.Format("[Public]");
						else ret = string.Format("[{0}]", Uids[0].ToString()); 
						break;
					case 2: ret = string.Format("[{0}, {1}]", Uids[0].ToString(), Uids[1].ToString()); break;
					// With more than two uids, only the first is shown, plus the count.
					default: ret = string.Format("[{0}, ...] Count:{1}", Uids[0].ToString(), Uids.Count); break;
				}
			}
			else ret = "NoValue";

			return ret;
		}
	}
}
