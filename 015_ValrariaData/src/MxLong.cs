/*
 * A whole-number field whose value and inclusive bounds are held as int. Only the static
 * ToCurrencyString takes a long. Value's setter goes through SetCheckedValue, which runs
 * checkModifiable() and a range test. The test throws MxLongCheckValueInRangeException naming the
 * field and bounds. ValueNoCheck writes directly. ToString and ToFriendlyString output plain
 * digits. ToCurrencyString outputs grouped digits with an optional prefix placed according to the
 * culture.
 */
using System;
using System.Globalization;

namespace Valraria.Data
{
    [Serializable]
    public class MxLong : MxField
    {
        /// <summary>
        /// The bounds are int parameters, and the starting value 0 is not checked against them.
        /// </summary>
        public MxLong(string FieldName, string ResourceId, int MinimumValue, int MaximumValue, bool Modifiable)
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
                m_iValue = 0;
                m_iMinimumValue = MinimumValue;
                m_iMaximumValue = MaximumValue;
            }
            catch
            {
                // The base is disposed and the construction exception rethrown.
                base.Dispose(true);
                throw;
            }

            return;
        }

        /// <summary>
        /// The test is inclusive. With bounds -5..5, both -5 and 5 are accepted, while 6 throws and
        /// m_iValue keeps its previous value. Value's setter calls this method.
        /// </summary>
        internal void SetCheckedValue(int newValue)
        {
            checkModifiable();
            if (m_iMinimumValue <= newValue && m_iMaximumValue >= newValue)
            {
                m_iValue = newValue;
                return;
            }

            // Produces e.g. "name, MinimumValue = -5, MaximumValue = 5". The ints are interpolated
            // with the current culture.
            var message = "";
            message = $"{message}{this.InternalFieldName}";
            message = $"{message}{", MinimumValue = "}";
            message = $"{message}{this.m_iMinimumValue}";
            message = $"{message}{", MaximumValue = "}";
            message = $"{message}{this.m_iMaximumValue}";
            throw new MxLongCheckValueInRangeException(message);
        }

        private void ReleaseResources()
        {
            return;
        }

        public override string ToString()
        {
            return Convert.ToString(m_iValue);
        }

        public override string ToFriendlyString(CultureInfo pCulture, string sCurrencyPrefix)
        {
            // Uses the general format with no grouping, and the prefix is ignored.
            return Convert.ToString(m_iValue, pCulture);
        }

        public override string ToFriendlyString()
        {
            return ToFriendlyString(new CultureInfo("en-US", false));
        }

        /// <summary>
        /// Because the input is long, values beyond int range format correctly here even though the
        /// field cannot hold them. The prefix goes before the amount for patterns 0 and 2 and after
        /// it for 1 and 3, with a space for 2 and 3. Example: 5000000000 in en-US with prefix "USD"
        /// gives "USD5,000,000,000".
        /// </summary>
        public static string ToCurrencyString(long dValue, CultureInfo pCulture, string sPrefix)
        {
            if (sPrefix.Length != 0)
            {
                int pattern = pCulture.NumberFormat.CurrencyPositivePattern;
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

                string amount = dValue.ToString("#,0", pCulture).Replace(pCulture.NumberFormat.CurrencySymbol, "").Trim(" ".ToCharArray());
                if (prefixFirst)
                {
                    return string.Concat(sPrefix, separator, amount);
                }

                return string.Concat(amount, separator, sPrefix);
            }

            // An empty prefix gives grouped digits only, and a null prefix throws at the Length
            // check above.
            return dValue.ToString("#,0", pCulture);
        }

        public int Value
        {
            get
            {
                return m_iValue;
            }
            set
            {
                // Applies the modifiability and range checks, which ValueNoCheck bypasses.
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

        public int MinimumValue
        {
            get
            {
                return m_iMinimumValue;
            }
        }

        public int MaximumValue
        {
            get
            {
                return m_iMaximumValue;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // The finally block makes base.Dispose(true) run even if ReleaseResources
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

        /// <summary>
        /// The stored value, kept as an int and written by SetCheckedValue or ValueNoCheck.
        /// </summary>
        internal int m_iValue;
        internal int m_iMinimumValue;
        internal int m_iMaximumValue;
        /// <summary>
        /// Sets the value without range checking and without checkModifiable(), so it can hold a value outside
        /// the bounds.
        /// </summary>
        internal int ValueNoCheck
        {
            set
            {
                m_iValue = value;
            }
        }
    }
}
