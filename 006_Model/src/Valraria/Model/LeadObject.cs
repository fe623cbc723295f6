/*
 * Holds one lead record in the same way as the link record, with properties built from its
 * LeadSchema, field codes made relative to the schema's code, and a single LeadKey property that
 * ResetKey overwrites or clears. MarkAccessDenied strips the lead down to two kept properties and
 * writes the given message into a third. It drops every other property.
 */
using System.Collections.Generic;

namespace Valraria.Model
{
	public class LeadObject : MxObject, ILeadObject, IObject, IMultiValue, IValue, IHasPropertyValue, IScope
	{
		public LeadSchema Schema
		{
			get;
			protected set;
		}

		public LeadKey Key => this.Property<LeadKey>(StringTableLoader.GetString(16533));

		/// <summary>The linked account and opportunity keys and the last-modified stamp.</summary>
		public AbEntryKey AbEntry => this.Property<AbEntryKey>("AccountRefUid");
		public OpportunityKey Opportunity => this.Property<OpportunityKey>("OpportunityRefUid");
		public DateTimeField DateStamp => this.Property<DateTimeField>(StringTableLoader.GetString(17713));

		/// <summary>
		/// The display text comes from the schema, not from this object.
		/// </summary>
		public override string DisplayValue => Schema.GetDisplayValue(this);

		public LeadObject(LeadSchema sch)
		{
			Schema = sch;
		}

		public override MxKey GetKey()
		{
			return Key;
		}

		protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
		{
			fsch = fsch ?? Schema[scode];
			if (fsch == null)
			{
				return null;
			}
			return fsch.CreateObject<IValue>();
		}

		public void ResetKey(LeadKey key)
		{
			if (key != null)
			{
				key.CopyTo(this.Property<LeadKey>(StringTableLoader.GetString(16533)));
			}
			else
			{
				this.Property<LeadKey>(StringTableLoader.GetString(16533)).Clear();
			}
		}

		public override bool Equals(MxObject o)
		{
			if (o is LeadObject)
			{
				return base.Equals(o);
			}
			return false;
		}

		public override string ToString()
		{
			// An object with no value gets a fixed text. Otherwise property 16879 wins over 17855,
			// and a fixed text is used when neither is set. The separator and base.ToString() are
			// always appended.
			return ((!HasValue) ? StringTableLoader.GetString(17741) : ((!this.HasPropertyValue(StringTableLoader.GetString(16879))) ? ((!this.HasPropertyValue(StringTableLoader.GetString(17855))) ? StringTableLoader.GetString(52466) : (StringTableLoader.GetString(49478) + this[StringTableLoader.GetString(17855)].ToString())) : (StringTableLoader.GetString(52469) + this[StringTableLoader.GetString(16879)].ToString()))) + StringTableLoader.GetString(30457) + base.ToString();
		}

		protected override string ResolvePropertyCode(ref string fcode)
		{
			fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
			return FieldCode.ParseScode(ref fcode, null);
		}

		public void MarkAccessDenied(string msg)
		{
			List<FieldCode> list = new List<FieldCode>();
			foreach (KeyValuePair<string, IValue> property in Properties)
			{
				// Keys are compared after lowercasing, so the key's own casing does not matter.
				string text = property.Key.ToLower();
				if (text == StringTableLoader.GetString(16879) || text == StringTableLoader.GetString(54431))
				{
					continue;
				}
				// The message property is kept and its StringValue is overwritten with msg.
				if (text == StringTableLoader.GetString(54338))
				{
					((StringValue)property.Value).Value = msg;
				}
				else
				{
					// Each other property is marked for deletion by its field code from the
					// schema.
					list.Add(Schema[property.Key].Code);
				}
			}
			// Deletion happens after the loop, so Properties is not changed while it is being
			// enumerated.
			foreach (FieldCode item in list)
			{
				DelProperty(item);
			}
		}
	}
}
