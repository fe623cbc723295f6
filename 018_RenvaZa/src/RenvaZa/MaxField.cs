using System.Collections.Generic;
using Valraria.Data;

namespace RenvaZa
{
    /// <summary>
    /// A standard (not user-defined) field as the merge-field and key-field pages list it: its label, its merge key
    /// ("[C.OWNER]", "[U.57998]") and the number the option list gives it, which is both its sort index and the icon
    /// of its kind (1 alphanumeric, 2 numeric, 3 date, 4 table, 5 yes/no, 6 formula).
    /// </summary>
    public class MaxField
    {
        /// <summary>The basic field type id of a standard field's merge key, per owner (address book, opportunity,
        /// case, campaign). The tables are not part of this tree, so they start empty: a key they lack keeps its
        /// negative ID, and "[U.n]" keys are read as type n by the callers.</summary>
        public static readonly Dictionary<string, int> ABKeyFieldDict = new Dictionary<string, int>();
        public static readonly Dictionary<string, int> OppKeyFieldDict = new Dictionary<string, int>();
        public static readonly Dictionary<string, int> CSKeyFieldDict = new Dictionary<string, int>();
        public static readonly Dictionary<string, int> CamKeyFieldDict = new Dictionary<string, int>();

        public MaxField(string label, string key, int sortIndex)
        {
            Label = label;
            Key = key;
            SortIndex = sortIndex.ToString();
            AssociatedIcon = sortIndex;
            ID = -1;
        }

        public string Label { get; set; }
        public string Key { get; set; }
        public string SortIndex { get; set; }
        public int AssociatedIcon { get; set; }

        /// <summary>The field's basic type id; negative until it is known.</summary>
        public int ID { get; set; }

        /// <summary>The user-defined field behind it; null for a standard field.</summary>
        public UdfDefinition Definition { get; set; }
    }
}
