/*
 * Runs a modal settings dialog for calendar, task and address book synchronization. The
 * constructor fills the four date-unit lists, loads localized captions and sets default values.
 * The caller must then call LoadData, which creates and authenticates the MaxSync model, reads its
 * options and copies them into the controls. When OK is pressed, SaveData copies the controls back
 * into the same model and sends them through SaveOptions. The CheckedChanged handlers keep
 * dependent controls enabled only while their governing check box or radio button is on, and two
 * Validating handlers stop focus from leaving invalid contact settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace BrivoRia
{
    public partial class MaxSyncOptionsDlg : Form
    {
        /// <summary>
        /// Settings model that the whole dialog reads from and writes to. It is assigned only in
        /// LoadData, so btnPhoneMapping_Click and SaveData need LoadData to have run first.
        /// </summary>
        private MaxSync m_MaxSync;

        public MaxSyncOptionsDlg()
        {
            InitializeComponent();
            // This must run before the SelectedIndex assignments below, because the designer
            // leaves the four date-unit combo boxes empty and selecting index 0 or 1 in an empty
            // list throws.
            InitDropDownDateUnits();
            // Replaces the designer captions with resource strings, so visible text comes from the
            // resource keys and not from the designer file.
            custermizeStrings();

            // set initial values
            tbSyncInterval.Text = "1";
            // Index 1 is "Hour(s)" in the designer item list, where index 0 is "Minute(s)".
            // LoadData overwrites these defaults with the stored options.
            cbSyncIntervalUnits.SelectedIndex = 1;  // hourly

            // sync appointments
            cbSyncAppFromUnits.SelectedIndex = 0;
            // Unit indexes follow InitDropDownDateUnits: 0 is days, 1 is weeks and 2 is months.
            // The defaults below therefore give a window from 5 days before today to 2 weeks after
            // today, and both values fall inside the 1..99 range of the spinners.
            cbSyncAppToUnits.SelectedIndex = 1;
            SyncAppointmentsFrom.Value = 5;
            SyncAppointmentsTo.Value = 2;

            // sync tasks
            cbSyncTasksFromUnits.SelectedIndex = 0;
            cbSyncTasksToUnits.SelectedIndex = 1;
            SyncTasksFrom.Value = 5;
            SyncTasksTo.Value = 2;

            // Both handlers are attached here and not in the designer. btnCancel has
            // CausesValidation set to false, so moving focus to Cancel does not run them and the
            // dialog can still be cancelled with invalid input.
            tbSyncCategory.Validating += new CancelEventHandler(tbSyncCategory_Validating);
            chbSyncContacts.Validating += new CancelEventHandler(chbSyncContacts_Validating);
        }

        /// <summary>
        /// Runs when focus leaves the contacts check box. If contacts are on but no favorite list
        /// is selected, it warns, unchecks the box and cancels so focus stays put.
        /// cbSyncFavoriteList has CausesValidation false, so the user can still tab into the list
        /// to choose one without triggering this check.
        /// </summary>
        private void chbSyncContacts_Validating(object sender, CancelEventArgs e)
        {
            if (chbSyncContacts.Checked && cbSyncFavoriteList.SelectedItem == null)
            {
                MessageBox.Show(UtilitiesResString.ResString("FAVORITE_LIST_REQUIRED"), UtilitiesResString.ResString("VALRARIA_CRM"));
                chbSyncContacts.Checked = false;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Trim makes whitespace-only text count as empty, so "   " is rejected and focus stays in
        /// the box until a category is entered.
        /// </summary>
        private void tbSyncCategory_Validating(object sender, CancelEventArgs e)
        {
            if (tbSyncCategory.Text.Trim() == "")
            {
                MessageBox.Show(UtilitiesResString.ResString("OUTLOOK_CATEGORY_REQUIRED"), UtilitiesResString.ResString("VALRARIA_CRM"));
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The designer starts chbSyncAppointments checked, and CheckedChanged fires only on a
        /// change. The dependent controls are therefore disabled only when LoadData or the user
        /// actually clears the box.
        /// </summary>
        private void chbSyncAppointments_CheckedChanged(object sender, EventArgs e)
        {
            SyncAppointmentsFrom.Enabled = chbSyncAppointments.Checked;
            SyncAppointmentsTo.Enabled = chbSyncAppointments.Checked;
            cbSyncAppFromUnits.Enabled = chbSyncAppointments.Checked;
            cbSyncAppToUnits.Enabled = chbSyncAppointments.Checked;
            chbIncludePrivate.Enabled = chbSyncAppointments.Checked;
        }
        /// <summary>
        /// Tasks mirror appointments, and the carry-forward option is also tied to the tasks check
        /// box.
        /// </summary>
        private void chbSyncTasks_CheckedChanged(object sender, EventArgs e)
        {
            SyncTasksFrom.Enabled = chbSyncTasks.Checked;
            SyncTasksTo.Enabled = chbSyncTasks.Checked;
            cbSyncTasksFromUnits.Enabled = chbSyncTasks.Checked;
            cbSyncTasksToUnits.Enabled = chbSyncTasks.Checked;
            chbIncludePrivateTasks.Enabled = chbSyncTasks.Checked;
            chbCarryForwardTasks.Enabled = chbSyncTasks.Checked;
        }

        /// <summary>
        /// rbManualSync has no handler of its own. Choosing it unchecks whichever of hourly or
        /// daily was on, which fires that button's handler and disables its inputs.
        /// </summary>
        private void rbHourlySync_CheckedChanged(object sender, EventArgs e)
        {
            tbSyncInterval.Enabled = rbHourlySync.Checked;
            cbSyncIntervalUnits.Enabled = rbHourlySync.Checked;
        }

        /// <summary>
        /// dtSyncTime starts disabled in the designer, matching the default selection of hourly
        /// sync.
        /// </summary>
        private void rbDailySync_CheckedChanged(object sender, EventArgs e)
        {
            dtSyncTime.Enabled = rbDailySync.Checked;
        }

        /// <summary>
        /// The phone mapping button and the delete option depend on contacts as well, so they
        /// follow the same check box as the list and category.
        /// </summary>
        private void chbSyncContacts_CheckedChanged(object sender, EventArgs e)
        {
            cbSyncFavoriteList.Enabled = chbSyncContacts.Checked;
            tbSyncCategory.Enabled = chbSyncContacts.Checked;
            btnPhoneMapping.Enabled = chbSyncContacts.Checked;
            chbDeleteOutlookContact.Enabled = chbSyncContacts.Checked;
        }

        /// <summary>
        /// Opens the phone mapping dialog on the contact criteria of the loaded model and calls
        /// SavePhoneMap only when that dialog returns OK.
        /// </summary>
        private void btnPhoneMapping_Click(object sender, EventArgs e)
        {
            MaxSyncPhoneMapDlg phoneMapDlg = new MaxSyncPhoneMapDlg(m_MaxSync.SyncCriteria.ContactCriteria);
            if (System.Windows.Forms.DialogResult.OK == phoneMapDlg.ShowDialog())
            {
                phoneMapDlg.SavePhoneMap();
            }
        }

        /// <summary>
        /// The designer gives btnOk DialogResult.OK, which would close the form after this click
        /// even if saving failed. Resetting to None first keeps the dialog open on failure, and
        /// only a successful SaveData restores OK and closes it.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.None;
            if (SaveData())
            {
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Returns false if authentication fails, if the user answers No to a profile or Exchange
        /// warning, or if any exception is thrown (its message is shown). Otherwise it returns true
        /// with every control filled in. The wait cursor is restored in finally on every path.
        /// </summary>
        public bool LoadData(string sBaseURL, string sAddressBook, string sUserId, string sPassword, Microsoft.Office.Interop.Outlook._Application Application)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

                m_MaxSync = new MaxSync(sBaseURL, sAddressBook, Application);
                if (Options.m_bOAuth)
                {
                    // The access and refresh tokens are passed by ref, so AuthenticateOAuth can
                    // update the values held in Options.
                    if (!m_MaxSync.AuthenticateOAuth(Options.m_sOAuthClientID, ref Options.m_sAccessToken, ref Options.m_sRefreshToken))
                    {
                        return false;
                    }
                }
                else if (!m_MaxSync.Authenticate(sUserId, sPassword))
                {
                    return false;
                }

                // Options must be loaded into the model before any of the properties below are
                // read.
                m_MaxSync.LoadOptions();

                // Only the button whose value is true ends up checked. Setting it also unchecks
                // the others in the group, which fires the hourly and daily handlers and enables
                // the matching inputs.
                rbHourlySync.Checked = m_MaxSync.SyncFrequency == MaxSync.AutoSyncFrecuency.Regular;
                rbDailySync.Checked = m_MaxSync.SyncFrequency == MaxSync.AutoSyncFrecuency.Daily;
                rbManualSync.Checked = m_MaxSync.SyncFrequency == MaxSync.AutoSyncFrecuency.Never;
                tbSyncInterval.Text = m_MaxSync.SyncInterval.ToString();
                // The stored unit's integer value is used directly as the list index, so 0 selects
                // "Minute(s)" and 1 selects "Hour(s)".
                cbSyncIntervalUnits.SelectedIndex = (int)m_MaxSync.SyncIntervalUnits;
                dtSyncTime.Value = m_MaxSync.SyncTime;

                // The flag is read only from the appointment criteria, while SaveData writes it to
                // all three criteria.
                checkBoxIgnoreMachineName.Checked = m_MaxSync.SyncCriteria.AppointmentCriteria.IgnoreMachineName;
                checkBoxIgnoreMachineName.Enabled = m_MaxSync.SyncCriteria.AppointmentCriteria.CanChangeIgnoreMachineName;

                // When appointment sync is not allowed, the box is forced off and disabled so the
                // user cannot turn it on. If that is a change, it also disables the dependent
                // controls through CheckedChanged.
                if (m_MaxSync.AppSyncAllowed)
                {
                    chbSyncAppointments.Checked = m_MaxSync.SyncCriteria.AppointmentCriteria.Enabled;
                }
                else
                {
                    chbSyncAppointments.Checked = false;
                    chbSyncAppointments.Enabled = false;
                }

                // NumericUpDown throws if a stored value lies outside its 1..99 range. The catch
                // block below then turns that into a false return.
                SyncAppointmentsFrom.Value = m_MaxSync.SyncCriteria.AppointmentCriteria.StartOffset.Value;
                cbSyncAppFromUnits.SelectedIndex = (int)m_MaxSync.SyncCriteria.AppointmentCriteria.StartOffset.Interval;

                SyncAppointmentsTo.Value = m_MaxSync.SyncCriteria.AppointmentCriteria.EndOffset.Value;
                cbSyncAppToUnits.SelectedIndex = (int)m_MaxSync.SyncCriteria.AppointmentCriteria.EndOffset.Interval;

                chbIncludePrivate.Checked = m_MaxSync.SyncCriteria.AppointmentCriteria.IncludePrivate;
                rbMaxWins.Checked = m_MaxSync.SyncCriteria.AppointmentCriteria.MaxWins;
                // The conflict choice is loaded only from the appointment criteria, and exactly
                // one of the two radio buttons ends up checked.
                rbOutlookWins.Checked = !rbMaxWins.Checked;


                if (m_MaxSync.TaskSyncAllowed)
                {
                    chbSyncTasks.Checked = m_MaxSync.SyncCriteria.TaskCriteria.Enabled;
                }
                else
                {
                    chbSyncTasks.Checked = false;
                    chbSyncTasks.Enabled = false;
                }

                SyncTasksFrom.Value = m_MaxSync.SyncCriteria.TaskCriteria.StartOffset.Value;
                cbSyncTasksFromUnits.SelectedIndex = (int)m_MaxSync.SyncCriteria.TaskCriteria.StartOffset.Interval;

                SyncTasksTo.Value = m_MaxSync.SyncCriteria.TaskCriteria.EndOffset.Value;
                cbSyncTasksToUnits.SelectedIndex = (int)m_MaxSync.SyncCriteria.TaskCriteria.EndOffset.Interval;

                chbIncludePrivateTasks.Checked = m_MaxSync.SyncCriteria.TaskCriteria.IncludePrivate;
                chbCarryForwardTasks.Checked = m_MaxSync.SyncCriteria.TaskCriteria.CarryForward;

                if (m_MaxSync.ContSyncAllowed)
                {
                    // Contacts stay checked only if sync was on and a favorite list is stored,
                    // matching the rule enforced by chbSyncContacts_Validating.
                    chbSyncContacts.Checked = (m_MaxSync.SyncCriteria.ContactCriteria.Enabled &&
                                               m_MaxSync.SyncCriteria.ContactCriteria.SelectedFavoriteList != null);
                }
                else
                {
                    chbSyncContacts.Checked = false;
                    chbSyncContacts.Enabled = false;
                }

                cbSyncFavoriteList.DataSource = m_MaxSync.SyncCriteria.ContactCriteria.FavoriteLists;
                cbSyncFavoriteList.SelectedItem = m_MaxSync.SyncCriteria.ContactCriteria.SelectedFavoriteList;

                chbDeleteOutlookContact.Checked = m_MaxSync.SyncCriteria.ContactCriteria.DeleteOutlookContact;

                tbSyncCategory.Text = m_MaxSync.SyncCriteria.ContactCriteria.Category;
                // An empty or whitespace-only stored category is replaced by the localized
                // default, so tbSyncCategory_Validating does not fire on first use.
                if (tbSyncCategory.Text.Trim() == "")
                {
                    tbSyncCategory.Text = UtilitiesResString.ResString("OUTLOOK_CATEGORY_DEFAULT");
                }

                // The model can return a message id for the current settings.
                // MSGID_TURN_ON_IGNORE_MACHINE forces the option on and only informs the user. The
                // three "different" ids ask Yes/No, and No aborts with false. Any other id is
                // ignored.
                if (string.IsNullOrEmpty(m_MaxSync.SyncCriteria.SyncSettingsMessageId) == false)
                {
                    if (m_MaxSync.SyncCriteria.SyncSettingsMessageId == "MSGID_TURN_ON_IGNORE_MACHINE")
                    {
                        // The CheckedChanged handler is attached only after this block, so turning
                        // the option on here does not show the ignore-machine warning.
                        checkBoxIgnoreMachineName.Checked = true;

                        MessageBox.Show(string.Format(UtilitiesResString.ResString("MSG_SYNC_TURN_ON_IGNORE_MACHINE"), m_MaxSync.SyncCriteria.SyncSettingsMessageParam), UtilitiesResString.ResString("VALRARIA_CRM"));
                    }
                    else if (m_MaxSync.SyncCriteria.SyncSettingsMessageId == "MSGID_DIFFERENT_PROFILE")
                    {
                        DialogResult dgr = MessageBox.Show(string.Format(UtilitiesResString.ResString("MSG_SYNC_DIFFERENT_PROFILE"), m_MaxSync.SyncCriteria.SyncSettingsMessageParam), UtilitiesResString.ResString("VALRARIA_CRM"), MessageBoxButtons.YesNo);

                        if (dgr == DialogResult.No)
                        {
                            return false;
                        }
                    }
                    else if (m_MaxSync.SyncCriteria.SyncSettingsMessageId == "MSGID_DIFFERENT_EXCHANGE_SAME_MACHINE")
                    {
                        DialogResult dgr = MessageBox.Show(string.Format(UtilitiesResString.ResString("MSG_SYNC_DIFFERENT_EXCHANGE_SAME_MACHINE"), m_MaxSync.SyncCriteria.SyncSettingsMessageParam), UtilitiesResString.ResString("VALRARIA_CRM"), MessageBoxButtons.YesNo);

                        if (dgr == DialogResult.No)
                        {
                            return false;
                        }
                    }
                    else if (m_MaxSync.SyncCriteria.SyncSettingsMessageId == "MSGID_DIFFERENT_EXCHANGE")
                    {
                        DialogResult dgr = MessageBox.Show(string.Format(UtilitiesResString.ResString("MSG_SYNC_DIFFERENT_EXCHANGE"), m_MaxSync.SyncCriteria.SyncSettingsMessageParam), UtilitiesResString.ResString("VALRARIA_CRM"), MessageBoxButtons.YesNo);

                        if (dgr == DialogResult.No)
                        {
                            return false;
                        }
                    }
                }

                // now add ignore machine name event
                checkBoxIgnoreMachineName.CheckedChanged += new System.EventHandler(this.checkBoxIgnoreMachineName_CheckedChanged);
            }
            catch (System.Exception exc)
            {
                // Any failure, including a rejected control value, is reported to the user and
                // makes loading fail instead of propagating.
                MessageBox.Show(exc.Message, UtilitiesResString.ResString("VALRARIA"));
                return false;
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = Cursors.Default;
            }
            return true;
        }

        /// <summary>
        /// Copies every control into m_MaxSync and returns the result of SaveOptions. An exception
        /// is shown and yields false, which keeps the dialog open through btnOk_Click.
        /// </summary>
        public bool SaveData()
        {
            try
            {
                System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

                // stash the settings
                m_MaxSync.SyncFrequency = (rbHourlySync.Checked ? MaxSync.AutoSyncFrecuency.Regular :
                                      (rbDailySync.Checked ? MaxSync.AutoSyncFrecuency.Daily : MaxSync.AutoSyncFrecuency.Never));
                // tbSyncInterval is limited to two characters with a range of 1..99. Text that
                // does not parse throws FormatException, which the catch block reports.
                m_MaxSync.SyncInterval = int.Parse(tbSyncInterval.Text);
                m_MaxSync.SyncIntervalUnits = (MaxSync.AutoSyncIntervalUnits)cbSyncIntervalUnits.SelectedIndex;
                m_MaxSync.SyncTime = dtSyncTime.Value;

                // One check box drives the flag for appointments, tasks and contacts alike.
                m_MaxSync.SyncCriteria.AppointmentCriteria.IgnoreMachineName = checkBoxIgnoreMachineName.Checked;
                m_MaxSync.SyncCriteria.TaskCriteria.IgnoreMachineName = checkBoxIgnoreMachineName.Checked;
                m_MaxSync.SyncCriteria.ContactCriteria.IgnoreMachineName = checkBoxIgnoreMachineName.Checked;

                m_MaxSync.SyncCriteria.AppointmentCriteria.Enabled = chbSyncAppointments.Checked;
    
                // The spinners hold whole numbers from 1 to 99, so the cast to int loses nothing.
                m_MaxSync.SyncCriteria.AppointmentCriteria.StartOffset.Value = (int)SyncAppointmentsFrom.Value;
                // The list index is cast straight to the interval enum, so index 0 (days), 1
                // (weeks) and 2 (months) must match the enum's integer values.
                m_MaxSync.SyncCriteria.AppointmentCriteria.StartOffset.Interval = (MaxSyncTimeSpan.MaxSyncTimeSpanInterval)cbSyncAppFromUnits.SelectedIndex;

                m_MaxSync.SyncCriteria.AppointmentCriteria.EndOffset.Value = (int)SyncAppointmentsTo.Value;
                m_MaxSync.SyncCriteria.AppointmentCriteria.EndOffset.Interval = (MaxSyncTimeSpan.MaxSyncTimeSpanInterval)cbSyncAppToUnits.SelectedIndex;

                m_MaxSync.SyncCriteria.AppointmentCriteria.IncludePrivate = chbIncludePrivate.Checked;
                m_MaxSync.SyncCriteria.AppointmentCriteria.MaxWins = rbMaxWins.Checked;

                m_MaxSync.SyncCriteria.TaskCriteria.Enabled = chbSyncTasks.Checked;

                m_MaxSync.SyncCriteria.TaskCriteria.StartOffset.Value = (int)SyncTasksFrom.Value;
                m_MaxSync.SyncCriteria.TaskCriteria.StartOffset.Interval = (MaxSyncTimeSpan.MaxSyncTimeSpanInterval)cbSyncTasksFromUnits.SelectedIndex;

                m_MaxSync.SyncCriteria.TaskCriteria.EndOffset.Value = (int)SyncTasksTo.Value;
                m_MaxSync.SyncCriteria.TaskCriteria.EndOffset.Interval = (MaxSyncTimeSpan.MaxSyncTimeSpanInterval)cbSyncTasksToUnits.SelectedIndex;

                m_MaxSync.SyncCriteria.TaskCriteria.IncludePrivate = chbIncludePrivateTasks.Checked;
                m_MaxSync.SyncCriteria.TaskCriteria.CarryForward = chbCarryForwardTasks.Checked;

                m_MaxSync.SyncCriteria.ContactCriteria.Enabled = chbSyncContacts.Checked;
                // The list, category and delete flag are written only while contacts are enabled.
                // When contacts are off, the model keeps the values it had from LoadOptions.
                if (m_MaxSync.SyncCriteria.ContactCriteria.Enabled)
                {
                    // The as-cast yields null when nothing is selected.
                    m_MaxSync.SyncCriteria.ContactCriteria.SelectedFavoriteList = cbSyncFavoriteList.SelectedItem as MaxFavoriteList;
                    m_MaxSync.SyncCriteria.ContactCriteria.Category = tbSyncCategory.Text.Trim();
                    m_MaxSync.SyncCriteria.ContactCriteria.DeleteOutlookContact = chbDeleteOutlookContact.Checked;
                }
                // The conflict choice is stored for contacts as well as appointments, but this
                // method never sets it for tasks.
                m_MaxSync.SyncCriteria.ContactCriteria.MaxWins = rbMaxWins.Checked;

                // A new server connection object is created for each save and handed to
                // SaveOptions.
                TalkToServer talk = new TalkToServer();
                return m_MaxSync.SaveOptions(talk);
            }
            catch (System.Exception exc)
            {
                MessageBox.Show(exc.Message, UtilitiesResString.ResString("VALRARIA"));
                return false;
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Shows a warning only when the option is turned on. Cancel unchecks it again, and that
        /// re-entry finds Checked false and does nothing, so there is no loop.
        /// </summary>
        private void checkBoxIgnoreMachineName_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxIgnoreMachineName.Checked)
            {
                if (DialogResult.OK != MessageBox.Show(UtilitiesResString.ResString("MSG_IGNORE_MACHINE_WARNING"), UtilitiesResString.ResString("VALRARIA"), MessageBoxButtons.OKCancel))
                {
                    checkBoxIgnoreMachineName.Checked = false;
                }
            }
        }

        /// <summary>
        /// All four date-unit lists get the same three localized strings in this order, which fixes
        /// index 0 as days, 1 as weeks and 2 as months for both LoadData and SaveData.
        /// </summary>
        private void InitDropDownDateUnits()
        {
            string sDays = UtilitiesResString.ResString("GEN_TEXT_CAP_DAYS");
            string sWeeks = UtilitiesResString.ResString("GEN_TEXT_CAP_WEEKS");
            string sMonths = UtilitiesResString.ResString("GEN_TEXT_MONTHS");

            cbSyncTasksToUnits.Items.AddRange(new object[] { sDays, sWeeks, sMonths });
            cbSyncTasksFromUnits.Items.AddRange(new object[] { sDays, sWeeks, sMonths });
            cbSyncAppToUnits.Items.AddRange(new object[] { sDays, sWeeks, sMonths });
            cbSyncAppFromUnits.Items.AddRange(new object[] { sDays, sWeeks, sMonths });
        }

        /// <summary>
        /// Both the appointment and the task rows reuse the same keys for their From/To labels and
        /// their before/after-today suffixes, so changing one resource string changes both rows.
        /// </summary>
        private void custermizeStrings()
        {
            this.btnOk.Text = UtilitiesResString.ResString("GEN_BUTTON_OK");
            this.btnCancel.Text = UtilitiesResString.ResString("GEN_BUTTON_CANCEL");
            this.gbSyncFrequency.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_FREQUENCY");
            this.rbManualSync.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_NEVER");
            this.rbDailySync.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_SYNC_DAILY_AT");
            this.rbHourlySync.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_SYNC_EVERY");
            this.gbSyncOptions.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_OPTIONS");
            this.chbCarryForwardTasks.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_CARRY_FORWARD");
            this.chbIncludePrivateTasks.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_INCLUDE_PRIVATE");
            this.labelSyncTasksToSufffix.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_AFTER_TODAY");
            this.labelSyncTasksToPrefix.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_TO");
            this.labelSyncTasksFromSuffix.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_BEFORE_TODAY");
            this.labelSyncTasksFromPrefix.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_FROM");
            this.chbSyncTasks.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_SYNC_TASK");
            this.btnPhoneMapping.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_PHONE_MAP");
            this.labelSyncCategory.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_SYNC_CONTACT_FROM_OUTLOOK");
            this.labelSyncFavoriteList.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_SYNC_AB_FROM_FAVORITE");
            this.chbSyncContacts.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_SYNC_AB");
            this.chbIncludePrivate.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_INCLUDE_PRIVATE_APPT");
            this.labelSyncToSufffix.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_AFTER_TODAY");
            this.labelSyncToPrefix.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_TO");
            this.labelSyncFromSuffix.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_BEFORE_TODAY");
            this.labelSyncFromPrefix.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_FROM");
            this.chbSyncAppointments.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_SYNC_APPT");
            this.gbConflictResolution.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_CONFLICT_SOLUTION");
            this.rbOutlookWins.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_OUTLOOK_OVERRIDE");
            this.rbMaxWins.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_VALRARIA_OVERRIDE");
            this.checkBoxIgnoreMachineName.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_IGNORE_COMPUTER_NAME");
            this.chbDeleteOutlookContact.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_DELETE_OUTLOOK_CONTACT");

            this.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_TITLE");
        }
    }
}
