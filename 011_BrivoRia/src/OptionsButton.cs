/*
 * Puts an Options button on the explorer, and when it is clicked shows the options dialog and
 * applies settings to the host when the dialog returns true.
 */
using Microsoft.Office.Core;

namespace BrivoRia
{
    class OptionsButton: BaseButton
    {
        private Connect m_Host;

        public OptionsButton(Connect Host) : base(Host.Application)
        {
            m_Host = Host;
            AddExplorerButton(ButtonType.Options, m_Button_Click_Explorer, null);
        }

        #region button_events
        private void m_Button_Click_Explorer(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            ButtonClickHandler(m_Host);
        }
        #endregion

        public static void ButtonClickHandler(Connect host)
        {
            if (Options.ShowDialog(host.Application))
            {
                // Reads a static field of Options, so it must run after ShowDialog has returned.
                host.EnableSyncButton( Options.m_bEnableSyncButton );
                host.SyncManager.ScheduleNextSync();
                host.SyncManager.ScheduleNextAutosave(true); // update date settings
            }
        }     
    }
}
