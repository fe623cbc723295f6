/*
 * Shows a modal Outlook dialog that lists the address book entries matched to a set of email
 * addresses and collects document properties for saving those emails. The constructor builds the
 * controls, localizes their captions and calls InitData, which searches the server by email, wraps
 * each contact found in a MaxABEntry and fills the owner, read access and category lists. On Load
 * the contact list is rendered as HTML into the embedded browser, with the form itself exposed to
 * the page script, so ticking a box, clicking a name or clicking the create link calls back into
 * the public methods below. The public fields hold the user's choices once OK is accepted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Web;
using System.Collections;
using Microsoft.Office.Interop.Outlook;

namespace BrivoRia
{
    public class SaveEmailDlg : System.Windows.Forms.Form
    {
        /// <summary>
        /// Outlook session, used only by CreateNewABEntry to build and save contact items.
        /// </summary>
        private Microsoft.Office.Interop.Outlook.NameSpace iOutlookSession = null;
        /// <summary>
        /// Parallel to iNames: index i in both lists describes the same address, so iNames needs at
        /// least as many entries as iEmails.
        /// </summary>
        private ArrayList iEmails = null;
        private ArrayList iNames = null;
        private bool hasAttachment = false;
        /// <summary>
        /// Guards hideOwnerCatgory so its fixed layout shrink is applied at most once.
        /// </summary>
        private bool ownerHidden = false;
        /// <summary>
        /// Mirrors chkIncAttach; set from Options in InitData and updated by
        /// chkIncAttach_CheckedChanged.
        /// </summary>
        public bool includAttach = false;
        public string EmailSubject = "";
        public string Description = "";

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.LinkLabel SearchBtn;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.WebBrowser WebBrowserControl;
        private Panel panel1;
        private CheckBox chkIncAttach;
        private GroupBox gboxDocProperties;
        private Label labelCategory;
        private ComboBox comboBoxCategory;
        private Label labelOwner;
        private ComboBox comboBoxOwner;
        private ComboBox comboBoxReadAccess;
        private Label labelReadaccess;
        private RichTextBox richTextBoxDescription;
        private TextBox textBoxName;
        private Label labelDescription;
        private Label labelName;

        /// <summary>
        /// These hold the Value of the ComboboxItem currently chosen in the matching combo box, or
        /// stay empty if the list had no items.
        /// </summary>
        public string SelectedOwner = "";
        public string SelectedReadAccess = "";
        public string SelectedCategory = "";
        public string NameString = "";

        /// <summary>
        /// Every entry the HTML list shows; the order here is the display order, and OK is enabled
        /// only while at least one entry is Enabled.
        /// </summary>
        public List<MaxABEntry> ValrariaContacts = new List<MaxABEntry>();

        /// <summary>
        /// Pairs a contact with the checkbox state shown in the HTML list; Enabled starts true and
        /// is flipped by SwapABEnabledFlag.
        /// </summary>
        public class MaxABEntry
        {
            public ValrariaContact Contact { get; private set; }
            public bool Enabled { get; set; }
            public MaxABEntry(ValrariaContact MaxContact)
            {
                Contact = MaxContact;
                Enabled = true;
            }
        }

        /// <summary>
        /// InitializeComponent must run first because custermizeStrings and InitData write to the
        /// controls it creates. hasAttachment is stored before InitData because InitData reads the
        /// field to set up the attachment checkbox. When several items are selected, the name and
        /// description boxes are disabled, so the Load handler does not fill the name and
        /// btnOk_Click skips the name check. strName is only stored here and copied into the name
        /// box on Load.
        /// </summary>
        public SaveEmailDlg(Microsoft.Office.Interop.Outlook.NameSpace Session, ArrayList emails, ArrayList names, bool hasAttachment, string strName, bool hasMultipleSelections)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            custermizeStrings();
            this.iOutlookSession = Session;
            this.iEmails = emails;
            this.iNames = names;
            this.hasAttachment = hasAttachment;

            InitData(emails);
            if (hasMultipleSelections)
            {
                this.textBoxName.Enabled = false;
                this.richTextBoxDescription.Enabled = false;
            }
            else
            {
                this.textBoxName.Enabled = true;
                this.richTextBoxDescription.Enabled = true;
            }
            if (!String.IsNullOrEmpty(strName))
            {
                this.NameString = strName;
            }
        }
        #region Props
        /// <summary>
        /// Write-only; replaces the localized caption that custermizeStrings gave the group box.
        /// </summary>
        public string GroupTitle
        {
            set { this.groupBox1.Text = value; }
        }
        #endregion Props

        #region Methods
        /// <summary>
        /// Asks the server for contacts matching the addresses, plus the owner, category and read
        /// access choices, all returned through the ref lists. On failure the contact list stays
        /// empty, and DiagnoseFailedCall is left to report the failed call.
        /// </summary>
        private void InitData(ArrayList emails)
        {
            TalkToServer ts = new TalkToServer();
            TalkToServer.SearchClientsHow Type = TalkToServer.SearchClientsHow.ByEmail;
            ArrayList clients = new ArrayList();
            int i;
            ArrayList owners = new ArrayList();
            ArrayList categories = new ArrayList();
            ArrayList readAccess = new ArrayList();
            if (ts.SearchClients(false, false, Type, emails, ref clients, ref owners, ref categories, ref readAccess))
            {
                for (i = 0; i < clients.Count; i++)
                {
                    this.ValrariaContacts.Add(new MaxABEntry((ValrariaContact)clients[i]));
                }
            }
            else
            {
                ts.DiagnoseFailedCall();
            }
            // The contacts are already wrapped in ValrariaContacts, so the raw list is no longer
            // needed.
            clients.Clear();
            // Each owner becomes a combo item, and any item flagged IsSelected becomes the
            // selection, so if several are flagged the last one wins. With none flagged, the first
            // item is selected instead. comboBoxOwner_SelectedIndexChanged keeps SelectedOwner in
            // step with later changes.
            if (owners.Count > 0)
            {
                foreach (ValrariaDocOwner owner in owners)
                {
                    ComboboxItem item = new ComboboxItem();
                    item.Text = owner.OwnerName;
                    item.Value = owner.OwnerValue;
                    this.comboBoxOwner.Items.Add(item);

                    if (owner.IsSelected)
                    {
                        this.comboBoxOwner.SelectedItem = item;
                    }
                }
                if (this.comboBoxOwner.SelectedItem != null)
                {
                    SelectedOwner = ((ComboboxItem)this.comboBoxOwner.SelectedItem).Value;
                }
                else
                {
                    this.comboBoxOwner.SelectedItem = this.comboBoxOwner.Items[0];
                }
            }
            // Same pattern as the owner list: flagged item selected, otherwise the first item.
            if (readAccess.Count > 0)
            {
                foreach (ValrariaDocReadAccess item in readAccess)
                {
                    ComboboxItem ra = new ComboboxItem();
                    ra.Text = item.ReadAccessName;
                    ra.Value = item.ReadAccessValue;
                    this.comboBoxReadAccess.Items.Add(ra);

                    if (item.IsSelected)
                    {
                        this.comboBoxReadAccess.SelectedItem = ra;
                    }
                }
                if (this.comboBoxReadAccess.SelectedItem != null)
                {
                    SelectedReadAccess = ((ComboboxItem)this.comboBoxReadAccess.SelectedItem).Value;
                }
                else
                {
                    this.comboBoxReadAccess.SelectedItem = this.comboBoxReadAccess.Items[0];
                }
            }
            // Unlike the two lists above, the fallback branch here also copies the first item's
            // Value into SelectedCategory directly.
            if (categories.Count > 0)
            {
                foreach (ValrariaDocCategory item in categories)
                {
                    ComboboxItem ct = new ComboboxItem();
                    ct.Text = item.CategoryName;
                    ct.Value = item.CategoryValue;
                    this.comboBoxCategory.Items.Add(ct);

                    if (item.IsSelected)
                    {
                        this.comboBoxCategory.SelectedItem = ct;
                    }
                }
                if (this.comboBoxCategory.SelectedItem != null)
                {
                    SelectedCategory = ((ComboboxItem)this.comboBoxCategory.SelectedItem).Value;
                }
                else
                {
                    this.comboBoxCategory.SelectedItem = this.comboBoxCategory.Items[0];
                    SelectedCategory = ((ComboboxItem)this.comboBoxCategory.SelectedItem).Value;
                }
            }
            // The read access list alone does not keep the properties box visible; with no owners
            // and no categories it is hidden.
            if (owners.Count == 0 && categories.Count == 0)
            {
                hideOwnerCatgory();
            }

            // Without an attachment the checkbox stays unchecked and disabled, and includAttach
            // keeps its default of false.
            if (hasAttachment)
            {
                this.chkIncAttach.Checked = Options.m_bIncludeAttachment;
                includAttach = Options.m_bIncludeAttachment;
            }
            else
            {
                this.chkIncAttach.Enabled = false;
            }
            // Several addresses together with a multi-item selection in the active Outlook
            // explorer disables the attachment option, even if it was enabled above.
            if (emails.Count > 1 && Connect.m_Application.ActiveExplorer().Selection.Count > 1)
            {
                this.chkIncAttach.Enabled = false;
            }
        }
        #endregion Methods

        #region Events

        /// <summary>
        /// Opens the address book search dialog and appends the chosen contacts that are not
        /// already listed, then re-renders the HTML and re-evaluates the OK button. Cancel or a
        /// null selection leaves the list untouched.
        /// </summary>
        private void SearchBtn_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            GetValrariaABEntryDlg dlg = new GetValrariaABEntryDlg(GetValrariaABEntryDlg.SearchEntityType.eABEntry);
            dlg.IgnoreContacts = false;
            dlg.Text = UtilitiesResString.ResString("SEARCH_MAX_AB");
            if (DialogResult.OK == dlg.ShowDialog())
            {
                if (null != dlg.SelectedContact)
                {
                    #region Remove dup keys
                    // Collects the keys of selected contacts that already appear in
                    // ValrariaContacts. For example, if the list holds K1 and the user picks K1
                    // and K2, ContactKeys becomes [K1] and only K2 is added.
                    List<string> ContactKeys = new List<string>();
                    foreach (MaxABEntry entry in this.ValrariaContacts)
                    {
                        foreach (ValrariaContact contact in dlg.SelectedContact)
                        {
                            if (entry.Contact.Key == contact.Key)
                            {
                                ContactKeys.Add(contact.Key);
                            }
                        }
                    }
                    #endregion Remove dup keys

                    foreach (ValrariaContact contact in dlg.SelectedContact)
                    {
                        if (!ContactKeys.Contains(contact.Key))
                        {
                            this.ValrariaContacts.Add(new MaxABEntry(contact));
                        }
                    }
                    WebBrowserControl.DocumentText = RenderContactListToHtml();
                    this.EnableControls();
                }
            }
        }

        /// <summary>
        /// Runs after the constructor, so InitData has already filled ValrariaContacts.
        /// ObjectForScripting is assigned before DocumentText so that the page's window.external
        /// calls reach this form's public methods.
        /// </summary>
        private void SaveEmailDlg_Load(object sender, System.EventArgs e)
        {
            WebBrowserControl.ObjectForScripting = this;
            WebBrowserControl.DocumentText = RenderContactListToHtml();
            this.EnableControls();
            // Text is set by custermizeStrings in the constructor, so these captions match only if
            // Text was changed after construction. In that case the properties box is hidden even
            // when owners or categories exist.
            if (this.Text == UtilitiesResString.ResString("CONFIRM_DIALOG_CAPTION_TASK") || this.Text == UtilitiesResString.ResString("CONFIRM_DIALOG_CAPTION_CASE"))
            {
                hideOwnerCatgory();
            }
            if (this.textBoxName.Enabled && gboxDocProperties.Visible && !string.IsNullOrEmpty(NameString))
            {
                this.textBoxName.Text = NameString;
            }
        }

        /// <summary>
        /// Disposes the browser and the outer group box as the form closes. Any exception from
        /// disposal is caught and ignored, so closing continues.
        /// </summary>
        private void SaveEmailDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                this.WebBrowserControl.Dispose();
                this.groupBox1.Dispose();
                base.Dispose();
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Builds one of two pages. With no contacts it shows a warning naming the addresses, plus
        /// a link that calls CreateNewABEntry. Otherwise it shows one checkbox and one clickable
        /// name per entry.
        /// </summary>
        private string RenderContactListToHtml()
        {
            // For emails ["a@x", "b@y"] and names ["Ann", ""], the loop yields "(a@x - Ann", then
            // ", b@y" with no name because it is empty, and the closing step makes "(a@x - Ann,
            // b@y)".
            if (this.ValrariaContacts.Count == 0)
            {
                string sEmailAddresses = "";
                if (this.iEmails.Count > 0)
                {
                    for (int i = 0; i < this.iEmails.Count; i++)
                    {
                        if (string.IsNullOrEmpty(sEmailAddresses))
                        {
                            sEmailAddresses = "(" + this.iEmails[i];
                            // TrimEnd with an empty char array strips trailing white space, so a
                            // name made only of spaces is left out.
                            if (!string.IsNullOrEmpty(this.iNames[i].ToString()) && this.iNames[i].ToString().TrimEnd(new char[] { }).Length > 0)
                            {
                                sEmailAddresses = sEmailAddresses + " - " + this.iNames[i];
                            }
                        }
                        else
                        {
                            sEmailAddresses = sEmailAddresses + ", " + this.iEmails[i];
                            if (!string.IsNullOrEmpty(this.iNames[i].ToString()) && this.iNames[i].ToString().TrimEnd(new char[] { }).Length > 0)
                            {
                                sEmailAddresses = sEmailAddresses + " - " + this.iNames[i];
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(sEmailAddresses) && sEmailAddresses.Length > 0)
                    {
                        sEmailAddresses = sEmailAddresses.TrimEnd(new char[] { }) + ")";
                    }
                }
                // The localized template is HTML encoded first, and then its two placeholders
                // receive HTML markup: the bold address list and the create link. This keeps that
                // markup from being encoded.
                string sMessage = string.Format(HttpUtility.HtmlEncode(UtilitiesResString.ResString("ABENTRY_NOT_FOUND_WARN")), string.Format(@"<b>{0}</b>", HttpUtility.HtmlEncode(sEmailAddresses)), string.Format(@"<span class=""createnewlink"" onclick=""CreateNewEntry();"" onmouseover=""this.style.textDecoration='underline'"" onmouseout=""this.style.textDecoration='none'"">{0}</span>", HttpUtility.HtmlEncode(UtilitiesResString.ResString("CREATE_NEW"))));
                string sHtml = @"<html><head>

                    <style>
                    .createnewlink
                    {
                    cursor:pointer;
                    color:blue;
                    }
                    .message
                    {
                    font:0.75em arial,sans-serif;
                    }
                    </style>

                    <script>
                    function CreateNewEntry()    
                    {
                        window.external.CreateNewABEntry();
                    }   
                    </script>

                    </head><body><span class=""message"">" + sMessage + @"</span></body></html>";
                return sHtml;
            }

            string sRemerberTheChoice = UtilitiesResString.ResString("REMEMBER_THE_CHOICE");
            string sHtml2 = @"<html><head>

                <style>
                html, body{
                    height:100%;
                    overflow:hidden;
                }
                .max-continer
                {
                    position: relative;
                    height:230px;
                    overflow-y: auto;
                }
                .toptoolbar
                {
                    width:100%;
                    padding: 0px 0px 5px 0px;
                    margin: 0px 0px 5px 0px;
                    border-bottom: 1px solid #ccc;
                }
                .checklink  
                {
                    font:0.75em arial,sans-serif;
                    margin-right: 10px;
                    cursor:pointer;
                    color:blue;
                }
                .ablink
                {
                cursor:pointer;
                font:0.75em arial,sans-serif;
                }
                </style>

                <script>
                function SwapEnabledFlag(sKey)    
                {
                    window.external.SwapABEnabledFlag(sKey);
                }   
                function ShowABEntry(sKey)    
                {
                    window.external.ShowABEntryInWebAccess(sKey);
                } 
                function CheckAll()    
                {
                    var continer = document.getElementById('container');
                    var checkboxes = continer.getElementsByTagName('input');

                    for (var i = 0; i < checkboxes.length; i++) {

                        if (checkboxes[i].type.toUpperCase()=='CHECKBOX'){
                            if(!checkboxes[i].checked){
                                checkboxes[i].click();
                            }
                        }
                    }
                }  
                function UnCheckAll()    
                {
                    var continer = document.getElementById('container');
                    var checkboxes = continer.getElementsByTagName('input');

                    for(var i = 0; i < checkboxes.length; i++) {
                        if (checkboxes[i].type.toUpperCase()=='CHECKBOX'){
                            if(checkboxes[i].checked){
                                checkboxes[i].click();
                            }
                        }
                    }
                }  
                </script>

                </head><body>";

            //Add top toolbar
            if (this.ValrariaContacts.Count > 1)
            {
                // The check all and uncheck all links are shown only for two or more entries.
                // Their script clicks each checkbox whose state differs, so every change still
                // goes through SwapEnabledFlag.
                sHtml2 += @"<div class=""toptoolbar"">";
                sHtml2 += @"<a class=""checklink"" onclick=""UnCheckAll();"" onmouseover=""this.style.textDecoration='underline'"" onmouseout=""this.style.textDecoration='none'"">";
                sHtml2 += string.Format(@"<span>{0}</span></a>", HttpUtility.HtmlEncode(UtilitiesResString.ResString("GEN_UNCHECK_ALL")));
                sHtml2 += @"<a class=""checklink"" onclick=""CheckAll();"" onmouseover=""this.style.textDecoration='underline'"" onmouseout=""this.style.textDecoration='none'"">";
                sHtml2 += string.Format(@"<span>{0}</span></a>", HttpUtility.HtmlEncode(UtilitiesResString.ResString("GEN_CHECK_ALL")));
                sHtml2 += @"</div>";
            }
            sHtml2 += @"<div id=""container"" class=""max-continer"">";
            sHtml2 += "<table>";

            foreach (MaxABEntry entry in this.ValrariaContacts)
            {
                sHtml2 += "<tr><td>";
                // The checked attribute reflects entry.Enabled, so re-rendering keeps the user's
                // choices. The key is embedded in the onclick call and comes back unchanged to
                // SwapABEnabledFlag.
                sHtml2 += string.Format(@"<input type=""checkbox""{0} class=""max-check-box"" onclick=""SwapEnabledFlag('{1}');""> ", entry.Enabled ? @" checked=""checked""" : "", HttpUtility.HtmlEncode(entry.Contact.Key));
                sHtml2 += "</td><td>";
                sHtml2 += string.Format(@"<span title=""{0}"" class=""ablink"" onclick=""ShowABEntry('{1}');"" onmouseover=""this.style.textDecoration='underline'"" onmouseout=""this.style.textDecoration='none'"">{2}</span>", HttpUtility.HtmlEncode(UtilitiesResString.ResString("CLICK_TO_VIEW")), HttpUtility.HtmlEncode(entry.Contact.Key), HttpUtility.HtmlEncode(entry.Contact.DisplayNameWithParent()));
                sHtml2 += "</td></tr>";
            }

            sHtml2 += "</table>";
            sHtml2 += @"</div></body></html>";
            return sHtml2;
        }

        /// <summary>
        /// Replaces every designer caption with a localized resource string; the labels get a ": "
        /// suffix.
        /// </summary>
        private void custermizeStrings() 
        {
            this.groupBox1.Text = UtilitiesResString.ResString("SAVE_EMAIL_TO_AB_DLG_GROUPBOX");
            this.SearchBtn.Text = UtilitiesResString.ResString("SAVE_EMAIL_TO_AB_DLG_BTN_SEARCH");
            this.btnOk.Text = UtilitiesResString.ResString("GEN_BUTTON_OK");
            this.btnCancel.Text = UtilitiesResString.ResString("GEN_BUTTON_CANCEL");
            this.Text = UtilitiesResString.ResString("SAVE_EMAIL_TO_AB_DLG_TITLE");
            this.chkIncAttach.Text = UtilitiesResString.ResString("OPTION_INCLUDE_ATTACHMENT");
            this.gboxDocProperties.Text = UtilitiesResString.ResString("GEN_TXT_DOC_PROPERTIES");
            this.labelName.Text = UtilitiesResString.ResString("GEN_TXT_NAME") + ": ";
            this.labelOwner.Text = UtilitiesResString.ResString("GEN_TXT_OWNER") + ": ";
            this.labelReadaccess.Text = UtilitiesResString.ResString("GEN_TXT_READ_ACCESS") + ": ";
            this.labelCategory.Text = UtilitiesResString.ResString("GEN_TXT_GATEGORY") + ": ";
            this.labelDescription.Text = UtilitiesResString.ResString("GEN_TXT_DSCRIPTION") + ": ";
        }

        /// <summary>
        /// Hides the properties box and the attachment checkbox, then shrinks the layout by fixed
        /// amounts: the group box by 90, the buttons up by 80, the form by 70. With the designer
        /// layout, both buttons move from Y 486 to 406.
        /// </summary>
        private void hideOwnerCatgory()
        {
            // InitData and the Load handler can each call this; the layout shrinks only once.
            if (ownerHidden)
                return;
            ownerHidden = true;
            this.gboxDocProperties.Visible = false;
            this.chkIncAttach.Visible = false;
            // The form shrinks by fixed amounts: the group box by 90, the buttons up by 80, the
            // form by 70.
            this.groupBox1.Height = this.groupBox1.Height - 90;
            Point btnOkLocation = btnOk.Location;
            Point btnCancelLocation = btnCancel.Location;

            Point btnOkNewLocation = new Point(btnOkLocation.X, btnOkLocation.Y - 80);
            Point btnCancelNewLocation = new Point(btnCancelLocation.X, btnOkLocation.Y - 80);

            btnOk.Location = btnOkNewLocation;
            btnCancel.Location = btnCancelNewLocation;

            this.Height -= 70;
        }

        /// <summary>
        /// Enables OK as soon as one entry is Enabled; an empty list or all unchecked entries
        /// disable it.
        /// </summary>
        private void EnableControls()
        {
            foreach (MaxABEntry entry in this.ValrariaContacts)
            {
                if (entry.Enabled)
                {
                    this.btnOk.Enabled = true;
                    return;
                }
            }
            this.btnOk.Enabled = false;
        }

        /// <summary>
        /// Called from the page script when a checkbox is clicked. Only the first entry with a
        /// matching key is toggled, and an unknown key changes nothing.
        /// </summary>
        public void SwapABEnabledFlag(string sKey)
        {
            foreach (MaxABEntry entry in this.ValrariaContacts)
            {
                if (entry.Contact.Key == sKey)
                {
                    entry.Enabled = !entry.Enabled;
                    this.EnableControls();
                    return;
                }
            }
        }
        /// <summary>
        /// Called from the page script. The entry is opened only if its key belongs to a listed
        /// contact.
        /// </summary>
        public void ShowABEntryInWebAccess(string sKey)
        {
            foreach (MaxABEntry entry in this.ValrariaContacts)
            {
                if (entry.Contact.Key == sKey)
                {
                    Utilities.ViewABEntryInValraria(sKey);
                    return;
                }
            }
        }
        /// <summary>
        /// Called from the warning page's create link. It builds an Outlook contact for each
        /// address and name pair and saves it. Each contact saved successfully is added to the
        /// list, then the page is re-rendered and OK re-evaluated. The casts require both lists to
        /// hold strings.
        /// </summary>
        public void CreateNewABEntry()
        {
            ContactSaver ContactSaver = new ContactSaver();
            ValrariaContact savedContact = null;
            for (int i = 0; i < this.iEmails.Count; i++)
            {
                bool boretval = false;
                ContactItem aContact = UtilitiesMakeContactItemFromNameAndAddress.MakeContactItemFromNameAndAddress(this.iOutlookSession, (string)this.iEmails[i], (string)this.iNames[i], ref boretval);
                if (aContact != null)
                {
                    // Set before each save, since this flag is read by SaveContactToValraria.
                    ContactSaver.m_bPopExistsMessage = false;
                    if (ContactSaver.SaveContactToValraria(this.iOutlookSession, aContact, out savedContact))
                    {
                        this.ValrariaContacts.Add(new MaxABEntry(savedContact));
                    }
                }
            }
            WebBrowserControl.DocumentText = RenderContactListToHtml();
            this.EnableControls();
        }

        #endregion Events

        private void chkIncAttach_CheckedChanged(object sender, System.EventArgs e)
        {
            includAttach = this.chkIncAttach.Checked;
        }

        /// <summary>
        /// An empty owner value disables read access. If read access currently holds a non-empty
        /// value it is also reset to the first item, so a read access setting is never left without
        /// an owner.
        /// </summary>
        private void comboBoxOwner_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            SelectedOwner = ((ComboboxItem)this.comboBoxOwner.SelectedItem).Value;
            if (SelectedOwner.Length > 0)
            {
                this.comboBoxReadAccess.Enabled = true;
            }
            else
            {
                this.comboBoxReadAccess.Enabled = false;
                if (this.comboBoxReadAccess.SelectedItem != null && ((ComboboxItem)this.comboBoxReadAccess.SelectedItem).Value.Length > 0)
                {
                    this.comboBoxReadAccess.SelectedItem = this.comboBoxReadAccess.Items[0];
                }
            }
        }

        private void comboBoxCategory_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            SelectedCategory = ((ComboboxItem)this.comboBoxCategory.SelectedItem).Value;
        }

        private void comboBoxReadAccess_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            SelectedReadAccess = ((ComboboxItem)this.comboBoxReadAccess.SelectedItem).Value;
        }

        /// <summary>
        /// btnOk has DialogResult OK in the designer, so the form closes after this handler unless
        /// it sets DialogResult to None.
        /// </summary>
        private void btnOk_Click(object sender, System.EventArgs e)
        {
            string strmessage = "";
            // The description box's MaxLength is 7999, and that limit is quoted in the message.
            if (richTextBoxDescription.TextLength > 7999)
            {
                this.DialogResult = DialogResult.None;
                strmessage = UtilitiesResString.ResString("GEN_TXT_DESCRIPTION_MAXLENGTH") + ": " + this.richTextBoxDescription.MaxLength;
                MessageBox.Show(strmessage, UtilitiesResString.ResString("VALRARIA"));
            }

            // The name is required only when the name box is enabled and the properties box is
            // shown. EmailSubject and Description are copied only in that case and otherwise keep
            // their empty defaults.
            if (this.textBoxName.Enabled == true && gboxDocProperties.Visible)
            {
                if (textBoxName.Text.Length < 1)
                {
                    this.DialogResult = DialogResult.None;
                    strmessage = UtilitiesResString.ResString("GEN_TXT_NAME_MANDATORY");
                    MessageBox.Show(strmessage, UtilitiesResString.ResString("VALRARIA"));
                    return;
                }
                else
                {
                    this.DialogResult = DialogResult.OK;
                    this.EmailSubject = textBoxName.Text;
                    this.Description = this.richTextBoxDescription.Text;
                }
            }

        }
        /// <summary>
        /// Disposes the designer component container before the base form's own cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveEmailDlg));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.gboxDocProperties = new System.Windows.Forms.GroupBox();
            this.richTextBoxDescription = new System.Windows.Forms.RichTextBox();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.labelDescription = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this.comboBoxReadAccess = new System.Windows.Forms.ComboBox();
            this.labelReadaccess = new System.Windows.Forms.Label();
            this.labelCategory = new System.Windows.Forms.Label();
            this.comboBoxCategory = new System.Windows.Forms.ComboBox();
            this.labelOwner = new System.Windows.Forms.Label();
            this.comboBoxOwner = new System.Windows.Forms.ComboBox();
            this.chkIncAttach = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.WebBrowserControl = new System.Windows.Forms.WebBrowser();
            this.SearchBtn = new System.Windows.Forms.LinkLabel();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.gboxDocProperties.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.gboxDocProperties);
            this.groupBox1.Controls.Add(this.chkIncAttach);
            this.groupBox1.Controls.Add(this.panel1);
            this.groupBox1.Controls.Add(this.SearchBtn);
            this.groupBox1.Location = new System.Drawing.Point(13, 13);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(675, 467);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "The selected emails will be saved to the following Address Book entry(s)";
            // 
            // gboxDocProperties
            // 
            this.gboxDocProperties.Controls.Add(this.richTextBoxDescription);
            this.gboxDocProperties.Controls.Add(this.textBoxName);
            this.gboxDocProperties.Controls.Add(this.labelDescription);
            this.gboxDocProperties.Controls.Add(this.labelName);
            this.gboxDocProperties.Controls.Add(this.comboBoxReadAccess);
            this.gboxDocProperties.Controls.Add(this.labelReadaccess);
            this.gboxDocProperties.Controls.Add(this.labelCategory);
            this.gboxDocProperties.Controls.Add(this.comboBoxCategory);
            this.gboxDocProperties.Controls.Add(this.labelOwner);
            this.gboxDocProperties.Controls.Add(this.comboBoxOwner);
            this.gboxDocProperties.Location = new System.Drawing.Point(7, 321);
            this.gboxDocProperties.Name = "gboxDocProperties";
            this.gboxDocProperties.Size = new System.Drawing.Size(662, 140);
            this.gboxDocProperties.TabIndex = 20;
            this.gboxDocProperties.TabStop = false;
            this.gboxDocProperties.Visible = true;
            this.gboxDocProperties.Text = "Document properties";
            // 
            // richTextBoxDescription
            // 
            this.richTextBoxDescription.Location = new System.Drawing.Point(435, 50);
            this.richTextBoxDescription.MaxLength = 7999;
            this.richTextBoxDescription.Name = "richTextBoxDescription";
            this.richTextBoxDescription.Size = new System.Drawing.Size(214, 81);
            this.richTextBoxDescription.TabIndex = 10;
            this.richTextBoxDescription.Text = "";
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(122, 20);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(527, 20);
            this.textBoxName.TabIndex = 8;
            // 
            // labelDescription
            // 
            this.labelDescription.Location = new System.Drawing.Point(330, 53);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(103, 18);
            this.labelDescription.TabIndex = 7;
            this.labelDescription.Text = "Description:";
            this.labelDescription.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelName
            // 
            this.labelName.Location = new System.Drawing.Point(6, 23);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(113, 18);
            this.labelName.TabIndex = 6;
            this.labelName.Text = "Name:";
            this.labelName.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // comboBoxReadAccess
            // 
            this.comboBoxReadAccess.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxReadAccess.FormattingEnabled = true;
            this.comboBoxReadAccess.Location = new System.Drawing.Point(122, 110);
            this.comboBoxReadAccess.Name = "comboBoxReadAccess";
            this.comboBoxReadAccess.Size = new System.Drawing.Size(205, 21);
            this.comboBoxReadAccess.TabIndex = 5;
            this.comboBoxReadAccess.SelectedIndexChanged += new System.EventHandler(this.comboBoxReadAccess_SelectedIndexChanged);
            // 
            // labelReadaccess
            // 
            this.labelReadaccess.Location = new System.Drawing.Point(6, 113);
            this.labelReadaccess.Name = "labelReadaccess";
            this.labelReadaccess.Size = new System.Drawing.Size(113, 18);
            this.labelReadaccess.TabIndex = 4;
            this.labelReadaccess.Text = "Read access:";
            this.labelReadaccess.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelCategory
            // 
            this.labelCategory.Location = new System.Drawing.Point(6, 53);
            this.labelCategory.Name = "labelCategory";
            this.labelCategory.Size = new System.Drawing.Size(113, 18);
            this.labelCategory.TabIndex = 3;
            this.labelCategory.Text = "Category:";
            this.labelCategory.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // comboBoxCategory
            // 
            this.comboBoxCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCategory.FormattingEnabled = true;
            this.comboBoxCategory.Location = new System.Drawing.Point(122, 50);
            this.comboBoxCategory.Name = "comboBoxCategory";
            this.comboBoxCategory.Size = new System.Drawing.Size(205, 21);
            this.comboBoxCategory.TabIndex = 2;
            this.comboBoxCategory.SelectedIndexChanged += new System.EventHandler(this.comboBoxCategory_SelectedIndexChanged);
            // 
            // labelOwner
            // 
            this.labelOwner.Location = new System.Drawing.Point(6, 83);
            this.labelOwner.Name = "labelOwner";
            this.labelOwner.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.labelOwner.Size = new System.Drawing.Size(113, 18);
            this.labelOwner.TabIndex = 1;
            this.labelOwner.Text = "Full access:";
            this.labelOwner.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // comboBoxOwner
            // 
            this.comboBoxOwner.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxOwner.FormattingEnabled = true;
            this.comboBoxOwner.Location = new System.Drawing.Point(122, 80);
            this.comboBoxOwner.Name = "comboBoxOwner";
            this.comboBoxOwner.Size = new System.Drawing.Size(205, 21);
            this.comboBoxOwner.TabIndex = 0;
            this.comboBoxOwner.SelectedIndexChanged += new System.EventHandler(this.comboBoxOwner_SelectedIndexChanged);
            // 
            // chkIncAttach
            // 
            this.chkIncAttach.AutoSize = true;
            this.chkIncAttach.Location = new System.Drawing.Point(16, 298);
            this.chkIncAttach.Name = "chkIncAttach";
            this.chkIncAttach.Size = new System.Drawing.Size(80, 17);
            this.chkIncAttach.TabIndex = 4;
            this.chkIncAttach.Text = "checkBox1";
            this.chkIncAttach.UseVisualStyleBackColor = true;
            this.chkIncAttach.CheckedChanged += new System.EventHandler(this.chkIncAttach_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.WebBrowserControl);
            this.panel1.Location = new System.Drawing.Point(6, 19);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(663, 272);
            this.panel1.TabIndex = 3;
            // 
            // WebBrowserControl
            // 
            this.WebBrowserControl.AllowWebBrowserDrop = false;
            this.WebBrowserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WebBrowserControl.IsWebBrowserContextMenuEnabled = false;
            this.WebBrowserControl.Location = new System.Drawing.Point(0, 0);
            this.WebBrowserControl.MinimumSize = new System.Drawing.Size(20, 20);
            this.WebBrowserControl.Name = "WebBrowserControl";
            this.WebBrowserControl.Size = new System.Drawing.Size(661, 270);
            this.WebBrowserControl.TabIndex = 0;
            this.WebBrowserControl.WebBrowserShortcutsEnabled = false;
            // 
            // SearchBtn
            // 
            this.SearchBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.SearchBtn.ImageAlign = System.Drawing.ContentAlignment.TopRight;
            this.SearchBtn.Location = new System.Drawing.Point(352, 299);
            this.SearchBtn.Name = "SearchBtn";
            this.SearchBtn.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.SearchBtn.Size = new System.Drawing.Size(316, 20);
            this.SearchBtn.TabIndex = 2;
            this.SearchBtn.TabStop = true;
            this.SearchBtn.Text = "Search Address Book entries";
            this.SearchBtn.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.SearchBtn.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.SearchBtn_LinkClicked);

            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(526, 486);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 24);
            this.btnOk.TabIndex = 18;
            this.btnOk.Text = "&OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);

            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(613, 486);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 24);
            this.btnCancel.TabIndex = 19;
            this.btnCancel.Text = "&Cancel";

            // 
            // SaveEmailDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(700, 522);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaveEmailDlg";
            this.Text = "Save Email to Valraria Address Book Entry";
            this.Load += new System.EventHandler(this.SaveEmailDlg_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SaveEmailDlg_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.gboxDocProperties.ResumeLayout(false);
            this.gboxDocProperties.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
