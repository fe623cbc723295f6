using System;
using Exception = System.Exception;
using System.Windows.Forms;
#if WIN_64
using Microsoft.Office.Interop.Outlook;
#else
using Microsoft.Office.Interop.Outlook;
#endif

namespace BrivoRia
{
    public static class UtilitiesShowException
    {
        public static void ShowException(Exception e)
        {
            string msg;
            string detail;
            if (e.InnerException != null)
            {
                msg = e.InnerException.Message;
                detail = e.InnerException.StackTrace;
            }
            else
            {
                msg = e.Message;
                detail = e.StackTrace;
            }
            Logger.Log(msg + "\r\n" + detail);

            System.Windows.Forms.MessageBox.Show(msg, UtilitiesResString.ResString("VALRARIA"));
        }
    }
}
