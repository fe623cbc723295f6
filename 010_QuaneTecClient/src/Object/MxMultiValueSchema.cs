using System;
using System.Collections.Generic;
using System.Linq;

using MX = QuaneTec.Client.MX;

namespace QuaneTec.Client.Object
{
	/// <summary>
	/// A schema holding named child property schemas. Codes with several tokens descend through
	/// nested multivalue schemas, one token per level.
	/// </summary>
	public abstract class MxMultiValueSchema : MxSchema
	{
		/// <summary> @internal Hack - Allow the derived class to automatically create 'lazy' properties. </summary>
		protected abstract bool CreateDefaultProperty(string scode);

		/// <summary>
		/// The caseless comparer makes "Key" and "key" name the same property.
		/// </summary>
		protected Dictionary<string, MxSchema> properties = new Dictionary<string, MxSchema>(new MX.CaselessSysComparer());

		/// <summary> @internal Create an empty MxMultiValueSchema. </summary>
		public MxMultiValueSchema(MxEnvironment env, FieldCode code) : base(env, code) { }

		/// <summary> @internal Create a multivalue schema from the schema entries. </summary>
		public MxMultiValueSchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o) { }

		/// <summary> Discard all the existing property schemas. </summary>
		public void Clear()
		{
			properties.Clear();
		}

		/// <summary> Create an instance of the specified property. </summary>
		/// <param name="fcode">A multi-valued property. Can be composed of multiple tokens, ie. 'Addr1/Line1/?'</param>
		public MxObject CreateObject(string fcode)
		{
			MxSchema psch;
			// When lookup fails, the derived class may add the property on demand. In that case
			// psch is still null, and CreatePropertyObject resolves it again.
			if (!TryGetProperty(fcode, out psch) && (!CreateDefaultProperty(fcode)))
				return null;

			return CreatePropertyObject(psch, fcode);
		}

		/// <param name="fcode">An already processed fcode.</param>
		protected virtual MxObject CreatePropertyObject(MxSchema sch, string fcode)
		{
			// A null schema leads back to CreateObject(fcode), which now finds the lazily added
			// property.
			if (sch == null) return CreateObject(fcode); // schemaless?
			return sch.CreateObject();
		}

		public bool HasProperty(string fcode)
		{
			// Only the first token is checked here. Deeper tokens are not resolved.
			string first = MX.ParseScode(ref fcode, null);
			MxSchema psch;
			if (!properties.TryGetValue(first, out psch)) return false;

			return true;
		}

		/// <summary>
		/// From Level1 on, the key must belong to this schema's code. A key with more tokens is
		/// handed to the child multivalue named by its first token, and fails if that child is
		/// missing or is not a multivalue. Older levels use the key directly as the id.
		/// </summary>
		public virtual bool AddProperty(SchemaEntry o)
		{
			bool ret;
			string type = o.Property<MxString>("type").Value;
			string id;

			if (MxSchemaLevel.Level1 <= Environment.CompatibilityLevel)
			{
				string scode = o.Property<MxString>("key").Value;
				id = MX.ParseScode(ref scode, Code.ID);
				// Make sure it's a child of this multivalue,
				if (string.IsNullOrEmpty(id)) ret = false;
				// If it's a child, and not the last token
				else if (!string.IsNullOrEmpty(scode))
				{
					var mv = this.Property<MxMultiValueSchema>(id);
					ret = mv != null ? mv.AddProperty(o) : false;
				}
				else ret = AddProperty(type, id, o);
			}
			else
			{
				id = o.Property<MxString>("key").Value;
				ret = AddProperty(type, id, o);
			}

			return ret;
		}

		/// <summary>
		/// Maps a type name from the schema entry to a concrete schema class, and several names
		/// share one class. An unknown type returns false and adds nothing.
		/// </summary>
		protected virtual bool AddProperty(string type, string scode, SchemaEntry o)
		{
			bool ret = true;
			switch (type)
			{
				// it would be better to invert these relationships so that the "known" client types (most of these)
				// were registered by the client -- not the multivalue schema code -- so that the framework was
				// more extensible.
				case "StringField":
					AddProperty(scode, new MxStringSchema(Environment, new FieldCode(Code, scode), o));
					break;

				case "UdfItemField":
				case "CaseStatusField":
				case "RefStringField":
					AddProperty(scode, new MxRefStringSchema(Environment, new FieldCode(Code, scode), o));
					break;

				case "UidKey":
				case "UidObject":
					AddProperty(scode, new MxUidKeySchema(Environment, new FieldCode(Code, scode), o));
					break;

				case "DateTimeField":
					AddProperty(scode, new MxDateTimeSchema(Environment, new FieldCode(Code, scode), o));
					break;

				case "EnumField<StringItem>":
					AddProperty(scode, new MxStringEnumSchema(Environment, new FieldCode(Code, scode),
						new MxStringItemSchema(Environment, new FieldCode("Item")), o));
					break;

				case "BooleanField":
					AddProperty(scode, new MxBooleanSchema(Environment, new FieldCode(Code, scode), o));
					break;

				case "EnumField<UidObject>":
				case "EnumField<UidKey>":
					AddProperty(scode, new MxUidKeyEnumSchema(Environment, new FieldCode(Code, scode),
						new MxUidObjectSchema(Environment, new FieldCode("Item")), o));
					break;

				case "IntegerField":
					AddProperty(scode, new MxIntegerSchema(Environment, new FieldCode(Code, scode), o));
					break;

				case "EntityTypeField":
				case "RefIntegerField": // new rql
					AddProperty(scode, new MxRefIntegerSchema(Environment, new FieldCode(Code, scode), o));
					break;

				case "RefLongField":
					AddProperty(scode, new MxRefLongSchema(Environment, new FieldCode(Code, scode), o));
					break;

				case "DurationField":
					AddProperty(scode, new MxDurationSchema(Environment, new FieldCode(Code, scode), o));
					break;

				case "NumericField":
					AddProperty(scode, new MxNumericSchema(Environment, new FieldCode(Code, scode), o));
					break;
				case "CurrencyField":
					AddProperty(scode, new MxCurrencySchema(Environment, new FieldCode(Code, scode), o));
					break;

				case "SecAccess2LvlField":
					AddProperty(scode, new MxSecAccess2LvlSchema(Environment, new FieldCode(Code, scode), o));
					break;

				case "SecStatusField":
					AddProperty(scode, new MxSecStatusSchema(Environment, new FieldCode(Code, scode), o));
					break;

				case "HyperlinkField":
					AddProperty(scode, new MxHyperlinkSchema(Environment, new FieldCode(Code, scode), o));
					break;

				case "PermissionField":
					AddProperty(scode, new PermissionSchema(Environment, new FieldCode(Code, scode), o));
					break;

				case "EnumField<MxEntityKey>":
					AddProperty(scode, new MxEntityKeyEnumSchema(Environment, new FieldCode(Code, scode),
						new MxEntityKeySchema(Environment, new FieldCode("Item"), () => {return new MxEntityKey(); }), o));
					break;

				// NOTE: Schemaless types like MxBytes, etc are not supported by DataUtil or the Client Libs!		
				default: ret = false;
					break;
			}

			return ret;
		}

		/// <summary> Add a property from the schema. This method expect the user to "know" the correct background castable xml schema, ie.
		/// to add a Numeric property to a MxEntry or MxMassiveValue schema you should instantiate 'MxNumericSchema' or, for Quote, 
		/// 'PriceSchema'. This is not required by the Client Services parser, but it is a convention. </summary>
		public void AddProperty(MxSchema sch)
		{
			AddProperty(sch.Code.ID, sch);
		}

		/// <summary> Unsurprisingly, add the specified property to the MassiveValue schema. </summary>
		public void AddProperty(string scode, MxSchema fsch)
		{
			// Adding a code that already exists replaces its schema rather than failing.
			if (properties.ContainsKey(scode)) properties[scode] = fsch;
			else properties.Add(scode, fsch);
		}

		/// <summary> Lazy version of AddProperty </summary>
		public void AddProperty(string scode, Func<FieldCode, MxSchema> creator)
		{
			// The creator receives the child code built from this schema's code. An existing entry
			// is replaced.
			MxSchema sch = creator(new FieldCode(Code, scode));
			if (properties.ContainsKey(scode)) properties[scode] = sch;
			else properties.Add(scode, sch);
		}

		/// <summary> Return the property for the schema code. If the schema does not have a property by the code specified return null. </summary>
		/// <param name="fcode">A code that identifies this multivalue schema. The supplied schema code can specify sub properties, ie. 'Addr1/Line1/*'</param>
		public virtual MxSchema Property(string fcode)
		{
			MxSchema sch = null;
			if (!TryGetProperty(fcode, out sch)) return null;

			return sch;
		}

		public virtual T Property<T>(string fcode) where T : MxSchema
		{
			MxSchema psch = Property(fcode);
			return psch as T; // can return null
		}

		/// <summary> @internal the 'psch' parameter is set to null if the method returns false. </summary>
		public bool TryGetProperty(string fcode, out MxSchema psch)
		{
			// psch stays null on every false return.
			psch = null;
			string first = MX.ParseScode(ref fcode, Code.ID);
			if (string.IsNullOrEmpty(first)) return false;
			
			MxSchema sch;
			if (!properties.TryGetValue(first, out sch)) return false;

			MxMultiValueSchema m = sch as MxMultiValueSchema;
			// A match that is not a multivalue ends the search, even when tokens remain.
			if (m == null) psch = sch; // this is the one!
			else
			{				
				// Remaining tokens are resolved inside the nested multivalue. With none left, the
				// multivalue itself is returned.
				if (fcode != null) return m.TryGetProperty(fcode, out psch);
				psch = sch;
			}

			return true;
		}

		/// <summary> Returns the property schemas for this multivalue. </summary>
		public IEnumerable<KeyValuePair<string, MxSchema>> GetProperties()
		{
			// Returns the live dictionary, so later additions show up in it.
			return properties;
		}
	}
}
