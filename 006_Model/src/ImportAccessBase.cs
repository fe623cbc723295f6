/*
 * Shared base for import access that loads the ImportSchema from the context at construction. It
 * maps values both ways between positional row data and object properties through the Columns
 * bindings. It also fills the history defaults for new rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Access.Sql;

internal class ImportAccessBase : AccessBase
{
    protected ImportSchema Schema;

    protected IScope Scope;

    /// <summary>
    /// Assigned by subclasses from BuildMultiValueProperties; FillObject and ReadObjectValues
    /// iterate it, so calling them before it is set throws NullReferenceException.
    /// </summary>
    protected List<SecureRecordBase.ColumnBinding> Columns;

    public ImportAccessBase(IAccessContext c) : base(c)
    {
        this.Schema = ModelHelpers.GetSchema<ImportSchema>(c);
    }

    public ImportObject CreateObjectFromRecord(IDataRecord reader, int s = 0)
    {
        Func<int, object> source = (i) => { return reader[i]; };

        ImportObject person;
        person = this.Schema.CreateObject<ImportObject>();

        // With no Scope set, the new schema object is returned unfilled.
        if (null != this.Scope)
        {
            this.FillObject(source, this.Scope, person);
        }
        return person;
    }

    public void FillObject(Func<int, object> source, IScope scope, ImportObject person)
    {
        foreach (var field in this.Columns)
        {
            field.ReadInto(source, person[field.ID]);
        }

    }

    public void ReadObjectValues(IImportObject person, IScope scope, object[] data)
    {
        foreach (var field in this.Columns)
        {
            // Bindings whose ID matches this name are left out of data.
            if (ModelHelpers.SysString.Equal(field.ID, StringTableLoader.GetString(16879)))
            {
                continue;
            }
            field.WriteFrom((id, v) => { data[id] = v; }, ((IMultiValue)person).Property<IValue>(field.ID));
        }
    }

    protected void SetHistoryDefaults(SqlTransaction transaction, SqlClauseBuilder builder, object[] data)
    {
        // Index 1 gets the file name saved under the import history file number, index 2 gets 0
        // and index 3 gets the current user id.
        string next = this.GetHistoryFileName(transaction);
        data[1] = next;
        data[2] = 0;
        data[3] = this.Context.CurrentUserId;
    }

    protected string GetHistoryFileName(SqlTransaction transaction)
    {
        return AccessBase.SaveFileRecord(transaction, FileNumber.IMPORT_HISTORY_FILE, StringTableLoader.GetString(194939), StringTableLoader.GetString(194822));
    }
}
