/*
 * Synchronizes the host application's data with a remote service, either on demand or on a
 * repeating timer, and runs a separate timer that periodically autosaves emails. The constructor
 * sets the sync button state and arms both timers. Each timer handler stops and discards its own
 * timer, does the work, then schedules a new one. The m_InProgress flag ties together version
 * check, manual sync, timed sync and Stop: manual sync refuses to start while it is set, the timed
 * sync skips its run, and Stop polls until it clears. Settings come from static Options fields,
 * and the OAuth tokens are written back into them by reference.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using BrivoRia.ValrariaSyncService;
using Newtonsoft.Json;

namespace BrivoRia
{
    public class MaxSyncManager
    {
        /// <summary>
        /// Supplies the application object passed to every MaxSync and EmailAutoSave, and toggles
        /// the sync button.
        /// </summary>
        private Connect m_Host;
        /// <summary>
        /// Set true only inside the try blocks of CheckVersion and DoSynchronize, and reset in
        /// their finally blocks, so it clears even when authentication or sync throws.
        /// </summary>
        private bool m_InProgress;
        private System.Timers.Timer m_SyncTimer;
        private System.Timers.Timer m_EmailAutosaveTimer;
        /// <summary>
        /// Email autosave interval in minutes. It doubles after failed runs, and 0 marks tracking
        /// as disabled, which CheckIfTrackingEnabled looks for.
        /// </summary>
        private int m_EmailAutosaveInterval;

        //****************************************************************

        public MaxSyncManager(Connect host)
        {
            // Must be assigned before scheduling, because ScheduleNextSync and
            // ScheduleNextAutosave read m_Host.Application.
            m_Host = host;

            // set SyncButton state
            m_Host.EnableSyncButton(Options.m_bEnableSyncButton);

            // schedule next auto sync
            ScheduleNextSync();

            // schedule autosave email
            ScheduleNextAutosave(true);
        }

        //****************************************************************

        public void Stop()
        {
            // stop autosave timer
            StopAutosaveTimer();

            // wait until sync process is finished
            while (m_InProgress)
                System.Threading.Thread.Sleep(100);
        }
        //****************************************************************

        public void CheckVersion()
        {
            // Only authenticates and does not sync, so a bad login reaches the caller as an
            // exception. Nothing happens when the sync button option is off.
            if (Options.m_bEnableSyncButton)
            {
                try
                {
                    // disable sync button - sync in progress
                    m_Host.EnableSyncButton(false);
                    m_InProgress = true;

                    MaxSync maxSync = new MaxSync(Options.m_sBaseURL, Options.m_sAddressBook, m_Host.Application);
                    // The tokens are passed by ref, so any tokens the OAuth call returns are
                    // stored back into Options for later calls.
                    if (Options.m_bOAuth)
                        maxSync.AuthenticateOAuth(Options.m_sOAuthClientID, ref Options.m_sAccessToken, ref Options.m_sRefreshToken);
                    else
                        maxSync.Authenticate(Options.m_sUserID, Options.m_sPassword);
                }
                finally
                {
                    // enable sync button - sync in finished
                    m_InProgress = false;
                    // Restores the button to its configured state rather than plain true.
                    m_Host.EnableSyncButton(Options.m_bEnableSyncButton);
                }
            }
        }

        //****************************************************************

        private void DoSynchronize(out string sSuccessMessage)
        {
            // Steps run in order: authenticate, load the sync options, refresh the culture data,
            // then sync. Exceptions still propagate to the caller after the finally block resets
            // the state.
            try
            {
                // disable sync button - sync in progress
                m_Host.EnableSyncButton(false);
                m_InProgress = true;

                MaxSync maxSync = new MaxSync(Options.m_sBaseURL, Options.m_sAddressBook, m_Host.Application);
                if (Options.m_bOAuth)
                    maxSync.AuthenticateOAuth(Options.m_sOAuthClientID, ref Options.m_sAccessToken, ref Options.m_sRefreshToken);
                else
                    maxSync.Authenticate(Options.m_sUserID, Options.m_sPassword);
                maxSync.LoadOptions();
                // Drops cached culture information so the sync uses the current regional settings.
                System.Globalization.CultureInfo.CurrentCulture.ClearCachedData();
                maxSync.SyncAppointmentsTaksAndContacts(m_Host.Application, out sSuccessMessage);
            }
            finally
            {
                // enable sync button - sync in finished
                m_InProgress = false;
                m_Host.EnableSyncButton(Options.m_bEnableSyncButton);
            }
        }

        //****************************************************************

        public void Synchronize(out string sSuccessMessage)
        {
            Logger.Enter("MaxSyncManager.Synchronize");

            // Rejects a manual sync while another sync or a version check is running.
            if (m_InProgress)
                throw new Exception(UtilitiesResString.ResString("ERROR_SYNC_IN_PROGRESS"));

            DoSynchronize(out sSuccessMessage);

            Logger.Leave("MaxSyncManager.Synchronize");
        }

        #region Auto Synchronize On Timer

        //****************************************************************

        private void StopSyncTimer()
        {
            if (m_SyncTimer != null)
            {
                m_SyncTimer.Stop();
                m_SyncTimer = null;
            }
        }

        //****************************************************************

        public void ScheduleNextSync()
        {
            // Stopping first means repeated calls replace the timer instead of adding another.
            StopSyncTimer();

            if (!Options.m_bEnableSyncButton)
                return;

            MaxSync maxSync = new MaxSync(Options.m_sBaseURL, Options.m_sAddressBook, m_Host.Application);
            maxSync.LoadOptions();

            int iMinutes = 0;
            // A frequency of Never leaves no timer armed until ScheduleNextSync is called again.
            if (maxSync.SyncFrequency != MaxSync.AutoSyncFrecuency.Never)
            {
                if (maxSync.SyncFrequency == MaxSync.AutoSyncFrecuency.Regular)
                {
                    iMinutes = maxSync.SyncInterval;
                    // Regular syncs convert the interval to minutes, so 2 hours becomes 120.
                    if (maxSync.SyncIntervalUnits == MaxSync.AutoSyncIntervalUnits.Hours)
                        iMinutes *= 60;
                }
                else
                {
                    DateTime now = DateTime.Now;
                    DateTime when = maxSync.SyncTime;

                    // Computes the minutes until the daily sync time, ignoring seconds. For
                    // example, at 09:10 with a sync time of 14:05 this gives 60*5 + (5-10) = 295.
                    // A time equal to or earlier than now takes the else branch and wraps past
                    // midnight to the next day.
                    if ((when.Hour > now.Hour) ||
                        ((when.Hour == now.Hour) && (when.Minute > now.Minute)))
                        iMinutes = 60 * (when.Hour - now.Hour) + (when.Minute - now.Minute);
                    else
                        iMinutes = 60 * (23 - now.Hour + when.Hour) + (59 - now.Minute + when.Minute);					
    			}
    		}
            else
            {
                // auto sync is turned off
                return;
            }

            // Minutes are converted to milliseconds, so 120 becomes 7,200,000.
            m_SyncTimer = new System.Timers.Timer(iMinutes * 60 * 1000);
            m_SyncTimer.Enabled = false;
            m_SyncTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnSyncTimerElapsed);
            m_SyncTimer.Start();
        }

        //****************************************************************

        private void OnSyncTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Logger.Enter("MaxSyncManager.OnSyncTimerElapsed");

            // The timer is discarded before syncing, so a long sync cannot be interrupted by
            // another elapsed event from it.
            StopSyncTimer();

            // If a manual sync is already running, this run is skipped but the next one is still
            // scheduled.
            if (!m_InProgress)
            {
                try
                {
                    string sSuccessMessage;
                    DoSynchronize(out sSuccessMessage);
                }
                catch (MaxSyncException mse)
                {
                    Logger.Log(string.Format("OnTimer Sync exception: {0}\r\n{1}", mse.Message, mse.StackTrace));

                    // A wrong user ID or password is shown in a dialog once, then the flag
                    // suppresses later dialogs. All other errors are only logged.
                    if (mse.ErrorCode == ValrariaSyncService.enSyncError.eWrongUserIdOrPassword &&
                        !Options.m_SuppressPasswordErrorWarning)
                    {
                        Options.m_SuppressPasswordErrorWarning = true;
                        MessageBox.Show(mse.Message, UtilitiesResString.ResString("SYNC_FAIL_SOMEHOW"));
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(string.Format("OnTimer Sync exception: {0}\r\n{1}", ex.Message, ex.StackTrace));
                }
            }

            // Always reschedules, whatever the outcome, and reloads the options so changed sync
            // settings take effect.
            ScheduleNextSync();

            Logger.Leave("MaxSyncManager.OnSyncTimerElapsed");
        }

        #endregion  Auto Synchronize On Timer

        #region Autosave Emails

        private void StopAutosaveTimer()
        {
            if (m_EmailAutosaveTimer != null)
            {
                m_EmailAutosaveTimer.Stop();
                m_EmailAutosaveTimer = null;
            }
        }

        //****************************************************************

        public void ScheduleNextAutosave(bool bReset)
        {
            StopAutosaveTimer();

            // True re-reads the settings from EmailAutoSave and returns without a timer if
            // autosave is disabled. False reuses the current interval, which may have been
            // doubled.
            if (bReset)
            {
                EmailAutoSave emailAutoSave = new EmailAutoSave(m_Host.Application);
                if (!emailAutoSave.Enabled)
                    return;
                else
                    m_EmailAutosaveInterval = emailAutoSave.TrackInterval;
            }

            // Converts the interval from minutes to milliseconds, like the sync timer.
            m_EmailAutosaveTimer = new System.Timers.Timer(m_EmailAutosaveInterval * 60 * 1000);
            m_EmailAutosaveTimer.Enabled = false;
            m_EmailAutosaveTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnAutosaveTimerElapsed);
            m_EmailAutosaveTimer.Start();
        }

        //****************************************************************

        private void AutosaveThreadProc(object data)
        {
            // Logs under the name of the elapsed handler that calls it.
            Logger.Enter("MaxSyncManager.OnAutosaveTimerElapsed");
            try
            {
                EmailAutoSave emailAutoSave = new EmailAutoSave(m_Host.Application);
                if (emailAutoSave.Enabled)
                {
                    //if not successful interval * 2 but no longer than 12 hours
                    if (emailAutoSave.Run())
                        m_EmailAutosaveInterval = emailAutoSave.TrackInterval;
                    else
                    {
                        // Backs off on failure. Starting from 15 the interval goes 30, 60, 120,
                        // 240, 480, 960, then stays, because doubling stops once it reaches 720.
                        if (m_EmailAutosaveInterval < 720)
                            m_EmailAutosaveInterval = 2 * m_EmailAutosaveInterval;
                    }
                }
                else
                {
                    // Zero records that tracking was found disabled.
                    m_EmailAutosaveInterval = 0;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(string.Format("On Email Autosave exception: {0}\r\n{1}", ex.Message, ex.StackTrace));
            }
            Logger.Leave("MaxSyncManager.OnAutosaveTimerElapsed");
        }

        //****************************************************************

        private void OnAutosaveTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stops the timer, runs the autosave on the timer's thread, then rearms with the
            // possibly changed interval.
            StopAutosaveTimer();
            AutosaveThreadProc(null);
            ScheduleNextAutosave(false);
        }

        public void CheckIfTrackingEnabled()
        {
            // Acts only when no positive interval is set. If autosave is disabled, it writes the
            // default options and schedules again, re-reading the settings.
            if (m_EmailAutosaveInterval < 1)
            {
                EmailAutoSave emailAutoSave = new EmailAutoSave(m_Host.Application);
                if (!emailAutoSave.Enabled)
                {
                    emailAutoSave.CreateDefaultOptions();
                    ScheduleNextAutosave(true);
                }
            }
        }

        #endregion Autosave Emails



    }
}
