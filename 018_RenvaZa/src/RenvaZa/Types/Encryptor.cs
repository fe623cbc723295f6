using System;
using System.Configuration;
using System.Text;

namespace RenvaZa
{
    /// <summary>
    /// Encrypts the notification service user's password before it is stored, in the form the notification service
    /// (Valraria.Notification.Iterator.Encryptor.Decrypt) reads back: each character XOR-ed with the key of the
    /// ENCRYPTION_KEY setting (the key character at index position % key length, positions counted from 1).
    /// </summary>
    public static class Encryptor
    {
        /// <param name="hex">true: each encrypted character as two hexadecimal digits (the stored form).</param>
        public static string Encrypt(string dataIn, bool hex)
        {
            string key = ConfigurationManager.AppSettings["ENCRYPTION_KEY"] ?? "";
            if (key.Length == 0)
                throw new InvalidOperationException("The ENCRYPTION_KEY setting is empty; it must hold the notification service's key.");
            StringBuilder sb = new StringBuilder();
            for (int a = 1; a <= dataIn.Length; a++)
            {
                int c = dataIn[a - 1] ^ key[a % key.Length];
                if (hex)
                    sb.Append(c.ToString("X2"));
                else
                    sb.Append((char)c);
            }
            return sb.ToString();
        }
    }

    /// <summary>Makes the random password a newly created user starts with.</summary>
    public static class GeneratePassword
    {
        private const string Upper = "ABCDEFGHJKLMNPQRSTUVWXYZ";
        private const string Lower = "abcdefghijkmnpqrstuvwxyz";
        private const string Digits = "23456789";
        private const string Symbols = "!#$%&*+-=?@";

        /// <summary>A password of <paramref name="length"/> characters (at least 4) holding upper- and lower-case
        /// letters, digits and symbols, so that it meets every password-complexity setting.</summary>
        public static string GenerateSecurePassword(int length)
        {
            length = Math.Max(length, 4);
            string[] sets = { Upper, Lower, Digits, Symbols };
            string all = Upper + Lower + Digits + Symbols;
            char[] chars = new char[length];
            byte[] bytes = new byte[length * 2];
            using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            for (int i = 0; i < length; i++)
            {
                string set = i < sets.Length ? sets[i] : all;
                chars[i] = set[bytes[i] % set.Length];
            }
            // shuffle, so that the character classes are not in a fixed order
            for (int i = length - 1; i > 0; i--)
            {
                int j = bytes[length + i] % (i + 1);
                char t = chars[i]; chars[i] = chars[j]; chars[j] = t;
            }
            return new string(chars);
        }
    }
}
