/*
 * Error with two message forms: one names a key, the other names a property and its value. Which
 * form appears depends on which constructor was used.
 */
namespace Valraria.Model
{
  public class MxAddressDefaultException : MxException
  {
    protected string property;
    protected string value;
    protected string key;

    public MxAddressDefaultException(string property, string value) : base(StatusCode.Unsuccessful, ErrorCode.Ok)
    {
      this.property = property;
      this.value = value;
    }

    public MxAddressDefaultException(string key) : base(StatusCode.Unsuccessful, ErrorCode.Ok)
    {
      this.key = key;
    }

    public override string Message
    {
      get
      {
        // A non-empty key takes precedence. The two-argument constructor leaves key null, so it
        // always reaches the property-value template 11232.
        if (!string.IsNullOrEmpty(key))
          return string.Format(StringTableLoader.GetString(13342), key);
        else
          return string.Format(StringTableLoader.GetString(11232), property, value);
      }
    }
  }
}
