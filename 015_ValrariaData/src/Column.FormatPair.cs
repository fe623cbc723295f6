/*
 * Builds one string from two values, placing them between and around pieces of text returned by
 * ar.coe calls.
 */
using System.Linq;
using Valraria.Communication;
using Valraria.Directory;
using Valraria.Natural;
using Valraria.SharedUtilities;

namespace Valraria.Data {
    public partial class Column : MxAbObject {
        internal string FormatPair(string first, string second) {
            var sb = new System.Text.StringBuilder();
			// The order is fixed: opening text, first value, separator, second value, closing
			// text.
			sb.Append(ar.coe(8218));
			sb.Append(first);
			sb.Append(ar.coe(23067));
			sb.Append(second);
			sb.Append(ar.coe(8220));
            return sb.ToString();
        }
    }
}
