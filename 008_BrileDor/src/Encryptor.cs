/*
 * Turns a string into upper-case hex text by XOR-ing each character with a character of a fixed
 * key string, and turns such hex text back into characters with the same key. Both directions pick
 * the key character from the 1-based position modulo the key length, so text only comes back
 * unchanged when Decrypt sees the same key and the same positions that Encrypt used. Decrypt
 * parses each two-digit pair with the private hex helpers.
 */
using System;

namespace BrileDor
{
    public class Encryptor
    {
        /// <summary>
        /// Shared by both directions; hex produced with one key value cannot be read back once this
        /// value changes.
        /// </summary>
        private static string CodeKey = "CODE_KEY_PLACEHOLDER";

        public static string Encrypt(string DataIn)
        {
            int i;
            string hexString = "";
            string stringtemp = "";

            for (i = 1; i <= DataIn.Length; i++)
            {

                int iChar = System.Convert.ToInt32(DataIn.Substring(i - 1, 1).ToCharArray()[0]);


                int key;
                // Position i starts at 1, so the first character uses key index 1 and the index
                // wraps to 0 when i equals the key length; Decrypt computes the same index for the
                // same i.
                int iKeyChar = i % CodeKey.Length;
                key = System.Convert.ToInt32(CodeKey.Substring(iKeyChar, 1).ToCharArray()[0]);

                // Example: an XOR result of 10 formats as "A" and is padded below to "0A", so each
                // result under 256 takes exactly two hex digits, the width Decrypt reads.
                stringtemp = System.Convert.ToString(iChar ^ key, 16).ToUpper();

                if (stringtemp.Length == 1)
                {
                    stringtemp = "0" + stringtemp;
                }
                hexString += stringtemp;
            }
            return hexString;
        }

        public static string Decrypt(string DataIn)
        {
            int i;

            string asciiString = "";
            try
            {
                // Integer division drops a trailing odd digit; pair i sits at characters 2i-2 and
                // 2i-1, so i=1 reads the first two characters.
                for (i = 1; i <= DataIn.Length / 2; i++)
                {
                    int asciicode = hexStringValue(DataIn.Substring(2 * i - 2, 2));

                    int key;
                    int iKeyChar = i % CodeKey.Length;
                    key = CodeKey.Substring(iKeyChar, 1).ToCharArray()[0];

                    asciiString += ((char)(asciicode ^ key)).ToString();
                }
            }
            catch (Exception e)
            {
                // Any exception is written to the console, and the characters decoded so far are
                // still returned.
                Console.WriteLine("Exception " + e.ToString());
            }
            return asciiString;
        }

        private static int hexStringValue(string hexString)
        {
            // Combines high and low digit: "0A" gives 0*16+10 = 10, and "FF" gives 15*16+15 = 255.
            return hexValue(hexString.ToCharArray()[0]) * 16 +
                hexValue(hexString.ToCharArray()[1]);
        }

        private static int hexValue(char p)
        {
            // Accepts upper- and lower-case hex digits; any other character yields -1.
            switch (p)
            {
                case '0':
                    return 0;
                case '1':
                    return 1;
                case '2':
                    return 2;
                case '3':
                    return 3;
                case '4':
                    return 4;
                case '5':
                    return 5;
                case '6':
                    return 6;
                case '7':
                    return 7;
                case '8':
                    return 8;
                case '9':
                    return 9;
                case 'A':
                case 'a':
                    return 10;
                case 'B':
                case 'b':
                    return 11;
                case 'C':
                case 'c':
                    return 12;
                case 'D':
                case 'd':
                    return 13;
                case 'E':
                case 'e':
                    return 14;
                case 'F':
                case 'f':
                    return 15;
                default:
                    return -1;
            }
        }
    }
}
