/*
 * Field clauses that hold one or more typed values under a field code and operator:
 * MxCurrencyClause for currency amounts, and MxListClause for generic lists with an extra OrNull
 * attribute. Both keep their values in the inherited Items list, which Add creates on first use.
 * Each JSON value is deserialized into a fresh object appended there.
 */
using QuaneTec.Client.Object;

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;


namespace QuaneTec.Client.Query
{
	public class MxCurrencyClause : MxFieldClause<MxCurrency>
	{
		public MxCurrencySchema Schema { get; protected set; }

		// Constructor
		public MxCurrencyClause(MxCurrencySchema sch, string scode, string op)
			: base(scode, op)
		{
			Schema = sch;
		}

		public MxCurrencyClause(string scode, string op)
			: base(scode, op)
		{
			Schema = null;
		}

		public MxCurrencyClause(string scode, string op, double value) : base(scode, op)
		{
			Schema = null;
			Add(new MxCurrency(value));
		}

		
		public MxCurrencyClause(string scode, string op, MxCurrency value) : base(scode, op)
		{
			Schema = null;
			Add(value);
		}

		public MxCurrencyClause(string scode, string op, IEnumerable<MxCurrency> values) : base(scode, op)
		{
			Schema = null;
			// Replaces Items with a new list copied from values; a null sequence throws from
			// ToList.
			Items = values.ToList();
		}

		// Methods
		protected void Add(MxCurrency v)
		{
			if (this.Items == null) {
				this.Items = new List<MxCurrency>();
			}
			this.Items.Add(v);
		}


		protected override void DeserializeAttribute(string attr, JToken jt)
		{
			throw new NotImplementedException();
		}

		protected override void DeserializeValue(JToken jt)
		{
			// Each JSON value becomes a separate MxCurrency appended to Items, so repeated calls
			// accumulate values.
			var cur = new MxCurrency();
			cur.ParseJson(jt);
			Add(cur);
		}
	}

	
	public class MxListClause<T> : MxFieldClause<MxList<T>>
	{
		public MxListSchema<T> Schema { get; protected set; }

		/// <summary>
		/// False unless set in code or by an "ornull" attribute in parsed JSON.
		/// </summary>
		public bool OrNull { get; set; }

		// Constructor
		public MxListClause(MxListSchema<T> sch, string scode, string op)
			: base(scode, op)
		{
			Schema = sch;
			OrNull = false;
		}

		public MxListClause(string scode, string op)
			: base(scode, op)
		{
			Schema = null;
			OrNull = false;
		}

		public MxListClause(string scode, string op, MxList<T> value): base(scode, op)
		{
			Schema = null;
			OrNull = false;

			// The caller's list is cloned into a new one, so later changes to it do not reach the
			// clause.
			var nlst = new MxList<T>();
			value.CloneTo(nlst);
			Add(nlst);
		}

		// Methods
		protected void Add(MxList<T> v)
		{
			if (this.Items == null) {
				this.Items = new List<MxList<T>>();
			}
			this.Items.Add(v);
		}

		protected override void DeserializeValue(JToken jt)
		{
			var olst = new MxList<T>();
			olst.ParseJson(jt);
			Add(olst);
		}

		protected override void DeserializeAttribute(string attr, JToken jt)
		{
			// Only the ornull attribute is understood, read as a JSON boolean; any other attribute
			// throws.
			if (MX.CaselessSysEqual("ornull", attr)) {
				OrNull = jt.ToObject<bool>();
				return;
			}
			throw new NotImplementedException();
		}
	}
}
