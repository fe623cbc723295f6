/*
 * Shows a dialog that lists the address book leads matched to a set of email addresses and lets
 * the user tick which of them the emails go to, along with a document name, description, owner,
 * read access and attachment choice. The constructor sets the localized captions and calls
 * InitData, which queries the server by email and fills the lead list and both access combo boxes.
 * Load then renders that list as HTML into the embedded browser. Script on the page calls the
 * public callback methods through window.external to toggle entries or create new leads, and the
 * results stay in the public fields once the dialog closes.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;

#endregion

namespace BrivoRia
{
    public partial class SaveEmail2LeadDlg : Form
    {
        #region Internal types

        /// <summary>
        /// Pairs a server lead with the tick state shown in the HTML list; the Enabled flag is what
        /// EnableControls and the checkboxes read.
        /// </summary>
        public class MaxLeadEntry
        {
            public MaxLeadEntry(ValrariaLead MaxLead)
            {
                Lead = MaxLead; 
                // New entries start ticked, so every lead found or created is selected until the
                // user clears it.
                Enabled = true;
            }

            public ValrariaLead Lead { get; private set; }
            public bool Enabled { get; set; }
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Rendered as one checkbox row per entry; the callbacks toggle or append entries here and
        /// then re-render the page.
        /// </summary>
        public List<MaxLeadEntry> ValrariaLeads = new List<MaxLeadEntry>();
        public string EmailSubject = "";
        public string Description = "";
        public string SelectedOwner = "";
        public string SelectedReadAccess = "";
        public string SelectedCategory = "";
        /// <summary>
        /// Write-only; setting it after construction replaces the localized group caption applied
        /// by custermizeStrings.
        /// </summary>
        public string GroupTitle
        {
            set { groupBox1.Text = value; }
        }


        #endregion

        /// <summary>
        /// Kept so CreateNewLeadEntry can build contact items in the same Outlook session.
        /// </summary>
        private NameSpace iOutlookSession;
        /// <summary>
        /// Addresses and display names are parallel lists: index i of iNames is treated as the name
        /// for index i of iEmails, so iNames needs at least as many items.
        /// </summary>
        private ArrayList iEmails;
        private ArrayList iNames;
        private bool hasAttachment;
        /// <summary>
        /// Set only by hideOwner; Load checks it so the same layout shrink is not applied a second
        /// time by hideOwnerCatgory.
        /// </summary>
        private bool ownerHidden;
        /// <summary>
        /// Starts false and only becomes true from Options in InitData or from the checkbox
        /// handler.
        /// </summary>
        public bool includAttach;
        public string NameString = "";

        public SaveEmail2LeadDlg(
            NameSpace Session,
            ArrayList emails,
            ArrayList names,
            bool hasAttachment,
            string strName,
            bool hasMultipleSelections)
        {
            // Captions must be localized after InitializeComponent has created the controls and
            // before InitData, which may hide controls and changes the layout.
            InitializeComponent();
            custermizeStrings();
            iOutlookSession = Session;
            iEmails = emails;
            iNames = names;
            this.hasAttachment = hasAttachment;
            // Runs before the multiple-selection flag is applied, so the server query and combo
            // setup happen whatever that flag is.
            InitData(emails);
            // With several selections the name and description are disabled, which later makes
            // Load skip the name prefill and makes btnOk_Click skip validation and leave
            // EmailSubject and Description unset.
            if (hasMultipleSelections)
            {
                textBoxName.Enabled = false;
                richTextBoxDescription.Enabled = false;
            }
            else
            {
                textBoxName.Enabled = true;
                richTextBoxDescription.Enabled = true;
            }
            // Only a non-empty name is kept; Load copies it into the name box once it knows the
            // box is enabled and visible.
            if (!String.IsNullOrEmpty(strName))
            {
                NameString = strName;
            }
        }

        /// <summary>
        /// Fills ValrariaLeads, the owner and read access combos and the attachment checkbox from
        /// one server search by email address.
        /// </summary>
        void InitData(ArrayList emails)
        {
            TalkToServer talk = new TalkToServer();
            TalkToServer.SearchClientsHow how2Search = TalkToServer.SearchClientsHow.ByEmail;
            ArrayList leadsFound = new ArrayList();
            ArrayList docPropOwners = new ArrayList();
            ArrayList docPropRead = new ArrayList();

            // One call returns three lists through ref parameters: matching leads, owner choices
            // and read access choices.
            if (talk.SearchLeads(how2Search, emails, ref leadsFound, ref docPropOwners, ref docPropRead) == true)
            {
                for (int i = 0; i < leadsFound.Count; ++i)
                    ValrariaLeads.Add(new MaxLeadEntry((ValrariaLead)leadsFound[i]));
            }
            else
            {
                // On failure ValrariaLeads stays empty, so the page will show the not-found
                // message with the create link.
                talk.DiagnoseFailedCall();
            }
            // Only the wrapped entries are kept; the raw result list is not used after this.
            leadsFound.Clear();

            // Init owner combobox  
            if (docPropOwners.Count > 0)
            {
                // Adding items and setting SelectedItem both raise SelectedIndexChanged, so
                // comboBoxOwner_SelectedIndexChanged runs while this loop is still filling the
                // combo, before the read access combo has any items.
                foreach (ValrariaDocOwner owner in docPropOwners)
                {
                    ComboboxItem item = new ComboboxItem();
                    item.Text = owner.OwnerName;
                    item.Value = owner.OwnerValue;
                    comboBoxOwner.Items.Add(item);
                    // If several owners are flagged as selected, the last one flagged wins.
                    if (owner.IsSelected == true)
                        comboBoxOwner.SelectedItem = item;
                }
                if (comboBoxOwner.SelectedItem != null)
                {
                    SelectedOwner = ((ComboboxItem)comboBoxOwner.SelectedItem).Value;
                }
                else
                {
                    // With no flagged owner the first one is chosen; the change event then copies
                    // its value into SelectedOwner.
                    comboBoxOwner.SelectedItem = comboBoxOwner.Items[0];
                }
            }
            // Init read access combobox
            if (docPropRead.Count > 0)
            {
                // Filled after the owner combo, so any read access reset done by the owner handler
                // during owner setup found this combo empty and did nothing.
                foreach (ValrariaDocReadAccess roaccess in docPropRead)
                {
                    ComboboxItem item = new ComboboxItem();
                    item.Text = roaccess.ReadAccessName;
                    item.Value = roaccess.ReadAccessValue;
                    comboBoxReadAccess.Items.Add(item);
                    if (roaccess.IsSelected == true)
                        comboBoxReadAccess.SelectedItem = item;
                }
                if (comboBoxReadAccess.SelectedItem != null)
                {
                    SelectedReadAccess = ((ComboboxItem)comboBoxReadAccess.SelectedItem).Value;
                }
                else
                {
                    // Same fallback as for owners: the first item is chosen and the change event
                    // stores its value in SelectedReadAccess.
                    comboBoxReadAccess.SelectedItem = comboBoxReadAccess.Items[0];
                }
            }

            // Without owner choices the whole document properties group and the attachment
            // checkbox are hidden and the form shrinks.
            if (docPropOwners.Count == 0)
                hideOwner();

            if (hasAttachment)
            {
                // The checkbox and the field both start from the saved option, so includAttach is
                // correct even if the user never touches the box.
                chkIncAttach.Checked = Options.m_bIncludeAttachment;
                includAttach = Options.m_bIncludeAttachment;
            }
            else
            {
                // Without attachments the box is only disabled; includAttach keeps its default of
                // false.
                chkIncAttach.Enabled = false;
            }

            // Checks both the email list passed in and the current Outlook explorer selection; the
            // box is disabled, but includAttach keeps the value copied above.
            if (emails.Count > 1 && Connect.m_Application.ActiveExplorer().Selection.Count > 1)
            {
                chkIncAttach.Enabled = false;
            }
        }

        void SaveEmailDlg_Load(object sender, EventArgs e)
        {
            // Exposing the form as the script object is what lets window.external in the page
            // reach the public callback methods below.
            WebBrowserControl.ObjectForScripting = this;
            WebBrowserControl.DocumentText = RenderLeadListToHtml();
            // Sets the OK button from the current tick states; with no leads found it starts
            // disabled.
            EnableControls();
            // The constructor sets the caption to the dialog title resource, so this branch runs
            // only when Text has been set to the task or case caption before the form loads;
            // ownerHidden prevents a second shrink after hideOwner.
            if (!ownerHidden && (this.Text.Equals(UtilitiesResString.ResString("CONFIRM_DIALOG_CAPTION_TASK")) || this.Text.Equals(UtilitiesResString.ResString("CONFIRM_DIALOG_CAPTION_CASE"))))
            {
                hideOwnerCatgory();
            }

            // The prefill is skipped whenever the name box is disabled or the properties group is
            // hidden.
            if (textBoxName.Enabled && gboxDocProperties.Visible && !String.IsNullOrEmpty(NameString))
            {
                textBoxName.Text = NameString;
            }
        }
        /// <summary>
        /// Hides the document properties group and the attachment box without setting ownerHidden,
        /// then pulls the layout up.
        /// </summary>
        void hideOwnerCatgory()
        {
            gboxDocProperties.Visible = false;
            chkIncAttach.Visible = false;

            // The group box loses 90 pixels, the buttons move up 80 and the form loses 70, which
            // keeps the buttons below the shortened group.
            groupBox1.Height -= 90;

            Point okBT = btnOk.Location;
            Point cancelBT = btnCancel.Location;

            Point okNewPos = new Point(okBT.X, okBT.Y - 80);
            // Both buttons take the OK button's row; with the designer layout that row goes from
            // 486 to 406.
            Point cancelNewPos = new Point(cancelBT.X, okBT.Y - 80);

            btnOk.Location = okNewPos;
            btnCancel.Location = cancelNewPos;

            this.Height -= 70;
        }

        /// <summary>
        /// Same layout shrink as hideOwnerCatgory, but records it in ownerHidden.
        /// </summary>
        void hideOwner()
        {
            ownerHidden = true;
            gboxDocProperties.Visible = false;
            chkIncAttach.Visible = false;
            
            groupBox1.Height -= 90;
            
            Point okBT = btnOk.Location;
            Point cancelBT = btnCancel.Location;

            Point okNewPos = new Point(okBT.X, okBT.Y - 80);
            Point cancelNewPos = new Point(cancelBT.X, okBT.Y - 80);

            btnOk.Location = okNewPos;
            btnCancel.Location = cancelNewPos;

            this.Height -= 70;
        }


        /// <summary>
        /// The OK button is enabled as soon as any entry is ticked and disabled when none are or
        /// the list is empty.
        /// </summary>
        void EnableControls()
        {
            foreach (MaxLeadEntry leadEntry in ValrariaLeads)
            {
                if (leadEntry.Enabled == true)
                {
                    btnOk.Enabled = true;
                    return;
                }
            }
            btnOk.Enabled = false;
        }

        #region Public Callback methods (called from Web Access)

        /// <summary>
        /// Called from each checkbox's onclick; it flips the first entry whose key matches and does
        /// nothing when no key matches.
        /// </summary>
        public void SwapLeadEnabledFlag(string sKey)
        {
            foreach (MaxLeadEntry leadEntry in ValrariaLeads)
            {
                if (leadEntry.Lead.Key == sKey)
                {
                    leadEntry.Enabled = !leadEntry.Enabled;
                    // Re-checked after every flip, so clearing the last tick disables OK at once.
                    EnableControls();
                    return;
                }
            }
        }

        /// <summary>
        /// Opens the entry only when the key belongs to one of the listed leads, so keys that are
        /// not in the list are ignored.
        /// </summary>
        public void ShowLeadEntryInWebAccess(string sKey)
        {
            foreach (MaxLeadEntry leadEntry in ValrariaLeads)
            {
                if (leadEntry.Lead.Key == sKey)
                {
                    Utilities.ViewABEntryInValraria(sKey);
                    return;
                }
            }
        }

        /// <summary>
        /// Called from the page's create link when no leads matched; tries to create one lead for
        /// each email address.
        /// </summary>
        public void CreateNewLeadEntry()
        {
            LeadSaver leadSaver = new LeadSaver();
            ValrariaLead newLead = null;
            for (int i = 0; i < iEmails.Count; ++i)
            {
                // Filled in by reference by the helper; its value is not used here.
                bool HGNPaddedResult = false;
                // Make it a bogus outlook contact item to get the address book add dlg to fill in.
                ContactItem oContact = UtilitiesMakeContactItemFromNameAndAddress.MakeContactItemFromNameAndAddress(iOutlookSession, (string)iEmails[i], (string)iNames[i], ref HGNPaddedResult);
                // Addresses for which no contact item could be built are skipped.
                if (oContact != null)
                {
                    // Clearing the flag before each save asks the saver not to show its
                    // already-exists message.
                    leadSaver.m_bPopExistsMessage = false;
                    if (leadSaver.SaveLeadToValraria(iOutlookSession, oContact, out newLead))
                    {
                        ValrariaLeads.Add(new MaxLeadEntry(newLead));
                    }
                }
            }
            // Re-rendering after the loop switches the page to the checkbox table as soon as at
            // least one lead was created.
            WebBrowserControl.DocumentText = RenderLeadListToHtml();
            EnableControls();
        }
        #endregion        
        
        #region Render HTML methods
        /// <summary>
        /// Returns one of two pages: a not-found message with a create link when the list is empty,
        /// or a table of checkboxes bound to the lead keys.
        /// </summary>
        private string RenderLeadListToHtml()
        {
            // Sometimes there is no Valraria Contact associated with an email
            // In such situtions we will give the user the option to create a new lead contact in Valraria
            if (ValrariaLeads.Count == 0)
            {
                string sender = "";
                if(iEmails.Count>0)
                {
                    // Builds a single bracketed list of addresses, each followed by its name when
                    // that name is not blank; for addresses a@x and b@y with names Ann and an
                    // empty string, the result is (a@x - Ann, b@y).
                    for (int i = 0; i < iEmails.Count; i++)
                    {
                        if (String.IsNullOrEmpty(sender))
                        {
                            sender = "(" + iEmails[i];
                            // iNames[i].ToString() is called directly, so every name entry must be
                            // non-null.
                            if (!string.IsNullOrEmpty(iNames[i].ToString()) && iNames[i].ToString().TrimEnd().Length > 0)
                                sender += " - " + iNames[i];
                        }
                        else
                        {
                            sender += ", " + iEmails[i];
                            if (!string.IsNullOrEmpty(iNames[i].ToString()) && iNames[i].ToString().TrimEnd().Length > 0)
                                sender += " - " + iNames[i];
                        }    
                    }
                    if (!String.IsNullOrEmpty(sender) && sender.Length > 0)
                        sender = sender.TrimEnd() + ")";
                }
                // The resource text is HTML-encoded before String.Format, so its {0} and {1}
                // placeholders survive encoding while the bold sender and the link markup inserted
                // into them stay unescaped; the sender text itself is encoded on its own.
                string strMessage = String.Format(HttpUtility.HtmlEncode(
                        UtilitiesResString.ResString("LEAD_NOT_FOUND_WARN")),
                        String.Format("<b>{0}</b>", HttpUtility.HtmlEncode(sender)),
                        String.Format("<span class=\"createnewlink\" onclick=\"CreateNewEntry();\" onmouseover=\"this.style.textDecoration='underline'\" onmouseout=\"this.style.textDecoration='none'\">{0}</span>",
                            HttpUtility.HtmlEncode(UtilitiesResString.ResString("CREATE_NEW"))));

                // The CreateNewEntry script calls CreateNewLeadEntry on the form through
                // window.external.
                return
                    "<html><head>\r\n" +
                    "\r\n" +
                        "                    <style>\r\n" +
                        "                    .createnewlink\r\n" +
                        "                    {\r\n" +
                        "                    cursor:pointer;\r\n" +
                        "                    color:blue;\r\n" +
                        "                    }\r\n" +
                        "                    .message\r\n" +
                        "                    {\r\n" +
                        "                    font:0.75em arial,sans-serif;\r\n" +
                        "                    }\r\n" +
                        "                    </style>\r\n" +
                        "\r\n" +
                        "                    <script>\r\n" +
                        "                    function CreateNewEntry()    \r\n" +
                        "                    {\r\n" +
                        "                        window.external.CreateNewLeadEntry();\r\n" +
                        "                    }   \r\n" +
                        "                    </script>\r\n" +
                        "\r\n" +
                        "                    </head><body><span class=\"message\">" + strMessage + "</span></body></html>";
            }



            // CheckAll and UnCheckAll click each box whose state differs instead of setting
            // checked, so each click runs SwapEnabledFlag and the Enabled flags in C# stay in step
            // with the page.
            string html =
                            "<html><head>\r\n" +
                            "\r\n" +
                                "                <style>\r\n" +
                                "                html, body{\r\n" +
                                "                    height:100%;\r\n" +
                                "                    overflow:hidden;\r\n" +
                                "                }\r\n" +
                                "                .max-continer\r\n" +
                                "                {\r\n" +
                                "                    position: relative;\r\n" +
                                "                    height:230px;\r\n" +
                                "                    overflow-y: auto;\r\n" +
                                "                }\r\n" +
                                "                .toptoolbar\r\n" +
                                "                {\r\n" +
                                "                    width:100%;\r\n" +
                                "                    padding: 0px 0px 5px 0px;\r\n" +
                                "                    margin: 0px 0px 5px 0px;\r\n" +
                                "                    border-bottom: 1px solid #ccc;\r\n" +
                                "                }\r\n" +
                                "                .checklink  \r\n" +
                                "                {\r\n" +
                                "                    font:0.75em arial,sans-serif;\r\n" +
                                "                    margin-right: 10px;\r\n" +
                                "                    cursor:pointer;\r\n" +
                                "                    color:blue;\r\n" +
                                "                }\r\n" +
                                "                .leadlink\r\n" +
                                "                {\r\n" +
                                "                cursor:pointer;\r\n" +
                                "                font:0.75em arial,sans-serif;\r\n" +
                                "                }\r\n" +
                                "                </style>\r\n" +
                                "\r\n" +
                                "                <script>\r\n" +
                                "                function SwapEnabledFlag(sKey)    \r\n" +
                                "                {\r\n" +
                                "                    window.external.SwapLeadEnabledFlag(sKey);\r\n" +
                                "                }   \r\n" +
                                "                function ShowLeadEntry(sKey)    \r\n" +
                                "                {\r\n" +
                                "                    window.external.ShowABEntryInWebAccess(sKey);\r\n" +
                                "                } \r\n" +
                                "                function CheckAll()    \r\n" +
                                "                {\r\n" +
                                "                    var continer = document.getElementById('container');\r\n" +
                                "                    var checkboxes = continer.getElementsByTagName('input');\r\n" +
                                "\r\n" +
                                "                    for (var i = 0; i < checkboxes.length; i++) {\r\n" +
                                "\r\n" +
                                "                        if (checkboxes[i].type.toUpperCase()=='CHECKBOX'){\r\n" +
                                "                            if(!checkboxes[i].checked){\r\n" +
                                "                                checkboxes[i].click();\r\n" +
                                "                            }\r\n" +
                                "                        }\r\n" +
                                "                    }\r\n" +
                                "                }  \r\n" +
                                "                function UnCheckAll()    \r\n" +
                                "                {\r\n" +
                                "                    var continer = document.getElementById('container');\r\n" +
                                "                    var checkboxes = continer.getElementsByTagName('input');\r\n" +
                                "\r\n" +
                                "                    for(var i = 0; i < checkboxes.length; i++) {\r\n" +
                                "                        if (checkboxes[i].type.toUpperCase()=='CHECKBOX'){\r\n" +
                                "                            if(checkboxes[i].checked){\r\n" +
                                "                                checkboxes[i].click();\r\n" +
                                "                            }\r\n" +
                                "                        }\r\n" +
                                "                    }\r\n" +
                                "                }  \r\n" +
                                "                </script>\r\n" +
                                "\r\n" +
                                "                </head><body>";


            // The check all and uncheck all links only appear when there are at least two leads.
            if (ValrariaLeads.Count > 1)
            {
                html += "<div class=\"toptoolbar\">";
                html +=
                "<a class=\"checklink\" onclick=\"UnCheckAll();\" onmouseover=\"this.style.textDecoration='underline'\" onmouseout=\"this.style.textDecoration='none'\">";
                html += String.Format("<span>{0}</span></a>",
                                                   HttpUtility.HtmlEncode(UtilitiesResString.ResString("GEN_UNCHECK_ALL")));

                html +=
                 "<a class=\"checklink\" onclick=\"CheckAll();\" onmouseover=\"this.style.textDecoration='underline'\" onmouseout=\"this.style.textDecoration='none'\">";
                html += String.Format("<span>{0}</span></a>",
                                                  HttpUtility.HtmlEncode(UtilitiesResString.ResString("GEN_CHECK_ALL")));

                html += "</div>";
            }
            // The container keeps the id the scripts look up, and its fixed 230 pixel height with
            // vertical scrolling fits the list inside the 272 pixel browser panel.
            html += "<div id=\"container\" class=\"max-continer\"><table>";

            // Populate HTML table with the Max Lead entries
            foreach (MaxLeadEntry leadEntry in ValrariaLeads)
            {
                html += "<tr><td>";
                // The key is HTML-encoded and placed in single quotes as the argument to
                // SwapEnabledFlag; the checked attribute mirrors the entry's Enabled flag.
                html +=
                    String.Format(
                        "<input type=\"checkbox\"{0} onclick=\"SwapEnabledFlag('{1}');\" style=\"position:relative;top:-0.35em; \"> ",
                        (leadEntry.Enabled) ? " checked=\"checked\"" : "", HttpUtility.HtmlEncode(leadEntry.Lead.Key));
                html += "</td><td>";
                // Each row shows the display name on one line and the status, owner and source
                // line below it, with a tooltip taken from a resource string.
                html +=
                    String.Format("<span title=\"{0}\" class=\"leadlink\">{1}<br/>{2}</span>",
                                  HttpUtility.HtmlEncode(UtilitiesResString.ResString("CLICK_TO_VIEW")),
                                  HttpUtility.HtmlEncode(leadEntry.Lead.DisplayName()),
                                  HttpUtility.HtmlEncode(leadEntry.Lead.DisplayStatusOwnerSource()));
                html += "</td></tr>";
            }
            html += "</table></div></body></html>";
            return html;
        }

        /// <summary>
        /// Replaces the designer captions with resource strings; the label texts get a colon and a
        /// space appended.
        /// </summary>
        private void custermizeStrings()
        {
            //Group Box
            groupBox1.Text = UtilitiesResString.ResString("SAVE_EMAIL_TO_LEAD_DLG_GROUPBOX");

            //btnOK
            btnOk.Text = UtilitiesResString.ResString("GEN_BUTTON_OK");

            //btnCancel
            btnCancel.Text = UtilitiesResString.ResString("GEN_BUTTON_CANCEL");

            //Main Dlg
            Text = UtilitiesResString.ResString("SAVE_EMAIL_TO_LEAD_DLG_TITLE");

            //checkBoxIncAttach
            this.chkIncAttach.Text = UtilitiesResString.ResString("OPTION_INCLUDE_ATTACHMENT");

            //gboxDocProperties
            this.gboxDocProperties.Text = UtilitiesResString.ResString("GEN_TXT_DOC_PROPERTIES");
            this.labelName.Text = UtilitiesResString.ResString("GEN_TXT_NAME") + ": ";
            this.labelOwner.Text = UtilitiesResString.ResString("GEN_TXT_OWNER") + ": ";
            this.labelReadaccess.Text = UtilitiesResString.ResString("GEN_TXT_READ_ACCESS") + ": ";
            this.labelDescription.Text = UtilitiesResString.ResString("GEN_TXT_DSCRIPTION") + ": ";
        }

        /* Controls events Handler */
        private void chkIncAttach_CheckedChanged(object sender, EventArgs e)
        {
            includAttach = chkIncAttach.Checked;
        }

        /// <summary>
        /// Runs for user choices and for programmatic selections made in InitData; an owner with an
        /// empty value disables the read access combo.
        /// </summary>
        private void comboBoxOwner_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectedOwner = ((ComboboxItem)comboBoxOwner.SelectedItem).Value;
            if (SelectedOwner.Length > 0)
            {
                comboBoxReadAccess.Enabled = true;
            }
            else
            {
                comboBoxReadAccess.Enabled = false;
                // When read access is being disabled and its current choice has a non-empty value,
                // it falls back to the first item, which raises the read access change event and
                // updates SelectedReadAccess.
                if (comboBoxReadAccess.SelectedItem != null && ((ComboboxItem)comboBoxReadAccess.SelectedItem).Value.Length > 0)
                {
                    comboBoxReadAccess.SelectedItem = comboBoxReadAccess.Items[0];
                }
            }
        }

        private void comboBoxReadAccess_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The value is copied each time the selection changes, including the programmatic
            // selections made in InitData.
            SelectedReadAccess = ((ComboboxItem)comboBoxReadAccess.SelectedItem).Value;
        }

        /// <summary>
        /// The OK button's DialogResult closes the form after this handler unless DialogResult is
        /// set to None here.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            string validationMessage = "";
            // The limit matches the MaxLength of 7999 set on the description box, and that
            // MaxLength is the number shown in the message.
            if(richTextBoxDescription.TextLength > 7999)
            {
                DialogResult = DialogResult.None;
                validationMessage = UtilitiesResString.ResString("GEN_TXT_DESCRIPTION_MAXLENGTH") + ": " + richTextBoxDescription.MaxLength;
                MessageBox.Show(validationMessage, UtilitiesResString.ResString("VALRARIA"));
            }

            // Validation and copying only apply when the name box is enabled and the properties
            // group is shown; otherwise EmailSubject and Description keep their current values,
            // empty by default.
            if (textBoxName.Enabled == true && gboxDocProperties.Visible == true)
            {
                if (textBoxName.Text.Length < 1)
                {
                    DialogResult = DialogResult.None;
                    validationMessage = UtilitiesResString.ResString("GEN_TXT_NAME_MANDATORY");
                    MessageBox.Show(validationMessage, UtilitiesResString.ResString("VALRARIA"));                    
                    return; //prevent the dialog from closing until Name is not empty
                }
                
                // An empty name has already returned with None, so a non-empty name reaches this
                // line and the subject and description are copied from the boxes.
                DialogResult = DialogResult.OK;
                EmailSubject = textBoxName.Text;
                Description = richTextBoxDescription.Text;
            }
        }
        #endregion
    }
}
