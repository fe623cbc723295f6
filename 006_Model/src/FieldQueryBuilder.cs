/*
 * Builds the SQL that reads key-field definition records and maps each returned column into a
 * model field. FieldQueryBuilder extends QueryBuilderBase in four ways: it renames some column
 * aliases, adds computed columns, chooses a column binding for each field code, and puts three
 * fixed conditions in front of any caller clause, followed by a user filter unless Context.ImGod
 * is set. Three nested bindings then read the rows. EntityTypeColumnMapping turns a stored
 * related-to value into an entity type, and ClauseColumnMapping turns a condition code into a
 * logical clause. GroupEnumColumnMapping runs a second query for each row and folds that query's
 * rows into groups of elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.Xml.Linq;
using Valraria.Model;
using static Valraria.Model.KeyFieldDefinitionObject;
using Access = Valraria.Model.Access;
using Query = Valraria.Model.Query;

internal class FieldQueryBuilder : QueryBuilderBase
{

    /// <summary>
    /// All three arguments go to the base constructor, and localeId is "KFL" when the caller leaves
    /// it out.
    /// </summary>
    public FieldQueryBuilder(IAccessContext context, SqlCommand command, string localeId = "KFL")
        : base(context, command, localeId)
    {
    }

    #region Extended base

    /// <summary>
    /// Compares the alias case-insensitively with two fixed names. The first name resolves to
    /// itself, and the second is swapped for another column name. Any other alias goes to the base
    /// resolver. The swap is how an alias of string 44003 reaches the second branch of CreateField,
    /// which tests for string 43960.
    /// </summary>
    protected override string ResolveColumnName(string alias)
    {
        if (ModelHelpers.CaselessSysEqual(alias, StringTableLoader.GetString(134528)))
        {
            return StringTableLoader.GetString(134528);
        }
        else if (ModelHelpers.CaselessSysEqual(alias, StringTableLoader.GetString(44003)))
        {
            return StringTableLoader.GetString(43960);
        }
        return base.ResolveColumnName(alias);
    }

    /// <summary>
    /// Seven field codes are tested in order, and the first match returns a fixed column
    /// expression. Every other field goes through ResolveColumnName with its code ID, so the
    /// renames made there also apply here.
    /// </summary>
    protected override string FormatValue(MxFieldSchema field)
    {
        if (field.Code.Equals(StringTableLoader.GetString(16879)))
        {
            return StringTableLoader.GetString(154341);
        }
        else if (field.Code.Equals(StringTableLoader.GetString(52191)))
        {
            return StringTableLoader.GetString(82741);
        }
        else if (field.Code.Equals(StringTableLoader.GetString(89460)))
        {
            return StringTableLoader.GetString(107436);
        }
        else if (field.Code.Equals(StringTableLoader.GetString(17891)))
        {
            return StringTableLoader.GetString(87391);
        }
        else if (field.Code.Equals(StringTableLoader.GetString(29687)))
        {
            return StringTableLoader.GetString(107402);
        }
        else if (field.Code.Equals(StringTableLoader.GetString(17705)))
        {
            return StringTableLoader.GetString(33485);
        }
        else if (field.Code.Equals(StringTableLoader.GetString(17713)))
        {
            return StringTableLoader.GetString(34478);
        }
        else
        {
            return ResolveColumnName(field.Code.ID);
        }
    }

    /// <summary>
    /// Creates the two computed columns. Each branch first gets or creates a source field under a
    /// fixed name, passing a factory that builds the source when it is absent. The first branch
    /// wraps the source's AliasOrName in a format and returns a table-less VarChar column of length
    /// 8000. The second returns a VarChar column of length 80 bound directly to the source.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string alias, int ordinal)
    {
        if (alias == StringTableLoader.GetString(134528))
        {
            // The factory is CreateMiscColumn, which receives the name that GetOrCreateField
            // passes to it.
            var source = GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(134467), name => CreateMiscColumn(name));
            return new SecureRecordBase.TablelessDataColumn(
                string.Format(StringTableLoader.GetString(134543), source.AliasOrName),
                StringTableLoader.GetString(134528), ordinal, SqlDbType.VarChar, true, 8000);
        }
        else if (alias == StringTableLoader.GetString(43960))
        {
            // The source here is a named column over string 33485, which is the same string
            // FormatValue returns for field code 17705.
            var source = GetOrCreateField<SecureRecordBase.TypedAliasedName>(StringTableLoader.GetString(43150), name => CreateNamedColumn(name, StringTableLoader.GetString(33485)));
            return new SecureRecordBase.DataColumn(
                source,
                StringTableLoader.GetString(43152), ordinal, SqlDbType.VarChar, false, 80);
        }
        // Any other alias is left to the base class.
        return base.CreateField(alias, ordinal);
    }

    /// <summary>
    /// Returns a TypedAliasedName whose expression fills a format with the given name and then the
    /// current ClauseContext's AliasOrName. The name is "MISC" when no argument is given.
    /// CreateField also uses this method as a factory.
    /// </summary>
    public SecureRecordBase.TypedAliasedName CreateMiscColumn(string name = "MISC")
    {
        return new SecureRecordBase.TypedAliasedName(
            StringTableLoader.GetString(43079),
            StringTableLoader.GetString(134472),
            name,
            string.Format(StringTableLoader.GetString(134488), name, ClauseContext.AliasOrName));
    }

    /// <summary>
    /// Has the same shape as CreateMiscColumn but a different second part. Its format takes the
    /// context alias, the name and the column, in that order.
    /// </summary>
    protected SecureRecordBase.TypedAliasedName CreateNamedColumn(string name, string column)
    {
        return new SecureRecordBase.TypedAliasedName(
            StringTableLoader.GetString(43079),
            StringTableLoader.GetString(43081),
            name,
            string.Format(StringTableLoader.GetString(43103), ClauseContext.AliasOrName, name, column));
    }

    /// <summary>
    /// Picks a binding by field code, and the first match wins. Each cast assumes the schema for
    /// that code has the matching type; any other type throws InvalidCastException. A null binding
    /// from the base class ends in NotImplementedException naming the code.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(MxFieldSchema field, IScope scope)
    {
        SecureRecordBase.ColumnBinding binding;
        if (field.Code.Equals(StringTableLoader.GetString(16879)))
        {
            binding = CreateInt32KeyAccessorDefault<KeyFieldDefinitionKey>((MxInt32KeySchema)field);
        }
        else if (field.Code.Equals(StringTableLoader.GetString(46708)))
        {
            binding = CreateInt32KeyAccessorDefault<KeyFieldListKey>((MxInt32KeySchema)field);
        }
        else if (field.Code.Any(new string[] { StringTableLoader.GetString(163305) }))
        {
            binding = CreateEntityTypeColumn((EntityTypeSchema)field);
        }
        else if (field.Code.Equals(StringTableLoader.GetString(16462)))
        {
            binding = CreateStringColumn((StringSchema)field);
        }
        else if (field.Code.Any(new string[] { StringTableLoader.GetString(134420) }))
        {
            binding = CreateClauseColumn((ClauseSchema)field);
        }
        else if (field.Code.Any(new string[] { StringTableLoader.GetString(134417) }))
        {
            // This branch returns at once. The mapping it returns is newly constructed and never
            // null, so skipping the null check below changes nothing.
            return CreateGroupEnumColumn((KeyFieldDefinitionSchema.GroupEnumSchema)field);
        }
        else
        {
            binding = base.ResolveFieldType(field, scope);
        }

        if (binding == null)
        {
            throw new NotImplementedException(string.Format(StringTableLoader.GetString(91100), field.Code));
        }
        return binding;
    }

    /// <summary>
    /// The accessor reads the field got or added under string 52229 and uses an empty string as its
    /// DefaultValue.
    /// </summary>
    internal SqlClauseBuilder.StringAccessor CreateStringColumn(StringSchema schema)
    {
        return new SqlClauseBuilder.StringAccessor(StringTableLoader.GetString(16462), GetOrAddField(StringTableLoader.GetString(52229), true))
        {
            DefaultValue = ""
        };
    }

    /// <summary>
    /// Adds the schema's own column and wraps it, so every read of that column goes through
    /// RelatedToEntityType.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateEntityTypeColumn(EntityTypeSchema schema)
    {
        return new EntityTypeColumnMapping(schema, GetOrAddFieldBySchema(schema, true));
    }

    /// <summary>
    /// Binds two columns. The first is read later as the condition code and the second as the
    /// description. Field name 154317 is also the third fixed condition in ToSqlWithOption and the
    /// related-to column of GroupEnumColumnMapping.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateClauseColumn(ClauseSchema schema)
    {
        return new ClauseColumnMapping(
            schema.Code.ID,
            GetOrAddField(StringTableLoader.GetString(154317), true),
            GetOrAddField(StringTableLoader.GetString(52229), true));
    }

    /// <summary>
    /// Passes Context along so each row read can run its own query. The three columns are given in
    /// the constructor's parameter order: type id, related-to, then extra data.
    /// </summary>
    internal SecureRecordBase.ColumnBinding CreateGroupEnumColumn(KeyFieldDefinitionSchema.GroupEnumSchema schema)
    {
        return new GroupEnumColumnMapping(
            Context,
            schema.Code.ID,
            GetOrAddField(StringTableLoader.GetString(87463), true),
            GetOrAddField(StringTableLoader.GetString(154317), true),
            GetOrAddField(StringTableLoader.GetString(134424), true));
    }

    #endregion

    /// <summary>
    /// Collects condition fragments in order. First come three fixed fragments, each formatted with
    /// the Name of a field that FindOrAddField returns. Next comes the base class's SQL for the
    /// clause, when there is one, and last the current user's filter unless Context.ImGod is true.
    /// JoinNonEmpty joins them with a fixed separator. For example, a null clause with ImGod set
    /// leaves only the three fixed fragments.
    /// </summary>
    public override string ToSqlWithOption(Query.Clause clause, Access.ReadOption readOption)
    {
        List<string> cs = new List<string>();
        cs.Add(string.Format(StringTableLoader.GetString(92465), FindOrAddField(StringTableLoader.GetString(134709)).Name));
        cs.Add(string.Format(StringTableLoader.GetString(80576), FindOrAddField(StringTableLoader.GetString(134691)).Name));
        cs.Add(string.Format(StringTableLoader.GetString(134439), FindOrAddField(StringTableLoader.GetString(154317)).Name));

        if (clause != null)
        {
            cs.Add(base.ToSqlWithOption(clause, readOption));
        }

        if (!Context.ImGod)
        {
            cs.Add(FormatUserFilter(Context.CurrentUserId));
        }

        return SqlClauseBuilder.JoinNonEmpty(StringTableLoader.GetString(34658), cs);
    }

    /// <summary>
    /// Field clauses whose code is 89460 go to AppendIntegerClause5, which casts them to
    /// IntegerClause, so any other clause type on that code throws InvalidCastException. All other
    /// field clauses use the base class.
    /// </summary>
    protected override void AppendFieldClause(StringBuilder builder, Query.FieldClause clause)
    {
        if (FieldCode.Equals(clause.Code.ID, StringTableLoader.GetString(89460)))
        {
            AppendIntegerClause5(builder, (Query.IntegerClause)clause);
            return;
        }
        base.AppendFieldClause(builder, clause);
    }

    /// <summary>
    /// Writes a condition on the column for string 107436, the same column FormatValue returns for
    /// code 89460. Each entity type value is turned into its related-to ids by
    /// EntityType2RelatedTo, and the ids are joined with a fixed separator. Operators 18245 and
    /// 18241 take the single Value. Operators 18253 and 18249 take the Items list and reuse the
    /// first two operators' formats, in that order. Any other operator throws QueryInvalidOperator.
    /// </summary>
    protected void AppendIntegerClause5(StringBuilder builder, Query.IntegerClause clause)
    {
        var column = FindOrAddField(StringTableLoader.GetString(107436));
        string op = clause.OP;
        string separator = StringTableLoader.GetString(30457);

        if (op == StringTableLoader.GetString(18245))
        {
            builder.AppendFormat(StringTableLoader.GetString(134443), column.Name,
                string.Join(separator, KeyFieldDefinitionSchema.EntityType2RelatedTo(clause.Value)));
            return;
        }
        if (op == StringTableLoader.GetString(18241))
        {
            builder.AppendFormat(StringTableLoader.GetString(134457), column.Name,
                string.Join(separator, KeyFieldDefinitionSchema.EntityType2RelatedTo(clause.Value)));
            return;
        }
        if (op == StringTableLoader.GetString(18253))
        {
            if (clause.HasValues)
            {
                // Ids from all items are joined in item order, and duplicates are kept. For
                // example, items mapping to [1, 2] and [5] give the ids 1, 2 and 5.
                var listIds = new List<int>();
                foreach (IntegerValue item in clause.Items)
                {
                    listIds.AddRange(KeyFieldDefinitionSchema.EntityType2RelatedTo(item.Value));
                }
                builder.AppendFormat(StringTableLoader.GetString(134443), column.Name, string.Join(separator, listIds));
                return;
            }
            // A list operator with no values is rejected instead of writing an empty list.
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, clause);
        }
        if (op == StringTableLoader.GetString(18249))
        {
            if (clause.HasValues)
            {
                var listIds = new List<int>();
                foreach (IntegerValue item in clause.Items)
                {
                    listIds.AddRange(KeyFieldDefinitionSchema.EntityType2RelatedTo(item.Value));
                }
                builder.AppendFormat(StringTableLoader.GetString(134457), column.Name, string.Join(separator, listIds));
                return;
            }
            throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, clause);
        }
        // Reached for any operator other than the four handled above.
        throw new ValrariaDataFieldQueryException(ErrorCode.QueryInvalidOperator, clause);
    }

    /// <summary>
    /// Fills a group-enum field for one record. It runs an extra query keyed on the record's type
    /// id and groups the rows that come back. The three entity schemas are built on first use and
    /// cached in the fields below, so a mapping reused across rows builds each schema at most once.
    /// </summary>
    internal class GroupEnumColumnMapping : SecureRecordBase.ColumnBinding
    {
        protected IAccessContext accessContext;
        protected AbEntrySchema abEntrySchema;
        protected OpportunitySchema opportunitySchema;
        protected CaseSchema caseSchema;

        /// <summary>
        /// These column properties have protected setters so Remap can point them at another
        /// source. ReadInto indexes the row reader with their ordinals.
        /// </summary>
        public SecureRecordBase.DataColumn colTypeId { get; protected set; }

        public SecureRecordBase.DataColumn colRelatedTo { get; protected set; }

        public SecureRecordBase.DataColumn colDataEx { get; protected set; }

        public GroupEnumColumnMapping(IAccessContext context, string code, SecureRecordBase.DataColumn typeId, SecureRecordBase.DataColumn relatedTo, SecureRecordBase.DataColumn dataEx)
            : base(code)
        {
            accessContext = context;
            colTypeId = typeId;
            colRelatedTo = relatedTo;
            colDataEx = dataEx;
        }

        /// <summary>
        /// The steps run in a fixed order. First the schema for the related-to value is found;
        /// ReadInt32 is given -1 as its default there. If no schema matches, the method returns
        /// before any XML parse or query. Next the optional XML in colDataEx is parsed, and a parse
        /// error is caught, leaving typeDef null so no group names are found. Last, a command with
        /// one parameter, the row's type id (default 0), is run and its rows are folded into the
        /// field. An error there is caught, so the field keeps whatever was added before the error.
        /// </summary>
        public override void ReadInto(Func<int, object> rdr, IValue property)
        {
            XDocument typeDef = null;
            var field = property as GroupEnumField;
            var schema = GetSchemaForEntityType(SecureRecordBase.DataColumn.ReadInt32(rdr, colRelatedTo, -1));
            if (schema == null)
            {
                return;
            }

            var xml = SecureRecordBase.DataColumn.ToStringOrDefault(rdr(colDataEx.Ordinal), null);
            if (xml != null)
            {
                try
                {
                    // The text is loaded through XmlDocument and then read into an XDocument
                    // through XmlNodeReader. MoveToContent skips any nodes before the root
                    // element, so XDocument.Load starts at the root.
                    var xdoc = new System.Xml.XmlDocument();
                    xdoc.LoadXml(xml);
                    using (var reader = new System.Xml.XmlNodeReader(xdoc))
                    {
                        reader.MoveToContent();
                        typeDef = XDocument.Load(reader);
                    }
                }
                catch { }
            }

            // Each call creates and disposes its own SqlRecordQuery and command, so every row read
            // runs a separate query.
            using (var conCx = new SqlRecordQuery(accessContext))
            {
                using (var cmd = conCx.Connection.CreateCommand())
                {
                    try
                    {
                        cmd.CommandText = string.Format(StringTableLoader.GetString(134347),
                            SqlClauseBuilder.AddParameterForField(cmd, colTypeId, SecureRecordBase.DataColumn.ReadInt32(rdr, colTypeId, 0), null));
                        BuildGroupEnumFields(field, schema, conCx.QueryObjectArrays(cmd), typeDef);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Folds ordered rows into GroupObject items, each holding ElementObject items. Columns
        /// read: 0 is the related-to code, 2 the type id, 3 the numeric id, 4 the text value and 5
        /// the parent sort key. A new group starts on the first row, whenever column 5 changes, or
        /// when a related-to-6 row finds a name in typeDef. A key that comes back after a different
        /// key starts a separate group.
        /// </summary>
        public void BuildGroupEnumFields(GroupEnumField Multiple, MxMultiValueSchema contextSchema, IEnumerable<object[]> rows, XDocument typeDef)
        {
            // Counts the related-to-6 rows within the current parent sort key. The count is the
            // position that FindXmlFieldValue looks up.
            int NThElement = 0;
            // Starting value for the previous key. The first row starts a group anyway, because
            // previousGroup is still null.
            int previousGroupId = 12344321;
            GroupObject previousGroup = null;
            foreach (object[] row in rows)
            {
                int iRELATEDTO = SecureRecordBase.DataColumn.ToInt32Value(row[0], 0);
                int iDATAEXPARENTSORT = SecureRecordBase.DataColumn.ToInt32Value(row[5], 0);
                // The reset comes before the lookup, so the first related-to-6 row of each key
                // looks up position 0.
                if (iDATAEXPARENTSORT != previousGroupId)
                    NThElement = 0;

                string myValue;
                bool isGroupName;

                // For example, rows with key 10 and related-to codes 6, 1, 6 look up (0, 10) and
                // then (1, 10). The row with code 1 skips the lookup and does not advance the
                // count.
                if (iRELATEDTO == 6)
                {
                    myValue = FindXmlFieldValue(typeDef, NThElement, iDATAEXPARENTSORT);
                    isGroupName = !string.IsNullOrEmpty(myValue);
                    NThElement++;
                }
                else
                {
                    myValue = null;
                    isGroupName = false;
                }

                // A group is added to Multiple only when a new one replaces it, and the last group
                // is added after the loop, so each group created is added exactly once.
                if (previousGroup == null || iDATAEXPARENTSORT != previousGroupId || isGroupName)
                {
                    if (previousGroup != null)
                    {
                        Multiple.Add(previousGroup);
                    }

                    previousGroup = Multiple.Schema.Item.CreateObject<GroupObject>();
                    // The name stays null for groups that a named row did not start.
                    previousGroup.Property<StringValue>(StringTableLoader.GetString(17855)).Value = myValue;
                    // Recording the key here stops the next row with the same key from opening
                    // another group.
                    if (iDATAEXPARENTSORT != previousGroupId)
                        previousGroupId = iDATAEXPARENTSORT;
                    // A named row only opens its group and adds no element.
                    if (isGroupName) continue;
                }

                var currentElementField = previousGroup.Property<ElementEnumField>(StringTableLoader.GetString(131269));
                var element = currentElementField.Schema.Item.CreateObject<ElementObject>();
                // A related-to-6 row that gets this far found no name, so it adds an element with
                // none of the properties below set.
                if (iRELATEDTO != 6)
                {
                    int typeid = SecureRecordBase.DataColumn.ToInt32Value(row[2], 0);
                    int iNumericId = SecureRecordBase.DataColumn.ToInt32Value(row[3], 0);
                    string rawFieldId, myNumricId;
                    // Rows whose code cannot be resolved, or whose field is not in the context
                    // schema, are skipped, and the element created above is dropped.
                    if (!TryResolveFieldCode(iRELATEDTO, typeid, iNumericId, out rawFieldId, out myNumricId)) continue;
                    MxFieldSchema fieldSchema = GetFieldSchema(contextSchema, rawFieldId);
                    if (fieldSchema == null)
                    {
                        continue;
                    }

                    string fid = fieldSchema.Code.FID;
                    // When the lookup gives a secondary id, it is appended to the FID after a
                    // fixed separator. The combined text is the code assigned to the element.
                    if (myNumricId != null)
                        fid = fid + StringTableLoader.GetString(17961) + myNumricId;

                    element.Property<FieldCodeKey>(StringTableLoader.GetString(89425)).Assign(fid);
                    element.Property<SchemaObject>(StringTableLoader.GetString(62566)).AssignFieldSchema(fieldSchema);
                    // The text in column 4 becomes the element's value, or null when the column
                    // has none.
                    element.Property<StringValue>(StringTableLoader.GetString(52229)).Value = SecureRecordBase.DataColumn.ToStringOrDefault(row[4], null);
                }
                currentElementField.Add(element);
            }

            if (previousGroup != null)
            {
                Multiple.Add(previousGroup);
            }
        }

        /// <summary>
        /// Dispatches on the related-to code. Code 0 converts a nonzero numeric id through
        /// UdfDefinitionRecord.TypeId2Code. Codes 1, 2 and 5 look typeId up in their own tables,
        /// and any other code fails. On failure both outputs are null, except that tables 1 and 2
        /// can set a secondary id. For example, relatedTo 0 with numericId 0 returns false, and
        /// relatedTo 2 with typeId 40 returns both a code and a secondary id.
        /// </summary>
        public bool TryResolveFieldCode(int relatedTo, int typeId, int numericId, out string FID, out string nsFID)
        {
            switch (relatedTo)
            {
                case 0: //UDF
                    FID = null;
                    nsFID = null;
                    if (numericId == 0)
                    {
                        return false;
                    }
                    FID = Access.UdfDefinitionRecord.TypeId2Code(numericId);
                    return true;
                case 1:
                    return TryGetPrimaryFieldCode(typeId, out FID, out nsFID);
                case 2:
                    return TryGetOpportunityFieldCode(typeId, out FID, out nsFID);
                case 5:
                    return TryGetCaseFieldCode(typeId, out FID, out nsFID);
                default:
                    FID = null;
                    nsFID = null;
                    return false;
            }
        }

        /// <summary>
        /// Looks the id up through the parent schema's indexer. BuildGroupEnumFields skips the row
        /// when this returns null.
        /// </summary>
        public MxFieldSchema GetFieldSchema(MxMultiValueSchema parent, string fieldId)
        {
            return parent[fieldId];
        }

        /// <summary>
        /// Turns the related-to value into an EntityType through RelatedToEntityType. Three types
        /// get a schema that is built once and then cached, and CreateAllProperties(true) runs only
        /// when the schema is created. Any other type gives null, and ReadInto then leaves the
        /// field unchanged.
        /// </summary>
        public MxMultiValueSchema GetSchemaForEntityType(int entityId)
        {
            int relatedToType = KeyFieldDefinitionSchema.RelatedToEntityType(entityId);
            switch ((EntityType)relatedToType)
            {
                case EntityType.AddressBook:
                    if (abEntrySchema == null)
                    {
                        abEntrySchema = new AbEntrySchema(accessContext, new FieldCode(StringTableLoader.GetString(25961)), ClientType.AbEntry);
                        abEntrySchema.CreateAllProperties(true);
                    }
                    return abEntrySchema;

                case EntityType.Opportunity:
                    if (opportunitySchema == null)
                    {
                        opportunitySchema = new OpportunitySchema(accessContext, new FieldCode(StringTableLoader.GetString(25659)));
                        opportunitySchema.CreateAllProperties(true);
                    }
                    return opportunitySchema;

                case EntityType.CustomerService:
                    if (caseSchema == null)
                    {
                        caseSchema = new CaseSchema(accessContext, new FieldCode(StringTableLoader.GetString(25822)));
                        caseSchema.CreateAllProperties(true);
                    }
                    return caseSchema;
            }
            return null;
        }

        /// <summary>
        /// Maps type ids 1 to 10 to field codes. Types 1 and 2 share a code, and only type 2 also
        /// sets a secondary id. Any other id returns false with FID null.
        /// </summary>
        public static bool TryGetPrimaryFieldCode(int intType, out string FID, out string nsFID)
        {
            nsFID = null;
            switch (intType)
            {
                case 1:
                    FID = StringTableLoader.GetString(16533);
                    break;
                case 2:
                    FID = StringTableLoader.GetString(16533);
                    nsFID = StringTableLoader.GetString(28560);
                    break;
                case 3:
                    FID = StringTableLoader.GetString(11846);
                    break;
                case 4:
                    FID = StringTableLoader.GetString(54675);
                    break;
                case 5:
                    FID = StringTableLoader.GetString(11748);
                    break;
                case 6:
                    FID = StringTableLoader.GetString(11848);
                    break;
                case 7:
                    FID = StringTableLoader.GetString(36840);
                    break;
                case 8:
                    FID = StringTableLoader.GetString(36856);
                    break;
                case 9:
                    FID = StringTableLoader.GetString(54715);
                    break;
                case 10:
                    FID = StringTableLoader.GetString(16684);
                    break;
                default:
                    FID = null;
                    break;
            }
            return FID != null;
        }

        /// <summary>
        /// Maps a sparse set of type ids, so gaps such as 2 to 10, 19 and 24 return false. Types 16
        /// and 25 give the same code, and only type 40 sets a secondary id.
        /// </summary>
        public static bool TryGetOpportunityFieldCode(int intType, out string FID, out string nsFID)
        {
            nsFID = null;
            switch (intType)
            {
                case 1:
                    FID = StringTableLoader.GetString(16533);
                    break;
                case 11:
                    FID = StringTableLoader.GetString(16566);
                    break;
                case 12:
                    FID = StringTableLoader.GetString(16642);
                    break;
                case 13:
                    FID = StringTableLoader.GetString(28584);
                    break;
                case 14:
                    FID = StringTableLoader.GetString(28132);
                    break;
                case 15:
                    FID = StringTableLoader.GetString(28594);
                    break;
                case 16:
                    FID = StringTableLoader.GetString(28602);
                    break;
                case 17:
                    FID = StringTableLoader.GetString(28492);
                    break;
                case 18:
                    FID = StringTableLoader.GetString(28502);
                    break;
                case 20:
                    FID = StringTableLoader.GetString(30899);
                    break;
                case 21:
                    FID = StringTableLoader.GetString(16539);
                    break;
                case 22:
                    FID = StringTableLoader.GetString(18395);
                    break;
                case 23:
                    FID = StringTableLoader.GetString(28536);
                    break;
                case 25:
                    FID = StringTableLoader.GetString(28602);
                    break;
                case 30:
                    FID = StringTableLoader.GetString(17609);
                    break;
                case 33:
                    FID = StringTableLoader.GetString(28691);
                    break;
                case 35:
                    FID = StringTableLoader.GetString(16762);
                    break;
                case 36:
                    FID = StringTableLoader.GetString(28475);
                    break;
                case 40:
                    FID = StringTableLoader.GetString(30792);
                    nsFID = StringTableLoader.GetString(18390);
                    break;
                case 52:
                    FID = StringTableLoader.GetString(32073);
                    break;
                case 53:
                    FID = StringTableLoader.GetString(32064);
                    break;
                case 57:
                    FID = StringTableLoader.GetString(30904);
                    break;
                default:
                    FID = null;
                    break;
            }
            return FID != null;
        }

        /// <summary>
        /// No case sets a secondary id, so nsFID is always null here. Several codes appear in the
        /// other tables too; for example, type 1 here gives the same code as type 11 in
        /// TryGetOpportunityFieldCode.
        /// </summary>
        public static bool TryGetCaseFieldCode(int intType, out string FID, out string nsFID)
        {
            nsFID = null;
            switch (intType)
            {
                case 1:
                    FID = StringTableLoader.GetString(16566);
                    break;
                case 2:
                    FID = StringTableLoader.GetString(31943);
                    break;
                case 3:
                    FID = StringTableLoader.GetString(29369);
                    break;
                case 4:
                    FID = StringTableLoader.GetString(16571);
                    break;
                case 5:
                    FID = StringTableLoader.GetString(28691);
                    break;
                case 6:
                    FID = StringTableLoader.GetString(28698);
                    break;
                case 7:
                    FID = StringTableLoader.GetString(32064);
                    break;
                case 10:
                    FID = StringTableLoader.GetString(29366);
                    break;
                case 13:
                    FID = StringTableLoader.GetString(17606);
                    break;
                case 16:
                    FID = StringTableLoader.GetString(32036);
                    break;
                case 17:
                    FID = StringTableLoader.GetString(28693);
                    break;
                case 18:
                    FID = StringTableLoader.GetString(18395);
                    break;
                case 19:
                    FID = StringTableLoader.GetString(29271);
                    break;
                case 26:
                    FID = StringTableLoader.GetString(29435);
                    break;
                case 27:
                    FID = StringTableLoader.GetString(32073);
                    break;
                case 29:
                    FID = StringTableLoader.GetString(16762);
                    break;
                case 30:
                    FID = StringTableLoader.GetString(29292);
                    break;
                case 31:
                    FID = StringTableLoader.GetString(17609);
                    break;
                case 32:
                    FID = StringTableLoader.GetString(29250);
                    break;
                case 33:
                    FID = StringTableLoader.GetString(29329);
                    break;
                case 34:
                    FID = StringTableLoader.GetString(16642);
                    break;
                default:
                    FID = null;
                    break;
            }
            return FID != null;
        }

        /// <summary>
        /// Finds the first element with a fixed name whose two integer attributes equal iID and
        /// iTYPEID, and returns a third attribute's text, or null when that attribute is absent. An
        /// element that lacks either integer attribute makes the int cast throw, and the catch then
        /// returns null even if a later element would match. A null typeDef or no match also gives
        /// null.
        /// </summary>
        public static string FindXmlFieldValue(XDocument typeDef, int iID, int iTYPEID)
        {
            if (typeDef == null)
            {
                return null;
            }
            try
            {
                var item = typeDef.Descendants(StringTableLoader.GetString(131277)).FirstOrDefault(n =>
                    (int)n.Attribute(StringTableLoader.GetString(131287)) == iID &&
                    (int)n.Attribute(StringTableLoader.GetString(131283)) == iTYPEID);
                if (item != null)
                {
                    return (string)item.Attribute(StringTableLoader.GetString(34287));
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Rebinds all three columns through ResolveFieldReference, so ReadInto uses ordinals from
        /// the new source.
        /// </summary>
        public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> nameMapper = null)
        {
            colTypeId = builder.ResolveFieldReference(source, colTypeId, nameMapper);
            colRelatedTo = builder.ResolveFieldReference(source, colRelatedTo, nameMapper);
            colDataEx = builder.ResolveFieldReference(source, colDataEx, nameMapper);
        }
    }

    /// <summary>
    /// Converts the stored related-to value with RelatedToEntityType and writes the result to a
    /// RefIntegerField.
    /// </summary>
    internal class EntityTypeColumnMapping : SqlClauseBuilder.ColumnValueWriter
    {
        public EntityTypeColumnMapping(EntityTypeSchema schema, SecureRecordBase.DataColumn column)
            : base(schema, column)
        {
            // With this default, a DBNull column reads as 1. The throw in ReadInto runs only when
            // DefaultValue has no value.
            DefaultValue = new Nullable<int>(1);
        }

        public override void ReadInto(Func<int, object> rdr, IValue property)
        {
            var field = property as RefIntegerField;
            object databaseValue = rdr(Column.Ordinal);
            if (!DBNull.Value.Equals(databaseValue))
            {
                field.Value = KeyFieldDefinitionSchema.RelatedToEntityType(SecureRecordBase.DataColumn.ToInt32Value(databaseValue, null));
            }
            else if (DefaultValue.HasValue)
            {
                field.Value = DefaultValue.Value;
            }
            else
                throw new MxInvalidCastException(databaseValue, StringTableLoader.GetString(116713), null);
        }
    }

    /// <summary>
    /// Rebuilds a stored condition as a LogicalClause holding a string clause and a boolean clause.
    /// Both clauses use operator string 18245, and each gets its own freshly built schema.
    /// </summary>
    internal class ClauseColumnMapping : SecureRecordBase.ColumnBinding
    {
        public SecureRecordBase.DataColumn Column { get; protected set; }

        public SecureRecordBase.DataColumn ColumnDescription { get; protected set; }

        public ClauseColumnMapping(string code, SecureRecordBase.DataColumn column, SecureRecordBase.DataColumn columnDescription)
            : base(code)
        {
            Column = column;
            ColumnDescription = columnDescription;
        }

        public override void ReadInto(Func<int, object> rdr, IValue property)
        {
            // The code is read with -1 as its default. A code outside 0 to 5 reaches the default
            // case and clears the field.
            int conditionType = SecureRecordBase.DataColumn.ToInt32Value(rdr(Column.Ordinal), -1);
            string description = SecureRecordBase.DataColumn.ToStringOrDefault(rdr(ColumnDescription.Ordinal), null);
            var field = property as ClauseField;
            var valueSchema = new StringSchema(field.Schema.AContext, new FieldCode(StringTableLoader.GetString(131290)));
            var flagSchema = new BooleanSchema(field.Schema.AContext, new FieldCode(StringTableLoader.GetString(131304)));
            var value = valueSchema.CreateObject<StringValue>();

            // The description is checked before the code switch, so a matching description clears
            // the field whatever the code is.
            if (ModelHelpers.CaselessSysEqual(description, StringTableLoader.GetString(131326)))
            {
                field.Clear();
                return;
            }

            bool flag;
            // Codes 0 to 5 form pairs. Each pair shares one string value, the even code sets the
            // flag true and the odd code sets it false. For example, code 3 gives the second
            // pair's value with the flag false.
            switch (conditionType)
            {
                case 0:
                    value.Value = StringTableLoader.GetString(16751);
                    flag = true;
                    break;
                case 1:
                    value.Value = StringTableLoader.GetString(16751);
                    flag = false;
                    break;
                case 2:
                    value.Value = StringTableLoader.GetString(16759);
                    flag = true;
                    break;
                case 3:
                    value.Value = StringTableLoader.GetString(16759);
                    flag = false;
                    break;
                case 4:
                    value.Value = StringTableLoader.GetString(16762);
                    flag = true;
                    break;
                case 5:
                    value.Value = StringTableLoader.GetString(16762);
                    flag = false;
                    break;
                default:
                    field.Clear();
                    return;
            }

            field.Value = new Query.LogicalClause(StringTableLoader.GetString(39371), new Query.Clause[]
            {
                new Query.StringClause(StringTableLoader.GetString(18245), valueSchema, value),
                new Query.BooleanClause(StringTableLoader.GetString(18245), flagSchema, flag)
            });
        }

        /// <summary>
        /// Rebinds both columns to the new source, so ReadInto reads them at the remapped ordinals.
        /// </summary>
        public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, Func<string, string> nameMapper = null)
        {
            Column = builder.ResolveFieldReference(source, Column, nameMapper);
            ColumnDescription = builder.ResolveFieldReference(source, ColumnDescription, nameMapper);
        }
    }
}
