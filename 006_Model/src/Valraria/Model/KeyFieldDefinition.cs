/*
 * Defines the schema, key and object types for a key field definition record, with a nested list
 * of groups whose items each carry their own list of elements. Each schema registers its
 * properties by field code in AddProperty, and its CreateObject builds the matching object type.
 * Each object's CreateProperty asks its schema for the field schema of a property code and lets
 * that schema create the value. Validation runs top down: the list schemas pass each item to the
 * item's own schema, and the record and item schemas hand the rest to DoValidate. Static helpers
 * map relation indexes to entity types and back, and the key type encodes and parses integer ids.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Valraria.Util;

namespace Valraria.Model
{
	#region schema
	public class KeyFieldDefinitionSchema : MxObjectSchema
	{
		/// <summary>
		/// Shared by every instance; the constructor stamps it as the schema version.
		/// </summary>
		public static readonly VersionInfo Version_Current = new VersionInfo(0, 2);

		public override string ValrariaType { get { return StringTable.GetString(65187); } }

		#region Enum Field
		/// <summary>
		/// List-valued field whose items are described by a GroupSchema built from this field's
		/// code plus "%6". The constructor makes it multi-select with no option.
		/// </summary>
		public class GroupEnumSchema : MxItemEnumSchema<GroupSchema>
		{
			public override string ValrariaType { get { return "r5"; } }
			public GroupEnumSchema(IAccessContext ctx, FieldCode code, string name = null)
				: base(ctx, code, name, new GroupSchema(ctx, new FieldCode(code, "%6"))) 
			{
				SingleSelect = false;
				HasOption = false;
			}
			/// <summary>
			/// The list type is checked first, so a T that both types satisfy gets the list field.
			/// Any other T yields default(T), which is null for reference types.
			/// </summary>
			public override T CreateObject<T>()
			{
				if (typeof(T).IsAssignableFrom(typeof(KeyFieldDefinitionObject.GroupEnumField)))
					return (T)(object)new KeyFieldDefinitionObject.GroupEnumField(this);
				else if (typeof(T).IsAssignableFrom(typeof(KeyFieldDefinitionObject.GroupObject)))
					return (T)(object)new KeyFieldDefinitionObject.GroupObject(Item);
				return default(T);
			}
			/// <summary>
			/// Rejects null or any value that is not an IWidgetEnumField, then lets each item's own
			/// schema validate it. The first failing item stops the loop and leaves msg as that
			/// item set it. An empty list passes.
			/// </summary>
			public override bool Validate(IValue v, ref string msg)
			{
				if (v == null || !typeof(IWidgetEnumField).IsAssignableFrom(v.GetType()))
					return false;
				foreach (IWidgetObject o in (IWidgetEnumField)v)
					if (!o.Schema.Validate(o, ref msg))
						return false;
				return true;
			}
		}
		#endregion
		
		#region Group
		/// <summary>
		/// Internal item schema for one group, built by GroupEnumSchema for its items.
		/// </summary>
		public class GroupSchema : MxMultiValueSchema
		{
			public override string ValrariaType { get { return "r4"; } }
			public GroupSchema(IAccessContext ctx, FieldCode code) : base(ctx, code) 
			{
				DefaultProperty = "7%1";
				Version = new VersionInfo(0, 1, true);
				Internal = true;
			}
			public override T CreateObject<T>()
			{
				if (typeof(T).IsAssignableFrom(typeof(KeyFieldDefinitionObject.GroupObject)))
					return (T)(object)new KeyFieldDefinitionObject.GroupObject(this);
				return default(T);
			}
			public override bool Validate(IValue v, ref string msg)
			{
				// The is test is false for null, so DoValidate only receives GroupObject values
				// here.
				return v is KeyFieldDefinitionObject.GroupObject && DoValidate(v as MxMultiValue, ref msg);
			}
			/// <summary>
			/// The "7%2" property holds an ElementEnumSchema, so each group carries its own element
			/// list. The "#6" property is marked not assignable.
			/// </summary>
			protected override void AddProperty(string propertyName, bool includeLabels)
			{
				Add(new FieldCode(Code, "7%1"), c => new StringSchema(AContext, c) { Queryable = new string[] { } }, propertyName);
				Add(new FieldCode(Code, "7%2"), c => new ElementEnumSchema(AContext, c), propertyName);
				Add(new FieldCode(Code, "#6"), c => new StringSchema(AContext, c) { Queryable = new string[] { }, Assignable = false }, propertyName);
			}
		}
		#endregion
		
		#region Multi Enum Field
		/// <summary>
		/// Element list field, built like GroupEnumSchema with an ElementSchema item under code
		/// plus "%6".
		/// </summary>
		public class ElementEnumSchema : MxItemEnumSchema<ElementSchema>
		{
			public override string ValrariaType { get { return "r6"; } }
			public ElementEnumSchema(IAccessContext ctx, FieldCode code, string name = null)
				: base(ctx, code, name, new ElementSchema(ctx, new FieldCode(code, "%6")))
			{
				SingleSelect = false;
				HasOption = false;
			}
			public override T CreateObject<T>()
			{
				if (typeof(T).IsAssignableFrom(typeof(KeyFieldDefinitionObject.ElementEnumField)))
					return (T)(object)new KeyFieldDefinitionObject.ElementEnumField(this);
				else if (typeof(T).IsAssignableFrom(typeof(KeyFieldDefinitionObject.ElementObject)))
					return (T)(object)new KeyFieldDefinitionObject.ElementObject(Item);
				return default(T);
			}
			public override bool Validate(IValue v, ref string msg)
			{
				// Unlike the group list, this one requires an ElementEnumField or a subtype, not
				// just any enum field.
				if (v == null || !typeof(KeyFieldDefinitionObject.ElementEnumField).IsAssignableFrom(v.GetType()))
					return false;
				// The foreach casts every item to ElementObject, so items must be of that type.
				foreach (KeyFieldDefinitionObject.ElementObject o in (KeyFieldDefinitionObject.ElementEnumField)v)
					if (!o.Schema.Validate(o, ref msg))
						return false;
				return true;
			}
		}
		/// <summary>
		/// Internal item schema for one element; its default property is the key registered in
		/// AddProperty.
		/// </summary>
		public class ElementSchema : MxMultiValueSchema
		{
			public override string ValrariaType { get { return "r5"; } }
			public ElementSchema(IAccessContext ctx, FieldCode code)
				: base(ctx, code) 
			{
				DefaultProperty = "*%4";
				Version = new VersionInfo(0, 1, true);
				Internal = true;
			}
			public override T CreateObject<T>()
			{
				if (typeof(T).IsAssignableFrom(typeof(KeyFieldDefinitionObject.ElementObject)))
					return (T)(object)new KeyFieldDefinitionObject.ElementObject(this);
				return default(T);
			}
			protected override void AddProperty(string propertyName, bool includeLabels)
			{
				// The "*%4" key property creates FieldCodeKey instances through the factory passed
				// to KeySchema.
				var k = Add(new FieldCode(Code, "*%4"), c => new KeySchema("9 0", AContext, c,
					c1 => new FieldCodeKey(c1)) { Queryable = new string[] { } }, propertyName);
				Add(new FieldCode(Code, "FD"), c => new SchemaSchema(AContext, c) { Assignable = true }, propertyName);
				Add(new FieldCode(Code, "H+"), c => new StringSchema(AContext, c) { Queryable = new string[] { } }, propertyName);
				Add(new FieldCode(Code, "#6"), c => new StringSchema(AContext, c) { Queryable = new string[] { }, Assignable = false }, propertyName);
			}
			public override bool Validate(IValue v, ref string msg)
			{
				// Only null is rejected here; any other value is handed to DoValidate after an as
				// cast to MxMultiValue.
				if (v == null)
					return false;
				return DoValidate(v as MxMultiValue, ref msg);
			}
		}
		#endregion
		
		/// <summary>
		/// Maps a relation index to an entity type number: 0 through 5 give Contact, 6 gives
		/// Group1, 7 gives Group2, and 8 gives Case. Any other value is returned unchanged, so 3
		/// gives (int)EntityType.Contact and 12 gives 12.
		/// </summary>
		public static int RelatedToEntityType(int i)
		{
			switch (i)
			{
				case 0:
				case 1:
				case 2:
				case 3:
				case 4:
				case 5:
					return (int)EntityType.Contact;
				case 6:
					return (int)EntityType.Group1;
				case 7:
					return (int)EntityType.Group2;
				case 8:
					return (int)EntityType.Case;
			}
			return i;
		}
		/// <summary>
		/// Reverse of RelatedToEntityType. Contact yields the six indexes 0 to 5, while Group1,
		/// Group2 and Case each yield one. For example, Group2 yields [7], and
		/// RelatedToEntityType(7) gives Group2 again. Unlike the forward map, an unlisted value
		/// throws MxNotSupportedException.
		/// </summary>
		public static IEnumerable<int> EntityType2RelatedTo(int i)
		{
			var c = new List<int>();
			switch (i)
			{
				case (int)EntityType.Contact:
					foreach (int v in new int[] { 0, 1, 2, 3, 4, 5 })
						c.Add(v);
					break;
				case (int)EntityType.Group1:
					c.Add(6);
					break;
				case (int)EntityType.Group2:
					c.Add(7);
					break;
				case (int)EntityType.Case:
					c.Add(8);
					break;
				default:
					throw new MxNotSupportedException("EntityType", "@K%1", i.ToString());
			}
			return c;
		}
		
		/// <summary>
		/// Backs KeyFieldDefinitionObject.DisplayValue. It returns an empty string for a null
		/// object or when "2Q%4" has no value; otherwise it returns that string property's Value.
		/// </summary>
		public string GetDisplayValue(KeyFieldDefinitionObject o)
		{
			if (o == null)
				return "";
			if (o.HasPropertyValue("2Q%4"))
				return o.Property<IStringValue>("2Q%4").Value;
			return "";
		}

		/// <summary>
		/// Top-level entry schema: it is not internal and is stamped with Version_Current.
		/// </summary>
		public KeyFieldDefinitionSchema(IAccessContext ctx, FieldCode code) : base(ctx, code) 
		{
			Version = Version_Current;
			Internal = false;
			Entry = true;
		}
		public override T CreateObject<T>()
		{
			if (typeof(T).IsAssignableFrom(typeof(KeyFieldDefinitionObject)))
				return (T)(object)new KeyFieldDefinitionObject(this);
			return default(T);
		}
		protected override void AddProperty(string propertyName, bool includeLabels)
		{
			var kk = Add(new FieldCode(Code, "o*0"), c => 
				new MxInt32KeySchema("s 0", AContext, c, c1 => new KeyFieldDefinitionKey(c1)) {Sortable = true}, propertyName);
			var k = Add(new FieldCode(Code, "n*0"), c =>
				new MxInt32KeySchema("C 0", AContext, c, c1 => new KeyFieldListKey(c1)), propertyName);
			// The entity type schema is made queryable with the four listed codes.
			var a = Add(new FieldCode(Code, "@K%1"), c => { var v = new EntityTypeSchema(AContext, c); v.Queryable = new string[] { "+l", "+h", "+t", "+p" }; return v; }, propertyName);
			var ka = Add(new FieldCode(Code, "7%1"), c => new StringSchema(AContext, c) {Sortable = true}, propertyName);
			var kbb = Add(new FieldCode(Code, "z%2"), c => new ClauseSchema(AContext, c), propertyName);
			var kb = Add(new FieldCode(Code, "7%5"), c => new GroupEnumSchema(AContext, c), propertyName);
			var kc = Add(new FieldCode(Code, "+Z"), c => new SecAccess2LvlSchema(AContext, c) { Queryable = new string[] {} }, propertyName);
			var kbbb = Add(new FieldCode(Code, "xU"), c => new UidSchema(AContext, c), propertyName);
			var kaa = Add(new FieldCode(Code, "xU%2"), c => new UidSchema(AContext, c) {Sortable = true}, propertyName);
			var ab = Add(new FieldCode(Code, "~a2"), c => new DateTimeSchema(AContext.DateTimeContext, AContext, c) {Sortable = true}, propertyName);
			var aa = Add(new FieldCode(Code, "$ %4"), c => new StringSchema(AContext, c), propertyName);
			Add(new FieldCode(Code, "#6"), c => new StringSchema(AContext, c) { Queryable = new string[] { }, Assignable = false }, propertyName);
		}
		public override bool Validate(IValue v, ref string msg)
		{
			// Rejects null and anything that is not a KeyFieldDefinitionObject before the base
			// validation runs.
			if (v == null || !typeof(KeyFieldDefinitionObject).IsAssignableFrom(v.GetType()))
				return false;
			return DoValidate(v as MxMultiValue, ref msg);
		}
	}
	#endregion
	
	#region Key
	/// <summary>
	/// Integer key for KeyFieldDefinition entities. Id holds the number and Value holds its encoded
	/// string form.
	/// </summary>
	public class KeyFieldDefinitionKey : MxInt32KeyBase
	{
		public KeyFieldDefinitionKey() : base(Valraria.Model.EntityType.KeyFieldDefinition) { }
		public KeyFieldDefinitionKey(KeySchema schema) : base(schema, Valraria.Model.EntityType.KeyFieldDefinition) { }
		/// <summary>
		/// Copies both the encoded string and the id from another key; key must not be null.
		/// </summary>
		public void Assign(KeyFieldDefinitionKey key)
		{
			Value = key.Value;
			Id = key.Id;
		}
		public override void Assign(int id)
		{
			// Encodes the prefix "0q4" followed by "0" and the decimal id, so id 42 encodes
			// "0q4042".
			Value = MxKey.EncodeUrlSafeBase64("0q4" + "0" + id);
			Id = id;
		}
		/// <summary>
		/// Returns false when the string cannot be decoded into tokens or does not have exactly two
		/// tokens. It also returns false when the first token differs from "0q4". Conversion errors
		/// in the second token, such as non-numeric text or an int overflow, are caught and also
		/// give false.
		/// </summary>
		public override bool TryParse(string skey)
		{
			try
			{
				string[] vs;
				if (!MxKey.TryDecodeTokens(out vs, skey))
					return false;
				if (vs.Length != 2 || !MxKey.FirstKeyEquals(vs, "0q4"))
					return false;
				Value = skey;
				Id = Convert.ToInt32(vs[1]);
			}
			catch (Exception) // invalid key-string
			{
				return false;
			}
			return true;
		}
	}
	#endregion
	
	#region Object
	/// <summary>
	/// Record object. Its properties are created through the KeyFieldDefinitionSchema, and it
	/// reports its key and display text through that schema.
	/// </summary>
	public class KeyFieldDefinitionObject : MxObject, IKeyFieldDefinitionObject
	{
		#region Element Enum Field
		/// <summary>
		/// Typed list of element items that keeps its ElementEnumSchema; it has no display text of
		/// its own.
		/// </summary>
		public class ElementEnumField : MxListEnum<IKeyFieldDefinitionElementObject>
		{
			private KeyFieldDefinitionSchema.ElementEnumSchema privSchema;
			public KeyFieldDefinitionSchema.ElementEnumSchema Schema
			{
				get { return privSchema; }
				protected set { privSchema = value; }
			}
			public override string DisplayValue { get { return null; } }
			public ElementEnumField(KeyFieldDefinitionSchema.ElementEnumSchema sch) { Schema = sch; }
		}
		#endregion
		#region Element Object
		public class ElementObject : MxMultiValue, IKeyFieldDefinitionElementObject
		{
			private KeyFieldDefinitionSchema.ElementSchema privSchema;
			public KeyFieldDefinitionSchema.ElementSchema Schema
			{
				get { return privSchema; }
				protected set { privSchema = value; }
			}
			public override string DisplayValue { get { return null; } }
			public ElementObject(KeyFieldDefinitionSchema.ElementSchema sch) { Schema = sch; }
			/// <summary>
			/// When the caller passes no field schema, it is looked up by scode and returned
			/// through the ref parameter as well as used to create the value.
			/// </summary>
			protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
			{
				if (fsch == null)
					fsch = Schema[scode];
				return fsch.CreateObject<IValue>();
			}
			/// <summary>
			/// Gives "null" for an empty object, "n/a" when "K%2" has no value, and otherwise that
			/// property's text.
			/// </summary>
			public override string ToString()
			{
				if (HasValue)
					if (this.HasPropertyValue("K%2"))
						return "" + this["K%2"].ToString();
					else
						return "n/a";
				else
					return "null";
			}
			/// <summary>
			/// Rewrites fcode relative to this schema's code ID, then returns the property code
			/// split off by ParseScode.
			/// </summary>
			protected override string ResolvePropertyCode(ref string fcode)
			{
				fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
				return FieldCode.ParseScode(ref fcode);
			}
		}
		#endregion
		#region Group Enum Field
		/// <summary>
		/// Typed list of group items that keeps its GroupEnumSchema; it has no display text of its
		/// own.
		/// </summary>
		public class GroupEnumField : MxListEnum<IKeyFieldDefinitionGroupObject>
		{
			private KeyFieldDefinitionSchema.GroupEnumSchema privSchema;
			public KeyFieldDefinitionSchema.GroupEnumSchema Schema
			{
				get { return privSchema; }
				protected set { privSchema = value; }
			}
			public override string DisplayValue { get { return null; } }
			public GroupEnumField(KeyFieldDefinitionSchema.GroupEnumSchema sch) { Schema = sch; }
		}
		#endregion
		#region Group Object
		public class GroupObject : MxMultiValue, IKeyFieldDefinitionGroupObject
		{
			private KeyFieldDefinitionSchema.GroupSchema privSchema;
			public KeyFieldDefinitionSchema.GroupSchema Schema
			{
				get { return privSchema; }
				protected set { privSchema = value; }
			}
			public override string DisplayValue { get { return null; } }
			public GroupObject(KeyFieldDefinitionSchema.GroupSchema sch) { Schema = sch; }
			protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
			{
				if (fsch == null)
					fsch = Schema[scode];
				return fsch.CreateObject<IValue>();
			}
			/// <summary>
			/// Same pattern as ElementObject.ToString, but reads "SC%0" and prefixes the result
			/// with "[ ".
			/// </summary>
			public override string ToString()
			{
				if (HasValue)
					if (this.HasPropertyValue("SC%0"))
						return "[ " + this["SC%0"].ToString();
					else
						return "n/a";
				else
					return "null";
			}
			protected override string ResolvePropertyCode(ref string fcode)
			{
				fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
				return FieldCode.ParseScode(ref fcode);
			}
		}
		#endregion
		
		private KeyFieldDefinitionSchema privSchema;
		/// <summary>
		/// Hides the base Schema with the typed schema. CopyTo uses the protected setter to give
		/// the copy the same schema.
		/// </summary>
		public new KeyFieldDefinitionSchema Schema
		{
			get { return privSchema; }
			protected set { privSchema = value; }
		}
		
		/// <summary>
		/// Reads the "o*0" key property registered first in the schema's AddProperty.
		/// </summary>
		public KeyFieldDefinitionKey Key { get { return this.Property<KeyFieldDefinitionKey>("o*0"); } }

		public override string DisplayValue
		{
			get { return Schema.GetDisplayValue(this); }
		}
	
		public KeyFieldDefinitionObject(KeyFieldDefinitionSchema sch) 
		{
			Schema = sch;
		}
		public override MxKey GetKey()
		{
			return Key;
		}
		protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
		{
			if (fsch == null)
				fsch = Schema[scode];
			return fsch.CreateObject<IValue>();
		}
		/// <summary>
		/// A null key clears the existing key property. Otherwise the given key is copied into that
		/// property, so the property object itself stays the same.
		/// </summary>
		public void ResetKey(KeyFieldDefinitionKey key)
		{
			if (key == null)
				this.Property<KeyFieldDefinitionKey>("o*0").Clear();
			else
				key.CopyTo(this.Property<KeyFieldDefinitionKey>("o*0"));
		}
		/// <summary>
		/// Throws MxInvalidCastException unless the target is a KeyFieldDefinitionObject. Only the
		/// codes in scope are copied, or this object's own scope when scope is null. A code is
		/// copied when it has a value or its field is nullable; other target properties are left as
		/// they were.
		/// </summary>
		public override void CopyTo(IObject _to, IScope scope)
		{
			var o = _to as KeyFieldDefinitionObject;
			if (o == null)
				throw new MxInvalidCastException(_to, Schema.ValrariaType);
			o.Schema = Schema;
			foreach (var v in (scope == null ? this : scope).GetScope())
				if (this.HasPropertyValue(v) || Schema[v].Nullable)
					this.Property<IValue>(v).CopyTo(o.Property<IValue>(v));
		}
		/// <summary>
		/// Objects of other types are unequal; matching ones are compared property by property by
		/// the MxMultiValue base.
		/// </summary>
		public override bool Equals(MxObject o)
		{
			if (o == null || !typeof(KeyFieldDefinitionObject).IsAssignableFrom(o.GetType()))
				return false;
			return base.Equals((MxMultiValue)o);
		}
		/// <summary>
		/// Prefers "K%2", then falls back to "SC%0" with a "[ " prefix, matching the element and
		/// group ToString formats.
		/// </summary>
		public override string ToString()
		{
			if (HasValue)
				if (this.HasPropertyValue("K%2"))
					return "" + this["K%2"].ToString();
				else if (this.HasPropertyValue("SC%0"))
					return "[ " + this["SC%0"].ToString();
				else
					return "n/a";
			else
				return "null";
		}
		protected override string ResolvePropertyCode(ref string fcode)
		{
			fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
			return FieldCode.ParseScode(ref fcode);
		}
	}
	#endregion
}
