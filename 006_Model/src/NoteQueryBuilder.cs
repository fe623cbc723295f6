/*
 * Translates note query clauses into text fragments for the data layer. Do sends mutable clauses
 * to the local Build override and passes every other clause to the base handler. Both Build
 * overrides check the operator first and the value second. A failed check throws
 * ValrariaDataFieldQueryException with a code that names the check. On success, each override
 * fills a string-table format with the mapped operator and the values.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System.Linq;

internal class NoteQueryBuilder : ValrariaDataQueryHandler<INoteObject>
{
    public NoteQueryBuilder(IAccessContext c, IDateTimeContext d) : base(c, d)
    {
    }
    /// <summary>
    /// The switch matches on the runtime type, so a MutableClause subclass also takes the local
    /// Build.
    /// </summary>
    public override string Do(Clause o)
    {
        switch (o)
        {
            case var _ when o is MutableClause:
                return this.Build((MutableClause)o);

            default:
                return base.Do(o);
        }
    }

    protected override string Build(MutableClause o)
    {
        // Cases are tried from top to bottom. A clause whose lower item has a value takes the
        // key-value path and accepts only one operator. Otherwise the operator must be one of two,
        // and the entity type comes from the anchor key first, then from the object's key.
        switch (o.OP)
        {
            case var _ when o.LowerItem.HasValue:
                if (o.OP != StringTableLoader.GetString(18245))
                {
                    throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, o);
                }

                // A key value that is not a string is reported as a null value. With OrRelated
                // set, a value that parses as an AbEntryKey uses a separate format. A value that
                // fails to parse falls through to the plain format below.
                if (this.GetKeyValue(o.LowerItem) is string v)
                {
                    if (o.OrRelated)
                    {
                        if (new AbEntryKey().TryParse(v))
                        {
                            return string.Format(StringTableLoader.GetString(48960), v);
                        }
                    }
                        
                    return string.Format(StringTableLoader.GetString(32914), v);
                }
                else
                {
                    throw new ValrariaDataFieldQueryException(ErrorCode.QueryNullValue, o);
                }

            case var _ when o.OP != StringTableLoader.GetString(18245) && o.OP != StringTableLoader.GetString(18241):
                throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, o);

            // Both entity-type cases emit the same format, with the entity type cast to its
            // integer value. A key without an entity type drops to the default case and is
            // reported as a null value.
            case var _ when o.LowerItem.Anchor is MxEntityKey k && k.HasEntityType:
                return string.Format(StringTableLoader.GetString(48976), this.GetValrariaDataOp(o.OP), (int)k.EntityType);

            case var _ when o.LowerItem.Object is MxObject m && m.GetKey() is MxEntityKey k && k.HasEntityType:
                return string.Format(StringTableLoader.GetString(48976), this.GetValrariaDataOp(o.OP), (int)k.EntityType);

            default:
                throw new ValrariaDataFieldQueryException(ErrorCode.QueryNullValue, o);
        }
    }

    protected override string Build(DateTimeClause o)
    {
        // The operator must pass two checks: it must be in the schema's Queryable list and in the
        // fixed set of four string-table operators. Failing either check gives
        // QueryInvalidOperator.
        switch (o.Schema.Queryable.Contains(o.OP))
        {
            case false:
                throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, o);

            default:
                var op = o.OP;

                if (op != StringTableLoader.GetString(18245)
                    && op != StringTableLoader.GetString(18241)
                    && op != StringTableLoader.GetString(31543)
                    && op != StringTableLoader.GetString(31550))
                {
                    throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, o);
                }

                var sql = default(string);

                // When the clause has no value, sql stays null and the method returns null instead
                // of throwing.
                switch (o.HasValue)
                {
                    case true:
                        var q = o.OP;
                        var val = default(IDateTimeValue);
                        var val2 = default(IDateTimeValue);

                        // A clause with only one value is accepted only if it can expand to a
                        // range. GetDateTimeRange may rewrite q through ref, so the mapped
                        // operator comes from q, not from o.OP.
                        switch (o.Count == 2 || o.CanExpandToRange())
                        {
                            case false:
                                throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, o);

                            default:
                                switch (o.GetDateTimeRange(ref q, out val, out val2))
                                {
                                    case false:
                                        throw new ValrariaDataFieldQueryException(ErrorCode.NotSupportedValue, o);
                                }
                                break;
                        }

                        // Ignore-year matching is rejected outright for this field query.
                        switch (o.IgnoreYear)
                        {
                            case true:
                                throw new ValrariaDataFieldQueryException(ErrorCode.IgnoreYearNotApplicableFieldQuery, o);

                            case false:
                                switch (ModelHelpers.HasValue(val) && ModelHelpers.HasValue(val2))
                                {
                                    case false:
                                        throw new ValrariaDataFieldQueryException(ErrorCode.QueryNullValue, o);

                                    case true:
                                        var v = o.ToSearchString(val);
                                        // The end bound gets a string-table prefix. The format
                                        // then receives the mapped operator, the field's MaxID,
                                        // the start and the prefixed end.
                                        var v2 = StringTableLoader.GetString(23439) + o.ToSearchString(val2);
                                        sql = string.Format(StringTableLoader.GetString(48279), this.GetValrariaDataOp(q), o.Schema.Code.MaxID, v, v2);
                                        break;
                                }
                                break;
                        }
                        break;
                }

                return sql;
        }
    }
}
