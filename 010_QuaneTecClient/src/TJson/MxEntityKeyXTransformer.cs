/*
 * Converts between JSON and MxEntityKeyX values and supplies entity-specific transformers.
 * MxEntityKeyXTransformer accepts a whole key object or a single scalar whose meaning comes from
 * the field code. It collects the fields it finds and applies them through MxEntityKeyX.Assign.
 * Serialization writes the scope-selected properties or the bare Value. SalesTeamJsonTransformer
 * routes its Key field to an Int32 key transformer, and the last three classes only pass their
 * schema to MxEntityKeyTransformer.
 */
using System;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using QuaneTec.Client.Query;
using QuaneTec.Client.Object;


namespace QuaneTec.Client.TJson
{
	// Transformers for specific MxEntity types
	// Sales Objects
	public class SalesTeamJsonTransformer : MxEntityTransformer<SalesTeamSchema, SalesTeam>
	{
		public SalesTeamJsonTransformer(SalesTeamSchema sch, string scode) : base(sch, scode, "Key") { }

		public override MxTransformer GetTransformer(string scode, MxObject fld)
		{
			MxTransformer mtr;
			// Only a field that is an MxKey and is named Key gets the Int32 transformer, created
			// without a schema; every other field goes to the base lookup.
			if (fld is MxKey) {
				if (MX.CaselessSysEqual(scode, "Key")) {
					mtr = new MxInt32KeyTransformer(null);
				} else {
					mtr = base.GetTransformer(scode, fld);
				}
			} else {
				mtr = base.GetTransformer(scode, fld);
			}

			return mtr;
		}

		public override ClauseTransformer CreateClauseTransformer()
		{
			throw new NotImplementedException();
		}
	}

	internal class MxEntityKeyXTransformer : MxValueTransformer
	{
		public MxKeySchema Schema { get; protected set; }

		public MxEntityKeyXTransformer(MxKeySchema sch)
		{
			this.Schema = sch;
		}

		public override bool Deserialize(string code, JToken from, ref MxObject to)
		{
			MxEntityKeyX ekey;
			// An existing target must already be an MxEntityKeyX and is updated in place; with no
			// target, the schema creates one and it is handed back through to.
			if (to != null ) {
				ekey = to as MxEntityKeyX;
				if (ekey == null) {
					throw new MxException("ERROR: invalid cast MxEntityKeyXTransformer::Deserialize");
				}

			} else {
				to = ekey = Schema.CreateObject() as MxEntityKeyX;
			}
			return TransformJson(code, from, ref ekey);
		}

		public override bool Serialize(Scope scope, MxObject from, ref JToken to)
		{
			var ekey = from as MxEntityKeyX;			
			if (ekey == null) {
				throw new MxException("ERROR: invalid cast MxEntityKeyXTransformer::Serialize");
			}
			return TransformValue(scope, ekey, ref to);
		}

		public bool TransformJson(string code, JToken from, ref MxEntityKeyX to)
		{
			var retv = true;
			string nval = null;
			string nid = null;
			int? neta = null;
			int? nnum = null;

			if (!Json.IsNull(from)) {
				if (from.Type == JTokenType.Object) {
					// An unknown property sets the result to false but parsing continues; when any
					// field is found, the later Assign result replaces that flag.
					foreach (var prop in (JObject)from) {
						if (MX.CaselessSysEqual(prop.Key, "Value")) {
							nval = Json.ToString(prop.Value);

						} else if (MX.CaselessSysEqual(prop.Key, "EntityType")) {
							neta = Json.ToInt32(prop.Value);

						} else if (MX.CaselessSysEqual(prop.Key, "Id")) {
							nid = Json.ToString(prop.Value);

						} else if (MX.CaselessSysEqual(prop.Key, "Number")) {
							nnum = Json.ToInt32(prop.Value);

						} else {
							retv = false;
						}
					}

				} else if (from.Type == JTokenType.String) {
					// A scalar fills the field named by code, and a string with a null code is
					// taken as Value.
					if (code == null || MX.CaselessSysEqual("Value", code)) {
						nval = Json.ToString(from);

					} else if (MX.CaselessSysEqual("Id", code)) {
						nid = Json.ToString(from);

					} else {
						retv = false;
					}

				} else if (from.Type == JTokenType.Integer) {
					if (MX.CaselessSysEqual("EntityType", code)) {
						neta = Json.ToInteger(from);

					} else if (MX.CaselessSysEqual("Number", code)) {
						nnum = Json.ToInteger(from);

					} else {
						retv = false;
					}

				} else {
					retv = false;
				}
			}

			// Fields go through the four-argument Assign, so a lone Id or Number is rejected: code
			// "Number" with 7 gives Assign(null, null, null, 7), which returns false and leaves
			// the key unchanged. A JSON null assigns nothing and returns true.
			if (nval != null || neta != null || nid != null || nnum != null) {
				retv = to.Assign(nval, neta, nid, nnum);
			}

			return retv;
		}

		public bool TransformValue(Scope scope, MxEntityKeyX from, ref JToken to)
		{
			var retv = true;
			if (from.HasValue) {
				if (scope != null) {
					var jobj = new JObject();
					// Scope names outside the four known ones are skipped here, whereas
					// MxEntityKeyX.BuildJson throws on them.
					foreach (var prop in scope.GetScope()) {
						if (MX.CaselessSysEqual(prop, "Value")) {
							jobj.Add(prop, Json.StringTo(from.Value));
						} else if (MX.CaselessSysEqual(prop, "EntityType")) {
							jobj.Add(prop, Json.Int32To(from.EntityType));
						} else if (MX.CaselessSysEqual(prop, "ID")) {
							jobj.Add(prop, Json.StringTo(from.Id));
						} else if (MX.CaselessSysEqual(prop, "Number")) {
							jobj.Add(prop, Json.IntegerTo(from.Number));
						}
					}
					to = jobj;
				} else {
					// Without a scope only Value is written, even for a key that holds only the
					// structured form.
					to = Json.StringTo(from.Value);
				}
			} else {
				to = null;	// nulltype
			}

			return retv;
		}
	}


	// Specific MxEntity transformers using the EntityKeyTransformer
	internal class AbEntryKeyTransformer : MxEntityKeyTransformer
	{
		public AbEntryKeyTransformer(MxKeySchema sch) : base(sch) { }
	}
	internal class CaseKeyTransformer : MxEntityKeyTransformer
	{
		public CaseKeyTransformer(MxKeySchema sch) : base(sch) { }
	}
	internal class OpportunityKeyTransformer : MxEntityKeyTransformer
	{
		public OpportunityKeyTransformer(MxKeySchema sch) : base(sch) { }
	}
}
