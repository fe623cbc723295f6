/*
 * Builds error messages for a query failure tied to an operator string instead of a field clause.
 * The abstract base keeps the operator text and the driver name, and Message picks a template by
 * ErrorCode. Each concrete class only fixes the driver name to one string-table entry: 15316, 345
 * or 12817.
 */
namespace Valraria.Model
{
  public abstract class FieldlessQueryException : QueryException
  {
    protected string op;

    public FieldlessQueryException(ErrorCode errorCode, string op, string driverName) : base(errorCode, driverName)
    {
      this.op = op;
    }

    public override string Message
    {
      get
      {
        switch (ErrorCode)
        {
          // Only an invalid operator and an invalid query get their own templates; every other
          // code uses the generic template 12909.
          case ErrorCode.QueryInvalidOperator:
            return string.Format(StringTableLoader.GetString(12931), op, DriverName);
          case ErrorCode.QueryInvalid:
            // Same template 12976 as the QueryInvalid case of FieldQueryException, filled here
            // with the stored operator instead of Clause.OP.
            return string.Format(StringTableLoader.GetString(12976), op, DriverName);
          default:
            return string.Format(StringTableLoader.GetString(12909), op, DriverName);
        }
      }
    }
  }

  public class ValrariaDataFieldlessQueryException : FieldlessQueryException
  {
    public ValrariaDataFieldlessQueryException(ErrorCode errorCode, string op) : base(errorCode, op, StringTableLoader.GetString(15316))
    {
    }
  }

  public class SqlFieldlessQueryException : FieldlessQueryException
  {
    public SqlFieldlessQueryException(ErrorCode errorCode, string op) : base(errorCode, op, StringTableLoader.GetString(345))
    {
    }
  }

  public class QueryEvaluatorFieldlessQueryException : FieldlessQueryException
  {
    public QueryEvaluatorFieldlessQueryException(ErrorCode errorCode, string op) : base(errorCode, op, StringTableLoader.GetString(12817))
    {
    }
  }
}
