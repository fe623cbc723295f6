/*
 * Formats messages for a field clause error held by QueryFieldExceptionBase. It chooses a template
 * by ErrorCode and fills it with the clause's field id, the clause text and the driver name.
 */
using Valraria.Model.Query;

namespace Valraria.Model
{
  public class QueryFieldException : QueryFieldExceptionBase<FieldClause>
  {
    public override string Message
    {
      get
      {
        // The invalid-operator case shares template 14339 with FieldQueryException, and unlisted
        // codes use 16264.
        switch (ErrorCode)
        {
        case ErrorCode.QueryFieldNotQueryable:
          return string.Format(StringTableLoader.GetString(14475), GetFieldId(), clause.ToString(), DriverName);
        case ErrorCode.NotSupportedFieldQuery:
          return string.Format(StringTableLoader.GetString(14400), GetFieldId(), clause.ToString(), DriverName);
        case ErrorCode.QueryInvalidOperator:
          return string.Format(StringTableLoader.GetString(14339), GetFieldId(), clause.ToString(), DriverName);
        case ErrorCode.QueryNullValue:
          return string.Format(StringTableLoader.GetString(16327), GetFieldId(), clause.ToString(), DriverName);
        default:
          return string.Format(StringTableLoader.GetString(16264), GetFieldId(), clause.ToString(), DriverName);
        }
      }
    }

    public QueryFieldException(ErrorCode ecode, FieldClause clause, string driverName) : base(ecode, clause, driverName)
    {
    }

    protected string GetFieldId()
    {
      // Reads clause.Code, so a clause without a code fails when the message is built.
      return clause.Code.ID;
    }
  }
}
