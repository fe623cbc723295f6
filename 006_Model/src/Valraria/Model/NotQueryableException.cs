/*
 * Reports that a named field cannot be queried. It fixes the error code to QueryFieldNotQueryable
 * and formats the field name and driver name into template 16025.
 */
using Valraria.Model.Query;

namespace Valraria.Model
{
  public class NotQueryableException : QueryException
  {
    protected string fieldName;

    public NotQueryableException(string fieldName, string driverName) : base(ErrorCode.QueryFieldNotQueryable, driverName)
    {
      this.fieldName = fieldName;
    }

    public override string Message
    {
      get
      {
        return string.Format(StringTableLoader.GetString(16025), fieldName, DriverName);
      }
    }
  }
}
