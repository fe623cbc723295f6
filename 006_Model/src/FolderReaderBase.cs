/*
 * Turns query rows into folder objects for derived readers. When a scope is set, each stored
 * column binding copies its column into the matching property. Otherwise only column 0 is read, as
 * the folder key. A subclass is expected to fill folderBindings and scope before rows are
 * converted.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Valraria.Model;

internal class FolderReaderBase : AccessBase
{
    protected FolderSchema folderSchema;
    protected IScope scope;
    protected List<SecureRecordBase.ColumnBinding> folderBindings;

    public FolderReaderBase(IAccessContext c) : base(c)
    {
        folderSchema = ModelHelpers.GetSchema<FolderSchema>(c);
    }

    /// <summary>
    /// Convert a row from a database query into an in-memory folder object.
    /// </summary>
    /// <param name="result">Database rows returned from a query.</param>
    public FolderObject CreateFolderFromRecord(IDataRecord result)
    {
        FolderObject o = folderSchema.CreateObject<FolderObject>();

        if (scope != null)
        {
            ApplyFolderBindings(i => result[i], scope, o);
            return o;
        }

        // Without a scope, a row whose key ends up without a value yields null instead of an
        // object.
        if (!AssignFolderKey(j => result[j], o.Key))
            return null;

        return o;
    }

    public bool AssignFolderKey(Func<int, object> key, FolderKey o)
    {
        int id = SecureRecordBase.DataColumn.ToInt32Value
            (key(0), default(int?));
        o.Assign(id);
        return o.HasValue;
    }

    public void ApplyFolderBindings(Func<int, object> key, IScope scope, FolderObject o)
    {
        foreach (SecureRecordBase.ColumnBinding a in folderBindings)
            a.ReadInto(key, o[a.ID]);
    }
}
