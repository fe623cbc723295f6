/*
 * Schema for recent entries. It creates RecentEntryObject instances, registers each of their
 * fields with a factory for its field schema, and validates values of that type. The nested
 * RecentEntryTypeSchema maps the integer recent-entry type to caption keywords and back. The
 * static helpers translate between entity type values and key codes.
 */
using Valraria.Data;
using System;
namespace Valraria.Model
{
    /// <summary>
    /// Recent Entry Objects Schema Information
    /// </summary>
    public class RecentEntrySchema : MxObjectSchema
    {
        /// <summary>
        /// Integer field schema for the recent-entry type, with values 1 to 3 from the Type enum.
        /// </summary>
        internal class RecentEntryTypeSchema : RefIntegerSchema
        {
            public enum Type
            {
                RecentEntriesList = 1,
                RecentFavoriteLists = 2,
                RecentColumnSetups = 3,
            }

            /// <summary>
            /// HasOption is set to true for this field.
            /// </summary>
            public RecentEntryTypeSchema(IAccessContext c, FieldCode d) : base(c, d) { HasOption = true; }

            public override string GetDisplayValue(int value)
            {
                // Display text comes from the type table below, so values outside 1 to 3 show as
                // null.
                return GetTypeDisplayName(value);
            }

            static public int ParseTypeKey(string skey)
            {
                switch (skey)
                {
                    case CaptionKeyword.RECENT_ENTRIES_LIST: return (int)Type.RecentEntriesList;
                    case CaptionKeyword.RECENT_FAVORITE_LISTS: return (int)Type.RecentFavoriteLists;
                    case CaptionKeyword.RECENT_COLUMN_SETUPS: return (int)Type.RecentColumnSetups;
                }
                // Unknown or null keys fall back to RecentEntriesList (1) rather than failing.
                return (int)Type.RecentEntriesList;
            }

            /// <summary>
            /// Inverse of ParseTypeKey for 1 to 3; any other value gives null.
            /// </summary>
            static public string GetTypeKeyCode(int value)
            {
                switch ((Type)value)
                {
                    case Type.RecentEntriesList: return CaptionKeyword.RECENT_ENTRIES_LIST;
                    case Type.RecentFavoriteLists: return CaptionKeyword.RECENT_FAVORITE_LISTS;
                    case Type.RecentColumnSetups: return CaptionKeyword.RECENT_COLUMN_SETUPS;
                }
                return null;
            }

            /// <summary>
            /// Entries lists and column setups use the _S caption variants, while favorite lists
            /// reuse RECENT_FAVORITE_LISTS, the same keyword GetTypeKeyCode returns.
            /// </summary>
            static public string GetTypeDisplayName(int value)
            {
                switch ((Type)value)
                {
                    case Type.RecentEntriesList: return CaptionKeyword.RECENT_ENTRIES_LIST_S;
                    case Type.RecentFavoriteLists: return CaptionKeyword.RECENT_FAVORITE_LISTS;
                    case Type.RecentColumnSetups: return CaptionKeyword.RECENT_COLUMN_SETUPS_S;
                }
                return null;
            }
        }

        public override string ValrariaType => StringTable.GetString(65379);

        public RecentEntrySchema(IAccessContext ctx, FieldCode code) : base(ctx, code)
        {
            // Version 0.1 of the schema, and Entry is set to true.
            Version = new VersionInfo((short)0, (short)1);

            Entry   = true;
        }

        public override T CreateObject<T>()
        {
            // Matches whenever T is RecentEntryObject or a type it can be assigned to, such as a
            // base class or interface it implements; any other T gets default(T).
            if (typeof(T).IsAssignableFrom(typeof(RecentEntryObject)))
                return new RecentEntryObject(this) as T;
            return default(T);
        }

        protected override void AddProperty(string propertyName, bool includeLabels)
        {
            // Each Add pairs a field code under this schema's Code with a factory for its field
            // schema; the key field's factory makes a RecentEntryKey for each key schema.
            var kc = Add(new FieldCode(Code, FieldName.KEY_ID),         c => new MxInt32KeySchema(StringTable.GetString(65313), AContext, c, k => new RecentEntryKey(k)), propertyName);
            var ec = Add(new FieldCode(Code, FieldName.ENTITY_TYPE),    c => new EntityTypeSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, StringTable.GetString(16571)),      c => new RecentEntryTypeSchema(AContext, c), propertyName);
            Add(new FieldCode(Code, FieldName.UID),            c => new UidSchema(AContext, c), propertyName);
            // The recent-type link is not assignable and may target only the four entity type
            // names listed in AllowedTargets.
            Add(new FieldCode(Code, CodeName.RECENT_TYPE_ID),           c => new MutableEnumSchema(AContext, c, new MutableObjectSchema(AContext, new FieldCode(Code, CodeName.RECENT_TYPE)) { Assignable = false, AllowedTargets = new string[] { EntityTypeName.COMPANY, StringTable.GetString(31857), StringTable.GetString(31800), StringTable.GetString(26799) } }), propertyName);
            // Not assignable, and Queryable is set to an empty array.
            Add(new FieldCode(Code, FieldName.DOCUMENT_VERSION_ID),    c =>  new IntegerSchema(AContext, c) { Assignable = false, Queryable = new string[] { } }, propertyName);
            Add(new FieldCode(Code, FieldName.DATE_TIME),   c => new DateTimeSchema(AContext.DateTimeContext, AContext, c), propertyName);
            // Not assignable, and Queryable is set to an empty array, like the document version
            // field.
            Add(new FieldCode(Code, StringTable.GetString(16462)),      c => new StringSchema(AContext, c) { Assignable = false, Queryable = new string[] { } }, propertyName);
        }

        public override bool Validate(IValue v, ref string msg)
        {
            // Only non-null RecentEntryObject values reach DoValidate; any other value fails
            // without a message.
            if (v == null)
                return false;

            if (typeof(RecentEntryObject).IsAssignableFrom(v.GetType()))
                return DoValidate(v as MxMultiValue, ref msg);

            return false;
        }

        /// <summary>
        /// The empty key code and AddressBook map to each other, so an empty string is a valid
        /// result here; unmatched codes give 0.
        /// </summary>
        static public int KeyCode2EntityType(string v)
        {
            switch (v)
            {
                case "": return (int)EntityType.AddressBook;
                case EntityTypeName.OPPORTUNITY: return (int)EntityType.Opportunity;
                case EntityTypeName.CUSING_PROCESS: return (int)EntityType.CustomerService;
                case EntityTypeName.PROSPECT_PROCSS: return (int)EntityType.Lead;
            }
            return 0;
        }

        /// <summary>
        /// Inverse of KeyCode2EntityType for the four listed types; any other value gives null.
        /// </summary>
        static public string EntityType2KeyCode(int value)
        {
            switch ((EntityType)value)
            {
                case EntityType.AddressBook: return "";
                case EntityType.Opportunity: return EntityTypeName.OPPORTUNITY;
                case EntityType.CustomerService: return EntityTypeName.CUSING_PROCESS;
                case EntityType.Lead: return EntityTypeName.PROSPECT_PROCSS;
            }
            return null;
        }
    }
}
