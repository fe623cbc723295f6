/*
 * Reports a query syntax error under QueryInvalidSyntax and keeps the text that failed. The public
 * constructor stores the JSON text. The protected one leaves msg for a subclass to fill, as
 * QuerySyntaxDetailException does with a code and its own template 15948.
 */
using Valraria.Model.Query;

namespace Valraria.Model
{
  public class QuerySyntaxException : QueryException
  {
    protected string msg;

    public QuerySyntaxException(string sjson, string driverName) : base(ErrorCode.QueryInvalidSyntax, driverName)
    {
      msg = sjson;
    }

    /// <summary>
    /// For subclasses that set msg themselves after the base constructor runs.
    /// </summary>
    protected QuerySyntaxException(string driverName) : base(ErrorCode.QueryInvalidSyntax, driverName)
    {
    }

    public override string Message
    {
      get
      {
        return string.Format(StringTableLoader.GetString(16125), msg, DriverName);
      }
    }
  }
}

internal class QuerySyntaxDetailException : Valraria.Model.QuerySyntaxException
{
  public QuerySyntaxDetailException(string scode, string driverName) : base(driverName)
  {
    msg = scode;
  }

  public override string Message
  {
    get
    {
      return string.Format(StringTableLoader.GetString(15948), msg, DriverName);
    }
  }
}
