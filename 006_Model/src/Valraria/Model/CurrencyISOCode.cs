using Valraria.Data;

namespace Valraria.Model
{
    public class CurrencyISOCode : MxMultiValue
    {
        /// 
        /// MultiValue schema
        /// 
        private CurrencyISOCodeSchema _schema;
        
        /// 
        /// Schema property
        /// 
        public CurrencyISOCodeSchema Schema
        {
            get { return _schema; }
            protected set { _schema = value; }
        }

        /// 
        /// Get display value of this object
        /// 
        public override string DisplayValue
        {
            get { return Schema.GetDisplayValue(this); }
        }

        /// 
        /// Constructor
        /// 
        /// 
        public CurrencyISOCode(CurrencyISOCodeSchema schema) 
        {
            Schema = schema;
        }

        /// <summary>The ISO code, held in the schema's name field.</summary>
        public string ISOSymbol
        {
            get { return Property<IStringValue>(CurrencyISOCodeSchema.NameProperty).Value; }
            set { Property<IStringValue>(CurrencyISOCodeSchema.NameProperty).Value = value; }
        }

        /// <summary>The name of the region whose currency this is, held in the schema's description field.</summary>
        public string RegionName
        {
            get { return Property<IStringValue>(CurrencyISOCodeSchema.DescriptionProperty).Value; }
            set { Property<IStringValue>(CurrencyISOCodeSchema.DescriptionProperty).Value = value; }
        }

        /// <summary>The currency's own symbol, which the schema has no field for.</summary>
        public string CurrencySymbol { get; set; }

        /// 
        /// Equals override
        /// 
        /// 
        /// 
        public override bool Equals(MxMultiValue o)
        {
            if (o != null && typeof(CurrencyISOCode).IsAssignableFrom(o.GetType()))
                return base.Equals(o);

            return false;
        }

        /// 
        /// Create Property Value from the specified field code
        /// 
        /// the normalized field code
        /// /
        /// 
        protected override IValue CreateProperty(string scode, ref MxFieldSchema fsch)
        {
            if (fsch == null)
                fsch = Schema[scode];

            // An unknown code leaves fsch null, and this call then throws.
            return fsch.CreateObject<IValue>();
        }

        /// 
        /// Resolve Property code
        /// 
        /// 
        /// 
        protected override string ResolvePropertyCode(ref string fcode)
        {
            fcode = FieldCode.ParseRelative(fcode, Schema.Code.ID);
            return FieldCode.ParseScode(ref fcode, null);
        }

        /// 
        /// ToString Override.
        /// 
        public override string ToString()
        {
            // An object with no values prints "{ undefined }" without touching Id.
            if (!this.HasValue)
                return "{ undefined }";

            // The symbol is read only to choose the output format.
            string symbol = this.GetValueOrDefault<CurrencyISOCode, string>("CurrencySymbol", c => ModelHelpers.HasValue(c) ? c.ToString() : null);
            // The format has a single placeholder, so the symbol argument never appears in the
            // text.
            return !string.IsNullOrEmpty(symbol)
                ? string.Format("{{ Id = {0}}}", this.Property2("Id").ToString(), symbol)
                : this.Property2("Id").ToString();
        }
    }
}
