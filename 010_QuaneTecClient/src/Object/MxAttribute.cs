using System;
using System.Collections;
using System.Collections.Generic;

namespace QuaneTec.Client.Object
{
	/// <summary> A free set of named values (a schema entry's "attributes"); names match without regard to case. </summary>
	public class MxAttribute : MxObject, IEnumerable<KeyValuePair<string, object>>
	{
		protected Dictionary<string, object> values;

		public override bool HasValue { get { return values != null; } }

		public void SetValue(string name, object value)
		{
			if (values == null) values = new Dictionary<string, object>(new MX.CaselessSysComparer());
			values[name] = value;
		}

		/// <summary> Calls set with the named value converted to T; false, and no call, when it is absent or does not convert. </summary>
		public bool GetValue<T>(string name, Action<T> set)
		{
			object v;
			if (values == null || !values.TryGetValue(name, out v)) return false;
			var t = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			try { set(v == null ? default(T) : (T)Convert.ChangeType(v, t)); }
			catch (Exception e) when (e is InvalidCastException || e is FormatException) { return false; }
			return true;
		}

		public override void Clear() { values = null; }

		public override void CloneTo(MxObject o)
		{
			var a = o as MxAttribute;
			if (a == null) throw new InvalidCastException();
			if (!a.HasValue && HasValue) foreach (var kv in values) a.SetValue(kv.Key, kv.Value);
		}

		public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
		{
			return (values ?? new Dictionary<string, object>()).GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
