/*
 * Turns favorite-list data records into objects created from the schema. CreateFromRecord makes an
 * instance and fills it: with a scope, every bound field is copied; without one, only a key is
 * read from a fixed column. The FieldBindings, Scope and SecurityHandler fields are left for
 * derived readers to set, while Schema comes from the access context.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Valraria.Model;
using Valraria.Model.Security;

internal class FavoriteListAccessBase
    : AccessBase
{
    protected FavoriteListSecHandler SecurityHandler;
    protected FavoriteListSchema Schema;
    protected IScope Scope;
    /// <summary>
    /// ApplyFieldValues iterates this list, so it must be assigned before any record is filled with
    /// a non-null scope.
    /// </summary>
    protected List<SecureRecordBase.ColumnBinding> FieldBindings;

    #region Ctors

    public FavoriteListAccessBase(IAccessContext ctx)
        : base(ctx)
    {
        Schema = ctx.GetSchema<FavoriteListSchema>();
    }

    #endregion

    #region Public methods

    public IFavoriteListObject CreateFromRecord(IDataRecord record)
    {
        var instance = Schema.CreateObject<IFavoriteListObject>();

        // Passes the stored Scope field, so while it is null only the parent key is read from the
        // record.
        this.FillFromRecord(instance, record, Scope);

        return instance;
    }

    /// <summary>
    /// The null check uses the scope parameter, which is also what gets passed on to
    /// ApplyFieldValues.
    /// </summary>
    public bool FillKey(IFavoriteListObject instance, IDataRecord record, IScope scope)
    {
        if (scope != null)
        {
            this.ApplyFieldValues(i => record[i], scope, instance);
        }
        else if (!this.TryAssignKey(i => record[i], instance.Key))
            return false;

        return true;
    }

    /// <summary>
    /// Without a scope, the record's column at index 3 supplies the key, and the method returns
    /// false when that column converts to no value.
    /// </summary>
    public bool FillFromRecord(IFavoriteListObject instance, IDataRecord record, IScope scope)
    {
        if (scope != null)
        {
            this.ApplyFieldValues(i => record[i], scope, instance);
        }
        else if (!this.TryAssignParentKey(i => record[i], instance.Key))
            return false;

        return true;
    }

    public void ApplyFieldValues(Func<int, Object> getDataFn, IScope scope, IFavoriteListObject instance)
    {
        foreach (var it in FieldBindings)
            it.ReadInto(getDataFn, instance[it.ID]);
    }

    public Boolean TryAssignParentKey(Func<Int32, Object> fn, FavoriteListKey key)
    {
        // Column 3 is converted to a nullable int, so a value that converts to null leaves the key
        // without a value and the result is false.
        key.Assign(SecureRecordBase.DataColumn.ToInt32Value(fn(3), default(Int32?)));
        return key.HasValue;
    }

    public Boolean TryAssignKey(Func<Int32, Object> fn, FavoriteListKey key)
    {
        // Works like TryAssignParentKey but reads column 0; FillKey uses it when no scope is
        // given.
        key.Assign(SecureRecordBase.DataColumn.ToInt32Value(fn(0), default(Int32?)));
        return key.HasValue;
    }

    #endregion

    /// <summary>
    /// Must run before a derived reader's Read, whose permission check fails while the handler is
    /// null.
    /// </summary>
    public void SetSecurity(ISecContext ctx)
        => SecurityHandler = new FavoriteListSecHandler(ctx);
}
