using System;
using System.Linq;

using Valraria.Model;

internal abstract partial class SqlClauseBuilder : SecureRecordBase
{
    /// <summary>
    /// A binding that reads a duration from a single numeric column, using the fallback
    /// number of days when the column holds no value.  Writing is not supported.
    /// </summary>
    internal class DurationValueBinding
        : SecureRecordBase.ColumnBindingBase
    {
        public DataColumn Column { get; protected set; }
        public double? FallbackDays;

        internal DurationValueBinding(DurationSchema schema, DataColumn column)
            :
            base(schema.Code.ID)
        {
            Column = column;
        }

        public override void ReadInto(Func<int, object> getValue, IValue v)
        {
            var p = v as Duration;
            // The column value is read, and FallbackDays is used when it is empty.
            NumericAccessor.LoadNumericValue(getValue, Column, FallbackDays, p);
        }

        /// <summary>
        /// Writing does nothing on purpose for this read-only binding.
        /// </summary>
        public override void WriteFrom(Action<int, object> setValue, IValue v) { }

        public override void Remap(SqlClauseBuilder builder, NamedSource source, Func<string, string> rename = null)
        {
            Column = builder.ResolveFieldReference(source, Column, rename);
        }
    }
}
