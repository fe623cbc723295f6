/*
 * Creates, reads, updates and deletes favorite-list records over the context's SQL connection.
 * Each write takes a process lock keyed by the runtime type's full name and opens a transaction.
 * Delete builds its statement directly, while Create and Update hand the object to a
 * FavoriteListSaver2, which fills a column array and emits the SQL. The private factory methods
 * supply that saver's command builder and table. Read runs without a lock or a transaction.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class FavoriteListAccess3 : FavoriteListAccessBase, IFavoriteListAccess
{
    /// <summary>
    /// The optional callback receives the instance after the base constructor has stored the
    /// context, so it can configure this object before any other call.
    /// </summary>
    public FavoriteListAccess3(IAccessContext c, Action<IFavoriteListAccess> d = null)
        : base(c)
    {
        if (d is object)
        {
            d(this);
        }
    }

    public bool Create(IFavoriteListObject o, IScope scope)
    {
        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (SqlTransaction t = Connection.BeginTransaction())
            {
                using (FavoriteListSaver2 dto = new FavoriteListSaver2(o.Schema, MakeFavoriteListDataDto) { Creator = MakeFavoriteListDataV2Creator })
                {
                    // Order matters: InitializeNewData allocates the column array and presets its
                    // audit columns, so LoadScope keeps that array instead of sizing a new one;
                    // ApplyFieldValues then overwrites the scoped columns, and Insert assigns the
                    // new key into o.Key.
                    dto.InitializeNewData();
                    dto.LoadScope(scope);
                    dto.ApplyFieldValues(o);
                    dto.Insert(t, true, o);
                    // Commit is reached only if Insert returned without throwing; disposing an
                    // uncommitted SqlTransaction rolls it back. Create returns true on every path
                    // that doesn't throw.
                    t.Commit();
                }
            }
        }

        return true;
    }

    public void Delete(IFavoriteListObject o)
    {
        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (SqlTransaction t = Connection.BeginTransaction())
            {
                using (SqlCommand d = new SqlCommand(string.Empty, Connection, t))
                {
                    StringBuilder b = new StringBuilder(1024);

                    // The statement is the alias, the table header and a key-filtered block in one
                    // command; affected rows are not checked, so a key with no row still commits.
                    FavoriteListTable k = new FavoriteListTable(Context, d, StringTableLoader.GetString(22377));

                    KeySchema s = o.Schema[StringTableLoader.GetString(16879)] as KeySchema;

                    k.AppendAlias(b);
                    k.AppendTableHeader(b);
                    k.AppendBlock2(b, k.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), s, o.Key)));

                    d.CommandText = b.ToString();
                    d.ExecuteNonQuery();

                    t.Commit();
                }
            }
        }
    }

    public ErrorCode Read(IFavoriteListObject o, IScope scope, FavoriteListKey key)
    {
        using (SqlCommand d = Connection.CreateCommand())
        {
            string h;
            StringBuilder b = new StringBuilder(1024);
            FavoriteListTable c = new FavoriteListTable(Context, d, StringTableLoader.GetString(22377));
            // OnBeforeBuild runs before BuildMultiValueProperties, and that result is kept in the
            // inherited FieldBindings property.
            c.OnBeforeBuild(true);

            FieldBindings = c.BuildMultiValueProperties(o.Schema, scope);

            h = c.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), o.Schema[StringTableLoader.GetString(16533)] as KeySchema, key));

            c.AppendSelect(b);
            c.AppendTableHeader(b);
            c.AppendBlock2(b, h);

            d.CommandText = b.ToString();

            using (SqlDataReader e = d.ExecuteReader())
            {
                // Only the first row is used. An empty result falls through to ObjectNotFound
                // after the reader and command are disposed.
                if (e.HasRows && e.Read())
                {
                    FillKey(o, e, scope);
                    return ErrorCode.Ok;
                }
            }
        }

        return ErrorCode.ObjectNotFound;
    }

    public bool Update(IFavoriteListObject o, IScope scope, bool bAppendToList, bool bRemoveFromList)
    {
        using (new AccessBase.ProcessLock(Connection, GetType().FullName))
        {
            using (SqlTransaction t = Connection.BeginTransaction())
            {
                using (FavoriteListSaver2 i = new FavoriteListSaver2(o.Schema, MakeFavoriteListDataDtoForUpdate) { Creator = MakeFavoriteListDataV2CreatorForUpdate })
                {
                    // LoadScope must run before LoadExistingData because it allocates the column
                    // array; without it HasData is false, no query runs, and nothing is
                    // snapshotted or saved.
                    i.LoadScope(scope);
                    if (i.LoadExistingData(o.Key, t.Connection, t))
                    {
                        // The snapshot is taken before values are applied, so SaveChanges sees
                        // non-null originalData, takes its update path, and compares against this
                        // copy.
                        i.SnapshotData();
                        i.ApplyFieldValues(o);
                        i.UpdateExisting(t, bAppendToList, bRemoveFromList, o);
                        t.Commit();
                    }
                }
            }
        }

        // Returns true even when the key matched no row and nothing was committed; the transaction
        // is then rolled back on dispose.
        return true;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
    }

    /// <summary>
    /// Each factory returns a new instance per call; the saver calls it once and caches the result.
    /// </summary>
    private FavoriteListCommandBuilder MakeFavoriteListDataDto()
    {
        return new FavoriteListCommandBuilder(Context);
    }

    private FavoriteListSearchTable MakeFavoriteListDataV2Creator()
    {
        return new FavoriteListSearchTable(Context);
    }

    private FavoriteListCommandBuilder MakeFavoriteListDataDtoForUpdate()
    {
        return new FavoriteListCommandBuilder(Context);
    }

    private FavoriteListSearchTable MakeFavoriteListDataV2CreatorForUpdate()
    {
        return new FavoriteListSearchTable(Context);
    }
}
