using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;

/// <summary>
/// Reads and writes address-book rows (entries and their address rows) as CrudRecord rows, over the
/// columns of AbEntryQuery. With fullColumns, the 65 columns of AbEntryQuery.OnBeforeBuild are required
/// first, in its order, and CrudRecord's named slots are their positions there.
/// </summary>
internal class EntityCrud : AbEntryQuery
{
    const int FullColumnCount = 65;

    public EntityCrud(IAccessContext context, bool fullColumns) : base(context, null)
    {
        SearchMode = false;
        if (fullColumns) OnBeforeBuild(true);
    }

    public int ColumnCount() { return Columns2.Count; }

    /// <summary>A new row holding only the entry's key.</summary>
    public static CrudRecord CreateRecord(MxEntityKey key)
    {
        return new CrudRecord { Client_Id = key.Id, Contact_Number = key.Number };
    }

    /// <summary>Every row that the where text picks, read in the given order (empty for none).</summary>
    public IEnumerable<CrudRecord> GetLast(string where, string order)
    {
        var sql = new StringBuilder(1024);
        AppendSelect(sql);
        AppendTableHeader(sql);
        AppendBlock2(sql, where);
        AppendBlock(sql, order);
        Command.CommandText = sql.ToString();
        var rows = new List<CrudRecord>();
        using (SqlDataReader reader = Command.ExecuteReader())
        {
            while (reader.Read())
            {
                var row = new CrudRecord(reader.FieldCount);
                reader.GetValues(row);
                rows.Add(row);
            }
        }
        return rows;
    }

    public void BeginErase() { ResetCommandParameters(); }

    /// <summary>Deletes the row of the record's key.</summary>
    public void Erase(CrudRecord c)
    {
        ResetCommandParameters();
        var sql = new StringBuilder(512);
        AppendAlias(sql);
        AppendTableHeader(sql);
        AppendBlock2(sql, CrudRow.KeyFilter(this, 36249, 36259, c.Client_Id, c.Contact_Number));
        Command.CommandText = sql.ToString();
        Command.ExecuteNonQuery();
    }

    public void BeginAdd() { ResetCommandParameters(); }

    /// <summary>Writes every column of a changed row back to the row of its key.</summary>
    public void Add(CrudRecord c)
    {
        ResetCommandParameters();
        var sql = new StringBuilder(1024);
        if (!TryAppendChangedColumns(sql, c, null)) return;
        AppendTableHeader(sql);
        AppendBlock2(sql, CrudRow.KeyFilter(this, 36249, 36259, c.Client_Id, c.Contact_Number));
        Command.CommandText = sql.ToString();
        Command.ExecuteNonQuery();
    }

    public void BeginSet() { ResetCommandParameters(); }

    /// <summary>Inserts a new row, inside the given transaction.</summary>
    public void Set(CrudRecord c, SqlTransaction transaction)
    {
        ResetCommandParameters();
        if (transaction != null) Command.Transaction = transaction;
        var sql = new StringBuilder(1024);
        AppendColumnsAndValues(sql, c, null);
        Command.CommandText = sql.ToString();
        Command.ExecuteNonQuery();
    }

    public class CrudRecord : CrudRow
    {
        public CrudRecord() : base(FullColumnCount) { }
        public CrudRecord(int count) : base(count) { }
        CrudRecord(object[] values) : base(values) { }

        // Slots as AbEntryQuery.OnBeforeBuild requires the columns: the key pair first, the column that
        // the record-type key resolves to at 4, owner and private flag at 5 and 6 (the same pair as
        // LeadList's), the address number at 9, the read-only flag and id at 49 and 50.
        public object Client_Id { get => this[0]; set => this[0] = value; }
        public object Contact_Number { get => this[1]; set => this[1] = value; }
        public object Record_Type { get => this[4]; set => this[4] = value; }
        public object Owner_Id { get => this[5]; set => this[5] = value; }
        public object Private { get => this[6]; set => this[6] = value; }
        public object Address_Id { get => this[9]; set => this[9] = value; }
        public object ReadPriv { get => this[49]; set => this[49] = value; }
        public object ReadOnly_Id { get => this[50]; set => this[50] = value; }

        public int GetFieldCount() { return values.Length; }
        public void SetFieldCount(int count) { Grow(count); }
        public CrudRecord Clone() { return new CrudRecord((object[])values.Clone()); }
        public CrudRecord CloneRecord() { return Clone(); }
    }
}
