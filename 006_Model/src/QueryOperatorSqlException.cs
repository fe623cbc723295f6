/*
 * Two wrappers over QueryOperatorException that differ only in the driver name they pass: table
 * entry 14579 for the Default class and 345 for the Plain class. Each constructor hands its
 * arguments unchanged to the base constructor of the same shape. The base therefore decides the
 * error code, the operator and the field text shown in the message.
 */
using Valraria.Model;
using Valraria.Model.Query;

internal class DefaultQueryOperatorException : QueryOperatorException
{
  public DefaultQueryOperatorException(FieldClause clause) : base(clause, StringTableLoader.GetString(14579))
  {
  }

  public DefaultQueryOperatorException(ErrorCode ecode, FieldClause clause) : base(ecode, clause, StringTableLoader.GetString(14579))
  {
  }

  public DefaultQueryOperatorException(ErrorCode ecode, string propertyId, FieldClause clause) : base(ecode, propertyId, clause, StringTableLoader.GetString(14579))
  {
  }

  /// <summary>
  /// In the operator-only form the base leaves the field and clause text null, so the message names
  /// just the operator and the driver.
  /// </summary>
  public DefaultQueryOperatorException(string op) : base(op, StringTableLoader.GetString(14579))
  {
  }
}

internal class PlainQueryOperatorException : QueryOperatorException
{
  public PlainQueryOperatorException(FieldClause clause) : base(clause, StringTableLoader.GetString(345))
  {
  }

  public PlainQueryOperatorException(ErrorCode ecode, FieldClause clause) : base(ecode, clause, StringTableLoader.GetString(345))
  {
  }

  public PlainQueryOperatorException(ErrorCode ecode, string propertyId, FieldClause clause) : base(ecode, propertyId, clause, StringTableLoader.GetString(345))
  {
  }

  public PlainQueryOperatorException(string op) : base(op, StringTableLoader.GetString(345))
  {
  }
}
