namespace BrivoRia
{
    /// <summary>An e-mail attachment as read through the MAPI helper and sent to the server.</summary>
    public class Attachment
    {
        public string CID;
        public string DisplayName;
        public byte[] Data;
        public int DataSize;
    }
}
