/*
 * Holds one field-mapping row with its schema and sorts rows into add, modify and delete lists by
 * comparing a new set of mappings with a stored one. ClassifyRows matches the two dictionaries by
 * key and hands each matched pair to CompareWith, which uses HasMappedValue to decide whether a
 * row still carries a mapping. Output lists are created lazily through EnsureList, so a list that
 * no row reaches stays null.
 */
using System;
using System.Collections.Generic;

using Valraria.Model;

internal class FieldMapping2
{
    public FieldMappingSchema.MapSchema Schema { get; protected set; }
    public FieldMappingWriter.MappingRow Row { get; set; }

    public FieldMapping2(FieldMappingSchema.MapSchema schema)
    {
        this.Schema = schema;
    }

    /// <summary>
    /// The schema reference is shared while the row is cloned, so edits to the copy's row leave the
    /// original untouched.
    /// </summary>
    public FieldMapping2 Clone()
    {
        var ret = new FieldMapping2(Schema);

        if (Row != null)
            ret.Row = Row.Clone();
        return ret;
    }

    /// <summary>
    /// Checks only the argument, not this instance's Row; a row counts as mapped when its source or
    /// destination is neither DBNull nor an empty string.
    /// </summary>
    public Boolean HasMappedValue(FieldMappingWriter.MappingRow other)
    {
        var ret = false;

        if (!DbValueConverter.IsDbNull(other.Destination)
            && !string.IsNullOrEmpty((string)other.Destination))
            ret |= true;
        if (!DbValueConverter.IsDbNull(other.Source)
            && !string.IsNullOrEmpty((string)other.Source))
            ret |= true;
        return ret;
    }

    public void SetRow(MxInt32KeyBase key, Int32 position, String name, String source, String destination)
    {
        this.Row = FieldMappingWriter.CreateRow(key, position, name, source, destination);
    }

    /// <summary>
    /// This instance is the new state and other is the stored one. A mapped new row with no stored
    /// row is added, a new row without a mapping deletes the stored row, a row that Equals reports
    /// as different is modified, and a missing new row deletes the stored one.
    /// </summary>
    public void CompareWith(ref List<FieldMappingWriter.MappingRow> add
        , ref List<FieldMappingWriter.MappingRow> mod
        , ref List<FieldMappingWriter.MappingRow> del
        , FieldMapping2 other)
    {
        if (this.Row != null)
        {
            var otherRow = other.Row;

            if (otherRow == null)
            {
                if (this.HasMappedValue(this.Row))
                    EnsureList(ref add).Add(this.Row);
            }
            else if (!this.HasMappedValue(this.Row))
                EnsureList(ref del).Add(other.Row);
            else if (!this.Row.Equals(other.Row))
                EnsureList(ref mod).Add(this.Row);
        }
        else if (other.Row != null)
            EnsureList(ref del).Add(other.Row);
    }

    /// <summary>
    /// Here others is the new set and dict the stored set. Example: dict {1: source "x", 2: B} with
    /// others {1: source "y", 3: destination "z"} gives a modify for key 1 if the rows differ, an
    /// add for key 3 and a delete for key 2. With dict null, every mapped row in others is added.
    /// </summary>
    public static void ClassifyRows(ref List<FieldMappingWriter.MappingRow> add
        , ref List<FieldMappingWriter.MappingRow> mod
        , ref List<FieldMappingWriter.MappingRow> del
        , Dictionary<Int32, FieldMapping2> dict
        , Dictionary<Int32, FieldMapping2> others)
    {
        if (dict != null)
        {
            foreach (var kv in others)
            {
                FieldMapping2 other;

                if (!dict.TryGetValue(kv.Key, out other))
                {
                    if (kv.Value.HasMappedValue(kv.Value.Row))
                        EnsureList(ref add).Add(kv.Value.Row);
                    continue;
                }
                kv.Value.CompareWith(ref add, ref mod, ref del, other);
            }
            foreach (var kv in dict)
            {
                FieldMapping2 other;

                if (!others.TryGetValue(kv.Key, out other))
                    EnsureList(ref del).Add(kv.Value.Row);
            }
        }
        else foreach (var kv in others)
            {
                if (kv.Value.Row != null && kv.Value.HasMappedValue(kv.Value.Row))
                    EnsureList(ref add).Add(kv.Value.Row);
            }
    }

    /// <summary>
    /// Returns the list, creating it first when null, so callers can add straight onto a ref
    /// parameter.
    /// </summary>
    public static List<FieldMappingWriter.MappingRow> EnsureList(ref List<FieldMappingWriter.MappingRow> a)
    {
        if (a == null)
            a = new List<FieldMappingWriter.MappingRow>();
        return a;
    }
}
