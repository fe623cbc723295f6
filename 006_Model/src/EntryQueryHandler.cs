/*
 * Translates query clauses over opportunity objects into query strings. Entry clauses on two
 * schema fields get their own handling, and entity-key clauses get extra checks. Do sends entry
 * clauses to BuildAbEntryClause and everything else to the base. The object-clause overrides turn
 * those two fields into entry clauses before deferring to the base. Build also records user keys
 * parsed from matching IDs into defaultEntryUserKeys as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class EntryQueryHandler : ValrariaDataQueryHandler<IOpportunityObject>
{
    public EntryQueryHandler(IAccessContext c, IDateTimeContext d) : base(c, d) { }

    /// <summary>
    /// The switch dispatches on the clause's runtime type; only entry clauses are handled here, and
    /// other types fall through to the base implementation.
    /// </summary>
    public override string Do(Clause o)
    {
        switch (o)
        {
            case AbEntryClause c: return BuildAbEntryClause(c);
            default: return base.Do(o);
        }
    }

    /// <summary>
    /// Each entry-valued field in the object's scope adds one extra clause to ops with the same
    /// operator; the base handler then still processes the whole object, so ops receives both.
    /// </summary>
    protected override void ObjectClauseHandler(string op, IObject o, ref List<string> ops)
    {
        foreach (string field in o.GetScope())
        {
            IValue value = o[field];
            if (field == StringTableLoader.GetString(16642) || field == StringTableLoader.GetString(16762))
            {
                AbEntryObject a = (AbEntryObject)value;
                ops.Add(BuildAbEntryClause(new AbEntryClause(op, a.Schema, a)));
            }
        }
        base.ObjectClauseHandler(op, o, ref ops);
    }

    /// <summary>
    /// Fields are read from the first item only, so items must be non-empty and every item must
    /// hold an entry object under the same field, or the cast in the ConvertAll lambda fails.
    /// </summary>
    protected override void ObjectClauseHandler(string op, List<IObject> items, ref List<string> ops)
    {
        foreach (string field in items[0].GetScope())
        {
            IValue value = items[0][field];
            if (field == StringTableLoader.GetString(16642) || field == StringTableLoader.GetString(16762))
            {
                AbEntryObject a = (AbEntryObject)value;
                ops.Add(BuildAbEntryClause(new AbEntryClause(op, a.Schema, items.ConvertAll(c => (AbEntryObject)c[field]))));
            }
        }
        base.ObjectClauseHandler(op, items, ref ops);
    }

    /// <summary>
    /// Only two operators are accepted, and any other throws before the schema is checked. The
    /// first operator uses the single lower item; the second formats the whole item list through
    /// BuildEnum. Each entry object must be scoped to exactly one key field, or
    /// QueryFieldNotQueryable is thrown.
    /// </summary>
    protected string BuildAbEntryClause(AbEntryClause c)
    {
        if (c.OP != StringTableLoader.GetString(18245) && c.OP != StringTableLoader.GetString(18253))
        {
            throw new DefaultQueryOperatorException(c);
        }
        if (c.Schema.Code.ID == StringTableLoader.GetString(16762))
        {
            if (c.OP == StringTableLoader.GetString(18245))
            {
                // For this schema, a missing value with the single-item operator yields a fixed
                // string instead of throwing, unlike the list case below and the other schema.
                if (!c.HasValue || !c.LowerItem.HasValue)
                {
                    return StringTableLoader.GetString(33131);
                }
                IEnumerable<string> scope = c.LowerItem.GetScope();
                if (scope.Count() != 1 || scope.ElementAt(0) != StringTableLoader.GetString(16533))
                {
                    throw new DefaultQueryOperatorException(ErrorCode.QueryFieldNotQueryable, scope.First(s => s != StringTableLoader.GetString(16533)), c);
                }
                return string.Format(StringTableLoader.GetString(33050), c.LowerItem.Key.Value);
            }
            if (!c.HasValue) { throw new DefaultNullValueException(c); }
            return BuildEnum<IAbEntryObject>(GetValrariaDataOp(c), c.Items, d =>
            {
                IEnumerable<string> scope = d.GetScope();
                if (scope.Count() != 1 || scope.ElementAt(0) != StringTableLoader.GetString(16533))
                {
                    throw new DefaultQueryOperatorException(ErrorCode.QueryFieldNotQueryable, scope.First(s => s != StringTableLoader.GetString(16533)), c);
                }
                // A null key in the list becomes the same fixed string used for a missing single
                // value.
                return d.Key.HasValue ? string.Format(StringTableLoader.GetString(33050), d.Key.Value) : StringTableLoader.GetString(33131);
            });
        }
        if (c.Schema.Code.ID == StringTableLoader.GetString(16642))
        {
            if (!c.HasValue || !c.LowerItem.HasValue) { throw new DefaultNullValueException(c); }
            if (c.OP == StringTableLoader.GetString(18245))
            {
                IEnumerable<string> scope = c.LowerItem.GetScope();
                if (scope.Count() != 1 || scope.ElementAt(0) != StringTableLoader.GetString(16533))
                {
                    throw new DefaultQueryOperatorException(ErrorCode.QueryFieldNotQueryable, scope.First(s => s != StringTableLoader.GetString(16533)), c);
                }
                // This schema formats keys through MxSearchString.MakeKEY rather than the format
                // string used for the other schema.
                return MxSearchString.MakeKEY(c.LowerItem.Key.Value);
            }
            return BuildEnum<IAbEntryObject>(GetValrariaDataOp(c), c.Items, d =>
            {
                IEnumerable<string> scope = d.GetScope();
                if (scope.Count() != 1 || scope.ElementAt(0) != StringTableLoader.GetString(16533))
                {
                    throw new DefaultQueryOperatorException(ErrorCode.QueryFieldNotQueryable, scope.First(s => s != StringTableLoader.GetString(16533)), c);
                }
                return MxSearchString.MakeKEY(d.Key.Value);
            });
        }
        // Reached when the schema code matches neither entry field.
        throw new NotImplementedException();
    }

    protected override string Build(MxEntityKeyClause o)
    {
        // The operator must be listed as queryable for the schema before any field-specific branch
        // runs.
        if (!o.Schema.Queryable.Contains(o.OP)) { throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, o); }
        // The two FID branches work the same way. The single-item operator returns the formatted
        // value, or the fixed string when the item is missing. The list operator formats each
        // item, and any other operator throws.
        if (FieldCode.Equals(o.Schema.Code.FID, StringTableLoader.GetString(32958)))
        {
            if (!o.HasValue) { throw new ValrariaDataFieldQueryException(ErrorCode.QueryNullValue, o); }
            if (o.OP == StringTableLoader.GetString(18245))
            {
                if (!o.LowerItem.HasValue) { return StringTableLoader.GetString(33131); }
                return string.Format(StringTableLoader.GetString(33050), o.LowerItem.Value);
            }
            if (o.OP == StringTableLoader.GetString(18253))
            {
                return BuildEnum<MxEntityKey>(GetValrariaDataOp(o), o.Items, (i) => i.HasValue ? string.Format(StringTableLoader.GetString(33050), i.Value) : StringTableLoader.GetString(33131));
            }
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, o);
        }
        if (FieldCode.Equals(o.Schema.Code.FID, StringTableLoader.GetString(32854)))
        {
            if (!o.HasValue) { throw new ValrariaDataFieldQueryException(ErrorCode.QueryNullValue, o); }
            if (o.OP == StringTableLoader.GetString(18245))
            {
                if (!o.LowerItem.HasValue) { return StringTableLoader.GetString(33131); }
                return string.Format(StringTableLoader.GetString(33050), o.LowerItem.Value);
            }
            if (o.OP == StringTableLoader.GetString(18253))
            {
                return BuildEnum<MxEntityKey>(GetValrariaDataOp(o), o.Items, i => i.HasValue ? string.Format(StringTableLoader.GetString(33050), i.Value) : StringTableLoader.GetString(33131));
            }
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, o);
        }
        // This branch only collects keys and never returns, so the clause is still built by
        // base.Build afterwards.
        if (o.Schema.Code.ID == StringTableLoader.GetString(16533))
        {
            if (o.Count == 1)
            {
                if (o.LowerItem.HasValue && o.LowerItem.Id.StartsWith(StringTableLoader.GetString(30486)))
                {
                    // Substring drops the first character and the last four; for an ID of length
                    // 10 it keeps the characters at indexes 1 through 5.
                    defaultEntryUserKeys.Add(new UidKey(o.LowerItem.Id.Substring(1, o.LowerItem.Id.Length - 5), false).Value);
                }
            }
            else if (o.Items.Exists(c => c.HasId && c.Id.StartsWith(StringTableLoader.GetString(30486))))
            {
                defaultEntryUserKeys.AddRange(o.Items.FindAll(c => c.HasId && c.Id.StartsWith(StringTableLoader.GetString(30486))).ConvertAll(c => new UidKey(c.Id.Substring(1, c.Id.Length - 5), false).Value));
            }
        }
        return base.Build(o);
    }

    /// <summary>
    /// Creates the backing list on first access, so callers never see null. Keys accumulate across
    /// every Build call on this handler and are not cleared here.
    /// </summary>
    public List<string> defaultEntryUserKeys
    {
        get
        {
            if (EntryUserKeys == null) { EntryUserKeys = new List<string>(); }
            return EntryUserKeys;
        }
    }
    /// <summary>
    /// Stays null until defaultEntryUserKeys is first read, so subclasses reading it directly may
    /// see null.
    /// </summary>
    protected List<string> EntryUserKeys = null;
}
