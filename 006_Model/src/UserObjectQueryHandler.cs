/*
 * Turns query clauses on user objects into query-text fragments, sending UserID field clauses to
 * an integer builder and every other clause to the base handler. Unique-key clauses must pass
 * operator and non-null checks, and current-user expressions become the context's user id.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Linq;

/// <summary>
/// Handles user schema queries
/// </summary>
class UserObjectQueryHandler : ValrariaDataQueryHandler<IUserObject>
{
    public UserObjectQueryHandler(IAccessContext c, IDateTimeContext d)
        : base(c, d)
    {
    }

    public override string Do(Clause o)
    {
        // A UserID field clause is cast straight to IntegerClause, so it must be one.
        if (o is FieldClause && ((FieldClause)o).Code.Equals("UserID"))
        {
            return BuildInteger((IntegerClause)o);
        }
        else
        {
            return base.Do(o);
        }
    }

    protected override string Build(UidKeyClause o)
    {
        if (!o.Schema.Queryable.Contains(o.OP))
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, o);

        // Runs after the schema operator check; one null item among several still rejects the
        // clause.
        if (!o.HasValue || o.Items.Exists(x => !x.HasValue))
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryNullValue, o);
        if (o.OP != Clause.Equal && o.OP != Clause.NotEqual)
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, o);

        // Equal emits only the lower item's id as a bare value, while NotEqual passes every item
        // to BuildEnum with the mapped operator.
        if (o.OP == Clause.Equal)
            return String.Format("{0}", UidKey.IsCurrentUserExpression(o.LowerItem) ? Context.CurrentUserId : o.LowerItem.Uid);
        else
            return this.BuildEnum(GetValrariaDataOp(o),
                o.Items,
                (c) => UidKey.IsCurrentUserExpression(c) ? String.Format("{0}", Context.CurrentUserId) : String.Format("{0}", c.Uid));
    }

    protected string BuildInteger(IntegerClause c)
    {
        if (!c.Schema.Queryable.Contains(c.OP))
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, c);

        string s = null;

        if (c.OP == Clause.Equal || c.OP == StringTableLoader.GetString(18241))
        {
            // The base integer build formats the mapped operator with the field's MaxID and the
            // clause value, so the fragment keeps the field and value as well as the operator.
            s = base.Build(c);
        }
        else
        {
            // Operators the schema marks queryable are still rejected unless they are one of the
            // two above.
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, c);
        }

        return s;
    }
}
