/*
 * Defines the schema for notification message records, named "NotificationMessages", with a 64-bit
 * key and references to setup and target records. Objects are created and validated only as
 * NotificationMessageObject, and an object's display value comes from its Name property. Name,
 * Description, TargetId, Target and UserKey are marked not assignable. The LastUpdate timestamp is
 * read through a date-time context flagged as UTC in the database.
 */
using System;
using System.Linq;
using System.Reflection;

namespace Valraria.Model
{
    public class NotificationMessageSchema : MxObjectSchema
    {
        public static readonly VersionInfo Version_Current = new VersionInfo(0, 2);
        public override string ValrariaType => "NotificationMessages";

        public NotificationMessageSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Version = Version_Current;
            Entry = true;
        }

        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(NotificationMessageObject)))
                return new NotificationMessageObject(this) as T;
            return default(T);
        }

        /// <summary>
        /// Gives null for a null message, the Name string when that property holds a value, and an
        /// empty string otherwise. The casts require the object to implement IHasPropertyValue and
        /// IMultiValue.
        /// </summary>
        public string GetDisplayValue(INotificationMessageObject o)
        {
            if (o == null)
                return null;

            if (((IHasPropertyValue)o).HasPropertyValue("Name"))
                return ((IMultiValue)o).Property<IStringValue>("Name").Value;

            return "";
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // Unlike the Int32 keys of the document and setup schemas, Id uses MxInt64KeySchema,
            // and its factory turns each field code into a NotificationMessageKey.
            Add(new FieldCode(Code, "Id"), c => new MxInt64KeySchema("NotificationMessageKey", AContext, c, (c_) => new NotificationMessageKey(c_)) { Sortable = true }, propertyName);
            Add(new FieldCode(Code, "Uid"), c => new UidSchema(AContext, c) { Sortable = true }, propertyName);
            Add(new FieldCode(Code, "Assigned"), c => new MxEntityKeySchema("Assigned", AContext, c, (c_) => new MxEntityKey(c_)) { Queryable = new string[] { } }, propertyName);
            Add(new FieldCode(Code, "SetupId"), c => new MxInt32KeySchema("NotificationSetupKey", AContext, c, (c_) => new NotificationSetupKey(c_)), propertyName);
            Add(new FieldCode(Code, "Name"), c => new StringSchema(AContext, c) { Assignable = false, Queryable = new string[] { }, Sortable = true }, propertyName);
            Add(new FieldCode(Code, "Description"), c => new StringSchema(AContext, c) { Assignable = false, Queryable = new string[] { } }, propertyName);
            Add(new FieldCode(Code, "TargetId"), c => new MxInt32KeySchema("NotificationTargetKey", AContext, c, (c_) => new NotificationTargetKey(c_)) { Assignable = false, Queryable = new string[] { } }, propertyName);
            Add(new FieldCode(Code, "Target"), c => new NotificationTargetSchema(AContext, c) { Assignable = false, Queryable = new string[] { } }, propertyName);
            Add(new FieldCode(Code, "LastUpdateUid"), c => new UidSchema(AContext, c) { Sortable = true }, propertyName);
            // Wraps the access context's date-time context with IsDatabaseUtc set. The LastUpdate
            // lambda below captures this wrapper rather than AContext.DateTimeContext, so the
            // variable must be declared before that Add.
            var ctx = new DelegatingDateTimeContext(AContext.DateTimeContext) { IsDatabaseUtc = true };
            Add(new FieldCode(Code, "LastUpdate"), c => new DateTimeSchema(ctx, AContext, c) { Sortable = true }, propertyName);
            Add(new FieldCode(Code, "UserKey"), c => new StringSchema(AContext, c) { Queryable = new string[] { }, Assignable = false }, propertyName);
        }

        /// <summary>
        /// Null values, and objects outside the NotificationMessageObject hierarchy, return false
        /// before DoValidate runs and leave msg untouched.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
                return false;

            // Validate the Object type
            if (!typeof(NotificationMessageObject).IsAssignableFrom(v.GetType()))
                return false;

            return DoValidate(v as MxMultiValue, ref msg);
        }
    }
}
