/*
 * Specializes the generic Valraria query handler for territory objects, passing both contexts
 * unchanged.
 */
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;

class TerritoryQueryHandler : ValrariaDataQueryHandler<ITerritoryObject>
{
    public TerritoryQueryHandler(IAccessContext c, IDateTimeContext d)
        : base(c, d)
    {
    }
}
