/*
 * Maps schema fields onto the columns of one SQL table so the inherited clause builder can sort,
 * select and bind them. Incoming field names are lowercased and translated to physical column
 * names, and each column gets a typed DataColumn. Selected schema codes are bound to accessors.
 * OnBeforeBuild registers required fields ahead of the build. One key code spans two columns, and
 * it is handled that way both when sorting and when binding a key range. Every literal is read
 * from StringTableLoader by number, so matching depends on those table entries.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using static Valraria.Model.Access.ReadOption;
using Valraria.Model.Query;

internal class ImportTable : SqlClauseBuilder
{
  /// <summary>
  /// The table name defaults to "Import_Tbl" and is passed to the base together with a string-table
  /// entry.
  /// </summary>
  public ImportTable(IAccessContext context, SqlCommand command, string tableName = "Import_Tbl")
    : base(context, command, tableName, StringTableLoader.GetString(17144))
  { }

  #region Sort
  /// <summary>
  /// The key code that spans two columns becomes two order terms joined by a separator string, both
  /// in the same direction. FindOrAddField makes sure each column is part of the query. Every other
  /// code falls through to the base sort.
  /// </summary>
  internal override string BuildSortExpression(MxFieldSchema fieldSchema, FieldSortOrder sortOrder)
  {
    if (fieldSchema.Code.Equals((object)StringTableLoader.GetString(16879)))
    {
      return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(93434)), sortOrder.Direction)
        + StringTableLoader.GetString(30457)
        + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(93324)), sortOrder.Direction);
    }
    return base.BuildSortExpression(fieldSchema, sortOrder);
  }
  #endregion

  #region Column name
  protected override string ResolveColumnName(string name)
  {
    string vName = ModelHelpers.ToSysLower(name);
    if (vName == StringTableLoader.GetString(46830)) return StringTableLoader.GetString(33363);
    if (vName == StringTableLoader.GetString(46884) || vName == StringTableLoader.GetString(93330)) return StringTableLoader.GetString(93434);
    if (vName == StringTableLoader.GetString(46883) || vName == StringTableLoader.GetString(93348)) return StringTableLoader.GetString(93324);
    if (vName == StringTableLoader.GetString(46192)) return StringTableLoader.GetString(33707);
    if (vName == StringTableLoader.GetString(46094)) return StringTableLoader.GetString(33485);
    if (vName == StringTableLoader.GetString(17855) || vName == StringTableLoader.GetString(46235)) return StringTableLoader.GetString(46846);
    if (vName == StringTableLoader.GetString(29187) || vName == StringTableLoader.GetString(93354)) return StringTableLoader.GetString(93184);
    if (vName == StringTableLoader.GetString(93363)) return StringTableLoader.GetString(93193);
    if (vName == StringTableLoader.GetString(93375)) return StringTableLoader.GetString(93205);
    if (vName == StringTableLoader.GetString(93256) || vName == StringTableLoader.GetString(82374)) return StringTableLoader.GetString(93222);
    if (vName == StringTableLoader.GetString(93277)) return StringTableLoader.GetString(93227);
    if (vName == StringTableLoader.GetString(93281)) return StringTableLoader.GetString(57183);
    if (vName == StringTableLoader.GetString(93295)) return StringTableLoader.GetString(57189);
    if (vName == StringTableLoader.GetString(93297)) return StringTableLoader.GetString(32561);
    if (vName == StringTableLoader.GetString(93304)) return StringTableLoader.GetString(57199);
    if (vName == StringTableLoader.GetString(44003)) return StringTableLoader.GetString(43960);
    return null;
  }

  /// <summary>
  /// These five codes map straight to a column and skip name lookup. Any other code is resolved
  /// through ResolveColumnName using its ID, which may return null.
  /// </summary>
  protected override string FormatValue(MxFieldSchema fieldSchema)
  {
    if (fieldSchema.Code.Equals((object)StringTableLoader.GetString(54522))) return StringTableLoader.GetString(33485);
    if (fieldSchema.Code.Equals((object)StringTableLoader.GetString(54517))) return StringTableLoader.GetString(33707);
    if (fieldSchema.Code.Equals((object)StringTableLoader.GetString(93247))) return StringTableLoader.GetString(93205);
    if (fieldSchema.Code.Equals((object)StringTableLoader.GetString(91087))) return StringTableLoader.GetString(93222);
    if (fieldSchema.Code.Equals((object)StringTableLoader.GetString(91093))) return StringTableLoader.GetString(93227);
    return ResolveColumnName(fieldSchema.Code.ID);
  }
  #endregion

  public override void OnBeforeBuild(bool includeAll = false)
  {
    RequireField(StringTableLoader.GetString(46830));
    RequireField(StringTableLoader.GetString(46884));
    RequireField(StringTableLoader.GetString(46883));
    if (!includeAll) return;
    RequireField(StringTableLoader.GetString(46094));
    RequireField(StringTableLoader.GetString(46192));
    RequireField(StringTableLoader.GetString(17855));
    RequireField(StringTableLoader.GetString(29187));
    RequireField(StringTableLoader.GetString(93363));
    RequireField(StringTableLoader.GetString(82374));
    RequireField(StringTableLoader.GetString(93277));
    RequireField(StringTableLoader.GetString(93281));
    RequireField(StringTableLoader.GetString(93295));
    RequireField(StringTableLoader.GetString(93297));
    RequireField(StringTableLoader.GetString(93304));
    RequireField(StringTableLoader.GetString(93375));
  }

  #region Field
  /// <summary>
  /// Dispatches on a resolved column name and chooses the SQL type and boolean flag. The last
  /// argument is 12, 24, 255 or 80 for most VarChar columns and -1 otherwise. Every name that
  /// ResolveColumnName can return has a branch here.
  /// </summary>
  protected override SecureRecordBase.DataColumn CreateField(string name, int ordinal)
  {
    if (name == StringTableLoader.GetString(33363) || name == StringTableLoader.GetString(93324))
      return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, name, ordinal, SqlDbType.Int, false, -1);
    if (name == StringTableLoader.GetString(57199) || name == StringTableLoader.GetString(93205)
      || name == StringTableLoader.GetString(32561) || name == StringTableLoader.GetString(57183)
      || name == StringTableLoader.GetString(57189))
      return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, name, ordinal, SqlDbType.Int, true, -1);
    if (name == StringTableLoader.GetString(93184))
      return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, name, ordinal, SqlDbType.SmallInt, false, -1);
    if (name == StringTableLoader.GetString(33485))
      return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, name, ordinal, SqlDbType.VarChar, false, 12);
    if (name == StringTableLoader.GetString(93434))
      return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, name, ordinal, SqlDbType.VarChar, false, 24);
    if (name == StringTableLoader.GetString(46846))
      return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, name, ordinal, SqlDbType.VarChar, false, 255);
    if (name == StringTableLoader.GetString(93193))
      return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, name, ordinal, SqlDbType.VarChar, false, -1);
    if (name == StringTableLoader.GetString(33707))
      return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, name, ordinal, SqlDbType.DateTime, false, -1);
    if (name == StringTableLoader.GetString(93227) || name == StringTableLoader.GetString(93222))
      return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, name, ordinal, SqlDbType.DateTime, true, -1);
    // This column's source is not the table context. It is a TypedAliasedName fetched or created
    // under a fixed key by CreateDefaultLookupReference, and a fixed column name with VarChar
    // length 80 is read from it.
    if (name == StringTableLoader.GetString(43960))
      return new SecureRecordBase.DataColumn(
        (SecureRecordBase.NamedSource)GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(43150), CreateDefaultLookupReference),
        StringTableLoader.GetString(43152), ordinal, SqlDbType.VarChar, false, 80);
    // Any name without a branch throws, so a new alias added to ResolveColumnName needs a matching
    // branch here.
    throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), name));
  }

  /// <summary>
  /// The schema argument is ignored and only the resolved name decides the column.
  /// </summary>
  protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema fieldSchema, string name, int ordinal)
  { return CreateField(name, ordinal); }

  /// <summary>
  /// Two fixed strings are combined with an expression formatted from this table's alias or name,
  /// the reference name and the key column, in that order.
  /// </summary>
  protected SecureRecordBase.TypedAliasedName CreateLookupReference(string name, string keyColumn)
  {
    return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(43081), name,
      string.Format(StringTableLoader.GetString(43103), ClauseContext.AliasOrName, name, keyColumn));
  }

  /// <summary>
  /// The key column is fixed to the one CreateField defines as VarChar 12.
  /// </summary>
  private SecureRecordBase.TypedAliasedName CreateDefaultLookupReference(string name)
  { return CreateLookupReference(name, StringTableLoader.GetString(33485)); }
  #endregion

  #region Binding
  /// <summary>
  /// Three codes are bound here. The two-column key uses the same two names that the sort path
  /// resolves, so both stay consistent. Every other code goes to the base. A null from any branch,
  /// base included, throws with the code in the message.
  /// </summary>
  internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema fieldSchema, IScope scope)
  {
    SecureRecordBase.ColumnBinding vBinding;
    if (fieldSchema.Code.Equals((object)StringTableLoader.GetString(16879)))
      vBinding = BuildEntityKeyRange<ImportKey>((KeySchema)fieldSchema, StringTableLoader.GetString(46884), StringTableLoader.GetString(46883));
    else if (fieldSchema.Code.Equals((object)StringTableLoader.GetString(16462)))
      vBinding = CreateStringColumn((StringSchema)fieldSchema);
    else if (fieldSchema.Code.Equals((object)StringTableLoader.GetString(30009)))
      vBinding = CreateInt32KeyAccessorDefault<FavoriteListKey>((MxInt32KeySchema)fieldSchema);
    else
      vBinding = base.ResolveFieldType(fieldSchema, scope);
    if (vBinding == null)
      throw new NotImplementedException(string.Format(StringTableLoader.GetString(91100), fieldSchema.Code));
    return vBinding;
  }

  /// <summary>
  /// Binds through GetOrAddField with the flag true, using a name that resolves to the VarChar 255
  /// column. DefaultValue is set to an empty string.
  /// </summary>
  internal StringAccessor CreateStringColumn(StringSchema stringSchema)
  {
    return new StringAccessor(StringTableLoader.GetString(16462), GetOrAddField(StringTableLoader.GetString(17855), true)) { DefaultValue = "" };
  }
  #endregion

  /// <summary>
  /// A pure pass-through to the base, kept as an override point.
  /// </summary>
  protected override void AppendFieldClause(StringBuilder builder, FieldClause clause)
  { base.AppendFieldClause(builder, clause); }
}
