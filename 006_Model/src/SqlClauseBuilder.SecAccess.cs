/*
 * Builds SQL condition fragments from parsed query clauses for several field kinds, using nested
 * builders that all work through one parent SqlClauseBuilder. ClauseBase settles the target
 * column's name, type and nullability. Each subclass then picks a string-table format by the
 * clause operator and binds values through SqlValueFormatter.AddTypedParameter. SecAccessBuilder
 * pairs its key column with a second PrivateColumn, and UidKeyNotesClauseBuilder changes only its
 * privilege check. UdfValueClauseBuilder adds a type-id condition, and AddressClauseBuilder joins
 * one fragment per address part; unrecognised operators set LastErrorCode and yield null, while
 * the address path throws instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using Valraria.Authentication;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Query;
using Newtonsoft.Json;

internal abstract partial class SqlClauseBuilder : SecureRecordBase
{
    // common field with ColumnName, ColumnDbType, ColumnNullable
    public abstract partial class ClauseBase<T0, T1> : FieldClauseBase<T0>
        where T0 : ValueClause<T1>
        where T1 : IValue
    {
        /// <summary>
        /// Filled by the constructors below and read by every format call that names the key
        /// column; stays null when no column was resolved.
        /// </summary>
        private string columnName;
        public string ColumnName { get => columnName; set => columnName = value; }

        private SqlDbType columnDbType;
        public SqlDbType ColumnDbType { get => columnDbType; set => columnDbType = value; }

        private bool columnNullable;
        public bool ColumnNullable { get => columnNullable; set => columnNullable = value; }

        /// <summary>
        /// Passed as the last argument of AddTypedParameter wherever a subclass adds a parameter;
        /// each subclass constructor assigns its own string-table value.
        /// </summary>
        protected string TableAlias;

        protected ClauseBase(SqlClauseBuilder c) : base(c)
        {
        }

        /// <summary>
        /// Looks the column up through SqlValueFormatter by schema; if FindFieldBySchema returns
        /// null, the three column properties keep their defaults and later formats get a null
        /// ColumnName.
        /// </summary>
        protected ClauseBase(SqlClauseBuilder c, MxFieldSchema d) : base(c)
        {
            var col = this.SqlValueFormatter.FindFieldBySchema(d);
            if (col != null) {
                ColumnName = col.Name;
                ColumnDbType = col.DbType;
                ColumnNullable = col.AllowNull;
            }
        }

        protected ClauseBase(SqlClauseBuilder c, DataColumn d) : base(c)
        {
            // A null column is tolerated here, leaving the column properties at their defaults, so
            // callers may pass null.
            if (d != null) {
                ColumnName = d.Name;
                ColumnDbType = d.DbType;
                ColumnNullable = d.AllowNull;
            }
        }

        /// <summary>
        /// Turns one clause item into the raw value that BuildInList binds as a typed parameter,
        /// one parameter per item.
        /// </summary>
        protected abstract object GetKeyValue(T1 p0);
    }

    internal class UdfItemKeyBuilder : ClauseBase<UdfItemKeyClause, UdfItemKey>
    {
        public UdfItemKeyBuilder(SqlClauseBuilder c, MxFieldSchema d) : base(c, d)
        {
            // Both constructors assign the same alias, so parameters from this builder carry that
            // alias whichever way the column was given.
            TableAlias = StringTableLoader.GetString(141877);
        }

        public UdfItemKeyBuilder(SqlClauseBuilder c, DataColumn d) : base(c, d)
        {
            TableAlias = StringTableLoader.GetString(141877);
        }

        protected override object GetKeyValue(UdfItemKey c)
        {
            return c.Id;
        }

        protected override string GetEmptyClause(string c, UdfItemKeyClause d)
        {
            var result = (string)null;
            // The four operator codes fall into two pairs, each with its own format; any other
            // code sets QueryInvalidSyntax and returns null.
            if (c == StringTableLoader.GetString(18245) || c == StringTableLoader.GetString(18253)) {
                result = string.Format(StringTableLoader.GetString(141872), ColumnName);
            }
            else if (c == StringTableLoader.GetString(18241) || c == StringTableLoader.GetString(18249)) {
                result = string.Format(StringTableLoader.GetString(141769), ColumnName);
            }
            else {
                this.LastErrorCode = ErrorCode.QueryInvalidSyntax;
            }
            return result;
        }
    }

    internal class SecAccessBuilder : ClauseBase<UidKeyClause, UidKey>
    {
        /// <summary>
        /// Second column whose Name appears in every fragment this builder emits, next to
        /// ColumnName.
        /// </summary>
        private DataColumn privateColumn;

        public DataColumn PrivateColumn { get => privateColumn; set => privateColumn = value; }

        /// <summary>
        /// Read only by BuildModifyPrivilegeSql to check the privilege flags.
        /// </summary>
        protected IAccessContext AccessContext;

        /// <summary>
        /// When set, BuildInList and BuildModifyPrivilegeSql emit a second part that also names
        /// PrivateColumn's table and one of two fixed strings.
        /// </summary>
        protected bool IsMulti;

        /// <summary>
        /// Chooses which named fields become PrivateColumn and the key column, and which fixed
        /// string goes into the multi formats; it also turns off IsCurrentUserClause.
        /// </summary>
        protected bool HasCode;
        /// <summary>
        /// The key column comes from f and PrivateColumn is taken as given in e, so no field lookup
        /// happens.
        /// </summary>
        public SecAccessBuilder(SqlClauseBuilder c, SecAccessSchema d, DataColumn e, DataColumn f) : base(c, f)
        {
            // InitializeSchema must run before SetPrivateColumnDefault or SetColumnNameAndType,
            // because both read HasCode to decide which field to find or add.
            InitializeSchema(d);
            PrivateColumn = e;
        }

        public SecAccessBuilder(SqlClauseBuilder c, SecAccessSchema d, DataColumn e) : base(c, e)
        {
            InitializeSchema(d);
            SetPrivateColumnDefault();
        }

        /// <summary>
        /// With no column given, both PrivateColumn and the key column are found or added by name;
        /// ColumnNullable is not set on this path and stays false.
        /// </summary>
        public SecAccessBuilder(SqlClauseBuilder c, SecAccessSchema d) : base(c)
        {
            InitializeSchema(d);
            SetPrivateColumnDefault();
            SetColumnNameAndType();
        }

        public void InitializeSchema(SecAccessSchema c)
        {
            {
                var alias = StringTableLoader.GetString(43816);
                this.TableAlias = alias;
            }
            this.IsMulti = c.Multi;
            // HasCode records the result of the schema Code's Any call for the one listed string.
            this.HasCode = c.Code.Any(new string[] { StringTableLoader.GetString(54899) });
            this.AccessContext = c.AContext;
        }

        protected void SetPrivateColumnDefault()
        {
            if (this.HasCode) {
                // FindOrAddField is called on the formatter, so the field is added to it if it is
                // missing; the name depends only on HasCode.
                this.PrivateColumn = this.SqlValueFormatter.FindOrAddField(StringTableLoader.GetString(34389));
            }
            else {
                this.PrivateColumn = this.SqlValueFormatter.FindOrAddField(StringTableLoader.GetString(43934));
            }
        }

        protected void SetColumnNameAndType()
        {
            DataColumn column;
            if (this.HasCode) {
                column = this.SqlValueFormatter.FindOrAddField(StringTableLoader.GetString(34398));
            }
            else {
                column = this.SqlValueFormatter.FindOrAddField(StringTableLoader.GetString(36174));
            }
            ColumnName = column.Name;
            ColumnDbType = column.DbType;
        }

        public override string GetClause(UidKeyClause c)
        {
            var result = (string)null;
            // First pair of operator codes: a single item that has a value and is not public
            // becomes a parameterised comparison, while an empty or public single item and a
            // clause with zero items get the fixed PrivateColumn fragment; two or more items is a
            // syntax error.
            if (Valraria.Model.ModelHelpers.SysString.Equals(c.OP, new string[] { StringTableLoader.GetString(18245), StringTableLoader.GetString(18241) })) {
                if (c.Count == 1) {
                    if (HasValue(c.Value) && !UidKey.IsPublic(c.Value)) {
                        result = BuildComparison(c.OP, c.Value, c);
                    }
                    else {
                        result = BuildSingleOperatorSql(c.OP);
                    }
                }
                else if (c.Count == 0) {
                    result = BuildSingleOperatorSql(c.OP);
                }
                else {
                    this.LastErrorCode = ErrorCode.QueryInvalidSyntax;
                }
            }
            else if (Valraria.Model.ModelHelpers.SysString.Equals(c.OP, new string[] { StringTableLoader.GetString(18253), StringTableLoader.GetString(18249) })) {
                if (c.Count > 0) {
                    // If any item is empty or public, the list is split: owned private items go
                    // into the IN-style list and the rest are covered once by the fixed
                    // PrivateColumn fragment. The two parts are joined with a separator chosen by
                    // HasPrefix.
                    if (c.Items.Any(IsAccessibleEntry)) {
                        var inList = BuildInList(c.OP, c.Items.Where(IsOwnedPrivateEntry), c);
                        var singleSql = BuildSingleOperatorSql(c.OP);
                        // The joined result is used if either part came back non-null; the error
                        // is set only when both are null.
                        if (inList != null || singleSql != null) {
                            result = SqlClauseBuilder.JoinWithSeparatorParams(ClauseVisitor.HasPrefix(c.OP) ? StringTableLoader.GetString(34658) : StringTableLoader.GetString(32897), false, new string[] { inList, singleSql });
                        }
                        else {
                            this.LastErrorCode = ErrorCode.QueryInvalidSyntax;
                        }
                    }
                    else {
                        // When every item has a value and none is public, the whole list is bound
                        // with no extra fragment.
                        result = BuildInList(c.OP, c.Items, c);
                    }
                }
                else {
                    this.LastErrorCode = ErrorCode.QueryInvalidSyntax;
                }
            }
            else if (Valraria.Model.ModelHelpers.SysString.Equals(c.OP, StringTableLoader.GetString(54904))) {
                // The remaining operator code is accepted only for a clause naming the current
                // user; otherwise it is a syntax error.
                if (IsCurrentUserClause(c)) {
                    result = BuildComparison(c.OP, c.Value, c);
                }
                else {
                    this.LastErrorCode = ErrorCode.QueryInvalidSyntax;
                }
            }
            else {
                this.LastErrorCode = ErrorCode.QueryInvalidSyntax;
            }
            return result;
        }

        protected override string GetEmptyClause(string c, UidKeyClause d)
        {
            // An empty value becomes the same fixed PrivateColumn fragment that GetClause uses for
            // empty or public items.
            return BuildSingleOperatorSql(c);
        }

        protected override string BuildComparison(string c, string d, UidKeyClause e)
        {
            var result = (string)null;
            if (c == StringTableLoader.GetString(18245)) {
                // Format arguments are, in order, the new parameter, PrivateColumn.Name and
                // ColumnName; each call adds a fresh parameter to the formatter.
                result = string.Format(StringTableLoader.GetString(141800), this.SqlValueFormatter.AddTypedParameter(ColumnDbType, d, this.TableAlias), PrivateColumn.Name, ColumnName);
            }
            else if (c == StringTableLoader.GetString(18241)) {
                result = string.Format(StringTableLoader.GetString(141698), this.SqlValueFormatter.AddTypedParameter(ColumnDbType, d, this.TableAlias), PrivateColumn.Name, ColumnName);
            }
            else if (c == StringTableLoader.GetString(54904)) {
                // This operator adds no comparison itself and defers to the privilege check, which
                // may return an empty string.
                result = BuildModifyPrivilegeSql(d);
            }
            else {
                this.LastErrorCode = ErrorCode.QueryInvalidSyntax;
            }
            return result;
        }

        /// <summary>
        /// Builds the list in one pass: the first item writes the operator-specific header, later
        /// items write the separator, and then each item's parameter is added once and appended to
        /// both lists. Example: three items, the first operator of the second pair and IsMulti
        /// false give header, p1, separator, p2, separator, p3 and the closing string.
        /// </summary>
        protected override string BuildInList(string c, IEnumerable<UidKey> d, UidKeyClause e)
        {
            var isFirst = true;
            var inList = new StringBuilder(512);

            {
                var multiList = new StringBuilder(512);
                foreach (var item in d) {
                    if (isFirst) {
                        // The operator is checked only on the first item; an unknown code returns
                        // null at once, though parameters from earlier calls stay on the
                        // formatter.
                        if (c == StringTableLoader.GetString(18253)) {
                            inList.AppendFormat(StringTableLoader.GetString(141748), PrivateColumn.Name, ColumnName);
                            if (this.IsMulti) {
                                multiList.AppendFormat(StringTableLoader.GetString(141635), new object[] {
                                    PrivateColumn.Name,
                                    ColumnName,
                                    PrivateColumn.Table.AliasOrName,
                                    this.HasCode ? StringTableLoader.GetString(142552) : StringTableLoader.GetString(142556)
                                });
                            }
                        }
                        else if (c == StringTableLoader.GetString(18249)) {
                            inList.AppendFormat(StringTableLoader.GetString(142564), PrivateColumn.Name, ColumnName);
                            if (this.IsMulti) {
                                multiList.AppendFormat(StringTableLoader.GetString(142477), new object[] {
                                    PrivateColumn.Name,
                                    ColumnName,
                                    PrivateColumn.Table.AliasOrName,
                                    this.HasCode ? StringTableLoader.GetString(142552) : StringTableLoader.GetString(142556)
                                });
                            }
                        }
                        else {
                            LastErrorCode = ErrorCode.QueryInvalidSyntax;
                            return null;
                        }
                        isFirst = false;
                    }
                    else {
                        inList.Append(StringTableLoader.GetString(30457));
                        if (this.IsMulti) {
                            multiList.Append(StringTableLoader.GetString(30457));
                        }
                    }
                    // The same parameter text goes into both lists, so in multi mode one parameter
                    // is shared by both parts.
                    var value = this.SqlValueFormatter.AddTypedParameter(ColumnDbType, GetKeyValue(item), this.TableAlias);
                    inList.Append(value);
                    if (this.IsMulti) {
                        multiList.Append(value);
                    }
                }
                // isFirst still true means the sequence was empty, which is reported as a syntax
                // error with a null result.
                if (isFirst) {
                    LastErrorCode = ErrorCode.QueryInvalidSyntax;
                    return null;
                }
                // The closing string depends on HasPrefix and, for prefixed operators, on IsMulti;
                // the multi list always gets its own closing.
                if (ClauseVisitor.HasPrefix(c)) {
                    if (this.IsMulti) {
                        inList.Append(StringTableLoader.GetString(139290));
                    }
                    else {
                        inList.Append(StringTableLoader.GetString(139306));
                    }
                }
                else {
                    inList.Append(StringTableLoader.GetString(117988));
                }
                if (this.IsMulti) {
                    multiList.Append(StringTableLoader.GetString(139319));
                }
                // In multi mode both lists are merged through one format, so the multi result
                // never reaches the plain return below.
                if (this.IsMulti) {
                    return string.Format(StringTableLoader.GetString(117984), inList, multiList);
                }
            }
            return inList.ToString();
        }

        /// <summary>
        /// Only PrivateColumn.Name goes into the format, so this fragment depends on the operator
        /// pair alone and never adds a parameter.
        /// </summary>
        protected string BuildSingleOperatorSql(string c)
        {
            var result = (string)null;
            if (c == StringTableLoader.GetString(18245) || c == StringTableLoader.GetString(18253)) {
                result = string.Format(StringTableLoader.GetString(139325), PrivateColumn.Name);
            }
            else if (c == StringTableLoader.GetString(18241) || c == StringTableLoader.GetString(18249)) {
                result = string.Format(StringTableLoader.GetString(141255), PrivateColumn.Name);
            }
            else {
                LastErrorCode = ErrorCode.QueryInvalidSyntax;
            }
            return result;
        }

        protected bool IsCurrentUserClause(UidKeyClause c)
        {
            // Requires no Code and exactly one item; the item matches when LowerItem is the
            // current-user expression or its Uid equals the context's CurrentUserId.
            if (!HasCode && c.Count == 1) {
                if (UidKey.IsCurrentUserExpression(c.LowerItem)) {
                    return true;
                }
                if (Valraria.Model.ModelHelpers.SysString.Equal(c.LowerItem.Uid, SqlValueFormatter.Context.CurrentUserId)) {
                    return true;
                }
            }
            return false;
        }

        protected virtual string BuildModifyPrivilegeSql(string c)
        {
            // When the flag allows changing other users' private entries, an empty string is
            // returned and no parameter is added; otherwise the parameter is added once before
            // either format uses it.
            if (!AccessContext.Security.Privilege.AllowModifyOtherUsersPrivateEntries) {
                var value = this.SqlValueFormatter.AddTypedParameter(ColumnDbType, c, this.TableAlias);
                if (IsMulti) {
                    // The multi format takes five arguments, namely both column names, the
                    // parameter, PrivateColumn's table alias-or-name and the HasCode-selected
                    // string, while the plain one takes only the first three.
                    return string.Format(StringTableLoader.GetString(141258), new object[] {
                        PrivateColumn.Name,
                        ColumnName,
                        value,
                        PrivateColumn.Table.AliasOrName,
                        HasCode ? StringTableLoader.GetString(142552) : StringTableLoader.GetString(142556)
                    });
                }
                return string.Format(StringTableLoader.GetString(186701), PrivateColumn.Name, ColumnName, value);
            }
            return string.Empty;
        }

        protected override object GetKeyValue(UidKey c)
        {
            // Values are resolved through the formatter instead of being read straight from the
            // key, unlike UdfItemKeyBuilder, which returns Id.
            return SqlValueFormatter.ResolveUidValue(c);
        }

        /// <summary>
        /// Empty or public keys need no parameter; IsOwnedPrivateEntry is its exact complement, so
        /// the split in GetClause covers every item once.
        /// </summary>
        private bool IsAccessibleEntry(UidKey c)
        {
            return !HasValue(c) || UidKey.IsPublic(c);
        }

        private bool IsOwnedPrivateEntry(UidKey c)
        {
            return HasValue(c) && !UidKey.IsPublic(c);
        }
    }

    internal class UidKeyNotesClauseBuilder : SecAccessBuilder
    {
        public UidKeyNotesClauseBuilder(SqlClauseBuilder c, SecAccessSchema d) : base(c, d)
        {
        }

        protected override string BuildModifyPrivilegeSql(string c)
        {
            // Notes have their own flag, checked first; if it is set, no restriction is emitted,
            // whatever the general private-entry flag holds.
            if (AccessContext.Security.Privilege.AllowModifyDeleteOtherUsersNotes) {
                return string.Empty;
            }
            return base.BuildModifyPrivilegeSql(c);
        }
    }

    // common field with ColumnIdName, ColumnNumberName, TypeId
    internal abstract class UdfValueClauseBuilder<T0, T1> : ClauseBase<T0, T1>
        where T0 : ValueClause<T1>
        where T1 : IValue
    {
        private string columnIdName;
        public string ColumnIdName { get => columnIdName; set => columnIdName = value; }

        private string columnNumberName;
        public string ColumnNumberName { get => columnNumberName; set => columnNumberName = value; }

        private int typeId;
        public int TypeId { get => typeId; set => typeId = value; }

        /// <summary>
        /// TypeId 0 marks a plain column. ValidateClause and GetEmptyClause then defer fully
        /// to the base behaviour.
        /// </summary>
        protected UdfValueClauseBuilder(SqlClauseBuilder c) : base(c)
        {
            TypeId = 0;
            ColumnIdName = null;
            ColumnNumberName = null;
        }

        protected UdfValueClauseBuilder(SqlClauseBuilder c, string d, SqlDbType e) : base(c, d, e)
        {
            TypeId = 0;
            ColumnIdName = null;
            ColumnNumberName = null;
        }

        /// <summary>
        /// When the schema's Code is a UdfFieldCode, its TypeId is copied and two shared columns
        /// are found or added on the parent builder; any other Code leaves TypeId at 0. TableAlias
        /// is set on both paths.
        /// </summary>
        public UdfValueClauseBuilder(SqlClauseBuilder c, MxFieldSchema d) : base(c, d)
        {
            var udfFieldCode = d.Code as UdfFieldCode;
            if (udfFieldCode != null) {
                TypeId = udfFieldCode.TypeId;
                var idColumn = c.FindOrAddField(StringTableLoader.GetString(46884));
                if (idColumn != null) {
                    ColumnIdName = idColumn.Name;
                }
                var numberColumn = c.FindOrAddField(StringTableLoader.GetString(46883));
                if (numberColumn != null) {
                    ColumnNumberName = numberColumn.Name;
                }
            }
            else {
                TypeId = 0;
            }
            this.TableAlias = StringTableLoader.GetString(23433);
        }

        public override bool ValidateClause(T0 c)
        {
            // A nonzero TypeId needs both column names resolved, or the clause is rejected with
            // NotSupportedFieldQuery before base validation runs.
            if (TypeId != 0) {
                if (!string.IsNullOrEmpty(ColumnIdName) && !string.IsNullOrEmpty(ColumnNumberName)) {
                    return base.ValidateClause(c);
                }
                return SetError(ErrorCode.NotSupportedFieldQuery);
            }
            return base.ValidateClause(c);
        }

        protected override string GetEmptyClause(string c, T0 d)
        {
            var result = (string)null;
            if (TypeId == 0) {
                result = base.GetEmptyClause(c, d);
            }
            else if (c == StringTableLoader.GetString(18245) || c == StringTableLoader.GetString(18253)) {
                // Both operator pairs format the id and number column names with an Int parameter
                // holding TypeId, added with a null alias instead of TableAlias.
                result = string.Format(StringTableLoader.GetString(186378), new object[] {
                    ColumnIdName,
                    ColumnNumberName,
                    this.SqlValueFormatter.AddTypedParameter(SqlDbType.Int, TypeId, null)
                });
            }
            else if (c == StringTableLoader.GetString(18241) || c == StringTableLoader.GetString(18249)) {
                result = string.Format(StringTableLoader.GetString(188293), new object[] {
                    ColumnIdName,
                    ColumnNumberName,
                    this.SqlValueFormatter.AddTypedParameter(SqlDbType.Int, TypeId, null)
                });
            }
            else {
                LastErrorCode = ErrorCode.QueryInvalidSyntax;
            }
            return result;
        }
    }

    public partial class AddressClauseBuilder
    {
        public DataColumn CityColumn { get => cityColumn; protected set => cityColumn = value; }

        public DataColumn CountryColumn { get => column4; protected set => column4 = value; }

        public DataColumn StateProvinceColumn { get => column5; protected set => column5 = value; }

        public DataColumn ZipCodeColumn { get => column6; protected set => column6 = value; }

        /// <summary>
        /// The six field names are resolved once here, in order, through FindOrAddField, which also
        /// registers any missing field on the parent builder.
        /// </summary>
        public AddressClauseBuilder(SqlClauseBuilder c, string d, string e, string f, string i, string k, string l)
        {
            ParentBuilder = c;
            AddressLine1Column = ParentBuilder.FindOrAddField(d);
            AddressLine2Column = ParentBuilder.FindOrAddField(e);
            CityColumn = ParentBuilder.FindOrAddField(f);
            CountryColumn = ParentBuilder.FindOrAddField(i);
            StateProvinceColumn = ParentBuilder.FindOrAddField(k);
            ZipCodeColumn = ParentBuilder.FindOrAddField(l);
        }

        public string BuildAddressClause(AddressClause c)
        {
            var builder = new StringBuilder(1024);
            AppendAddressClause(builder, c);
            return builder.ToString();
        }

        public virtual void AppendAddressClause(StringBuilder c, AddressClause d)
        {
            // Negation is taken from a prefix of OP and passed on so that the joined fragment is
            // negated as a whole.
            var isNegated = d.OP.StartsWith(StringTableLoader.GetString(34670));
            // A clause with a value whose items join to nothing throws SqlFieldQueryException with
            // QueryNullValue instead of returning empty SQL; a clause without a value appends
            // nothing.
            if (d.HasValue && !ParentBuilder.AppendJoinedClauses(c, StringTableLoader.GetString(32897), isNegated, EnumerateAddressLines(d))) {
                throw new SqlFieldQueryException(ErrorCode.QueryNullValue, d);
            }
        }

        /// <summary>
        /// Lazily yields one fragment per item and skips nulls, so the join above sees only items
        /// that produced SQL.
        /// </summary>
        protected IEnumerable<string> EnumerateAddressLines(AddressClause c)
        {
            foreach (AddressObject item in c.Items) {
                var line = this.BuildAddressLine(c, item);
                if (line != null) {
                    yield return line;
                }
            }
        }

        public virtual string BuildAddressLine(AddressClause c, IAddressObject d)
        {
            // The comparison token is picked once per item: if OP contains the string from 46074,
            // that same string is used, otherwise the one from 144413.
            var isContains = c.OP.Contains(StringTableLoader.GetString(46074));
            var comparison = !isContains ? StringTableLoader.GetString(144413) : StringTableLoader.GetString(46074);
            var lines = new List<string>();
            string line;
            // Each of the six parts is handled the same way: a present property with text becomes
            // a parameterised comparison on its column, a present but empty one becomes the
            // column-only fragment, and an absent property adds nothing.
            if (d.HasProperty(StringTableLoader.GetString(141914))) {
                var s = ((IMultiValue)d).Property<IStringValue>(StringTableLoader.GetString(141914));
                if (!string.IsNullOrEmpty(s.Value)) {
                    line = string.Format(StringTableLoader.GetString(141935), AddressLine1Column.Name, ParentBuilder.AddFieldParameter(AddressLine1Column, s.Value, null), comparison);
                }
                else {
                    line = string.Format(StringTableLoader.GetString(141939), AddressLine1Column.Name);
                }
                lines.Add(line);
            }
            if (d.HasProperty(StringTableLoader.GetString(141834))) {
                var s2 = ((IMultiValue)d).Property<IStringValue>(StringTableLoader.GetString(141834));
                if (!string.IsNullOrEmpty(s2.Value)) {
                    line = string.Format(StringTableLoader.GetString(141935), AddressLine2Column.Name, ParentBuilder.AddFieldParameter(AddressLine2Column, s2.Value, null), comparison);
                }
                else {
                    line = string.Format(StringTableLoader.GetString(141939), AddressLine2Column.Name);
                }
                lines.Add(line);
            }
            if (d.HasProperty(StringTableLoader.GetString(46383))) {
                var s3 = ((IMultiValue)d).Property<IStringValue>(StringTableLoader.GetString(46383));
                if (!string.IsNullOrEmpty(s3.Value)) {
                    line = string.Format(StringTableLoader.GetString(141935), CityColumn.Name, ParentBuilder.AddFieldParameter(CityColumn, s3.Value, null), comparison);
                }
                else {
                    line = string.Format(StringTableLoader.GetString(141939), CityColumn.Name);
                }
                lines.Add(line);
            }
            if (d.HasProperty(StringTableLoader.GetString(46284))) {
                var s4 = ((IMultiValue)d).Property<IStringValue>(StringTableLoader.GetString(46284));
                if (!string.IsNullOrEmpty(s4.Value)) {
                    line = string.Format(StringTableLoader.GetString(141935), CountryColumn.Name, ParentBuilder.AddFieldParameter(CountryColumn, s4.Value, null), comparison);
                }
                else {
                    line = string.Format(StringTableLoader.GetString(141939), CountryColumn.Name);
                }
                lines.Add(line);
            }
            if (d.HasProperty(StringTableLoader.GetString(141855))) {
                var s5 = ((IMultiValue)d).Property<IStringValue>(StringTableLoader.GetString(141855));
                if (!string.IsNullOrEmpty(s5.Value)) {
                    line = string.Format(StringTableLoader.GetString(141935), StateProvinceColumn.Name, ParentBuilder.AddFieldParameter(StateProvinceColumn, s5.Value, null), comparison);
                }
                else {
                    line = string.Format(StringTableLoader.GetString(141939), StateProvinceColumn.Name);
                }
                lines.Add(line);
            }

            if (d.HasProperty(StringTableLoader.GetString(141869))) {
                var s6 = ((IMultiValue)d).Property<IStringValue>(StringTableLoader.GetString(141869));
                if (!string.IsNullOrEmpty(s6.Value)) {
                    line = string.Format(StringTableLoader.GetString(141935), ZipCodeColumn.Name, ParentBuilder.AddFieldParameter(ZipCodeColumn, s6.Value, null), comparison);
                }
                else {
                    line = string.Format(StringTableLoader.GetString(141939), ZipCodeColumn.Name);
                }
                lines.Add(line);
            }
            // Parts are joined with the separator from 34658; an item with none of the six
            // properties gives JoinNonEmpty an empty list.
            return SqlClauseBuilder.JoinNonEmpty(StringTableLoader.GetString(34658), lines);
        }
    }
}
