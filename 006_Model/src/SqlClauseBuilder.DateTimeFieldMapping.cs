/*
 * Reads a date-and-time value from a date column whose meaning depends on a companion flag column.
 * A nonzero flag takes only the date; otherwise the schema's AllowDate and AllowTime choose
 * between full date-time, date only or time only. Writing is passed to StoreDateTime. DateColumn
 * and FlagColumn are public fields that the constructor leaves unset, so they must be assigned
 * before ReadInto or WriteFrom runs.
 */
using System;

using Valraria.Model;

internal abstract partial class SqlClauseBuilder : SecureRecordBase
{
    /// <summary>
    /// A binding for a date and time value held in a date column and a flag column.
    /// When the flag column is set, only the date portion is read.
    /// </summary>
    internal partial class DateTimeFieldMapping
        : SecureRecordBase.ColumnBinding
    {
        public DataColumn DateColumn;
        public DataColumn FlagColumn;
        private DateTime? presetDateTime;

        public bool UsePresetFlag;

        public DateTime? DefaultValue
        {
            get { return presetDateTime; }
            set { presetDateTime = value; }
        }

        public DateTimeFieldMapping(DateTimeSchema schema)
            :
            base(schema.Code.ID)
        {
        }

        public override void ReadInto(Func<int, object> getValue, IValue value)
        {
            var date = value as IDateTimeValue;
            // Any nonzero flag overrides the schema settings, so only the date is stored.
            if (DataColumn.ToInt32Value(getValue(FlagColumn.Ordinal), 0) != 0)
            {
                date.SetDate(DataColumn.ToDateTimeValue(getValue(DateColumn.Ordinal), null));
            }
            else
            if ((date.Schema.AllowDate >= 0) && (date.Schema.AllowTime >= 0))
            {
                // The raw ticks are kept and only labelled UTC or Local according to
                // IsDatabaseUtc; no time-zone conversion is made.
                date.SetDateTime(DataColumn.ToDateTimeValue(getValue(DateColumn.Ordinal), null).Ticks,
                    date.Schema.DateTimeContext.IsDatabaseUtc ? DateTimeKind.Utc : DateTimeKind.Local);
            }
            else
            if (date.Schema.AllowDate >= 0)
            {
                date.SetDate(DataColumn.ToDateTimeValue(getValue(DateColumn.Ordinal), null));
            }
            else
            if (date.Schema.AllowTime >= 0)
            {
                date.SetTime(DataColumn.ToDateTimeValue(getValue(DateColumn.Ordinal), null));
            }
            else
            {
                // A schema whose AllowDate and AllowTime are both negative cannot be read.
                throw new NotSupportedException();
            }
        }

        public override void WriteFrom(Action<int, object> setValue, IValue value)
        {
            StoreDateTime(setValue, value as DateTimeField);
        }
    }
}
