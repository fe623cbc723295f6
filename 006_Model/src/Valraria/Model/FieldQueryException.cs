/*
 * Builds error messages for a query clause that names a field, keyed by an error code and a driver
 * name. The abstract base stores the clause and a field id, which it takes from the clause's code
 * unless a caller passes one in. Message picks a string-table template by ErrorCode and fills it
 * with the field id, the clause and the driver name. Each concrete class only fixes the driver
 * name to one table entry, so callers choose the driver by choosing the class.
 */
using Valraria.Model.Query;

namespace Valraria.Model
{
  public abstract class FieldQueryException : QueryException
  {
    protected string FieldId;
    protected FieldClause Clause;

    /// <summary>
    /// Reads clause.Code, so the clause and its code must both be non-null.
    /// </summary>
    public FieldQueryException(ErrorCode errorCode, string driverName, FieldClause clause) : base(errorCode, driverName)
    {
      Clause = clause;
      FieldId = clause.Code.ID;
    }

    public FieldQueryException(ErrorCode errorCode, string driverName, FieldClause clause, string fieldId) : base(errorCode, driverName)
    {
      Clause = clause;
      // A null fieldId falls back to the clause's own code id, so passing null gives the same
      // result as the first constructor.
      FieldId = fieldId ?? clause.Code.ID;
    }

    /// <summary>
    /// The templates receive their arguments in the order FieldId, Clause, DriverName, and
    /// string.Format renders the clause through its ToString.
    /// </summary>
    public override string Message
    {
      get
      {
        switch (ErrorCode)
        {
          case ErrorCode.NotSupportedValue:
            return string.Format(StringTableLoader.GetString(12419), FieldId, Clause, DriverName);
          case ErrorCode.InvalidOffsetValue:
            return string.Format(StringTableLoader.GetString(12357), FieldId, Clause, DriverName);
          case ErrorCode.NotSupportedFieldQuery:
            return string.Format(StringTableLoader.GetString(12832), FieldId, Clause, DriverName);
          case ErrorCode.QueryNullValue:
            return string.Format(StringTableLoader.GetString(12776), FieldId, Clause, DriverName);
          case ErrorCode.QueryInvalidOperator:
            return string.Format(StringTableLoader.GetString(14339), FieldId, Clause, DriverName);
          case ErrorCode.QueryFieldNotQueryable:
            return string.Format(StringTableLoader.GetString(12725), FieldId, Clause, DriverName);
          case ErrorCode.IgnoreYearNotApplicableFieldQuery:
            return string.Format(StringTableLoader.GetString(12641), FieldId, Clause, DriverName);
          case ErrorCode.OrRelatedNotSupportFieldQuery:
            return string.Format(StringTableLoader.GetString(12595), FieldId, Clause, DriverName);
          case ErrorCode.QueryInvalid:
            // QueryInvalid reports the clause operator in place of the field id and clause. It
            // shares template 12976 with the QueryInvalid case of the fieldless variant.
            return string.Format(StringTableLoader.GetString(12976), Clause.OP, DriverName);
          case ErrorCode.QueryPhraseInvalidSyntax:
          // Both syntax codes and any unlisted code fall through to the generic template, which
          // leaves out the field id.
          case ErrorCode.QueryInvalidSyntax:
          default:
            return string.Format(StringTableLoader.GetString(12405), Clause, DriverName);
        }
      }
    }
  }

  /// <summary>
  /// Driver name comes from table entry 15323.
  /// </summary>
  public class MaAccessFieldQueryException : FieldQueryException
  {
    public MaAccessFieldQueryException(ErrorCode errorCode, FieldClause clause) : base(errorCode, StringTableLoader.GetString(15323), clause)
    {
    }
  }

  /// <summary>
  /// Driver name 15316, shared with ValrariaDataFieldlessQueryException.
  /// </summary>
  public class ValrariaDataFieldQueryException : FieldQueryException
  {
    public ValrariaDataFieldQueryException(ErrorCode errorCode, FieldClause clause) : base(errorCode, StringTableLoader.GetString(15316), clause)
    {
    }

    public ValrariaDataFieldQueryException(ErrorCode errorCode, FieldClause clause, string fieldId) : base(errorCode, StringTableLoader.GetString(15316), clause, fieldId)
    {
    }
  }

  /// <summary>
  /// Driver name comes from table entry 345, the same entry that SqlFieldlessQueryException and
  /// QueryFieldSqlException use.
  /// </summary>
  public class SqlFieldQueryException : FieldQueryException
  {
    public SqlFieldQueryException(ErrorCode errorCode, FieldClause clause) : base(errorCode, StringTableLoader.GetString(345), clause)
    {
    }
  }

  /// <summary>
  /// Driver name comes from table entry 12817, which QueryEvaluatorFieldlessQueryException also
  /// uses.
  /// </summary>
  public class QueryEvaluatorFieldQueryException : FieldQueryException
  {
    public QueryEvaluatorFieldQueryException(ErrorCode errorCode, FieldClause clause) : base(errorCode, StringTableLoader.GetString(12817), clause)
    {
    }
  }
}
