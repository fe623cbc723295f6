/*
 * Reports that a subcode cannot be queried on a field, under NotSupported, naming the field id,
 * the subcode and the field's ValrariaType.
 */
namespace Valraria.Model
{
  public class MxQueryPropertyException : MxFieldException
  {
    string scode;

    public MxQueryPropertyException(MxFieldSchema schema, string scode) : base(StatusCode.Unsuccessful, ErrorCode.NotSupported, schema)
    {
      this.scode = scode;
    }

    public override string Message
    {
      get
      {
        return string.Format(StringTableLoader.GetString(12310), schema.Code.FID, scode, schema.ValrariaType);
      }
    }
  }
}
