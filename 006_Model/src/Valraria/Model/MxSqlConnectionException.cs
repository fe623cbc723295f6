/*
 * Reports a connection failure with status Unsuccessful and error code Ok, and adds a state string
 * to the message when one is given.
 */
namespace Valraria.Model
{
  public class MxSqlConnectionException : MxException
  {
    protected string state;
    public MxSqlConnectionException() : base(StatusCode.Unsuccessful, ErrorCode.Ok)
    {
    }

    public MxSqlConnectionException(string state) : base(StatusCode.Unsuccessful, ErrorCode.Ok)
    {
      this.state = state;
    }

    public override string Message
    {
      get
      {
        // Null and empty state both select the state-free template 13510, so the parameterless
        // constructor always lands there.
        if (!string.IsNullOrEmpty(state))
          return string.Format(StringTableLoader.GetString(13695), state);
        else
          return string.Format(StringTableLoader.GetString(13510));
      }
    }
  }
}
