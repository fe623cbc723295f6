/*
 * Describes the interaction entity type. The constructor fixes the version and entry flag, and
 * CreateObject builds InteractionObject instances. AddProperty registers a fixed set of fields,
 * each through a factory lambda that receives the field code and returns that field's schema.
 * Unlike the campaign schema, it reads no user-defined field definitions, so the only fields added
 * are those listed in AddProperty. Validate and GetDisplayValue apply the same null and type
 * checks as the campaign schema.
 */
using System;

namespace Valraria.Model
{
    public class InteractionSchema : MxObjectSchema
    {
        public static readonly VersionInfo CurrentVersion = new VersionInfo(0, 1);

        public override string ValrariaType { get { return "ABEN"; } }

        public InteractionSchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            Version = CurrentVersion;
            Entry = true;
        }

        /// <summary>
        /// Returns an InteractionObject when T can hold one, and null for any other T.
        /// </summary>
        public override T CreateObject<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(InteractionObject)))
                return new InteractionObject(this) as T;

            return null;
        }

        /// <summary>
        /// Returns null for a null object, an empty string when Name has no value, and otherwise
        /// the Name text.
        /// </summary>
        public string GetDisplayValue(IInteractionObject o)
        {
            if (o != null)
            {
                if (o.HasPropertyValue(FieldCodes.Name))
                    return o.Property<IStringValue>(FieldCodes.Name).Value;
                else
                    return "";
            }
            return null;
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // Key field whose factory wraps each raw key in an InteractionKey; it is sortable and
            // lists Name as its Queryable field.
            var uId = Add(new FieldCode(Code, FieldCodes.UId), (c) => {
                return new KeySchema(FieldCodes.TypeEntityKey, AContext, c, (k) => { return new InteractionKey(k); }) { Sortable = true, Queryable = new string[] { FieldCodes.Name } }; }, propertyName);
            // Entity type cannot be assigned here and lists Name and Entity__Type as its Queryable
            // fields.
            var entityType = Add(new FieldCode(Code, FieldCodes.Entity__Type), c => { return new EntityTypeSchema(AContext, c) { Name = FieldCodes.EntityType, Assignable = false, Queryable = new string[] { FieldCodes.Name, FieldCodes.Entity__Type } }; }, propertyName);
            var INTERACTIONType = Add(new FieldCode(Code, FieldCodes.TooltipInteractionType), c => { return new StringSchema(AContext, c) { Name = FieldCodes.TooltipInteractionType, Nullable = false }; }, propertyName);

            // The interaction and follow-up dates use the same AllowDate and AllowTime settings;
            // only the interaction date is sortable.
            Add(new FieldCode(Code, FieldCodes.InteractionDate), c => { return new DateTimeSchema(AContext.DateTimeContext, AContext, c) { Name = FieldCodes.InteractionDate, AllowDate = 0x1, AllowTime = 0, Sortable = true, Nullable = false }; }, propertyName);
            Add(new FieldCode(Code, FieldCodes.FollowUpDate), c => { return new DateTimeSchema(AContext.DateTimeContext, AContext, c) { Name = FieldCodes.FollowUpDate, AllowDate = 0x1, AllowTime = 0, Nullable = false }; }, propertyName);
            Add(new FieldCode(Code, FieldCodes.ValidUserID), c => { return new UidSchema(AContext, c) { Name = FieldCodes.ValidUserID, HasOption = true, Sortable = true, Nullable = false }; }, propertyName);
            // This field code carries the extra SecStatus entry, and its SecStatusSchema cannot be
            // assigned.
            Add(new FieldCode(Code, FieldCodes.InteractionStatus, new string[] { FieldCodes.SecStatus }), c => { return new SecStatusSchema(AContext, c) { Name = FieldCodes.InteractionStatus, Assignable = false }; }, propertyName);
            Add(new FieldCode(Code, FieldCodes.IsPersonal), c => { return new BooleanSchema(AContext, c) { Name = FieldCodes.IsPersonal, Assignable = false, Nullable = true }; }, propertyName);
            Add(new FieldCode(Code, FieldCodes.Notes), c =>
            {
                return new StringSchema(AContext, c) { Name = FieldCodes.Notes, Nullable = true };
            }, propertyName);
            // Multi-entry field: an enum schema whose Item is a key schema on a child code of c
            // (StdCode.Int32) that produces AbEntryKey values. HasOption is off and Nullable is
            // on.
            Add(new FieldCode(Code, FieldCodes.EntryMultiple), c => {
                var f = new MxEntityKeyEnum2Schema(AContext, c);
                f.Item = new KeySchema(AContext, new FieldCode(c, FieldCodes.StdCode.Int32), 
                       k => new AbEntryKey(k));
                f.Nullable = true;
                f.Queryable = new string[] { FieldCodes.Name, FieldCodes.Entity__Type };
                f.HasOption = false;
                return f;
            }, propertyName);
            // Unnamed string field that cannot be assigned and has an empty Queryable list.
            Add(new FieldCode(Code, FieldCodes.Entry), c => { return new StringSchema(AContext, c) { Queryable = new string[0], Assignable = false }; }, propertyName);
            // Elapsed time uses seconds precision, has no Format and names
            // FieldCodes.ElapsedTimeMethod as its Method. It is sortable but not assignable, and
            // its Queryable list covers the entity name, type, user type, file and id paths.
            Add(new FieldCode(Code, FieldCodes.ElapsedTime), c => { return new DurationSchema(AContext, c, DurationPrecission.Seconds) { Name = FieldCodes.ElapsedTime, Format = null, Queryable = new string[] { FieldCodes.Name, FieldCodes.Entity__Type, FieldCodes.EntityType, FieldCodes.Entity__UserType, FieldCodes.UserType, FieldCodes.Entity__File, FieldCodes.File, FieldCodes.Entity__UId }, Method = FieldCodes.ElapsedTimeMethod, Sortable = true, Assignable = false, Nullable = true }; }, propertyName);
            Add(new FieldCode(Code, FieldCodes.Metadata), c => { return new MetadataSchema(AContext, c) { Name = FieldCodes.Metadata, ResourceId = null, Nullable = false, Assignable = false, Internal = true }; }, propertyName);
        }
        /// <summary>
        /// Returns false for null or for any value whose runtime type is not InteractionObject or a
        /// subclass; otherwise DoValidate decides the result.
        /// </summary>
        public override bool Validate(IValue v, ref string msg)
        {
            if ((v as IValue) != null)
            {
                if (typeof(InteractionObject).IsAssignableFrom(v.GetType()))
                    return DoValidate(v as MxMultiValue, ref msg);
            }

            return false;
        }
    }
}
