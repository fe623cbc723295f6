using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Text.RegularExpressions;

namespace Valraria.Data
{
    /// <summary>
    /// This class is the key for a specific object in a Valraria database
    /// </summary>
    [Serializable()]
    public class MxKey : IDisposable
    {
        private String m_sValue;
        private String m_sObjectName;
        private String m_sKeystring;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sKeyString">A string representing the key.</param>
        public MxKey(String sKeyString)
        {
            // Start with empty parts so that a key string that fails to parse yields an instance
            // whose ObjectName matches no type and whose Value is empty.
            this.m_sValue = this.m_sObjectName = "";
            String plainText;
            int offsetAt;
            this.m_sKeystring = null;
            plainText = null;
            try
            {
                // A null key string throws here and is caught below, so construction never fails
                // on bad input. It only leaves the key unparsed.
                sKeyString = sKeyString.Trim();
                // Decoding is attempted only when the whole-string pattern matches. Otherwise
                // plainText stays null and the key stays empty.
                if (keyValidator.IsMatch(sKeyString))
                    plainText = keyDecode(sKeyString);
            }
            catch (Exception e)
            {
                // ignore, as this is user assigned key, cannot be trusted
            }
            if (null != plainText)
            {
                offsetAt = plainText.IndexOf("@");
                // Requiring offsetAt > 0 rejects a plain text that starts with '@', so a parsed
                // key always has a non-empty object name. The value after the '@' may still be
                // empty.
                if ((0 < offsetAt) && (offsetAt < plainText.Length))
                {
                    this.m_sObjectName = plainText.Substring(0, offsetAt);
                    this.m_sValue = plainText.Substring(1 + offsetAt, plainText.Length - offsetAt - 1);
                    // The original string is cached only on a successful parse. ToString
                    // re-encodes from the parts in every other case.
                    this.m_sKeystring = sKeyString;
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        internal MxKey()
        {
            String empty;
            empty = "";
            m_sValue = m_sObjectName = empty;
        }

        /// <summary>
        /// The value to store in this MxKey, but not the database key but rather the native database
        /// value stored in key. The database string key is parsed
        /// into value/object name. Setting this property reset the key
        /// field, so it must be retrieven by the ToString() function for llater use.
        /// This is used when a sequenced field (item number is used in ODBC) is
        /// being used.
        /// </summary>
        /// <value>A string identifying the full value of the key</value>
        internal String Value
        {
            set
            {
                // Changing a part invalidates the cached encoded string, so the next ToString
                // rebuilds it.
                m_sValue = value;
                m_sKeystring = null;
            }
            get { return m_sValue; }
        }

        /// <summary>
        /// Sets the string denoting of which object type this key is 
        /// for.
        /// </summary>
        /// <value>A string denoting for which object this key is for</value>
        internal String ObjectName
        {
            set
            {
                m_sObjectName = value;
                m_sKeystring = null;
            }
            get { return m_sObjectName; }
        }


        /// <summary>
        /// If a key has null value or is bad, this function throws
        /// .MxFindObjectException exception
        /// </summary>
        /// <returns>The part of the Value string before the first '@' (database value format of MxKey)</returns>
        /// <exception cref="MxFindObjectException">Exception configured as described above will
        ///      be thrown if value do not conform to the key format</exception>
        internal String Value1
        {
            get
            {
                // Returns the text before the first '@' and throws unless at least one character
                // follows it. For example, "12@3" gives "12", while "12@" and "12" both throw.
                Int32 iAtPos = m_sValue.IndexOf("@");

                if (iAtPos >= 0)
                {
                    if (iAtPos + 1 < m_sValue.Length)
                        return (m_sValue.Substring(0, iAtPos));
                }
                throw new MxFindObjectException();
            }
        }

        /// <summary>
        /// Returns the second '@' separated part of the Value string
        /// </summary>
        /// <returns>The part, or an empty string if the value has no '@'</returns>
        internal String Value2
        {
            get
            {
                // For example, "a@b@c" gives "b" and "a@b" gives "b". A value with no '@' gives
                // "".
                Int32 iAtPos, iPrevAtPos = m_sValue.IndexOf("@");
                Int32 iLength;
                if (iPrevAtPos >= 0)
                {
                    iLength = m_sValue.Length;
                    iAtPos = (iPrevAtPos + 1);
                    iPrevAtPos = m_sValue.IndexOf("@", iAtPos);
                    if (iPrevAtPos < 0)
                        return (m_sValue.Substring(iAtPos));
                    return (m_sValue.Substring(iAtPos, iPrevAtPos - iAtPos));
                }
                return ("");
            }
        }

        /// <summary>
        /// Returns the third '@' separated part of the Value string
        /// </summary>
        /// <returns>The part, or an empty string if the value has fewer than two '@'</returns>
        internal String Value3
        {
            get
            {
                // For example, "a@b@c@d" gives "c" and "a@b@c" gives "c". Fewer than two '@' gives
                // "".
                Int32 iAtPos, iPrevAtPos = m_sValue.IndexOf("@");
                if (iPrevAtPos >= 0)
                {
                    iAtPos = m_sValue.IndexOf("@", iPrevAtPos + 1);
                    if (iAtPos > 0)
                    {
                        Int32 iLength;
                        iLength = m_sValue.Length;
                        iPrevAtPos = (iAtPos + 1);
                        iAtPos = m_sValue.IndexOf("@", iPrevAtPos);
                        if (iAtPos < 0)
                            return (m_sValue.Substring(iPrevAtPos));
                        return (m_sValue.Substring(iPrevAtPos, iAtPos - iPrevAtPos));
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Returns the rest of the Value string after the third '@'
        /// </summary>
        /// <returns>The part, or an empty string if the value has fewer than three '@'</returns>
        internal String Value4
        {
            get
            {
                // Returns everything after the third '@', including any further '@'. For example,
                // "a@b@c@d@e" gives "d@e".
                Int32 iPrevAtPos = m_sValue.IndexOf("@"), iAtPos;
                if (iPrevAtPos >= 0)
                {
                    iAtPos = m_sValue.IndexOf("@", iPrevAtPos + 1);
                    if (iAtPos > 0)
                    {
                        iAtPos = m_sValue.IndexOf("@", iAtPos + 1);
                        if (iAtPos > 0)
                        {
                            String sValue = m_sValue;
                            Int32 iLength;
                            iLength = sValue.Length;
                            return (sValue.Substring(iAtPos + 1, iLength - iAtPos - 1));
                        }
                    }
                }
                return "";
            }
        }


        /// <summary>
        /// Turns an internal database value for a key to displayable mangled content in string format
        /// </summary>
        /// <param name="sDbValue">The value to encode</param>
        /// <returns>The mangled content</returns>
        internal static String keyEncode(String sDbValue)
        {
            // This is Base64 of the UTF-8 bytes, with '+' swapped for '-'. The '/' and '='
            // characters are left as they are, and keyDecode must undo exactly this swap.
            return System.Convert.ToBase64String(Encoding.UTF8.GetBytes(sDbValue)).Replace('+', '-');
        }

        /// <summary>
        /// Turns a mangled key string back to its database value
        /// </summary>
        /// <param name="sKeyString">The value to decode</param>
        /// <returns>The database value</returns>
        internal static String keyDecode(String sKeyString)
        {
            String sMangledContent = "";
            if (0 == sKeyString.Length)
                return sMangledContent;
            sMangledContent = sKeyString.Replace('-', '+');
            // Throws FormatException on text that is not Base64. The MxKey constructor catches
            // this.
            byte[] utf8 = System.Convert.FromBase64String(sMangledContent);
            return Encoding.UTF8.GetString(utf8);
        }

        /// <summary>
        /// Frees resources
        /// </summary>
        private void doFinalize()
        {
        }

        /// <summary>
        /// User defined text encoded in the key string.
        /// </summary>
        /// <returns>The encoded key string</returns>
        public override String ToString()
        {
            // The encoded form is computed once and cached until ObjectName or Value changes.
            if (null == m_sKeystring)
            {
                String buffer;
                // Both parts must be non-empty to be encoded. Otherwise the key encodes an empty
                // buffer.
                if ("" != m_sObjectName && "" != m_sValue)
                    buffer = m_sObjectName + "@" + m_sValue;
                else
                    buffer = "";

                m_sKeystring = keyEncode(buffer);
            }

            return m_sKeystring;
        }

        /// <summary>
        /// Tests if this key is for a specific object type.
        /// </summary>
        /// <returns>true if the value stored in this instance is for the type given as input parameter</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsForObject(String sType)
        {
            bool bRetValue = false;
            // This is an ordinal, case-sensitive match, so "us" does not match "US".
            if (sType.Equals(m_sObjectName, StringComparison.Ordinal))
                bRetValue = true;
            return (bRetValue);
        }

        /// <summary>
        /// Check if the key string has a valid key format and if the object type is
        /// the same as defined by the argument values
        /// </summary>
        /// <param name="sKey">The value to check properties for</param>
        /// <param name="sObjectName">The expected return from the target keystring 2 character type</param>
        /// <param name="bIsEmptyValid">true if an MxKey instance with an empy object type is acceptable</param>
        public static void ValidateKeyType(string sKey, string sObjectName, [MarshalAs(UnmanagedType.U1)] bool bIsEmptyValid)
        {
            MxKey oKey;
            int length;

            bool bCheckSucceeded = false;

            oKey = new MxKey(sKey);
            if (oKey.IsForObject(sObjectName))
            {
                bCheckSucceeded = true;
            }
            if (null != oKey)
            {
                oKey.Dispose();
            }

            // An empty key passes only when bIsEmptyValid is set, because an empty string never
            // parses to a matching object name. A null sKey throws here.
            length = sKey.Length;
            if (0 == length)
            {
                if (bIsEmptyValid)
                    bCheckSucceeded = true;
            }

            if (!bCheckSucceeded)
            {
                throw new MxKeyTypeException(sKey);
            }
        }

        #region Operator Overloading
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator ==(MxKey left, MxKey right)
        {
            int compareTo;
            bool ret;
            // The two keys are equal only when both the object name and the value compare equal
            // under culture-sensitive CompareTo.
            if ((object)left == null || (object)right == null)
                return (object)left == (object)right;
            compareTo = left.m_sObjectName.CompareTo(right.m_sObjectName);
            ret = (0 == compareTo) ? (0 == left.m_sValue.CompareTo(right.m_sValue) ? true : false) : false;

            return ret;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool operator !=(MxKey left, MxKey right)
        {
            int compareTo;
            bool ret;
            if ((object)left == null || (object)right == null)
                return (object)left != (object)right;
            compareTo = left.m_sObjectName.CompareTo(right.m_sObjectName);
            ret = (0 == compareTo) ? (0 == left.m_sValue.CompareTo(right.m_sValue) ? false : true) : true;

            return ret;
        }

        // Computes a simple hash of the bytes of the input string.
        private static String classify(String input)
        {
            int hash = 0;
            byte[] ch = Encoding.Default.GetBytes(input);
            for (int i = 0; i < ch.Length; ++i)
            {
                hash = Convert.ToInt32(ch[i]) + hash * 31;
            }
            return Convert.ToString(hash);
        }


        #endregion

        #region IDisposable Members

        /// <summary>
        /// Dispose of any resources held by this MxKey instance
        /// </summary>
        /// <param name="disposing">Set to true if called by user software, false if called from the destructor</param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                doFinalize();

            }
        }

        /// <summary>
        /// Dispose of any resources held by this MxKey instance
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>true for a null or empty key string, and for a key that carries no value.</summary>
        public static bool IsEmpty(string sKey)
        {
            if (string.IsNullOrEmpty(sKey))
                return true;
            return 0 == new MxKey(sKey).Value.Length;
        }

        private static Regex keyValidator = new Regex(@"^[0-9A-Za-z/\-]+={0,2}$", RegexOptions.Compiled); // the form keyEncode writes
        // Constants the callers use: each holds its own name. The
        // separators between the parts of a key value are the delimiter Value1..Value4 split on.
        internal const string ACC_KEY = "ACC_KEY";
        internal const string COM_KEY = "COM_KEY";
        internal const string CON_KEY = "CON_KEY";
        internal const string ColumnObjectName = "ColumnObjectName";
        internal const string DELIM = "@";
        internal const string DivString = DELIM;
        internal const string GROUP_TAG = "GRP"; // the group key name GroupAccess.Delete tests
        internal const string IND_KEY = "IND_KEY";
        internal const string LEAD_KEY = "LEAD_KEY";
        internal const string MULTIPLE_KEY_DELIMITER = DELIM; // keys built with it are read back by Value1..Value4
        internal const string MX_KEY_SEP_2 = DELIM;
        internal const string MxKeyDocumentStr = "MxKeyDocumentStr";
        internal const string MxKeyFolderStr = "MxKeyFolderStr";
        internal const string OBJECT_AB_CONTACT = "OBJECT_AB_CONTACT";
        internal const string OBJECT_ANY = "OBJECT_ANY";
        internal const string OBJECT_ROLE = "OBJECT_ROLE";
        internal const string OppString = "OppString";
        internal const string RELATION_KEY = "RELATION_KEY";
        internal const string SEPARATOR = DELIM;
        internal const string SEPARATOR_KEY = DELIM;
        internal const string USER_TAG = "User"; // the user key name the appointment, quota and admin-site readers test
        internal const string USR_KEY = "USR_KEY";
        internal const string m_Seperator = DELIM;
        internal const string m_strKeyPrefix = "m_strKeyPrefix";
    }
}
