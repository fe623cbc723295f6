/*
 * Edits the add-in's options in a modal form. The caller fills the public fields, calls
 * SetupControls to load them into the controls, then shows the dialog. On OK, the checkbox and
 * contact-type values are copied back for the caller to read. The confirm-contact, confirm-sending
 * and category fields are instead updated as the user changes them. The authenticate button opens
 * ReAuthDlg and then runs either the address-book login or the OAuth flow, writing the results
 * into these fields, the shared static Options and Options.UpdateCreds. The address book's display
 * name is fetched on a worker thread and handed back to the UI thread with Invoke.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using BrivoRia.QuaneTec;
using Newtonsoft.Json.Linq;

namespace BrivoRia
{
    public partial class OptionsDlg : Form
	{
		public string m_sBaseURL = "";
		public string m_sAddressBook = "";
		public string m_sUserID = "";
		public string m_sPassword = "";
		/// <summary>
		/// Name of the Outlook category to apply to saved emails, with "" meaning none.
		/// SetupCategory matches it against the combo items, and
		/// comboBoxCategoryType_SelectedIndexChanged rewrites it.
		/// </summary>
		public string m_bCategorizing = "";

		/// <summary>
		/// Set in SetupControls as the inverse of Options.m_bOAuth.
		/// </summary>
		public bool m_bIsWinAuth;
		public bool m_bIncludeAttachment = true;
		public bool m_bConfirmEmail;
		/// <summary>
		/// Holds the user's own choice even while contact type index 1 forces the checkbox on, so
		/// that choice can be restored later.
		/// </summary>
		public bool m_bConfirmContact;
		public bool m_bConfirmSending;
		public bool m_bShowOnStartup;
		public int m_nDefaultContactType;
		/// <summary>
		/// Filled by ref from VerifyOAuthToken during the OAuth flow.
		/// </summary>
		public string m_sOAuthRefreshToken = "";
		public string m_sOAuthAccessToken = "";

		/// <summary>
		/// Supplies Session.Categories for the category list and is passed on to the sync options
		/// dialog.
		/// </summary>
		private Outlook._Application m_application = null;

        public OptionsDlg(Outlook._Application Application)
        {
			// The designer texts set here are replaced right after by custermizeStrings.
			// AcceptButton and CancelButton make Enter and Escape click OK and Cancel.
			InitializeComponent();
			m_application = Application;
			custermizeStrings();
			this.AcceptButton = this.buttonOk;
			this.CancelButton = this.buttonCancel;
		}

		/// <summary>
		/// Starts the address-book name lookup only once the form is shown, so its window handle
		/// exists when the worker thread calls Invoke.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			ShowABDisplay();
		}

		/// <summary>
		/// Must run after the public fields are set and before ShowDialog. Combo items are appended
		/// on every call, so it is meant to run once per instance.
		/// </summary>
		public void SetupControls()
		{
			m_bIsWinAuth = !Options.m_bOAuth;
			m_sBaseURL = Options.m_sBaseURL;
			if (m_sBaseURL == "")
				m_sBaseURL = "http://";
			textBoxWebAccessURL.Text = m_sBaseURL;

			// && binds tighter than ||, so the user counts as logged out when using Windows auth
			// with no password, or OAuth with no refresh token. In that case the address book and
			// user ID stay blank and Logout stays hidden.
			if (!Options.m_bOAuth && String.IsNullOrEmpty(m_sPassword) ||
				Options.m_bOAuth && String.IsNullOrEmpty(Options.m_sRefreshToken))
				buttonReAuth.Text = UtilitiesResString.ResString("OPTION_DLG_BUTTON_AUTH");
			else
			{
				textBoxAddressBook.Text = m_sAddressBook;
				textBoxUserID.Text = m_sUserID;
				buttonOAuthLogout.Visible = true;
				buttonReAuth.Text = UtilitiesResString.ResString("OPTION_DLG_BUTTON_RE_AUTH");
			}

			checkBoxIncludeAttachment.Checked = m_bIncludeAttachment;
			checkBoxConfirmEmail.Checked = m_bConfirmEmail;
			checkBoxConfirmContact.Checked = m_bConfirmContact;
			checkBoxConfirmSending.Checked = m_bConfirmSending;
			checkBoxShowAgain.Checked = m_bShowOnStartup;

			// The checkboxes are loaded first on purpose. Selecting a contact type below fires
			// comboBoxContactType_SelectedIndexChanged, which reads m_bConfirmContact and may
			// override the confirm-contact checkbox.
			SetupCategory();

			this.comboBoxContactType.Items.Add(new ComboItem(UtilitiesResString.ResString("Option_CompCont"), Options.ContactType2Int(Options.TContactType.CompanyContact)));
			this.comboBoxContactType.Items.Add(new ComboItem(UtilitiesResString.ResString("Option_Contact"), Options.ContactType2Int(Options.TContactType.Contact)));
			this.comboBoxContactType.Items.Add(new ComboItem(UtilitiesResString.ResString("Option_Individual"), Options.ContactType2Int(Options.TContactType.Individual)));
			// Selects the item whose value equals m_nDefaultContactType. If no item matches,
			// nothing is selected.
			for (ushort i = 0; i < this.comboBoxContactType.Items.Count; i++)
			{
				ComboItem item = (ComboItem)this.comboBoxContactType.Items[i];
				if (item.intValue == m_nDefaultContactType)
				{
					this.comboBoxContactType.SelectedIndex = i;
					break;
				}
			}
		}

		public void ShowABDisplay()
		{
			System.Threading.Thread sadfThread = new System.Threading.Thread(new System.Threading.ThreadStart(ShowABDisplayThreadFunction));
			sadfThread.Start();
		}

		/// <summary>
		/// Runs on the worker thread. The server call happens off the UI thread, and only the
		/// result is marshalled back.
		/// </summary>
		public void ShowABDisplayThreadFunction()
		{
			TalkToServer oTalkToServer = new TalkToServer();
			string sABDisplayName = oTalkToServer.getAddressBookDisplayValue();
			try
			{
				// If Invoke throws, for example because the form has already closed, the result is
				// dropped.
				this.Invoke(new System.Action(() => ShowABDisplayCallback(sABDisplayName)));
			}
			catch (Exception)
			{

			}
		}

		public void ShowABDisplayCallback(string fn)
		{
			// A null or empty name leaves the current address-book text unchanged.
			if (!String.IsNullOrEmpty(fn))
				textBoxAddressBook.Text = fn;
		}

		/// <summary>
		/// Item 0 is "none" with value 0, and session categories follow, numbered from 1. With
		/// categories Red and Blue, the items are None(0), Red(1), Blue(2), so m_bCategorizing
		/// "Blue" selects index 2. A stored name that no longer exists leaves nothing selected.
		/// </summary>
		public void SetupCategory()
		{
			Microsoft.Office.Interop.Outlook.Categories cats = m_application.Session.Categories;
			this.comboBoxCategoryType.Items.Add(new ComboItem(UtilitiesResString.ResString("OPTION_CATEGORY_ITEM_NONE"), 0));
			int count = 1;
			foreach(Microsoft.Office.Interop.Outlook.Category cat in cats)
            {
				this.comboBoxCategoryType.Items.Add(new ComboItem(cat.Name, count));
				count++;
			}

			for (ushort i = 0; i < this.comboBoxCategoryType.Items.Count; i++)
			{
				ComboItem item = (ComboItem)this.comboBoxCategoryType.Items[i];
				if (item.Name == m_bCategorizing)
				{
					// If setting the index fails, the scan moves on to the next item instead of
					// stopping.
					try
					{
						this.comboBoxCategoryType.SelectedIndex = i;
					}
					catch(Exception)
                    {
						continue;
                    }
					break;
				}
				else if (String.IsNullOrEmpty(m_bCategorizing) && item.intValue == 0)
                {
					try
					{
						this.comboBoxCategoryType.SelectedIndex = i;
					}
					catch (Exception)
					{
						continue;
					}
					break;

				}
			}

		}

		/// <summary>
		/// True only when the server's interface version validates. buttonOk_Click uses it only in
		/// non-OAuth mode.
		/// </summary>
		bool Verify()
		{
			bool bReturn = false;
			TalkToServer tsip = new TalkToServer();
			if (tsip.ValidateInterfaceVersion())
			{
				bReturn = true;
			}
			return bReturn;
		}


		#region Event Handlers

		void buttonReAuth_Click(object sender, EventArgs e)
		{
			Logger.Enter("buttonReAuth_Click");
			TalkToServer tsip = new TalkToServer();
			// Nothing is shown if the server interface check fails.
			if (!tsip.ValidateInterfaceVersion()) return;

			ReAuthDlg reAuthDlg = new ReAuthDlg();
			reAuthDlg.m_sBaseURL = m_sBaseURL;
			reAuthDlg.SetupControls();
			reAuthDlg.ShowDialog();
			if (reAuthDlg.DialogResult == DialogResult.OK)
			{
				string sBaseURL = reAuthDlg.m_sBaseURL;
				bool bIsWinAuth = reAuthDlg.m_bIsWinAuth;

				// The URL is passed by ref, so whatever value comes back is the one stored in the
				// text box and in Options.
				if (tsip.ValidateBaseURL(ref sBaseURL))
				{
					m_sBaseURL = textBoxWebAccessURL.Text = sBaseURL;
					Options.m_sBaseURL = m_sBaseURL;
					Options.m_bOAuth = !bIsWinAuth;

					// The branch follows the auth mode the user just picked in ReAuthDlg.
					if (!Options.m_bOAuth)
					{
						authenticateAddressBook();
					}
					else
					{
						authenticateOAuthClient();
					}
				}
				else
				{
					string sError = string.Format(UtilitiesResString.ResString("URL_CONNECTIVITY_PROBLEM"), sBaseURL);
					MessageBox.Show(sError, UtilitiesResString.ResString("VALRARIA"));
				}
			}
			Logger.Leave("buttonReAuth_Click");
		}

		void authenticateAddressBook()
		{
			Logger.Enter("authenticateAddressBook");

			string sError;
			ArrayList abOids = new ArrayList();
			ArrayList abFns = new ArrayList();

			TalkToServer tsip = new TalkToServer();
			// Options.m_sBaseURL must already be set, since buttonReAuth_Click stores it before
			// calling here.
			if (tsip.ValidateURL(ref Options.m_sBaseURL))
			{
				// State only changes when at least one address book is listed and the user
				// confirms one.
				if (tsip.GetAddressBookList(ref abOids, ref abFns) && abOids.Count > 0)
				{
					AddressBookDlg addressBookDlg = new AddressBookDlg(abOids, abFns);
					addressBookDlg.ShowDialog();
					if (addressBookDlg.DialogResult == DialogResult.OK)
					{
						m_sBaseURL = textBoxWebAccessURL.Text = Options.m_sBaseURL;
						m_sAddressBook = textBoxAddressBook.Text = addressBookDlg.m_sAddressBook;
						// The user ID is stored in upper case. The password is kept and passed to
						// UpdateCreds with no tokens.
						m_sUserID = textBoxUserID.Text = addressBookDlg.m_sUID.ToUpper();
						m_sPassword = addressBookDlg.m_sPWD;
						ShowABDisplay();

						buttonOAuthLogout.Visible = true;
						buttonReAuth.Text = UtilitiesResString.ResString("OPTION_DLG_BUTTON_RE_AUTH");

						Options.UpdateCreds(m_sAddressBook, m_sUserID, m_sPassword, null, null);
					}
				}
				else
				{
					sError = string.Format(UtilitiesResString.ResString("PROBLEM_READING_ADDRESS_BOOKS"), Options.m_sBaseURL);
					MessageBox.Show(sError, UtilitiesResString.ResString("VALRARIA"));
				}
			}
			else
			{
				sError = string.Format(UtilitiesResString.ResString("URL_CONNECTIVITY_PROBLEM_SAAS"), Options.m_sBaseURL);
				MessageBox.Show(sError, UtilitiesResString.ResString("VALRARIA"));
			}

			abOids.Clear();
			abFns.Clear();

			Logger.Leave("authenticateAddressBook");
		}

		void authenticateOAuthClient()
		{
			Logger.Enter("authenticateOAuthClient");

			TalkToServer tsip = new TalkToServer();
			OAuthWrapper oauthWrapper = new OAuthWrapper(Options.m_sOAuthClientID);
			string sError;

			// Retry from the OAuth dialog means the client ID was rejected. Any other non-OK
			// result leaves everything unchanged.
			DialogResult dr = oauthWrapper.ShowDialog();
			switch (dr)
			{
				case DialogResult.OK:

					int error = 0;
					if (!tsip.VerifyOAuthToken(
						Options.m_sOAuthClientID,
						oauthWrapper.m_sOAuthCode,
						oauthWrapper.m_sCodeVerifier,
						ref error,
						ref m_sOAuthAccessToken,
						ref m_sOAuthRefreshToken))
					{
						// Maps VerifyOAuthToken's error code to a message. Codes 0 to 3 have their
						// own texts, and anything else gets a generic one.
						switch (error)
						{
							case 0:
								sError = UtilitiesResString.ResString("URL_CONNECTIVITY_PROBLEM_AUTH");
								break;
							case 1:
								sError = UtilitiesResString.ResString("MSG_OAUTH_BAD_REQUEST");
								break;
							case 2:
								sError = UtilitiesResString.ResString("MSG_OAUTH_UNAUTHORIZED");
								break;
							case 3:
								sError = UtilitiesResString.ResString("USER_LOGIN_DISABLED");
								break;
							default:
								sError = "Unknown error";
								break;
						}
						MessageBox.Show(sError, UtilitiesResString.ResString("VALRARIA"));
					}
					else
					{
						m_sBaseURL = textBoxWebAccessURL.Text = Options.m_sBaseURL;
						m_sUserID = textBoxUserID.Text = oauthWrapper.m_sUID;
						// OAuth logins keep no password.
						m_sPassword = "";

						if (String.IsNullOrEmpty(m_sUserID))
						{
							Data service1 = new Data();
							Uri baseUrl = new Uri(Options.m_sBaseURL);
							UriBuilder oAuthEndpoint = new UriBuilder();
							oAuthEndpoint.Host = baseUrl.Host;
							oAuthEndpoint.Port = baseUrl.Port;
							oAuthEndpoint.Scheme = baseUrl.Scheme;
							service1.Url = new Uri(oAuthEndpoint.Uri, "QuaneTec/Data.svc").ToString();

                            // The request body is {"Token": access token, "User": {"Key": {"UID":
                            // 1}}}, sent as UTF-8 JSON.
                            dynamic o = new JObject(
								new JProperty("Token", m_sOAuthAccessToken),
								new JProperty("User",
									new JObject(
										new JProperty("Key",
											new JObject(
												new JProperty("UID", 1)
											)
										)
									)
								)
							);

							dynamic result = JObject.Parse(Encoding.UTF8.GetString(service1.GetSessionInfo(Encoding.UTF8.GetBytes(o.ToString()))));
							// The user ID is taken from the response only when Code is "0".
							// Otherwise it stays empty.
							if (result.Code == "0")
							{
								textBoxUserID.Text = m_sUserID = (String)result.Data.User.Key.UID;
							}
						}
						m_sAddressBook = textBoxAddressBook.Text = oauthWrapper.m_sAddressBook;
						ShowABDisplay();

						buttonOAuthLogout.Visible = true;
						buttonReAuth.Text = UtilitiesResString.ResString("OPTION_DLG_BUTTON_RE_AUTH");

						// OAuth credentials are saved with a null password.
						Options.UpdateCreds(m_sAddressBook, m_sUserID, null, null, null);
					}
					break;
				case DialogResult.Retry:
					sError = UtilitiesResString.ResString("MSG_OAUTH_INVALID_CLIENTID");
					MessageBox.Show(sError, UtilitiesResString.ResString("VALRARIA"));
					break;
				default:
					break;
			}

			Logger.Leave("authenticateOAuthClient");
		}

		void buttonOk_Click(object sender, EventArgs e)
		{
			Logger.Enter("buttonOK_Click");
			// In non-OAuth mode the form stays open when Verify fails, and none of the values are
			// copied.
			if (Options.m_bOAuth || Verify())
			{
				m_bIncludeAttachment = checkBoxIncludeAttachment.Checked;
				m_bConfirmEmail = checkBoxConfirmEmail.Checked;
				m_bConfirmContact = checkBoxConfirmContact.Checked;
				m_bConfirmSending = checkBoxConfirmSending.Checked;

				m_bShowOnStartup = checkBoxShowAgain.Checked;
				m_nDefaultContactType = ((ComboItem)this.comboBoxContactType.SelectedItem).intValue;

				this.DialogResult = DialogResult.OK;
				this.Close();
			}
			Logger.Leave("buttonOK_Click");
		}

		void buttonCancel_Click(object sender, EventArgs e)
		{
			Logger.Enter("buttonCancel_Click");
			this.DialogResult = DialogResult.Cancel;
			this.Close();
			Logger.Leave("buttonCancel_Click");
		}
		#endregion
		private void comboBoxContactType_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.comboBoxContactType.SelectedIndex == 1)
			{
				bool saveStatus = this.checkBoxConfirmContact.Checked;
				this.checkBoxConfirmContact.Checked = true;
				this.checkBoxConfirmContact.Enabled = false;
				this.m_bConfirmContact = saveStatus;
			}
			else
			{
				this.checkBoxConfirmContact.Checked = this.m_bConfirmContact;
				this.checkBoxConfirmContact.Enabled = true;
			}
		}

		private void buttonOAuthLogout_Click(object sender, EventArgs e)
		{
			Logger.Enter("buttonOAuthLogout_Click");

			// Stored credentials are deleted, and the fields are cleared so the dialog shows the
			// logged-out state that SetupControls would show.
			Options.DeleteCreds();
			textBoxUserID.Text = m_sUserID = "";
			textBoxAddressBook.Text = m_sAddressBook = "";
			m_sPassword = "";
			m_sOAuthRefreshToken = "";

			buttonOAuthLogout.Visible = false;
			buttonReAuth.Text = UtilitiesResString.ResString("OPTION_DLG_BUTTON_AUTH");

			Logger.Leave("buttonOAuthLogout_Click");
		}

		private void comboBoxCategoryType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Value 0 is the "none" item, which is stored as "".
			if (((ComboItem)this.comboBoxCategoryType.SelectedItem).intValue != 0)
            {
				m_bCategorizing = ((ComboItem)this.comboBoxCategoryType.SelectedItem).Name;
			}
			else
           {
				m_bCategorizing = "";
            }

		}

		private void checkBoxConfirmContact_CheckedChanged(object sender, EventArgs e)
		{
			m_bConfirmContact = this.checkBoxConfirmContact.Checked;
		}

		private void checkBoxConfirmSending_CheckedChanged(object sender, EventArgs e)
		{
			this.m_bConfirmSending = this.checkBoxConfirmSending.Checked;
		}

		private void btnSyncOptions_Click(object sender, EventArgs e)
		{
			TalkToServer tsip = new TalkToServer();
			if (!tsip.ValidateInterfaceVersion()) return;

			MaxSyncOptionsDlg maxSyncOptionsDlg = new MaxSyncOptionsDlg();
			// The credentials currently held in this dialog are passed on. If LoadData returns
			// false, the sync dialog is not shown.
			if (!maxSyncOptionsDlg.LoadData(m_sBaseURL, m_sAddressBook, m_sUserID, m_sPassword, m_application))
				return;
			maxSyncOptionsDlg.ShowDialog(this);
		}
		/// <summary>
		/// Replaces the designer texts with resource strings, and runs once from the constructor.
		/// </summary>
		private void custermizeStrings()
		{
			groupBox1.Text = UtilitiesResString.ResString("OPTION_DLG_SETTING");
			labelAddressBook.Text = UtilitiesResString.ResString("OPTION_DLG_LABEL_ADDRESSBOOK");
			labelUserID.Text = UtilitiesResString.ResString("OPTION_DLG_LABEL_USER_ID");
			labelWebAccessURL.Text = UtilitiesResString.ResString("OPTION_DLG_LABEL_URL");
			label4.Text = UtilitiesResString.ResString("OPTION_DLG_LABEL_DEFAULT_CONTACT_TYPE");

			this.checkBoxIncludeAttachment.Text = UtilitiesResString.ResString("OPTION_DLG_CHK_INCLUDE_ATTACHMENT");
			this.checkBoxConfirmContact.Text = UtilitiesResString.ResString("OPTION_DLG_CHK_CONFIRM_CONTACT");
			this.checkBoxConfirmEmail.Text = UtilitiesResString.ResString("OPTION_DLG_CHK_CONFIRM_SAVE_EMAIL");
			this.checkBoxConfirmSending.Text = UtilitiesResString.ResString("OPTION_DLG_CHK_CONFIRM_SENDING_EMAIL");

			checkBoxShowAgain.Text = UtilitiesResString.ResString("OPTION_DLG_CHK_SHOW_WIZARD_EACH_TIME");
			buttonOk.Text = UtilitiesResString.ResString("GEN_BUTTON_OK");
			buttonCancel.Text = UtilitiesResString.ResString("GEN_BUTTON_CANCEL");
			groupBox2.Text = UtilitiesResString.ResString("OPTION_DLG_SYNC_OPTION");
			btnSyncOptions.Text = UtilitiesResString.ResString("OPTION_DLG_SYNC_BUTTON_OPTION");
			label5.Text = UtilitiesResString.ResString("OPTION_DLG_SYNC_LABEL_CONFIG_OPTIONS");
			groupBox3.Text = UtilitiesResString.ResString("OPTION_DLG_SYNC_INTEGRATE_OPTIONS");
			this.Text = UtilitiesResString.ResString("OPTION_DLG_TITLE");
			this.label6.Text = UtilitiesResString.ResString("OPTION_DLG_CATEGORY_LABEL");
		}
	}
}
