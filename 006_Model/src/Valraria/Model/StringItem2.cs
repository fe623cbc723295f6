/*
 * Implements a multi-value string item bound to a StringItemSchema2. Key and DisplayValue read
 * properties only when present, falling back to null or "". CreateProperty and ResolvePropertyCode
 * build property values from the schema and resolve field codes relative to it. For comparison,
 * items order by one string property and fall back to DisplayValue.
 */
namespace Valraria.Model
{
    public class StringItem2 : MxMultiValue, IStringItem2
    {
        private StringItemSchema2 schema;
        public StringItemSchema2 Schema
        {
            get { return schema; }
            protected set { schema = value; }
        }

        public StringItemKey Key
        {
            get
            {
                // Returns null when the key property is absent, rather than creating it.
                if (HasPropertyValue(StringTable.GetString(16533)))
                {
                    return Property<StringItemKey>(StringTable.GetString(16533));
                }

                return null;
            }
        }

        public override string DisplayValue
        {
            get
            {
                // The first property has priority; the second is used only when the first is
                // absent, and "" is returned when neither is present.
                if (HasPropertyValue(StringTable.GetString(16462)))
                { return Property<IStringValue>(StringTable.GetString(16462)).Value; }
                if (HasPropertyValue(StringTable.GetString(31529)))
                { return Property<IStringValue>(StringTable.GetString(31529)).Value; }

                return "";
            }
        }

        public StringItem2(StringItemSchema2 schema) { Schema = schema; }

        /// <summary>
        /// When the caller passes no field schema, it is looked up by scode and written back
        /// through ref before creating the value.
        /// </summary>
        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
        {
            if (fsch == null)
                fsch = Schema[scode];
            return fsch.CreateObject<IValue>();
        }

        protected override string ResolvePropertyCode(ref string fcode)
        {
            // Makes fcode relative to this schema's Code.ID first; ParseScode then returns the
            // leading scode and updates fcode through ref.
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode);
        }

        #region IMxCustomCompare Members

        /// <summary>
        /// Always 0, so items never differ by number.
        /// </summary>
        public uint GetComparableNumber()
        {
            return 0;
        }

        public string GetComparableString()
        {
            if (HasPropertyValue(StringTable.GetString(29677)))
            {
                string s = this.Property<StringValue>(StringTable.GetString(29677)).Value;
                // A present but null or empty string falls back to DisplayValue, just like a
                // missing property.
                if (string.IsNullOrEmpty(s))
                    return DisplayValue;
                else
                    return s;
            }

            return DisplayValue;
        }

        #endregion
    }
}
