/*
 * Fixed-message error with status Unsuccessful and error code Ok; its text comes from table entry
 * 13567 with no arguments.
 */
namespace Valraria.Model
{
  public class MxInpersonateException : MxException
  {
    public MxInpersonateException() : base(StatusCode.Unsuccessful, ErrorCode.Ok)
    {
    }

    public override string Message
    {
      get
      {
        return string.Format(StringTableLoader.GetString(13567));
      }
    }
  }
}
