using System;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

/// <summary>
/// One table row of the entity CRUD builders (EntityCrud, CrudCommands, CrudSession, EntryCreator), held
/// as an object array laid out by column ordinal, so that a data reader fills it in place. The named
/// properties of each builder's row are the slots of the columns that builder requires first. A slot
/// written past the end grows the row; one read past the end is a database null.
/// </summary>
internal abstract class CrudRow
{
    protected object[] values;

    protected CrudRow(int count)
    {
        values = Enumerable.Repeat((object)DBNull.Value, count).ToArray();
    }

    protected CrudRow(object[] values)
    {
        this.values = values;
    }

    public object this[int idx]
    {
        get { return idx < values.Length ? values[idx] : DBNull.Value; }
        set
        {
            if (idx >= values.Length) Grow(idx + 1);
            values[idx] = value;
        }
    }

    /// <summary>Hands out the live array, so a reader's GetValues fills the row itself.</summary>
    public static implicit operator object[](CrudRow r)
    {
        return r.values;
    }

    /// <summary>Lengthens the row to count slots, keeping its values; new slots are database nulls.</summary>
    protected void Grow(int count)
    {
        int old = values.Length;
        if (count <= old) return;
        Array.Resize(ref values, count);
        for (int i = old; i < count; i++) values[i] = DBNull.Value;
    }

    public override bool Equals(object obj)
    {
        var other = obj as CrudRow;
        return other != null && other.GetType() == GetType() && values.SequenceEqual(other.values);
    }

    public override int GetHashCode()
    {
        int hash = 19;
        foreach (object value in values)
            hash = hash * 31 + (value != null ? value.GetHashCode() : 0);
        return hash;
    }

    /// <summary>
    /// The WHERE text that picks one row by its two key columns, with both key values as parameters; the
    /// statement format is the one the entity writers use for the same match.
    /// </summary>
    internal static string KeyFilter(SqlClauseBuilder builder, int idKey, int numberKey, object id, object number)
    {
        var idCol = builder.FindOrAddField(StringTableLoader.GetString(idKey));
        var numCol = builder.FindOrAddField(StringTableLoader.GetString(numberKey));
        return string.Format(StringTableLoader.GetString(46902), idCol.Name, builder.AddFieldParameter(idCol, id, null), numCol.Name, builder.AddFieldParameter(numCol, number, null));
    }
}
