/*
 * Encrypts text by XORing each character's code with a character of a fixed key string, cycling
 * through the key, and writes each result as uppercase hexadecimal.
 */
using System;
using System.Runtime.InteropServices;

namespace Valraria.SharedUtilities.WebEncryption
{
    /// <summary>
    /// Encryption Class
    /// </summary>
    [GuidAttribute("15EBE730-D063-438a-8E83-6E72D67EB0A1")]
    public class Encryptor : IWebEncryption
    {
        private static string ph = "1d@t0M)aXiM1zE#s|B+4Ven2D_MyT{:=O2awEenDr0)_2l)B}.";

        /// <summary>
        /// Simple encryption method.
        /// </summary>
        public string Encrypt(string DataIn)
        {
            string Encrypt = "";
            string tempEncrypt = "";
            // Because s starts at 1, the first character pairs with key index 1, and key index 0
            // is used only when s is a multiple of the key length. Empty input returns "".
            for (int s = 1; s <= DataIn.Length; s++)
            {
                string varSection = DataIn.Substring(s - 1, 1);
                int varCharASCII = Convert.ToInt32(varSection.ToCharArray()[0]);
                int varMasterCharLocation = s % ph.Length;
                varSection = ph.Substring(varMasterCharLocation, 1);
                int varMasterCharASCII = Convert.ToInt32(varSection.ToCharArray()[0]);
                int varXorResult = varCharASCII ^ varMasterCharASCII;
                tempEncrypt = Convert.ToString(varXorResult, 16).ToUpper();
                // Pads single-digit results, for example an XOR result of 10 gives "A", which
                // becomes "0A".
                if (tempEncrypt.Length == 1)
                {
                    tempEncrypt = "0" + tempEncrypt;
                }
                Encrypt += tempEncrypt;

            }

            return Encrypt;
        }
    }
}
