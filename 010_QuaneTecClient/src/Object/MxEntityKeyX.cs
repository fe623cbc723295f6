/*
 * Holds an entity key in one of two forms and converts it to and from JSON: a free Value string,
 * or a structured EntityType, Id and Number triple. Every Assign overload and both parsers call
 * Clear before writing, so one assignment never mixes with fields left from an earlier one. A
 * failed check returns false before Clear and leaves the key as it was. ParseJson routes JSON
 * objects into the Assign overloads, and BuildJson picks the JSON shape from which form is filled
 * and from the requested scope.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using QuaneTec.Client.Object;

using System;

namespace QuaneTec.Client.Object
{
	public sealed class MxEntityKeyX : MxObject
	{
		public String Value { get; private set; }
		public int EntityType { get; private set; }
		public string Id { get; private set; }
		public int Number { get; private set; }

		/// <summary>
		/// True when the structured form is usable (positive EntityType and non-empty Id) or Value
		/// is non-empty; Number plays no part in the test.
		/// </summary>
		public override bool HasValue {
			get
			{
				if (EntityType > 0 && !string.IsNullOrEmpty(this.Id)) {
					return true;
				}
				return !String.IsNullOrEmpty(Value);
			}
		}

		// CONSTRUCTORS
		public MxEntityKeyX() { }

		public MxEntityKeyX(string value)
		{
			this.Value = value;
		}

		/// <summary>
		/// A key built from the type alone has no value per HasValue, but BuildJson can still emit
		/// its EntityType when the scope asks for it.
		/// </summary>
		public MxEntityKeyX(int entityType)
		{
			this.EntityType = entityType;
		}

		/// <summary>
		/// Goes through the range-checked Assign, so an invalid triple such as number 70000 leaves
		/// every field at its default.
		/// </summary>
		public MxEntityKeyX(int entityType, string id, int number)
		{
			this.Assign(entityType, id, number);
		}


		public override MxObject Create()
		{
			throw new NotImplementedException();
		}

		public override void CloneTo(MxObject o)
		{
			throw new NotImplementedException();
		}

		public override void Clear()
		{
			Value = null;
			EntityType = 0;
			Id = null;
			Number = 0;
		}

		public bool TryParse(string value)
		{
			// Null or empty input is rejected without clearing; any other text replaces the whole
			// key as a Value, with no format check.
			if (string.IsNullOrEmpty(value))
				return false;
			Clear();
			this.Value = value;
			return true;
		}

		/// <summary>
		/// Copies all four fields from an MxEntityKey that has a value; otherwise the key stays
		/// cleared, and true is returned either way.
		/// </summary>
		public bool Assign<T>(T key) where T : MxEntityKey
		{
			Clear();
			if (key.HasValue) {
				this.Value = key.Value;
				this.EntityType = key.EntityType;
				this.Id = key.Id;
				this.Number = key.Number;
			}
			return true;
		}

		public bool Assign(string value, int? entityType, string id, int? number)
		{
			// Takes the most complete combination present, testing from all four down to Value
			// alone. Value survives only in the all-four case or when entityType is null: value
			// "K", type 3, id "A" and number null take the type-and-id branch and drop "K". There
			// is no range check here. The method returns false, leaving the key unchanged, only
			// when value and entityType are both null.
			var retv = true;
			if (value != null && entityType != null && id != null && number != null) {
				Clear();
				this.Value = value;
				this.EntityType = (int)entityType;
				this.Id = id;
				this.Number = (int)number;

			} else if (entityType != null && id != null && number != null) {
				Clear();
				this.EntityType = (int)entityType;
				this.Id = id;
				this.Number = (int)number;

			} else if (entityType != null && id != null) {
				Clear();
				this.EntityType = (int)entityType;
				this.Id = id;

			} else if (entityType != null) {
				Clear();
				this.EntityType = (int)entityType;

			} else if (value != null) {
				Clear();
				this.Value = value;

			} else {
				retv = false;
			}

			return retv;
		}

		public bool Assign(int entityType)
		{
			if (entityType <= 0)
				return false;
			Clear();
			this.EntityType = entityType;

			return true;
		}

		public bool Assign(int entityType, string id)
		{
			if (entityType <= 0 || string.IsNullOrEmpty(id))
				return false;
			Clear();
			this.EntityType = entityType;
			this.Id = id;

			return true;
		}

		public bool Assign(int entityType, string id, int number)
		{
			// Number must fit 0..65535, the ushort range; 65536, for example, fails and keeps the
			// existing key untouched.
			if (entityType <= 0 || string.IsNullOrEmpty(id) || number < 0 || number > ushort.MaxValue) {
				return false;
			}
			Clear();
			this.EntityType = entityType;
			this.Id = id;
			this.Number = number;

			return true;
		}

		public override bool Equals(object obj)
		{
			var key = obj as MxEntityKeyX;
			if (key == null) {
				return false;
			}
			// All four fields must match; Value and Id go through MX.CaselessSysEqual, while
			// EntityType and Number are compared exactly.
			if (!MX.CaselessSysEqual(key.Value, this.Value)) {
				return false;
			}
			if (key.EntityType != this.EntityType) {
				return false;
			}
			if (!MX.CaselessSysEqual(key.Id, this.Id)) {
				return false;
			}
			if (key.Number != this.Number) {
				return false;
			}

			return true;
		}

		public override string ToString()
		{
			string retv;
			if (this.HasValue) {
				// When both forms are filled, the structured text wins over Value; type 2, Id "X1"
				// and Number 0 give "EntityType:2, ID:X1, Number:0".
				if (EntityType > 0 && !string.IsNullOrEmpty(this.Id)) {
					retv = String.Format("EntityType:{0}, ID:{1}, Number:{2}", this.EntityType, this.Id, this.Number);
				} else {
					retv = Value;
				}
			} else {
				retv = "NoValue";
			}

			return retv;
		}

		internal override JToken BuildJson(Scope scope)
		{
			JToken jval;
			if (HasValue) {
				if (scope != null) {
					var jobj = new JObject();
					// Only the properties named in the scope are written, in scope order, and a
					// name outside the four known ones throws.
					foreach (var prop in scope.GetScope()) {
						if (MX.CaselessSysEqual("Value", prop)) {
							jobj.Add(prop, Json.StringTo(this.Value));
						} else if (MX.CaselessSysEqual("EntityType", prop)) {
							jobj.Add(prop, Json.IntegerTo(this.EntityType));
						} else if (MX.CaselessSysEqual("Id", prop)) {
							jobj.Add(prop, Json.StringTo(this.Id));
						} else if (MX.CaselessSysEqual("Number", prop)) {
							jobj.Add(prop, Json.IntegerTo(this.Number));
						} else {
							throw new NotImplementedException(String.Format("ERROR: invalid property of MxEntityKeyX: {0}", prop));
						}
					}
					jval = jobj;
				} else if( string.IsNullOrEmpty(this.Value) ) { 
					var jobj = new JObject();
					jobj.Add("EntityType", Json.IntegerTo(this.EntityType));
					jobj.Add("Id", Json.StringTo(this.Id));
					jobj.Add("Number", Json.IntegerTo(this.Number));
					jval = jobj;
				} else {
					jval = Json.StringTo(this.Value);
				}

			} else if (EntityType > 0) {
				// A key holding only a type is written as {EntityType} only when the scope asks
				// for it; otherwise nothing is emitted.
				if (scope != null && scope.Contains("EntityType")) {
					var jobj = new JObject();
					jobj.Add("EntityType", this.EntityType);
					jval = jobj;
				} else {
					jval = null;
				}
			} else {
				jval = null;
			}
			return jval;
		}

		internal override JToken BuildJsonScope(Scope scope)
		{
			throw new NotImplementedException("Todo: deprecate");
		}

		internal override Scope ParseJson(JToken jt, bool createScope = false)
		{
			Scope nsc = null;
			if (jt != null) {

				if (jt.Type == JTokenType.Object) {
					string nvalue = null;
					string nid = null;
					int netyp = 0;
					int nnum = 0;

					// The scope records each property name as written in the input, so the caller
					// learns which properties the object carried.
					if (createScope) {
						nsc = new Scope();
					}

					foreach (var prop in (JObject)jt) {
						if (MX.CaselessSysEqual(prop.Key, "Value")) {
							nvalue = Json.ToString(prop.Value);

						} else if (MX.CaselessSysEqual(prop.Key, "EntityType")) {
							netyp = Json.ToInteger(prop.Value);

						} else if (MX.CaselessSysEqual(prop.Key, "Id")) {
							nid = Json.ToString(prop.Value);

						} else if (MX.CaselessSysEqual(prop.Key, "Number")) {
							nnum = Json.ToInteger(prop.Value);

						} else {
							throw new NotImplementedException(String.Format("ERROR: invalid property of MxEntityKeyX: {0}", prop.Key));
						}
						if (createScope) {
							nsc.Add(prop.Key);
						}
					}

					// Value with type and Id uses the unchecked four-argument Assign, with Number
					// defaulting to 0 when absent. Type and Id without Value use the range-checked
					// overload. Anything less, including an object with only Value, clears the
					// key.
					if (nvalue != null && netyp != 0 && nid != null) {
						Assign(nvalue, netyp, nid, nnum);

					} else if (netyp != 0 && nid != null) {
						Assign(netyp, nid, nnum);

					} else {
						Clear();
					}

				} else if (jt.Type == JTokenType.String) {
					// A bare JSON string becomes the Value form; any other token type, and a null
					// token, clear the key.
					Clear();
					this.Value = Json.ToString(jt);
				} else {
					Clear();
				}
			} else {
				Clear();
			}

			return nsc;

		}

	}
}
