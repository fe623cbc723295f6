/*
 * Defines the client's exceptions. MxException formats its message with string.Format.
 * FieldQueryException ignores the base message and rebuilds Message on every read from its
 * ErrorCode, clause and driver name. QueryEvaluatorFieldQueryException fixes the driver name to
 * "QueryEvaluator".
 */
using System;
using QuaneTec.Client.Query;
using QuaneTec.Client.Object;

namespace QuaneTec.Client
{
    public class MxException : Exception
    {
        /// <summary>
        /// The arguments go through string.Format, so literal braces in fmt must be doubled, or
        /// formatting throws.
        /// </summary>
        public MxException(string fmt, params object[] args) : base(string.Format(fmt, args)) { }
    }

    public abstract class FieldQueryException : MxException
    {
        public ErrorCode ErrorCode;
        protected string DriverName;
        protected Clause Clause;

        /// <summary>
        /// An empty base message is passed because Message is overridden and computed on each read.
        /// </summary>
        public FieldQueryException(ErrorCode errorCode, string driverName, Clause clause) : base("")
        {
            this.DriverName = driverName;
            this.Clause = clause;
            this.ErrorCode = errorCode;
        }

        public override string Message
        {
            get
            {
                switch (ErrorCode)
                {
                    case ErrorCode.NotSupportedFieldQuery: return string.Format("Query: Field isn't supported (unmapped db field) for \"{0}\" [{1}].", Clause, DriverName);
                    case ErrorCode.NullInvalidFieldQuery: return string.Format("Query: Field can't be null or missing value(s) for \"{0}\" [{1}]", Clause, DriverName);
                    case ErrorCode.OperatorInvalidFieldQuery: return string.Format("Query: Field doesn't support operator for \"{0}\" [{1}]", Clause, DriverName);
                    case ErrorCode.NotQueryableFieldQuery: return string.Format("Query: Field is not queryable for \"{0}\" [{1}]", Clause, DriverName);
                    case ErrorCode.IgnoreYearNotApplicableFieldQuery: return string.Format("Query: Field has wrong format. IgnoreYear is not applicable for \"{0}\" [{1}]", Clause, DriverName);
                    // This case prints only Clause.OP, and the doubled braces come out as literal
                    // braces. For an OP that prints as $and, the text is: Query: expected format
                    // {$and: [{...}, ...]} [QueryEvaluator].
                    case ErrorCode.ExpectedFormatQuery: return string.Format("Query: expected format {{{0}: [{{...}}, ...]}} [{1}]", Clause.OP, DriverName);
                    case ErrorCode.InvalidValuesFieldQuery: return string.Format("Query: Field's value(s) are invalid for \"{0}\" [{1}]", Clause, DriverName);
                    // Codes with no case of their own fall back to this generic text.
                    default: return string.Format("Query: invalid query \"{0}\" [{1}]", Clause, DriverName);
                }
            }
        }
    }

    public class QueryEvaluatorFieldQueryException : FieldQueryException
    {
        public QueryEvaluatorFieldQueryException(ErrorCode errorCode, Clause clause) : base(errorCode, "QueryEvaluator", clause) { }
    }

}
