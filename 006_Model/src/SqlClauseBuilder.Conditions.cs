/*
 * Builds SQL condition text for date-time, integer, numeric and string field clauses, and formats
 * date-time values for display or storage. The condition builders check the clause operator
 * against operator strings loaded from StringTableLoader and resolve the clause schema to a
 * DataColumn with FindFieldBySchema. A bad operator, field or value count raises
 * SqlFieldQueryException with an ErrorCode. Values are never written inline: AddFieldParameter is
 * called for each one, and the text it returns fills a string-table format template. Helper
 * formatters signal failure by setting a ref ErrorCode and returning null, and the entry points
 * turn that code into an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valraria.Model;
using Valraria.Model.Query;

internal abstract partial class SqlClauseBuilder : SecureRecordBase
{
    /// <summary>
    /// Compares op against string-table entries, and the first match picks the display string. When
    /// like is true, eight operators have a mapping. When it is false, only entries 18241 and 18245
    /// map, and they map to different display strings than in the like branch. Any other operator
    /// yields null, so callers must handle a null result.
    /// </summary>
    public string ToDisplayOperator(string op, bool like = true)
    {
        if (like)
        {
            if (op == StringTableLoader.GetString(31426))
            {
                return StringTableLoader.GetString(17941);
            }

            if (op == StringTableLoader.GetString(31438))
            {
                return StringTableLoader.GetString(17949);
            }

            if (op == StringTableLoader.GetString(31434))
            {
                return StringTableLoader.GetString(17938);
            }

            if (op == StringTableLoader.GetString(31543))
            {
                return StringTableLoader.GetString(144410);
            }

            if (op == StringTableLoader.GetString(31550))
            {
                return StringTableLoader.GetString(144418);
            }

            if (op == StringTableLoader.GetString(18245))
            {
                return StringTableLoader.GetString(144413);
            }

            if (op == StringTableLoader.GetString(18241))
            {
                return StringTableLoader.GetString(144415);
            }

            if (op == StringTableLoader.GetString(31430))
            {
                return StringTableLoader.GetString(17936);
            }

            return null;
        }

        if (op == StringTableLoader.GetString(18241))
        {
            return StringTableLoader.GetString(144438);
        }

        if (op == StringTableLoader.GetString(18245))
        {
            return StringTableLoader.GetString(144445);
        }

        return null;
    }

    /// <summary>
    /// Normalises value to UTC when the context says the database stores UTC, and to local time
    /// otherwise. It then formats the value with that zone's TimeZoneInfo. Both Unspecified and
    /// opposite-kind values are converted, because the test is only "Kind differs from the target".
    /// </summary>
    public string FormatDisplayDateTime(IDateTimeContext context, DateTime value)
    {
        if (context.IsDatabaseUtc)
        {
            // ConvertToUtc takes value by ref, so the converted value replaces the parameter
            // before formatting.
            if (value.Kind != DateTimeKind.Utc)
            {
                DateTimeSchema.ConvertToUtc(ref value);
            }

            return DateTimeSchema.FormatWithZone(value, TimeZoneInfo.Utc, false);
        }

        if (value.Kind != DateTimeKind.Local)
        {
            DateTimeSchema.ConvertToLocal(ref value);
        }

        return DateTimeSchema.FormatWithZone(value, TimeZoneInfo.Local, false);
    }

    /// <summary>
    /// Uses the same UTC or local normalisation as FormatDisplayDateTime but formats with
    /// FormatTime and no zone. The two public methods below call it and then slice its output
    /// around a separator.
    /// </summary>
    protected string FormatStoredDateTime(IDateTimeContext context, DateTime value)
    {
        if (context.IsDatabaseUtc)
        {
            if (value.Kind != DateTimeKind.Utc)
            {
                DateTimeSchema.ConvertToUtc(ref value);
            }

            return DateTimeSchema.FormatTime(value);
        }

        if (value.Kind != DateTimeKind.Local)
        {
            DateTimeSchema.ConvertToLocal(ref value);
        }

        return DateTimeSchema.FormatTime(value);
    }

    /// <summary>
    /// When basic is true, everything before the first occurrence of separator 60504 is replaced by
    /// prefix 48880, and the separator itself is kept. The formatted text must contain that
    /// separator: if it does not, IndexOf returns -1 and Substring throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public string FormatDateTimeOptionalPrefix(bool basic, IDateTimeContext context, DateTime value)
    {
        var time = FormatStoredDateTime(context, value);
        if (basic)
        {
            time = StringTableLoader.GetString(48880) + time.Substring(time.IndexOf(StringTableLoader.GetString(60504)));
        }

        return time;
    }

    /// <summary>
    /// Keeps the text after the first separator and then removes any later separators. With a
    /// separator S, text "xSySz" becomes "yz". If no separator is present, IndexOf gives -1, so
    /// Substring(0) keeps the whole string.
    /// </summary>
    public string FormatTimeOfDay(IDateTimeContext context, DateTime value)
    {
        var time = FormatStoredDateTime(context, value);
        return time.Substring(time.IndexOf(StringTableLoader.GetString(60504)) + 1).Replace(StringTableLoader.GetString(60504), "");
    }

    /// <summary>
    /// Accepts only operators 18241 and 18245, and any other operator throws QueryInvalidOperator.
    /// A non-nullable schema throws QueryNullValue because these operators need a nullable column.
    /// User-defined fields go through FormatIntervalPredicate with their TypeId. Other fields use
    /// template 145108 or 145088, the same pair FormatNullCondition uses.
    /// </summary>
    public string BuildDateTimeCondition(DateTimeClause c)
    {
        string exp;
        var op = c.OP;
        if (op == StringTableLoader.GetString(18241) || op == StringTableLoader.GetString(18245))
        {
            if (!c.Schema.Nullable)
            {
                throw new SqlFieldQueryException(ErrorCode.QueryNullValue, c);
            }

            if (c.Schema.Code is UdfFieldCode)
            {
                var code = ErrorCode.Ok;
                exp = FormatIntervalPredicate(c.OP, ((UdfFieldCode)c.Schema.Code).TypeId, ref code);
            }
            else
            {
                // Only non-UDF fields need a mapped DataColumn; a missing column throws
                // NotSupportedFieldQuery.
                var csField = FindFieldBySchema(c.Schema);
                if (csField == null)
                {
                    throw new SqlFieldQueryException(ErrorCode.NotSupportedFieldQuery, c);
                }

                if (c.OP == StringTableLoader.GetString(18245))
                {
                    exp = string.Format(StringTableLoader.GetString(145088), csField.Name);
                }
                else
                {
                    exp = string.Format(StringTableLoader.GetString(145108), csField.Name);
                }
            }
        }
        else
        {
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, c);
        }

        return exp;
    }

    /// <summary>
    /// Hands the clause to an IntegerClauseBuilder bound to this builder and the clause schema,
    /// which writes into headerText. The method is virtual, so subclasses can replace the
    /// per-clause builder.
    /// </summary>
    public virtual void AppendIntegerClause(StringBuilder headerText, IntegerClause c)
    {
        var builder = new IntegerClauseBuilder(this, c.Schema);
        builder.AppendSql(headerText, c);
    }

    /// <summary>
    /// Appends an integer condition for one of ten operators to headerText. getValue extracts the
    /// int from each item. The operator decides how many set values are needed and whether empty
    /// items turn into null comparisons.
    /// </summary>
    internal void AppendIntegerCondition(StringBuilder headerText, IntegerClause clause, Func<IIntegerValue, int> getValue)
    {
        var op = clause.OP;
        if (op != StringTableLoader.GetString(31543)
            && op != StringTableLoader.GetString(31426)
            && op != StringTableLoader.GetString(31438)
            && op != StringTableLoader.GetString(31434)
            && op != StringTableLoader.GetString(18249)
            && op != StringTableLoader.GetString(18245)
            && op != StringTableLoader.GetString(18241)
            && op != StringTableLoader.GetString(31550)
            && op != StringTableLoader.GetString(31430)
            && op != StringTableLoader.GetString(18253))
        {
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, clause);
        }

        var csField = FindFieldBySchema(clause.Schema);
        if (csField == null)
        {
            throw new SqlFieldQueryException(ErrorCode.NotSupportedFieldQuery, clause);
        }

        string text = null;
        var code = ErrorCode.Ok;
        IEnumerable<IIntegerValue> allitems;
        bool anyitems;
        // anyitems is true when any item is empty, or when the clause has no value at all.
        // allitems is a deferred Where over the set items and is enumerated later by the helpers.
        if (clause.HasValue)
        {
            anyitems = clause.Items.Exists(PredicateCache.Instance.IsIntegerEmpty);
            allitems = clause.Items.Where(PredicateCache.Instance.IsIntegerSet);
        }
        else
        {
            anyitems = true;
            allitems = null;
        }

        op = clause.OP;
        // With 18245 or 18241, any empty item produces a null comparison and needs a nullable
        // schema. Otherwise exactly one set value must be present, and SingleValueCondition checks
        // that.
        if (op == StringTableLoader.GetString(18245) || op == StringTableLoader.GetString(18241))
        {
            if (anyitems)
            {
                if (!clause.Schema.Nullable)
                {
                    throw new SqlFieldQueryException(ErrorCode.QueryNullValue, clause);
                }

                text = FormatNullComparison(clause.OP, csField.Name, ref code);
            }
            else
            {
                text = SingleValueCondition(clause.OP, csField, allitems, getValue, ref code);
            }
        }
        else if (op == StringTableLoader.GetString(31430)
            || op == StringTableLoader.GetString(31426)
            || op == StringTableLoader.GetString(31438)
            || op == StringTableLoader.GetString(31434))
        {
            // These four comparison operators cannot take an empty item and need exactly one
            // value.
            if (anyitems || allitems == null)
            {
                throw new SqlFieldQueryException(ErrorCode.QueryNullValue, clause);
            }

            text = SingleValueCondition(clause.OP, csField, allitems, getValue, ref code);
        }
        else if (op == StringTableLoader.GetString(31543) || op == StringTableLoader.GetString(31550))
        {
            if (anyitems || allitems == null)
            {
                throw new SqlFieldQueryException(ErrorCode.QueryNullValue, clause);
            }

            // Range operators need exactly two set values, in the order the items appear;
            // IntegerRangeCondition does not reorder them.
            text = IntegerRangeCondition(clause.OP, csField, allitems, getValue, ref code);
        }
        else if (op == StringTableLoader.GetString(18253) || op == StringTableLoader.GetString(18249))
        {
            if (anyitems)
            {
                if (!clause.Schema.Nullable)
                {
                    throw new SqlFieldQueryException(ErrorCode.QueryNullValue, clause);
                }

                if (allitems == null || !allitems.Any())
                {
                    // 18253 maps to 18245 and 18249 maps to 18241, so an empty-only list becomes
                    // the matching single null test.
                    text = FormatNullComparison(op == StringTableLoader.GetString(18253) ? StringTableLoader.GetString(18245) : StringTableLoader.GetString(18241), csField.Name, ref code);
                }
                else
                {
                    // This branch writes straight into headerText before the error check below. If
                    // AppendValueList sets a code, the partial text stays in headerText when the
                    // exception is thrown.
                    headerText.Append(StringTableLoader.GetString(17877));
                    headerText.Append(FormatNullComparison(clause.OP, csField.Name, ref code));
                    headerText.Append(StringTableLoader.GetString(145147));
                    AppendValueList(headerText, clause.OP, csField, allitems, getValue, ref code);
                    headerText.Append(StringTableLoader.GetString(17879));
                }
            }
            else
            {
                AppendValueList(headerText, clause.OP, csField, allitems, getValue, ref code);
            }
        }
        else
        {
            code = ErrorCode.QueryInvalidOperator;
        }

        // Every helper reports its own failure through code, and this single check turns it into
        // an exception for the clause.
        if (code != ErrorCode.Ok)
        {
            throw new SqlFieldQueryException(code, clause);
        }

        // Text stays null on the list operators when those branches append directly to
        // headerText.
        if (text != null)
        {
            headerText.Append(text);
        }
    }

    /// <summary>
    /// Counts every key but keeps only the first two values. Exactly two keys are required. Keys
    /// yielding 5 and 9 become BetweenCondition(opr, field, 5, 9), while three keys set
    /// NotSupportedValue and return null.
    /// </summary>
    public string IntegerRangeCondition<T>(string opr, DataColumn csField, IEnumerable<T> keys, Func<T, int> getValue, ref ErrorCode code)
    {
        int number = -1;
        int number2 = -1;
        int count = 0;
        foreach (var key in keys)
        {
            if (count == 0)
            {
                number = getValue(key);
            }
            else if (count == 1)
            {
                number2 = getValue(key);
            }

            count++;
        }

        if (count != 2)
        {
            code = ErrorCode.NotSupportedValue;
            return null;
        }

        return BetweenCondition(opr, csField, number, number2, ref code);
    }

    /// <summary>
    /// Operator 31543 uses template 143421 and 31550 uses 145365. Each template is filled with the
    /// column name and two parameters. C# evaluates arguments left to right, so the minValue
    /// parameter is added before maxValue.
    /// </summary>
    public string BetweenCondition(string opr, DataColumn csField, int minValue, int maxValue, ref ErrorCode code)
    {
        string text = null;
        if (opr == StringTableLoader.GetString(31543))
        {
            text = string.Format(StringTableLoader.GetString(143421), csField.Name, AddFieldParameter(csField, minValue, StringTableLoader.GetString(36342)), AddFieldParameter(csField, maxValue, StringTableLoader.GetString(36342)));
        }
        else if (opr == StringTableLoader.GetString(31550))
        {
            text = string.Format(StringTableLoader.GetString(145365), csField.Name, AddFieldParameter(csField, minValue, StringTableLoader.GetString(36342)), AddFieldParameter(csField, maxValue, StringTableLoader.GetString(36342)));
        }
        else
        {
            code = ErrorCode.QueryInvalidOperator;
        }

        return text;
    }

    /// <summary>
    /// Enumerates all keys so it can reject any count other than one with NotSupportedValue. Only
    /// the first value is kept.
    /// </summary>
    public string SingleValueCondition<T>(string opr, DataColumn csField, IEnumerable<T> keys, Func<T, int> getValue, ref ErrorCode code)
    {
        int i = -1;
        int count = 0;
        foreach (var key in keys)
        {
            if (count == 0)
            {
                i = getValue(key);
            }

            count++;
        }

        if (count != 1)
        {
            code = ErrorCode.NotSupportedValue;
            return null;
        }

        return FormatSingleValue(opr, csField, i, ref code);
    }

    /// <summary>
    /// Six operators map to five templates. 18245 and 18253 share 93424, and 18249 and 18241 share
    /// 145385. Any other operator sets QueryInvalidOperator and returns null.
    /// </summary>
    public string FormatSingleValue(string opr, DataColumn csField, int value, ref ErrorCode code)
    {
        if (opr == StringTableLoader.GetString(18245) || opr == StringTableLoader.GetString(18253))
        {
            return string.Format(StringTableLoader.GetString(93424), csField.Name, AddFieldParameter(csField, value, StringTableLoader.GetString(36342)));
        }

        if (opr == StringTableLoader.GetString(18249) || opr == StringTableLoader.GetString(18241))
        {
            return string.Format(StringTableLoader.GetString(145385), csField.Name, AddFieldParameter(csField, value, StringTableLoader.GetString(36342)));
        }

        if (opr == StringTableLoader.GetString(31430))
        {
            return string.Format(StringTableLoader.GetString(145404), csField.Name, AddFieldParameter(csField, value, StringTableLoader.GetString(36342)));
        }

        if (opr == StringTableLoader.GetString(31426))
        {
            return string.Format(StringTableLoader.GetString(145286), csField.Name, AddFieldParameter(csField, value, StringTableLoader.GetString(36342)));
        }

        if (opr == StringTableLoader.GetString(31438))
        {
            return string.Format(StringTableLoader.GetString(145289), csField.Name, AddFieldParameter(csField, value, StringTableLoader.GetString(36342)));
        }

        if (opr == StringTableLoader.GetString(31434))
        {
            return string.Format(StringTableLoader.GetString(145299), csField.Name, AddFieldParameter(csField, value, StringTableLoader.GetString(36342)));
        }

        code = ErrorCode.QueryInvalidOperator;
        return null;
    }

    /// <summary>
    /// Writes the list onto text. The opening template, 132942 or 144440, is chosen by op at the
    /// first value, separator 30457 goes between values, and 17879 closes the list. Values a, b, c
    /// give: opening, p(a), separator, p(b), separator, p(c), closing.
    /// </summary>
    public void AppendValueList<T>(StringBuilder text, string op, DataColumn csField, IEnumerable<T> values, Func<T, int> getValue, ref ErrorCode code)
    {
        var first = true;
        if (values != null)
        {
            foreach (var value in values)
            {
                // getValue runs before the operator check, so an invalid operator still evaluates
                // the first value before returning with QueryInvalidOperator.
                var modified = getValue(value);
                if (first)
                {
                    if (op == StringTableLoader.GetString(18253))
                    {
                        text.AppendFormat(StringTableLoader.GetString(132942), csField.Name);
                    }
                    else if (op == StringTableLoader.GetString(18249))
                    {
                        text.AppendFormat(StringTableLoader.GetString(144440), csField.Name);
                    }
                    else
                    {
                        code = ErrorCode.QueryInvalidOperator;
                        return;
                    }

                    first = false;
                }
                else
                {
                    text.Append(StringTableLoader.GetString(30457));
                }

                text.Append(AddFieldParameter(csField, modified, StringTableLoader.GetString(36342)));
            }
        }

        // A null or empty sequence appends nothing and sets NotSupportedValue, so no unclosed list
        // is left behind.
        if (first)
        {
            code = ErrorCode.NotSupportedValue;
        }
        else
        {
            text.Append(StringTableLoader.GetString(17879));
        }
    }

    /// <summary>
    /// Checks the same ten operators as the integer path, then branches on two things. One is
    /// whether the field is user-defined; the other is whether any item is empty or the clause has
    /// no value. Lists use the NumericValueOne selector for user-defined fields and NumericValueTwo
    /// for other fields.
    /// </summary>
    public virtual string BuildNumericCondition(NumericClause c)
    {
        var op = c.OP;
        if (op != StringTableLoader.GetString(31426)
            && op != StringTableLoader.GetString(31438)
            && op != StringTableLoader.GetString(31434)
            && op != StringTableLoader.GetString(31543)
            && op != StringTableLoader.GetString(18249)
            && op != StringTableLoader.GetString(18245)
            && op != StringTableLoader.GetString(18241)
            && op != StringTableLoader.GetString(31430)
            && op != StringTableLoader.GetString(31550)
            && op != StringTableLoader.GetString(18253))
        {
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, c);
        }

        var csField = FindFieldBySchema(c.Schema);
        if (csField == null)
        {
            throw new SqlFieldQueryException(ErrorCode.NotSupportedFieldQuery, c);
        }

        string text;
        var code = ErrorCode.Ok;
        bool flag;
        if (c.HasValue)
        {
            flag = c.Items.Exists(PredicateCache.Instance.IsNumericEmpty);
        }
        else
        {
            flag = true;
        }

        if (c.Schema.Code is UdfFieldCode)
        {
            if (!flag)
            {
                // Items go through JoinNumericValues when the operator contains substring 98774 or
                // the clause holds more than one item. Otherwise the single c.Value is formatted
                // directly.
                if (c.OP.Contains(StringTableLoader.GetString(98774)) || c.Count > 1)
                {
                    text = JoinNumericValues(c.OP, csField, c.Items, PredicateCache.Instance.NumericValueOne, ref code);
                }
                else
                {
                    text = FormatNumericScalar(c.OP, csField, c.Value, ref code);
                }
            }
            else if (c.Schema.Nullable)
            {
                text = FormatIntervalPredicate(c.OP, ((UdfFieldCode)c.Schema.Code).TypeId, ref code);
            }
            else
            {
                throw new SqlFieldQueryException(ErrorCode.QueryNullValue, c);
            }
        }
        else if (flag)
        {
            if (c.Schema.Nullable)
            {
                text = FormatNullCondition(c.OP, csField, ref code);
            }
            else
            {
                throw new SqlFieldQueryException(ErrorCode.QueryNullValue, c);
            }
        }
        else if (c.OP.Contains(StringTableLoader.GetString(98774)) || c.Count > 1)
        {
            text = JoinNumericValues(c.OP, csField, c.Items, PredicateCache.Instance.NumericValueTwo, ref code);
        }
        else
        {
            text = FormatNumericScalar(c.OP, csField, c.Value, ref code);
        }

        // Each branch that fails returns null after its helper set code, so the exception carries
        // that helper's reason.
        if (text == null)
        {
            throw new SqlFieldQueryException(code, c);
        }

        return text;
    }

    /// <summary>
    /// Handles only 18245 (template 145088) and 18241 (template 145108); every other operator sets
    /// QueryInvalidOperator.
    /// </summary>
    public string FormatNullCondition(string opr, DataColumn csField, ref ErrorCode code)
    {
        if (opr == StringTableLoader.GetString(18245))
        {
            return string.Format(StringTableLoader.GetString(145088), csField.Name);
        }

        if (opr == StringTableLoader.GetString(18241))
        {
            return string.Format(StringTableLoader.GetString(145108), csField.Name);
        }

        code = ErrorCode.QueryInvalidOperator;
        return null;
    }

    /// <summary>
    /// Matches FormatSingleValue but takes a double and has no entries for 18253 or 18249. A single
    /// value with those list operators therefore fails here with QueryInvalidOperator.
    /// </summary>
    public string FormatNumericScalar(string opr, DataColumn csField, double value, ref ErrorCode code)
    {
        if (opr == StringTableLoader.GetString(18245))
        {
            return string.Format(StringTableLoader.GetString(93424), csField.Name, AddFieldParameter(csField, value, StringTableLoader.GetString(36342)));
        }

        if (opr == StringTableLoader.GetString(18241))
        {
            return string.Format(StringTableLoader.GetString(145385), csField.Name, AddFieldParameter(csField, value, StringTableLoader.GetString(36342)));
        }

        if (opr == StringTableLoader.GetString(31430))
        {
            return string.Format(StringTableLoader.GetString(145404), csField.Name, AddFieldParameter(csField, value, StringTableLoader.GetString(36342)));
        }

        if (opr == StringTableLoader.GetString(31426))
        {
            return string.Format(StringTableLoader.GetString(145286), csField.Name, AddFieldParameter(csField, value, StringTableLoader.GetString(36342)));
        }

        if (opr == StringTableLoader.GetString(31438))
        {
            return string.Format(StringTableLoader.GetString(145289), csField.Name, AddFieldParameter(csField, value, StringTableLoader.GetString(36342)));
        }

        if (opr == StringTableLoader.GetString(31434))
        {
            return string.Format(StringTableLoader.GetString(145299), csField.Name, AddFieldParameter(csField, value, StringTableLoader.GetString(36342)));
        }

        code = ErrorCode.QueryInvalidOperator;
        return null;
    }

    /// <summary>
    /// Picks an opening template from opr. Range operators 31543 and 31550 need exactly two keys
    /// and switch the separator from 30457 to 20756. Range keys are counted with Count() and then
    /// enumerated again, so keys must be re-enumerable.
    /// </summary>
    public string JoinNumericValues<T>(string opr, DataColumn csField, IEnumerable<T> keys, Func<T, double> getValue, ref ErrorCode code)
    {
        var escape = StringTableLoader.GetString(30457);
        var text = new StringBuilder(512);
        if (opr == StringTableLoader.GetString(18253))
        {
            text.AppendFormat(StringTableLoader.GetString(142285), csField.Name);
        }
        else if (opr == StringTableLoader.GetString(18249))
        {
            text.AppendFormat(StringTableLoader.GetString(142293), csField.Name);
        }
        else if (opr == StringTableLoader.GetString(31543))
        {
            if (keys.Count() == 2)
            {
                text.AppendFormat(StringTableLoader.GetString(142297), csField.Name);
                escape = StringTableLoader.GetString(20756);
            }
            else
            {
                code = ErrorCode.NotSupportedValue;
            }
        }
        else if (opr == StringTableLoader.GetString(31550))
        {
            if (keys.Count() == 2)
            {
                text.AppendFormat(StringTableLoader.GetString(142318), csField.Name);
                escape = StringTableLoader.GetString(20756);
            }
            else
            {
                code = ErrorCode.NotSupportedValue;
            }
        }
        else
        {
            code = ErrorCode.QueryInvalidOperator;
        }

        // Stops before any values are appended, so a rejected operator or count never yields
        // partial text.
        if (code != ErrorCode.Ok)
        {
            return null;
        }

        // Operators containing substring 98774 get their values wrapped in 17877 and 17879,
        // matching the closing check after the loop.
        if (opr.Contains(StringTableLoader.GetString(98774)))
        {
            text.Append(StringTableLoader.GetString(17877));
        }

        bool first = true;
        foreach (var key in keys)
        {
            if (!first)
            {
                text.Append(escape);
            }
            else
            {
                first = false;
            }

            text.Append(AddFieldParameter(csField, getValue(key), StringTableLoader.GetString(36342)));
        }

        if (opr.Contains(StringTableLoader.GetString(98774)))
        {
            text.Append(StringTableLoader.GetString(17879));
        }

        return text.ToString();
    }

    /// <summary>
    /// Delegates string clauses to a StringClauseBuilder bound to this builder and the schema.
    /// AppendStringCondition below reuses this method, so overriding it also changes what gets
    /// appended.
    /// </summary>
    public virtual string BuildStringCondition(StringClause c)
    {
        var sqlqf = new StringClauseBuilder(this, c.Schema);
        return sqlqf.GetSql(c);
    }

    public virtual void AppendStringCondition(StringBuilder headerText, StringClause c)
    {
        headerText.Append(BuildStringCondition(c));
    }
}
