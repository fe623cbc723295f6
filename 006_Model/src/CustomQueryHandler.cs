/*
 * Query handler for ICustomObject that adds nothing to the base ValrariaDataQueryHandler.
 */
using Valraria.Model;
using Valraria.Model.Query;
using Valraria.Model.Access;

internal class CustomQueryHandler : ValrariaDataQueryHandler<ICustomObject>
{
    public CustomQueryHandler(IAccessContext c, IDateTimeContext d) : base(c, d)
    {
    }
}
