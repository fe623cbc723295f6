/*
 * Finds the running Outlook's major.minor version by creating and saving a throwaway mail item,
 * reading its OutlookVersion and then deleting it. The result is cached in a static so later calls
 * skip the item. Any error is shown to the user and the cached value is returned, 0.0 if none was
 * found yet, which makes the next call try again.
 */
using Microsoft.Office.Interop.Outlook;

using System;
using Exception = System.Exception;

namespace BrivoRia
{
    public static class UtilitiesGetOutlookVersion
    {
        static double m_dVersion = 0.0;
        public static double GetOutlookVersion(Microsoft.Office.Interop.Outlook._Application Application)
        {
            try
            {
                if (m_dVersion < 1.0)
                {
                    MailItem N = Application.CreateItem(OlItemType.olMailItem) as MailItem;
                    N.Save();
                    try
                    {
                        string sVersion = N.OutlookVersion;
                        // Cuts at the second dot, so "16.0.0.1234" becomes "16.0", which the
                        // invariant culture parses as 16.0 in any locale. With fewer than two dots
                        // the string is kept whole.
                        int iDot = sVersion.IndexOf('.', sVersion.IndexOf('.') + 1);
                        if (iDot > 0)
                            sVersion = sVersion.Substring(0, iDot);
                        m_dVersion = Convert.ToDouble(sVersion, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    finally
                    {
                        N.Delete();
                    }
                }
            }
            catch (Exception Ex)
            {
                UtilitiesShowException.ShowException(Ex);
            }

            return m_dVersion;
        }
    }
}
