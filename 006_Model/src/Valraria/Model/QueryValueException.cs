/*
 * Builds messages for an unsupported or null value in a field clause. QueryValueException keeps
 * the clause through QueryFieldExceptionBase, along with an optional value text and an optional
 * property id. Its message leaves out the driver when the driver name is empty.
 * QueryNullValueException reuses the protected constructors with ErrorCode.NullValue and replaces
 * the message with one that names the field code, joined to the property id when one is given.
 */
using Valraria.Model;
using Valraria.Model.Query;

namespace Valraria.Model
{
  public class QueryValueException : QueryFieldExceptionBase<FieldClause>
  {
    protected string msg;
    protected string propertyId;

    public QueryValueException(FieldClause clause, string sjson, string driverName) : base(ErrorCode.NotSupportedValue, clause, driverName)
    {
      propertyId = null;
      msg = sjson;
    }

    /// <summary>
    /// Passes string.Empty as the driver name, so Message takes the driver-less template 15900.
    /// </summary>
    public QueryValueException(FieldClause clause, string sjson) : this(clause, sjson, string.Empty)
    {
    }

    /// <summary>
    /// The protected constructors leave msg null, so the inherited message formats the value slot
    /// as empty.
    /// </summary>
    protected QueryValueException(ErrorCode ecode, FieldClause clause, string driverName) : base(ecode, clause, driverName)
    {
      propertyId = null;
    }

    protected QueryValueException(ErrorCode ecode, string propertyId, FieldClause clause, string driverName) : base(ecode, clause, driverName)
    {
      this.propertyId = propertyId;
    }

    public override string Message
    {
      get
      {
        // Null and empty driver names both select template 15900.
        if (string.IsNullOrEmpty(DriverName))
        {
          return string.Format(StringTableLoader.GetString(15900), clause.Code.ID, msg);
        }

        return string.Format(StringTableLoader.GetString(15813), clause.Code.ID, msg, DriverName);
      }
    }
  }
}

internal class QueryNullValueException : QueryValueException
{
  public QueryNullValueException(FieldClause clause, string driverName) : base(ErrorCode.NullValue, clause, driverName)
  {
  }

  public QueryNullValueException(string propertyId, FieldClause clause, string driverName) : base(ErrorCode.NullValue, propertyId, clause, driverName)
  {
  }

  public override string Message
  {
    get
    {
      string id;

      // For example, code "Amount" with property id "Value" gives "Amount", entry 17961, "Value";
      // without a property id the result is just "Amount".
      if (propertyId != null)
      {
        id = clause.Code.ID + StringTableLoader.GetString(17961) + propertyId;
      } else
      {
        id = clause.Code.ID;
      }

      return string.Format(StringTableLoader.GetString(15860), id, DriverName);
    }
  }
}
