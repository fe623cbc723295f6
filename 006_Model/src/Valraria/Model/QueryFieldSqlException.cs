/*
 * QueryFieldException with the driver name fixed to table entry 345.
 */
using Valraria.Model.Query;

namespace Valraria.Model
{
  public class QueryFieldSqlException : QueryFieldException
  {
    public QueryFieldSqlException(ErrorCode ecode, FieldClause clause) : base(ecode, clause, StringTableLoader.GetString(345))
    {
    }
  }
}
