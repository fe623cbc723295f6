using System;
using Microsoft.Office.Core;
using Microsoft.Win32;
using System.Windows.Forms;

namespace BrivoRia
{
    // A button to do Valraria Outlook synchronization
	internal class MaxSyncSyncButton : BaseButton
	{
		private Connect m_Host;
		
		public MaxSyncSyncButton(Connect Host) : base(Host.Application)
		{
			m_Host = Host;
			AddExplorerButton(ButtonType.MaxSync, m_Button_Click_Explorer, null);
		}
		
		// this is the explorer button clicked handler
		private void m_Button_Click_Explorer(Microsoft.Office.Core.CommandBarButton Ctrl, ref bool CancelDefault)
		{
			MaxSyncSyncButton.ButtonClickHandler(m_Host);
		}
		
        /// <summary>
        /// Runs the version check before syncing. When the check reports false, the method returns
        /// without showing any message here. The finally block restores the cursor on that early
        /// return and on errors too.
        /// </summary>
        public static void ButtonClickHandler(Connect host)
        {
            string result;
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                // Let me see if the web service can talk with me
                TalkToServer conversationStub = new TalkToServer();
                if (conversationStub.ValidateInterfaceVersion() == false)
                    return;

                // we can talk to each other, let's shake hands
                host.SyncManager.Synchronize(out result);
            }
            catch (Exception ex)
            {
                UtilitiesShowException.ShowException(ex);
                return;
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }

            // Reached only after Synchronize returned, so result has been set through its out
            // parameter.
            string msg = result;
            string caption = UtilitiesResString.ResString("VALRARIA");

            MessageBox.Show(msg, caption);
        }
	}
}
