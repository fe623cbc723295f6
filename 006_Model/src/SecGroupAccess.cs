/*
 * Stores security groups in a SQL table. Create and Update check the inherited securityHandler and
 * enforce the 90-member cap on the group's member list. Delete checks only for a null object and
 * the delete permission. All three then take an AccessBase.ProcessLock keyed by this class's full
 * type name and work inside one transaction. There the group row is written through a
 * SecGroupFieldMapper and the companion SecGroupMemberAccess gets the same transaction, so both
 * commit or neither does. Read and LoadValues run plain keyed SELECTs, and Update uses LoadValues'
 * raw row as the baseline for writing only changed columns.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using ISecGroupAccess = Valraria.Model.Access.ISecGroupAccess;
using UidKeyClause = Valraria.Model.Query.UidKeyClause;
using Clause = Valraria.Model.Query.Clause;

internal class SecGroupAccess : SecGroupReaderBase, ISecGroupAccess
{
    /// <summary>
    /// Caps the members per group; 90 entries of 12 bytes each exactly fill the 1080-byte block
    /// that SecGroupRecordBase.EncodeMemberList builds.
    /// </summary>
    const int MAX_NUMBER_MEMBER_GROUP = 90;

    /// <summary>
    /// Member writer that Create, Update and Delete call with their own open transaction, so member
    /// changes commit or roll back together with the group row.
    /// </summary>
    SecGroupMemberAccess m_cSecGroupRightAccess;

    public SecGroupAccess(IAccessContext context, Action<ISecGroupAccess> callback = null) : base(context)
    {
        m_cSecGroupRightAccess = new SecGroupMemberAccess(context, null);
    }

    /// <summary>
    /// Inserts a new group and its members and returns true. Every failure surfaces as an
    /// exception, never as false. The following each throw before any SQL runs: a null object, a
    /// key without a value, a refused create permission, more than 90 distinct members, or a
    /// malformed group id.
    /// </summary>
    public bool Create(ISecGroupObject o, IScope scope)
    {
        if (o == null)
            throw new ObjectNotFoundException("SecGroup", ErrorCode.InvalidParameter);

        if (o.Key.HasValue)
        {
            // 20210824 Audit - put SecGroup creation behind restriction
            var secHandler = securityHandler;
            // A missing handler is treated the same as a refusal.
            if (secHandler == null || !securityHandler.CanCreate())
                throw new MxAccessDeniedException(ErrorCode.CreateAccessDenied, o.Schema);

            // Duplicates are found case-insensitively through ToUpperInvariant, and the first
            // spelling wins in the original order: members ab, AB, cd become ab, cd.
            if (o.HasPropertyValue(StringTableLoader.GetString(29955)))
            {
                // 20210708 AuditBUG Remove Duplicate Member Ids from List
                var uids = o.Property<UidKeyEnum>(StringTableLoader.GetString(29955));
                var newUidKeyEnum = new List<UidKey>();
                var tempUids = new HashSet<string>();
                foreach (var member in uids)
                {
                    if (!tempUids.Contains(member.Uid.ToUpperInvariant()))
                    {
                        tempUids.Add(member.Uid.ToUpperInvariant());
                        newUidKeyEnum.Add(member);
                    }
                }

                // 20210708 AuditBUG Replace old enumeration with new enumeration (w/duplicates removed)
                uids.Clear();
                // The list is emptied and refilled in place rather than replaced, so the object's
                // own member property ends up holding the de-duplicated entries.
                foreach (var newMember in newUidKeyEnum)
                {
                    uids.Add(newMember);
                }
            }

            // The cap is applied after de-duplication, so 91 entries with one repeated id pass as
            // 90.
            var count = 0;
            if (o.HasPropertyValue(StringTableLoader.GetString(29955)))
                count = o.Property<UidKeyEnum>(StringTableLoader.GetString(29955)).Count;
            if (count > MAX_NUMBER_MEMBER_GROUP)
                throw new ObjectValidationException(ErrorCode.UpdateValidationFail, o.Property<UidKeyEnum>(StringTableLoader.GetString(29955)).Schema, String.Format("Exceeds group's maximum users limit {0}", MAX_NUMBER_MEMBER_GROUP));

            string strValidate = "";
            // The key is upper-cased in place before validation, so a lower-case id that is
            // otherwise well formed is accepted and stored in capitals.
            o.Key.Assign(o.Key.Uid.ToUpperInvariant());
            if (!Validate(o.Key.Uid, ref strValidate))
                throw new ObjectValidationException(ErrorCode.CreateValidationFail, "SecGroup", strValidate);
        }
        else
            throw new InvalidKeyException(o.Schema, o.Key.ToString());

        // The lock key is the same for every instance of this class, whichever group is being
        // written.
        var connectionKey = string.Format($"{GetType().FullName}");

        // The lock is taken before the transaction begins and released after it ends; disposing an
        // uncommitted SqlTransaction rolls it back, so an exception in either write undoes both.
        using (new AccessBase.ProcessLock(Connection, connectionKey))
        using (var transaction = Connection.BeginTransaction())
        {
            using (var cmd = new SqlCommand("", Connection, transaction))
            {
                var cols = new List<SecureRecordBase.DataColumn>();
                var querySqlString = new StringBuilder(1024);

                var colXLateBase = new SecGroupFieldMapper(Context, cmd, StringTableLoader.GetString(143834));
                colXLateBase.OnBeforeBuild(true);
                // Replaces whatever bindings an earlier call left in securityBindings.
                securityBindings = colXLateBase.BuildMultiValueProperties(o.Schema, scope);

                // One slot per mapped field, filled first by ReadSystemValues and then by
                // CopyPropertyValues, in that order.
                var parameters = new object[colXLateBase.GetItemCount()];

                ReadSystemValues(o, transaction, colXLateBase, parameters);

                CopyPropertyValues(o, scope, parameters);

                cols.Add(colXLateBase.FindOrAddField(StringTableLoader.GetString(46830)));

                colXLateBase.AppendColumnsAndValues(querySqlString, parameters, cols);

                cmd.CommandText = querySqlString.ToString();
                var i = Convert.ToInt32(cmd.ExecuteScalar());
            }

            // Runs after the row insert and inside the same transaction, before the single commit.
            m_cSecGroupRightAccess.Create(o, scope, transaction);

            transaction.Commit();
        }

        return true;
    }

    /// <summary>
    /// Accepts only a 9-character id that starts with string-table entry 29405 and ends with a dot.
    /// Its characters at positions 1 to 6, with trailing dots trimmed, must form a non-empty run
    /// that begins with A–Z and holds only A–Z, 0–9, #, $ or _. If those six are AB12.. the run is
    /// AB12 and passes; A.B... trims to A.B and fails on the inner dot; six dots trim to nothing
    /// and fail. On success the message stays null.
    /// </summary>
    private bool Validate(string strSecurityGroup, ref string strMessageValidate)
    {
        string strValidate;
        strMessageValidate = null;

        if (strSecurityGroup.Length == 9
            && strSecurityGroup.StartsWith(StringTableLoader.GetString(29405))
            && strSecurityGroup.EndsWith("."))
        {
            string checkDot = strSecurityGroup.Substring(1, 6).TrimEnd('.');
            if (checkDot.Length > 0)
            {
                bool bIsValidFormat = true;

                if (!(CheckSGAlpha(checkDot[0])))
                    bIsValidFormat = false;

                foreach (char c in checkDot)
                {
                    if (!(CheckSGCharacter(c)))
                        bIsValidFormat = false;
                }

                if (bIsValidFormat)
                    return true;
            }
        }

        strValidate = "*Invalid security group format";
        strMessageValidate = String.Format(strValidate, strSecurityGroup);

        return false;
    }

    /// <summary>
    /// A dot is not in this set, so dots are allowed only as trailing padding that TrimEnd removes.
    /// </summary>
    private bool CheckSGCharacter(char c)
    {
        return (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || (c == '#')
                || (c == '$') || (c == '_');
    }

    /// <summary>
    /// Upper case only; lower-case first letters fail, which Create avoids by upper-casing the key
    /// beforehand.
    /// </summary>
    private bool CheckSGAlpha(char c)
    {
        return (c >= 'A' && c <= 'Z') ? true : false;
    }

    /// <summary>
    /// Selects the group row for key and assigns the object's key from the first row's first
    /// position. If no row matches, the object is left as it was and the result is still
    /// ErrorCode.Ok, so the return value does not distinguish found from not found.
    /// </summary>
    public ErrorCode Read(ISecGroupObject o, IScope scope, SecGroupKey key)
    {
        // These fields stay set after the call returns.
        secGroupSchema = o.Schema;
        this.scope = scope;
        var cmd = Connection.CreateCommand();

        // The command runs without a transaction and is disposed in finally even when the reader
        // throws.
        try
        {
            var querySqlString = new StringBuilder(1024);

            var colXLateBase = new SecGroupFieldMapper(Context, cmd, StringTableLoader.GetString(143834));
            colXLateBase.OnBeforeBuild(true);

            securityBindings = colXLateBase.BuildMultiValueProperties(o.Schema, scope);

            var querySqlClause = colXLateBase.ToSql(new UidKeyClause(StringTableLoader.GetString(18245),
                o.Schema[StringTableLoader.GetString(16533)] as KeySchema,
                key));

            colXLateBase.AppendSelect(querySqlString);

            colXLateBase.AppendTableHeader(querySqlString);
            colXLateBase.AppendBlock2(querySqlString, querySqlClause);

            cmd.CommandText = querySqlString.ToString();

            using (var dr = cmd.ExecuteReader())
            {
                if (dr.HasRows)
                {
                    if (dr.Read())
                    {
                        AssignKeyFromRecord(o, dr, 0);
                    }
                }
            }
        }
        finally
        {
            if (cmd != null)
                cmd.Dispose();
        }

        return ErrorCode.Ok;
    }

    /// <summary>
    /// Reports no match for every clause, whatever the object or scope.
    /// </summary>
    public bool MatchClause(ISecGroupObject o, IScope scope, Clause clause)
    {
        return false;
    }

    /// <summary>
    /// Writes the changed columns of an existing group and then its members, in one transaction,
    /// and returns true. The flags turn the incoming member list into a delta against objOrg.
    /// RemoveFromList drops listed members already in objOrg, and AppendToList adds listed members
    /// that objOrg lacks. For objOrg A, B, C and incoming b, D: remove gives A, C; append gives A,
    /// B, C, D; both give A, C, D. With neither flag the incoming list is used as is.
    /// </summary>
    public bool Update(ISecGroupObject o, ISecGroupObject objOrg, IScope scope, bool AppendToList, bool RemoveFromList)
    {
        if (o == null)
            throw new ObjectNotFoundException("SecGroup", ErrorCode.InvalidParameter);

        if (o.Key.HasValue)
        {
            // 20210824 Audit - put SecGroup updating behind restriction
            var secHandler = securityHandler;
            if (secHandler == null || !securityHandler.CanUpdate())
                throw new MxAccessDeniedException(ErrorCode.UpdateAccessDenied, o.Schema);

            // The merge needs a member list on both objects; if either lacks one, o's list goes
            // through unchanged.
            if ((AppendToList || RemoveFromList)
                && o.HasPropertyValue(StringTableLoader.GetString(29955))
                && objOrg.HasPropertyValue(StringTableLoader.GetString(29955)))
            {
                var original_members = objOrg.Property<UidKeyEnum>(StringTableLoader.GetString(29955));
                var current_members = o.Property<UidKeyEnum>(StringTableLoader.GetString(29955));
                var new_list = new List<UidKey>();
                var original_list = new HashSet<string>();
                var removing_list = new HashSet<string>();

                // The result starts as objOrg's members in their order, duplicates included, while
                // the set holds their upper-cased ids for case-insensitive lookup.
                foreach (var member in original_members)
                {
                    new_list.Add(member);
                    if (!original_list.Contains(member.Uid.ToUpperInvariant()))
                    {
                        original_list.Add(member.Uid.ToUpperInvariant());
                    }
                }

                foreach (var member in current_members)
                {
                    // The set also gains each id appended earlier in this loop, so existence is
                    // judged against objOrg plus those additions.
                    bool exists = original_list.Contains(member.Uid.ToUpperInvariant());

                    if (RemoveFromList && exists)
                    {
                        if (!removing_list.Contains(member.Uid.ToUpperInvariant()))
                        {
                            removing_list.Add(member.Uid.ToUpperInvariant());
                        }
                        else
                            continue;
                    }
                    else if (AppendToList && !exists)
                    {
                        original_list.Add(member.Uid.ToUpperInvariant());
                        new_list.Add(member);
                    }
                }

                // The incoming list object is cleared and refilled in place, dropping every entry
                // whose upper-cased id was marked for removal, including copies carried over from
                // objOrg.
                current_members.Clear();
                foreach (var new_member in new_list)
                {
                    if (!removing_list.Contains(new_member.Uid.ToUpperInvariant()))
                        current_members.Add(new_member);
                }
            }

            // The cap is applied to the merged list, so an append can fail even when the incoming
            // delta is small.
            var count = 0;
            if (o.HasPropertyValue(StringTableLoader.GetString(29955)))
                count = o.Property<UidKeyEnum>(StringTableLoader.GetString(29955)).Count;

            if (count > MAX_NUMBER_MEMBER_GROUP)
                throw new ObjectValidationException(ErrorCode.UpdateValidationFail, o.Property<UidKeyEnum>(StringTableLoader.GetString(29955)).Schema, String.Format("Exceeds group's maximum users limit {0}", MAX_NUMBER_MEMBER_GROUP));

        }
        else
            throw new InvalidKeyException(o.Schema, o.Key.ToString());

        // The stored row is the baseline for change detection; if it is missing, the method throws
        // before the lock is taken.
        object[] cols = LoadValues(o.Schema, o.Key);

        if (cols == null)
            throw new ObjectNotFoundException(o.Schema, o.Key);

        var connectionKey = string.Format($"{GetType().FullName}");

        using (new AccessBase.ProcessLock(Connection, connectionKey))
        using (var transaction = Connection.BeginTransaction())
        {
            using (var cmd = new SqlCommand("", Connection, transaction))
            {
                var querySqlString = new StringBuilder(1024);

                var colXLateBase = new SecGroupFieldMapper(Context, cmd, StringTableLoader.GetString(143834));
                colXLateBase.OnBeforeBuild(true);

                // Cloning keeps every column outside the scope at its stored value, so only scoped
                // properties can differ from cols.
                var parameters = (object[])cols.Clone();

                // Only properties named by the scope are written; properties whose binding
                // resolves to null are skipped.
                foreach (var info in scope.GetScope())
                {
                    var schema = o.Schema[info];

                    var xlt = colXLateBase.ResolveFieldType(schema, scope.GetPropertyScope(info));
                    if (xlt != null)
                        xlt.WriteFrom((ordinal, val) => { parameters[ordinal] = val; }, o[xlt.ID]);
                }

                // Appends only the columns whose new value differs from the stored one. When none
                // differ, no UPDATE is run, but the member writer below still runs.
                if (colXLateBase.TryAppendChangedColumns(querySqlString, parameters, cols, null))
                {
                    colXLateBase.AppendTableHeader(querySqlString);

                    var querySqlClause = colXLateBase.ToSql(new UidKeyClause(StringTableLoader.GetString(18245),
                        o.Schema[StringTableLoader.GetString(16879)] as KeySchema,
                        o.Key));

                    colXLateBase.AppendBlock2(querySqlString, querySqlClause);

                    cmd.CommandText = querySqlString.ToString();

                    cmd.ExecuteNonQuery();
                }

                // Member changes share the row update's transaction and are committed with it.
                m_cSecGroupRightAccess.Update(o, scope, transaction);
            }

            transaction.Commit();
        }

        return true;
    }

    /// <summary>
    /// Deletes the group's member data and then its row in one transaction; only a null object and
    /// the delete permission are checked before the lock is taken.
    /// </summary>
    public void Delete(ISecGroupObject o)
    {
        if (o == null)
            throw new ObjectNotFoundException("SecGroup", ErrorCode.InvalidParameter);

        // 20210824 Audit - put SecGroup deleting behind restriction
        var secHandler = securityHandler;
        if (secHandler == null || !securityHandler.CanDelete())
            throw new MxAccessDeniedException(ErrorCode.DeleteAccessDenied, o.Schema);

        var connectionKey = string.Format($"{GetType().FullName}");

        using (new AccessBase.ProcessLock(Connection, connectionKey))
        using (var transaction = Connection.BeginTransaction())
        {
            // Members are removed first and the row second; because both run in one transaction, a
            // failure in either leaves both in place.
            m_cSecGroupRightAccess.Delete(o, transaction);

            using (var cmd = new SqlCommand("", Connection, transaction))
            {
                var querySqlString = new StringBuilder(1024);

                var colXLateBase = new SecGroupFieldMapper(Context, cmd, StringTableLoader.GetString(143834));

                colXLateBase.AppendAlias(querySqlString);

                colXLateBase.AppendTableHeader(querySqlString);
                colXLateBase.AppendBlock2(querySqlString, colXLateBase.ToSql(new UidKeyClause(StringTableLoader.GetString(18245),
                    o.Schema[StringTableLoader.GetString(16879)] as KeySchema,
                    o.Key)));

                cmd.CommandText = querySqlString.ToString();

                cmd.ExecuteNonQuery();
            }

            transaction.Commit();
        }
    }

    #region internal methods

    /// <summary>
    /// Returns every column of the first row matching key, in the mapper's select order, or null
    /// when no row matches. The command runs without a transaction and is disposed in finally.
    /// Update clones this array as its parameter baseline and writes into it by field ordinal.
    /// </summary>
    internal object[] LoadValues(SecGroupSchema o, SecGroupKey key)
    {
        object[] cols = null;

        var cmd = Connection.CreateCommand();

        try
        {
            var querySqlString = new StringBuilder(1024);

            var colXLateBase = new SecGroupFieldMapper(Context, cmd, StringTableLoader.GetString(143834));
            colXLateBase.OnBeforeBuild(true);

            colXLateBase.AppendSelect(querySqlString);

            colXLateBase.AppendTableHeader(querySqlString);
            colXLateBase.AppendBlock2(querySqlString, colXLateBase.ToSql(new UidKeyClause(StringTableLoader.GetString(18245),
                o[StringTableLoader.GetString(16879)] as KeySchema,
                key)));

            cmd.CommandText = querySqlString.ToString();

            using (var dr = cmd.ExecuteReader())
            {
                if (dr.HasRows)
                {
                    if (dr.Read())
                    {
                        // Sized from the reader, so the length equals the number of selected
                        // columns.
                        cols = new object[dr.FieldCount];
                        dr.GetValues(cols);
                    }
                }
            }
        }
        finally
        {
            if (cmd != null)
                cmd.Dispose();
        }

        return cols;
    }

    #endregion

}
