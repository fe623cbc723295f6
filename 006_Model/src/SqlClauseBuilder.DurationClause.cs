using System;
using System.Linq;

using Valraria.Model;

internal abstract partial class SqlClauseBuilder : SecureRecordBase
{
    /// <summary>
    /// A binding that reads a duration as the number of days from a date column to the
    /// current date of the anchor schema.  When the column holds no date, the default
    /// number of days is used if set; otherwise the value is cleared.  Writing is not supported.
    /// </summary>
    internal class DurationClause
        : SecureRecordBase.ColumnBindingBase
    {
        /// <summary>
        /// Without an anchor or a column the date is never read, so DefaultDays or Clear decides
        /// the result.
        /// </summary>
        public DateTimeSchema Anchor { get; protected set; }
        public DataColumn Column { get; protected set; }
        public double? DefaultDays;

        public DurationClause(DurationSchema schema, DataColumn ts)
            :
            base(schema.Code.ID)
        {
            Anchor = schema.Anchor;
            Column = ts;
        }

        public override void ReadInto(Func<int, object> getValue, IValue v)
        {
            // The value must be a Duration; any other type makes p null and the assignment throws.
            var p = v as Duration;
            DateTime? sv =
                ((Anchor != null) && (Column != null))
                ? DataColumn.ToNullableDateTime(getValue(Column.Ordinal), null)
                : null;
            if (sv.HasValue)
            {
                var now = Anchor.DateTimeContext.Now;
                // Only the date of Now is kept, so the count is in whole days from midnight.
                var anchor = new DateTime(now.Year, now.Month, now.Day); // Anchor
                // The ticks are relabelled with the database kind rather than converted.
                var converted = new DateTime(sv.Value.Ticks, Anchor.DateTimeContext.IsDatabaseUtc ? DateTimeKind.Utc : DateTimeKind.Local); // Period
                // TimeSpan.Days truncates toward zero; for example, a column value of 2.5 days
                // before midnight gives 2, and a future date gives a negative count.
                p.Value = (anchor - converted).Days;
                return;
            }
            else
            if (DefaultDays.HasValue)
            {
                p.Value = DefaultDays.Value;
            }
            else
            {
                p.Clear();
            }
        }

        /// <summary>
        /// Writing does nothing, so changes to the duration are never stored.
        /// </summary>
        public override void WriteFrom(Action<int, object> setValue, IValue v) { }

        public override void Remap(SqlClauseBuilder builder, NamedSource source, Func<string, string> rename = null)
        {
            Column = builder.ResolveFieldReference(source, Column, rename);
        }
    }
}
