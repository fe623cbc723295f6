/*
 * Turns query clause trees into query strings for a data backend. Do picks a Build overload from
 * the clause's runtime type. LogicalClause children go back through Do, and their non-empty
 * results are joined. An object-valued ValueClause<T> is split by ObjectClauseHandler into a key
 * fragment plus one typed clause per scoped field, and each of those is fed back into the matching
 * Build. Every operator token, format template and separator is read from StringTableLoader by
 * numeric id. Each builder checks the clause operator against the schema's Queryable set and its
 * own allowed subset, and throws DefaultQueryOperatorException or DefaultNullValueException when
 * the clause cannot be expressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valraria.Data;
using Valraria.Model.Query;

namespace Valraria.Model.Access
{
    /// <summary>
    /// T selects which ValueClause&lt;T&gt; Do treats as an object-valued clause. The Build
    /// overloads are mostly virtual, so subclasses can replace the output for one clause kind
    /// without touching the dispatch in Do.
    /// </summary>
    public class ValrariaDataQueryHandler<T> where T : IObject
    {
        /// <summary>
        /// Set once by the constructor and kept protected so subclasses can read it.
        /// </summary>
        protected IDateTimeContext DateTimeContext;
        /// <summary>
        /// Read by Build(UidKeyClause), which swaps a current-user expression for a UidKey built
        /// from Context.CurrentUserId.
        /// </summary>
        protected IAccessContext Context;

        /// <summary>
        /// Neither argument is checked for null. Context must be usable before any UidKeyClause
        /// holding a current-user expression is built.
        /// </summary>
        public ValrariaDataQueryHandler(IAccessContext ctx, IDateTimeContext dtCtx)
        {
            Context = ctx;
            DateTimeContext = dtCtx;
        }

        /// <summary>
        /// A null clause yields an empty string, and Build(LogicalClause) drops empty results, so
        /// null children vanish from a logical group. The switch has only a default case, so every
        /// clause goes through the do/while(false) block. Inside it, each break leaves the block
        /// after the first match, and the outer break then leaves the switch.
        /// </summary>
        public virtual string Do(Clause o)
        {
            if (o == null)
                return "";

            string ret = null;
            switch (o.GetType().Name)
            {
                default:
                    Type ot = o.GetType();
                    Type type = ot;
                    do
                    {
                        // IsAssignableFrom lets subclasses of ValueClause<T> match. Every later
                        // test compares exact types, so a subclass of, for example, StringClause
                        // falls through to Build(Clause).
                        if (typeof(ValueClause<T>).IsAssignableFrom(type))
                        {
                            ret = Build((ValueClause<T>)o);
                            break;
                        }
                        else if (type == typeof(MxEntityKeyClause))
                        {
                            ret = Build((MxEntityKeyClause)(object)o);
                            break;
                        }
                        else if (type == typeof(MxInt32KeyClause))
                        {
                            ret = Build((MxInt32KeyClause)(object)o);
                            break;
                        }
                        else if (type == typeof(MxKeyClause))
                        {
                            ret = Build((MxKeyClause)(object)o);
                            break;
                        }
                        else if (type == typeof(UidKeyClause))
                        {
                            ret = Build((UidKeyClause)(object)o);
                            break;
                        }
                        else if (type == typeof(StringClause))
                        {
                            ret = Build((StringClause)(object)o);
                            break;
                        }
                        else if (type == typeof(BooleanClause))
                        {
                            ret = Build((BooleanClause)(object)o);
                            break;
                        }
                        else if (type == typeof(StringEnumClause))
                        {
                            ret = Build((StringEnumClause)(object)o);
                            break;
                        }
                        else if (type == typeof(DateTimeClause))
                        {
                            ret = Build((DateTimeClause)(object)o);
                            break;
                        }
                        else if (type == typeof(IntegerClause))
                        {
                            ret = Build((IntegerClause)(object)o);
                            break;
                        }
                        else if (type == typeof(NumericClause))
                        {
                            ret = Build((NumericClause)(object)o);
                            break;
                        }
                        else if (type == typeof(LogicalClause))
                        {
                            ret = Build((LogicalClause)(object)o);
                            break;
                        }
                        else if (type == typeof(MutableClause))
                        {
                            ret = Build((MutableClause)(object)o);
                            break;
                        }
                        // Reached only when no exact type matched. Build(Clause) handles two
                        // fieldless operators and throws for anything else.
                        ret = Build(o);
                    } while (false);
                    break;
            }
            return ret;
        }

        /// <summary>
        /// HasValue is required up front. With several values the list form of ObjectClauseHandler
        /// runs over all items; otherwise the single LowerItem is used. For an object with a key
        /// and two handled fields the handler yields three fragments k, f1 and f2. The result is
        /// then string 34658 + string 17877 + k + string 29850 + f1 + string 29850 + f2 + string
        /// 17879.
        /// </summary>
        protected virtual string Build(ValueClause<T> o)
        {
            if (!o.HasValue)
                throw new DefaultNullValueException(o);
            var clauses = new List<string>();
            if (o.HasValues)
                ObjectClauseHandler(o.OP, o.Items.ConvertAll(c => (IObject)c), ref clauses);
            else
                ObjectClauseHandler(o.OP, (IObject)o.LowerItem, ref clauses);
            // An object with no key value and no field the handler recognises yields no fragments,
            // and that counts as a null value.
            if (clauses.Count == 0)
                throw new DefaultNullValueException(o);
            // A single fragment is returned bare, with no operator or brackets around it.
            if (clauses.Count == 1)
                return clauses[0];
            return Concat(StringTableLoader.GetString(34658), clauses);
        }

        /// <summary>
        /// Anchor wins over Object when both are set. A null return means no usable key, and
        /// Build(MutableClause) turns that into DefaultNullValueException. Any value that is not an
        /// MxEntityKey, MxKey or MxObject also gives null.
        /// </summary>
        protected string GetKeyValue(IMutable o)
        {
            IValue value;
            if (o.Anchor != null)
                value = o.Anchor;
            else if (o.Object != null)
                value = o.Object;
            else
                return null;

            switch (value)
            {
                // Patterns are tested in order, so an MxEntityKey that is also an MxKey takes this
                // branch, not the plain MxKey branch.
                case MxEntityKey _:
                    var eKey = (MxEntityKey)value;
                    // The key has parts (entity type, id, number) but no string form.
                    // ModelHelpers.Keys is searched for a key whose Assign accepts those parts. If
                    // none does, a fresh MxEntityKey is built from the same parts and its Value is
                    // used.
                    if (string.IsNullOrEmpty(eKey.Value) && eKey.HasValue)
                    {
                        var found = ModelHelpers.Keys.FirstOrDefault(eKey1 =>
                            (eKey1 as MxEntityKeyBase)?.Assign((EntityType)eKey.EntityType, eKey.Id,
                                eKey.Number) ?? false);
                        if (found != null)
                            return found.Value;
                        return new MxEntityKey(eKey.EntityType, eKey.Id, eKey.Number).Value;
                    }

                    return eKey.Value;
                case MxKey _:
                    return ((MxKey)value).Value;
                case MxObject _:
                    return ((MxObject)value).GetKey().Value;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Every item must resolve through GetKeyValue before anything is built. Only operators
        /// string 18245 and string 18253 are allowed.
        /// </summary>
        protected virtual string Build(MutableClause o)
        {
            if (o.Items.Exists(c => GetKeyValue(c) == null))
                throw new DefaultNullValueException(o);
            if (o.OP != StringTableLoader.GetString(18245) && o.OP != StringTableLoader.GetString(18253))
                throw new DefaultQueryOperatorException(o);

            // With string 18245 only LowerItem is formatted, and any further items are ignored.
            if (o.OP == StringTableLoader.GetString(18245))
                return string.Format(StringTableLoader.GetString(32914), GetKeyValue(o.LowerItem));
            // With string 18253 each item is formatted with template 32914. For two items a and b,
            // BuildEnum returns string 32897 + string 17877 + a + string 29850 + b + string 17879.
            // With one item it returns just that item's fragment.
            return BuildEnum(GetValrariaDataOp(o),
                o.Items, c => string.Format(StringTableLoader.GetString(32914), GetKeyValue(c)));
        }

        /// <summary>
        /// Checks run in this order: schema Queryable, clause value, each item's value, then the
        /// two allowed operators. So a non-queryable operator is reported before a missing value.
        /// Output follows the same 18245/18253 split as Build(MutableClause).
        /// </summary>
        protected virtual string Build(MxKeyClause o)
        {
            if (!o.Schema.Queryable.Contains(o.OP))
                throw new DefaultQueryOperatorException(o);
            if (!o.HasValue)
                throw new DefaultNullValueException(o);
            if (o.Items.Exists(k => !k.HasValue))
                throw new DefaultNullValueException(o);
            if (o.OP != StringTableLoader.GetString(18245) && o.OP != StringTableLoader.GetString(18253))
                throw new DefaultQueryOperatorException(o);

            if (o.OP == StringTableLoader.GetString(18245))
                return string.Format(StringTableLoader.GetString(32914), o.LowerItem.Value);
            return BuildEnum(GetValrariaDataOp(o), o.Items,
                k => string.Format(StringTableLoader.GetString(32914), k.Value));
        }

        /// <summary>
        /// Validation matches Build(MxKeyClause). The template depends on whether Code.FID equals
        /// string 48297 under ModelHelpers.EqualSysCaseless: a match uses template 48204, anything
        /// else uses 32914.
        /// </summary>
        protected virtual string Build(MxInt32KeyClause o)
        {
            if (!o.Schema.Queryable.Contains(o.OP))
                throw new DefaultQueryOperatorException(o);
            if (!o.HasValue)
                throw new DefaultNullValueException(o);
            if (o.Items.Exists(k => !k.HasValue))
                throw new DefaultNullValueException(o);
            if (o.OP != StringTableLoader.GetString(18245) && o.OP != StringTableLoader.GetString(18253))
                throw new DefaultQueryOperatorException(o);

            if (!ModelHelpers.EqualSysCaseless(o.Code.FID, StringTableLoader.GetString(48297)))
            {
                if (o.OP == StringTableLoader.GetString(18245))
                    return string.Format(StringTableLoader.GetString(32914), o.LowerItem.Value);
                return BuildEnum(GetValrariaDataOp(o), o.Items,
                    k => string.Format(StringTableLoader.GetString(32914), k.Value));
            }
            if (o.OP == StringTableLoader.GetString(18245))
                return string.Format(StringTableLoader.GetString(48204), o.LowerItem.Value);
            return BuildEnum(GetValrariaDataOp(o), o.Items,
                k => string.Format(StringTableLoader.GetString(48204), k.Value));
        }

        /// <summary>
        /// Like Build(MxKeyClause), but each item is checked with HasKey rather than HasValue. A
        /// non-queryable operator builds the exception from o.OP rather than from the clause.
        /// </summary>
        protected virtual string Build(MxEntityKeyClause o)
        {
            if (!o.Schema.Queryable.Contains(o.OP))
                throw new DefaultQueryOperatorException(o.OP);
            if (!o.HasValue)
                throw new DefaultNullValueException(o);
            if (o.Items.Exists(k => !k.HasKey))
                throw new DefaultNullValueException(o);

            if (o.OP != StringTableLoader.GetString(18245) && o.OP != StringTableLoader.GetString(18253))
                throw new DefaultQueryOperatorException(o);

            if (o.OP == StringTableLoader.GetString(18245))
                return string.Format(StringTableLoader.GetString(32914), o.LowerItem.Value);
            return BuildEnum(GetValrariaDataOp(o), o.Items,
                k => string.Format(StringTableLoader.GetString(32914), k.Value));
        }

        /// <summary>
        /// Five operators are allowed. Operators string 18241 and string 18249 use comparison token
        /// string 48211, and the other three use string 35869.
        /// </summary>
        protected virtual string Build(StringEnumClause o)
        {
            if (!o.Schema.Queryable.Contains(o.OP))
                throw new DefaultQueryOperatorException(o);
            if (o.OP != StringTableLoader.GetString(18253)
                && o.OP != StringTableLoader.GetString(18249)
                && o.OP != StringTableLoader.GetString(9131)
                && o.OP != StringTableLoader.GetString(18245)
                && o.OP != StringTableLoader.GetString(18241))
                throw new DefaultQueryOperatorException(o);

            if (!o.HasValue)
                throw new DefaultNullValueException(o);
            // A single value is formatted directly, with no grouping. A null value uses the
            // empty-field templates: 48223 with the UDF key, or 48140 with Code.MaxID.
            if (o.Count == 1)
            {
                var tmp = o.OP == StringTableLoader.GetString(18241) || o.OP == StringTableLoader.GetString(18249)
                    ? StringTableLoader.GetString(48211)
                    : StringTableLoader.GetString(35869);
                if (o.LowerItem.Value == null)
                {
                    if (o.Schema.Code is UdfFieldCode)
                        return string.Format(StringTableLoader.GetString(48223), tmp,
                            ((UdfFieldCode)o.Schema.Code).Key);
                    return string.Format(StringTableLoader.GetString(48140), tmp, o.Schema.Code.MaxID);
                }

                // A UDF field is addressed by its Key and any other field by Code.MaxID. The same
                // split appears in every builder below.
                if (o.Schema.Code is UdfFieldCode)
                    return string.Format(StringTableLoader.GetString(48181), tmp,
                        ((UdfFieldCode)o.Schema.Code).Key, o.LowerItem.Value);
                return string.Format(StringTableLoader.GetString(46016), tmp, o.Schema.Code.MaxID,
                    o.LowerItem.Value);
            }
            // Several values are formatted one by one and grouped under GetValrariaDataOp's token.
            // Each item decides separately between the empty template and the value template, so
            // null and non-null values can share one group.
            string equalityOp = o.OP == StringTableLoader.GetString(18241) || o.OP == StringTableLoader.GetString(18249)
                ? StringTableLoader.GetString(48211)
                : StringTableLoader.GetString(35869);
            if (o.Schema.Code is UdfFieldCode)
                return
                    BuildEnum(GetValrariaDataOp(o), o.Items,
                        c => c.Value == null
                            ? string.Format(StringTableLoader.GetString(48223), equalityOp,
                                ((UdfFieldCode)o.Schema.Code).Key)
                            : string.Format(StringTableLoader.GetString(48181), equalityOp,
                                ((UdfFieldCode)o.Schema.Code).Key, c.Value));

            return
                BuildEnum(GetValrariaDataOp(o), o.Items,
                    c => c.Value == null
                        ? string.Format(StringTableLoader.GetString(48140), equalityOp, o.Schema.Code.MaxID)
                        : string.Format(StringTableLoader.GetString(46016), equalityOp, o.Schema.Code.MaxID,
                            c.Value));
        }

        /// <summary>
        /// Three operators are allowed, and no HasValue check is made on the clause itself. Outside
        /// the string 18253 path, LowerItem must be non-null.
        /// </summary>
        protected virtual string Build(UidKeyClause o)
        {
            if (!o.Schema.Queryable.Contains(o.OP))
                throw new DefaultQueryOperatorException(o);
            if (o.OP != StringTableLoader.GetString(18245)
                && o.OP != StringTableLoader.GetString(18253)
                && o.OP != StringTableLoader.GetString(18241))
                throw new DefaultQueryOperatorException(o);
            string ret = null;
            // Each uid is formatted with template 45817 and Code.MaxID. A current-user expression
            // is replaced by the current user's UidKey value, and a uid without a value becomes
            // template 45864.
            if (o.OP == StringTableLoader.GetString(18253))
                ret = BuildEnum(GetValrariaDataOp(o), o.Items,
                    Id =>
                        Id.HasValue
                            ? string.Format(StringTableLoader.GetString(45817), o.Schema.Code.MaxID,
                                UidKey.IsCurrentUserExpression(Id) ? new UidKey(Context.CurrentUserId, false).Value : Id.Value)
                            : string.Format(StringTableLoader.GetString(45864), o.Schema.Code.MaxID));
            else if (o.LowerItem.HasValue)
                ret = string.Format(StringTableLoader.GetString(46016), GetValrariaDataOp(o), o.Schema.Code.MaxID,
                    UidKey.IsCurrentUserExpression(o.LowerItem)
                        ? new UidKey(Context.CurrentUserId, false).Value
                        : o.LowerItem.Value);
            else
                ret = string.Format(StringTableLoader.GetString(48140), GetValrariaDataOp(o), o.Schema.Code.MaxID);
            return ret;
        }

        /// <summary>
        /// Seven operators are allowed, and op holds their mapped token. The clause is sorted into
        /// range, list and single-value paths when a value is present, and into empty-field paths
        /// when it is not.
        /// </summary>
        protected virtual string Build(StringClause o)
        {
            if (!o.Schema.Queryable.Contains(o.OP))
                throw new DefaultQueryOperatorException(o);
            string ret = null;
            string op;
            if (o.OP != StringTableLoader.GetString(18245)
                && o.OP != StringTableLoader.GetString(18241)
                && o.OP != StringTableLoader.GetString(17649)
                && o.OP != StringTableLoader.GetString(11552)
                && o.OP != StringTableLoader.GetString(31543)
                && o.OP != StringTableLoader.GetString(31550)
                && o.OP != StringTableLoader.GetString(18253))
                throw new DefaultQueryOperatorException(o);
            op = GetValrariaDataOp(o);

            if (o.HasValue && o.LowerItem.HasValue)
            {
                // Operators that contain string 39399 take a lower and upper bound and need
                // exactly two values. Any other count is reported as a null value.
                if (o.OP.IndexOf(StringTableLoader.GetString(39399)) >= 0)
                {
                    if (o.Count != 2)
                        throw new DefaultNullValueException(o);
                    if (o.Schema.Code is UdfFieldCode)
                        ret = string.Format(StringTableLoader.GetString(46039), op,
                            ((UdfFieldCode)o.Schema.Code).Key, o.LowerValue, o.UpperValue);
                    else
                        ret = string.Format(StringTableLoader.GetString(48279), op,
                            o.Schema.Code.MaxID, o.LowerValue, o.UpperValue);
                }
                else if (o.OP == StringTableLoader.GetString(18253))
                {
                    // For a UDF field every value is wrapped in string 29818 on both sides and
                    // joined by string 29850 inside template 46056. Concat reads list[0], so an
                    // empty item list throws there.
                    if (o.Schema.Code is UdfFieldCode)
                        ret = string.Format(StringTableLoader.GetString(46056), ((UdfFieldCode)o.Schema.Code).Key,
                            Concat(o.Items,
                                c => StringTableLoader.GetString(29818) + c.Value + StringTableLoader.GetString(29818)));
                    else
                        ret =
                            BuildEnum(GetValrariaDataOp(o), o.Items,
                                c => string.Format(StringTableLoader.GetString(45817), o.Schema.Code.MaxID, c.Value));
                }
                else if (o.Schema.Code is UdfFieldCode)
                {
                    // Operators that contain string 46074 use template 48181, and all other UDF
                    // comparisons use 45959.
                    if (o.OP.IndexOf(StringTableLoader.GetString(46074)) >= 0)
                        ret = string.Format(StringTableLoader.GetString(48181), op,
                            ((UdfFieldCode)o.Schema.Code).Key, o.Value);
                    else
                        ret = string.Format(StringTableLoader.GetString(45959), op,
                            ((UdfFieldCode)o.Schema.Code).Key, o.Value);
                }
                else
                    ret = string.Format(StringTableLoader.GetString(46016), op, o.Schema.Code.MaxID, o.Value);
            }
            else if (o.Schema.Code is UdfFieldCode)
            {
                // Without a value only string 18245 and string 18241 are allowed, and they become
                // empty-field tests.
                if (o.OP != StringTableLoader.GetString(18245) &&
                    o.OP != StringTableLoader.GetString(18241))
                    throw new DefaultQueryOperatorException(o);
                ret = string.Format(StringTableLoader.GetString(48223), op, ((UdfFieldCode)o.Schema.Code).Key);
            }
            else
            {
                if (o.OP != StringTableLoader.GetString(18245) &&
                    o.OP != StringTableLoader.GetString(18241))
                    throw new DefaultQueryOperatorException(o);
                ret = string.Format(StringTableLoader.GetString(48140), op, o.Schema.Code.MaxID);
            }

            return ret;
        }

        /// <summary>
        /// Four operators are allowed. A clause with no value skips everything and returns null. A
        /// null result is not filtered out by Build(LogicalClause), unlike an empty string.
        /// </summary>
        protected virtual string Build(DateTimeClause o)
        {
            if (!o.Schema.Queryable.Contains(o.OP))
                throw new DefaultQueryOperatorException(o);
            string ret = null;
            if (o.OP != StringTableLoader.GetString(18245)
                && o.OP != StringTableLoader.GetString(18241)
                && o.OP != StringTableLoader.GetString(31543)
                && o.OP != StringTableLoader.GetString(31550))
                throw new DefaultQueryOperatorException(o);

            if (o.HasValue)
            {
                string newOp = o.OP;
                IDateTimeValue lower = null, upper = null;
                // Two values, or one value that CanExpandToRange reports as expandable, become a
                // range. GetDateTimeRange may rewrite newOp, so the later checks and tokens read
                // newOp, not o.OP.
                if (o.Count == 2 || o.CanExpandToRange())
                {
                    if (!o.GetDateTimeRange(ref newOp, out lower,
                        out upper))
                        throw new ValrariaDataFieldQueryException(ErrorCode.NotSupportedValue, o);
                }
                else
                {
                    o.GetDateTime(out lower);
                }

                // IgnoreYear is accepted only for UDF fields, in both branches. Both bounds must
                // hold values before they are converted by ToSearchString.
                if (newOp.Contains(StringTableLoader.GetString(39399)))
                {
                    if (o.IgnoreYear && !(o.Schema.Code is UdfFieldCode))
                        throw new ValrariaDataFieldQueryException(ErrorCode.IgnoreYearNotApplicableFieldQuery,
                            o);

                    if (!ModelHelpers.HasValue(lower) || !ModelHelpers.HasValue(upper))
                        throw new DefaultNullValueException(o);

                    var beg_tm = ValrariaDataExtensions.ToSearchString(o, lower);
                    var end_tm = ValrariaDataExtensions.ToSearchString(o, upper);
                    if (o.Schema.Code is UdfFieldCode)
                        ret = string.Format(StringTableLoader.GetString(46039), GetValrariaDataOp(newOp),
                            ((UdfFieldCode)o.Schema.Code).Key, beg_tm, end_tm);
                    else
                        ret = string.Format(StringTableLoader.GetString(48279), GetValrariaDataOp(newOp),
                            o.Schema.Code.MaxID, beg_tm, end_tm);
                }
                else
                {
                    if (o.IgnoreYear && !(o.Schema.Code is UdfFieldCode))
                        throw new ValrariaDataFieldQueryException(ErrorCode.IgnoreYearNotApplicableFieldQuery,
                            o);
                    // The null check is on the parsed lower bound, but the operator check uses the
                    // original o.OP.
                    if (!ModelHelpers.HasValue(lower))
                    {
                        if (o.OP != StringTableLoader.GetString(18245) &&
                            o.OP != StringTableLoader.GetString(18241))
                            throw new DefaultQueryOperatorException(o);

                        if (o.Schema.Code is UdfFieldCode)
                            ret = string.Format(StringTableLoader.GetString(48223), GetValrariaDataOp(o.OP),
                                ((UdfFieldCode)o.Schema.Code).Key);
                        else
                            ret = string.Format(StringTableLoader.GetString(48140), GetValrariaDataOp(o.OP),
                                o.Schema.Code.MaxID);
                    }
                    else
                    {
                        // Template 45980 is used for UDF fields and 46016 for other fields.
                        string item_value = ValrariaDataExtensions.ToSearchString(o, lower);
                        if (o.Schema.Code is UdfFieldCode)
                            ret = string.Format(StringTableLoader.GetString(45980), GetValrariaDataOp(newOp),
                                ((UdfFieldCode)o.Schema.Code).Key, item_value);
                        else
                            ret = string.Format(StringTableLoader.GetString(46016), GetValrariaDataOp(newOp),
                                o.Schema.Code.MaxID, item_value);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// UDF fields are rejected outright with QueryFieldNotQueryable. Every value must be
        /// present before any output is built.
        /// </summary>
        protected virtual string Build(IntegerClause o)
        {
            if (!o.Schema.Queryable.Contains(o.OP))
                throw new DefaultQueryOperatorException(o);
            if (o.Schema.Code is UdfFieldCode)
                throw new DefaultQueryOperatorException(ErrorCode.QueryFieldNotQueryable, o);
            if (o.OP != StringTableLoader.GetString(18245)
                && o.OP != StringTableLoader.GetString(18241)
                && o.OP != StringTableLoader.GetString(31543)
                && o.OP != StringTableLoader.GetString(18253))
                throw new DefaultQueryOperatorException(o);

            string ret = null;
            if (!o.HasValue || o.Items.Exists(k => !k.HasValue))
                throw new DefaultNullValueException(o);
            // The list operator formats each value with template 45711 and groups them under
            // GetValrariaDataOp's token.
            if (o.OP == StringTableLoader.GetString(18253))
                ret =
                    BuildEnum(GetValrariaDataOp(o), o.Items,
                        c => string.Format(StringTableLoader.GetString(45711), o.Schema.Code.MaxID, c.Value));
            else if (o.OP == StringTableLoader.GetString(31543))
            {
                if (o.HasValues)
                    ret = string.Format(StringTableLoader.GetString(45999), o.Schema.Code.MaxID,
                        o.LowerValue, o.UpperValue);
                else
                    throw new DefaultNullValueException(o);
            }
            else
                ret = string.Format(StringTableLoader.GetString(48601), GetValrariaDataOp(o),
                    o.Schema.Code.MaxID, o.Value);
            return ret;
        }

        /// <summary>
        /// Table-typed booleans are stored as one of two keys from the schema, True or False, and
        /// tested against the UDF key. The cast to UdfFieldCode throws InvalidCastException if the
        /// code is not a UDF field. Every path that builds nothing reaches the final throw.
        /// </summary>
        protected virtual string Build(BooleanClause o)
        {
            if (!o.Schema.Queryable.Contains(o.OP))
                throw new DefaultQueryOperatorException(o);
            string ret = null;
            if (o.Schema.Type == BooleanSchema.SchemaType.Table)
            {
                if (o.OP != StringTableLoader.GetString(18245))
                    throw new DefaultQueryOperatorException(o);

                if (o.HasValue)
                {
                    // A single key goes through BuildEnum, which returns its fragment unwrapped.
                    if (o.OP == StringTableLoader.GetString(18245))
                        return BuildEnum(o.OP, o.Schema.Code,
                            new List<string> { o.Value ? o.Schema.True.Key : o.Schema.False.Key },
                            c => string.Format(StringTableLoader.GetString(45715),
                                ((UdfFieldCode)o.Schema.Code).Key, c));

                    var items = new List<string>();
                    foreach (IBooleanValue value in o.Items)
                    {
                        if (((BooleanFieldValue)value).Value)
                            items.Add(o.Schema.True.Key);
                        else
                            items.Add(o.Schema.False.Key);
                    }

                    return BuildEnum(o.OP, o.Schema.Code, items,
                        c => string.Format(StringTableLoader.GetString(45715),
                            ((UdfFieldCode)o.Schema.Code).Key, c));
                }
                // With no value, a nullable table boolean passes a null list to BuildEnum. That
                // produces the empty-field template for the field's code. A non-nullable one falls
                // through to the throw.
                if (o.Schema.Nullable)
                    return BuildEnum<string>(o.OP, o.Schema.Code, null,
                        c => string.Format(StringTableLoader.GetString(45715),
                            ((UdfFieldCode)o.Schema.Code).Key, c));

            }
            else
            {
                // Other booleans are compared as numbers. true becomes 1 and false becomes 0,
                // formatted with template 48601 and the mapped operator token.
                if (o.OP != StringTableLoader.GetString(18245) && o.OP != StringTableLoader.GetString(18241))
                    throw new DefaultQueryOperatorException(o);

                if (o.HasValue)
                {
                    if (!o.LowerItem.HasValue)
                        throw new DefaultNullValueException(o);
                    ret = BuildEnum(o.OP, o.Schema.Code, new List<int> { o.Value ? 1 : 0 },
                        c => string.Format(StringTableLoader.GetString(48601), GetValrariaDataOp(o),
                            o.Schema.Code.MaxID, c));
                    return ret;
                }
            }

            // Reached when no value was supplied and no empty-field form applies.
            throw new DefaultNullValueException(o);
        }

        /// <summary>
        /// Five operators are allowed. Numeric values are formatted through the list, range, empty
        /// and single-value templates.
        /// </summary>
        protected string Build(NumericClause o)
        {
            if (!o.Schema.Queryable.Contains(o.OP))
                throw new DefaultQueryOperatorException(o);
            string ret = null;
            if (o.OP != StringTableLoader.GetString(18245)
                && o.OP != StringTableLoader.GetString(18241)
                && o.OP != StringTableLoader.GetString(31543)
                && o.OP != StringTableLoader.GetString(18253)
                && o.OP != StringTableLoader.GetString(31550))
                throw new DefaultQueryOperatorException(o);

            var op = GetValrariaDataOp(o);
            if (o.OP == StringTableLoader.GetString(18253))
            {
                // In a UDF list, items without a value become template 45828. In a non-UDF list,
                // such an item throws DefaultNullValueException from inside the formatter.
                if (o.Schema.Code is UdfFieldCode)
                    ret =
                        BuildEnum(GetValrariaDataOp(o), o.Items,
                            c => c.HasValue
                                ? string.Format(StringTableLoader.GetString(45715), ((UdfFieldCode)o.Schema.Code).Key, c.Value)
                                : string.Format(StringTableLoader.GetString(45828), ((UdfFieldCode)o.Schema.Code).Key));
                else
                    ret =
                        BuildEnum(GetValrariaDataOp(o), o.Items,
                            c =>
                            {
                                if (!c.HasValue)
                                    throw new DefaultNullValueException(o);
                                return string.Format(StringTableLoader.GetString(45711), o.Schema.Code.MaxID, c.Value);
                            });
            }
            else if (o.OP.Contains(StringTableLoader.GetString(39399)))
            {
                // Range operators (those containing string 39399) need both bounds. Template 46010
                // is used for UDF fields and 45911 for others.
                if (!o.HasValues)
                    throw new DefaultNullValueException(o);
                if (o.Schema.Code is UdfFieldCode)
                    ret = string.Format(StringTableLoader.GetString(46010), op,
                        ((UdfFieldCode)o.Schema.Code).Key, o.LowerValue, o.UpperValue);
                else
                    ret = string.Format(StringTableLoader.GetString(45911), op,
                        o.Schema.Code.MaxID, o.LowerValue, o.UpperValue);
            }
            else if (o.Count == 1 && !o.LowerItem.HasValue)
            {
                if (o.OP != StringTableLoader.GetString(18245) && o.OP != StringTableLoader.GetString(18241))
                    throw new DefaultQueryOperatorException(o);

                if (o.Schema.Code is UdfFieldCode)
                    ret = string.Format(StringTableLoader.GetString(48223), op, ((UdfFieldCode)o.Schema.Code).Key);
                else
                    throw new DefaultNullValueException(o);
            }
            else if (o.Schema.Code is UdfFieldCode)
                ret = string.Format(StringTableLoader.GetString(45920), op, ((UdfFieldCode)o.Schema.Code).Key, o.Value);
            else
                ret = string.Format(StringTableLoader.GetString(48601), op, o.Schema.Code.MaxID, o.Value);
            return ret;
        }

        /// <summary>
        /// Each child goes back through Do, so groups can nest to any depth. Empty strings are
        /// dropped, but a null child result is kept. Two children a and b give token + string 17877
        /// + a + string 29850 + b + string 17879. No children give token + string 17877 + string
        /// 17879.
        /// </summary>
        protected virtual string Build(LogicalClause o)
        {
            var ops = new List<string>();
            foreach (var op in o.Clauses)
            {
                var r = Do(op);
                if (!string.IsNullOrEmpty(r))
                    ops.Add(r);
            }

            return Concat(GetValrariaDataOp(o), ops);
        }

        /// <summary>
        /// Handles only clauses that Do could not match by type. Operator string 39478 encodes the
        /// value with MxSearchString.EncodeUniversalSearchString into template 45937. Operator
        /// string 39375 returns the value as given, with no template or encoding. Both cast to
        /// FieldlessClause&lt;string&gt;.
        /// </summary>
        protected string Build(Clause o)
        {
            if (o.OP == StringTableLoader.GetString(39478))
                return string.Format(StringTableLoader.GetString(45937), GetValrariaDataOp(o),
                    Valraria.Data.MxSearchString.EncodeUniversalSearchString(((FieldlessClause<string>)o).Value));
            if (o.OP == StringTableLoader.GetString(39375))
                return ((FieldlessClause<string>)o).Value;
            throw new QueryOperatorException(o.OP, StringTableLoader.GetString(345));
        }

        protected string GetValrariaDataOp(Clause o)
        {
            // Uppercases before mapping. BuildEnum with a FieldCode and the DateTime builder call
            // the string overload directly, without uppercasing.
            return GetValrariaDataOp(o.OP.ToUpper());
        }
        /// <summary>
        /// Operators string 18249 and string 18253 both map to string 32897, string 9131 maps to
        /// string 34658, and string 18241 maps to string 48211. Any other operator loses its first
        /// character, so a three-character operator "xyz" becomes "yz". An empty operator makes
        /// Remove throw ArgumentOutOfRangeException.
        /// </summary>
        protected string GetValrariaDataOp(string op)
        {
            if (op == StringTableLoader.GetString(18249) || op == StringTableLoader.GetString(18253))
                return StringTableLoader.GetString(32897);
            if (op == StringTableLoader.GetString(9131))
                return StringTableLoader.GetString(34658);
            if (op == StringTableLoader.GetString(18241))
                return StringTableLoader.GetString(48211);
            return op.Remove(0, 1);
        }

        protected string Concat<K>(string op, IEnumerable<K> e)
        {
            // Items are turned to text by string.Join, so K's ToString decides the output. An
            // empty sequence still produces the operator and both brackets.
            return op + StringTableLoader.GetString(17877) + string.Join(StringTableLoader.GetString(29850), e) +
                   StringTableLoader.GetString(17879);
        }

        /// <summary>
        /// Joins formatted items with string 29850 but adds no operator or brackets. A single item
        /// is returned alone, and an empty sequence throws when list[0] is read.
        /// </summary>
        protected string Concat<K>(IEnumerable<K> e, Func<K, string> fmt)
        {
            string ret;
            var list = new List<string>();
            foreach (var i in e)
                list.Add(fmt(i));
            if (list.Count > 1)
                ret = string.Join(StringTableLoader.GetString(29850), list);
            else
                ret = list[0];
            return ret;
        }
        /// <summary>
        /// op is used exactly as given, so callers pass an already-mapped token. A null sequence
        /// yields null. One item is returned unwrapped, and an empty sequence throws
        /// QuerySyntaxDetailException with message 14579.
        /// </summary>
        protected string BuildEnum<K>(string op, IEnumerable<K> e, Func<K, string> fmt)
        {
            string ret;
            if (e != null)
            {
                var list = new List<string>();
                foreach (var i in e)
                    list.Add(fmt(i));
                if (list.Count > 1)
                    ret = Concat(op, list);
                else if (list.Count == 1)
                    ret = list[0];
                else
                    throw new QuerySyntaxDetailException(op, StringTableLoader.GetString(14579));
            }
            else
            {
                ret = null;
            }
            return ret;
        }

        /// <summary>
        /// Unlike the overload above, this one maps op through GetValrariaDataOp itself, so callers
        /// pass the raw clause operator. A null sequence means an empty field: a UDF field gives
        /// template 45828 with its Key, and any other field gives 45864 with Code.ID rather than
        /// MaxID.
        /// </summary>
        protected string BuildEnum<K>(string op, FieldCode Code, IEnumerable<K> e, Func<K, string> fmt)
        {
            string ret;
            if (e != null)
            {
                var list = new List<string>();
                foreach (var i in e)
                    list.Add(fmt(i));
                if (list.Count > 1)
                    ret = Concat(GetValrariaDataOp(op), list);
                else if (list.Count == 1)
                    ret = list[0];
                else
                    throw new QuerySyntaxDetailException(op, StringTableLoader.GetString(14579));
            }
            else
            {
                if (Code is UdfFieldCode udfFieldCode)
                    ret = string.Format(StringTableLoader.GetString(45828), udfFieldCode.Key);
                else
                    ret = string.Format(StringTableLoader.GetString(45864), Code.ID);
            }
            return ret;
        }

        /// <summary>
        /// An object key with a value is emitted with template 32914, the same template the key
        /// clauses use. Each scoped field is then matched by the exact name of its runtime type
        /// against string-table names. Unmatched fields are skipped silently. Any field builder
        /// that throws aborts the whole object clause.
        /// </summary>
        protected virtual void ObjectClauseHandler(string op, IObject o, ref List<string> ops)
        {
            if (o.GetKey().HasValue)
                ops.Add(string.Format(StringTableLoader.GetString(32914), o.GetKey().Value));
            foreach (var key in o.GetScope())
            {
                var item = o[key];
                string typeName = item.GetType().Name;
                if (typeName == StringTableLoader.GetString(45776))
                    ops.Add(Build(new BooleanClause(op, ((BooleanFieldValue)item).Schema, (IBooleanValue)item)));
                else if (typeName == StringTableLoader.GetString(60659))
                    ops.Add(Build(new DateTimeClause(op, ((DateTimeField)item).Schema, (IDateTimeValue)item)));
                else if (typeName == StringTableLoader.GetString(60740))
                    ops.Add(Build(new IntegerClause(op, ((IntegerField)item).Schema, (IIntegerValue)item)));
                else if (typeName == StringTableLoader.GetString(60643))
                    ops.Add(Build(new IntegerClause(op, ((RefIntegerField)item).Schema, (IIntegerValue)item)));
                else if (typeName == StringTableLoader.GetString(61132))
                    ops.Add(Build(new NumericClause(op, ((NumericField)item).Schema, (INumeric)item)));
                else if (typeName == StringTableLoader.GetString(28405))
                    ops.Add(Build(new NumericClause(op, ((Currency)item).Schema, (INumeric)item)));
                else if (typeName == StringTableLoader.GetString(45797))
                    ops.Add(Build(new StringClause(op, (MxFieldSchema)((StringValue)item).Schema, (IStringValue)item)));
                else if (typeName == StringTableLoader.GetString(45801))
                {
                    // Enum fields only accept the list forms, so any operator matching string
                    // 18241 or 18249 becomes string 18249, and everything else becomes string
                    // 18253. The rewritten operator applies only to this enum field.
                    var enumOp = op == StringTableLoader.GetString(18241)
                         || op == StringTableLoader.GetString(18249)
                        ? StringTableLoader.GetString(18249)
                        : StringTableLoader.GetString(18253);
                    ops.Add(Build(new StringEnumClause(enumOp, ((StringEnumField)item).Schema,
                        (IEnumerable<StringItemKey>)(StringEnumField)item)));
                }
                else if (typeName == StringTableLoader.GetString(34553))
                    ops.Add(Build(new UidKeyClause(op, (MxFieldSchema)((UidKeyEnum)item).Schema,
                        (IEnumerable<UidKey>)(UidKeyEnum)item)));
                else if (typeName == StringTableLoader.GetString(26799))
                    ops.Add(Build(new UidKeyClause(op, ((UidKey)item).Schema, (UidKey)item)));
            }
        }

        /// <summary>
        /// All items are treated as having the same shape. The field list comes from items[0], so
        /// an empty list throws there. Each item must hold the same field type under every key, or
        /// the casts below fail.
        /// </summary>
        protected virtual void ObjectClauseHandler(string op, List<IObject> items, ref List<string> ops)
        {
            // The key group is built only when every item has a key. One missing key leaves out
            // key matching entirely and keeps only the field fragments.
            if (items.All(c => c.GetKey().HasValue))
            {
                var units = new StringBuilder();
                foreach (var item in items)
                {
                    if (units.Length > 0)
                        units.Append(StringTableLoader.GetString(29850));
                    units.AppendFormat(StringTableLoader.GetString(32914), item.GetKey().Value);
                }
                // The opening prefix is inserted after the loop so the Length > 0 test above only
                // sees keys. For keys a and b the result is template 20838 filled with the
                // operator token, then a, string 29850, b and string 17879.
                units.Insert(0, string.Format(StringTableLoader.GetString(20838), GetValrariaDataOp(op)));
                units.Append(StringTableLoader.GetString(17879));
                ops.Add(units.ToString());
            }
            // Each field becomes one multi-valued clause that holds that field's value from every
            // item, rather than one clause per item.
            foreach (var key in items[0].GetScope())
            {
                var item0 = items[0][key];
                string typeName = item0.GetType().Name;
                if (typeName == StringTableLoader.GetString(45776))
                    ops.Add(
                        Build(new BooleanClause(op, ((BooleanFieldValue)item0).Schema,
                            (IEnumerable<IBooleanValue>)items.ConvertAll(c => (BooleanFieldValue)c[key]))));
                else if (typeName == StringTableLoader.GetString(60659))
                    ops.Add(Build(new DateTimeClause(op, ((DateTimeField)item0).Schema,
                        (IEnumerable<IDateTimeValue>)items.ConvertAll(c => (DateTimeField)c[key]), false, false)));
                else if (typeName == StringTableLoader.GetString(60643))
                    ops.Add(Build(new IntegerClause(op, ((RefIntegerField)item0).Schema,
                        (IEnumerable<IIntegerValue>)items.ConvertAll(c => (RefIntegerField)c[key]))));
                else if (typeName == StringTableLoader.GetString(60740))
                    ops.Add(Build(new IntegerClause(op, ((IntegerField)item0).Schema,
                        (IEnumerable<IIntegerValue>)items.ConvertAll(c => (IntegerField)c[key]))));
                else if (typeName == StringTableLoader.GetString(28405))
                    ops.Add(Build(new NumericClause(op, ((Currency)item0).Schema,
                        (IEnumerable<INumeric>)items.ConvertAll(c => (Currency)c[key]))));
                else if (typeName == StringTableLoader.GetString(61132))
                    ops.Add(Build(new NumericClause(op, ((NumericField)item0).Schema,
                        (IEnumerable<INumeric>)items.ConvertAll(c => (NumericField)c[key]))));
                else if (typeName == StringTableLoader.GetString(45797))
                    ops.Add(Build(new StringClause(op, (MxFieldSchema)((StringValue)item0).Schema,
                        (IEnumerable<IStringValue>)items.ConvertAll(c => (StringValue)c[key]))));
                else if (typeName == StringTableLoader.GetString(45801))
                {
                    // As in the single-object handler, the rewritten operator applies only to
                    // this enum field.
                    var enumOp = op == StringTableLoader.GetString(18241)
                         || op == StringTableLoader.GetString(18249)
                        ? StringTableLoader.GetString(18249)
                        : StringTableLoader.GetString(18253);
                    // Only the first key of each item's enum field is taken, and an empty enum
                    // field makes First throw. Uid enum fields below are instead flattened with
                    // SelectMany, so every uid of every item is kept.
                    ops.Add(Build(new StringEnumClause(enumOp, ((StringEnumField)item0).Schema,
                        (IEnumerable<StringItemKey>)items.ConvertAll(c => ((StringEnumField)c[key]).First()))));
                }
                else if (typeName == StringTableLoader.GetString(34553))
                    ops.Add(Build(new UidKeyClause(op, (MxFieldSchema)((UidKeyEnum)item0).Schema,
                        (IEnumerable<UidKey>)items.SelectMany(c => (IEnumerable<UidKey>)(UidKeyEnum)c[key]).ToList())));
                else if (typeName == StringTableLoader.GetString(26799))
                    ops.Add(Build(new UidKeyClause(op, ((UidKey)item0).Schema,
                        (IEnumerable<UidKey>)items.ConvertAll(c => (UidKey)c[key]))));
            }
        }
    }
}
