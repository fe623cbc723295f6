using System;
using Valraria.Model;

/// <summary>
/// Reads and writes service-case rows as Row rows, over the columns of CaseQueryWriter. With
/// fullColumns, the 40 columns of CaseQueryWriter.OnBeforeBuild (the key pair, the record id, its
/// resolver list and three more) are required first, in that order, and Row's named slots are their
/// positions there.
/// </summary>
internal class EntryCreator : CaseQueryWriter
{
    const int FullColumnCount = 40;

    public EntryCreator(IAccessContext context, bool fullColumns) : base(context, null)
    {
        SearchMode = false;
        if (fullColumns) OnBeforeBuild(true);
    }

    public class Row : CrudRow
    {
        public Row() : base(FullColumnCount) { }
        Row(object[] values) : base(values) { }

        public object Status { get => this[10]; set => this[10] = value; }
        public object Priority { get => this[11]; set => this[11] = value; }
        public object Severity { get => this[12]; set => this[12] = value; }
        public object CaseResolvedBy { get => this[36]; set => this[36] = value; }

        public int GetLength() { return values.Length; }
        public void SetLength(int count) { Grow(count); }
        public Row Clone() { return new Row((object[])values.Clone()); }
    }
}
