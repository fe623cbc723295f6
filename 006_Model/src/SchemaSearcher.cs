/*
 * Answers a query clause against field metadata and keeps the matching results for enumeration.
 * Read walks the clause to find the entities it references and builds one SchemaObject per field,
 * keyed by the field's FID. It chooses a loader for each entity, merges the results so that the
 * first object for a key wins, filters them with SchemaEvaluator, and may sort them by key. The
 * scope and schema passed to Read are kept in fields, and every loader reads them to decide which
 * optional properties to fill, so the loaders only work after Read has set them. Enumerating the
 * searcher yields the objects from the most recent Read, and Dispose releases the UdfAccess that
 * formula loading creates lazily.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Query;
using Valraria.Model.Security;
using MxException = Valraria.Model.MxException;

#region    SchemaSearcher

/// <summary>
/// Each Read clears and refills SchemaObjects, so an instance serves one query at a time and
/// enumeration always reflects the latest call.
/// </summary>
internal class SchemaSearcher : MxDisposable, ISchemaSearcher
{
    #region    Context

    public IAccessContext Context { get; protected set; }
    /// <summary>
    /// The constructor sets this to Unknown2. Read sets it to Unknown on entry and to Ok only as
    /// its last step, so an exception thrown inside Read leaves a non-Ok code behind.
    /// </summary>
    public ErrorCode LastErrorCode { get; protected set; }

    #endregion

    #region    Schema objects

    /// <summary>
    /// Set by Read. Every SchemaObject is built against it, and GetAbEntryObjects looks up a
    /// property on it to build its applies-to filter.
    /// </summary>
    protected SchemaSchema Schema;

    #endregion

    #region    Set schemas into scope.

    /// <summary>
    /// Set by Read before any loader runs. Each loader tests it with Contains to decide which
    /// optional properties to populate, and ApplyUdfValues iterates its names.
    /// </summary>
    protected IScope Scope;
    #endregion

    #region    Read data override.

    protected List<ISchemaObject> SchemaObjects = new List<ISchemaObject>();

    /// <summary>
    /// The callback runs last, after Context is assigned and ItemsInScope has been switched off, so
    /// it can configure the searcher, for example by calling SetSecurity. A null context is
    /// tolerated here, but Read reads Context.UdfDefinitionAccess and CustomizationLabel without
    /// checks, so Read needs a non-null context.
    /// </summary>
    public SchemaSearcher(AccessContext c, Action<ISchemaSearcher> f = null)
    {
        Context = c;
        LastErrorCode = ErrorCode.Unknown2;
        if (Context != null && Context.UdfDefinitionAccess != null)
        {
            Context.UdfDefinitionAccess.ItemsInScope = false;
        }

        if (f != null)
        {
            f(this);
        }
    }

    #region    Security

    /// <summary>
    /// Stays null until SetSecurity is called. ApplyUdfValues passes it as is to
    /// SecStatus2LvlField.Update.
    /// </summary>
    protected SchemaUdfSecHandler SecurityHandler;

    public void SetSecurity(ISecContext sctx)
    {
        SecurityHandler = new SchemaUdfSecHandler(sctx);
    }

    #endregion

    /// <summary>
    /// Returns true only when at least one object passes the clause. An empty result still ends
    /// with LastErrorCode set to Ok, so callers must tell "nothing matched" apart from failure by
    /// the code, not by the return value.
    /// </summary>
    public bool Read(SchemaSchema schema, IScope scope, Clause q, ReadOption options)
    {
        LastErrorCode = ErrorCode.Unknown;
        SchemaObjects.Clear();

        Scope = scope;
        Schema = schema;

        // Reassigned on every call, so a flag left over from an earlier Read with a different
        // scope does not leak into this one.
        Context.UdfDefinitionAccess.FormulaInScope = scope.Contains(StringTableLoader.GetString(9167));

        if (scope.Contains(StringTableLoader.GetString(17855)))
        {
            Context.CustomizationLabel.PreRead(Context);
        }

        // The collector fills Entities with a key to schema map for the clause. A clause that
        // references no entity throws here, and LastErrorCode stays Unknown.
        var entities = new ClauseFieldCollector(Context);
        entities.Visit(q);
        if (entities.Entities.Count == 0)
        {
            throw new MxException(StringTableLoader.GetString(195864));
        }

        // Shared by every branch below. AddObject skips keys already present, so when two entities
        // produce the same FID, the object from the entity visited first is kept.
        var loaded = new Dictionary<string, SchemaObject>();
        foreach (var es in entities.Entities)
        {
            // The two special keys are compared case-insensitively before any type test.
            // AbEntrySchema is tested inside the UdfObjectSchema branch so that address-book
            // entries take their own loader instead of GetUdfObjects.
            if (ModelHelpers.EqualSysCaseless(es.Key, StringTableLoader.GetString(17961)))
            {
                AddObjects(ref loaded, GetAllFieldObjects());
            }
            else if (ModelHelpers.EqualSysCaseless(es.Key, StringTableLoader.GetString(7022)))
            {
                AddObjects(ref loaded, GetFieldObjectsByCode(es.Key));
            }
            else if (es.Value is UdfObjectSchema)
            {
                var udf = es.Value as UdfObjectSchema;
                if (udf is AbEntrySchema)
                {
                    AddObjects(ref loaded, GetAbEntryObjects(es.Key, udf.ClientType));
                }
                else
                {
                    AddObjects(ref loaded, GetUdfObjects(udf, udf.ClientType));
                }
            }
            else if (es.Value is MxMultiValueSchema)
            {
                var mv = es.Value as MxMultiValueSchema;
                AddObjects(ref loaded, GetMultiValueObjects(mv, null, null));
            }
            else if (es.Value != null)
            {
                // Entities whose schema value is null fall through every branch and contribute
                // nothing.
                AddObject(ref loaded, CreateSchemaObject(es.Value, null));
            }
        }

        var seval = new SchemaEvaluator(Context);
        // Each loaded object is evaluated against the whole original clause, so the loaders may
        // over-fetch and the evaluator decides what survives.
        SchemaObjects.AddRange(loaded.Values.Where(n => seval.Evaluate(q, n)));

        // Sorting only happens when there is exactly one sort field and it is the one named here.
        // Any other ReadOption leaves the dictionary's enumeration order.
        if (options != null && options.SortOrder.Count == 1 && options.HasSortOrderField(StringTableLoader.GetString(16879)))
        {
            if (options.SortOrder[0].Direction == StringTableLoader.GetString(48300))
            {
                // The comparer swaps m and n, which reverses the order. Keys "A" and "B" come out
                // as B, A when the direction matches that string, and as A, B otherwise.
                SchemaObjects.Sort((n, m) => ModelHelpers.SysString.Compare(m.Key.Value, n.Key.Value));
            }
            else
            {
                SchemaObjects.Sort((n, m) => ModelHelpers.SysString.Compare(n.Key.Value, m.Key.Value));
            }
        }

        LastErrorCode = ErrorCode.Ok;
        return SchemaObjects.Count > 0;
    }
    #endregion

    #region    Load

    #region    Load label resources.

    /// <summary>
    /// This is an iterator, so the label reads happen while AddObjects enumerates it, not when it
    /// is called. Internal schemas and schemas without Entry set are skipped.
    /// </summary>
    protected IEnumerable<ISchemaObject> GetAllFieldObjects()
    {
        var inLabelScope = Scope.Contains(StringTableLoader.GetString(17855));
        foreach (var field in ModelHelpers.GetSchemas(Context).Where(n => !n.Internal && n.Entry))
        {
            if (inLabelScope)
            {
                field.ReadLabel(Context);
            }

            var so = new SchemaObject(Schema, field);
            so.Key.Assign(field.Code.FID);
            yield return so;
        }
    }
    #endregion

    /// <summary>
    /// Builds a new SchemaSchema for the code and yields every non-internal field, each with the
    /// same fixed applies-to value. It then appends two read-only FantomSchema objects whose codes
    /// are children of that schema's code. Because the method is lazy, none of this runs until
    /// enumeration.
    /// </summary>
    protected IEnumerable<ISchemaObject> GetFieldObjectsByCode(string code)
    {
        var queryable = Scope.Contains(StringTableLoader.GetString(9205));
        var sortable = Scope.Contains(StringTableLoader.GetString(9196));
        var schema = new SchemaSchema(Context, new FieldCode(code));
        schema.CreateAllProperties(true);

        foreach (var field in schema)
        {
            if (field.Internal)
                continue;

            var so = new SchemaObject(Schema, field);
            so.Key.Assign(field.Code.FID);
            so.Property<MetadataSchema.AppliesToEnumSchema.AppliesToEnum>(StringTableLoader.GetString(11303)).Add(StringTableLoader.GetString(57359));

            if (queryable)
            {
                so.Property<MetadataSchema.QueryableEnumSchema.QueryableEnum>(StringTableLoader.GetString(9205)).AddRange(field.Queryable);
            }
            if (sortable)
            {
                so.Property<BooleanFieldValue>(StringTableLoader.GetString(9196)).Value = field.Sortable;
            }
            yield return so;
        }

        MxFieldSchema fantom = new FantomSchema(Context, new FieldCode(schema.Code, StringTableLoader.GetString(195804)), StringTableLoader.GetString(195812));
        var fantomObject = new SchemaObject(Schema, fantom);
        fantomObject.Key.Assign(fantom.Code.FID);
        fantomObject.Property<MetadataSchema.AppliesToEnumSchema.AppliesToEnum>(StringTableLoader.GetString(11303)).Add(StringTableLoader.GetString(57359));
        fantomObject.ReadOnly = true;
        yield return fantomObject;

        MxFieldSchema secondFantom = new FantomSchema(Context, new FieldCode(schema.Code, StringTableLoader.GetString(195816)), StringTableLoader.GetString(195834));
        var secondFantomObject = new SchemaObject(Schema, secondFantom);
        secondFantomObject.Key.Assign(secondFantom.Code.FID);
        secondFantomObject.Property<MetadataSchema.AppliesToEnumSchema.AppliesToEnum>(StringTableLoader.GetString(11303)).Add(StringTableLoader.GetString(57359));
        secondFantomObject.ReadOnly = true;
        yield return secondFantomObject;
    }

    /// <summary>
    /// A null object is ignored. An existing key keeps its first object, so later duplicates are
    /// silently dropped rather than overwriting it.
    /// </summary>
    internal void AddObject(ref Dictionary<string, SchemaObject> loaded, SchemaObject so)
    {
        if (so == null) return;

        if (!loaded.ContainsKey(so.Key.Value)) loaded.Add(so.Key.Value, so);
    }

    internal void AddObjects(ref Dictionary<string, SchemaObject> loaded, IEnumerable<ISchemaObject> fields)
    {
        if (fields == null) return;
        // Each element is cast to SchemaObject, so an ISchemaObject of another type throws
        // InvalidCastException. A null element passes the cast and is then discarded by AddObject;
        // that is how a null yielded from GetDefaultPropertyObject disappears.
        foreach (SchemaObject so in fields) AddObject(ref loaded, so);
    }

    /// <summary>
    /// Produces a bare object keyed by the field's FID, with none of the scope-driven properties
    /// filled in.
    /// </summary>
    protected SchemaObject CreateSchemaObject(MxFieldSchema field, IEnumerable<string> appliesTo)
    {
        var read = new SchemaObject(Schema, field);
        read.Key.Assign(field.Code.FID);
        return read;
    }

    /// <summary>
    /// Returns null when the schema names no default property or when the name does not resolve to
    /// a field. Callers rely on AddObject discarding that null.
    /// </summary>
    protected SchemaObject GetDefaultPropertyObject(MxMultiValueSchema field, IEnumerable<string> appliesTo)
    {
        var defaultField = field.DefaultProperty;
        if (string.IsNullOrEmpty(defaultField)) return null;

        var property = field[defaultField];
        if (property == null) return null;

        var schemaInQueryable = Scope.Contains(StringTableLoader.GetString(9205));
        var schemaInSortable = Scope.Contains(StringTableLoader.GetString(9196));
        var schemaInSecAccess2LvlSchema = Scope.Contains(StringTableLoader.GetString(32062))
            || Scope.Contains(StringTableLoader.GetString(32052));

        var read = new SchemaObject(Schema, property);
        read.Key.Assign(property.Code.FID);
        // Applies-to values are attached only to properties whose code is not a UdfFieldCode.
        if (!(property.Code is UdfFieldCode) && appliesTo != null)
            read.Property<MetadataSchema.AppliesToEnumSchema.AppliesToEnum>(StringTableLoader.GetString(11303)).AddRange(appliesTo);

        if (schemaInQueryable) read.Property<MetadataSchema.QueryableEnumSchema.QueryableEnum>(StringTableLoader.GetString(9205)).AddRange(property.Queryable);
        if (schemaInSortable) read.Property<BooleanFieldValue>(StringTableLoader.GetString(9196)).Value = property.Sortable;

        // Update permission here simply mirrors whether the property's schema is assignable.
        if (schemaInSecAccess2LvlSchema) read.Property<SecStatus2LvlField>(StringTableLoader.GetString(32052)).CanUpdate = read.FieldSchema.Assignable;
        return read;
    }

    /// <summary>
    /// A lazy iterator: CreateAllProperties and ReadLabel run on the first MoveNext, not at call
    /// time. Internal fields and fields accepted by exclude are skipped. A nested multi-value field
    /// is followed directly by its default-property object, which may be null.
    /// </summary>
    protected IEnumerable<ISchemaObject> GetMultiValueObjects(MxMultiValueSchema schema, IEnumerable<string> appliesTo, Func<MxFieldSchema, bool> exclude = null)
    {
        var schemaInLable = Scope.Contains(StringTableLoader.GetString(17855));
        var schemaInQueryable = Scope.Contains(StringTableLoader.GetString(9205));
        var schemaInSortable = Scope.Contains(StringTableLoader.GetString(9196));
        var schemaInFormula = Scope.Contains(StringTableLoader.GetString(9157));
        var schemaInAssignable = Scope.Contains(StringTableLoader.GetString(11314));
        var schemaInSecAccess2LvlSchema = Scope.Contains(StringTableLoader.GetString(32062))
            || Scope.Contains(StringTableLoader.GetString(32052));

        schema.CreateAllProperties(true);
        if (schemaInLable) schema.ReadLabel(Context);

        foreach (var field in schema)
        {
            if (field.Internal || exclude != null && exclude(field))
                continue;

            var read = new SchemaObject(Schema, field);
            read.Key.Assign(field.Code.FID);

            if (appliesTo != null)
                read.Property<MetadataSchema.AppliesToEnumSchema.AppliesToEnum>(StringTableLoader.GetString(11303)).AddRange(appliesTo);
            if (schemaInQueryable) read.Property<MetadataSchema.QueryableEnumSchema.QueryableEnum>(StringTableLoader.GetString(9205)).AddRange(field.Queryable);
            if (schemaInSortable) read.Property<BooleanFieldValue>(StringTableLoader.GetString(9196)).Value = field.Sortable;
            if (schemaInFormula) read.Property<FormulaExpressionField>(StringTableLoader.GetString(9157)).Rule = Context.Mandatory.GetRule(field);
            if (schemaInAssignable) read.Property<BooleanFieldValue>(StringTableLoader.GetString(11314)).Value = field.Assignable;
            if (schemaInSecAccess2LvlSchema) read.Property<SecStatus2LvlField>(StringTableLoader.GetString(32052)).CanUpdate = read.FieldSchema.Assignable;
            yield return read;

            if (field is MxMultiValueSchema)
            {
                yield return GetDefaultPropertyObject(field as MxMultiValueSchema, appliesTo);
            }
        }
    }
    #endregion

    #region    Load udf

    protected IEnumerable<ISchemaObject> GetUdfObjects(UdfObjectSchema schema, ClientType ct)
    {
        // Unlike the other loaders this method runs eagerly and returns the values of its own
        // dictionary. That dictionary is presized to 1 << 10 = 1024 entries, and the first object
        // per key wins.
        var loaded = new Dictionary<string, SchemaObject>(1 << 10);

        var inLabelScope = Scope.Contains(StringTableLoader.GetString(17855));
        var queryable = Scope.Contains(StringTableLoader.GetString(9205));
        var sortable = Scope.Contains(StringTableLoader.GetString(9196));
        var formula = Scope.Contains(StringTableLoader.GetString(9157));
        var assignable = Scope.Contains(StringTableLoader.GetString(11314));
        var appliesto = Scope.Contains(StringTableLoader.GetString(32062))
            || Scope.Contains(StringTableLoader.GetString(32052));
        var assocaiated = Scope.Contains(StringTableLoader.GetString(9177));
        IEnumerable<UdfDefinitionRecord> udfdef;
        // The out parameter may return the UDF definitions already read. It is null-checked after
        // the field loop and read separately when missing.
        schema.CreateAllProperties(true, out udfdef);

        if (inLabelScope)
        {
            schema.ReadLabel(Context);
        }

        var appliesTo = schema.GetAppliesTo((int)ct);

        foreach (var field in schema)
        {
            if (field.Internal)
                continue;

            var so = new SchemaObject(Schema, field);
            so.Key.Assign(field.Code.FID);
            // Among UDF codes, only system UDFs receive the schema's applies-to list here.
            // Non-system UDFs receive it in the definition loop below, and only when a definition
            // maps to their key.
            if (field.Code is UdfFieldCode)
            {
                if ((field.Code as UdfFieldCode).isSystemUdf)
                {
                    so.Property<MetadataSchema.AppliesToEnumSchema.AppliesToEnum>(StringTableLoader.GetString(11303)).AddRange(appliesTo);
                }
            }
            else
            {
                so.Property<MetadataSchema.AppliesToEnumSchema.AppliesToEnum>(StringTableLoader.GetString(11303)).AddRange(appliesTo);
            }

            if (queryable)
            {
                so.Property<MetadataSchema.QueryableEnumSchema.QueryableEnum>(StringTableLoader.GetString(9205)).AddRange(field.Queryable);
            }
            if (sortable)
            {
                so.Property<BooleanFieldValue>(StringTableLoader.GetString(9196)).Value = field.Sortable;
            }
            if (formula)
            {
                so.Property<FormulaExpressionField>(StringTableLoader.GetString(9157)).Rule = Context.Mandatory.GetRule(field);
            }
            if (assignable)
            {
                so.Property<BooleanFieldValue>(StringTableLoader.GetString(11314)).Value = field.Assignable;
            }
            if (appliesto)
            {
                so.Property<SecStatus2LvlField>(StringTableLoader.GetString(32052)).CanUpdate = so.FieldSchema.Assignable;
            }
            if (assocaiated)
            {
                so.Property<IStringValue>(StringTableLoader.GetString(9177)).Value = so.FieldSchema.Associated;
            }

            AddObject(ref loaded, so);

            // MxObjectSchema is tested before MxMultiValueSchema. An address object is expanded
            // into its properties minus the four excluded IDs, while any other object schema
            // contributes only its default property.
            if (field is MxObjectSchema)
            {
                if (field is AddressSchema)
                    AddObjects(ref loaded, GetMultiValueObjects(field as MxMultiValueSchema, appliesTo,
                        n => ModelHelpers.EqualSysCaseless(StringTableLoader.GetString(16533), n.Code.ID)
                            || ModelHelpers.EqualSysCaseless(StringTableLoader.GetString(16529), n.Code.ID)
                            || ModelHelpers.EqualSysCaseless(StringTableLoader.GetString(17697), n.Code.ID)
                            || ModelHelpers.EqualSysCaseless(StringTableLoader.GetString(18395), n.Code.ID)));
                else
                    AddObject(ref loaded, GetDefaultPropertyObject((field as MxMultiValueSchema), appliesTo));
            }
            else if (field is MxMultiValueSchema)
            {
                AddObjects(ref loaded, GetMultiValueObjects(field as MxMultiValueSchema, appliesTo, null));
            }
        }

        if (udfdef == null)
        {
            udfdef = Context.UdfDefinitionAccess.Read((int)ct, null);
        }

        // System definitions are skipped. The key is rebuilt with BuildScode from the schema FID
        // and the definition's type code, and definitions with no matching loaded object are
        // ignored.
        foreach (var def in udfdef)
        {
            if (def.IsSystem()) continue;

            var code = FieldCode.BuildScode(schema.Code.FID, def.TypeIdCode);
            SchemaObject so;
            if (!loaded.TryGetValue(code, out so))
            {
                continue;
            }

            so.Property<MetadataSchema.AppliesToEnumSchema.AppliesToEnum>(StringTableLoader.GetString(11303)).AddRange(appliesTo);
            ApplyUdfValues(def, Scope, so);
        }

        return loaded.Values;
    }

    /// <summary>
    /// An iterator, so schema creation, label reads, definition reads and filtering all run lazily
    /// during enumeration. Top-level applies-to values come from GetAbEntryFieldAppliesTo per field
    /// code, while nested fields get entry.GetAppliesTo for that code.
    /// </summary>
    protected IEnumerable<ISchemaObject> GetAbEntryObjects(string code, ClientType ct = ClientType.AbEntry)
    {
        var inLabelScope = Scope.Contains(StringTableLoader.GetString(17855));
        var queryable = Scope.Contains(StringTableLoader.GetString(9205));
        var sortable = Scope.Contains(StringTableLoader.GetString(9196));
        var formula = Scope.Contains(StringTableLoader.GetString(9157));
        var assignable = Scope.Contains(StringTableLoader.GetString(11314));
        var appliesto = Scope.Contains(StringTableLoader.GetString(32062))
            || Scope.Contains(StringTableLoader.GetString(32052));
        var assocaiated = Scope.Contains(StringTableLoader.GetString(9177));
        var loaded = new Dictionary<string, SchemaObject>();
        var entry = new AbEntrySchema(Context, new FieldCode(code), ct);
        IEnumerable<UdfDefinitionRecord> udfdef;
        entry.CreateAllProperties(true, out udfdef);
        if (inLabelScope)
        {
            entry.ReadLabel(Context);
        }

        var appliesTo = entry.GetAppliesTo((int)ct);
        foreach (var field in entry)
        {
            if (field.Internal)
                continue;

            var so = new SchemaObject(Schema, field);
            so.Key.Assign(field.Code.FID);
            if (field.Code is UdfFieldCode)
            {
                if ((field.Code as UdfFieldCode).isSystemUdf)
                {
                    so.Property<MetadataSchema.AppliesToEnumSchema.AppliesToEnum>(StringTableLoader.GetString(11303)).AddRange(AbEntrySchema.GetAbEntryFieldAppliesTo(field.Code));
                }
            }
            else
            {
                so.Property<MetadataSchema.AppliesToEnumSchema.AppliesToEnum>(StringTableLoader.GetString(11303)).AddRange(AbEntrySchema.GetAbEntryFieldAppliesTo(field.Code));
            }

            if (queryable)
            {
                so.Property<MetadataSchema.QueryableEnumSchema.QueryableEnum>(StringTableLoader.GetString(9205)).AddRange(field.Queryable);
            }
            if (sortable)
            {
                so.Property<BooleanFieldValue>(StringTableLoader.GetString(9196)).Value = field.Sortable;
            }
            if (formula)
            {
                so.Property<FormulaExpressionField>(StringTableLoader.GetString(9157)).Rule = Context.Mandatory.GetRule(field);
            }
            if (assignable)
            {
                so.Property<BooleanFieldValue>(StringTableLoader.GetString(11314)).Value = field.Assignable;
            }
            if (appliesto)
            {
                so.Property<SecStatus2LvlField>(StringTableLoader.GetString(32052)).CanUpdate = so.FieldSchema.Assignable;
            }
            if (assocaiated)
            {
                so.Property<IStringValue>(StringTableLoader.GetString(9177)).Value = so.FieldSchema.Associated;
            }

            AddObject(ref loaded, so);

            // This test and the following one are independent rather than else-if. A field
            // matching both can add its expanded properties and its default property, and repeated
            // keys are dropped by AddObject.
            if (field is AddressSchema)
                AddObjects(ref loaded, GetMultiValueObjects(field as AddressSchema, entry.GetAppliesTo(field.Code),
                    n => ModelHelpers.EqualSysCaseless(StringTableLoader.GetString(16533), n.Code.ID)
                        || ModelHelpers.EqualSysCaseless(StringTableLoader.GetString(16529), n.Code.ID)
                        || ModelHelpers.EqualSysCaseless(StringTableLoader.GetString(17697), n.Code.ID)
                        || ModelHelpers.EqualSysCaseless(StringTableLoader.GetString(18395), n.Code.ID)));
            if (field is MxObjectSchema)
            {
                AddObject(ref loaded, GetDefaultPropertyObject(field as MxMultiValueSchema, entry.GetAppliesTo(field.Code)));
            }
            else if (field is MxMultiValueSchema)
            {
                AddObjects(ref loaded, GetMultiValueObjects(field as MxMultiValueSchema, entry.GetAppliesTo(field.Code), null));
            }
        }

        if (udfdef == null)
        {
            udfdef = Context.UdfDefinitionAccess.Read((int)ct, null);
        }

        foreach (var def in udfdef)
        {
            if (def.IsSystem()) continue;

            var fcode = FieldCode.BuildScode(entry.Code.FID, def.TypeIdCode);
            SchemaObject so;
            if (!loaded.TryGetValue(fcode, out so))
            {
                continue;
            }

            // The applies-to values here come from the definition's own client type, not from ct,
            // so one entry can pick up values for several client types.
            so.Property<MetadataSchema.AppliesToEnumSchema.AppliesToEnum>(StringTableLoader.GetString(11303)).AddRange(entry.GetAppliesTo(def.ClientType));
            ApplyUdfValues(def, Scope, so);
        }

        // Builds one string clause per applies-to value of ct against Schema's applies-to property
        // and joins them with the logical operator loaded from the string table. When ct is
        // AbEntry, the filter is bypassed and every loaded object is yielded.
        var query = new LogicalClause(StringTableLoader.GetString(39376));
        var se = new SchemaEvaluator(Context);
        foreach (var c in appliesTo)
        {
            query.Clauses.Add(new StringClause(StringTableLoader.GetString(18253), Schema[StringTableLoader.GetString(11303)], c));
        }
        foreach (var lsf in loaded)
        {
            if (ct == ClientType.AbEntry || se.Evaluate(query, lsf.Value))
            {
                yield return lsf.Value;
            }
        }
    }

    /// <summary>
    /// For each scope name, looks up that field on the object's schema and handles it in the first
    /// branch whose type or code test matches. The order of the tests therefore decides which
    /// branch wins. Names that match no branch leave the property untouched.
    /// </summary>
    protected void ApplyUdfValues(UdfDefinitionRecord def, IScope scope, SchemaObject so)
    {
        foreach (var name in scope.GetScope())
        {
            if (FieldCode.Equals(name, StringTableLoader.GetString(16533)))
                continue;

            var field = so.Schema[name];

            if (field is DateTimeSchema)
            {
                if (!ModelHelpers.EqualSysCaseless(name, StringTableLoader.GetString(17713)))
                    continue;

                DateTime date;
                bool hasDate;
                bool hasTime;
                // Both date and time parsed gives SetDateTime, a date alone gives SetDate, and
                // anything else clears the property, including text that fails to parse.
                DateTimeSchema.TryParseAny(out date, out hasDate, out hasTime, def.CreateDate, (field as DateTimeSchema).DateTimeContext.IsDatabaseUtc);
                if (hasDate & hasTime)
                    so.Property<DateTimeField>(name).SetDateTime(date);
                else if (hasDate)
                    so.Property<DateTimeField>(name).SetDate(date);
                else
                    so.Property<DateTimeField>(name).Clear();
                continue;
            }

            if (field is UidKeySchema)
            {
                string user;
                // Only two user-key names are filled, from Creator or RequestedBy. An empty value
                // clears the key instead of assigning it.
                if (ModelHelpers.EqualSysCaseless(name, StringTableLoader.GetString(17705)))
                    user = def.Creator;
                else if (ModelHelpers.EqualSysCaseless(name, StringTableLoader.GetString(29687)))
                    user = def.RequestedBy;
                else
                    continue;

                if (!string.IsNullOrEmpty(user))
                    so.Property<UidKey>(name).Assign(user);
                else
                    so.Property<UidKey>(name).Clear();
                continue;
            }

            if (field.Code.Any(new[] { StringTableLoader.GetString(57593) }))
            {
                so.Property<FolderKey>(name).Assign(def.CodeId);
                continue;
            }

            if (field.Code.Any(new[] { StringTableLoader.GetString(181027) }))
            {
                so.Property<StringValue>(name).Value = def.Path;
                continue;
            }

            if (field is FolderSchema)
            {
                var folder = so.Property<FolderObject>(name);
                if (!string.IsNullOrEmpty(def.Path))
                {
                    folder.Key.Assign(def.CodeId);
                    folder.Property<StringValue>(StringTableLoader.GetString(9107)).Value = def.Path;
                    // The folder name is the text after the last backslash: for "A\B\C", index is
                    // 3 and the name is "C". When index is 0 (as in "\X") or -1 (no backslash),
                    // the whole path is kept.
                    var index = def.Path.LastIndexOf('\\');
                    var folderName = index > 0 ? def.Path.Substring(index + 1) : def.Path;
                    folder.Property<StringValue>(StringTableLoader.GetString(17891)).Value = folderName;
                }
                else
                {
                    // An empty Path clears the whole folder object, including its key, rather than
                    // leaving the previous values in place.
                    folder.Clear();
                }
                continue;
            }

            if (field is StringSchema)
            {
                if (ModelHelpers.EqualSysCaseless(name, StringTableLoader.GetString(29677)))
                    so.Property<StringValue>(name).Value = UdfDefinitionRecord.GetValrariaDataSortValue(def.SortOrder);
                else if (ModelHelpers.EqualSysCaseless(name, StringTableLoader.GetString(26307)))
                    so.Property<StringValue>(name).Value = def.Tag;
                continue;
            }

            if (field is SecAccess2LvlSchema)
            {
                so.Property<SecAccess2LvlObject>(name).ApplyUdfDefinition(def);
                continue;
            }

            if (field is SecStatus2LvlSchema)
            {
                // The property-level scope for this name is passed along. The handler is null
                // unless SetSecurity was called earlier.
                so.Property<SecStatus2LvlField>(name).Update(SecurityHandler, def, scope.GetPropertyScope(name));
                continue;
            }

            if (field is BooleanSchema)
            {
                // These two checks are separate ifs, so each name sets at most its own flag; any
                // other boolean name is left unchanged.
                if (ModelHelpers.EqualSysCaseless(name, StringTableLoader.GetString(29691)))
                    so.Property<BooleanFieldValue>(name).Value = def.Inactive;
                if (ModelHelpers.EqualSysCaseless(name, StringTableLoader.GetString(11314)))
                    so.Property<BooleanFieldValue>(name).Value = def.Assignable;
                continue;
            }

            if (field is FormulaExpressionSchema && ModelHelpers.EqualSysCaseless(name, StringTableLoader.GetString(9167)))
            {
                if (def.Formula)
                    so.Property<FormulaExpressionField>(name).Rule = UdfAccess.ReadFormulaExpression(def.DbMachId, def.SeqNo, 1);
                else
                    so.Property<FormulaExpressionField>(name).Clear();
            }
        }
    }
    #endregion

    #region    Access extension
    /// <summary>
    /// Results come back in a single batch: paging is reported as unsupported, and GetNextPageKey
    /// returns null.
    /// </summary>
    public virtual bool IsPagingSupported()
    {
        return false;
    }

    public virtual string GetNextPageKey(ReadOption options)
    {
        return null;
    }
    #endregion

    #region    IEnumerable
    public IEnumerator<ISchemaObject> GetEnumerator()
    {
        // Hands out the live list's enumerator, so calling Read again while enumerating makes
        // List<T> throw InvalidOperationException on the next MoveNext.
        return SchemaObjects.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
    #endregion
    #region    Dispose

    /// <summary>
    /// Only the lazily created UdfAccess is released here. Context was supplied by the caller and
    /// is not disposed.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (UdfDataAccess != null)
            {
                UdfDataAccess.Dispose();
            }
        }

        base.Dispose(disposing);
    }
    #endregion

    #region    Metadata read

    protected UdfAccess UdfDataAccess;

    protected UdfAccess UdfAccess
    {
        get
        {
            // Created on first access from the context's data object and then cached. The cast
            // succeeds because the constructor stores an AccessContext; a subclass assigning
            // another IAccessContext would throw InvalidCastException here.
            return UdfDataAccess ?? (UdfDataAccess = ((AccessContext)Context).ValrariaData.CreateUdfAccess(Context.LoginString));
        }
    }
    #endregion
}
#endregion
