/*
 * Maps notes between the data-layer Note record and the model's INoteObject in both directions.
 * CreateNoteObject builds a NoteContext, which parses the key and copies the access values, and
 * then WriteScopedFields copies each field named in the scope by its schema type. ReadScopedFields
 * copies the other way for a smaller set of types. The handler from SetSecurity is read only when
 * a scope includes a SecStatus2Lvl field. The NoteAccess accessor is created on first use and
 * released in Dispose.
 */
using Valraria.Data;
using Valraria.Model;
using Valraria.Model.Access;
using Valraria.Model.Security;
using Note = Valraria.Data.Note;

internal class NoteRepository : FieldMapper
{
    /// <summary>
    /// Set by SetSecurity and passed to SecStatus2LvlField.Update during WriteScopedFields. Call
    /// SetSecurity before writing a scope that contains such a field.
    /// </summary>
    protected NoteSecHandler securityHandler;
    /// <summary>
    /// Created lazily by Accessor and held by this repository until Dispose.
    /// </summary>
    protected NoteAccess noteAccess;

    public NoteRepository(AccessContext c) : base(c)
    {
    }

    protected INoteObject CreateNoteObject(Note c, NoteSchema sch, IScope scope)
    {
        var note = new NoteContext(sch, c);
        return this.WriteScopedFields(c, scope, note);
    }

    public void SetSecurity(ISecContext ctx)
    {
        this.securityHandler = new NoteSecHandler(ctx);
    }

    protected INoteObject WriteScopedFields(Note c, IScope scope, INoteObject v)
    {
        // Each scope name is looked up in the target's schema. The schema type chooses the copy
        // method, which reads the source field at the schema's Code.MaxID.
        foreach (var i in scope.GetScope())
        {
            switch (i)
            {
                // This name is skipped here and in ReadScopedFields, so it is never copied as an
                // ordinary field.
                case var _ when i == StringTableLoader.GetString(16533):
                    continue;
            }

            var s = v.Schema[i];

            switch (s)
            {
                // This case is checked before the type cases. A field whose code matches is
                // written as truncated text, whatever its schema type.
                case var _ when s.Code.Any(StringTableLoader.GetString(16462)):
                    this.WriteTruncatedText(c, v.Property<StringValue>(i));
                    continue;

                case StringSchema _:
                    this.CopyStringField((MxString)c.FieldList[s.Code.MaxID], v.Property<StringValue>(i));
                    continue;

                case BooleanSchema _:
                    this.CopyFieldToBoolean((MxBoolean)c.FieldList[s.Code.MaxID], v.Property<BooleanFieldValue>(i), scope.GetPropertyScope(i));
                    continue;

                case NoteTypeSchema _:
                    this.CopyIntegerToRef((MxInteger)c.FieldList[s.Code.MaxID], v.Property<RefIntegerField>(i), scope.GetPropertyScope(i));
                    continue;

                case DateTimeSchema _:
                    this.CopyFieldToDateTime((MxDateTime)c.FieldList[s.Code.MaxID], v.Property<DateTimeField>(i));
                    continue;

                case UidKeySchema _:
                    this.ParseUidFromString((MxString)c.FieldList[s.Code.MaxID], true, v.Property<UidKey>(i));
                    continue;

                // This case uses fixed field and property names rather than i, so two source
                // fields feed one combined access object.
                case SecAccess2LvlSchema _:
                    this.ApplySecAccess2Lvl((MxString)c.FieldList[StringTableLoader.GetString(29435)], (MxString)c.FieldList[StringTableLoader.GetString(32933)], v.Property<SecAccess2LvlObject>(StringTableLoader.GetString(29978)));
                    continue;

                case MutableSchema _:
                    this.AssignStringToMutable((MxString)c.FieldList[StringTableLoader.GetString(16529)], v.Property<Mutable>(i));
                    continue;

                // This case uses break rather than continue. It is the last statement in the loop
                // body, so the effect is the same.
                case SecStatus2LvlSchema _:
                    v.Property<SecStatus2LvlField>(i).Update(this.securityHandler, c.GetSecDescriptor(), scope.GetPropertyScope(i));
                    break;
            }
        }

        return v;
    }

    protected void WriteTruncatedText(Note c, IStringValue v)
    {
        // The source value is read through ToString. For example, a 100-character value keeps its
        // first 80 characters and gains a string-table suffix, while an 80-character value is kept
        // as it is.
        var lineBreak = ((object)c.FieldList[StringTableLoader.GetString(55472)]).ToString();

        if (lineBreak.Length > 80)
        {
            lineBreak = lineBreak.Substring(0, 80) + StringTableLoader.GetString(58808);
        }

        // An empty source yields string.Empty.
        switch (string.IsNullOrEmpty(lineBreak))
        {
            case true:
                v.Value = string.Empty;
                break;

            default:
                v.Value = lineBreak;
                break;
        }
    }

    /// <summary>
    /// Copies model properties back into the data record for each name in the scope. Mutable and
    /// SecStatus2Lvl fields have no case here, so they are left unchanged.
    /// </summary>
    protected Note ReadScopedFields(INoteObject c, IScope scope, Note m)
    {
        foreach (var i in scope.GetScope())
        {
            switch (i)
            {
                case var _ when i == StringTableLoader.GetString(16533):
                    continue;
            }

            var s = c.Schema[i];

            switch (s)
            {
                case StringSchema _:
                    this.CopyStringValue(c.Property<StringValue>(i), (MxString)m.FieldList[s.Code.MaxID]);
                    continue;

                case BooleanSchema _:
                    this.CopyBooleanToField(c.Property<BooleanFieldValue>(i), (MxBoolean)m.FieldList[s.Code.MaxID]);
                    continue;

                case NoteTypeSchema _:
                    this.CopyIntegerValue(c.Property<RefIntegerField>(i), (MxInteger)m.FieldList[s.Code.MaxID]);
                    continue;

                case DateTimeSchema _:
                    this.CopyDateTimeToField(c.Property<DateTimeField>(i), (MxDateTime)m.FieldList[s.Code.MaxID]);
                    continue;

                case UidKeySchema _:
                    this.CopyUidToString(c.Property<UidKey>(i), (MxString)m.FieldList[s.Code.MaxID], true);
                    continue;

                case SecAccess2LvlSchema _:
                    this.CopySecAccessKeys(c.Property<SecAccess2LvlObject>(StringTableLoader.GetString(29978)), (MxString)m.FieldList[StringTableLoader.GetString(29435)], (MxString)m.FieldList[StringTableLoader.GetString(32933)]);
                    continue;
            }
        }

        return m;
    }

    protected override void Dispose(bool disposing)
    {
        switch (disposing)
        {
            case true:
                // Nulling the field after disposal lets a later Accessor call create a fresh
                // instance. It also keeps a second Dispose from disposing the same one twice.
                if (this.noteAccess != null)
                {
                    this.noteAccess.Dispose();
                    this.noteAccess = null;
                }
                break;
        }

        base.Dispose(disposing);
    }

    protected NoteAccess Accessor
    {
        get
        {
            // Created on first use from the context's login string.
            if (this.noteAccess == null)
            {
                this.noteAccess = this.accessContext.ValrariaData.CreateNoteAccess(this.accessContext.LoginString);
            }

            return noteAccess;
        }
    }

    /// <summary>
    /// Wraps a data-layer note in a NoteObject. The constructor throws InvalidKeyException when the
    /// note key does not parse. It takes full access from the owner and read access from the
    /// ReadAccess field.
    /// </summary>
    protected class NoteContext : NoteObject
    {
        public NoteContext(NoteSchema sch, Valraria.Data.Note n) : base(sch)
        {
            if (this.Key.TryParse(n.Key) == false)
            {
                throw new InvalidKeyException();
            }

            this.fullAccess = n.Owner.Value;
            this.readAccess = n.ReadAccess.Value;
        }
    }
}
