/*
 * Holds the column setup rows produced for one column definition and works out how they differ
 * from an earlier set. LoadFromParser fills the rows from the definition's template by way of a
 * parser, or reapplies title, width and flags to rows already present. CompareWith sorts a single
 * group's rows into inserted, updated and deleted lists by field code, and MergeGroups does the
 * same across dictionaries of groups keyed by int. The three result lists are created lazily via
 * EnsureList, so any of them can still be null after a merge if nothing was added.
 */
#nullable enable
using System.Linq;
using System.Collections.Generic;
using Valraria.Model;

class ColumnSetupGroup
{
	public ColumnDefSchema Schema { get; protected set; }

	public int ColumnIndex { get; protected set; }

	/// <summary>
	/// Public and assignable, which is why ClearColumns guards against null.
	/// </summary>
	public List<ColumnSetupStore.ColumnSetupRow> Columns = new List<ColumnSetupStore.ColumnSetupRow>(16);

	public ColumnSetupGroup(ColumnDefSchema schema, int columnIndex)
	{
		Schema = schema;
		ColumnIndex = columnIndex;
	}

    public void ClearColumns()
    {
        if (Columns == null)
            return;

        Columns.Clear();
    }

	/// <summary>
	/// Copies every row through CloneRecord so edits to the clone leave the source rows untouched;
	/// Schema and ColumnIndex are shared.
	/// </summary>
	public ColumnSetupGroup Clone() => new ColumnSetupGroup(Schema, ColumnIndex)
	{
		Columns = new List<ColumnSetupStore.ColumnSetupRow>(Columns.Select(f => f.CloneRecord()))
	};

	public void LoadFromParser(int colIndex, IColumnDefObject cd, Parser parser)
	{
		// With a template, the rows are rebuilt from scratch; without one, the existing rows keep
		// their field codes and only their properties are refreshed.
		if (cd.HasPropertyValue(Schema.Template))
		{
			Columns.Clear();
			var template = cd.Property<IStringValue>(Schema.Template).Value;
			parser.Parse(template);

			// Update fields array
			foreach (var fc in parser.FieldCodes)
			{
				var fieldCode = fc;
				var fdef = ColumnSetupStore.CreateRecord(colIndex, ColumnIndex);
				fdef.FieldCode = fieldCode.Key;
				// A zero value leaves FieldRef at whatever CreateRecord set.
				if (fc.Value != 0)
					fdef.FieldRef = fc.Value;
				fdef.ColumnTemplate = template;

				ApplyProperties(cd, fdef);
				Columns.Add(fdef);
			}
		}
		else // custom column def
		{
			foreach (var fld in Columns)
				ApplyProperties(cd, fld);
		}
	}

    /// <summary>
    /// Example: old rows A (width 10) and B, new rows A (width 20) and C; A goes to updated with
    /// the old RecordId, C to inserted, B to deleted.
    /// </summary>
    public void CompareWith(ref List<ColumnSetupStore.ColumnSetupRow> inserted,
                            ref List<ColumnSetupStore.ColumnSetupRow> updated,
                            ref List<ColumnSetupStore.ColumnSetupRow> deleted,
                            ColumnSetupGroup oci)
    {
        bool mutated = false;
        foreach (var nc in Columns)
        {
            bool found = false;
            mutated = false;
            foreach (var oc in oci.Columns)
            {
                // IsSameColumn also compares FieldCode, so the first old row sharing the field
                // code decides the outcome: identical rows are skipped, otherwise the row is an
                // update.
                if (IsSameColumn(nc, oc))
                {
                    mutated = true;
                    break;
                }
                if (object.Equals(nc.FieldCode, oc.FieldCode))
                {
                    found = true;
                    // Reusing the old RecordId makes the update target the existing database row.
                    nc.RecordId = (int)oc.RecordId;
                    ColumnSetupGroup.EnsureList(ref updated).Add(nc); // new field template & header
                    break;
                }
            }
            if (found)
                continue;

            if (mutated)
                continue;

            ColumnSetupGroup.EnsureList(ref inserted).Add(nc);
        }

        // Old rows whose field code appears nowhere in the new rows are the ones to delete.
        foreach (var pc in oci.Columns)
        {
            bool found = false;
            foreach (var nc in Columns)
                if (object.Equals(pc.FieldCode, nc.FieldCode))
                {
                    found = true;
                    break;
                }

            if (!found)
                ColumnSetupGroup.EnsureList(ref deleted).Add(pc);
        }
    }

    public static void MergeGroups(ref List<ColumnSetupStore.ColumnSetupRow> inserted,
                                   ref List<ColumnSetupStore.ColumnSetupRow> updated,
                                   ref List<ColumnSetupStore.ColumnSetupRow> deleted,
                                   Dictionary<int, ColumnSetupGroup> oldColumnDef,
                                   Dictionary<int, ColumnSetupGroup> newColumnDef)
    {
        // If new CD and old CD exist, do comparison,
        // otherwise new CD will be saved as a new CD
        if (oldColumnDef != null)
        {
            // newColumnDef must not be null; only oldColumnDef is checked.
            foreach (var ci in newColumnDef)
            {
                ColumnSetupGroup oci;
                if (!oldColumnDef.TryGetValue(ci.Key, out oci))
                {
                    // New ColumnDef will be added to inserted list
                    ColumnSetupGroup.EnsureList(ref inserted).AddRange(ci.Value.Columns);
                    continue;
                }
                ci.Value.CompareWith(ref inserted, ref updated, ref deleted, oci);
            }
            // All deleted
            foreach (var ci in oldColumnDef)
            {
                ColumnSetupGroup nci;
                if (!newColumnDef.TryGetValue(ci.Key, out nci))
                    ColumnSetupGroup.EnsureList(ref deleted).AddRange(ci.Value.Columns);
            }
        }
        else
        {
            foreach (var cdef in newColumnDef)
                ColumnSetupGroup.EnsureList(ref inserted).AddRange(cdef.Value.Columns);
        }
    }

    /// <summary>
    /// Allocates the list on first use and writes it back through ref, so callers see the new list.
    /// </summary>
    public static List<ColumnSetupStore.ColumnSetupRow> EnsureList(ref List<ColumnSetupStore.ColumnSetupRow> field)
    {
        if (field == null)
            field = new List<ColumnSetupStore.ColumnSetupRow>();
        return field;
    }

    public bool IsSameColumn(ColumnSetupStore.ColumnSetupRow l, ColumnSetupStore.ColumnSetupRow r)
    {
        return object.Equals(l.FieldCode, r.FieldCode) &&
                object.Equals(l.ColumnHeader, r.ColumnHeader) &&
                object.Equals(l.ColumnWidth, r.ColumnWidth) &&
                object.Equals(l.ColumnTemplate, r.ColumnTemplate) &&
                object.Equals(l.ColumnFlags, r.ColumnFlags);
    }

    public void ApplyProperties(IColumnDefObject cd, ColumnSetupStore.ColumnSetupRow fdef)
    {
        if (cd.HasPropertyValue(Schema.Title))
            fdef.ColumnHeader = cd.Property<IStringValue>(Schema.Title).Value;

        if (cd.HasPropertyValue(Schema.Width))
            fdef.ColumnWidth = cd.Property<IIntegerValue>(Schema.Width).Value;

        // Flags are always reset, becoming an empty string when the property is absent, whereas
        // header and width keep their previous values.
        string flags = "";
        if (cd.HasPropertyValue(Schema.ColumnFlags))
            flags += cd.Property<IStringValue>(Schema.ColumnFlags).Value;
        fdef.ColumnFlags = flags;
    }

    public static int ParseColumnIndex(string val)
    {
        // Drops the first character and parses the rest, so "x12" gives 12; a string of length
        // zero or one throws.
        return int.Parse(val.Substring(1));
    }
}
