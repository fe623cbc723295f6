/*
 * Turns an Outlook mail into server-side tasks for Valraria address book entries. GetSaveMode
 * shows the options dialog and stores the chosen mode and entry in fields. CreateTask must come
 * after it, because it dispatches on that stored mode to the new-contact, related-entries or
 * personal path. Each path ends in the list overload of CreateTaskFromMail. That overload shows
 * the task editor, verifies the login, builds the due time and alarm, and saves the task through
 * TalkToServer. It then stores the mail as a document against each selected entry key and may open
 * a mailto notification for the assignee.
 */
#region # using Directives #

using System;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using System.Collections;
using System.Globalization;
using Interop.MaOutlAddinMAPIHelperLib;

#endregion

namespace BrivoRia
{
    /// <summary>
    /// Keeps the mode and entry chosen in GetSaveMode until CreateTask runs, so one instance serves
    /// one pick-then-create sequence.
    /// </summary>
    class TaskSaver
    {

        /// <summary>
        /// Mode picked in the options dialog. None covers a cancelled dialog or no checked radio
        /// button, and it makes CreateTask do nothing.
        /// </summary>
        public enum SaveHow
        {
            None = 0,
            NewContactAndTask = 1,
            ForRelated = 2,
            ForPersonal = 3
        }

        /// <summary>
        /// Server date-time text format. The trailing .000 is copied literally, so milliseconds
        /// always read as zero.
        /// </summary>
        public const string MXDATETIME_FORMAT = "yyyy-MM-dd HH:mm:ss.000";
        /// <summary>
        /// Outlook session handed to CreateTask. The creation paths read it from here, so it stays
        /// null until CreateTask runs.
        /// </summary>
        private NameSpace m_Session = null;
        private SaveHow m_SaveHow;
        /// <summary>
        /// Entry chosen in the options dialog. CreateTaskForForPersonal passes it along, but the
        /// personal flag keeps it out of the entry list.
        /// </summary>
        private ValrariaContact m_Client;

        /// <summary>
        /// Note GetSaveMode sets the m_SaveHow member variable which is important.
        /// </summary>
        public SaveHow GetSaveMode()
        {
            // The dialog is modal, so the radio buttons and SelectedABEntry read below hold the
            // user's final choice.
            CreateTaskOptionsDlg frm = new CreateTaskOptionsDlg();
            frm.ShowDialog();
            if (frm.DialogResult != System.Windows.Forms.DialogResult.OK)
            {
                m_SaveHow = SaveHow.None;
            }
            else if (frm.radioButtonNewCandC.Checked)
            {
                m_SaveHow = SaveHow.NewContactAndTask;
            }
            else if (frm.radioButtonRelated.Checked)
            {
                m_SaveHow = SaveHow.ForRelated;
            }
            else if (frm.radioButtonCreatePersonalTask.Checked)
            {
                m_SaveHow = SaveHow.ForPersonal;
            }
            else
            {
                m_SaveHow = SaveHow.None;
            }
            // Copied even when the dialog was cancelled, so m_Client always reflects the last
            // dialog shown.
            m_Client = frm.SelectedABEntry;
            return m_SaveHow;
        }

        /// <summary>
        /// contactitem is only read in NewContactAndTask mode. In every other mode only the mail
        /// and session matter.
        /// </summary>
        public void CreateTask(NameSpace Session, MailItem mailitem, ContactItem contactitem)
        {
            Logger.Enter("CreateTask");
            // Stored before dispatch, because CreateForRelated and CreateContactAndTask reach the
            // session through this field.
            m_Session = Session;

            switch (m_SaveHow)
            {

                case SaveHow.NewContactAndTask:
                    CreateContactAndTask(mailitem, contactitem);
                    break;
                case SaveHow.ForRelated:
                    CreateForRelated(mailitem);
                    break;
                case SaveHow.ForPersonal:
                    CreateTaskForForPersonal(mailitem);
                    break;
                case SaveHow.None:
                default:
                    break;
            }
            Logger.Leave("CreateTask");
        }

        /// <summary>
        /// Lets the user confirm which address book entries match the mail's sender, then opens one
        /// task dialog for all confirmed entries. Nothing happens when no MAPI helper is available,
        /// the confirmation does not return true, or no entry is confirmed.
        /// </summary>
        private void CreateForRelated(MailItem item)
        {
            Logger.Enter("CreateForRelated");
            const bool APPROACH_ONE = true;

            string sEntryID = "";
            MAPIHelper mapiHelper = null;
            string sFromAddress = "";
            string sToAddresses = "";
            string sCcAddresses = "";
            string sBccAddresses = "";
            string sName = "";
            string sAddress = "";
            bool bIncludeSender = APPROACH_ONE;

            mapiHelper = UtilitiesGetMAPIHelper.GetMAPIHelper();

            if (mapiHelper == null)
            {
                Logger.Leave("CreateForRelated");
                return;
            }

            // An unsaved item has no EntryID, and the MAPI helper finds the message by EntryID, so
            // the item is saved first.
            if (item.Saved == false)
            {
                item.Save();
            }
            sEntryID = item.EntryID;

            mapiHelper.GetRecipients(sEntryID, out sToAddresses, out sCcAddresses, out sBccAddresses);
            mapiHelper.GetSenderNameAndAddress(sEntryID, out sName, out sAddress);

            // Joins the sender's name and address into one string, which is split back into name
            // and address below for the confirmation dialog.
            sFromAddress = EmailSaver.MakeNameAddress(sName, sAddress);

            if (bIncludeSender == false)
            {
                EmailSaver.ParseNameAddress(sToAddresses, ref sName, ref sAddress);
            }

            ArrayList aMatchingEntries = new ArrayList();
            ArrayList araFROM = new ArrayList(); //names
            ArrayList araTO = new ArrayList(); //addresses

            string sFROMName = "";
            string sFROMAddress = "";
            if (bIncludeSender)
            {
                EmailSaver.ParseNameAddress(sFromAddress, ref sFROMName, ref sFROMAddress);
                araTO.Add(sFROMAddress);
                araFROM.Add(sFROMName);
            }
            else
            {
                EmailSaver.ParseNameAddressList(sToAddresses, ref araFROM, ref araTO);
                EmailSaver.ParseNameAddressList(sCcAddresses, ref araFROM, ref araTO);
                EmailSaver.ParseNameAddressList(sBccAddresses, ref araFROM, ref araTO);
            }
            bool bSYNCH = false;

            // The dialog receives the sender's addresses and names and fills aMatchingEntries with
            // the entries the user confirms. Only a true result goes on to task creation.
            if (EmailSaver.ConfirmSaveEmailDlg(m_Session, araTO, araFROM, ref aMatchingEntries, ref sFROMName,
                        UtilitiesResString.ResString("CONFIRM_DIALOG_CAPTION_TASK"), UtilitiesResString.ResString("CONFIRM_DIALOG_TITLE_TASK"),
                        ref bSYNCH))
            {
                // All confirmed entries share one task dialog and one SaveTask call.
                if (aMatchingEntries.Count > 0)
                {
                    CreateTaskFromMail(item, aMatchingEntries);
                }
            }
            Logger.Leave("CreateForRelated");
        }

        /// <summary>
        /// Saves contactitem as a new Valraria entry with the already-exists popup turned off. A
        /// task is created for the new entry only if that save succeeded.
        /// </summary>
        private void CreateContactAndTask(MailItem mailitem, ContactItem contactitem)
        {
            Logger.Enter("CreateContactAndTask");
            ContactSaver cs = new ContactSaver();
            ValrariaContact cNewEntry = null;
            cs.m_bPopExistsMessage = false;
            if (cs.SaveContactToValraria(m_Session, contactitem, out cNewEntry))
            {
                CreateTaskFromMail(mailitem, cNewEntry, false);
            }
            Logger.Leave("CreateContactAndTask");
        }

        /// <summary>
        /// Stores the mail as a server document linked to sTaskKey, which callers fill with an
        /// entry key. Returns true when document-insert rights are missing or when the save
        /// succeeds with bMExchangeRec set. Returns false otherwise, including when no MAPI helper
        /// exists, and the caller in this class ignores the result.
        /// </summary>
        private bool SaveEmailToTask(MailItem item, string sTaskKey)
        {
            Logger.Enter("SaveEmailToTask");

            bool failedAuth = false;

            if (ValrariaRights.GetDocumentInsert(null))
            {
                string sFrom = "";
                string sTo = "";
                string sCc = "";
                string sBcc = "";
                string sSubject = "";
                string sBox = "";
                string sCat = "";
                string sEntryID = "";
                bool bSyncable = false;
                MAPIHelper mapiHelper = null;

                string sName = "";
                string sAddress = "";
                DateTime SentAt;
                bool bMExchangeRec = false;

                mapiHelper = UtilitiesGetMAPIHelper.GetMAPIHelper();

                if (mapiHelper == null)
                {
                    Logger.Leave("SaveEmailToTask");
                    return failedAuth;
                }

                if (item.Saved == false)
                    item.Save(); // guarantee the presence of EntryId

                // sCat holds the EntryID here and serves as the lookup key for the recipient and
                // sender queries.
                sCat = item.EntryID;
                mapiHelper.GetRecipients(sCat, out sTo, out sCc, out sBcc);
                mapiHelper.GetSenderNameAndAddress(sCat, out sName, out sAddress);
                sFrom = EmailSaver.MakeNameAddress(sName, sAddress);

                // A mail with no subject yields null, which is replaced with an empty string
                // before sending.
                if (item.Subject == null)
                {
                    sSubject = "";
                }
                else
                {
                    sSubject = item.Subject;
                }

                // GetBody also reports bSyncable, which is passed unchanged to the server save.
                sBox = mapiHelper.GetBody(item.EntryID, out bSyncable);

                // get attachments
                ArrayList arrAttach = new ArrayList();
                // Attachments are gathered only when the option is on. LinkAttachmentCIDs takes
                // both the body and the list by ref, so either may change before the save.
                bool bAttach = Options.m_bIncludeAttachment;

                if (bAttach == true)
                {
                    EmailSaver.AddAllAttachments(mapiHelper, item.EntryID, ref arrAttach);
                    EmailSaver.LinkAttachmentCIDs(ref sBox, ref arrAttach);
                } //bAttach

                DateTime dUnix1;
                DateTime dUnix2;
                dUnix1 = item.SentOn;
                dUnix2 = item.ReceivedTime;
                // Outlook reports this far-future sentinel when an item has no received time, so
                // the sent time is used instead. Otherwise the received time wins.
                if (dUnix2 == DateTime.ParseExact("01/01/4501", "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture))
                {
                    SentAt = item.SentOn;
                }
                else
                {
                    SentAt = item.ReceivedTime;
                }

                // The server call takes a list of keys. Here it holds only the one key passed in,
                // so each call saves the mail once.
                ArrayList arrMatchingKeys = new ArrayList();
                arrMatchingKeys.Add(sTaskKey);
                // Counts as sent only if Outlook marks it sent and it is not in the Sent Items
                // folder.
                bool bIsSent = (!mapiHelper.MessageIsInSentItems(item.EntryID)) && item.Sent;
                EmailItemInstance emailToForward = new EmailItemInstance(item, mapiHelper);
                TalkToServer talker = new TalkToServer();


                string dlgcaption = "";
                string dlgtitle = "";
                string dlgresult = "";
                bool saveResult = talker.SaveEmailAsDocument(arrMatchingKeys, bIsSent, SentAt,
                    sFrom, sTo, sCc, sBcc, sSubject, sBox, bSyncable, arrAttach, false /*bSync*/, false, false, emailToForward,
                    dlgcaption, dlgtitle, dlgresult, ref bMExchangeRec);
                if (saveResult)
                {
                    if (bMExchangeRec)
                    {
                        failedAuth = true;
                    }
                }
            }
            else
            {
                failedAuth = true;
            }
            Logger.Leave("SaveEmailToTask");
            return failedAuth;
        }

        /// <summary>
        /// A personal task has no address book entry. isPersonal true makes CreateTaskFromMail drop
        /// m_Client, so the task is saved with an empty key list.
        /// </summary>
        private void CreateTaskForForPersonal(MailItem mailitem)
        {
            // starts with a default user
            Logger.Enter("CreateTaskForForPersonal");
            CreateTaskFromMail(mailitem, m_Client, true);
            Logger.Leave("CreateTaskForForPersonal");
        }

        /// <summary>
        /// Wraps one contact into the list form. A personal request yields an empty list, which the
        /// list overload treats as a personal task.
        /// </summary>
        private void CreateTaskFromMail(MailItem mailitem, ValrariaContact contact, bool isPersonal)
        {
            Logger.Enter("CreateTaskFromMail3");
            ArrayList aABEntry = new ArrayList();

            if (!isPersonal)
            {
                aABEntry.Add(contact);
            }

            CreateTaskFromMail(mailitem, aABEntry);
            Logger.Leave("CreateTaskFromMail3");
        }

        /// <summary>
        /// Shows the task editor and, on OK, verifies the user and saves one task request covering
        /// every key in ABEntries. It then saves the mail against each of those keys. Returns
        /// without any dialog when no MAPI helper is available.
        /// </summary>
        private void CreateTaskFromMail(MailItem mailitem, ArrayList ABEntries)
        {
            Logger.Enter("CreateTaskFromMail");
            MAPIHelper mapiHelper = null;
            string sContact = "";
            string sTaskKey;
            ArrayList karTaskKeys = new ArrayList();
            ArrayList arSelectedKeys = new ArrayList();
            TalkToServer talker = new TalkToServer();
            // Loads the base URL before any server call made through this talker below.
            talker.LoadBaseURL();

            mapiHelper = UtilitiesGetMAPIHelper.GetMAPIHelper();

            if (mapiHelper == null)
                return;

            bool bMultiple = false;
            // An empty entry list means a personal task, and the editor is told so through
            // bPersonal.
            bool bPersonal = (ABEntries.Count == 0);

            ArrayList arrAllABNames = new ArrayList();
            // One entry shows its own label in the editor. Several show a fixed multiple-entries
            // label, while every label is still collected for the notification mail.
            if (ABEntries.Count == 1)
            {
                ValrariaContact mc = (ValrariaContact)ABEntries[0];
                getABName(talker, mc, ref sContact);
                arrAllABNames.Add(sContact);
            }
            else if (ABEntries.Count > 1)
            {
                sContact = UtilitiesResString.ResString("CS_MULTIPLE_ENTRIES");
                bMultiple = true;
                string curAB = "";
                foreach (ValrariaContact mc in ABEntries)
                {
                    getABName(talker, mc, ref curAB);
                    arrAllABNames.Add(curAB);
                }
            }

            // Keys line up with ABEntries. For a personal task this list stays empty, so the loop
            // after SaveTask saves no document.
            for (int i = 0; i < ABEntries.Count; i++)
            {
                arSelectedKeys.Add(((ValrariaContact)ABEntries[i]).Key);
            }

            string subject = "";
            if (mailitem.Subject != null)
            {
                subject = mailitem.Subject;
            }
            CreateTaskEditDlg frm = new CreateTaskEditDlg(sContact, subject, bMultiple, bPersonal);

            frm.ShowDialog();

            if (frm.DialogResult == DialogResult.OK)
            {
                int errorType = 0;

                // Either the OAuth token check or the user and password check must pass. On
                // failure errorType picks the message, values outside 0 to 3 get a generic text,
                // and the method returns without saving. The stored access and refresh tokens go
                // in by ref, so the check may replace them in Options.
                if (Options.m_bOAuth)
                {
                    if (!talker.VerifyOAuthToken(Options.m_sOAuthClientID, null, null, ref errorType, ref Options.m_sAccessToken, ref Options.m_sRefreshToken))
                    {
                        string sMsg = "";
                        switch (errorType)
                        {
                            case 0:
                                sMsg = UtilitiesResString.ResString("URL_CONNECTIVITY_PROBLEM_AUTH");
                                break;
                            case 1:
                                sMsg = UtilitiesResString.ResString("MSG_OAUTH_BAD_REQUEST");
                                break;
                            case 2:
                                sMsg = UtilitiesResString.ResString("MSG_OAUTH_UNAUTHORIZED");
                                break;
                            case 3:
                                sMsg = UtilitiesResString.ResString("USER_LOGIN_DISABLED");
                                break;
                            default:
                                sMsg = "Unknown error";
                                break;
                        }
                        MessageBox.Show(sMsg, UtilitiesResString.ResString("VALRARIA"));
                        Logger.Leave("CreateTaskFromMail");
                        return;
                    }
                }
                else
                {
                    if (!talker.VerifyUser(talker.ServerAddressBook, Options.m_sUserID, Options.m_sPassword, ref errorType))
                    {
                        string sMsg = "";
                        switch (errorType)
                        {
                            case 0:
                                sMsg = string.Format(UtilitiesResString.ResString("CONNECTIVITY_PROBLEM"), Options.m_sBaseURL);
                                break;
                            case 1:
                                sMsg = string.Format(UtilitiesResString.ResString("AB_NAME_PROBLEM"), Options.m_sAddressBook);
                                break;
                            case 2:
                                sMsg = UtilitiesResString.ResString("USER_LOGIN_PROBLEM");
                                break;
                            case 3:
                                sMsg = UtilitiesResString.ResString("USER_LOGIN_DISABLED");
                                break;
                            default:
                                sMsg = "Unknown error";
                                break;
                        }
                        MessageBox.Show(sMsg, UtilitiesResString.ResString("VALRARIA"));
                        Logger.Leave("CreateTaskFromMail");
                        return;
                    }
                }

                // The activity text is what SaveTask receives as sTaskKey, and it appears again in
                // the notification subject and body.
                sTaskKey = frm.textActivities.Text;
                bool isAllDay = false;
                // ## 150364 -- allow a blank task time field
                DateTime bTime = frm.taskDate.Value;
                DateTime aDate = DateTime.Now;
                // An empty entry in the time combo means no time was chosen, making the task
                // all-day at midnight. Otherwise the combo value is parsed and only its hour,
                // minute and second are kept.
                if (frm.taskTime.SelectedItem.ToString().Length > 0)
                {
                    aDate = DateTime.Parse((((ComboItem)frm.taskTime.SelectedItem).Value));
                }
                else
                {
                    isAllDay = true;
                }
                // The date comes from the date picker and the time from the combo. For example, a
                // combo value parsing to 15:30 gives the picked day formatted as yyyy-MM-dd
                // 15:30:00.000.
                DateTime tx = new DateTime(bTime.Year, bTime.Month, bTime.Day);

                string dueDate = tx.ToString(MXDATETIME_FORMAT);
                if (isAllDay)
                {
                    tx = new DateTime(bTime.Year, bTime.Month, bTime.Day, 0, 0, 0);
                    dueDate = tx.ToString(MXDATETIME_FORMAT);
                }
                else
                {
                    tx = new DateTime(bTime.Year, bTime.Month, bTime.Day, aDate.Hour, aDate.Minute, aDate.Second);
                    dueDate = tx.ToString(MXDATETIME_FORMAT);
                }
                // ##

                string sTaskDue = ParseStringToMxDateTime(dueDate);
                string sAlarmTimeUnit = ((ComboItem)frm.alarmTimeUnit.SelectedItem).Value;
                int iAlarmTime = (int)frm.alarmTime.Value;

                // Converts the alarm lead time to minutes. For example, 2 with unit day gives 2 *
                // 1440 = 2880. Any unit other than hour, day or week keeps the factor 1.
                int iIndividualMultiplier = 1; // default in case the logic below does not succeed
                if (sAlarmTimeUnit.ToLower() == "hour")
                {
                    iIndividualMultiplier = 60;
                }

                if (sAlarmTimeUnit.ToLower() == "day")
                {
                    iIndividualMultiplier = (24 * 60);
                }

                if (sAlarmTimeUnit.ToLower() == "week")
                {
                    iIndividualMultiplier = (7 * (24 * 60));
                }

                int iAlarmDefer = iAlarmTime * iIndividualMultiplier; // minutes
                // Priority may be empty when nothing is picked. The assign combo is cast without a
                // null check, so it needs a selection.
                String priority = frm.comboBoxPriority.SelectedItem != null ? ((ComboItem)frm.comboBoxPriority.SelectedItem).Value : "";
                String taskAssignKey = ((ComboItem)frm.comboBoxAssign.SelectedItem).Value;

                int deliveryType = 0;
                String assignedUserEmail = "";

                // SaveTask fills karTaskKeys, deliveryType and assignedUserEmail. On failure
                // DiagnoseFailedCall handles the report and no mail is saved.
                if (!talker.SaveTask(sTaskDue, isAllDay, frm.ckBoxAlarm.Checked, iAlarmDefer, sTaskKey, priority, taskAssignKey, arSelectedKeys, ref karTaskKeys, ref deliveryType, ref assignedUserEmail))
                {
                    talker.DiagnoseFailedCall();
                }
                else
                {
                    foreach (string akey in arSelectedKeys)
                    {
                        SaveEmailToTask(mailitem, akey);
                    }

                    string assignedUserNotifyPrompt = UtilitiesResString.ResString("MSG_TASK_EMAIL_NOTIFICATION");
                    Boolean notifyEmail = false;
                    // Notification applies only when the task goes to someone other than the
                    // current user. deliveryType 1 asks first, 2 sends without asking, and any
                    // other value skips it.
                    if (taskAssignKey != frm.currentUserKey && deliveryType == 1)
                    {
                        DialogResult userPrompt = MessageBox.Show(assignedUserNotifyPrompt, UtilitiesResString.ResString("MSG_TEXT_TASK_EMAIL_NOTIFICATION"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (userPrompt == DialogResult.Yes)
                        {
                            notifyEmail = true;
                        }
                    }
                    else if (taskAssignKey != frm.currentUserKey && deliveryType == 2)
                    {
                        notifyEmail = true;
                    }

                    if (notifyEmail == true)
                    {
                        // The body lists date, time (blank for all-day), priority, activity text,
                        // the entry labels and the assignee, in that order.
                        string emailBody = "Hotlist Task Details: \r\n";
                        emailBody = emailBody + "Date: " + tx.ToString("MMMM d, yyyy") + "\r\n";
                        emailBody = emailBody + "Time: " + (isAllDay == true ? "" : tx.ToString("h:mm tt")) + "\r\n";
                        emailBody = emailBody + "Priority: " + priority + "\r\n\r\n";
                        emailBody = emailBody + "Activity: " + frm.textActivities.Text + "\r\n\r\n";
                        if (arrAllABNames.Count > 0)
                        {
                            if (arrAllABNames.Count > 1)
                            {
                                emailBody += "A task has been created for each of the following Valraria Address Book entries: \r\n";
                            }
                            else
                            {
                                emailBody += "With: \r\n";
                            }
                            foreach (string contactName in arrAllABNames)
                            {
                                emailBody = emailBody + contactName + "\r\n";
                            }
                            emailBody += "\r\n";
                        }
                        // assignedUserEmail comes back from SaveTask and is both shown in the body
                        // and used as the mailto recipient.
                        emailBody = emailBody + "Assigned to: \r\n\"" + ((ComboItem)frm.comboBoxAssign.SelectedItem).Name + "\" <" + assignedUserEmail + ">\r\n";
                        string emailAddr = assignedUserEmail;
                        // Subject and body are percent-encoded so they can sit in the mailto query
                        // string.
                        string emailSubject = Uri.EscapeDataString("Hotlist Task Created - " + frm.textActivities.Text);
                        emailBody = Uri.EscapeDataString(emailBody);
                        emailBody = emailBody.Replace("\r\n", "%0A");
                        openEmailComposeDld(emailAddr, emailSubject, emailBody);

                    }

                }
            } //if ok

            Logger.Leave("CreateTaskFromMail");
        }


        /// <summary>
        /// Builds the display label for one entry. A non-Contact entry uses its DisplayName, while
        /// a Contact also looks up its parent entry and reads as contact then parent, e.g. contact
        /// X under parent Y gives X - Y. If a lookup fails or finds nothing, the contact's own name
        /// is used.
        /// </summary>
        private void getABName(TalkToServer talker, ValrariaContact c, ref string sABName)
        {
            bool bOk = false;
            if (c.Type == ValrariaContact.TContactType.Contact)
            {
                // NOTE: must go further to the parent address book
                string displayName = c.DisplayName;
                sABName = "";
                // get its parent
                ArrayList arrKeyCmp1 = new ArrayList();
                ArrayList arrKeyCmp2 = new ArrayList();
                ArrayList arrClient = new ArrayList();

                arrKeyCmp1.Add(c.Key);
                bOk = talker.GetParentKeys(arrKeyCmp1, ref arrKeyCmp2);
                if (bOk && arrKeyCmp2.Count > 0)
                {
                    // Only the first client returned is used, even if several parent keys came
                    // back.
                    bOk = talker.SearchClients(false, false, TalkToServer.SearchClientsHow.ByKey, arrKeyCmp2, ref arrClient);

                    if (bOk)
                    {
                        if (arrClient.Count > 0)
                        {
                            sABName = ((ValrariaContact)arrClient[0]).DisplayName;
                        }
                    }
                }
                // The ref value is cleared above, so it holds only this entry's parent name when
                // the lookup succeeds.
                if (sABName != null && sABName.Length > 0)
                {
                    sABName = displayName + " - " + sABName;
                }
                else
                {
                    sABName = displayName;
                }
            }
            else
            {
                sABName = c.DisplayName;
            }
        }

        /// <summary>
        /// Input must parse under the current culture. Text that does not parse throws
        /// FormatException to the caller.
        /// </summary>
        public static string ParseStringToMxDateTime(string userInput)
        {
            DateTime rsTime1;
            rsTime1 = DateTime.Parse(userInput);
            return rsTime1.ToString("yyyy-MM-dd HH:mm:00.000");
        }

        /// <summary>
        /// Passes the mailto URL to Process.Start, relying on shell execution to open a compose
        /// window in the default mail client. Subject and body must already be percent-encoded.
        /// </summary>
        public static void openEmailComposeDld(string emailAddresses, string subject, string body)
        {
            string url = "mailto:" + emailAddresses + "?subject=" + subject + "&body=" + body;
            System.Diagnostics.ProcessStartInfo u = new System.Diagnostics.ProcessStartInfo(url);
            System.Diagnostics.Process.Start(u);
        }

        private void ConvertRawToCompanyContactPair(ArrayList raw, ArrayList pairs)
        {
        }


    }
}
