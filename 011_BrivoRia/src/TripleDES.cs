/*
 * Wraps Triple DES around a key and IV given once at construction. Encrypt turns the text into
 * UTF-8 bytes, encrypts them and returns base64, and Decrypt reverses those steps. Both go through
 * Transform, which builds a new provider and transform on each call, using the provider's default
 * mode and padding.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BrivoRia
{
    /// <summary>Encrypts stored settings and credentials with Triple DES; the text travels as base64.</summary>
    public class TripleDES
    {
        private readonly byte[] m_Key;
        private readonly byte[] m_IV;

        public TripleDES(byte[] key, byte[] iv)
        {
            m_Key = key;
            m_IV = iv;
        }

        public string Encrypt(string plainText)
        {
            byte[] data = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(Transform(data, true));
        }

        public string Decrypt(string cipherText)
        {
            // Text that is not valid base64 throws FormatException here, before any decryption.
            byte[] data = Convert.FromBase64String(cipherText);
            return Encoding.UTF8.GetString(Transform(data, false));
        }

        private byte[] Transform(byte[] data, bool encrypt)
        {
            using (TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider())
            using (ICryptoTransform t = encrypt ? des.CreateEncryptor(m_Key, m_IV) : des.CreateDecryptor(m_Key, m_IV))
            using (MemoryStream ms = new MemoryStream())
            {
                // The CryptoStream is disposed before ToArray, which flushes the final padded
                // block into ms; reading ms inside the using would miss that block.
                using (CryptoStream cs = new CryptoStream(ms, t, CryptoStreamMode.Write))
                    cs.Write(data, 0, data.Length);
                return ms.ToArray();
            }
        }
    }
}
