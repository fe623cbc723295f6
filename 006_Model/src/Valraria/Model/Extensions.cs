using System;
using System.Collections.Generic;
using System.Linq;

namespace Valraria.Model
{
	public static class Extensions
	{
		/// <summary>
		/// The id of a built-in lead status: its stored number, the inverse of
		/// LeadStatusSchema.Data2Status.
		/// </summary>
		public static string ToId(this LeadStatusSchema.Status s)
		{
			return ((int)s).ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public static IEnumerable<T> AsEnumerable<T>(this T one)
		{
			yield return one;
		}

		/// <summary>
		/// Take(2) stops after two items, so long or endless sequences are not fully enumerated.
		/// </summary>
		public static Boolean One<T>(this IEnumerable<T> e)
		{
			return e.Take(2).Count() == 1;
		}
	}
}
