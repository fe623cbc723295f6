/*
 * Reports an invalid folder, given either as a numeric id or as a string value, together with a
 * reason, under error code NotSupportedValue.
 */
namespace Valraria.Model
{
  public class MxInvalidFolderException : MxException
  {
    protected ErrorCode errorCode;
    protected int folderId;
    protected string folderValue;
    protected string reason;

    public MxInvalidFolderException(int folderId, string reason) : base(StatusCode.Unsuccessful, ErrorCode.NotSupportedValue)
    {
      this.folderId = folderId;
      this.reason = reason;
    }

    public MxInvalidFolderException(string value, string reason) : base(StatusCode.Unsuccessful, ErrorCode.NotSupportedValue)
    {
      folderValue = value;
      this.reason = reason;
    }

    public override string Message
    {
      get
      {
        // Both branches use template 13794, and a non-empty string value wins over the id. The
        // string constructor never sets folderId, so an empty string value makes the message show
        // 0 as the folder.
        if (!string.IsNullOrEmpty(folderValue))
        {
          return string.Format(StringTableLoader.GetString(13794), folderValue, reason);
        } else
        {
          return string.Format(StringTableLoader.GetString(13794), folderId, reason);
        }
      }
    }
  }
}
