/*
 * Defines the currency exchange schema at version (0, 3), named ExchangeRateID and labelled by a
 * resource id. Its properties pair field codes with schema factories: an Int32 key, an ISO
 * currency code with options, a description capped at 79 characters, the effective-to-base rate,
 * and a last-updated timestamp whose database values are treated as UTC. CreateObject and Validate
 * decide which value types the schema produces and accepts.
 */
namespace Valraria.Model
{
	public class CurrencyExchangeSchema : MxObjectSchema
	{
		public override string ValrariaType { get { return "CurrencyExchange"; } }

		public static readonly VersionInfo Version_Current = new VersionInfo((short)0, (short)3);

		public CurrencyExchangeSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
		{
			Version = Version_Current;
			Entry = true;
			ResourceId = "Currency Exchange";
			Name = "ExchangeRateID";
		}

		public string GetDisplayValue(ICurrencyExchangeObject o)
		{
			// Returns null for a null object, an empty string when the property has no value, and
			// the stored string otherwise.
			return o == null ? null : o.HasPropertyValue("Subscriber_DisplayName") ? o.Property<IStringValue>("Subscriber_DisplayName").Value : "";
		}

		public override T CreateObject<T>()
		{
			return typeof(T).IsAssignableFrom(typeof(CurrencyExchangeObject)) ? new CurrencyExchangeObject(this) as T : default(T);
		}

		protected override void AddProperty(string propertyName, bool includeLabels)
		{
			// Wraps the shared date-time context with IsDatabaseUtc set; only the LastUpdated
			// property is built on this wrapper.
			var dateContext = new DelegatingDateTimeContext(AContext.DateTimeContext) { IsDatabaseUtc = true };

			// The key factory receives the key schema and wraps it in a CurrencyExchangeKey;
			// unlike the name property below, this key lists named entries in its Queryable array.
			Add(new FieldCode(Code, "SubscriberEntryID"), c => new MxInt32KeySchema(MxEntityNames.CURRENCY_EXCHANGE, AContext, c, delegate (KeySchema s) { return new CurrencyExchangeKey(s); }) { ResourceId = "ID", Name = "ExchangeRateID", Queryable = new string[] { "Ste", "NumValue", "StringValue", "DateValue", "CurrValue", "CurXChgRate" } }, propertyName);
			Add(new FieldCode(Code, (int)BaseField.String2), c => new CurrencyISOCodeSchema(AContext, c) { ResourceId = "Currency ID", Name = "CurrencyID", HasOption = true }, propertyName);
			Add(new FieldCode(Code, "Description"), c => new StringSchema(AContext, c) { ResourceId = "Description", Name = "Description", MaxLength = 79 }, propertyName);
			Add(new FieldCode(Code, (int)BaseField.Numeric1), c => new NumericSchema(AContext, c) { ResourceId = "Effective to base", Name = "EffectiveToBase", Sortable = true }, propertyName);
			Add(new FieldCode(Code, (int)BaseField.DateTime1), c => new DateTimeSchema(dateContext, AContext, c) { ResourceId = "Last updated", Name = "LastUpdated", Sortable = true }, propertyName);
			Add(new FieldCode(Code, (int)X_SchemaType.Name), c => new StringSchema(AContext, c) { Assignable = false, Queryable = new string[] {  } }, propertyName);
		}

		public override bool Validate(IValue v, ref string msg)
		{
			return v != null && typeof(DocumentObject).IsAssignableFrom(v.GetType()) && DoValidate(v as MxMultiValue, ref msg);
		}
	}
}
