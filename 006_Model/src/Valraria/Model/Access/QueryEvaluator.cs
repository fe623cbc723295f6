/*
 * Decides whether one data item matches a query clause tree, and is used as a filter predicate
 * over accessed data. Evaluate dispatches on the clause's runtime type to a typed evaluator. Each
 * evaluator first checks the operator against the field schema's Queryable set, then reads the
 * field from the item by its FID, casts it to the expected value kind and compares it with the
 * clause operands. Logical clauses recurse back into Evaluate for each child, so nested AND/OR
 * trees are walked depth-first with short-circuiting. Folder existence checks share two lazily
 * built per-instance caches that are filled from the UDF definition access taken from the context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Valraria.Model.Access
{
    /// <summary>
    /// A context used for executing queries on accessed data.
    /// </summary>
    public class QueryEvaluator<T> where T : IMultiValue
    {
        /// <summary>
        /// Access context the evaluator was built with; only derived classes can replace it after
        /// construction.
        /// </summary>
        public IAccessContext Context { get; protected set; }

        /// <summary>
        /// Captured once in the constructor from Context, so assigning a new Context later does not
        /// change which definition access the folder lookups use.
        /// </summary>
        internal IUdfDefinitionAccess UdfDefinitionAccess;

        /// <summary>
        /// The context must be non-null, because its UdfDefinitionAccess is read immediately.
        /// </summary>
        public QueryEvaluator(IAccessContext context)
        {
            Context = context;
            // Copies the reference now, so the folder-existence helpers later need no context
            // lookup.
            UdfDefinitionAccess = Context.UdfDefinitionAccess;
        }

        /// <summary>
        /// Evaluates a clause against an object and returns whether it 
        /// matched against it.
        /// </summary>
        public bool Evaluate(Query.Clause c, T item)
        {
            // Type tests run in this order and the first one that matches wins; each branch casts
            // and hands off to the evaluator for that clause kind.
            if (c is Query.StringClause)
            {
                return EvaluateStringClause((Query.StringClause)c, item);
            }
            else if (c is Query.NumericClause)
            {
                return EvaluateNumericClause((Query.NumericClause)c, item);
            }
            else if (c is Query.DateTimeClause)
            {
                return EvaluateDateTimeClause((Query.DateTimeClause)(c), item);
            }
            else if (c is Query.StringEnumClause)
            {
                return EvaluateStringEnumClause((Query.StringEnumClause)c, item);
            }
            else if (c is Query.IntegerClause)
            {
                return EvaluateIntegerClause((Query.IntegerClause)c, item);
            }
            else if (c is Query.BooleanClause)
            {
                return EvaluateBooleanClause((Query.BooleanClause)c, item);
            }
            else if (c is Query.LogicalClause)
            {
                return EvaluateLogicalClause((Query.LogicalClause)c, item);
            }
            else if (c is Query.MxKeyClause)
            {
                return EvaluateKeyClause((Query.MxKeyClause)c, item);
            }
            else if (c is Query.MxInt32KeyClause)
            {
                return EvaluateInt32KeyClause((Query.MxInt32KeyClause)c, item);
            }
            else if (c is Query.UidKeyClause)
            {
                return EvaluateUidKeyClause((Query.UidKeyClause)c, item);
            }
            // A clause of any other type is treated as matching, so it never filters an item out.
            return true;
        }

        /// <summary>
        /// Evaluates a IntegerClause against an object to see whether their field matches it.
        /// </summary>
        protected bool EvaluateIntegerClause(Query.IntegerClause c, T item)
        {
            // The operator must be listed as queryable for this field's schema; this is checked
            // before the item is touched, so an invalid operator fails even for items that lack
            // the field.
            if (!c.Schema.Queryable.Contains(c.OP))
            {
                throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryInvalidOperator, c);
            }
            switch (c.OP)
            {
                case OPs.EQUAL:
                    {
                        // A missing property or a value that is not an integer makes the clause
                        // false, and this holds for the negated operators too: NOT_EQUAL on an
                        // item without the field is false, not true.
                        if (!item.TryGetProperty(c.Code.FID, out IValue intg1))
                        {
                            return false;
                        }
                        var intgv = intg1 as IIntegerValue;
                        if (intgv == null)
                        {
                            return false;
                        }
                        // Equality is delegated to the value's Equals against the clause's single
                        // operand, so how null-valued operands compare is decided there.
                        return intgv.Equals(c.LowerItem);
                    }
                case OPs.NOT_EQUAL:
                    {
                        if (!item.TryGetProperty(c.Code.FID, out IValue intg2))
                        {
                            return false;
                        }
                        var intgv = intg2 as IIntegerValue;
                        if (intgv == null)
                        {
                            return false;
                        }
                        // Inverts the same Equals test used by EQUAL, so it reaches this line only
                        // when the field is present and integer-typed.
                        return !intgv.Equals(c.LowerItem);
                    }
                case OPs.IN:
                    {
                        if (!item.TryGetProperty(c.Code.FID, out IValue intg3))
                        {
                            return false;
                        }
                        var intgv = intg3 as IIntegerValue;
                        if (intgv == null)
                        {
                            return false;
                        }
                        // Matches if any listed operand is equal; an empty list gives false here
                        // and true for NOT_IN.
                        return c.Items.Any(item2 => intgv.Equals(item2));
                    }
                case OPs.NOT_IN:
                    {
                        if (!item.TryGetProperty(c.Code.FID, out IValue intg4))
                        {
                            return false;
                        }
                        var intgv = intg4 as IIntegerValue;
                        if (intgv == null)
                        {
                            return false;
                        }
                        return !c.Items.Any(item2 => intgv.Equals(item2));
                    }
                case OPs.BETWEEN:
                case OPs.NOT_BETWEEN:
                    {
                        if (!item.TryGetProperty(c.Code.FID, out IValue intgj))
                        {
                            return false;
                        }
                        var intgv = intgj as IIntegerValue;
                        if (intgv == null)
                        {
                            return false;
                        }
                        // Both range bounds are required; a range with an open end throws instead
                        // of being read as one-sided.
                        if (!c.LowerItem.HasValue || !c.UpperItem.HasValue)
                        {
                            throw new QueryEvaluatorFieldQueryException(ErrorCode.NotSupportedValue, c);
                        }
                        // The range is inclusive on both ends. With lower 1 and upper 5, a value
                        // of 5 gives true; a field with no value gives false, which NOT_BETWEEN
                        // then turns into true.
                        bool result = intgv.HasValue
                            ? (intgv.Value >= c.LowerValue) && (intgv.Value <= c.UpperValue)
                            : false;
                        // BETWEEN and NOT_BETWEEN share the range test and differ only in this
                        // final inversion.
                        if (c.OP == OPs.BETWEEN)
                        {
                            return result;
                        }
                        else
                        {
                            return !result;
                        }
                    }
                case OPs.GREATER:
                case OPs.GREATEREQUAL:
                case OPs.LESS:
                case OPs.LESSEQUAL:
                    {
                        if (!item.TryGetProperty(c.Code.FID, out IValue numeric))
                        {
                            return false;
                        }
                        var num = numeric as IIntegerValue;
                        if (num == null)
                        {
                            return false;
                        }
                        // An ordering comparison with a null operand throws rather than returning
                        // false.
                        if (!c.LowerItem.HasValue)
                        {
                            throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryNullValue, c);
                        }
                        // A null field value is not ordered against anything, so all four
                        // comparisons return false for it.
                        if (num.HasValue)
                        {
                            switch (c.OP)
                            {
                                case OPs.GREATER: return num.Value > c.Value;
                                case OPs.GREATEREQUAL: return num.Value >= c.Value;
                                case OPs.LESS: return num.Value < c.Value;
                                // The default branch can only be LESSEQUAL, since the outer case
                                // list admits just these four operators.
                                default: return num.Value <= c.Value;
                            }
                        }
                        return false;
                    }
                default:
                    throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryInvalidOperator, c);
            }
        }

        /// <summary>
        /// Evaluates a BooReanClause against an object to see whether their field matches the values in the query.
        /// </summary>
        protected bool EvaluateBooleanClause(Query.BooleanClause c, T item)
        {
            // Same schema operator gate as the other typed evaluators.
            if (!c.Schema.Queryable.Contains(c.OP))
            {
                throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryInvalidOperator, c);
            }
            switch (c.OP)
            {
                case OPs.EQUAL:
                case OPs.NOT_EQUAL:
                    {
                        // EQUAL and NOT_EQUAL share one lookup; flag selects whether the Equals
                        // result is returned as is or inverted.
                        bool flag = c.OP == OPs.EQUAL;
                        if (!item.TryGetProperty(c.Code.FID, out IValue boolf))
                        {
                            return false;
                        }
                        var boof = boolf as IBooleanValue;
                        if (boof == null)
                        {
                            return false;
                        }
                        // The comparison runs only when the field exists and is boolean-typed;
                        // otherwise both operators give false.
                        return flag ? boof.Equals(c.LowerItem) : !boof.Equals(c.LowerItem);
                    }
                default:
                    throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryInvalidOperator, c);
            }
        }

        /// <summary>
        /// Evaluates a StringEnumClause against an object to see whether their field matches the values in the query.
        /// </summary>
        protected bool EvaluateStringEnumClause(Query.StringEnumClause c, T item)
        {
            // Same schema operator gate as the other typed evaluators.
            if (!c.Schema.Queryable.Contains(c.OP))
            {
                throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryInvalidOperator, c);
            }
            switch (c.OP)
            {
                case OPs.EQUAL:
                    {
                        if (!item.TryGetProperty(c.Code.FID, out IValue stre))
                        {
                            return false;
                        }
                        // The field must be a StringEnumField; any other value kind, or no
                        // property at all, yields false.
                        var strf = stre as StringEnumField;
                        if (strf == null)
                        {
                            return false;
                        }
                        // EQUAL is accepted only for UDF fields and only as a test for emptiness:
                        // a null operand asks whether the field has no value, and a non-null
                        // operand throws.
                        if (c.Schema.Code is UdfFieldCode)
                        {
                            if (c.LowerItem.HasValue)
                            {
                                throw new QueryEvaluatorFieldQueryException(ErrorCode.NotSupportedValue, c);
                            }
                            else
                            {
                                return !strf.HasValue;
                            }
                        }
                        // EQUAL on a non-UDF string enum field always ends here with an
                        // invalid-operator error.
                        throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryInvalidOperator, c);
                    }
                case OPs.NOT_EQUAL:
                    {
                        if (!item.TryGetProperty(c.Code.FID, out IValue stre))
                        {
                            return false;
                        }
                        var strf = stre as StringEnumField;
                        if (strf == null)
                        {
                            return false;
                        }
                        if (c.Schema.Code is UdfFieldCode)
                        {
                            if (c.LowerItem.HasValue)
                            {
                                throw new QueryEvaluatorFieldQueryException(ErrorCode.NotSupportedValue, c);
                            }
                            else
                            {
                                // NOT_EQUAL on a UDF field is likewise only an emptiness test,
                                // true when the field holds a value.
                                return strf.HasValue;
                            }
                        }
                        throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryInvalidOperator, c);
                    }
                case OPs.IN:
                    {
                        if (!item.TryGetProperty(c.Code.FID, out IValue stre))
                        {
                            return false;
                        }
                        var strf = stre as StringEnumField;
                        if (strf == null)
                        {
                            return false;
                        }
                        // Treats the field as a collection of items and matches when it shares at
                        // least one with the clause list. With field {a, b} and list {b, c}, the
                        // intersection is {b}, so the result is true.
                        return strf.Intersect(c.Items).Count() > 0;
                    }
                case OPs.NOT_IN:
                    {
                        if (!item.TryGetProperty(c.Code.FID, out IValue stre))
                        {
                            return false;
                        }
                        var strf = stre as StringEnumField;
                        if (strf == null)
                        {
                            return false;
                        }
                        // True when nothing is shared, including when the clause list is empty.
                        return strf.Intersect(c.Items).Count() <= 0;
                    }
                default:
                    throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryInvalidOperator, c);
            }
        }

        /// <summary>
        /// Evaluates a DateTimeClause against an object to see whether their field matches the values in the query.
        /// </summary>
        protected bool EvaluateDateTimeClause(Query.DateTimeClause c, T item)
        {
            // Same schema operator gate as the other typed evaluators.
            if (!c.Schema.Queryable.Contains(c.OP))
            {
                throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryInvalidOperator, c);
            }
            switch (c.OP)
            {
                case OPs.BETWEEN:
                case OPs.NOT_BETWEEN:
                case OPs.GREATER:
                case OPs.GREATEREQUAL:
                case OPs.LESS:
                case OPs.LESSEQUAL:
                case OPs.EQUAL:
                case OPs.NOT_EQUAL:
                    {
                        if (!item.TryGetProperty(c.Code.FID, out IValue equal))
                        {
                            return false;
                        }
                        var equalv = equal as IDateTimeValue;
                        if (equalv == null)
                        {
                            return false;
                        }
                        // Operands are resolved from the clause rather than read directly, because
                        // one operand can stand for a whole range.
                        IDateTimeValue lower = null;
                        IDateTimeValue upper = null;
                        var op = c.OP;
                        // A two-operand clause, or one the clause says can widen to a range, is
                        // turned into lower and upper bounds. GetDateTimeRange may also rewrite
                        // op, so every later decision uses op and not c.OP.
                        if (c.Count == 2 || c.CanExpandToRange())
                        {
                            // When the clause cannot produce a range, the query is rejected with
                            // NotSupportedValue.
                            if (!c.GetDateTimeRange(ref op, out lower, out upper))
                            {
                                throw new QueryEvaluatorFieldQueryException(ErrorCode.NotSupportedValue, c);
                            }
                        }
                        else
                        {
                            // Single-value case: only lower is filled and upper stays null.
                            c.GetDateTime(out lower);
                        }
                        // This is a substring test on the operator text, so any operator whose
                        // text contains BETWEEN's text follows the range path; the exact check
                        // below then separates BETWEEN from its negation.
                        if (op.Contains(OPs.BETWEEN))
                        {
                            // Both bounds must carry values before the range comparison can run.
                            if (!ModelHelpers.HasValue(lower) || !ModelHelpers.HasValue(upper))
                            {
                                throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryNullValue, c);
                            }
                            // Inclusive on both ends, as in the numeric evaluators; a field
                            // without a value is outside every range.
                            bool result = equalv.HasValue
                                ? equalv.Value >= lower.Value && (equalv.Value <= upper.Value)
                                : false;
                            if (op == OPs.BETWEEN)
                            {
                                return result;
                            }
                            else
                            {
                                return !result;
                            }
                        }
                        // EQUAL and NOT_EQUAL go through the operand's Equals, so they are
                        // answered before the null-operand check below and a null operand can
                        // still be compared.
                        switch (op)
                        {
                            case OPs.EQUAL: return (lower.Equals(equalv));
                            case OPs.NOT_EQUAL: return !(lower.Equals(equalv));
                        }
                        // Ordering comparisons need a concrete operand; a null one throws.
                        if (!lower.HasValue)
                        {
                            throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryNullValue, c);
                        }
                        if (equalv.HasValue)
                        {
                            switch (op)
                            {
                                case OPs.GREATER: return equalv.Value > lower.Value;
                                case OPs.GREATEREQUAL: return equalv.Value >= lower.Value;
                                case OPs.LESS: return equalv.Value < lower.Value;
                                // The default branch stands for LESSEQUAL, the only ordering
                                // operator left after the cases above.
                                default: return equalv.Value <= lower.Value;
                            }
                        }
                        // A field with no value fails every ordering comparison.
                        return false;
                    }
                default:
                    throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryInvalidOperator, c);
            }
        }

        /// <summary>
        /// Evaluates a StringClause against an object to see whether their field matches the values in the query. The string comparison is case-insensitive.
        /// </summary>
        protected virtual bool EvaluateStringClause(Query.StringClause c, T item)
        {
            // Holds the outcome of the branch below; it is returned only after the operator switch
            // completes.
            bool result = false;

            // Same schema operator gate as the other typed evaluators.
            if (!c.Schema.Queryable.Contains(c.OP))
            {
                throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryInvalidOperator, c);
            }
            switch (c.OP)
            {
                case OPs.EQUAL:
                case OPs.NOT_EQUAL:
                case OPs.LIKE:
                case OPs.NOT_LIKE:
                case OPs.IN:
                case OPs.NOT_IN:
                    {
                        // A missing property or a non-string value makes every string operator
                        // false, negated ones included.
                        if (!item.TryGetProperty(c.Code.FID, out IValue stra))
                        {
                            return false;
                        }
                        var strv = stra as IStringValue;
                        if (strv == null)
                        {
                            return false;
                        }
                        // Equality and IN checks ignore case with ordinal comparison; LIKE
                        // lowercases both sides itself.
                        if (c.OP == OPs.EQUAL)
                        {
                            result = EvaluteStringEquals(strv, c.LowerItem, StringComparison.OrdinalIgnoreCase);
                        }
                        else if (c.OP == OPs.NOT_EQUAL)
                        {
                            result = !EvaluteStringEquals(strv, c.LowerItem, StringComparison.OrdinalIgnoreCase);
                        }
                        else if (c.OP == OPs.LIKE)
                        {
                            result = EvaluateStringLike(strv, c.LowerItem);
                        }
                        else if (c.OP == OPs.NOT_LIKE)
                        {
                            result = !EvaluateStringLike(strv, c.LowerItem);
                        }
                        else if (c.OP == OPs.IN)
                        {
                            // IN matches if any operand is equal ignoring case. With the field
                            // "Red" and the list {"blue", "RED"}, the result is true.
                            result = c.Items.Any(str => EvaluteStringEquals(strv, str, StringComparison.OrdinalIgnoreCase));
                        }
                        else if (c.OP == OPs.NOT_IN)
                        {
                            // NOT_IN inverts the IN check, so an empty operand list gives true.
                            result = !c.Items.Any(str => EvaluteStringEquals(strv, str, StringComparison.OrdinalIgnoreCase));
                        }
                        else
                        {
                            result = false;
                        }
                        break;
                    }
                default:
                    throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryInvalidOperator, c);
            }
            return result;
        }


        /// <summary>
        /// SQL-style LIKE: % matches any run of characters, while _ and ? each match exactly one
        /// character. Both sides are lowercased, so matching ignores case.
        /// </summary>
        protected bool EvaluateStringLike(IStringValue toSearch, IStringValue toFind)
        {
            // With a valued pattern, a null string never matches.
            if (toFind.HasValue)
            {
                if (!toSearch.HasValue)
                {
                    return false;
                }
                // The pattern is lowercased, regex metacharacters found by the inner expression
                // are backslash-escaped, and then the wildcards are mapped: _ becomes ".", the
                // escaped ? becomes ".", and % becomes ".*". For example, "Ab%" becomes "ab.*" and
                // "a_c" becomes "a.c".
                string patternT = System.Text.RegularExpressions.Regex.Replace(
                    toFind.Value.ToLower(),
                    @"(?<!\[)(\\|\?|\*|\[|\[\]|\^|-|\(|\)|\+|\|)(?!\])",
                    match => { return @"\" + match; }).Replace('_', '.').Replace(@"\?", ".").Replace("%", ".*");
                // Anchoring makes the pattern cover the whole value, so "ab.*" matches "abc" but
                // not "xabc".
                string pattern = '^' + patternT + '$';
                // Singleline lets "." and ".*" also span newline characters inside the value.
                return Regex.IsMatch(toSearch.Value.ToLower(), pattern, RegexOptions.Singleline); 
            }
            // A pattern without a value matches only a string that also has no value.
            return !toSearch.HasValue;
        }


        /// <summary>
        /// Checks whether two strings match, where at least one of them may be null. This is really just a 
        /// wrapper around the String.Equals function that takes into account that there may be null strings.
        /// </summary>
        protected bool EvaluteStringEquals(IStringValue v1, IStringValue v2, StringComparison comparisonType)
        {
            // Bridges the interface types to the StringValue overload; the as-casts yield null for
            // any other implementation.
            return EvaluateStringEquals(v1 as StringValue, v2 as StringValue, comparisonType);
        }

        /// <summary>
        /// Checks whether two strings match, where at least one of them may be null. This is really just a 
        /// wrapper around the String.Equals function that takes into account that there may be null strings.
        /// </summary>
        protected bool EvaluateStringEquals(StringValue v1, StringValue v2, StringComparison comparisonType)
        {
            // A missing operand never matches.
            if (v2 == null) return false;
            // Two values that both lack content count as equal; a content-less field never equals
            // a valued operand.
            if (v1.HasValue == false)
            {
                if (v2.HasValue == false) return true; // both are null
                else return false;
            }
            // Only two present values are compared, using the caller's comparison type. With
            // OrdinalIgnoreCase, "ABC" and "abc" are equal.
            if ((v1.HasValue == true) && (v2.HasValue == true))
            {
                return v1.Value.Equals(v2.Value, comparisonType);
            }
            return false;
        }

        /// <summary>
        /// Evaluates a generic string enum clause against an object to see whether their field matches the values in the query.
        /// </summary>
        protected bool EvaluateStringList<S, I>(
            string op,
            List<I> o,
            IEnum2List<S, I> o2)
            where S : Enum2Schema
        {
            bool result;

            // Both lists must be non-null for any operator to match; a null list, or any operator
            // not handled here, gives false.
            if (op == OPs.IN)
            {
                // IN matches when any element of o is contained in o2.
                result = (o == null) || (o2 == null)
                    ? false
                    : o.Any(str => o2.Contains(str));
            }
            else if (op == OPs.EQUAL)
            {
                // EQUAL needs the same element count and every element of o found in o2, so order
                // is ignored: [a, b] equals [b, a].
                result = (o != null) && (o2 != null) && (o.Count == o2.Count)
                    ? o.All(str => o2.Contains(str))
                    : false;
            }
            else if (op == OPs.NOT_IN)
            {
                // NOT_IN is true only when no element of o is in o2; unlike the other evaluators,
                // null lists make it false rather than true.
                result = (o != null) && (o2 != null) ? !o.Any(str => o2.Contains(str)) : false;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Evaluates a NumericClause against an object to see whether their field matches the values in the query.
        /// </summary>
        protected bool EvaluateNumericClause(Query.NumericClause c, T item)
        {
            // Shared by every case below; each case assigns it from its own property lookup.
            Numeric num;

            // Same schema operator gate as the other typed evaluators.
            if (!c.Schema.Queryable.Contains(c.OP))
            {
                throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryInvalidOperator, c);
            }
            switch (c.OP)
            {
                case OPs.EQUAL:
                    {
                        if (!item.TryGetProperty(c.Code.FID, out IValue numeric))
                        {
                            return false;
                        }
                        num = numeric as Numeric;
                        if (num == null)
                        {
                            return false;
                        }
                        // The field must be a Numeric value; any other kind, or no property at
                        // all, makes both EQUAL and NOT_EQUAL false.
                        return num.Equals(c.LowerItem);
                    }
                case OPs.NOT_EQUAL:
                    {
                        if (!item.TryGetProperty(c.Code.FID, out IValue numeric))
                        {
                            return false;
                        }
                        num = numeric as Numeric;
                        if (num == null)
                        {
                            return false;
                        }
                        return !num.Equals(c.LowerItem);
                    }
                case OPs.IN:
                    {
                        if (!item.TryGetProperty(c.Code.FID, out IValue numeric))
                        {
                            return false;
                        }
                        num = numeric as Numeric;
                        if (num == null)
                        {
                            return false;
                        }
                        // Matches if any listed operand is equal according to the Numeric value's
                        // Equals.
                        return c.Items.Any(n => num.Equals(n));
                    }
                case OPs.NOT_IN:
                    {
                        if (!item.TryGetProperty(c.Code.FID, out IValue numeric))
                        {
                            return false;
                        }
                        num = numeric as Numeric;
                        if (num == null)
                        {
                            return false;
                        }
                        return !c.Items.Any(n => num.Equals(n));
                    }
                case OPs.BETWEEN:
                case OPs.NOT_BETWEEN:
                    {
                        if (!item.TryGetProperty(c.Code.FID, out IValue numeric))
                        {
                            return false;
                        }
                        num = numeric as Numeric;
                        if (num == null)
                        {
                            return false;
                        }
                        // Both bounds are required, as in the integer evaluator.
                        if (!c.LowerItem.HasValue || !c.UpperItem.HasValue)
                        {
                            throw new QueryEvaluatorFieldQueryException(ErrorCode.NotSupportedValue, c);
                        }
                        // Inclusive range. With lower 2.5 and upper 3.5, the value 3.5 is inside;
                        // a value-less field is outside.
                        bool result = num.HasValue
                            ? (num.Value >= c.LowerValue) && (num.Value <= c.UpperValue)
                            : false;
                        if (c.OP == OPs.BETWEEN)
                        {
                            return result;
                        }
                        else
                        {
                            return !result;
                        }
                    }
                case OPs.GREATER:
                case OPs.GREATEREQUAL:
                case OPs.LESS:
                case OPs.LESSEQUAL:
                    {
                        if (!item.TryGetProperty(c.Code.FID, out IValue numeric))
                        {
                            return false;
                        }
                        num = numeric as Numeric;
                        if (num == null)
                        {
                            return false;
                        }
                        // A null operand for an ordering comparison throws instead of matching
                        // nothing.
                        if (!c.LowerItem.HasValue)
                        {
                            throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryNullValue, c);
                        }
                        // A field with no value fails every ordering comparison and falls through
                        // to false.
                        if (num.HasValue)
                        {
                            switch (c.OP)
                            {
                                case OPs.GREATER: return num.Value > c.Value;
                                case OPs.GREATEREQUAL: return num.Value >= c.Value;
                                case OPs.LESS: return num.Value < c.Value;
                                default: return num.Value <= c.Value;
                            }
                        }
                        return false;
                    }
                default:
                    throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryInvalidOperator, c);
            }
        }

        /// <summary>
        /// Evalutes a key clause against an object to see if the key matches it.
        /// </summary>
        protected virtual bool EvaluateInt32KeyClause(Query.MxInt32KeyClause c, T item)
        {
            throw new NotImplementedException("Not support int32 key...");
        }

        /// <summary>
        /// Evalutes a key clause against an object to see if the key matches it.
        /// </summary>
        protected virtual bool EvaluateKeyClause(Query.MxKeyClause c, T item)
        {
            MxKey key;

            // Same schema operator gate as the other typed evaluators.
            if (!c.Schema.Queryable.Contains(c.OP))
            {
                throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryInvalidOperator, c);
            }
            switch (c.OP)
            {
                case OPs.EQUAL:
                case OPs.NOT_EQUAL:
                case OPs.IN:
                case OPs.NOT_IN:
                case OPs.CONTAIN_START:
                    {
                        // The key comes from the object itself, not from a field lookup, so items
                        // that are not MxObject never match, even for NOT_EQUAL and NOT_IN.
                        var mxObject = item as MxObject;
                        if (mxObject == null) return false;
                        key = mxObject.GetKey();
                        bool comparision = false;
                        if (c.OP == OPs.EQUAL)
                        {
                            comparision = EvaluateKeyEqual(key, c.Value);
                        }
                        else if (c.OP == OPs.NOT_EQUAL)
                        {
                            comparision = !EvaluateKeyEqual(key, c.Value);
                        }
                        else if (c.OP == OPs.IN)
                        {
                            // Membership uses the same caseless comparison as EQUAL; see
                            // EvaluateKeyIn for how a key without a value is handled.
                            comparision = EvaluateKeyIn(key, c.Items);
                        }
                        else if (c.OP == OPs.NOT_IN)
                        {
                            comparision = !EvaluateKeyIn(key, c.Items);
                        }
                        else if (c.OP == OPs.CONTAIN_START)
                        {
                            // Prefix match ignoring case: a key "ABC-1" matches the operand "abc".
                            comparision = EvaluateKeyStartWith(key, c.Value);
                        }
                        return comparision;
                    }
                default:
                    throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryInvalidOperator, c);
            }
        }

        /// <summary>
        /// Two keys that both lack a value are equal; otherwise their values are compared with the
        /// caseless system comparison.
        /// </summary>
        protected bool EvaluateKeyEqual(MxKey key1, MxKey key2)
        {
            if (!key1.HasValue && !key2.HasValue)
            {
                return true;
            }
            return ModelHelpers.EqualSysCaseless(key1.Value, key2.Value);
        }

        /// <summary>
        /// A prefix test needs both values; if either is missing, the result is false.
        /// </summary>
        protected bool EvaluateKeyStartWith(MxKey key1, MxKey match)
        {
            if (!key1.HasValue || !match.HasValue)
            {
                return false;
            }
            return key1.Value.StartsWith(match.Value, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A key with a value matches any listed key whose value is caselessly equal; a key without
        /// a value matches only when the list holds a key without a value. An empty list always
        /// gives false.
        /// </summary>
        protected bool EvaluateKeyIn(MxKey key1, IEnumerable<MxKey> keys)
        {
            return key1.HasValue
                    ? keys.Any(key2 => ModelHelpers.EqualSysCaseless(key1.Value, key2.Value))
                    : keys.Any(key2 => !key2.HasValue);
        }

        /// <summary>
        /// Evalutes a key clause against an object to see if the key matches it.
        /// </summary>
        protected virtual bool EvaluateUidKeyClause(Query.UidKeyClause c, T item)
        {
            MxKey key;

            // Same schema operator gate as the other typed evaluators; only EQUAL and NOT_EQUAL
            // are accepted below.
            if (!c.Schema.Queryable.Contains(c.OP))
            {
                throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryInvalidOperator, c);
            }
            switch (c.OP)
            {
                case OPs.EQUAL:
                case OPs.NOT_EQUAL:
                    {
                        // Like the key clause, this compares the object's own key, so items that
                        // are not MxObject never match.
                        var mxObject = item as MxObject;
                        if (mxObject == null)
                        {
                            return false;
                        }
                        key = mxObject.GetKey();
                        bool comparision = false;
                        if (c.OP == OPs.EQUAL)
                        {
                            comparision = EvaluateKeyEqual(key, c.Value);
                        }
                        else if (c.OP == OPs.NOT_EQUAL)
                        {
                            comparision = !EvaluateKeyEqual(key, c.Value);
                        }

                        return comparision;
                    }
                default:
                    throw new QueryEvaluatorFieldQueryException(ErrorCode.QueryInvalidOperator, c);
            }
        }

        /// <summary>
        /// Evaluates a logical clause against an object to see whether they field matches the values in the query.
        /// </summary>
        protected bool EvaluateLogicalClause(Query.LogicalClause c, T item)
        {
            bool result;

            // Combines the child clauses by recursing into Evaluate; the operator is not checked
            // against any schema, because a logical clause has no field.
            switch (c.OP)
            {
                case OPs.AND:
                    // An AND with no children stays false, as does an OR with no children.
                    result = false;
                    for (int i = 0; i < c.Clauses.Count; i++)
                    {
                        // The first child sets the result on its own; each later child is
                        // evaluated only while the result is still true. For children [true,
                        // false], the result becomes true, then false, and the loop stops.
                        result = (i == 0 || result) && Evaluate(c.Clauses[i], item);
                        // Short-circuits, so children after the first false one are never
                        // evaluated and cannot throw.
                        if (!result) break;
                    }
                    break;
                case OPs.OR:
                    result = false;
                    for (int i = 0; i < c.Clauses.Count; i++)
                    {
                        // Stops at the first true child; for [false, true, x], x is never
                        // evaluated.
                        result = result || Evaluate(c.Clauses[i], item);
                        if (result)
                        {
                            break;
                        }
                    }
                    break;
                default:
                    // Any other operator is rejected; the exception carries the operator, not the
                    // clause.
                    throw new QueryEvaluatorFieldlessQueryException(ErrorCode.QueryInvalidOperator, c.OP);
            }
            return result;
        }

        /// <summary>
        /// Reports whether a folder id resolves, remembering each answer for the life of this
        /// evaluator.
        /// </summary>
        protected bool IsFolderExistById(int id)
        {
            // Id 0 is treated as existing without any lookup.
            if (id == 0)
            {
                return true;
            }
            // The cache is created on first use, so evaluators that never check folders do not
            // allocate it.
            if (folderIdCache == null)
            {
                folderIdCache = new Dictionary<int, bool>(16);
            }
            // Both found and not-found results are cached, so each id is read at most once per
            // evaluator.
            if (!folderIdCache.TryGetValue(id, out bool result))
            {
                // Existence means the read returned a non-null folder.
                result = UdfDefinitionAccess.ReadFolderById(0, id) != null;
                folderIdCache.Add(id, result);
            }
            return result;
        }

        /// <summary>
        /// Per-instance cache from folder id to existence result; it is never cleared, so folders
        /// added or removed later are not seen by this evaluator.
        /// </summary>
        protected Dictionary<int, bool> folderIdCache;

        /// <summary>
        /// Name-based counterpart of IsFolderExistById, with the same caching rules.
        /// </summary>
        protected bool IsFolderExistByName(string name)
        {
            // A null or empty name is treated as existing without a lookup.
            if (string.IsNullOrEmpty(name))
            {
                return true;
            }
            if (folderNameCache == null)
            {
                folderNameCache = new Dictionary<string, bool>(16);
            }
            // Keys are compared with the dictionary's default string comparer, so names differing
            // only in case are cached and looked up separately.
            if (!folderNameCache.TryGetValue(name, out bool result))
            {
                result = UdfDefinitionAccess.ReadFolderByName(0, name) != null;
                folderNameCache.Add(name, result);
            }
            return result;
        }

        /// <summary>
        /// Per-instance cache from folder name to existence result, filled lazily and never
        /// cleared.
        /// </summary>
        protected Dictionary<string, bool> folderNameCache;
    }
}
