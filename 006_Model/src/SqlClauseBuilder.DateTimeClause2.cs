using System;
using System.Linq;

using Valraria.Model;

internal abstract partial class SqlClauseBuilder : SecureRecordBase
{
    /// <summary>
    /// A data accessor that reads and writes a date and time value held in a single column.
    /// Depending on the schema, the date, the time or both are taken from the column.
    /// </summary>
    public class DateTimeClause2
        : SecureRecordBase.ColumnBindingBase
    {
        private DateTime? defaultDateTime;
        private bool usePreset;

        protected DataColumn column;
        public DataColumn Column { get { return column; } }

        public DateTime? DefaultValue
        {
            get { return defaultDateTime; }
            set { defaultDateTime = value; }
        }

        /// <summary>
        /// When set and the value to write is empty, the column is left as it is, provided
        /// that it already holds a value.
        /// </summary>
        public bool UsePresetIfNoValue
        {
            get { return usePreset; }
            set { usePreset = value; }
        }

        /// <summary>
        /// Allocates a new accessor
        /// </summary>
        /// <param name="schema"></param>
        /// <param name="column"></param>
        /// <param name="usePresetIfNoValue"></param>
        public DateTimeClause2(DateTimeSchema schema, DataColumn column, bool usePresetIfNoValue = false)
            :
            base(schema.Code.ID)
        {
            // The column may be replaced later by Remap.
            this.column = column;
            UsePresetIfNoValue = usePresetIfNoValue;
        }

        public override void ReadInto(Func<int, object> getValue, IValue v)
        {
            AssignDateTime(getValue(column.Ordinal), DefaultValue, v as IDateTimeValue);
        }

        public override void WriteFrom(Action<int, object> setValue, IValue v)
        {
            // The reader passed here is this binding's Getter, so the keep-the-preset rule can
            // apply.
            if (!TryWriteValue(setValue, Getter, v as IDateTimeValue))
            {
                // Both write paths throw when TryWriteValue fails, including when an expression
                // cannot be evaluated.
                throw new SqlAccessException(ErrorCode.FieldGetNullInvalidAccess,
                    (v as IDateTimeValue).Schema.Code);
            }
        }

        public override void WriteFromSource(Action<int, object> setValue, Func<int, object> getValue, IValue v)
        {
            if (!TryWriteValue(setValue, getValue, v as IDateTimeValue))
            {
                throw new SqlAccessException(ErrorCode.FieldGetNullInvalidAccess,
                    (v as IDateTimeValue).Schema.Code);
            }
        }

        /// <summary>
        /// Assigns a column value to the IDateTimeValue.  An empty column clears a nullable
        /// value; otherwise the preferred value is used, and without one an
        /// InvalidConstraintException is thrown.
        /// </summary>
        public static void AssignDateTimeFromContext(object value, IDateTimeContext context, DateTime? preferred, IDateTimeValue v)
        {
            if (!SecureRecordBase.IsNullValue(value))
            {
                // AllowDate and AllowTime are checked in this order; a schema that allows neither
                // throws NotSupportedException.
                if ((v.Schema.AllowDate >= 0) && (v.Schema.AllowTime >= 0))
                {
                    // Only the full date and time takes the database kind; date-only and time-only
                    // values are set from the converted value as it is.
                    v.SetDateTime(DataColumn.ToDateTimeValue(value, null).Ticks,
                        v.Schema.DateTimeContext.IsDatabaseUtc ? DateTimeKind.Utc : DateTimeKind.Local);
                }
                else
                if (v.Schema.AllowDate >= 0)
                {
                    v.SetDate(DataColumn.ToDateTimeValue(value, null));
                }
                else
                if (v.Schema.AllowTime >= 0)
                {
                    v.SetTime(DataColumn.ToDateTimeValue(value, null));
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
            else
            if (v.Schema.Nullable)
            {
                v.Clear();
            }
            else
            if (preferred.HasValue)
            {
                if ((v.Schema.AllowDate >= 0) && (v.Schema.AllowTime >= 0))
                {
                    v.SetDateTime(preferred.Value.Ticks,
                        v.Schema.DateTimeContext.IsDatabaseUtc ? DateTimeKind.Utc : DateTimeKind.Local);
                }
                else
                if (v.Schema.AllowDate >= 0)
                {
                    v.SetDate(preferred.Value);
                }
                else
                if (v.Schema.AllowTime >= 0)
                {
                    v.SetTime(preferred.Value);
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
            else
            {
                // Unlike AssignDateTime, this variant never falls back to a fixed value, and the
                // context argument is not used.
                throw new System.Data.InvalidConstraintException();
            }
        }

        /// <summary>
        /// Assigns a column value to the IDateTimeValue.
        /// </summary>
        /// <remarks>
        /// An empty column clears a nullable value; otherwise the preferred value is used,
        /// and without one a fixed default date and time.
        /// </remarks>
        /// <param name="value">The column value.</param>
        /// <param name="preferred">The preferred value to use.</param>
        /// <param name="v">The target IDateTimeValue object.</param>
        public void AssignDateTime(
            object value,
            DateTime? preferred,
            IDateTimeValue v)
        {
            if (!SecureRecordBase.IsNullValue(value))
            {
                if ((v.Schema.AllowDate >= 0) && (v.Schema.AllowTime >= 0))
                {
                    v.SetDateTime(DataColumn.ToDateTimeValue(value, null).Ticks,
                        v.Schema.DateTimeContext.IsDatabaseUtc ? DateTimeKind.Utc : DateTimeKind.Local);
                }
                else
                if (v.Schema.AllowDate >= 0)
                {
                    v.SetDate(DataColumn.ToDateTimeValue(value, null));
                }
                else
                if (v.Schema.AllowTime >= 0)
                {
                    v.SetTime(DataColumn.ToDateTimeValue(value, null));
                }
                else
                {
                    throw new NotSupportedException();
                }
                return;
            }
            // Nullability wins over preferred, just as in AssignDateTimeFromContext.
            if (v.Schema.Nullable)
            {
                v.Clear();
                return;
            }
            if (!preferred.HasValue)
            {
                // A non-nullable value that has no preferred value always receives this fixed UTC
                // instant.
                preferred = new DateTime(1967, 4, 24, 15, 24, 0, DateTimeKind.Utc);
            }
            if ((v.Schema.AllowDate >= 0) && (v.Schema.AllowTime >= 0))
            {
                v.SetDateTime(preferred.Value.Ticks,
                    v.Schema.DateTimeContext.IsDatabaseUtc ? DateTimeKind.Utc : DateTimeKind.Local);
            }
            else
            if (v.Schema.AllowDate >= 0)
            {
                v.SetDate(preferred.Value);
            }
            else
            if (v.Schema.AllowTime >= 0)
            {
                v.SetTime(preferred.Value);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// A convenient wrapper of TryWriteValue(setValue, null, v)
        /// </summary>
        public bool TryWriteValue(Action<int, object> setValue, IDateTimeValue v)
        {
            return TryWriteValue(setValue, null, v);
        }

        /// <summary>
        /// Writes the IDateTimeValue to the column.
        /// </summary>
        /// <remarks>
        /// A value given as an expression is evaluated first.  An empty value leaves the column
        /// as it is when UsePresetIfNoValue is set and a reader is given, which succeeds only if
        /// the column already holds a value; otherwise NULL is written for a nullable value.
        /// </remarks>
        /// <param name="v">The source IDateTimeValue object.</param>
        /// <returns>true if the operation is done successfully, false otherwise.</returns>
        public bool TryWriteValue(Action<int, object> setValue, Func<int, object> getValue, IDateTimeValue v)
        {
            bool r = true;
            if (v.HasValue)
            {
                // A value without an expression is written as it is; an expression is evaluated
                // into a DateTime before it is written.
                if (v.Expression == null)
                {
                    setValue(column.Ordinal, v.Value);
                }
                else
                {
                    DateTime n;
                    if (v.Schema.Evaluator.GetDateTime(out n, v.Expression, 0))
                    {
                        setValue(column.Ordinal, n);
                    }
                    else
                    {
                        r = false;
                    }
                }
            }
            else
            if ((getValue != null) && UsePresetIfNoValue)
            {
                r = !SecureRecordBase.IsNullValue(getValue(column.Ordinal));
            }
            else
            if (v.Schema.Nullable)
            {
                setValue(column.Ordinal, SecureRecordBase.DbNullValue);
            }
            else
            {
                // An empty value cannot be written to a non-nullable column.
                r = false;
            }
            return r;
        }

        public override void Remap(SqlClauseBuilder builder, NamedSource source, Func<string, string> rename = null)
        {
            column = builder.ResolveFieldReference(source, column, rename);
        }
    }
}
