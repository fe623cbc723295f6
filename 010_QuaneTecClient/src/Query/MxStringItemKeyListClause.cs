/*
 * Query clause over a field that holds a list of string item keys. Values parsed from JSON are
 * built with the clause's schema and appended to Items. BuildJson writes back at most one list, in
 * the shape {Code: {OP: [...]}}.
 */
using QuaneTec.Client.Object;

using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;


namespace QuaneTec.Client.Query
{
	public class MxStringItemKeyListClause : MxFieldClause<MxStringItemKeyList>
	{
		public MxStringItemKeyListSchema Schema { get; protected set; }

		// Constructor
		public MxStringItemKeyListClause(MxStringItemKeyListSchema sch, string scode, string op)
			: base(scode, op)
		{
			Schema = sch;
		}

		public MxStringItemKeyListClause(string scode, string op)
			: base(scode, op)
		{
			Schema = null;
		}

		public MxStringItemKeyListClause(string scode, string op, MxStringItemKeyList value): base(scode, op)
		{
			Schema = null;
			Add(value);
		}

		// Methods
		protected void Add(MxStringItemKeyList v)
		{
			if (this.Items == null) {
				this.Items = new List<MxStringItemKeyList>();
			}
			this.Items.Add(v);
		}


		public override string ToString()
		{
			string vstr;
			var cnt = this.Count;
			if (cnt == 0) {
				vstr = "(null)";
			} else {
				vstr = Items[0].ToString();
			}

			// Code "Tags" and OP "$in" with no list give "Tags:{$in:(null)}"; the doubled braces
			// are literal braces in the format string.
			return string.Format("{0}:{{{1}:{2}}}", Code, OP, vstr);
		}


		internal override JToken BuildJson(Scope scope, bool attrb = false)
		{
			// Only a single list can be written; more than one throws NotSupportedException.
			if (Count > 1)
				throw new NotSupportedException();

			JToken jval;
			if (Count == 1) {
				if (Items[0].HasValue) {
					var jarr = new JArray();
					foreach (var item in Items[0].Items) {
						if (item.HasValue) {
							// Items without a value are kept as JSON null, so positions in the
							// array are preserved.
							jarr.Add(item.Value);
						} else {
							jarr.Add((JToken)null);
						}
					}
					jval = jarr;
				} else {
					jval = null;
				}
			} else {
				jval = null;
			}

			// The operator property is always written, holding null when there is no list or the
			// list has no value.
			var jobj = new JObject();
			jobj.Add(this.Code, new JObject(new JProperty(this.OP, jval)));
			return jobj;
		}

		protected override void DeserializeAttribute(string attr, JToken jt)
		{
			throw new NotImplementedException();
		}

		protected override void DeserializeValue(JToken jt)
		{
			// The new list gets this clause's Schema, which is null when the clause was built
			// without one.
			var sikl = new MxStringItemKeyList(Schema);
			sikl.ParseJson(jt);
			Add(sikl);
		}
	}
}
