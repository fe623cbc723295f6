/*
 * Builds the property schemas of an AbEntry and creates AbEntry objects from them. Each incoming
 * SchemaEntry gets a child schema chosen by its property code or its type name. From L2_Patch_9
 * upward, entries go to the base class, and the protected AddProperty(type, scode, o) override
 * maps code and type pairs to schemas. Below that level, AddProperty_L2P8 uses each entry's
 * "appliesTo" list to send it into nested Address, Phone, Email and Territory schemas, and creates
 * those children on first use. Key-like codes get key schemas whose factories build AbEntryKey,
 * AbEntryDefaultKey or TerritoryKey objects.
 */
using System;
using Newtonsoft.Json;

namespace QuaneTec.Client.Object
{
	[JsonConverter(typeof(MxObjectSchemaJsonConverter))]
	public class AbEntrySchema : MxEntrySchema
	{
		#region Properties

		/// <summary>
		/// Both constructors set this to false and the setter is protected, so only this class or a
		/// subclass can turn it on. When it is true, Key and DefaultEntryKey get schemas whose
		/// factory builds AbEntryDefaultKey.
		/// </summary>
		public bool DefaultEntry
		{
			get;
			protected set;
		}


		#endregion Properties

		#region Constructors

		public AbEntrySchema(MxEnvironment env, FieldCode code)
			: base(env, code)
		{
			DefaultEntry = false;
		}

		public AbEntrySchema(MxEnvironment env, FieldCode code, SchemaEntry o) : base(env, code, o)
		{
			DefaultEntry = false;
		}

		#endregion Constructors

		#region Overrides

		/// <summary>
		/// Each call returns a new AbEntry bound to this schema.
		/// </summary>
		public override MxObject CreateObject()
		{
			return new AbEntry(this);
		}

		/// <summary>
		/// Chooses the handling by compatibility level: L2_Patch_9 and above use the base class,
		/// lower levels use the "appliesTo" routing in AddProperty_L2P8. Both paths are live, so a
		/// change to one may also be needed in the other.
		/// </summary>
		public override bool AddProperty(SchemaEntry o)
		{
			if (Environment.CompatibilityLevel >= CompatibilityLevel.L2_Patch_9)
			{
				return base.AddProperty(o);
			}
			else
			{
                return AddProperty_L2P8(o);
            }
        }

		/// <summary>
		/// The code is tested before the type, so a property coded Key, DefaultEntryKey, parentKey
		/// or partnerKey gets a key schema whatever its declared type. Only unmatched codes are
		/// routed by type. Anything left goes to the base class, and its result is returned. Every
		/// branch handled here returns true.
		/// </summary>
		protected override bool AddProperty(string type, string scode, SchemaEntry o)
		{
			bool success = true;

			if (MX.CaselessSysEqual(scode, "Key"))
			{
                if (this.DefaultEntry)
                {
                    AddProperty(
                        scode, new MxEntityKeySchema(Environment, new FieldCode(Code, scode), () => new AbEntryDefaultKey(), o)
                        );
                }
                else
                {
                    AddProperty(
                        scode, new MxEntityKeySchema(Environment, new FieldCode(Code, scode), () => new AbEntryKey(), o)
                        );
                }
			}
            else if (MX.CaselessSysEqual(scode, "DefaultEntryKey") 
                     && this.DefaultEntry)
            {
                // DefaultEntryKey is special only while DefaultEntry is true. Otherwise it falls
                // through to the type checks below: type AbEntryKey gives an AbEntryKey schema,
                // and an unknown type reaches the base class.
                AddProperty(
                    scode, new MxEntityKeySchema(Environment, new FieldCode(Code, scode), () => new AbEntryDefaultKey(), o)
                    );
            }
            else if (MX.CaselessSysEqual(scode, "parentKey") ||
                MX.CaselessSysEqual(scode, "partnerKey"))
            {
				// These two codes build AbEntryKey even when DefaultEntry is true.
				AddProperty(
					scode, new MxEntityKeySchema(Environment, new FieldCode(Code, scode), () => new AbEntryKey(), o)
					);
			}
			else if (MX.CaselessSysEqual(type, "AbEntryKey"))
			{
				AddProperty(
					scode, new MxEntityKeySchema(Environment, new FieldCode(Code, scode), () => new AbEntryKey(), o)
					);
			}
			else if (MX.CaselessSysEqual(type, "AddressObject"))
			{
				AddProperty(
					scode, new AddressSchema(Environment, new FieldCode(Code, scode), o)
					);
			}
			else if (MX.CaselessSysEqual(type, "PhoneField"))
			{
				AddProperty(
					scode, new PhoneSchema(Environment, new FieldCode(Code, scode), o)
					);
			}
			else if (MX.CaselessSysEqual(type, "EmailField"))
			{
				AddProperty(
					scode, new EmailSchema(Environment, new FieldCode(Code, scode), o)
					);
			}
			else if (MX.CaselessSysEqual(type, "TerritoryObject"))
			{
				AddProperty(
					scode, new TerritorySchema(Environment, new FieldCode(Code, scode), o)
					);
			}
			else if (MX.CaselessSysEqual(type, "AbEntryObject"))
			{
				// A nested AbEntryObject property gets its own AbEntrySchema, whose DefaultEntry
				// starts false like any other.
				AddProperty(
					scode, new AbEntrySchema(Environment, new FieldCode(Code, scode), o)
					);
			}
			else if (MX.CaselessSysEqual(type, "TerritoryKey"))
			{
				// TerritoryKey uses MxInt32KeySchema rather than the MxEntityKeySchema used for
				// entry keys above.
				AddProperty(
					scode, new MxInt32KeySchema(Environment, new FieldCode(Code, scode), () => new TerritoryKey(), o)
					);
			}
			else
			{
				success = base.AddProperty(type, scode, o);
			}

			return success;
		}

		/// <summary>
		/// Below L2_Patch_9, an entry whose "appliesTo" list names Address, Phone, Email or
		/// Territory describes a field of those nested schemas, not of this one. The checks run in
		/// that order, so an entry listing both Address and Phone only reaches the Address schema.
		/// </summary>
		private bool AddProperty_L2P8(SchemaEntry o)
		{
			bool success = true;

			var appliesTo = o.Property<MxList<string>>("appliesTo");
			if (appliesTo.Items.Contains("Address"))
			{
				if (!this.HasProperty("Address"))
				{
                    // The child schema is created by the first entry that applies to it and reused
                    // for later ones.
                    AddProperty("Address", new AddressSchema(Environment, new FieldCode(Code, "Address")));
                }
				success = this.Property<AddressSchema>("Address").AddProperty(o);
            }
			else if (appliesTo.Items.Contains("Phone"))
			{
				if(!this.HasProperty("Phone"))
				{
					AddProperty("Phone", new PhoneSchema(Environment, new FieldCode(Code, "Phone")));
                }
				if (!this.HasProperty("Phone1"))
				{
                    AddProperty("Phone1", new PhoneSchema(Environment, new FieldCode(Code, "Phone1")));
                }
				if (!this.HasProperty("Phone2"))
				{
					AddProperty("Phone2", new PhoneSchema(Environment, new FieldCode(Code, "Phone2")));
				}
				if (!this.HasProperty("Phone3"))
				{
					AddProperty("Phone3", new PhoneSchema(Environment, new FieldCode(Code, "Phone3")));
                }
                if (!this.HasProperty("Phone4"))
                {
                    AddProperty("Phone4", new PhoneSchema(Environment, new FieldCode(Code, "Phone4")));
                }
                // The same entry goes to all five phone schemas. The &= operator evaluates every
                // call, so all five are tried even after one fails, and the result is true only if
                // each succeeded.
                success &= this.Property<PhoneSchema>("Phone").AddProperty(o);
				success &= this.Property<PhoneSchema>("Phone1").AddProperty(o);
				success &= this.Property<PhoneSchema>("Phone2").AddProperty(o);
				success &= this.Property<PhoneSchema>("Phone3").AddProperty(o);
                success &= this.Property<PhoneSchema>("Phone4").AddProperty(o);
            }
            else if (appliesTo.Items.Contains("Email"))
			{
				if (!this.HasProperty("Email"))
				{
					AddProperty("Email", new EmailSchema(Environment, new FieldCode(Code, "Email")));
                }
				if (!this.HasProperty("Email1"))
				{
                    AddProperty("Email1", new EmailSchema(Environment, new FieldCode(Code, "Email1")));
                }
				if (!this.HasProperty("Email2"))
				{
					AddProperty("Email2", new EmailSchema(Environment, new FieldCode(Code, "Email2")));
				}
				if (!this.HasProperty("Email3"))
				{
					AddProperty("Email3", new EmailSchema(Environment, new FieldCode(Code, "Email3")));
                }
                // As with phones, all four email schemas receive the entry and their results are
                // combined with &=.
                success &= this.Property<EmailSchema>("Email").AddProperty(o);
				success &= this.Property<EmailSchema>("Email1").AddProperty(o);
				success &= this.Property<EmailSchema>("Email2").AddProperty(o);
				success &= this.Property<EmailSchema>("Email3").AddProperty(o);
            }
			else if (appliesTo.Items.Contains("Territory"))
			{
				if (!this.HasProperty("Territory"))
				{
					AddProperty("Territory", new TerritorySchema(Environment, new FieldCode(Code, "Territory")));
                }
				success = this.Property<TerritorySchema>("Territory").AddProperty(o);
            }
			else
			{
                // Entries that apply to none of the nested groups are routed by their own key
                // code, and the child schemas here are built without o.
                var scode = o.Property<MxString>("key").Value;
                var type = o.Property<MxString>("type").Value;
				var fld = new FieldCode(Code, scode);
                // Unlike the protected override, key and parentkey here build AbEntryKey
                // regardless of DefaultEntry, and partnerKey is left to the base class.
                if (MX.CaselessSysEqual(scode, "key") || MX.CaselessSysEqual(scode, "parentkey"))
                {
                    AddProperty(scode, new MxEntityKeySchema(Environment, fld, () => new AbEntryKey()));
                }
                else if (MX.CaselessSysEqual(scode, "address"))
                {
                    AddProperty(scode, new AddressSchema(Environment, fld));
                }
                else if (MX.CaselessSysEqual(scode, "email1") || MX.CaselessSysEqual(scode, "email2") ||
                         MX.CaselessSysEqual(scode, "email3"))
                {
                    AddProperty(scode, new EmailSchema(Environment, fld));
                }
                else if (MX.CaselessSysEqual(scode, "phone1") || MX.CaselessSysEqual(scode, "phone2") ||
                         MX.CaselessSysEqual(scode, "phone3") || MX.CaselessSysEqual(scode, "phone4"))
                {
                    AddProperty(scode, new PhoneSchema(Environment, fld));
                }
                else if (MX.CaselessSysEqual(scode, "Territory"))
                {
                    AddProperty(scode, new TerritorySchema(Environment, fld));
                }
                else if (MX.CaselessSysEqual(scode, "TerritoryKey"))
                {
                    AddProperty(scode, new MxInt32KeySchema(Environment, fld, () => new TerritoryKey()));
                }
                else
                {
                    success = base.AddProperty(o);
                }
            }

			return success;
        }

		/// <summary>
		/// Only the key code is handled. It registers a Key property whose factory receives the
		/// field code and builds an entity key schema for AbEntryKey, then returns true. Any other
		/// code returns false without adding anything.
		/// </summary>
		protected override bool CreateDefaultProperty(string scode)
		{
            if (!MX.CaselessSysEqual("key", scode))
            {
                return false;
            }

            AddProperty("Key", x => new MxEntityKeySchema(Environment, x, () => new AbEntryKey()));

            return true;
		}


		#endregion Overrides
	} // class AbEntrySchema
} // namespace QuaneTec.Client.Object
