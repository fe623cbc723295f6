/*
 * Turns query clauses into filter settings on an appointments table. Begin time sets the table's
 * App_Date directly, assigned-to becomes a range with equal bounds, and other names resolve to
 * null. A logical clause opens a sub-filter, applies each child through Apply, and closes it, so
 * nesting in the clause tree becomes nesting of table sub-filters.
 */
using BridaTix;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;

internal class AppointmentClauseApplier : FieldClauseHandlerBase
{
	protected IAppointmentsTbl Table;

	public AppointmentClauseApplier(IAccessContext c, IDateTimeContext d, IAppointmentsTbl t)
		: base(c, d)
	{
		Table = t;
	}

    protected override string ResolveFieldNameOrReference(string name)
    {
        switch (name)
        {
            case AppointmentObjectSchema.BEGIN_TIME:
                return Names.APP_BEGINDATE;
            case AppointmentObjectSchema.ASSIGNED_TO:
                return AssignedToIdFieldName;
            default:
                return null;
        }
    }

    protected override bool AddEqualsCondition(string qProp, object o) 
    {
        bool result = true;
        switch (qProp)
        {
            case Names.APP_BEGINDATE:
                // The value is cast to string, so a begin-time value of any other type throws
                // InvalidCastException.
                Table.App_Date = (string)o;
                break;
            // The assigned-to value is applied as a range whose bounds are both the value.
            case AssignedToIdFieldName:
                result = Table.SetRange(qProp, o, o);
                break;
            default:
                result = false;
                break;
        }
        return result;
    }

    protected override bool NewFieldQueryInRange(string field, object bottom, object top)
    {
        return Table.SetRange(field, bottom, top);
    }

    protected override void HandleClause(LogicalClause lc)
    {
        // The group is negated when the operator ends with OpKeys.NOT and is an OR group when it
        // starts with OpKeys.OR; both can hold at once.
        Table.SubFilterStart(lc.OP.EndsWith(OpKeys.NOT), lc.OP.StartsWith(OpKeys.OR));

        foreach (var c in lc.Clauses)
        {
            Apply(c);
        }

        Table.SubFilterEnd();
    }
}
