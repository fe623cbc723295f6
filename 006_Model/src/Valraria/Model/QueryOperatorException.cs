/*
 * Builds messages for an operator that a driver rejects, starting from either a field clause or
 * the operator alone. The constructors capture the operator, a field code string and the clause
 * text. Message then picks the fullest of three templates whose inputs are present.
 */
using Valraria.Model.Query;

namespace Valraria.Model
{
  public class QueryOperatorException : QueryException
  {
    protected string op;
    protected string scode;
    protected string msg;

    public QueryOperatorException(FieldClause clause, string driverName) : base(ErrorCode.QueryInvalidOperator, driverName)
    {
      op = clause.OP;
      scode = clause.Code.ID;
      msg = clause.ToString();
    }

    public QueryOperatorException(ErrorCode ecode, FieldClause clause, string driverName) : base(ecode, driverName)
    {
      op = clause.OP;
      scode = clause.Code.ID;
      msg = clause.ToString();
    }

    public QueryOperatorException(ErrorCode ecode, string propertyId, FieldClause clause, string driverName) : base(ecode, driverName)
    {
      op = clause.OP;
      // For example, code id "Amount" with property id "Value" gives "Amount", entry 17961,
      // "Value", the same joining that QueryNullValueException uses.
      scode = clause.Code.ID + StringTableLoader.GetString(17961) + propertyId;
      msg = clause.ToString();
    }

    public QueryOperatorException(string op, string driverName) : base(ErrorCode.QueryInvalidOperator, driverName)
    {
      this.op = op;
      scode = null;
      msg = null;
    }

    public override string Message
    {
      get
      {
        // scode is checked first, so every clause-based constructor here reaches template 16198.
        // The operator-only constructor leaves both values null and reaches 16079.
        if (scode != null)
        {
          return string.Format(StringTableLoader.GetString(16198), op, DriverName, scode, msg);
        } else if (msg != null)
        {
          return string.Format(StringTableLoader.GetString(16148), op, DriverName, msg);
        } else
        {
          return string.Format(StringTableLoader.GetString(16079), op, DriverName);
        }
      }
    }
  }
}
