/*
 * Shows a dialog that asks the server for opportunities linked to a set of email addresses, lists
 * them as checkboxes in an embedded web page, and gathers document properties and an
 * include-attachment choice into public fields for the caller to read after the dialog closes. The
 * constructor builds the controls, replaces their text with resource strings, then runs InitData,
 * which fills the opportunity list and the owner, category and read-access combo boxes. On Load
 * the list is rendered to HTML, and page script calls back into SwapOppEnabledFlag through
 * window.external. ValrariaOpportunities is the single record of what is checked; the HTML is
 * always regenerated from it, and EnableControls keeps OK disabled until at least one entry is
 * checked.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Web;
using System.Collections.Generic;

namespace BrivoRia
{
    public class SaveEmail2OppDlg : System.Windows.Forms.Form
    {
        /// <summary>
        /// Pairs an opportunity with its checked state; the constructor starts every entry
        /// unchecked, and the search path switches the entries it adds or matches on.
        /// </summary>
        public class MaxOppEntry
        {
            public ValrariaOpportunity Opportunity{ get; private set;}
            public bool Enabled{get;set;}

            public MaxOppEntry (ValrariaOpportunity MaxOpportunity)
	        {
                Opportunity = MaxOpportunity;
                Enabled = false;
	        }
        }

        /// <summary>
        /// Public result list: sorted server matches first, then any opportunities added through
        /// the search link, appended in pick order; the caller uses the Enabled flag to tell which
        /// ones were chosen.
        /// </summary>
        public List<MaxOppEntry> ValrariaOpportunities = new List<MaxOppEntry>();
        private Microsoft.Office.Interop.Outlook.NameSpace iOutlookSession;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox1;
        private Panel panel1;
        private WebBrowser WebBrowserControl;
        private LinkLabel SearchBtn;
        private Button btnOk;
        private Button btnCancel;
        /// <summary>
        /// Filled from the name box only when OK passes validation with the properties group shown
        /// and the name box enabled; otherwise it keeps its prior value.
        /// </summary>
        public string EmailSubject = "";
        private ArrayList iEmails;
        /// <summary>
        /// Read by InitData to decide whether the attachment checkbox can be used, so it must be
        /// set before InitData runs.
        /// </summary>
        private bool hasAttachment;
        /// <summary>
        /// Mirrors the attachment checkbox through its CheckedChanged handler and is also seeded
        /// from Options in InitData.
        /// </summary>
        public bool includAttach;

        private GroupBox gboxDocProperties;
        private Label labelCategory;
        private ComboBox comboBoxCategory;
        private Label labelOwner;
        private ComboBox comboBoxOwner;
        private ComboBox comboBoxReadAccess;
        private Label labelReadaccess;
        private TextBox textBoxName;
        private Label labelName;
        private Label labelDescription;
        private RichTextBox richTextBoxDescription;
        /// <summary>
        /// Copied from the description box on a successful OK, under the same conditions as
        /// EmailSubject.
        /// </summary>
        public string Description="";

        /// <summary>
        /// Each holds the Value of the ComboboxItem currently selected in its combo box, kept
        /// current by the SelectedIndexChanged handlers; it stays empty when the server returns no
        /// items for that list.
        /// </summary>
        public string SelectedOwner = "";
        public string SelectedCategory = "";
        public string SelectedReadAccess = "";

        /// <summary>
        /// Default document name passed to the constructor; Load copies it into the name box only
        /// when that box is usable.
        /// </summary>
        public string NameString = "";
        private CheckBox chkIncAttach;
        #region "Sorting"
        /// <summary>
        /// This class is used by the ArrayList.Sort method to determine the 
        /// order to sort ValrariaOpportunities
        /// </summary>
        private class ValrariaOpportunityComparer : IComparer
        {

            // This method implements the IComparer interface. It is called by the 
            // ArrayList.Sort method.
            public int Compare(object x, object y) 
            {
                // Items are cast straight to ValrariaOpportunity, so any other type in the list
                // throws. Equal close dates return 0 and keep no guaranteed order.
                if(((ValrariaOpportunity)x).CloseDate  >  ((ValrariaOpportunity)y).CloseDate)
                    return -1;
                else
                if(((ValrariaOpportunity)x).CloseDate  <  ((ValrariaOpportunity)y).CloseDate)
                    return 1;
                else
                 return 0;
            }
        }
        #endregion

        /// <summary>
        /// Order matters here: controls must exist before their text is localized, and the
        /// hasAttachment field must be stored before InitData reads it.
        /// </summary>
        public SaveEmail2OppDlg(Microsoft.Office.Interop.Outlook.NameSpace Session, ArrayList emails, bool hasAttachment, string strName, bool HasMultipleSelects)
        {
            InitializeComponent();
            custermizeStrings();

            iEmails=emails;

            iOutlookSession = Session;
            // The parameter shadows the field, so the explicit this is what stores it.
            this.hasAttachment =hasAttachment;
            //initialize opportunities

            InitData(emails);

            // With several items selected, name and description are disabled, so Load will not
            // prefill the name and btnOk_Click skips its name check and does not copy either
            // field.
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

            if (!string.IsNullOrEmpty(strName))
            {
                this.NameString = strName;
            }
        }

        /// <summary>
        /// Queries the server by email, keeps the matching opportunities, and fills the three
        /// property combo boxes from the lists returned alongside them; it also sets up the
        /// attachment checkbox.
        /// </summary>
        private void InitData(ArrayList emails)
        {

            TalkToServer tts = new TalkToServer();
            TalkToServer.SearchClientsHow howSearch = TalkToServer.SearchClientsHow.ByEmail;

            ArrayList SearchResults = new ArrayList();
            ArrayList oDocOwners = new ArrayList();
            ArrayList oDocCategorys = new ArrayList();
            ArrayList oReadAccess = new ArrayList();

            // The opportunity results and the owner, category and read-access lists all come back
            // through the ref parameters.
            bool found = tts.SearchClientOpportunities(false, false, howSearch, emails, true, ref SearchResults, ref oDocOwners, ref oDocCategorys, ref oReadAccess, null, "0");
            // On failure the combo boxes are still filled from whatever the property lists hold,
            // possibly nothing.
            if(found)
            {
                // order by sr_enddate descending - show last closed opportunities in first position
                SearchResults.Sort(new ValrariaOpportunityComparer());

                for (int i=0;i < SearchResults.Count;i++)
                {
                    // Every server match is wrapped unchecked, so the user must tick at least one
                    // before OK is enabled.
                    ValrariaOpportunities.Add(new MaxOppEntry((ValrariaOpportunity)SearchResults[i]));
                }

            }
            else
                tts.DiagnoseFailedCall();

            // Only the temporary list is cleared; the entries already added keep their own
            // references to the opportunity objects.
            SearchResults.Clear ();

            // Populate document owner
            if (oDocOwners.Count > 0)
            {
                // Because InitializeComponent wired the SelectedIndexChanged handlers first, each
                // assignment to SelectedItem here fires the handler and updates SelectedOwner. If
                // several owners are flagged as selected, the last one wins.
                foreach (ValrariaDocOwner docOwner in oDocOwners)
                {
                    ComboboxItem item = new ComboboxItem();
                    item.Text = docOwner.OwnerName;
                    item.Value = docOwner.OwnerValue;
                    comboBoxOwner.Items.Add(item);

                    if (docOwner.IsSelected) 
                    {
                        comboBoxOwner.SelectedItem = item;
                    }
                }
                if (comboBoxOwner.SelectedItem != null) 
                {
                    this.SelectedOwner = ((ComboboxItem)comboBoxOwner.SelectedItem).Value;
                } 
                else 
                {
                   // When no owner is flagged, the first item becomes the default; the handler
                   // fired by this assignment sets SelectedOwner.
                   comboBoxOwner.SelectedItem = comboBoxOwner.Items[0];
                }
            }

            

            

            // Populate document read access
            if (oReadAccess.Count > 0)
            {
                // Read access is filled after owner, so while the owner handler ran above, this
                // combo was still empty and its reset step was skipped.
                foreach (ValrariaDocReadAccess readAccess in oReadAccess)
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
                    this.SelectedReadAccess = ((ComboboxItem)comboBoxReadAccess.SelectedItem).Value;
                } 
                else 
                {
                    comboBoxReadAccess.SelectedItem = comboBoxReadAccess.Items[0];
                }
            }

            // Populate document category
            if (oDocCategorys.Count > 0)
            {
                foreach (ValrariaDocCategory docCategory in oDocCategorys)
                {
                    ComboboxItem item = new ComboboxItem();
                    item.Text = docCategory.CategoryName;
                    item.Value = docCategory.CategoryValue;
                    comboBoxCategory.Items.Add(item);

                    if (docCategory.IsSelected) 
                    {
                        comboBoxCategory.SelectedItem = item;
                    }
                }
                if (comboBoxCategory.SelectedItem != null) 
                {
                    this.SelectedCategory = ((ComboboxItem)comboBoxCategory.SelectedItem).Value;
                } 
                else 
                {
                    // Same fallback as owner; the explicit assignment repeats what the handler
                    // already stores.
                    comboBoxCategory.SelectedItem = comboBoxCategory.Items[0];
                    this.SelectedCategory = ((ComboboxItem)comboBoxCategory.SelectedItem).Value;
                }
            }

            // The properties group is hidden only when both owners and categories are empty; the
            // read-access list plays no part in this test. A hidden group also switches off the
            // name prefill and the name check.
            if (oDocOwners.Count == 0 && oDocCategorys.Count == 0)
            {
                gboxDocProperties.Visible = false;
            }

            if (hasAttachment == true)
            {
                // Setting Checked fires CheckedChanged only when the value changes, so
                // includAttach is assigned directly as well.
                chkIncAttach.Checked = Options.m_bIncludeAttachment;
                includAttach = Options.m_bIncludeAttachment;
            }
            else
                chkIncAttach.Enabled = false;

            // With more than one email and more than one item selected in the active Outlook
            // explorer, the attachment choice is turned off whatever its earlier state.
            if (emails.Count > 1 && Connect.m_Application.ActiveExplorer().Selection.Count > 1)
            {
                chkIncAttach.Enabled = false;
            }
        }

        /// <summary>
        /// Opens the opportunity picker and merges its picks into the list: picks already listed
        /// are switched on rather than toggled, and unknown picks are appended as checked entries.
        /// Entries the user did not pick keep their current state, then the page is redrawn and OK
        /// re-evaluated.
        /// </summary>
        private void SearchBtn_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            GetValrariaABEntryDlg abDlg = new GetValrariaABEntryDlg(GetValrariaABEntryDlg.SearchEntityType.eOpportunity);
            abDlg.IgnoreContacts = false;

            if (DialogResult.OK == abDlg.ShowDialog ())
            {
                if (abDlg.SelectedOpportunity != null)
                {
                    // Collects the keys of picks that matched an existing entry, so the second
                    // loop appends only the others.
                    List<string> KnownOppKeys = new List<string>();

                    // Enable the opportunities we already know of
                    foreach (MaxOppEntry opp in ValrariaOpportunities)
                    {
                        foreach (ValrariaOpportunity SelectedOpp in abDlg.SelectedOpportunity)
                        {
                            if (opp.Opportunity.Key == SelectedOpp.Key)
                            {
                                KnownOppKeys.Add(SelectedOpp.Key);
                                opp.Enabled = true;
                            }
                        }
                    }

                    // Add the opportunities we didn't know about in the list
                    foreach (ValrariaOpportunity SelectedOpp in abDlg.SelectedOpportunity)
                    {
                        if (!KnownOppKeys.Contains(SelectedOpp.Key))
                        {
                            MaxOppEntry newEntry = new MaxOppEntry(SelectedOpp);
                            newEntry.Enabled = true;
                            ValrariaOpportunities.Add(newEntry);
                        }
                    }


                    WebBrowserControl.DocumentText = RenderOppListToHtml();

                    EnableControls();
                }

            }
        }

        /// <summary>
        /// ObjectForScripting is set before the page is loaded so that window.external in the page
        /// script resolves to this form when a checkbox is clicked.
        /// </summary>
        private void SaveEmail2OppDlg_Load(object sender, System.EventArgs e)
        {
            WebBrowserControl.ObjectForScripting = this;
            WebBrowserControl.DocumentText = RenderOppListToHtml();
            EnableControls();
            //Set the default value for the subject field
            if (this.textBoxName.Enabled == true && this.gboxDocProperties.Visible == true && string.IsNullOrEmpty(NameString) == false)
            {
                this.textBoxName.Text = this.NameString;
            }
        }

        /// <summary>
        /// Ensures that the OK button is only enabled when there is at least one opp selected
        /// </summary>
        private void EnableControls()
        {
            
            // Stops at the first checked entry; an empty list leaves OK disabled.
            foreach (MaxOppEntry opp in ValrariaOpportunities)
            {
                if (opp.Enabled)
                {
                    btnOk.Enabled = true;
                    return;
                }
            }

            btnOk.Enabled = false;
        }

        /// <summary>
        /// This gets called by the javascript. The remote function handles the check/uncheck of opps
        /// </summary>
        /// <param name="sKey">The opportunity key</param>
        public void SwapOppEnabledFlag (string sKey)
        {
            // Toggles only the first entry whose key matches; an unknown key changes nothing. The
            // page is not redrawn, because the clicked checkbox has already changed its own state.
            // CheckAll and UnCheckAll click each checkbox whose state differs, so every change
            // passes through here one at a time.
            foreach (MaxOppEntry opp in ValrariaOpportunities)
            {
                if (opp.Opportunity.Key == sKey)
                {
                    opp.Enabled = !(opp.Enabled);

                    EnableControls();
                    return;
                }
            }
        }

        /// <summary>
        /// Builds the page from ValrariaOpportunities: a not-found message when the list is empty,
        /// otherwise a table with one checkbox row per entry, preceded by check-all links when
        /// there are at least two.
        /// </summary>
        private string RenderOppListToHtml ()
        {
            if (ValrariaOpportunities.Count == 0)
            {
                string strEmails = "";

                // Joins the searched addresses into a bracketed list, for example a@x and b@y give
                // "(a@x, b@y)".
                if (iEmails.Count > 0)
                {
                    for (int i=0;i < iEmails.Count;i++)
                    {
                        if (string.IsNullOrEmpty(strEmails))
                        {
                            strEmails = "(" + iEmails[i];
                        } 
                        else
                        {
                            strEmails += ", " + iEmails[i];
                        }
                    }

                    if (!string.IsNullOrEmpty(strEmails) && strEmails.Length > 0)
                    {
                        // TrimEnd with an empty character array trims trailing white space before
                        // the closing bracket is added.
                        strEmails = strEmails.TrimEnd(new char[] {}) + ")";
                    }
                }

                // The resource text is HTML-encoded and then used as a format string, so it needs
                // a {0} placeholder; the bolded, separately encoded email list goes there.
                return @"<html><head>

                <style>
                .message
                {
                font:0.75em arial,sans-serif;
                }
                </style>

                </head><body><span class=""message"">" + string.Format(HttpUtility.HtmlEncode (UtilitiesResString.ResString("OPP_NOT_FOUND_WARN")), string.Format("<b>{0}</b>", HttpUtility.HtmlEncode (strEmails))) + "</body></html>";
            }

            string Text = @"<html><head>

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
            
            // The check-all and uncheck-all toolbar appears only when there are two or more
            // entries.
            if (ValrariaOpportunities.Count > 1)
            {
                Text += "<div class=\"toptoolbar\">";

                Text += "<a class=\"checklink\" onclick=\"UnCheckAll();\" onmouseover=\"this.style.textDecoration='underline'\" onmouseout=\"this.style.textDecoration='none'\">";
                Text += string.Format("<span>{0}</span></a>", HttpUtility.HtmlEncode (UtilitiesResString.ResString("GEN_UNCHECK_ALL")));
                Text += "<a class=\"checklink\" onclick=\"CheckAll();\" onmouseover=\"this.style.textDecoration='underline'\" onmouseout=\"this.style.textDecoration='none'\">";
                Text += string.Format ("<span>{0}</span></a>", HttpUtility.HtmlEncode (UtilitiesResString.ResString("GEN_CHECK_ALL")));

                Text += "</div>";
            }

            Text += @"<div id=""container"" class=""max-continer""><table class=""oppinfo"">";

            foreach (MaxOppEntry opp in ValrariaOpportunities)
            {

                Text += "<tr><td>";
                // The checked attribute reflects Enabled, so redrawing after a search keeps every
                // checkbox state. The key is HTML-encoded in the attribute, and the browser
                // decodes it before running the script, so the callback receives the key text
                // itself.
                Text += string.Format("<input type=\"checkbox\"{0} onclick=\"SwapEnabledFlag('{1}');\"> ", (opp.Enabled ? " checked=\"checked\"" : ""), HttpUtility.HtmlEncode (opp.Opportunity.Key));
                Text += "<br><br></td><td>";

                // Each line is HTML-encoded after formatting, so any markup in the resource
                // templates or the opportunity fields shows as literal text.
                Text += HttpUtility.HtmlEncode(UtilitiesResString.ResString("OPPORTUNITY_WITH") + Utilities.EncodeDisplayString (opp.Opportunity.OwnerName)) + "<br>";
                Text += HttpUtility.HtmlEncode(string.Format(UtilitiesResString.ResString("OPPORTUNITY_INFO"), Utilities.EncodeDisplayString(opp.Opportunity.Status), Utilities.EncodeDisplayString(opp.Opportunity.Stage), Utilities.EncodeDisplayString(opp.Opportunity.DisplayCloseDate))) + "<br>";
                Text += HttpUtility.HtmlEncode(string.Format(UtilitiesResString.ResString("OPPORTUNITY_OBJECTIVE"), Utilities.EncodeDisplayString(opp.Opportunity.Objective)));
                Text += "</td></tr>";

            }

            Text += "</table></div></body></html>";

            return Text;
        }

        /// <summary>
        /// Replaces the designer's default texts with resource strings; it must run after
        /// InitializeComponent has created the controls.
        /// </summary>
        private void custermizeStrings()
        {
            //Dialog title
            this.groupBox1.Text = UtilitiesResString.ResString("SAVE_EMAIL_TO_OPP_DLG_GROUPBOX");
            
            //Control button
            this.SearchBtn.Text = UtilitiesResString.ResString("SAVE_EMAIL_TO_OPP_DLG_BTN_SEARCH");
            
            this.btnOk.Text = UtilitiesResString.ResString("GEN_BUTTON_OK");
            this.btnCancel.Text = UtilitiesResString.ResString("GEN_BUTTON_CANCEL");

            this.Text = UtilitiesResString.ResString("SAVE_EMAIL_TO_OPP_DLG_TITLE");
            this.chkIncAttach.Text = UtilitiesResString.ResString("OPTION_INCLUDE_ATTACHMENT");

            //Document detail
            this.gboxDocProperties.Text = UtilitiesResString.ResString("GEN_TXT_DOC_PROPERTIES");
            this.labelName.Text = UtilitiesResString.ResString("GEN_TXT_NAME") + ": ";
            this.labelOwner.Text = UtilitiesResString.ResString("GEN_TXT_OWNER") + ": ";
            this.labelReadaccess.Text = UtilitiesResString.ResString("GEN_TXT_READ_ACCESS") + ": ";
            this.labelCategory.Text = UtilitiesResString.ResString("GEN_TXT_GATEGORY") + ": ";
            this.labelDescription.Text = UtilitiesResString.ResString("GEN_TXT_DSCRIPTION") + ": ";
        }

        private void chkIncAttach_CheckedChanged(object sender, EventArgs e)
        {
            this.includAttach =this.chkIncAttach.Checked;
        }

        private void comboBoxOwner_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An empty owner value disables read access and resets it to the first item whenever
            // the current read-access value is not empty; that reset fires the read-access
            // handler, which updates SelectedReadAccess.
            this.SelectedOwner = ((ComboboxItem)comboBoxOwner.SelectedItem).Value;



            if (this.SelectedOwner.Length > 0)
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

        private void comboBoxCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SelectedCategory = ((ComboboxItem)comboBoxCategory.SelectedItem).Value;
        }

        private void comboBoxReadAccess_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.SelectedReadAccess = ((ComboboxItem)comboBoxReadAccess.SelectedItem).Value;
        }

        /// <summary>
        /// btnOk carries DialogResult.OK, so the dialog closes when the click returns unless this
        /// handler sets DialogResult to None.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            string _Message="";
            // The designer sets MaxLength to 7999, so the message reports that limit.
            if (this.richTextBoxDescription.TextLength > 7999)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.None;
                _Message = UtilitiesResString.ResString("GEN_TXT_DESCRIPTION_MAXLENGTH") + ": " + this.richTextBoxDescription.MaxLength;
                MessageBox.Show(_Message, UtilitiesResString.ResString("VALRARIA"));
 
            }

            // The name check and the copying of name and description apply only when the name box
            // is enabled and the properties group is visible; otherwise the dialog closes with OK
            // and EmailSubject and Description stay as they were.
            if (this.textBoxName.Enabled==true && this.gboxDocProperties.Visible==true)
            {
                if (this.textBoxName.Text.Length < 1)
                {
                    // None keeps the dialog open so the user can enter a name.
                    this.DialogResult=System.Windows.Forms.DialogResult.None;
                    _Message = UtilitiesResString.ResString("GEN_TXT_NAME_MANDATORY");
                    MessageBox.Show(_Message, UtilitiesResString.ResString("VALRARIA"));
                    return;
                }
                this.DialogResult=System.Windows.Forms.DialogResult.OK;
                this.EmailSubject=this.textBoxName.Text;
                this.Description = this.richTextBoxDescription.Text;

            }
        }

        /// <summary>
        /// Disposes designer-held components and then lets the base form dispose its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout; it also wires the combo, checkbox, link and Load handlers, which is why
        /// later changes to the selection in InitData already reach those handlers. The texts set
        /// here are defaults that custermizeStrings replaces.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveEmail2OppDlg));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.gboxDocProperties = new System.Windows.Forms.GroupBox();
            this.richTextBoxDescription = new System.Windows.Forms.RichTextBox();
            this.labelDescription = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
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
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "The selected emails will be saved to the following opportunity(s)";
            // 
            // gboxDocProperties
            // 
            this.gboxDocProperties.Controls.Add(this.richTextBoxDescription);
            this.gboxDocProperties.Controls.Add(this.labelDescription);
            this.gboxDocProperties.Controls.Add(this.labelName);
            this.gboxDocProperties.Controls.Add(this.textBoxName);
            this.gboxDocProperties.Controls.Add(this.comboBoxReadAccess);
            this.gboxDocProperties.Controls.Add(this.labelReadaccess);
            this.gboxDocProperties.Controls.Add(this.labelCategory);
            this.gboxDocProperties.Controls.Add(this.comboBoxCategory);
            this.gboxDocProperties.Controls.Add(this.labelOwner);
            this.gboxDocProperties.Controls.Add(this.comboBoxOwner);
            this.gboxDocProperties.Location = new System.Drawing.Point(7, 320);
            this.gboxDocProperties.Name = "gboxDocProperties";
            this.gboxDocProperties.Size = new System.Drawing.Size(662, 140);
            this.gboxDocProperties.TabIndex = 21;
            this.gboxDocProperties.TabStop = false;
            this.gboxDocProperties.Text = "Document properties";
            this.gboxDocProperties.Visible = true;
            // 
            // richTextBoxDescription
            // 
            this.richTextBoxDescription.Location = new System.Drawing.Point(435, 50);
            this.richTextBoxDescription.Name = "richTextBoxDescription";
            this.richTextBoxDescription.MaxLength = 7999;
            this.richTextBoxDescription.Size = new System.Drawing.Size(214, 81);
            this.richTextBoxDescription.TabIndex = 12;
            this.richTextBoxDescription.Text = "";
            // 
            // labelDescription
            // 
            this.labelDescription.Location = new System.Drawing.Point(330, 53);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(103, 18);
            this.labelDescription.TabIndex = 11;
            this.labelDescription.Text = "Description:";
            this.labelDescription.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelName
            // 
            this.labelName.Location = new System.Drawing.Point(6, 23);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(113, 18);
            this.labelName.TabIndex = 10;
            this.labelName.Text = "Name:";
            this.labelName.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(122, 20);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(527, 20);
            this.textBoxName.TabIndex = 9;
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
            this.chkIncAttach.Location = new System.Drawing.Point(18, 297);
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
            this.SearchBtn.Location = new System.Drawing.Point(360, 297);
            this.SearchBtn.Name = "SearchBtn";
            this.SearchBtn.Size = new System.Drawing.Size(309, 20);
            this.SearchBtn.TabIndex = 2;
            this.SearchBtn.TabStop = true;
            this.SearchBtn.Text = "Search opportunities";
            this.SearchBtn.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.SearchBtn.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.SearchBtn_LinkClicked);
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(526, 486);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 24);
            this.btnOk.TabIndex = 19;
            this.btnOk.Text = "&OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(607, 486);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 24);
            this.btnCancel.TabIndex = 20;
            this.btnCancel.Text = "&Cancel";
            // 
            // SaveEmail2OppDlg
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
            this.Name = "SaveEmail2OppDlg";
            this.Text = "Save Email to Valraria Opportunity";
            this.Load += new System.EventHandler(this.SaveEmail2OppDlg_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.gboxDocProperties.ResumeLayout(false);
            this.gboxDocProperties.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
