using System;
using System.Globalization;
using System.Web.UI;

namespace Valraria.Wireless
{
	/// <summary>Values as the mobile pages show them, in the pages' culture.</summary>
	public static partial class Common
	{
		/// <summary>An amount of money in the pages' culture's currency format.</summary>
		public static string WriteCurrency(Page page, double value)
		{
			return value.ToString("C", MaxData.GetPortalCulture());
		}

		/// <summary>An Mx date-time (yyyy-MM-dd HH:mm) as the culture's short date and time; "" when it is empty.</summary>
		public static string WriteTime(Page page, string mxDateTime)
		{
			if (string.IsNullOrEmpty(mxDateTime))
				return "";
			DateTime date;
			string value = mxDateTime.Trim().Replace(',', ' ');
			string[] formats = { MaxData.MxDateTimeFormat, "yyyy-MM-dd HH:mm:ss", MaxData.MxDateFormat };
			if (!DateTime.TryParseExact(value, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
				return mxDateTime;
			CultureInfo culture = MaxData.GetPortalCulture();
			return value.Length > 10 ? date.ToString("g", culture) : date.ToString("d", culture);
		}
	}
}
