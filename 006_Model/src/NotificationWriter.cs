/*
 * Stores the notification target rows of one notification id through a single SqlCommand wrapped
 * by SqlServerDialect. Insert and update each build one parameterised statement, then WriteValues
 * sets the three parameters and executes it once per object. Reads select all rows of the id.
 * Deletes write the item ids straight into the statement text. SynchronizeNotifications reads the
 * stored rows, deletes those whose key id is absent from the given objects, updates the matches
 * and inserts the rest. Every method reuses the same command and overwrites its text, so
 * synchronisation calls ResetCommandParameters before each update or insert.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

using Valraria.Model;

using SqlCommand = System.Data.SqlClient.SqlCommand;

internal class NotificationWriter : AccessBase
{
    protected NotificationTargetSchema TargetSchema;
    protected SqlServerDialect CommandBuilder;

    internal NotificationWriter(
        IAccessContext context, NotificationTargetSchema schema, SqlCommand command) : base(context)
    {
        this.TargetSchema = schema;
        // The command passed in is shared by all methods here. Each statement built later replaces
        // its CommandText.
        this.CommandBuilder = new SqlServerDialect(context, command, StringTableLoader.GetString(133026));
    }

    internal void InsertNotification(int id, INotificationTargetObject obj) => InsertNotifications(id, obj.AsEnumerable());

    /// <summary>
    /// Parameters are declared once and their values are set per object, so one statement text runs
    /// N times for N objects. An empty sequence still sets the text but executes nothing.
    /// </summary>
    internal void InsertNotifications(int id, IEnumerable<INotificationTargetObject> objects)
    {
        StringBuilder commandText = new StringBuilder(1024);
        var notif_id = CommandBuilder.FindOrAddField(StringTableLoader.GetString(133037));
        var item_id = CommandBuilder.FindOrAddField(StringTableLoader.GetString(133053));
        var other_properties = CommandBuilder.FindOrAddField(StringTableLoader.GetString(109819));

        string p1 = CommandBuilder.AddNamedParameter(StringTableLoader.GetString(133114), notif_id);
        string p2 = CommandBuilder.AddNamedParameter(StringTableLoader.GetString(132998), item_id);
        string p3 = CommandBuilder.AddNamedParameter(StringTableLoader.GetString(132994), other_properties);

        // Pairs each column with its parameter name in the same order the parameters were added.
        CommandBuilder.AppendColumnPairs(commandText,
            new Tuple<SecureRecordBase.DataColumn, string>[]
            {
                Tuple.Create(notif_id, p1),
                Tuple.Create(item_id, p2),
                Tuple.Create(other_properties, p3),
            });

        CommandBuilder.Command.CommandText = commandText.ToString();

        foreach (var o in objects)
            WriteValues(id, o, notif_id, item_id, other_properties);
    }

    /// <summary>
    /// This is an iterator, so not even the command text is built until the caller enumerates. The
    /// reader stays open until enumeration finishes or the enumerator is disposed.
    /// </summary>
    public IEnumerable<T> ReadRecords<T>(int id, System.Func<IDataRecord, T> select)
    {
        StringBuilder commandText = new StringBuilder(1024);
        var notif_id = CommandBuilder.FindOrAddField(StringTableLoader.GetString(133037));

        CommandBuilder.OnBeforeBuild(true);
        CommandBuilder.AppendSelect(commandText);
        CommandBuilder.AppendTableHeader(commandText);
        CommandBuilder.AppendBlock2(commandText,
            string.Format(StringTableLoader.GetString(93424),
                notif_id.Name,
                CommandBuilder.AddFieldParameter(notif_id, SecureRecordBase.DataColumn.BoxIntForColumn(id, notif_id), null))
        );

        CommandBuilder.Command.CommandText = commandText.ToString();

        using (var reader = CommandBuilder.Command.ExecuteReader())
            if (reader.HasRows)
                while (reader.Read())
                    yield return select(reader);
    }

    internal void UpdateNotification(int id, INotificationTargetObject obj) => UpdateNotifications(id, obj.AsEnumerable());

    internal void UpdateNotifications(int id, IEnumerable<INotificationTargetObject> objects)
    {
        StringBuilder commandText = new StringBuilder(1024);
        var notif_id = CommandBuilder.FindOrAddField(StringTableLoader.GetString(133037));
        var item_id = CommandBuilder.FindOrAddField(StringTableLoader.GetString(133053));
        var other_properties = CommandBuilder.FindOrAddField(StringTableLoader.GetString(109819));

        string p1 = CommandBuilder.AddNamedParameter(StringTableLoader.GetString(133114), notif_id);
        string p2 = CommandBuilder.AddNamedParameter(StringTableLoader.GetString(132998), item_id);
        string p3 = CommandBuilder.AddNamedParameter(StringTableLoader.GetString(132994), other_properties);

        // Only the other-properties column is assigned. The two id columns and their parameters p1
        // and p2 go into the condition formatted below to pick the row.
        CommandBuilder.AppendAssignments(commandText,
            new Tuple<SecureRecordBase.DataColumn, string>[]
            {
                Tuple.Create(other_properties, p3),
            });
        CommandBuilder.AppendTableHeader(commandText);
        CommandBuilder.AppendBlock2(commandText,
            string.Format(StringTableLoader.GetString(46902), notif_id.Name, p1, item_id.Name, p2));

        CommandBuilder.Command.CommandText = commandText.ToString();

        foreach (var o in objects)
            WriteValues(id, o, notif_id, item_id, other_properties);
    }

    /// <summary>
    /// Sets the three parameter values shared by the insert and update texts, then executes once.
    /// The result of ExecuteScalar is discarded. The XML field is stored as a string, or as null
    /// through BoxStringOrNull.
    /// </summary>
    private void WriteValues(int id, INotificationTargetObject o,
        SecureRecordBase.DataColumn notif_id, SecureRecordBase.DataColumn item_id, SecureRecordBase.DataColumn other_properties)
    {
        CommandBuilder.SetParameterValue(StringTableLoader.GetString(133114),
            SecureRecordBase.DataColumn.BoxIntForColumn(id, notif_id));
        CommandBuilder.SetParameterValue(StringTableLoader.GetString(132998),
            SecureRecordBase.DataColumn.BoxIntForColumn(o.Key.Id, item_id));
        CommandBuilder.SetParameterValue(StringTableLoader.GetString(132994),
            SecureRecordBase.DataColumn.BoxStringOrNull(
                XmlSchema.XmlToString(o.Property<XmlField>(StringTableLoader.GetString(109819)).Value),
                other_properties));

        CommandBuilder.Command.ExecuteScalar();
    }

    public void SynchronizeNotifications(int id, IEnumerable<INotificationTargetObject> objects)
    {
        // Registers the three columns before ReadRecords builds its select, so that item_id and
        // column position 2 in Create line up with it.
        CommandBuilder.FindOrAddField(StringTableLoader.GetString(133037));
        var item_id = CommandBuilder.FindOrAddField(StringTableLoader.GetString(133053));
        CommandBuilder.FindOrAddField(StringTableLoader.GetString(109819));

        INotificationTargetObject Create(IDataRecord record)
        {
            INotificationTargetObject obj = TargetSchema.CreateObject<INotificationTargetObject>();

            obj.Key.Assign(SecureRecordBase.DataColumn.ReadInt32(c => record[c], item_id, null));

            // Other settings
            string other = SecureRecordBase.DataColumn.ToStringOrDefault(record[2], null);
            obj.Property<XmlField>(StringTableLoader.GetString(109819)).Value =
                XmlSchema.StringToXml(other);

            return obj;
        }

        // Copied into a list before any delete, because ReadRecords is lazy and its reader uses
        // the same command that DeleteNotifications rewrites. The list is also scanned again for
        // every object below.
        var targets = new List<INotificationTargetObject>(
            ReadRecords(id, Create));
        // Stored rows are matched to the given objects by key id, the same as the matching below.
        DeleteNotifications(id, targets.Where(result => !objects.Any(o => o.Key.Id == result.Key.Id)));

        foreach (var obj in objects)
        {
            // Matches by key id. For example, with stored ids {1,2,3} and given ids {2,4}, rows 1
            // and 3 were deleted above, 2 is updated and 4 is inserted.
            var item = targets.FirstOrDefault(n => n.Key.Id == obj.Key.Id);

            if (item != null)
            {
                if (!ReferenceEquals(item, obj))
                {
                    CommandBuilder.ResetCommandParameters();

                    UpdateNotification(id, obj);
                }
            }
            else
            {
                CommandBuilder.ResetCommandParameters();

                InsertNotification(id, obj);
            }
        }
    }

    internal void DeleteNotification(int id, INotificationTargetObject obj) => DeleteNotifications(id, obj.AsEnumerable());

    /// <summary>
    /// Item ids are boxed and appended straight into the statement rather than added as parameters.
    /// </summary>
    internal void DeleteNotifications(int id, IEnumerable<INotificationTargetObject> objects)
    {
        StringBuilder commandText = new StringBuilder(1024);
        var notif_id = CommandBuilder.FindOrAddField(StringTableLoader.GetString(133037));
        var item_id = CommandBuilder.FindOrAddField(StringTableLoader.GetString(133053));

        CommandBuilder.AppendAlias(commandText);
        CommandBuilder.AppendTableHeader(commandText);
        CommandBuilder.AppendSeparator(commandText);

        commandText.Append(StringTableLoader.GetString(17877)).AppendLine();
        commandText.AppendFormat(StringTableLoader.GetString(87471),
            notif_id.Name,
            SecureRecordBase.DataColumn.BoxIntForColumn(id, notif_id));
        commandText.AppendLine();
        commandText.Append(StringTableLoader.GetString(133029)).AppendLine();
        commandText.AppendFormat(StringTableLoader.GetString(132942), item_id.Name);

        bool first = true;
        // Two objects with key ids 5 and 7 append 5, the separator string, then 7.
        foreach (var o in objects)
        {
            if (!first)
                commandText.Append(StringTableLoader.GetString(30457));
            first = false;

            commandText.Append(SecureRecordBase.DataColumn.BoxIntForColumn(o.Key.Id, item_id));
        }

        commandText.Append(StringTableLoader.GetString(17879)).AppendLine();
        commandText.Append(StringTableLoader.GetString(17879)).AppendLine();

        // If first is still true, no ids were appended. The method returns without executing and
        // leaves the command's previous text in place.
        if (first)
            return;

        CommandBuilder.Command.CommandText = commandText.ToString();
        CommandBuilder.Command.ExecuteNonQuery();
    }
}
