/*
 * Builds and runs parameterized SQL against a five-column mapping table, with a nested row type
 * that holds one record. InsertMapping or LoadRows must be called first: each clears the command's
 * parameters, declares the ones it needs and sets the command text. InsertMappingRow and DeleteRow
 * then only fill values by the same string-table names and execute the current Command. MappingRow
 * keeps its values in a fixed five-slot array (parent id, sequence, source, destination, option)
 * and uses DBNull for absent values.
 */
using Valraria.Model;
using System;
using System.Linq;

internal class FieldMappingWriter : FavoriteListSqlMapper
{
    /// <summary>
    /// Base setup gets a null argument plus a string-table name; AddStandardColumns fills Columns2,
    /// which the later methods read by position 0 to 4.
    /// </summary>
    public FieldMappingWriter(IAccessContext context)
        : base(context, null, StringTableLoader.GetString(148085))
    {
        SearchMode = false;
        AddStandardColumns();
    }

    public void InsertMapping()
    {
        // Positions 0 to 4 are taken as parent, sequence, source, destination and option, the same
        // order as the MappingRow slots.
        var parentColumn = Columns2[0];
        var sequenceColumn = Columns2[1];
        var sourceColumn = Columns2[2];
        var destinationColumn = Columns2[3];
        var optionColumn = Columns2[4];

        // Parameters from a previously prepared command are cleared first; each name declared here
        // must match a name that AddIdParameter or AddRowParameters later fills.
        ResetCommandParameters();
        DeclareParameter(StringTableLoader.GetString(148080), parentColumn);
        DeclareParameter(StringTableLoader.GetString(148095), sequenceColumn);
        DeclareParameter(StringTableLoader.GetString(147974), sourceColumn);
        DeclareParameter(StringTableLoader.GetString(147981), destinationColumn);
        DeclareParameter(StringTableLoader.GetString(147989), optionColumn);

        // Six format arguments: the table name, then the five column names in slot order.
        Command.CommandText = string.Format(StringTableLoader.GetString(147996),
            ClauseContext.Name, parentColumn.Name, sequenceColumn.Name, sourceColumn.Name, destinationColumn.Name, optionColumn.Name);
    }

    /// <summary>
    /// Relies on InsertMapping having prepared Command; the scalar result is discarded.
    /// </summary>
    public void InsertMappingRow(FieldMappingKey key, MappingRow row)
    {
        AddIdParameter(key);
        AddRowParameters(row, true);
        Command.ExecuteScalar();
    }

    public void LoadRows()
    {
        var parentColumn = Columns2[0];

        // Only the parent parameter is declared, so this command text can be filtered by parent id
        // alone.
        ResetCommandParameters();
        DeclareParameter(StringTableLoader.GetString(148080), parentColumn);

        Command.CommandText = string.Format(StringTableLoader.GetString(147817),
            ClauseContext.ToSqlText(), ClauseContext.Alias, parentColumn.Name);
    }

    /// <summary>
    /// Sets only the parent-id parameter and runs whatever text Command currently holds, so the
    /// prepared command must declare that parameter.
    /// </summary>
    public void DeleteRow(FieldMappingKey key)
    {
        AddIdParameter(key);
        Command.ExecuteNonQuery();
    }

    protected void AddIdParameter(FieldMappingKey key)
    {
        SetParameterValue(StringTableLoader.GetString(148080), key.Id);
    }

    /// <summary>
    /// Fills the four non-key parameters; the parent id comes from AddIdParameter, not from
    /// row.ParentId.
    /// </summary>
    protected void AddRowParameters(MappingRow row, bool forInsert)
    {
        SetParameterValue(StringTableLoader.GetString(148095), row.Sequence);
        SetParameterValue(StringTableLoader.GetString(147974), row.Source);
        SetParameterValue(StringTableLoader.GetString(147981), row.Destination);
        SetParameterValue(StringTableLoader.GetString(147989), row.Option);
    }

    public static MappingRow CreateRow(MxInt32KeyBase parent, int sequence, string source, string destination, string option)
    {
        // A null option goes to the four-argument constructor, so the option slot holds DBNull
        // instead of null.
        if (option == null)
            return new MappingRow(parent.Id, sequence, source, destination);
        return new MappingRow(parent.Id, sequence, source, destination, option);
    }

    public class MappingRow
    {
        /// <summary>
        /// Always five slots, indexed 0 to 4 by the properties below.
        /// </summary>
        protected object[] values;

        public object ParentId
        {
            get { return values[0]; }
            set { values[0] = value; }
        }

        public object Sequence
        {
            get { return values[1]; }
            set { values[1] = value; }
        }

        public object Source
        {
            get { return values[2]; }
            set { values[2] = value; }
        }

        public object Destination
        {
            get { return values[3]; }
            set { values[3] = value; }
        }

        public object Option
        {
            get { return values[4]; }
            set { values[4] = value; }
        }

        public MappingRow()
        {
            values = new object[] { DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value };
        }

        /// <summary>
        /// Source and destination start as empty strings and the option as DBNull.
        /// </summary>
        public MappingRow(int parentId, int sequence)
        {
            values = new object[] { parentId, sequence, string.Empty, string.Empty, DBNull.Value };
        }

        public MappingRow(int parentId, int sequence, string source, string destination, string option)
        {
            values = new object[] { parentId, sequence, source, destination, option };
        }

        public MappingRow(int parentId, int sequence, string source, string destination)
        {
            values = new object[] { parentId, sequence, source, destination, DBNull.Value };
        }

        /// <summary>
        /// Takes ownership of the given array without copying it; Clone passes it a fresh copy.
        /// </summary>
        protected MappingRow(object[] values)
        {
            this.values = values;
        }

        public object this[int idx]
        {
            get { return values[idx]; }
            set { values[idx] = value; }
        }

        /// <summary>
        /// Returns the live array, so writes through it change this row.
        /// </summary>
        public static implicit operator object[](MappingRow row)
        {
            return row.values;
        }

        public MappingRow Clone()
        {
            // Array.Clone makes a new array holding the same element references.
            return new MappingRow((object[])values.Clone());
        }

        public override bool Equals(object obj)
        {
            // Compares element by element with object.Equals, so boxed ints match by value: two
            // rows holding 1, 2, "a", "b", DBNull are equal.
            if (ReferenceEquals(this, obj)) return true;
            if (obj == null) return false;

            var other = obj as MappingRow;
            if (other == null) return false;
            if (values.Length != other.values.Length) return false;

            return values.SequenceEqual(other.values);
        }

        public override int GetHashCode()
        {
            // Seed 19, multiplier 31 per element in slot order, so rows with equal elements get
            // equal hashes, as Equals requires.
            int hash = 19;
            foreach (var item in values)
                hash = hash * 31 + item.GetHashCode();
            return hash;
        }
    }
}
