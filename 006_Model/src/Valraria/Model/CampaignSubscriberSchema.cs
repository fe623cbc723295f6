/*
 * Describes the campaign subscriber record for the model layer under the type name
 * "CampaignSubscribers", at version (0, 1) and marked as an entry. AddProperty registers each
 * property as a field code paired with a factory lambda that builds that property's schema.
 * CreateObject produces CampaignSubscriberObject instances bound to this schema. Validate accepts
 * only those objects before running the shared DoValidate checks.
 */
using System.Linq;

namespace Valraria.Model
{
	public class CampaignSubscriberSchema : MxObjectSchema
	{
		public override string ValrariaType { get { return "CampaignSubscribers"; } }

		public static VersionInfo Version_Current = new VersionInfo((short) 0, (short) 1);

		public CampaignSubscriberSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
		{
			Version = Version_Current;
			Entry = true;
		}

		public override T CreateObject<T>()
		{
			// Succeeds only when T can hold a CampaignSubscriberObject, meaning that class, a base
			// class or an interface it implements; otherwise default(T) is returned, which is null
			// for reference types.
			return typeof(T).IsAssignableFrom(typeof(CampaignSubscriberObject)) ? new CampaignSubscriberObject(this) as T : default(T);
		}

		protected override void AddProperty(string propertyName, bool includeLabels)
		{
			// The two key properties link the record to an address-book entry and to a campaign,
			// and each factory wraps its key schema in the matching key type.
			Add(new FieldCode(Code, "SubscriberEntryID"), c => new MxEntityKeySchema(MxEntityNames.ABBREV_ENTRY, AContext, c, c1 => new AbEntryKey(c1)) { Name = "SubscriberEntryID", Sortable = true }, propertyName);
			Add(new FieldCode(Code, (int) X_BaseType.External_Key), c => new MxEntityKeySchema(MxEntityNames.CAMPAIGN, AContext, c, c1 => new CampaignKey(c1)) { Name = "Subscriber_CampaignID", Sortable = true }, propertyName);

			// Sent_On is declared non-nullable and Opened_On nullable; both are sortable dates
			// built on the access context's date-time context.
			Add(new FieldCode(Code, (int) X_SchemaType.Sort_Order), c => new DateTimeSchema(AContext.DateTimeContext, AContext, c) { Name = "Sent_On", Nullable = false, Sortable = true }, propertyName);
			Add(new FieldCode(Code, (int) X_SchemaType.Publish_Date), c => new DateTimeSchema(AContext.DateTimeContext, AContext, c) { Name = "Opened_On", Nullable = true, Sortable = true }, propertyName);
			Add(new FieldCode(Code, "OptionsSelectedCount"), c => new IntegerSchema(AContext, c) { Name = "OptionsSelectedCount", Sortable = true }, propertyName);
			Add(new FieldCode(Code, "Short2"), c => new IntegerSchema(AContext, c) { Name = "Short2", Sortable = true }, propertyName);
			Add(new FieldCode(Code, "Short3"), c => new IntegerSchema(AContext, c) { Name = "Short3", Sortable = true }, propertyName);
			Add(new FieldCode(Code, "SendTries"), c => new IntegerSchema(AContext, c) { Name = "SendTries", Sortable = true }, propertyName);
			
			// The display-name property is read-only (Assignable false) and has an empty Queryable
			// list; GetDisplayValue below reads it by the name set here.
			Add(new FieldCode(Code, (int) X_SchemaType.Name), c =>
			{
				var schema = new StringSchema(AContext, c);

				schema.Name = "Subscriber_DisplayName";
				schema.Queryable = new string[] {};
				schema.Assignable = false;
				return schema;
			}, propertyName);

			Add(new FieldCode(Code, "OptionsSelectedMask"), 
				c => new MetadataSchema(AContext, c)
				{
					Name = "OptionsSelectedMask",
					ResourceId = null,
					Nullable = false,
					Assignable = false,
					Internal = true
				}, propertyName);
		}

		public override bool Validate(IValue v, ref string msg)
		{
			// Short-circuits: a null value, or one that is not a CampaignSubscriberObject or a
			// derived type, returns false without calling DoValidate.
			return v != null && typeof(CampaignSubscriberObject).IsAssignableFrom(v.GetType()) && DoValidate(v as MxMultiValue, ref msg);
		}

		public string GetDisplayValue(ICampaignSubscriberObject o)
		{
			// Three outcomes: a null object gives null, an object with no Subscriber_DisplayName
			// value gives an empty string, and otherwise the stored string is returned.
			return o == null ? null : o.HasPropertyValue("Subscriber_DisplayName") ? o.Property<IStringValue>("Subscriber_DisplayName").Value : "";
		}
	}
}
