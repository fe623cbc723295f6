using System.Collections.Generic;
using System.Data;
using Valraria.Model;
using Valraria.Model.Security;

/// <summary>
/// Layout counterpart of the widget setting base: same binding model over the layout schema.
/// </summary>
class WidgetLayoutAccessBase : AccessBase
{
    protected WidgetLayoutSchema LayoutSchema;
    protected IScope Scope;
    protected List<SecureRecordBase.ColumnBinding> FieldMappings;

    public WidgetLayoutAccessBase(IAccessContext c) : base(c)
    {
        LayoutSchema = ModelHelpers.GetSchema<WidgetLayoutSchema>(c);
    }

    /// <summary>
    /// Creat a WidgetLayoutObject with given schema object and DataRecord.
    /// </summary>
    /// <param name="record">The data record to read the values from.</param>
    /// <returns>An WidgetLayoutObject.</returns>
    public WidgetLayoutObject MapRecord(IDataRecord record, int i = 0)
    {
        WidgetLayoutObject o = LayoutSchema.CreateObject<WidgetLayoutObject>();

        // Without a Scope, set only by a completed search, the returned object has no columns
        // copied.
        if (Scope != null)
        {
            foreach (var atom in FieldMappings)
            {
                atom.ReadInto( 
                    @int => record[@int], o[atom.ID]);
            }
        }

        return o;
    }

    /// <summary>
    /// Build to a parameter column assignment values for SQL column creation.
    /// </summary>
    /// <param name="c">A WidgetLayout object which value to be assigned to a column.</param>
    /// <param name="scope">A list of of properties.</param>
    /// <param name="values">An array to accept the values.</param>
    public void CollectValues(IWidgetLayoutObject c, IScope scope, object[] values)
    {
        // Relies on FieldMappings being built for the same schema and scope before this call.
        foreach (var atom in FieldMappings)
        {
            atom.WriteFrom(
                (@int, aMatch) => { values[@int] = aMatch; }, ((IMultiValue) c).Property<IValue>(atom.ID));
        }
    }

    /// <summary>
    /// Build internal column assignment values for object creation SQL statement.
    /// </summary>
    /// <param name="c">The object being created, may be used to access system provided values.</param>
    /// <param name="builder">The builder used for create the SQL statement.</param>
    /// <param name="values">An array for accept the values of internal columns.</param>
    protected void AddAuditValues(IWidgetLayoutObject c, SqlClauseBuilder builder, object[] values)
    {
        // Five audit columns are seeded with empty strings or zero before the user and time
        // fields, so inserts always supply values for them.
        SecureRecordBase.DataColumn.SetStringColumn("", builder.FindOrAddField(StringTableLoader.GetString(17855)), (index, value) => values[index] = value);
        SecureRecordBase.DataColumn.SetIntColumn(0, builder.FindOrAddField(StringTableLoader.GetString(49812)), (index, value) => values[index] = value);
        SecureRecordBase.DataColumn.SetStringColumn("", builder.FindOrAddField(StringTableLoader.GetString(46292)), (index, value) => values[index] = value);
        SecureRecordBase.DataColumn.SetIntColumn(0, builder.FindOrAddField(StringTableLoader.GetString(46305)), (index, value) => values[index] = value);
        SecureRecordBase.DataColumn.SetStringColumn("", builder.FindOrAddField(StringTableLoader.GetString(46314)), (index, value) => values[index] = value);

        // Time is taken from the schema's date-time context so it matches other model timestamps.
        var now = ((DateTimeSchema)c.Schema[StringTableLoader.GetString(17713)]).DateTimeContext.Now;

        SecureRecordBase.DataColumn.SetStringColumn(Context.CurrentUserId, builder.FindOrAddField(StringTableLoader.GetString(46094)), (index, value) => values[index] = value);
        SecureRecordBase.DataColumn.SetDateTimeColumn(now, builder.FindOrAddField(StringTableLoader.GetString(46192)), (index, value) => values[index] = value);
        SecureRecordBase.DataColumn.SetStringColumn("", builder.FindOrAddField(StringTableLoader.GetString(109819)), (index, value) => values[index] = value);
    }

    /// <summary>
    /// Empty; no security context is kept for layouts here.
    /// </summary>
    public void SetSecurity(ISecContext ctx)
    {
    }
}
