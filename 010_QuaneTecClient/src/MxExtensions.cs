/*
 * Extension helpers: a caseless comparison forwarded to MX, a value wrapped as a one-item
 * sequence, and formatted appends that add the separator only between items.
 */
using System.Collections.Generic;
using System.Text;

namespace QuaneTec.Client
{
	public static class MxExtensions
	{
		public static bool CaselessSysEqual(this string s1, string s2)
		{
			return MX.CaselessSysEqual(s1, s2);
		}

		public static IEnumerable<T> AsEnumerable<T>(this T o)
		{
			yield return o;
		}

		public static string AppendWithSeparator(this string s, string sep, string fmt, params object[] args)
		{
			// With sep ", " an empty s becomes "x", while "a" becomes "a, x".
			if (s.Length > 0) {
				s += sep;
			}

			s += string.Format(fmt, args);
			return s;
		}

		public static StringBuilder AppendWithSeparator(this StringBuilder s, string sep, string fmt, params object[] args)
		{
			if (s.Length > 0) {
				s.Append(sep);
			}

			s.AppendFormat(fmt, args);
			return s;
		}
	}
}
