/*
 * Turns date/time expression strings from a DateTimeClause into concrete DateTime values or
 * inclusive ranges. Tokens such as $NOW, $TODAY, $THISWEEK, $THISMONTH or the fiscal ones are
 * matched by substring. An optional $OFFSET part shifts the current time before a period is
 * chosen, and a rule argument picks the period's start (negative), its end (positive) or the
 * shifted instant itself (zero). GetDateTime and GetDate route each token to GetExpressionDateTime
 * or GetExpressionDate, which share ApplyOffset and ApplyRule. The week and fiscal helpers derive
 * boundaries from StartOfWeek and the schema's fiscal start month, while literal values are parsed
 * with DateTimeSchema.ParseIso instead.
 */
using System;

using System.Linq;
using Valraria.Model.Query;
using Valraria.Enums;
using System.Text.RegularExpressions;
using Valraria.Data;



namespace Valraria.Model
{
	/// <summary>
	/// Evaluates a DateTimeClause expressio value.
	/// </summary>
	public partial class DateTimeEvaluator
	{
		const string EXP_NOW = "$NOW";
		const string EXP_TODAY = "$TODAY";
		const string EXP_THIS_WEEK = "$THISWEEK";
		const string EXP_THIS_FISCAL_QUARTER = "$THISFISCALQUARTER";
		const string EXP_THIS_FISCAL_YEAR = "$THISFISCALYEAR";
		const string EXP_THIS_MONTH = "$THISMONTH";
		const string EXP_THIS_YEAR = "$THISYEAR";
		const string EXP_OFFSET = "$OFFSET";
		const string EXP_MIN_VALUE = "$MINVAL";
		const string EXP_MAX_VALUE = "$MAXVAL";

		/// <summary>
		/// Unit letters inside an $OFFSET part are matched case-sensitively, so M means months and
		/// m means minutes; h, m and s are lower case to keep them apart from the date units.
		/// </summary>
		const string OFFSET_YEAR = "Y";
		const string OFFSET_MONTH = "M";
		const string OFFSET_DAY = "D";
		const string OFFSET_WEEK = "W";
		const string OFFSET_QUARTER = "Q";
		const string OFFSET_HOUR = "h";
		const string OFFSET_MINUTE = "m";
		const string OFFSET_SECOND = "s";

		/// <summary>
		/// Backing field for StartOfWeek, held as a DayOfWeek number where Sunday is 0; the
		/// constructor sets 1, so weeks begin on Monday.
		/// </summary>
		private int m_StartOfWeek;

		/// <summary>
		/// Taken once from the schema's DateTimeContext at construction; it supplies Now, the time
		/// zone and whether the database stores UTC. The clause is kept only to be attached to
		/// thrown offset errors.
		/// </summary>
		protected IDateTimeContext Context;
		protected DateTimeSchema schema;
		protected DateTimeClause clause;

		public DateTimeEvaluator(DateTimeSchema sch, DateTimeClause c)
		{
			this.clause = c;
			this.schema = sch;
			this.Context = sch.DateTimeContext;
			this.StartOfWeek = 1;
		}

		/// <summary>
		/// Returns true if the expression contains one of the known expressions that can be resolved, such as $NOW or $TODAY. Otherwise it will return false, indicating it is just a date/time value.
		/// </summary>
		public bool IsValid(string expression)
		{
			// $OFFSET is not in this list, so an offset on a literal value does not make the
			// expression valid; a substring hit anywhere in the text counts.
			var exp = new string[] { EXP_NOW, EXP_TODAY, EXP_THIS_WEEK, EXP_THIS_FISCAL_QUARTER, EXP_THIS_FISCAL_YEAR, EXP_THIS_MONTH, EXP_THIS_YEAR, EXP_MIN_VALUE, EXP_MAX_VALUE };

			foreach ( var e in exp )
				if ( expression.IndexOf( e ) >= 0 )
					return true;

			return false;
		}

		/// <summary>
		/// Resolves exp to a single DateTime. A rule below zero gives the start of the period or
		/// day, above zero gives its end at 23:59:59, and zero gives the unrounded value. $NOW is
		/// tested first and ignores rule, so it yields the same instant for both range bounds. Only
		/// the literal branch reaches the final NormalizeToDatabaseTime call; each token branch
		/// returns true on its own.
		/// </summary>
		public bool GetDateTime(out DateTime v, string exp, int rule = 0 )
		{
			DateTime d;
			bool i;
			bool b;

			if ( exp.Contains( EXP_NOW ) )
			{
				v = Context.Now;
				ApplyOffset( ref v, exp );
				return true;
			}

			if ( exp.Contains( EXP_MIN_VALUE ) )
			{
				// $MINVAL and $MAXVAL are fixed sentinels, so pairing either with $OFFSET is
				// rejected with InvalidOffsetValue rather than shifted.
				if ( exp.Contains( EXP_OFFSET ) )
					throw new QueryEvaluatorFieldQueryException( ErrorCode.InvalidOffsetValue, clause );

                    v = new DateTime( 1900, 1, 1, 0, 0, 0, Context.IsDatabaseUtc ? DateTimeKind.Utc : DateTimeKind.Local );
				return true;
			}
			else if ( exp.Contains( EXP_MAX_VALUE ) )
			{
				if ( exp.Contains( EXP_OFFSET ) )
						throw new QueryEvaluatorFieldQueryException( ErrorCode.InvalidOffsetValue, clause );
					
				v = new DateTime( 9999, 12, 31, 23, 59, 59, Context.IsDatabaseUtc ? DateTimeKind.Utc : DateTimeKind.Local );
				return true;
			}
			else if ( exp.Contains( EXP_TODAY ) )
			{
				v = GetExpressionDateTime( exp, EXP_TODAY, rule );
				return true;
			}
			else if ( exp.Contains( EXP_THIS_WEEK ) )
			{
				v = GetExpressionDateTime( exp, EXP_THIS_WEEK, rule );
				return true;
			}
			else if ( exp.Contains( EXP_THIS_FISCAL_QUARTER ) )
			{
				v = GetExpressionDateTime( exp, EXP_THIS_FISCAL_QUARTER, rule );
				return true;
			}
			else if ( exp.Contains( EXP_THIS_FISCAL_YEAR ) )
			{
				v = GetExpressionDateTime( exp, EXP_THIS_FISCAL_YEAR, rule );
				return true;
			}
			else if ( exp.Contains( EXP_THIS_MONTH ) )
			{
				v = GetExpressionDateTime( exp, EXP_THIS_MONTH, rule );
				return true;
			}
			else if ( exp.Contains( EXP_THIS_YEAR ) )
			{
				v = GetExpressionDateTime( exp, EXP_THIS_YEAR, rule );
				return true;
			}
			else
            {
                // No token matched, so exp is read as a literal value, optionally carrying an
                // offset.
                string tmp;
                if( exp.Contains(EXP_OFFSET))
                {
					// With an offset, the literal is the text after the first semicolon with its
					// final character dropped, because the length is the remainder minus one.
					tmp = exp.Substring( exp.IndexOf( ";" ) + 1, exp.Count() - exp.IndexOf( ";" ) - 2 );
				}
                else
                {
					tmp = exp;
				}

				// When ParseIso's third out flag is false, rule rounds the parsed value to
				// midnight or 23:59:59 of its day. When the flag is true, the parsed value is kept
				// as it is.
				if ( DateTimeSchema.ParseIso( out d, out i, out b, tmp, this.Context ) )
				{	 
					// The offset is applied after parsing and before rounding, so D1 with rule 1
					// gives 23:59:59 of the following day.
					ApplyOffset( ref d, exp );

					if ( !b )
                    {
						if ( rule < 0 )
                        {
							v = new DateTime( d.Year, d.Month, d.Day, 0, 0, 0, 0, d.Kind );
						}
                        else if ( rule > 0 )
                        {
							v = new DateTime( d.Year, d.Month, d.Day, 23, 59, 59, d.Kind );
						}
                        else
                        {
							v = d;
						}
					}
                    else
                    {
						v = d;						
					}
				}
                else
                {
					// Unparseable text leaves v at its default and returns false without throwing.
					v = default( DateTime );
					return false;
				}
			}

			return DateTimeSchema.NormalizeToDatabaseTime( ref v, Context );
		}


		/// <summary>
		/// Builds a date value for token expressions only: $NOW and literal text fall through to
		/// the final else and return false with v null. The resolved DateTime is wrapped in a
		/// DateTimeValue created by the schema.
		/// </summary>
		public bool GetDate(out IDateTimeValue v, string exp, int rule = 0 )
		{
			DateTime? d;

			if ( exp.Contains( EXP_TODAY ) )
			{
				d = GetExpressionDate( exp, EXP_TODAY, rule );
			}
			else if ( exp.Contains( EXP_THIS_WEEK ) )
			{
				d = GetExpressionDate( exp, EXP_THIS_WEEK, rule );
			}
			else if ( exp.Contains( EXP_THIS_FISCAL_QUARTER ) )
			{
				d = GetExpressionDate( exp, EXP_THIS_FISCAL_QUARTER, rule );
			}
			else if ( exp.Contains( EXP_THIS_FISCAL_YEAR ) )
			{
				d = GetExpressionDate( exp, EXP_THIS_FISCAL_YEAR, rule );
			}
			else if ( exp.Contains( EXP_THIS_MONTH ) )
			{
				d = GetExpressionDate( exp, EXP_THIS_MONTH, rule );
			}
			else if ( exp.Contains( EXP_THIS_YEAR ) )
			{
				d = GetExpressionDate( exp, EXP_THIS_YEAR, rule );
			}
			else if ( exp.Contains( EXP_MIN_VALUE ) )
			{
				if ( exp.Contains( EXP_OFFSET ) )
					throw new QueryEvaluatorFieldQueryException( ErrorCode.InvalidOffsetValue, clause );

                d = new DateTime( 1900, 1, 1, 0, 0, 0, Context.IsDatabaseUtc ? DateTimeKind.Utc : DateTimeKind.Local );
			}
			else if ( exp.Contains( EXP_MAX_VALUE ) )
			{
				if ( exp.Contains( EXP_OFFSET ) )
					throw new QueryEvaluatorFieldQueryException( ErrorCode.InvalidOffsetValue, clause );

                d = new DateTime( 9999, 12, 31, 23, 59, 59,Context.IsDatabaseUtc ? DateTimeKind.Utc : DateTimeKind.Local );
			}
			else
				d = null;

			if ( !d.HasValue )
			{
				v = null;
				return false;
			}

			v = this.schema.CreateObject<DateTimeValue>();

			v.Value = d.Value;

			return true;
		}

		/// <summary>
		/// Turns an existing value into a day boundary. A rule above zero gives 23:59:59 of its
		/// day, and zero or below gives midnight, labelled Utc or Local by IsDatabaseUtc. A value
		/// with a time is first converted with the context's TimeZoneInfo, so the day is taken in
		/// that zone. An empty lb returns false and null.
		/// </summary>
		public bool GetDate(out IDateTimeValue v, IDateTimeValue lb, int rule = 0 )
		{
			DateTime dt;
			IDateTimeValue vv = null;

			if ( lb.HasValue )
            {
				dt = lb.Value;
				if ( lb.HasTime )
                {
					DateTimeSchema.ConvertFromZone(ref dt, Context.TimeZoneInfo);
				}
			}
            else
            {
				v = vv;
				return false;
			}

			v = this.schema.CreateObject<DateTimeValue>();

			if ( rule > 0 )
            {
				v.SetDateTime( new DateTime( dt.Year, dt.Month, dt.Day, 23, 59, 59, Context.IsDatabaseUtc ? DateTimeKind.Utc : DateTimeKind.Local ) );
			}
            else
            {
				v.SetDateTime( new DateTime( dt.Year, dt.Month, dt.Day, 0, 0, 0, Context.IsDatabaseUtc ? DateTimeKind.Utc : DateTimeKind.Local ) );
			}
						
			return true;
		}

		/// <summary>
		/// Returns inclusive bounds for a token expression by resolving it twice, with rule -1 and
		/// then rule 1. Literal values fail IsValid and return false, and $NOW yields lb equal to
		/// ub. ub is only computed once lb has resolved.
		/// </summary>
		public bool GetDateTimeRange(out DateTime lb, out DateTime ub, string exp )
		{
			if ( !IsValid( exp ) )
			{
				lb = default( DateTime );
				ub = default( DateTime );
				return false;
			}			

			if (GetDateTime(out lb, exp, -1))
				return GetDateTime(out ub, exp, 1);

			ub = default( DateTime );
			return false;
		}

		/// <summary>
		/// Applies the offset of an $OFFSET expression, such as M5 (five months later) or D-2 (two days earlier), to a date/time value.
		/// </summary>
		/// <param name="v">Date/time value to apply the offset to</param>
		/// <param name="exp">The expression holding the offset</param>
		protected void ApplyOffset(ref DateTime v, string exp )
		{
			if ( exp.Contains( EXP_OFFSET ) )
			{
				// The offset text sits between the first colon and the next semicolon. For each
				// unit letter present, the value is the first run of digits and minus signs after
				// that letter's first occurrence, so Y1M-2D3 adds one year, subtracts two months
				// and adds three days. Units apply in a fixed order from years down to seconds, so
				// AddMonths clamps the day before any days are added. A letter with no number
				// after it makes int.Parse throw.
				var os = exp.IndexOf( ":" );
				var oe = exp.IndexOf( ";", os );
				var tmp = exp.Substring( os + 1, oe - os - 1 );
				string os2;

                string year;
				if (tmp.Contains(OFFSET_YEAR))
                {
					year = Regex.Match( tmp.Substring( tmp.IndexOf( OFFSET_YEAR ) ), "[-\\d]+" ).Value;
					v = v.AddYears( int.Parse( year ) );
				}

                string month;
				if (tmp.Contains(OFFSET_QUARTER))
                {
					os2 = Regex.Match( tmp.Substring( tmp.IndexOf( OFFSET_QUARTER ) ), "[-\\d]+" ).Value;
					// Each quarter is three months, so Q-1 moves back three months.
					v = v.AddMonths( ( 3 * int.Parse( os2 ) ) );
				}

                if (tmp.Contains(OFFSET_MONTH))
                {
					month = Regex.Match( tmp.Substring( tmp.IndexOf( OFFSET_MONTH ) ), "[-\\d]+" ).Value;
					v = v.AddMonths( int.Parse( month ) );
				}

                string week;
                if (tmp.Contains(OFFSET_WEEK))
                {
					week = Regex.Match( tmp.Substring( tmp.IndexOf( OFFSET_WEEK ) ), "[-\\d]+" ).Value;
					v = v.AddDays( (7 * int.Parse( week ) ) );
				}

                string day;
                if (tmp.Contains(OFFSET_DAY))
                {
					day = Regex.Match( tmp.Substring( tmp.IndexOf( OFFSET_DAY ) ), "[-\\d]+" ).Value;
					v = v.AddDays( int.Parse( day ) );
				}

                string hour;
                if (tmp.Contains(OFFSET_HOUR))
                {
					hour = Regex.Match( tmp.Substring( tmp.IndexOf( OFFSET_HOUR ) ), "[-\\d]+" ).Value;
					v = v.AddHours( int.Parse( hour ) );
				}

                string min;
                if (tmp.Contains(OFFSET_MINUTE))
                {
					min = Regex.Match( tmp.Substring( tmp.IndexOf( OFFSET_MINUTE ) ), "[-\\d]+" ).Value;
					v = v.AddMinutes( int.Parse( min ) );
				}

                string second;
                if (tmp.Contains(OFFSET_SECOND))
                {
					second = Regex.Match( tmp.Substring( tmp.IndexOf( OFFSET_SECOND ) ), "[-\\d]+" ).Value;
					v = v.AddSeconds( int.Parse( second ) );
				}
			}
		}

		/// <summary>
		/// Snaps dt to the period named by funcExpression. A rule below zero gives the period's
		/// first day at midnight, a rule above zero gives its last day at 23:59:59, and zero keeps
		/// dt's ticks. Each branch relabels the result with kind rather than converting it, and an
		/// unknown funcExpression also just keeps the ticks.
		/// </summary>
		protected DateTime ApplyRule(DateTime dt, DateTimeKind kind, string funcExpression, int rule )
		{
			if ( funcExpression == EXP_TODAY )
			{
				if ( rule < 0 )
				{
					return new DateTime( dt.Year, dt.Month, dt.Day, 0,  0,  0, 0,  kind);
				}
				else if ( rule > 0 )
				{
					return new DateTime( dt.Year, dt.Month, dt.Day, 23, 59, 59, kind);
				}
				else
				{
					return new DateTime( dt.Ticks, kind );
				}
			}
			else if ( funcExpression == EXP_THIS_WEEK )
			{
				if (rule < 0)
				{
					// Example: with StartOfWeek 1 and dt on a Thursday, the start is the Monday
					// three days earlier and the end is the following Sunday.
					dt = GetStartOfWeek(dt);
					return new DateTime( dt.Year, dt.Month, dt.Day, 0,  0,  0, 0, kind);
				}
				else if (rule > 0)
				{
					dt = GetEndOfWeek(dt);
					return new DateTime( dt.Year, dt.Month, dt.Day, 23, 59, 59, kind);
				}
				else
				{
					return new DateTime( dt.Ticks, kind );
				}
			}
			else if ( funcExpression == EXP_THIS_FISCAL_QUARTER )
			{
				if (rule < 0)
				{
					dt = GetStartOfFiscalQuarter(dt);
					return new DateTime( dt.Year, dt.Month, dt.Day, 0, 0, 0, 0, kind);
				}
				else if (rule > 0)
				{
					dt = GetEndOfFiscalQuarter(dt);
					return new DateTime( dt.Year, dt.Month, dt.Day, 23, 59, 59, kind);
				}
				else
				{
					return new DateTime( dt.Ticks, kind );
				}
			}
			else if ( funcExpression == EXP_THIS_FISCAL_YEAR )
			{
				if (rule < 0)
				{
					dt = GetStartOfFiscalYear(dt);
					return new DateTime( dt.Year, dt.Month, dt.Day, 0, 0, 0, 0, kind);
				}
				else if (rule > 0)
				{
					dt = GetEndOfFiscalYear(dt);
					return new DateTime( dt.Year, dt.Month, dt.Day, 23, 59, 59, kind);
				}
				else
				{
					return new DateTime( dt.Ticks, kind );
				}
			}
			else if ( funcExpression == EXP_THIS_MONTH )
			{
				if ( rule < 0 )
				{
					return new DateTime( dt.Year, dt.Month, 1, 0, 0, 0, kind);
				}
				else if ( rule > 0 )
				{
					// DaysInMonth gives 28 or 29 for February, so the end always falls on the
					// month's last day.
					return new DateTime( dt.Year, dt.Month, DateTime.DaysInMonth( dt.Year, dt.Month ), 23, 59, 59, kind);
				}
				else
				{
					return new DateTime( dt.Ticks, kind );
				}
			}
			else if ( funcExpression == EXP_THIS_YEAR )
			{
	            if ( rule < 0 )
	            {
					return new DateTime( dt.Year, 1, 1, 0, 0, 0, kind);
				}
	            else if ( rule > 0 )
				{
					// Jan 1 at 23:59:59, plus one year, minus one day, lands on Dec 31 at 23:59:59
					// of dt's year.
					DateTime d = new DateTime(dt.Year, 1, 1, 23, 59, 59, kind);
					d = d.AddYears(1);
					return d.AddDays(-1);
				}
				else
				{
					return new DateTime( dt.Ticks, kind );
				}
			}
			else
			{
				return new DateTime( dt.Ticks, kind );
			}
		}

		/// <summary>
		/// Computes a period boundary from the context's current time for GetDate. The offset is
		/// applied before the rule, so $THISMONTH with M-1 gives the previous month's first or last
		/// day. The NormalizeToDatabaseTime result is not checked. The final value keeps only its
		/// wall-clock fields, down to seconds, and is labelled Utc or Local by IsDatabaseUtc
		/// without any conversion.
		/// </summary>
		protected DateTime GetExpressionDate(string exp, string funcExpression, int rule )
		{
			var dt = Context.Now;
			DateTimeKind kind;

			if ( exp.Contains( EXP_OFFSET ) )
			{
				ApplyOffset(ref dt, exp);
			}

			DateTimeSchema.NormalizeToDatabaseTime( ref dt, Context );

			// Only a zone equal to the framework's Utc or Local instance maps to that kind; any
			// other zone gives Unspecified.
			if ( Context.TimeZoneInfo == TimeZoneInfo.Utc )
			{
				kind = DateTimeKind.Utc;
			}
            else if(Context.TimeZoneInfo == TimeZoneInfo.Local )
			{
				kind = DateTimeKind.Local;
			}
            else
			{
				kind = DateTimeKind.Unspecified;
			}

			dt = ApplyRule(dt, kind, funcExpression, rule);


			if ( Context.IsDatabaseUtc )
			{
				return new DateTime( dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, DateTimeKind.Utc );
			}
			else
			{
			    return new DateTime( dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second, DateTimeKind.Local);
			}
		}


		/// <summary>
		/// Follows the same boundary steps as GetExpressionDate, but the result is converted. An
		/// Unspecified-kind boundary is read as wall-clock time in the context's TimeZoneInfo and
		/// converted to UTC, and other kinds go through DateTimeSchema.ConvertToUtc. The UTC value
		/// is returned as is for a UTC database and is otherwise turned into machine local time.
		/// </summary>
		protected DateTime GetExpressionDateTime(string exp, string funcExpression, int rule )
		{
			var dt = Context.Now;
			DateTimeKind kind;

			if ( exp.Contains( EXP_OFFSET ) )
			{
				ApplyOffset(ref dt, exp);
			}

			DateTimeSchema.NormalizeToDatabaseTime( ref dt, Context );

			if ( Context.TimeZoneInfo == TimeZoneInfo.Utc )
			{
				kind = DateTimeKind.Utc;
			}
            else if(Context.TimeZoneInfo == TimeZoneInfo.Local )
			{
				kind = DateTimeKind.Local;
			}
            else
			{
				kind = DateTimeKind.Unspecified;
			}

            DateTime val = ApplyRule(dt, kind, funcExpression, rule);
            if ( kind == DateTimeKind.Unspecified )
			{
				val = TimeZoneInfo.ConvertTimeToUtc( val, Context.TimeZoneInfo );
			}
            else
			{
                DateTimeSchema.ConvertToUtc( ref val );
            }

			if ( Context.IsDatabaseUtc )
			{
				return val;
			}
			else
			{
        			return val.ToLocalTime();
			}
		}


		/// <summary>
		/// Steps back to the most recent StartOfWeek day, where x is how many days dt lies after
		/// it, wrapped into 0 to 6. Example: StartOfWeek 1 and a Sunday (0) give -1, which wraps to
		/// 6, so the result is six days back, on Monday. Date drops the time of day.
		/// </summary>
		protected DateTime GetStartOfWeek( DateTime dt )
		{
			int x = (int)dt.DayOfWeek - this.StartOfWeek;

			if ( x < 0 )
				x += 7;

		    return dt.AddDays( -1 * x ).Date;
		}

		/// <summary>The last day of the week that GetStartOfWeek begins.</summary>
		protected DateTime GetEndOfWeek( DateTime dt )
		{
			return GetStartOfWeek( dt ).AddDays( 6 );
		}

		protected DateTime GetStartOfFiscalYear(DateTime dt)
		{
			var start = this.GetFirstQuarterStartDate( dt );

			return new DateTime( start.Year, start.Month, start.Day ).Date;
		}

		/// <summary>
		/// The fiscal year's start, plus one year, minus one day, is the last day of that fiscal
		/// year.
		/// </summary>
		protected DateTime GetEndOfFiscalYear(DateTime dt)
		{
			var start = this.GetFirstQuarterStartDate( dt );

			var qtr = new DateTime( start.Year, start.Month, start.Day );
			qtr = qtr.AddYears(1).AddDays(-1);

			return qtr.Date;
		}

		/// <summary>
		/// Starts at the fiscal year's first day and moves forward one quarter at a time, at most
		/// three times, while the next quarter's start lies before dt. Example: for a fiscal year
		/// starting in April and dt in November, the start moves from April to July to October.
		/// </summary>
		protected DateTime GetStartOfFiscalQuarter(DateTime dt)
		{
			var start = this.GetFirstQuarterStartDate( dt );
			var qtr = new DateTime( start.Year, start.Month, start.Day );

            var next = qtr.AddMonths(3);
            if (next.Ticks < dt.Ticks) qtr = qtr.AddMonths(3);
            next = qtr.AddMonths(3);
            if (next.Ticks < dt.Ticks) qtr = qtr.AddMonths(3);
            next = qtr.AddMonths(3);
            if (next.Ticks < dt.Ticks) qtr = qtr.AddMonths(3);

			return qtr.Date;
		}

		/// <summary>The last day of the fiscal quarter that GetStartOfFiscalQuarter begins.</summary>
		protected DateTime GetEndOfFiscalQuarter(DateTime dt)
		{
			return GetStartOfFiscalQuarter( dt ).AddMonths( 3 ).AddDays( -1 );
		}

		/// <summary>
		/// Returns the first day of the fiscal year that contains dt. FiscalStart plus one is used
		/// as a calendar month, so it must be 0 to 11 or the DateTime constructor throws. Example:
		/// FiscalStart 3 gives April, so a date in February belongs to the fiscal year that began
		/// the previous April.
		/// </summary>
		protected DateTime GetFirstQuarterStartDate(DateTime dt)
		{
			var year = dt.Year;
			var month = this.schema.AContext.FiscalStart + 1;
			var day = 1;

			if ( dt.Month < month )
				year -= 1;

			return new DateTime( year, month, day );
		}

		/// <summary>
		/// The day the week starts on, compared against DayOfWeek numbers in GetStartOfWeek.
		/// </summary>
		protected int StartOfWeek
		{
			get { return m_StartOfWeek; }
			set { m_StartOfWeek = value; }
		}
	}
}
