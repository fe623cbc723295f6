/*
 * Maps calendar record fields to SQL columns for the clause builder and converts a few composite
 * fields to and from their stored form. ResolveColumnName, FormatValue and CreateField translate
 * logical field names to shared column constants, including aliases such as Status, Activity,
 * Color, Recurrent, Repeats and Updated, so several names land on one column. ResolveFieldType
 * hands three field codes to nested bindings. Two of them pack legend lists into the one "@legend"
 * text column as "key,color,T;" entries. The third stores a key across four columns. AppendUidKey
 * queries those four columns with the same fixed values the key binding writes, so a stored key
 * can be found again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Valraria.Model;
using Valraria.Model.Query;

internal class FieldBinder : SqlClauseBuilder
{
  /// <summary>
  /// Returns a custom binding for the two legend lists and the key field. "Legend" gets no binding
  /// at all (null), and any other code falls through to the base resolution. Each binding
  /// constructor registers its columns on this builder through GetOrAddField.
  /// </summary>
  internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema c, IScope d)
  {
    if (c.Code.Equals("CalendarLegendUser"))
    {
      return new CalendarLegendUserBinding(this);
    }
    else if (c.Code.Equals("CalendarLegendLocation"))
    {
      return new CalendarLegendLocationBinding(this);
    }
    else if (c.Code.Equals(CalendarUserKeys.Key))
    {
      return new CalendarLegendKeyBinding(this);
    }
    else if (c.Code.Equals("Legend"))
    {
      return null;
    }

    return base.ResolveFieldType(c, d);
  }

  /// <summary>
  /// Fixes the table to the calendar table; the trailing string is passed to the base unchanged,
  /// "N" when omitted.
  /// </summary>
  public FieldBinder(IAccessContext c, SqlCommand d, string e = "N") : base(c, d, ModelHelpers.calendar_TABLENAME, e)
  {
  }

  protected override string ResolveColumnName(string c)
  {
    // Matching is on the lowered name, so "GMTStartTime" and "gmtstarttime" resolve alike. Pairs
    // of names share a column: "status" and "uid" both give the sync key column, for example. An
    // unknown name gives null.
    string d = ModelHelpers.ToSysLower(c);

    switch (d)
    {
        case "parent": return ModelHelpers.calendar_parent_FIELD;
        case "gmtstarttime": return ModelHelpers.calendar_gmtstarttime_FIELD;
        case "gmtendtime": return ModelHelpers.calendar_gmtendtime_FIELD;
        case "uid":
        case "status": return ModelHelpers.calendar_synckey_FIELD;
        case "combinedid":
        case "activity": return ModelHelpers.calendar_combinedid_FIELD;
        case "gid":
        case "color": return ModelHelpers.calendar_gid_FIELD;
        case "wfinstance":
        case "recurrent": return ModelHelpers.calendar_wfinstance_FIELD;
        case "priority": return ModelHelpers.calendar_priority_FIELD;
        case "legend":
        case "repeats": return "@legend";
        case "activityuid": return ModelHelpers.calendar_activityuid_FIELD;
        case "location": return ModelHelpers.calendar_location_FIELD;
        case "owner": return ModelHelpers.calendar_owner_FIELD;
        case "tsupdated":
        case "updated": return ModelHelpers.calendar_tsupdated_FIELD;
        default: return null;
    }
  }

  protected override string FormatValue(MxFieldSchema c)
  {
    // The alias codes are checked first and map straight to their columns. Every other field goes
    // through ResolveColumnName on its code ID, which may return null.
    if (c.Code.Equals("Status")) return ModelHelpers.calendar_synckey_FIELD;
    else if (c.Code.Equals("Activity")) return ModelHelpers.calendar_combinedid_FIELD;
    else if (c.Code.Equals("Color")) return ModelHelpers.calendar_gid_FIELD;
    else if (c.Code.Equals("Recurrent")) return ModelHelpers.calendar_wfinstance_FIELD;
    else if (c.Code.Equals("Repeats")) return "@legend";
    else if (c.Code.Equals("Updated")) return ModelHelpers.calendar_tsupdated_FIELD;
    return ResolveColumnName(c.Code.ID); 
  }

  public override void OnBeforeBuild(bool c = false)
  {
    // The parent column is required on every build; the rest are required only when the flag is
    // true.
    RequireField(ModelHelpers.calendar_parent_FIELD);

    if (!c)
    {
      return;
    }

    RequireField(ModelHelpers.calendar_gmtstarttime_FIELD);
    RequireField(ModelHelpers.calendar_gmtendtime_FIELD);
    RequireField(ModelHelpers.calendar_synckey_FIELD);
    RequireField(ModelHelpers.calendar_combinedid_FIELD);
    RequireField(ModelHelpers.calendar_gid_FIELD);
    RequireField(ModelHelpers.calendar_wfinstance_FIELD);
    RequireField(ModelHelpers.calendar_priority_FIELD);
    // Repeats and Updated are passed as aliases; CreateField maps them to the "@legend" and
    // updated-timestamp columns.
    RequireField("Repeats");
    RequireField(ModelHelpers.calendar_activityuid_FIELD);
    RequireField(ModelHelpers.calendar_location_FIELD);
    RequireField(ModelHelpers.calendar_owner_FIELD);
    RequireField("Updated");
  }

  protected override SecureRecordBase.DataColumn CreateField(string name, int ordinal)
  {
    // Null or empty names are rejected before the switch.
    if (string.IsNullOrEmpty(name)){
      throw new NotImplementedException(string.Format("The field name {0} need to be start with @", name));
    }
    
    // Alias labels build the column under its canonical name, so "Color" and the gid constant
    // yield the same column name. Case labels require the ModelHelpers names to be compile-time
    // constants, distinct from each other and from the literal aliases. The last argument is -1
    // for numeric and date types and a text length otherwise, e.g. 2048 for the legend text. Any
    // name not listed throws.
    switch (name)
    {
        case ModelHelpers.calendar_parent_FIELD: return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, false, -1);
        case ModelHelpers.calendar_gmtstarttime_FIELD:
        case ModelHelpers.calendar_gmtendtime_FIELD: return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Decimal, true, -1);
        case "Status":
        case ModelHelpers.calendar_synckey_FIELD: return new SecureRecordBase.DataColumn(ClauseContext, ModelHelpers.calendar_synckey_FIELD, ordinal, SqlDbType.VarChar, false, 32);
        case "Activity":
        case ModelHelpers.calendar_combinedid_FIELD: return new SecureRecordBase.DataColumn(ClauseContext, ModelHelpers.calendar_combinedid_FIELD, ordinal, SqlDbType.VarChar, false, 32);
        case "Color":
        case ModelHelpers.calendar_gid_FIELD: return new SecureRecordBase.DataColumn(ClauseContext, ModelHelpers.calendar_gid_FIELD, ordinal, SqlDbType.VarChar, false, 32);
        case "Recurrent":
        case ModelHelpers.calendar_wfinstance_FIELD: return new SecureRecordBase.DataColumn(ClauseContext, ModelHelpers.calendar_wfinstance_FIELD, ordinal, SqlDbType.VarChar, false, 32);
        case ModelHelpers.calendar_priority_FIELD: return new SecureRecordBase.DataColumn(ClauseContext, ModelHelpers.calendar_priority_FIELD, ordinal, SqlDbType.Int, true, -1);
        case "Repeats":
        case "@legend": return new SecureRecordBase.DataColumn(ClauseContext, "@legend", ordinal, SqlDbType.VarChar, true, 2048);
        case ModelHelpers.calendar_owner_FIELD: return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.Int, true, -1);
        case ModelHelpers.calendar_activityuid_FIELD: return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, false, 64);
        case ModelHelpers.calendar_location_FIELD: return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, SqlDbType.VarChar, false, 250);
        case "Updated":
        case ModelHelpers.calendar_tsupdated_FIELD: return new SecureRecordBase.DataColumn(ClauseContext, ModelHelpers.calendar_tsupdated_FIELD, ordinal, SqlDbType.DateTime, false, -1);
        default: throw new NotImplementedException(string.Format("The field name {0} not implemented.", name));

    }
  }

  protected override void AppendFieldClause(StringBuilder c, FieldClause d)
  {
    // Only UidKeyClause gets calendar-specific SQL; all other clause kinds use the base rendering.
    if (d is UidKeyClause)
    {
        AppendUidKeyClause(c, (UidKeyClause)d);
    }
    else
    {
        base.AppendFieldClause(c, d);
    }
  }

  protected void AppendUidKeyClause(StringBuilder c, UidKeyClause d)
  {
    // Exactly one key is supported; an empty clause or one with two or more keys throws
    // NotSupportedValue.
    if (d.Count == 1)
    {
        AppendUidKey(c, d.Items[0]);
    }
    else
    {
      throw new SqlFieldQueryException(ErrorCode.NotSupportedValue, d);
    }
  }

  protected void AppendUidKey(StringBuilder c, UidKey d)
  {
    // Builds four column=parameter equality tests joined with AND, each value bound as a command
    // parameter rather than inlined. The values are: sync key "", combined id the key's Uid, gid
    // "0", and workflow instance NoParentKey.NoParent. These are exactly the values
    // CalendarLegendKeyBinding.WriteFrom stores, so changing one side means changing the other.
    List<string> e = new List<string>();

    SecureRecordBase.DataColumn f = FindOrAddField(ModelHelpers.calendar_synckey_FIELD);
    e.Add(string.Format("{0}={1}", f.Name, AddParameterForField(Command, f, "", null)));

    SecureRecordBase.DataColumn i = FindOrAddField(ModelHelpers.calendar_combinedid_FIELD);
    e.Add(string.Format("{0}={1}", i.Name, AddParameterForField(Command, i, d.Uid, null)));

    SecureRecordBase.DataColumn k = FindOrAddField(ModelHelpers.calendar_gid_FIELD);
    e.Add(string.Format("{0}={1}", k.Name, AddParameterForField(Command, k, "0", null)));

    SecureRecordBase.DataColumn l = FindOrAddField(ModelHelpers.calendar_wfinstance_FIELD);
    e.Add(string.Format("{0}={1}", l.Name, AddParameterForField(Command, l, NoParentKey.NoParent, null)));

    AppendJoinedClauses(c, " AND ", false, e);
  }

  internal class CalendarLegendUserBinding : SecureRecordBase.BindingCollection
  {
      public SecureRecordBase.DataColumn Column2;

      public CalendarLegendUserBinding(
        FieldBinder s)
        : base("CalendarLegendUser")
      {
          Column2 = s.GetOrAddField("@legend", true);
      }

    public override void ReadInto(Func<int, object> d, IValue c)
    {
      CalendarLegendUserEnumField e = c as CalendarLegendUserEnumField;

      // Parses entries of the form "key,color,flag;". For "42,FF,T;7,00AA00,F" the result is two
      // items: key 42 with color "0000FF", visible; and key 7 with color "00AA00", hidden. Entries
      // without exactly three non-empty parts, such as "42,,T", are skipped silently. Any flag
      // other than "T" reads as hidden.
      string f = SecureRecordBase.DataColumn.ReadString(d, Column2, null);

      if (!string.IsNullOrEmpty(f))
      {
        var h = f.Split(";".ToArray(), StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < h.Length; i++)
        {
          // Only ',' splits anything here, since ';' was already removed by the outer split.
          var j = h[i].Split(",;".ToArray(), StringSplitOptions.RemoveEmptyEntries);

          if (j.Length == 3)
          {
            var k = j[0];
            var l = j[1];
            var m = j[2] == "T";

            // Short colors are left-padded with zeros to six characters; longer ones are kept as
            // is.
            if (l.Length < 6)
            {
              l = l.PadLeft(6, '0');
            }

            var o = e.Schema.Item.CreateObject<CalendarLegendUser>();

            o.Property<BooleanFieldValue>(nameof(CalendarLegendUser.Visible)).Value = m;
            o.Property<StringValue>(nameof(CalendarLegendUser.Color)).Value = l;
            o.Property<UserKey>(CalendarUserKeys.Key).Assign(k);

            e.Add(o);
          }
        }
      }
    }

    public override void WriteFrom(Action<int, object> d, IValue c)
    {
      CalendarLegendUserEnumField e = c as CalendarLegendUserEnumField;

      StringBuilder f = new StringBuilder();

      // Only items with key, color and visibility all set are written, so a partially filled item
      // is dropped from the stored text. Keys and colors must not contain ',' or ';', as ReadInto
      // splits on them.
      foreach (CalendarLegendUser op in e)
      {
        if (op.HasPropertyValue(CalendarUserKeys.Key) &&
          op.HasPropertyValue(nameof(CalendarLegendUser.Color)) &&
          op.HasPropertyValue(nameof(CalendarLegendUser.Visible)))
        {
          f.Append(op.Property<UidKey>(CalendarUserKeys.Key).Uid);
          f.Append(",");

          f.Append(op.Property<StringValue>(nameof(CalendarLegendUser.Color)).Value);
          f.Append(",");

          f.Append(op.Property<BooleanFieldValue>(nameof(CalendarLegendUser.Visible)).Value ? "T" : "F");
          f.Append(";");
        }
      }

      // The same text goes to the column by ordinal and then to the base write as a StringValue.
      // An empty list writes an empty string, which ReadInto turns back into no items.
      d(Column2.Ordinal, f.ToString());

      base.WriteFrom(d, new StringValue(f.ToString()));
    }
  }

  internal class CalendarLegendLocationBinding : SecureRecordBase.BindingCollection
  {
      public SecureRecordBase.DataColumn Column3;

      public CalendarLegendLocationBinding(
        FieldBinder s)
        : base("CalendarLegendLocation")
      {
          Column3 = s.GetOrAddField("@legend", true);
      }

    public override void ReadInto(Func<int, object> d, IValue c)
    {
      CalendarLegendLocationEnumField e = c as CalendarLegendLocationEnumField;

      string f = SecureRecordBase.DataColumn.ReadString(d, Column3, null);

      if (!string.IsNullOrEmpty(f))
      {
        var h = f.Split(";".ToArray(), StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < h.Length; i++)
        {
          var j = h[i].Split(",;".ToArray(), StringSplitOptions.RemoveEmptyEntries);

          if (j.Length == 3)
          {
            var k = j[0];
            var l = j[1];
            var m = j[2] == "T";

            if (l.Length < 6)
            {
              l = l.PadLeft(6, '0');
            }

            var o = e.Schema.Item.CreateObject<CalendarLegendLocation>();

            o.Property<BooleanFieldValue>(nameof(CalendarLegendLocation.Visible)).Value = m;
            o.Property<StringValue>(nameof(CalendarLegendLocation.Color)).Value = l;
            o.Property<LocationKey>(CalendarUserKeys.Key).Assign(k);

            e.Add(o);
          }
        }
      }
    }

    public override void WriteFrom(Action<int, object> d, IValue c)
    {
      CalendarLegendLocationEnumField e = c as CalendarLegendLocationEnumField;

      StringBuilder f = new StringBuilder();

      foreach (CalendarLegendLocation op in e)
      {
        // nameof gives only the member name, so "Color" and "Visible" taken from
        // CalendarLegendUser match the location item's properties.
        if (op.HasPropertyValue(CalendarUserKeys.Key) &&
          op.HasPropertyValue(nameof(CalendarLegendUser.Color)) &&
          op.HasPropertyValue(nameof(CalendarLegendUser.Visible)))
        {
          f.Append(op.Property<LocationKey>(CalendarUserKeys.Key).Uid);
          f.Append(",");

          f.Append(op.Property<StringValue>(nameof(CalendarLegendUser.Color)).Value);
          f.Append(",");

          f.Append(op.Property<BooleanFieldValue>(nameof(CalendarLegendUser.Visible)).Value ? "T" : "F");
          f.Append(";");
        }
      }

      d(Column3.Ordinal, f.ToString());

      base.WriteFrom(d, new StringValue(f.ToString()));
    }
  }

  /// <summary>
  /// Stores a calendar key across four columns; only the combined id column carries the key's Uid.
  /// </summary>
  internal class CalendarLegendKeyBinding : SecureRecordBase.BindingCollection
  {
    public SecureRecordBase.DataColumn IdColumn;
    public SecureRecordBase.DataColumn ValueColumn;
    public SecureRecordBase.DataColumn StartColumn;
    public SecureRecordBase.DataColumn EndColumn;

    public CalendarLegendKeyBinding(
      FieldBinder s)
      : base(CalendarUserKeys.Key)
    {
      IdColumn = s.GetOrAddField(ModelHelpers.calendar_synckey_FIELD, true);
      ValueColumn = s.GetOrAddField(ModelHelpers.calendar_combinedid_FIELD, true);
      StartColumn = s.GetOrAddField(ModelHelpers.calendar_gid_FIELD, true);
      EndColumn = s.GetOrAddField(ModelHelpers.calendar_wfinstance_FIELD, true);
    }

    /// <summary>
    /// Reading takes the Uid from the combined id column alone; the other three columns are not
    /// read.
    /// </summary>
    public override void ReadInto(Func<int, object> d, IValue c)
    {
      (c as CalendarLegendKey).Assign(SecureRecordBase.DataColumn.ReadString(d, ValueColumn, null));
    }

    public override void WriteFrom(Action<int, object> d, IValue c)
    {
      CalendarLegendKey e = c as CalendarLegendKey;

      // These fixed values must match those AppendUidKey compares against, or queries by key will
      // not find rows written here.
      SecureRecordBase.DataColumn.SetStringColumn("", IdColumn, d);
      SecureRecordBase.DataColumn.SetStringColumn(e.Uid, ValueColumn, d);
      SecureRecordBase.DataColumn.SetStringColumn("0", StartColumn, d);
      SecureRecordBase.DataColumn.SetStringColumn(NoParentKey.NoParent, EndColumn, d);
    }
  }
}
