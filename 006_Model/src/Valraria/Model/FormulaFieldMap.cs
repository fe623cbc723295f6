/*
 * Turns a list of field references into Base16-encoded text values of an object, for use by
 * formulas. GetFieldValueList reads each reference in one of two ways: as a "1."-prefixed basic
 * field id, which the subclass's ConvertBasicField resolves, or as a numeric property id, which it
 * looks up as "property[n]" on the object. ConvertValue renders the found value as
 * culture-invariant text, and Base16EncodeForFormula turns that text into the letters A–P.
 * Base16DecodeForFormula reverses the encoding. The class keeps no state, so its methods can be
 * called in any order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Valraria.Data;

namespace Valraria.Model
{
    /// <summary>
    /// Subclasses supply only ConvertBasicField; the listing, text conversion and encoding are
    /// shared.
    /// </summary>
    public abstract class FormulaFieldMap
    {
        #region protected method.
        /// <summary>
        /// Maps a numeric basic field id to a value of o. It is reached only for "1."-prefixed
        /// references. Any exception it throws, or a null it returns, ends as a dropped entry in
        /// GetFieldValueList.
        /// </summary>
        public abstract IValue ConvertBasicField(int BasicFieldId, IObject o);

        /// <summary>
        /// Returns one encoded string for each reference that yields non-empty text, in input
        /// order. References that fail to parse, are missing on the object, or throw are dropped,
        /// so the result can be shorter than the input and its positions need not match it.
        /// </summary>
        public List<string> GetFieldValueList(string[] mandatoryCheckFields, IObject o)
        {
            List<string> list = new List<string>();
            char[] delimiterChars = { ' ' };

            foreach (string mandatoryCheckField in mandatoryCheckFields)
            {
                string convertValue = "";

                // Example: "1. 42" splits on spaces into "1." and "42", and ConvertBasicField is
                // asked for id 42. An entry with one token, or with more than two, yields nothing.
                if (mandatoryCheckField.StartsWith("1."))
                {
                    string[] parts = mandatoryCheckField.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 2)
                    {
                        try
                        {
                            int basicFieldIdInt = Int32.Parse(parts[1]);
                            IValue v = ConvertBasicField(basicFieldIdInt, o);
                            convertValue = ConvertValue(v);
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    try
                    {
                        // Example: "17" becomes the key "property[17]". A non-numeric entry makes
                        // Parse throw, and the empty catch turns that into an empty value.
                        int fieldID = Int32.Parse(mandatoryCheckField);
                        string key = string.Format("property[{0}]", fieldID);

                        if (o.HasPropertyValue(key))
                        {
                            convertValue = ConvertValue(o.Property<IValue>(key));
                        }
                    }
                    catch
                    {
                    }
                }

                // Empty text, whether from a failure or from a blank value, is left out rather
                // than encoded as an empty string.
                if (!string.IsNullOrEmpty(convertValue))
                {
                    list.Add(Base16EncodeForFormula(convertValue));
                }
            }
            return list;
        }
        #endregion

        #region static protected method
        /// <summary>
        /// Cases are tested from top to bottom, so a value matching RefIntegerField takes its
        /// DisplayValue before the IntegerField case is tried. Dates become yyyy-MM-dd, and numbers
        /// use the invariant culture, so 1234.5 gives "1234.5" in any locale. A null value matches
        /// no type pattern and reaches the default case; the exception there is caught by
        /// GetFieldValueList.
        /// </summary>
        protected static string ConvertValue(IValue value)
        {
            string res;
            switch (value)
            {
                case DateTimeField dtf:
                    DateTime dt = dtf.Value;
                    res = dt.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case RefIntegerField rif:
                    res = value.DisplayValue;
                    break;
                case IntegerField intf:
                    res = intf.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case NumericField numf:
                    res = numf.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case Currency cf:
                    res = cf.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case EmailField ef:
                    res = ef.Property<StringValue>("email").Value;
                    break;
                case IAbEntryObject ef:
                    res = ef.Property<StringValue>("name.combined").Value;
                    break;
                case ISalesTeamObject sf:
                    res = sf.Property<StringValue>("name.combined").Value;
                    break;
                default:
                    res = value.DisplayValue;
                    break;
            }
            return res;
        }
        #endregion

        #region public static method. Base16Encode.
        public static string Base16EncodeForFormula(string s)
        {
            // Each 16-bit char becomes four letters, one per 4-bit nibble, lowest nibble first,
            // each written as 'A' plus 0–15. Example: 'A' is 65 = 0x0041, whose nibbles are 1, 4,
            // 0 and 0, giving "BEAA".
            StringBuilder bd = new StringBuilder(s.Length * 4);
            for (int i = 0; i < s.Length; ++i)
            {
                int val = s[i];
                bd.Append((char)('A' + (val % 16)));
                val /= 16;
                bd.Append((char)('A' + (val % 16)));
                val /= 16;
                bd.Append((char)('A' + (val % 16)));
                val /= 16;
                bd.Append((char)('A' + (val % 16)));
            }
            return bd.ToString();
        }

        /// <summary>
        /// Reads four letters per char and rebuilds it from the nibbles in the same lowest-first
        /// order: "BEAA" gives 1 + (4 &lt;&lt; 4) = 65, which is 'A'. The input length is expected
        /// to be a multiple of four, which is what the encoder produces.
        /// </summary>
        public static string Base16DecodeForFormula(string s)
        {
            StringBuilder bd = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i += 4)
            {
                int val1 = (s[i + 0] - 'A');
                int val2 = (s[i + 1] - 'A');
                int val3 = (s[i + 2] - 'A');
                int val4 = (s[i + 3] - 'A');
                bd.Append((char)((val4 << 12) + (val3 << 8) + (val2 << 4) + val1));
            }
            return bd.ToString();
        }

        #endregion
    }
}
