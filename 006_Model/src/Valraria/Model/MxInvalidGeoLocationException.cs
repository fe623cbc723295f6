/*
 * Reports a geo-location value that was not accepted, under NotSupportedValue, and echoes the raw
 * value through template 14128.
 */
namespace Valraria.Model
{
  public class MxInvalidGeoLocationException : MxException
  {
    protected string value;

    public MxInvalidGeoLocationException(string value) : base(StatusCode.Unsuccessful, ErrorCode.NotSupportedValue)
    {
      this.value = value;
    }

    public override string Message
    {
      get
      {
        return string.Format(StringTableLoader.GetString(14128), value);
      }
    }
  }
}
