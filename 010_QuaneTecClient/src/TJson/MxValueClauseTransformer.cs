/*
 * Parses and writes the values of one leaf field in a query clause, delegating each single value
 * to an MxTransformer that the T property creates on first use unless one was passed in. Parsing
 * reads an {"$op": body} object, where body is a value, an array or a {"$body": ..., attribute:
 * ...} object.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using QuaneTec.Client.Query;
using QuaneTec.Client.Object;

namespace QuaneTec.Client.TJson 
{
	/// <exclude />
	public abstract class MxValueClauseTransformer : ClauseTransformer
	{
		// implement in the subclass 
		public abstract MxTransformer CreateTransformer();

		protected MxTransformer t = null;

		public MxValueClauseTransformer(MxTransformer t = null) 
		{ 
			this.t = t;
		}

		public override bool Serialize(Clause from, ref JToken to)
		{
			throw new NotImplementedException("Can't be called");
		}

		/// <summary>
		/// Always returns true: no items gives null, one serialized item gives that bare token, and
		/// otherwise an array, empty if every item failed.
		/// </summary>
		public bool SerializeObject(MxValueClause from, Scope scope, ref JToken to)
		{
			if (from.Count > 0) 
			{
				var ja = new JArray();
				foreach (MxObject mo in from)
				{
					JToken j = null;
					if(T.Serialize(scope, mo, ref j))
					{
						ja.Add(j);
					}
				}
				if (ja.Count == 1)
				{
					to = ja[0];
				}
				else
				{
					to = ja;
				}
			}
			else
			{
				to = null;
			}
			return true;
		}

		public override bool Deserialize(JToken from, ref Clause to)
		{ 
			return Deserialize(null, null, from, ref to);
		}

		/// <summary>
		/// Operator keys (starting with "$") are tried in order until one yields a clause; the
		/// first plain key returns at once, recursing with that key as vcode, so {"sub": {"$op":
		/// 1}} parses with vcode "sub". Non-objects give false.
		/// </summary>
		public virtual bool Deserialize(MxSchema sch, string vcode, JToken from, ref Clause to)
		{
			if (from is JObject)
			{ 
				foreach (KeyValuePair<string, JToken> kv in ((JObject)from))
				{
					if (kv.Key.StartsWith("$"))
					{ 
						// it could be {"$begins-with": or even {"=", &2543  etc
						var c = CreateClause(sch, sch != null ? sch.Code.FullID : null, kv.Key.ToUpper()) as MxValueClause;
						if (c != null && DeserializeBody(vcode, kv.Value, ref c)) 
						{
							to = c;
							return true;
						}
					}
					else // { "SYS_ID" : value }
					{
						return Deserialize(sch, kv.Key, kv.Value, ref to);
					}
				}
			}

			return false;
		}

		protected virtual bool DeserializeBody(string vcode, JToken from, ref MxValueClause to)
		{
			bool good = false;

			if (from is JObject)
			{
				// With a $body key, only $body sets the result and every other key becomes an
				// attribute; an object without $body is itself the value.
				if (((JObject)from).GetValue("$body", StringComparison.OrdinalIgnoreCase) != null)
				{		
					// process $body 	
					foreach (KeyValuePair<string, JToken> kv in ((JObject)from))
					{
						if (MX.CaselessSysEqual(kv.Key, "$body")) // $body
						{
							good = DeserializeValue(vcode, kv.Value, ref to);
						}
						else
						{
							DeserializeAttribute(kv.Key, kv.Value, ref to);
						}
					}
				}
				else 
				{
					// equal where FIELD sim JObject
					good = DeserializeValue(vcode, from, ref to);
				}
			}
			else
			{
				good = DeserializeValue(vcode, from, ref to);
			}

			return good;
		}

		protected virtual bool DeserializeValue(string vcode, JToken from, ref MxValueClause c)
		{
			MxObject mx = null;

			if (from is JArray)
			{
				foreach (JToken jp in ((JArray)from))
				{
					if (T.Deserialize(vcode, jp, ref mx))
					{ 
						c.AddItem(mx);
					}
					// Reset so each element's Deserialize call starts from null rather than the
					// previous element's object.
					mx = null;
				}
			}
			else // expect to be a value
			{ 
				if (T.Deserialize(vcode, from, ref mx))
				{ 
					c.AddItem(mx);
				}
			}
			
			if (c.Count == 0) { return false; }
			return true;
		}

		protected virtual void DeserializeAttribute(string attrb, JToken from, ref MxValueClause c)
		{
		}

		protected MxTransformer T
		{
			get 
			{
				if (t == null)
				{ 
					t = CreateTransformer(); 
				}
				return t;
			}
		}
	}
}
