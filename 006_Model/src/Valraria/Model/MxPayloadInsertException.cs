/*
 * Error with status Unsuccessful and error code Ok that inserts an optional type into template
 * 10880. string.Format renders a null type as an empty string.
 */
namespace Valraria.Model
{
  public class MxPayloadInsertException : MxException
  {
    protected string type;

    public MxPayloadInsertException(string type = null) : base(StatusCode.Unsuccessful, ErrorCode.Ok)
    {
      this.type = type;
    }

    public override string Message
    {
      get
      {
        return string.Format(StringTableLoader.GetString(10880), type);
      }
    }
  }
}
