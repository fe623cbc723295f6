/*
 * Turns query clauses into custom-child search strings using the base handler, except that it
 * refuses a Mutable clause marked OR-related.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class CustomChildQueryHandler : ValrariaDataQueryHandler<ICustomChildObject>
{
    public CustomChildQueryHandler(IAccessContext accessContext, IDateTimeContext dateTimeContext) : base(accessContext, dateTimeContext)
    {
    }

    protected override string Build(MutableClause o)
    {
        // The exception carries the clause so the caller can see which condition was rejected.
        if (o.OrRelated)
        {
            throw new ValrariaDataFieldQueryException(ErrorCode.OrRelatedNotSupportFieldQuery, o);
        }
        return base.Build(o);
    }
}
