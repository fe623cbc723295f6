/*
 * Handles storage for case objects and builds SQL for configuration-setting rows. CaseAccess2
 * checks its arguments and permissions first. It then runs create, update and delete under a
 * per-type process lock and a SQL transaction, handing the row work to CaseRecord or to a stored
 * procedure. After a save it can reload the object through LoadByKey, which stores the column
 * bindings that FillValues later applies to a reader row. ConfigSettingAccess extends
 * SqlClauseBuilder to map field codes and aliases onto typed columns and to turn a four-part
 * setting key into parameterized filter and sort terms, and its nested ConfigSettingColumns moves
 * those four columns in and out of one ConfigurationSettingKey.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;

/// <summary>
/// Each write path follows the same order: validate, check the permission, take the process lock,
/// begin a transaction, do the work through a CaseRecord, commit, then optionally reload. Nothing
/// is written before the argument and permission checks pass.
/// </summary>
internal class CaseAccess2 : AccessBase, ICaseAccess, IAccess, IDisposable {
    /// <summary>
    /// Bindings chosen by the most recent LoadByKey call. FillValues reads from this list, so it is
    /// null until LoadByKey has run once, and each new LoadByKey call replaces it.
    /// </summary>
    protected List<SecureRecordBase.ColumnBinding> LoadedFields;

    /// <summary>
    /// The optional callback runs once, after base construction, and receives the finished
    /// instance. Passing null skips it.
    /// </summary>
    public CaseAccess2(IAccessContext context, Action<ICaseAccess> onCreated = null) : base(context) {
        if (onCreated != null) {
            onCreated(this);
        }
    }

    /// <summary>
    /// Returns true whenever no exception is thrown. The result of the optional reload is not
    /// reflected in the return value.
    /// </summary>
    public bool Create(ICaseObject o, CaseAccessOptions option) {
        if (o == null) {
            throw new ObjectNotFoundException(StringTableLoader.GetString(31766), ErrorCode.InvalidParameter);
        }
        if (!Context.Security.CaseHandler.CanCreate()) {
            throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, (MxFieldSchema)o.Schema);
        }
        if (o.Schema is CaseDefaultSchema) {
            throw new NotImplementedException();
        }
        CaseDefaultKey defaultKey;
        // The lock name is the runtime type's full name, so every create, update and delete on
        // this type contends for the same lock on this connection while the transaction is open.
        using (new AccessBase.ProcessLock(Connection, GetType().FullName)) {
            using (SqlTransaction transaction = Connection.BeginTransaction()) {
                CaseRecord record = new CaseRecord(Context, o.Schema);
                record.Creator = () => new EntryCreator(Context, true);
                record.UdfCreator = () => new ClientCodeTable(Context, true);
                using (CaseRecord current = record) {
                    current.ApplyScope(o);
                    // Defaults are loaded only when an options object is supplied and
                    // IgnoreDefault is false, so a null option skips them. The default record is
                    // keyed by the current user id and number 0, read in DefaultMode, and loaded
                    // into current before the caller's values are applied.
                    if (option != null && !option.IgnoreDefault) {
                        defaultKey = ModelHelpers.GetSchema<CaseDefaultSchema>(Context)[StringTableLoader.GetString(16533)].CreateObject<CaseDefaultKey>(key => key.Assign(Context.CurrentUserId, 0));
                        current.EnsureValues();
                        current.DcUdf.InitializeValues();
                        current.TryRead(transaction.Connection, transaction, defaultKey, new ReadOption(1) { DefaultMode = true });
                    }
                    // PrepareInsert runs before CopyFieldsTo, and CopyFieldsTo runs after the
                    // defaults are read. The caller's values therefore overwrite any defaults, and
                    // Save receives null as the original because there is no earlier row.
                    current.PrepareInsert(transaction);
                    current.CopyFieldsTo(o);
                    current.Save(transaction, null);
                    transaction.Commit();
                    // The generated key is copied back to o only after Commit. If Save or Commit
                    // throws, o keeps the key it had before the call.
                    o.Key.Assign((MxEntityKey)current.Key);
                }
            }
        }
        // The object is reloaded only when ReadAfterSave is set and Scope.HasLessOrAll does not
        // report the listed field for o. The key is copied into a separate CaseKey before
        // o.Clear() so that the lookup still has it after the object is emptied.
        if (option != null && option.ReadAfterSave && !Scope.HasLessOrAll(o, new string[] { StringTableLoader.GetString(16879) })) {
            CaseKey caseKey = o.Schema[StringTableLoader.GetString(16533)].CreateObject<CaseKey>(key => key.Assign((MxEntityKey)o.Key));
            o.Clear();
            LoadByKey(o, caseKey);
        }
        return true;
    }

    /// <summary>
    /// Builds a single SELECT through CaseQueryWriter in SearchMode, filtered by an
    /// MxEntityKeyClause on the key field. If at least one row comes back, the first row is copied
    /// into caseObject and the method returns true. If there are no rows, it returns false and
    /// leaves caseObject untouched.
    /// </summary>
    public bool LoadByKey(ICaseObject caseObject, CaseKey key) {
        using (SqlCommand command = Connection.CreateCommand()) {
            string where;
            StringBuilder sql = new StringBuilder(1024);
            CaseQueryWriter writer = new CaseQueryWriter(Context, command, StringTableLoader.GetString(23439)) { SearchMode = true };
            writer.OnBeforeBuild(true);
            // BuildMultiValueProperties chooses the columns for this schema and object. Those
            // bindings are kept in LoadedFields so that FillValues reads the same columns, in the
            // same positions, as the SELECT built just below.
            LoadedFields = writer.BuildMultiValueProperties(caseObject.Schema, caseObject);
            where = writer.ToSql(new MxEntityKeyClause(StringTableLoader.GetString(18245), caseObject.Schema[StringTableLoader.GetString(16533)] as KeySchema, (MxEntityKey)key));
            writer.AppendSelect(sql);
            writer.AppendTableHeader(sql);
            writer.AppendBlock2(sql, where);
            command.CommandText = sql.ToString();
            SqlDataReader reader = command.ExecuteReader();
            try {
                // Only the first row is used. The reader is disposed in the finally block, both on
                // the early true return and when no row is found.
                if (reader.HasRows && reader.Read()) {
                    FillValues(index => reader[index], caseObject);
                    return true;
                }
            }
            finally {
                if (reader != null) {
                    reader.Dispose();
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike Create, Update requires a key that has a value. It returns false when no row can be
    /// read for that key, and returns true after a commit.
    /// </summary>
    public bool Update(ICaseObject o, CaseAccessOptions option) {
        if (o == null) {
            throw new ObjectNotFoundException(StringTableLoader.GetString(31766), ErrorCode.InvalidParameter);
        }
        if (!ModelHelpers.HasValue(o.Key)) {
            throw new ObjectNotFoundException(StringTableLoader.GetString(31766), ErrorCode.InvalidKey);
        }
        string defaultEntryUid;
        // For the default schema, a key equal to UidKey.CurrentUser is first rewritten to the
        // current user id and number 0. After that rewrite, GetDefaultEntryUid is taken from the
        // resolved key.
        if (o.Schema is CaseDefaultSchema) {
            if (UidKey.CurrentUser.Equals(o.Key.Value)) {
                o.Key.Assign(Context.CurrentUserId, 0);
            }
            defaultEntryUid = o.Key.GetDefaultEntryUid();
        }
        else {
            defaultEntryUid = null;
        }
        // A default entry can be updated only by an administrator or by the user whose id matches
        // the entry's uid. Any other case, including a default-schema key with no entry uid, falls
        // back to CaseHandler.CanUpdate.
        if (defaultEntryUid != null) {
            if (!Context.Security.Role.Administrator && !ModelHelpers.SysString.Equals(Context.CurrentUserId, defaultEntryUid)) {
                throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, (MxFieldSchema)o.Schema);
            }
        }
        else if (!Context.Security.CaseHandler.CanUpdate()) {
            throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, (MxFieldSchema)o.Schema);
        }
        CaseRecord original;
        using (new AccessBase.ProcessLock(Connection, GetType().FullName)) {
            using (SqlTransaction transaction = Connection.BeginTransaction()) {
                CaseRecord record = new CaseRecord(Context, o.Schema);
                // DefaultMode on the entry creator follows the same test as the permission check
                // above: it is on only when a default entry uid was found.
                record.Creator = () => new EntryCreator(Context, true) { DefaultMode = defaultEntryUid != null };
                record.UdfCreator = () => new ClientCodeTable(Context, true);
                using (CaseRecord current = record) {
                    current.ApplyScope(o);
                    // If the record cannot be read, nothing is saved or committed. The transaction
                    // is disposed without a commit, and the method returns false.
                    if (current.TryRead(transaction.Connection, transaction, o.Key, new ReadOption(1))) {
                        // The original record is filled from current after the read but before
                        // CopyFieldsTo writes o's values into current. Save therefore receives the
                        // state as read, alongside the edited record. Create passes null here
                        // instead.
                        original = new CaseRecord(Context, o.Schema);
                        current.MergeInto(original);
                        current.CopyFieldsTo(o);
                        current.Save(transaction, original);
                        transaction.Commit();
                    }
                    else {
                        return false;
                    }
                }
            }
        }
        // Uses the same reload rule as Create. The key is captured before o.Clear(), and the
        // result of the reload is ignored.
        if (option != null && option.ReadAfterSave && !Scope.HasLessOrAll(o, new string[] { StringTableLoader.GetString(16879) })) {
            CaseKey caseKey = o.Schema[StringTableLoader.GetString(16533)].CreateObject<CaseKey>(key => key.Assign((MxEntityKey)o.Key));
            o.Clear();
            LoadByKey(o, caseKey);
        }
        return true;
    }

    /// <summary>
    /// Removes the row through a stored procedure rather than through CaseRecord. The key's Id and
    /// Number are passed as inputs, and the procedure's return value is read back afterwards.
    /// </summary>
    public void Delete(ICaseObject o) {
        if (o == null) {
            throw new ObjectNotFoundException(StringTableLoader.GetString(31766), ErrorCode.InvalidParameter);
        }
        if (!ModelHelpers.HasValue(o.Key)) {
            throw new ObjectNotFoundException(StringTableLoader.GetString(31766), ErrorCode.InvalidKey);
        }
        if (!Context.Security.CaseHandler.CanDelete()) {
            throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, (MxFieldSchema)o.Schema);
        }
        using (new AccessBase.ProcessLock(Connection, GetType().FullName)) {
            using (SqlTransaction transaction = Connection.BeginTransaction()) {
                SqlCommand procedure = new SqlCommand(StringTableLoader.GetString(93736), transaction.Connection, transaction);
                procedure.CommandType = CommandType.StoredProcedure;
                using (SqlCommand command = procedure) {
                    // The Id parameter is declared as VarChar of length 24, and Number as Int, so
                    // key values must fit those types when the procedure is called.
                    command.Parameters.Add(new SqlParameter(StringTableLoader.GetString(93639), SqlDbType.VarChar, 24) { Direction = ParameterDirection.Input, Value = o.Key.Id });
                    command.Parameters.Add(new SqlParameter(StringTableLoader.GetString(93640), SqlDbType.Int) { Direction = ParameterDirection.Input, Value = o.Key.Number });
                    command.Parameters.Add(new SqlParameter(StringTableLoader.GetString(42789), SqlDbType.Int) { Direction = ParameterDirection.ReturnValue });
                    command.ExecuteNonQuery();
                    // Any non-zero return value is reported as DeleteAccessDenied. The exception
                    // is thrown before Commit, so the transaction is disposed without being
                    // committed.
                    if ((int)command.Parameters[StringTableLoader.GetString(42789)].Value != 0) {
                        throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, (MxFieldSchema)o.Schema);
                    }
                    transaction.Commit();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Applies each binding in LoadedFields to the caseObject property with the matching ID,
    /// reading cells through readColumn. It depends on an earlier LoadByKey call, and the reader's
    /// column positions must match the query LoadByKey built.
    /// </summary>
    public void FillValues(Func<int, object> readColumn, ICaseObject caseObject) {
        foreach (SecureRecordBase.ColumnBinding binding in LoadedFields) {
            binding.ReadInto(readColumn, caseObject[binding.ID]);
        }
    }

    /// <summary>
    /// Replaces whatever list the caller passed with a new, empty one. Callers always get back a
    /// non-null list containing no checks.
    /// </summary>
    public void Validate(ICaseObject o, ref List<ValidationFieldCheck> v) {
        v = new List<ValidationFieldCheck>();
    }

    public void SetSecurityContext(ISecContext securityContext) {
        throw new NotImplementedException(System.String.Empty);
    }
}

/// <summary>
/// Clause builder for configuration-setting rows, built on the table name given to the base class.
/// Field codes and aliases are mapped to concrete columns here. One composite field stands for four
/// code columns, which are sorted and filtered together in a fixed order.
/// </summary>
internal class ConfigSettingAccess : SqlClauseBuilder {
    /// <summary>
    /// For the composite field, the result is four order terms joined by the same separator, each
    /// using the requested direction, in code order one to four. For example, a descending sort
    /// yields four descending terms. Every other field uses the base behaviour.
    /// </summary>
    internal override string BuildSortExpression(MxFieldSchema field, ReadOption.FieldSortOrder sortOrder) {
        if (field.Code.Equals(StringTableLoader.GetString(16879))) {
            return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(93661)), sortOrder.Direction) + StringTableLoader.GetString(30457) + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(93669)), sortOrder.Direction) + StringTableLoader.GetString(30457) + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(93678)), sortOrder.Direction) + StringTableLoader.GetString(30457) + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(93686)), sortOrder.Direction);
        }
        return base.BuildSortExpression(field, sortOrder);
    }

    /// <summary>
    /// The composite field gets a ConfigSettingColumns binding over four columns. The field
    /// returning null gets no column binding at all. Every other field is resolved by the base
    /// class.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema field, IScope scope) {
        if (field.Code.Equals(StringTableLoader.GetString(16879))) {
            return new ConfigSettingColumns(this);
        }
        if (field.Code.Equals(StringTableLoader.GetString(16875))) {
            return null;
        }
        return base.ResolveFieldType(field, scope);
    }

    /// <summary>
    /// The alias defaults to "N" when the caller gives none, and it is passed to the base class
    /// along with the table name.
    /// </summary>
    public ConfigSettingAccess(IAccessContext context, SqlCommand command, string alias = "N") : base(context, command, StringTableLoader.GetString(93689), alias) {
    }

    /// <summary>
    /// Matching is done on the ToSysLower form of the name, so differently cased aliases resolve
    /// alike. Several aliases point to the same column, and any name not listed returns null rather
    /// than throwing.
    /// </summary>
    protected override string ResolveColumnName(string name) {
        var lowered = ModelHelpers.ToSysLower(name);
        switch (lowered) {
        case string _ when lowered == StringTableLoader.GetString(46830):
            return StringTableLoader.GetString(33363);
        case string _ when lowered == StringTableLoader.GetString(41054):
            return StringTableLoader.GetString(33732);
        case string _ when lowered == StringTableLoader.GetString(46814):
            return StringTableLoader.GetString(33748);
        case string _ when lowered == StringTableLoader.GetString(93589):
        case string _ when lowered == StringTableLoader.GetString(93581):
            return StringTableLoader.GetString(93661);
        case string _ when lowered == StringTableLoader.GetString(93587):
        case string _ when lowered == StringTableLoader.GetString(93604):
            return StringTableLoader.GetString(93669);
        case string _ when lowered == StringTableLoader.GetString(93602):
        case string _ when lowered == StringTableLoader.GetString(93610):
            return StringTableLoader.GetString(93678);
        case string _ when lowered == StringTableLoader.GetString(93627):
        case string _ when lowered == StringTableLoader.GetString(93616):
            return StringTableLoader.GetString(93686);
        case string _ when lowered == StringTableLoader.GetString(93505):
        case string _ when lowered == StringTableLoader.GetString(17855):
            return StringTableLoader.GetString(93451);
        case string _ when lowered == StringTableLoader.GetString(52229):
        case string _ when lowered == StringTableLoader.GetString(93513):
            return StringTableLoader.GetString(93459);
        case string _ when lowered == StringTableLoader.GetString(93528):
            return StringTableLoader.GetString(29516);
        case string _ when lowered == StringTableLoader.GetString(93537):
        case string _ when lowered == StringTableLoader.GetString(93547):
            return StringTableLoader.GetString(93474);
        case string _ when lowered == StringTableLoader.GetString(93565):
            return StringTableLoader.GetString(93492);
        case string _ when lowered == StringTableLoader.GetString(93562):
        case string _ when lowered == StringTableLoader.GetString(54517):
            return StringTableLoader.GetString(11658);
        case string _ when lowered == StringTableLoader.GetString(93442):
        case string _ when lowered == StringTableLoader.GetString(54502):
            return StringTableLoader.GetString(93489);
        }
        return null;
    }

    /// <summary>
    /// Maps field codes directly to column names, including the four code columns. Any other code
    /// falls back to ResolveColumnName on its ID, which can return null for an unknown code.
    /// </summary>
    protected override string FormatValue(MxFieldSchema field) {
        if (field.Code.Equals(StringTableLoader.GetString(54940))) {
            return StringTableLoader.GetString(93661);
        }
        if (field.Code.Equals(StringTableLoader.GetString(54938))) {
            return StringTableLoader.GetString(93669);
        }
        if (field.Code.Equals(StringTableLoader.GetString(29624))) {
            return StringTableLoader.GetString(93678);
        }
        if (field.Code.Equals(StringTableLoader.GetString(29510))) {
            return StringTableLoader.GetString(93686);
        }
        if (field.Code.Equals(StringTableLoader.GetString(17891))) {
            return StringTableLoader.GetString(93451);
        }
        if (field.Code.Equals(StringTableLoader.GetString(18395))) {
            return StringTableLoader.GetString(93459);
        }
        if (field.Code.Equals(StringTableLoader.GetString(54944))) {
            return StringTableLoader.GetString(93474);
        }
        if (field.Code.Equals(StringTableLoader.GetString(17713))) {
            return StringTableLoader.GetString(11658);
        }
        if (field.Code.Equals(StringTableLoader.GetString(17609))) {
            return StringTableLoader.GetString(93489);
        }
        return ResolveColumnName(field.Code.ID);
    }

    /// <summary>
    /// The first column is always registered. The remaining columns are added only when includeAll
    /// is true; otherwise the method returns right after the first one.
    /// </summary>
    public override void OnBeforeBuild(bool includeAll = false) {
        RequireField(StringTableLoader.GetString(33363));
        if (!includeAll) {
            return;
        }
        RequireField(StringTableLoader.GetString(33732));
        RequireField(StringTableLoader.GetString(33748));
        RequireField(StringTableLoader.GetString(93661));
        RequireField(StringTableLoader.GetString(93669));
        RequireField(StringTableLoader.GetString(93678));
        RequireField(StringTableLoader.GetString(93686));
        RequireField(StringTableLoader.GetString(17891));
        RequireField(StringTableLoader.GetString(18395));
        RequireField(StringTableLoader.GetString(29516));
        RequireField(StringTableLoader.GetString(54944));
        RequireField(StringTableLoader.GetString(29516));
        RequireField(StringTableLoader.GetString(54944));
        RequireField(StringTableLoader.GetString(93492));
        RequireField(StringTableLoader.GetString(17713));
        RequireField(StringTableLoader.GetString(17609));
    }

    /// <summary>
    /// Returns a typed column definition for a name or alias; a null or empty name throws at once.
    /// Most aliases produce a column under the canonical name instead of the requested one, so the
    /// same physical column is described the same way whichever name was used. The VarChar lengths
    /// are 32 for each code column, then 64, 250 and 2048. Int, Decimal and DateTime columns pass
    /// -1 as the size.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string name, int index) {
        if (System.String.IsNullOrEmpty(name)) {
            throw new NotImplementedException(System.String.Format(StringTableLoader.GetString(43183), name));
        }
        switch (name) {
        case string _ when name == StringTableLoader.GetString(33363):
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, name, index, SqlDbType.Int, false, -1);
        case string _ when name == StringTableLoader.GetString(33732):
        case string _ when name == StringTableLoader.GetString(33748):
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, name, index, SqlDbType.Decimal, true, -1);
        case string _ when name == StringTableLoader.GetString(54940):
        case string _ when name == StringTableLoader.GetString(93661):
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, StringTableLoader.GetString(93661), index, SqlDbType.VarChar, false, 32);
        case string _ when name == StringTableLoader.GetString(54938):
        case string _ when name == StringTableLoader.GetString(93669):
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, StringTableLoader.GetString(93669), index, SqlDbType.VarChar, false, 32);
        case string _ when name == StringTableLoader.GetString(29624):
        case string _ when name == StringTableLoader.GetString(93678):
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, StringTableLoader.GetString(93678), index, SqlDbType.VarChar, false, 32);
        case string _ when name == StringTableLoader.GetString(93686):
        case string _ when name == StringTableLoader.GetString(29510):
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, StringTableLoader.GetString(93686), index, SqlDbType.VarChar, false, 32);
        case string _ when name == StringTableLoader.GetString(17891):
        case string _ when name == StringTableLoader.GetString(93451):
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, StringTableLoader.GetString(93451), index, SqlDbType.VarChar, true, 64);
        case string _ when name == StringTableLoader.GetString(93459):
        case string _ when name == StringTableLoader.GetString(18395):
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, StringTableLoader.GetString(93459), index, SqlDbType.VarChar, true, 250);
        case string _ when name == StringTableLoader.GetString(29516):
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, StringTableLoader.GetString(29516), index, SqlDbType.Int, true, -1);
        case string _ when name == StringTableLoader.GetString(93474):
        case string _ when name == StringTableLoader.GetString(54944):
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, StringTableLoader.GetString(93474), index, SqlDbType.VarChar, true, 2048);
        case string _ when name == StringTableLoader.GetString(93492):
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, name, index, SqlDbType.Int, true, -1);
        case string _ when name == StringTableLoader.GetString(11658):
        case string _ when name == StringTableLoader.GetString(17713):
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, StringTableLoader.GetString(11658), index, SqlDbType.DateTime, false, -1);
        case string _ when name == StringTableLoader.GetString(17609):
        case string _ when name == StringTableLoader.GetString(93489):
            return new SecureRecordBase.DataColumn((SecureRecordBase.NamedSource)ClauseContext, StringTableLoader.GetString(93489), index, SqlDbType.DateTime, false, -1);
        }
        // Any name not listed above throws, and the message is formatted with the rejected name.
        throw new NotImplementedException(System.String.Format(StringTableLoader.GetString(93498), name));
    }

    /// <summary>
    /// Setting-key clauses are handled here as four column comparisons. Every other clause type
    /// goes to the base class.
    /// </summary>
    protected override void AppendFieldClause(StringBuilder sql, FieldClause clause) {
        if (clause is ConfigurationSettingKeyClause) {
            AppendConfigSettingClause(sql, (ConfigurationSettingKeyClause)clause);
            return;
        }
        base.AppendFieldClause(sql, clause);
    }

    /// <summary>
    /// Only a clause holding exactly one key is supported. Zero keys, or two or more, raise
    /// SqlFieldQueryException with NotSupportedValue.
    /// </summary>
    protected void AppendConfigSettingClause(StringBuilder sql, ConfigurationSettingKeyClause clause) {
        if (clause.Count == 1) {
            AppendConfigSettingValues(sql, clause.Items[0]);
            return;
        }
        throw new SqlFieldQueryException(ErrorCode.NotSupportedValue, clause);
    }

    /// <summary>
    /// Builds one comparison per code column, in order one to four. Each key part goes into Command
    /// as a parameter through AddParameterForField, not into the SQL text, and the column is added
    /// to the builder if it is not already there.
    /// </summary>
    protected void AppendConfigSettingValues(StringBuilder sql, ConfigurationSettingKey key) {
        List<string> terms = new List<string>();
        SecureRecordBase.DataColumn code1 = FindOrAddField(StringTableLoader.GetString(93661));
        terms.Add(System.String.Format(StringTableLoader.GetString(93424), code1.Name, SqlClauseBuilder.AddParameterForField(Command, code1, key.Code1, null)));
        SecureRecordBase.DataColumn code2 = FindOrAddField(StringTableLoader.GetString(93669));
        terms.Add(System.String.Format(StringTableLoader.GetString(93424), code2.Name, SqlClauseBuilder.AddParameterForField(Command, code2, key.Code2, null)));
        SecureRecordBase.DataColumn code3 = FindOrAddField(StringTableLoader.GetString(93678));
        terms.Add(System.String.Format(StringTableLoader.GetString(93424), code3.Name, SqlClauseBuilder.AddParameterForField(Command, code3, key.Code3, null)));
        SecureRecordBase.DataColumn code4 = FindOrAddField(StringTableLoader.GetString(93686));
        terms.Add(System.String.Format(StringTableLoader.GetString(93424), code4.Name, SqlClauseBuilder.AddParameterForField(Command, code4, key.Code4, null)));
        // The four terms are joined with the separator from the string table. The false argument
        // is passed unchanged to AppendJoinedClauses.
        AppendJoinedClauses(sql, StringTableLoader.GetString(34658), false, terms);
    }

    /// <summary>
    /// Binding that maps one ConfigurationSettingKey value onto the four code columns. It is
    /// created by ResolveFieldType for the composite field.
    /// </summary>
    internal class ConfigSettingColumns : SecureRecordBase.BindingCollection {
        public SecureRecordBase.DataColumn Code1Column;
        public SecureRecordBase.DataColumn Code2Column;
        public SecureRecordBase.DataColumn Code3Column;
        public SecureRecordBase.DataColumn Code4Column;

        /// <summary>
        /// The four columns are looked up, or added, once here and then reused by every read and
        /// write. The binding is registered under the key field's code passed to the base class.
        /// </summary>
        public ConfigSettingColumns(ConfigSettingAccess access) : base(StringTableLoader.GetString(16533)) {
            this.Code1Column = access.GetOrAddField(StringTableLoader.GetString(93661), true);
            this.Code2Column = access.GetOrAddField(StringTableLoader.GetString(93669), true);
            this.Code3Column = access.GetOrAddField(StringTableLoader.GetString(93678), true);
            this.Code4Column = access.GetOrAddField(StringTableLoader.GetString(93686), true);
        }

        /// <summary>
        /// Reads the four code columns as strings and assigns them to the key together. The value
        /// is cast with as, so an IValue that is not a ConfigurationSettingKey becomes null before
        /// Assign is called.
        /// </summary>
        public override void ReadInto(Func<int, object> readColumn, IValue value) {
            (value as ConfigurationSettingKey).Assign(SecureRecordBase.DataColumn.ReadString(readColumn, this.Code1Column, null), SecureRecordBase.DataColumn.ReadString(readColumn, this.Code2Column, null), SecureRecordBase.DataColumn.ReadString(readColumn, this.Code3Column, null), SecureRecordBase.DataColumn.ReadString(readColumn, this.Code4Column, null));
        }

        /// <summary>
        /// Writes the key's four codes to their columns through SetStringColumn, in the same order
        /// that ReadInto reads them.
        /// </summary>
        public override void WriteFrom(Action<int, object> writeColumn, IValue value) {
            ConfigurationSettingKey key = value as ConfigurationSettingKey;
            SecureRecordBase.DataColumn.SetStringColumn(key.Code1, this.Code1Column, writeColumn);
            SecureRecordBase.DataColumn.SetStringColumn(key.Code2, this.Code2Column, writeColumn);
            SecureRecordBase.DataColumn.SetStringColumn(key.Code3, this.Code3Column, writeColumn);
            SecureRecordBase.DataColumn.SetStringColumn(key.Code4, this.Code4Column, writeColumn);
        }
    }
}
