using System;

namespace QuaneTec.Client.Object
{
	// This was broken under inheritance and the behavior was preserved to do exactly the same as MxUidKey
	// when instantiated.
	// Refactored to remove 'DisplayName' and 'Assign' into derived class.

	/// <summary> Used by Security and 'user' targeted fields. </summary>
	public abstract class MxUidKeyBase : MxKey
	{
		public string Uid { get; protected set; }
		/// <summary>
		/// Having a value depends on Value only, not on Uid.
		/// </summary>
		public override bool HasValue { get { return Value != null; } }

		public MxUidKeyBase() : base() { }
		/// <summary>
		/// Calls the virtual Assign from the constructor, so the derived override runs before the
		/// derived constructor body. A failed assign leaves the key without a value.
		/// </summary>
		public MxUidKeyBase(string uid) : base()
		{
			Assign(uid);
		}

		public override void Clear()
		{
			Uid = null;
			base.Clear();
		}

		public abstract bool Assign(string uid);

		public override string ToString()
		{
			string ret;
			if (HasValue) ret = Uid;
			else ret = "NoValue";
			return ret;
		}
	}
}
