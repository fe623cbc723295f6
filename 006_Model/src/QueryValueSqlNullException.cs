/*
 * Two wrappers over the internal QueryNullValueException that fix the driver name to table entry
 * 14579 (Default) or 345 (Plain) and pass the clause and the optional property id on unchanged.
 */
using Valraria.Model;
using Valraria.Model.Query;

internal class DefaultNullValueException : QueryNullValueException
{
  public DefaultNullValueException(FieldClause clause) : base(clause, StringTableLoader.GetString(14579))
  {
  }

  /// <summary>
  /// With a property id, the base message names the field code joined to that id instead of the
  /// field code alone.
  /// </summary>
  public DefaultNullValueException(string propertyId, FieldClause clause) : base(propertyId, clause, StringTableLoader.GetString(14579))
  {
  }
}

internal class PlainNullValueException : QueryNullValueException
{
  public PlainNullValueException(FieldClause clause) : base(clause, StringTableLoader.GetString(345))
  {
  }

  public PlainNullValueException(string propertyId, FieldClause clause) : base(propertyId, clause, StringTableLoader.GetString(345))
  {
  }
}
