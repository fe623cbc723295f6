/*
 * Builds column definition objects for a grid setup from database rows, turning each row's field
 * name or type id into a field reference string. ColumnSetupMapper creates setup objects from data
 * records and copies values in and out through its column bindings. The nested resolvers share one
 * pipeline: ReadRows streams rows for a parent id, BuildColumnDefs groups them into
 * ColumnDefObject instances, and FillColumnDef writes each column's properties. The AbEntry, Udf
 * and Company resolvers differ only in their name and type lookups; the Udf and Company ones fall
 * back to a lazily built AbEntry resolver. StandardColumnBuilder reads a wider row, merges mapping
 * text per key and rewrites source expressions whose type ids no longer match.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;

/// <summary>
/// Maps data records to ColumnSetupObject instances through a list of column bindings, using the
/// ColumnSetupSchema taken from the access context at construction.
/// </summary>
internal class ColumnSetupMapper : AccessBase
{
    protected Valraria.Model.ColumnSetupSchema SetupSchema;
    protected Valraria.Model.IScope Scope;
    /// <summary>
    /// Iterated by both BindValues and BindMultiValue, so it must be assigned before either runs;
    /// each binding's ID names the setup slot it reads or writes.
    /// </summary>
    protected System.Collections.Generic.List<SecureRecordBase.ColumnBinding> Bindings;

    //initialization
    public ColumnSetupMapper(Valraria.Model.IAccessContext context) : base(context)
    {
        // Fetched once per mapper, so every object created by CreateSetupObject comes from the
        // same schema instance.
        SetupSchema = ModelHelpers.GetSchema<Valraria.Model.ColumnSetupSchema>(context);
    }

/// <summary>
/// Always returns a new object from SetupSchema; values are copied in only when Scope is set,
/// otherwise the caller gets an object with no bound values. The lambda reads the record by
/// ordinal, so binding indexes must be valid column positions in the record.
/// </summary>
public Valraria.Model.ColumnSetupObject CreateSetupObject(System.Data.IDataRecord record, int option = 0)
{
    Valraria.Model.ColumnSetupObject setup;

    setup = SetupSchema.CreateObject<Valraria.Model.ColumnSetupObject>();
    if (Scope != null)
        BindValues((k)=>record[k], Scope, setup);

    return setup;
}
/// <summary>
/// Each binding pulls its own column through the read delegate and stores it into the setup slot
/// keyed by its ID; bindings run in list order, so a later binding with the same ID overwrites an
/// earlier one.
/// </summary>
public void BindValues(System.Func<int, object> read, Valraria.Model.IScope scope, Valraria.Model.ColumnSetupObject setup)
{
    foreach (var binding in Bindings)
        binding.ReadInto(read, setup[binding.ID]);
}
/// <summary>
/// Reverse of BindValues: each binding reads its property from the setup and writes it into the
/// values array at the index it chooses. The cast throws InvalidCastException if setup does not
/// implement IMultiValue, and values must be long enough for every index a binding writes.
/// </summary>
public void BindMultiValue(Valraria.Model.IColumnSetupObject setup, Valraria.Model.IScope scope, object[] values)
{
    foreach (var binding in Bindings)
        binding.WriteFrom((j, k)=>values[j] = k, ((Valraria.Model.IMultiValue)setup).Property<Valraria.Model.IValue>(binding.ID));
}
protected void ApplyRow(SqlClauseBuilder clause, object[] values)
{
}
/// <summary>
/// The name comes from GenerateUniqueKey applied to a fixed table string.
/// </summary>
protected string GetSourceName(System.Data.SqlClient.SqlConnection connection, System.Data.SqlClient.SqlTransaction transaction)
{
    return GenerateUniqueKey(StringTableLoader.GetString(129218));
}

/// <summary>
/// Abstract base for resolvers that turn database rows into column definitions; subclasses supply
/// the two GetFieldSchema lookups, and the base turns a found schema into a reference string
/// relative to MultiValueSchema.
/// </summary>
public abstract class FieldResolverBase
{
//data
    protected Valraria.Model.MxMultiValueSchema MultiValueSchema;
    /// <summary>
    /// Derived from the schema passed to the constructor, so every column and fallback schema
    /// created by a resolver shares that schema's access context.
    /// </summary>
    public Valraria.Model.IAccessContext Context { get { return MultiValueSchema.AContext; } }
    /// <summary>
    /// Looks a field up by name; the int is the field type, which some subclasses use to choose
    /// between alternate schema entries.
    /// </summary>
    public abstract Valraria.Model.MxFieldSchema GetFieldSchema(string name, int fieldType);
    public abstract Valraria.Model.MxFieldSchema GetFieldSchema(int typeId, int fieldType);

//initialization
    public FieldResolverBase(Valraria.Model.MxMultiValueSchema schema)
    {
        MultiValueSchema = schema;
    }
//methods
public virtual void AddColumnDefs(System.Collections.Generic.List<Valraria.Model.ColumnDefObject> columns)
{
    }
/// <summary>
/// Consecutive rows with the same row[1] value feed one column; a new column starts whenever the
/// value changes. For group values 1,1,2,1 three columns are made: rows one and two fill the first,
/// row three the second, and row four a third, because only the previous row is compared. The
/// column == null test makes the first row start a column even when its value is 0. The return
/// counts every entry in columns, including any present before the call.
/// </summary>
public virtual int BuildColumnDefs(System.Collections.Generic.IEnumerable<object[]> rows, System.Collections.Generic.List<Valraria.Model.ColumnDefObject> columns)
{
    int group, current;
    Valraria.Model.ColumnDefObject column;

    group = 0;
    column = null;
    current = 0;
    foreach (var row in rows)
    {
        // A row[1] that cannot be read as an integer is treated as group 0.
        current = SecureRecordBase.DataColumn.ToInt32Value(row[1], (System.Nullable<int>)0);
        if (current != group || column == null)
        {
            group = current;
            column = new Valraria.Model.ColumnDefSchema(Context, new Valraria.Model.FieldCode(StringTableLoader.GetString(129228))).CreateObject<Valraria.Model.ColumnDefObject>();
            columns.Add(column);
        }
        // The bool result is ignored, so a column stays in the list even when none of its rows
        // resolve to a field.
        this.FillColumnDef(row, column);
    }
    return columns.Count;
}
/// <summary>
/// Lazy iterator: the connection, command and reader stay open until enumeration finishes or the
/// enumerator is disposed, and no query runs until the first MoveNext. Each row is a fresh
/// nine-slot array, so callers may keep references to it; GetValues fills at most nine values, and
/// an empty result yields nothing.
/// </summary>
internal virtual System.Collections.Generic.IEnumerable<object[]> ReadRows(Valraria.Model.IAccessContext context, int parentId)
{
    using (var query = new SqlRecordQuery(context))
    using (var command = query.Connection.CreateCommand())
    {
        command.CommandText = string.Format(StringTableLoader.GetString(129161), System.Convert.ToInt32(parentId));
        using (var reader = command.ExecuteReader())
        {
            if (reader.HasRows) while (reader.Read())
            {
                var row = new object[9];
                reader.GetValues(row);
                yield return row;
            }
        }
    }
}
/// <summary>
/// Resolves the row's field, writes the header properties once per column, then appends the field
/// to the column's source. Returns false without touching the column when a field is needed but
/// cannot be resolved; returns true when bit 8 of the flags is set, in which case only header
/// properties are written.
/// </summary>
public virtual bool FillColumnDef(object[] row, Valraria.Model.ColumnDefObject column)
{
    string field;
    string name, format, data;
    int flags, typeId;

    flags = SecureRecordBase.DataColumn.ToInt32Value(row[4], (System.Nullable<int>)0);
    // With bit 8 set the row needs no field, so resolution is skipped and the source and index
    // steps below are skipped too because field stays null.
    if ((flags & 8) == 8)
        field = null;
    else
    {
        // A zero type id means resolve by the name in row[3]; any other value resolves by type id.
        typeId = SecureRecordBase.DataColumn.ToInt32Value(row[5], (System.Nullable<int>)0);
        if (typeId == 0)
            field = MapFieldName(SecureRecordBase.DataColumn.ToStringOrDefault(row[3], null), SecureRecordBase.DataColumn.ToInt32Value(row[4], (System.Nullable<int>)0));
        else
            field = ResolveFieldReference(typeId, flags);

        if (field == null)
            return false;
    }

    // HasValue is false only before the first contributing row, so the first row of a group sets
    // these three properties and later rows leave them alone.
    if (column.HasValue == false)
    {
        name = SecureRecordBase.DataColumn.ToStringValue(row[6], null);
        // An empty or missing row[6] gets a fixed table string as the name instead.
        if (string.IsNullOrEmpty(name))
            column.Property<Valraria.Model.StringValue>(StringTableLoader.GetString(30325)).Value = StringTableLoader.GetString(129239);
        else
            column.Property<Valraria.Model.StringValue>(StringTableLoader.GetString(30325)).Value = name;
        // Read from row[7], defaulting to 40 when no value can be read.
        column.Property<Valraria.Model.IntegerField>(StringTableLoader.GetString(30213)).Value = SecureRecordBase.DataColumn.ToInt32Value(row[7], (System.Nullable<int>)40);
        // row[8], default 1, is cast to AlignH and stored as the enum's name; a number with no
        // matching member is stored as its digits.
        column.Property<Valraria.Model.IStringValue>(StringTableLoader.GetString(30229)).Value = ((Valraria.Model.AlignH)SecureRecordBase.DataColumn.ToInt32Value(row[8], (System.Nullable<int>)1)).ToString();
    }

    if (field != null)
    {
        // row[6] doubles as a format template for the source; a null value becomes empty, which
        // holds no placeholder, so the field reference is then used alone.
        format = SecureRecordBase.DataColumn.ToStringOrDefault(row[6], null) ?? string.Empty;
        // Every occurrence of the placeholder in the template is replaced by the field reference;
        // a template without the placeholder is ignored and the reference is used as is.
        data = format.Contains(StringTableLoader.GetString(59988)) ? format.Replace(StringTableLoader.GetString(59988), field) : field;
        // Rows of the same group accumulate: the first sets the source, each later one appends its
        // part through the join template.
        if (column.Property<Valraria.Model.StringValue>(StringTableLoader.GetString(30332)).HasValue == false)
            column.Property<Valraria.Model.StringValue>(StringTableLoader.GetString(30332)).Value = data;
        else
            column.Property<Valraria.Model.StringValue>(StringTableLoader.GetString(30332)).Value += string.Format(StringTableLoader.GetString(129235), data);
        // row[1] is one-based and the index is stored zero-based, so group value 3 is formatted
        // with 2.
        column.Property<Valraria.Model.StringValue>(StringTableLoader.GetString(30314)).Value = string.Format(StringTableLoader.GetString(129243), SecureRecordBase.DataColumn.ToInt32Value(row[1], default(System.Nullable<int>)) - 1);
    }

    return true;
}
/// <summary>
/// Returns null for a missing schema, which makes FillColumnDef return false. The reference is the
/// field's FID made relative to this resolver's schema code; plain string schemas use one template,
/// while every other schema, RefStringSchema included, uses a second template with an extra table
/// string argument.
/// </summary>
protected string FormatFieldReference(Valraria.Model.MxFieldSchema schema)
{
    string reference;

    if (schema == null)
        return null;

    reference = Valraria.Model.FieldCode.ParseRelative(schema.Code.FID, MultiValueSchema.Code.ID);
    if (schema is Valraria.Model.StringSchema && !(schema is Valraria.Model.RefStringSchema))
        return string.Format(StringTableLoader.GetString(129248), reference);

    // The extra argument is the same table string that ApplyUdfMappings checks for at the end of
    // names.
    return string.Format(StringTableLoader.GetString(129268), reference, StringTableLoader.GetString(129275));
}
/// <summary>
/// Resolves by type id through the subclass lookup, then formats; null flows through when the
/// lookup finds nothing.
/// </summary>
public string ResolveFieldReference(int typeId, int fieldType)
{
    Valraria.Model.MxFieldSchema schema;

    schema = GetFieldSchema(typeId, fieldType);
    return FormatFieldReference(schema);
}
/// <summary>
/// Virtual so subclasses can answer selected names with fixed strings before falling through to the
/// schema lookup and formatting here.
/// </summary>
public virtual string MapFieldName(string name, int fieldType)
{
    Valraria.Model.MxFieldSchema schema;

    schema = GetFieldSchema(name, fieldType);
    return FormatFieldReference(schema);
}
/// <summary>
/// True for exactly seven field type codes; the Udf and Company resolvers use it to pick alternate
/// schema entries and to decide whether an unknown name may go to the fallback resolver.
/// </summary>
protected bool IsMultiSelectType(int fieldType)
{
        switch (fieldType)
        {
        case 0x111: case 0x114: case 0x211: case 0x411: case 0x1011: case 0x12: return true;
        default: return 0x811 == fieldType;
        }
}
}

/// <summary>
/// Resolves address book entry fields: names are lowered with ToSysLower and matched against a
/// fixed table, first match wins, and unknown names give null.
/// </summary>
public class AbEntryFieldResolver : FieldResolverBase
{
    public AbEntryFieldResolver(Valraria.Model.AbEntrySchema schema) : base(schema)
    {
    }
public override Valraria.Model.MxFieldSchema GetFieldSchema(string name, int fieldType)
{
    string key;

    // Null or empty names return null before lowering, so FillColumnDef reports the row as
    // unresolved.
    if (string.IsNullOrEmpty(name))
        return null;

    key = ModelHelpers.ToSysLower(name);
    if (key == StringTableLoader.GetString(74367)) return MultiValueSchema[StringTableLoader.GetString(11848)];
    if (key == StringTableLoader.GetString(46242)) return MultiValueSchema[StringTableLoader.GetString(12125)];
    if (key == StringTableLoader.GetString(46150)) return MultiValueSchema[StringTableLoader.GetString(12138)];
    if (key == StringTableLoader.GetString(46383)) return MultiValueSchema[StringTableLoader.GetString(12039)];
    if (key == StringTableLoader.GetString(17855)) return MultiValueSchema[StringTableLoader.GetString(130726)];
    if (key == StringTableLoader.GetString(49495)) return MultiValueSchema[StringTableLoader.GetString(12221)];
    if (key == StringTableLoader.GetString(46228)) return MultiValueSchema[StringTableLoader.GetString(28557)];
    if (key == StringTableLoader.GetString(46284)) return MultiValueSchema[StringTableLoader.GetString(12082)];
    if (key == StringTableLoader.GetString(46192)) return MultiValueSchema[StringTableLoader.GetString(17713)];
    if (key == StringTableLoader.GetString(54522)) return MultiValueSchema[StringTableLoader.GetString(17705)];
    if (key == StringTableLoader.GetString(54454)) return MultiValueSchema[StringTableLoader.GetString(12097)];
    if (key == StringTableLoader.GetString(54457)) return MultiValueSchema[StringTableLoader.GetString(12116)];
    if (key == StringTableLoader.GetString(74443)) return MultiValueSchema[StringTableLoader.GetString(11811)];
    if (key == StringTableLoader.GetString(74484)) return MultiValueSchema[StringTableLoader.GetString(11838)];
    if (key == StringTableLoader.GetString(74389)) return MultiValueSchema[StringTableLoader.GetString(11721)];
    // This and the next key both resolve to the same schema entry.
    if (key == StringTableLoader.GetString(115299)) return MultiValueSchema[StringTableLoader.GetString(16571)];
    if (key == StringTableLoader.GetString(130700)) return MultiValueSchema[StringTableLoader.GetString(16571)];
    if (key == StringTableLoader.GetString(77202)) return MultiValueSchema[StringTableLoader.GetString(12163)];
    if (key == StringTableLoader.GetString(46756)) return MultiValueSchema[StringTableLoader.GetString(36840)];
    if (key == StringTableLoader.GetString(46314)) return MultiValueSchema[StringTableLoader.GetString(36856)];
    if (key == StringTableLoader.GetString(46210)) return MultiValueSchema[StringTableLoader.GetString(28667)];
    if (key == StringTableLoader.GetString(46725)) return MultiValueSchema[StringTableLoader.GetString(17609)];
    if (key == StringTableLoader.GetString(77229)) return MultiValueSchema[StringTableLoader.GetString(12184)];
    if (key == StringTableLoader.GetString(77221)) return MultiValueSchema[StringTableLoader.GetString(12181)];
    if (key == StringTableLoader.GetString(46742)) return MultiValueSchema[StringTableLoader.GetString(17606)];
    if (key == StringTableLoader.GetString(54304)) return MultiValueSchema[StringTableLoader.GetString(12166)];
    if (key == StringTableLoader.GetString(52200)) return MultiValueSchema[StringTableLoader.GetString(130730)];
    if (key == StringTableLoader.GetString(74624)) return MultiValueSchema[StringTableLoader.GetString(11970)];
    if (key == StringTableLoader.GetString(74727)) return MultiValueSchema[StringTableLoader.GetString(11871)];
    if (key == StringTableLoader.GetString(74632)) return MultiValueSchema[StringTableLoader.GetString(11984)];
    if (key == StringTableLoader.GetString(74683)) return MultiValueSchema[StringTableLoader.GetString(12001)];
    if (key == StringTableLoader.GetString(74650)) return MultiValueSchema[StringTableLoader.GetString(11882)];
    if (key == StringTableLoader.GetString(74563)) return MultiValueSchema[StringTableLoader.GetString(12023)];
    if (key == StringTableLoader.GetString(74622)) return MultiValueSchema[StringTableLoader.GetString(11904)];
    if (key == StringTableLoader.GetString(74589)) return MultiValueSchema[StringTableLoader.GetString(11781)];
    if (key == StringTableLoader.GetString(74502)) return MultiValueSchema[StringTableLoader.GetString(11926)];
    if (key == StringTableLoader.GetString(74545)) return MultiValueSchema[StringTableLoader.GetString(11943)];
    if (key == StringTableLoader.GetString(74512)) return MultiValueSchema[StringTableLoader.GetString(11792)];
    if (key == StringTableLoader.GetString(74553)) return MultiValueSchema[StringTableLoader.GetString(11957)];
    if (key == StringTableLoader.GetString(87433)) return MultiValueSchema[StringTableLoader.GetString(12193)];
    if (key == StringTableLoader.GetString(54433)) return MultiValueSchema[StringTableLoader.GetString(16684)];
    if (key == StringTableLoader.GetString(52180)) return MultiValueSchema[StringTableLoader.GetString(12202)];
    if (key == StringTableLoader.GetString(46388)) return MultiValueSchema[StringTableLoader.GetString(12052)];
    if (key == StringTableLoader.GetString(74346)) return MultiValueSchema[StringTableLoader.GetString(54675)];
    if (key == StringTableLoader.GetString(74050)) return MultiValueSchema[StringTableLoader.GetString(11748)];
    if (key == StringTableLoader.GetString(46395)) return MultiValueSchema[StringTableLoader.GetString(12066)];
    if (key == StringTableLoader.GetString(130716)) return MultiValueSchema[StringTableLoader.GetString(130631)];
    return null;
}
/// <summary>
/// Three specific type ids map to their code plus a table suffix; every other id maps to its plain
/// code. Either lookup can return null, which FormatFieldReference passes on as null.
/// </summary>
public override Valraria.Model.MxFieldSchema GetFieldSchema(int typeId, int fieldType)
{
        switch (typeId)
        {
        case 58850: case 58852: case 58853:
            return MultiValueSchema[Valraria.Model.Access.UdfDefinitionRecord.TypeId2Code(typeId) + StringTableLoader.GetString(25908)];
        default:
            break;
        }
    return MultiValueSchema[Valraria.Model.Access.UdfDefinitionRecord.TypeId2Code(typeId)];
}
/// <summary>
/// A few names return fixed reference strings directly, skipping the schema lookup and formatting;
/// two of the names share one result. All other names go through the base lookup.
/// </summary>
public override string MapFieldName(string name, int fieldType)
{
    string key;

    key = ModelHelpers.ToSysLower(name);
    if (key == StringTableLoader.GetString(130642) || key == StringTableLoader.GetString(17855)) return StringTableLoader.GetString(130662);
    if (key == StringTableLoader.GetString(49812)) return StringTableLoader.GetString(130608);
    if (key == StringTableLoader.GetString(46228)) return StringTableLoader.GetString(130545);
    if (key == StringTableLoader.GetString(46210)) return StringTableLoader.GetString(130432);
    return base.MapFieldName(name, fieldType);
}
}

/// <summary>
/// Resolves user-defined fields against its own schema, falling back to the address book table for
/// names or type ids it does not know.
/// </summary>
public class UdfFieldResolver : FieldResolverBase
{
//data
    protected FieldResolverBase CachedFallback;
    /// <summary>
    /// Built on first use and reused for the resolver's lifetime; it wraps a new AbEntrySchema on
    /// the same context, so its results must be looked up again in this resolver's schema.
    /// </summary>
    protected FieldResolverBase Fallback { get { if (CachedFallback == null) CachedFallback = new AbEntryFieldResolver(new Valraria.Model.AbEntrySchema(Context, new Valraria.Model.FieldCode(StringTableLoader.GetString(25961)), Valraria.Model.ClientType.AbEntry)); return CachedFallback; } }

//initialization
    public UdfFieldResolver(Valraria.Model.MxMultiValueSchema schema) : base(schema)
    {
    }
//methods
public override Valraria.Model.MxFieldSchema GetFieldSchema(string name, int fieldType)
{
    string key;

    // Checked before lowering, so null or empty names never reach the table or the fallback.
    if (string.IsNullOrEmpty(name))
        return null;

    key = ModelHelpers.ToSysLower(name);
    if (key == StringTableLoader.GetString(130443)) return MultiValueSchema[StringTableLoader.GetString(30792)];
    if (key == StringTableLoader.GetString(130458)) return MultiValueSchema[StringTableLoader.GetString(32064)];
    if (key == StringTableLoader.GetString(82406)) return MultiValueSchema[StringTableLoader.GetString(28602)];
    if (key == StringTableLoader.GetString(82316)) return MultiValueSchema[StringTableLoader.GetString(28536)];
    if (key == StringTableLoader.GetString(130477)) return MultiValueSchema[StringTableLoader.GetString(28691)];
    if (key == StringTableLoader.GetString(130495)) return MultiValueSchema[StringTableLoader.GetString(28132)];
    if (key == StringTableLoader.GetString(130377)) return MultiValueSchema[StringTableLoader.GetString(28458)];
    if (key == StringTableLoader.GetString(40980)) return MultiValueSchema[StringTableLoader.GetString(30899)];
    // For multi-select field types the same name maps to a different schema entry than for other
    // types.
    if (key == StringTableLoader.GetString(46192)) return IsMultiSelectType(fieldType) ? MultiValueSchema[StringTableLoader.GetString(130346)] : MultiValueSchema[StringTableLoader.GetString(17713)];
    if (key == StringTableLoader.GetString(54522)) return IsMultiSelectType(fieldType) ? MultiValueSchema[StringTableLoader.GetString(130247)] : MultiValueSchema[StringTableLoader.GetString(17705)];
    if (key == StringTableLoader.GetString(130398)) return MultiValueSchema[StringTableLoader.GetString(27905)];
    if (key == StringTableLoader.GetString(52229)) return MultiValueSchema[StringTableLoader.GetString(18395)];
    if (key == StringTableLoader.GetString(130408)) return MultiValueSchema[StringTableLoader.GetString(30904)];
    if (key == StringTableLoader.GetString(46725)) return MultiValueSchema[StringTableLoader.GetString(17609)];
    if (key == StringTableLoader.GetString(130427)) return MultiValueSchema[StringTableLoader.GetString(28502)];
    if (key == StringTableLoader.GetString(46742)) return MultiValueSchema[StringTableLoader.GetString(17606)];
    if (key == StringTableLoader.GetString(30973)) return MultiValueSchema[StringTableLoader.GetString(28584)];
    if (key == StringTableLoader.GetString(130319)) return MultiValueSchema[StringTableLoader.GetString(32073)];
    if (key == StringTableLoader.GetString(27864)) return MultiValueSchema[StringTableLoader.GetString(130263)];
    if (key == StringTableLoader.GetString(82374)) return MultiValueSchema[StringTableLoader.GetString(16539)];
    if (key == StringTableLoader.GetString(29187)) return MultiValueSchema[StringTableLoader.GetString(16566)];
    if (key == StringTableLoader.GetString(130329)) return MultiValueSchema[StringTableLoader.GetString(28414)];
    if (key == StringTableLoader.GetString(96695)) return MultiValueSchema[StringTableLoader.GetString(96500)];
        // Only multi-select types use the fallback: the AbEntry resolver finds the field, and its
        // FID is looked up again here so the result belongs to this schema or is null. Other
        // unknown names return null.
        if (IsMultiSelectType(fieldType) && Fallback.GetFieldSchema(name, fieldType) is Valraria.Model.MxFieldSchema fallback)
            return MultiValueSchema[fallback.Code.FID];
    return null;
}
/// <summary>
/// Tries the type's code directly first; the fallback is used for any field type when that fails,
/// and its FID is looked up again in this schema, so the result is null if this schema lacks the
/// field.
/// </summary>
public override Valraria.Model.MxFieldSchema GetFieldSchema(int typeId, int fieldType)
{
    var schema = MultiValueSchema[Valraria.Model.Access.UdfDefinitionRecord.TypeId2Code(typeId)];
        if (schema == null && Fallback.GetFieldSchema(typeId, fieldType) is Valraria.Model.MxFieldSchema fallback)
            schema = MultiValueSchema[fallback.Code.FID];
    return schema;
}
/// <summary>
/// Answers selected names with fixed strings and sends the rest to the base lookup; unlike
/// GetFieldSchema it does no null check before lowering.
/// </summary>
public override string MapFieldName(string name, int fieldType)
{
    string key;

    key = ModelHelpers.ToSysLower(name);
    if (key == StringTableLoader.GetString(41070)) return StringTableLoader.GetString(130432);
    if (key == StringTableLoader.GetString(82707)) return StringTableLoader.GetString(130216);
    if (key == StringTableLoader.GetString(17855)) return StringTableLoader.GetString(130071);
    if (key == StringTableLoader.GetString(82715)) return StringTableLoader.GetString(127996);
    if (key == StringTableLoader.GetString(130283)) return StringTableLoader.GetString(127838);
    if (key == StringTableLoader.GetString(82298)) return StringTableLoader.GetString(127871);
    if (key == StringTableLoader.GetString(41012)) return StringTableLoader.GetString(127731);
    if (key == StringTableLoader.GetString(130297)) return StringTableLoader.GetString(127643);
    if (key == StringTableLoader.GetString(130194)) return StringTableLoader.GetString(127600);
    return base.MapFieldName(name, fieldType);
}
}

/// <summary>
/// Same lookup structure as UdfFieldResolver with its own name table; it keeps its own fallback
/// cache, so the two resolvers never share an AbEntry resolver.
/// </summary>
public class CompanyFieldResolver : FieldResolverBase
{
//data
    protected FieldResolverBase CachedFallback;
    protected FieldResolverBase Fallback { get { if (CachedFallback == null) CachedFallback = new AbEntryFieldResolver(new Valraria.Model.AbEntrySchema(Context, new Valraria.Model.FieldCode(StringTableLoader.GetString(25961)), Valraria.Model.ClientType.AbEntry)); return CachedFallback; } }

//initialization
    public CompanyFieldResolver(Valraria.Model.MxMultiValueSchema schema) : base(schema)
    {
    }
//methods
public override Valraria.Model.MxFieldSchema GetFieldSchema(string name, int fieldType)
{
    string key;

    if (string.IsNullOrEmpty(name))
        return null;

    key = ModelHelpers.ToSysLower(name);
    if (key == StringTableLoader.GetString(46210)) return MultiValueSchema[StringTableLoader.GetString(28667)];
    if (key == StringTableLoader.GetString(65602)) return MultiValueSchema[StringTableLoader.GetString(32073)];
    if (key == StringTableLoader.GetString(80838)) return MultiValueSchema[StringTableLoader.GetString(29366)];
    if (key == StringTableLoader.GetString(65737)) return MultiValueSchema[StringTableLoader.GetString(29329)];
    if (key == StringTableLoader.GetString(49506)) return MultiValueSchema[StringTableLoader.GetString(28458)];
    if (key == StringTableLoader.GetString(65604)) return MultiValueSchema[StringTableLoader.GetString(32064)];
    if (key == StringTableLoader.GetString(31882)) return MultiValueSchema[StringTableLoader.GetString(32036)];
    if (key == StringTableLoader.GetString(52229)) return MultiValueSchema[StringTableLoader.GetString(18395)];
    if (key == StringTableLoader.GetString(29187)) return MultiValueSchema[StringTableLoader.GetString(16566)];
    if (key == StringTableLoader.GetString(89354)) return MultiValueSchema[StringTableLoader.GetString(31943)];
    if (key == StringTableLoader.GetString(65694)) return MultiValueSchema[StringTableLoader.GetString(29369)];
    if (key == StringTableLoader.GetString(127465)) return MultiValueSchema[StringTableLoader.GetString(29250)];
    if (key == StringTableLoader.GetString(127487)) return MultiValueSchema[StringTableLoader.GetString(29271)];
    if (key == StringTableLoader.GetString(66730)) return MultiValueSchema[StringTableLoader.GetString(29435)];
    if (key == StringTableLoader.GetString(29194)) return MultiValueSchema[StringTableLoader.GetString(28693)];
    if (key == StringTableLoader.GetString(29200)) return MultiValueSchema[StringTableLoader.GetString(16571)];
    if (key == StringTableLoader.GetString(29213)) return MultiValueSchema[StringTableLoader.GetString(28691)];
    if (key == StringTableLoader.GetString(29220)) return MultiValueSchema[StringTableLoader.GetString(28698)];
    if (key == StringTableLoader.GetString(127374)) return MultiValueSchema[StringTableLoader.GetString(29292)];
    if (key == StringTableLoader.GetString(46725)) return MultiValueSchema[StringTableLoader.GetString(17609)];
    if (key == StringTableLoader.GetString(46192)) return IsMultiSelectType(fieldType) ? MultiValueSchema[StringTableLoader.GetString(130346)] : MultiValueSchema[StringTableLoader.GetString(17713)];
    if (key == StringTableLoader.GetString(54522)) return IsMultiSelectType(fieldType) ? MultiValueSchema[StringTableLoader.GetString(130247)] : MultiValueSchema[StringTableLoader.GetString(17705)];
    if (key == StringTableLoader.GetString(46742)) return MultiValueSchema[StringTableLoader.GetString(17606)];
        // As in UdfFieldResolver, only multi-select field types may resolve unknown names through
        // the AbEntry table, and the result is looked up again by FID in this schema.
        if (IsMultiSelectType(fieldType) && Fallback.GetFieldSchema(name, fieldType) is Valraria.Model.MxFieldSchema fallback)
            return MultiValueSchema[fallback.Code.FID];
    return null;
}
public override Valraria.Model.MxFieldSchema GetFieldSchema(int typeId, int fieldType)
{
    var schema = MultiValueSchema[Valraria.Model.Access.UdfDefinitionRecord.TypeId2Code(typeId)];
        // Direct code first, then the fallback for any field type, mapped back into this schema by
        // FID.
        if (schema == null && Fallback.GetFieldSchema(typeId, fieldType) is Valraria.Model.MxFieldSchema fallback)
            schema = MultiValueSchema[fallback.Code.FID];
    return schema;
}
/// <summary>
/// Two names give fixed strings; one of those strings is also returned by the Udf and AbEntry
/// resolvers for the same or another name.
/// </summary>
public override string MapFieldName(string name, int fieldType)
{
    string key;

    key = ModelHelpers.ToSysLower(name);
    if (key == StringTableLoader.GetString(46210)) return StringTableLoader.GetString(130432);
    if (key == StringTableLoader.GetString(49495)) return StringTableLoader.GetString(130071);
    return base.MapFieldName(name, fieldType);
}
}

/// <summary>
/// Builds column definitions from a ten-value row keyed by row[2]; it never resolves fields through
/// a schema, so both GetFieldSchema overrides return null and FillColumnDef is replaced.
/// </summary>
public class StandardColumnBuilder : FieldResolverBase
{
//initialization
    public StandardColumnBuilder(Valraria.Model.MxMultiValueSchema schema) : base(schema)
    {
    }
//methods
public override void AddColumnDefs(System.Collections.Generic.List<Valraria.Model.ColumnDefObject> columns)
{
    int index;

    index = 0;
    columns.Add(this.CreateColumnDef(ref index, StringTableLoader.GetString(17891), StringTableLoader.GetString(127384)));
    columns.Add(this.CreateColumnDef(ref index, StringTableLoader.GetString(11533), StringTableLoader.GetString(127410)));
    columns.Add(this.CreateColumnDef(ref index, StringTableLoader.GetString(8980), StringTableLoader.GetString(127305)));
    columns.Add(this.CreateColumnDef(ref index, StringTableLoader.GetString(16566), StringTableLoader.GetString(127329)));
    columns.Add(this.CreateColumnDef(ref index, StringTableLoader.GetString(29435), StringTableLoader.GetString(127353)));
    columns.Add(this.CreateColumnDef(ref index, StringTableLoader.GetString(11525), StringTableLoader.GetString(127261)));
    columns.Add(this.CreateColumnDef(ref index, StringTableLoader.GetString(127286), StringTableLoader.GetString(127175)));
    columns.Add(this.CreateColumnDef(ref index, StringTableLoader.GetString(31915), StringTableLoader.GetString(127204)));
    columns.Add(this.CreateColumnDef(ref index, StringTableLoader.GetString(63629), StringTableLoader.GetString(127228)));
    columns.Add(this.CreateColumnDef(ref index, StringTableLoader.GetString(11658), StringTableLoader.GetString(127126)));
    columns.Add(this.CreateColumnDef(ref index, StringTableLoader.GetString(127048), StringTableLoader.GetString(127063)));
}
/// <summary>
/// Same lazy pattern as the base version but with ten slots; when the reader returns fewer values,
/// the unfilled slots, including slot 9, stay null.
/// </summary>
internal override System.Collections.Generic.IEnumerable<object[]> ReadRows(Valraria.Model.IAccessContext context, int parentId)
{
    using (var query = new SqlRecordQuery(context))
    using (var command = query.Connection.CreateCommand())
    {
        command.CommandText = string.Format(StringTableLoader.GetString(126983), System.Convert.ToInt32(parentId));
        using (var reader = command.ExecuteReader())
        {
            if (reader.HasRows) while (reader.Read())
            {
                var row = new object[10];
                reader.GetValues(row);
                yield return row;
            }
        }
    }
}
/// <summary>
/// Merges rows with the same row[2] key into one array whose slot 9 gathers the row[3] and row[4]
/// pairs, then builds one column per key. For two rows with key 5, the first gets its pair
/// formatted into slot 9, and the second appends its own pair through the join template. Columns
/// come out in the dictionary's enumeration order, which Dictionary does not guarantee.
/// </summary>
public override int BuildColumnDefs(System.Collections.Generic.IEnumerable<object[]> rows, System.Collections.Generic.List<Valraria.Model.ColumnDefObject> columns)
{
    var groups = new System.Collections.Generic.Dictionary<int, object[]>(48);
    foreach (var row in rows)
    {
        int key;
        object[] grouped;

        key = SecureRecordBase.DataColumn.ToInt32Value(row[2], default(System.Nullable<int>));
        if (groups.TryGetValue(key, out grouped))
        {
            // Every later row for a key adds its pair, even when its row[4] is null.
            if (!SecureRecordBase.IsNullValue(grouped[9]))
                grouped[9] = string.Format(StringTableLoader.GetString(127093), grouped[9], row[3], row[4]);
            else
                grouped[9] = string.Format(StringTableLoader.GetString(11611), row[3], row[4]);
            continue;
        }
        // A first row with null row[4] is stored as is, so its slot 9 keeps whatever the reader
        // put there.
        if (SecureRecordBase.IsNullValue(row[4]))
        {
            groups.Add(key, row);
            continue;
        }
        // A copy is stored so slot 9 can hold the merged text without changing the array the
        // reader produced.
        grouped = new object[10];
        row.CopyTo(grouped, 0);
        grouped[9] = string.Format(StringTableLoader.GetString(11611), row[3], row[4]);
        groups.Add(key, grouped);
    }

    foreach (var values in groups.Values)
    {
        Valraria.Model.ColumnDefObject column;

        column = new Valraria.Model.ColumnDefSchema(Context, new Valraria.Model.FieldCode(StringTableLoader.GetString(129228))).CreateObject<Valraria.Model.ColumnDefObject>();
        this.FillColumnDef(values, column);
        columns.Add(column);
    }

    return columns.Count;
}
/// <summary>
/// Writes the index from row[2] without the zero-based shift the base uses, the name from row[5]
/// and the integer from row[6], default 40. row[7] is checked for two table strings, first match
/// wins, and the property is cleared when neither appears. Always returns true.
/// </summary>
public override bool FillColumnDef(object[] row, Valraria.Model.ColumnDefObject column)
{
    string reference;

    column.Property<Valraria.Model.IStringValue>(StringTableLoader.GetString(30314)).Value = string.Format(StringTableLoader.GetString(129243), SecureRecordBase.DataColumn.ToInt32Value(row[2], default(System.Nullable<int>)));
    column.Property<Valraria.Model.IStringValue>(StringTableLoader.GetString(30325)).Value = SecureRecordBase.DataColumn.ToStringOrDefault(row[5], null);
    column.Property<Valraria.Model.IIntegerValue>(StringTableLoader.GetString(30213)).Value = SecureRecordBase.DataColumn.ToInt32Value(row[6], (System.Nullable<int>)40);
    reference = SecureRecordBase.DataColumn.ToStringOrDefault(row[7], null);
    if (ModelHelpers.SysString.IndexOf(reference, StringTableLoader.GetString(89514), 0) >= 0)
        column.Property<Valraria.Model.IStringValue>(StringTableLoader.GetString(30211)).Value = StringTableLoader.GetString(89514);
    else if (ModelHelpers.SysString.IndexOf(reference, StringTableLoader.GetString(48300), 0) >= 0)
        column.Property<Valraria.Model.IStringValue>(StringTableLoader.GetString(30211)).Value = StringTableLoader.GetString(48300);
    else
        column.Property2(StringTableLoader.GetString(30211)).Clear();
    // The source is written by ApplyUdfMappings, which may rewrite row[7] before storing it.
    this.ApplyUdfMappings(row, column, 19);
    return true;
}
/// <summary>
/// Reads row[7] as the source and, when slot 9 holds mapping text, checks each name:typeId pair
/// against the schema for entityType. Pairs whose field resolves to a UdfFieldCode with the same
/// TypeId leave the source alone; any other pair rewrites the matching token. An entry without a
/// colon throws IndexOutOfRangeException and a non-numeric id throws FormatException.
/// </summary>
protected void ApplyUdfMappings(object[] row, Valraria.Model.ColumnDefObject column, int entityType)
{
    string source;

    source = SecureRecordBase.DataColumn.ToStringOrDefault(row[7], null);
    if (!SecureRecordBase.IsNullValue(row[9]))
    {
        Valraria.Model.MxObjectSchema schema = Valraria.Model.ColumnSetupSchema.EntityType2Schema(column.Schema.AContext, entityType);
        foreach (var mapping in SecureRecordBase.DataColumn.ToStringValue(row[9], null).Split(';'))
        {
            int typeId;
            string[] parts = mapping.Split(':');
            typeId = System.Convert.ToInt32(parts[1]);
            string name = parts[0];
            // Names ending in that table string lose their last 13 characters before the schema
            // lookup.
            if (name.EndsWith(StringTableLoader.GetString(129275)))
                name = name.Remove(name.Length - 13);
            Valraria.Model.MxFieldSchema field = schema[name];
            Valraria.Model.UdfFieldCode code = null;
            if (field != null)
                code = field.Code as Valraria.Model.UdfFieldCode;
            if (code == null || code.TypeId != typeId)
            {
                int? resolvedType = 0;
                string first = string.Empty, second = string.Empty;
                // ParseScode consumes name through ref; the loop keeps parsing until a token
                // contains the table marker or name runs out, and the last token parsed is used.
                string scode = Valraria.Model.FieldCode.ParseScode(ref name, schema.Code.ID);
                while (!string.IsNullOrEmpty(name) && ModelHelpers.SysString.IndexOf(scode, StringTableLoader.GetString(36086), 0) < 0)
                    scode = Valraria.Model.FieldCode.ParseScode(ref name, schema.Code.ID);
                // ResolveCode sets resolvedType and the two out strings; resolvedType starts at 0,
                // and that value chooses the first branch below.
                Valraria.Model.Access.UdfDefinitionRecord.ResolveCode(scode, ref resolvedType, ref first, ref second);
                switch (resolvedType)
                {
                case 0:
                    // Every occurrence of the parsed token in the source is replaced by the code
                    // for the mapped type id.
                    source = source.Replace(scode, Valraria.Model.Access.UdfDefinitionRecord.TypeId2Code(typeId));
                    break;
                default:
                    // Every occurrence of the template formatted with the resolved type is
                    // replaced by the template formatted with the mapped id, so resolved type 7
                    // and id 9 turn each template(7) into template(9).
                    source = source.Replace(string.Format(StringTableLoader.GetString(127097), resolvedType ?? 0), string.Format(StringTableLoader.GetString(127097), typeId));
                    break;
                }
            }
        }
    }

    // Written even when slot 9 is empty, in which case the source is row[7] unchanged.
    column.Property<Valraria.Model.IStringValue>(StringTableLoader.GetString(30332)).Value = source;
}
public override Valraria.Model.MxFieldSchema GetFieldSchema(string name, int fieldType)
{
    return null;
}
public override Valraria.Model.MxFieldSchema GetFieldSchema(int typeId, int fieldType)
{
    return null;
}

    /// <summary>
    /// Post-increments index through ref, so successive calls in AddColumnDefs number columns 0, 1,
    /// 2 and so on, and the caller's counter ends one past the last index used.
    /// </summary>
    protected Valraria.Model.ColumnDefObject CreateColumnDef(ref int index, string field, string source)
    {
        Valraria.Model.ColumnDefObject column;

        column = new Valraria.Model.ColumnDefSchema(Context, new Valraria.Model.FieldCode(StringTableLoader.GetString(129228))).CreateObject<Valraria.Model.ColumnDefObject>();
        column.Property<Valraria.Model.IStringValue>(StringTableLoader.GetString(30314)).Value = string.Format(StringTableLoader.GetString(129243), index++);
        column.Property<Valraria.Model.IStringValue>(StringTableLoader.GetString(30325)).Value = field;
        column.Property<Valraria.Model.IStringValue>(StringTableLoader.GetString(30332)).Value = source;
        return column;
    }
}
}
