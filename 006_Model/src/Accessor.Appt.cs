/*
 * Turns appointment field schemas and query clauses into SQL on top of UdfFieldQueryBase, and
 * moves row values between columns and model values. Field references map to column names through
 * paired string-table ids, CreateField types each column, ResolveFieldType and the Create*Node
 * builders wrap columns in bindings, and AppendFieldClause writes WHERE text with command
 * parameters. Identifiers, SQL templates and messages are mostly fetched from StringTableLoader by
 * integer id, so the integer literals are lookup ids. Nested binding classes read and write rows
 * by the ordinals of columns registered through GetOrAddField and FindOrAddField.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Valraria.Model;
using static Valraria.Model.Access.ReadOption;
using Valraria.Model.Access.Sql;
using Valraria.Model.Query;

/// <summary>
/// Overrides the UdfFieldQueryBase hooks that name, type, qualify and filter columns. The public
/// and internal builders below are reached mainly through ResolveFieldType and AppendFieldClause,
/// and each registers its columns on this same builder instance.
/// </summary>
internal class AppointmentSqlMapper : UdfFieldQueryBase
{
    /// <summary>
    /// Each row pairs two string-table ids. The left id is compared with the lowercased field
    /// reference in ResolveColumnName, and the right id names the column returned. Rows are scanned
    /// top to bottom and the first match wins. Several references share a column: the rows { 46884,
    /// 72724 } and { 73343, 72724 } both resolve to the column named by 72724. The input passes
    /// through ToSysLower first, so a left-hand string containing upper case can never match.
    /// </summary>
    private static readonly int[,] FieldColumnIds =
    {
        { 46830, 33363 }, { 46884, 72724 }, { 73343, 72724 }, { 46883, 72731 }, { 73230, 72731 },
        { 29200, 16571 }, { 73241, 36239 }, { 73250, 36240 }, { 91830, 36231 }, { 89344, 32651 },
        { 49812, 43934 }, { 46097, 43934 }, { 89354, 31943 }, { 73259, 72758 }, { 73278, 72761 },
        { 89363, 89422 }, { 46756, 36174 }, { 73155, 70606 }, { 73174, 70609 }, { 73176, 8486 },
        { 73189, 70619 }, { 73195, 70633 }, { 73214, 70652 }, { 73088, 70534 }, { 73104, 70550 },
        { 73115, 70553 }, { 46210, 36249 }, { 46228, 36259 }, { 90875, 34304 }, { 73134, 70572 },
        { 73136, 70582 }, { 73030, 70468 }, { 73038, 70476 }, { 73042, 70480 }, { 73063, 70501 },
        { 73078, 70516 }, { 73083, 70521 }, { 72969, 70415 }, { 72984, 70430 }, { 73001, 70447 },
        { 73022, 70460 }, { 46094, 33485 }, { 46192, 33707 }, { 41054, 33732 }, { 46814, 33748 },
        { 52229, 18395 }, { 72910, 70348 }, { 72921, 70367 }, { 72942, 70380 }, { 72947, 70385 },
        { 72832, 70278 }, { 72853, 70283 }, { 72876, 70306 }, { 72891, 70329 }, { 72786, 70224 },
        { 72809, 36274 }, { 72817, 36282 }, { 46725, 33634 }, { 72709, 70255 }
    };

    /// <summary>
    /// Same two-column layout as FieldColumnIds, but keyed on the lowercased RID that FormatValue
    /// reads from a schema code; the right-hand ids are column names. Several RIDs share one
    /// column: four rows end in 70606, which CreateField builds as a computed TablelessDataColumn
    /// rather than a table column.
    /// </summary>
    private static readonly int[,] SchemaColumnIds =
    {
        { 49820, 36239 }, { 49830, 36240 }, { 49838, 72761 }, { 31882, 36231 }, { 70147, 36174 },
        { 70184, 8486 }, { 70200, 70609 }, { 70088, 32651 }, { 70117, 70606 }, { 70140, 70606 },
        { 70036, 70606 }, { 70048, 70606 }, { 69956, 70480 }, { 69969, 70501 }, { 70004, 70516 },
        { 69901, 70521 }, { 69920, 70415 }, { 69947, 70430 }, { 69854, 70447 }, { 69875, 70460 },
        { 69778, 70633 }, { 69801, 70652 }, { 69703, 70534 }, { 69727, 70550 }, { 69745, 70553 },
        { 69642, 70348 }, { 69667, 70348 }, { 71617, 70367 }, { 71641, 70367 }, { 71679, 70283 },
        { 54502, 33634 }, { 54402, 70255 }
    };

    /// <summary>
    /// String-table ids of the references that OnBeforeBuild passes to RequireField on every build;
    /// each one also appears in the left-hand column of FieldColumnIds.
    /// </summary>
    private static readonly int[] RequiredFieldIds = { 46830, 73343, 73230, 89363, 46756, 73278, 46094, 49812 };

    /// <summary>
    /// Extra ids passed to RequireField only when OnBeforeBuild is called with includeAll set,
    /// after the required ones.
    /// </summary>
    private static readonly int[] AllFieldIds =
    {
        16571, 36239, 36240, 36231, 32651, 31943, 72758, 70609, 73176, 70619, 70633, 70652, 70534,
        70550, 70553, 36249, 36259, 34304, 70572, 70582, 70468, 70476, 70480, 70501, 70516, 70521,
        70415, 70430, 70447, 70460, 33707, 33732, 33748, 36274, 36282, 33634, 70255
    };

    /// <summary>
    /// Returns an ORDER BY fragment for one schema, or null when this mapper has no sort term for
    /// it. A code matching entry 16879 sorts on two references, 73343 then 73230, joined by
    /// separator entry 30457. A code matching 16539 is left to the base class.
    /// </summary>
    internal override string BuildSortExpression(MxFieldSchema schema, FieldSortOrder sortOrder)
    {
        if (schema.Code.Any(new string[] { StringTableLoader.GetString(16879) }))
        {
            // Both terms take the same direction, so a descending sort on this schema orders by
            // both parts descending.
            return FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(73343)), sortOrder.Direction) + StringTableLoader.GetString(30457) + FormatOrderTerm(FindOrAddField(StringTableLoader.GetString(73230)), sortOrder.Direction);
        }
        else if (schema.Code.Any(new string[] { StringTableLoader.GetString(16539) }))
        {
            return base.BuildSortExpression(schema, sortOrder);
        }
        return null;
    }

    /// <summary>
    /// Passes string-table entry 36412 to the base together with the context and command;
    /// tracePrefix defaults to "A" when callers omit it.
    /// </summary>
    public AppointmentSqlMapper(IAccessContext context, SqlCommand command, string tracePrefix = "A") :
        base(context, command, StringTableLoader.GetString(36412), tracePrefix)
    {
    }

    /// <summary>
    /// Returns true when value equals the string-table entry of any listed id, using the ordinal,
    /// case-sensitive string ==; an empty id list gives false. Callers that need case-insensitive
    /// matching lowercase value first, as CreatePhoneNode does, while CreateField and QualifyName
    /// compare names exactly as given.
    /// </summary>
    private static bool IsAnyOf(string value, params int[] ids)
    {
        foreach (int id in ids)
        {
            if (value == StringTableLoader.GetString(id))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Lowercases the reference once, then scans FieldColumnIds row by row, fetching the left-hand
    /// string for each row. Returns the right-hand column name of the first match, or null for a
    /// reference that no row lists. The scan is linear in the number of rows.
    /// </summary>
    protected override string ResolveColumnName(string fcr)
    {
        string fcrl = ModelHelpers.ToSysLower(fcr);
        for (int i = 0; i < FieldColumnIds.GetLength(0); i++)
        {
            if (fcrl == StringTableLoader.GetString(FieldColumnIds[i, 0]))
            {
                return StringTableLoader.GetString(FieldColumnIds[i, 1]);
            }
        }
        return null;
    }

    /// <summary>
    /// Chooses a column for a schema by its RID under key 70270, lowercased. RID 70162 returns null
    /// before the table is searched. Otherwise the first SchemaColumnIds row whose left-hand string
    /// matches supplies the column name, and anything unmatched goes to base.FormatValue. Example:
    /// a RID equal to entry 49820 returns the name stored at 36239.
    /// </summary>
    protected override string FormatValue(MxFieldSchema schema)
    {
        string rid = ModelHelpers.ToSysLower(schema.Code.GetRID(StringTableLoader.GetString(70270)));
        if (rid == StringTableLoader.GetString(70162))
        {
            return null;
        }
        for (int i = 0; i < SchemaColumnIds.GetLength(0); i++)
        {
            if (rid == StringTableLoader.GetString(SchemaColumnIds[i, 0]))
            {
                return StringTableLoader.GetString(SchemaColumnIds[i, 1]);
            }
        }
        return base.FormatValue(schema);
    }

    /// <summary>
    /// Creates the typed column descriptor for a name on the current clause source. The checks run
    /// in order and compare the name exactly, so the spelling and case must match a listed entry.
    /// Size -1 is passed for types without a length. A name outside every list throws
    /// NotImplementedException, with the name formatted into message 43183.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string name, int ordinal)
    {
        // ClauseContext is cast to NamedSource; the cast throws InvalidCastException if the
        // current context is another kind of source.
        SecureRecordBase.NamedSource table = (SecureRecordBase.NamedSource)ClauseContext;

        if (IsAnyOf(name, 33748, 33732))
        {
            // The boolean argument is nullability: every column built in this method is nullable
            // except 33363 (Int) and 72758 (SmallInt).
            return new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.Decimal, true, -1);
        }
        if (IsAnyOf(name, 33363))
        {
            return new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.Int, false, -1);
        }
        if (IsAnyOf(name, 36259, 70582, 70476, 70480, 43806, 72731, 16571, 43934, 36282))
        {
            return new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.Int, true, -1);
        }
        if (IsAnyOf(name, 8486, 70619, 70430, 89422, 32651, 70609, 70633, 70550, 34304, 70521, 70415, 70447, 70460))
        {
            return new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.SmallInt, true, -1);
        }
        if (IsAnyOf(name, 72758))
        {
            return new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.SmallInt, false, -1);
        }
        if (IsAnyOf(name, 36174, 72761, 33485, 70255))
        {
            // VarChar lengths are fixed per group: 12 here, then 24, 1024 and 4 below. The 8192,
            // 120 and 22 lengths further down belong to columns on separate sources.
            return new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.VarChar, true, 12);
        }
        if (IsAnyOf(name, 43809, 72724, 36249, 70468, 36274, 70572))
        {
            return new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.VarChar, true, 24);
        }
        if (IsAnyOf(name, 36231))
        {
            return new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.VarChar, true, 1024);
        }
        if (IsAnyOf(name, 31943))
        {
            return new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.VarChar, true, 4);
        }
        if (IsAnyOf(name, 36239, 36240, 70652, 70534, 70553, 70501, 70516, 33707, 33634))
        {
            // 36239 and 36240 are the two date columns CreateDateTimeFieldNode chooses between.
            return new SecureRecordBase.DataColumn(table, name, ordinal, SqlDbType.DateTime, true, -1);
        }
        // Not a column of the table. The descriptor holds an expression formatted from template
        // 71570, the current clause alias and the alias of the source registered under key 59986,
        // which GetOrCreateField obtains through CreateLeadIdDescriptor. For this reason
        // QualifyName returns this name unqualified.
        if (IsAnyOf(name, 70606))
        {
            return new SecureRecordBase.TablelessDataColumn(
                string.Format(StringTableLoader.GetString(71570), ClauseContext.AliasOrName,
                    GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(59986), n => CreateLeadIdDescriptor()).AliasOrName),
                name, ordinal, SqlDbType.VarChar, true, -1);
        }
        // Lives on the record-key source rather than the main table. The column actually named
        // here is 36231 with length 8192, while a request for 36231 itself gets the 1024-length
        // column of the main table.
        if (IsAnyOf(name, 18395))
        {
            return new SecureRecordBase.DataColumn(
                (SecureRecordBase.NamedSource)GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(71516), n => CreateRecordKeyDescriptor()),
                StringTableLoader.GetString(36231), ordinal, SqlDbType.VarChar, true, 8192);
        }
        // 70348 and the group below share the uid-key source built by CreateUidKeyDescriptor under
        // key 59998 and differ only in length, 120 against 22.
        if (IsAnyOf(name, 70348))
        {
            return new SecureRecordBase.DataColumn(
                (SecureRecordBase.NamedSource)GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(59998), n => CreateUidKeyDescriptor()),
                name, ordinal, SqlDbType.VarChar, true, 120);
        }
        if (IsAnyOf(name, 70367, 70380, 70385, 70278, 70283, 70306, 70329, 70224))
        {
            return new SecureRecordBase.DataColumn(
                (SecureRecordBase.NamedSource)GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(59998), n => CreateUidKeyDescriptor()),
                name, ordinal, SqlDbType.VarChar, true, 22);
        }

        throw new NotImplementedException(string.Format(StringTableLoader.GetString(43183), name));
    }

    /// <summary>
    /// Returns the SQL text that refers to a column. 70606 is already a complete expression, so it
    /// goes out as is. 18395 is written through template 71512 with only the record-key source
    /// alias, matching the renamed column in CreateField. The uid-key names are prefixed through
    /// template 59062 with their source alias. Every other name uses base.QualifyName; name is
    /// passed by ref but not changed here.
    /// </summary>
    protected override string QualifyName(MxFieldSchema schema, ref string name)
    {
        if (IsAnyOf(name, 70606))
        {
            return name;
        }
        if (IsAnyOf(name, 18395))
        {
            return string.Format(StringTableLoader.GetString(71512),
                GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(71516), n => CreateRecordKeyDescriptor()).AliasOrName);
        }
        if (IsAnyOf(name, 70367, 70380, 70385, 70278, 70283, 70306, 70329, 70224, 70348))
        {
            return string.Format(StringTableLoader.GetString(59062),
                GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(59998), n => CreateUidKeyDescriptor()).AliasOrName, name);
        }
        return base.QualifyName(schema, ref name);
    }

    /// <summary>
    /// Registers the references every build needs, then adds the full list only when includeAll is
    /// true. Returning early keeps ordinary builds to the eight required references.
    /// </summary>
    public override void OnBeforeBuild(bool includeAll = false)
    {
        foreach (int id in RequiredFieldIds)
        {
            RequireField(StringTableLoader.GetString(id));
        }
        if (!includeAll)
        {
            return;
        }
        foreach (int id in AllFieldIds)
        {
            RequireField(StringTableLoader.GetString(id));
        }
    }

    /// <summary>
    /// Factory passed to GetOrCreateField under key 59998 by CreateField and QualifyName. The last
    /// argument is template 71550 filled with the current clause alias and the same key, so the
    /// descriptor's expression names the current alias.
    /// </summary>
    internal SecureRecordBase.TypedAliasedName CreateUidKeyDescriptor()
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(71532), StringTableLoader.GetString(59998),
            string.Format(StringTableLoader.GetString(71550), ClauseContext.AliasOrName, StringTableLoader.GetString(59998)));
    }

    /// <summary>
    /// Same shape as CreateUidKeyDescriptor, for key 59986; it is used by the computed 70606
    /// column.
    /// </summary>
    internal SecureRecordBase.TypedAliasedName CreateLeadIdDescriptor()
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(71464), StringTableLoader.GetString(59986),
            string.Format(StringTableLoader.GetString(71487), ClauseContext.AliasOrName, StringTableLoader.GetString(59986)));
    }

    /// <summary>
    /// Record-key variant used for 18395. It calls the five-argument TypedAliasedName overload,
    /// adding entry 71329 before the formatted expression.
    /// </summary>
    internal SecureRecordBase.TypedAliasedName CreateRecordKeyDescriptor()
    {
        return new SecureRecordBase.TypedAliasedName(StringTableLoader.GetString(43079), StringTableLoader.GetString(36327), StringTableLoader.GetString(71516), StringTableLoader.GetString(71329),
            string.Format(StringTableLoader.GetString(71350), ClauseContext.AliasOrName, StringTableLoader.GetString(71516)));
    }

    /// <summary>
    /// Runs one SELECT for a single key and buffers every returned row. The statement is assembled
    /// from the select list, the table header and a WHERE block from template 71194, then written
    /// to the shared Command, replacing any previous CommandText. An empty result ends in
    /// MxException with message 9074 instead of an empty buffer.
    /// </summary>
    public AppointmentData LoadAppointmentData(AppointmentKey key)
    {
        StringBuilder sb = new StringBuilder(1024);
        AppointmentData dataReaderBuffer = null;

        AppendSelect(sb);
        AppendTableHeader(sb);
        // The id and number are formatted into the text, not passed as parameters, so single
        // quotes in the id are doubled first: ab'c becomes ab''c. A null id stays null, and
        // string.Format writes it as an empty string.
        string id = key.Id == null ? null : key.Id.Replace("'", "''");
        AppendBlock2(sb, string.Format(StringTableLoader.GetString(71194), id, key.Number));
        this.Command.CommandText = sb.ToString();

        // The reader is disposed when the block ends, before the emptiness check can throw.
        using (SqlDataReader reader = this.Command.ExecuteReader())
        {
            // The buffer is created only when rows exist, so it stays null on an empty result. The
            // check after the using block covers both null and a zero count.
            if (reader.HasRows)
            {
                dataReaderBuffer = new AppointmentData();

                while (reader.Read())
                {
                    dataReaderBuffer.Add(reader);
                }
            }
        }

        if (dataReaderBuffer == null || dataReaderBuffer.Count == 0)
        {
            throw new MxException(StringTableLoader.GetString(9074));
        }

        return dataReaderBuffer;
    }

    /// <summary>
    /// Adds the key's id and number to the command as typed parameters once, passing entries 30314
    /// and 28560. It reuses the returned parameter names in three statement templates. Nothing is
    /// executed here: the caller receives the statements in template order, and they rely on the
    /// parameters added to this builder's command.
    /// </summary>
    public List<string> BuildAppointmentSqlStatements(AppointmentKey key)
    {
        List<string> sqlList = new List<string>();
        string idParam = AddTypedParameter(SqlDbType.VarChar, key.Id, StringTableLoader.GetString(30314));
        string numParam = AddTypedParameter(SqlDbType.Int, key.Number, StringTableLoader.GetString(28560));

        sqlList.Add(string.Format(StringTableLoader.GetString(71126), idParam, numParam));
        sqlList.Add(string.Format(StringTableLoader.GetString(71065), idParam, numParam));
        sqlList.Add(string.Format(StringTableLoader.GetString(71018), idParam, numParam));

        return sqlList;
    }

    /// <summary>
    /// Moves the reminder's lead, snooze and email dates onto the appointment's days. For each date
    /// that both records have, the result takes year, month and day from apt, and hour through
    /// millisecond plus Kind from the reminder. Example: apt on day D at 08:00 and reminder at
    /// 14:30:15.250 give day D at 14:30:15.250. When only the reminder has the date, it is rebuilt
    /// from its distance to start.
    /// </summary>
    public void ShiftAppointmentDates(AppointmentData.Record reminder, AppointmentData.Record apt)
    {
        // Read once before any date changes; each else branch below measures from this value.
        DateTime start = reminder.StartDate;

        if (apt.LeadDate.HasValue && reminder.LeadDate.HasValue)
        {
            DateTime date = apt.LeadDate.Value;
            DateTime time = reminder.LeadDate.Value;
            reminder.LeadDate = new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second, time.Millisecond, time.Kind);
        }
        else if (reminder.LeadDate.HasValue)
        {
            TimeSpan timeSpan = start - reminder.LeadDate.Value;
            reminder.LeadDate = reminder.StartDate - timeSpan;
        }

        if (apt.SnoozeDate.HasValue && reminder.SnoozeDate.HasValue)
        {
            DateTime date = apt.SnoozeDate.Value;
            DateTime time = reminder.SnoozeDate.Value;
            reminder.SnoozeDate = new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second, time.Millisecond, time.Kind);
        }
        else if (reminder.SnoozeDate.HasValue)
        {
            TimeSpan timeSpan = start - reminder.SnoozeDate.Value;
            reminder.SnoozeDate = reminder.StartDate - timeSpan;
        }

        if (apt.EmailDate.HasValue && reminder.EmailDate.HasValue)
        {
            DateTime date = apt.EmailDate.Value;
            DateTime time = reminder.EmailDate.Value;
            reminder.EmailDate = new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second, time.Millisecond, time.Kind);
        }
        else if (reminder.EmailDate.HasValue)
        {
            TimeSpan timeSpan = start - reminder.EmailDate.Value;
            reminder.EmailDate = reminder.StartDate - timeSpan;
        }
    }

    /// <summary>
    /// Keeps the lead, snooze and email dates at the same distance before StartDate that they had
    /// in old, so moving the start moves them too. Each date is moved when applingKeys holds no
    /// matching binding at any depth, or when always is true. When old has no value for a date,
    /// record's value for it is left as it is. Example: old start 10:00 with lead 09:45 gives 15
    /// minutes, so a record start of 14:00 sets lead to 13:45.
    /// </summary>
    public void ShiftRelatedDates(List<SecureRecordBase.ColumnBinding> applingKeys, AppointmentData.Record record, AppointmentData.Record old, bool always)
    {
        if (!AnyField(applingKeys, IsAlarmMatch))
        {
            if (old.LeadDate.HasValue)
            {
                TimeSpan timeSpan = old.StartDate - old.LeadDate.Value;
                record.LeadDate = record.StartDate - timeSpan;
            }
        }
        else if (always)
        {
            if (old.LeadDate.HasValue)
            {
                TimeSpan timeSpan = old.StartDate - old.LeadDate.Value;
                record.LeadDate = record.StartDate - timeSpan;
            }
        }

        // Same rule for the snooze date, tested with IsSnoozeAlarmMatch.
        if (!AnyField(applingKeys, IsSnoozeAlarmMatch))
        {
            if (old.SnoozeDate.HasValue)
            {
                TimeSpan timeSpan = old.StartDate - old.SnoozeDate.Value;
                record.SnoozeDate = record.StartDate - timeSpan;
            }
        }
        else if (always)
        {
            if (old.SnoozeDate.HasValue)
            {
                TimeSpan timeSpan = old.StartDate - old.SnoozeDate.Value;
                record.SnoozeDate = record.StartDate - timeSpan;
            }
        }

        // Same rule for the email date, tested with IsReminderMatch.
        if (!AnyField(applingKeys, IsReminderMatch))
        {
            if (old.EmailDate.HasValue)
            {
                TimeSpan timeSpan = old.StartDate - old.EmailDate.Value;
                record.EmailDate = record.StartDate - timeSpan;
            }
        }
        else if (always)
        {
            if (old.EmailDate.HasValue)
            {
                TimeSpan timeSpan = old.StartDate - old.EmailDate.Value;
                record.EmailDate = record.StartDate - timeSpan;
            }
        }
    }

    /// <summary>
    /// Matches a binding whose ID equals entry 49737, ignoring case, and that contains at any depth
    /// an item whose ID equals 54433. A binding with that ID is cast to BindingCollection, so one
    /// that is not a collection throws InvalidCastException. The child ids are the same ones
    /// CreateAlarmNode and CreateReminderNode test scope names against.
    /// </summary>
    private static bool IsAlarmMatch(SecureRecordBase.ColumnBinding field)
    {
        if (ModelHelpers.EqualSysCaseless(field.ID, StringTableLoader.GetString(49737)))
        {
            return AnyField(((SecureRecordBase.BindingCollection)field).Items,
                item => ModelHelpers.EqualSysCaseless(item.ID, StringTableLoader.GetString(54433)));
        }
        return false;
    }

    /// <summary>
    /// Same parent id as IsAlarmMatch, but looks for child 49751.
    /// </summary>
    private static bool IsSnoozeAlarmMatch(SecureRecordBase.ColumnBinding field)
    {
        if (ModelHelpers.EqualSysCaseless(field.ID, StringTableLoader.GetString(49737)))
        {
            return AnyField(((SecureRecordBase.BindingCollection)field).Items,
                item => ModelHelpers.EqualSysCaseless(item.ID, StringTableLoader.GetString(49751)));
        }
        return false;
    }

    /// <summary>
    /// Parent id 49758 with child 54433.
    /// </summary>
    private static bool IsReminderMatch(SecureRecordBase.ColumnBinding field)
    {
        if (ModelHelpers.EqualSysCaseless(field.ID, StringTableLoader.GetString(49758)))
        {
            return AnyField(((SecureRecordBase.BindingCollection)field).Items,
                item => ModelHelpers.EqualSysCaseless(item.ID, StringTableLoader.GetString(54433)));
        }
        return false;
    }

    /// <summary>
    /// Depth-first, pre-order search for the first binding the predicate accepts, returned as T0. A
    /// binding that matches is not searched further, even when it is not a T0: the as cast then
    /// yields null and the loop moves on to the next sibling. Non-matching BindingCollections are
    /// searched recursively. An empty list or no match returns default(T0), which is null because
    /// T0 is a ColumnBinding class.
    /// </summary>
    public static T0 FindFirstField<T0>(List<SecureRecordBase.ColumnBinding> selector, Func<SecureRecordBase.ColumnBinding, bool> predicate) where T0 : SecureRecordBase.ColumnBinding
    {
        foreach (SecureRecordBase.ColumnBinding s in selector)
        {
            T0 t;
            if (predicate(s))
            {
                t = s as T0;
            }
            else if (s is SecureRecordBase.BindingCollection)
            {
                t = FindFirstField<T0>(((SecureRecordBase.BindingCollection)s).Items, predicate);
            }
            else
            {
                t = default(T0);
            }
            if (t != null)
            {
                return t;
            }
        }

        return default(T0);
    }

    /// <summary>
    /// True when FindFirstField finds any accepted binding at any depth; because the result type is
    /// ColumnBinding itself, every match counts.
    /// </summary>
    public static bool AnyField(List<SecureRecordBase.ColumnBinding> selector, Func<SecureRecordBase.ColumnBinding, bool> predicate)
    {
        return FindFirstField<SecureRecordBase.ColumnBinding>(selector, predicate) != null;
    }

    /// <summary>
    /// Chooses the binding for one field schema. The tests run in order and the first hit wins, so
    /// the code comparisons come before the type tests for SecStatusSchema, ActionPlanSchema and
    /// MutableSchema. A null return leaves the field without a column binding. The enum-based
    /// schemas pass their Item schema and a scope passed through SqlClauseBuilder.EnsureScope with
    /// entry 61127. Anything unmatched falls to base.ResolveFieldType.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema schema, IScope scope)
    {
        // FID 70861 never gets a binding.
        if (FieldCode.Equals(schema.Code.FID, StringTableLoader.GetString(70861)))
        {
            return null;
        }
        else if (schema.Code.Equals(StringTableLoader.GetString(16539)) || schema.Code.Equals(StringTableLoader.GetString(32044)))
        {
            return CreateDateTimeFieldNode((DateTimeSchema)schema, scope);
        }
        else if (schema.Code.Equals(StringTableLoader.GetString(49838)))
        {
            return GetUidKeyAccessor(Context, (UidKeySchema)schema, scope);
        }
        else if (schema.Code.Equals(StringTableLoader.GetString(49812)))
        {
            return BuildBooleanWithValue((BooleanSchema)schema, scope, false);
        }
        else if (schema.Code.Equals(StringTableLoader.GetString(49840)))
        {
            return CreateApptUserNode(((ApptUserEnumSchema)schema).Item, SqlClauseBuilder.EnsureScope(scope, StringTableLoader.GetString(61127)));
        }
        else if (schema.Code.Equals(StringTableLoader.GetString(70878)))
        {
            return CreateAbEntryNode(((AbEntryEnumSchema)schema).Item, SqlClauseBuilder.EnsureScope(scope, StringTableLoader.GetString(61127)));
        }
        else if (schema.Code.Equals(StringTableLoader.GetString(70880)))
        {
            return CreateLeadNode(((LeadEnumSchema)schema).Item, SqlClauseBuilder.EnsureScope(scope, StringTableLoader.GetString(61127)));
        }
        else if (schema.Code.Equals(StringTableLoader.GetString(49854)))
        {
            return CreateLocationNode((LocationSchema)schema, scope);
        }
        else if (schema.Code.Equals(StringTableLoader.GetString(49735)))
        {
            return CreateResourceNode(((ResourceEnumSchema)schema).Item, SqlClauseBuilder.EnsureScope(scope, StringTableLoader.GetString(61127)));
        }
        else if (schema.Code.Equals(StringTableLoader.GetString(70894)))
        {
            return CreateRecurringPatternNode((RecurringPatternSchema)schema, scope);
        }
        else if (schema.Code.Equals(StringTableLoader.GetString(52229)))
        {
            // Code 52229 binds as a search-only string with an empty default.
            return CreateStringNode((StringSchema)schema, "");
        }
        else if (schema.Code.Equals(StringTableLoader.GetString(16875)))
        {
            // Code 16875 binds the record-key string column.
            return CreateStringFieldNode((StringSchema)schema);
        }
        else if (schema.Code is UdfFieldCode)
        {
            // User-defined fields are bound only in search mode, and only when the schema is a
            // StringEnumSchema. Any other UDF schema throws NotImplementedException with message
            // 70911.
            if (!SearchMode)
            {
                return null;
            }
            if (!(schema is StringEnumSchema))
            {
                throw new NotImplementedException(StringTableLoader.GetString(70911));
            }
            return CreateStringEnum((StringEnumSchema)schema, GetOrAddFieldBySchema((StringEnumSchema)schema, true), scope);
        }
        else if (schema is SecStatusSchema)
        {
            return null;
        }
        else if (schema is ActionPlanSchema)
        {
            return CreateActionPlanNode((ActionPlanSchema)schema, scope);
        }
        else if (schema is MutableSchema)
        {
            return CreateMutableNode((MutableSchema)schema);
        }
        else
        {
            return base.ResolveFieldType(schema, scope);
        }
    }

    /// <summary>
    /// Binds the schema's code ID to 18395, which CreateField places on the record-key source, with
    /// an empty-string default.
    /// </summary>
    internal SqlClauseBuilder.StringAccessor CreateStringFieldNode(StringSchema schema)
    {
        return new SqlClauseBuilder.StringAccessor(schema.Code.ID, GetOrAddField(StringTableLoader.GetString(18395), true)) { DefaultValue = "" };
    }

    /// <summary>
    /// Code 16539 reads and writes 36239, and every other code, including 32044, uses 36240. Both
    /// share flag column 72758, which DateOnlySqlField reads to tell a date-only value from a full
    /// date and time.
    /// </summary>
    internal DateOnlySqlField CreateDateTimeFieldNode(DateTimeSchema schema, IScope scope)
    {
        SecureRecordBase.DataColumn selectDateColumn;
        if (schema.Code.Equals(StringTableLoader.GetString(16539)))
        {
            selectDateColumn = GetOrAddField(StringTableLoader.GetString(36239), true);
        }
        else
        {
            selectDateColumn = GetOrAddField(StringTableLoader.GetString(36240), true);
        }
        SecureRecordBase.DataColumn selectFlagColumn = GetOrAddField(StringTableLoader.GetString(72758), true);

        return new DateOnlySqlField(schema, selectDateColumn, selectFlagColumn);
    }

    /// <summary>
    /// Pairs a date column with an offset column for RelativeDateSqlField. The names are passed to
    /// GetOrAddField unchanged, so callers such as CreateAlarmNode pass references like 73214 and
    /// 73259.
    /// </summary>
    internal RelativeDateSqlField CreateDateTimeRangeNode(DateTimeSchema schema, string dateColumn, string offsetColumn, IScope scope)
    {
        SecureRecordBase.DataColumn selectDateColumn = GetOrAddField(dateColumn, true);
        SecureRecordBase.DataColumn selectOffsetColumn = GetOrAddField(offsetColumn, true);

        return new RelativeDateSqlField(schema, selectDateColumn, selectOffsetColumn);
    }

    /// <summary>
    /// Builds the binding group for an appointment user. When Scope.HasLessOrAll returns true for
    /// key 16879, only key column 46756 is bound. Otherwise each field in scope is bound by name:
    /// the key field only sets ApptUserColumn, phone fields pass index 1, 2 or 3, and email fields
    /// pass index 1. A name not listed throws NotImplementedException with message 70811.
    /// </summary>
    internal ApptUserSqlGroup CreateApptUserNode(ApptUserSchema schema, IScope scope)
    {
        ApptUserSqlGroup current = new ApptUserSqlGroup(StringTableLoader.GetString(30096));

        bool all = Scope.HasLessOrAll(scope, new string[] { StringTableLoader.GetString(16879) });
        if (all)
        {
            // The group returns with no child items; ReadApptUsers then reads only the key.
            current.ApptUserColumn = GetOrAddField(StringTableLoader.GetString(46756), true);
            return current;
        }

        foreach (string f in scope.GetScope())
        {
            MxFieldSchema fs = schema[f];

            SecureRecordBase.ColumnBinding sq = null;
            if (FieldCode.Equals(f, StringTableLoader.GetString(16879)))
            {
                current.ApptUserColumn = GetOrAddField(StringTableLoader.GetString(46756), true);
            }
            else if (FieldCode.Equals(f, StringTableLoader.GetString(73176)))
            {
                sq = BuildRefIntegerWithDefault((RefIntegerSchema)fs, scope.GetPropertyScope(f), 0);
            }
            else if (FieldCode.Equals(f, StringTableLoader.GetString(70814)))
            {
                sq = BuildIntegerWithDefault((IntegerSchema)fs, scope.GetPropertyScope(f), 0);
            }
            else if (FieldCode.Equals(f, StringTableLoader.GetString(28185)) || FieldCode.Equals(f, StringTableLoader.GetString(54373)))
            {
                sq = CreateStringSearchNode((StringSchema)fs);
            }
            else if (FieldCode.Equals(f, StringTableLoader.GetString(54587)) || FieldCode.Equals(f, StringTableLoader.GetString(54589)))
            {
                sq = CreatePhoneNode(f, 1, (PhoneSchema)fs, scope.GetPropertyScope(f));
            }
            else if (FieldCode.Equals(f, StringTableLoader.GetString(54466)))
            {
                sq = CreatePhoneNode(f, 2, (PhoneSchema)fs, scope.GetPropertyScope(f));
            }
            else if (FieldCode.Equals(f, StringTableLoader.GetString(54473)))
            {
                sq = CreatePhoneNode(f, 3, (PhoneSchema)fs, scope.GetPropertyScope(f));
            }
            else if (FieldCode.Equals(f, StringTableLoader.GetString(54608)) || FieldCode.Equals(f, StringTableLoader.GetString(54564)))
            {
                sq = CreateEmailNode(f, 1, (EmailSchema)fs, scope.GetPropertyScope(f));
            }
            else if (FieldCode.Equals(f, StringTableLoader.GetString(49737)))
            {
                sq = CreateAlarmNode((AlarmSchema)schema[f], scope.GetPropertyScope(f));
            }
            else if (FieldCode.Equals(f, StringTableLoader.GetString(49758)))
            {
                sq = CreateReminderNode((ReminderSchema)schema[f], scope.GetPropertyScope(f));
            }
            else if (FieldCode.Equals(f, StringTableLoader.GetString(8497)))
            {
                sq = CreateInvitationNode();
            }
            else if (FieldCode.Equals(f, StringTableLoader.GetString(89344)))
            {
                sq = BuildBooleanWithValue((BooleanSchema)fs, scope, false);
            }
            else
            {
                throw new NotImplementedException(StringTableLoader.GetString(70811));
            }

            // A null result means the builder bound nothing for this field, as the search-only
            // builders do outside search mode, so the field is skipped.
            if (sq != null)
            {
                current.Items.Add(sq);
            }
        }

        return current;
    }

    /// <summary>
    /// Outside search mode returns null, so the string is not bound. In search mode the accessor
    /// defaults to entry 70722, the same default StringValueSqlField sets.
    /// </summary>
    public SqlClauseBuilder.StringAccessor CreateStringSearchNode(StringSchema schema)
    {
        if (!SearchMode)
        {
            return null;
        }
        return CreateStringAccessorWithDefault(schema, StringTableLoader.GetString(70722));
    }

    /// <summary>
    /// Groups alarm bindings under the schema's code ID, matching scope names after lowercasing.
    /// 70756 becomes an integer with default 0. 54433 and 49751 become relative-date bindings over
    /// date references 73214 and 73088, both sharing offset reference 73259. Names not listed are
    /// skipped silently, unlike in CreateApptUserNode, which throws.
    /// </summary>
    public SecureRecordBase.BindingCollection CreateAlarmNode(AlarmSchema schema, IScope scope)
    {
        SecureRecordBase.BindingCollection grup = new SecureRecordBase.BindingCollection(schema.Code.ID);

        foreach (string f in scope.GetScope())
        {
            MxFieldSchema fs = schema[f];
            SecureRecordBase.ColumnBinding ss = null;
            string fl = ModelHelpers.ToSysLower(f);
            if (fl == StringTableLoader.GetString(70756))
            {
                ss = BuildIntegerWithDefault((IntegerSchema)fs, scope.GetPropertyScope(f), 0);
            }
            else if (fl == StringTableLoader.GetString(54433))
            {
                ss = CreateDateTimeRangeNode((DateTimeSchema)fs, StringTableLoader.GetString(73214), StringTableLoader.GetString(73259), scope);
            }
            else if (fl == StringTableLoader.GetString(49751))
            {
                ss = CreateDateTimeRangeNode((DateTimeSchema)fs, StringTableLoader.GetString(73088), StringTableLoader.GetString(73259), scope);
            }

            if (ss != null)
            {
                grup.Items.Add(ss);
            }
        }

        return grup;
    }

    /// <summary>
    /// Reminder counterpart of CreateAlarmNode. Only 70756 and 54433 are bound; the date reference
    /// is 73115 with the same offset 73259, and the range node receives the field's property scope
    /// rather than the whole scope.
    /// </summary>
    public SecureRecordBase.BindingCollection CreateReminderNode(ReminderSchema schema, IScope scope)
    {
        SecureRecordBase.BindingCollection grup = new SecureRecordBase.BindingCollection(schema.Code.ID);

        foreach (string f in scope.GetScope())
        {
            MxFieldSchema fs = schema[f];
            SecureRecordBase.ColumnBinding ss = null;
            string fl = ModelHelpers.ToSysLower(f);
            if (fl == StringTableLoader.GetString(70756))
            {
                ss = BuildIntegerWithDefault((IntegerSchema)fs, scope.GetPropertyScope(f), 0);
            }
            else if (fl == StringTableLoader.GetString(54433))
            {
                ss = CreateDateTimeRangeNode((DateTimeSchema)fs, StringTableLoader.GetString(73115), StringTableLoader.GetString(73259), scope.GetPropertyScope(f));
            }

            if (ss != null)
            {
                grup.Items.Add(ss);
            }
        }

        return grup;
    }

    /// <summary>
    /// Always binds pattern column 73042, which RecurringPatternSqlGroup reads to decide whether a
    /// pattern exists. It then adds date, integer and boolean bindings for the listed scope names
    /// and skips all others. Names are lowercased with string.ToLower, which follows the current
    /// culture, while the other builders use ModelHelpers.ToSysLower.
    /// </summary>
    public RecurringPatternSqlGroup CreateRecurringPatternNode(RecurringPatternSchema schema, IScope scope)
    {
        RecurringPatternSqlGroup grup = new RecurringPatternSqlGroup(schema.Code.ID);
        grup.PatternColumn = GetOrAddField(StringTableLoader.GetString(73042), true);

        foreach (string f in scope.GetScope())
        {
            SecureRecordBase.ColumnBinding ss = null;
            string fl = f.ToLower();
            if (IsAnyOf(fl, 49820, 49830))
            {
                ss = BuildDateTime((DateTimeSchema)schema[f], scope.GetPropertyScope(f));
            }
            else if (IsAnyOf(fl, 70754, 70772, 70782))
            {
                ss = BuildInteger((IntegerSchema)schema[f], scope.GetPropertyScope(f));
            }
            else if (IsAnyOf(fl, 70656, 70676))
            {
                ss = BuildBoolean((BooleanSchema)schema[f], scope.GetPropertyScope(f));
            }

            if (ss != null)
            {
                grup.Items.Add(ss);
            }
        }

        return grup;
    }

    /// <summary>
    /// Search-only: outside search mode returns null and the invitation is not bound. Column 73195
    /// is read by InvitationSqlField as a 16-bit value.
    /// </summary>
    internal InvitationSqlField CreateInvitationNode()
    {
        if (!SearchMode)
        {
            return null;
        }
        SecureRecordBase.DataColumn column = GetOrAddField(StringTableLoader.GetString(73195), true);
        return new InvitationSqlField(StringTableLoader.GetString(8497)) { InvitationColumn = column };
    }

    /// <summary>
    /// The field is allocated first but returned only in search mode; scope is not consulted.
    /// </summary>
    public EmptySqlField CreateEmptyNode(IScope scope)
    {
        EmptySqlField field = new EmptySqlField();
        if (!SearchMode)
        {
            return null;
        }
        return field;
    }

    /// <summary>
    /// Search-only group for one phone entry, named by the field name passed in. Scope names with
    /// no schema entry are skipped before matching. Lowercased names equal to 60627, 54373 or 36124
    /// become string accessors with an empty default.
    /// </summary>
    public SecureRecordBase.BindingCollection CreatePhoneNode(string name, int index, PhoneSchema schema, IScope scope)
    {
        if (!SearchMode)
        {
            return null;
        }

        SecureRecordBase.BindingCollection grup = new SecureRecordBase.BindingCollection(name);
        foreach (string f in scope.GetScope())
        {
            MxFieldSchema fs = schema[f];
            if (fs != null)
            {
                SecureRecordBase.ColumnBinding ss = null;
                string fl = ModelHelpers.ToSysLower(f);
                if (IsAnyOf(fl, 60627, 54373, 36124))
                {
                    ss = CreateStringAccessorWithDefault((StringSchema)fs, "");
                }
                if (ss != null)
                {
                    grup.Items.Add(ss);
                }
            }
        }
        return grup;
    }

    /// <summary>
    /// Email counterpart of CreatePhoneNode; it matches only 54347 and 54373.
    /// </summary>
    public SecureRecordBase.BindingCollection CreateEmailNode(string name, int index, EmailSchema schema, IScope scope)
    {
        if (!SearchMode)
        {
            return null;
        }

        SecureRecordBase.BindingCollection grup = new SecureRecordBase.BindingCollection(name);
        foreach (string f in scope.GetScope())
        {
            MxFieldSchema fs = schema[f];
            if (fs != null)
            {
                SecureRecordBase.ColumnBinding ss = null;
                string fl = ModelHelpers.ToSysLower(f);
                if (IsAnyOf(fl, 54347, 54373))
                {
                    ss = CreateStringAccessorWithDefault((StringSchema)fs, "");
                }
                if (ss != null)
                {
                    grup.Items.Add(ss);
                }
            }
        }
        return grup;
    }

    /// <summary>
    /// Search-only. A separate AbEntryQuery, set to search mode with an unknown client type, builds
    /// the address-book entity for this builder. It uses key 85598 and an expression from template
    /// 70682 over the current alias. The references 46210 and 46228 are the pair
    /// BuildEntityKeyClause filters on, mapped by FieldColumnIds to 36249 and 36259.
    /// </summary>
    internal AbEntryQuery.AbEntryEntity CreateAbEntryNode(AbEntrySchema schema, IScope scope)
    {
        if (!SearchMode)
        {
            return null;
        }
        AbEntryQuery query = new AbEntryQuery(Context, null, null) { ClientType = ClientType.Unknown, SearchMode = true };
        return query.CreateEntityById(this, StringTableLoader.GetString(53096), schema, scope, StringTableLoader.GetString(43079), StringTableLoader.GetString(85598),
            string.Format(StringTableLoader.GetString(70682), ClauseContext.AliasOrName, StringTableLoader.GetString(85598)),
            false, StringTableLoader.GetString(46210), StringTableLoader.GetString(46228), null);
    }

    /// <summary>
    /// Lead counterpart of CreateAbEntryNode: a LeadQueryBuilder in search mode, key 68588,
    /// template 68591, and reference pair 72809 and 72817, which BuildEntityKeyClauseAlt also uses.
    /// </summary>
    internal LeadQueryBuilder.LeadKeyValue CreateLeadNode(LeadSchema schema, IScope scope)
    {
        if (!SearchMode)
        {
            return null;
        }
        LeadQueryBuilder query = new LeadQueryBuilder(schema, null, null) { SearchMode = true };
        return query.CreateLeadQueryCore(this, StringTableLoader.GetString(53106), schema, scope, StringTableLoader.GetString(43079), StringTableLoader.GetString(68588),
            string.Format(StringTableLoader.GetString(68591), ClauseContext.AliasOrName, StringTableLoader.GetString(68588)),
            false, StringTableLoader.GetString(72809), StringTableLoader.GetString(72817));
    }

    /// <summary>
    /// Groups location bindings under entry 17688. A null scope is treated as a scope holding only
    /// the key name 16879, so only the key accessor over column 46756 is bound. 17855 maps to a
    /// StringValueSqlField with flag column 91830. 54373 is bound only in search mode, over 73155
    /// with no flag column.
    /// </summary>
    public SecureRecordBase.BindingCollection CreateLocationNode(LocationSchema schema, IScope scope)
    {
        SecureRecordBase.BindingCollection grup = new SecureRecordBase.BindingCollection(StringTableLoader.GetString(17688));

        foreach (string f in scope != null ? scope.GetScope() : Extensions.AsEnumerable<string>(StringTableLoader.GetString(16879)))
        {
            MxFieldSchema fs = schema[f];
            SecureRecordBase.ColumnBinding ss = null;
            string fl = ModelHelpers.ToSysLower(f);
            if (fl == StringTableLoader.GetString(16879))
            {
                ss = CreateKeyAccessor<LocationKey>(Context, (UidKeySchema)fs, GetOrAddField(StringTableLoader.GetString(46756), true));
            }
            else if (fl == StringTableLoader.GetString(17855))
            {
                // The search column 73155 is left null outside search mode, so only the flag
                // column is bound there.
                ss = new StringValueSqlField(StringTableLoader.GetString(17891),
                    SearchMode ? GetOrAddField(StringTableLoader.GetString(73155), true) : null,
                    GetOrAddField(StringTableLoader.GetString(91830), true));
            }
            else if (fl == StringTableLoader.GetString(54373))
            {
                if (SearchMode)
                {
                    ss = new StringValueSqlField(StringTableLoader.GetString(16462), GetOrAddField(StringTableLoader.GetString(73155), true), null);
                }
            }

            if (ss != null)
            {
                grup.Items.Add(ss);
            }
        }

        return grup;
    }

    /// <summary>
    /// Resource counterpart of CreateLocationNode under entry 53112. The key binds ResourceKey over
    /// column 46756, and 17855 or 54373 add a search string only in search mode.
    /// CreateStringSearchNode checks search mode again, so the inner test only avoids the call.
    /// </summary>
    public SecureRecordBase.BindingCollection CreateResourceNode(ResourceSchema schema, IScope scope)
    {
        SecureRecordBase.BindingCollection grup = new SecureRecordBase.BindingCollection(StringTableLoader.GetString(53112));

        foreach (string f in scope != null ? scope.GetScope() : Extensions.AsEnumerable<string>(StringTableLoader.GetString(16879)))
        {
            MxFieldSchema fs = schema[f];
            SecureRecordBase.ColumnBinding ss = null;
            string fl = ModelHelpers.ToSysLower(f);
            if (fl == StringTableLoader.GetString(16879))
            {
                ss = CreateKeyAccessor<ResourceKey>(Context, (UidKeySchema)fs, GetOrAddField(StringTableLoader.GetString(46756), true));
            }
            else if (fl == StringTableLoader.GetString(17855) || fl == StringTableLoader.GetString(54373))
            {
                if (SearchMode)
                {
                    ss = CreateStringSearchNode((StringSchema)fs);
                }
            }

            if (ss != null)
            {
                grup.Items.Add(ss);
            }
        }

        return grup;
    }

    /// <summary>
    /// Returns null outside search mode; otherwise a string accessor with the given default.
    /// ResolveFieldType uses it for code 52229 with an empty default.
    /// </summary>
    public SqlClauseBuilder.StringAccessor CreateStringNode(StringSchema schema, string defaultValue)
    {
        if (!SearchMode)
        {
            return null;
        }
        return CreateStringAccessorWithDefault(schema, defaultValue);
    }

    /// <summary>
    /// The group always holds one EntryKeySqlField, over uid reference 68527 and number reference
    /// 73038, whatever the scope.
    /// </summary>
    public ActionPlanSqlGroup CreateActionPlanNode(ActionPlanSchema schema, IScope scope)
    {
        ActionPlanSqlGroup grup = new ActionPlanSqlGroup(schema);
        grup.Items.Add(new EntryKeySqlField<ActionPlanKey>(StringTableLoader.GetString(16533),
            GetOrAddField(StringTableLoader.GetString(68527), true),
            GetOrAddField(StringTableLoader.GetString(73038), true)));
        return grup;
    }

    /// <summary>
    /// Binds a mutable field through the three references 90875, 73134 and 73136;
    /// AppendEntityKeyClause and WriteMutableItem use the same three.
    /// </summary>
    public SecureRecordBase.ColumnBinding CreateMutableNode(MutableSchema schema)
    {
        return CreateAliasedKey(schema.Code.ID, StringTableLoader.GetString(90875), StringTableLoader.GetString(73134), StringTableLoader.GetString(73136));
    }

    /// <summary>
    /// Writes the WHERE fragment for one field clause, chosen by FID and tested in order. The
    /// AppointmentKeyClause type test sits between FID tests, so a clause whose FID matches an
    /// earlier branch never reaches it. FIDs 68312 and 68343 share BuildDateTimeClause4, and 68385
    /// and 68408 share the null-test builder. All other clauses go to base.AppendFieldClause.
    /// </summary>
    protected override void AppendFieldClause(StringBuilder sql_sb, FieldClause query)
    {
        if (FieldCode.Equals(query.Code.FID, StringTableLoader.GetString(68535)))
        {
            sql_sb.Append(BuildUidKeyClause((UidKeyClause)query));
        }
        else if (FieldCode.Equals(query.Code.FID, StringTableLoader.GetString(68427)))
        {
            sql_sb.Append(BuildEntityKeyClause((MxEntityKeyClause)query));
        }
        else if (FieldCode.Equals(query.Code.FID, StringTableLoader.GetString(68459)))
        {
            sql_sb.Append(BuildEntityKeyClauseAlt((MxEntityKeyClause)query));
        }
        else if (FieldCode.Equals(query.Code.FID, StringTableLoader.GetString(68367)))
        {
            sql_sb.Append(BuildUidKeyLikeClause((UidKeyClause)query));
        }
        else if (FieldCode.Equals(query.Code.FID, StringTableLoader.GetString(68385)) || FieldCode.Equals(query.Code.FID, StringTableLoader.GetString(68408)))
        {
            sql_sb.Append(BuildUidKeyNullClause((UidKeyClause)query));
        }
        else if (query is AppointmentKeyClause)
        {
            AppendAppointmentKeyClause(sql_sb, (AppointmentKeyClause)query);
        }
        else if (FieldCode.Equals(query.Code.FID, StringTableLoader.GetString(68312)))
        {
            sql_sb.Append(BuildDateTimeClause4((DateTimeClause)query));
        }
        else if (FieldCode.Equals(query.Code.FID, StringTableLoader.GetString(68343)))
        {
            sql_sb.Append(BuildDateTimeClause4((DateTimeClause)query));
        }
        else if (FieldCode.Equals(query.Code.FID, StringTableLoader.GetString(68236)))
        {
            sql_sb.Append(BuildUidPairClause((UidKeyClause)query));
        }
        else if (FieldCode.Equals(query.Code.FID, StringTableLoader.GetString(68251)))
        {
            sql_sb.Append(BuildRecurringPatternClause((RecurringPatternKeyClause)query));
        }
        else if (FieldCode.Equals(query.Code.FID, StringTableLoader.GetString(68165)))
        {
            sql_sb.Append(BuildOperatorSql((MutableClause)query));
        }
        else
        {
            base.AppendFieldClause(sql_sb, query);
        }
    }

    /// <summary>
    /// Builds a date filter on one of two date columns together with flag column 73259. The
    /// operator must be one of eight listed entries. Two values form a range, which needs an
    /// operator containing entry 39399. A single value may also expand to a range through
    /// CanExpandToRange, and that call may rewrite op. Values that fit none of these shapes raise
    /// SqlFieldQueryException.
    /// </summary>
    public string BuildDateTimeClause4(DateTimeClause c)
    {
        if (!IsAnyOf(c.OP, 31543, 31426, 31438, 31434, 18245, 18241, 31550, 31430))
        {
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, c);
        }

        string op = c.OP;
        IDateTimeValue lower = null;
        IDateTimeValue upper = null;
        IDateTimeValue lowerAllDay = null;
        IDateTimeValue upperAllDay = null;
        IDateTimeContext dt = c.Schema.DateTimeContext;

        if (c.Count == 2 || c.CanExpandToRange())
        {
            if (c.Count == 2)
            {
                if (!op.Contains(StringTableLoader.GetString(39399)))
                {
                    throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, c);
                }
                if (!c.GetDateTimeRange(out lower, out upper))
                {
                    throw new SqlFieldQueryException(ErrorCode.NotSupportedValue, c);
                }
            }
            else if (!c.GetDateTimeRange(ref op, out lower, out upper))
            {
                throw new SqlFieldQueryException(ErrorCode.NotSupportedValue, c);
            }
            // All-day bounds use direction -1 for the lower item and 1 for the upper one. If a
            // bound stays null, the plain template without the flag column is used below.
            c.ConvertToAllDay(c.LowerItem, -1, ref lowerAllDay);
            c.ConvertToAllDay(c.UpperItem, 1, ref upperAllDay);
        }
        else if (c.Count == 1)
        {
            if (!c.GetDateTime(out lower))
            {
                throw new SqlFieldQueryException(ErrorCode.NotSupportedValue, c);
            }
            // A single value gets an all-day bound only for these operator prefixes: 89340 with
            // direction -1 and 89343 with direction 1.
            if (op.StartsWith(StringTableLoader.GetString(89340)))
            {
                c.ConvertToAllDay(c.LowerItem, -1, ref lowerAllDay);
            }
            else if (op.StartsWith(StringTableLoader.GetString(89343)))
            {
                c.ConvertToAllDay(c.LowerItem, 1, ref lowerAllDay);
            }
        }
        else
        {
            throw new SqlFieldQueryException(ErrorCode.NotSupportedValue, c);
        }

        SecureRecordBase.DataColumn dateColumn;
        // Schema code 89338 filters reference 73241 and code 62664 filters 73250. Any other code
        // is rejected as NotSupportedFieldQuery.
        if (c.Schema.Code.Equals(StringTableLoader.GetString(89338)))
        {
            dateColumn = FindOrAddField(StringTableLoader.GetString(73241));
        }
        else if (c.Schema.Code.Equals(StringTableLoader.GetString(62664)))
        {
            dateColumn = FindOrAddField(StringTableLoader.GetString(73250));
        }
        else
        {
            throw new SqlFieldQueryException(ErrorCode.NotSupportedFieldQuery, c);
        }
        SecureRecordBase.DataColumn flagColumn = FindOrAddField(StringTableLoader.GetString(73259));

        // Converted only after range expansion, because GetDateTimeRange can change op. A null
        // result means the operator has no display form and is rejected.
        op = ToDisplayOperator(op, true);
        if (op == null)
        {
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, c);
        }

        // Four templates cover the shapes: a range with all-day bounds (seven arguments, four
        // parameters), a plain range (two parameters), a single value with an all-day bound (two
        // parameters) and a plain single value (one). Each AddFieldParameter call registers one
        // parameter.
        if (lower != null && upper != null)
        {
            if (lowerAllDay != null && upperAllDay != null)
            {
                return string.Format(StringTableLoader.GetString(89228), new object[]
                {
                    op, dateColumn.AliasOrName, flagColumn.AliasOrName,
                    AddFieldParameter(dateColumn, FormatDisplayDateTime(dt, lower.Value), null),
                    AddFieldParameter(dateColumn, FormatDisplayDateTime(dt, upper.Value), null),
                    AddFieldParameter(dateColumn, FormatDisplayDateTime(dt, lowerAllDay.Value), null),
                    AddFieldParameter(dateColumn, FormatDisplayDateTime(dt, upperAllDay.Value), null)
                });
            }
            return string.Format(StringTableLoader.GetString(86988), new object[]
            {
                op, dateColumn.AliasOrName,
                AddFieldParameter(dateColumn, FormatDisplayDateTime(dt, lower.Value), null),
                AddFieldParameter(dateColumn, FormatDisplayDateTime(dt, upper.Value), null)
            });
        }

        if (lower != null)
        {
            if (lowerAllDay != null)
            {
                return string.Format(StringTableLoader.GetString(87000), new object[]
                {
                    op, dateColumn.AliasOrName, flagColumn.AliasOrName,
                    AddFieldParameter(dateColumn, FormatDisplayDateTime(dt, lower.Value), null),
                    AddFieldParameter(dateColumn, FormatDisplayDateTime(dt, lowerAllDay.Value), null)
                });
            }
            return string.Format(StringTableLoader.GetString(86792), op, dateColumn.AliasOrName,
                AddFieldParameter(dateColumn, FormatDisplayDateTime(dt, lower.Value), null));
        }

        throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, c);
    }

    /// <summary>
    /// Builds the per-key filter. With a non-empty Uid, template 68178 matches id, number and uid;
    /// otherwise template 68218 matches id and number only. Columns appear by Name, not
    /// AliasOrName, and each call registers two or three parameters.
    /// </summary>
    internal string BuildAppointmentKeyFilter(AppointmentKey key)
    {
        SecureRecordBase.DataColumn idColumn = FindOrAddField(StringTableLoader.GetString(72724));
        SecureRecordBase.DataColumn numberColumn = FindOrAddField(StringTableLoader.GetString(72731));
        SecureRecordBase.DataColumn uidColumn = FindOrAddField(StringTableLoader.GetString(36174));

        if (!string.IsNullOrEmpty(key.Uid))
        {
            return string.Format(StringTableLoader.GetString(68178), new object[]
            {
                idColumn.Name, AddFieldParameter(idColumn, key.Id, StringTableLoader.GetString(30314)),
                numberColumn.Name, AddFieldParameter(numberColumn, key.Number, StringTableLoader.GetString(28560)),
                uidColumn.Name, AddFieldParameter(uidColumn, key.Uid, StringTableLoader.GetString(59998))
            });
        }
        return string.Format(StringTableLoader.GetString(68218), new object[]
        {
            idColumn.Name, AddFieldParameter(idColumn, key.Id, StringTableLoader.GetString(30314)),
            numberColumn.Name, AddFieldParameter(numberColumn, key.Number, StringTableLoader.GetString(28560))
        });
    }

    /// <summary>
    /// Writes the filter for appointment-key clauses. Operator 18245 uses the id alone when IdOnly
    /// is set and the full per-key filter otherwise. 18241 always matches id and number through
    /// template 68218, ignoring any Uid. 18253 writes a value list of full filters. Other operators
    /// throw. Errors from the sequence helpers collect in errorCode and are thrown after the helper
    /// returns.
    /// </summary>
    protected void AppendAppointmentKeyClause(StringBuilder sb, AppointmentKeyClause c)
    {
        SecureRecordBase.DataColumn idColumn = FindOrAddField(StringTableLoader.GetString(72724));
        SecureRecordBase.DataColumn numberColumn = FindOrAddField(StringTableLoader.GetString(72731));

        ErrorCode errorCode = ErrorCode.Ok;
        string op = c.OP;
        if (op == StringTableLoader.GetString(18245))
        {
            if (c.IdOnly)
            {
                // Each key registers one parameter for its id, written through template 93424.
                AppendSingleValueFromSequence<AppointmentKey>(sb, c.OP, c.Items,
                    (AppointmentKey key) => string.Format(StringTableLoader.GetString(93424), idColumn.Name,
                        AddFieldParameter(idColumn, key.Id, StringTableLoader.GetString(30314))),
                    ref errorCode);
            }
            else
            {
                AppendSingleValueFromSequence<AppointmentKey>(sb, c.OP, c.Items, BuildAppointmentKeyFilter, ref errorCode);
            }
        }
        else if (op == StringTableLoader.GetString(18241))
        {
            AppendSingleValueFromSequence<AppointmentKey>(sb, c.OP, c.Items,
                (AppointmentKey key) => string.Format(StringTableLoader.GetString(68218), new object[]
                {
                    idColumn.Name, AddFieldParameter(idColumn, key.Id, StringTableLoader.GetString(30314)),
                    numberColumn.Name, AddFieldParameter(numberColumn, key.Number, StringTableLoader.GetString(28560))
                }),
                ref errorCode);
        }
        else if (op == StringTableLoader.GetString(18253))
        {
            AppendValueList<AppointmentKey>(sb, c.OP, c.Items, BuildAppointmentKeyFilter, ref errorCode);
        }
        else
        {
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, c);
        }

        // A non-Ok code from either helper is raised here with the clause attached.
        if (errorCode != ErrorCode.Ok)
        {
            throw new SqlFieldQueryException(errorCode, c);
        }
    }

    /// <summary>
    /// Accepts only operators 18245 and 18253. The writer filters on references 46210 and 46228,
    /// the pair CreateAbEntryNode binds.
    /// </summary>
    protected string BuildEntityKeyClause(MxEntityKeyClause c)
    {
        string op = c.OP;
        if (op != StringTableLoader.GetString(18245) && op != StringTableLoader.GetString(18253))
        {
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, c);
        }

        SqlClauseBuilder.EntityKeyClauseWriter writer = new SqlClauseBuilder.EntityKeyClauseWriter(this, StringTableLoader.GetString(46210), StringTableLoader.GetString(46228));
        return writer.BuildWhere(c);
    }

    /// <summary>
    /// Same as BuildEntityKeyClause but over references 72809 and 72817, the pair CreateLeadNode
    /// binds.
    /// </summary>
    protected string BuildEntityKeyClauseAlt(MxEntityKeyClause c)
    {
        string op = c.OP;
        if (op != StringTableLoader.GetString(18245) && op != StringTableLoader.GetString(18253))
        {
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, c);
        }

        SqlClauseBuilder.EntityKeyClauseWriter writer = new SqlClauseBuilder.EntityKeyClauseWriter(this, StringTableLoader.GetString(72809), StringTableLoader.GetString(72817));
        return writer.BuildWhere(c);
    }

    /// <summary>
    /// The three uid-key builders share column 36174 and differ in template and extra arguments:
    /// the name of column 89422 with 0 here, with 1 and 101 for the like form, and with 2 for the
    /// null form.
    /// </summary>
    protected string BuildUidKeyClause(UidKeyClause query)
    {
        SqlClauseBuilder.UidKeyClauseBuilder builder = new SqlClauseBuilder.UidKeyClauseBuilder(this, FindOrAddField(StringTableLoader.GetString(36174)));
        return builder.FormatSql(StringTableLoader.GetString(68124), query, new object[] { FindOrAddField(StringTableLoader.GetString(89422)).Name, 0 });
    }

    protected string BuildUidKeyLikeClause(UidKeyClause query)
    {
        SqlClauseBuilder.UidKeyClauseBuilder builder = new SqlClauseBuilder.UidKeyClauseBuilder(this, FindOrAddField(StringTableLoader.GetString(36174)));
        return builder.FormatSql(StringTableLoader.GetString(68136), query, new object[] { FindOrAddField(StringTableLoader.GetString(89422)).Name, 1, 101 });
    }

    protected string BuildUidKeyNullClause(UidKeyClause query)
    {
        SqlClauseBuilder.UidKeyClauseBuilder builder = new SqlClauseBuilder.UidKeyClauseBuilder(this, FindOrAddField(StringTableLoader.GetString(36174)));
        return builder.FormatSql(StringTableLoader.GetString(68034), query, new object[] { FindOrAddField(StringTableLoader.GetString(89422)).Name, 2 });
    }

    /// <summary>
    /// Filters two columns from one clause. The builders for 72761 and 33485 must both validate the
    /// clause and both return clause text before the master column name and the two texts fill
    /// template 68060. Failures throw QueryFieldSqlException with the failing builder's
    /// LastErrorCode, a different exception type from the SqlFieldQueryException the other builders
    /// here throw.
    /// </summary>
    protected string BuildUidPairClause(UidKeyClause c)
    {
        if (!c.HasOnlyValue)
        {
            throw new QueryFieldSqlException(ErrorCode.QueryNullValue, c);
        }

        SqlClauseBuilder.UidKeyClauseBuilder master = new SqlClauseBuilder.UidKeyClauseBuilder(this, FindOrAddField(StringTableLoader.GetString(72761)));
        SqlClauseBuilder.UidKeyClauseBuilder none = new SqlClauseBuilder.UidKeyClauseBuilder(this, FindOrAddField(StringTableLoader.GetString(33485)));

        if (!master.ValidateClause(c))
        {
            throw new QueryFieldSqlException(master.LastErrorCode, c);
        }
        if (!none.ValidateClause(c))
        {
            throw new QueryFieldSqlException(none.LastErrorCode, c);
        }

        // Clause text is fetched only after both validations pass; a null text still throws with
        // that builder's error code.
        string imaster = master.GetClause(c);
        string inone = none.GetClause(c);
        if (imaster == null)
        {
            throw new QueryFieldSqlException(master.LastErrorCode, c);
        }
        if (inone == null)
        {
            throw new QueryFieldSqlException(none.LastErrorCode, c);
        }
        return string.Format(StringTableLoader.GetString(68060), master.ColumnName, imaster, inone);
    }

    /// <summary>
    /// Accepts operators 18245, 18241 and 18253. For 18241 the clause must have no lower item, and
    /// the text is template 84681 over the pattern column with no parameter. The other two
    /// operators both go through AppendSingleValueFromSequence with template 93424, adding one
    /// parameter per key id; any error code from the sequence throws.
    /// </summary>
    protected string BuildRecurringPatternClause(RecurringPatternKeyClause c)
    {
        SecureRecordBase.DataColumn patternColumn = FindOrAddField(StringTableLoader.GetString(73042));

        string op = c.OP;
        if (op != StringTableLoader.GetString(18245) && op != StringTableLoader.GetString(18241) && op != StringTableLoader.GetString(18253))
        {
            throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, c);
        }

        // Starts empty, but every path below either assigns it or throws.
        string aid = "";

        if (c.OP == StringTableLoader.GetString(18241))
        {
            if (c.LowerItem.HasValue)
            {
                throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, c);
            }

            aid = string.Format(StringTableLoader.GetString(84681), patternColumn.Name);
        }
        else
        {
            ErrorCode ec = ErrorCode.Ok;
            StringBuilder sb = new StringBuilder();
            AppendSingleValueFromSequence<RecurringPatternKey>(sb, c.OP, c.Items,
                (RecurringPatternKey key) => string.Format(StringTableLoader.GetString(93424), patternColumn.Name,
                    AddFieldParameter(patternColumn, key.Id, null)),
                ref ec);

            if (ec != ErrorCode.Ok)
            {
                throw new SqlFieldQueryException(ec, c);
            }

            aid = sb.ToString();
        }

        return aid;
    }

    /// <summary>
    /// Routes entity-key clauses by FID. 67983 filters references 73030 and 73038, 68427 filters
    /// the three mutable references, and other FIDs use the base. AppendFieldClause sends FID 68427
    /// to BuildEntityKeyClause instead, so the columns used for that FID depend on which of the two
    /// entry points is called.
    /// </summary>
    public override void AppendEntityKeyClause(StringBuilder sb, MxEntityKeyClause c)
    {
        if (FieldCode.Equals(c.Code.FID, StringTableLoader.GetString(67983)))
        {
            new SqlClauseBuilder.EntityKeyClauseWriter(this, StringTableLoader.GetString(73030), StringTableLoader.GetString(73038)).AppendClause(sb, c);
        }
        else if (FieldCode.Equals(c.Code.FID, StringTableLoader.GetString(68427)))
        {
            new SqlClauseBuilder.EntityKeyClauseWriter(this, StringTableLoader.GetString(90875), StringTableLoader.GetString(73134), StringTableLoader.GetString(73136)).AppendClause(sb, c);
        }
        else
        {
            base.AppendEntityKeyClause(sb, c);
        }
    }

    /// <summary>
    /// Writes one mutable item as a condition over the same three references as CreateMutableNode;
    /// negate is passed through to BuildEntityKeyCondition.
    /// </summary>
    internal override string WriteMutableItem(IMutable item, bool negate)
    {
        return BuildEntityKeyCondition(ResolveEntityKey(item), StringTableLoader.GetString(90875), StringTableLoader.GetString(73134), StringTableLoader.GetString(73136), negate);
    }

    /// <summary>
    /// Reads and writes a date column together with an integer flag column. Flag 0 means a full
    /// date and time, and any other value means a date only.
    /// </summary>
    internal class DateOnlySqlField : SqlClauseBuilder.DateTimeClause2
    {
        public SecureRecordBase.DataColumn DateOnlyColumn;

        public DateOnlySqlField(DateTimeSchema schema, SecureRecordBase.DataColumn column, SecureRecordBase.DataColumn dateOnlyColumn) : base(schema, column, false)
        {
            DateOnlyColumn = dateOnlyColumn;
        }

        public override void ReadInto(Func<int, object> getValue, IValue value)
        {
            DateTimeField field = value as DateTimeField;
            // A null flag reads as 0, so a row without a flag is treated as a full date and time
            // whose Kind follows IsDatabaseUtc.
            if (SecureRecordBase.DataColumn.ToInt32Value(getValue(DateOnlyColumn.Ordinal), 0) == 0)
            {
                field.SetDateTime(SecureRecordBase.DataColumn.ToDateTimeValue(getValue(Column.Ordinal), null).Ticks,
                    field.Schema.DateTimeContext.IsDatabaseUtc ? DateTimeKind.Utc : DateTimeKind.Local);
                return;
            }
            // Non-zero flag: only the date part is set.
            field.SetDate(SecureRecordBase.DataColumn.ToDateTimeValue(getValue(Column.Ordinal), null));
        }

        /// <summary>
        /// Writing requires a value; an empty field throws FieldGetNullInvalidAccess. A date
        /// without a time sets the flag to 1. Otherwise the flag is 0 and the value is stored as
        /// given.
        /// </summary>
        public override void WriteFrom(Action<int, object> setValue, IValue value)
        {
            DateTimeField field = value as DateTimeField;
            if (!field.HasValue)
            {
                throw new SqlAccessException(ErrorCode.FieldGetNullInvalidAccess, field.Schema.Code);
            }

            if (field.HasDate && !field.HasTime)
            {
                setValue(DateOnlyColumn.Ordinal, SecureRecordBase.DataColumn.BoxIntForColumn(1, DateOnlyColumn));
                DateTime date;
                // For the 32044 binding, a date-only value is stored at 23:59:59.998 of its day;
                // other ids store the value unchanged. Using 998 rather than 999 matters for a SQL
                // Server datetime column, which rounds .999 up to midnight of the next day.
                if (ID == StringTableLoader.GetString(32044))
                {
                    date = new DateTime(field.Value.Year, field.Value.Month, field.Value.Day, 23, 59, 59, 998, field.Value.Kind);
                }
                else
                {
                    date = field.Value;
                }
                setValue(Column.Ordinal, SecureRecordBase.DataColumn.BoxDateTime(date, Column));
                return;
            }

            setValue(DateOnlyColumn.Ordinal, SecureRecordBase.DataColumn.BoxIntForColumn(0, DateOnlyColumn));
            setValue(Column.Ordinal, SecureRecordBase.DataColumn.BoxDateTime(field.Value, Column));
        }
    }

    /// <summary>
    /// Reads and writes a date column with an offset column. On read, a null date clears the field,
    /// or throws InvalidConstraintException when the schema is not nullable. Offset 1 gives a Local
    /// value; any other offset, including a null read as 0, gives Utc or Local according to
    /// IsDatabaseUtc.
    /// </summary>
    internal class RelativeDateSqlField : SqlClauseBuilder.DateTimeClause2
    {
        public SecureRecordBase.DataColumn OffsetColumn;
        public DateTimeValue RelativeDateValue;

        public RelativeDateSqlField(DateTimeSchema schema, SecureRecordBase.DataColumn column, SecureRecordBase.DataColumn offsetColumn) : base(schema, column, false)
        {
            OffsetColumn = offsetColumn;
            RelativeDateValue = null;
        }

        public override void ReadInto(Func<int, object> getValue, IValue value)
        {
            DateTimeField field = value as DateTimeField;
            int offset = SecureRecordBase.DataColumn.ToInt32Value(getValue(OffsetColumn.Ordinal), 0);

            if (SecureRecordBase.IsNullValue(getValue(Column.Ordinal)))
            {
                if (!field.Schema.Nullable)
                {
                    throw new InvalidConstraintException();
                }
                field.Clear();
                return;
            }

            if (offset == 1)
            {
                field.SetDateTime(SecureRecordBase.DataColumn.ToDateTimeValue(getValue(Column.Ordinal), null).Ticks, DateTimeKind.Local);
                return;
            }
            field.SetDateTime(SecureRecordBase.DataColumn.ToDateTimeValue(getValue(Column.Ordinal), null).Ticks,
                field.Schema.DateTimeContext.IsDatabaseUtc ? DateTimeKind.Utc : DateTimeKind.Local);
        }

        /// <summary>
        /// When RelativeDateValue holds a date without a time, the stored value keeps the field's
        /// distance to that day. relative takes RelativeDateValue's ticks as Local and goes through
        /// DateTimeSchema.ConvertToUtc; span = relative - field. The result is Utc midnight of
        /// RelativeDateValue's date minus span. Example: with relative converted to R and the field
        /// at R minus 1 hour, span is 1 hour and the field becomes that Utc midnight minus 1 hour.
        /// The field is changed before it is written.
        /// </summary>
        public override void WriteFrom(Action<int, object> setValue, IValue value)
        {
            if (value.HasValue && ModelHelpers.HasValue(RelativeDateValue) && !RelativeDateValue.HasTime)
            {
                DateTimeField field = value as DateTimeField;
                DateTime relative = new DateTime(RelativeDateValue.Value.Ticks, DateTimeKind.Local);
                DateTimeSchema.ConvertToUtc(ref relative);
                TimeSpan timeSpan = relative - field.Value;
                DateTime day = new DateTime(RelativeDateValue.Value.Year, RelativeDateValue.Value.Month, RelativeDateValue.Value.Day, 0, 0, 0, 0, DateTimeKind.Utc);
                field.SetDateTime(day - timeSpan);

                // A failed TryWriteValue is reported as FieldGetNullInvalidAccess. All other cases
                // use the base write.
                if (!TryWriteValue(setValue, field))
                {
                    throw new SqlAccessException(ErrorCode.FieldGetNullInvalidAccess, field.Schema.Code);
                }
                return;
            }

            base.WriteFrom(setValue, value);
        }
    }

    /// <summary>
    /// Reads the user key from ApptUserColumn when it is bound, then lets each child binding read
    /// into the user property with the same ID. Writing goes through the children only;
    /// ApptUserColumn is not written here.
    /// </summary>
    internal class ApptUserSqlGroup : SecureRecordBase.BindingCollection
    {
        public SecureRecordBase.DataColumn ApptUserColumn;

        public ApptUserSqlGroup(string id) : base(id)
        {
        }

        public override void ReadInto(Func<int, object> getValue, IValue value)
        {
            ReadApptUsers(getValue, value as ApptUserObject);
        }

        public override void WriteFrom(Action<int, object> setValue, IValue value)
        {
            WriteApptUsers(value as ApptUserObject, setValue);
        }

        protected void ReadApptUsers(Func<int, object> getValue, ApptUserObject user)
        {
            if (ApptUserColumn != null)
            {
                // The key property 16533 takes the column's string value, or null when the column
                // reads as null.
                user.Property<UidKey>(StringTableLoader.GetString(16533)).Assign(SecureRecordBase.DataColumn.ToStringValue(getValue(ApptUserColumn.Ordinal), null));
            }

            foreach (SecureRecordBase.ColumnBinding item in Items)
            {
                item.ReadInto(getValue, user[item.ID]);
            }
        }

        internal void WriteApptUsers(ApptUserObject user, Action<int, object> setValue)
        {
            foreach (SecureRecordBase.ColumnBinding item in Items)
            {
                item.WriteFrom(setValue, user[item.ID]);
            }
        }
    }

    /// <summary>
    /// A pattern key of 0 means no pattern. ReadInto clears the object on 0, and WriteFrom stores 0
    /// for an empty pattern so the next read clears it again. A non-zero key is assigned before the
    /// child bindings read. When a pattern exists, WriteFrom writes only the children.
    /// </summary>
    internal class RecurringPatternSqlGroup : SecureRecordBase.BindingCollection
    {
        public SecureRecordBase.DataColumn PatternColumn;

        public RecurringPatternSqlGroup(string id = "RecurringPattern") : base(id)
        {
        }

        public override void ReadInto(Func<int, object> getValue, IValue value)
        {
            RecurringPatternObject pattern = value as RecurringPatternObject;
            // ReadInt32 takes a null default here; the pattern is treated as absent only when the
            // key reads as 0.
            int key = SecureRecordBase.DataColumn.ReadInt32(getValue, PatternColumn, null);
            if (key != 0)
            {
                pattern.Key.Assign(key);
                ReadIntoItems(getValue, value as IMultiValue);
                return;
            }
            pattern.Clear();
        }

        public override void WriteFrom(Action<int, object> setValue, IValue value)
        {
            RecurringPatternObject pattern = value as RecurringPatternObject;
            if (pattern.HasValue)
            {
                WriteFromItems(setValue, pattern);
                return;
            }
            SecureRecordBase.DataColumn.SetIntColumn(0, PatternColumn, setValue);
        }
    }

    /// <summary>
    /// Reads the invitation flag as a 16-bit value and sets true only above 1, so 0, 1 and null
    /// (read as 0) all give false. Remap re-resolves the column against a new source. There is no
    /// WriteFrom override, so writing uses the base binding.
    /// </summary>
    internal class InvitationSqlField : SecureRecordBase.ColumnBinding
    {
        public SecureRecordBase.DataColumn InvitationColumn;

        public InvitationSqlField(string id = "Invitation") : base(id)
        {
        }

        public override void ReadInto(Func<int, object> getValue, IValue value)
        {
            (value as BooleanFieldValue).Value = SecureRecordBase.DataColumn.ToInt16Value(getValue(InvitationColumn.Ordinal), (short)0) > 1;
        }

        public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> rename = null)
        {
            InvitationColumn = builder.ResolveFieldReference(source, InvitationColumn, rename);
        }
    }

    /// <summary>
    /// Binding with a null ID and no columns, so remapping has nothing to move.
    /// </summary>
    internal class EmptySqlField : SecureRecordBase.ColumnBinding
    {
        public EmptySqlField() : base(null)
        {
        }

        public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> rename = null)
        {
        }
    }

    /// <summary>
    /// String accessor that also carries a flag column; its default is entry 70722. WriteFrom calls
    /// WriteStringValue with null followed by FlagColumn, not with the accessor's own column. In
    /// CreateLocationNode, FlagColumn is 91830, or null for the 54373 binding.
    /// </summary>
    internal class StringValueSqlField : SqlClauseBuilder.StringAccessor
    {
        public SecureRecordBase.DataColumn FlagColumn;

        public StringValueSqlField(string id, SecureRecordBase.DataColumn column, SecureRecordBase.DataColumn flagColumn) : base(id, column)
        {
            FlagColumn = flagColumn;
            DefaultValue = StringTableLoader.GetString(70722);
        }

        public override void WriteFrom(Action<int, object> setValue, IValue value)
        {
            SqlClauseBuilder.StringAccessor.WriteStringValue(value as IStringValue, null, FlagColumn, setValue);
        }
    }

    /// <summary>
    /// Maps an entity key to a uid column and a number column. Reading takes the uid (default null)
    /// and the number (default 0) and clears the value when Assign rejects them. Writing stores
    /// both parts, or DBNull in both columns when the key has no value. Remap re-resolves both
    /// columns against a new source.
    /// </summary>
    public class EntryKeySqlField<T0> : SecureRecordBase.ColumnBinding where T0 : MxEntityKeyBase
    {
        public SecureRecordBase.DataColumn UidColumn;
        public SecureRecordBase.DataColumn NumberColumn;

        public EntryKeySqlField(string id, SecureRecordBase.DataColumn uidColumn, SecureRecordBase.DataColumn numberColumn) : base(id)
        {
            UidColumn = uidColumn;
            NumberColumn = numberColumn;
        }

        public override void ReadInto(Func<int, object> getValue, IValue value)
        {
            string id = SecureRecordBase.DataColumn.ToStringOrDefault(getValue(UidColumn.Ordinal), null);
            int number = SecureRecordBase.DataColumn.ToInt32Value(getValue(NumberColumn.Ordinal), 0);
            MxEntityKey key = (MxEntityKey)(object)(value as T0);
            if (!key.Assign(id, number))
            {
                value.Clear();
            }
        }

        public override void WriteFrom(Action<int, object> setValue, IValue value)
        {
            if (value.HasValue)
            {
                T0 key = value as T0;
                SecureRecordBase.DataColumn.SetStringColumn(key.Id, UidColumn, setValue);
                SecureRecordBase.DataColumn.SetIntColumn(key.Number, NumberColumn, setValue);
                return;
            }

            setValue(UidColumn.Ordinal, DBNull.Value);
            setValue(NumberColumn.Ordinal, DBNull.Value);
        }

        public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> rename = null)
        {
            UidColumn = builder.ResolveFieldReference(source, UidColumn, rename);
            NumberColumn = builder.ResolveFieldReference(source, NumberColumn, rename);
        }
    }

    /// <summary>
    /// Takes its ID from the schema's code and adds nothing else to BindingCollection.
    /// </summary>
    internal class ActionPlanSqlGroup : SecureRecordBase.BindingCollection
    {
        public ActionPlanSqlGroup(ActionPlanSchema schema) : base(schema.Code.ID)
        {
        }
    }
}
