/// <summary>
/// Rows of the UDF object descriptor (UdfObjectDescriptor): one ValueSet holds the row that
/// QueryFieldBuilder.OnBeforeBuild(true) selects, laid out by column ordinal (the record id, then its 35
/// extended columns), and its named properties are their positions there.
/// </summary>
internal static class ValueSets
{
    const int FullColumnCount = 36;

    public class ValueSet : CrudRow
    {
        public ValueSet() : base(FullColumnCount) { }
        ValueSet(object[] values) : base(values) { }

        // The application id column (the one two application codes resolve to), then the private
        // flag, owner, read-only flag and read-only id (the same four as LeadList's).
        public object AppId { get => this[3]; set => this[3] = value; }
        public object Private { get => this[28]; set => this[28] = value; }
        public object Owner_Id { get => this[29]; set => this[29] = value; }
        public object ReadPriv { get => this[30]; set => this[30] = value; }
        public object ReadOnlyId { get => this[31]; set => this[31] = value; }

        public ValueSet Clone() { return new ValueSet((object[])values.Clone()); }
    }
}

/// <summary>
/// The row of a custom child record (CustomChildSecurityDescriptor), filled by column ordinal like
/// ValueSets.ValueSet: the child records stand in the same extended columns as the custom objects,
/// so the application id, private flag, owner, read-only flag and read-only id sit at the same places.
/// </summary>
internal class SecurityRecord : CrudRow
{
    public SecurityRecord() : base(36) { }
    SecurityRecord(object[] values) : base(values) { }

    public object AppId { get => this[3]; set => this[3] = value; }
    public object Private { get => this[28]; set => this[28] = value; }
    public object OwnerId { get => this[29]; set => this[29] = value; }
    public object ReadPriv { get => this[30]; set => this[30] = value; }
    public object ReadOnlyId { get => this[31]; set => this[31] = value; }

    public SecurityRecord Clone() { return new SecurityRecord((object[])values.Clone()); }
}
