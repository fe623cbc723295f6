/*
 * Creates, reads, updates and deletes phone log objects against SQL Server. Create, Update and
 * Delete each take a process lock named after this type, open a transaction on the shared
 * connection and commit only when the write completes; an exception or an early return disposes
 * the transaction uncommitted, which rolls it back. Read runs outside any lock or transaction, and
 * Create and Update call it, once their locks and transactions are released, when the options ask
 * for a read-back.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class PhoneLogAccess : PhoneLogSearcherBase, IPhoneLogAccess
{
    #region Members
    protected UdfDefinitionProvider ownedResource;
    #endregion

    #region Constructors
    /// <summary>
    /// The optional initializer runs after base construction has finished and receives this
    /// instance so the caller can configure it.
    /// </summary>
    public PhoneLogAccess(IAccessContext context, Action<IPhoneLogAccess> initializer = null)
        : base(context)
    {
        if (initializer == null)
            return;
        initializer(this);
    }
    #endregion

    #region IXXXAccess
    #region Create
    public bool Create(IPhoneLogObject o, IScope scope, PhoneLogAccessOptions option)
    {
        if (o == null)
            throw new ObjectNotFoundException(StringTableLoader.GetString(31908), ErrorCode.InvalidParameter);

        // The using blocks dispose in reverse order, so the record and the transaction are
        // released before the process lock is.
        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        using (SqlTransaction trans = Connection.BeginTransaction())
        using (PhoneLogRecord access = new PhoneLogRecord(Context, o.Schema) { Creator = () => new PhoneLogList(Context, true) })
        {
            // Field map from the scope, parameters bound to the transaction, values copied from o;
            // SaveRow gets null as the original row, while Update passes the stored values.
            access.BuildFieldMap(scope);
            access.AddCommandParameters(trans);
            access.SetFieldValues(o);
            access.SaveRow(trans, null);
            trans.Commit();
            // The key is copied back only after Commit, so o never carries a key from a
            // rolled-back insert.
            o.Key.Assign(access.Key);
        }

        if (option != null && option.ReadAfterSave)
        {
            if (!Scope.HasLessOrAll(scope, new string[] { StringTableLoader.GetString(16879) }))
            {
                // The key is copied out before o.Clear(), which would otherwise wipe the key that
                // Read needs; Read's result is not checked, and Create still returns true.
                PhoneLogKey key = o.Schema[StringTableLoader.GetString(16879)].CreateObject<PhoneLogKey>(k => k.Assign(o.Key));
                o.Clear(); //a little bit of security
                Read(o, scope, key);
            }
        }

        return true;
    }
    #endregion

    #region Read
    public bool Read(IPhoneLogObject o, IScope scope, PhoneLogKey key)
    {
        using (SqlCommand command = Connection.CreateCommand())
        {
            string searchString;
            StringBuilder sb = new StringBuilder(1024);
            #region Read Phone Log
            {
                PhoneLogQueryBuilder plCommand = new PhoneLogQueryBuilder(Context, command, StringTableLoader.GetString(17150));
                plCommand.SearchMode = true;
                plCommand.OnBeforeBuild(true);
                // fieldList is an inherited member and is replaced on every call.
                fieldList = plCommand.BuildMultiValueProperties(o.Schema, scope);
                searchString = plCommand.ToSql(new MxEntityKeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16533)] as KeySchema, key));
                plCommand.AppendSelect(sb);
                plCommand.AppendTableHeader(sb);
                plCommand.AppendBlock2(sb, searchString);
                command.CommandText = sb.ToString();
            }
            #endregion
            using (SqlDataReader reader = command.ExecuteReader())
            {
                if (reader.HasRows && reader.Read())    // use reader.HasRows to check existence, because Read() return true on reader where HasRows = false.
                {
                    // Only the first row is used; the lambda reads each requested column from the
                    // current reader row.
                    SetPropertyValues(i => reader[i], o);
                    return true;
                }
            }
        }
        return false;
    }
    #endregion

    public bool Update(IPhoneLogObject o, IScope scope, PhoneLogAccessOptions option)
    {
        if (o == null)
            throw new ObjectNotFoundException(StringTableLoader.GetString(31908), ErrorCode.InvalidParameter);
        if (!o.Key.HasValue)
            throw new InvalidKeyException(o.Schema, null);

        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        using (SqlTransaction trans = Connection.BeginTransaction())
        using (PhoneLogRecord access = new PhoneLogRecord(Context, o.Schema) { Creator = () => new PhoneLogList(Context, true) })
        {
            // Unlike Create, the field map is built from the object itself rather than from a
            // scope.
            access.BuildFieldMap(o);
            // If the row is no longer there, nothing is saved, the transaction is rolled back
            // on dispose, and the method returns false.
            if (access.TryReadRow(trans.Connection, trans, o.Key, new ReadOption(ReadOption.None)))
            {
                // MergeInto copies the row just read into original before SetFieldValues
                // overwrites access with o's values; swapping these two calls would leave original
                // holding the new values.
                PhoneLogRecord original = new PhoneLogRecord(Context, o.Schema);
                access.MergeInto(original);
                access.SetFieldValues(o);
                access.SaveRow(trans, original);
                trans.Commit();
            }
            else
            {
                return false;
            }
        }

        if (option != null && option.ReadAfterSave)
        {
            if (!Scope.HasLessOrAll(scope, new string[] { StringTableLoader.GetString(16879) }))
            {
                PhoneLogKey key = o.Schema[StringTableLoader.GetString(16879)].CreateObject<PhoneLogKey>(k => k.Assign(o.Key));
                o.Clear(); //a little bit of security
                Read(o, scope, key);
            }
        }

        return true;
    }

    public void Delete(IPhoneLogObject o)
    {
        if (o == null)
            throw new ObjectNotFoundException(StringTableLoader.GetString(31908), ErrorCode.InvalidParameter);
        if (!o.Key.HasValue)
            throw new InvalidKeyException(o.Schema, null);

        // Nothing is returned and the affected row count is ignored, so a key with no matching row
        // completes without an error.
        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        using (SqlTransaction trans = Connection.BeginTransaction())
        using (SqlCommand command = new SqlCommand(string.Empty, Connection, trans))
        {
            StringBuilder sb = new StringBuilder(1024);
            PhoneLogQueryBuilder plCommand = new PhoneLogQueryBuilder(Context, command, StringTableLoader.GetString(17150));
            #region Delete Phone Log
            // The statement starts with the alias instead of a select list, followed by the table
            // header and a where clause on o.Key.
            plCommand.AppendAlias(sb);
            plCommand.AppendTableHeader(sb);
            plCommand.AppendBlock2(sb, plCommand.ToSql(new MxEntityKeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16879)] as KeySchema, o.Key)));
            command.CommandText = sb.ToString();
            command.ExecuteNonQuery();
            #endregion
            trans.Commit();
        }
    }
    #endregion
    #region Destructor
    /// <summary>
    /// ownedResource is released only on explicit disposal, not on the finalizer path, and the base
    /// always receives the call.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (ownedResource != null)
                ownedResource.Dispose();
        }

        base.Dispose(disposing);
    }
    #endregion
}
