/*
 * Turns an appointment's stored rows into an appointment object and writes edits to that object
 * back onto those rows. An AppointmentData holds one row per owner (user, resource, location or
 * division), each of which may carry one address-book entry and one lead. BuildAppointment reads
 * those rows into the object's properties. SaveAppointmentFields compares the object's attendees,
 * location, resources, entries and leads with the rows, adds or removes rows, and then copies
 * column values onto the rows that remain. New rows are cloned from the appointment's main record
 * and get fresh ids inside the caller's transaction, and the date helpers shift all-day and
 * daylight-saving times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using Valraria.Model;
using Valraria.Model.Access.Sql;
using Appointment = Valraria.Model.Appointment;

/// <summary>
/// Holds the column bindings to read and the appointment schema that creates objects and supplies
/// each date property's time context.
/// </summary>
internal class AppointmentWriter : AccessBase
{
    /// <summary>
    /// Bindings that BuildAppointment walks in order, one per appointment property; each binding's
    /// ID picks the property it fills.
    /// </summary>
    protected List<SecureRecordBase.ColumnBinding> Fields;
    /// <summary>
    /// Looked up from the access context once, in the constructor; BuildAppointment and
    /// InsertAppointmentRow both depend on it.
    /// </summary>
    protected AppointmentSchema Schema;
    protected IScope Scope;
    public AppointmentWriter(IAccessContext context)
        : base(context)
    {
        Schema = ModelHelpers.GetSchema<AppointmentSchema>(context);
    }

    /// <summary>
    /// Reads the rows into a new object: the master row chosen for the initial attendees supplies
    /// the owner, privacy and plain column values, and the other rows fill the list properties.
    /// </summary>
    public AppointmentObject BuildAppointment(AppointmentData data, List<UidKey> initialAttendees)
    {
        // The master record is chosen from the Uids of the initial attendees, and it also yields
        // the organizer on the next line.
        var masterIDs = (data.GetMasterRecord(initialAttendees.Select(a => a.Uid)));
        var organizer = data.GetOrganizer(masterIDs);
        var appointment = Schema.CreateObject<AppointmentObject>();

        // The key takes its id and number from data's first record and its owner from the master
        // record, so data must hold at least one record.
        appointment.Key.Assign(data[0].Id, data[0].Number, masterIDs.OwnerId);

        // Type checks come before the location and resource code checks, so a binding that matches
        // a type is never handled as location or resource. Any binding that matches no case reads
        // its columns straight from the master record.
        foreach (var field in Fields)
        {
            if (FieldCode.Equals(StringTableLoader.GetString(16879), field.ID)) continue;
            else if (FieldCode.Equals(StringTableLoader.GetString(49838), field.ID)) field.ReadInto(i => organizer, appointment.Property<UidKey>(field.ID));
            else if (FieldCode.Equals(StringTableLoader.GetString(17609), field.ID)) field.ReadInto(i => data.GetLastModifyDate(i), appointment.Property<IDateTimeValue>(field.ID));
            else if (field is AppointmentSqlMapper.ApptUserSqlGroup) FillUserField((AppointmentSqlMapper.ApptUserSqlGroup)field, data, appointment.Property<ApptUserEnumField>(field.ID));
            else if (field is AbEntryQuery.AbEntryEntity) FillAbEntryField((AbEntryQuery.AbEntryEntity)field, data, appointment.Property<AbEntryEnumField>(field.ID));
            else if (field is LeadQueryBuilder.LeadKeyValue) FillLeadField((LeadQueryBuilder.LeadKeyValue)field, data, appointment.Property<LeadEnumField>(field.ID));
            else if (FieldCode.Equals(StringTableLoader.GetString(49854), field.ID)) FillLocationField((SecureRecordBase.BindingCollection)field, data, appointment.Property<LocationObject>(field.ID));
            else if (FieldCode.Equals(StringTableLoader.GetString(49735), field.ID)) FillResourceField((SecureRecordBase.BindingCollection)field, data, appointment.Property<ResourceEnumField>(field.ID));
            else field.ReadInto(i =>
            {
                return masterIDs.Columns[i];
            }, appointment.Property<IValue>(field.ID));
        }

        // Privacy follows the master record alone, the organizer gets full access, and each
        // attendee row's owner gets read access.
        appointment.SetPrivate(masterIDs.Private);
        appointment.AddFullAccess(organizer);
        appointment.SetReadAccess(data.GetAttendeeRecords().Select(r => r.OwnerId));

        return appointment;
    }

    /// <summary>
    /// Rebuilds the attendee list with one item per attendee row, each read through the group's
    /// column bindings.
    /// </summary>
    public void FillUserField(AppointmentSqlMapper.ApptUserSqlGroup field, AppointmentData data, ApptUserEnumField record)
    {
        record.Clear();

        foreach (var r in data.GetAttendeeRecords())
        {
            var item = record.Schema.CreateObject<ApptUserObject>();
            field.ReadInto(i => r.Columns[i], item);
            record.Add(item);
        }

        // An appointment whose rows include no attendee fails to load. The exception carries the
        // first record's id and number.
        if (record.Count == 0)
            throw new MxAppointmentDeletionException(data[0].Id, data[0].Number);
    }

    /// <summary>
    /// Only the first location row counts, so extra location rows are ignored; with no location row
    /// the property is cleared rather than left stale.
    /// </summary>
    public void FillLocationField(SecureRecordBase.BindingCollection field, AppointmentData data, LocationObject location)
    {
        AppointmentData.Record record = data.GetLocationRecords().FirstOrDefault();

        if (record != null) field.ReadInto(i => record.Columns[i], location);
        else location.Clear();
    }

    /// <summary>
    /// Rebuilds the resource list from the resource rows; with none it stays empty and no error is
    /// raised.
    /// </summary>
    public void FillResourceField(SecureRecordBase.BindingCollection field, AppointmentData data, ResourceEnumField record)
    {
        record.Clear();

        foreach (var r in data.GetResourceRecords())
        {
            var item = record.Schema.CreateObject<ResourceObject>();
            field.ReadInto(i => r.Columns[i], item);
            record.Add(item);
        }
    }
    /// <summary>
    /// The entity binding passes its own id and index column ordinals, so the data can pick out
    /// rows that carry an address-book entry.
    /// </summary>
    public void FillAbEntryField(AbEntryQuery.AbEntryEntity field, AppointmentData data, AbEntryEnumField record)
    {
        record.Clear();

        foreach (var r in data.GetAbEntryRecords(field.idColumn.Ordinal, field.indexColumn.Ordinal))
        {
            var item = record.Schema.CreateObject<AbEntryObject>();
            field.ReadInto(i => r.Columns[i], item);
            record.Add(item);
        }
    }
    /// <summary>
    /// Works like FillAbEntryField, but keys lead rows by the binding's id and number column
    /// ordinals.
    /// </summary>
    public void FillLeadField(LeadQueryBuilder.LeadKeyValue field, AppointmentData data, LeadEnumField record)
    {
        record.Clear();

        foreach (var r in data.GetLeadRecords(field.IdColumn.Ordinal, field.NumberColumn.Ordinal))
        {
            var item = record.Schema.CreateObject<LeadObject>();
            field.ReadInto(i => r.Columns[i], item);
            record.Add(item);
        }
    }

    /// <summary>
    /// Maps each differing item to -1 (only in from), 1 (only in to) or 0 (same hash but not
    /// Equals); unchanged items are left out. Example: from {A, B}, to {B2, C} where B2 hashes like
    /// B but differs gives A:-1, C:1, B2:0. Matching scans the other list for each item, and two
    /// items in one list with the same hash make Dictionary.Add throw.
    /// </summary>
    internal Dictionary<T, int> CompareByHash<T>(IEnumerable<T> from, IEnumerable<T> to)
    {
        // Keys are the items themselves, so a removed item is keyed by its stored value and an
        // added or changed one by its new value.
        Dictionary<T, int> changes = new Dictionary<T, int>();

        //  Must be sure to remove Entries first to avoid Primary Key constraint conflicts
        foreach (var entry in from) if (to.FirstOrDefault(t => entry.GetHashCode() == t.GetHashCode()) == null) changes.Add(entry, -1);

        // Find any New or Modified Entries and indicate what is required to finalize them
        foreach (var entry in to)
        {
            // Matching is by hash code alone; Equals only decides whether a matched pair counts as
            // changed.
            var original = from.FirstOrDefault(t => entry.GetHashCode() == t.GetHashCode());
            if (original == null) changes.Add(entry, 1);
            else if (!original.Equals(entry)) changes.Add(entry, 0);
        }

        return changes;
    }

    /// <summary>
    /// The projection is lazy, so select runs again each time CompareByHash walks the to sequence.
    /// </summary>
    internal Dictionary<T, int> CompareByProjection<T, S>(IEnumerable<T> from, IEnumerable<S> to, Func<S, T> select)
    {
        // Send 'Shim' to handle controlled Enumeration in overloaded method
        return CompareByHash<T>(from, to.Select<S, T>(select));
    }

    /// <summary>
    /// Runs in two passes. First it adds or removes rows for changed attendees, location,
    /// resources, address-book entries and leads, where items marked 0 (changed) create or drop no
    /// rows. Then it copies each binding's values onto the matching rows. newAtts collects the Uids
    /// of attendees added in the first pass so that the second pass writes their values.
    /// </summary>
    internal void SaveAppointmentFields(SqlTransaction transaction, IAppointmentObject appt, IEnumerable<SecureRecordBase.ColumnBinding> attFields, AppointmentData.Record apptRecord, HashSet<string> newAtts, AppointmentData records)
    {
        // Handle all special properties (i.e. Users)
        if (appt.HasProperty(StringTableLoader.GetString(30096)))
            foreach (var entry in CompareByProjection(records.GetAttendees(), ((IMultiValue)appt).Property<ApptUserEnumField>(StringTableLoader.GetString(30096)), o => o.Key.Uid))
            {
                // Add Attendee
                if (entry.Value > 0)
                {
                    // Each added attendee gets its rows cloned from the main record, one row per
                    // address-book entry when the appointment has a client.
                    AddOwnerRecords(appt, transaction, records, apptRecord, entry.Key);

                    ReleaseAttendeeRecord(records, apptRecord, entry.Key);

                    // Records the new attendee so ApplyAttendeeValues later writes that attendee's
                    // own values onto its fresh rows.
                    newAtts.Add(entry.Key);
                }

                // Remove Attendee
                else if (entry.Value < 0)
                {
                    // Removing an attendee drops all of that user's rows, but the main owner
                    // cannot be removed.
                    RemoveUserRecords(records, apptRecord, entry.Key);
                }
            }

        // LocationKeysOf yields zero or one key, so at most one location row is added per save.
        if (appt.HasProperty(StringTableLoader.GetString(17688)))
            foreach (var entry in CompareByHash(records.GetLocationKeys(), LocationKeysOf(((IMultiValue)appt).Property<LocationObject>(StringTableLoader.GetString(17688)))))
                if (entry.Value > 0) AddLocationRecord(appt, transaction, records, apptRecord, entry.Key);
                else if (entry.Value < 0) RemoveLocationRecords(records, apptRecord, entry.Key);

        if (appt.HasProperty(StringTableLoader.GetString(53112)))
            foreach (var entry in CompareByHash(records.GetResourceKeys(), ((IMultiValue)appt).Property<ResourceEnumField>(StringTableLoader.GetString(53112)).Keys))
                if (entry.Value > 0) AddResourceRecord(appt, transaction, records, apptRecord, entry.Key);
                else if (entry.Value < 0) RemoveResourceRecords(records, apptRecord, entry.Key);

        if (appt.HasProperty(StringTableLoader.GetString(53096)))
        {
            // The entry list schema is needed to build keys for the stored rows that can be
            // compared with the object's keys.
            AbEntryEnumSchema abschema = (AbEntryEnumSchema)appt.Schema[StringTableLoader.GetString(53096)];
            // Stored entries are rebuilt as keys from each row's ClientId and ContactNumber; a
            // removed entry goes through UpdateAbEntryRecord so the main row can survive.
            foreach (var entry in CompareByHash(records.GetAbEntryRecords().Select(r => abschema.Item[StringTableLoader.GetString(16533)].CreateObject<AbEntryKey>(c => c.Assign(r.ClientId, r.ContactNumber))), ((IMultiValue)appt).Property<AbEntryEnumField>(StringTableLoader.GetString(53096)).Keys))
                if (entry.Value > 0) AddAbEntryRecords(appt, transaction, records, apptRecord, entry.Key);
                else if (entry.Value < 0) UpdateAbEntryRecord(records, apptRecord, entry.Key);
        }

        if (appt.HasProperty(StringTableLoader.GetString(53106)))
        {
            LeadEnumSchema lnschema = (LeadEnumSchema)appt.Schema[StringTableLoader.GetString(53106)];

            // Leads follow the same pattern as address-book entries, building keys from each row's
            // LeadId and LeadNumber.
            foreach (var entry in CompareByHash(records.GetLeadRecords().Select(r => lnschema.Item[StringTableLoader.GetString(16533)].CreateObject<LeadKey>(c => c.Assign(r.LeadId, r.LeadNumber))), ((IMultiValue)appt).Property<LeadEnumField>(StringTableLoader.GetString(53106)).Keys))
                if (entry.Value > 0) AddLeadRecords(appt, transaction, records, apptRecord, entry.Key);
                else if (entry.Value < 0) UpdateLeadRecord(records, apptRecord, entry.Key);
        }

        // Second pass: after the row set is final, binding values are written onto the rows they
        // belong to.
        foreach (var field in attFields)
        {
            if (FieldCode.Equals(field.ID, StringTableLoader.GetString(16879))) continue;

                // Handle Actual Appointment Fields
            else
            {
                // The IDs are compared with ==, so the field ID is lowered first and can match
                // only lowercase table entries.
                var colType = field.ID.ToLower();
                // These fields are shared by the whole appointment, so their value is written onto
                // every row, whoever owns it.
                if (colType == StringTableLoader.GetString(49820) || colType == StringTableLoader.GetString(49830) || colType == StringTableLoader.GetString(49838) || colType == StringTableLoader.GetString(49812) ||
                    colType == StringTableLoader.GetString(89354) || colType == StringTableLoader.GetString(192092) || colType == StringTableLoader.GetString(192089) || colType == StringTableLoader.GetString(70894))
                    field.WriteFrom((column, value) => records.ForEach(r => r.Columns[column] = value), ((IMultiValue)appt).Property<IValue>(field.ID));

                else if (colType == StringTableLoader.GetString(31882))
                    field.WriteFrom((column, value) => records.Where(r => r.OwnerType != (short)Appointment.OwnerType.Division).ToList().ForEach(r => r.Columns[column] = value), ((IMultiValue)appt).Property<IValue>(field.ID));

                else if (colType == StringTableLoader.GetString(49840))
                {
                    // Only the user binding group reaches this branch; the cast assumes that
                    // binding is an ApptUserSqlGroup.
                    var userGroup = (AppointmentSqlMapper.ApptUserSqlGroup)field;
                    // Only when the main record's Flags equals 1 do the matching relative-date
                    // bindings in the group get the main record's start date as their base.
                    if (apptRecord.Flags == 1)
                    {
                        // Sub-bindings are found by caseless ID match; a missing rule or date
                        // binding is skipped without error.
                        var rule = AppointmentSqlMapper.FindFirstField<SecureRecordBase.BindingCollection>(userGroup.Items, a => ModelHelpers.EqualSysCaseless(a.ID, StringTableLoader.GetString(49737)));
                        if (rule != null)
                        {
                            var start = AppointmentSqlMapper.FindFirstField<AppointmentSqlMapper.RelativeDateSqlField>(rule.Items, f => ModelHelpers.EqualSysCaseless(f.ID, StringTableLoader.GetString(54433)));
                            if (start != null) ApplyStartDate(start, appt, apptRecord.StartDate);

                            start = AppointmentSqlMapper.FindFirstField<AppointmentSqlMapper.RelativeDateSqlField>(rule.Items, f => ModelHelpers.EqualSysCaseless(f.ID, StringTableLoader.GetString(49751)));
                            if (start != null) ApplyStartDate(start, appt, apptRecord.StartDate);
                        }

                        rule = AppointmentSqlMapper.FindFirstField<SecureRecordBase.BindingCollection>(userGroup.Items, a => ModelHelpers.EqualSysCaseless(a.ID, StringTableLoader.GetString(49758)));
                        if (rule != null)
                        {
                            var bldt = AppointmentSqlMapper.FindFirstField<AppointmentSqlMapper.RelativeDateSqlField>(rule.Items, f => ModelHelpers.EqualSysCaseless(f.ID, StringTableLoader.GetString(54433)));
                            if (bldt != null) ApplyStartDate(bldt, appt, apptRecord.StartDate);
                        }
                    }
                    // Attendee information gets added separately from others.
                    ApplyAttendeeValues(((IMultiValue)appt).Property<ApptUserEnumField>(field.ID), userGroup, apptRecord, newAtts, records);
                }

                else if (colType == StringTableLoader.GetString(49854))
                    ApplyLocationValue(((IMultiValue)appt).Property<LocationObject>(field.ID), (SecureRecordBase.BindingCollection)field, apptRecord, records);
            }
        }
    }

    /// <summary>
    /// Points a relative-date binding at the appointment's date property, or at a new empty date
    /// from the schema when the appointment has no value there, then sets that date to df.
    /// </summary>
    protected void ApplyStartDate(AppointmentSqlMapper.RelativeDateSqlField value, IAppointmentObject appt, DateTime df)
    {
        if (((IHasPropertyValue)appt).HasPropertyValue(StringTableLoader.GetString(16539)))
            value.RelativeDateValue = ((IMultiValue)appt).Property<DateTimeField>(StringTableLoader.GetString(16539));

        else value.RelativeDateValue = appt.Schema[StringTableLoader.GetString(16539)].CreateObject<DateTimeField>();

        value.RelativeDateValue.SetDate(df);
    }

    /// <summary>
    /// Only the ids passed in, the attendees added in this save, get their values written. Each
    /// value goes onto every User row with that exact owner id.
    /// </summary>
    public void ApplyAttendeeValues(ApptUserEnumField value, AppointmentSqlMapper.ApptUserSqlGroup field, AppointmentData.Record apptRecord, IEnumerable<string> ids, AppointmentData records)
    {
        foreach (var id in ids)
        {
            // An id with no matching user in the object writes nothing.
            var foundUser = value.Find(u => u.Key.Equals(new UidKey(id, false)));
            if (foundUser != null) field.WriteApptUsers(foundUser, (column, v) => records.Where(r =>
                r.OwnerType == (short)Appointment.OwnerType.User && r.OwnerId == id).ToList().ForEach(r => r.Columns[column] = v));
        }
    }

    /// <summary>
    /// Writes location column values onto every location row, but only when the location has a key
    /// whose Uid caselessly equals the table entry that AddLocationRecord also uses to pick
    /// Division ownership.
    /// </summary>
    public void ApplyLocationValue(LocationObject location, SecureRecordBase.BindingCollection field, AppointmentData.Record apptRecord, AppointmentData records)
    {
        if (!location.HasValue) return;
        if (!location.Key.HasValue) return;
        if (!ModelHelpers.EqualSysCaseless(location.Key.Uid, StringTableLoader.GetString(192097))) return;

        field.WriteFrom((column, value) => records.GetLocationRecords().ToList().ForEach(r => r.Columns[column] = value), (IValue)location);
    }

    /// <summary>
    /// Calls a stored procedure with one VarChar(24) output parameter and returns its value as the
    /// new appointment id, running on the caller's connection and transaction.
    /// </summary>
    protected string GetNewAppointmentId(SqlTransaction transaction)
    {
        var command = new SqlCommand(StringTableLoader.GetString(192116), transaction.Connection, transaction);
        command.CommandType = CommandType.StoredProcedure;

        using (command)
        {
            command.Parameters.Add(new SqlParameter(StringTableLoader.GetString(192010), SqlDbType.VarChar, 24) { Direction = ParameterDirection.Output });
            command.ExecuteNonQuery();

            return (string)command.Parameters[StringTableLoader.GetString(192010)].Value;
        }
    }

    /// <summary>
    /// Returns a non-negative int from the shared Random; CloneRecordForOwner uses it to give a
    /// record a nonzero Type.
    /// </summary>
    protected int NextRandomNumber()
    {
        return ModelHelpers.SharedRandom.Next();
    }

    protected int NextRandomValue()
    {
        return ModelHelpers.SharedRandom.Next();
    }

    /// <summary>
    /// Builds a fresh row for one user owner with all other columns set to defaults. Its RecordId
    /// is 0 and the caller adds it to the record list.
    /// </summary>
    protected AppointmentData.Record CreateNewRecord(
        IAppointmentObject appt, SqlTransaction transaction, string Organizer, string Owner,
        string reTransID = null, int number = 0, int type = 0, int recurringId = 0)
    {
        var newRec = new AppointmentData.Record()
        {
            RecordId = 0,
        };

        // Each new row gets its own DataMachId and SeqNo from the id allocator, and a zero for
        // either aborts before any field is set.
        AllocateDefaultIdRange(transaction, 7, out long machid, out long seqid);
        if (machid == 0 || seqid == 0)
            throw new AccessSqlException(ErrorCode.AccessInvalidNewMachSeqId, appt.Schema[StringTableLoader.GetString(16879)].ValrariaType);

        // Fill Basic table parts so valid table record record will be readable by API.
        newRec.DataMachId = machid;
        newRec.SeqNo = seqid;
        // A given reTransID is reused as the id; otherwise a new id comes from the stored
        // procedure in the same transaction.
        newRec.Id = reTransID ?? GetNewAppointmentId(transaction);
        newRec.Number = number;
        newRec.OwnerType = (short)Appointment.OwnerType.User;
        newRec.OwnerId = Owner;
        newRec.OrganizerId = Organizer;
        newRec.Type = type;

        newRec.Completed = false;
        newRec.Private = false;
        newRec.Priority = null;
        newRec.IconType = 0;
        newRec.Rsvp = 0;
        newRec.PegBoardState = 0;
        newRec.AlertFlag = 0;
        newRec.LeadDate = null;
        newRec.SnoozeDate = null;
        newRec.EmailFlag = 0;
        newRec.EmailDate = null;
        newRec.ClientId = null;
        newRec.ContactNumber = 0;
        newRec.EntityType = 0;
        newRec.MasterId = null;
        newRec.MasterNumber = 0;
        newRec.PlanId = null;
        newRec.PlanNumber = 0;
        newRec.LeadId = null;
        newRec.LeadNumber = 0;

        newRec.RecurringId = recurringId;
        newRec.Recurring_Start = null;
        newRec.Recurring_End = null;
        newRec.Recurring_Freq = 0;
        newRec.Recurring_Occur = 0;
        newRec.Recurring_DayOfWeek = 0;
        newRec.Recurring_Skip = 0;
        newRec.Recurring_Move = 0;

        // Create and modify dates come from the schema's own date contexts, so they follow that
        // property's time handling rather than the machine clock.
        newRec.CreateDate = ((DateTimeSchema)appt.Schema[StringTableLoader.GetString(16539)]).DateTimeContext.Now;
        newRec.Creator = Context.CurrentUserId;
        newRec.LastModifyDate = ((DateTimeSchema)appt.Schema[StringTableLoader.GetString(17609)]).DateTimeContext.Now;
        newRec.ModifiedBy = Context.CurrentUserId;

        return newRec;
    }

    /// <summary>
    /// Copies an existing row for another owner, keeping its appointment data but giving it new
    /// storage ids, owner, owner type and creation stamps.
    /// </summary>
    protected AppointmentData.Record CloneRecordForOwner(IAppointmentObject appt, SqlTransaction transaction, AppointmentData.Record rec, string OwnerID, Appointment.OwnerType type = Appointment.OwnerType.User)
    {
        rec.CloneTo(out AppointmentData.Record newRec);
        newRec.RecordId = 0;

        AllocateDefaultIdRange(transaction, 7, out long machid, out long seqid);
        if (machid == 0 || seqid == 0)
            throw new AccessSqlException(ErrorCode.AccessInvalidNewMachSeqId, appt.Schema[StringTableLoader.GetString(16879)].ValrariaType);

        // Fill Basic table parts so valid table record record will be readable by API.
        newRec.DataMachId = machid;
        newRec.SeqNo = seqid;
        newRec.OwnerId = OwnerID;
        newRec.OwnerType = (short)type;
        // When the source Type is 0, a random value is stored on both the source and the clone, so
        // later clones from the same source copy that value. If Random returns 0, the next clone
        // draws again.
        if (rec.Type == 0) newRec.Type = rec.Type = NextRandomNumber();


        newRec.CreateDate = ((DateTimeSchema)appt.Schema[StringTableLoader.GetString(16539)]).DateTimeContext.Now;
        newRec.Creator = Context.CurrentUserId;
        newRec.LastModifyDate = ((DateTimeSchema)appt.Schema[StringTableLoader.GetString(17609)]).DateTimeContext.Now;
        newRec.ModifiedBy = Context.CurrentUserId;

        return newRec;
    }

    /// <summary>
    /// With a client set on the main record, the new owner gets one row per address-book row, each
    /// carrying that row's entry. Otherwise one plain clone is added.
    /// </summary>
    protected void AddOwnerRecords(IAppointmentObject appt, SqlTransaction transaction, AppointmentData records, AppointmentData.Record apptRecord, string attID)
    {
        if (!string.IsNullOrEmpty(apptRecord.ClientId))
        {
            // The ToList snapshot is taken before rows are added, because the loop appends to the
            // same list.
            foreach (var abRecord in records.GetAbEntryRecords().ToList())
            {
                AppointmentData.Record newRec = CloneRecordForOwner(appt, transaction, apptRecord, attID, Appointment.OwnerType.User);
                newRec.ClientId = abRecord.ClientId; newRec.ContactNumber = abRecord.ContactNumber;
                ((List<AppointmentData.Record>)records).Add(newRec);
            }
        }
        else
        {
            ((List<AppointmentData.Record>)records).Add(CloneRecordForOwner(appt, transaction, apptRecord, attID, Appointment.OwnerType.User));
        }
    }

    /// <summary>
    /// Drops every User row for the attendee, comparing owner ids without regard to case.
    /// </summary>
    protected void RemoveUserRecords(AppointmentData records, AppointmentData.Record apptRecord, string attID)
    {
        // Do not remove primary appointment owner.
        if (string.Compare(apptRecord.OwnerId, attID, StringComparison.OrdinalIgnoreCase) == 0) throw new MxException(StringTableLoader.GetString(9074));

        records.RemoveAll(record => record.OwnerType == (short)Appointment.OwnerType.User && string.Compare(record.OwnerId, attID, StringComparison.OrdinalIgnoreCase) == 0);
    }

    /// <summary>
    /// The key's Uid becomes the owner id of a single cloned row with Resource ownership.
    /// </summary>
    protected void AddResourceRecord(IAppointmentObject appt, SqlTransaction transaction, AppointmentData records, AppointmentData.Record apptRecord, ResourceKey location)
    {
        ((List<AppointmentData.Record>)records).Add(CloneRecordForOwner(appt, transaction, apptRecord, location.Uid,
            Appointment.OwnerType.Resource)
            );
    }

    /// <summary>
    /// A null key removes every resource row; otherwise only rows for that resource go.
    /// </summary>
    protected void RemoveResourceRecords(AppointmentData records, AppointmentData.Record apptRecord, ResourceKey location)
    {
        if (location == null) records.RemoveAll(record => record.OwnerType == (short)Appointment.OwnerType.Resource);
        else records.RemoveAll(record => record.OwnerType == (short)Appointment.OwnerType.Resource && 
            string.Compare(record.OwnerId, location.Uid, StringComparison.OrdinalIgnoreCase) == 0);
    }

    /// <summary>
    /// Wraps the single location key in a sequence of zero or one item so CompareByHash can compare
    /// it with the stored keys.
    /// </summary>
    public IEnumerable<LocationKey> LocationKeysOf(LocationObject location) =>
        // Not sure if C# common language has a method to turn an Object into an IEnumerable
        // so 'cheat' a little by making it so..
        location.Key.HasValue ? location.Key.AsEnumerable<LocationKey>() : new List<LocationKey>();

    /// <summary>
    /// One table entry marks a division rather than a place. This comparison uses ==, so it is
    /// case-sensitive, unlike the caseless check in ApplyLocationValue.
    /// </summary>
    protected void AddLocationRecord(IAppointmentObject appt, SqlTransaction transaction, AppointmentData records, AppointmentData.Record apptRecord, LocationKey location)
    {
        ((List<AppointmentData.Record>)records).Add(CloneRecordForOwner(appt, transaction, apptRecord, location.Uid,
            location.Uid == StringTableLoader.GetString(192097) ? Appointment.OwnerType.Division : Appointment.OwnerType.Location)
            );
    }

    /// <summary>
    /// Removes every Division and Location row whatever the key, which works because an appointment
    /// holds at most one location.
    /// </summary>
    protected void RemoveLocationRecords(AppointmentData records, AppointmentData.Record apptRecord, LocationKey location)
    {
        records.RemoveAll(record => record.OwnerType == (short)Appointment.OwnerType.Division || record.OwnerType == (short)Appointment.OwnerType.Location);
    }

    /// <summary>
    /// When the appointment already has a client, each attendee gets an extra cloned row carrying
    /// the new entry; with two attendees, adding a second entry adds two rows. Without a client,
    /// the entry is stamped onto the existing User rows in place and no rows are added.
    /// </summary>
    protected void AddAbEntryRecords(IAppointmentObject appt, SqlTransaction transaction, AppointmentData records, AppointmentData.Record apptRecord, AbEntryKey ab)
    {
        if (!string.IsNullOrEmpty(apptRecord.ClientId))
        {
            foreach (var attendee in records.GetAttendees().ToList())
            {
                AppointmentData.Record newRec = CloneRecordForOwner(appt, transaction, apptRecord, attendee, Appointment.OwnerType.User);
                newRec.ClientId = ab.Id; newRec.ContactNumber = ab.Number;
                ((List<AppointmentData.Record>)records).Add(newRec);
            }
        }
        else
        {
            foreach (var attendee in records.Where(r => r.OwnerType == (short)Appointment.OwnerType.User))
            { attendee.ClientId = ab.Id; attendee.ContactNumber = ab.Number; }
        }
    }

    /// <summary>
    /// With more than one entry, rows for the removed entry are dropped and the main row is kept,
    /// taking another entry of the same owner if needed. With one entry or none, client fields are
    /// cleared on every row.
    /// </summary>
    protected void UpdateAbEntryRecord(AppointmentData records, AppointmentData.Record apptRecord, AbEntryKey ab)
    {
        var clientCount = records.GetAbEntryRecords().Count();

        if (clientCount > 1)
        {
            records.RemoveAll(record => record.OwnerType == (short)Appointment.OwnerType.User && ModelHelpers.EqualSysCaseless(record.ClientId, ab.Id) && record.ContactNumber == ab.Number);

            // If the main row survived the removal, nothing more is needed.
            if (records.Exists(r => r.RecordId == apptRecord.RecordId)) return;

            // The main row lost its entry, so a row of the same owner with a different entry is
            // picked. Its entry moves onto the main row, that row is dropped, and the main row is
            // re-added so its RecordId is kept.
            var remaining = records.Where(r => r.OwnerType == apptRecord.OwnerType && ModelHelpers.EqualSysCaseless(r.OwnerId, apptRecord.OwnerId) &&
                !(ModelHelpers.EqualSysCaseless(r.ClientId, ab.Id) && r.ContactNumber == ab.Number)).FirstOrDefault();

            if (remaining == null) throw new NotImplementedException(StringTableLoader.GetString(192025));

            apptRecord.ClientId = remaining.ClientId;
            apptRecord.ContactNumber = remaining.ContactNumber;
            records.Remove(remaining);

            ((List<AppointmentData.Record>)records).Add(apptRecord);
        }
        else
        {
            //  Remove Attendee distribution
            records.ForEach(r => { r.ClientId = null; r.ContactNumber = 0; });
        }
    }
    /// <summary>
    /// Works like AddAbEntryRecords but for leads: with a lead already set, each attendee gets a
    /// clone carrying the new lead; otherwise the lead is stamped onto the User rows.
    /// </summary>
    protected void AddLeadRecords(IAppointmentObject appt, SqlTransaction transaction, AppointmentData records, AppointmentData.Record apptRecord, LeadKey ln)
    {
        if (!string.IsNullOrEmpty(apptRecord.LeadId))
        {
            foreach (var attendee in records.GetAttendees().ToList())
            {
                AppointmentData.Record newRec = CloneRecordForOwner(appt, transaction, apptRecord, attendee, Appointment.OwnerType.User);
                newRec.LeadId = ln.Id; newRec.LeadNumber = ln.Number;
                ((List<AppointmentData.Record>)records).Add(newRec);
            }
        }
        else
        {
            foreach (var attendee in records.Where(r => r.OwnerType == (short)Appointment.OwnerType.User))
            { attendee.LeadId = ln.Id; attendee.LeadNumber = ln.Number; }
        }
    }

    /// <summary>
    /// Works like UpdateAbEntryRecord but for leads, keeping the main row and moving a remaining
    /// lead onto it, or clearing lead fields on every row when at most one lead remains.
    /// </summary>
    protected void UpdateLeadRecord(AppointmentData records, AppointmentData.Record apptRecord, LeadKey ln)
    {
        var leadCount = records.GetLeadRecords().Count();

        if (leadCount > 1)
        {
            records.RemoveAll(record => record.OwnerType == (short)Appointment.OwnerType.User && ModelHelpers.EqualSysCaseless(record.LeadId, ln.Id) && record.LeadNumber == ln.Number);

            if (records.Exists(r => r.RecordId == apptRecord.RecordId)) return;

            var remaining = records.Where(r => r.OwnerType == apptRecord.OwnerType && ModelHelpers.EqualSysCaseless(r.OwnerId, apptRecord.OwnerId) &&
                !(ModelHelpers.EqualSysCaseless(r.LeadId, ln.Id) && r.LeadNumber == ln.Number)).FirstOrDefault();

            if (remaining == null) throw new NotImplementedException(StringTableLoader.GetString(192025));

            apptRecord.LeadId = remaining.LeadId;
            apptRecord.LeadNumber = remaining.LeadNumber;
            records.Remove(remaining);

            ((List<AppointmentData.Record>)records).Add(apptRecord);
        }
        else
        {
            //  Remove Attendee distribution
            records.ForEach(r => { r.LeadId = null; r.LeadNumber = 0; });
        }
    }

    /// <summary>
    /// Called once for each attendee added in SaveAppointmentFields, after that attendee's rows are
    /// cloned; it leaves the rows unchanged.
    /// </summary>
    protected void ReleaseAttendeeRecord(AppointmentData records, AppointmentData.Record row, string ownerID)
    {
        // Stub function in the event some values need special initialization..
    }

    /// <summary>
    /// Gets a new appointment id and runs three table-held SQL statements, each given the old id
    /// and number and the new id with number 0. When any row is affected, the key switches to the
    /// new id and number 0 and keeps its Uid. It returns true in every case.
    /// </summary>
    protected bool UpdateAppointmentKey(SqlTransaction transaction, ref AppointmentKey key, AppointmentSqlMapper data)
    {
        using (var command = new SqlCommand("", Connection, transaction))
        {
            StringBuilder sql = new StringBuilder();

            var idS = data.FindOrAddField(StringTableLoader.GetString(72724));
            var num = data.FindOrAddField(StringTableLoader.GetString(72731));
            // The new id is drawn before the statements run, so one is used up even when no row
            // changes.
            var newId = GetNewAppointmentId(transaction);

            var apptId = SqlClauseBuilder.AddParameterForField(command, idS, key.Id, StringTableLoader.GetString(192062));
            var number = SqlClauseBuilder.AddParameterForField(command, num, key.Number, StringTableLoader.GetString(192057));

            var mId = SqlClauseBuilder.AddParameterForField(command, idS, newId, StringTableLoader.GetString(191940));
            var mNumber = SqlClauseBuilder.AddParameterForField(command, num, 0, StringTableLoader.GetString(191943));

            sql.AppendFormat(StringTableLoader.GetString(191938), apptId, number, mId, mNumber);

            sql.AppendFormat(StringTableLoader.GetString(191829), apptId, number, mId, mNumber);

            sql.AppendFormat(StringTableLoader.GetString(191692), apptId, number, mId, mNumber);

            command.CommandText = sql.ToString();

            if (command.ExecuteNonQuery() > 0) key.Assign(newId, 0, key.Uid);
        }

        return true;
    }

    /// <summary>
    /// Runs one table-held SQL statement with the key's id and number, the current time from this
    /// writer's schema and the current user id; it returns true in every case.
    /// </summary>
    protected bool InsertAppointmentRow(SqlTransaction transaction, AppointmentKey key, AppointmentSqlMapper data)
    {
        using (var command = new SqlCommand("", Connection, transaction))
        {
            StringBuilder sql = new StringBuilder();

            var idS = data.FindOrAddField(StringTableLoader.GetString(72724));
            var num = data.FindOrAddField(StringTableLoader.GetString(72731));
            var lsdt = data.FindOrAddField(StringTableLoader.GetString(33634));
            var uf = data.FindOrAddField(StringTableLoader.GetString(70255));

            var apptId = SqlClauseBuilder.AddParameterForField(command, idS, key.Id, StringTableLoader.GetString(192062));
            var number = SqlClauseBuilder.AddParameterForField(command, num, key.Number, StringTableLoader.GetString(192057));
            var eleDat = SqlClauseBuilder.AddParameterForField(command, lsdt, ((DateTimeSchema)Schema[StringTableLoader.GetString(17609)]).DateTimeContext.Now, StringTableLoader.GetString(191940));
            var usr = SqlClauseBuilder.AddParameterForField(command, uf, Context.CurrentUserId, StringTableLoader.GetString(191943));

            sql.AppendFormat(StringTableLoader.GetString(191677), apptId, number, eleDat, usr);

            command.CommandText = sql.ToString();
            command.ExecuteNonQuery();
        }

        return true;
    }

    /// <summary>
    /// Only an all-day field that has a date but no time is changed. One action code moves it to
    /// 23:59:59.997 and any other action to midnight, both as UTC, so a day D becomes D
    /// 23:59:59.997 or D 00:00.
    /// </summary>
    protected DateTimeField NormalizeDateField(string action, bool allDay, DateTimeField field)
    {
        if (!allDay || !field.HasDate || field.HasTime) return field;

        // Bottom Of Day Special Property Handler
        int h = 0; int m = 0; int s = 0; int ms = 0;
        if (string.Compare(action, StringTableLoader.GetString(49830), StringComparison.OrdinalIgnoreCase) == 0)
        {
            h = 23; m = 59; s = 59; ms = 997;
        }

        // Apply time values from above..
        field.SetDateTime(new DateTime(field.Value.Year, field.Value.Month, field.Value.Day, h, m, s, ms, DateTimeKind.Utc));

        return field;
    }

    /// <summary>
    /// Returns start minus end, which is positive when the start is later, or zero when hasAppt is
    /// false.
    /// </summary>
    protected TimeSpan DateFieldDifference(bool hasAppt, DateTimeField startDate, DateTimeField endDate)
    {
        if (hasAppt) return (TimeSpan)(startDate.Value - endDate.Value);
        return new TimeSpan();
    }

    /// <summary>
    /// Returns the daylight saving adjustment between two appointment dates in the context's time zone.
    /// </summary>
    /// <param name="context">Date and time context of the appointment.</param>
    /// <param name="after">New appointment date.</param>
    /// <param name="earlier">Prior appointment date.</param>
    /// <returns></returns>
    protected TimeSpan DaylightAdjustment(IDateTimeContext context, DateTime after, DateTime earlier)
    {
        // Sums the DaylightDelta of every adjustment rule whose date range holds after, adding
        // when earlier is in DST and after is not, and subtracting in the reverse case. Example:
        // an earlier time in DST, an after time outside it and a one-hour rule give +1:00. When
        // both times are in the same state, the result is zero.
        var offset = new TimeSpan();

        // Timezone doesn't support DST, then we have no offset (most time zones have values between -12:00:00 to +14:00:00)
        if (!context.TimeZoneInfo.SupportsDaylightSavingTime) return offset;

        // Prior appointment date time in DST, new one not
        if (context.TimeZoneInfo.IsDaylightSavingTime(earlier))
        {
            if (!context.TimeZoneInfo.IsDaylightSavingTime(after))
                foreach (var a in context.TimeZoneInfo.GetAdjustmentRules())
                    if (a.DateStart <= after && a.DateEnd >= after)
                        offset += a.DaylightDelta;
        }

        // New appointment date time in DST, prior one not
        else if (context.TimeZoneInfo.IsDaylightSavingTime(after))
        {
            foreach (var a in context.TimeZoneInfo.GetAdjustmentRules())
                if (a.DateStart <= after && a.DateEnd >= after)
                    offset -= a.DaylightDelta;
        }

        return offset;
    }

    /// <summary>
    /// Returns the UTC date time for the given day and time in the context's time zone.
    /// </summary>
    /// <param name="context"></param>
    /// <param name="allDay"></param>
    /// <param name="offset"></param>
    /// <param name="startDate"></param>
    /// <param name="day"></param>
    /// <param name="date"></param>
    /// <returns></returns>
    protected DateTime ConvertToUtcTime(IDateTimeContext context, bool allDay, TimeSpan offset, string startDate, DateTime day, DateTime date)
    {
        // Example with offset 0 and a zone offset of +2h: day D 23:30 and date 23:30 give local
        // day D+1 and local time 01:30. Rebuilt as D+1 01:30 and moved back 2h, this gives D 23:30
        // UTC, so the date and time are joined on the local calendar day. The result keeps whole
        // seconds only.
        if (allDay)
        {
            // Combine the day with the time of the date..
            day = new DateTime(day.Year, day.Month, day.Day, date.Hour, date.Minute, date.Second, date.Millisecond, DateTimeKind.Utc);

            // Convert proper day to appointment location appointment time
            day = day.Add(offset);
        }

        // Adjust Time of final date to match Organizer
        date = date.Add(offset);

        // The zone offset is taken at day, not at date, so a time whose own offset differs from
        // the day's is shifted by the day's offset.
        var utcOffset = context.TimeZoneInfo.GetUtcOffset(day);
        var localTime = date + utcOffset;
        var localDay = day + utcOffset;

        // Combine the shifted day and time..
        day = new DateTime(localDay.Year, localDay.Month, localDay.Day, localTime.Hour, localTime.Minute, localTime.Second, DateTimeKind.Utc);

        day -= utcOffset;

        return day;
    }
}
