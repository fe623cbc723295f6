using Valraria.Model.Access;
using System;
using System.Collections.Generic;

namespace Valraria.Model
{
    /// <summary>
    /// Base for schemas whose properties come from user-defined field definitions; ClientType
    /// selects which definitions apply to this schema.
    /// </summary>
    public abstract class UdfObjectSchema : MxObjectSchema
    {
        /// <summary>Marker that a property name names a user-defined field (as CustomSchema tests it).</summary>
        protected const string UDF = ".Udf.";

		public UdfObjectSchema(IAccessContext ctx, FieldCode code, ClientType ctype) : base(ctx, code)
			=> ClientType = ctype;

		#region Public Methods
		/// <summary>
		/// Load global UDF and set all valid properties, the <paramref name="DefinitionRecords"/> output will be initialised
		/// </summary>
		public void CreateAllProperties(bool includeLabels, out IEnumerable<UdfDefinitionRecord> DefinitionRecords)
		{
			// A null property name asks for every applicable property rather than a single one.
			AddProperty(propertyName: null, includeLabels: includeLabels, DefinitionRecords: out DefinitionRecords);
		}

		/// <summary>
		/// Create and append the Udf property schema when applicable
		/// </summary>
		/// <returns>Return null if the UDF type is invalid</returns>
		protected MxFieldSchema CreateUdfProperty(FieldCode code, UdfDefinitionRecord udfDef)
		{
			// DataType is stored as a short, so each case casts the enum to compare.
			switch (udfDef.DataType)
			{
				case (short)UdfDataType.Text:
					return new StringEnumSchema(this.AContext, code, udfDef);
				case (short)UdfDataType.DateTime:
					return new DateTimeSchema(this.AContext.DateTimeContext, this.AContext, code, udfDef)
					{
						AllowTime = DateTimeunit.yearmonthday,
						Sortable = true
					};
				case (short)UdfDataType.Number:
					// Numbers flagged to show a currency symbol get a currency schema; the cast
					// lets both branches share one result type.
					return udfDef.DisplayCurrencySymbol ? new CurrencySchema(this.AContext, code, udfDef) { Sortable = true } : (MxFieldSchema)new NumericSchema(this.AContext, code, udfDef) { Sortable = true };
				case (short)UdfDataType.HotLink:
					// Hyperlink schemas are only used from context version major 3 up; older
					// versions always get plain strings.
					if (this.AContext.Version.Major >= 3)
						return udfDef.Url ? new HyperlinkSchema(this.AContext, code, udfDef) { Sortable = true } : new StringSchema(this.AContext, code, udfDef) { Sortable = true };

					return new StringSchema(this.AContext, code, udfDef) { Sortable = true };
				case (short)UdfDataType.UserField:
					return new DurationSchema(this.AContext, (MxMultiValueSchema)this, code, udfDef)
					{
						Sortable = true,
						Internal = DefaultEntry
					};
				// Unknown data types yield null, so callers must handle a missing field schema.
				default:
					return null;
			}
		}

		/// <summary>
		/// Will add UDF properties to the schema if it's a single property schema it will set the value if the udfDef is not null
		/// </summary>
		/// <param name="DefinitionRecords">UdfDefinitionRecord retrieved from the UDF definition table</param>
		protected virtual void AddProperty(string propertyName, bool includeLabels, out IEnumerable<UdfDefinitionRecord> DefinitionRecords)
		{
			// This default ignores definition records and always outputs null for them; overrides
			// supply them.
			AddProperty(propertyName, includeLabels);
			DefinitionRecords = null;
		}
		#endregion Public Methods

		#region Overrides
		public override void PrepareProperties(IEnumerable<string> codes) => PreReadDynamicProperties(codes);

		/// <summary>
		/// Return UDF name for UDF field or super function value if not a UDF field.
		/// </summary>
		public override string GetFieldLabel(FieldCode code)
		{
			// UDF codes take their label from the definition name instead of the base label.
			if (code is UdfFieldCode)
				return this[code.ID].Name;//It's a udf field - Return the user defined name
			return base.GetFieldLabel(code);
		}

		public override string GetMandatoryRule(FieldCode code) => null;

		public override string GetMandatoryId()
		{
			// Masking with AbEntry isolates the address book bits; an exact match picks the id,
			// other combinations fall back to the string table.
			var entryType = ClientType & ClientType.AbEntry;
			if (entryType != 0)
			{
				if (entryType == ClientType.Person)
					return "28601";
				if (entryType == ClientType.Company)
					return "28609";

				if (entryType == ClientType.Contact)
					return "36691";

				return StringTableLoader.GetString(16642);
			}

			// Checked in order, so a type with several bits set resolves to the first matching
			// one.
			if ((ClientType & ClientType.Opportunity) != 0)
				return "28599";

			if ((ClientType & ClientType.Case) != 0)
				return "28628";

			if ((ClientType & ClientType.Lead) != 0)
				return "28633";

			return base.GetMandatoryId();
		}
		#endregion Overrides

		#region Protected properties and methods

		/// <summary>
		/// Client type of this schema
		/// </summary>
		protected ClientType clientType => ClientType;

		/// <summary>
		/// Adds the UDF property in schema if applicable
		/// </summary>
		protected void AddUdfProperty(string propertyName, UdfDefinitionRecord def)
		{
			// Type ids from 60000 up are skipped when loading all properties and only added when a
			// specific property is requested.
			if ((def.TypeId >= 60000) && (propertyName == null)) return;

			// The definition's client type mask must share a bit with this schema's client type,
			// otherwise the field is not added.
			if ((def.ClientType & (ushort)ClientType) != 0)
				Add(new UdfFieldCode(Code, def), c => CreateUdfProperty(c, def), null);
		}
		#endregion Protected methods

		/// <summary>
		/// Fetch dyanmic properties values so that subsequent read of the dynamic properties don't need to read from the database
		/// </summary>
		/// <param name="scodes">Scode in formats compatible with FieldCode.ParseScode(scode)</param>
		public abstract void PreReadDynamicProperties(IEnumerable<string> scodes);

		public abstract List<string> GetAppliesTo(int clientType);
	}
}
