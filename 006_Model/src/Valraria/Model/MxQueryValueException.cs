/*
 * Reports an unsupported query value on a field under NotSupportedValue, naming the field id, the
 * value and the field's ValrariaType.
 */
namespace Valraria.Model
{
  public class MxQueryValueException : MxFieldException
  {
    string value;
    public MxQueryValueException(MxFieldSchema schema, string value) : base(StatusCode.Unsuccessful, ErrorCode.NotSupportedValue, schema)
    {
      this.value = value;
    }

    public override string Message
    {
      get
      {
        return string.Format(StringTableLoader.GetString(15797), schema.Code.FID, value, schema.ValrariaType);
      }
    }
  }
}
