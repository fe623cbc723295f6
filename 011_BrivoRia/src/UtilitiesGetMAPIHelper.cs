/*
 * Keeps one logged-in MAPI helper for the add-in. GetMAPIHelper creates it and logs it in on first
 * use, then returns the cached instance. Shutdown releases the COM object and clears the field, so
 * the next call starts over.
 */
using Interop.MaOutlAddinMAPIHelperLib;
using System.Runtime.InteropServices;

namespace BrivoRia
{
    public static class UtilitiesGetMAPIHelper
    {
        static MAPIHelperClass m_MAPIHelper;

        public static MAPIHelper GetMAPIHelper()
        {
            if (m_MAPIHelper == null)
            {
                Logger.Enter("GetMAPIHelper");

                m_MAPIHelper = new MAPIHelperClass();
                // A failed login is not cached; callers get null, and every later call tries to
                // log in again.
                if (!m_MAPIHelper.Login())
                {
                    Logger.Log("Error logging in into MAPI");
                    m_MAPIHelper = null;
                }

                Logger.Leave("GetMAPIHelper");
            }

            return m_MAPIHelper;
        }

        public static void Shutdown()
        {
            if (m_MAPIHelper != null)
            {
                if (Marshal.IsComObject(m_MAPIHelper)) Marshal.ReleaseComObject(m_MAPIHelper);
                m_MAPIHelper = null;
            }
        }
    }
}
