/*
 * Maps the field schemas of column setup records to SQL columns and builds the WHERE clause used
 * to read them. ResolveFieldType chooses a value binding for each field schema: a key accessor, an
 * entity type reader, a four-column access binding, no binding for some codes, or the base
 * handling. ResolveColumnName and FormatValue turn field codes into column names. CreateField
 * gives each column its SQL type, nullability and size. ToSqlWithOption combines the caller's
 * clause with a current-user restriction unless the context has ImGod set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

internal class ColumnSetupSqlMapper : SqlClauseBuilder
{
  /// <summary>
  /// Converts the stored entry-type integer into an entity type value when reading; WriteFrom
  /// throws NotSupportedException, so this binding is read-only.
  /// </summary>
  internal class EntityTypeValueReader : ColumnValueWriter
  {
    public EntityTypeValueReader(EntityTypeSchema schema, SecureRecordBase.DataColumn column) : base (schema, column)
    {
    }

    public override void ReadInto(Func<int, object> reader, IValue value)
    {
      var rint = value as RefIntegerField;
      object dbval = reader(Column.Ordinal);

      // db null?
      if (DBNull.Value.Equals(dbval))
      {
        // A database null falls back to the schema default when one is set; without a default, the
        // read fails with a cast exception.
        if (DefaultValue != null)
        {
          rint.Value = DefaultValue.Value;
        }
        else
        {
          throw new MxInvalidCastException(dbval, StringTableLoader.GetString(116713), null);
        }
      }
      else
      {
        // A non-null value is first converted to Int32 and then mapped from entry type to entity
        // type.
        rint.Value = ColumnSetupSchema.EntryTypeToEntityType(SecureRecordBase.DataColumn.ToInt32Value(dbval, null));
      }
    }

    public override void WriteFrom(Action<int, object> writer, IValue value)
    {
      throw new NotSupportedException();
    }
  }

  public ColumnSetupSqlMapper(IAccessContext context, SqlCommand sqlCommand, string columnSchemaCode = "T") : base (context, sqlCommand, StringTableLoader.GetString(115285), columnSchemaCode)
  {
  }

  /// <summary>
  /// Checks run in order: key schemas are matched by type before any code comparison. Two codes
  /// return null, so they get no binding from this mapper.
  /// </summary>
  internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema schema, IScope scope)
  {
    if (schema is MxInt32KeySchema)
    {
      return new Int32KeyAccessor<ColumnSetupKey>(schema.Code.ID, GetOrAddFieldBySchema(schema, true), false);
    }
    if (schema.Code.Equals(StringTableLoader.GetString(16875)))
    {
      return null;
    }
    if (schema.Code.Equals(StringTableLoader.GetString(89460)))
    {
      return CreateEntityTypeSetup((EntityTypeSchema)schema);
    }
    if (schema.Code.Equals(StringTableLoader.GetString(29978)))
    {
      return CreateSecAccessBinding((SecAccess2LvlSchema)schema);
    }
    if (schema.Code.Equals(StringTableLoader.GetString(54873)))
    {
      return null;
    }
    return base.ResolveFieldType(schema, scope);
  }

  internal SecureRecordBase.ColumnBinding CreateEntityTypeSetup(EntityTypeSchema schema)
  {
    return new EntityTypeValueReader(schema, GetOrAddFieldBySchema(schema, true));
  }

  /// <summary>
  /// One field is backed by four separate columns, each registered through GetOrAddField under its
  /// own code.
  /// </summary>
  private SecureRecordBase.ColumnBinding CreateSecAccessBinding(SecAccess2LvlSchema schema)
  {
    return new SecureRecordBase.ColumnAccessBinding(schema.Code.ID,
      GetOrAddField(StringTableLoader.GetString(46756), true),
      GetOrAddField(StringTableLoader.GetString(49812), true),
      GetOrAddField(StringTableLoader.GetString(46314), true),
      GetOrAddField(StringTableLoader.GetString(46305), true));
  }

  /// <summary>
  /// The lookup uses the code lowercased by ModelHelpers.ToSysLower, so the case of the incoming
  /// code does not matter. An unknown code yields null rather than an exception. Two different keys
  /// map to the same column name.
  /// </summary>
  protected override string ResolveColumnName(string code)
  {
    string key = ModelHelpers.ToSysLower(code);

    if (key == StringTableLoader.GetString(46830))   return StringTableLoader.GetString(33363);
    if (key == StringTableLoader.GetString(41054))   return StringTableLoader.GetString(33732);
    if (key == StringTableLoader.GetString(46814))   return StringTableLoader.GetString(33748);
    if (key == StringTableLoader.GetString(115290))  return StringTableLoader.GetString(115318);
    if (key == StringTableLoader.GetString(115299))  return StringTableLoader.GetString(115327);
    if (key == StringTableLoader.GetString(52229))   return StringTableLoader.GetString(18395);
    if (key == StringTableLoader.GetString(46097))   return StringTableLoader.GetString(43934);
    if (key == StringTableLoader.GetString(49812))   return StringTableLoader.GetString(43934);
    if (key == StringTableLoader.GetString(46756))   return StringTableLoader.GetString(36174);
    if (key == StringTableLoader.GetString(46305))   return StringTableLoader.GetString(34389);
    if (key == StringTableLoader.GetString(46314))   return StringTableLoader.GetString(34398);
    if (key == StringTableLoader.GetString(46725))   return StringTableLoader.GetString(33634);
    if (key == StringTableLoader.GetString(46094))   return StringTableLoader.GetString(33485);
    if (key == StringTableLoader.GetString(77704))   return StringTableLoader.GetString(77754);
    if (key == StringTableLoader.GetString(77797))   return StringTableLoader.GetString(77720);
    if (key == StringTableLoader.GetString(66151))   return StringTableLoader.GetString(26307);
    if (key == StringTableLoader.GetString(29200))   return StringTableLoader.GetString(90798);

    return null;
  }

  /// <summary>
  /// Some schema codes are mapped directly here before falling back to ResolveColumnName with the
  /// code ID, so a code found in neither lookup gives null.
  /// </summary>
  protected override string FormatValue(MxFieldSchema code)
  {
    if (code.Code.Equals(StringTableLoader.GetString(16879)))  return StringTableLoader.GetString(115318);
    if (code.Code.Equals(StringTableLoader.GetString(89460)))  return StringTableLoader.GetString(115327);
    if (code.Code.Equals(StringTableLoader.GetString(54522)))  return StringTableLoader.GetString(33485);
    if (code.Code.Equals(StringTableLoader.GetString(17855)))  return StringTableLoader.GetString(18395);
    if (code.Code.Equals(StringTableLoader.GetString(54502)))  return StringTableLoader.GetString(33634);
    if (code.Code.Equals(StringTableLoader.GetString(77704)))  return StringTableLoader.GetString(77754);
    if (code.Code.Equals(StringTableLoader.GetString(77797)))  return StringTableLoader.GetString(77720);

    return ResolveColumnName(code.Code.ID);
  }

  /// <summary>
  /// One field is required on every call; the remaining fields are added only when
  /// includeReferences is true.
  /// </summary>
  public override void OnBeforeBuild(bool includeReferences = false)
  {
    RequireField(StringTableLoader.GetString(115290));

    if (!includeReferences)
    {
      return;
    }

    RequireField(StringTableLoader.GetString(46830));
    RequireField(StringTableLoader.GetString(41054));
    RequireField(StringTableLoader.GetString(46814));
    RequireField(StringTableLoader.GetString(115290));
    RequireField(StringTableLoader.GetString(115299));
    RequireField(StringTableLoader.GetString(52229));
    RequireField(StringTableLoader.GetString(49812));
    RequireField(StringTableLoader.GetString(46756));
    RequireField(StringTableLoader.GetString(46305));
    RequireField(StringTableLoader.GetString(46314));
    RequireField(StringTableLoader.GetString(46725));
    RequireField(StringTableLoader.GetString(46094));
    RequireField(StringTableLoader.GetString(66151));
  }

  /// <summary>
  /// Column names are compared exactly, with no lowercasing. VarChar columns carry lengths of 12,
  /// 48 or 255, while the other types pass -1. The last three columns are built as
  /// TablelessDataColumn with their own source string instead of ClauseContext. Any unlisted column
  /// throws NotSupportedException naming that column.
  /// </summary>
  protected override SecureRecordBase.DataColumn CreateField(string column, int ordinal)
  {
    if (column == StringTableLoader.GetString(33748) || column == StringTableLoader.GetString(33732))
    {
      return new SecureRecordBase.DataColumn(ClauseContext, column, ordinal, SqlDbType.Decimal, true, -1);
    }
    if (column == StringTableLoader.GetString(34389))
    {
      return new SecureRecordBase.DataColumn(ClauseContext, column, ordinal, SqlDbType.SmallInt, true, -1);
    }
    if (column == StringTableLoader.GetString(33363) || column == StringTableLoader.GetString(115318))
    {
      return new SecureRecordBase.DataColumn(ClauseContext, column, ordinal, SqlDbType.Int, false, -1);
    }
    if (column == StringTableLoader.GetString(43934) || column == StringTableLoader.GetString(115327))
    {
      return new SecureRecordBase.DataColumn(ClauseContext, column, ordinal, SqlDbType.Int, true, -1);
    }
    if (column == StringTableLoader.GetString(36174) || column == StringTableLoader.GetString(34398) || column == StringTableLoader.GetString(33485))
    {
      return new SecureRecordBase.DataColumn(ClauseContext, column, ordinal, SqlDbType.VarChar, true, 12);
    }
    if (column == StringTableLoader.GetString(18395))
    {
      return new SecureRecordBase.DataColumn(ClauseContext, column, ordinal, SqlDbType.VarChar, true, 48);
    }
    if (column == StringTableLoader.GetString(26307))
    {
      return new SecureRecordBase.DataColumn(ClauseContext, column, ordinal, SqlDbType.VarChar, true, 255);
    }
    if (column == StringTableLoader.GetString(33634))
    {
      return new SecureRecordBase.DataColumn(ClauseContext, column, ordinal, SqlDbType.DateTime, true, -1);
    }
    if (column == StringTableLoader.GetString(90798))
    {
      return new SecureRecordBase.TablelessDataColumn(StringTableLoader.GetString(46832), column, ordinal, SqlDbType.SmallInt, false, -1);
    }
    if (column == StringTableLoader.GetString(77754))
    {
      return new SecureRecordBase.TablelessDataColumn(StringTableLoader.GetString(115202), column, ordinal, SqlDbType.Int, true, -1);
    }
    if (column == StringTableLoader.GetString(77720))
    {
      return new SecureRecordBase.TablelessDataColumn(StringTableLoader.GetString(30055), column, ordinal, SqlDbType.Int, true, -1);
    }

    throw new NotSupportedException(string.Format(StringTableLoader.GetString(43183), column));
  }

  /// <summary>
  /// The schema argument is not used; only the column name decides the column's type.
  /// </summary>
  protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema schema, string column, int ordinal)
  {
    return CreateField(column, ordinal);
  }

  /// <summary>
  /// Example: with a null root and ImGod false, the result is only the current-user clause. With a
  /// null root and ImGod true, the result is the empty string. When both parts are present,
  /// JoinNonEmpty joins them with the separator string.
  /// </summary>
  public override string ToSqlWithOption(Clause root, ReadOption readOptions)
  {
    List<string> wherePartials = new List<string>();

    if (root != null)
    {
      wherePartials.Add(ToSql(root));
    }

    if (!Context.ImGod)
    {
      wherePartials.Add(BuildCurrentUserClause(Context.CurrentUserId));
    }

    if (wherePartials.Count == 0)
    {
      return "";
    }
    return JoinNonEmpty(StringTableLoader.GetString(34658), wherePartials);
  }

  protected override void AppendFieldClause(StringBuilder sql, FieldClause clause)
  {
    // Clauses on this code have their integer value translated from entity type to entry type
    // before binding, which is the reverse of what EntityTypeValueReader does on read.
    if (clause.Code.Any(new [] { StringTableLoader.GetString(31988) }))
    {
      AppendIntegerClause3(sql, (IntegerClause)clause);
      return;
    }
    if (clause.Code.FID.Equals(StringTableLoader.GetString(76372)))
    {
      sql.Append(BuildUidKeyClause(clause as UidKeyClause));
      return;
    }
    // Clauses whose schema is a SecAccessSchema are handed to BuildSecAccessClause; any clause not
    // matched by these checks goes to the base implementation.
    if (clause.GetSchema() is SecAccessSchema)
    {
      sql.Append(BuildSecAccessClause(clause as UidKeyClause));
      return;
    }
    base.AppendFieldClause(sql, clause);
  }

  protected internal void AppendIntegerClause3(StringBuilder sql, IntegerClause clause)
  {
    // Binds the clause through a delegate that converts each entity type value into the stored
    // entry type, so the comparison uses the database representation.
    new DelegateValueBinding<IntegerClause, IIntegerValue>(this, (MxFieldSchema)clause.Schema)
    {
      GetValue = value => ColumnSetupSchema.EntityType2EntryType(value.Value)
    }.AppendSql(sql, clause);
  }

  internal string BuildUidKeyClause(UidKeyClause uidkey)
  {
    // Only a single key is accepted; a clause with zero or several items throws
    // QuerySyntaxException.
    if (uidkey.Count != 1)
    {
      throw new QuerySyntaxException(uidkey.ToString(), StringTableLoader.GetString(345));
    }
    // The key value is sent as a typed VarChar parameter, and the table alias or name is inserted
    // into the format string with it.
    return string.Format(StringTableLoader.GetString(76392), ClauseContext.AliasOrName,
      AddTypedParameter(SqlDbType.VarChar, ResolveUidValue(uidkey.Items[0]), StringTableLoader.GetString(43816)));
  }

  /// <summary>
  /// The user id and the table alias or name are formatted straight into the returned filter text.
  /// </summary>
  internal string BuildCurrentUserClause(string userId)
  {
    return string.Format(StringTableLoader.GetString(115213), ClauseContext.AliasOrName, userId);
  }
}
