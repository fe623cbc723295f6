using Microsoft.Office.Interop.Outlook;

using System;
using Exception = System.Exception;

namespace BrivoRia
{
    public static class UtilitiesGetOutlookVersion
    {
        static double m_dVersion = 0.0;
        /// <summary>
        /// Reads the version by saving and deleting a temporary mail, once only; the value is
        /// cached after the first success. Returns 0.0 if this fails.
        /// </summary>
        public static double GetOutlookVersion(Microsoft.Office.Interop.Outlook._Application Application)
        {
            try
            {
                if (m_dVersion < 1.0)
                {
                    MailItem N = Application.CreateItem(OlItemType.olMailItem) as MailItem;
                    N.Save();
                    m_dVersion = Convert.ToDouble(N.OutlookVersion);
                    N.Delete();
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
