/*
 * Flags an unsupported field-clause value under driver entry 345, and leaves the value text null.
 */
using Valraria.Model;
using Valraria.Model.Query;

internal class PlainQueryValueException : QueryValueException
{
  public PlainQueryValueException(FieldClause clause) : base(ErrorCode.NotSupportedValue, clause, StringTableLoader.GetString(345))
  {
  }
}
