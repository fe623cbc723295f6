/*
 * Reports an unimplemented subcode on a field under NotSupportedValue, naming the subcode and the
 * code id of the field schema.
 */
namespace Valraria.Model
{
  public class MxNotImplementedException : MxFieldException
  {
    string scode;

    public MxNotImplementedException(MxFieldSchema schema, string scode) : base(StatusCode.Unsuccessful, ErrorCode.NotSupportedValue, schema)
    {
      this.scode = scode;
    }

    public override string Message
    {
      get
      {
        // Reads schema, which comes from the base, so the schema must be non-null when Message is
        // read.
        return string.Format(StringTableLoader.GetString(13999), scode, schema.Code.ID);
      }
    }
  }
}
