/*
 * Defines the schema for notification setup records, named "NotificationSetup". Its Trigger and
 * Status columns hold integers that are shown through the nested TriggerSchema and StatusSchema.
 * Both nested types derive from RefIntegerSchema and only translate a stored number into a display
 * name. The outer schema registers its columns in AddProperty, creates and validates objects only
 * as NotificationSetupObject, and displays a setup by its Name.
 */
using System;
using System.Linq;

namespace Valraria.Model
{
    public class NotificationSetupSchema : MxObjectSchema
    {
        public class TriggerSchema : RefIntegerSchema
        {
            public TriggerSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
            {
            }

            /// <summary>
            /// Maps 1 to "Insert" and 2 to "CheckUncheck"; any other number, 0 included, gives
            /// null, so a stored 3 has no display name.
            /// </summary>
            public override string GetDisplayValue(int value)
            {
                switch (value)
                {
                    case 1:
                        return "Insert";
                    case 2:
                        return "CheckUncheck";
                    default:
                        return null;
                }
            }
        }

        public class StatusSchema : RefIntegerSchema
        {
            public StatusSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
            {
            }

            /// <summary>
            /// Maps 0 to "Active", 1 to "NoAccess" and 2 to "Deleted"; anything else, such as -1 or
            /// 3, returns null.
            /// </summary>
            public override string GetDisplayValue(int value)
            {
                switch (value)
                {
                    case 0:
                        return "Active";
                    case 1:
                        return "NoAccess";
                    case 2:
                        return "Deleted";
                    default:
                        return null;
                }
            }
        }

        public static readonly VersionInfo Version_Current = new VersionInfo(0, 2);
        public override string ValrariaType => "NotificationSetup";

        public NotificationSetupSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Version = Version_Current;
            Entry = true;
        }

        /// <summary>
        /// Returns a new NotificationSetupObject when T is that type or any of its bases or
        /// interfaces; for every other T it returns default(T), which is null here.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(NotificationSetupObject)))
                return new NotificationSetupObject(this) as T;
            return default(T);
        }

        /// <summary>
        /// Yields null for a null setup, its Name when that property holds a value, and an empty
        /// string otherwise, so a missing setup and an unnamed one stay distinguishable.
        /// </summary>
        public string GetDisplayValue(INotificationSetupObject o)
        {
            if (o == null)
                return null;

            if (((IHasPropertyValue)o).HasPropertyValue("Name"))
                return ((IMultiValue)o).Property<IStringValue>("Name").Value;

            return "";
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            Add(new FieldCode(Code, "Id"), c => new MxInt32KeySchema("NotificationSetupKey", AContext, c, (c_) => new NotificationSetupKey(c_)), propertyName);
            // ClientDbNo is a plain internal integer here, whereas the document schema maps the
            // same column name to DocumenTypeSchema.
            Add(new FieldCode(Code, "ClientDbNo"), c => new IntegerSchema(AContext, c) { Internal = true }, propertyName);
            Add(new FieldCode(Code, "EntityType"), c => new EntityTypeSchema(AContext, c), propertyName);
            // Trigger and Status use the nested schemas above so their stored numbers display as
            // names.
            Add(new FieldCode(Code, "Trigger"), c => new TriggerSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, "Status"), c => new StatusSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, "Name"), c => new StringSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, "Description"), c => new StringSchema(AContext, c) { Queryable = new string[] { } }, propertyName);
            Add(new FieldCode(Code, "NotifyType"), c => new UidEnumSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, "Concurrence"), c => new BooleanSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, "StatusLevel"), c => new SecAccess2LvlSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, "WhereClause"), c => new ClauseSchema(AContext, c) { Queryable = new string[] { } }, propertyName);
            Add(new FieldCode(Code, "NotificationTarget"), c => new NotificationTargetEnumSchema(AContext, c, null) { Queryable = new string[] { } }, propertyName);
            Add(new FieldCode(Code, "LastUpdateUid"), c => new UidSchema(AContext, c), propertyName);
            // A single UTC-flagged wrapper context is created and shared by both LastUpdate and
            // CreateDate. It must be declared before the Add calls whose lambdas capture it.
            var ctx = new DelegatingDateTimeContext(AContext.DateTimeContext) { IsDatabaseUtc = true };
            Add(new FieldCode(Code, "LastUpdate"), c => new DateTimeSchema(ctx, AContext, c) { Sortable = true }, propertyName);
            Add(new FieldCode(Code, "CreateUid"), c => new UidSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, "CreateDate"), c => new DateTimeSchema(ctx, AContext, c) { Sortable = true }, propertyName);
            Add(new FieldCode(Code, "UserKeys"), c => new StringSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, "UserKey"), c => new StringSchema(AContext, c) { Queryable = new string[] { }, Assignable = false }, propertyName);
        }

        /// <summary>
        /// As in the other schemas, null values and objects outside the NotificationSetupObject
        /// hierarchy return false before DoValidate runs, without setting a message.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if (v == null)
                return false;

            // Validate the Object type
            if (!typeof(NotificationSetupObject).IsAssignableFrom(v.GetType()))
                return false;

            return DoValidate(v as MxMultiValue, ref msg);
        }
    }
}
