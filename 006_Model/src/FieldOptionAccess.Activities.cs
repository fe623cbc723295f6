/*
 * Builds the option lists that fields offer. Locations, resources and calendar-legend locations
 * come from one stored SQL command run on the address-book connection. Appointment users,
 * calendar-legend users and visibility keys come from the activity-visibility searcher. Note keys
 * come from a note search, comment types from UDF definitions, and document and note types from
 * fixed sets. GetParentEntityType and GetParentKeyValue read an object's parent key or parent
 * property, so string, document-type and note-type options can depend on the parent's entity.
 * ReadUidKeyOption routes user-key fields to the matching reader by schema code.
 */
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using System;
using System.Collections.Generic;
using System.Linq;

internal partial class FieldOptionAccess : AccessBase, IFieldOptionAccess, IFieldOptionStringHandler, IFieldOptionIntegerHandler, IFieldOptionStringItem2Handler, IFieldOptionTerritoryHandler, IFieldOptionProcessHandler, IFieldOptionSalesProcessHandler, IFieldOptionLocationHandler, IFieldOptionResourceHandler, IFieldOptionApptUserHandler, IFieldOptionCalendarLegendLocationHandler, IFieldOptionCalendarLegendUserHandler, IFieldOptionUdfOptionHandler, IFieldOptionStringEnumOptionHandler, IFieldOptionUdfItemOptionHandler, IFieldOptionCurrecnyCodeHandler, IFieldOptionCurrencyISOCodeHandler
{
    #region FieldOption
    #region AddressBook Entity Specific
    #region Location
    /// <summary>
    /// Opens a connection from the context's login string and address-book key, then runs stored
    /// command 65960 with 2 as its format argument. Column 0 of each row is the id and column 1 is
    /// the name. Rows whose id or name is null or empty are dropped. When the query returns no
    /// rows, the result is an empty list, not null. The using blocks dispose the reader, command
    /// and connection in that order, even if an exception is thrown.
    /// </summary>
    public IEnumerable<LocationObject> ReadLocation(LocationSchema fsch, IScope scope, FieldOption options)
    {
        List<LocationObject> roles = new List<LocationObject>();
        using (var l = DatabaseConnection.OpenConnection(DatabaseConnection.BuildConnectionString(Context.LoginString, Context.AddressBookKey, null)))
        {
            using (var cmd = l.Connection.CreateCommand())
            {
                // ReadResource fills the same placeholder with 3, and ReadCalendarLegendLocation
                // with 2. So this method and ReadCalendarLegendLocation get the same rows.
                cmd.CommandText = string.Format(StringTableLoader.GetString(65960), 2);
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            var id = SecureRecordBase.DataColumn.ToStringOrDefault(reader[0], null);
                            var name = SecureRecordBase.DataColumn.ToStringOrDefault(reader[1], null);
                            // Both values must be present, because the name fills the label
                            // properties and the id becomes the key. A half-filled row would give
                            // an option with no key or no text.
                            if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(name))
                            {
                                LocationObject obj = fsch.CreateObject<LocationObject>();
                                // One name fills both string properties. The id is given to the
                                // key through Assign, not stored as text.
                                obj.Property<StringValue>(StringTableLoader.GetString(17891)).Value = name;
                                obj.Property<StringValue>(StringTableLoader.GetString(16462)).Value = name;
                                obj.Property<LocationKey>(StringTableLoader.GetString(16533)).Assign(id);
                                roles.Add(obj);
                            }
                        }
                    }
                }
            }
        }
        return roles;
    }
    #endregion
    #region Resource
    /// <summary>
    /// Works like ReadLocation: same connection, same stored command, same column layout and same
    /// skipping of empty ids or names. The differences are that the format argument is 3 and the
    /// key is a ResourceKey.
    /// </summary>
    public IEnumerable<ResourceObject> ReadResource(ResourceSchema fsch, IScope scope, FieldOption options)
    {
        List<ResourceObject> roles = new List<ResourceObject>();
        using (var l = DatabaseConnection.OpenConnection(DatabaseConnection.BuildConnectionString(Context.LoginString, Context.AddressBookKey, null)))
        {
            using (var cmd = l.Connection.CreateCommand())
            {
                cmd.CommandText = string.Format(StringTableLoader.GetString(65960), 3);
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            var id = SecureRecordBase.DataColumn.ToStringOrDefault(reader[0], null);
                            var name = SecureRecordBase.DataColumn.ToStringOrDefault(reader[1], null);
                            if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(name))
                            {
                                ResourceObject obj = fsch.CreateObject<ResourceObject>();
                                obj.Property<StringValue>(StringTableLoader.GetString(17891)).Value = name;
                                obj.Property<StringValue>(StringTableLoader.GetString(16462)).Value = name;
                                obj.Property<ResourceKey>(StringTableLoader.GetString(16533)).Assign(id);
                                roles.Add(obj);
                            }
                        }
                    }
                }
            }
        }
        return roles;
    }
    #endregion
    #region ApptUser 
    /// <summary>
    /// Reads every visibility record in a three-field scope, with no clause and no read option. A
    /// record is kept when options.IncludeDisabled is set or its boolean flag (30400) is true. For
    /// example, with IncludeDisabled false, a record whose flag is false is skipped. When Read
    /// returns false, the method returns an empty list.
    /// </summary>
    public IEnumerable<ApptUserObject> ReadApptUser(ApptUserSchema fsch, IScope scope, FieldOption options)
    {
        List<ApptUserObject> roles = new List<ApptUserObject>();
        IScope globalScope = new Scope(new string[] { StringTableLoader.GetString(16879), StringTableLoader.GetString(28185), StringTableLoader.GetString(68003) });
        var vSchema = new ActivityVisibilitySchema(Context, new FieldCode(StringTableLoader.GetString(6508)));
        using (var reader = Context.CreateAccess<IActivityVisibilitySearcher>(null, StringTableLoader.GetString(66045)))
        {
            if (reader.Read(vSchema, globalScope, null, null))
            {
                foreach (IActivityVisibilityObject item in reader)
                {
                    if (options.IncludeDisabled || item.Property<BooleanFieldValue>(StringTableLoader.GetString(30400)).Value)
                    {
                        ApptUserObject obj = fsch.CreateObject<ApptUserObject>();
                        // The searched record's string 30422 is copied into two properties of the
                        // new option. The record's key Uid becomes the option's UserKey.
                        obj.Property<StringValue>(StringTableLoader.GetString(30422)).Value = item.Property<IStringValue>(StringTableLoader.GetString(30422)).Value;
                        obj.Property<StringValue>(StringTableLoader.GetString(16462)).Value = item.Property<IStringValue>(StringTableLoader.GetString(30422)).Value;
                        obj.Property<UserKey>(StringTableLoader.GetString(16533)).Assign(item.Key.Uid);
                        roles.Add(obj);
                    }
                }
            }
        }
        return roles;
    }
    #endregion
    #endregion
    #region Parent Entity Specific
    /// <summary>
    /// A group id of 0 means the parent is not one of the three mapped entity types. In that case
    /// an empty list is returned and RetrieveStrings is never called.
    /// </summary>
    public IEnumerable<IStringValue> ReadStringOptions(StringSchema schema, IObject o, FieldOption options)
    {
        int groupId = GetStringOptionGroupId(o);
        if (groupId == 0)
        {
            return new List<IStringValue>();
        }
        return RetrieveStrings(schema, groupId, options);
    }
    /// <summary>
    /// Returns one integer value for each member of DocumenTypeSchema.Type, in the order
    /// Enum.GetValues gives (by underlying value). It does this only when the parent's entity type
    /// is known. Otherwise the list is empty.
    /// </summary>
    public IEnumerable<IIntegerValue> ReadDocumentTypeOptions(IntegerSchema schema, IObject o, FieldOption options)
    {
        List<IIntegerValue> values = new List<IIntegerValue>();
        if (GetParentEntityType(o, StringTableLoader.GetString(16529), StringTableLoader.GetString(29348)) != EntityType.Unknown)
        {
            foreach (DocumenTypeSchema.Type type in Enum.GetValues(typeof(DocumenTypeSchema.Type)))
            {
                IIntegerValue value = schema.CreateObject<IIntegerValue>();
                value.Value = (int)type;
                values.Add(value);
            }
        }
        return values;
    }
    /// <summary>
    /// Maps the parent's entity type to a string-option group id: AddressBook gives 60046,
    /// Opportunity 60048 and CustomerService 60047. Every other type, Unknown included, gives 0,
    /// which callers treat as "no options". GetStringOptionGroupIdByEntity maps the same three
    /// types to other ids.
    /// </summary>
    internal int GetStringOptionGroupId(IObject o)
    {
        switch (GetParentEntityType(o, StringTableLoader.GetString(16529), StringTableLoader.GetString(29348)))
        {
            case EntityType.AddressBook:
                return 60046;
            case EntityType.Opportunity:
                return 60048;
            case EntityType.CustomerService:
                return 60047;
            default:
                return 0;
        }
    }
    /// <summary>
    /// Picks a source. It takes the key property when it exists and has an anchor. Otherwise it
    /// takes the parent property when that exists. A null object, or one with neither property,
    /// gives Unknown. From the chosen Mutable it reads the anchor, or the object when there is no
    /// anchor. That value must be an MxEntityKey, or the result is Unknown.
    /// </summary>
    public EntityType GetParentEntityType(IObject o, string keyProperty = "ParentKey", string parentProperty = "Parent")
    {
        Mutable parent;
        if (o != null && o.HasProperty(keyProperty) && o.Property<Mutable>(keyProperty).Anchor != null)
        {
            parent = o.Property<Mutable>(keyProperty);
        }
        else if (o != null && o.HasProperty(parentProperty))
        {
            // This branch does not require an anchor, so a parent property that only holds an
            // object still gets through to the type check below.
            parent = o.Property<Mutable>(parentProperty);
        }
        else
        {
            return EntityType.Unknown;
        }
        IValue value;
        if (parent.Anchor != null)
        {
            value = parent.Anchor;
        }
        else
        {
            value = parent.Object;
        }
        if (!(value is MxEntityKey))
        {
            return EntityType.Unknown;
        }
        var lookup = new EntityKeyLookup();
        lookup.EntityKey = value as MxEntityKey;
        // A key that carries an entity type is returned as it is. Only a key without a type goes
        // through the lookup.
        if (!lookup.EntityKey.HasEntityType)
        {
            if (lookup.EntityKey.HasKey)
            {
                // Takes the first entry of ModelHelpers.Keys for which lookup.TryParseEntityKey
                // returns true. The as-cast gives null when nothing matches, and that ends in
                // Unknown.
                lookup.EntityKey = ModelHelpers.Keys.FirstOrDefault(lookup.TryParseEntityKey) as MxEntityKey;
            }
            else
            {
                // A key with neither a type nor a key value cannot be resolved, so it is cleared
                // and the result is Unknown.
                lookup.EntityKey = null;
            }
        }
        if (lookup.EntityKey != null)
        {
            return lookup.EntityKey.EntityType;
        }
        return EntityType.Unknown;
    }
    /// <summary>
    /// Starts from candidates 0 to 14 and always leaves out 6 and 10. If the first token of the
    /// parent key equals string 16650, it also drops 4, 8, 12 and 13, giving 0, 1, 2, 3, 5, 7, 9,
    /// 11 and 14. If it equals string 16684, only 0, 2, 5 and 7 remain. Any other parent gives the
    /// thirteen values 0 to 14 without 6 and 10.
    /// </summary>
    public IEnumerable<IIntegerValue> ReadNoteTypeFieldOptions(IntegerSchema fsch, IObject o, FieldOption options)
    {
        List<IIntegerValue> values = new List<IIntegerValue>();
        string parentKey = null;
        // The null check is needed here because GetParentKeyValue reads properties of o without
        // checking it.
        if (o != null)
        {
            parentKey = GetParentKeyValue(o, StringTableLoader.GetString(16529), StringTableLoader.GetString(29348));
        }
        bool isFirstParent = false;
        bool isSecondParent = false;
        string[] tokens;
        // If the key can't be decoded or gives no tokens, neither flag is set, and the unfiltered
        // list is produced.
        if (MxKey.TryDecodeTokens(out tokens, parentKey) && tokens.Length >= 1)
        {
            if (ModelHelpers.SysString.Equal(tokens[0], StringTableLoader.GetString(16650)))
            {
                isFirstParent = true;
            }
            else if (ModelHelpers.SysString.Equal(tokens[0], StringTableLoader.GetString(16684)))
            {
                isSecondParent = true;
            }
        }
        NoteTypeSchema noteTypeSchema = fsch as NoteTypeSchema;
        for (int type = 0; type < 15; type++)
        {
            if (type == 6 || type == 10)
            {
                continue;
            }
            if (isFirstParent)
            {
                if (type == 4 || type == 8 || type == 12 || type == 13)
                {
                    continue;
                }
            }
            else if (isSecondParent && type != 0 && type != 2 && type != 5 && type != 6 && type != 7)
            {
                continue;
            }
            IIntegerValue value = noteTypeSchema.CreateObject<IIntegerValue>();
            value.Value = type;
            values.Add(value);
        }
        return values;
    }
    /// <summary>
    /// Unlike GetParentEntityType, this checks HasPropertyValue and does not need an anchor on the
    /// key property. The caller must pass a non-null object. The result is the parent's key text,
    /// or null when no source property has a value or the value is not a key or an MxObject.
    /// </summary>
    public string GetParentKeyValue(IObject o, string keyProperty = "ParentKey", string parentProperty = "Parent")
    {
        Mutable parent;
        if (o.HasPropertyValue(keyProperty))
        {
            parent = o.Property<Mutable>(keyProperty);
        }
        else if (o.HasPropertyValue(parentProperty))
        {
            parent = o.Property<Mutable>(parentProperty);
        }
        else
        {
            return null;
        }
        IValue value;
        if (parent.Anchor != null)
        {
            value = parent.Anchor;
        }
        else
        {
            value = parent.Object;
        }
        string key = null;
        if (value is MxKey)
        {
            // A key that has a Value is used directly.
            if (((MxKey)value).Value != null)
            {
                key = ((MxKey)value).Value;
            }
            else if (value is MxEntityKey)
            {
                // An entity key with no Value is resolved to the Value of the first entry in
                // ModelHelpers.Keys that matcher.MatchesEntityKey accepts. The ?. operator gives
                // null when no entry matches.
                var matcher = new EntityKeyMatcher();
                matcher.EntityKey = value as MxEntityKey;
                key = ModelHelpers.Keys.FirstOrDefault(matcher.MatchesEntityKey)?.Value;
            }
        }
        else if (value is MxObject)
        {
            // A parent held as an object gives the value of its own key.
            key = ((MxObject)value).GetKey().Value;
        }
        return key;
    }
    /// <summary>
    /// Same flow as ReadStringOptions but with the by-entity group map. Group id 0 again gives an
    /// empty list without a read.
    /// </summary>
    public IEnumerable<IStringValue> ReadStringOptionsByEntity(StringSchema schema, IObject o, FieldOption options)
    {
        int groupId = GetStringOptionGroupIdByEntity(o);
        if (groupId == 0)
        {
            return new List<IStringValue>();
        }
        return RetrieveStrings(schema, groupId, options);
    }
    /// <summary>
    /// AddressBook gives 60020, Opportunity 60042 and CustomerService 60021. Any other type gives
    /// 0, which means no options.
    /// </summary>
    internal int GetStringOptionGroupIdByEntity(IObject o)
    {
        switch (GetParentEntityType(o, StringTableLoader.GetString(16529), StringTableLoader.GetString(29348)))
        {
            case EntityType.AddressBook:
                return 60020;
            case EntityType.Opportunity:
                return 60042;
            case EntityType.CustomerService:
                return 60021;
            default:
                return 0;
        }
    }
    #endregion
    #region Note
    /// <summary>
    /// If the login user's privilege flag (60179 under 61812) is set, returns the full filtered
    /// user list and ignores the object. Otherwise, an object that already has a key gives the
    /// UidKey property of the first note found for that key. An object without a key gives the
    /// login user's key, added by AddLoginUserKey. If the note search fails, the list is empty. The
    /// object must be non-null once the privilege branch is passed.
    /// </summary>
    public List<UidKey> ReadNoteUidKeys(UidKeySchema schema, IObject o, bool includeDisabled)
    {
        // The filter holds the object so that TryParseKey can build the Int32 key for the search
        // clause below.
        var filter = new Int32KeyParseFilter();
        filter.Object = o;
        if (loginUser.Property<PrivilegesField>(StringTableLoader.GetString(61812)).Property<IBooleanValue>(StringTableLoader.GetString(60179)).Value)
        {
            return ReadUserUidKeys(schema, includeDisabled);
        }
        List<UidKey> keys = new List<UidKey>();
        if (filter.Object.GetKey().HasValue)
        {
            NoteSchema noteSchema = ModelHelpers.GetSchema<NoteSchema>(Context);
            KeySchema keySchema = noteSchema[StringTableLoader.GetString(16533)] as KeySchema;
            IScope noteScope = new Scope(StringTableLoader.GetString(54522));
            // The clause compares the note's key field with an Int32 key created by the key schema
            // through filter.TryParseKey.
            Clause clause = new MxInt32KeyClause(StringTableLoader.GetString(18245), keySchema, keySchema.CreateObject<MxInt32KeyBase>(filter.TryParseKey));
            using (INoteSearcher searcher = Context.CreateAccess<INoteSearcher>(null, StringTableLoader.GetString(8029)))
            {
                if (searcher.Read(noteSchema, noteScope, clause, new ReadOption(0)))
                {
                    // Only the first matching note is used, and it adds exactly one key to the
                    // list.
                    INoteObject note = searcher.First<INoteObject>();
                    keys.Add(note.Property<UidKey>(StringTableLoader.GetString(54522)));
                }
            }
        }
        else
        {
            AddLoginUserKey(keys);
        }
        return keys;
    }
    #endregion
    #region Schema
    /// <summary>
    /// Returns a StringValueEnumerator built with -2 and given the field schema. This method
    /// creates no values itself.
    /// </summary>
    internal IEnumerable<IStringValue> ReadStringFieldValues(MxFieldSchema schema)
    {
        return new StringValueEnumerator(-2) { Schema = schema };
    }
    /// <summary>
    /// Returns a new array of 33 string-table entries on each call. Nine of them, 16650 and 16684
    /// among them, also appear in ReadFolderAppliesTo. Those two are also the parent tokens that
    /// ReadNoteTypeFieldOptions tests.
    /// </summary>
    public IEnumerable<string> ReadSchemaAppliesTo()
    {
        return new string[]
        {
            StringTableLoader.GetString(16642), StringTableLoader.GetString(16751), StringTableLoader.GetString(16762), StringTableLoader.GetString(16759),
            StringTableLoader.GetString(16650), StringTableLoader.GetString(16679), StringTableLoader.GetString(26936), StringTableLoader.GetString(26823),
            StringTableLoader.GetString(26043), StringTableLoader.GetString(26846), StringTableLoader.GetString(26858), StringTableLoader.GetString(50227),
            StringTableLoader.GetString(11525), StringTableLoader.GetString(50412), StringTableLoader.GetString(50221), StringTableLoader.GetString(50443),
            StringTableLoader.GetString(26765), StringTableLoader.GetString(45511), StringTableLoader.GetString(57359), StringTableLoader.GetString(11533),
            StringTableLoader.GetString(8980), StringTableLoader.GetString(54675), StringTableLoader.GetString(50294), StringTableLoader.GetString(50276),
            StringTableLoader.GetString(50248), StringTableLoader.GetString(28492), StringTableLoader.GetString(8593), StringTableLoader.GetString(32073),
            StringTableLoader.GetString(50322), StringTableLoader.GetString(50329), StringTableLoader.GetString(50317), StringTableLoader.GetString(65169),
            StringTableLoader.GetString(16684)
        };
    }
    /// <summary>
    /// Returns a new array of 10 string-table entries on each call. Entry 16670 is the only one not
    /// in the ReadSchemaAppliesTo list.
    /// </summary>
    public IEnumerable<string> ReadFolderAppliesTo()
    {
        return new string[]
        {
            StringTableLoader.GetString(16642), StringTableLoader.GetString(16751), StringTableLoader.GetString(16762), StringTableLoader.GetString(16759),
            StringTableLoader.GetString(16650), StringTableLoader.GetString(16679), StringTableLoader.GetString(16670), StringTableLoader.GetString(26936),
            StringTableLoader.GetString(26043), StringTableLoader.GetString(16684)
        };
    }
    /// <summary>
    /// Returns an IntegerValueEnumerator built with -2 and given the field schema, in the same way
    /// as ReadStringFieldValues.
    /// </summary>
    internal IEnumerable<IIntegerValue> ReadIntegerFieldValues(MxFieldSchema schema, FieldOption options)
    {
        return new IntegerValueEnumerator(-2) { Schema = schema };
    }
    #endregion
    #region Comment
    /// <summary>
    /// Sets ItemsInScope on the context's UDF definition access before the read, so that
    /// ReadItemsById(7, 60058) runs with it set. Each returned record's CodeId becomes one integer
    /// option, in the order the records come back.
    /// </summary>
    public IEnumerable<IIntegerValue> ReadCommentTypeOptions(CommentSchema schema, FieldOption options)
    {
        List<IIntegerValue> values = new List<IIntegerValue>();
        Context.UdfDefinitionAccess.ItemsInScope = true;
        foreach (UdfDefinitionRecord record in Context.UdfDefinitionAccess.ReadItemsById(7, 60058))
        {
            IIntegerValue value = schema.CreateObject<IIntegerValue>();
            value.Value = record.CodeId;
            values.Add(value);
        }
        return values;
    }
    #endregion
    #region CalendarLegend
    /// <summary>
    /// Follows ReadApptUser, with three differences. The scope adds a fourth field (66079). A
    /// record is kept when its security status field allows reading, so disabled users are still
    /// listed. The record's enabled flag is copied onto each option.
    /// </summary>
    public IEnumerable<CalendarLegendUser> ReadCalendarLegendUser(CalendarLegendUserSchema fsch, IScope scope, FieldOption options)
    {
        List<CalendarLegendUser> roles = new List<CalendarLegendUser>();
        IScope globalScope = new Scope(new string[] { StringTableLoader.GetString(16879), StringTableLoader.GetString(28185), StringTableLoader.GetString(66079), StringTableLoader.GetString(68003) });
        var vSchema = new ActivityVisibilitySchema(Context, new FieldCode(StringTableLoader.GetString(6508)));
        using (var reader = Context.CreateAccess<IActivityVisibilitySearcher>(null, StringTableLoader.GetString(66045)))
        {
            if (reader.Read(vSchema, globalScope, null, null))
            {
                foreach (IActivityVisibilityObject item in reader)
                {
                    // This test uses only read permission and does not look at
                    // options.IncludeDisabled.
                    if (item.Property<SecStatus2LvlField>(StringTableLoader.GetString(28262)).CanRead)
                    {
                        CalendarLegendUser obj = fsch.CreateObject<CalendarLegendUser>();
                        obj.Property<StringValue>(StringTableLoader.GetString(30422)).Value = item.Property<IStringValue>(StringTableLoader.GetString(30422)).Value;
                        obj.Property<StringValue>(StringTableLoader.GetString(16462)).Value = item.Property<IStringValue>(StringTableLoader.GetString(30422)).Value;
                        obj.Property<UserKey>(StringTableLoader.GetString(16533)).Assign(item.Key.Uid);
                        // The copied flag lets a shown legend entry still tell enabled users from
                        // disabled ones.
                        obj.Property<BooleanFieldValue>(StringTableLoader.GetString(30400)).Value = item.Property<BooleanFieldValue>(StringTableLoader.GetString(30400)).Value;
                        roles.Add(obj);
                    }
                }
            }
        }
        return roles;
    }
    /// <summary>
    /// Runs the same query as ReadLocation (format argument 2) with the same row filter. The only
    /// difference is that the name is written to property 30422 instead of 17891, next to the
    /// shared 16462 property.
    /// </summary>
    public IEnumerable<CalendarLegendLocation> ReadCalendarLegendLocation(CalendarLegendLocationSchema fsch, IScope scope, FieldOption options)
    {
        List<CalendarLegendLocation> roles = new List<CalendarLegendLocation>();
        using (var l = DatabaseConnection.OpenConnection(DatabaseConnection.BuildConnectionString(Context.LoginString, Context.AddressBookKey, null)))
        {
            using (var cmd = l.Connection.CreateCommand())
            {
                cmd.CommandText = string.Format(StringTableLoader.GetString(65960), 2);
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        while (reader.Read())
                        {
                            var id = SecureRecordBase.DataColumn.ToStringOrDefault(reader[0], null);
                            var name = SecureRecordBase.DataColumn.ToStringOrDefault(reader[1], null);
                            if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(name))
                            {
                                CalendarLegendLocation obj = fsch.CreateObject<CalendarLegendLocation>();
                                obj.Property<StringValue>(StringTableLoader.GetString(30422)).Value = name;
                                obj.Property<StringValue>(StringTableLoader.GetString(16462)).Value = name;
                                obj.Property<LocationKey>(StringTableLoader.GetString(16533)).Assign(id);
                                roles.Add(obj);
                            }
                        }
                    }
                }
            }
        }
        return roles;
    }
    #endregion
    #region ActivityVisibility
    /// <summary>
    /// The schema comes from ModelHelpers.GetSchema instead of being built with a field code as in
    /// ReadApptUser. It keeps enabled records, or all records when includeDisabled is set. Each key
    /// is a UidKeyEx built from the record's Uid, false, and the record's string 82931.
    /// </summary>
    protected List<UidKey> ReadActivityVisibilityKeys(UidKeySchema schema, bool includeDisabled)
    {
        List<UidKey> keys = new List<UidKey>();
        IScope globalScope = new Scope(new string[] { StringTableLoader.GetString(16879), StringTableLoader.GetString(28185), StringTableLoader.GetString(68003) });
        ActivityVisibilitySchema vSchema = ModelHelpers.GetSchema<ActivityVisibilitySchema>(Context);
        using (var reader = Context.CreateAccess<IActivityVisibilitySearcher>(null, StringTableLoader.GetString(66045)))
        {
            if (reader.Read(vSchema, globalScope, null, null))
            {
                foreach (IActivityVisibilityObject item in reader)
                {
                    if (includeDisabled || item.Property<BooleanFieldValue>(StringTableLoader.GetString(30400)).Value)
                    {
                        UidKeyEx key = new UidKeyEx(item.Key.Uid, false, item.Property<IStringValue>(StringTableLoader.GetString(82931)).Value);
                        keys.Add(key);
                    }
                }
            }
        }
        return keys;
    }
    #endregion
    #region UidKeyEx
    /// <summary>
    /// Tries the schema codes in order, and the first match decides which reader builds the list. A
    /// schema that matches none of them makes the method throw GetFieldOptionsException with the
    /// schema's code id. For the access and owner codes, options.GlobalEdit switches to
    /// GetAccessKeys. The two GetAccessKeys calls differ only in their third argument (true or
    /// false).
    /// </summary>
    public IEnumerable<UidKey> ReadUidKeyOption(MxFieldSchema schema, IObject o, IScope scope, FieldOption options)
    {
        // True only for an object that exists but has no key value yet. Only ReadLeadOwnerKeys
        // receives it.
        bool addNew = o != null && !o.GetKey().HasValue;
        var isOV = schema.Match(StringTableLoader.GetString(54289));
        // Enum schemas are cast to UidKeyEnumSchema, and their Item schema is passed on. The other
        // branches cast to UidKeySchema, so a code match must come with a schema of that type.
        var items = isOV ? this.ReadUidKeys(((UidKeyEnumSchema)schema).Item, options.IncludeDisabled) :
            schema.Match(StringTableLoader.GetString(163685)) ? ReadNoteUidKeys((UidKeySchema)schema, o, options.IncludeDisabled) :
            schema.Match(StringTableLoader.GetString(54522)) || schema.Match(StringTableLoader.GetString(54402)) || schema.Match(StringTableLoader.GetString(154351)) ? this.ReadUserUidKeys((UidKeySchema)schema, options.IncludeDisabled) :
            schema.Match(StringTableLoader.GetString(46616)) ? (options.GlobalEdit ? this.GetAccessKeys(schema, true, true, options.IncludeDisabled) : this.GetSecAccessKeys(schema, options.IncludeDisabled)) :
            schema.Match(StringTableLoader.GetString(15311)) ? (options.GlobalEdit ? this.GetAccessKeys(schema, true, true, options.IncludeDisabled) : this.GetSecAccessKeys(schema, options.IncludeDisabled)) :

            schema.Match(StringTableLoader.GetString(96563)) || schema.Match(StringTableLoader.GetString(163690)) ? (options.GlobalEdit ? this.GetAccessKeys(schema, true, false, options.IncludeDisabled) : this.ReadUidKeysForObject((UidKeySchema)schema, options.DefaultMode, options.IncludeDisabled, o)) :
            schema.Match(StringTableLoader.GetString(163709)) || schema.Match(StringTableLoader.GetString(163597)) ? this.ReadLeadOwnerKeys((UidKeySchema)schema, o, addNew, options.IncludeDisabled, options.GlobalEdit) :
            schema.Match(StringTableLoader.GetString(163620)) ? this.ReadActivityVisibilityKeys((UidKeySchema)schema, options.IncludeDisabled) :
            schema.Match(StringTableLoader.GetString(80838)) || schema.Match(StringTableLoader.GetString(66613)) || schema.Match(StringTableLoader.GetString(66611)) ? this.ReadUidKeysAll((UidKeySchema)schema, options.IncludeDisabled) :
            schema.Match(StringTableLoader.GetString(163636)) ? this.ReadUserUidKeys(((UidKeyEnumSchema)schema).Item, options.IncludeDisabled) :
            throw new GetFieldOptionsException(schema, schema.Code.ID);
        return items;
    }
    /// <summary>
    /// The users (no groups) that an object's owner field may take outside a global edit, as the
    /// login user's access allows them; the object and the default mode don't change the list.
    /// </summary>
    internal List<UidKey> ReadUidKeysForObject(UidKeySchema c, bool defaultMode, bool includeDisabled, IObject o)
    {
        return ReadUserUidKeys(c, includeDisabled);
    }

    /// <summary>
    /// Takes the keys from GetUserAndGroupKeys with false as the second argument, then passes that
    /// list to FilterKeysByAccess. The same list object is returned, so any narrowing by access
    /// happens in place.
    /// </summary>
    protected List<UidKey> ReadUserUidKeys(UidKeySchema c, bool includeDisabled)
    {
        var roles = this.GetUserAndGroupKeys(c, false, includeDisabled);
        FilterKeysByAccess(roles);
        return roles;
    }
    #endregion
    #endregion
}
