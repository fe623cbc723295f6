using System;
using System.Security.Cryptography;
using System.Text;

namespace Valraria.Activation.Crypting
{
    /// <summary>
    /// Encryption and hashing behind ActivationInterface.Encrypt/Decrypt/ComputeHash. Strong encryption is the
    /// platform's data protection for the current user (no key is kept in the code); text crosses as UTF-8 and the
    /// results as Base64. The hash is SHA-256.
    /// </summary>
    public class CryptingEngine
    {
        public string EncryptStrong(string plainText)
        {
            byte[] data = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(ProtectedData.Protect(data, null, DataProtectionScope.CurrentUser));
        }

        public string DecryptStrong(string cipherText)
        {
            byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(cipherText), null, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(data);
        }

        public string ComputeHash(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }
    }
}
