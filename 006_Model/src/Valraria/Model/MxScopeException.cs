/*
 * Reports an invalid or empty scope, with an optional field schema and an optional detail message.
 */
namespace Valraria.Model
{
  public class MxScopeException : MxFieldException
  {
    protected string msg;
    public MxScopeException() : base(StatusCode.Unsuccessful, ErrorCode.InvalidOrEmptyScope, null)
    {
      msg = null;
    }

    public MxScopeException(MxFieldSchema schema, string msg) : base(StatusCode.Unsuccessful, ErrorCode.InvalidOrEmptyScope, schema)
    {
      this.msg = msg;
    }

    public override string Message
    {
      get
      {
        // No schema gives the generic template 13657. A schema with a message gives 13711 with the
        // code id and the message. A schema alone gives 13747.
        if (schema != null)
        { if (msg != null) { return string.Format(StringTableLoader.GetString(13711), schema.Code.ID, msg); } else { return string.Format(StringTableLoader.GetString(13747), schema.Code.ID); } }
        else
        { return string.Format(StringTableLoader.GetString(13657)); }
      }
    }
  }
}
