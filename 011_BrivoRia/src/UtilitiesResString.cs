/*
 * Looks up a user-visible string by name, preferring an entry in Connect.m_CustomizedStrings.
 * Otherwise it reads the embedded BrivoRia.Resource resources through a ResourceManager that is
 * created on first use and then kept. A missing name or a failed lookup gives an empty string, and
 * a failure is also shown to the user.
 */
using Microsoft.Office.Interop.Outlook;

using System;
using Exception = System.Exception;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace BrivoRia
{
    public static class UtilitiesResString
    {
        static ResourceManager m_ResManager;

        public static String ResString(String Name)
        {
            string s = "";
            try
            {
                if (Connect.m_CustomizedStrings != null && Connect.m_CustomizedStrings.ContainsKey(Name))
                {
                    s = Connect.m_CustomizedStrings[Name];
                }
                else
                {
                    if (m_ResManager == null)
                    {
                        Assembly asm = Assembly.GetExecutingAssembly();
                        string[] boz = asm.GetManifestResourceNames();
                        m_ResManager = new ResourceManager("BrivoRia.Resource", asm);
                    }
                    s = m_ResManager.GetString(Name);
                }
            }

            catch (Exception e)
            {
                UtilitiesShowException.ShowException(e);
            }

            if (s == null)
            {
                s = "";
            }

            // For example, the stored text "Line1\r\nLine2", whose break is four literal
            // characters, is returned as two lines joined by a real carriage return and line feed.
            return s.Replace(@"\r\n", "\r\n"); // RESX format does not preserve control characters
        }
    }
}
