/*
 * Adds an explorer command-bar button of type InitTestSync whose click handler builds an
 * EmailAutoSave over the Outlook application held by BaseButton and runs it.
 */
using System;
using System.Windows.Forms;

using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;

namespace BrivoRia
{
    class InitTestSyncButton : BaseButton
    {
        public InitTestSyncButton(Microsoft.Office.Interop.Outlook._Application Application) : base(Application)
        {
            AddExplorerButton(ButtonType.InitTestSync, m_Button_Click_Explorer, null);
        }

        void m_Button_Click_Explorer(
            Microsoft.Office.Core.CommandBarButton Ctrl,
            ref bool CancelDefault)
        {
            // Any exception from the run is caught and dropped, so the user sees nothing when it
            // fails.
            try
            {
                EmailAutoSave autoSave = new EmailAutoSave(m_Application);
                autoSave.Run();
            }
            catch (System.Exception)
            {
            }
        }
    }
}
