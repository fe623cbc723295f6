/*
 * Builds messages for a phrase clause error that name the clause text and the driver. Only
 * QueryPhraseHasMoreThanOneField has its own template; every other code, both syntax codes
 * included, uses 13031.
 */
using Valraria.Model.Query;

namespace Valraria.Model
{
  public class QueryPhraseException : QueryException
  {
    protected PhraseClause clause;

    public QueryPhraseException(ErrorCode ecode, PhraseClause clause, string driverName) : base(ecode, driverName)
    {
      this.clause = clause;
    }

    public override string Message
    {
      get
      {
        switch (ErrorCode)
        {
          case ErrorCode.QueryPhraseHasMoreThanOneField:
            return string.Format(StringTableLoader.GetString(13090), clause.ToString(), DriverName);
          case ErrorCode.QueryInvalidSyntax:
          case ErrorCode.QueryPhraseInvalidSyntax:
          default:
            return string.Format(StringTableLoader.GetString(13031), clause.ToString(), DriverName);
        }
      }
    }
  }
}
