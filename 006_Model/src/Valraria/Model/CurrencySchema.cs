/*
 * Describes currency fields as numeric fields. Each of the three constructors sets version 1.2,
 * sets two decimal places unless a definition record supplies a non-negative count, and sets
 * Corporate to true. Display and sort strings depend on the value's own currency code. Attributes
 * and code lookups use the access context's corporate currency code.
 */
namespace Valraria.Model
{
    using System;
    using System.Data.Common;
    using System.Text;

    public class CurrencySchema : NumericSchema
    {
        public static readonly VersionInfo Version_Current = new VersionInfo(1, 2);

        public CurrencySchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Version = Version_Current;
            DecimalPlaces = 2;
            Corporate = true;
        }

        public CurrencySchema(IAccessContext ctx, FieldCode code, Access.UdfDefinitionRecord def) : base(ctx, code, def)
        {
            this.Version = Version_Current;
            // A negative count in the definition falls back to two places, while zero is kept, so
            // the value shows no fractional digits.
            DecimalPlaces = def.DecimalPlaces >= 0 ? def.DecimalPlaces : 2;
            Corporate = true;
        }

        public CurrencySchema(IAccessContext ctx, FieldCode code, MxFunction fx, MxFieldSchema baseType) : base(ctx, code, fx, baseType)
        {
            Version = Version_Current;
            DecimalPlaces = 2;
            Corporate = true;
        }

        public override bool Equals(object obj)
        {
            // Returns at once when both references point to the same object; any other object is
            // compared by the base class.
            if (this == obj) return true;

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ValrariaType
        {
            get
            {
                return "Currency";
            }
        }

        public override T CreateObject<T>()
        {
            return (new Currency(this) as T);
        }

        public override void GetAttributes(Attributes attrb)
        {
            base.GetAttributes(attrb);

            // With a corporate code present, the attribute gets that code when Corporate is set
            // and an empty string otherwise; without one, it gets null.
            if (AContext.CorporateCurrencyCode != null)
            {
                attrb.SetValue(StringTable.GetString(29495), Corporate ? AContext.CorporateCurrencyCode : "");
            }
            else
            {
                attrb.SetValue(StringTable.GetString(29495), null);
            }
        }
        /// <summary>
        /// Every constructor sets this to true.
        /// </summary>
        public bool Corporate { get; set; }        

        public override string GetDisplayValue(INumeric n)
        {
            var c = n as ICurrency;
            string rtn = "";
            if (ModelHelpers.HasValue(c))
            {
                // Two places give the "N2" format; zero gives plain "N", which uses the culture's
                // default digit count. Any culture currency symbol in the result is then replaced
                // by the value's own code.
                rtn = c.Value.ToString("N" + (DecimalPlaces > 0 ? DecimalPlaces.ToString() : ""), System.Globalization.CultureInfo.CurrentCulture);
                if (!string.IsNullOrEmpty(c.CurrencyCode)) rtn = rtn.Replace(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol, c.CurrencyCode);
            }
            return rtn;
        }

        public override string GetSortValue(INumeric val)
        {
            if (ModelHelpers.HasValue(val))
            {
                var c = val as ICurrency;
                const string format = "0000000000";
                // The "@" prefix sorts before "A", so negatives come first. Subtracting the
                // magnitude from int.MaxValue reverses their order, so -5 becomes 2147483642 and
                // sorts before -1, which becomes 2147483646.
                if (val.Value < 0)
                    return string.Format("@{0}-{1}", c.CurrencyCode, (int.MaxValue - Math.Abs(val.Value)).ToString(format).Replace(".", string.Empty));
                else
                    return string.Format("A{0}-{1}", c.CurrencyCode, val.Value.ToString(format).Replace(".", string.Empty));
            }
            else
            {
                // Missing values get an empty key.
                return "";
            }
        }

        public string GetCorporateCurrencyCode()
        {
            return this.AContext.CorporateCurrencyCode;
        }

        public string GetCurrencyCode(string ccode)
        {
            var corporate = this.AContext.CorporateCurrencyCode;
            // Without a corporate code the result is always null. Otherwise an empty or null ccode
            // falls back to the corporate code, and any other ccode is returned unchanged.
            return corporate == null ? null : string.IsNullOrEmpty(ccode) ? corporate : ccode;
        }

    }
}
