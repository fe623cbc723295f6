/*
 * Shows the cases that the selected emails can be saved to, and collects the document properties
 * to save with them. The constructor localizes the controls and calls InitData, which asks the
 * server for cases matching the emails, sorts them and fills the owner, read-access and category
 * lists. On Load the cases are rendered as HTML into the WebBrowser, with the form set as the
 * page's script object, so each checkbox click calls SwapOppEnabledFlag and then EnableControls
 * decides whether OK is enabled. The search link adds more cases and renders the page again. The
 * choices are left in public fields such as ValrariaCases, EmailSubject, Description, the Selected
 * values and includAttach.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

using Microsoft.Office.Interop.Outlook;
using System.Globalization;

namespace BrivoRia
{
    public partial class SaveEmail2CSCaseDlg : System.Windows.Forms.Form
    {
        private Microsoft.Office.Interop.Outlook.NameSpace iOutlookSession;

        /// <summary>
        /// The cases listed in the page; each entry's Enabled flag mirrors its checkbox. OK is
        /// enabled only while at least one entry is enabled.
        /// </summary>
        public List<MaxCaseEntry> ValrariaCases = new List<MaxCaseEntry>();

        /// <summary>
        /// Decides in InitData whether the include-attachment checkbox can be used at all.
        /// </summary>
        private bool hasAttachment;
        /// <summary>
        /// Mirrors the attachment checkbox; stays false unless hasAttachment lets InitData copy the
        /// stored option into it.
        /// </summary>
        public bool includAttach;
        /// <summary>
        /// Kept only to list the addresses in the message shown when no case matches.
        /// </summary>
        System.Collections.ArrayList iEmails;

        /// <summary>
        /// EmailSubject and Description are set only in btnOk_Click, and only when the name box is
        /// enabled and the properties group is visible; otherwise they stay empty.
        /// </summary>
        public string EmailSubject = "";
        public string Description = "";
        /// <summary>
        /// Each of these three holds the Value of the item chosen in its combo box; the combo
        /// handlers keep them updated, including while InitData selects items.
        /// </summary>
        public string SelectedOwner = "";
        public string SelectedCategory = "";
        public string SelectedReadAccess = "";

        /// <summary>
        /// Initial name text, copied into textBoxName on Load only when that box is enabled and the
        /// properties group is visible.
        /// </summary>
        public string NameString = "";

        //ctor
        public SaveEmail2CSCaseDlg(Microsoft.Office.Interop.Outlook.NameSpace Session, System.Collections.ArrayList emails, bool hasAttachment, string strName, bool HasMultipleSelects)
        {
            // Controls must exist before custermizeStrings and InitData write to them.
            InitializeComponent();
            custermizeStrings();
            iEmails = emails;
            iOutlookSession = Session;
            // Must be stored before InitData, which reads it to set up the attachment checkbox.
            this.hasAttachment = hasAttachment;
            InitData(emails);


            // With several items selected, name and description are disabled, so btnOk_Click skips
            // the name check and leaves EmailSubject and Description empty.
            if (HasMultipleSelects)
            {
                textBoxName.Enabled = false;
                richTextBoxDescription.Enabled = false;
            }
            else
            {
                textBoxName.Enabled = true;
                richTextBoxDescription.Enabled = true;
            }

            if (!String.IsNullOrEmpty(strName))
            {
                NameString = strName;
            }
        }

        private void InitData(ArrayList emails)
        {
            TalkToServer objServer = new TalkToServer();

            // Cases are looked up by the email addresses passed in.
            TalkToServer.SearchClientsHow nSearchWghere = TalkToServer.SearchClientsHow.ByEmail;

            // ask the server for the cases of the given email addresses
            ArrayList aOpenedCSCases = new ArrayList();
            ArrayList aDocOwners = new ArrayList();
            ArrayList aDocCategorys = new ArrayList();
            ArrayList aDocReadAccess = new ArrayList();
            // The call fills all four lists through ref. On failure no case is added, but the
            // combo sections below still run on whatever the lists hold.
            if (objServer.SearchClientCases(false, false, nSearchWghere, emails, "0", ref aOpenedCSCases, ref aDocOwners, ref aDocCategorys, ref aDocReadAccess))
            {
                //sort results
                aOpenedCSCases.Sort(new ValrariaCaseComparer());

                // put all records
                for (int i = 0; i < aOpenedCSCases.Count; i++)
                {                    
                    // Cases from the server start unchecked because MaxCaseEntry sets Enabled to
                    // false, so OK stays disabled until the user checks one.
                    ValrariaCases.Add(new MaxCaseEntry((ValrariaCSCase)aOpenedCSCases[i]));
                }
            }
            else
            {
                objServer.DiagnoseFailedCall();
            }

            //free memory
            aOpenedCSCases.Clear();
            //---Load ValrariaDocOwners
            if (aDocOwners.Count > 0)
            {
                // Each item flagged IsSelected replaces the previous selection, so the last
                // flagged one wins. Setting SelectedItem fires comboBoxOwner_SelectedIndexChanged,
                // which also enables or disables the read-access combo before that combo has any
                // items.
                foreach (ValrariaDocOwner owner in aDocOwners)
                {
                    ComboboxItem item = new ComboboxItem();
                    item.Text = owner.OwnerName;
                    item.Value = owner.OwnerValue;
                    comboBoxOwner.Items.Add(item);

                    if (owner.IsSelected)
                    {
                        comboBoxOwner.SelectedItem = item;
                    }
                }
                if (comboBoxOwner.SelectedItem != null)
                {
                    SelectedOwner = ((ComboboxItem)comboBoxOwner.SelectedItem).Value;
                }
                else
                {
                    // Falls back to the first owner; the change handler then sets SelectedOwner.
                    comboBoxOwner.SelectedItem = comboBoxOwner.Items[0];
                }
            }

            //---Load ValrariaAppReadAccess
            if (aDocReadAccess.Count > 0)
            {
                // Same pattern as the owners: the last flagged item wins, otherwise the first item
                // is selected and the change handler records its value.
                foreach (ValrariaDocReadAccess readAccess in aDocReadAccess)
                {
                    ComboboxItem item = new ComboboxItem();
                    item.Text = readAccess.ReadAccessName;
                    item.Value = readAccess.ReadAccessValue;
                    comboBoxReadAccess.Items.Add(item);

                    if (readAccess.IsSelected)
                    {
                        comboBoxReadAccess.SelectedItem = item;
                    }
                }
                if (comboBoxReadAccess.SelectedItem != null)
                {
                    SelectedReadAccess = ((ComboboxItem)comboBoxReadAccess.SelectedItem).Value;
                }
                else
                {
                    comboBoxReadAccess.SelectedItem = comboBoxReadAccess.Items[0];
                }
            }

            //---Load ValrariaDocCategorys
            if (aDocCategorys.Count > 0)
            {
                // Same pattern again; here the fallback also sets SelectedCategory directly.
                foreach (ValrariaDocCategory category in aDocCategorys)
                {
                    ComboboxItem item = new ComboboxItem();
                    item.Text = category.CategoryName;
                    item.Value = category.CategoryValue;
                    comboBoxCategory.Items.Add(item);

                    if (category.IsSelected)
                    {
                        comboBoxCategory.SelectedItem = item;
                    }
                }
                if (comboBoxCategory.SelectedItem != null)
                {
                    SelectedCategory = ((ComboboxItem)comboBoxCategory.SelectedItem).Value;
                }
                else
                {
                    comboBoxCategory.SelectedItem = comboBoxCategory.Items[0];
                    SelectedCategory = ((ComboboxItem)comboBoxCategory.SelectedItem).Value;
                }
            }

            // The group is hidden only when there are no owners and no categories; read-access
            // entries alone do not keep it visible. A hidden group also turns off the name check
            // in btnOk_Click.
            if (aDocOwners.Count == 0 && aDocCategorys.Count == 0)
            {
                gboxDocProperties.Visible = false;
            }

            //---Set attachment info
            if (hasAttachment)
            {
                // Setting Checked fires chkIncAttach_CheckedChanged when the value changes;
                // includAttach is also set directly so it is right even when no change happens.
                chkIncAttach.Checked = Options.m_bIncludeAttachment;
                includAttach = Options.m_bIncludeAttachment;
            }
            else
                chkIncAttach.Enabled = false;

            // With more than one email and more than one item selected in the active explorer, the
            // checkbox is disabled. includAttach keeps the value it already has.
            if (emails.Count>1 && Connect.m_Application.ActiveExplorer().Selection.Count>1)
            {
                chkIncAttach.Enabled = false;   
            }
        }

        //------EVENTS HANDLERS

        //---Search button event handler
        private void SearchBtn_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // find cases in valraria
            GetValrariaABEntryDlg objABDlg = new GetValrariaABEntryDlg(GetValrariaABEntryDlg.SearchEntityType.eCSCase);
            // The search dialog returns a list of cases in SelectedCase.
            objABDlg.IgnoreContacts = false;
            if (System.Windows.Forms.DialogResult.OK == objABDlg.ShowDialog() && objABDlg.SelectedCase != null)
            {
                // Collects the keys of picked cases that are already in the list, by comparing
                // every listed case with every picked case.
                List<string> Keys = new List<string>();
                foreach(var c in ValrariaCases)
                {
                    foreach(var s in objABDlg.SelectedCase)
                    {
                        if(c.Case.Key == s.Key)
                        {
                            Keys.Add(s.Key);
                        }
                    }
                }
                //check if key already exit or not
                foreach (ValrariaCSCase selCase in objABDlg.SelectedCase)
                {
                    // Only picked cases that are not already listed are added. They start checked,
                    // so OK can be enabled at once.
                    if(!Keys.Contains(selCase.Key))
                    {
                        MaxCaseEntry newcase = new MaxCaseEntry(selCase);
                        newcase.Enabled = true;
                        ValrariaCases.Add(newcase);
                    }
                }

                // Rendering again keeps earlier choices, because each checkbox is written from its
                // entry's Enabled flag.
                WebBrowserControl.DocumentText = RenderCasesListToHtml();
                EnableControls();
            }
        }

        private void SaveEmail2CSCaseDlg_Load(object sender, EventArgs e)
        {
            // Exposes this form's public methods to the page as window.external, which
            // SwapEnabledFlag in the rendered script calls. It is set before the page is loaded.
            WebBrowserControl.ObjectForScripting = this;
            WebBrowserControl.DocumentText = RenderCasesListToHtml();

            EnableControls();

            // Both conditions match the name check in btnOk_Click, so the name is filled in only
            // when that check applies.
            if (textBoxName.Enabled && gboxDocProperties.Visible && !String.IsNullOrEmpty(NameString))
            {
                textBoxName.Text = NameString;
            }
        }

        /// <summary>
        /// OK is enabled as soon as one enabled entry is found; an empty list leaves it disabled.
        /// </summary>
        private void EnableControls()
        {
            //OK button initial state
            foreach (MaxCaseEntry oEntry in ValrariaCases)
            {
                if (oEntry.Enabled)
                {
                    btnOk.Enabled = true;
                    return;
                }
            }
            btnOk.Enabled = false;
        }

        //user clicked an Enabled checkbox
        public void SwapOppEnabledFlag(string sKey)
        {
            // Called from the page script with a case key. The first entry with that key is
            // toggled and OK is re-evaluated; an unknown key changes nothing.
            foreach (MaxCaseEntry oEntry in ValrariaCases)
            {
                if (oEntry.Case.Key == sKey)
                {
                    oEntry.Enabled = !oEntry.Enabled;
                    EnableControls();
                    return;
                }
            }
        }

        /// <summary>
        /// Builds the whole page as one string: a warning when there are no cases, otherwise
        /// toolbar, script and one table row per case.
        /// </summary>
        private String RenderCasesListToHtml()
        {
            //---No cases found
            if (ValrariaCases.Count == 0)
            {
                // Joins the addresses as "(A, B)" for two entries A and B; with no emails the
                // string stays empty.
                String emails = "";
                if (iEmails.Count > 0)
                {
                    for (int i = 0; i < iEmails.Count; i++)
                    {
                        if (String.IsNullOrEmpty(emails))
                            emails = "(" + iEmails[i];
                        else
                            emails = emails + ", " + iEmails[i];
                    }
                    if (!String.IsNullOrEmpty(emails) && emails.Length > 0)
                    {
                        emails = emails.TrimEnd(null) + ")";
                    }
                }
                // The resource text is HTML-encoded first and then used as the format, so the
                // added <b> tags stay markup while the addresses inside them are encoded.
                return @"<html><head>

                <style>
                .message
                {
                font:0.75em arial,sans-serif;
                }
                </style>

                </head><body><span class=""message"">" + String.Format(System.Web.HttpUtility.HtmlEncode(UtilitiesResString.ResString("CASE_NOT_FOUND_WARN")), String.Format(@"<b>{0}</b>", System.Web.HttpUtility.HtmlEncode(emails))) + "</body></html>";
            }

            //---Process values
            String theHtmlPage = @"<html><head>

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
                .oppinfo
                {
                font:0.75em arial,sans-serif;
                }
                </style>

                <script>
                function SwapEnabledFlag(sKey)    
                {
                    window.external.SwapOppEnabledFlag(sKey);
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

            // The check-all and uncheck-all links are rendered only when there is more than one
            // case. Their script clicks each checkbox instead of setting checked, so each onclick
            // fires and ValrariaCases stays in step with the page.
            if (ValrariaCases.Count > 1)
            {
                //---Top toolbar
                theHtmlPage += @"<div class=""toptoolbar"">";
                // The two links run UnCheckAll and CheckAll; the hover handlers only toggle the
                // underline.
                theHtmlPage += @"<a class=""checklink"" onclick=""UnCheckAll();"" onmouseover=""this.style.textDecoration='underline'"" onmouseout=""this.style.textDecoration='none'"">";
                theHtmlPage += String.Format(@"<span>{0}</span></a>", System.Web.HttpUtility.HtmlEncode(UtilitiesResString.ResString("GEN_UNCHECK_ALL")));
                theHtmlPage += @"<a class=""checklink"" onclick=""CheckAll();"" onmouseover=""this.style.textDecoration='underline'"" onmouseout=""this.style.textDecoration='none'"">";
                theHtmlPage += String.Format(@"<span>{0}</span></a>", System.Web.HttpUtility.HtmlEncode(UtilitiesResString.ResString("GEN_CHECK_ALL")));
                theHtmlPage += @"</div>";
            }
            //---Container
            theHtmlPage += @"<div id=""container"" class=""max-continer""><table class=""oppinfo"">";

            // Deadlines are shown in the current culture's short date format.
            DateTimeFormatInfo d3 = CultureInfo.CurrentCulture.DateTimeFormat;
            string shortDatePattern = d3.ShortDatePattern;           

            //---Render cases
            foreach (MaxCaseEntry oEntry in ValrariaCases)
            {
                theHtmlPage += @"<tr><td>";
                // The checked attribute comes from Enabled, and the key is HTML-encoded before it
                // goes into the SwapEnabledFlag call.
                theHtmlPage += String.Format(@"<input type=""checkbox""{0} onclick=""SwapEnabledFlag('{1}');""> ", (oEntry.Enabled ? @" checked=""checked""" : ""), System.Web.HttpUtility.HtmlEncode(oEntry.Case.Key));
                theHtmlPage += @"<br><br></td><td>";

                // First line of a row: the CSCASE_WITH text filled with case number and owner
                // name, then HTML-encoded as a whole.
                theHtmlPage += System.Web.HttpUtility.HtmlEncode(string.Format(UtilitiesResString.ResString("CSCASE_WITH"), Utilities.EncodeDisplayString(oEntry.Case.CaseNumber), Utilities.EncodeDisplayString(oEntry.Case.OwnerName)));

                theHtmlPage += @"<br>";
                // A deadline in year 1, the year of DateTime's default value, is shown as no
                // deadline, so only the status is written.
                if(oEntry.Case.DeadLine.Year!= 1)
                {
                    theHtmlPage += System.Web.HttpUtility.HtmlEncode(string.Format(UtilitiesResString.ResString("CSCASE_INFO"), Utilities.EncodeDisplayString(oEntry.Case.StatusName), Utilities.EncodeDisplayString(oEntry.Case.DeadLine.ToString(shortDatePattern))));
                }
                else
                {
                    theHtmlPage += System.Web.HttpUtility.HtmlEncode(string.Format(UtilitiesResString.ResString("CSCASE_STATUS_INFO"), Utilities.EncodeDisplayString(oEntry.Case.StatusName)));
                }
                theHtmlPage += @"<br>";

                // Last line of a row: the case subject, encoded the same way.
                theHtmlPage += System.Web.HttpUtility.HtmlEncode(string.Format(UtilitiesResString.ResString("CSCASE_SUBJECT"), Utilities.EncodeDisplayString(oEntry.Case.Subject)));              

                theHtmlPage += "</td></tr>";
            }

            return theHtmlPage + "</table></div></body></html>";
        }

        /// <summary>
        /// Replaces the designer texts of the form and its controls with localized resource
        /// strings; the labels get ": " appended.
        /// </summary>
        private void custermizeStrings()
        {
            this.groupBox1.Text = UtilitiesResString.ResString("SAVE_EMAIL_TO_CASE_DLG_GROUPBOX");
            this.SearchBtn.Text = UtilitiesResString.ResString("SAVE_EMAIL_TO_CASE_DLG_BTN_SEARCH");
            this.btnOk.Text = UtilitiesResString.ResString("GEN_BUTTON_OK");
            this.btnCancel.Text = UtilitiesResString.ResString("GEN_BUTTON_CANCEL");
            this.Text = UtilitiesResString.ResString("SAVE_EMAIL_TO_CASE_DLG_TITLE");
            this.chkIncAttach.Text = UtilitiesResString.ResString("OPTION_INCLUDE_ATTACHMENT");
            gboxDocProperties.Text = UtilitiesResString.ResString("GEN_TXT_DOC_PROPERTIES");
            labelName.Text = UtilitiesResString.ResString("GEN_TXT_NAME") + ": ";
            labelOwner.Text = UtilitiesResString.ResString("GEN_TXT_OWNER") + ": ";
            labelReadaccess.Text = UtilitiesResString.ResString("GEN_TXT_READ_ACCESS") + ": ";
            labelCategory.Text = UtilitiesResString.ResString("GEN_TXT_GATEGORY") + ": ";
            labelDescription.Text = UtilitiesResString.ResString("GEN_TXT_DSCRIPTION") + ": ";
        }

        private void chkIncAttach_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps includAttach equal to the checkbox whenever it changes.
            includAttach = chkIncAttach.Checked;
        }

        /// <summary>
        /// Runs on user changes and when InitData selects an owner. An owner with an empty value
        /// disables read access and moves its selection to the first item if the current one has a
        /// non-empty value.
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
                if (comboBoxReadAccess.SelectedItem != null)
                {
                    if (((ComboboxItem)comboBoxReadAccess.SelectedItem).Value.Length > 0)
                    {
                        comboBoxReadAccess.SelectedItem = comboBoxReadAccess.Items[0];
                    }
                }
            }
        }

        private void comboBoxCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Keeps SelectedCategory equal to the chosen category's Value.
            SelectedCategory = ((ComboboxItem)comboBoxCategory.SelectedItem).Value;
        }

        private void comboBoxReadAccess_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Keeps SelectedReadAccess equal to the chosen read-access Value.
            SelectedReadAccess = ((ComboboxItem)comboBoxReadAccess.SelectedItem).Value;
        }

        /// <summary>
        /// btnOk already closes the form with OK; setting DialogResult to None here keeps the
        /// dialog open so the user can correct the input.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            if (richTextBoxDescription.TextLength > 7999)
            {
                DialogResult = DialogResult.None;
                String msg = UtilitiesResString.ResString("GEN_TXT_DESCRIPTION_MAXLENGTH") + ": " + richTextBoxDescription.MaxLength;
                MessageBox.Show(msg, UtilitiesResString.ResString("VALRARIA"));
            }
            // A name is required only when the name box is enabled and the properties group is
            // visible; only then are EmailSubject and Description copied from the fields.
            if (textBoxName.Enabled && gboxDocProperties.Visible)
            {
                if (textBoxName.Text.Length < 1)
                {
                    DialogResult = DialogResult.None;
                    string msg = UtilitiesResString.ResString("GEN_TXT_NAME_MANDATORY");
                    MessageBox.Show(msg, UtilitiesResString.ResString("VALRARIA"));
                    return;
                }
                DialogResult = DialogResult.OK;
                EmailSubject = textBoxName.Text;
                Description = richTextBoxDescription.Text;
            }
        }
        #region Implementation

        //should it be diplayed as enabled
        public class MaxCaseEntry
        {
            /// <summary>
            /// Pairs a case with its checkbox state; the case itself cannot be replaced after
            /// construction.
            /// </summary>
            public ValrariaCSCase Case { get; private set; }
            public bool Enabled { get; set; }

            //ctore
            public MaxCaseEntry(ValrariaCSCase MaxCase)
            {
                Case = MaxCase;
                Enabled = false;
            }
        }

        /// <summary>
        /// Orders open cases before closed ones. Open cases are ordered by CaseNumber, highest
        /// first; all others by DeadLine, latest first. Both descending orders come from calling
        /// y.CompareTo(x). For example, open case 12 sorts before open case 9, and both sort before
        /// any closed case.
        /// </summary>
        class ValrariaCaseComparer : IComparer
        {
            public int Compare(Object x, Object y)
            {
                if (((ValrariaCSCase)x).IsOpened == true && ((ValrariaCSCase)y).IsOpened == false)
                {
                    return -1;
                }
                if (((ValrariaCSCase)x).IsOpened == false && ((ValrariaCSCase)y).IsOpened == true)
                {
                    return 1;
                }
                if (((ValrariaCSCase)x).IsOpened == true && ((ValrariaCSCase)y).IsOpened == true)
                {
                    return (((ValrariaCSCase)y).CaseNumber.CompareTo(((ValrariaCSCase)x).CaseNumber));
                }
                // Reached when both cases are closed.
                return (((ValrariaCSCase)y).DeadLine.CompareTo(((ValrariaCSCase)x).DeadLine));
            }
        }

        #endregion
    }
}
