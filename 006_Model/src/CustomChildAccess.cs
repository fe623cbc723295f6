/*
 * Implements create, load, update and delete of custom child objects over the connection held by
 * the base class, reporting the outcome through a boolean result and LastErrorCode. Create, Update
 * and Delete take a process lock named after the runtime type and open a transaction inside it. A
 * CustomChildSecurityDescriptor then builds, loads and saves the record, and the transaction
 * commits only after every check passes. Load composes one SELECT from CustomChildSqlBuilder
 * pieces filtered by the object's key, and Update can call it to reread the object after saving.
 * Table, alias and key field names come from the shared config instance.
 */
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

internal class CustomChildAccess : CustomChildAccessBase, ICustomChildAccess
{
    /// <summary>
    /// Create, Update and Delete set this to Unknown on entry and to Ok only on success; Load never
    /// touches it, so after Load it still holds the previous call's code.
    /// </summary>
    public ErrorCode LastErrorCode { get; protected set; }

    /// <summary>
    /// Constructor.
    /// </summary>
    public CustomChildAccess(IAccessContext context, Action<ICustomChildAccess> init = null)
        : base(context)
    {
        // The optional callback runs after the base constructor has stored the context, so it sees
        // a fully constructed instance.
        init?.Invoke(this);
    }

    /// <summary>
    /// Create a custom child object.
    /// </summary>
    public bool Create(ICustomChildObject o, IScope scope)
    {
        LastErrorCode = ErrorCode.Unknown;

        if (o == null) { LastErrorCode = ErrorCode.ArgumentNull; return false; }

        // The generated key is read into these after the commit; if anything inside the using
        // block throws, the object's key is never assigned.
        var uinK = string.Empty;
        var uinN = 1;

        // The permission check runs before any lock or transaction, so a denied call touches no
        // database state.
        if (!Context.Security.CustomChildHandler.CanCreate())
        {
            LastErrorCode = ErrorCode.CreateAccessDenied;
            return false;
        }

        // Every instance of this class uses its full type name as the lock name, so their writes
        // share one lock.
        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        using (var t = Connection.BeginTransaction())
        {
            var builder = new CustomChildSecurityDescriptor(o.Schema, () => new CustomChildSqlBuilder(Context, null, config.Instance.RootName), () => new ClientCodeTable(Context, true));
            // A new record is created before the UDF fields are collected and values applied; Save
            // gets true here and false in Update.
            builder.CreateNewRecord(t);
            builder.CollectUdfFields(o, scope, false);
            builder.ApplyFieldValues(o, scope, t);

            builder.Save(t, true);

            t.Commit();

            uinK = builder.Key.Id;
            uinN = builder.Key.Number;
        }
        // The key reaches the caller's object only after a successful commit.
        o.Key.Assign(uinK, uinN);

        LastErrorCode = ErrorCode.Ok;
        return true;
    }

    /// <summary>
    /// Retrieve a custom child object.
    /// </summary>
    public bool Load(ICustomChildObject o, CustomChildKey k, IScope scope)
    {
        using (var c = Connection.CreateCommand())
        {
            var sb = new StringBuilder(1024);
            var builder = new CustomChildSqlBuilder(Context, c, config.Instance.RootName);
            builder.OnBeforeBuild(true);

            // The built multi-value properties are stored in an inherited field rather than a
            // local.
            fields = builder.BuildMultiValueProperties(o.Schema, scope);

            var keyClause = builder.ToSql(new MxEntityKeyClause(config.Instance.RootNameAlias,
                o.Schema[config.Instance.RootUinKeyField] as KeySchema, (MxEntityKey)o.Key));
            builder.AppendSelect(sb);
            builder.AppendTableHeader(sb);
            builder.AppendBlock2(sb, keyClause);

            c.CommandText = sb.ToString();

            using (var r = c.ExecuteReader())
            {
                // An empty result returns false without changing LastErrorCode, and only the first
                // row is mapped.
                if (r.HasRows && r.Read())
                {
                    MatchRecord(o, r, scope);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Update a custom child object with the given key.
    /// </summary>
    public bool Update(ICustomChildObject o, IScope scope, CustomChildAccessOptions opt)
    {
        LastErrorCode = ErrorCode.Unknown;

        if (o == null) { LastErrorCode = ErrorCode.ArgumentNull; return false; }

        if (!o.Key.HasValue)
        {
            LastErrorCode = ErrorCode.InvalidKey;
            return false;
        }

        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        using (var t = Connection.BeginTransaction())
        {
            var builder = new CustomChildSecurityDescriptor(o.Schema, () => new CustomChildSqlBuilder(Context, null, config.Instance.RootName) { SearchMode = false }, () => new ClientCodeTable(Context, true));
            // Create passes false here, and Update collects the fields before the existing record
            // is loaded inside the transaction.
            builder.CollectUdfFields(o, scope, true);

            if (builder.LoadRecord(t, o.Key))
            {
                // Permission is checked against the loaded record; returning here disposes the
                // uncommitted transaction, which rolls it back.
                if (!Context.Security.CustomChildHandler.CanUpdate(builder))
                {
                    LastErrorCode = ErrorCode.UpdateAccessDenied;
                    return false;
                }

                builder.SetKey(o.Key);

                // The snapshot is taken before the new values are applied, so it records the
                // security data as it was before the change.
                builder.SnapshotSecurityData();
                builder.ApplyFieldValues(o, scope, t);
                builder.Save(t, false);

                t.Commit();

                LastErrorCode = ErrorCode.Ok;
            }
            else
            {
                LastErrorCode = ErrorCode.ObjectNotFound;
                return false;
            }
        }

        // The reread runs after the lock and transaction are released, and its result is ignored,
        // so Update returns true even if Load finds nothing.
        if (opt != null && opt.ReadAfterSave)
        {
            // The object is reloaded only when Scope.HasLessOrAll returns false for the root name.
            if (!Scope.HasLessOrAll(scope, new string[] { config.Instance.RootName }))
                Load(o, o.Key, scope);
        }

        return true;
    }

    /// <summary>
    /// Delete a custom child object with the given key.
    /// </summary>
    public bool Delete(ICustomChildObject o)
    {
        LastErrorCode = ErrorCode.Unknown;

        var sp = @"mx_uspDeleteCustomChildObject";

        if (o == null) { LastErrorCode = ErrorCode.NotSupportedValue; return false; }
        if (!o.Key.HasValue) { LastErrorCode = ErrorCode.InvalidKey; return false; }

        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        using (var t = Connection.BeginTransaction())
        {
            // The client code table factory returns null here, whereas Create and Update build a
            // ClientCodeTable.
            var builder = new CustomChildSecurityDescriptor(o.Schema, () => new CustomChildSqlBuilder(Context, null, config.Instance.RootName) { SearchMode = false }, () => null);
            builder.EnsureSecurityData();

            if (builder.LoadRecord(t, o.Key))
            {
                if (!Context.Security.CustomChildHandler.CanDelete(builder))
                {
                    LastErrorCode = ErrorCode.DeleteAccessDenied;
                    return false;
                }

                using (var c = new SqlCommand(sp, t.Connection, t)
                {
                    CommandType = CommandType.StoredProcedure
                })
                {
                    // The key goes to the procedure as two parameters: Id as an nvarchar of up to
                    // 32 characters and Number as an int.
                    c.Parameters.Add(new SqlParameter(@"@uin_n4K", SqlDbType.NVarChar, 32)
                    {
                        Direction = ParameterDirection.Input,
                        Value = o.Key.Id
                    });

                    c.Parameters.Add(new SqlParameter(@"@uin_n4N", SqlDbType.Int)
                    {
                        Direction = ParameterDirection.Input,
                        Value = o.Key.Number
                    });

                    c.Parameters.Add(new SqlParameter(@"@returnValue", SqlDbType.Int)
                    {
                        Direction = ParameterDirection.ReturnValue
                    });

                    c.ExecuteNonQuery();

                    // A zero return value leads to the commit; any other value throws before
                    // Commit, so disposing the transaction rolls the delete back.
                    var ret = (int)c.Parameters[@"@returnValue"].Value;
                    if (ret != 0)
                        throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, (MxFieldSchema)o.Schema);

                    t.Commit();
                    LastErrorCode = ErrorCode.Ok;
                }
            }
            else
            {
                LastErrorCode = ErrorCode.ObjectNotFound;
                return false;
            }
        }
        return true;
    }
}

/// <summary>
/// The names the custom-child access builds its SQL with: the root table's alias (the one the
/// custom-child reader uses), the operator of its key clause (equality, as in the other key
/// clauses) and the key field of the custom-child schema.
/// </summary>
internal sealed class config
{
    public static readonly config Instance = new config();

    /// <summary>
    /// Each property fetches its string from the string table on every access; nothing is cached in
    /// this class.
    /// </summary>
    public string RootName => StringTableLoader.GetString(23439);
    public string RootNameAlias => StringTableLoader.GetString(18245);
    public string RootUinKeyField => StringTableLoader.GetString(16533);
}
