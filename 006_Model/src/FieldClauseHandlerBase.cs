/*
 * Turns model query clauses into field conditions. Apply picks a handler by the clause's exact
 * runtime type. Each handler checks the operator against the schema, resolves the field through
 * the subclass, and calls a subclass hook to add an equals, not-equals, range or date-offset
 * condition. Validation failures throw MaAccessFieldQueryException with an error code, while
 * clause shapes the handlers do not cover throw NotImplementedException. On some paths, the bool
 * returned by a hook decides whether the clause is refused.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Linq;

internal abstract class FieldClauseHandlerBase : IQueryHandler
{
    protected IAccessContext accessContext;
    protected IDateTimeContext dateTimeContext;
    /// <summary>
    /// This is only stored and returned through MaxRecords; no handler in this class reads it.
    /// </summary>
    private int _maxRecords;

    protected abstract void HandleClause(LogicalClause c);
    /// <summary>
    /// A null or empty result makes every typed handler refuse the clause with
    /// NotSupportedFieldQuery.
    /// </summary>
    protected abstract string ResolveFieldNameOrReference(string field);
    /// <summary>
    /// Returns whether the condition was added. The mutable and date handlers throw
    /// NotSupportedValue on false, while the string and uid handlers ignore the result.
    /// </summary>
    protected abstract bool AddEqualsCondition(string field, object op);
    /// <summary>
    /// Receives both bounds already formatted as strings; a false result makes the date handler
    /// throw NotSupportedValue.
    /// </summary>
    protected abstract bool NewFieldQueryInRange(string field, object low, object high);

    public int MaxRecords
    {
        get { return _maxRecords; }
        set { _maxRecords = value; }
    }

    public FieldClauseHandlerBase(IAccessContext c, IDateTimeContext d)
    {
        this.accessContext = c;
        this.dateTimeContext = d;
    }

    /// <summary>
    /// Matching uses GetType() equality, so a subclass of any listed clause type skips its typed
    /// handler and falls to the Clause overload, which throws NotImplementedException unless
    /// overridden.
    /// </summary>
    public virtual void Apply(Clause clause)
    {
        if (clause.GetType() == typeof(MxEntityKeyClause))
        {
            HandleClause((MxEntityKeyClause)clause);
        }
        else if (clause.GetType() == typeof(MutableClause))
        {
            HandleClause((MutableClause)clause);
        }
        else if (clause.GetType() == typeof(UidKeyClause))
        {
            HandleClause((UidKeyClause)clause);
        }
        else if (clause.GetType() == typeof(StringClause))
        {
            HandleClause((StringClause)clause);
        }
        else if (clause.GetType() == typeof(DateTimeClause))
        {
            HandleClause((DateTimeClause)clause);
        }
        else if (clause.GetType() == typeof(LogicalClause))
        {
            HandleClause((LogicalClause)clause);
        }
        else
        {
            HandleClause(clause);
        }
    }

    /// <summary>
    /// This returns false, meaning the condition was not added. The date and text paths turn false
    /// into NotSupportedValue, while the other handlers ignore the result.
    /// </summary>
    protected virtual bool AddNotEqualsCondition(string field, object values)
    {
        return false;
    }

    /// <summary>
    /// The base returns false, which the date handler turns into NotSupportedValue for both offset
    /// operators until a subclass overrides it.
    /// </summary>
    protected virtual bool AddDateOffsetCondition(string field, object op, bool ignoreYear)
    {
        return false;
    }

    protected virtual void HandleClause(StringClause c)
    {
        // The schema's Queryable list is checked first, so an operator not listed for the field
        // fails as QueryInvalidOperator before the field is even resolved.
        if (!c.Schema.Queryable.Contains(c.OP)) { throw new MaAccessFieldQueryException(ErrorCode.QueryInvalidOperator, c); }
        string field = ResolveFieldNameOrReference(c.Schema.Code.ID);
        if (string.IsNullOrEmpty(field)) { throw new MaAccessFieldQueryException(ErrorCode.NotSupportedFieldQuery, c); }
        if (!c.HasValue) { throw new NotImplementedException(); }
        // Two-item text clauses are not handled; only a single value reaches the condition hooks.
        if (c.Count == 2) { throw new NotImplementedException(); }

        // Operator matching here ignores case. The first operator string goes to
        // AddEqualsCondition with its result unused, and the second to AddNotEqualsCondition,
        // whose false result is refused.
        if (string.Compare(c.OP, StringTableLoader.GetString(18245), StringComparison.OrdinalIgnoreCase) == 0){ AddEqualsCondition(field, c.Value); }
        else if (string.Compare(c.OP, StringTableLoader.GetString(18241), StringComparison.OrdinalIgnoreCase) == 0){ if (!AddNotEqualsCondition(field, c.Value)) { throw new MaAccessFieldQueryException(ErrorCode.NotSupportedValue, c); } } 
        else { throw new MaAccessFieldQueryException(ErrorCode.QueryInvalidOperator, c); }
    }

    protected virtual void HandleClause(MutableClause c)
    {
        if (!c.Schema.Queryable.Contains(c.OP)) { throw new MaAccessFieldQueryException(ErrorCode.QueryInvalidOperator, c); }
        string field = ResolveFieldNameOrReference(c.Schema.Code.ID);
        if (string.IsNullOrEmpty(field)) { throw new MaAccessFieldQueryException(ErrorCode.NotSupportedFieldQuery, c); }
        if (!c.HasValue) { throw new NotImplementedException(); }
        if (c.Count == 2) { throw new NotImplementedException(); }
        // The condition compares against the anchor value of the editable value, not the wrapper
        // object. An equals condition that is not added is refused as NotSupportedValue.
        if (string.Compare(c.OP, StringTableLoader.GetString(18245), StringComparison.OrdinalIgnoreCase) == 0){ if (!AddEqualsCondition(field, ((Valraria.Model.MxKey)c.Value.Anchor).Value)) { throw new MaAccessFieldQueryException(ErrorCode.NotSupportedValue, c); } }
        else if (string.Compare(c.OP, StringTableLoader.GetString(18241), StringComparison.OrdinalIgnoreCase) == 0){ AddNotEqualsCondition(field, ((Valraria.Model.MxKey)c.Value.Anchor).Value); }
        else { throw new MaAccessFieldQueryException(ErrorCode.QueryInvalidOperator, c); }
    }

    protected virtual void HandleClause(UidKeyClause c)
    {
        if (!c.Schema.Queryable.Contains(c.OP)) { throw new MaAccessFieldQueryException(ErrorCode.QueryInvalidOperator, c); }
        string field = ResolveFieldNameOrReference(c.Schema.Code.ID);
        if (string.IsNullOrEmpty(field)) { throw new MaAccessFieldQueryException(ErrorCode.NotSupportedFieldQuery, c); }
        if (!c.HasValue) { throw new NotImplementedException(); }
        if (c.Count == 2) { throw new NotImplementedException(); }
        // LowerItem carries the single key, so a clause without it is not handled.
        if (!c.LowerItem.HasValue) { throw new NotImplementedException(); }
        // When LowerItem is the current-user expression, the id from accessContext replaces its
        // Uid, so the condition binds to whoever runs the query. The results of both hooks are
        // ignored.
        if (string.Compare(c.OP, StringTableLoader.GetString(18245), StringComparison.OrdinalIgnoreCase) == 0){ AddEqualsCondition(field, UidKey.IsCurrentUserExpression(c.LowerItem) ? accessContext.CurrentUserId : c.LowerItem.Uid); }
        else if (string.Compare(c.OP, StringTableLoader.GetString(18241), StringComparison.OrdinalIgnoreCase) == 0){ AddNotEqualsCondition(field, UidKey.IsCurrentUserExpression(c.LowerItem) ? accessContext.CurrentUserId : c.LowerItem.Uid); }
        else { throw new NotImplementedException(); }
    }

    protected virtual void HandleClause(DateTimeClause c)
    {
        if (!c.Schema.Queryable.Contains(c.OP)) { throw new MaAccessFieldQueryException(ErrorCode.QueryInvalidOperator, c); }
        string field = ResolveFieldNameOrReference(c.Schema.Code.ID);
        if (string.IsNullOrEmpty(field)) { throw new MaAccessFieldQueryException(ErrorCode.NotSupportedFieldQuery, c); }
        // Unlike the other handlers, this one reports a missing value as QueryNullValue rather
        // than NotImplementedException.
        if (!c.HasValue) { throw new MaAccessFieldQueryException(ErrorCode.QueryNullValue, c); }

        string queryOp = c.OP;
        // These schema-created values are only defaults; the out parameters below replace them on
        // whichever branch runs.
        IDateTimeValue valLow = c.Schema.CreateObject<DateTimeValue>();
        IDateTimeValue valHigh = c.Schema.CreateObject<DateTimeValue>();

        // Expansion happens for two-item clauses or when the clause reports it can expand.
        // GetDateTimeRange may rewrite queryOp by ref, so the operator tested below is the one it
        // leaves, not necessarily c.OP.
        if (c.Count == 2 || c.CanExpandToRange())
        {
            if (!c.GetDateTimeRange(ref queryOp, out valLow, out valHigh)) { throw new MaAccessFieldQueryException(ErrorCode.NotSupportedValue, c); }
        }
        else
        {
            c.GetDateTime(out valLow);
        }

        // An operator containing this string takes the range path and either returns or throws
        // here, so the single-value checks below never see it.
        if (queryOp.Contains(StringTableLoader.GetString(39399))) {
            // IgnoreYear is accepted only when the field code is a UdfFieldCode; any other field
            // code is refused.
            if (c.IgnoreYear && c.Schema.Code is UdfFieldCode == false) { throw new MaAccessFieldQueryException(ErrorCode.IgnoreYearNotApplicableFieldQuery, c); }
            if (!ModelHelpers.HasValue(valLow) || !ModelHelpers.HasValue(valHigh)) { throw new MaAccessFieldQueryException(ErrorCode.QueryNullValue, c); }
            // Both bounds use the same format string as the single-value paths, so the hooks
            // always receive dates in one text form.
            if (NewFieldQueryInRange(field, valLow.Value.ToString(StringTableLoader.GetString(57612)), valHigh.Value.ToString(StringTableLoader.GetString(57612)))) return;
            throw new MaAccessFieldQueryException(ErrorCode.NotSupportedValue, c);
        }

        if (c.IgnoreYear && c.Schema.Code is UdfFieldCode == false) { throw new MaAccessFieldQueryException(ErrorCode.IgnoreYearNotApplicableFieldQuery, c); }
        if (!ModelHelpers.HasValue(valLow)) { throw new MaAccessFieldQueryException(ErrorCode.QueryNullValue, c); }

        // These comparisons are ordinal and case-sensitive, unlike the OrdinalIgnoreCase checks in
        // the other handlers.
        if (queryOp == StringTableLoader.GetString(18245))
        {
            if (AddEqualsCondition(field, valLow.Value.ToString(StringTableLoader.GetString(57612)))) return;
            throw new MaAccessFieldQueryException(ErrorCode.NotSupportedValue, c);
        }
        else if (queryOp == StringTableLoader.GetString(31430))
        {
            // Both offset operators share AddDateOffsetCondition and differ only in the ignoreYear
            // flag passed.
            if (AddDateOffsetCondition(field, valLow.Value.ToString(StringTableLoader.GetString(57612)), false)) return; throw new MaAccessFieldQueryException(ErrorCode.NotSupportedValue, c);
        }
        else if (queryOp == StringTableLoader.GetString(31426))
        {
            if (AddDateOffsetCondition(field, valLow.Value.ToString(StringTableLoader.GetString(57612)), true)) return; throw new MaAccessFieldQueryException(ErrorCode.NotSupportedValue, c);
        }
        else { throw new MaAccessFieldQueryException(ErrorCode.QueryInvalidOperator, c); }
    }

    /// <summary>
    /// Entity key clauses have no base handling; a subclass must override this to support them.
    /// </summary>
    protected virtual void HandleClause(MxEntityKeyClause c) { throw new NotImplementedException(); }
    /// <summary>
    /// This is the fallback Apply reaches for unlisted clause types and for subclasses of the
    /// listed ones.
    /// </summary>
    protected virtual void HandleClause(Clause c) { throw new NotImplementedException(); }
}
