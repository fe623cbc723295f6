/*
 * Stages one field-mapping row and its map entries for insert or update inside a caller's
 * transaction. Row values live in currentValues, indexed by column position, and map entries live
 * in mapEntries, keyed by list position. SnapshotState copies both into originalValues and
 * updatedMapEntries, and whether those copies exist decides between insert and update in
 * SaveChanges and SaveMapEntries. Callers allocate state with PrepareValues or
 * InitializeInsertValues, may then load and snapshot the stored row, and finish with
 * WriteFieldValues and SaveChanges. The map-entry writer is created from its factory only when
 * first used.
 */
using Valraria.Model;
using Valraria.Model.Query;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;

internal class FieldMappingWriter2 : MxDisposable
{
    protected FieldMappingWriter mapCrudCache;
    protected Func<FieldMappingWriter> mapCrudFactory;
    protected Dictionary<int, FieldMapping2> mapEntries;
    /// <summary>
    /// Copies of mapEntries taken by SnapshotState, keyed the same way; ClassifyRows compares them
    /// with mapEntries, and a non-null value makes SaveMapEntries delete the stored rows for Key
    /// before reinserting.
    /// </summary>
    protected Dictionary<int, FieldMapping2> updatedMapEntries;
    public SqlFieldMapping queryBuilder;
    /// <summary>
    /// One slot per column index, always allocated with 8 entries; a binding whose index is 8 or
    /// more would throw IndexOutOfRangeException when written.
    /// </summary>
    protected object[] currentValues;
    /// <summary>
    /// Null until SnapshotState runs; its presence is what makes SaveChanges update the row instead
    /// of inserting it.
    /// </summary>
    protected object[] originalValues;

    public FieldMappingSchema Schema { get; protected set; }
    public FieldMappingKey Key { get; protected set; }
    /// <summary>
    /// These two flags gate the later steps: LoadCurrentValues and the main-row write in
    /// SaveChanges run only with HasData, and SaveMapEntries only with HasMapData.
    /// </summary>
    public bool HasData => currentValues != null;
    public bool HasMapData => mapEntries != null;

    public FieldMappingWriter2(FieldMappingSchema c, Func<SqlFieldMapping> d, Func<FieldMappingWriter> e)
    {
        Schema = c;
        // The query builder is created at once, while the map writer factory is only stored and
        // called on first access to MapCrud.
        queryBuilder = d();
        mapCrudFactory = e;
    }

    public void SetKey(FieldMappingKey c)
    {
        Key = c;
    }

    public void SnapshotState()
    {
        if (HasData)
        {
            // Array.Clone gives a separate array, so later writes into currentValues slots leave
            // the snapshot unchanged; the changed-column comparison in SaveChanges relies on that.
            originalValues = (object[])currentValues.Clone();
        }

        if (HasMapData)
        {
            updatedMapEntries = new Dictionary<int, FieldMapping2>();
            foreach (KeyValuePair<int, FieldMapping2> item in mapEntries)
            {
                FieldMapping2 value = item.Value.Clone();
                updatedMapEntries.Add(item.Key, value);
            }
        }
    }

    public void PrepareValues(IFieldMappingObject c, IScope d, bool e = true)
    {
        // Scope fields fall into two kinds. Map-enum fields create mapEntries with one blank entry
        // per item in the object's map list, keyed from 0. Any other schema field allocates the
        // 8-slot array. Fields with the skipped code or absent from the schema change nothing. For
        // example, a scope with one plain field and a 3-item map list yields 8 null slots and
        // entries keyed 0, 1 and 2.
        foreach (string item in d.GetScope())
        {
            if (ModelHelpers.CaselessSysEqual(item, StringTableLoader.GetString(16879)))
            {
                continue;
            }

            MxFieldSchema mxFieldSchema = Schema[item];
            if (mxFieldSchema == null)
            {
                continue;
            }

            if (mxFieldSchema is FieldMappingSchema.MapEnumSchema)
            {
                int num = 0;

                if (mapEntries == null)
                {
                    mapEntries = new Dictionary<int, FieldMapping2>();
                }

                // Keys restart at 0 on every call, so this may run only once per instance; a
                // second call adds key 0 again and Dictionary.Add throws ArgumentException.
                while (num < c.Property<FieldMappingObject.MapEnumField>(StringTableLoader.GetString(148387)).Count)
                {
                    FieldMapping2 data = new FieldMapping2(((FieldMappingSchema.MapEnumSchema)mxFieldSchema).Item);
                    mapEntries.Add(num++, data);
                }

                continue;
            }

            // The array is allocated only when still null, so defaults already written by
            // InitializeInsertValues are kept.
            if (currentValues == null)
            {
                currentValues = new object[8];
            }
        }
    }

    public void InitializeInsertValues(SqlTransaction c)
    {
        // Replaces any earlier array, then writes four default columns: the integer 19, the
        // current user id twice, and an empty string. FindOrAddField supplies each column's index
        // into currentValues.
        currentValues = new object[8];
        queryBuilder.OnBeforeBuild(true);
        SecureRecordBase.DataColumn.SetIntColumn(19, queryBuilder.FindOrAddField(StringTableLoader.GetString(34304)), delegate (int d, object e)
        {
            currentValues[d] = e;
        });
        SecureRecordBase.DataColumn.SetStringColumn(queryBuilder.Context.CurrentUserId, queryBuilder.FindOrAddField(StringTableLoader.GetString(33485)), delegate (int d, object e)
        {
            currentValues[d] = e;
        });
        SecureRecordBase.DataColumn.SetStringColumn(queryBuilder.Context.CurrentUserId, queryBuilder.FindOrAddField(StringTableLoader.GetString(70255)), delegate (int d, object e)
        {
            currentValues[d] = e;
        });
        SecureRecordBase.DataColumn.SetStringColumn(string.Empty, queryBuilder.FindOrAddField(StringTableLoader.GetString(148390)), delegate (int d, object e)
        {
            currentValues[d] = e;
        });
    }

    public bool LoadCurrentValues(SqlTransaction c, FieldMappingKey d)
    {
        // With no row data staged it reports success without querying. Otherwise it reads the row
        // for d.Id into currentValues, and returns false when no row matched.
        if (HasData)
        {
            using (SqlCommand sqlCommand = new SqlCommand("", c.Connection, c))
            {
                queryBuilder.UseCommand(sqlCommand);
                queryBuilder.OnBeforeBuild(true);
                sqlCommand.CommandText = string.Format(StringTableLoader.GetString(147697), d.Id);

                bool flag = false;
                using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
                {
                    if (sqlDataReader.HasRows && sqlDataReader.Read())
                    {
                        // GetValues fills as many slots as both the row and the 8-slot array
                        // allow, and leaves any remaining slots as they were.
                        sqlDataReader.GetValues(currentValues);
                        flag = true;
                    }
                }

                if (!flag)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Copies the object's scoped values into the staged state and always returns true. A field
    /// missing from the schema throws here, whereas PrepareValues skips it. Each map-list item at
    /// position n updates mapEntries[n] with two optional keys (an empty string when a key has no
    /// value), a string property and a fresh key assigned 0. Other fields are written through the
    /// binding resolved for their property scope, and a null binding is skipped.
    /// </summary>
    public bool WriteFieldValues(IFieldMappingObject c, IScope d)
    {
        foreach (string item in d.GetScope())
        {
            MxFieldSchema mxFieldSchema = Schema[item];
            if (mxFieldSchema == null)
            {
                throw new InvalidOperationException(StringTableLoader.GetString(9074));
            }

            if (mxFieldSchema.Code.Equals(StringTableLoader.GetString(16879)))
            {
                continue;
            }

            if (mxFieldSchema is FieldMappingSchema.MapEnumSchema)
            {
                int num = 0;
                foreach (FieldMappingObject.MapObject t in c.Property<FieldMappingObject.MapEnumField>(StringTableLoader.GetString(148387)))
                {
                    // PrepareValues must already have run for this object so that an entry exists
                    // at every position; otherwise value stays null and SetRow throws
                    // NullReferenceException.
                    mapEntries.TryGetValue(num, out var value);
                    string empty = string.Empty;
                    string empty2 = string.Empty;
                    if (t.Property<SchemaObject>(StringTableLoader.GetString(31915)).Key.HasValue)
                    {
                        empty = t.Property<SchemaObject>(StringTableLoader.GetString(31915)).Key.Value;
                    }

                    if (t.Property<SchemaObject>(StringTableLoader.GetString(52325)).Key.HasValue)
                    {
                        empty2 = t.Property<SchemaObject>(StringTableLoader.GetString(52325)).Key.Value;
                    }

                    value.SetRow(c.Schema[StringTableLoader.GetString(16533)].CreateObject<FieldMappingKey>(g => g.Assign(0)), num, empty, empty2, t.Property<StringValue>(StringTableLoader.GetString(52329)).Value);
                    num++;
                }

                continue;
            }

            SecureRecordBase.ColumnBinding binding = queryBuilder.ResolveFieldType(mxFieldSchema, d.GetPropertyScope(item));
            if (binding != null)
            {
                binding.WriteFrom(delegate (int g, object h)
                {
                    currentValues[g] = h;
                }, c[binding.ID]);
            }
        }

        return true;
    }

    /// <summary>
    /// Without a snapshot the row is inserted. The column list starts with one extra field, and the
    /// first column returned by ExecuteScalar becomes the new Key; a scalar of 42 gives Key.Id 42.
    /// With a snapshot, only columns that differ from originalValues are updated, filtered by Key.
    /// Map entries are saved afterwards in the same transaction. The method always returns true,
    /// and failures surface as exceptions.
    /// </summary>
    public bool SaveChanges(SqlTransaction c)
    {
        if (HasData)
        {
            using (SqlCommand sqlCommand = new SqlCommand("", c.Connection, c))
            {
                queryBuilder.UseCommand(sqlCommand);

                if (originalValues == null)
                {
                    List<SecureRecordBase.DataColumn> columns = new List<SecureRecordBase.DataColumn>();
                    StringBuilder insertBuilder = new StringBuilder(1024);
                    columns.Add(queryBuilder.FindOrAddField(StringTableLoader.GetString(46830)));
                    queryBuilder.AppendColumnsAndValues(insertBuilder, currentValues, columns);
                    sqlCommand.CommandText = insertBuilder.ToString();

                    // Convert.ToInt32 turns a null scalar into 0 and throws InvalidCastException
                    // for DBNull.
                    int id = Convert.ToInt32(sqlCommand.ExecuteScalar());
                    SetKey(Schema[StringTableLoader.GetString(16533)].CreateObject<FieldMappingKey>(delegate (FieldMappingKey d)
                    {
                        d.Assign(id);
                    }));
                }
                else
                {
                    StringBuilder stringBuilder = new StringBuilder(1024);
                    string where = queryBuilder.ToSql(new MxInt32KeyClause(StringTableLoader.GetString(18245), Schema[StringTableLoader.GetString(16533)] as KeySchema, Key));

                    // The update is sent only when TryAppendChangedColumns returns true. Otherwise no command runs for
                    // the main row.
                    if (queryBuilder.TryAppendChangedColumns(stringBuilder, currentValues, originalValues, null))
                    {
                        queryBuilder.AppendTableHeader(stringBuilder);
                        queryBuilder.AppendBlock2(stringBuilder, where);
                        sqlCommand.CommandText = stringBuilder.ToString();
                        sqlCommand.ExecuteNonQuery();
                    }
                }
            }
        }

        if (HasMapData)
        {
            // Runs after the main row, so on insert Key already holds the new id when the map rows
            // are written.
            SaveMapEntries(c);
        }

        return true;
    }

    /// <summary>
    /// Nothing is written when ClassifyRows leaves addedRows null. On update, the existing rows for Key
    /// are deleted and the whole addedRows list is inserted again rather than patched.
    /// </summary>
    public void SaveMapEntries(SqlTransaction transaction)
    {
        using (SqlCommand sqlCommand = new SqlCommand("", transaction.Connection, transaction))
        {
            MapCrud.UseCommand(sqlCommand);

            List<FieldMappingWriter.MappingRow> addedRows = null;
            List<FieldMappingWriter.MappingRow> modifiedRows = null;
            List<FieldMappingWriter.MappingRow> removedRows = null;
            // The lists are filled by comparing updatedMapEntries, which is null on insert, with
            // mapEntries.
            FieldMapping2.ClassifyRows(ref addedRows, ref modifiedRows, ref removedRows, updatedMapEntries, mapEntries);

            if (addedRows == null)
            {
                return;
            }
            if (updatedMapEntries != null)
            {
                MapCrud.LoadRows();
                MapCrud.DeleteRow(Key);
            }

            MapCrud.InsertMapping();

            foreach (FieldMappingWriter.MappingRow item in addedRows)
            {
                MapCrud.InsertMappingRow(Key, item);
            }
        }
    }

    /// <summary>
    /// Built once from the factory and reused; SaveMapEntries points it at a new command on every
    /// call.
    /// </summary>
    public FieldMappingWriter MapCrud => mapCrudCache ?? (mapCrudCache = mapCrudFactory.Invoke());
}
