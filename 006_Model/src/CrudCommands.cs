using System;
using Valraria.Model;

/// <summary>
/// Reads and writes opportunity rows as CrudRecord rows, over the columns of OpportunitySqlBuilder. With
/// fullColumns, the 54 columns of SchemaFieldBuilder.OnBeforeBuild (the key pair, then its required
/// list) are required first, in that order, and CrudRecord's named slots are their positions there.
/// </summary>
internal class CrudCommands : OpportunitySqlBuilder
{
    const int FullColumnCount = 54;

    public CrudCommands(IAccessContext context, bool fullColumns) : base(context, null)
    {
        SearchMode = false;
        if (fullColumns) OnBeforeBuild(true);
    }

    public class CrudRecord : CrudRow
    {
        public CrudRecord() : base(FullColumnCount) { }
        CrudRecord(object[] values) : base(values) { }

        public object OwnerId { get => this[9]; set => this[9] = value; }
        public object TeamId { get => this[11]; set => this[11] = value; }
        public object Status { get => this[12]; set => this[12] = value; }
        public object Objective { get => this[14]; set => this[14] = value; }
        public object Cost { get => this[17]; set => this[17] = value; }
        public object ForecastRevenue { get => this[18]; set => this[18] = value; }
        public object ContClientId { get => this[37]; set => this[37] = value; }
        public object NextAction { get => this[39]; set => this[39] = value; }
        public object ProcessId { get => this[48]; set => this[48] = value; }
        public object ProcessNumber { get => this[49]; set => this[49] = value; }
        public object CurrentStageId { get => this[50]; set => this[50] = value; }
        public object CurrentStageNumber { get => this[51]; set => this[51] = value; }
        // The two columns after the stage pair: a date-time column and an integer one.
        public object CurrentStageChangeDate { get => this[52]; set => this[52] = value; }
        public object ProbabilityClosing { get => this[53]; set => this[53] = value; }

        public int GetFieldCount() { return values.Length; }
        public void SetFieldCount(int count) { Grow(count); }
        public CrudRecord Copy() { return new CrudRecord((object[])values.Clone()); }
    }
}
