/*
 * Maps model fields of address-book entries onto SQL columns of one table, building filter
 * clauses, choosing a read/write binding per field and creating typed column descriptors. A query
 * first resolves each field through ResolveFieldType, which either returns one of the nested
 * bindings or defers to the base builder. The bindings then copy values between reader/parameter
 * callbacks and model values by column ordinal. Remap re-points a binding's columns when the query
 * changes source. ResolveColumnName, FormatValue and CreateField turn field codes into column
 * names and then into typed DataColumn descriptors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Valraria.Model;
using Valraria.Model.Query;

internal class SqlFieldMapper2 : SqlClauseBuilder
{
    /// <summary>The scope property that carries a field's options, and the scope that asks for none.</summary>
    private static class Schema
    {
        public const string PropertyOptions = "PropertyOptions";
        public static readonly string[] OptionNone = { "OptionNone" };
    }

    /// <summary>
    /// Value that FixedIntegerBinding.ReadInto puts into every integer field it reads, whatever the
    /// row holds.
    /// </summary>
    private const int SystemUserDefaultValue = 10;

    /// <summary>
    /// Routes two field codes to custom clause writers and casts their clause to IntegerClause, so
    /// a clause of another type for those codes fails at the cast; every other code goes to the
    /// base builder.
    /// </summary>
    protected override void AppendFieldClause(StringBuilder sql, FieldClause clause)
    {

        if (FieldCode.Equals(clause.Code.ID, AddressSchema.AddressUserID))
        {
            AppendIntegerClause6(sql, (IntegerClause)clause);
        }
        else if (FieldCode.Equals(clause.Code.ID, "SYSTEMID"))
        {
            AppendEnumIntegerClause(sql, (IntegerClause)clause);
        }
        else
        {
            base.AppendFieldClause(sql, clause);
        }
    }

    /// <summary>
    /// Writes an equality filter on the user-id column, turning the integer through GetTypeKeyCode
    /// into the stored key code before it becomes a typed parameter. RefIntegerBinding.WriteFrom
    /// uses the same conversion, so filters and stored rows compare like values. Any operator other
    /// than equality throws SqlFieldQueryException with QueryInvalidOperator.
    /// </summary>
    protected void AppendIntegerClause6(StringBuilder sql, IntegerClause clause)
    {
        SecureRecordBase.DataColumn column = FindOrAddField(AddressSchema.UserID);
        switch (clause.OP)
        {
            case SqlOperator.OP_Equal:
                sql.AppendFormat("[{0}]={1}", column.Name, AddTypedParameter(column.DbType, RecentEntrySchema.RecentEntryTypeSchema.GetTypeKeyCode(clause.Value), AddressSchema.ParameterPrefix));
                break;

            default:
                throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, clause);
        }
    }

    /// <summary>
    /// Writes an equality filter on the system-id column. Any operator other than equality throws
    /// SqlFieldQueryException.
    /// </summary>
    protected void AppendEnumIntegerClause(StringBuilder sql, IntegerClause clause)
    {
        SecureRecordBase.DataColumn column = FindOrAddField(AddressSchema._SYSTEMID_);
        switch (clause.OP)
        {
            case SqlOperator.OP_Equal:
                // The value 1 is special-cased: the parameter carries
                // EntityType.AddressBook.ToString(), the enum member's name, not a key code from
                // EntityType2KeyCode.
                if (clause.Value == 1)
                {
                    sql.AppendFormat("[{0}]={1}", column.Name, AddTypedParameter(column.DbType, EntityType.AddressBook.ToString(), AddressSchema.ParameterPrefix));
                }
                else
                {
                    EntityType type;
                    // Enum.TryParse accepts any numeric string, even one that names no declared
                    // member, so a value of 7 becomes (EntityType)7 and 7 is passed on to
                    // EntityType2KeyCode.
                    if (Enum.TryParse<EntityType>(clause.Value.ToString(), true, out type))
                    {
                        sql.AppendFormat("[{0}]={1}", column.Name, AddTypedParameter(column.DbType, RecentEntrySchema.EntityType2KeyCode((int)type), AddressSchema.ParameterPrefix));
                    }
                }
                break;

            default:
                throw new SqlFieldQueryException(ErrorCode.QueryInvalidOperator, clause);
        }
    }

    /// <summary>
    /// Picks a binding by field code, checked in order, with the first match winning. The
    /// SubscribedPropertyID field gets null instead of a binding, and codes not listed here fall
    /// through to the base builder.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema field, IScope scope)
    {
        if (field.Code.Equals(AddressSchema._KEY_))
        {
            return CreateInt32KeyAccessorDefault<RecentEntryKey>((MxInt32KeySchema)field);
        }
        else if (field.Code.Equals(LeadSchema.EntityTypeProperty))
        {
            return CreateEntityTypeBinding((EntityTypeSchema)field);
        }
        else if (field.Code.Equals(AddressSchema.CommNow))
        {
            return CreateCommNowBinding(Context, (MutableEnumSchema)field, scope);
        }
        else if (field.Code.Equals(SubscribedListSchema.SubscribedPropertyID))
        {
            return null;
        }
        else if (field.Code.Equals(AddressSchema._SYSTEMID_))
        {
            return CreateSystemIdBinding((IntegerSchema)field);
        }
        else if (field.Code.Equals(AddressSchema.IREFERENCE_COL))
        {
            return CreateRefIntegerBinding((RefIntegerSchema)field);
        }
        return base.ResolveFieldType(field, scope);
    }

    /// <summary>
    /// Binds the entity-type field to its own column; the binding falls back to AddressBook when
    /// the column holds DBNull.
    /// </summary>
    private SecureRecordBase.ColumnBinding CreateEntityTypeBinding(EntityTypeSchema field)
    {
        return new DefaultedRefIntegerBinding(field.Code.ID, GetOrAddFieldBySchema(field, true));
    }

    /// <summary>
    /// The three columns map by position onto the EnumFieldBinding constructor, so KeyList becomes
    /// KeyColumn, UserID becomes EntityTypeColumn and _SYSTEMID_ becomes KeyCodeColumn. Reordering
    /// these arguments changes which column ReadInto reads each part from.
    /// </summary>
    private EnumFieldBinding CreateCommNowBinding(IAccessContext context, MutableEnumSchema field, IScope scope)
    {
        return new EnumFieldBinding(context, field.Code.ID, GetOrAddField(AddressSchema.KeyList, true), GetOrAddField(AddressSchema.UserID, true),
                                    GetOrAddField(AddressSchema._SYSTEMID_, true), scope);
    }

    /// <summary>
    /// Binds no column: reads always yield SystemUserDefaultValue and writes send no parameter.
    /// </summary>
    private SecureRecordBase.ColumnBinding CreateSystemIdBinding(IntegerSchema field)
    {
        return new FixedIntegerBinding(field.Code.ID);
    }

    internal SecureRecordBase.ColumnBinding CreateRefIntegerBinding(RefIntegerSchema field)
    {
        return new RefIntegerBinding(field.Code.ID, GetOrAddFieldBySchema(field, true));
    }

    /// <summary>
    /// The base builder receives the address-book table name and the org value, which defaults to
    /// "N".
    /// </summary>
    public SqlFieldMapper2(IAccessContext context, SqlCommand countCommand, string org = "N")
        : base(context, countCommand, AddressSchema._ADDRESSBOOK_TABLE_NAME, org)
    {
        //Empty
    }

    /// <summary>
    /// Lowers the code with ModelHelpers.ToSysLower before the switch, so the case labels are
    /// compared against the lowered form. Several codes share one column, for example TypeKey and
    /// TypeCode, or Now and LastAccess. Unknown codes return null, not an exception.
    /// </summary>
    protected override string ResolveColumnName(string fieldCode)
    {
        string code = ModelHelpers.ToSysLower(fieldCode);

        switch (code)
        {
            case FieldCode.AddressKey:
                return AddressSchema._KEY_DB_NAME;

            case AddressSchema.SortOrder:
                return AddressSchema.SORT_ORDER_COL;

            case AddressSchema.Priority:
                return AddressSchema.PRIORITY_COL;

            case AddressSchema.KeyCode:
                return AddressSchema.KEY_CODE_COL;

            case AddressSchema.TypeKey:
            case AddressSchema.TypeCode:
                return AddressSchema.TYPE_CODE_COL;

            case AddressSchema.AddressUserID:
            case AddressSchema.UserID:
                return AddressSchema.USER_ID_COL;

            case FieldCode.EntityType:
            case AddressSchema._SYSTEMID_:
                return AddressSchema.SYSTEM_ID_COL;

            case AddressSchema.UserCommNow:
                return AddressSchema.USER_COMM_NOW_COL;

            case AddressSchema.SubscribedList:
                return AddressSchema.SUBSCRIBED_LIST_COL;

            case AddressSchema.KeyList:
                return AddressSchema.KEY_LIST_COL;

            case AddressSchema.AccessCount:
                return AddressSchema.ACCESS_COUNT_COL;

            case AddressSchema.Reference:
                return AddressSchema.REFERENCE_COL;

            case AddressSchema.Now:
            case AddressSchema.LastAccess:
                return AddressSchema.NOW_COL;

            case AddressSchema.Modified:
                return AddressSchema.MODIFIED_COL;

            default:
                return null;
        }
    }

    /// <summary>
    /// Checks four schema codes directly and passes everything else to ResolveColumnName. That
    /// method lowers the raw ID itself, so no lowering is needed here.
    /// </summary>
    protected override string FormatValue(MxFieldSchema schema)
    {
        if (schema.Code.Equals(AddressSchema._KEY_))
        {
            return AddressSchema._KEY_DB_NAME;
        }
        if (schema.Code.Equals(AddressSchema.TypeKey))
        {
            return AddressSchema.TYPE_CODE_COL;
        }
        if (schema.Code.Equals(AddressSchema.AddressUserID))
        {
            return AddressSchema.USER_ID_COL;
        }
        if (schema.Code.Equals("SYSTEMID"))
        {
            return AddressSchema.SYSTEM_ID_COL;
        }
        return ResolveColumnName(schema.Code.ID);
    }

    /// <summary>
    /// The key field is always required. Only force adds the remaining thirteen fields, so a normal
    /// build pulls in other columns only as its fields ask for them.
    /// </summary>
    public override void OnBeforeBuild(bool force = false)
    {
        RequireField(FieldCode.AddressKey);
        if (!force)
        {
            return;
        }
        RequireField(AddressSchema.SortOrder);
        RequireField(AddressSchema.Priority);
        RequireField(AddressSchema.KeyCode);
        RequireField(AddressSchema.TypeCode);
        RequireField(AddressSchema.UserID);
        RequireField(AddressSchema._SYSTEMID_);
        RequireField(AddressSchema.UserCommNow);
        RequireField(AddressSchema.SubscribedList);
        RequireField(AddressSchema.Reference);
        RequireField(AddressSchema.Now);
        RequireField(AddressSchema.Modified);
        RequireField(AddressSchema.AccessCount);
        RequireField(AddressSchema.KeyList);
    }

    /// <summary>
    /// Maps a database column name to a DataColumn with its SqlDbType, a flag and a fixed size.
    /// Strings carry their width (32, 64, 250 or 2048), while non-string types get -1. The incoming
    /// length is passed through unchanged. A column name outside this list throws
    /// NotSupportedException, so any new column must be added here as well as in ResolveColumnName.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string code, int length)
    {
        switch (code)
        {
            case AddressSchema._KEY_DB_NAME:
                return new SecureRecordBase.DataColumn(ClauseContext, code, length, SqlDbType.Int, false, -1);

            case AddressSchema.SORT_ORDER_COL:
            case AddressSchema.PRIORITY_COL:
                return new SecureRecordBase.DataColumn(ClauseContext, code, length, SqlDbType.Decimal, true, -1);

            case AddressSchema.KEY_CODE_COL:
            case AddressSchema.TYPE_CODE_COL:
            case AddressSchema.USER_ID_COL:
            case AddressSchema.SYSTEM_ID_COL:
                return new SecureRecordBase.DataColumn(ClauseContext, code, length, SqlDbType.VarChar, false, 32);

            case AddressSchema.USER_COMM_NOW_COL:
                return new SecureRecordBase.DataColumn(ClauseContext, code, length, SqlDbType.VarChar, true, 64);

            case AddressSchema.SUBSCRIBED_LIST_COL:
                return new SecureRecordBase.DataColumn(ClauseContext, code, length, SqlDbType.VarChar, true, 250);

            case AddressSchema.KEY_LIST_COL:
                return new SecureRecordBase.DataColumn(ClauseContext, code, length, SqlDbType.VarChar, true, 2048);

            case AddressSchema.ACCESS_COUNT_COL:
            case AddressSchema.REFERENCE_COL:
                return new SecureRecordBase.DataColumn(ClauseContext, code, length, SqlDbType.Int, true, -1);

            case AddressSchema.NOW_COL:
            case AddressSchema.MODIFIED_COL:
                return new SecureRecordBase.DataColumn(ClauseContext, code, length, SqlDbType.DateTime, false, -1);

            default:
                throw new NotSupportedException(string.Format("Column {0} is not supported.", code));
        }
    }

    /// <summary>
    /// Ignores the schema and builds the column from its name alone.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(MxFieldSchema schema, string code, int length)
    {
        return CreateField(code, length);
    }

    /// <summary>
    /// Stores a bounded list of address-book or lead entries in three columns: a key-list column, a
    /// type snapshot column and a key-code column. Each entry's anchor key is resolved to a loaded
    /// object when read.
    /// </summary>
    internal class EnumFieldBinding : SecureRecordBase.ColumnBinding
    {
        public SecureRecordBase.DataColumn KeyColumn;
        public SecureRecordBase.DataColumn EntityTypeColumn;
        public SecureRecordBase.DataColumn KeyCodeColumn;
        protected IScope Scope;
        protected IAccessContext AccessContext;

        public EnumFieldBinding(IAccessContext context, string field, SecureRecordBase.DataColumn key, SecureRecordBase.DataColumn entityType, SecureRecordBase.DataColumn keyCode, IScope scope)
            : base(field)
        {
            AccessContext = context;
            KeyColumn = key;
            EntityTypeColumn = entityType;
            KeyCodeColumn = keyCode;
            Scope = scope;
        }

        /// <summary>
        /// Replaces the field's entries with the given keys and resolves each key to an object.
        /// When SearchTargets returns null, the keys stay in the field without objects.
        /// </summary>
        public void ReplaceKeys<T0, T1>(IEnumerable<T0> keys, IValue value, IScope scope)
            where T0 : MxKey
            where T1 : MxObject
        {
            #region
            MutableEnumField field = value as MutableEnumField;
            field.Clear();
            field.SetKeys(keys);

            if (field.Count > 0)
            {
                // Search objects by Anchor
                IEnumerable<IValue> list = SearchTargets(field, scope);
                if (list != null)
                {
                    List<T1> objects = list.Cast<T1>().ToList();
                    // Each entry takes the first searched object whose key equals its anchor. With
                    // anchors A, B and C and objects found only for A and C, B is left with a null
                    // object and removed on the next line.
                    field.ForEach(m => m.Object = objects.Where(c => c.GetKey().Equals(m.Anchor)).FirstOrDefault());
                    field.RemoveAll(m => m.Object == null || !m.Object.HasValue);
                    // At most ten entries survive; WriteFrom and ApplyKeyValues apply the same
                    // cap.
                    field.Truncate(10);
                }
            }
            #endregion
        }

        /// <summary>
        /// Searches only through the target that accepts the first entry, so all entries are
        /// assumed to be handled by the same target. Returns null when no target accepts it, when
        /// the options scope asks for none, or when the target is neither an address-book nor a
        /// lead target.
        /// </summary>
        protected IEnumerable<IValue> SearchTargets(MutableEnumField query, IScope scope)
        {
            MutableTarget schema;
            if (query.Schema.Item.TryGetTarget(c => c.CanHandle(query.First()), out schema))
            {
                // Options are looked up under PropertyOptions by the target's Name first and by
                // its Alias only if that gives null.
                IScope opt = scope.GetPropertyScope(Schema.PropertyOptions).GetPropertyScope(schema.Name);
                if (opt == null)
                {
                    opt = scope.GetPropertyScope(Schema.PropertyOptions).GetPropertyScope(schema.Alias);
                }
                if (!Valraria.Model.Scope.HasLessOrAll(opt, Schema.OptionNone))
                {
                    if (schema is AbEntryMutableTarget)
                    {
                        return ((AbEntryMutableTarget)schema).Search(query, opt);
                    }
                    if (schema is LeadMutableTarget)
                    {
                        return ((LeadMutableTarget)schema).Search(query, opt);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Parses the key string by the entity type that the anchor's key code names. It drops keys
        /// the field already holds, hands the rest to SetKeys and trims to ten entries. An
        /// unrecognised type leaves the entries alone apart from the trim.
        /// </summary>
        public void ApplyKeyValues(object anchor, object item, IValue value)
        {
            MutableEnumField field = value as MutableEnumField;
            string keys = SecureRecordBase.DataColumn.ToStringOrDefault(item, null);
            string target = SecureRecordBase.DataColumn.ToStringOrDefault(anchor, null);
            if (field != null && !string.IsNullOrEmpty(keys))
            {
                switch (RecentEntrySchema.KeyCode2EntityType(target))
                {
                    case (int)EntityType.AddressBook:
                        var ab_keys = SecureRecordBase.DataColumn.ParseAbEntryKeys(keys).ToList();
                        // Each existing anchor is cast to the parsed key type, so an anchor of
                        // another key type throws here.
                        field.ForEach(m => ab_keys.Remove((AbEntryKey)m.Anchor));
                        field.SetKeys(ab_keys);
                        break;

                    case (int)EntityType.Lead:

                        var lead_keys = SecureRecordBase.DataColumn.ParseLeadKeys(keys).ToList();
                        field.ForEach(m => lead_keys.Remove((LeadKey)m.Anchor));
                        field.SetKeys(lead_keys);
                        break;
                    default:
                        break;
                }
                field.Truncate(10);
            }
        }

        #region SuggestionSelect

        /// <summary>
        /// Reads the type snapshot from EntityTypeColumn first. Only when it parses to
        /// EntityType.Self does the key code pick a parser for the key list. Any other snapshot
        /// clears the field. A Self row whose key code is neither AddressBook nor Lead leaves the
        /// field as it was.
        /// </summary>
        public override void ReadInto(Func<int, object> reader, IValue value)
        {
            MutableEnumField field = value as MutableEnumField;
            string snapshot = SecureRecordBase.DataColumn.ToStringValue(reader(EntityTypeColumn.Ordinal), null);
            string typeCode = SecureRecordBase.DataColumn.ToStringOrDefault(reader(KeyCodeColumn.Ordinal), null);

            int entityType = RecentEntrySchema.RecentEntryTypeSchema.ParseTypeKey(snapshot);
            switch (entityType)
            {
                case (int)EntityType.Self:
                    int type = RecentEntrySchema.KeyCode2EntityType(typeCode);
                    switch (type)
                    {
                        case (int)EntityType.AddressBook:
                            ReplaceKeys<AbEntryKey, AbEntryObject>(SecureRecordBase.DataColumn.ParseAbEntryKeys(reader(KeyColumn.Ordinal)), field, Scope);
                            break;

                        case (int)EntityType.Lead:
                            ReplaceKeys<LeadKey, LeadObject>(SecureRecordBase.DataColumn.ParseLeadKeys(reader(KeyColumn.Ordinal)), field, Scope);
                            break;
                    }
                    break;
                default:
                    field.Clear();
                    break;
            }
        }

        /// <summary>
        /// Serialises up to ten entries into KeyColumn as Id, KeySeparator and Number per entry.
        /// The type and key-code columns are not written here, and an empty field or a field with
        /// no usable key writes null.
        /// </summary>
        public override void WriteFrom(Action<int, object> param, IValue value)
        {
            MutableEnumField field = value as MutableEnumField;
            if (field.Count > 0)
            {
                List<string> list = new List<string>();
                field.Truncate(10);
                string delimiter = ",";

                foreach (Mutable item in field)
                {
                    MxEntityKey key = null;

                    // Prohibit the insertion of invalid data
                    if ((item.Anchor ?? item.Object) is MxEntityKey)
                    {
                        key = (item.Anchor ?? item.Object) as MxEntityKey;
                        if (key.HasKey && (!key.HasEntityType || !key.HasId || !key.HasNumber))
                        {
                            key = ModelHelpers.Keys.FirstOrDefault(c => (c as MxEntityKeyBase) != null && ((MxEntityKeyBase)c).TryParse(key.Value)) as MxEntityKey;
                        }
                    }
                    else
                    {
                        key = new MxEntityKey();
                    }
                    // Only AddressBook and Lead keys with both an id and a number are written; any
                    // other entry is silently skipped.
                    if (key != null && (key.EntityType == EntityType.AddressBook || key.EntityType == EntityType.Lead) && key.HasId && key.HasNumber)
                    {
                        list.Add(key.Id + AddressSchema.KeySeparator + key.Number);
                        delimiter = ",@";
                    }
                }

                if (list.Count > 0)
                {
                    // The list is joined with whatever delimiter is held when the loop ends.
                    SecureRecordBase.DataColumn.SetStringColumn(string.Join(delimiter, list), KeyColumn, param);
                }
                else
                {
                    SecureRecordBase.DataColumn.SetStringColumn(null, KeyColumn, param);
                }
            }
            else
            {
                SecureRecordBase.DataColumn.SetStringColumn(null, KeyColumn, param);
            }
        }

        #endregion SuggestionSelect

        /// <summary>
        /// Re-resolves all three columns against the new source. Remapping only some of them would
        /// leave ReadInto reading ordinals from different sources.
        /// </summary>
        public override void Remap(SqlClauseBuilder query, SecureRecordBase.NamedSource core, Func<string, string> translate = null)
        {
            KeyColumn = query.ResolveFieldReference(core, KeyColumn, translate);
            EntityTypeColumn = query.ResolveFieldReference(core, EntityTypeColumn, translate);
            KeyCodeColumn = query.ResolveFieldReference(core, KeyCodeColumn, translate);
        }
    }

    /// <summary>
    /// Binds a field that no column backs: reads ignore the reader, and writes and remaps do
    /// nothing.
    /// </summary>
    internal class FixedIntegerBinding : SecureRecordBase.ColumnBinding
    {
        public FixedIntegerBinding(string code)
            : base(code)
        {
            //Empty
        }

        public override void ReadInto(Func<int, object> c, IValue value)
        {
            IntegerField intField = value as IntegerField;
            intField.Value = SqlFieldMapper2.SystemUserDefaultValue;
        }

        public override void WriteFrom(Action<int, object> param, IValue value)
        {
            //Preventing setParamters
            //Empty
        }

        public override void Remap(SqlClauseBuilder query, SecureRecordBase.NamedSource core, Func<string, string> translate = null)
        {
        }
    }

    /// <summary>
    /// Stores an integer as the type key code of RecentEntryTypeSchema, using ParseTypeKey on read
    /// and GetTypeKeyCode on write.
    /// </summary>
    internal class RefIntegerBinding : SecureRecordBase.ColumnBinding
    {
        protected SecureRecordBase.DataColumn BoundColumn;

        public SecureRecordBase.DataColumn Column
        {
            get { return this.BoundColumn; }
        }

        public RefIntegerBinding(string code, SecureRecordBase.DataColumn column)
            : base(code)
        {
            this.BoundColumn = column;
        }

        /// <summary>
        /// A DBNull column throws MxInvalidCastException instead of leaving the field empty; any
        /// other value is read as a string and parsed as a type key.
        /// </summary>
        public override void ReadInto(Func<int, object> reader, IValue value)
        {
            RefIntegerField refIntField = value as RefIntegerField;
            object type = reader(BoundColumn.Ordinal);
            if (!DBNull.Value.Equals(type))
            {
                refIntField.Value = RecentEntrySchema.RecentEntryTypeSchema.ParseTypeKey(SecureRecordBase.DataColumn.ToStringValue(type, null));
                return;
            }
            throw new MxInvalidCastException(type, ErrorCode.InvalidNumber, null);
        }

        /// <summary>
        /// A field without a value throws MxInvalidCastException, and a value with no key code
        /// throws MxNotSupportedException. Only a converted code is ever sent as a parameter.
        /// </summary>
        public override void WriteFrom(Action<int, object> param, IValue value)
        {
            RefIntegerField refIntField = value as RefIntegerField;
            if (refIntField.HasValue)
            {
                string hashKey = RecentEntrySchema.RecentEntryTypeSchema.GetTypeKeyCode(refIntField.Value);
                if (hashKey != null)
                {
                    param(BoundColumn.Ordinal, SecureRecordBase.DataColumn.BoxStringOrNull(hashKey, BoundColumn));
                    return;
                }
                throw new MxNotSupportedException(ErrorCode.SetInt32KeyFunction, ErrorCode.ConvertKeyFailed, refIntField.Value.ToString());
            }
            throw new MxInvalidCastException(ErrorCode.Developer, refIntField);
        }

        public override void Remap(SqlClauseBuilder query, SecureRecordBase.NamedSource core, Func<string, string> translate = null)
        {
            BoundColumn = query.ResolveFieldReference(core, BoundColumn, translate);
        }
    }

    /// <summary>
    /// Stores an entity type as its key code and substitutes DefaultValue, initially AddressBook,
    /// for a missing value on read and on nullable write. Setting DefaultValue to null turns the
    /// fallback off, so those cases throw instead.
    /// </summary>
    internal class DefaultedRefIntegerBinding : SecureRecordBase.ColumnBinding
    {
        private System.Nullable<int> defaultValue;
        protected SecureRecordBase.DataColumn BoundColumn;

        public SecureRecordBase.DataColumn Column
        {
            get { return BoundColumn; }
        }

        public System.Nullable<int> DefaultValue
        {
            get { return defaultValue; }
            set { this.defaultValue = value; }
        }

        public DefaultedRefIntegerBinding(string code, SecureRecordBase.DataColumn column)
            : base(code)
        {
            this.BoundColumn = column;
            DefaultValue = (int)EntityType.AddressBook;
        }

        /// <summary>
        /// DBNull falls back to DefaultValue. A non-null code is converted with KeyCode2EntityType,
        /// and a result of EntityType.Any is treated as unknown and throws MxNotSupportedException.
        /// </summary>
        public override void ReadInto(Func<int, object> reader, IValue value)
        {
            RefIntegerField refIntField = value as RefIntegerField;
            object type = reader(BoundColumn.Ordinal);
            if (!DBNull.Value.Equals(type))
            {
                string typeCode = SecureRecordBase.DataColumn.ToStringOrDefault(type, null);
                int entityType = RecentEntrySchema.KeyCode2EntityType(typeCode);
                if (entityType != (int)EntityType.Any)
                {
                    refIntField.Value = entityType;
                }
                else
                {
                    throw new MxNotSupportedException(ErrorCode.UnregisteredFieldType, ErrorCode.IsNotInt32Key, typeCode);
                }
            }
            else if (DefaultValue != null)
            {
                refIntField.Value = (int)DefaultValue.Value;
            }
            else
            {
                throw new MxInvalidCastException(type, ErrorCode.InvalidNumber, null);
            }
        }

        /// <summary>
        /// Tried in order: a set value is written as its key code, and a value with no code throws.
        /// Without a value, a non-nullable schema throws. A nullable schema writes the default's
        /// key code, or throws ColumnNotNullable when no default is set.
        /// </summary>
        public override void WriteFrom(Action<int, object> param, IValue value)
        {
            RefIntegerField refIntField = value as RefIntegerField;
            if (refIntField.HasValue)
            {
                string code = RecentEntrySchema.EntityType2KeyCode(refIntField.Value);               // Convert to the long key string
                if (code != null)
                {
                    param(BoundColumn.Ordinal, SecureRecordBase.DataColumn.BoxStringOrNull(code, BoundColumn));
                }
                else
                {
                    throw new MxNotSupportedException(ErrorCode.UnsupportedItemType, ErrorCode.ParseEntityTypeFailed, refIntField.Value.ToString());
                }
            }
            else if (!refIntField.Schema.Nullable)
            {
                throw new MxInvalidCastException(ErrorCode.Developer, refIntField);
            }
            else if (DefaultValue != null)
            {
                // Convert to the long key string
                param(BoundColumn.Ordinal, SecureRecordBase.DataColumn.BoxStringOrNull(RecentEntrySchema.EntityType2KeyCode(DefaultValue.Value), BoundColumn));
            }
            else
            {
                throw new MxInvalidCastException(ErrorCode.ColumnNotNullable, refIntField);
            }
        }

        public override void Remap(SqlClauseBuilder query, SecureRecordBase.NamedSource core, Func<string, string> translate = null)
        {
            BoundColumn = query.ResolveFieldReference(core, BoundColumn, translate);
        }
    }
}
