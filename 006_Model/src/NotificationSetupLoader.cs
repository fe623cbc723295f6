/*
 * Reads notification setup objects from data records and writes their field values into row
 * arrays, using a schema fetched once from the access context in the constructor. LoadRecord
 * creates a fresh object from that schema and fills it in one of two ways: every column in
 * FieldList through a by-index reader when Scope is set, or only the integer key from column 0
 * otherwise. SetValues works the other way, writing each FieldList column into a row array.
 * SetDefaultValues stamps three fixed integers, then the current user and one shared timestamp
 * into two field pairs of the row, adding each field to the request if it is absent.
 */
using Valraria.Model;
using System;
using System.Collections.Generic;
using System.Text;

internal class NotificationSetupLoader : AccessBase
{
    protected NotificationSetupSchema SetupSchema;

    protected IScope Scope;

    /// <summary>
    /// Columns of this table
    /// </summary>
    protected List<SecureRecordBase.ColumnBinding> FieldList;

    /// <summary>
    /// Initialize the table
    /// </summary>
    /// <param name="ctx"></param>
    public NotificationSetupLoader(IAccessContext ctx) : base(ctx)
    {
        // The schema is resolved here once and reused by every LoadRecord call to create objects.
        SetupSchema = ModelHelpers.GetSchema<NotificationSetupSchema>(ctx);
    }

    public NotificationSetupObject LoadRecord(System.Data.IDataRecord record, int offset = 0)
    {
        var recordTemp = record;

        var setupObject = SetupSchema.CreateObject<NotificationSetupObject>();
        if (Scope != null)
        {
            // The lambda gives FillObject index-based access to the record, so each column binding
            // reads its own position.
            FillObject((i) => recordTemp[i], Scope, setupObject);
        }
        else // get the core "primary key" fields
        {
            // Without a scope only column 0 is read, as a nullable Int32, and assigned to the key;
            // other fields keep the schema's initial values.
            setupObject.Key.Assign(SecureRecordBase.DataColumn.ToInt32Value(recordTemp[0], default(int?)));
        }
        return setupObject;
    }

    public void FillObject(Func<int, object> reader, IScope scope, NotificationSetupObject value)
    {
        foreach (var field in FieldList)
            field.ReadInto(reader, value[field.ID]);
    }

    public void SetValues(INotificationSetupObject value, IScope scope, object[] row)
    {
        foreach (var column in FieldList)
            column.WriteFrom((i, v) => row[i] = v, ((IMultiValue)value).Property<IValue>(column.ID));
    }

    protected void SetDefaultValues(INotificationSetupObject value, SqlClauseBuilder request, object[] row)
    {
        SecureRecordBase.DataColumn.SetIntColumn(1, request.FindOrAddField(StringTableLoader.GetString(190361)), (i, v) => row[i] = v);
        SecureRecordBase.DataColumn.SetIntColumn(0, request.FindOrAddField(StringTableLoader.GetString(190381)), (i, v) => row[i] = v);
        SecureRecordBase.DataColumn.SetIntColumn(0, request.FindOrAddField(StringTableLoader.GetString(93184)), (i, v) => row[i] = v);

        // One "now" value is read from the date schema's own context, so both date columns below
        // get the same instant.
        var now = ((DateTimeSchema)value.Schema[StringTableLoader.GetString(17713)]).DateTimeContext.Now;
        // The current user id and the timestamp are written twice, to two separate pairs of
        // fields.
        SecureRecordBase.DataColumn.SetStringColumn(Context.CurrentUserId, request.FindOrAddField(StringTableLoader.GetString(33485)), (i, v) => row[i] = v);
        SecureRecordBase.DataColumn.SetDateTimeColumn(now, request.FindOrAddField(StringTableLoader.GetString(33707)), (i, v) => row[i] = v);
        SecureRecordBase.DataColumn.SetStringColumn(Context.CurrentUserId, request.FindOrAddField(StringTableLoader.GetString(70255)), (i, v) => row[i] = v);
        SecureRecordBase.DataColumn.SetDateTimeColumn(now, request.FindOrAddField(StringTableLoader.GetString(33634)), (i, v) => row[i] = v);
    }
}
