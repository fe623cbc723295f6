/*
 * Queries attachment records and maps attachment fields to table columns. ValueQueryBase streams
 * type and sequence number pairs from two parameterised queries whose text and parameter names
 * come from the string table, each opening its own access object only when enumeration starts.
 * SchemaFieldMapper translates lower-cased field names into column names and creates typed column
 * descriptors for those columns, and AttachmentAccess builds a SELECT for one attachment key and
 * maps the first row into the attachment object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;

/// <summary>
/// Runs the attachment queries and yields attachment type and sequence number pairs.
/// </summary>
internal class ValueQueryBase
{
    /// <summary>
    /// Shared by both query methods; each enumeration creates and disposes its own AccessBase from
    /// this context.
    /// </summary>
    protected IAccessContext AccessContext;

    public ValueQueryBase(IAccessContext context)
    {
        AccessContext = context;
    }

    #region Enumerators

    #region TimeRange
    /// <summary>
    /// Enumerate all attachments of a kind within a range
    /// </summary>
    /// <param name="kind"></param>
    /// <param name="low"></param>
    /// <param name="high"></param>
    /// <returns></returns>
    protected IEnumerable<Tuple<string, int>> QueryTimeRange(int kind, long low, long high)
    {
        // Because the method is an iterator, nothing here runs until the caller starts
        // enumerating, and the access object and command are disposed only when enumeration
        // finishes or the enumerator is disposed, so abandoning a foreach early still releases
        // them.
        using (var access = new AccessBase(AccessContext))
        using (var cmd = access.Connection.CreateCommand())
        {
            cmd.CommandText = StringTableLoader.GetString(185790);

            SqlClauseBuilder.AddParameter(cmd, SqlDbType.SmallInt, kind, StringTableLoader.GetString(133114));
            // low and high are sent as Decimal even though they arrive as long.
            SqlClauseBuilder.AddParameter(cmd, SqlDbType.Decimal, low, StringTableLoader.GetString(132998));
            SqlClauseBuilder.AddParameter(cmd, SqlDbType.Decimal, high, StringTableLoader.GetString(132994));

            using (var reader = cmd.ExecuteReader())
            {
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        string attachType = SecureRecordBase.DataColumn.ToStringValue(reader[0], null);
                        // Rows with a NULL or empty type are skipped entirely, so the sequence can
                        // be shorter than the row count.
                        if (string.IsNullOrEmpty(attachType))
                            continue;

                        int rseqno = SecureRecordBase.DataColumn.ToInt32Value(reader[1], null);
                        yield return new Tuple<string, int>(attachType, rseqno);
                    }
                }
            }
        }
    }
    #endregion TimeRange

    #region ByName
    /// <summary>
    /// Enumerate all attachments matching a name
    /// </summary>
    /// <param name="name"></param>
    /// <param name="priority"></param>
    /// <returns></returns>
    protected IEnumerable<Tuple<string, int>> QueryByName(string name, int priority)
    {
        using (var access = new AccessBase(AccessContext))
        using (var cmd = access.Connection.CreateCommand())
        {
            cmd.CommandText = StringTableLoader.GetString(185465);
            // The name and priority parameters reuse the same string-table parameter names that
            // QueryTimeRange uses for low and high.
            SqlClauseBuilder.AddParameter(cmd, SqlDbType.VarChar, name, StringTableLoader.GetString(132998));
            SqlClauseBuilder.AddParameter(cmd, SqlDbType.Int, priority, StringTableLoader.GetString(132994));
            using (var reader = cmd.ExecuteReader())
            {
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        string type = SecureRecordBase.DataColumn.ToStringValue(reader[0], null);
                        // As in QueryTimeRange, rows with a NULL or empty type are not yielded.
                        if (string.IsNullOrEmpty(type))
                            continue;

                        int rseqno = SecureRecordBase.DataColumn.ToInt32Value(reader[1], null);
                        yield return new Tuple<string, int>(type, rseqno);
                    }
                }
            }
        }
    }
    #endregion ByName

    #endregion
}

/// <summary>
/// Maps the attachment fields to their columns and column types.
/// </summary>
internal class SchemaFieldMapper : SqlClauseBuilder
{
    public SchemaFieldMapper(IAccessContext ctx, SqlCommand cmd, string action = "I") :
        base(ctx, cmd, StringTableLoader.GetString(182508), action)
    {
    }

    /// <summary>
    /// The field name is lower-cased with ModelHelpers.ToSysLower and compared against each known
    /// name in turn; the first match wins and an unknown name returns null. Two different field
    /// names map to the same column, so thirteen names cover twelve columns.
    /// </summary>
    protected override string ResolveColumnName(string fieldName)
    {
        string lowerName = ModelHelpers.ToSysLower(fieldName);
        if (lowerName == StringTableLoader.GetString(146859)) return StringTableLoader.GetString(146694);
        if (lowerName == StringTableLoader.GetString(46830)) return StringTableLoader.GetString(33363);
        if (lowerName == StringTableLoader.GetString(87463)) return StringTableLoader.GetString(47860);
        if (lowerName == StringTableLoader.GetString(182523)) return StringTableLoader.GetString(98920);
        if (lowerName == StringTableLoader.GetString(182403)) return StringTableLoader.GetString(182345);
        if (lowerName == StringTableLoader.GetString(29200)) return StringTableLoader.GetString(90798);
        if (lowerName == StringTableLoader.GetString(91896)) return StringTableLoader.GetString(90798);
        if (lowerName == StringTableLoader.GetString(182420)) return StringTableLoader.GetString(182354);
        if (lowerName == StringTableLoader.GetString(182428)) return StringTableLoader.GetString(182362);
        if (lowerName == StringTableLoader.GetString(182439)) return StringTableLoader.GetString(182381);
        if (lowerName == StringTableLoader.GetString(182440)) return StringTableLoader.GetString(182390);
        if (lowerName == StringTableLoader.GetString(182455)) return StringTableLoader.GetString(182397);
        if (lowerName == StringTableLoader.GetString(182341)) return StringTableLoader.GetString(182275);
        return null;
    }
    /// <summary>
    /// Uses the field schema's code ID as the field name, so the result is a column name or null by
    /// the same rules.
    /// </summary>
    protected override string FormatValue(MxFieldSchema fieldSchema)
    {
        return ResolveColumnName(fieldSchema.Code.ID);
    }
    /// <summary>
    /// Requires one field name for each of the twelve columns; the second name that also maps to
    /// the shared column is not registered.
    /// </summary>
    public void RegisterFieldNames()
    {
        RequireField(StringTableLoader.GetString(46830));
        RequireField(StringTableLoader.GetString(146859));
        RequireField(StringTableLoader.GetString(87463));
        RequireField(StringTableLoader.GetString(182523));
        RequireField(StringTableLoader.GetString(182403));
        RequireField(StringTableLoader.GetString(29200));
        RequireField(StringTableLoader.GetString(182420));
        RequireField(StringTableLoader.GetString(182428));
        RequireField(StringTableLoader.GetString(182439));
        RequireField(StringTableLoader.GetString(182440));
        RequireField(StringTableLoader.GetString(182455));
        RequireField(StringTableLoader.GetString(182341));
    }
    /// <summary>
    /// Works on column names as returned by ResolveColumnName, not on field names. Every column
    /// ResolveColumnName can return has a branch here: two Int columns with the flag false, six Int
    /// columns with the flag true, two VarChar columns of size 120 and two of size 40, with -1 as
    /// the size for each Int.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string code, int id)
    {
        if (code == StringTableLoader.GetString(146694) ||
            code == StringTableLoader.GetString(33363))
            return new SecureRecordBase.DataColumn(ClauseContext, code, id, SqlDbType.Int, false, -1);

        if (code == StringTableLoader.GetString(182345) ||
            code == StringTableLoader.GetString(182390) ||
            code == StringTableLoader.GetString(90798) ||
            code == StringTableLoader.GetString(182354) ||
            code == StringTableLoader.GetString(47860) ||
            code == StringTableLoader.GetString(98920))
            return new SecureRecordBase.DataColumn(ClauseContext, code, id, SqlDbType.Int, true, -1);

        if (code == StringTableLoader.GetString(182362) ||
            code == StringTableLoader.GetString(182381))
            return new SecureRecordBase.DataColumn(ClauseContext, code, id, SqlDbType.VarChar, true, 120);

        if (code == StringTableLoader.GetString(182397) ||
            code == StringTableLoader.GetString(182275))
            return new SecureRecordBase.DataColumn(ClauseContext, code, id, SqlDbType.VarChar, true, 40);

        // Any other code, including null, is rejected with a NotImplementedException whose message
        // is formatted from a string-table template with the code.
        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), code));
    }
}

/// <summary>
/// Reads a single attachment record into an attachment object.
/// </summary>
internal class AttachmentAccess : DataRecordMapper, IAttachmentAccess
{
    public AttachmentAccess(IAccessContext ctx, Action<IAttachmentAccess> init = null) : base(ctx)
    {
    }

    /// <summary>
    /// Returns true and fills the attachment when the key matches a row, and false when no row
    /// comes back; only the first row is read. The command runs on this access object's own
    /// Connection.
    /// </summary>
    public bool TryReadAttachment(IAttachmentObject attachment, AttachmentKey key, IScope scope)
    {
        using (SqlCommand cmd = Connection.CreateCommand())
        {
            string where;
            StringBuilder sql = new StringBuilder(1024);
            AttachmentSqlBuilder builder = new AttachmentSqlBuilder(Context, cmd, StringTableLoader.GetString(109814));
            builder.OnBeforeBuild(true);
            // The bindings returned here are the ones MapRecord uses below to copy reader values
            // into the attachment, and the WHERE text that follows is built from the attachment
            // key against the key schema looked up by name in the attachment's schema.
            List<SecureRecordBase.ColumnBinding> columns = builder.BuildMultiValueProperties(attachment.Schema, scope);
            where = builder.ToSql(new MxEntityKeyClause(StringTableLoader.GetString(18245), attachment.Schema[StringTableLoader.GetString(16533)] as KeySchema, (MxEntityKey)key));
            // The SQL is assembled in this order: select list, table header, then the block
            // carrying the WHERE text.
            builder.AppendSelect(sql);
            builder.AppendTableHeader(sql);
            builder.AppendBlock2(sql, where);
            cmd.CommandText = sql.ToString();
            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                if (reader.HasRows && reader.Read())
                {
                    MapRecord(reader, columns, attachment as AttachmentObject);
                    return true;
                }
            }
        }
        return false;
    }
}
