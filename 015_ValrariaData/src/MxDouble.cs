/*
 * A floating-point field. Its public setter rounds to m_iDecimalPlaces and rejects any result
 * outside the inclusive range m_dMinimumValue..m_dMaximumValue with
 * MxDoubleCheckValueInRangeException. ValueNoCheck stores any value as given. Display works in two
 * ways. ToFriendlyString uses the culture's "N" or "C" format with the field's decimal places and
 * can swap the currency symbol for a prefix. The static ToCurrencyString builds "#,0.00" text and
 * places a prefix according to the culture's CurrencyPositivePattern.
 */
using System;
using System.Globalization;
using System.Text;

namespace Valraria.Data
{
    [Serializable]
    public class MxDouble : MxField
    {
        /// <summary>
        /// Static bounds, separate from the per-instance limits set in the constructor.
        /// </summary>
        internal static double MinValue = -1E+32;
        internal static double MaxValue = 1E+32;
        internal double m_dValue;
        internal double m_dMinimumValue;
        internal double m_dMaximumValue;
        internal int m_iDecimalPlaces;
        internal bool m_displayCurrency;
        /// <summary>
        /// Sets the value with no rounding, no range check and no checkModifiable().
        /// </summary>
        internal double ValueNoCheck
        {
            set
            {
                m_dValue = value;
            }
        }

        /// <summary>
        /// Rounding happens before the range test, so a value slightly outside the range can pass
        /// once rounded. Example: 2 decimals, max 10, input 10.004: 1000.4 rounds to 1000, giving
        /// 10, which passes. Math.Round without a mode rounds halves to even.
        /// </summary>
        private void SetCheckedValue(double newValue)
        {
            // If checkModifiable() throws, nothing is rounded or stored.
            checkModifiable();
            double factor = Math.Pow(10, m_iDecimalPlaces);
            double rounded = Math.Round(factor * newValue) / factor;
            if (m_dMinimumValue <= rounded && m_dMaximumValue >= rounded)
            {
                m_dValue = rounded;
                return;
            }

            // The message lists the field name and both bounds, e.g. "name, MinimumValue = 0,
            // MaximumValue = 100". The bounds are formatted with the current culture.
            var message = new StringBuilder();
            message.Append(this.InternalFieldName);
            message.Append(", MinimumValue = ");
            message.Append(m_dMinimumValue.ToString());
            message.Append(", MaximumValue = ");
            message.Append(m_dMaximumValue.ToString());
            throw new MxDoubleCheckValueInRangeException(message.ToString());
        }

        public MxDouble(string FieldName, string ResourceId, double MinimumValue, double MaximumValue, int DecimalPlaces, bool Modifiable)
        {
            try
            {
                m_sFieldName = FieldName;
                m_sFieldLabel = "";
                m_bModifiable = Modifiable;
                m_bMandatory = false;
                m_bOptionListExclusive = false;
                m_iOptionListId = 0;
                m_iOptionListVariable = 0;
                m_sResourceId = ResourceId;
                m_dValue = 0.0;
                m_dMinimumValue = MinimumValue;
                m_dMaximumValue = MaximumValue;
                m_iDecimalPlaces = DecimalPlaces;
                m_displayCurrency = false;
            }
            catch
            {
                base.Dispose(true);
                throw;
            }

            return;
        }

        private void ReleaseResources()
        {
            return;
        }

        public override string ToString()
        {
            return Convert.ToString(m_dValue);
        }

        public override string ToFriendlyString(CultureInfo pCulture, string sCurrencyPrefix, bool forceDisplayCurrency)
        {
            // Currency format is used when either the field's flag or the caller's
            // forceDisplayCurrency is true.
            if (!m_displayCurrency && !forceDisplayCurrency)
            {
                // "N2" applied to 1234.5 in en-US gives "1,234.50", with grouping and fixed
                // decimals.
                var numberFormat = "N" + m_iDecimalPlaces.ToString();
                return m_dValue.ToString(numberFormat, pCulture);
            }

            {
                // "C2" adds the culture's currency symbol in its usual place, e.g. "$1,234.50" in
                // en-US.
                var currencyFormat = "C" + m_iDecimalPlaces.ToString();
                var formatted = m_dValue.ToString(currencyFormat, pCulture);
                if (string.IsNullOrEmpty(sCurrencyPrefix))
                {
                    return formatted;
                }
                else
                {
                    // Every occurrence of the symbol is replaced. With prefix "USD " the en-US
                    // text becomes "USD 1,234.50".
                    return formatted.Replace(pCulture.NumberFormat.CurrencySymbol, sCurrencyPrefix);
                }
            }
        }

        public override string ToFriendlyString(CultureInfo pCulture, string sCurrencyPrefix)
        {
            return ToFriendlyString(pCulture, sCurrencyPrefix, false);
        }

        public override string ToFriendlyString()
        {
            // Uses en-US with user overrides off, so the output does not follow the machine's
            // regional settings. The culture is handed to the single-argument overload.
            return ToFriendlyString(new CultureInfo("en-US", false));
        }

        public string ToCurrencyString(CultureInfo pCulture)
        {
            return ToCurrencyString(m_dValue, pCulture);
        }

        /// <summary>
        /// A null sPrefix throws at the Length check. An empty one skips placement and returns
        /// plain grouped text.
        /// </summary>
        public static string ToCurrencyString(double dValue, CultureInfo pCulture, string sPrefix)
        {
            if (sPrefix.Length != 0)
            {
                int pattern = pCulture.NumberFormat.CurrencyPositivePattern;
                // Patterns 0 ("$n") and 2 ("$ n") put the symbol before the number, and 1 and 3
                // put it after. Patterns 2 and 3 add a space.
                bool prefixFirst = pattern == 0 || pattern == 2;
                string separator;
                if (pattern == 2 || pattern == 3)
                {
                    separator = " ";
                }
                else
                {
                    separator = "";
                }

                // The custom format carries no currency symbol, so Replace acts only if the symbol
                // appears in the number text. Trim drops spaces at the ends. Example: 1234.5 in
                // en-US (pattern 0) with prefix "USD" gives "USD1,234.50".
                string amount = dValue.ToString("#,0.00", pCulture).Replace(pCulture.NumberFormat.CurrencySymbol, "").Trim(" ".ToCharArray());
                if (prefixFirst)
                {
                    return string.Concat(sPrefix, separator, amount);
                }

                return string.Concat(amount, separator, sPrefix);
            }

            return dValue.ToString("#,0.00", pCulture);
        }

        public static string ToCurrencyString(double dValue, CultureInfo pCulture)
        {
            // An empty prefix yields only "#,0.00" text, e.g. "1,234.50".
            return ToCurrencyString(dValue, pCulture, "");
        }

        public double Value
        {
            get
            {
                return m_dValue;
            }
            set
            {
                // The value goes through checkModifiable(), rounding and the range check.
                // ValueNoCheck skips all three.
                SetCheckedValue(value);
            }
        }

        public override bool IsNull
        {
            get
            {
                return false;
            }
        }

        public double MinimumValue
        {
            get
            {
                return m_dMinimumValue;
            }
        }

        public double MaximumValue
        {
            get
            {
                return m_dMaximumValue;
            }
        }

        public int DecimalPlaces
        {
            get
            {
                return m_iDecimalPlaces;
            }
        }

        public bool DisplayCurrency
        {
            get
            {
                return m_displayCurrency;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The finally block ensures base.Dispose(true) runs even if ReleaseResources
                    // throws.
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
