/*
 * Reports a field that cannot be queried, with the driver name fixed to string-table entry 345.
 */
using Valraria.Model;

internal class PlainNotQueryableException : NotQueryableException
{
  public PlainNotQueryableException(string field) : base(field, StringTableLoader.GetString(345))
  {
  }
}
