/*
 * Builds the property schemas of NotificationSetup objects and creates them. Entries that apply to
 * NotificationTarget are added to the item schema of a Targets collection rather than to this
 * schema. Other entries are routed by their key code: key gets an Int32 key schema, criteria gets
 * a criteria schema, and Targets gets a collection schema. The rest are left to the base class.
 */
using System;
using Newtonsoft.Json;

namespace QuaneTec.Client.Object
{
	[JsonConverter(typeof(MxObjectSchemaJsonConverter))]
	public class NotificationSetupSchema : MxEntrySchema
	{
		#region Constructors

		public NotificationSetupSchema(MxEnvironment env, FieldCode code) : base(env, code)
		{
		}

		#endregion Constructors

		#region Overrides
		public override MxObject CreateObject()
		{
			return new NotificationSetup(this);
		}

		public override bool AddProperty(SchemaEntry o)
		{
			bool success = true;

			var appliesTo = o.Property<MxList<string>>("appliesTo");
			if (appliesTo.Items.Contains("NotificationTarget"))
			{
				if (!this.HasProperty("Targets"))
				{
					// The Targets collection is created by the first target entry, with its item
					// schema coded Item under Targets, and is reused for later entries.
					var fldTargets = new FieldCode(Code, "Targets");
					AddProperty("Targets", new NotificationTargetEnumSchema(Environment, fldTargets,
						new NotificationTargetSchema(Environment, new FieldCode(fldTargets, "Item")), o));
				}
				// success starts true, so after &= it equals the result of this one call.
				success &= this.Property<NotificationTargetEnumSchema>("Targets").Item.AddProperty(o);
			}
			else
			{
				var scode = o.Property<MxString>("key").Value;
				var fld = new FieldCode(Code, scode);
				if (MX.CaselessSysEqual(scode, "key"))
				{
					AddProperty(scode, new MxInt32KeySchema(Environment, fld, () => new NotificationSetupKey(), o));
				}
				else if (MX.CaselessSysEqual(scode, "criteria"))
				{
					AddProperty(scode, new MxCriteriaSchema(Environment, fld, o));
				}
				else if (MX.CaselessSysEqual(scode, "Targets"))
				{
					AddProperty(scode, new NotificationTargetEnumSchema(Environment, fld,
						new NotificationTargetSchema(Environment, new FieldCode(fld, "Item")), o));
				}
				else
				{
					success = base.AddProperty(o);
				}
			}

			return success;
		}


		protected override bool CreateDefaultProperty(string scode)
		{
			if (!MX.CaselessSysEqual("key", scode))
			{
				return false;
			}

			AddProperty("Key", x => new MxInt32KeySchema(Environment, x, () => new NotificationSetupKey()));

			return true;
		}

		#endregion Overrides
	} // class NotificationSetupSchema
} // namespace QuaneTec.Client.Object
