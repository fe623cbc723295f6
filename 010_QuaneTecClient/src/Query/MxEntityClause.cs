/*
 * Parses a JSON query object into a clause tree for entity fields. The first property of the
 * object decides the clause. A key starting with "$" is an operator. Any other key is a field
 * code, passed to the subclass's GetFieldClause, whose clause then parses its own value. Logical
 * operators take an array of objects and recurse through Deserialize for each property, so nesting
 * can go to any depth.
 */
using System;
using Newtonsoft.Json.Linq;

namespace QuaneTec.Client.Query
{
	// MxEntityClause: Base for Clauses linked to fields of an entity
	public abstract class MxEntityClause : Clause
	{
		public string Code { get; protected set; }

		public MxEntityClause() : base(null) { }

		public MxEntityClause(string scode) : base(null)
		{
			Code = scode;
		}


		// Base method, not supported
		internal override JToken BuildJson(Scope scope, bool attrb)
		{
			throw new NotImplementedException();
		}

		// Base method, not supported
		internal override void ParseJson(Newtonsoft.Json.Linq.JToken jt)
		{
			throw new NotImplementedException();
		}


		// *** Deserialization ***
		internal Clause Deserialize(JToken jt)
		{
			var jobj = jt as JObject;
			if (jobj == null)
				return null;

			// Only the first property is used; later properties are ignored, and an empty object
			// yields null.
			foreach (var prop in jobj) {
				return Deserialize(prop.Key, prop.Value);
			}

			return null;
		}

		protected virtual Clause Deserialize(string op, JToken jt)
		{
			if (op.StartsWith("$"))
				return DeserializeFieldless(op, jt);

			return DeserializeField(op, jt);
		}

		protected virtual Clause DeserializeField(string fscode, JToken jt)
		{
			var clse = this.GetFieldClause(fscode);
			clse.ParseJson(jt);
			return clse;
		}

		protected virtual Clause DeserializeFieldless(string op, JToken jt)
		{
			var uop = op.ToUpperInvariant();
			// Operator names match case-insensitively through ToUpperInvariant, but LogicalClause
			// receives the original spelling.
			if (uop == "$AND" || uop == "$OR" || uop == "$NAND" || uop == "$NOR") {
				return DeserializeLogical(op, jt as JArray);
			}

			throw new NotImplementedException();
		}

		protected Clause DeserializeLogical(string op, JArray jarr)
		{
			var ncls = new LogicalClause(op);
			foreach (var jelem in jarr) {
				var jobj = jelem as JObject;
				if (jobj == null)
					throw new MxException("Query: invalid query format");

				foreach (var prop in jobj) {
					// Every property of every element becomes its own subclause, so
					// [{"a":{...},"b":{...}}] yields two.
					ncls.Clauses.Add(Deserialize(prop.Key, prop.Value));
				}
			}

			// An array with no elements is rejected as an invalid query.
			if (ncls.Clauses.Count == 0)
				throw new MxException("Query: invalid query format");

			return ncls;
		}


		// QUERY FUNCTIONS
		protected abstract Clause GetFieldClause(string scode);
	}
}
