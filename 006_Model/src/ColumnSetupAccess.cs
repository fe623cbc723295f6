/*
 * Creates, updates, deletes and reads column setup records through the access context's
 * connection. Create and Update each hold a process lock named after the runtime type, open a
 * transaction, and drive a ColumnSetupCache through a fixed sequence (load setup, apply to the
 * object, save, commit). Delete first confirms through ReadRow that the row exists, then builds
 * and runs its statement inside the same lock and transaction pattern. Each operation resets
 * LastErrorCode to Unknown on entry and sets a specific code on failure or Ok on success, so an
 * exception leaves it at Unknown.
 */
#nullable enable
using System;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;

class ColumnSetupAccess : ColumnSetupMapper, Valraria.Model.Access.IColumnSetupAccess
{
    /// <summary>
    /// Reports how the most recent operation ended; callers read it after a false return or after
    /// Delete, which returns nothing.
    /// </summary>
    public ErrorCode LastErrorCode { get; protected set; }

    public ColumnSetupAccess(IAccessContext context,
                             Action<Valraria.Model.Access.IColumnSetupAccess>? onCompleted = null)
        : base(context)
    {
        // Holds Unknown2 until the first operation runs, so a fresh instance can be told apart
        // from one whose operation stopped early with Unknown.
        LastErrorCode = ErrorCode.Unknown2;
        // The callback receives the instance only after LastErrorCode is set.
        onCompleted?.Invoke(this);
    }

    public bool Create(IColumnSetupObject o, IScope scope)
    {
        LastErrorCode = ErrorCode.Unknown;

        switch(o)
        {
            case null:
                LastErrorCode = ErrorCode.ObjectNotFound;
                return false;
        }

        // If any step throws before Commit, the transaction is disposed uncommitted and
        // SqlTransaction rolls it back.
        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (var tn = Connection.BeginTransaction())
            {
                using (var asg = new ColumnSetupCache(Context,
                                                      o.Schema,
                                                      () => new ColumnSetupStore(Context)))
                {
                    asg.Creator = () => new SearchAccessFilter(Context);
                    // Only Create seeds default values, and it does so before LoadColumnSetup so
                    // the setup loaded afterwards can override them.
                    asg.InitializeDefaultValues(tn);
                    asg.LoadColumnSetup(o, scope);
                    asg.ApplyToObject(o);
                    // Passing true here and false in Update selects between saving a new record
                    // and saving changes to an existing one.
                    asg.SaveChanges(tn, true);
                    tn.Commit();
                    // The key is copied back only after Commit, so the caller's object gets a key
                    // only when the row has been stored.
                    o.Key.Assign(asg.Key);
                }
            }
        }
        
        LastErrorCode = ErrorCode.Ok;
        return true;
    }

    public bool Update(IColumnSetupObject o, IScope scope)
    {
        LastErrorCode = ErrorCode.Unknown;

        switch(o)
        {
            case { }:
            break;

            default:
                LastErrorCode = ErrorCode.ObjectNotFound;
                return false;
        }

        switch(o.Key)
        {
            // Rejects a key that has no value or whose Revision is 0 or 1; for example, a key with
            // Revision 1 yields InvalidKey.
            case { } when o.Key.HasValue && o.Key.Revision > 1:
            break;

            default:
                LastErrorCode = ErrorCode.InvalidKey;
                return false;
        }

        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (var tn = Connection.BeginTransaction())
            {
                using (var asg = new ColumnSetupCache(Context,
                                                      o.Schema,
                                                      () => new ColumnSetupStore(Context)))
                {
                    asg.Creator = () => new SearchAccessFilter(Context);
                    asg.LoadColumnSetup(o, scope);

                    // Reads the stored record inside the same transaction after the setup has been
                    // loaded.
                    var isOK = asg.LoadFromDatabase(o.Key, tn.Connection, tn, new Valraria.Model.Access.ReadOption(1));
                    
                    switch (isOK)
                    {
                        case true:
                            // The snapshot is taken before ApplyToObject so that SaveChanges(tn,
                            // false) can measure the object's changes against the stored state.
                            asg.TakeSnapshot();
                            asg.ApplyToObject(o);
                            asg.SaveChanges(tn, false);
                            tn.Commit();
                            break;

                        case false:
                            // Returning here disposes the uncommitted transaction, so nothing is
                            // written.
                            LastErrorCode = ErrorCode.ObjectNotFound;
                            return false;
                    }
                }
            }
        }

        LastErrorCode = ErrorCode.Ok;
        return true;
    }

    public void Delete(IColumnSetupObject o)
    {
        LastErrorCode = ErrorCode.Unknown;

        switch (o.Key)
        {
            case { } when o.Key.HasValue && o.Key.Revision > 1:
            break;

            default:
                LastErrorCode = ErrorCode.InvalidKey;
                return;
        }

        // Checks for the row before taking the lock and outside the transaction, through ReadRow's
        // own command.
        switch (ReadRow(o.Schema, o.Key))
        {
            case null:
                LastErrorCode = ErrorCode.ObjectNotFound;
                return;
        }

        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (var tn = Connection.BeginTransaction())
            {
                using (var cmd = new SqlCommand("", Connection, tn))
                {
                    var sb = new StringBuilder(1024);
                    var ssr = new RecordAccessFilter(Context, cmd, Tables.ColumnSetup);
                    ssr.AppendAlias(sb);
                    ssr.AppendTableHeader(sb);
                    // The WHERE block comes from a key clause built with the schema's Key member,
                    // so the statement only targets the row that matches o.Key.
                    ssr.AppendBlock2(sb, 
                                     ssr.ToSql(new Valraria.Model.Query.MxInt32KeyClause(Tables.ColumnSetup,
                                                                                          o.Schema[ColumnSetupSet.Members.Key] as KeySchema,
                                                                                          o.Key)));
                    cmd.CommandText = sb.ToString();
                    cmd.ExecuteNonQuery();
                    tn.Commit();
                }
            }
        }

        LastErrorCode = ErrorCode.Ok;
    }
    
    /// <summary>
    /// Returns the values of the first row matching the key, in reader column order, or null when
    /// no row matches.
    /// </summary>
    public object[]? ReadRow(ColumnSetupSchema sch, ColumnSetupKey key)
    {
        object[]? v = null;

        using (var cmd = Connection.CreateCommand())
        {
            var sb = new StringBuilder(1024);
            var ssr = new RecordAccessFilter(Context, cmd, Tables.ColumnSetup);
            ssr.OnBeforeBuild(true);
            ssr.AppendSelect(sb);
            ssr.AppendTableHeader(sb);
            ssr.AppendBlock2(sb, 
                             ssr.ToSql(new Valraria.Model.Query.MxInt32KeyClause(Tables.ColumnSetup, 
                                                                                  (KeySchema) sch[ColumnSetupSet.Members.Key], 
                                                                                  key)));
            cmd.CommandText = sb.ToString();
            
            using (var rd = cmd.ExecuteReader())
            {
                // Only the first row is read, even if the key clause were to match several.
                if (rd.HasRows && rd.Read())
                {
                    v = new object[rd.FieldCount];
                    rd.GetValues(v);
                }
            }
        }

        return v;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }
}
