/*
 * Holds the state shared by the process setup access classes: the schema fetched once at
 * construction, an optional scope, and the column binders that a derived class fills before
 * reading or writing. ReadObject and WriteValues move data between a row and an object through
 * those binders, so processSetupFields must be set first. WriteAuditFields stamps the bookkeeping
 * columns inside the caller's transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Valraria.Model;
using Valraria.Model.Access.Sql;

class ProcessSetupBase : AccessBase
{
    protected ProcessSetupSchema processSetupSchema;
    protected IScope scope;
    protected List<SecureRecordBase.ColumnBinding> processSetupFields;

    public ProcessSetupBase(IAccessContext c) : base(c)
    {
        processSetupSchema = ModelHelpers.GetSchema<ProcessSetupSchema>(c);
    }

    /// <summary>
    /// Saves a file record through the given transaction and returns the string that
    /// WriteAuditFields stores, so it must run inside the caller's transaction.
    /// </summary>
    protected string GetProcessSetupTable(SqlTransaction sqlTrans)
    {
        return AccessBase.SaveFileRecord(sqlTrans, FileNumber.PROCESSSETUP_FILE,
                                         StringTableLoader.GetString(132792),
                                         StringTableLoader.GetString(132795));
    }

    public ProcessSetupObject ReadObject(IDataRecord reader,
                                         int firstOrdinal = 0)
    {
        ProcessSetupObject obj = processSetupSchema
            .CreateObject<ProcessSetupObject>();

        // Fields are filled only when the scope field is set; otherwise the object is returned as
        // created. Each binder reads at firstOrdinal plus its own ordinal, so with firstOrdinal 3
        // a binder at ordinal 2 reads column 5.
        if (scope != null)
        {
            foreach (var fieldBinder in processSetupFields)
                fieldBinder.ReadInto(ordinal => reader[firstOrdinal + ordinal], obj[fieldBinder.ID]);
        }
        return obj;
    }

    public void WriteValues(IProcessSetupObject objectSource,
                            IScope scope,
                            object[] objectFields)
    {
        // Each binder writes the object's property into the array at its ordinals, so the array
        // must reach every ordinal the binders use.
        foreach (var fieldBinder in processSetupFields)
            fieldBinder.WriteFrom((ordinal, value) => objectFields[ordinal] = value,
                                  objectSource.Property<IValue>(fieldBinder.ID));
    }

    protected void WriteAuditFields(SqlTransaction sqlTransaction,
                                    SqlClauseBuilder sqlPiece,
                                    object[] objValues)
    {
        // Fills five audit columns: one with the string from GetProcessSetupTable, two int columns
        // with 0, and two with the current user id. Each column comes from FindOrAddField on the
        // builder.
        Action<int, object> setValue = (ordinal, value) => objValues[ordinal] = value;

        SecureRecordBase.DataColumn
            .SetStringColumn(GetProcessSetupTable(sqlTransaction),
                             sqlPiece.FindOrAddField(StringTableLoader.GetString(46884)),
                             setValue);

        SecureRecordBase.DataColumn
            .SetIntColumn(0,
                          sqlPiece.FindOrAddField(StringTableLoader.GetString(46883)),
                          setValue);

        SecureRecordBase.DataColumn
            .SetStringColumn(Context.CurrentUserId,
                             sqlPiece.FindOrAddField(StringTableLoader.GetString(33485)),
                             setValue);

        SecureRecordBase.DataColumn
            .SetStringColumn(Context.CurrentUserId,
                             sqlPiece.FindOrAddField(StringTableLoader.GetString(72709)),
                             setValue);

        SecureRecordBase.DataColumn
            .SetIntColumn(0,
                          sqlPiece.FindOrAddField(StringTableLoader.GetString(57432)),
                          setValue);
    }
}
