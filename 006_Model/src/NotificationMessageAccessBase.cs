/*
 * Maps database records to notification message objects, and object values back to row value
 * arrays, using the schema taken from the access context. The Fields bindings drive both
 * directions, and a subclass must fill them before ReadFields or WriteValues runs. Scope decides
 * whether ReadObject fills every bound field or only the key. WriteAuditValues stamps the current
 * user id and the schema clock's time into columns that it finds or adds on a clause builder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Valraria.Model;

    internal class NotificationMessageAccessBase : AccessBase
    {
        protected NotificationMessageSchema Schema;

        /// <summary>
        /// When this is null, ReadObject reads only the key column and skips Fields.
        /// </summary>
        protected IScope Scope;

        /// <summary>
        /// Column bindings that ReadFields and WriteValues iterate; the constructor leaves this
        /// unset, so it must be assigned first, as the searcher does in Read.
        /// </summary>
        protected List<SecureRecordBase.ColumnBinding> Fields;

        public NotificationMessageAccessBase(
            IAccessContext context)
            : base(context)
        {
            Schema = ModelHelpers.GetSchema<NotificationMessageSchema>(context);
        }

        /// <summary>
        /// create a notification message filled from
        /// the given record
        /// </summary>
        /// <returns></returns>
        public NotificationMessageObject ReadObject(IDataRecord record)
        {
            var notificationMessage = Schema.CreateObject<NotificationMessageObject>();
            if (Scope != null)
                ReadFields(i => record[i], Scope, notificationMessage);
            else
                ReadKey(i => record[i], notificationMessage.Key);
            return notificationMessage;
        }

        public bool ReadKey(Func<int, object> getter, NotificationMessageKey key)
        {
            // The key always comes from ordinal 0, converted to Int64; the return value tells the
            // caller whether a usable key was assigned.
            var id = SecureRecordBase.DataColumn.ToInt64Value(getter(0), null);
            key.Assign(id);
            return key.HasValue;
        }

        public void ReadFields(Func<int, object> getter, IScope scope, NotificationMessageObject obj)
        {
            foreach (var field in Fields)
                field.ReadInto(getter, obj[field.ID]);
        }

        public void WriteValues(INotificationMessageObject obj, IScope scope, object[] values)
        {
            foreach (var field in Fields)
                field.WriteFrom((c, v) => values[c] = v, ((IMultiValue)obj).Property<IValue>(field.ID));
        }

        protected void WriteAuditValues(INotificationMessageObject obj, SqlClauseBuilder access, object[] values)
        {
            // The timestamp comes from the DateTimeContext of a date-time field in the object's
            // own schema, so it follows that context's clock and not the machine clock directly.
            var now = ((DateTimeSchema)obj.Schema[StringTableLoader.GetString(17713)]).DateTimeContext.Now;
            // Both audit columns are found or added on access, and each value lands at that
            // column's index in values.
            SecureRecordBase.DataColumn.SetStringColumn(Context.CurrentUserId, access.FindOrAddField(StringTableLoader.GetString(33485)), (c, v) => values[c] = v);
            SecureRecordBase.DataColumn.SetDateTimeColumn(now, access.FindOrAddField(StringTableLoader.GetString(33707)), (c, v) => values[c] = v);
        }
    }
