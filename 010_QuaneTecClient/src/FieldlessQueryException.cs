/*
 * Reports query errors caused by an operator rather than a field. The message is built on each
 * read of Message from the error code, the operator and a driver name, and the subclass fixes the
 * driver name to "QueryEvaluator".
 */
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.TJson;
using Newtonsoft.Json.Linq;
using System;
using System.ServiceModel;

namespace QuaneTec.Client
{
    /* Exception for QueryEvaluator operators */
    public abstract class FieldlessQueryException : MxException
    {
        public ErrorCode ErrorCode;
        protected string DriverName;
        protected string op;
        public FieldlessQueryException(ErrorCode errorCode, string op, string driverName)
            : base("")
        {
            ErrorCode = errorCode;
            DriverName = driverName;
            this.op = op;
        }

        public override string Message
        {
            get
            {
                // For example, ExpectedFormatQuery with op "$or" yields Query: expected format
                // {$or: [{...}, ...]} [QueryEvaluator], because doubled braces in the format
                // string produce single braces. Any other code falls back to the generic
                // invalid-query text.
                switch (ErrorCode)
                {
                    case ErrorCode.ExpectedFormatQuery:
                        return string.Format("Query: expected format {{{0}: [{{...}}, ...]}} [{1}]", op, DriverName);
                    case ErrorCode.OperatorInvalidFieldlessQuery:
                        return string.Format("Query: Operator \"{0}\" is not supported [{1}]", op, DriverName);
                    default:
                        return string.Format("Query: invalid query (Operator:\"{0}\") [{1}]", op, DriverName);
                }
            }
        }
    }

    public class QueryEvaluatorFieldlessQueryException : FieldlessQueryException
    {
        public QueryEvaluatorFieldlessQueryException(ErrorCode errorCode, string op)
            : base(errorCode, op, "QueryEvaluator")
        {
        }
    }
}
