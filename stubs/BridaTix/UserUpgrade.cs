// Stand-in for the password codec of the BridaTix MaHost COM server (see MaHost.cs), which can't be had here:
// GetMaxUserUpgrade turns a password as the database keeps it (ADMN_Users1.Password) into plain text, and
// GetMaxUserDowngrade turns plain text back into the kept form. The server's own encryptions are not known here, so
// this stand-in keeps its own: encryption type 0 keeps the plain text, any other type the Base64 of its UTF-8 bytes.
// A kept value that is not such text gives null. The user name comes back unchanged.
using System;
using System.Text;

namespace BridaTix.Server
{
    public partial class MaHost
    {
        public void GetMaxUserUpgrade(int nEncryption, ref object pUser, ref object pPassword)
        {
            string kept = pPassword as string;
            if (nEncryption != 0 && kept != null)
            {
                try
                {
                    pPassword = Encoding.UTF8.GetString(Convert.FromBase64String(kept));
                }
                catch (FormatException)
                {
                    pPassword = null;
                }
            }
        }

        public void GetMaxUserDowngrade(int nEncryption, ref object pUser, ref object pPassword)
        {
            string plain = pPassword as string;
            if (nEncryption != 0 && plain != null)
            {
                pPassword = Convert.ToBase64String(Encoding.UTF8.GetBytes(plain));
            }
        }
    }
}
