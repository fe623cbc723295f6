/*
 * Runs a nine-page Windows Forms setup wizard for Outlook that collects a server URL, sign-in
 * details, mail-handling preferences and synchronization settings, then saves them. Next and Back
 * change m_wizardPage and call ShowWizardPage twice, once to hide the old page's controls and once
 * to show the new page's. They skip page 3 when OAuth sign-in is chosen, and skip pages 6 to 8
 * when the synchronization object reports that type as not allowed. Leaving page 2 validates the
 * URL and either runs the OAuth dialog or loads the address-book list. Leaving page 3 verifies the
 * user's credentials, and leaving page 4 calls LoadSyncData, which creates the MaxSync object that
 * later pages, the phone-mapping button and SaveSyncData all depend on. Finish copies control
 * values into the public m_ fields, saves the synchronization options and closes; SetupControls
 * moves the public fields into the controls.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Extensibility;
using BrivoRia.QuaneTec;

namespace BrivoRia
{
    /// <summary>
    /// Options wizard for BrivoRia - initial setup and login
    /// information, and specify synchronization options.
    /// Options and sync options are persisted in each users Outlook profile i.e. 
    /// saved to disk on a per user per machine basis and NOT to the server
    /// (not to one common server file) 
    /// </summary>
    public class OptionsWizard : System.Windows.Forms.Form
    {
        /// <summary>
        /// Current page, from 1 to 9. Only the Next and Back handlers change it, and they step past
        /// pages that do not apply, so it never rests on a skipped page.
        /// </summary>
        private int m_wizardPage = 1;

        /// <summary>
        /// The public m_ fields are both the wizard's inputs and its results: SetupControls reads
        /// them into the controls, and buttonFinish_Click and the page handlers write them back.
        /// </summary>
        public string m_sBaseURL;
        public string m_sAddressBook;
        public string m_sUserID;
        public string m_sPassword;
        /// <summary>
        /// These two are written only by btnOpenOAuthDlg_Click; the page-2 OAuth path reads the
        /// code and verifier straight from its own dialog instead.
        /// </summary>
        public string m_sOAuthCode;
        public string m_sCodeVerifier;
        /// <summary>
        /// Both tokens are filled by reference in VerifyOAuthToken on page 2 and then passed by
        /// reference again to AuthenticateOAuth in LoadSyncData, so what the first call stores is
        /// what the second receives.
        /// </summary>
        public string m_sOAuthAccessToken;
        public string m_sOAuthRefreshToken;

        /// <summary>
        /// Attachments default to included; every other flag starts false until SetupControls or
        /// the caller sets it.
        /// </summary>
        public bool m_bIncludeAttachment = true;
        public bool m_bConfirmEmail;
        public bool m_bConfirmContact;
        public bool m_bConfirmSending;
        /// <summary>
        /// Refreshed from the checkbox on every Next click and on a confirmed Cancel, but not in
        /// buttonFinish_Click, so the value that holds at Finish is the one captured on the last
        /// Next.
        /// </summary>
        public bool m_bShowOnStartup;
        /// <summary>
        /// Holds an Options.ContactType2Int value; SetupControls selects the combo entry whose
        /// intValue equals it, and Finish reads it back from the selected entry.
        /// </summary>
        public int m_nDefaultContactType;
        public bool m_bConfirmDefaultCreds;

        /// <summary>
        /// Stays null until LoadSyncData runs when page 4 is left. Pages 6 to 8, the phone-mapping
        /// button and SaveSyncData all dereference it, which is safe only because the wizard cannot
        /// pass page 4 unless LoadSyncData returns true.
        /// </summary>
        private MaxSync m_MaxSync;
        /// <summary>
        /// Kept from the constructor only so it can be handed to LoadSyncData, and from there to
        /// MaxSync, when page 4 is left.
        /// </summary>
        private _Application m_application;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panelInfoText;
        private System.Windows.Forms.Button buttonBack;
        private System.Windows.Forms.Button buttonNext;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Label labelInfoText;
        private System.Windows.Forms.Label labelDividerLine;
        private System.Windows.Forms.CheckBox checkBoxIncludeAttachment;
        private System.Windows.Forms.CheckBox checkBoxConfirmSavingEmail;
        private System.Windows.Forms.CheckBox checkBoxConfirmCreatingContact;
        private System.Windows.Forms.CheckBox checkBoxConfirmSending;
        private System.Windows.Forms.CheckBox checkBoxShowThisWizard;
        private System.Windows.Forms.ComboBox comboBoxDefaultContactType;
        private System.Windows.Forms.Label labelDefaultContactType;
        private System.Windows.Forms.Button buttonFinish;
        private System.Windows.Forms.Label labelWebAccessURL;
        private System.Windows.Forms.TextBox textBoxWebAccessURL;
        private System.Windows.Forms.Label labelAddressBook;
        private System.Windows.Forms.ComboBox comboBoxAddressBook;
        private System.Windows.Forms.Label labelUserName;
        private System.Windows.Forms.TextBox textBoxUsername;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.Label labelPassword;
        private System.Windows.Forms.Panel panelSyncFrequency;
        private System.Windows.Forms.Panel panelSyncOptionsApp;
        private System.Windows.Forms.CheckBox chbSyncAppointments;
        private System.Windows.Forms.Label labelSyncFromPrefix;
        private System.Windows.Forms.NumericUpDown SyncAppointmentsFrom;
        private System.Windows.Forms.ComboBox cbSyncAppFromUnits;
        private System.Windows.Forms.Label labelSyncFromSuffix;
        private System.Windows.Forms.Label labelSyncToPrefix;
        private System.Windows.Forms.NumericUpDown SyncAppointmentsTo;
        private System.Windows.Forms.ComboBox cbSyncAppToUnits;
        private System.Windows.Forms.Label labelSyncToSufffix;
        private System.Windows.Forms.CheckBox chbIncludePrivate;
        private System.Windows.Forms.GroupBox gbSyncFrequency;
        private System.Windows.Forms.DateTimePicker dtSyncTime;
        private System.Windows.Forms.ComboBox cbSyncIntervalUnits;
        /// <summary>
        /// The designer limits this box to two characters and the range 1 to 99; SaveSyncData
        /// parses its Text as an integer.
        /// </summary>
        private NumBox tbSyncInterval;
        private System.Windows.Forms.RadioButton rbManualSync;
        private System.Windows.Forms.RadioButton rbDailySync;
        private System.Windows.Forms.RadioButton rbHourlySync;
        private System.Windows.Forms.GroupBox gbConflictResolution;
        private System.Windows.Forms.RadioButton rbOutlookWins;
        private System.Windows.Forms.RadioButton rbMaxWins;
        private System.Windows.Forms.Panel panelSyncOptionsAB;
        private System.Windows.Forms.CheckBox chbSyncContacts;
        private System.Windows.Forms.Label labelSyncFavoriteList;
        private System.Windows.Forms.ComboBox cbSyncFavoriteList;
        private System.Windows.Forms.Label labelSyncCategory;
        private System.Windows.Forms.TextBox tbSyncCategory;
        private System.Windows.Forms.Button btnPhoneMapping;
        private System.Windows.Forms.CheckBox chbDeleteOutlookContact;
        private System.Windows.Forms.Panel panelSyncOptionsTask;
        private System.Windows.Forms.CheckBox chbIncludePrivateTasks;
        private System.Windows.Forms.Label labelSyncTasksToSufffix;
        private System.Windows.Forms.ComboBox cbSyncTasksToUnits;
        private System.Windows.Forms.NumericUpDown SyncTasksTo;
        private System.Windows.Forms.Label labelSyncTasksToPrefix;
        private System.Windows.Forms.Label labelSyncTasksFromSuffix;
        private System.Windows.Forms.ComboBox cbSyncTasksFromUnits;
        private System.Windows.Forms.NumericUpDown SyncTasksFrom;
        private System.Windows.Forms.Label labelSyncTasksFromPrefix;
        private System.Windows.Forms.CheckBox chbSyncTasks;
        private System.Windows.Forms.CheckBox chbCarryForward;
        private System.Windows.Forms.CheckBox checkBoxConfirmDefaultCreds;

        /// <summary>
        /// Default constructor.
        /// Update the display with any data available and tell the user how to
        /// proceed with this wizard. Note, the work of checking the
        /// username/password against the server is part of
        /// BrivoRia.Connect (as this will need to be done again on
        /// subsequent Outlook launches. 
        /// </summary>
        /// <param name="Application"></param>
        public OptionsWizard(_Application Application)
        {        
            // Support for the WinForms Designer
            InitializeComponent();
            // Add the DateUnit options to the combos
            InitDropDownDateUnits();

            // Stored for the page-4 call to LoadSyncData.
            m_application = Application;

            // Customize strings in the dialog based on the contact type
            custermizeStrings();

            // Index 1 of the designer's interval list is the hours entry, so the starting interval
            // is one hour. LoadSyncData overwrites this once stored options are loaded.
            tbSyncInterval.Text = "1";
            cbSyncIntervalUnits.SelectedIndex = 1;  // default to Hours

            // These indices are valid only because InitDropDownDateUnits has already filled the
            // combos; an empty combo would reject any index. With 0 for days and 1 for weeks,
            // appointments default to a window from 5 days before today to 2 weeks after it.
            cbSyncAppFromUnits.SelectedIndex = 0;
            cbSyncAppToUnits.SelectedIndex = 1;
            // Both values fall inside the designer's 1 to 99 range for these up-down controls; a
            // value outside it would throw.
            SyncAppointmentsFrom.Value = 5;
            SyncAppointmentsTo.Value = 2;

            // Tasks use the same defaults as appointments: 5 days before today to 2 weeks after.
            // LoadSyncData later replaces them with the stored criteria.
            cbSyncTasksFromUnits.SelectedIndex = 0;
            cbSyncTasksToUnits.SelectedIndex = 1;
            SyncTasksFrom.Value = 5;
            SyncTasksTo.Value = 2;
            //Force the username to upper case.
            textBoxUsername.CharacterCasing = CharacterCasing.Upper;

            // Enters page 1, which also disables Back; Back stays disabled until page 1 is left.
            ShowWizardPage(m_wizardPage, true);
            // The Validating handlers are attached here, after the defaults are set, rather than
            // in the designer code.
            tbSyncCategory.Validating += new System.ComponentModel.CancelEventHandler(tbSyncCategory_Validating);
            // The contact-sync checkbox is validated when focus leaves it. The favorite-list combo
            // has CausesValidation off, so moving focus straight into that list does not trigger
            // this check, and the user can pick a list first.
            chbSyncContacts.Validating += new System.ComponentModel.CancelEventHandler(chbSyncContacts_Validating);

        }

        /// <summary>
        /// Blocks leaving the contact-sync checkbox while it is checked with no favorite list
        /// selected. The checkbox is unchecked as well, so the next attempt to leave it passes.
        /// </summary>
        private void chbSyncContacts_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (chbSyncContacts.Checked && cbSyncFavoriteList.SelectedItem == null)
            {
                MessageBox.Show(UtilitiesResString.ResString("FAVORITE_LIST_REQUIRED"), UtilitiesResString.ResString("VALRARIA_CRM"));
                chbSyncContacts.Checked = false;
                // Setting Cancel keeps focus on the control. The Cancel button has
                // CausesValidation off, so this never stops the wizard from being cancelled.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Refuses to let focus leave a category box that is empty or only whitespace. LoadSyncData
        /// fills a default category, so this normally triggers only after the user clears the box.
        /// </summary>
        private void tbSyncCategory_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (tbSyncCategory.Text.Trim() == "")
            {
                MessageBox.Show(UtilitiesResString.ResString("OUTLOOK_CATEGORY_REQUIRED"), UtilitiesResString.ResString("VALRARIA_CRM"));
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Setup wizard based on values in option dialog
        /// </summary>
        public void SetupControls()
        {
            // When the stored URL is the empty string, the box starts with just the scheme prefix.
            // A null URL does not match this test and reaches the text box unchanged.
            if ( m_sBaseURL == "" )
            {
                m_sBaseURL = "http://";
            }
            textBoxWebAccessURL.Text = m_sBaseURL;

            checkBoxIncludeAttachment.Checked = m_bIncludeAttachment;
            checkBoxConfirmSavingEmail.Checked = m_bConfirmEmail;
            checkBoxConfirmCreatingContact.Checked = m_bConfirmContact;
            checkBoxConfirmSending.Checked = m_bConfirmSending;
            checkBoxShowThisWizard.Checked = m_bShowOnStartup;
            checkBoxConfirmDefaultCreds.Checked = m_bConfirmDefaultCreds;

            // The three contact-type entries are appended on every call, so calling SetupControls
            // twice would list each type twice. The order matters: index 1 is the plain contact
            // type, which comboBoxDefaultContactType_SelectedIndexChanged tests for.
            comboBoxDefaultContactType.Items.Add(new ComboItem(UtilitiesResString.ResString("Option_CompCont"),
                Options.ContactType2Int( Options.TContactType.CompanyContact ) ) );
            comboBoxDefaultContactType.Items.Add( new ComboItem( UtilitiesResString.ResString( "Option_Contact" ),
                Options.ContactType2Int( Options.TContactType.Contact ) ) );
            comboBoxDefaultContactType.Items.Add( new ComboItem( UtilitiesResString.ResString( "Option_Individual" ),
                Options.ContactType2Int( Options.TContactType.Individual ) ) );

            // Selects the entry whose integer value equals m_nDefaultContactType. If no entry
            // matches, nothing is selected; changing the selection also fires the handler that may
            // lock the confirm-contact checkbox.
            for ( int i = 0; i < comboBoxDefaultContactType.Items.Count; i++ )
            {
                ComboItem itm = ( ComboItem )comboBoxDefaultContactType.Items[ i ];
                if ( itm.intValue == m_nDefaultContactType)
                {
                    comboBoxDefaultContactType.SelectedIndex = i;
                    break;
                }
            }

        }

        /// <summary>
        /// Each case sets that page's title and info text and sets its controls' visibility to
        /// `entering`. Calling it with false on the page being left and true on the page being
        /// entered is what swaps pages, so both calls are needed. Unknown page numbers do nothing.
        /// </summary>
        private void ShowWizardPage(int pageNumber, bool entering)
        {
            switch (pageNumber)
            {
                case 1:
                    labelInfoText.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_TEXT1");
                    this.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_TITLE1");
                    // The show-at-startup checkbox appears only on page 1, although its value is
                    // read on every Next click.
                    checkBoxShowThisWizard.Visible = entering;
                    // Back is disabled only while on page 1, and is re-enabled when page 1 is
                    // left.
                    buttonBack.Enabled = !entering;
                    if (entering)
                    {
                        buttonNext.Focus();
                    }
                    break;
                case 2:
                    // The credential-mode checkbox lives on page 2 because buttonNext_Click reads
                    // it there to decide between OAuth and the address-book login on page 3.
                    checkBoxConfirmDefaultCreds.Visible = entering;
                    labelInfoText.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_TEXT2");
                    this.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_TITLE2");
                    labelWebAccessURL.Visible = entering;
                    textBoxWebAccessURL.Visible = entering;
                    if (entering)
                    {
                        textBoxWebAccessURL.Focus();
                    }
                    break;
                case 3:
                    labelInfoText.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_TEXT3");
                    this.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_TITLE3");
                    labelAddressBook.Visible = entering;
                    comboBoxAddressBook.Visible = entering;
                    if (entering)
                    {
                        comboBoxAddressBook.Focus();
                    }
                    // Restores Next as the Enter-key button. Page 9 switches Enter to Finish.
                    this.AcceptButton = this.buttonNext;
                    break;
                case 4:
                    labelInfoText.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_TEXT4");
                    this.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_TITLE4");
                    checkBoxIncludeAttachment.Visible = entering;
                    checkBoxConfirmSavingEmail.Visible = entering;
                    checkBoxConfirmCreatingContact.Visible = entering;
                    checkBoxConfirmSending.Visible = entering;
                    labelDefaultContactType.Visible = entering;
                    comboBoxDefaultContactType.Visible = entering;
                    if (entering)
                    {
                        buttonNext.Focus();
                    }
                    break;
                case 5:
                    panelSyncFrequency.Visible = entering;
                    labelInfoText.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_TEXT5");
                    this.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_TITLE5");
                    if (entering)
                    {
                        buttonNext.Focus();
                    }
                    break;
                case 6:
                    panelSyncOptionsApp.Visible = entering;
                    labelInfoText.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_TEXT6");
                    this.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_TITLE6");
                    if (entering)
                    {
                        buttonNext.Focus();
                    }
                    break;
                case 7:
                    panelSyncOptionsTask.Visible = entering;
                    labelInfoText.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_TEXT7");
                    this.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_TITLE7");
                    if (entering)
                    {
                        buttonNext.Focus();
                    }
                    break;
                case 8:
                    panelSyncOptionsAB.Visible = entering;
                    labelInfoText.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_TEXT8");
                    this.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_TITLE8");
                    if (entering)
                    {
                        buttonNext.Focus();
                    }
                    break;
                case 9:
                    labelInfoText.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_TEXT9");
                    this.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_TITLE9");
                    // On page 9, Finish takes the place of Next at the same position; leaving page
                    // 9 reverses the swap.
                    buttonNext.Visible = !entering;
                    buttonFinish.Visible = entering;
                    if (entering)
                    {
                        buttonFinish.Focus();
                        this.AcceptButton = this.buttonFinish;
                    }                       
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Nothing at present
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OptionsWizard_Load(object sender, System.EventArgs e)
        {
        }
       
        /// <summary>
        /// Decrement to previous wizard page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonBack_Click(object sender, System.EventArgs e)
        {
            //get value of address book now - it would have been incompletely
            //initialized if the user had not logged in and then hit back and
            //come to this docouble check we only do this if we are moving 
            //away from address book page - check again on Page 3
            //(sequence of check is important because when we got back to page 3 
            //below, we always want the latest value)
            if (m_wizardPage == 3)
            {
                // The address-book selection is saved before leaving page 3 backwards, so a choice
                // made there is not lost. buttonNext_Click and buttonFinish_Click read the combo
                // again anyway.
                ComboItem cbItm = (ComboItem)this.comboBoxAddressBook.SelectedItem;
                if (cbItm != null)
                {
                    this.m_sAddressBook = cbItm.Value;
                }
            }
            // Hides the current page's controls before the page number changes; afterwards the
            // number would no longer identify them.
            ShowWizardPage(m_wizardPage, false);

            // The checks run in descending order so that several skipped pages in a row are passed
            // in one click. For example, with contacts, tasks and appointments all disallowed,
            // Back from page 9 goes 8, 7, 6 and lands on 5.
            m_wizardPage--;
            // Under OAuth, page 3's address book and login come from the OAuth dialog, so Back
            // from page 4 goes straight to page 2.
            if (m_wizardPage == 3 && Options.m_bOAuth)
            {
                m_wizardPage--;
            }

            // m_MaxSync is only touched when the page is 8, 7 or 6, which can only happen after
            // page 4 has loaded it, because && stops evaluation before the null field is used on
            // lower pages.
            if (m_wizardPage == 8 && !m_MaxSync.ContSyncAllowed)
                m_wizardPage--;

            if (m_wizardPage == 7 && !m_MaxSync.TaskSyncAllowed)
                m_wizardPage--;

            if (m_wizardPage == 6 && !m_MaxSync.AppSyncAllowed)
                m_wizardPage--;

            ShowWizardPage(m_wizardPage, true);

        }
        /// <summary>
        /// As we progress through the wizard verify each page with the
        /// server before proceeding
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonNext_Click(object sender, System.EventArgs e)
        {
            // Captured on every Next click, whichever page is current, so the value survives even
            // though the checkbox is only visible on page 1.
            m_bShowOnStartup = checkBoxShowThisWizard.Checked;

            if (m_wizardPage == 2)
            {
                //need to validate this - ping the server to check the site -
                //if OK grab the list of address books otherwise prompt the 
                //user to check what they entered
                string sWebAccessURL = textBoxWebAccessURL.Text; 
                // ValidateBaseURL may rewrite the URL through its ref parameter. The rewritten
                // form is put back in the text box and in the static Options.m_sBaseURL, which
                // later server calls and the service URL below are built from.
                TalkToServer maxCom = new TalkToServer();
                if (maxCom.ValidateBaseURL(ref sWebAccessURL))
                {
                    //update the form text box with the verified url
                    this.textBoxWebAccessURL.Text = sWebAccessURL;
                    Options.m_sBaseURL = sWebAccessURL;
                }
                else
                {
                    string sMsg = string.Format(UtilitiesResString.ResString("URL_CONNECTIVITY_PROBLEM"), sWebAccessURL);
                    MessageBox.Show( sMsg, UtilitiesResString.ResString("VALRARIA"));
                    // Returning before the page advances keeps the user on page 2 to correct the
                    // URL.
                    return;
                }

                // With the credentials checkbox unchecked, OAuth is used and page 3 will be
                // skipped. With it checked, the address-book list is fetched and page 3 asks for a
                // username and password.
                Options.m_bOAuth = !checkBoxConfirmDefaultCreds.Checked;
                if ( Options.m_bOAuth )
                {
                    OAuthWrapper dlg = new OAuthWrapper(Options.m_sOAuthClientID );
                    DialogResult oauthResult =
                    dlg.ShowDialog();   
                    // OK continues to token verification; Cancel keeps the user on page 2; Retry
                    // reports an invalid client ID and also stays. Any other result matches no
                    // case, and the wizard advances.
                    switch (oauthResult)
                    {
                        case DialogResult.OK:
                            // The address book and user ID come from the OAuth dialog. The user ID
                            // may be replaced below by the one the session lookup returns.
                            m_sAddressBook = dlg.m_sAddressBook;
                            m_sUserID = dlg.m_sUID;
                            int nError = 0;
                            // Exchanges the dialog's authorization code and verifier for access
                            // and refresh tokens, which are written into the fields by reference.
                            // On failure, nError selects the message: 0 connectivity, 1 bad
                            // request, 2 unauthorized, 3 login disabled, and anything else a
                            // generic text.
                            if(!maxCom.VerifyOAuthToken( Options.m_sOAuthClientID, dlg.m_sOAuthCode, dlg.m_sCodeVerifier,
                                ref nError, ref m_sOAuthAccessToken, ref m_sOAuthRefreshToken ))
                            {
                                //The message is different according to which value the server returned to us
                                string sMsg;
                                switch(nError)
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
                                // Stays on page 2 so the user can try signing in again.
                                return;
                            }
                            //Retrieve the user ID
                            //Create a webservice proxy
                            Data dataService = new Data();
                            //Find the site name by taking out the virtual directory 
                            //as we can only get the user ID through the JSON, which is not available in the .NET proxy 
                            //http://stackoverflow.com/questions/835990/how-to-use-httpwebrequest-httpwebresponse-to-get-to-requestuser-to-call-webserv
                            Uri site = new Uri(Options.m_sBaseURL);
                            // Only the scheme, host and port of the base URL are kept, so any path
                            // in the base URL is dropped before the service path is appended. A
                            // URL with host H, port 8443 and path /app thus becomes the service at
                            // H:8443 under QuaneTec/Data.svc.
                            UriBuilder uriBuilder = new UriBuilder();
                            uriBuilder.Host = site.Host;
                            uriBuilder.Port = site.Port;
                            uriBuilder.Scheme = site.Scheme;
                            // The proxy's URL is replaced so the call goes to the derived service
                            // address rather than the proxy's built-in one.
                            dataService.Url  = new Uri(uriBuilder.Uri, "QuaneTec/Data.svc").ToString();
                            //Try to get the user logged in
                            JObject jsonData = new JObject(
                                    new JProperty("Token", m_sOAuthAccessToken),
                                    new JProperty("User",
                                        new JObject(
                                            new JProperty("Key",
                                                new JObject(new JProperty("UID", 1)
                                                ))))
                                    );

                            // The JSON request, with the access token and a nested User.Key.UID of
                            // 1, is sent as UTF-8 bytes, and the UTF-8 reply is parsed into a
                            // dynamic object. Its members are resolved at run time, so a reply
                            // without Code or Data.User.Key.UID fails only when they are read.
                            dynamic result = JObject.Parse(System.Text.Encoding.UTF8.GetString(dataService.GetSessionInfo(System.Text.Encoding.UTF8.GetBytes(jsonData.ToString()))));
                            // Only a reply code of "0" replaces the user ID; any other code keeps
                            // the ID the OAuth dialog supplied.
                            if (result.Code == "0")
                            {                                
                                this.m_sUserID = result.Data.User.Key.UID;
                            }
                            break;
                        case DialogResult.Cancel: //web services disabled
                            return;
                        case DialogResult.Retry: //invalid client id
                            {
                                string sMsg = UtilitiesResString.ResString("MSG_OAUTH_INVALID_CLIENTID");
                                MessageBox.Show(sMsg, UtilitiesResString.ResString("VALRARIA"));
                                return;
                            }
                    }                    
                }
                else
                {
                    //now grab the list of address books which are available
                    ArrayList arrAddressBookIds = new ArrayList();
                    ArrayList arrAddressBookNames = new ArrayList();
                    // The ID and name lists are filled in parallel by index. Both a successful
                    // call and at least one address book are needed, otherwise the error message
                    // below is shown and the page does not change.
                    if ( maxCom.GetAddressBookList(ref arrAddressBookIds, ref arrAddressBookNames)
                        && arrAddressBookIds.Count > 0)
                    {
                        // Clearing first keeps a second visit to page 2 from duplicating the list.
                        comboBoxAddressBook.Items.Clear();
                        for (int i = 0; i < arrAddressBookIds.Count; i++)
                        {
                            comboBoxAddressBook.Items.Add(new ComboItem(
                                arrAddressBookNames[i] as string,
                                arrAddressBookIds[i] as string));
                        }
                        // The combo is sorted, so its order differs from the server's lists. The
                        // previous address book is therefore found by comparing values without
                        // regard to case, not by reusing the loop index.
                        for (int i = 0; i < comboBoxAddressBook.Items.Count; i++)
                        {
                            if (((ComboItem)comboBoxAddressBook.Items[i]).Value.ToUpper().Equals( m_sAddressBook.ToUpper() ))
                            {
                                comboBoxAddressBook.SelectedIndex = i;
                                break;
                            }
                        }
                        // Falls back to the first sorted entry when the previous address book is
                        // not in the new list.
                        if ( comboBoxAddressBook.SelectedItem == null && comboBoxAddressBook.Items.Count > 0)
                        {
                            comboBoxAddressBook.SelectedIndex = 0;
                        }
                        arrAddressBookIds.Clear();
                        arrAddressBookNames.Clear();
                    }
                    else
                    {
                        string sMsg = string.Format(UtilitiesResString.ResString("PROBLEM_READING_ADDRESS_BOOKS"), sWebAccessURL);
                        MessageBox.Show(sMsg, UtilitiesResString.ResString("VALRARIA"));
                        return;
                    }
                }
            }

            // m_sAddressBook is cleared and then re-read from the combo, so a stale value from an
            // earlier visit cannot be verified by mistake. With no selection, verification is
            // skipped and the wizard advances.
            if (m_wizardPage == 3)
            {
                m_sAddressBook = null;
                TalkToServer maxCom = new TalkToServer();

                ComboItem cbItm = (ComboItem)this.comboBoxAddressBook.SelectedItem;
                if (cbItm != null ) 
                {
                    this.m_sAddressBook = cbItm.Value; 
                }

                if ( m_sAddressBook != null )
                {
                    string sUsername = textBoxUsername.Text;
                    string sPassword = textBoxPassword.Text;

                    int nError = 0;
                    // Checks the username and password against the chosen address book. nError
                    // selects the message: 0 connectivity, 1 address-book name, 2 invalid
                    // credentials, 3 login disabled, and anything else a generic text.
                    if ( !maxCom.VerifyUser(
                        m_sAddressBook,
                        sUsername, 
                        sPassword, 
                        ref nError) )
                    {
                        string sMsg = "";
                        switch ( nError )
                        {
                            case 0:
                                sMsg = string.Format(UtilitiesResString.ResString("CONNECTIVITY_PROBLEM"),  Options.m_sBaseURL);
                                break;
                            case 1:
                                sMsg = string.Format(UtilitiesResString.ResString("AB_NAME_PROBLEM"),  m_sAddressBook);
                                break;
                            case 2:
                                sMsg = UtilitiesResString.ResString( "MSG_INVALID_USER_PW" );
                                break;
                            case 3:
                                sMsg = UtilitiesResString.ResString("USER_LOGIN_DISABLED");
                                break;
                            default:
                                sMsg = "Unknown error";
                                break;
                        }
                        MessageBox.Show( sMsg, UtilitiesResString.ResString("VALRARIA"));
                        return;
                    }
                }
            }

            if ( m_wizardPage == 4)
            {
                // LoadSyncData creates m_MaxSync and fills pages 5 to 8. It returns false on an
                // exception or when the user declines a profile warning, and the return keeps the
                // user on page 4. Under OAuth, the username and password passed here are not used.
                if ( !LoadSyncData(
                        textBoxWebAccessURL.Text,
                        m_sAddressBook,
                        textBoxUsername.Text,
                        textBoxPassword.Text,
                        m_application) )
                {
                    return;
                }
            }
            
            //
            // Sanity check - recompute sync API service duplicate setting details
            // when the user navigates away from default max dates - the reason for
            // doing this here is that at this stage the user has finished making
            // sensible choices about max dates - this is by far the best time to
            // warn them that they should think about the side effects of changing
            // the duplicate setting - we have seen if we do this check earlier in
            // the flow we spam the server with constant "SyncAPI_DuplicateSettings"
            // calls... (bad)
            //
            if ( m_wizardPage == 6 || m_wizardPage == 7 || m_wizardPage == 8)
            {                
                // The duplicate-setting check runs only when leaving a page whose sync type is
                // switched on. If it returns false, the user stays on the page; if it throws, the
                // message is shown and the wizard still advances. The finally block restores the
                // cursor even after the early return.
                try
                {
                    bool canSynchronizeThisType = false;
                    if ( m_wizardPage == 6 )
                    {
                        canSynchronizeThisType = chbSyncAppointments.Checked;
                    }
                    else if ( m_wizardPage == 7 )
                    {
                        canSynchronizeThisType = chbSyncTasks.Checked;
                    }
                    else if ( m_wizardPage == 8 && m_MaxSync.ContSyncAllowed)
                    {
                        canSynchronizeThisType = chbSyncContacts.Checked;
                    }

                    if(canSynchronizeThisType)
                    {
                        //
                        // only bother with this workload if we are actually
                        // trying to use sync api
                        //
                        TalkToServer sendToServer = new TalkToServer();
                        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                        if(!m_MaxSync.checkSyncDuplicateSetting(sendToServer))
                        {
                            //this is super rare, but if we get this situation, we need to stay on this dialog and go no further
                            return;
                        }           
                    }
                }
                catch ( System.Exception exc )
                {
                    MessageBox.Show(exc.Message, UtilitiesResString.ResString("VALRARIA"));
                }
                finally
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                }        
            }

            // Hides the old page before moving on; the forward checks then skip pages in ascending
            // order.
            ShowWizardPage(m_wizardPage, false);

            m_wizardPage++;
            // For example, with OAuth on and appointments disallowed, Next from page 2 goes to 4,
            // and Next from page 5 goes straight to 7.
            if (m_wizardPage == 3 && Options.m_bOAuth)
            {
                m_wizardPage++;
            }

            // m_MaxSync is read only once the page number has reached 6 or more, which requires
            // having passed page 4 where it was created.
            if (m_wizardPage == 6 && !m_MaxSync.AppSyncAllowed)
                m_wizardPage++;

            if (m_wizardPage == 7 && !m_MaxSync.TaskSyncAllowed)
                m_wizardPage++;

            if (m_wizardPage == 8 && !m_MaxSync.ContSyncAllowed)
                m_wizardPage++;

            ShowWizardPage(m_wizardPage, true);
        }
        /// <summary>
        /// Save the login information entered in the options wizard
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonFinish_Click(object sender, System.EventArgs e)
        {
            // The URL is taken from the text box, which page 2 has already replaced with the
            // validated form.
            m_sBaseURL = textBoxWebAccessURL.Text;
            ComboItem cbItm = (ComboItem)this.comboBoxAddressBook.SelectedItem;
            if (cbItm != null)
            {
                this.m_sAddressBook = cbItm.Value;
            }
            // Under OAuth, no password is kept and the user ID stays as the OAuth path set it.
            // Otherwise both come from the page-3 text boxes, and the username is upper case
            // because of the box's casing setting.
            if ( Options.m_bOAuth )
            {
                this.m_sPassword = "";
            }
            else
            {
                this.m_sUserID = textBoxUsername.Text;
                this.m_sPassword = textBoxPassword.Text;
            }
            //Update when the wizard is actually closed at the end 
            m_bIncludeAttachment = checkBoxIncludeAttachment.Checked;
            m_bConfirmEmail = checkBoxConfirmSavingEmail.Checked;
            m_bConfirmContact = checkBoxConfirmCreatingContact.Checked;
            m_bConfirmSending = checkBoxConfirmSending.Checked;
            m_bConfirmDefaultCreds = checkBoxConfirmDefaultCreds.Checked;
            // The cast assumes SetupControls selected an entry; with no selection, SelectedItem is
            // null and reading intValue throws.
            m_nDefaultContactType = ((ComboItem)comboBoxDefaultContactType.SelectedItem).intValue;

            // Rights are reset before the new options are saved. SaveSyncData catches and reports
            // its own errors, so Close always follows, and the Finish button's designer
            // DialogResult of OK is what the dialog returns.
            ValrariaRights.ResetRights();
            SaveSyncData();
            Close();
        }
        /// <summary>
        /// Std cancel options
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            // Cancel closes only after the user confirms with Yes, and it still records the
            // show-at-startup choice so that it persists even when setup is abandoned.
            if (DialogResult.Yes == MessageBox.Show(UtilitiesResString.ResString("CONFIRM_CANCEL_SETUP"),
                UtilitiesResString.ResString("CANCEL_SETUP_HEADING"), MessageBoxButtons.YesNo))
            {
                m_bShowOnStartup = checkBoxShowThisWizard.Checked;
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }


        private void comboBoxDefaultContactType_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Index 1 is the plain contact type added second in SetupControls. For it,
            // confirmation is forced on and locked, but the user's own choice is saved first and
            // put back afterwards. Setting Checked fires
            // checkBoxConfirmCreatingContact_CheckedChanged, which would otherwise overwrite
            // m_bConfirmContact with true. For example, if it was false, bCurr holds false, the
            // handler sets true, and the last line restores false.
            if ( 1 == comboBoxDefaultContactType.SelectedIndex )
            {
                bool bCurr = this.checkBoxConfirmCreatingContact.Checked;
                this.checkBoxConfirmCreatingContact.Checked = true;
                this.checkBoxConfirmCreatingContact.Enabled = false;
                this.m_bConfirmContact = bCurr;
            }
            else
            {
                // Leaving the plain contact type restores the remembered choice and unlocks the
                // checkbox.
                this.checkBoxConfirmCreatingContact.Checked = this.m_bConfirmContact;
                this.checkBoxConfirmCreatingContact.Enabled = true;            
            }
        }

        private void checkBoxConfirmCreatingContact_CheckedChanged(object sender, System.EventArgs e)
        {
            // Keeps the field in step with the checkbox, so
            // comboBoxDefaultContactType_SelectedIndexChanged can restore the user's last manual
            // choice.
            m_bConfirmContact = checkBoxConfirmCreatingContact.Checked;
        }

        private void checkBoxIncludeAttachment_CheckedChanged(object sender, System.EventArgs e)
        {

        }

     

        /// <summary>
        /// The appointment range, units and private-items controls are usable only while
        /// appointment sync is checked; LoadSyncData's assignment to the checkbox runs this too.
        /// </summary>
        private void chbSyncAppointments_CheckedChanged(object sender, System.EventArgs e)
        {
            SyncAppointmentsFrom.Enabled = chbSyncAppointments.Checked;
            SyncAppointmentsTo.Enabled = chbSyncAppointments.Checked;
            cbSyncAppFromUnits.Enabled = chbSyncAppointments.Checked;
            cbSyncAppToUnits.Enabled = chbSyncAppointments.Checked;
            chbIncludePrivate.Enabled = chbSyncAppointments.Checked;
        }

        /// <summary>
        /// Same rule for tasks, with carry-forward included among the dependent controls.
        /// </summary>
        private void chbSyncTasks_CheckedChanged(object sender, System.EventArgs e)
        {
            SyncTasksFrom.Enabled = chbSyncTasks.Checked;
            SyncTasksTo.Enabled = chbSyncTasks.Checked;
            cbSyncTasksFromUnits.Enabled = chbSyncTasks.Checked;
            cbSyncTasksToUnits.Enabled = chbSyncTasks.Checked;
            chbIncludePrivateTasks.Enabled = chbSyncTasks.Checked;
            chbCarryForward.Enabled = chbSyncTasks.Checked;
        }

        /// <summary>
        /// Choosing manual sync unchecks both other radio buttons, which fires these two handlers
        /// and disables the interval and time inputs; the manual button needs no handler of its
        /// own.
        /// </summary>
        private void rbHourlySync_CheckedChanged(object sender, System.EventArgs e)
        {
            tbSyncInterval.Enabled = rbHourlySync.Checked;
            cbSyncIntervalUnits.Enabled = rbHourlySync.Checked;
        }

        private void rbDailySync_CheckedChanged(object sender, System.EventArgs e)
        {
            dtSyncTime.Enabled = rbDailySync.Checked;
        }

        /// <summary>
        /// Also controls the delete-contact option, so every contact setting is greyed out while
        /// contact sync is off.
        /// </summary>
        private void chbSyncContacts_CheckedChanged(object sender, System.EventArgs e)
        {
            cbSyncFavoriteList.Enabled = chbSyncContacts.Checked;
            tbSyncCategory.Enabled = chbSyncContacts.Checked;
            btnPhoneMapping.Enabled = chbSyncContacts.Checked;
            chbDeleteOutlookContact.Enabled = chbSyncContacts.Checked;
        }

        private void btnPhoneMapping_Click(object sender, System.EventArgs e)
        {
            // The dialog edits the contact criteria of the loaded m_MaxSync, and the mapping is
            // stored only when the user confirms with OK. This button sits on page 8, which is
            // reachable only after LoadSyncData.
            MaxSyncPhoneMapDlg dlg = new MaxSyncPhoneMapDlg(m_MaxSync.SyncCriteria.ContactCriteria);
            DialogResult result = dlg.ShowDialog();
            if (result == DialogResult.OK)
            {
                dlg.SavePhoneMap();
            }
        }

        /// <summary>
        /// Stores the OAuth code, verifier, address book and user ID from the dialog without
        /// verifying them. A Retry result reports an invalid client ID, and any other result
        /// changes nothing.
        /// </summary>
        private void btnOpenOAuthDlg_Click(object sender, EventArgs e)
        {
            TalkToServer maxCom = new TalkToServer();
            OAuthWrapper dlg = new OAuthWrapper( Options.m_sOAuthClientID );
            DialogResult result =
                dlg.ShowDialog();        

            switch (result)
            {
                case DialogResult.OK:
                    m_sOAuthCode = dlg.m_sOAuthCode;
                    m_sCodeVerifier = dlg.m_sCodeVerifier;
                    m_sAddressBook = dlg.m_sAddressBook;
                    m_sUserID = dlg.m_sUID;
                    return;
                case DialogResult.Retry:
                    string sMsg = UtilitiesResString.ResString("MSG_OAUTH_INVALID_CLIENTID");
                    MessageBox.Show(sMsg, UtilitiesResString.ResString("VALRARIA"));
                    return;
            }
        }

        /// <summary>
        /// Load sync data from registry and sync server
        /// this is called from ThisAddin.cs - do not move it 
        /// </summary>
        ///<returns>
        /// true if data loaded OK, false otherwise
        ///</returns>
        public bool LoadSyncData(string sBaseURL, string sAddressBook, string sUserId, string sPassword, _Application Application)
        {
            // A new MaxSync replaces any earlier one on each call, so going back past page 4 and
            // forward again reloads the settings from scratch.
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                m_MaxSync = new MaxSync(sBaseURL, sAddressBook, Application);
                // The authentication mode follows the static OAuth flag set on page 2; under
                // OAuth, the token fields are passed by reference and may be refreshed.
                if(Options.m_bOAuth)
                {
                    m_MaxSync.AuthenticateOAuth( Options.m_sOAuthClientID, ref m_sOAuthAccessToken, ref m_sOAuthRefreshToken );
                }
                else
                { 
                    m_MaxSync.Authenticate(sUserId, sPassword);
                }

                // The options must be loaded before the reads below, which copy the loaded values
                // into the controls for pages 5 to 8.
                m_MaxSync.LoadOptions();

                // update UI for sync settings
                rbHourlySync.Checked = (m_MaxSync.SyncFrequency == MaxSync.AutoSyncFrecuency.Regular);
                rbDailySync.Checked = (m_MaxSync.SyncFrequency == MaxSync.AutoSyncFrecuency.Daily);
                rbManualSync.Checked = (m_MaxSync.SyncFrequency == MaxSync.AutoSyncFrecuency.Never);
                tbSyncInterval.Text = m_MaxSync.SyncInterval.ToString();
                // The interval-units enum is cast to a combo index, so its order must match the
                // designer list of minutes, then hours.
                cbSyncIntervalUnits.SelectedIndex = (int)m_MaxSync.SyncIntervalUnits;
                dtSyncTime.Value = m_MaxSync.SyncTime;

                // appointments
                chbSyncAppointments.Checked = m_MaxSync.SyncCriteria.AppointmentCriteria.Enabled;
                // A stored offset outside the 1 to 99 range of the up-down control makes this
                // assignment throw. The catch below reports it and returns false, which keeps the
                // wizard on page 4.
                SyncAppointmentsFrom.Value = m_MaxSync.SyncCriteria.AppointmentCriteria.StartOffset.Value;
                // The unit enum is cast straight to an index into the days, weeks, months list, so
                // the enum order and the InitDropDownDateUnits order must agree.
                cbSyncAppFromUnits.SelectedIndex = (int)m_MaxSync.SyncCriteria.AppointmentCriteria.StartOffset.Interval;
                SyncAppointmentsTo.Value = m_MaxSync.SyncCriteria.AppointmentCriteria.EndOffset.Value;
                cbSyncAppToUnits.SelectedIndex = (int)m_MaxSync.SyncCriteria.AppointmentCriteria.EndOffset.Interval;
                chbIncludePrivate.Checked = m_MaxSync.SyncCriteria.AppointmentCriteria.IncludePrivate;
                // The conflict-resolution choice is read from the appointment criteria only, but
                // SaveSyncData writes the single radio value back to all three types.
                rbMaxWins.Checked = m_MaxSync.SyncCriteria.AppointmentCriteria.MaxWins;
                rbOutlookWins.Checked = !m_MaxSync.SyncCriteria.AppointmentCriteria.MaxWins;
                
                //tasks
                chbSyncTasks.Checked = m_MaxSync.SyncCriteria.TaskCriteria.Enabled;
                SyncTasksFrom.Value = m_MaxSync.SyncCriteria.TaskCriteria.StartOffset.Value;
                cbSyncTasksFromUnits.SelectedIndex = (int)m_MaxSync.SyncCriteria.TaskCriteria.StartOffset.Interval;
                SyncTasksTo.Value = m_MaxSync.SyncCriteria.TaskCriteria.EndOffset.Value;
                cbSyncTasksToUnits.SelectedIndex = (int)m_MaxSync.SyncCriteria.TaskCriteria.EndOffset.Interval;
                chbIncludePrivateTasks.Checked = m_MaxSync.SyncCriteria.TaskCriteria.IncludePrivate;
                chbCarryForward.Checked = m_MaxSync.SyncCriteria.TaskCriteria.CarryForward;
                
                //contacts
                chbSyncContacts.Checked = 
                    m_MaxSync.SyncCriteria.ContactCriteria.Enabled &&
                    m_MaxSync.SyncCriteria.ContactCriteria.SelectedFavoriteList != null;
                // A sorted ComboBox does not accept a DataSource, so sorting is turned off before
                // the list is bound and the server's order is kept.
                cbSyncFavoriteList.Sorted = false;
                cbSyncFavoriteList.DataSource = m_MaxSync.SyncCriteria.ContactCriteria.FavoriteLists;
                cbSyncFavoriteList.SelectedItem = m_MaxSync.SyncCriteria.ContactCriteria.SelectedFavoriteList;
                chbDeleteOutlookContact.Checked = m_MaxSync.SyncCriteria.ContactCriteria.DeleteOutlookContact;
                tbSyncCategory.Text = m_MaxSync.SyncCriteria.ContactCriteria.Category;
                // A blank stored category is replaced with the default text so the category's
                // Validating check does not block the user.
                if (tbSyncCategory.Text.Trim() == "")
                {
                    tbSyncCategory.Text = UtilitiesResString.ResString("OUTLOOK_CATEGORY_DEFAULT");
                }


                if (m_MaxSync.SyncCriteria.SyncSettingsMessageId != null && 
                    m_MaxSync.SyncCriteria.SyncSettingsMessageId.Length > 0 )
                {
                    // The server can return one message ID. The ignore-machine case turns that
                    // setting on for all three types and only informs the user. The profile and
                    // exchange cases ask Yes or No, and a refusal returns false, which keeps the
                    // wizard on page 4. With a Yes/No box, both ways of testing the answer behave
                    // alike.
                    if ( m_MaxSync.SyncCriteria.SyncSettingsMessageId == "MSGID_TURN_ON_IGNORE_MACHINE" )
                    {
                        // tell all settings to ignore machine (workstation) names,
                        // inform user
                        m_MaxSync.SyncCriteria.AppointmentCriteria.IgnoreMachineName = true;
                        m_MaxSync.SyncCriteria.TaskCriteria.IgnoreMachineName = true;
                        m_MaxSync.SyncCriteria.ContactCriteria.IgnoreMachineName = true;
                        MessageBox.Show(
                            string.Format(UtilitiesResString.ResString("MSG_SYNC_TURN_ON_IGNORE_MACHINE"),
                            m_MaxSync.SyncCriteria.SyncSettingsMessageParam),
                            UtilitiesResString.ResString("VALRARIA_CRM") );
                    }
                    else if ( m_MaxSync.SyncCriteria.SyncSettingsMessageId == "MSGID_DIFFERENT_PROFILE" )
                    {
                        DialogResult msgId_DifferentProfileDlgResult
                            = MessageBox.Show(
                            string.Format(UtilitiesResString.ResString("MSG_SYNC_DIFFERENT_PROFILE"),
                            m_MaxSync.SyncCriteria.SyncSettingsMessageParam),
                            UtilitiesResString.ResString("VALRARIA_CRM"),
                            MessageBoxButtons.YesNo );
                        
                        if ( msgId_DifferentProfileDlgResult != DialogResult.Yes)
                        {
                            return false;
                        }
                    }
                    else if ( m_MaxSync.SyncCriteria.SyncSettingsMessageId == "MSGID_DIFFERENT_EXCHANGE_SAME_MACHINE" )
                    {
                        DialogResult msgId_differentExchangeSameMachineResult
                            = MessageBox.Show(
                            string.Format(UtilitiesResString.ResString("MSG_SYNC_DIFFERENT_EXCHANGE_SAME_MACHINE"),
                            m_MaxSync.SyncCriteria.SyncSettingsMessageParam),
                            UtilitiesResString.ResString("VALRARIA_CRM"),
                            MessageBoxButtons.YesNo );
                        
                        if ( msgId_differentExchangeSameMachineResult != DialogResult.Yes)
                        {
                            return false;
                        }   
                    }
                    else if ( m_MaxSync.SyncCriteria.SyncSettingsMessageId == "MSGID_DIFFERENT_EXCHANGE" )
                    {
                        DialogResult msgId_differentExchangeResult
                            = MessageBox.Show(
                            string.Format(UtilitiesResString.ResString("MSG_SYNC_DIFFERENT_EXCHANGE"),
                            m_MaxSync.SyncCriteria.SyncSettingsMessageParam),
                            UtilitiesResString.ResString("VALRARIA_CRM"),
                            MessageBoxButtons.YesNo );
                        
                        if ( msgId_differentExchangeResult == DialogResult.No)
                        {
                            return false;
                        }
                    }            
                }
                
            }
            catch (System.Exception exc)
            {
                // Any failure in creating, authenticating or loading is shown as its message and
                // reported as false; the finally block restores the cursor on every path.
                MessageBox.Show(exc.Message, UtilitiesResString.ResString("VALRARIA"));
                return false;                                  
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }

            return true;
        } //LoadSyncData

        /// <summary>
        /// Save sync and login details to clients repository(registry)
        /// </summary>
        public void SaveSyncData()
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

                // Nested conditional: hourly gives Regular, daily gives Daily, and otherwise
                // Never, so manual sync needs no test of its own.
                m_MaxSync.SyncFrequency = (rbHourlySync.Checked) ? MaxSync.AutoSyncFrecuency.Regular :
                    (rbDailySync.Checked) ? MaxSync.AutoSyncFrecuency.Daily : MaxSync.AutoSyncFrecuency.Never;
                // Parse throws on text that is not a number; the catch below reports it, and
                // nothing is sent to the server.
                m_MaxSync.SyncInterval = Int32.Parse(tbSyncInterval.Text);
                // The combo index is cast back to the units enum, mirroring the cast in
                // LoadSyncData.
                m_MaxSync.SyncIntervalUnits = (MaxSync.AutoSyncIntervalUnits)cbSyncIntervalUnits.SelectedIndex;
                m_MaxSync.SyncTime = dtSyncTime.Value;

                // appointments
                // May be locked - if so fix at default
                if (!m_MaxSync.AppSyncAllowed)
                    m_MaxSync.SyncCriteria.AppointmentCriteria.Enabled = false;
                else
                {
                    m_MaxSync.SyncCriteria.AppointmentCriteria.Enabled = chbSyncAppointments.Checked;
                    m_MaxSync.SyncCriteria.AppointmentCriteria.StartOffset.Value = (int)SyncAppointmentsFrom.Value;
                    m_MaxSync.SyncCriteria.AppointmentCriteria.StartOffset.Interval =
                        (MaxSyncTimeSpan.MaxSyncTimeSpanInterval)cbSyncAppFromUnits.SelectedIndex;
                    m_MaxSync.SyncCriteria.AppointmentCriteria.EndOffset.Value = (int)SyncAppointmentsTo.Value;
                    m_MaxSync.SyncCriteria.AppointmentCriteria.EndOffset.Interval =
                        (MaxSyncTimeSpan.MaxSyncTimeSpanInterval)cbSyncAppToUnits.SelectedIndex;
                    m_MaxSync.SyncCriteria.AppointmentCriteria.IncludePrivate = chbIncludePrivate.Checked;
                    // The single conflict radio is applied to appointments, tasks and contacts
                    // alike.
                    m_MaxSync.SyncCriteria.AppointmentCriteria.MaxWins = rbMaxWins.Checked;
                }

                // tasks
                // May be locked - if so fix at default
                if (!m_MaxSync.TaskSyncAllowed)
                    m_MaxSync.SyncCriteria.TaskCriteria.Enabled = false;
                else
                {
                    m_MaxSync.SyncCriteria.TaskCriteria.Enabled = chbSyncTasks.Checked;
                    m_MaxSync.SyncCriteria.TaskCriteria.StartOffset.Value = (int)SyncTasksFrom.Value;
                    m_MaxSync.SyncCriteria.TaskCriteria.StartOffset.Interval =
                        (MaxSyncTimeSpan.MaxSyncTimeSpanInterval)cbSyncTasksFromUnits.SelectedIndex;
                    m_MaxSync.SyncCriteria.TaskCriteria.EndOffset.Value = (int)SyncTasksTo.Value;
                    m_MaxSync.SyncCriteria.TaskCriteria.EndOffset.Interval =
                        (MaxSyncTimeSpan.MaxSyncTimeSpanInterval)cbSyncTasksToUnits.SelectedIndex;
                    m_MaxSync.SyncCriteria.TaskCriteria.IncludePrivate = chbIncludePrivateTasks.Checked;
                    m_MaxSync.SyncCriteria.TaskCriteria.CarryForward = chbCarryForward.Checked;
                    m_MaxSync.SyncCriteria.TaskCriteria.MaxWins = rbMaxWins.Checked;
                }

                //contacts
                // May be locked - if so fix at default
                if (!m_MaxSync.ContSyncAllowed)
                    m_MaxSync.SyncCriteria.ContactCriteria.Enabled = false;
                else
                {
                    m_MaxSync.SyncCriteria.ContactCriteria.Enabled = chbSyncContacts.Checked;
                    // The favorite list, category and delete option are written only while contact
                    // sync is on; turning it off keeps the previous values.
                    if (m_MaxSync.SyncCriteria.ContactCriteria.Enabled)
                    {
                        // A selected item that is not a MaxFavoriteList becomes null.
                        m_MaxSync.SyncCriteria.ContactCriteria.SelectedFavoriteList = cbSyncFavoriteList.SelectedItem as MaxFavoriteList;
                        m_MaxSync.SyncCriteria.ContactCriteria.Category = tbSyncCategory.Text.Trim();
                        m_MaxSync.SyncCriteria.ContactCriteria.DeleteOutlookContact = chbDeleteOutlookContact.Checked;
                    }
                    m_MaxSync.SyncCriteria.ContactCriteria.MaxWins = rbMaxWins.Checked;
                }

                TalkToServer sendToServer = new TalkToServer();
                // All the collected settings are sent to the server in one call, through a new
                // connection object.
                m_MaxSync.SaveOptions(sendToServer);
                
            }
            catch (System.Exception exc)
            {
                // Errors show both the message and the stack trace and are not rethrown, so
                // buttonFinish_Click still closes the form.
                MessageBox.Show(exc.Message + '\n' + exc.StackTrace, UtilitiesResString.ResString("VALRARIA"));
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Initialize and add DateUnits to drop down lists on the 
        /// synchronization pages. 
        /// </summary>
        private void InitDropDownDateUnits()
        {
            // The same three strings are added in the same order to all four unit combos, so index
            // 0, 1 and 2 mean days, weeks and months in every one of them. LoadSyncData and
            // SaveSyncData rely on that order when casting.
            string sDays = UtilitiesResString.ResString("GEN_TEXT_CAP_DAYS");
            string sWeeks = UtilitiesResString.ResString("GEN_TEXT_CAP_WEEKS");
            string sMonths = UtilitiesResString.ResString("GEN_TEXT_MONTHS");
            cbSyncTasksToUnits.Items.AddRange(new object[] { sDays, sWeeks, sMonths });
            cbSyncTasksFromUnits.Items.AddRange(new object[] { sDays, sWeeks, sMonths });
            cbSyncAppToUnits.Items.AddRange(new object[] { sDays, sWeeks, sMonths });
            cbSyncAppFromUnits.Items.AddRange(new object[] { sDays, sWeeks, sMonths });
        }

        /// <summary>
        /// Customize strings in the dialog based on the contact type
        /// </summary>
        private void custermizeStrings()
        {
            // Replaces the designer's fixed English texts with resource strings; it runs before
            // the first ShowWizardPage call, which then sets the page title and info text.
            this.labelInfoText.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_LABEL_INFO_TEXT");

            buttonBack.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_BUTTON_BACK");
            buttonNext.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_BUTTON_NEXT");
            buttonCancel.Text = UtilitiesResString.ResString("GEN_BUTTON_CANCEL");
            checkBoxIncludeAttachment.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_CHK_INCLUDE_ATTACH");
            checkBoxConfirmSavingEmail.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_CHK_CONFIRM_SAVE_EMAIL");
            checkBoxConfirmCreatingContact.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_CHK_CONFIRM_CREATE_CONTACT");            
            checkBoxConfirmSending.Text = UtilitiesResString.ResString("OPTION_DLG_CHK_CONFIRM_SENDING_EMAIL");
            checkBoxConfirmDefaultCreds.Text = UtilitiesResString.ResString("OPTION_DLG_CHK_CONFIRM_DEFAULT_CREDS");
            checkBoxShowThisWizard.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_CHK_SHOW_WIZARD_AGAIN");
            this.labelDefaultContactType.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_LABEL_DEFAULT_TYPE");
            buttonFinish.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_BUTTON_FINISH");
            this.labelWebAccessURL.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_LABEL_URL");
            labelAddressBook.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_LABEL_AB");
            labelUserName.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_LABEL_USERID");
            labelPassword.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_LABEL_PASSWORD");
            gbConflictResolution.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_CONFLICT_SOLUTION");
            rbOutlookWins.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_RB_OUTLOOK_OVERRIDE");
            rbMaxWins.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_RB_VALRARIA_OVERRIDE");
            gbSyncFrequency.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_FREQUENCY");
            rbManualSync.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_NEVER");
            rbDailySync.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_SYNC_DAILY_AT");
            rbHourlySync.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_SYNC_EVERY");
            chbIncludePrivate.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_INCLUDE_PRIVATE");
            labelSyncToSufffix.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_AFTER_TODAY");
            labelSyncToPrefix.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_TO");
            labelSyncFromSuffix.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_BEFORE_TODAY");
            labelSyncFromPrefix.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_FROM");
            chbSyncAppointments.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_SYNC_APPT");
            btnPhoneMapping.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_PHONE_MAP");
            labelSyncCategory.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_SYNC_CONTACT_FROM_OUTLOOK");
            labelSyncFavoriteList.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_SYNC_AB_FROM_FAVORITE");
            chbSyncContacts.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_SYNC_AB");
            chbDeleteOutlookContact.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_CH_DELETE_OUTLOOK_CONTACT");
            chbCarryForward.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_CARRY_FORWARD");
            chbIncludePrivateTasks.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_INCLUDE_PRIVATE");
            labelSyncTasksToSufffix.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_AFTER_TODAY");
            labelSyncTasksToPrefix.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_TO");
            labelSyncTasksFromSuffix.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_BEFORE_TODAY");
            labelSyncTasksFromPrefix.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_FROM");
            chbSyncTasks.Text = UtilitiesResString.ResString("SYNC_OPTION_DLG_SYNC_TASK");
           
            this.Text = UtilitiesResString.ResString("OPTIONS_WIZARD_TITLE");
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are released when disposing is true; the base class handles
            // the form's own controls.
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - Code autogenerated by IDE.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsWizard));
            this.panelInfoText = new System.Windows.Forms.Panel();
            this.labelInfoText = new System.Windows.Forms.Label();
            this.buttonBack = new System.Windows.Forms.Button();
            this.buttonNext = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.labelDividerLine = new System.Windows.Forms.Label();
            this.checkBoxIncludeAttachment = new System.Windows.Forms.CheckBox();
            this.checkBoxConfirmSavingEmail = new System.Windows.Forms.CheckBox();
            this.checkBoxConfirmCreatingContact = new System.Windows.Forms.CheckBox();
            this.checkBoxConfirmSending = new System.Windows.Forms.CheckBox();
            this.checkBoxConfirmDefaultCreds = new System.Windows.Forms.CheckBox();
            this.checkBoxShowThisWizard = new System.Windows.Forms.CheckBox();
            this.comboBoxDefaultContactType = new System.Windows.Forms.ComboBox();
            this.labelDefaultContactType = new System.Windows.Forms.Label();
            this.buttonFinish = new System.Windows.Forms.Button();
            this.labelWebAccessURL = new System.Windows.Forms.Label();
            this.textBoxWebAccessURL = new System.Windows.Forms.TextBox();
            this.labelAddressBook = new System.Windows.Forms.Label();
            this.comboBoxAddressBook = new System.Windows.Forms.ComboBox();
            this.labelUserName = new System.Windows.Forms.Label();
            this.textBoxUsername = new System.Windows.Forms.TextBox();
            this.labelPassword = new System.Windows.Forms.Label();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.panelSyncFrequency = new System.Windows.Forms.Panel();
            this.gbConflictResolution = new System.Windows.Forms.GroupBox();
            this.rbOutlookWins = new System.Windows.Forms.RadioButton();
            this.rbMaxWins = new System.Windows.Forms.RadioButton();
            this.gbSyncFrequency = new System.Windows.Forms.GroupBox();
            this.dtSyncTime = new System.Windows.Forms.DateTimePicker();
            this.cbSyncIntervalUnits = new System.Windows.Forms.ComboBox();
            this.tbSyncInterval = new NumBox();
            this.rbManualSync = new System.Windows.Forms.RadioButton();
            this.rbDailySync = new System.Windows.Forms.RadioButton();
            this.rbHourlySync = new System.Windows.Forms.RadioButton();
            this.panelSyncOptionsApp = new System.Windows.Forms.Panel();
            this.chbIncludePrivate = new System.Windows.Forms.CheckBox();
            this.labelSyncToSufffix = new System.Windows.Forms.Label();
            this.cbSyncAppToUnits = new System.Windows.Forms.ComboBox();
            this.SyncAppointmentsTo = new System.Windows.Forms.NumericUpDown();
            this.labelSyncToPrefix = new System.Windows.Forms.Label();
            this.labelSyncFromSuffix = new System.Windows.Forms.Label();
            this.cbSyncAppFromUnits = new System.Windows.Forms.ComboBox();
            this.SyncAppointmentsFrom = new System.Windows.Forms.NumericUpDown();
            this.labelSyncFromPrefix = new System.Windows.Forms.Label();
            this.chbSyncAppointments = new System.Windows.Forms.CheckBox();
            this.panelSyncOptionsAB = new System.Windows.Forms.Panel();
            this.btnPhoneMapping = new System.Windows.Forms.Button();
            this.tbSyncCategory = new System.Windows.Forms.TextBox();
            this.labelSyncCategory = new System.Windows.Forms.Label();
            this.cbSyncFavoriteList = new System.Windows.Forms.ComboBox();
            this.labelSyncFavoriteList = new System.Windows.Forms.Label();
            this.chbSyncContacts = new System.Windows.Forms.CheckBox();
            this.chbDeleteOutlookContact = new System.Windows.Forms.CheckBox();
            this.panelSyncOptionsTask = new System.Windows.Forms.Panel();
            this.chbCarryForward = new System.Windows.Forms.CheckBox();
            this.chbIncludePrivateTasks = new System.Windows.Forms.CheckBox();
            this.labelSyncTasksToSufffix = new System.Windows.Forms.Label();
            this.cbSyncTasksToUnits = new System.Windows.Forms.ComboBox();
            this.SyncTasksTo = new System.Windows.Forms.NumericUpDown();
            this.labelSyncTasksToPrefix = new System.Windows.Forms.Label();
            this.labelSyncTasksFromSuffix = new System.Windows.Forms.Label();
            this.cbSyncTasksFromUnits = new System.Windows.Forms.ComboBox();
            this.SyncTasksFrom = new System.Windows.Forms.NumericUpDown();
            this.labelSyncTasksFromPrefix = new System.Windows.Forms.Label();
            this.chbSyncTasks = new System.Windows.Forms.CheckBox();
            this.panelInfoText.SuspendLayout();
            this.panelSyncFrequency.SuspendLayout();
            this.gbConflictResolution.SuspendLayout();
            this.gbSyncFrequency.SuspendLayout();
            this.panelSyncOptionsApp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SyncAppointmentsTo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SyncAppointmentsFrom)).BeginInit();
            this.panelSyncOptionsAB.SuspendLayout();
            this.panelSyncOptionsTask.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SyncTasksTo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SyncTasksFrom)).BeginInit();
            this.SuspendLayout();
            // 
            // panelInfoText
            // 
            this.panelInfoText.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelInfoText.Controls.Add(this.labelInfoText);
            this.panelInfoText.Location = new System.Drawing.Point(11, 12);
            this.panelInfoText.Name = "panelInfoText";
            this.panelInfoText.Size = new System.Drawing.Size(505, 178);
            this.panelInfoText.TabIndex = 0;
            // 
            // labelInfoText
            // 
            this.labelInfoText.Location = new System.Drawing.Point(3, 9);
            this.labelInfoText.Name = "labelInfoText";
            this.labelInfoText.Size = new System.Drawing.Size(495, 165);
            this.labelInfoText.TabIndex = 0;
            this.labelInfoText.Text = "Information text";
            // 
            // buttonBack
            // 
            this.buttonBack.Location = new System.Drawing.Point(241, 325);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Size = new System.Drawing.Size(88, 25);
            this.buttonBack.TabIndex = 20;
            this.buttonBack.Text = "< &Back";
            this.buttonBack.UseVisualStyleBackColor = true;
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            // 
            // buttonNext
            // 
            this.buttonNext.Location = new System.Drawing.Point(334, 325);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(88, 25);
            this.buttonNext.TabIndex = 21;
            this.buttonNext.Text = "&Next >";
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.CausesValidation = false;
            this.buttonCancel.Location = new System.Drawing.Point(428, 325);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(88, 25);
            this.buttonCancel.TabIndex = 22;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // labelDividerLine
            // 
            this.labelDividerLine.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.labelDividerLine.Location = new System.Drawing.Point(7, 309);
            this.labelDividerLine.Name = "labelDividerLine";
            this.labelDividerLine.Size = new System.Drawing.Size(509, 1);
            this.labelDividerLine.TabIndex = 19;
            // 
            // checkBoxIncludeAttachment
            // 
            this.checkBoxIncludeAttachment.AutoSize = true;
            this.checkBoxIncludeAttachment.Location = new System.Drawing.Point(11, 198);
            this.checkBoxIncludeAttachment.Name = "checkBoxIncludeAttachment";
            this.checkBoxIncludeAttachment.Size = new System.Drawing.Size(212, 17);
            this.checkBoxIncludeAttachment.TabIndex = 1;
            this.checkBoxIncludeAttachment.Text = "&Include attachments when saving email";
            this.checkBoxIncludeAttachment.UseVisualStyleBackColor = true;
            this.checkBoxIncludeAttachment.Visible = false;
            this.checkBoxIncludeAttachment.CheckedChanged += new System.EventHandler(this.checkBoxIncludeAttachment_CheckedChanged);
            // 
            // checkBoxConfirmSavingEmail
            // 
            this.checkBoxConfirmSavingEmail.AutoSize = true;
            this.checkBoxConfirmSavingEmail.Location = new System.Drawing.Point(11, 218);
            this.checkBoxConfirmSavingEmail.Name = "checkBoxConfirmSavingEmail";
            this.checkBoxConfirmSavingEmail.Size = new System.Drawing.Size(151, 17);
            this.checkBoxConfirmSavingEmail.TabIndex = 2;
            this.checkBoxConfirmSavingEmail.Text = "Confirm when saving &email";
            this.checkBoxConfirmSavingEmail.UseVisualStyleBackColor = true;
            this.checkBoxConfirmSavingEmail.Visible = false;
            // 
            // checkBoxConfirmCreatingContact
            // 
            this.checkBoxConfirmCreatingContact.AutoSize = true;
            this.checkBoxConfirmCreatingContact.Location = new System.Drawing.Point(11, 238);
            this.checkBoxConfirmCreatingContact.Name = "checkBoxConfirmCreatingContact";
            this.checkBoxConfirmCreatingContact.Size = new System.Drawing.Size(171, 17);
            this.checkBoxConfirmCreatingContact.TabIndex = 4;
            this.checkBoxConfirmCreatingContact.Text = "Confirm when creating Con&tact";
            this.checkBoxConfirmCreatingContact.UseVisualStyleBackColor = true;
            this.checkBoxConfirmCreatingContact.Visible = false;
            this.checkBoxConfirmCreatingContact.CheckedChanged += new System.EventHandler(this.checkBoxConfirmCreatingContact_CheckedChanged);
            // 
            // checkBoxConfirmSending
            // 
            this.checkBoxConfirmSending.AutoSize = true;
            this.checkBoxConfirmSending.Location = new System.Drawing.Point(11, 258);
            this.checkBoxConfirmSending.Name = "checkBoxConfirmSending";
            this.checkBoxConfirmSending.Size = new System.Drawing.Size(157, 17);
            this.checkBoxConfirmSending.TabIndex = 5;
            this.checkBoxConfirmSending.Text = "Confirm when sending email";
            this.checkBoxConfirmSending.UseVisualStyleBackColor = true;
            this.checkBoxConfirmSending.Visible = false;
            // 
            // checkBoxConfirmDefaultCreds
            // 
            this.checkBoxConfirmDefaultCreds.AutoSize = true;
            this.checkBoxConfirmDefaultCreds.Location = new System.Drawing.Point(11, 325);
            this.checkBoxConfirmDefaultCreds.Name = "checkBoxConfirmDefaultCreds";
            this.checkBoxConfirmDefaultCreds.Size = new System.Drawing.Size(157, 17);
            this.checkBoxConfirmDefaultCreds.TabIndex = 4;
            this.checkBoxConfirmDefaultCreds.Text = "Login using windows credentials";
            this.checkBoxConfirmDefaultCreds.UseVisualStyleBackColor = true;
            this.checkBoxConfirmDefaultCreds.Visible = false;
            // 
            // checkBoxShowThisWizard
            // 
            this.checkBoxShowThisWizard.AutoSize = true;
            this.checkBoxShowThisWizard.Location = new System.Drawing.Point(11, 282);
            this.checkBoxShowThisWizard.Name = "checkBoxShowThisWizard";
            this.checkBoxShowThisWizard.Size = new System.Drawing.Size(251, 17);
            this.checkBoxShowThisWizard.TabIndex = 8;
            this.checkBoxShowThisWizard.Text = "&Show this wizard again each time Outlook starts";
            this.checkBoxShowThisWizard.UseVisualStyleBackColor = true;
            this.checkBoxShowThisWizard.Visible = false;
            // 
            // comboBoxDefaultContactType
            // 
            this.comboBoxDefaultContactType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDefaultContactType.FormattingEnabled = true;
            this.comboBoxDefaultContactType.Location = new System.Drawing.Point(159, 280);
            this.comboBoxDefaultContactType.Name = "comboBoxDefaultContactType";
            this.comboBoxDefaultContactType.Size = new System.Drawing.Size(216, 21);
            this.comboBoxDefaultContactType.TabIndex = 7;
            this.comboBoxDefaultContactType.Visible = false;
            this.comboBoxDefaultContactType.SelectedIndexChanged += new System.EventHandler(this.comboBoxDefaultContactType_SelectedIndexChanged);
            // 
            // labelDefaultContactType
            // 
            this.labelDefaultContactType.AutoSize = true;
            this.labelDefaultContactType.Location = new System.Drawing.Point(7, 283);
            this.labelDefaultContactType.Name = "labelDefaultContactType";
            this.labelDefaultContactType.Size = new System.Drawing.Size(107, 13);
            this.labelDefaultContactType.TabIndex = 6;
            this.labelDefaultContactType.Text = "Default Contact t&ype:";
            this.labelDefaultContactType.Visible = false;
            // 
            // buttonFinish
            // 
            this.buttonFinish.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonFinish.Location = new System.Drawing.Point(334, 325);
            this.buttonFinish.Name = "buttonFinish";
            this.buttonFinish.Size = new System.Drawing.Size(88, 25);
            this.buttonFinish.TabIndex = 21;
            this.buttonFinish.Text = "&Finish";
            this.buttonFinish.UseVisualStyleBackColor = true;
            this.buttonFinish.Visible = false;
            this.buttonFinish.Click += new System.EventHandler(this.buttonFinish_Click);
            // 
            // labelWebAccessURL
            // 
            this.labelWebAccessURL.AutoSize = true;
            this.labelWebAccessURL.Location = new System.Drawing.Point(8, 210);
            this.labelWebAccessURL.Name = "labelWebAccessURL";
            this.labelWebAccessURL.Size = new System.Drawing.Size(145, 13);
            this.labelWebAccessURL.TabIndex = 2;
            this.labelWebAccessURL.Text = "Valraria Web Access &URL:";
            this.labelWebAccessURL.Visible = false;
            // 
            // textBoxWebAccessURL
            // 
            this.textBoxWebAccessURL.Location = new System.Drawing.Point(188, 207);
            this.textBoxWebAccessURL.Name = "textBoxWebAccessURL";
            this.textBoxWebAccessURL.Size = new System.Drawing.Size(328, 20);
            this.textBoxWebAccessURL.TabIndex = 3;
            this.textBoxWebAccessURL.Visible = false;
            // 
            // labelAddressBook
            // 
            this.labelAddressBook.AutoSize = true;
            this.labelAddressBook.Location = new System.Drawing.Point(8, 210);
            this.labelAddressBook.Name = "labelAddressBook";
            this.labelAddressBook.Size = new System.Drawing.Size(76, 13);
            this.labelAddressBook.TabIndex = 2;
            this.labelAddressBook.Text = "&Address Book:";
            this.labelAddressBook.Visible = false;
            // 
            // comboBoxAddressBook
            // 
            this.comboBoxAddressBook.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAddressBook.FormattingEnabled = true;
            this.comboBoxAddressBook.Location = new System.Drawing.Point(110, 207);
            this.comboBoxAddressBook.Name = "comboBoxAddressBook";
            this.comboBoxAddressBook.Size = new System.Drawing.Size(159, 21);
            this.comboBoxAddressBook.Sorted = true;
            this.comboBoxAddressBook.TabIndex = 2;
            this.comboBoxAddressBook.Visible = false;
            // 
            // labelUserName
            // 
            this.labelUserName.AutoSize = true;
            this.labelUserName.Location = new System.Drawing.Point(277, 210);
            this.labelUserName.Name = "labelUserName";
            this.labelUserName.Size = new System.Drawing.Size(46, 13);
            this.labelUserName.TabIndex = 3;
            this.labelUserName.Text = "User &ID:";
            this.labelUserName.Visible = false;
            // 
            // textBoxUsername
            // 
            this.textBoxUsername.Location = new System.Drawing.Point(355, 205);
            this.textBoxUsername.Name = "textBoxUsername";
            this.textBoxUsername.Size = new System.Drawing.Size(162, 20);
            this.textBoxUsername.TabIndex = 3;
            this.textBoxUsername.Visible = false;
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Location = new System.Drawing.Point(277, 236);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new System.Drawing.Size(56, 13);
            this.labelPassword.TabIndex = 5;
            this.labelPassword.Text = "&Password:";
            this.labelPassword.Visible = false;
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Location = new System.Drawing.Point(355, 233);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.PasswordChar = '*';
            this.textBoxPassword.Size = new System.Drawing.Size(162, 20);
            this.textBoxPassword.TabIndex = 5;
            this.textBoxPassword.Visible = false;
            // 
            // panelSyncFrequency
            // 
            this.panelSyncFrequency.Controls.Add(this.gbConflictResolution);
            this.panelSyncFrequency.Controls.Add(this.gbSyncFrequency);
            this.panelSyncFrequency.Location = new System.Drawing.Point(-1, 191);
            this.panelSyncFrequency.Name = "panelSyncFrequency";
            this.panelSyncFrequency.Size = new System.Drawing.Size(526, 115);
            this.panelSyncFrequency.TabIndex = 1;
            this.panelSyncFrequency.Visible = false;
            // 
            // gbConflictResolution
            // 
            this.gbConflictResolution.Controls.Add(this.rbOutlookWins);
            this.gbConflictResolution.Controls.Add(this.rbMaxWins);
            this.gbConflictResolution.Location = new System.Drawing.Point(312, 5);
            this.gbConflictResolution.Name = "gbConflictResolution";
            this.gbConflictResolution.Size = new System.Drawing.Size(205, 103);
            this.gbConflictResolution.TabIndex = 2;
            this.gbConflictResolution.TabStop = false;
            this.gbConflictResolution.Text = "Conflict resolution";
            // 
            // rbOutlookWins
            // 
            this.rbOutlookWins.AutoSize = true;
            this.rbOutlookWins.Location = new System.Drawing.Point(10, 48);
            this.rbOutlookWins.Name = "rbOutlookWins";
            this.rbOutlookWins.Size = new System.Drawing.Size(108, 17);
            this.rbOutlookWins.TabIndex = 1;
            this.rbOutlookWins.Text = "Outlook overrides";
            this.rbOutlookWins.UseVisualStyleBackColor = true;
            // 
            // rbMaxWins
            // 
            this.rbMaxWins.Checked = true;
            this.rbMaxWins.Location = new System.Drawing.Point(10, 17);
            this.rbMaxWins.Name = "rbMaxWins";
            this.rbMaxWins.Size = new System.Drawing.Size(190, 30);
            this.rbMaxWins.TabIndex = 0;
            this.rbMaxWins.TabStop = true;
            this.rbMaxWins.Text = "Valraria CRM overrides";
            this.rbMaxWins.UseVisualStyleBackColor = true;
            // 
            // gbSyncFrequency
            // 
            this.gbSyncFrequency.Controls.Add(this.dtSyncTime);
            this.gbSyncFrequency.Controls.Add(this.cbSyncIntervalUnits);
            this.gbSyncFrequency.Controls.Add(this.tbSyncInterval);
            this.gbSyncFrequency.Controls.Add(this.rbManualSync);
            this.gbSyncFrequency.Controls.Add(this.rbDailySync);
            this.gbSyncFrequency.Controls.Add(this.rbHourlySync);
            this.gbSyncFrequency.Location = new System.Drawing.Point(12, 5);
            this.gbSyncFrequency.Name = "gbSyncFrequency";
            this.gbSyncFrequency.Size = new System.Drawing.Size(294, 103);
            this.gbSyncFrequency.TabIndex = 1;
            this.gbSyncFrequency.TabStop = false;
            this.gbSyncFrequency.Text = "Frequency";
            // 
            // dtSyncTime
            // 
            this.dtSyncTime.Enabled = false;
            this.dtSyncTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dtSyncTime.Location = new System.Drawing.Point(186, 48);
            this.dtSyncTime.Name = "dtSyncTime";
            this.dtSyncTime.ShowUpDown = true;
            this.dtSyncTime.Size = new System.Drawing.Size(97, 20);
            this.dtSyncTime.TabIndex = 5;
            // 
            // cbSyncIntervalUnits
            // 
            this.cbSyncIntervalUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSyncIntervalUnits.FormattingEnabled = true;
            this.cbSyncIntervalUnits.Items.AddRange(new object[] {
            "Minute(s)",
            "Hour(s)"});
            this.cbSyncIntervalUnits.Location = new System.Drawing.Point(217, 23);
            this.cbSyncIntervalUnits.Name = "cbSyncIntervalUnits";
            this.cbSyncIntervalUnits.Size = new System.Drawing.Size(66, 21);
            this.cbSyncIntervalUnits.TabIndex = 4;
            // 
            // tbSyncInterval
            // 
            this.tbSyncInterval.Location = new System.Drawing.Point(186, 23);
            this.tbSyncInterval.MaxLength = 2;
            this.tbSyncInterval.MaxValue = 99;
            this.tbSyncInterval.MinValue = 1;
            this.tbSyncInterval.Name = "tbSyncInterval";
            this.tbSyncInterval.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.tbSyncInterval.Size = new System.Drawing.Size(25, 20);
            this.tbSyncInterval.TabIndex = 3;
            this.tbSyncInterval.Text = "1";
            this.tbSyncInterval.Value = 1;
            // 
            // rbManualSync
            // 
            this.rbManualSync.AutoSize = true;
            this.rbManualSync.Location = new System.Drawing.Point(10, 80);
            this.rbManualSync.Name = "rbManualSync";
            this.rbManualSync.Size = new System.Drawing.Size(173, 17);
            this.rbManualSync.TabIndex = 2;
            this.rbManualSync.TabStop = true;
            this.rbManualSync.Text = "Never (manual synchronization)";
            this.rbManualSync.UseVisualStyleBackColor = true;
            // 
            // rbDailySync
            // 
            this.rbDailySync.AutoSize = true;
            this.rbDailySync.Location = new System.Drawing.Point(10, 52);
            this.rbDailySync.Name = "rbDailySync";
            this.rbDailySync.Size = new System.Drawing.Size(139, 17);
            this.rbDailySync.TabIndex = 1;
            this.rbDailySync.TabStop = true;
            this.rbDailySync.Text = "Synchronization daily at:";
            this.rbDailySync.UseVisualStyleBackColor = true;
            this.rbDailySync.CheckedChanged += new System.EventHandler(this.rbDailySync_CheckedChanged);
            // 
            // rbHourlySync
            // 
            this.rbHourlySync.AutoSize = true;
            this.rbHourlySync.Checked = true;
            this.rbHourlySync.Location = new System.Drawing.Point(10, 24);
            this.rbHourlySync.Name = "rbHourlySync";
            this.rbHourlySync.Size = new System.Drawing.Size(132, 17);
            this.rbHourlySync.TabIndex = 0;
            this.rbHourlySync.TabStop = true;
            this.rbHourlySync.Text = "Synchronization every:";
            this.rbHourlySync.UseVisualStyleBackColor = true;
            this.rbHourlySync.CheckedChanged += new System.EventHandler(this.rbHourlySync_CheckedChanged);
            // 
            // panelSyncOptionsApp
            // 
            this.panelSyncOptionsApp.Controls.Add(this.chbIncludePrivate);
            this.panelSyncOptionsApp.Controls.Add(this.labelSyncToSufffix);
            this.panelSyncOptionsApp.Controls.Add(this.cbSyncAppToUnits);
            this.panelSyncOptionsApp.Controls.Add(this.SyncAppointmentsTo);
            this.panelSyncOptionsApp.Controls.Add(this.labelSyncToPrefix);
            this.panelSyncOptionsApp.Controls.Add(this.labelSyncFromSuffix);
            this.panelSyncOptionsApp.Controls.Add(this.cbSyncAppFromUnits);
            this.panelSyncOptionsApp.Controls.Add(this.SyncAppointmentsFrom);
            this.panelSyncOptionsApp.Controls.Add(this.labelSyncFromPrefix);
            this.panelSyncOptionsApp.Controls.Add(this.chbSyncAppointments);
            this.panelSyncOptionsApp.Location = new System.Drawing.Point(13, 197);
            this.panelSyncOptionsApp.Name = "panelSyncOptionsApp";
            this.panelSyncOptionsApp.Size = new System.Drawing.Size(483, 108);
            this.panelSyncOptionsApp.TabIndex = 1;
            this.panelSyncOptionsApp.Visible = false;
            // 
            // chbIncludePrivate
            // 
            this.chbIncludePrivate.AutoSize = true;
            this.chbIncludePrivate.Location = new System.Drawing.Point(317, 34);
            this.chbIncludePrivate.Name = "chbIncludePrivate";
            this.chbIncludePrivate.Size = new System.Drawing.Size(162, 17);
            this.chbIncludePrivate.TabIndex = 10;
            this.chbIncludePrivate.Text = "Include private appointments";
            this.chbIncludePrivate.UseVisualStyleBackColor = true;
            // 
            // labelSyncToSufffix
            // 
            this.labelSyncToSufffix.AutoSize = true;
            this.labelSyncToSufffix.Location = new System.Drawing.Point(183, 58);
            this.labelSyncToSufffix.Name = "labelSyncToSufffix";
            this.labelSyncToSufffix.Size = new System.Drawing.Size(57, 13);
            this.labelSyncToSufffix.TabIndex = 9;
            this.labelSyncToSufffix.Text = "after today";
            // 
            // cbSyncAppToUnits
            // 
            this.cbSyncAppToUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSyncAppToUnits.FormattingEnabled = true;
            this.cbSyncAppToUnits.Location = new System.Drawing.Point(96, 55);
            this.cbSyncAppToUnits.Name = "cbSyncAppToUnits";
            this.cbSyncAppToUnits.Size = new System.Drawing.Size(81, 21);
            this.cbSyncAppToUnits.TabIndex = 8;
            // 
            // SyncAppointmentsTo
            // 
            this.SyncAppointmentsTo.Location = new System.Drawing.Point(42, 56);
            this.SyncAppointmentsTo.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.SyncAppointmentsTo.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.SyncAppointmentsTo.Name = "SyncAppointmentsTo";
            this.SyncAppointmentsTo.Size = new System.Drawing.Size(48, 20);
            this.SyncAppointmentsTo.TabIndex = 7;
            this.SyncAppointmentsTo.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // labelSyncToPrefix
            // 
            this.labelSyncToPrefix.Location = new System.Drawing.Point(1, 58);
            this.labelSyncToPrefix.Name = "labelSyncToPrefix";
            this.labelSyncToPrefix.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.labelSyncToPrefix.Size = new System.Drawing.Size(35, 13);
            this.labelSyncToPrefix.TabIndex = 6;
            this.labelSyncToPrefix.Text = "To:";
            this.labelSyncToPrefix.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelSyncFromSuffix
            // 
            this.labelSyncFromSuffix.AutoSize = true;
            this.labelSyncFromSuffix.Location = new System.Drawing.Point(183, 33);
            this.labelSyncFromSuffix.Name = "labelSyncFromSuffix";
            this.labelSyncFromSuffix.Size = new System.Drawing.Size(66, 13);
            this.labelSyncFromSuffix.TabIndex = 5;
            this.labelSyncFromSuffix.Text = "before today";
            // 
            // cbSyncAppFromUnits
            // 
            this.cbSyncAppFromUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSyncAppFromUnits.FormattingEnabled = true;
            this.cbSyncAppFromUnits.Location = new System.Drawing.Point(96, 30);
            this.cbSyncAppFromUnits.Name = "cbSyncAppFromUnits";
            this.cbSyncAppFromUnits.Size = new System.Drawing.Size(81, 21);
            this.cbSyncAppFromUnits.TabIndex = 4;
            // 
            // SyncAppointmentsFrom
            // 
            this.SyncAppointmentsFrom.Location = new System.Drawing.Point(42, 31);
            this.SyncAppointmentsFrom.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.SyncAppointmentsFrom.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.SyncAppointmentsFrom.Name = "SyncAppointmentsFrom";
            this.SyncAppointmentsFrom.Size = new System.Drawing.Size(48, 20);
            this.SyncAppointmentsFrom.TabIndex = 3;
            this.SyncAppointmentsFrom.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // labelSyncFromPrefix
            // 
            this.labelSyncFromPrefix.Location = new System.Drawing.Point(1, 33);
            this.labelSyncFromPrefix.Name = "labelSyncFromPrefix";
            this.labelSyncFromPrefix.Size = new System.Drawing.Size(35, 13);
            this.labelSyncFromPrefix.TabIndex = 2;
            this.labelSyncFromPrefix.Text = "From:";
            this.labelSyncFromPrefix.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // chbSyncAppointments
            // 
            this.chbSyncAppointments.AutoSize = true;
            this.chbSyncAppointments.Checked = true;
            this.chbSyncAppointments.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chbSyncAppointments.Location = new System.Drawing.Point(3, 3);
            this.chbSyncAppointments.Name = "chbSyncAppointments";
            this.chbSyncAppointments.Size = new System.Drawing.Size(150, 17);
            this.chbSyncAppointments.TabIndex = 1;
            this.chbSyncAppointments.Text = "Synchronize appointments";
            this.chbSyncAppointments.UseVisualStyleBackColor = true;
            this.chbSyncAppointments.CheckedChanged += new System.EventHandler(this.chbSyncAppointments_CheckedChanged);
            // 
            // panelSyncOptionsAB
            // 
            this.panelSyncOptionsAB.Controls.Add(this.btnPhoneMapping);
            this.panelSyncOptionsAB.Controls.Add(this.tbSyncCategory);
            this.panelSyncOptionsAB.Controls.Add(this.labelSyncCategory);
            this.panelSyncOptionsAB.Controls.Add(this.cbSyncFavoriteList);
            this.panelSyncOptionsAB.Controls.Add(this.labelSyncFavoriteList);
            this.panelSyncOptionsAB.Controls.Add(this.chbSyncContacts);
            this.panelSyncOptionsAB.Controls.Add(this.chbDeleteOutlookContact);
            this.panelSyncOptionsAB.Location = new System.Drawing.Point(16, 198);
            this.panelSyncOptionsAB.Name = "panelSyncOptionsAB";
            this.panelSyncOptionsAB.Size = new System.Drawing.Size(500, 108);
            this.panelSyncOptionsAB.TabIndex = 2;
            this.panelSyncOptionsAB.Visible = false;
            // 
            // chbDeleteOutlookContact
            // 
            this.chbDeleteOutlookContact.AutoSize = false;
            this.chbDeleteOutlookContact.Checked = false;
            this.chbDeleteOutlookContact.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.chbDeleteOutlookContact.Location = new System.Drawing.Point(23, 81);
            this.chbDeleteOutlookContact.Name = "chbDeleteOutlookContact";
            this.chbDeleteOutlookContact.Size = new System.Drawing.Size(475, 17);
            this.chbDeleteOutlookContact.TabIndex = 17;
            this.chbDeleteOutlookContact.Text = "Delete the matching Outlook Contact when the Valraria entry is no longer synchro" +
                "nized";
            this.chbDeleteOutlookContact.UseVisualStyleBackColor = true;
            // 
            // btnPhoneMapping
            // 
            this.btnPhoneMapping.Location = new System.Drawing.Point(230, 0);
            this.btnPhoneMapping.Name = "btnPhoneMapping";
            this.btnPhoneMapping.Size = new System.Drawing.Size(101, 23);
            this.btnPhoneMapping.TabIndex = 12;
            this.btnPhoneMapping.Text = "Phone Mapping...";
            this.btnPhoneMapping.UseVisualStyleBackColor = true;
            this.btnPhoneMapping.Click += new System.EventHandler(this.btnPhoneMapping_Click);
            // 
            // tbSyncCategory
            // 
            this.tbSyncCategory.Location = new System.Drawing.Point(360, 53);
            this.tbSyncCategory.Name = "tbSyncCategory";
            this.tbSyncCategory.Size = new System.Drawing.Size(135, 20);
            this.tbSyncCategory.TabIndex = 16;
            // 
            // labelSyncCategory
            // 
            this.labelSyncCategory.Location = new System.Drawing.Point(3, 56);
            this.labelSyncCategory.Name = "labelSyncCategory";
            this.labelSyncCategory.Size = new System.Drawing.Size(356, 13);
            this.labelSyncCategory.TabIndex = 15;
            this.labelSyncCategory.Text = "Synchronize Contacts from Outlook Category:";
            this.labelSyncCategory.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cbSyncFavoriteList
            // 
            this.cbSyncFavoriteList.CausesValidation = false;
            this.cbSyncFavoriteList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSyncFavoriteList.FormattingEnabled = true;
            this.cbSyncFavoriteList.Location = new System.Drawing.Point(360, 28);
            this.cbSyncFavoriteList.Name = "cbSyncFavoriteList";
            this.cbSyncFavoriteList.Size = new System.Drawing.Size(135, 21);
            this.cbSyncFavoriteList.Sorted = true;
            this.cbSyncFavoriteList.TabIndex = 14;
            // 
            // labelSyncFavoriteList
            // 
            this.labelSyncFavoriteList.Location = new System.Drawing.Point(3, 31);
            this.labelSyncFavoriteList.Name = "labelSyncFavoriteList";
            this.labelSyncFavoriteList.Size = new System.Drawing.Size(356, 13);
            this.labelSyncFavoriteList.TabIndex = 13;
            this.labelSyncFavoriteList.Text = "Synchronize Address Book entries from Favorite List:";
            this.labelSyncFavoriteList.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // chbSyncContacts
            // 
            this.chbSyncContacts.AutoSize = true;
            this.chbSyncContacts.Checked = true;
            this.chbSyncContacts.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chbSyncContacts.Location = new System.Drawing.Point(3, 3);
            this.chbSyncContacts.Name = "chbSyncContacts";
            this.chbSyncContacts.Size = new System.Drawing.Size(187, 17);
            this.chbSyncContacts.TabIndex = 11;
            this.chbSyncContacts.Text = "Synchronize Address Book entries";
            this.chbSyncContacts.UseVisualStyleBackColor = true;
            this.chbSyncContacts.CheckedChanged += new System.EventHandler(this.chbSyncContacts_CheckedChanged);
            // 
            // panelSyncOptionsTask
            // 
            this.panelSyncOptionsTask.Controls.Add(this.chbCarryForward);
            this.panelSyncOptionsTask.Controls.Add(this.chbIncludePrivateTasks);
            this.panelSyncOptionsTask.Controls.Add(this.labelSyncTasksToSufffix);
            this.panelSyncOptionsTask.Controls.Add(this.cbSyncTasksToUnits);
            this.panelSyncOptionsTask.Controls.Add(this.SyncTasksTo);
            this.panelSyncOptionsTask.Controls.Add(this.labelSyncTasksToPrefix);
            this.panelSyncOptionsTask.Controls.Add(this.labelSyncTasksFromSuffix);
            this.panelSyncOptionsTask.Controls.Add(this.cbSyncTasksFromUnits);
            this.panelSyncOptionsTask.Controls.Add(this.SyncTasksFrom);
            this.panelSyncOptionsTask.Controls.Add(this.labelSyncTasksFromPrefix);
            this.panelSyncOptionsTask.Controls.Add(this.chbSyncTasks);
            this.panelSyncOptionsTask.Location = new System.Drawing.Point(13, 197);
            this.panelSyncOptionsTask.Name = "panelSyncOptionsTask";
            this.panelSyncOptionsTask.Size = new System.Drawing.Size(498, 108);
            this.panelSyncOptionsTask.TabIndex = 2;
            this.panelSyncOptionsTask.Visible = false;
            // 
            // chbCarryForward
            // 
            this.chbCarryForward.AutoSize = true;
            this.chbCarryForward.Location = new System.Drawing.Point(317, 57);
            this.chbCarryForward.Name = "chbCarryForward";
            this.chbCarryForward.Size = new System.Drawing.Size(167, 17);
            this.chbCarryForward.TabIndex = 11;
            this.chbCarryForward.Text = "Carry forward unfinished tasks";
            this.chbCarryForward.UseVisualStyleBackColor = true;
            // 
            // chbIncludePrivateTasks
            // 
            this.chbIncludePrivateTasks.AutoSize = true;
            this.chbIncludePrivateTasks.Location = new System.Drawing.Point(317, 34);
            this.chbIncludePrivateTasks.Name = "chbIncludePrivateTasks";
            this.chbIncludePrivateTasks.Size = new System.Drawing.Size(124, 17);
            this.chbIncludePrivateTasks.TabIndex = 10;
            this.chbIncludePrivateTasks.Text = "Include private tasks";
            this.chbIncludePrivateTasks.UseVisualStyleBackColor = true;
            // 
            // labelSyncTasksToSufffix
            // 
            this.labelSyncTasksToSufffix.AutoSize = true;
            this.labelSyncTasksToSufffix.Location = new System.Drawing.Point(183, 58);
            this.labelSyncTasksToSufffix.Name = "labelSyncTasksToSufffix";
            this.labelSyncTasksToSufffix.Size = new System.Drawing.Size(57, 13);
            this.labelSyncTasksToSufffix.TabIndex = 9;
            this.labelSyncTasksToSufffix.Text = "after today";
            // 
            // cbSyncTasksToUnits
            // 
            this.cbSyncTasksToUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSyncTasksToUnits.FormattingEnabled = true;
            this.cbSyncTasksToUnits.Location = new System.Drawing.Point(96, 55);
            this.cbSyncTasksToUnits.Name = "cbSyncTasksToUnits";
            this.cbSyncTasksToUnits.Size = new System.Drawing.Size(81, 21);
            this.cbSyncTasksToUnits.TabIndex = 8;
            // 
            // SyncTasksTo
            // 
            this.SyncTasksTo.Location = new System.Drawing.Point(42, 56);
            this.SyncTasksTo.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.SyncTasksTo.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.SyncTasksTo.Name = "SyncTasksTo";
            this.SyncTasksTo.Size = new System.Drawing.Size(48, 20);
            this.SyncTasksTo.TabIndex = 7;
            this.SyncTasksTo.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // labelSyncTasksToPrefix
            // 
            this.labelSyncTasksToPrefix.Location = new System.Drawing.Point(1, 58);
            this.labelSyncTasksToPrefix.Name = "labelSyncTasksToPrefix";
            this.labelSyncTasksToPrefix.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.labelSyncTasksToPrefix.Size = new System.Drawing.Size(35, 13);
            this.labelSyncTasksToPrefix.TabIndex = 6;
            this.labelSyncTasksToPrefix.Text = "To:";
            this.labelSyncTasksToPrefix.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelSyncTasksFromSuffix
            // 
            this.labelSyncTasksFromSuffix.AutoSize = true;
            this.labelSyncTasksFromSuffix.Location = new System.Drawing.Point(183, 33);
            this.labelSyncTasksFromSuffix.Name = "labelSyncTasksFromSuffix";
            this.labelSyncTasksFromSuffix.Size = new System.Drawing.Size(66, 13);
            this.labelSyncTasksFromSuffix.TabIndex = 5;
            this.labelSyncTasksFromSuffix.Text = "before today";
            // 
            // cbSyncTasksFromUnits
            // 
            this.cbSyncTasksFromUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSyncTasksFromUnits.FormattingEnabled = true;
            this.cbSyncTasksFromUnits.Location = new System.Drawing.Point(96, 30);
            this.cbSyncTasksFromUnits.Name = "cbSyncTasksFromUnits";
            this.cbSyncTasksFromUnits.Size = new System.Drawing.Size(81, 21);
            this.cbSyncTasksFromUnits.TabIndex = 4;
            // 
            // SyncTasksFrom
            // 
            this.SyncTasksFrom.Location = new System.Drawing.Point(42, 31);
            this.SyncTasksFrom.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.SyncTasksFrom.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.SyncTasksFrom.Name = "SyncTasksFrom";
            this.SyncTasksFrom.Size = new System.Drawing.Size(48, 20);
            this.SyncTasksFrom.TabIndex = 3;
            this.SyncTasksFrom.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // labelSyncTasksFromPrefix
            // 
            this.labelSyncTasksFromPrefix.Location = new System.Drawing.Point(1, 33);
            this.labelSyncTasksFromPrefix.Name = "labelSyncTasksFromPrefix";
            this.labelSyncTasksFromPrefix.Size = new System.Drawing.Size(35, 13);
            this.labelSyncTasksFromPrefix.TabIndex = 2;
            this.labelSyncTasksFromPrefix.Text = "From:";
            this.labelSyncTasksFromPrefix.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // chbSyncTasks
            // 
            this.chbSyncTasks.AutoSize = true;
            this.chbSyncTasks.Checked = true;
            this.chbSyncTasks.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chbSyncTasks.Location = new System.Drawing.Point(3, 3);
            this.chbSyncTasks.Name = "chbSyncTasks";
            this.chbSyncTasks.Size = new System.Drawing.Size(112, 17);
            this.chbSyncTasks.TabIndex = 1;
            this.chbSyncTasks.Text = "Synchronize tasks";
            this.chbSyncTasks.UseVisualStyleBackColor = true;
            this.chbSyncTasks.CheckedChanged += new System.EventHandler(this.chbSyncTasks_CheckedChanged);
            // 
            // OptionsWizard
            // 
            this.AcceptButton = this.buttonNext;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(528, 366);
            this.Controls.Add(this.panelSyncOptionsApp);
            this.Controls.Add(this.panelSyncOptionsTask);
            this.Controls.Add(this.panelSyncOptionsAB);
            this.Controls.Add(this.panelSyncFrequency);
            this.Controls.Add(this.labelUserName);
            this.Controls.Add(this.textBoxUsername);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.comboBoxAddressBook);
            this.Controls.Add(this.labelAddressBook);
            this.Controls.Add(this.textBoxWebAccessURL);
            this.Controls.Add(this.labelWebAccessURL);
            this.Controls.Add(this.buttonFinish);
            this.Controls.Add(this.labelDefaultContactType);
            this.Controls.Add(this.comboBoxDefaultContactType);
            this.Controls.Add(this.checkBoxShowThisWizard);
            this.Controls.Add(this.checkBoxIncludeAttachment);
            this.Controls.Add(this.checkBoxConfirmCreatingContact);
            this.Controls.Add(this.checkBoxConfirmSavingEmail);
            this.Controls.Add(this.checkBoxConfirmSending);
            this.Controls.Add(this.checkBoxConfirmDefaultCreds);
            this.Controls.Add(this.labelDividerLine);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.panelInfoText);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionsWizard";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Options Wizard";
            this.Load += new System.EventHandler(this.OptionsWizard_Load);
            this.panelInfoText.ResumeLayout(false);
            this.panelSyncFrequency.ResumeLayout(false);
            this.gbConflictResolution.ResumeLayout(false);
            this.gbConflictResolution.PerformLayout();
            this.gbSyncFrequency.ResumeLayout(false);
            this.gbSyncFrequency.PerformLayout();
            this.panelSyncOptionsApp.ResumeLayout(false);
            this.panelSyncOptionsApp.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SyncAppointmentsTo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SyncAppointmentsFrom)).EndInit();
            this.panelSyncOptionsAB.ResumeLayout(false);
            this.panelSyncOptionsAB.PerformLayout();
            this.panelSyncOptionsTask.ResumeLayout(false);
            this.panelSyncOptionsTask.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SyncTasksTo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SyncTasksFrom)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
