using System;
using System.Collections.Generic;
using System.Linq;

namespace Valraria.Model
{
	public static class Extensions
	{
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
