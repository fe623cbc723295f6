/*
 * Error whose message names an optional type string and uses a type-free template when none is
 * given.
 */
namespace Valraria.Model
{
  public class MxEmailProfileException : MxException
  {
    protected string emailType;

    public MxEmailProfileException(string emailType = null) : base(StatusCode.Unsuccessful, ErrorCode.Ok)
    {
      this.emailType = emailType;
    }

    public override string Message
    {
      get
      {
        // Null and empty both select template 11184, so the parameterless call and an empty string
        // produce the same text.
        if (string.IsNullOrEmpty(emailType))
          return string.Format(StringTableLoader.GetString(11184));
        else
          return string.Format(StringTableLoader.GetString(11045), emailType);
      }
    }
  }
}
