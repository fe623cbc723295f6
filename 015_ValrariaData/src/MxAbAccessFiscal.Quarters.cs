using System;
using System.Globalization;

namespace Valraria.Data
{
	public partial class MxAbAccessFiscal
	{
		//------------------------------------------------------------------------------
		/// <summary>
		///     The date a number of months after the start of a fiscal year, in MxDatePattern; with
		///     bEnd the day before it, so a quarter's end is the next quarter's start less a day. A
		///     fiscal year is named after the calendar year it ends in (see GetCurrentFiscalYear).
		/// </summary>
		//------------------------------------------------------------------------------
		internal string GetStartOrEndQuarterDate(int fiscalYear, int monthOffset, bool bEnd)
		{
			int firstMonth = (int) ReadFiscalYearStartMonth() + 1;
			DateTime start = new DateTime(firstMonth > 1 ? fiscalYear - 1 : fiscalYear, firstMonth, 1);
			DateTime date = start.AddMonths(monthOffset);
			if (bEnd)
				date = date.AddDays(-1);
			return date.ToString(MxDateTime.MxDatePattern, CultureInfo.InvariantCulture);
		} //--GetStartOrEndQuarterDate
	}
}
