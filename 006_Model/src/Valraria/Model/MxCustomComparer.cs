/*
 * Orders IMxCustomCompare items by their number first, then by their string, compared
 * case-insensitively in invariant culture. The generic class exposes this ordering as both
 * IComparer and IEqualityComparer, so it can drive sorting as well as hashed lookups.
 */
using System;
using System.Collections.Generic;

namespace Valraria.Model
{
	public class MxCustomComparer<T> : IComparer<T>, IEqualityComparer<T> where T : IMxCustomCompare
	{
		public Int32 Compare(T x, T y)
		{
			return MxCustomComparerImpl.Compare(x, y);
		}

		public Boolean Equals(T x, T y)
		{
			return MxCustomComparerImpl.Compare(x, y) == 0; ;
		}

		/// <summary>
		/// Combines the number's hash with a case-insensitive invariant string hash, so items
		/// Equals treats as equal hash alike; a null string contributes 0.
		/// </summary>
		public Int32 GetHashCode(T x)
		{
			var s = x.GetComparableString();
			return x.GetComparableNumber().GetHashCode() ^ (s == null ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(s));
		}
	}

	public static class MxCustomComparerImpl
	{
		public static Int32 Compare(IMxCustomCompare x, IMxCustomCompare y)
		{
			var rc = Compare(x.GetComparableNumber(), y.GetComparableNumber());

			if(rc != 0)
				return rc;

			return Compare(x.GetComparableString(), y.GetComparableString());
		}

		/// <summary>
		/// Sorts descending with zero last: 5 vs 3 returns -1, so 5 comes first; 0 vs 7 returns 1,
		/// so 7 comes before 0.
		/// </summary>
		public static Int32 Compare(UInt32 x, UInt32 y)
		{
			if(x == y)
				return 0;
			if(x == 0)
				return 1;
			if(y == 0)
				return -1;
			if(x < y)
				return 1;
			return -1;
		}

		public static Int32 Compare(String x, String y)
		{
			return String.Compare(x, y, StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
