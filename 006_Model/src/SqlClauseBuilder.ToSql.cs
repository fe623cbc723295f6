/*
 * Turns a tree of query clauses into SQL text by appending to a StringBuilder. AppendClause is the
 * entry point: it dispatches on the runtime clause type. Field clauses must use an operator listed
 * in their schema's queryable set, except exists clauses. Logical clauses recurse into their
 * children and are joined through JoinWithSeparator, and raw SQL clauses are copied as they are.
 * List and interval helpers report problems by setting a ref ErrorCode, which
 * AppendStringEnumClause turns into a SqlFieldQueryException. Values are usually added through
 * AddTypedParameter or AddFieldParameter, but AppendValueList formats each value straight into the
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Access;

using DB = System.Data.SqlDbType;

internal abstract partial class SqlClauseBuilder : SecureRecordBase
{
	/// <summary>
	/// Writes an opening text chosen by op, then every item separated by a fixed separator, then a
	/// closing text. For example, three items give opening, item1, separator, item2, separator,
	/// item3, closing. Problems are only reported through error and the method still returns
	/// normally, so the caller must check error.
	/// </summary>
	public void AppendValueList<T>(StringBuilder buffer, string op, IEnumerable<T> items, Func<T, string> value, ref ErrorCode error)
	{
		var first = true;
		foreach (var item in items ?? Enumerable.Empty<T>())
		{
			if (first)
			{
				// The operator is only checked when the first item is reached. With a null or
				// empty sequence, an unsupported op is therefore reported as NotSupportedValue
				// rather than QueryInvalidOperator.
				if (op == StringTableLoader.GetString(18253))
					buffer.Append(StringTableLoader.GetString(17877));
				else if (op == StringTableLoader.GetString(18249))
					buffer.Append(StringTableLoader.GetString(145149));
				else
				{
					error = ErrorCode.QueryInvalidOperator;
					return;
				}
				first = false;
			}
			else
			{
				buffer.Append(StringTableLoader.GetString(145147));
			}
			buffer.AppendFormat(StringTableLoader.GetString(63509), value(item));
		}
		// first is still true only when the loop never ran. In that case nothing, not even the
		// closing text, has been written.
		if (first)
		{
			error = ErrorCode.NotSupportedValue;
			return;
		}
		buffer.Append(StringTableLoader.GetString(17879));
	}
	public virtual void AppendInt32Key(StringBuilder buffer, MxInt32KeyClause clause)
	{
		// Hands the whole clause to an Int32KeyClauseBuilder built around this builder and the
		// clause's schema.
		new Int32KeyClauseBuilder(this, clause.Schema).AppendSql(buffer, clause);
	}

	/// <summary>
	/// Splits the clause values into a nil flag and the set items, then branches on the operator.
	/// There are two null-test operators, two list operators and one further operator, and anything
	/// else is invalid. Results either go straight to the buffer or are kept in end and appended
	/// after the error check.
	/// </summary>
	public virtual void AppendStringEnumClause(StringBuilder buffer, StringEnumClause clause)
	{
		var end = default(string);
		var code = default(ErrorCode);
		bool hasNil;
		IEnumerable<StringItemKey> items;
		if (clause.HasValue)
		{
			// A clause with a value counts as holding nil when any of its items matches
			// IsStringItemEmpty.
			hasNil = clause.Items.Exists(PredicateCache.Instance.IsStringItemEmpty);
			// Where is deferred, so this filter runs again each time items is enumerated below,
			// for example by Any and then by AppendIntegerList.
			items = clause.Items.Where(PredicateCache.Instance.IsStringItemSet);
		}
		else
		{
			// A clause with no value is treated as nil only, and its null items make the list
			// branches take their nil path.
			hasNil = true;
			items = null;
		}

		var op = clause.OP;
		// The null-test operators are only valid when nil is present. Without nil they give
		// QueryInvalidOperator, and on a field that is not a UDF field they give
		// QueryFieldNotQueryable.
		if (op == StringTableLoader.GetString(18245) || op == StringTableLoader.GetString(18241))
		{
			if (hasNil)
			{
				if (!clause.Schema.Nullable)
					throw new Valraria.Model.SqlFieldQueryException(ErrorCode.QueryNullValue, clause);

				if (clause.Schema.Code is UdfFieldCode)
					end = FormatIntervalPredicate(clause.OP, ((UdfFieldCode)clause.Schema.Code).TypeId, ref code);
				else
					code = ErrorCode.QueryFieldNotQueryable;
			}
			else
				code = ErrorCode.QueryInvalidOperator;
		}
		else if (op == StringTableLoader.GetString(18253))
		{
			if (clause.Schema.Code is UdfFieldCode)
			{
				// Any nil requires a nullable schema. Nil alone becomes a single interval
				// predicate under the first null-test operator. Nil mixed with set items becomes a
				// group holding that predicate, a separator and the integer list.
				if (hasNil || items == null)
				{
					if (!clause.Schema.Nullable)
						throw new Valraria.Model.SqlFieldQueryException(ErrorCode.QueryNullValue, clause);

					// If hasNil is false this path is only entered when items is null, and that
					// case lands here as well.
					if (items == null || !items.Any())
						end = FormatIntervalPredicate(StringTableLoader.GetString(18245), ((UdfFieldCode)clause.Schema.Code).TypeId, ref code);
					else
					{
						buffer.Append(StringTableLoader.GetString(17877));
						buffer.Append(FormatIntervalPredicate(StringTableLoader.GetString(18245), ((UdfFieldCode)clause.Schema.Code).TypeId, ref code));
						buffer.Append(StringTableLoader.GetString(145147));
						// Only reached with set items, so AppendIntegerList writes a complete list
						// inside the group.
						AppendIntegerList(buffer, clause.OP, ((UdfFieldCode)clause.Schema.Code).TypeId, items, PredicateCache.Instance.ToIntOne, ref code);
						buffer.Append(StringTableLoader.GetString(17879));
					}
				}
				else
					AppendIntegerList(buffer, clause.OP, ((UdfFieldCode)clause.Schema.Code).TypeId, items, PredicateCache.Instance.ToIntTwo, ref code);
			}
			else
				code = ErrorCode.QueryFieldNotQueryable;
		}
		else if (op == StringTableLoader.GetString(18249))
		{
			if (clause.Schema.Code is UdfFieldCode)
			{
				// Mirrors the first list operator, but uses the second null-test operator, its own
				// separator and the ToIntThree and ToIntFour converters.
				if (hasNil || items == null)
				{
					if (!clause.Schema.Nullable)
						throw new Valraria.Model.SqlFieldQueryException(ErrorCode.QueryNullValue, clause);

					if (items == null || !items.Any())
						end = FormatIntervalPredicate(StringTableLoader.GetString(18241), ((UdfFieldCode)clause.Schema.Code).TypeId, ref code);
					else
					{
						buffer.Append(StringTableLoader.GetString(17877));
						buffer.Append(FormatIntervalPredicate(StringTableLoader.GetString(18241), ((UdfFieldCode)clause.Schema.Code).TypeId, ref code));
						buffer.Append(StringTableLoader.GetString(20756));
						AppendIntegerList(buffer, clause.OP, ((UdfFieldCode)clause.Schema.Code).TypeId, items, PredicateCache.Instance.ToIntThree, ref code);
						buffer.Append(StringTableLoader.GetString(17879));
					}
				}
				else
					AppendIntegerList(buffer, clause.OP, ((UdfFieldCode)clause.Schema.Code).TypeId, items, PredicateCache.Instance.ToIntFour, ref code);
			}
			else
				code = ErrorCode.QueryFieldNotQueryable;
		}
		else if (op == StringTableLoader.GetString(9131))
		{
			// Both paths end in an exception: nil or a missing value throws QueryNullValue here,
			// and otherwise the invalid-operator code is thrown at the check below.
			if (hasNil || items == null)
				throw new Valraria.Model.SqlFieldQueryException(ErrorCode.QueryNullValue, clause);

			code = ErrorCode.QueryInvalidOperator;
		}
		else
			code = ErrorCode.QueryInvalidOperator;

		// Any nonzero code, including NotSupportedValue or QueryInvalidOperator from the list
		// helpers, is thrown here. Text already written to the buffer by a list branch stays in
		// it.
		if (code != 0)
			throw new Valraria.Model.SqlFieldQueryException(code, clause);
		// end is set by the null-test branch and by a list branch holding only nil; other list
		// output goes straight to the buffer.
		if (end != null)
			buffer.Append(end);
	}

	/// <summary>
	/// Works like AppendValueList, but the opening text is a format filled with two field names and
	/// typeId. Each item is converted by value and added as an Int parameter, and only the
	/// placeholder returned by AddTypedParameter is written. A null or empty sequence sets
	/// NotSupportedValue and writes nothing.
	/// </summary>
	public void AppendIntegerList<T>(StringBuilder buffer, string op, int typeId, IEnumerable<T> items, Func<T, int> value, ref ErrorCode error)
	{
		var first = true;
		foreach (var item in items ?? Enumerable.Empty<T>())
		{
			// The converted int is wrapped as a nullable before it is handed to AddTypedParameter.
			var name = new int?(value(item));
			if (first)
			{
				// When ResolveColumnName finds no second column, a fixed text takes the place of
				// that column's name in the opening format.
				if (op == StringTableLoader.GetString(18253))
					buffer.AppendFormat(StringTableLoader.GetString(145024),
							FindOrAddField(StringTableLoader.GetString(46884)).Name,
							ResolveColumnName(StringTableLoader.GetString(46883)) == null ? StringTableLoader.GetString(30055) : FindOrAddField(StringTableLoader.GetString(46883)).Name,
							typeId
					);
				else if (op == StringTableLoader.GetString(18249))
					buffer.AppendFormat(StringTableLoader.GetString(144900),
							FindOrAddField(StringTableLoader.GetString(46884)).Name,
							ResolveColumnName(StringTableLoader.GetString(46883)) == null ? StringTableLoader.GetString(30055) : FindOrAddField(StringTableLoader.GetString(46883)).Name,
							typeId
					);
				else
				{
					error = ErrorCode.QueryInvalidOperator;
					return;
				}
				first = false;
			}
			else
			{
				buffer.Append(StringTableLoader.GetString(30457));
			}
			buffer.Append(AddTypedParameter(DB.Int, name, StringTableLoader.GetString(6337)));
		}
		// No items were seen, so the operator was never checked and nothing was appended.
		if (first)
		{
			error = ErrorCode.NotSupportedValue;
			return;
		}
		buffer.Append(StringTableLoader.GetString(144772));
	}
	/// <summary>
	/// Picks a column binding builder by testing the schema type in order, and the first match
	/// wins. A schema that matches none of the tests yields the default ColumnBinding. The
	/// hyperlink builder is passed null instead of scope.
	/// </summary>
	internal virtual ColumnBinding ResolveFieldType(MxFieldSchema schema, IScope scope)
	{
		return
				schema is StringSchema stringS ? CreateStringAccessor(stringS)
				: schema is StringEnumSchema stringEnum ? BuildStringEnum(stringEnum, scope)
				: schema is DateTimeSchema dateTime ? BuildDateTime(dateTime, scope)
				: schema is RefIntegerSchema refInteger ? BuildRefInteger(refInteger, scope)
				: schema is RefLongSchema refLong ? BuildRefLong(refLong, scope, default(long?))
				: schema is IntegerSchema integer ? BuildInteger(integer, scope)
				: schema is BooleanSchema boolean ? BuildBoolean(boolean, scope)
				: schema is UidKeySchema uidKey ? GetUidKeyAccessor(Context, uidKey, scope)
				: schema is DurationSchema duration ? BuildDuration(duration, scope)
				: schema is CurrencySchema currency ? BuildCurrency(currency, scope)
				: schema is NumericSchema numeric ? CreateNumericAccessor(numeric, scope)
				: schema is HyperlinkSchema hyperlink ? BuildHyperlink(hyperlink, null)
				: default(ColumnBinding);
	}
	public virtual string BuildBooleanCondition(BooleanClause clause)
	{
		// The boolean builder returns its SQL as a string, which AppendFieldClause then appends.
		var builder = new BooleanClauseBuilder(this, clause.Schema);
		return builder.GetSql(clause);
	}

	public string ToSql(Clause clause)
	{
		// Starts with a fresh buffer with an initial capacity of 1024, so each call gets
		// independent text.
		var buffer = new StringBuilder(1024);
		AppendClause(buffer, clause);
		return buffer.ToString();
	}
	/// <summary>
	/// Builds the same text as ToSql, and overriding classes receive option to vary it.
	/// </summary>
	public virtual string ToSqlWithOption(Clause clause, ReadOption option)
	{
		var buffer = new StringBuilder(1024);
		AppendClause(buffer, clause);
		return buffer.ToString();
	}

	public void AppendClause(StringBuilder buffer, Clause clause)
	{
		// An exists clause is accepted even when its operator is missing from the schema's
		// queryable list. Any other field clause with such an operator throws.
		if (clause is FieldClause field)
		{
			if (field.GetSchema().Queryable.Contains(clause.OP))
				AppendFieldClause(buffer, field);
			else if (clause is ExistsClause)
				AppendFieldClause(buffer, field);
			else
				throw new Valraria.Model.SqlFieldQueryException(ErrorCode.QueryInvalidOperator, field);
		}
		else if (clause is LogicalClause logical)
			AppendLogicalClause(buffer, logical);
		else if (clause is PhraseClause phrase)
			AppendPhraseClause(buffer, phrase);
		else if (clause is LinkClause link)
			AppendLinkClause(buffer, link);
		else if (clause is SqlClause sql)
			buffer.Append(sql.Statement);
	}

	/// <summary>
	/// Sends each field clause type to its renderer. Some renderers write into the buffer, and
	/// others return a string that is appended here. Unknown field clause types throw
	/// QueryInvalidOperator.
	/// </summary>
	protected virtual void AppendFieldClause(StringBuilder buffer, FieldClause clause)
	{
		if (clause is StringClause strClause)
			AppendStringCondition(buffer, strClause);
		else if (clause is StringEnumClause stringEnum)
			AppendStringEnumClause(buffer, stringEnum);
		else if (clause is DateTimeClause dateTimeClause)
			buffer.Append(BuildDateTimeClause(dateTimeClause));
		else if (clause is UidKeyClause uidKeyClause)
			buffer.Append(RenderUidKeyClause(uidKeyClause));
		else if (clause is IntegerClause integerClause)
			AppendIntegerClause(buffer, integerClause);
		else if (clause is LongClause longClause)
			AppendLongClause(buffer, longClause);
		else if (clause is BooleanClause booleanQClause)
			buffer.Append(BuildBooleanCondition(booleanQClause));
		else if (clause is NumericClause numericClause)
			buffer.Append(BuildNumericCondition(numericClause));
		else if (clause is MxEntityKeyClause entityRefClause)
			AppendEntityKeyClause(buffer, entityRefClause);
		else if (clause is MxInt32KeyClause entityRefId32Clause)
			AppendInt32Key(buffer, entityRefId32Clause);
		else if (clause is MxInt64KeyClause entityRefId64Clause)
			AppendInt64KeyClause(buffer, entityRefId64Clause);
		else if (clause is ExistsClause existsQClause)
			AppendExistsClause(buffer, existsQClause);
		else
			throw new Valraria.Model.SqlFieldQueryException(ErrorCode.QueryInvalidOperator, clause);
	}

	public virtual void AppendLogicalClause(StringBuilder buffer, LogicalClause clause)
	{
		var invert = default(bool);
		// Only the two join words returned by ResolveLogicalOperator are accepted. An unknown
		// operator gives null there and throws here.
		var op = ResolveLogicalOperator(clause.OP, out invert);
		if (op != StringTableLoader.GetString(34658) && op != StringTableLoader.GetString(32897))
			throw new PlainQueryOperatorException(clause.OP);

		var group = new List<string>();
		var qb = new StringBuilder(1024);
		// Each child is rendered into a scratch buffer. Children that produce no text are skipped,
		// so they add no empty entry between separators.
		foreach (var c in clause.Clauses)
		{
			AppendClause(qb, c);
			if (qb.Length == 0)
				continue;
			group.Add(qb.ToString());
			qb.Clear();
		}
		qb.Clear();

		AppendJoinedClauses(buffer, op, invert, group);
	}

	/// <summary>
	/// Maps four operator strings onto two join words, and each join word has a plain and an
	/// inverted form. Any other string yields null with invert false.
	/// </summary>
	public string ResolveLogicalOperator(string op, out bool invert)
	{
		if (op == StringTableLoader.GetString(39371))
		{
			invert = false;
			return StringTableLoader.GetString(34658);
		}
		if (op == StringTableLoader.GetString(39388))
		{
			invert = true;
			return StringTableLoader.GetString(34658);
		}
		if (op == StringTableLoader.GetString(39376))
		{
			invert = false;
			return StringTableLoader.GetString(32897);
		}
		if (op == StringTableLoader.GetString(39386))
		{
			invert = true;
			return StringTableLoader.GetString(32897);
		}
		invert = default(bool);
		return default(string);
	}

	/// <summary>
	/// Returns true only when something was appended. False means every item was filtered out by
	/// the join.
	/// </summary>
	public bool AppendJoinedClauses(StringBuilder buffer, string op, bool @invert, IEnumerable<string> items)
	{
		var text = JoinWithSeparator(op, @invert, items);
		if (text != null)
			buffer.Append(text);
		return text != null;
	}
	public bool AppendJoinedParams(StringBuilder buffer, string op, bool @invert, params string[] items)
	{
		var text = JoinWithSeparatorParams(op, @invert, items);
		if (text != null)
			buffer.Append(text);
		return text != null;
	}
	public static string JoinNonEmpty(string op, IEnumerable<string> items)
	{
		return JoinWithSeparator(op, false, items);
	}
	/// <summary>
	/// Joins the items that pass state.TryCountNonEmpty, using op padded by the same text on both
	/// sides as the separator. The switch relies on state.Count having been updated during the
	/// enumeration that string.Join performs, so the join must run first.
	/// </summary>
	public static string JoinWithSeparator(string op, bool @invert, IEnumerable<string> items)
	{
		var state = new JoinSeparatorState();
		state.Count = 0;
		var part = string.Join(StringTableLoader.GetString(29854) + op + StringTableLoader.GetString(29854), items.Where(state.TryCountNonEmpty));
		var text = default(string);
		switch (state.Count)
		{
			// No items passed, so null is returned and the callers append nothing.
			case 0:
				return null;

			// Two or more parts are wrapped in a group. When inverted, the group uses a different
			// opening text. For example, if parts a and b pass, the result is opening + a +
			// separator + b + closing.
			case int _ when state.Count > 1:
				text = invert ? (StringTableLoader.GetString(145149) + part + StringTableLoader.GetString(17879)) : (StringTableLoader.GetString(17877) + part + StringTableLoader.GetString(17879));
				break;

			// A single part is left unwrapped and only gets the inversion prefix when invert is
			// set.
			default:
				text = invert ? (StringTableLoader.GetString(158312) + part) : part;
				break;
		}
		return text;
	}
	public static string JoinWithSeparatorParams(string op, bool @invert, params string[] items)
	{
		return JoinWithSeparator(op, @invert, System.Linq.Enumerable.AsEnumerable(items));
	}
	public virtual void AppendPhraseClause(StringBuilder buffer, PhraseClause clause)
	{

	}

	public virtual void AppendLinkClause(StringBuilder buffer, LinkClause clause)
	{

	}

	/// <summary>
	/// Fills column into one of two templates according to op. Any other op sets
	/// QueryInvalidOperator and returns null.
	/// </summary>
	public string FormatNullComparison(string op, string column, ref ErrorCode code)
	{
		var value = default(string);

		if (op == StringTableLoader.GetString(18245))
			value = string.Format(StringTableLoader.GetString(145088), column);
		else if (op == StringTableLoader.GetString(18241))
			value = string.Format(StringTableLoader.GetString(145108), column);
		else
			code = ErrorCode.QueryInvalidOperator;

		return value;
	}

	/// <summary>
	/// Both fields are looked up before op is checked. The typeId parameter is only added for one
	/// of the two accepted operators, and any other op returns null with QueryInvalidOperator set.
	/// </summary>
	public string FormatIntervalPredicate(string op, int typeId, ref ErrorCode code)
	{
		var srcRef = FindOrAddField(StringTableLoader.GetString(46884));
		var srcRef2 = FindOrAddField(StringTableLoader.GetString(46883));
		var value = default(string);

		if (op == StringTableLoader.GetString(18245))
			value = string.Format(StringTableLoader.GetString(144775), srcRef.Name, srcRef2.Name, AddTypedParameter(DB.Int, typeId, StringTableLoader.GetString(6337)));
		else if (op == StringTableLoader.GetString(18241))
			value = string.Format(StringTableLoader.GetString(144759), srcRef.Name, srcRef2.Name, AddTypedParameter(DB.Int, typeId, StringTableLoader.GetString(6337)));
		else
			code = ErrorCode.QueryInvalidOperator;

		return value;
	}
	/// <summary>
	/// Accepts eight operators. It reads either a date range or a single date, maps the operator
	/// for output, and renders UDF fields through BuildDateTimeRange and other fields through their
	/// column directly.
	/// </summary>
	public virtual string BuildDateTimeClause(DateTimeClause clause)
	{
		var op = clause.OP;
		if (!(op == StringTableLoader.GetString(31543)
			|| op == StringTableLoader.GetString(31426)
			|| op == StringTableLoader.GetString(31438)
			|| op == StringTableLoader.GetString(31434)
			|| op == StringTableLoader.GetString(31550)
			|| op == StringTableLoader.GetString(18241)
			|| op == StringTableLoader.GetString(18245)
			|| op == StringTableLoader.GetString(31430)))
			throw new Valraria.Model.SqlFieldQueryException(ErrorCode.QueryInvalidOperator, clause);

		var date = default(IDateTimeValue);
		var date2 = default(IDateTimeValue);
		var context = clause.Schema.DateTimeContext;
		var value = default(string);

		// op is passed by ref to GetDateTimeRange, which may replace it with the operator that
		// suits the range.
		op = clause.OP;
		date = date2 = null;
		if (clause.Count == 2 || clause.CanExpandToRange())
		{
			if (!clause.GetDateTimeRange(ref op, out date, out date2))
				throw new Valraria.Model.SqlFieldQueryException(ErrorCode.NotSupportedValue, clause);
		}
		else
		{
			if (!clause.GetDateTime(out date))
				throw new Valraria.Model.SqlFieldQueryException(ErrorCode.NotSupportedValue, clause);
			// A single date without a value is left to BuildDateTimeCondition instead of this
			// method.
			if (!date.HasValue)
				return BuildDateTimeCondition(clause);
		}

		op = ToDisplayOperator(op, true);
		if (op == null)
			throw new Valraria.Model.SqlFieldQueryException(ErrorCode.QueryInvalidOperator, clause);

		// IgnoreYear is only allowed on UDF fields and throws for every other field.
		if (clause.IgnoreYear)
		{
			if (!(clause.Schema.Code is UdfFieldCode))
				throw new Valraria.Model.SqlFieldQueryException(ErrorCode.IgnoreYearNotApplicableFieldQuery, clause);
		}

		if (clause.Schema.Code is UdfFieldCode)
			value = BuildDateTimeRange(op, date, date2, context, clause);
		else
		{
			var column = FindFieldBySchema(clause.Schema);
			if (column == null)
				throw new Valraria.Model.SqlFieldQueryException(ErrorCode.NotSupportedFieldQuery, clause);

			// Two dates use the two-parameter template and one date uses the single-parameter
			// template. OrNull selects the variant of each template. With neither date the result
			// is null, which appends nothing.
			if (ModelHelpers.HasValue(date) && ModelHelpers.HasValue(date2))
				value = string.Format(clause.OrNull ? StringTableLoader.GetString(144631) : StringTableLoader.GetString(144603), column.Name, op, AddFieldParameter(column, FormatDisplayDateTime(context, date.Value), StringTableLoader.GetString(24716)), AddFieldParameter(column, FormatDisplayDateTime(context, date2.Value), StringTableLoader.GetString(24716)));
			else if (ModelHelpers.HasValue(date))
				value = string.Format(clause.OrNull ? StringTableLoader.GetString(144540) : StringTableLoader.GetString(58827), column.Name, op, AddFieldParameter(column, FormatDisplayDateTime(context, date.Value), StringTableLoader.GetString(24716)));
			else
				value = null;
		}
		return value;
	}

	/// <summary>
	/// Requires a column for the schema. Both dates use the two-parameter templates, and otherwise
	/// only p2 is used, so p2 must be set. The clause's IgnoreYear selects time-of-day formatting,
	/// while the schema's IgnoreYear is passed on to FormatDateTimeOptionalPrefix.
	/// </summary>
	public string BuildDateTimeRange(string op, IDateTimeValue p2, IDateTimeValue p3, IDateTimeContext p4, DateTimeClause clause)
	{
		var type = FindFieldBySchema(clause.Schema);
		if (type == null)
			throw new Valraria.Model.SqlFieldQueryException(ErrorCode.NotSupportedFieldQuery, clause);

		var name = type.Name;
		if (p2 != null && p3 != null)
		{
			if (clause.IgnoreYear)
				return string.Format(StringTableLoader.GetString(144561), name, op, AddFieldParameter(type, FormatTimeOfDay(p4, p2.Value), StringTableLoader.GetString(24716)), AddFieldParameter(type, FormatTimeOfDay(p4, p3.Value), StringTableLoader.GetString(24716)));
			else
				return string.Format(StringTableLoader.GetString(144603), name, op, AddFieldParameter(type, FormatDateTimeOptionalPrefix(clause.Schema.IgnoreYear, p4, p2.Value), StringTableLoader.GetString(24716)), AddFieldParameter(type, FormatDateTimeOptionalPrefix(clause.Schema.IgnoreYear, p4, p3.Value), StringTableLoader.GetString(24716)));
		}
		else
		{
			if (clause.IgnoreYear)
				return string.Format(StringTableLoader.GetString(144495), name, op, AddFieldParameter(type, FormatTimeOfDay(p4, p2.Value), StringTableLoader.GetString(24716)));
			else
				return string.Format(StringTableLoader.GetString(58827), name, op, AddFieldParameter(type, FormatDateTimeOptionalPrefix(clause.Schema.IgnoreYear, p4, p2.Value), StringTableLoader.GetString(24716)));
		}
	}
}
