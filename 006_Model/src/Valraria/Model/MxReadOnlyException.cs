/*
 * Reports a name that is read-only and picks one of three templates by an error code kept in its
 * own field. The base error code is NotSupported in both constructors.
 */
namespace Valraria.Model
{
  public class MxReadOnlyException : MxException
  {
    /// <summary>
    /// This field is separate from the base ErrorCode, and only the two-argument constructor sets
    /// it.
    /// </summary>
    protected ErrorCode errorCode;
    protected string name;

    public MxReadOnlyException(string name) : base(StatusCode.Unsuccessful, ErrorCode.NotSupported)
    {
      this.name = name;
    }

    public MxReadOnlyException(string name, ErrorCode errorCode) : base(StatusCode.Unsuccessful, ErrorCode.NotSupported)
    {
      this.name = name;
      this.errorCode = errorCode;
    }

    public override string Message
    {
      get
      {
        // The one-argument constructor leaves errorCode at the enum's default, so the template it
        // reaches depends on that default. NotSupportedValue gets 13842, and every code other than
        // these two gets 13882.
        if (errorCode.Equals(ErrorCode.NotSupported))
        {
          return string.Format(StringTableLoader.GetString(13928), name);
        } else if (errorCode.Equals(ErrorCode.NotSupportedValue))
        {
          return string.Format(StringTableLoader.GetString(13842), name);
        } else
        {
          return string.Format(StringTableLoader.GetString(13882), name);
        }
      }
    }
  }
}
