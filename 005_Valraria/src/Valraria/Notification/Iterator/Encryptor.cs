/*
 * Reverses a repeating-key XOR over hex text: each pair of hex digits in the input becomes one
 * byte, which is XORed with a character of the ENCRYPTION_KEY app setting to give one output
 * character. EventPump uses it to recover the basic authentication password of
 * Windows-authentication workspaces.
 */
using System;

namespace Valraria.Notification.Iterator
{
    class Encryptor
    {
        /// <summary>
        /// Static, so the setting is read once, on first use of the class; a change takes effect
        /// only after the process restarts.
        /// </summary>
        private static String CodeKey = System.Configuration.ConfigurationManager.AppSettings["ENCRYPTION_KEY"] ?? "";

        public static String Decrypt(string DataIn)
        {
            int a;
            string dataOut = "";

            try
            {
                // Pair a (1-based) covers input characters 2a-2 and 2a-1 and uses key character a
                // mod key length. With a 3-character key, the pairs use key positions 1, 2, 0, 1
                // and so on. An odd trailing input character is ignored.
                for (a = 1; a <= DataIn.Length / 2; a++)
                {
                    int dataByte = hexStringValue(DataIn.Substring((2 * a) - 2, 2));
                    int keyChar;
                    int b = a % CodeKey.Length;
                    keyChar = CodeKey.Substring(b, 1).ToCharArray()[0];
                    dataOut = dataOut + (Char)(dataByte ^ keyChar);
                }

                return dataOut;
            }
            catch (Exception x)
            {
                // Any exception is written to the console, and the characters decoded before it
                // are returned.
                System.Console.WriteLine($"Exception {x.ToString()}");
            }

            return dataOut;

        }

        static private int hexStringValue(string hexString)
        {
            // The two digits combine high nibble first, so "4A" is 4*16+10 = 74. A non-hex digit
            // contributes -1 without raising an error; for example, "G0" gives -16.
            return hexValue(hexString.ToCharArray()[0]) * 16 + hexValue(hexString.ToCharArray()[1]);
        }

        static private int hexValue(Char p)
        {
            switch (p)
            {
                case '0': return 0;
                case '1': return 1;
                case '2': return 2;
                case '3': return 3;
                case '4': return 4;
                case '5': return 5;
                case '6': return 6;
                case '7': return 7;
                case '8': return 8;
                case '9': return 9;
                case 'A':
                case 'a': return 10;
                case 'B':
                case 'b': return 11;
                case 'C':
                case 'c': return 12;
                case 'D':
                case 'd': return 13;
                case 'E':
                case 'e': return 14;
                case 'F':
                case 'f': return 15;
                default:  return -1;
            }
        }


     }

}
