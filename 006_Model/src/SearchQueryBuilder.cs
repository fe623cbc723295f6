/*
 * Saves a tree of query clauses as linked table rows, one insert per clause, on the SqlCommand
 * handed to the base class, and deletes rows again by where clause or root id. BuildRootClause
 * starts at parent id 0; BuildClause picks a row layout by clause type, and logical clauses insert
 * their own row first, then recurse with the returned id as their children's parent. Each row is a
 * seven-slot array: root id, parent id, operator, path, code and XML in slots 1 to 6.
 * ResolveColumnName and CreateField are the base-class hooks that map field codes to columns and
 * give each column its SQL type, nullability and size.
 */
using Valraria.Model;
using Valraria.Model.Query;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

/// <summary>
/// Stores the clauses of a search query as linked rows, one row per clause
/// </summary>
internal class SearchQueryBuilder : SqlClauseBuilder
{
    /// <summary>
    /// The table name comes from the string table; requestCode defaults to "QRYI" unless the caller
    /// passes another.
    /// </summary>
    public SearchQueryBuilder(IAccessContext accessContext, SqlCommand sqlCommand, string requestCode = "QRYI") : base(accessContext, sqlCommand, StringTableLoader.GetString(189133), requestCode) { }

    // Gets the column name for a field code, called from the parent class
    #region string ResolveColumnName(string columnCode)
    protected override string ResolveColumnName(string columnCode)
    {
        // The code is normalised with ToSysLower before comparing, and three pairs of codes map to
        // a shared column each; any code not listed yields null.
        var code = ModelHelpers.ToSysLower(columnCode);
        if (code == StringTableLoader.GetString(189148))
            return StringTableLoader.GetString(189077);
        if (code == StringTableLoader.GetString(189350))
            return StringTableLoader.GetString(189083);
        if (code == StringTableLoader.GetString(189154))
            return StringTableLoader.GetString(189100);
        if (code == StringTableLoader.GetString(189171) || code == StringTableLoader.GetString(189182))
            return StringTableLoader.GetString(189117);
        if (code == StringTableLoader.GetString(189179))
            return StringTableLoader.GetString(189114);
        if (code == StringTableLoader.GetString(78208))
            return StringTableLoader.GetString(78165);
        if (code == StringTableLoader.GetString(109819) || code == StringTableLoader.GetString(109752))
            return StringTableLoader.GetString(109696);
        if (code == StringTableLoader.GetString(189070) || code == StringTableLoader.GetString(189359))
            return StringTableLoader.GetString(189005);

        return null;
    }
    #endregion

    /// <summary>
    /// A value for a field schema is formatted as the column name resolved from the field's code
    /// ID.
    /// </summary>
    protected override string FormatValue(MxFieldSchema mxFieldSchema)
    {
        return ResolveColumnName(mxFieldSchema.Code.ID);
    }

    /// <summary>
    /// The first field is always required; the six extra fields under includeAll are the ones
    /// filled in slots 1 to 6 of every row, and one more is added only in SearchMode.
    /// </summary>
    public override void OnBeforeBuild(bool includeAll = false)
    {
        RequireField(StringTableLoader.GetString(189148));
        if (!includeAll)
            return;

        RequireField(StringTableLoader.GetString(189350));
        RequireField(StringTableLoader.GetString(189154));
        RequireField(StringTableLoader.GetString(189171));
        RequireField(StringTableLoader.GetString(189179));
        RequireField(StringTableLoader.GetString(78208));
        RequireField(StringTableLoader.GetString(109819));

        if (!SearchMode)
            return;

        RequireField(StringTableLoader.GetString(189359));
    }

    // Defines the columns, for all supported fields, called from the parent class
    #region SecureRecordBase.DataColumn CreateField(string columnCode, int parameterPosition)
    protected override SecureRecordBase.DataColumn CreateField(string columnCode, int parameterPosition)
    {
        // Required Integer fields
        if (columnCode == StringTableLoader.GetString(189077) || columnCode == StringTableLoader.GetString(189083))
            return new SecureRecordBase.DataColumn(ClauseContext, columnCode, parameterPosition, System.Data.SqlDbType.Int, false, -1);

        // Nullable Integer fields
        if (columnCode == StringTableLoader.GetString(189100))
            return new SecureRecordBase.DataColumn(ClauseContext, columnCode, parameterPosition, System.Data.SqlDbType.Int, true, -1);

        // Nullable Varchar fields
        if (columnCode == StringTableLoader.GetString(189114))
            return new SecureRecordBase.DataColumn(ClauseContext, columnCode, parameterPosition, System.Data.SqlDbType.VarChar, true, 255);

        // By SqlClient convention a VarChar size of -1, as used for two columns here, means
        // maximum length.
        if (columnCode == StringTableLoader.GetString(78165))
            return new SecureRecordBase.DataColumn(ClauseContext, columnCode, parameterPosition, System.Data.SqlDbType.VarChar, true, 127);

        // Required Varchar fields
        if (columnCode == StringTableLoader.GetString(189117))
            return new SecureRecordBase.DataColumn(ClauseContext, columnCode, parameterPosition, System.Data.SqlDbType.VarChar, false, 31);

        if (columnCode == StringTableLoader.GetString(109696))
            return new SecureRecordBase.DataColumn(ClauseContext, columnCode, parameterPosition, System.Data.SqlDbType.VarChar, true, -1);

        // This column is not bound to ClauseContext but to a separate aliased source, fetched or
        // created under its own name with CreateFieldError as the factory.
        if (columnCode == StringTableLoader.GetString(189005))
        {
            var source = GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(189012), p => CreateFieldError(p));
            return new SecureRecordBase.DataColumn(source, columnCode, parameterPosition, System.Data.SqlDbType.VarChar, true, 255);
        }

        // Any column name not matched above throws, naming the column in the message.
        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), columnCode));
    }
    #endregion

    /// <summary>
    /// The field schema is ignored; columns are defined by name alone.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema mxFieldSchema, string columnCode, int parameterPosition)
    {
        return CreateField(columnCode, parameterPosition);
    }

    /// <summary>
    /// Stores a clause tree under the given root, returns the id of the top clause row
    /// </summary>
    internal int BuildRootClause(int rootId, Clause clause)
    {
        // Parent id 0 marks the top clause row of a tree.
        return BuildClause(rootId, 0, clause);
    }

    protected int BuildClause(int rootId, int parentId, Clause clause)
    {
        int result;
        // Field clauses are tested first; any clause type other than field, logical or phrase
        // throws.
        var fieldClause = clause as FieldClause;
        if (fieldClause != null)
            result = BuildFieldClause(rootId, parentId, fieldClause);
        else if (clause is LogicalClause logicalClause)
            result = BuildLogicalClause(rootId, parentId, logicalClause);
        else if (clause is PhraseClause phraseClause)
            result = BuildPhraseClause<string>(rootId, parentId, phraseClause);
        else
            throw new NotImplementedException();

        return result;
    }

    protected int BuildFieldClause(int rootId, int parentId, FieldClause clause)
    {
        // Slot 0 is never filled here; the same layout is used by all three row builders.
        var values = new object[7];
        values[1] = SecureRecordBase.DataColumn.BoxIntForColumn(rootId, FindOrAddField(StringTableLoader.GetString(189350)));
        values[2] = SecureRecordBase.DataColumn.BoxIntForColumn(parentId, FindOrAddField(StringTableLoader.GetString(189154)));
        values[3] = SecureRecordBase.DataColumn.BoxStringOrNull(clause.OP, FindOrAddField(StringTableLoader.GetString(189171)));

        // Path segments are joined with one separator string and a second string is then replaced
        // by that same separator, so the stored path uses one separator throughout.
        var path = string.Join(StringTableLoader.GetString(17961), clause.Code.Path).Replace(StringTableLoader.GetString(63613), StringTableLoader.GetString(17961));
        var code = clause.Code.ID;

        values[4] = SecureRecordBase.DataColumn.BoxStringOrNull(path, FindOrAddField(StringTableLoader.GetString(189179)));
        values[5] = SecureRecordBase.DataColumn.BoxStringOrNull(code, FindOrAddField(StringTableLoader.GetString(78208)));
        values[6] = SecureRecordBase.DataColumn.BoxStringOrNull(clause.ToXml(), FindOrAddField(StringTableLoader.GetString(109819)));
        // The returned id identifies this row and is what callers use as a parent id.
        return ExecuteScalar(values);
    }

    protected int BuildPhraseClause<T>(int rootId, int parentId, FieldlessClause<T> clause)
    {
        var values = new object[7];
        values[1] = SecureRecordBase.DataColumn.BoxIntForColumn(rootId, FindOrAddField(StringTableLoader.GetString(189350)));
        values[2] = SecureRecordBase.DataColumn.BoxIntForColumn(parentId, FindOrAddField(StringTableLoader.GetString(189154)));
        values[3] = SecureRecordBase.DataColumn.BoxStringOrNull(clause.OP, FindOrAddField(StringTableLoader.GetString(189171)));
        // Phrase clauses have no field, so path and code are stored as database nulls and only the
        // XML describes them.
        values[4] = DBNull.Value;
        values[5] = DBNull.Value;
        values[6] = SecureRecordBase.DataColumn.BoxStringOrNull(clause.ToXml(), FindOrAddField(StringTableLoader.GetString(109819)));
        return ExecuteScalar(values);
    }

    protected int BuildLogicalClause(int rootId, int parentId, LogicalClause clause)
    {
        var values = new object[7];
        values[1] = SecureRecordBase.DataColumn.BoxIntForColumn(rootId, FindOrAddField(StringTableLoader.GetString(189350)));
        values[2] = SecureRecordBase.DataColumn.BoxIntForColumn(parentId, FindOrAddField(StringTableLoader.GetString(189154)));
        values[3] = SecureRecordBase.DataColumn.BoxStringOrNull(clause.OP, FindOrAddField(StringTableLoader.GetString(189171)));
        values[4] = DBNull.Value;
        values[5] = DBNull.Value;
        // A logical clause stores no content of its own; its meaning lies in the child rows that
        // point back to it.
        values[6] = DBNull.Value;
        var id = ExecuteScalar(values);

        // For example, an AND under root 5 inserted as row 10 stores each child with root 5 and
        // parent 10, and nested logical children repeat this at the next level.
        foreach (var child in clause.Clauses)
            BuildClause(rootId, id, child);

        return id;
    }

    /// <summary>
    /// Prepares insert query, gets the return of the query
    /// </summary>
    /// <param name="values"></param>
    /// <returns></returns>
    protected int ExecuteScalar(object[] values)
    {
        var sqlInsert = new StringBuilder(1024);
        // Besides the values, the first required field is passed on its own as the field the
        // insert returns.
        AppendColumnsAndValues(sqlInsert, values, Extensions.AsEnumerable(FindOrAddField(StringTableLoader.GetString(189148))));

        Command.CommandText = sqlInsert.ToString();
        // If the statement returns no value, ExecuteScalar gives null and Convert.ToInt32 turns
        // that into 0.
        return Convert.ToInt32(Command.ExecuteScalar());
    }

    /// <summary>
    /// Prepares delete query, gets the return of the query (the number of deleted rows)
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    internal int DeleteById(int id)
    {
        // Matching on the root-id field removes every row of one stored tree, since each row
        // carries its root id.
        return ExecuteClause(new SqlClause(StringTableLoader.GetString(93424), new object[] { FindOrAddField(StringTableLoader.GetString(189350)).Name, id }));
    }

    /// <summary>
    /// Prepares delete query, gets the return of the query (the number of deleted rows)
    /// </summary>
    /// <param name="whereClause"></param>
    /// <returns></returns>
    internal int ExecuteClause(Clause whereClause)
    {
        var sqlUpdate = new StringBuilder(1024);

        // The statement is built from alias, table name and the where clause rendered by ToSql;
        // ExecuteNonQuery returns the affected row count.
        AppendAlias(sqlUpdate);
        AppendTableName(sqlUpdate, true);
        AppendBlock2(sqlUpdate, ToSql(whereClause));

        Command.CommandText = sqlUpdate.ToString();
        return Command.ExecuteNonQuery();
    }

    public void AppendFooter(StringBuilder builder)
    {
        // A fixed statement line is written first, followed by the select list from the base
        // class.
        var selectStatement = StringTableLoader.GetString(189008);
        builder.Append(selectStatement);
        builder.AppendLine();

        AppendSelect(builder);
    }

    protected SecureRecordBase.TypedAliasedName CreateFieldError(string p)
    {
        // The error field pairs the given name with an expression formatted from the context's
        // alias or name and that same name.
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(85585), StringTableLoader.GetString(190442), p, string.Format(StringTableLoader.GetString(190451), ClauseContext.AliasOrName, p));
    }
}
