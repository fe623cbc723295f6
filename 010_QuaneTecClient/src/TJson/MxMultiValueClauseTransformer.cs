/*
 * Converts between query clauses and JSON for a schema with named sub-properties. Serializing
 * walks a value clause down the schema by its field code, nesting multi-value properties as {code:
 * ...} and writing leaf fields as {id: {op: body}}; logical clauses become {op: [...]}. Parsing
 * treats each JSON key as a logical operator, $PHRASE or property name and joins the results under
 * an implicit $AND. Leaf values go to the MxValueClauseTransformer that CreateTransformer picks,
 * which subclasses can override.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Query;
using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson 
{
	/// <exclude />
	public abstract class MxMultiValueClauseTransformer : ClauseTransformer
	{
		public virtual MxValueClauseTransformer CreateTransformer(MxSchema sch, string scode = null)
		{
			MxValueClauseTransformer tf = null;

				 // The first matching is-test wins, so this order decides the transformer for a
				 // schema that passes several. List-of-string, string-enum and uid-key-enum
				 // schemas get a transformer with a null schema; no match returns null, which
				 // callers turn into an exception.
				 if (sch is MxStringSchema) { tf = new MxStringClauseTransformer((MxStringSchema)sch, null); }
			else if (sch is MxBooleanSchema) { tf = new MxBooleanClauseTransformer((MxBooleanSchema)sch, null); }
			else if (sch is MxUidObjectSchema) { tf = new MxUidKeyClauseTransformer((MxUidObjectSchema)sch, null); }
			else if (sch is MxUidKeySchema) { tf = new MxUidKeyClauseTransformer((MxUidKeySchema)sch, null); }
			else if (sch is MxDateTimeSchema) { tf = new MxDateTimeClauseTransformer((MxDateTimeSchema)sch, null); }
			else if (sch is MxInt32KeySchema) { tf = new MxInt32KeyClauseTransformer((MxInt32KeySchema)sch, null); }
			else if (sch is MxIntegerSchema) { tf = new MxIntegerClauseTransformer((MxIntegerSchema)sch, null); }
			else if (sch is MxRefLongSchema) { tf = new MxRefLongClauseTransformer((MxRefLongSchema)sch, null); }
			else if (sch is MxCurrencySchema) { tf = new MxCurrencyClauseTransformer((MxCurrencySchema)sch, null); }
			else if (sch is MxNumericSchema) { tf = new MxNumericClauseTransformer((MxNumericSchema)sch, null); }
			else if (sch is MxListSchema<string>) { tf = new MxStringClauseTransformer(null, null); }
			else if (sch is MxStringEnumSchema) { tf = new MxStringClauseTransformer(null, null); }
			else if (sch is MxUidKeyEnumSchema) { tf = new MxUidKeyClauseTransformer(null, null); }
			else if (sch is MxEntityKeySchema) { tf = new MxEntityKeyClauseTransformer((MxEntityKeySchema)sch, null); }
			else if (sch is MxEntityInt32KeySchema) { tf = new MxEntityInt32KeyClauseTransformer((MxEntityInt32KeySchema)sch, null); }

			 return tf;
		}

		/// <summary>
		/// A property missing from sch or a failed nested serialization returns false; only a
		/// clause that is neither a value nor a logical clause throws.
		/// </summary>
		public bool Serialize(MxMultiValueSchema sch, Clause from, ref JToken to)
		{
			bool good = false; 

			if (from is MxValueClause)
			{
				var vc = (MxValueClause)from;
				var fcode = vc.FCode;
				var scode = MX.ParseScode(ref fcode, sch.Code.ID);

				MxSchema subsch = null;

				if (sch.TryGetProperty(scode, out subsch))
				{
					// A multi-value sub-property with path left over recurses with the same clause
					// and nests the result as {scode: ...}.
					if (subsch is MxMultiValueSchema && fcode != null)
					{
						JToken sub = null;
						if (Serialize((MxMultiValueSchema)subsch, vc, ref sub))
						{
							to = new JObject(new JProperty(scode, sub));
							good = true;
						}
						else
						{
							good = false;
						}
					}
					else
					{
						good = SerializeClause(subsch, vc, ref to);
					}
				}
				else
				{
					good = false;
				}
			}
			else if (from is LogicalClause)
			{
				var lc = (LogicalClause)from;
				good = SerializeLogicalClause(lc.OP, lc.Clauses, ref to);
			} 
			else
			{
				throw new MxException("Query: Invalid format {0}", from.GetType().Name);
			}

			return good;
		}
		 
		bool SerializeClause(MxSchema sch, MxValueClause vc, ref JToken to)
		{
			JToken body = null;

			var mt = CreateTransformer(sch, null); 

			if (mt == null) { throw new MxException("ToDo"); }
			
			string idOp = sch.Code.ID;

			string rest = MX.GetRelative(vc.FCode, idOp); 
			
			Scope scope = null;
			// From compatibility level 208 the remainder joins the property name, so ID "phone"
			// with remainder "home" gives "phone/home"; below 208 the name stays "phone" and
			// "home" goes to the value transformer as a Scope.
			if ((int)sch.Environment.CompatibilityLevel >= 208)
			{
				if (rest != null)
				{
					idOp = idOp + "/" + rest;
				}
			}
			else
			{
				if (rest != null)
				{
					scope = new Scope(rest);
				}
			}
			if (!mt.SerializeObject(vc, scope, ref body)) { throw new MxException("ToDo"); }

			to = new JObject(
				new JProperty(idOp,
					new JObject(
						new JProperty(vc.OP, body))));	

			return true;
		}

		/// <summary>
		/// Each key of a JSON object adds one clause to an implicit $AND; operator keys match
		/// case-insensitively, while property names go to TryGetProperty as written.
		/// </summary>
		public bool Deserialize(MxMultiValueSchema sch, JToken from, ref Clause to)
		{ 
			Clause tc = null;

			var lc = new LogicalClause("$AND");

			if (from is JObject)
			{
				foreach (var kvPair in (JObject)from)
				{
					switch (kvPair.Key.ToUpper())
					{
						case "$AND":
						case "$OR":
						case "$NAND":
						case "$NOR":
						{
							if (kvPair.Value is JArray)
							{
								Clause c = null;
								// Array items go through the virtual Deserialize(JToken, ref
								// Clause), which the shown subclasses start from their root
								// schema, not from sch.
								if (DeserializeLogicalClause(kvPair.Key.ToUpper(), (JArray)kvPair.Value, ref c))
								{
									lc.Clauses.Add(c);
								}
								else
								{
									throw new MxException("Query: Invalid format {0}", kvPair.Key.ToUpper());
								}
							}
							else
							{
								throw new MxException("Query: Invalid format {0}", kvPair.Key.ToUpper());
							}
							break;
						}

						case "$PHRASE": // $PHRASE
							// DeserializePhraseClause returns false unless overridden, so $PHRASE
							// throws here by default.
							if (DeserializePhraseClause(kvPair.Key.ToUpper(), kvPair.Value, ref tc))
							{
								lc.Clauses.Add(tc);
							}
							else
							{
								throw new MxException("Query: Invalid format {0}", kvPair.Key.ToUpper());
							}
							break;

						default:
						{
							MxSchema subsch = null;
							if (sch.TryGetProperty(kvPair.Key, out subsch))
							{
								if (subsch is MxMultiValueSchema)
								{
									if (Deserialize((MxMultiValueSchema)subsch, kvPair.Value, ref tc))
									{
										lc.Clauses.Add(tc);
									}
									else
									{
										throw new MxException("Query: unknow error {0}", subsch.Code.FullID);
									}
								}
								else // can't be logical field 
								{  
									if (DeserializeFieldClause(subsch, MX.GetRelative(kvPair.Key, subsch.Code.ID), kvPair.Value, ref tc))
									{
										lc.Clauses.Add(tc);
									}
									else
									{
										throw new MxException("Query: unknow error {0}", subsch.Code.FullID);
									}
								}
							}
							else
							{
								throw new MxException("Query: unknown property {1} of {0}", kvPair.Key, sch.Code.FullID);
							}
							break;
						}
					}  // end of switch
				}

			}  // end of if
			else if (!Json.IsNull(from))
			{
				// A bare non-null value is read as a field clause on sch itself, with no vcode.
				if (DeserializeFieldClause(sch, null, from, ref tc))
				{
					lc.Clauses.Add(tc);
				}
				else
				{
					throw new MxException("Query: unknow error {0}", sch.Code.FullID);
				}
			}

			     // No clauses, as for an empty object or JSON null, give null and false; a single
			     // clause is returned unwrapped, and two or more stay under $AND.
			     if (lc.Clauses.Count == 0) { to = null; }
			else if (lc.Clauses.Count == 1) { to = lc.Clauses[0]; }  // return the first element
			else { to = lc; }

			return to != null;
		}

		/// <summary>
		/// Returns true or throws; a missing transformer or a rejected value both raise
		/// MxException.
		/// </summary>
		public bool DeserializeFieldClause(MxSchema sch, string vcode, JToken jclause, ref Clause to)
		{
			var mt = CreateTransformer(sch, null);

			if (mt == null)
			{
				throw new MxException("ERROR: internal error {0}({1}) - transformer", "", sch.Code.FullID);
			}

			Clause c = null;
			if (!mt.Deserialize(sch, vcode, jclause, ref c))
			{
				throw new MxException("Query: invalid format {0}({1}) {2}",vcode, sch.Code.FullID, "N/A");
			}

			to = c;
			return true;
		}

		/// <summary>
		/// Clauses that fail to serialize are dropped; with none left it returns false and leaves
		/// jt unchanged.
		/// </summary>
		public bool SerializeLogicalClause(string op, IEnumerable<Clause> clauses, ref JToken jt)
		{
			var ja = new JArray();

			foreach (var clause in clauses)
			{
				JToken j = null;
				if (Serialize(clause, ref j))
				{
					ja.Add(j);
				}
			}

			if (ja.Count == 0) { return false; }

			var jo = new JObject();
			jo.Add(op, ja);  // op to begin
			jt = jo;

			return true;
		}

		/// <summary>
		/// Failed items are skipped; no items gives null and false, and one item is returned
		/// without its operator, so {"$OR": [x]} becomes x.
		/// </summary>
		public bool DeserializeLogicalClause(string op, JArray jitems, ref Clause c)
		{
			var lc = new LogicalClause(op);

			foreach (JToken jitem in jitems)
			{
				Clause cc = null;
				if (Deserialize(jitem, ref cc))
				{
					lc.Clauses.Add(cc);
				}
			}

			     if (lc.Clauses.Count == 0) { c = null; }
			else if (lc.Clauses.Count == 1) { c = lc.Clauses[0]; }
			else { c = lc; }

			return c != null;
		}

		public virtual bool DeserializePhraseClause(string op, JToken value, ref Clause q)
		{
			return false;
		}
	}
}
