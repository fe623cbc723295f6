/*
 * Builds the parts of a SQL Server SELECT statement. It keeps a list of result columns, turns
 * operator and value pairs into SQL fragments, and puts each value on the shared SqlCommand as a
 * typed parameter instead of in the SQL text. Column lookups go through GetOrAddField and
 * GetOrAddFieldBySchema, which either reuse a column whose qualified text matches or create one
 * through the factories, and give it the next output position when it is to be shown. Generated
 * parameter names depend on how many parameters the command already holds, so the command must be
 * set before building and is reset by Clear. AppendSelectWithOptions writes labels, SELECT,
 * optional DISTINCT and TOP, and the visible columns in ordinal order; the header and footer are
 * written by separate calls around it.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

/// <summary>
/// SQL表达式基类。
/// </summary>
internal abstract partial class SqlClauseBuilder : SecureRecordBase {
    #region 属性

    /// <summary>
    /// SqlCommand参数管理
    /// </summary>
    public SqlCommand Command { get => command; protected set => command = value; }

    /// <summary>
    /// Build state. SearchMode is true for every state except NormalMode, so GroupBy also counts as
    /// searching, while GroupByMode tests GroupBy alone.
    /// </summary>
    public BuildState Mode { get => mode; protected set => mode = value; }

    /// <summary>
    /// 表示是不是默认模式。
    /// </summary>
    public bool DefaultMode { get => defaultMode; internal set => defaultMode = value; }

    /// <summary>
    /// 是否是搜索条件。
    /// </summary>
    public bool SearchMode { get => Mode != BuildState.NormalMode; set => Mode = value ? BuildState.Searching : BuildState.NormalMode; }

    /// <summary>
    /// GROUP BY条件。
    /// </summary>
    public bool GroupByMode { get => Mode == BuildState.GroupBy; }

    /// <summary>
    /// SQl查询语句中的链接、列、附加字段
    /// </summary>
    protected List<NamedSource> Fields = new List<NamedSource>();
    /// <summary>
    /// Raw text lines that AppendSelectWithOptions writes before SELECT, each followed by a line
    /// break; AddExpression appends here and ContainsExpression searches here.
    /// </summary>
    protected List<string> Labels = new List<string>();
    /// <summary>
    /// Every column known to the builder. Columns with Ordinal &gt;= 0 are written in the SELECT
    /// list; ordinal -1 marks a column that is only tracked and can be given a position later.
    /// </summary>
    protected List<DataColumn> Columns2 = new List<DataColumn>();

    #endregion

    #region 构造与初始化

    /// <summary>
    /// Wraps the source table and optional alias in ClauseContext, whose AliasOrName prefixes
    /// qualified column names, and starts in NormalMode with DefaultMode off.
    /// </summary>
    public SqlClauseBuilder(IAccessContext context, SqlCommand command, string fromTable, string fromAlias = null) : base(context) {
        Command = command;
        ClauseContext = new AliasedName(fromTable, fromAlias);
        Mode = BuildState.NormalMode;
        DefaultMode = false;
    }

    /// <summary>
    /// Parameters added after this go to the new command, and their generated names are numbered
    /// from that command's own parameter count.
    /// </summary>
    public void UseCommand(SqlCommand command) {
        Command = command;
    }

    #endregion

    #region 条件

    /// <summary>
    /// Subclass factory for a plain column. ordinal is the output position, or -1 for a hidden
    /// column; if it returns null, callers add nothing.
    /// </summary>
    protected abstract DataColumn CreateField(string name, int ordinal);

    /// <summary>
    /// Compares op with string-table entries to choose a format template, then fills the template
    /// with the column name and the name of a new parameter typed from column.DbType. One branch
    /// appends a string-table suffix to the value before it becomes the parameter. An unknown op
    /// sets QueryInvalidOperator and returns null, and no parameter is added because the parameter
    /// is created inside the matched branch.
    /// </summary>
    public string BuildComparison(string op, DataColumn column, string value, ref ErrorCode error) {
        string result = null;
        if (op == StringTableLoader.GetString(18245)) {
            result = string.Format(StringTableLoader.GetString(93424), column.Name, AddFieldParameter(column, value, StringTableLoader.GetString(23433)));
        } else if (op == StringTableLoader.GetString(18241)) {
            result = string.Format(StringTableLoader.GetString(145385), column.Name, AddFieldParameter(column, value, StringTableLoader.GetString(23433)));
        } else if (op == StringTableLoader.GetString(31430)) {
            result = string.Format(StringTableLoader.GetString(145404), column.Name, AddFieldParameter(column, value, StringTableLoader.GetString(23433)));
        } else if (op == StringTableLoader.GetString(31426)) {
            result = string.Format(StringTableLoader.GetString(145286), column.Name, AddFieldParameter(column, value + StringTableLoader.GetString(142335), StringTableLoader.GetString(23433)));
        } else if (op == StringTableLoader.GetString(31438)) {
            result = string.Format(StringTableLoader.GetString(145289), column.Name, AddFieldParameter(column, value, StringTableLoader.GetString(23433)));
        } else if (op == StringTableLoader.GetString(31434)) {
            result = string.Format(StringTableLoader.GetString(145299), column.Name, AddFieldParameter(column, value, StringTableLoader.GetString(23433)));
        } else if (op == StringTableLoader.GetString(17649)) {
            result = string.Format(StringTableLoader.GetString(142213), column.Name, AddFieldParameter(column, value, StringTableLoader.GetString(23433)));
        } else if (op == StringTableLoader.GetString(11552)) {
            result = string.Format(StringTableLoader.GetString(142218), column.Name, AddFieldParameter(column, value, StringTableLoader.GetString(23433)));
        } else {
            error = ErrorCode.QueryInvalidOperator;
        }

        return result;
    }

    /// <summary>
    /// Walks the whole sequence but formats only the first item. Exactly one item is required: an
    /// empty sequence or two values sets NotSupportedValue and returns null without touching the
    /// command. Example: values {5} becomes BuildComparison(op, column, format(5)).
    /// </summary>
    public string BuildSingleItemCondition<T>(string op, DataColumn column, IEnumerable<T> values, Func<T, string> format, ref ErrorCode error) {
        string value = null;
        int count = 0;
        foreach (T item in values) {
            if (count == 0) value = format(item);
            count++;
        }

        if (count != 1) {
            error = ErrorCode.NotSupportedValue;
            return null;
        }

        return BuildComparison(op, column, value, ref error);
    }

    /// <summary>
    /// Two-bound form of BuildComparison. from and to become two parameters, added in that order so
    /// from gets the lower number, and the upper bound gets the same string-table suffix that one
    /// comparison branch uses. An unknown op sets QueryInvalidOperator and returns null.
    /// </summary>
    public string BuildRangeCondition(string op, DataColumn column, string from, string to, ref ErrorCode error) {
        string result = null;
        if (op == StringTableLoader.GetString(31543)) {
            result = string.Format(StringTableLoader.GetString(142235), column.Name,
                AddFieldParameter(column, from, StringTableLoader.GetString(23433)),
                AddFieldParameter(column, to + StringTableLoader.GetString(142335), StringTableLoader.GetString(23433)));
        } else if (op == StringTableLoader.GetString(31550)) {
            result = string.Format(StringTableLoader.GetString(142269), column.Name,
                AddFieldParameter(column, from, StringTableLoader.GetString(23433)),
                AddFieldParameter(column, to + StringTableLoader.GetString(142335), StringTableLoader.GetString(23433)));
        } else {
            error = ErrorCode.QueryInvalidOperator;
        }

        return result;
    }

    /// <summary>
    /// Takes the first two formatted items as from and to. The count must be exactly 2, so {1, 2,
    /// 3} is rejected with NotSupportedValue even though from and to were already set.
    /// </summary>
    public string BuildTwoValueCondition<T>(string op, DataColumn column, IEnumerable<T> values, Func<T, string> format, ref ErrorCode error) {
        string from = null;
        string to = null;
        int count = 0;
        foreach (T item in values) {
            if (count == 0) from = format(item);
            else if (count == 1) to = format(item);
            count++;
        }

        if (count != 2) {
            error = ErrorCode.NotSupportedValue;
            return null;
        }

        return BuildRangeCondition(op, column, from, to, ref error);
    }

    /// <summary>
    /// Appends directly into sql: on the first item the opening text is chosen from op, later items
    /// are preceded by a comma, and closing string-table text ends the list. A null or empty
    /// sequence sets NotSupportedValue and appends nothing. An unknown op sets QueryInvalidOperator
    /// at the first item, before anything is written.
    /// </summary>
    public void AppendValueList2<T>(StringBuilder sql, string op, DataColumn column, IEnumerable<T> values, Func<T, string> format, ref ErrorCode error) {
        bool first = true;
        if (values != null) {
            foreach (T item in values) {
                // format runs before the operator check, so it is called once even when op is then
                // rejected.
                string value = format(item);
                if (first) {
                    if (op == StringTableLoader.GetString(18253)) {
                        sql.AppendFormat(StringTableLoader.GetString(132942), column.Name);
                    } else if (op == StringTableLoader.GetString(18249)) {
                        sql.AppendFormat(StringTableLoader.GetString(144440), column.Name);
                    } else {
                        error = ErrorCode.QueryInvalidOperator;
                        return;
                    }

                    first = false;
                } else {
                    sql.Append(", ");
                }

                sql.Append(AddFieldParameter(column, value, StringTableLoader.GetString(23433)));
            }
        }

        // first is still true only when the loop body never ran, that is, when values was null or
        // empty.
        if (first) {
            error = ErrorCode.NotSupportedValue;
            return;
        }

        sql.Append(StringTableLoader.GetString(17879));
    }

    /// <summary>
    /// Hands this builder and the clause's schema to a new UidKeyClauseBuilder and returns the SQL
    /// it produces.
    /// </summary>
    public virtual string RenderUidKeyClause(UidKeyClause clause) {
        UidKeyClauseBuilder builder = new UidKeyClauseBuilder(this, clause.Schema);
        return builder.GetSql(clause);
    }

    /// <summary>
    /// Takes raw column text and uses no parameter. Only two operator strings are accepted; any
    /// other sets QueryInvalidOperator and returns null.
    /// </summary>
    public string BuildNullTest(string op, string column, ref ErrorCode error) {
        if (op == StringTableLoader.GetString(18245)) return string.Format(StringTableLoader.GetString(145249), column);
        if (op == StringTableLoader.GetString(18241)) return string.Format(StringTableLoader.GetString(142173), column);

        error = ErrorCode.QueryInvalidOperator;
        return null;
    }

    /// <summary>
    /// Compares raw column text with a VarChar parameter. Two different operator strings share the
    /// first template, and the parameter name comes from a string-table entry, numbered by
    /// AddParameter.
    /// </summary>
    public string BuildVarCharCondition(string op, string column, string value, ref ErrorCode error) {
        if (op == StringTableLoader.GetString(18245) || op == StringTableLoader.GetString(18253)) {
            return string.Format(StringTableLoader.GetString(93424), column, AddTypedParameter(SqlDbType.VarChar, value, StringTableLoader.GetString(43816)));
        }

        if (op == StringTableLoader.GetString(18241)) {
            return string.Format(StringTableLoader.GetString(145385), column, AddTypedParameter(SqlDbType.VarChar, value, StringTableLoader.GetString(43816)));
        }

        error = ErrorCode.QueryInvalidOperator;
        return null;
    }

    /// <summary>
    /// Writes a column-and-operator head chosen from op, then one VarChar parameter per item,
    /// separated by commas. Opening and closing text wrap the list only when op contains a given
    /// string-table substring. Because error itself is tested, a non-zero error passed in also
    /// makes it return null. An empty sequence adds no parameters.
    /// </summary>
    public string BuildInList<T>(string op, string column, IEnumerable<T> values, Func<T, string> format, ref ErrorCode error) {
        string separator = ", ";
        StringBuilder sql = new StringBuilder(512);
        if (op == StringTableLoader.GetString(18253)) {
            sql.AppendFormat(StringTableLoader.GetString(142285), column);
        } else if (op == StringTableLoader.GetString(18249)) {
            sql.AppendFormat(StringTableLoader.GetString(142293), column);
        } else {
            error = ErrorCode.QueryInvalidOperator;
        }

        if (error != 0) return null;

        if (op.Contains(StringTableLoader.GetString(98774))) sql.Append(StringTableLoader.GetString(17877));

        bool first = true;
        foreach (T item in values) {
            if (!first) sql.Append(separator);
            else first = false;

            sql.Append(AddTypedParameter(SqlDbType.VarChar, format(item), StringTableLoader.GetString(43816)));
        }

        if (op.Contains(StringTableLoader.GetString(98774))) sql.Append(StringTableLoader.GetString(17879));

        return sql.ToString();
    }

    /// <summary>
    /// Returns the context's current user id when key.Value starts with a string-table prefix;
    /// otherwise returns the key's own Uid.
    /// </summary>
    public string ResolveUidValue(UidKey key) {
        if (ModelHelpers.SysString.StartWith(key.Value, StringTableLoader.GetString(61860))) {
            return Context.CurrentUserId;
        }

        return key.Uid;
    }

    #endregion

    #region 公共方法

    /// <summary>
    /// Drops only the command's parameters. Columns and labels stay, and generated parameter
    /// numbering starts again at 0.
    /// </summary>
    public virtual void Clear() {
        ResetCommandParameters();
    }

    /// <summary>
    /// Produces alias.name, using the table name when there is no alias. field is not used here and
    /// may be null; name is passed by ref, so overrides can change it.
    /// </summary>
    protected virtual string QualifyName(MxFieldSchema field, ref string name) {
        return string.Format(@"{0}.{1}", ClauseContext.AliasOrName, name);
    }

    /// <summary>
    /// The base version ignores the schema and uses the name-only factory.
    /// </summary>
    protected virtual DataColumn CreateField(MxFieldSchema field, string name, int ordinal) {
        return CreateField(name, ordinal);
    }

    /// <summary>
    /// Builds a computed column through field.Function.ApplyFunclets. When the field has a base
    /// type, it passes the base column specs, which BuildColumnSpecs finds or adds as hidden
    /// columns. Otherwise both arguments are null.
    /// </summary>
    internal DataColumn CreateFunctionField(MxFieldSchema field, string name, int ordinal) {
        MxFieldSchema baseField = field.BaseType;
        if (baseField != null) {
            DataColumn column = field.Function.ApplyFunclets(field.BaseType, BuildColumnSpecs(field.BaseType), name, ordinal);
            return column;
        } else {
            DataColumn column = field.Function.ApplyFunclets(null, null, name, ordinal);
            return column;
        }
    }

    public DataColumn FindFieldByName(string fieldName) {
        return FindFieldByName(fieldName, false);
    }

    /// <summary>
    /// With resolve true, the code goes through ResolveColumnName and is qualified the way
    /// GetOrAddField does it; a code that does not resolve returns null. With resolve false, the
    /// text is matched as given. This path only searches Columns2.
    /// </summary>
    public DataColumn FindFieldByName(string fieldName, bool resolve) {
        CodeMatchState _ = new CodeMatchState();
        if (resolve) {
            fieldName = ResolveColumnName(fieldName);
            if (fieldName == null) return null;
            _.ExpectedAlias = QualifyName(null, ref fieldName);
        } else {
            _.ExpectedAlias = fieldName;
        }

        return FindFirstField(new Func<DataColumn, bool>(_.MatchesAlias));
    }

    /// <summary>
    /// Returns the first match in insertion order, hidden columns included.
    /// </summary>
    public DataColumn FindFirstField(Func<DataColumn, bool> match) {
        return Columns2.FirstOrDefault(match);
    }

    /// <summary>
    /// Finds, or creates as hidden (ordinal -1), the column for a code.
    /// </summary>
    public DataColumn FindOrAddField(string name) {
        return GetOrAddField(name, false);
    }

    /// <summary>
    /// Schema form of FindOrAddField: finds the column or creates it hidden.
    /// </summary>
    public DataColumn FindFieldBySchema(MxFieldSchema field) {
        return GetOrAddFieldBySchema(field, false);
    }

    /// <summary>
    /// Returns a one-element list with the field's column, added hidden if it was absent, or null
    /// when no column can be made.
    /// </summary>
    public virtual List<DataColumn> BuildColumnSpecs(MxFieldSchema field) {
        var column = FindFieldBySchema(field);
        if (column != null) return new List<DataColumn>() { column };
        return null;
    }

    /// <summary>
    /// Appends the creator's result without checking for an existing column. The ordinal passed is
    /// the count of visible columns, which is the next output position.
    /// </summary>
    public DataColumn AddFieldFromFactory(string name, Func<string, int, DataColumn> creator) {
        var column = creator(name, CountOrderedFields());
        if (column != null) Columns2.Add(column);

        return column;
    }

    /// <summary>
    /// Matches existing columns by plain name, not by qualified text.
    /// </summary>
    public DataColumn AddFieldIfMissing(string name, Func<string, int, DataColumn> creator) {
        ColumnNameMatcher _ = new ColumnNameMatcher();
        _.ExpectedName = name;

        return FindOrAddFieldWith(_.ExpectedName, new Func<DataColumn, bool>(_.MatchesName), creator);
    }

    /// <summary>
    /// Matches on qualified alias text: with table alias t and alias x it looks for t.x, but gives
    /// the bare alias to the creator.
    /// </summary>
    public DataColumn AddAliasedField(string name, string alias, Func<string, int, DataColumn> creator) {
        AliasFilterState _ = new AliasFilterState();
        _.ExpectedAliasValue = string.Format(@"{0}.{1}", ClauseContext.AliasOrName, alias);

        return FindOrAddFieldWith(alias, new Func<DataColumn, bool>(_.MatchesAliasValue), creator);
    }

    /// <summary>
    /// Shared find-or-create: reuses the first match, otherwise creates at the next visible
    /// position and adds non-null results. Example: with three visible columns and one hidden, a
    /// new column gets ordinal 3.
    /// </summary>
    public DataColumn FindOrAddFieldWith(string name, Func<DataColumn, bool> match, Func<string, int, DataColumn> creator) {
        var column = FindFirstField(match);
        if (column != null) return column;

        column = creator(name, CountOrderedFields());
        if (column != null) Columns2.Add(column);

        return column;
    }

    /// <summary>
    /// 获取列。
    /// </summary>
    public DataColumn GetOrAddField(string name, bool addStar = true) {
        // Resolves and qualifies the code, then reuses a matching column. When addStar is true, a
        // reused hidden column gets the next visible position, so a column first added for a
        // filter can later appear in the output. A new column gets that position, or -1 when
        // addStar is false. Returns null if the code does not resolve or the factory returns null.
        AliasTextMatcher _ = new AliasTextMatcher();
        name = ResolveColumnName(name);
        if (name == null) return null;
        _.ExpectedAliasText = QualifyName(null, ref name);

        DataColumn column = FindFirstField(new Func<DataColumn, bool>(_.MatchesAliasText));
        if (column != null) {
            if (column.Ordinal < 0 && addStar) column.SetOrdinal(CountOrderedFields());
            return column;
        }

        // 如果没有获取到。就自己尝试创建一个列。
        column = CreateField(name, addStar ? CountOrderedFields() : -1);
        if (column != null) {
            Columns2.Add(column);
        }

        return column;
    }

    /// <summary>
    /// Computed fields (Function set) are keyed by their quoted code id and built by
    /// CreateFunctionField. Plain fields are keyed by the qualified FormatValue text and built by
    /// the schema-aware CreateField. When addStar is true, a reused hidden column (ordinal -1) is
    /// given the next visible position.
    /// </summary>
    public DataColumn GetOrAddFieldBySchema(MxFieldSchema field, bool addStar = true) {
        bool reused = false;
        DataColumn column;
        if (field.Function != null) {
            ColumnTextMatcher _ = new ColumnTextMatcher();
            _.ExpectedColumnText = QuotedNameBase.QuoteIdentifier(field.Code.ID);

            column = FindFirstField(new Func<DataColumn, bool>(_.MatchesColumnText));
            if (column == null) {
                column = CreateFunctionField(field, _.ExpectedColumnText, addStar ? CountOrderedFields() : -1);
            } else {
                reused = true;
            }
        } else {
            ColumnKeyMatcher _ = new ColumnKeyMatcher();
            var name = FormatValue(field);
            // If FormatValue gives no name, the method returns before any lookup or addition.
            if (name == null) return null;
            _.ExpectedColumnKey = QualifyName(field, ref name);

            column = FindFirstField(new Func<DataColumn, bool>(_.MatchesColumnKey));
            if (column == null) {
                column = CreateField(field, name, addStar ? CountOrderedFields() : -1);
            } else {
                reused = true;
            }
        }

        // Only newly created columns are added, so a reused column is never listed twice.
        if (!reused) {
            Columns2.Add(column);
        } else if (column.Ordinal == -1 && addStar) {
            column.SetOrdinal(CountOrderedFields());
        }

        return column;
    }

    /// <summary>
    /// Strict form of ResolveColumnName: throws NotImplementedException naming the code when it
    /// cannot be resolved.
    /// </summary>
    public string RequireColumnName(string code) {
        var name = ResolveColumnName(code);
        if (name == null) throw new NotImplementedException($"{code}不可用!");

        return name;
    }

    /// <summary>
    /// Clones c for source at the next visible position, passing aliaser. If a column already has
    /// the clone's alias-or-name, that column is returned and the clone is dropped; otherwise the
    /// clone is registered.
    /// </summary>
    public DataColumn ResolveFieldReference(NamedSource source, DataColumn c, Func<string, string> aliaser = null) {
        DataColumn newColumn = c.CloneForTable(source, CountOrderedFields(), aliaser);
        DataColumn column = FindFieldByName(newColumn.AliasOrName);

        if (column != null) return column;
        Columns2.Add(newColumn);

        return newColumn;
    }

    /// <summary>
    /// Counts visible columns. Callers use the count as the next output position, so new visible
    /// columns get 0, 1, 2 and so on as long as ordinals stay dense.
    /// </summary>
    public int CountOrderedFields() {
        int count = 0;
        foreach (DataColumn item in Columns2) {
            if (item.Ordinal >= 0) count++;
        }
        return count;
    }

    /// <summary>
    /// A GROUP BY option, or any scope entry that the shared predicate treats as a parsable
    /// function, switches to GroupBy and forces DefaultMode off. Otherwise the mode is Searching
    /// and DefaultMode comes from the option.
    /// </summary>
    internal void ApplyReadOption(ReadOption option, IScope scope) {
        if (option.HasGroupBy || scope.GetScope().Any(PredicateCache.Instance.IsParsableFunction)) {
            DefaultMode = false;
            Mode = BuildState.GroupBy;
        } else {
            DefaultMode = option.DefaultMode;
            Mode = BuildState.Searching;
        }
    }

    /// <summary>
    /// Returns to NormalMode, which makes SearchMode false.
    /// </summary>
    internal void SetDefaultMode(bool defaultMode) {
        DefaultMode = defaultMode;
        Mode = BuildState.NormalMode;
    }

    /// <summary>
    /// 增加一个参数。
    /// </summary>
    /// <param name="command">命令。</param>
    /// <param name="type">参数类型。</param>
    /// <param name="value">参数值。</param>
    /// <param name="name">参数名称。如果参数内容不是"@开头"就自动补全</param>
    /// <returns>参数的名称。</returns>
    internal static string AddParameter(SqlCommand command, SqlDbType type, object value, string name = null) {
        // Naming: a null name gives @param plus the current parameter count, a name starting with
        // @ is used as it is, and any other name is formatted with a string-table template and the
        // count. Example: with 3 parameters already present, a null name gives @param3. Both null
        // and DBNull become DBNull.Value.
        string parameter;
        if (name == null) {
            parameter = string.Format("@param{0}", command.Parameters.Count);
        } else if (name.StartsWith("@")) {
            parameter = name;
        } else {
            parameter = string.Format(StringTableLoader.GetString(142123), name, command.Parameters.Count);
        }

        if (value == null || DBNull.Value.Equals(value)) {
            command.Parameters.Add(parameter, type).Value = DBNull.Value;
        } else {
            command.Parameters.Add(parameter, type).Value = value;
        }

        return parameter;
    }

    /// <summary>
    /// Takes the parameter type from column.DbType.
    /// </summary>
    internal static string AddParameterForField(SqlCommand command, DataColumn column, object value, string name = null) {
        return AddParameter(command, column.DbType, value, name);
    }

    /// <summary>
    /// Adds an auto-named parameter for column, then lets match build the fragment from the column
    /// and that parameter name.
    /// </summary>
    internal static string AddParameterThenFormat(SqlCommand command, DataColumn column, object value, Func<DataColumn, string, string> match) {
        string parameter = AddParameterForField(command, column, value, null);
        return match(column, parameter);
    }

    /// <summary>
    /// Same naming rules as AddParameter, but on this builder's command and with no value, which
    /// SetParameterValue can fill in later.
    /// </summary>
    internal string AddNamedParameter(string name, DataColumn data) {
        string parameter;
        if (name == null) {
            parameter = string.Format("@param{0}", Command.Parameters.Count);
        } else if (name.StartsWith("@")) {
            parameter = name;
        } else {
            parameter = string.Format(StringTableLoader.GetString(142123), name, Command.Parameters.Count);
        }

        Command.Parameters.Add(parameter, data.DbType);
        return parameter;
    }

    /// <summary>
    /// Virtual entry point that the instance condition builders use, so subclasses can change how
    /// typed parameters are added.
    /// </summary>
    internal virtual string AddTypedParameter(SqlDbType type, object value, string name = null) {
        return AddParameter(Command, type, value, name);
    }

    internal string AddFieldParameter(DataColumn column, object value, string name = null) {
        return AddParameter(Command, column.DbType, value, name);
    }

    /// <summary>
    /// Declares a parameter typed from the column without setting a value.
    /// </summary>
    internal static void DeclareParameter(SqlCommand command, string name, DataColumn column) {
        command.Parameters.Add(name, column.DbType);
    }

    internal virtual void DeclareParameter(string name, DataColumn column) {
        DeclareParameter(Command, name, column);
    }

    /// <summary>
    /// Sets the value of a parameter looked up by name, so that name must already be in the
    /// command's collection.
    /// </summary>
    internal static void SetParameterValue(SqlCommand command, string name, object value) {
        command.Parameters[name].Value = value;
    }

    internal virtual void SetParameterValue(string name, object value) {
        SetParameterValue(Command, name, value);
    }

    internal static void ClearParameters(SqlCommand command) {
        command.Parameters.Clear();
    }

    /// <summary>
    /// Does nothing when no command has been set.
    /// </summary>
    internal virtual void ResetCommandParameters() {
        if (Command == null) return;

        ClearParameters(Command);
    }

    #endregion

    #region Clone

    /// <summary>
    /// For each scope entry, ParseScode splits the sub-field code from the schema code, a property
    /// schema is created for it, and ResolveFieldType maps it with that sub-field's own scope.
    /// Entries without a property or a binding are skipped, so the result can have fewer items than
    /// the scope.
    /// </summary>
    public virtual List<ColumnBinding> BuildMultiValueProperties(MxMultiValueSchema schema, IScope scope) {
        List<ColumnBinding> results = new List<ColumnBinding>();
        foreach (string subscope in scope.GetScope()) {
            string code = subscope;
            string subField = FieldCode.ParseScode(schema.Code, ref code);
            MxFieldSchema baseProperty = schema.CreateProperty(subField);
            if (baseProperty == null) continue;

            ColumnBinding column = ResolveFieldType(baseProperty, scope.GetPropertyScope(subField));
            if (column != null) results.Add(column);
        }

        return results;
    }

    /// <summary>
    /// ParseScode takes one code from type and leaves the remainder in type, null when nothing is
    /// left; the method then recurses into that code's property scope. The default path is "item",
    /// and a null scope returns null.
    /// </summary>
    protected static IScope ResolveScope(IScope scope, string type = "item") {
        if (scope == null) return null;

        string scode = FieldCode.ParseScode(ref type, (string)null);
        IScope propertyScope = scope.GetPropertyScope(scode);
        if (type != null) return ResolveScope(propertyScope, type);

        return propertyScope;
    }

    protected static IScope EnsureScope(IScope scope, string type = "item") {
        if (scope == null) return null;

        bool hasIf = scope.Contains("@if");
        IScope vectorScope = ResolveScope(scope, type);
        if (!hasIf) return vectorScope;
        if (vectorScope != null && vectorScope.Contains("@if")) return vectorScope;

        Scope checkedScope = vectorScope != null ? new Scope(vectorScope) : new Scope();
        checkedScope.Add("checkIfNotEmpty");

        return checkedScope;
    }

    #endregion

    #region SQL语句组织

    /// <summary>
    /// 设置开始语句。
    /// </summary>
    /// <param name="scope">开始语句。</param>
    internal void SetHeaderSql(string scope) {
        // Stored as OpenQuote; AppendHeaderSql writes it before the body.
        OpenQuote = scope;
    }

    /// <summary>
    /// 生成开始语句。
    /// </summary>
    /// <param name="sql">sql。</param>
    internal void AppendHeaderSql(StringBuilder sql) {
        // Writes the header as its own line, and only when it is set.
        if (string.IsNullOrEmpty(OpenQuote)) return;
        sql.AppendLine(OpenQuote);
    }

    /// <summary>
    /// 添加查询。
    /// </summary>
    /// <param name="query">查询。</param>
    internal void SetFooterSql(string query) {
        CloseQuote = query;
    }

    /// <param name="sql">当前sql。</param>
    internal void AppendFooterSql(StringBuilder sql) {
        // Starts a new line first so the footer does not join the last line of the body.
        if (string.IsNullOrEmpty(CloseQuote)) return;
        sql.AppendLine();
        sql.AppendLine(CloseQuote);
    }

    /// <summary>
    /// 初始化 Comamnd的SQL 语句。
    /// </summary>
    /// <param name="sql">sql。</param>
    internal void AppendSelect(StringBuilder sql) {
        // With no options there is no DISTINCT and no TOP.
        AppendSelectWithOptions(sql, null);
    }

    internal void AppendSelectWithOptions(StringBuilder sql, ReadOption option) {
        string limit = null;
        if (option != null) {
            if (option.Top > 0) {
                if (option.HasPaging == false)
                    limit = AddTypedParameter(SqlDbType.Int, option.Top, "@limit");
            }
        }
        foreach (var item in Labels) {
            sql.Append(item);
            sql.AppendLine();
        }

        sql.Append("SELECT ");
        if (option != null) if (option.Distinct) sql.Append("DISTINCT ");
        if (limit != null) sql.AppendFormat(" TOP({0})", limit);
        sql.AppendLine().Append("\t");

        // 合并需要显示的vSqlColumn集合
        int iColumnCount = 0;
        // Visible columns are written in ordinal order. After every tenth column the comma is
        // followed by a new line and a tab; for example, the 11th column starts a new line.
        foreach (DataColumn column in Columns2.OrderBy(b => b.Ordinal)) {
            if (column.Ordinal >= 0) {
                if (iColumnCount > 0) {
                    sql.Append(", ");

                    if (iColumnCount % 10 == 0) sql.AppendLine().Append("\t");
                }
                sql.Append(column.ToSqlText());
                iColumnCount++;
            }
        }

        // With no visible columns the list falls back to *.
        if (iColumnCount <= 0) sql.Append("*");
        sql.AppendLine();
    }

    /// <summary>
    /// Runs before building; the base version does nothing.
    /// </summary>
    public virtual void OnBeforeBuild(bool forUpdate = false) {
    }

    /// <summary>
    /// Makes sure the column exists and is visible in the SELECT list.
    /// </summary>
    public void RequireField(string name) {
        GetOrAddField(name, true);
    }

    /// <summary>
    /// Tests each label against field using ExpressionFilterState.ContainsFragment.
    /// </summary>
    public bool ContainsExpression(string field) {
        ExpressionFilterState _ = new ExpressionFilterState();
        _.Fragment = field;
        return Labels.Any(new Func<string, bool>(_.ContainsFragment));
    }

    /// <summary>
    /// Stores only the expression text, which AppendSelectWithOptions writes before SELECT.
    /// </summary>
    public void AddExpression(string name, string expression) {
        Labels.Add(expression);
    }

    #endregion
}
