using System.Collections.Generic;
using Valraria.Model;

/// <summary>
/// Holds phone information
/// </summary>
internal class PhoneEntry
{
    public PhoneSchema Schema { get; protected set; }
    public EntityLinkAccess.LinkRecord Row { get; set; }

    #region Constructors
    public PhoneEntry(PhoneSchema sch)
        => Schema = sch;

    #endregion

    #region Clean Up

    /// <summary>
    /// Clears the values of the row.
    /// </summary>
    public void Save()
    {
        // With no row there is nothing to clear.
        if (Row == null)
            return; 

        Row.ClearValues();
    }

    /// <summary>
    /// Deep-copies the data
    /// </summary>
    /// <returns></returns>
    public PhoneEntry Clone()
    {
        var result = new PhoneEntry(Schema);
        if (Row != null)
            result.Row = Row.Clone();
        return result;
    }
    #endregion

    /// <summary>
    /// Determines if the row holds a description, number or extension.
    /// </summary>
    public bool HasContactDetails(EntityLinkAccess.LinkRecord row)
    {
        bool result = false;

        if (!DbValueConverter.IsDbNull(row.Description) && !string.IsNullOrEmpty((string)row.Description))
            result = true;

        if (!DbValueConverter.IsDbNull(row.Number) && !string.IsNullOrEmpty((string)row.Number))
            result = true;

        if (!DbValueConverter.IsDbNull(row.Extension) && !string.IsNullOrEmpty((string)row.Extension))
            result = true;

        return result;
    }

    /// <summary>
    /// Returns the value of the field associated with the passed in phone index
    /// </summary>
    /// <param name="idx">Phone index</param>
    /// <returns></returns>
    public object GetValue(int idx)
    {
        if (Row == null)
            return System.DBNull.Value;
        return Row[idx];
    }

    /// <summary>
    /// Sets the data of the field at the index
    /// </summary>
    /// <param name="recordKey">Owning record</param>
    /// <param name="idx">Field index</param>
    /// <param name="value">Value</param>
    public void SetValue(MxEntityKey recordKey, int idx, object value)
    {
        // The row is created on the first write, linked to the owning record and to this schema's
        // field index.
        if (null == Row)
            Row = EntityLinkAccess.FromEntityKey(recordKey, (short)Schema.Index);

        Row[idx] = value;
    }

    /// <summary>
    /// Compare and capture changes to this phone number and another one of the same structures.
    /// </summary>
    /// <param name="insert">Rows to be inserted</param>
    /// <param name="update">Rows to be updated</param>
    /// <param name="remove">Rows to be removed</param>
    /// <param name="other">On the other side of the comparison</param>
    public void CollectChanges(ref List<EntityLinkAccess.LinkRecord> insert, ref List<EntityLinkAccess.LinkRecord> update,
        ref List<EntityLinkAccess.LinkRecord> remove, PhoneEntry other)
    {
        var row = Row;
        var other_row = other.Row;

        // If the current entry has no row but the original had one, the original row is deleted.
        if (row == null)
        {
            if (other_row != null)
            {
                EnsureList(ref remove).Add(other.Row);
            }
            return;
        }

        if (other_row == null)
        {
            // A new row is inserted only when it holds a description, number or extension.
            if (HasContactDetails(Row))
                EnsureList(ref insert).Add(Row);
            return;
        }

        // If an existing row has been blanked out, it is deleted rather than saved empty.
        if (!HasContactDetails(Row))
        {
            EnsureList(ref remove).Add(other.Row);
            return;
        }

        // An unchanged row produces no write.
        if (Row.Equals(other.Row))
            return;

        EnsureList(ref update).Add(Row);
        return;            
    }

    /// <summary>
    /// Compares current phone entries with the original ones and captures the changes.
    /// </summary>
    /// <param name="insert">Rows to be inserted</param>
    /// <param name="update">Rows to be updated</param>
    /// <param name="remove">Rows to be removed</param>
    /// <param name="original">Original entries</param>
    /// <param name="current">Current entries</param>
    public static void DiffRows(ref List<EntityLinkAccess.LinkRecord> insert, ref List<EntityLinkAccess.LinkRecord> update,
        ref List<EntityLinkAccess.LinkRecord> remove, Dictionary<int, PhoneEntry> original, Dictionary<int, PhoneEntry> current)
    {
        if (original != null)
        {
            foreach (var pair in current)
            {
                if (!original.TryGetValue(pair.Key, out PhoneEntry other))
                {
                    // The entry exists only on the current side, so it is inserted when it carries
                    // contact details. An entry that has no row is skipped.
                    if (pair.Value.Row != null && pair.Value.HasContactDetails(pair.Value.Row))
                        EnsureList(ref insert).Add(pair.Value.Row);
                }
                else
                {
                    pair.Value.CollectChanges(ref insert, ref update, ref remove, other);
                }
            }

            foreach (var pair in original)
            {
                // Entries that exist only on the original side are removed. Such an entry can
                // carry a null row, which would then be added to the list as null.
                if (!current.TryGetValue(pair.Key, out PhoneEntry _))
                    EnsureList(ref remove).Add(pair.Value.Row);
            }
        }
        else
        {
            foreach (var pair in current)
            {
                if (pair.Value.Row != null && pair.Value.HasContactDetails(pair.Value.Row))
                    EnsureList(ref insert).Add(pair.Value.Row);
            }
        }
    }

    #region List<> support

    /// <summary>
    /// Ensures change container list exists before using it.
    /// </summary>
    /// <param name="list">Change container</param>
    /// <returns></returns>
    public static List<EntityLinkAccess.LinkRecord> EnsureList(ref List<EntityLinkAccess.LinkRecord> list)
    {
        // The lists start out null so that "no changes of this kind" needs no allocation. Callers
        // test for null rather than for an empty list.
        if (list == null)
            list = new List<EntityLinkAccess.LinkRecord>();
        return list;
    }
    #endregion
}
