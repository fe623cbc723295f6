/*
 * Tests each job of the Outlook add-in end to end, mostly through the AddIn harness. A typical
 * test builds an AddIn in a using block, seeds its Crm lists and Outlook items, calls Start,
 * clicks a ribbon or toolbar control by its id, and then checks the Crm collections, the Outlook
 * items or the registry. Selecting a mail before Start makes it the selection the clicked control
 * acts on. Dialogs are handled by setting Answer before the click or Start that opens them. Work
 * that must run where the add-in runs goes through addIn.Run. A few tests call a class directly
 * with no harness.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace BrivoRia.Tests
{
    /// <summary>One test a job, each through Connect and its ribbon buttons as Outlook drives them.</summary>
    public class JobTests
    {
        [Fact]
        public void Startup_RibbonTakesServerStringsAndFollowsTheSelection()
        {
            using (AddIn addIn = new AddIn())
            {
                // The string is set before Start, so the label read back shows the ribbon takes
                // its captions from the CRM's custom strings at start-up.
                addIn.Crm.CustomStrings["TOOLBAR_BUTTON_SAVE_TO_AB"] = "File in the CRM";
                Outlook.MailItem mail = addIn.ReceivedMail("Ann Smith", "ann.smith@example.com", "Quote");
                addIn.Start();
                Assert.Equal("File in the CRM", (string)addIn.Ribbon.Find("Save2ABEntry").Attribute("label"));
                // No mail is selected yet, so the save control starts disabled.
                Assert.False(addIn.Ribbon.IsEnabled("Save2ABEntry"));

                // Selecting the mail after Start must both enable the control and make the add-in
                // invalidate it, so that Outlook asks for its state again.
                addIn.Outlook.ActiveExplorer().Select(mail);

                Assert.True(addIn.Ribbon.IsEnabled("Save2ABEntry"));
                Assert.Contains("Save2ABEntry", addIn.Ribbon.Invalidated);
            }
        }

        [Fact]
        public void SaveEmailToContact_StoresTheMailAsDocumentOfTheSender()
        {
            using (AddIn addIn = new AddIn())
            {
                // Here the mail is selected before Start, so the selection already exists when the
                // add-in comes up.
                addIn.Outlook.ActiveExplorer().Select(addIn.ReceivedMail("Ann Smith", "ann.smith@example.com", "Quote"));
                addIn.Start();

                addIn.Click("Save2ABEntry");

                // Single fails if the save created a duplicate entry for the sender or none at
                // all; the stored document must carry that entry's key.
                string ann = addIn.Crm.Entries.Single(e => e.FirstName == "Ann").Key;
                Assert.Equal("Quote", addIn.Crm.Documents.Single(d => d.Keys.Contains(ann)).Subject);
            }
        }

        [Fact]
        public void SaveAndTrack_ThenTheSentReplyIsSavedInTheBackground_UntilTrackingStops()
        {
            using (AddIn addIn = new AddIn())
            {
                Outlook.MailItem mail = addIn.ReceivedMail("Ann Smith", "ann.smith@example.com", "Order 42");
                addIn.Outlook.ActiveExplorer().Select(mail);
                addIn.Start();
                addIn.Click("SaveAndTrack");
                // Save-and-track must leave at least one tracking rule in the CRM.
                Assert.NotEmpty(addIn.Crm.TrackRules);

                // The reply has the same subject and goes to the tracked sender, so it matches the
                // rule just created.
                Outlook.MailItem reply = (Outlook.MailItem)addIn.Outlook.CreateItem(Outlook.OlItemType.olMailItem);
                reply.Subject = "Order 42";
                reply.Body = "Confirmed.";
                reply.To = "Ann Smith <ann.smith@example.com>";
                reply.Send();
                // One pass of the background auto-save is run here. Two documents with this
                // subject are then expected: the mail filed by save-and-track, plus the sent
                // reply.
                addIn.Run(() => new EmailAutoSave(addIn.Outlook).Run());
                Assert.Equal(2, addIn.Crm.Documents.Count(d => d.Subject == "Order 42"));

                // The original mail is selected again, because StopTracking works on the current
                // selection.
                addIn.Outlook.ActiveExplorer().Select(mail);
                addIn.Click("StopTracking");
                Assert.Empty(addIn.Crm.TrackRules);
            }
        }

        [Fact]
        public void CreateContact_FromAnUnknownSender()
        {
            using (AddIn addIn = new AddIn())
            {
                addIn.Outlook.ActiveExplorer().Select(addIn.ReceivedMail("Carl Berg", "carl@berg.example", "Hello"));
                addIn.Start();

                // The sender has no entry in the CRM, so the contact's last name is taken from the
                // sender's display name.
                addIn.Click("CreateContact");

                Assert.Contains(addIn.Crm.Entries, e => e.LastName == "Berg" && e.Emails.Contains("carl@berg.example"));
            }
        }

        [Fact]
        public void CreateLead_FromTheSender()
        {
            using (AddIn addIn = new AddIn())
            {
                addIn.Outlook.ActiveExplorer().Select(addIn.ReceivedMail("Dora Lind", "dora@lind.example", "Interested"));
                addIn.Start();

                addIn.Click("CreateLead");

                Assert.Contains(addIn.Crm.Leads, l => l.Email == "dora@lind.example");
            }
        }

        [Fact]
        public void CreateTask_ForTheRelatedEntry()
        {
            using (AddIn addIn = new AddIn())
            {
                addIn.Outlook.ActiveExplorer().Select(addIn.ReceivedMail("Ann Smith", "ann.smith@example.com", "Call me"));
                addIn.Start();

                addIn.Click("CreateTask");

                // The task created from the mail carries the mail's subject in Activities.
                Assert.Contains(addIn.Crm.Tasks, t => t.Activities == "Call me");
            }
        }

        [Fact]
        public void CreateTask_WhenTwoUsersShareADisplayName()
        {
            using (AddIn addIn = new AddIn())
            {
                // Two users are added with the same Name but distinct UserIds and fresh keys.
                // CreateTask must still produce the task when a display name matches more than one
                // user.
                foreach (string id in new[] { "ANN1", "ANN2" })
                    addIn.Crm.Users.Add(new ValrariaWebServer.User { AddressBook = "Demo", UserId = id, Password = "x", Key = addIn.Crm.NewKey("US"), Name = "Ann" });
                addIn.Outlook.ActiveExplorer().Select(addIn.ReceivedMail("Ann Smith", "ann.smith@example.com", "Call back"));
                addIn.Start();

                addIn.Click("CreateTask");

                Assert.Contains(addIn.Crm.Tasks, t => t.Activities == "Call back");
            }
        }

        [Fact]
        public void OutlookVersion_IsReadFromTheFullVersionNumber_AndTheTemporaryMailIsDeleted()
        {
            using (AddIn addIn = new AddIn())
            {
                addIn.Start();
                double version = 0;

                // The version is read inside Run, where the add-in's Outlook calls are made.
                addIn.Run(() => version = UtilitiesGetOutlookVersion.GetOutlookVersion(addIn.Outlook));

                Assert.Equal(16.0, version);
                // The drafts folder must be empty afterwards, so the mail used for reading the
                // version was deleted again.
                Assert.Equal(0, addIn.Outlook.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderDrafts).Items.Count);
            }
        }

        [Fact]
        public void Sync_AContactDeletedInTheCrm_LosesOnlyTheSyncCategory()
        {
            // No harness is used here: the contact is saved in Outlook directly, and
            // MaxSyncContacts is driven with a hand-made server reply.
            Outlook.Application outlook = new Outlook.Application();
            Outlook.ContactItem contact = (Outlook.ContactItem)outlook.CreateItem(Outlook.OlItemType.olContactItem);
            contact.LastName = "Berg";
            // The contact carries the sync category and one other category, so the test can tell
            // removal of the category from deletion of the contact.
            contact.Categories = "Valraria, Family";
            contact.Save();
            System.Xml.XmlDocument reply = new System.Xml.XmlDocument();
            // The reply refers to the contact by its EntryID and flags that row as deleted.
            reply.LoadXml("<OutlookSyncResponse><Contacts><Row Id=\"" + contact.EntryID + "\" Deleted=\"True\"/></Contacts></OutlookSyncResponse>");

            new MaxSyncContacts(outlook).ApplyServerXml(reply, "Valraria", false);

            // The contact is kept and only the sync category is stripped, leaving the other
            // category with no separator left over.
            Assert.Equal("Family", contact.Categories);
        }

        [Fact]
        public void CreateCase_ForTheRelatedEntry()
        {
            using (AddIn addIn = new AddIn())
            {
                addIn.Outlook.ActiveExplorer().Select(addIn.ReceivedMail("Ann Smith", "ann.smith@example.com", "It is broken"));
                addIn.Start();

                addIn.Click("CreateCase");

                Assert.Contains(addIn.Crm.Cases, c => c.Subject == "It is broken");
            }
        }

        [Fact]
        public void SaveEmailToOpportunity_OfTheSendersCompany()
        {
            using (AddIn addIn = new AddIn())
            {
                addIn.Outlook.ActiveExplorer().Select(addIn.ReceivedMail("Ann Smith", "ann.smith@example.com", "Licences"));
                addIn.Start();
                // Single also checks that the CRM data holds exactly one opportunity, which is the
                // one ticked in the dialog.
                string opp = addIn.Crm.Opportunities.Single().Key;
                // The user ticks the opportunity in the dialog's page (its script calls SwapOppEnabledFlag).
                addIn.Answer = form => { (form as SaveEmail2OppDlg)?.SwapOppEnabledFlag(opp); return false; };

                addIn.Click("Save2Opportunity");

                Assert.Contains(addIn.Crm.Documents, d => d.Keys.Contains(opp) && d.Subject == "Licences");
            }
        }

        [Fact]
        public void SaveEmailToCase_OfTheSendersCompany()
        {
            using (AddIn addIn = new AddIn())
            {
                addIn.Outlook.ActiveExplorer().Select(addIn.ReceivedMail("Ann Smith", "ann.smith@example.com", "Still broken"));
                addIn.Start();
                // As with opportunities, the seeded data must hold exactly one case for the ticked
                // key.
                string cs = addIn.Crm.Cases.Single().Key;
                // The user ticks the case in the dialog's page (its script calls SwapOppEnabledFlag).
                addIn.Answer = form => { (form as SaveEmail2CSCaseDlg)?.SwapOppEnabledFlag(cs); return false; };

                addIn.Click("Save2CSCase");

                Assert.Contains(addIn.Crm.Documents, d => d.Keys.Contains(cs) && d.Subject == "Still broken");
            }
        }

        [Fact]
        public void SaveEmailToLead_CreatesTheLeadAndStoresTheMail()
        {
            using (AddIn addIn = new AddIn())
            {
                addIn.Outlook.ActiveExplorer().Select(addIn.ReceivedMail("Eve Nord", "eve@nord.example", "Prices"));
                addIn.Start();

                addIn.Click("Save2Lead");

                // The lead is created from the sender's address, and the mail is filed under that
                // new lead's key.
                string lead = addIn.Crm.Leads.Single(l => l.Email == "eve@nord.example").Key;
                Assert.Contains(addIn.Crm.Documents, d => d.Keys.Contains(lead));
            }
        }

        [Fact]
        public void SendAndSave_SendsTheMailAndStoresIt()
        {
            using (AddIn addIn = new AddIn())
            {
                addIn.Start();
                Outlook.MailItem mail = (Outlook.MailItem)addIn.Outlook.CreateItem(Outlook.OlItemType.olMailItem);
                mail.Subject = "Offer";
                mail.Body = "Our offer.";
                mail.To = "Ann Smith <ann.smith@example.com>";
                // The mail is shown in an inspector, and a RibbonHost for the compose ribbon is
                // built on that window inside Run. This stands for the ribbon Outlook would show
                // while the mail is being written.
                Outlook.Inspector window = addIn.Outlook.Display(mail);
                RibbonHost compose = null;
                addIn.Run(() => compose = new RibbonHost(addIn.Connect, "Microsoft.Outlook.Mail.Compose", window));

                addIn.Run(() => compose.Click("SendAndSave2ABEntry"));

                // The mail must really be sent as well as filed under its subject.
                Assert.True(mail.Sent);
                Assert.Contains(addIn.Crm.Documents, d => d.Subject == "Offer");
            }
        }

        [Fact]
        public void AddMaxAddress_TakesTheEntryFoundAndPickedWithOk()
        {
            using (AddIn addIn = new AddIn())
            {
                addIn.Start();
                Outlook.MailItem mail = (Outlook.MailItem)addIn.Outlook.CreateItem(Outlook.OlItemType.olMailItem);
                mail.Subject = "Invitation";
                mail.Body = "Join us.";
                mail.To = "Ann Smith <ann.smith@example.com>";
                Outlook.Inspector window = addIn.Outlook.Display(mail);
                RibbonHost compose = null;
                addIn.Run(() => compose = new RibbonHost(addIn.Connect, "Microsoft.Outlook.Mail.Compose", window));
                // This starts true, so the check below only passes if the handler actually saw OK
                // disabled after the empty search.
                bool okWithNothingFound = true;
                // The user searches a name with no entry, then the last name, selects the row found,
                // moves to OK and clicks it.
                addIn.Answer = form =>
                {
                    // Other dialogs are left alone and reported as not handled.
                    if (!(form is GetValrariaSearchDlg))
                        return false;
                    ListView list = (ListView)form.Controls.Find("lvSearchResults", true)[0];
                    Button ok = (Button)form.Controls.Find("btnOk", true)[0];
                    Control lastName = form.Controls.Find("editLastName", true)[0];
                    // On the first pass the list is empty. The handler searches a name that finds
                    // nothing and records whether OK is enabled. It then searches the last name,
                    // selects the first row found and moves focus to OK.
                    if (list.Items.Count == 0)
                    {
                        lastName.Text = "Nobody";
                        // The form's default button is pressed, as Enter would press it.
                        form.AcceptButton.PerformClick();
                        list.Focus();
                        okWithNothingFound = ok.Enabled;
                        lastName.Text = "Lovelace";
                        form.AcceptButton.PerformClick();
                        list.Focus();
                        list.Items[0].Selected = true;
                        ok.Focus();
                    }
                    else if (ok.Enabled)
                        ok.PerformClick();
                    else
                        form.DialogResult = DialogResult.Cancel;
                    return true;
                };

                addIn.Run(() => compose.Click("AddMaxAddress"));
                addIn.Run(() => compose.Click("SendAndSave2ABEntry"));

                Assert.False(okWithNothingFound);
                // The picked entry's address is appended to the existing display-name recipient,
                // joined with "; ".
                Assert.Equal("Ann Smith; ada@lovelace.example", mail.To);
                // The filed mail must be keyed to both recipients' entries: the one already on To
                // and the one picked in the search dialog.
                string[] keys = addIn.Crm.Documents.Single(d => d.Subject == "Invitation").Keys.ToArray();
                Assert.Contains(addIn.Crm.Entries.Single(e => e.FirstName == "Ann").Key, keys);
                Assert.Contains(addIn.Crm.Entries.Single(e => e.FirstName == "Ada").Key, keys);
            }
        }

        [Fact]
        public void ViewContact_OpensTheSendersEntryInTheWebClient()
        {
            // The browser: Mono opens a URL through xdg-open, here a script that writes down what it is given.
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "xdg-" + Guid.NewGuid().ToString("N"));
            string opened = System.IO.Path.Combine(dir, "opened");
            System.IO.Directory.CreateDirectory(dir);
            // The script writes to a temporary name and then renames it, so the polling below
            // never reads a half-written file.
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "xdg-open"), "#!/bin/sh\necho \"$1\" > " + opened + ".tmp && mv " + opened + ".tmp " + opened + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + dir + "/xdg-open").WaitForExit();
            // The script's folder is put first on PATH, so it is found before any real xdg-open.
            Environment.SetEnvironmentVariable("PATH", dir + ":" + Environment.GetEnvironmentVariable("PATH"));
            using (AddIn addIn = new AddIn())
            {
                addIn.Outlook.ActiveExplorer().Select(addIn.ReceivedMail("Ann Smith", "ann.smith@example.com", "Question"));
                addIn.Start();

                addIn.Click("ViewContact");

                // The URL is opened outside the add-in, so the test polls for the file up to 100
                // times at 100 ms, which is about ten seconds.
                for (int i = 0; i < 100 && !System.IO.File.Exists(opened); i++)
                    System.Threading.Thread.Sleep(100);
                string ann = addIn.Crm.Entries.Single(e => e.FirstName == "Ann").Key;
                string url = System.IO.File.ReadAllText(opened).Trim();
                // Only the prefix is compared, because the token value at the end differs on every
                // run.
                Assert.StartsWith(addIn.Url + "?ab=Demo&ss=LIST(" + ann + ")&altoken=", url);
            }
        }

        [Fact]
        public void InlineReply_AskedOnSend_IsSavedToTheContact()
        {
            using (AddIn addIn = new AddIn())
            {
                addIn.Outlook.ActiveExplorer().Select(addIn.ReceivedMail("Ann Smith", "ann.smith@example.com", "Quote"));
                addIn.Start();
                // The confirm-sending option is switched on, so sending the reply asks where to
                // save it.
                Options.m_bConfirmSending = true;
                Outlook.MailItem reply = (Outlook.MailItem)addIn.Outlook.CreateItem(Outlook.OlItemType.olMailItem);
                reply.Subject = "RE: Quote";
                reply.Body = "Accepted.";
                reply.To = "Ann Smith <ann.smith@example.com>";
                addIn.Outlook.ActiveExplorer().ReplyInline(reply);
                // Asked where to save it, the user picks the contact.
                addIn.Answer = form =>
                {
                    if (form is ValrariaSendingEmailDlg)
                        form.Controls[0].Controls.OfType<Button>().First().PerformClick();
                    // True is returned only for the sending dialog, whose first button the handler
                    // has just clicked.
                    return form is ValrariaSendingEmailDlg;
                };

                addIn.Run(() => reply.Send());

                Assert.True(reply.Sent);
                Assert.Contains(addIn.Crm.Documents, d => d.Subject == "RE: Quote");
            }
        }

        [Fact]
        public void ViewTracking_ListsTheEntriesTrackedByEmail()
        {
            using (AddIn addIn = new AddIn())
            {
                addIn.Outlook.ActiveExplorer().Select(addIn.ReceivedMail("Ann Smith", "ann.smith@example.com", "Hi"));
                addIn.Start();
                // Tracking by email comes first, so ViewTracking has an entry to list; one of the
                // recorded dialog texts must contain the sender's address.
                addIn.Click("SaveTrackByEmail");

                addIn.Click("ViewTracking");

                Assert.Contains(addIn.Dialogs, d => d.Contains("ann.smith@example.com"));
            }
        }

        [Fact]
        public void Sync_BringsTheCrmTasksIntoOutlook()
        {
            // enableSync turns synchronisation on, so the Sync control is available.
            using (AddIn addIn = new AddIn(enableSync: true))
            {
                // The task is dated tomorrow at 10:00 in the CRM's date format and assigned to the
                // first user. The sync must bring it into Outlook's tasks folder under its
                // Activities text as the subject.
                addIn.Crm.Tasks.Add(new ValrariaWebServer.CrmTask { Key = "TK900", Activities = "Prepare demo",
                    DateTime = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd 10:00:00"), AssignTo = addIn.Crm.Users[0].Key });
                addIn.Start();

                addIn.Click("Sync");

                Outlook.MAPIFolder tasks = addIn.Outlook.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderTasks);
                Assert.Contains(tasks.Items.Cast<Outlook.TaskItem>(), t => t.Subject == "Prepare demo");
            }
        }

        [Fact]
        public void Options_StoresWhatTheUserChanges()
        {
            using (AddIn addIn = new AddIn())
            {
                addIn.Start();
                addIn.Answer = form =>
                {
                    // The handler ticks the confirm-sending box in the options dialog; the stored
                    // registry value must then read 1.
                    if (form is OptionsDlg)
                        ((CheckBox)form.Controls.Find("checkBoxConfirmSending", true)[0]).Checked = true;
                    return false;
                };

                addIn.Click("Options");

                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Valraria Software\Valraria\Modules\BrivoRia"))
                    Assert.Equal(1, key.GetValue("OptionConfirmSending"));
            }
        }

        [Fact]
        public void Options_SavedPasswordIsNotReadableWithTheFixedKey_AndOldValuesStillRead()
        {
            // These are the fixed key and IV, passed to TripleDES in both directions below.
            byte[] key = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24 };
            byte[] iv = { 8, 2, 6, 5, 4, 3, 7, 12 };
            Options.m_bOAuth = false;
            string saved = Options.Encrypt("p@ss word");
            string read;
            // Decrypting with the fixed key may throw, which counts as null, or may give other
            // text. Either way the saved value must not read back as the password.
            try { read = new TripleDES(key, iv).Decrypt(saved); }
            catch (System.Security.Cryptography.CryptographicException) { read = null; }

            Assert.NotEqual("p@ss word", read);
            // A value encrypted with the fixed key must still decrypt through Options.Decrypt, so
            // previously stored settings stay readable.
            Assert.Equal("p@ss word", Options.Decrypt(new TripleDES(key, iv).Encrypt("p@ss word")));
        }

        [Fact]
        public void SetupWizard_OnFirstStart_SignsInWithTheWindowsAccountAndKeepsTheSettings()
        {
            // setUp: false leaves the add-in unconfigured, so Start opens the setup wizard.
            using (AddIn addIn = new AddIn(setUp: false))
            {
                // The Windows account name is mapped to the first CRM user, whom the token check
                // below expects to be ADMIN.
                addIn.Crm.WindowsAccounts["ann"] = addIn.Crm.Users[0];
                int steps = 0;
                addIn.Answer = form =>
                {
                    // The user enters the server and ticks "Windows credentials"; asked for the Windows account, gives it.
                    if (form is ServerPasswordAsker)
                        form.Controls[0].Controls.OfType<TextBox>().First().Text = "ann";
                    // While the password asker is open, the wizard is reported as handled but left
                    // alone; forms other than the wizard are only reported.
                    if (!(form is OptionsWizard) || System.Windows.Forms.Application.OpenForms.OfType<ServerPasswordAsker>().Any())
                        return form is OptionsWizard;
                    Func<string, Control> find = name => form.Controls.Find(name, true)[0];
                    // The URL and the default-credentials box are filled in only on the page where
                    // the URL field is visible.
                    if (find("textBoxWebAccessURL").Visible)
                    {
                        find("textBoxWebAccessURL").Text = addIn.Url;
                        ((CheckBox)find("checkBoxConfirmDefaultCreds")).Checked = true;
                    }
                    Button next = (Button)find("buttonNext"), finish = (Button)find("buttonFinish");
                    // Finish is clicked when it is visible and enabled, otherwise Next. After 20
                    // clicks Cancel is clicked instead, so a wizard stuck on one page cannot loop
                    // for ever.
                    Button button = ++steps > 20 ? (Button)find("buttonCancel") : finish.Visible && finish.Enabled ? finish : next;
                    // BeginInvoke defers the click until the handler has returned, so the next
                    // page is shown after this call ends.
                    form.BeginInvoke((Action)button.PerformClick);
                    return true;
                };

                addIn.Start();

                Assert.Contains(addIn.Crm.Tokens.Values, u => u.UserId == "ADMIN");
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Valraria Software\Valraria\Modules\BrivoRia"))
                {
                    Assert.Equal(addIn.Url, key.GetValue("OptionBaseURL"));
                    // With Windows credentials, no user id is stored, only the base URL.
                    Assert.Equal("", key.GetValue("OptionUserID"));
                }
            }
        }

        [Fact]
        public void Outlook2003_ToolbarButtonsSaveTheSelectedMail_AndSendAndSaveTheMailInItsWindow()
        {
            // An old version number makes the add-in use command-bar toolbars instead of the
            // ribbon.
            using (AddIn addIn = new AddIn(outlookVersion: "11.0.0.8312"))
            {
                Outlook.MailItem mail = addIn.ReceivedMail("Ann Smith", "ann.smith@example.com", "Old Outlook");
                addIn.Start();
                CommandBar bar = addIn.Outlook.ActiveExplorer().CommandBars[Utilities.BarName_Valraria];
                // The save button is found by its tag in the explorer's toolbar; it stays disabled
                // until a mail is selected.
                CommandBarButtonClass save = bar.Controls.OfType<CommandBarButtonClass>().Single(b => b.Tag == BaseButton.ButtonTag_EmailSave);
                Assert.False(save.Enabled);

                addIn.Outlook.ActiveExplorer().Select(mail);
                Assert.True(save.Enabled);
                addIn.Run(() => save.Execute());

                Assert.Contains(addIn.Crm.Documents, d => d.Subject == "Old Outlook");

                // A mail being written has the add-in's toolbar in its own window.
                Outlook.MailItem offer = (Outlook.MailItem)addIn.Outlook.CreateItem(Outlook.OlItemType.olMailItem);
                offer.Subject = "Old offer";
                offer.Body = "Our offer.";
                offer.To = "Ann Smith <ann.smith@example.com>";
                Outlook.Inspector window = addIn.Outlook.Display(offer);
                // The send-and-save button in the inspector's own toolbar is matched by tag
                // prefix.
                CommandBarButtonClass send = window.CommandBars[Utilities.BarName_Valraria].Controls.OfType<CommandBarButtonClass>()
                    .Single(b => b.Tag.StartsWith(BaseButton.ButtonTag_EmailSaveAndSend));
                addIn.Run(() => send.Execute());

                Assert.True(offer.Sent);
                Assert.Contains(addIn.Crm.Documents, d => d.Subject == "Old offer");
            }
        }
    }
}
