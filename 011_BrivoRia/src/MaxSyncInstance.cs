/*
 * Shared base for sync items that tracks whether an item is new or deleted. It supplies helpers
 * that write properties as child elements and read attributes and child-element text back as bool,
 * DateTime, int or string. A missing or unparseable value falls back to false, DateTime.MinValue,
 * 0 or null, so callers cannot tell a missing field from one that holds the default. Text written
 * out has the control characters that XML 1.0 forbids replaced with spaces.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Office.Interop.Outlook;
using System.Xml;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Resources;

namespace BrivoRia
{
    public class MaxSyncInstance
    {
        /// <summary>
        /// These attribute names are for subclasses and are not read in this class.
        /// </summary>
        protected const string XML_ATTRIBUTE_DELETED = "Deleted";
        protected const string XML_ATTRIBUTE_NEW = "New";

        public bool IsNew { get; protected set; }
        public bool IsDeleted { get; protected set; }

        protected MaxSyncInstance()
        {
            IsNew = false;
            IsDeleted = false;
        }

        /// <summary>
        /// A null value writes no element at all, and GetXmlFieldStringValue later reads that
        /// absence back as null.
        /// </summary>
        protected void RenderProperty2Xml(XmlDocument xml, XmlElement node, string sPropertyName, string sPropertyValue)
        {
            if (sPropertyValue == null)
                return;

            XmlElement propNode = xml.CreateElement(sPropertyName);
            node.AppendChild(propNode);
            propNode.AppendChild(xml.CreateTextNode(CleanControlCharacters(sPropertyValue)));
        }

        protected bool GetBoolAttribute(XmlElement xml, string sAttributeName)
        {
            bool bRet = false;
            
            // bool.TryParse accepts only "True" or "False", ignoring case and surrounding
            // whitespace, so "Yes" or a missing attribute (GetAttribute returns an empty string)
            // yields false.
            if (bool.TryParse(xml.GetAttribute(sAttributeName), out bRet))
            {
                return bRet;
            }
            else
            {
                return false;
            }
        }

        protected DateTime GetDateTimeAttribute(XmlElement xml, string sAttributeName)
        {
            DateTime dteRet;

            // The attribute is parsed with the current culture, and a missing or malformed value
            // gives DateTime.MinValue.
            if (DateTime.TryParse(xml.GetAttribute(sAttributeName), out dteRet))
            {
                return dteRet;
            }
            else
            {
                return DateTime.MinValue;
            }
        }

        protected string GetXmlFieldStringValue(XmlElement xml, string sFieldName)
        {
            // GetElementsByTagName searches all descendants rather than only direct children, so
            // the first match in document order wins.
            XmlNodeList fieldNodeList = xml.GetElementsByTagName(sFieldName);

            if (fieldNodeList.Count == 0 || !fieldNodeList[0].HasChildNodes)
            {
                return null;
            }

            // Returns the first child's Value, which is the text for a text node and null when
            // that child is an element; an element with no children also returns null.
            return fieldNodeList[0].FirstChild.Value;
        }

        protected DateTime GetXmlFieldDateTimeValue(XmlElement xml, string sFieldName)
        {
            DateTime dteRet;

            if (DateTime.TryParse(GetXmlFieldStringValue(xml, sFieldName), out dteRet))
            {
                return dteRet;
            }
            else
            {
                return DateTime.MinValue;
            }
        }

        protected int GetXmlFieldIntValue(XmlElement xml, string sFieldName)
        {
            int iRet;

            // Example: "42" gives 42, while "4.2", "abc" or a missing field give 0.
            if (int.TryParse(GetXmlFieldStringValue(xml, sFieldName), out iRet))
            {
                return iRet;
            }
            else
            {
                return 0;
            }
        }

        protected bool GetXmlFieldBoolValue(XmlElement xml, string sFieldName)
        {
            bool bRet;

            if (bool.TryParse(GetXmlFieldStringValue(xml, sFieldName), out bRet))
            {
                return bRet;
            }
            else
            {
                return false;
            }
        }

        private static string CleanControlCharacters(string val)
        {
            // https://msdn.microsoft.com/en-us/library/h21280bw.aspx
            if (val == null)
            {
                val = "";
            }
            // The capacity of 1000 is only the starting size, and the builder grows for longer
            // text.
            StringBuilder sb = new StringBuilder(1000);
            foreach (char c in val)
            {
                switch (c)
                {
                    // Allowed whitespace characters
                    case ' ':
                    case '\n':
                    case '\t':
                    case '\r':
                        sb.Append(c);
                        break;
                    // replace these controll characters with spaces
                    case '\0':
                    case '\u0001':
                    case '\u0002':
                    case '\u0003':
                    case '\u0004':
                    case '\u0005':
                    case '\u0006':
                    case '\u0007':
                    case '\u0008':
                    case '\u000B':
                    case '\u000C':
                    case '\u000E':
                    case '\u000F':
                    case '\u0010':
                    case '\u0011':
                    case '\u0012':
                    case '\u0013':
                    case '\u0014':
                    case '\u0015':
                    case '\u0016':
                    case '\u0017':
                    case '\u0018':
                    case '\u0019':
                    case '\u001A':
                    case '\u001B':
                    case '\u001C':
                    case '\u001D':
                    case '\u001E':
                    case '\u001F':
                        sb.Append(' ');
                        break;

                    default:
                        sb.Append(c);
                        break;
                }
            }

            val = sb.ToString();
            return val;
        }
    }
}
