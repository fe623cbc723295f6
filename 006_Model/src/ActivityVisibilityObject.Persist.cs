/*
 * Maps database rows to and from activity visibility objects through a list of column bindings
 * held in the fields field, which the foreach loops read and so must be set before any fill or
 * write call. CreateFromRecord makes a new object from the schema and passes the row to
 * FillFromRecord, which reads each binding's column into the matching property. WriteValues runs
 * the other way, copying each property into a flat value array.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using Valraria.Model;
using Valraria.Model.Security;

internal class ActivityVisibilityMapper : AccessBase
{
    protected ActivityVisibilitySecHandler securityHandler = null;
    protected ActivityVisibilitySchema schema;
    protected IScope scope;
    protected List<SecureRecordBase.ColumnBinding> fields;

    public ActivityVisibilityMapper(IAccessContext c) : base(c)
    {
        // The schema is resolved once from the context, and every object CreateFromRecord returns
        // is created by it.
        schema = ModelHelpers.GetSchema<ActivityVisibilitySchema>(c);
    }

    protected void ApplyChildValues(IActivityVisibilityObject instance, SqlTransaction tr, SqlClauseBuilder builder, object[] extra)
    {
    }

    public ActivityVisibilityObject CreateFromRecord(IDataRecord rs, int offset = 0)
    {
        ActivityVisibilityObject instance = schema.CreateObject<ActivityVisibilityObject>();
        FillFromRecord(instance, scope, rs, offset);
        return instance;
    }

    public ActivityVisibilityObject FillFromRecord(ActivityVisibilityObject instance, IScope scope, IDataRecord rs, int offset = 0)
    {
        if (scope != null)
            FillFields(i => rs[i + offset], scope, instance);
        return instance;
    }

    public void FillFields(Func<int, object> rs, IScope scope, ActivityVisibilityObject instance)
    {
        foreach (SecureRecordBase.ColumnBinding fdef in fields)
        {
            fdef.ReadInto(rs, instance[fdef.ID]);
        }
    }

    public void WriteValues(IActivityVisibilityObject instance, IScope scope, object[] vals)
    {
        foreach (SecureRecordBase.ColumnBinding fdef in fields)
        {
            // Each binding stores its value through the callback at the index it owns, so vals
            // must be long enough for every index the bindings use, or the array access throws.
            fdef.WriteFrom((i, v) => vals[i] = v, ((IMultiValue)instance).Property<IValue>(fdef.ID));
        }
    }

    public void SetSecurityContext(ISecContext ctx)
    {
        // Replaces any earlier handler with one built on the given security context.
        securityHandler = new ActivityVisibilitySecHandler(ctx);
    }
}
