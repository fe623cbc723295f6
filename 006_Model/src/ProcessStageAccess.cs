/*
 * Reads, inserts, updates and deletes one process stage row through SQL text built by
 * ProcessStageQueryBuilder and run on the inherited Connection. Each write takes a ProcessLock
 * named after this class's full type name, opens a transaction, builds its statement into a
 * StringBuilder, executes it and commits. Update fetches the stored row as raw values and lets the
 * scoped properties overwrite a copy. It writes only the columns whose values differ. Read and
 * Create replace the inherited Fields with the bindings for the given schema and scope.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Linq;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class ProcessStageAccess : ProcessStageAccess2, IProcessStageAccess, IAccess, IDisposable
{
    /// <summary>
    /// Starts as null in the constructor and is only replaced through SetSecurity.
    /// </summary>
    protected Valraria.Model.Security.ISecContext securityContext;

    public ProcessStageAccess(IAccessContext c, Action<IProcessStageAccess> d = null) : base(c)
    {
        securityContext = null;
    }

    /// <summary>
    /// Returns true after copying the first matching row into the properties of o. Returns false
    /// when the key matches no row, and ignores any further rows.
    /// </summary>
    public bool Read(IProcessStageObject o, IScope scope, ProcessStageKey key)
    {
        using (var cmd = Connection.CreateCommand())
        {
            string filter;
            System.Text.StringBuilder sb = new StringBuilder(1024);

            ProcessStageQueryBuilder q = new ProcessStageQueryBuilder(Context, cmd, StringTableLoader.GetString(160794), "T");

            q.OnBeforeBuild(true);

            // Fields must be set before the reader loop, because each binding in it maps its
            // columns to one property of o.
            Fields = q.BuildMultiValueProperties(o.Schema, scope);

            filter = q.ToSql(new MxEntityKeyClause("any", o.Schema[StringTableLoader.GetString(16533)] as KeySchema, key));

            q.AppendSelect(sb);
            q.AppendTableHeader(sb);
            q.AppendBlock2(sb, filter);

            cmd.CommandText = sb.ToString();

            using (SqlDataReader r = cmd.ExecuteReader())
            {
                if (r.HasRows && r.Read())
                {
                    foreach (SecureRecordBase.ColumnBinding p in Fields)
                        p.ReadInto(ordinal => r[ordinal], o.Property<IValue>(p.ID));
                    return true;
                }
            }
        }

        return false;
    }


    /// <summary>
    /// Throws for a null object. Otherwise it inserts the row and then gives o.Key the value left
    /// in slot 0 of the value buffer.
    /// </summary>
    public bool Create(IProcessStageObject o, IScope scope)
    {
        if (o == null)
        {
            throw new ObjectNotFoundException("IProcessStageObject.null", ErrorCode.InvalidParameter);
        }


        // Value buffer filled by WriteAuditFields and WriteObject and turned into the INSERT
        // values; slot 0 is read back after commit as the new key.
        object[] pk = new object[16];

        // Create, Update and Delete all use the same lock name, because each one passes this
        // class's full type name.
        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (SqlTransaction t = Connection.BeginTransaction())
            {
                using (SqlCommand cmd = new SqlCommand("", Connection, t))
                {
                    List<SecureRecordBase.DataColumn> of = new List<SecureRecordBase.DataColumn>();

                    System.Text.StringBuilder sb = new StringBuilder(1024);

                    ProcessStageQueryBuilder q = new ProcessStageQueryBuilder(Context, cmd, "P1_INST", "T");

                    q.OnBeforeBuild(true);

                    Fields = q.BuildMultiValueProperties(o.Schema, scope);

                    WriteAuditFields(t, q, pk, o.Key);
                    WriteObject(o, scope, pk);

                    // These three fields go to AppendColumnsAndValues together with the value
                    // buffer.
                    of.Add(q.FindOrAddField(StringTableLoader.GetString(46192)));
                    of.Add(q.FindOrAddField("createdate"));
                    of.Add(q.FindOrAddField(StringTableLoader.GetString(135143)));

                    q.AppendColumnsAndValues(sb, pk, of);

                    cmd.CommandText = sb.ToString();

                    cmd.ExecuteNonQuery();
                    // If ExecuteNonQuery throws, Commit is skipped, and disposing the uncommitted
                    // SqlTransaction rolls the insert back.
                    t.Commit();
                }
            }
        }

        // The key is assigned from slot 0 as a string, only after the transaction and the lock
        // have been released.
        o.Key.Assign(SecureRecordBase.DataColumn.ToStringValue(pk[0], null), 0);
        return true;
    }

    /// <summary>
    /// Requires a non-null object that has a key value. Returns true once the transaction commits,
    /// whether or not any column changed.
    /// </summary>
    public bool Update(IProcessStageObject o, IScope scope)
    {
        if (o == null)
        {
            throw new ObjectNotFoundException("IProcessStageObject.null", ErrorCode.InvalidParameter);
        }

        if (!o.Key.HasValue)
        {
            throw new InvalidKeyException((MxFieldSchema)o.Schema, null);
        }

        // Snapshot of the stored row as raw column values. It is both the starting point for the
        // new values and the baseline for change detection.
        object[] pk = FetchRowValues(o.Schema, o.Key);

        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (SqlTransaction t = Connection.BeginTransaction())
            {
                using (SqlCommand cmd = new SqlCommand("", Connection, t))
                {
                    string filter;

                    System.Text.StringBuilder sb = new StringBuilder(1024);

                    ProcessStageQueryBuilder q = new ProcessStageQueryBuilder(Context, cmd, "P1_INST", "T")
                    {
                        SearchMode = false
                    };

                    q.OnBeforeBuild(true);

                    // Cloned so that pk keeps the stored values while nv collects the new ones.
                    object[] nv = (object[])pk.Clone();


                    foreach (var p in scope.GetScope())
                    {
                        // Every property in scope must exist in the schema; an unknown name
                        // throws.
                        MxFieldSchema s = o.Schema[p];
                        if (s == null)
                        {
                            throw new InvalidOperationException("TO BE UDPATED; new dyn props?");
                        }

                        // A null binding means the property has no column here, so it is skipped.
                        SecureRecordBase.ColumnBinding mf = q.ResolveFieldType(s, scope.GetPropertyScope(p));
                        if (mf != null)
                        {
                            mf.WriteFrom((i, v) => nv[i] = v, o[mf.ID]);
                        }
                    }

                    // SequenceEqual compares element by element with Equals. The change time and
                    // the current user are written only when some value changed, so a scope that
                    // rewrites identical values leaves the row's old stamp in place.
                    if (!Enumerable.SequenceEqual(nv, pk))
                    {
                        SecureRecordBase.DataColumn.SetDateTimeColumn(((DateTimeSchema)o.Schema["ProcessStageChangeTime"]).DateTimeContext.UtcNow, q.FindOrAddField("createdate"), (i, v) => nv[i] = v);
                        SecureRecordBase.DataColumn.SetStringColumn(Context.CurrentUserId, q.FindOrAddField(StringTableLoader.GetString(72709)), (i, v) => nv[i] = v);
                    }

                    filter = q.ToSql(new MxEntityKeyClause("any", (KeySchema)o.Schema[StringTableLoader.GetString(16533)], o.Key));

                    // When TryAppendChangedColumns returns false, no statement is sent, but the
                    // empty transaction is still committed.
                    if (q.TryAppendChangedColumns(sb, nv, pk, null))
                    {
                        q.AppendTableHeader(sb);
                        q.AppendBlock2(sb, filter);

                        cmd.CommandText = sb.ToString();

                        cmd.ExecuteNonQuery();
                    }

                    t.Commit();
                }
            }
        }

        return true;
    }


    /// <summary>
    /// Deletes by key under the same lock and transaction pattern; the row fetched first is not
    /// passed on.
    /// </summary>
    public void Delete(IProcessStageObject o)
    {
        FetchRowValues(o.Schema, o.Key);

        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (SqlTransaction t = Connection.BeginTransaction())
            {
                using (SqlCommand cmd = new SqlCommand("", Connection, t))
                {
                    System.Text.StringBuilder sb = new StringBuilder(1024);

                    ProcessStageQueryBuilder q = new ProcessStageQueryBuilder(Context, cmd, "P1_INST", "T");

                    q.AppendAlias(sb);
                    q.AppendTableHeader(sb);

                    string filter;

                    filter = q.ToSql(new MxEntityKeyClause("any", o.Schema[StringTableLoader.GetString(16879)] as KeySchema, o.Key));

                    q.AppendBlock2(sb, filter);

                    cmd.CommandText = sb.ToString();

                    cmd.ExecuteNonQuery();

                    t.Commit();
                }
            }
        }
    }



    /// <summary>
    /// Returns every column of the first matching row in reader order, with a length equal to the
    /// reader's FieldCount. Returns null when no row matches.
    /// </summary>
    public object[] FetchRowValues(ProcessStageSchema o, ProcessStageKey k)
    {
        object[] pk = null;

        using (SqlCommand cmd = Connection.CreateCommand())
        {
            System.Text.StringBuilder sb = new StringBuilder(1024);

            ProcessStageQueryBuilder q = new ProcessStageQueryBuilder(Context, cmd, StringTableLoader.GetString(160794), "T");

            q.OnBeforeBuild(true);

            q.AppendSelect(sb);
            q.AppendTableHeader(sb);

            string filter;

            filter = q.ToSql(new MxEntityKeyClause("any", (KeySchema)o[StringTableLoader.GetString(16879)], k));

            q.AppendBlock2(sb, filter);

            cmd.CommandText = sb.ToString();

            using (SqlDataReader r = cmd.ExecuteReader())
            {
                if (r.HasRows && r.Read())
                {
                    pk = new object[r.FieldCount];
                    r.GetValues(pk);
                }
            }
        }

        return pk;
    }


    /// <summary>
    /// Replaces the stored security context; a later call overwrites an earlier one.
    /// </summary>
    public void SetSecurity(Valraria.Model.Security.ISecContext sctx)
    {
        securityContext = sctx;
    }
}
