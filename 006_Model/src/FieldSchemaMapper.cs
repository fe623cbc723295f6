/*
 * Maps the fields of a configuration record onto SQL columns of one table, building on
 * SqlClauseBuilder. ResolveFieldType turns each schema code into a nested binding (key, string,
 * hyperlink or JSON attribute mapping), or defers to the base class. Each binding gets its columns
 * through GetOrAddField, and CreateField gives each physical column its SqlDbType and size.
 * ResolveColumnName and FormatValue turn logical names and schema codes into physical column
 * names, and OnBeforeBuild registers the columns a query needs. All of these methods work from one
 * shared set of column names, so adding a column means extending ResolveColumnName, CreateField,
 * OnBeforeBuild and usually FormatValue together.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

internal class FieldSchemaMapper : SqlClauseBuilder {
    /// <summary>
    /// Checks run in order and the first match wins. An exact Equals match selects the key binding.
    /// After that, three Any tests select the string, hyperlink and attribute-mapping bindings.
    /// Each of those branches casts the schema to the concrete type it expects, so a mismatched
    /// schema type throws InvalidCastException. An unmatched code goes to the base resolver.
    /// </summary>
    internal override SecureRecordBase.ColumnBinding ResolveFieldType(Valraria.Model.MxFieldSchema schema, Valraria.Model.IScope scope) {
        if (schema.Code.Equals((object)StringTableLoader.GetString(16879))) {
            return CreateKeyField();
        }
        if (schema.Code.Any(new string[] { StringTableLoader.GetString(147175) })) {
            return CreateStringField((Valraria.Model.StringSchema)schema, scope);
        }
        if (schema.Code.Any(new string[] { StringTableLoader.GetString(147176) })) {
            return CreateHyperlinkField((Valraria.Model.HyperlinkSchema)schema, scope);
        }
        if (schema.Code.Any(new string[] { StringTableLoader.GetString(147187) })) {
            return CreateAttributeMappingField((Valraria.Model.SAML2ConfigSchema.AttributeMapingEnumSchema)schema, scope);
        }
        return base.ResolveFieldType(schema, scope);
    }
    /// <summary>
    /// The key binding reads and writes one integer column. The entry passed to GetOrAddField is
    /// the same one ResolveColumnName maps to the key column, which CreateField types as Int with
    /// size -1.
    /// </summary>
    internal KeyField2 CreateKeyField() {
        return new KeyField2(StringTableLoader.GetString(16533)) {
            KeyColumn = GetOrAddField(StringTableLoader.GetString(46830), true),
        };
    }
    /// <summary>
    /// The first column becomes Column and supplies the URL in HyperlinkField.ReadInto. The second
    /// supplies the link text; it is the same column that CreateStringField binds.
    /// </summary>
    private SecureRecordBase.ColumnBinding CreateHyperlinkField(Valraria.Model.HyperlinkSchema schema, Valraria.Model.IScope scope) {
        return new HyperlinkField(schema, GetOrAddField(StringTableLoader.GetString(147077), true), GetOrAddField(StringTableLoader.GetString(147164), true), scope);
    }
    /// <summary>
    /// The binding is named by the schema code's ID, not by the column, and reads the column that
    /// hyperlinks also use for their text.
    /// </summary>
    private SecureRecordBase.ColumnBinding CreateStringField(Valraria.Model.StringSchema schema, Valraria.Model.IScope scope) {
        return new StringField(schema.Code.ID, GetOrAddField(StringTableLoader.GetString(147164), true), scope);
    }
    /// <summary>
    /// The entry passed to GetOrAddField is the one ResolveColumnName maps to the attribute-mapping
    /// column, which CreateField types as VarChar with size 1024. The whole list of mappings is
    /// stored as a single JSON string in that column.
    /// </summary>
    private SecureRecordBase.ColumnBinding CreateAttributeMappingField(Valraria.Model.SAML2ConfigSchema.AttributeMapingEnumSchema schema, Valraria.Model.IScope scope) {
        return new AttributeMappingField(schema.Code.ID, GetOrAddField(StringTableLoader.GetString(147187), true), scope);
    }
    /// <summary>
    /// Context and command go unchanged to SqlClauseBuilder together with a fixed table-string
    /// entry. The alias defaults to "S" when a caller omits it.
    /// </summary>
    public FieldSchemaMapper(Valraria.Model.IAccessContext context, System.Data.SqlClient.SqlCommand command, string alias = "S") : base(context, command, StringTableLoader.GetString(147087), alias) {
    }
    /// <summary>
    /// Maps a physical column name to a SqlDbType, a boolean flag and a size, with -1 passed for
    /// Int, SmallInt, DateTime and the two open-length VarChar columns. Every name
    /// ResolveColumnName can return has a branch here. A name with no branch throws
    /// NotImplementedException, with the name formatted into the message.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(string name, int ordinal) {
        if (name == StringTableLoader.GetString(33363) || name == StringTableLoader.GetString(93184)) {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, System.Data.SqlDbType.Int, false, -1);
        }
        if (name == StringTableLoader.GetString(31392)) {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, System.Data.SqlDbType.SmallInt, false, -1);
        }
        if (name == StringTableLoader.GetString(31355) || name == StringTableLoader.GetString(147100)) {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, System.Data.SqlDbType.VarChar, false, 1024);
        }
        if (name == StringTableLoader.GetString(147099)) {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, System.Data.SqlDbType.VarChar, false, 255);
        }
        if (name == StringTableLoader.GetString(147077) || name == StringTableLoader.GetString(147116)) {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, System.Data.SqlDbType.VarChar, false, 2048);
        }
        if (name == StringTableLoader.GetString(147126) || name == StringTableLoader.GetString(147128)) {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, System.Data.SqlDbType.VarChar, true, 2048);
        }
        if (name == StringTableLoader.GetString(147011)) {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, System.Data.SqlDbType.VarChar, true, -1);
        }
        if (name == StringTableLoader.GetString(147027)) {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, System.Data.SqlDbType.VarChar, true, 32);
        }
        if (name == StringTableLoader.GetString(31376)) {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, System.Data.SqlDbType.VarChar, false, 16);
        }
        if (name == StringTableLoader.GetString(147164) || name == StringTableLoader.GetString(147055)) {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, System.Data.SqlDbType.VarChar, false, 255);
        }
        if (name == StringTableLoader.GetString(147063)) {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, System.Data.SqlDbType.VarChar, true, -1);
        }
        if (name == StringTableLoader.GetString(33485) || name == StringTableLoader.GetString(70255)) {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, System.Data.SqlDbType.VarChar, false, 12);
        }
        if (name == StringTableLoader.GetString(33707) || name == StringTableLoader.GetString(33634)) {
            return new SecureRecordBase.DataColumn(ClauseContext, name, ordinal, System.Data.SqlDbType.DateTime, false, -1);
        }
        throw new System.NotImplementedException(string.Format(StringTableLoader.GetString(43183), name));
    }

    /// <summary>
    /// The schema is ignored, so the column type depends only on the name, and two schemas that
    /// share a column name get identical column definitions.
    /// </summary>
    protected override SecureRecordBase.DataColumn CreateField(Valraria.Model.MxFieldSchema schema, string name, int ordinal) {
        return CreateField(name, ordinal);
    }
    /// <summary>
    /// The name is lower-cased with ModelHelpers.ToSysLower before comparison, so callers may pass
    /// any casing that function folds. Several pairs of logical names share one physical column;
    /// for example, both entries in the branch below resolve to the same column. An unknown name
    /// returns null rather than throwing.
    /// </summary>
    protected override string ResolveColumnName(string name) {
        string lower = Valraria.Model.ModelHelpers.ToSysLower(name);
        if (lower == StringTableLoader.GetString(46830)) {
            return StringTableLoader.GetString(33363);
        }
        if (lower == StringTableLoader.GetString(29187) || lower == StringTableLoader.GetString(93354)) {
            return StringTableLoader.GetString(93184);
        }
        if (lower == StringTableLoader.GetString(146960)) {
            return StringTableLoader.GetString(147100);
        }
        if (lower == StringTableLoader.GetString(146975)) {
            return StringTableLoader.GetString(147099);
        }
        if (lower == StringTableLoader.GetString(146957) || lower == StringTableLoader.GetString(147175)) {
            return StringTableLoader.GetString(147164);
        }
        if (lower == StringTableLoader.GetString(146976)) {
            return StringTableLoader.GetString(147116);
        }
        if (lower == StringTableLoader.GetString(146986)) {
            return StringTableLoader.GetString(147128);
        }
        if (lower == StringTableLoader.GetString(147005)) {
            return StringTableLoader.GetString(147011);
        }
        if (lower == StringTableLoader.GetString(146893)) {
            return StringTableLoader.GetString(147077);
        }
        if (lower == StringTableLoader.GetString(146903)) {
            return StringTableLoader.GetString(147126);
        }
        if (lower == StringTableLoader.GetString(146905)) {
            return StringTableLoader.GetString(147027);
        }
        if (lower == StringTableLoader.GetString(146933)) {
            return StringTableLoader.GetString(147063);
        }
        if (lower == StringTableLoader.GetString(146819)) {
            return StringTableLoader.GetString(31392);
        }
        if (lower == StringTableLoader.GetString(146832)) {
            return StringTableLoader.GetString(31376);
        }
        if (lower == StringTableLoader.GetString(147187)) {
            return StringTableLoader.GetString(31355);
        }
        if (lower == StringTableLoader.GetString(46192)) {
            return StringTableLoader.GetString(33707);
        }
        if (lower == StringTableLoader.GetString(46094)) {
            return StringTableLoader.GetString(33485);
        }
        if (lower == StringTableLoader.GetString(46725)) {
            return StringTableLoader.GetString(33634);
        }
        if (lower == StringTableLoader.GetString(72709)) {
            return StringTableLoader.GetString(70255);
        }
        return null;
    }
    /// <summary>
    /// Compares the schema code with Equals against fixed entries and maps it straight to a
    /// physical column name. A code with no branch falls back to ResolveColumnName on the code's
    /// ID, which returns null when nothing matches. The SmallInt column has no direct branch here,
    /// so it can be reached only through that fallback.
    /// </summary>
    protected override string FormatValue(Valraria.Model.MxFieldSchema schema) {
        if (schema.Code.Equals((object)StringTableLoader.GetString(16533)))
        {
            return StringTableLoader.GetString(33363);
        }
        if (schema.Code.Equals((object)StringTableLoader.GetString(31450)))
        {
            return StringTableLoader.GetString(147100);
        }
        if (schema.Code.Equals((object)StringTableLoader.GetString(31470)))
        {
            return StringTableLoader.GetString(147099);
        }
        if (schema.Code.Equals((object)StringTableLoader.GetString(31478)))
        {
            return StringTableLoader.GetString(147011);
        }
        if (schema.Code.Equals((object)StringTableLoader.GetString(31365)))
        {
            return StringTableLoader.GetString(147116);
        }
        if (schema.Code.Equals((object)StringTableLoader.GetString(31374)))
        {
            return StringTableLoader.GetString(147128);
        }
        if (schema.Code.Equals((object)StringTableLoader.GetString(31376)))
        {
            return StringTableLoader.GetString(31376);
        }
        if (schema.Code.Equals((object)StringTableLoader.GetString(16566)))
        {
            return StringTableLoader.GetString(93184);
        }
        if (schema.Code.Equals((object)StringTableLoader.GetString(31413)))
        {
            return StringTableLoader.GetString(147164);
        }
        if (schema.Code.Equals((object)StringTableLoader.GetString(31422)))
        {
            return StringTableLoader.GetString(147077);
        }
        if (schema.Code.Equals((object)StringTableLoader.GetString(31303)))
        {
            return StringTableLoader.GetString(147063);
        }
        if (schema.Code.Equals((object)StringTableLoader.GetString(31324)))
        {
            return StringTableLoader.GetString(147027);
        }
        if (schema.Code.Equals((object)StringTableLoader.GetString(31355)))
        {
            return StringTableLoader.GetString(31355);
        }
        if (schema.Code.Equals((object)StringTableLoader.GetString(31343)))
        {
            return StringTableLoader.GetString(147126);
        }
        if (schema.Code.Equals((object)StringTableLoader.GetString(17609)))
        {
            return StringTableLoader.GetString(33634);
        }
        if (schema.Code.Equals((object)StringTableLoader.GetString(17606)))
        {
            return StringTableLoader.GetString(70255);
        }
        if (schema.Code.Equals((object)StringTableLoader.GetString(17713)))
        {
            return StringTableLoader.GetString(33707);
        }
        if (schema.Code.Equals((object)StringTableLoader.GetString(17705)))
        {
            return StringTableLoader.GetString(33485);
        }
        // The fallback compares the ID lower-cased, whereas the branches above compare the code
        // itself.
        return ResolveColumnName(schema.Code.ID);
    }

    /// <summary>
    /// The key column is required on every build, so KeyField2 always has its column available.
    /// With includeAll, the 18 remaining columns are required as well. Together with the key, these
    /// make up the 19 names ResolveColumnName can return.
    /// </summary>
    public override void OnBeforeBuild(bool includeAll = false)
    {
        RequireField(StringTableLoader.GetString(33363));
        if (!includeAll)
        {
            return;
        }
        string[] columnNames = new string[]
        {
            StringTableLoader.GetString(147164),
            StringTableLoader.GetString(93184),
            StringTableLoader.GetString(147100),
            StringTableLoader.GetString(147099),
            StringTableLoader.GetString(147116),
            StringTableLoader.GetString(147128),
            StringTableLoader.GetString(147011),
            StringTableLoader.GetString(147077),
            StringTableLoader.GetString(147126),
            StringTableLoader.GetString(147027),
            StringTableLoader.GetString(147063),
            StringTableLoader.GetString(31392),
            StringTableLoader.GetString(31376),
            StringTableLoader.GetString(31355),
            StringTableLoader.GetString(33707),
            StringTableLoader.GetString(33485),
            StringTableLoader.GetString(33634),
            StringTableLoader.GetString(70255),
        };
        foreach (string name in columnNames)
        {
            RequireField(name);
        }
    }

    /// <summary>
    /// Builds a display hyperlink from two columns: the URL in Column and the text in TextColumn.
    /// Scope is stored but not read in this class.
    /// </summary>
    internal class HyperlinkField : SqlClauseBuilder.HyperlinkClause
    {
        public SecureRecordBase.DataColumn TextColumn;
        protected Valraria.Model.IScope Scope;
        public HyperlinkField(Valraria.Model.HyperlinkSchema schema, SecureRecordBase.DataColumn column, SecureRecordBase.DataColumn textColumn, Valraria.Model.IScope scope) : base(schema, column)
        {
            Scope = scope;
            TextColumn = textColumn;
        }

        /// <summary>
        /// If either raw value is a database null, or converts to an empty string, the hyperlink is
        /// cleared. Otherwise the value is the URL up to but excluding its last '/', followed by a
        /// fixed table string and then the text. For example, "a/b/c" keeps "a/b". The URL must
        /// contain a '/': without one, LastIndexOf returns -1 and Substring(0, -1) throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override void ReadInto(System.Func<int, object> read, Valraria.Model.IValue value)
        {
            Valraria.Model.IHyperlink hyperlink = value as Valraria.Model.IHyperlink;
            object rawUrl = read(Column.Ordinal);
            object rawText = read(TextColumn.Ordinal);
            if (SecureRecordBase.IsNullValue(rawText) || SecureRecordBase.IsNullValue(rawUrl))
            {
                hyperlink.Clear();
                return;
            }
            // The null check above catches database nulls; this second check catches values that
            // convert to null or to an empty string.
            string url = DbValueConverter.ToStringValue(rawUrl);
            string linkText = DbValueConverter.ToStringValue(rawText);
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(linkText))
            {
                hyperlink.Clear();
                return;
            }
            hyperlink.Value = url.Substring(0, url.LastIndexOf('/')) + StringTableLoader.GetString(146848) + linkText;
        }

        public override void WriteFrom(System.Action<int, object> write, Valraria.Model.IValue value)
        {
        }

        /// <summary>
        /// Both columns are rebound against the same source, so the URL and the text keep coming
        /// from one row source after remapping.
        /// </summary>
        public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, System.Func<string, string> rename = null)
        {
            column = builder.ResolveFieldReference(source, Column, rename);
            TextColumn = builder.ResolveFieldReference(source, TextColumn, rename);
        }
    }
    /// <summary>
    /// Binds the record key to the single integer column that OnBeforeBuild always requires.
    /// </summary>
    internal class KeyField2 : SecureRecordBase.ColumnBinding
    {
        public SecureRecordBase.DataColumn KeyColumn;
        public KeyField2(string name = "Key") : base(name)
        {
        }

        /// <summary>
        /// The raw value is converted with a null int? fallback, and the resulting int is handed to
        /// the key's Assign.
        /// </summary>
        public override void ReadInto(System.Func<int, object> read, Valraria.Model.IValue value)
        {
            Valraria.Model.SAML2ConfigKey key = value as Valraria.Model.SAML2ConfigKey;
            int id = SecureRecordBase.DataColumn.ToInt32Value(read(KeyColumn.Ordinal), default(int?));
            key.Assign(id);
        }

        /// <summary>
        /// An unassigned key makes no call to write, so the key column gets no value from this
        /// binding rather than a zero or a null.
        /// </summary>
        public override void WriteFrom(System.Action<int, object> write, Valraria.Model.IValue value)
        {
            Valraria.Model.SAML2ConfigKey key = value as Valraria.Model.SAML2ConfigKey;
            if (key.HasValue)
            {
                SecureRecordBase.DataColumn.SetIntColumn(key.Id, KeyColumn, write);
            }
        }

        /// <summary>
        /// Only the key column needs rebinding, because this binding owns no other column.
        /// </summary>
        public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, System.Func<string, string> rename = null)
        {
            KeyColumn = builder.ResolveFieldReference(source, KeyColumn, rename);
        }
    }
    /// <summary>
    /// Reading comes from StringAccessor; this class adds the stored scope and rebinds Column when
    /// the builder remaps.
    /// </summary>
    internal class StringField : SqlClauseBuilder.StringAccessor
    {
        protected Valraria.Model.IScope Scope;
        public StringField(string name, SecureRecordBase.DataColumn column, Valraria.Model.IScope scope) : base(name, column)
        {
            Scope = scope;
        }

        public override void WriteFrom(System.Action<int, object> write, Valraria.Model.IValue value)
        {
        }
        public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, System.Func<string, string> rename = null)
        {
            Column = builder.ResolveFieldReference(source, Column, rename);
        }
    }
    /// <summary>
    /// Stores a list of attribute mappings as one JSON document in a single column, with two string
    /// properties per entry.
    /// </summary>
    internal class AttributeMappingField : SecureRecordBase.ColumnBinding
    {
        protected Valraria.Model.IScope Scope;
        public SecureRecordBase.DataColumn Column { get; protected set; }
        public AttributeMappingField(string name, SecureRecordBase.DataColumn column, Valraria.Model.IScope scope) : base(name)
        {
            Column = column;
            Scope = scope;
        }

        /// <summary>
        /// The column text is parsed as a JSON object, and the array under a fixed table-string key
        /// is walked. Each item's two properties are copied as strings into a new
        /// AttributeMapingObject created from the field schema's item type, then appended.
        /// JObject.Parse throws on malformed text, and every item must carry both properties,
        /// because a missing one yields null and ToString then throws. This method does not clear
        /// the field before adding.
        /// </summary>
        public override void ReadInto(System.Func<int, object> read, Valraria.Model.IValue value)
        {
            Valraria.Model.SAML2ConfigObject.AttributeMapingEnumField attributeMapingEnumField = value as Valraria.Model.SAML2ConfigObject.AttributeMapingEnumField;
            // The column is read with a null default, so the parse only succeeds when the column
            // holds JSON text.
            foreach (JToken item in JObject.Parse(SecureRecordBase.DataColumn.ReadString(read, Column, null))[StringTableLoader.GetString(31355)])
            {
                Valraria.Model.SAML2ConfigObject.AttributeMapingObject attributeMapingObject = attributeMapingEnumField.Schema.Item.CreateObject<Valraria.Model.SAML2ConfigObject.AttributeMapingObject>();
                attributeMapingObject.Property<Valraria.Model.IStringValue>(StringTableLoader.GetString(16533)).Value = item[StringTableLoader.GetString(16533)].ToString();
                attributeMapingObject.Property<Valraria.Model.IStringValue>(StringTableLoader.GetString(31014)).Value = item[StringTableLoader.GetString(31014)].ToString();
                attributeMapingEnumField.Add(attributeMapingObject);
            }
        }

        /// <summary>
        /// A field without a value throws SqlAccessException with FieldSetNullInvalidAccess before
        /// anything is written. Otherwise the entries are rebuilt into an object holding one array,
        /// using the same keys ReadInto reads. Writing and then reading therefore gives back the
        /// same pairs, in the same order.
        /// </summary>
        public override void WriteFrom(System.Action<int, object> write, Valraria.Model.IValue value)
        {
            Valraria.Model.SAML2ConfigObject.AttributeMapingEnumField attributeMapingEnumField = value as Valraria.Model.SAML2ConfigObject.AttributeMapingEnumField;
            if (!Valraria.Model.ModelHelpers.HasValue(attributeMapingEnumField))
            {
                throw new Valraria.Model.SqlAccessException(Valraria.Model.ErrorCode.FieldSetNullInvalidAccess, attributeMapingEnumField.Schema.Code);
            }
            JObject jobject = new JObject();
            JArray jarray = new JArray();
            foreach (Valraria.Model.SAML2ConfigObject.AttributeMapingObject attributeMapingObject in attributeMapingEnumField)
            {
                JObject content = new JObject
                {
                    new JProperty(StringTableLoader.GetString(16533), attributeMapingObject.Property<Valraria.Model.IStringValue>(StringTableLoader.GetString(16533)).Value),
                    new JProperty(StringTableLoader.GetString(31014), attributeMapingObject.Property<Valraria.Model.IStringValue>(StringTableLoader.GetString(31014)).Value)
                };
                jarray.Add(content);
            }
            jobject.Add(StringTableLoader.GetString(31355), jarray);
            // JsonConvert.SerializeObject with default settings produces unindented JSON, which
            // keeps the stored text compact for the sized VarChar column.
            write(Column.Ordinal, SecureRecordBase.DataColumn.BoxStringOrNull(JsonConvert.SerializeObject(jobject), Column));
        }

        /// <summary>
        /// Only the JSON column is rebound; the list's layout within it is unaffected.
        /// </summary>
        public override void Remap(SqlClauseBuilder builder, SecureRecordBase.NamedSource source, System.Func<string, string> rename = null)
        {
            Column = builder.ResolveFieldReference(source, Column, rename);
        }
    }
}
