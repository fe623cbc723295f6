using System;
using Valraria.Model;

/// <summary>
/// Reads and writes campaign rows as ValueRow rows, over the columns of CampaignFieldBuilder. With
/// fullColumns, the 54 columns of SchemaFieldBuilder.OnBeforeBuild are required first, in that order.
/// </summary>
internal class CrudSession : CampaignFieldBuilder
{
    const int FullColumnCount = 54;

    public CrudSession(IAccessContext context, bool fullColumns) : base(context, null)
    {
        SearchMode = false;
        if (fullColumns) OnBeforeBuild(true);
    }

    public class ValueRow : CrudRow
    {
        public ValueRow() : base(FullColumnCount) { }
        ValueRow(object[] values) : base(values) { }

        public int GetLength() { return values.Length; }
        public void Resize(int count) { Grow(count); }
        public ValueRow Clone() { return new ValueRow((object[])values.Clone()); }
    }
}
