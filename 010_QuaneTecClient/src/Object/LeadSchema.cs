/*
 * Builds the schema of a lead entry, choosing for each property which schema class and key factory
 * to attach. From compatibility level 3 on, entries go to the base AddProperty; below that,
 * AddProperty_L2P8 maps them by their appliesTo list and key name. Under that older mapping,
 * address, phone and email entries go into nested schemas that are created on first need.
 * CreateDefaultProperty supplies the Key property when asked for key.
 */
using System.Linq;
using QuaneTec.Client.Command;

namespace QuaneTec.Client.Object {
	public class LeadSchema : MxEntrySchema {
		public LeadSchema(MxEnvironment env, FieldCode code)
			: base(env, code) {
		}

		public override MxObject CreateObject() {
			return new Lead(this);
		}
		
		/// <summary>
		/// Level3 and above use the base handling; any lower level takes the older mapping in
		/// AddProperty_L2P8.
		/// </summary>
		public override bool AddProperty(SchemaEntry o) {
			if (Environment.CompatibilityLevel >= CompatibilityLevel.Level3) {
				return base.AddProperty(o);
			} else {
				return AddProperty_L2P8(o);
			}
		}

		/// <summary>
		/// Name checks on scode run before type checks, so a field coded key gets a LeadKey factory
		/// whatever its type says. Reference fields are matched by type to their own key factories,
		/// and object-typed fields to nested schemas. Every handled branch reports true; only the
		/// fallback passes on the base result.
		/// </summary>
		protected override bool AddProperty(string type, string scode, SchemaEntry o) {
			bool b = true;

			if (MX.CaselessSysEqual(scode, "key")) {
				AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => new LeadKey(), o));
			}

			else if (MX.CaselessSysEqual(scode, "AbEntryKey")) {
				AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => new AbEntryKey(), o));
			}

			else if (MX.CaselessSysEqual(scode, "OpportunityKey")) {
				AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => new OpportunityKey(), o));
			}

			else if (MX.CaselessSysEqual(type, "LeadKey")) {
				AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => new LeadKey(), o));
			}

			else if (MX.CaselessSysEqual(type, "AbEntryKey")) {
				AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => new AbEntryKey(), o));
			}
			else if (MX.CaselessSysEqual(type, "OpportunityKey")) {
				AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => new OpportunityKey(), o));
			}

			else if (MX.CaselessSysEqual(type, "EmailField")) {
				AddProperty(scode, new EmailSchema(this.Environment, new FieldCode(this.Code, scode), o));
			}

			else if (MX.CaselessSysEqual(type, "AddressObject")) {
				AddProperty(scode, new AddressSchema(this.Environment, new FieldCode(this.Code, scode), o));
			}

			else if (MX.CaselessSysEqual(type, "PhoneField")) {
				AddProperty(scode, new PhoneSchema(this.Environment, new FieldCode(this.Code, scode), o));
			}

			else if (MX.CaselessSysEqual(type, "LeadStatusField")) {
				AddProperty(scode, new LeadStatusSchema(this.Environment, new FieldCode(this.Code, scode), o));
			}

			else if (MX.CaselessSysEqual(type, "AbEntryObject")) {
				AddProperty(scode, new AbEntrySchema(this.Environment, new FieldCode(this.Code, scode), o));
			}

			else if (MX.CaselessSysEqual(type, "ProcessSetupKey")) {
				AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => new ProcessSetupKey(), o));
			}

			else if (MX.CaselessSysEqual(type, "ProcessStageSetupKey")) {
				AddProperty(scode, new MxEntityKeySchema(this.Environment, new FieldCode(this.Code, scode), () => new ProcessStageSetupKey(), o));
			}

			else if (MX.CaselessSysEqual(type, "ProcessObject")) {
				AddProperty(scode, new ProcessSchema(this.Environment, new FieldCode(Code, scode), o));
			}

			else if (MX.CaselessSysEqual(type, "ProcessStageObject")) {
				AddProperty(scode, new ProcessStageSchema(this.Environment, new FieldCode(Code, scode), o));
			}

			else {
				b = base.AddProperty(type, scode, o);
			}
			return b;
		}

		/// <summary>
		/// Routes one schema entry by its appliesTo list, checked in the order Address, Phone,
		/// Email, so an entry listing both Address and Phone goes only to the Address schema.
		/// Entries that apply to none of these are mapped by their key name, and the base handles
		/// anything unmatched.
		/// </summary>
		private bool AddProperty_L2P8(SchemaEntry o) {
			bool b = true;
			// get the type
			MxList<string> tl = o.Property<MxList<string>>("appliesTo");
			// The nested Address schema is created on the first address entry, and each later
			// address entry is added to that same schema.
			if (tl.Items.Contains("Address")) {
				if (!HasProperty("Address")) {
					AddProperty("Address", new AddressSchema(this.Environment, new FieldCode(Code, "Address")));
				}
				b = Property<AddressSchema>("Address").AddProperty(o);
			}
			else if (tl.Items.Contains("Phone")) {
				// Each phone entry is added to both Phone1 and Phone2, so the result is false if
				// either addition fails.
				if (!HasProperty("Phone1")) {
					AddProperty("Phone1", new PhoneSchema(this.Environment, new FieldCode(Code, "Phone1")));
				}
				if (!HasProperty("Phone2")) {
					AddProperty("Phone2", new PhoneSchema(this.Environment, new FieldCode(Code, "Phone2")));
				}
				b &= Property<PhoneSchema>("Phone1").AddProperty(o);
				b &= Property<PhoneSchema>("Phone2").AddProperty(o);
			}
			else if (tl.Items.Contains("Email")) {
				// As with Address, the Email schema is made once and then collects every email
				// entry.
				if (!HasProperty("Email")) {
					AddProperty("Email", new EmailSchema(this.Environment, new FieldCode(Code, "Email")));
				}
				b = Property<EmailSchema>("Email").AddProperty(o);
			}

			else {
				// get the property name
				string scode = o.Property<MxString>("key").Value;
				string stype = o.Property<MxString>("type").Value;
				FieldCode fcode = new FieldCode(Code, scode);
				// Key names are compared caselessly, so Email and EMAIL both produce an
				// EmailSchema, while phone1 and phone2 each get their own PhoneSchema.
				if (MX.CaselessSysEqual(scode, "key")) {
					AddProperty(scode, new MxEntityKeySchema(this.Environment, fcode, () => new LeadKey()));
				}
				else if (MX.CaselessSysEqual(scode, "abentrykey")) {
					AddProperty(scode, new MxEntityKeySchema(this.Environment, fcode, () => new AbEntryKey()));
				}
				else if (MX.CaselessSysEqual(scode, "opportunitykey")) {
					AddProperty(scode, new MxEntityKeySchema(this.Environment, fcode, () => new OpportunityKey()));
				}
				else if (MX.CaselessSysEqual(scode, "email")) {
					AddProperty(scode, new EmailSchema(this.Environment, fcode));
				}
				else if (MX.CaselessSysEqual(scode, "address")) {
					AddProperty(scode, new AddressSchema(this.Environment, fcode));
				}
				else if (MX.CaselessSysEqual(scode, "phone1") || MX.CaselessSysEqual(scode, "phone2")) {
					AddProperty(scode, new PhoneSchema(this.Environment, fcode));
				}
				else if (MX.CaselessSysEqual(scode, "status")) {
					AddProperty(scode, new LeadStatusSchema(this.Environment, fcode));
				}
				else {
					b = base.AddProperty(o);
				}
			}
			return b;
		}


		/// <summary>
		/// Only key creates a default, the Key property with a LeadKey factory; any other code
		/// returns false.
		/// </summary>
		protected override bool CreateDefaultProperty(string scode) {
			bool b = false;

			if (MX.CaselessSysEqual("key", scode)) {
				AddProperty("Key", x => new MxEntityKeySchema(Environment, x, () => new LeadKey()));
				b = true;
			}

			return b;
		}

	}
}
