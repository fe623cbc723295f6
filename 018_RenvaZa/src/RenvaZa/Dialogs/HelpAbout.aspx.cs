/*
 * Builds the About dialog. On the first request, Page_Load sets the image and title, then
 * PopulateOnPremise fills a read-only text box and adds an office contact table, built by
 * GetOfficeMarkup, to the top-left panel. The text box gets package, subscription, component
 * version and web access license lines. Version strings come from the Valraria.Web.dll file and
 * from GlobalAccess queries made inside an activation context, and license figures come from
 * LicenseControl, GlobalAccess and a MAX_HOSTED_USERS config setting. PopulateSaaS builds three
 * contact tables through the same helper, and CloseButton_Click stores the hidden customization
 * value in session and registers a script that closes the dialog.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using Valraria.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Valraria.Data;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace RenvaZa.Dialogs
{
    public class HelpAbout : System.Web.UI.Page
    {
        protected HtmlGenericControl pageTitle;
        protected System.Web.UI.HtmlControls.HtmlForm MxAbout;
        /// <summary>
        /// Hidden input whose value CloseButton_Click copies into Session["_CUSTOMIZATION_ON"]; an
        /// empty or null value clears that session entry instead.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden bCustomizationOn;

        protected System.Web.UI.WebControls.Image imgValraria;
        protected System.Web.UI.WebControls.Panel PanelTopLeft;
        protected System.Web.UI.WebControls.Panel PanelTopRight;
        protected System.Web.UI.WebControls.Label lblHeader;
        protected System.Web.UI.WebControls.TextBox txtMessage;
        protected System.Web.UI.WebControls.Panel PanelMidLeft;
        protected System.Web.UI.WebControls.Panel PanelMidRight;
        protected System.Web.UI.WebControls.Panel PanelBottomLeft;
        protected System.Web.UI.WebControls.Panel PanelBottomRight;
        protected System.Web.UI.WebControls.Button CloseButton;
        protected System.Web.UI.WebControls.Label lblVersion;
        protected System.Web.UI.WebControls.Label lblDate;
        public String LoginPage = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // Content is built only on the first request; a postback from the Close button needs
            // only the closing script that CloseButton_Click registers.
            if (!IsPostBack)
            {
                this.imgValraria.ImageUrl = "../images/ME_About.gif";
                this.imgValraria.BorderStyle = System.Web.UI.WebControls.BorderStyle.None;

                pageTitle.InnerText = "About " + Resources.Internal.GEN_PORTAL_PAGE_TITLE;
                
                this.PopulateOnPremise();
            }
        }

        protected override void OnInit(EventArgs e)
        {
            // The click handler is attached before base.OnInit runs, so it is in place before the
            // page processes postback events.
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);

            InitializeComponent();
            base.OnInit(e);
        }
        
        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Writes the message text in a fixed order: the package line, a subscription expiry line
        /// when the expiry parses, five component version lines, then (for non-trial licenses) the
        /// enabled and total web access counts. Last, it adds the head office table to
        /// PanelTopLeft.
        /// </summary>
        private void PopulateOnPremise()
        {
            lblHeader.Text = Resources.Internal.GEN_MAX_COMPONENT_VERSION_INF;

            this.txtMessage.ReadOnly = true;
            // The inline style hides scroll bars and the resize handle, so the read-only box reads
            // as plain text.
            this.txtMessage.Attributes.Add("style", "overflow:hidden;resize:none;");

            // Grab Valraria.Web assembly's version
            FileVersionInfo fvi1 = FileVersionInfo.GetVersionInfo(Request.PhysicalApplicationPath.Substring(0, this.Request.PhysicalApplicationPath.Length - 1) + "\\bin\\" + "Valraria.Web.dll");

            // Go get module versions
            IntPtr cookie = ValrariaSession.PushActivationContext();
            // GlobalAccess is created and the three module versions are read between
            // PushActivationContext and PopActivationContext; the cookie from the push must be
            // handed back to the pop.
            GlobalAccess ga = new GlobalAccess();
            string strValrariaDataVersion = ga.GetModuleVersionString("VALRARIA.DATA");
            string strMaAccessDllVersion = ga.GetModuleVersionString("MAACCESS");
            string strMaConfigDllVersion = ga.GetModuleVersionString("MACONFIG");
            // maVersion is the FileVersion of the file at the physical application path with its
            // last character (the trailing separator) dropped and \bin\Valraria.Web.dll appended,
            // so C:\site\ becomes C:\site\bin\Valraria.Web.dll.
            string maVersion = fvi1.FileVersion;
            ValrariaSession.PopActivationContext(cookie);

            // The message is cleared once and then built only by appending, so the order of the
            // appends below is the order of the lines shown.
            txtMessage.Text = "";

            // Get license type information
            Valraria.License.LicenseControl lic = new Valraria.License.LicenseControl();
            int seats, days, nExpiryDays;
            // iResult is compared with LicenseType.TrialLimited below, both to pick the trial
            // label and to skip the web access lines; nExpiryDays supplies the trial day count.
            int iResult = lic.LicenseManagerGetType(out seats, out days, out nExpiryDays);

            string strLicenseType = "19.0";

            // Switch package (license type) value to trial version if that
            // license type has been set
            if (iResult == (int)Valraria.License.LicenseType.TrialLimited)
            {
                // strLicenseType starts non-empty, so hasPrefix is set and the trial text is
                // bracketed: with nExpiryDays of 30 the package line reads "19.0 (30 Day Trial
                // Version)".
                bool hasPrefix = false;
                if (0 < strLicenseType.Length)
                {
                    hasPrefix = true;
                }

                if (hasPrefix)
                {
                    strLicenseType += " (";
                }
                strLicenseType += string.Format("{0} Day Trial Version", nExpiryDays);
                if (hasPrefix)
                {
                    strLicenseType += ")";
                }
            }

            // Add to information to control
            if (0 < strLicenseType.Length)
            {
                txtMessage.Text += "Package: ";
                txtMessage.Text += strLicenseType;
                txtMessage.Text += "\r\n";
            }
                      
            // The expiry string is parsed and reformatted in the current culture; an empty string
            // or one that fails to parse leaves strMaintenanceExpiration empty, and then no
            // Subscription Expiry line is written.
            string strMaintenance = ga.GetValrariaExpiryString();
            if (0 < strMaintenance.Length)
            {
                string strMaintenanceExpiration = "";
                try
                { 
                    DateTime dtParsed = DateTime.Parse(strMaintenance);
                    System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentCulture;
                    // Strip off day of the week and any following separator character
                    string strFormatString = ci.DateTimeFormat.LongDatePattern.Replace(@"dddd", "").Replace(@"ddd", "").
                                                Trim(", ".ToCharArray());
                    // The long date pattern is used without its weekday part. For en-US, "dddd,
                    // MMMM d, yyyy" loses "dddd", and trimming commas and spaces leaves "MMMM d,
                    // yyyy", so the date prints as month name, day and year.
                    strMaintenanceExpiration = dtParsed.ToString(strFormatString, ci);
                }
                catch (Exception)
                {
                    strMaintenanceExpiration = "";
                }
                
                if (0 < strMaintenanceExpiration.Length)
                {
                    txtMessage.Text += "Subscription Expiry: ";
                    txtMessage.Text += strMaintenanceExpiration;
                    txtMessage.Text += "\r\n";
                }
            }

            // The version lines are written for every license type, after the package and expiry
            // lines and before any license counts.
            txtMessage.Text += "MaAccess.dll: " + strMaAccessDllVersion + "\r\n";
            txtMessage.Text += "MaConfig.dll: " + strMaConfigDllVersion + "\r\n";
            txtMessage.Text += "Valraria.Data.dll: " + strValrariaDataVersion + "\r\n";
            // The RenvaZa.dll line shows the version read from Valraria.Web.dll, the same value as
            // the next line.
            txtMessage.Text += "RenvaZa.dll: " + maVersion + "\r\n";
            txtMessage.Text += "Valraria.Web.dll: " + fvi1.FileVersion + "\r\n";

            // Web users only exist in non-prelim packages
            if (iResult != (int)Valraria.License.LicenseType.TrialLimited)
            {
                // Writes the enabled web access user count, then the total license count. The
                // total starts at the license server value and is replaced only by a different
                // available count or by a lower MAX_HOSTED_USERS setting.
                AddressBookMaster ab = ValrariaSession.AbMaster;
                string loginString = (string)Session["loginString"];
                int licCountOnServer = 0;   // total web license count comes from server
                bool talAll = false; // flag: set to true only if the license server reports 9999

                // System enabled
                int userCountEnabled;
                lic.Init(true);

                userCountEnabled = lic.GetEnabledLicenseCount(
                    (string)Session["loginString"],
                    Valraria.License.LicenseType.ValrariaWebAccess, "");
                txtMessage.Text += "Enabled Web Access User(s): " + userCountEnabled + "\r\n";

                licCountOnServer = lic.LicenseManagerGetWebAccessLicenseCount();
                // If the license values managed by the LIC server show 9999, bypass the (usually correct)
                // decision function and go for the historic "it can't get any bigger" display.
                if (9999 == licCountOnServer)
                {
                    // The server value 9999 becomes 999999 with talAll set, so the reduction and
                    // the setting checks below compare against this larger number.
                    licCountOnServer = 999999;
                    talAll = true;
                }

                // Reduce the license count to the available number (if any of the licenses are used by others)
                int iAvailable = ga.GetReducedLicenseCount( 
                                        ab.GetConnectionSqlDatabaseName(loginString), 
                                        GlobalAccess.GlobalLicenseType.WebAccess, licCountOnServer);
                // GetReducedLicenseCount returns the available count for the connection's
                // database; any difference replaces the total and clears talAll, so 999999 reduced
                // to 40 shows "40" instead of Unlimited.
                if (iAvailable != licCountOnServer)
                {
                    licCountOnServer = iAvailable;
                    talAll = false;
                }

                // Valraria web users should determine maximum count
                try
                {
                    ConfigSettingList lic_MAX_HOSTED_USERS;
                    if (loginString != null)
                    {
                        // Reads at most one MAX_HOSTED_USERS setting row; the read is skipped when
                        // the session holds no login string.
                        lic_MAX_HOSTED_USERS = ab.CreateConfigSettingAccess(loginString).ReadList(MxSearchString.MakeEQ("KeyCode", "MAX_HOSTED_USERS"), 1);

                        if (lic_MAX_HOSTED_USERS.Count > 0)
                        {
                            // The setting wins when it is below the current total, or below 9999
                            // while talAll is set: a server value of 9999 with no reduction and a
                            // setting of 50 gives a total of 50 and clears talAll. Any exception
                            // here, including a setting with no integer value, is swallowed and
                            // the earlier total stands.
                            if ((lic_MAX_HOSTED_USERS[0].IntegerValue.Value < licCountOnServer) || (lic_MAX_HOSTED_USERS[0].IntegerValue.Value < 9999 && talAll))
                            {
                                licCountOnServer = lic_MAX_HOSTED_USERS[0].IntegerValue.Value;
                                talAll = false;
                            }
                        }
                    }
                }
                catch
                {
                }

                // If web access licenses are unlimited, say so. 
                if (talAll)
                {
                    // talAll is still true only when the server reported 9999 and neither the
                    // reduction nor the setting changed the total.
                    txtMessage.Text += "Total Web Access License(s): " + "Unlimited" + "\r\n";
                }
                else
                {
                    txtMessage.Text += "Total Web Access License(s): " + licCountOnServer + "\r\n";
                }
            }

            // Now prepare offices markup
            List<string> phones = new List<string>();
            // The phone lists stay empty, so the head office table gets only the two website
            // entries and one email entry. GetOfficeMarkup reads each label by the index of its
            // value, so every label list needs at least as many entries as its value list.
            List<string> phoneLabels = new List<string>();
            List<string> emails = new List<string>();
            List<string> emailLabels = new List<string>();
            List<string> websites = new List<string>();
            List<string> websiteLabels = new List<string>();

            // website
            websiteLabels.Add("Web: ");
            websites.Add(Resources.Internal.GEN_MAX_WEBSITE);
            websiteLabels.Add("Support: ");
            websites.Add(Resources.Internal.GEN_MAX_WEBSITE_SUPPORT);

            // email
            emailLabels.Add("Email: ");
            emails.Add(Resources.Internal.GEN_MAX_SUPPORT_EMAIL);

            // saasStyle false selects the text-box address and paragraph-per-entry layout in
            // GetOfficeMarkup.
            this.PanelTopLeft.Controls.Add(
                GetOfficeMarkup(false,
                    Resources.Internal.GEN_MAX_HEAD_OFFICE,
                    Resources.Internal.GEN_MAX_ADDR,
                    emailLabels, emails, websiteLabels, websites, phoneLabels, phones));
        }

        /// <summary>
        /// An empty or null hidden value clears the session flag and closes with returnValue
        /// 'close'. Any other value is stored in Session["_CUSTOMIZATION_ON"] and the dialog closes
        /// without setting returnValue; the two branches register their scripts under different
        /// keys.
        /// </summary>
        private void CloseButton_Click(object sender, System.EventArgs e)
        {
            if (bCustomizationOn.Value == "" || bCustomizationOn.Value == null)
            {
                Session["_CUSTOMIZATION_ON"] = null;
                ClientScript.RegisterStartupScript(this.GetType(), "closeDialog",
                    SessionVars.ScriptEnclose("window.returnValue='close'; window_close();"));
            }
            else
            {
                Session["_CUSTOMIZATION_ON"] = bCustomizationOn.Value;
                ClientScript.RegisterStartupScript(this.GetType(), "closeDialogRefreshParent",
                    SessionVars.ScriptEnclose("window_close();"));
            }
        }

        /// <summary>
        /// Builds three saas-style contact tables, one each for PanelMidLeft, PanelMidRight and
        /// PanelBottomLeft, reusing one set of lists. The website and email labels are empty
        /// strings, so only the values show.
        /// </summary>
        private void PopulateSaaS()
        {
            List<string> phones = new List<string>();
            List<string> phoneLabels = new List<string>();
            List<string> emails = new List<string>();
            List<string> emailLabels = new List<string>();
            List<string> websites = new List<string>();
            List<string> websiteLabels = new List<string>();

            // website
            websiteLabels.Add("");
            websites.Add(Resources.Internal.GEN_MAX_SAAS_OFFICE1_WEB1);
            websiteLabels.Add("");
            websites.Add(Resources.Internal.GEN_MAX_SAAS_OFFICE1_WEB2);
            websiteLabels.Add("");
            websites.Add(Resources.Internal.GEN_MAX_SAAS_OFFICE1_WEB3);

            // Use right label in "saas style" markup
            PanelMidLeft.Controls.Add(
                GetOfficeMarkup(true,
                    Resources.Internal.GEN_MAX_SAAS_OFFICE1,
                    Resources.Internal.GEN_MAX_SAAS_OFFICE1_ADDRESS,
                    emailLabels, emails, websiteLabels, websites, phoneLabels, phones));

            // Clear out lists after use
            emails.Clear();
            // The lists are cleared between offices because GetOfficeMarkup renders every entry it
            // is given; without clearing, one office's entries would also appear under the next.
            emailLabels.Clear();
            websites.Clear();
            websiteLabels.Clear();
            phones.Clear();
            phoneLabels.Clear();

            // website
            websiteLabels.Add("");
            websites.Add(Resources.Internal.GEN_MAX_SAAS_OFFICE2_WEB);

            // email
            emailLabels.Add("");
            emails.Add(Resources.Internal.GEN_MAX_SAAS_OFFICE2_EMAIL);

            // Use right label in "saas style" markup
            PanelMidRight.Controls.Add(
                GetOfficeMarkup(true,
                    Resources.Internal.GEN_MAX_SAAS_OFFICE2,
                    Resources.Internal.GEN_MAX_SAAS_OFFICE2_ADDRESS,
                    emailLabels, emails, websiteLabels, websites, phoneLabels, phones));

            // Clear out lists after use
            emails.Clear();
            emailLabels.Clear();
            websites.Clear();
            websiteLabels.Clear();
            phones.Clear();
            phoneLabels.Clear();

            // website
            websiteLabels.Add("");
            websites.Add(Resources.Internal.GEN_MAX_SAAS_OFFICE3_WEB);

            // email
            emailLabels.Add("");
            emails.Add(Resources.Internal.GEN_MAX_SAAS_OFFICE3_EMAIL);

            // Use right label in "saas style" markup
            PanelBottomLeft.Controls.Add(
                GetOfficeMarkup(true,
                    Resources.Internal.GEN_MAX_SAAS_OFFICE3,
                    Resources.Internal.GEN_MAX_SAAS_OFFICE3_ADDRESS,
                    emailLabels, emails, websiteLabels, websites, phoneLabels, phones));
        }

        /// <summary>
        /// Returns a two-column table: a header row with the office name, then one row holding the
        /// address followed by phone, website and email entries, in that order, inside a single
        /// placeholder. saasStyle gives a fixed 230px width, a rule under the header, the address
        /// as literal text and &lt;br /&gt; between entries. Otherwise the address sits in a
        /// fixed-size read-only text box and each entry gets its own zero line-height paragraph.
        /// </summary>
        private Table GetOfficeMarkup(bool saasStyle, string AddressHeader, string AddressText, List<string> emailLabels, List<string> emails, List<string> websiteLabels, List<string> websites, List<string> phoneLabels, List<string> phones)
        {
            Table output = new Table();
            output.BorderWidth = 0;
            if (saasStyle)
            {
                // set width expicitly for a more consistent look
                output.Width = new Unit("230px");
            }

            TableRow TRAddressHeader = new TableRow();
            TableCell TCAddressHeader1 = new TableCell();
            TCAddressHeader1.Width = 15;
            TRAddressHeader.Controls.Add(TCAddressHeader1);
            TableCell TCAddressHeader2 = new TableCell();
            TCAddressHeader2.HorizontalAlign = HorizontalAlign.Left;
            Label lblAddressHeader = new Label();
            lblAddressHeader.CssClass = "toolbar_text";
            lblAddressHeader.Width = new Unit("100%");
            // disable customization mode when double clicked
            lblAddressHeader.Attributes.Add("onDblclick", "DisableCustomization();");
            TCAddressHeader2.Controls.Add(lblAddressHeader);
            if (saasStyle)
            {
                LiteralControl LCAddressSeparator = new LiteralControl(
                    "<hr style=\"margin-top:2 !important; margin-top:-5; text-align:left;\" size=\"1\"/>");
                TCAddressHeader2.Controls.Add(LCAddressSeparator);
            }
            TRAddressHeader.Controls.Add(TCAddressHeader2);
            output.Controls.Add(TRAddressHeader);

            TableRow TRAddressTextEmail = new TableRow();
            TableCell TCAddressTextLabel = new TableCell();
            TRAddressTextEmail.Controls.Add(TCAddressTextLabel);
            TableCell TCAddressTextEmail = new TableCell();
            TCAddressTextEmail.HorizontalAlign = HorizontalAlign.Left;
            if (saasStyle)
            {
                TCAddressTextEmail.CssClass = "toolbar_text";
                LiteralControl LCAddressText = new LiteralControl();
                // The address is split on the four literal characters \r\n (a verbatim string, not
                // a line break) into at most five parts, the fifth keeping any remainder; empty
                // parts are dropped, so "A\r\n\r\nB" yields A and B.
                string[] AddressTexts = AddressText.Split(new string[] { @"\r\n" }, 5, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < AddressTexts.Length; ++i)
                {
                    LCAddressText.Text += AddressTexts[i];
                    // <br /> goes only between parts, never after the last one.
                    if (i < AddressTexts.Length - 1)
                        LCAddressText.Text += @"<br />";
                }
                TCAddressTextEmail.Controls.Add(LCAddressText);
            }
            else
            {
                // Dimensioned, ReadOnly textbox with scroll bars doesn't expand vertically
                TextBox tbAddressText = new TextBox();
                tbAddressText.CssClass = "toolbar_entry_white";
                // Adjust sizing annoyingly required to get a non-scrolling box with the given text
                tbAddressText.Width = new Unit("201px");
                tbAddressText.TextMode = TextBoxMode.MultiLine;
                tbAddressText.Attributes.Add("style", "overflow:hidden;resize:none;");
                tbAddressText.Height = new Unit("78px");
                tbAddressText.ReadOnly = true;
                foreach (string s in AddressText.Split(new string[] { @"\r\n" }, 5, StringSplitOptions.RemoveEmptyEntries))
                {
                    // In the text box each part ends with Environment.NewLine, so the box text
                    // also ends with a line break.
                    tbAddressText.Text += s + System.Environment.NewLine;
                }
                TCAddressTextEmail.Controls.Add(tbAddressText);
            }
            if (!saasStyle)
                TCAddressTextEmail.Controls.Add(new LiteralControl(@"<br />"));
            PlaceHolder PHAddressTextEmail = new PlaceHolder();
            TCAddressTextEmail.Controls.Add(PHAddressTextEmail);
            TRAddressTextEmail.Controls.Add(TCAddressTextEmail);
            output.Controls.Add(TRAddressTextEmail);

            // The header text can be set after the label joined the table, because the table holds
            // this same label object.
            lblAddressHeader.Text = AddressHeader;

            // also phone labels and values
            for (int i = 0; i < phones.Count; ++i)
            {
                // Labels are read at the value's index, so each label list needs at least as many
                // entries as its value list.
                string PhoneLabel = phoneLabels[i];
                string Phone = phones[i];

                Label lblPhone = new Label();
                lblPhone.Text = PhoneLabel;
                lblPhone.CssClass = "toolbar_text";

                Label lblPhoneText = new Label();
                lblPhoneText.Text = Phone;
                lblPhoneText.CssClass = "toolbar_text";

                if (saasStyle)
                    PHAddressTextEmail.Controls.Add(new LiteralControl(@"<br />"));
                else
                {
                    PHAddressTextEmail.Controls.Add(new LiteralControl(@"</p>"));
                    PHAddressTextEmail.Controls.Add(new LiteralControl(@"<p style=""line-height:0;"">"));
                }
                PHAddressTextEmail.Controls.Add(lblPhone);
                PHAddressTextEmail.Controls.Add(lblPhoneText);
            }

            // also website labels and values
            for (int i = 0; i < websites.Count; ++i)
            {
                string WebsiteLabel = websiteLabels[i];
                string Website = websites[i];

                Label lblWebsite = new Label();
                lblWebsite.Text = WebsiteLabel;
                lblWebsite.CssClass = "toolbar_text";

                HyperLink linkWebsiteText = new HyperLink();
                linkWebsiteText.Text = Website;
                linkWebsiteText.NavigateUrl = @"http://" + Website;
                linkWebsiteText.CssClass = "toolbar_text";
                linkWebsiteText.Target = "_blank";  // open in new window/tab

                if (saasStyle)
                    PHAddressTextEmail.Controls.Add(new LiteralControl(@"<br />"));
                else
                {
                    // In the plain layout the first website only opens a paragraph and each later
                    // one closes the previous paragraph first; with no phones, as in
                    // PopulateOnPremise, this starts the run of entry paragraphs.
                    if (i > 0)
                        PHAddressTextEmail.Controls.Add(new LiteralControl(@"</p>"));
                    PHAddressTextEmail.Controls.Add(new LiteralControl(@"<p style=""line-height:0;"">"));
                }
                PHAddressTextEmail.Controls.Add(lblWebsite);
                PHAddressTextEmail.Controls.Add(linkWebsiteText);
            }

            for (int i = 0; i < emails.Count; ++i)
            {
                string EmailLabel = emailLabels[i];
                string Email = emails[i];

                Label lblEmail = new Label();
                lblEmail.Text = EmailLabel;
                lblEmail.CssClass = "toolbar_text";

                HyperLink linkEmailText = new HyperLink();
                linkEmailText.Text = Email;
                // The mail link prefixes mailto: to the value, while the shown text stays as
                // given.
                linkEmailText.NavigateUrl = @"mailto:" + Email;
                linkEmailText.CssClass = "toolbar_text";
                linkEmailText.Target = "_blank";  // open in new window/tab

                if (saasStyle)
                    PHAddressTextEmail.Controls.Add(new LiteralControl(@"<br />"));
                else
                {
                    PHAddressTextEmail.Controls.Add(new LiteralControl(@"</p>"));
                    PHAddressTextEmail.Controls.Add(new LiteralControl(@"<p style=""line-height:0;"">"));
                }
                PHAddressTextEmail.Controls.Add(lblEmail);
                PHAddressTextEmail.Controls.Add(linkEmailText);
            }

            if (!saasStyle)
            {
                // The plain layout ends by closing the last entry paragraph and adding a spacer
                // paragraph.
                PHAddressTextEmail.Controls.Add(new LiteralControl(@"</p>"));
                PHAddressTextEmail.Controls.Add(new LiteralControl(@"<p style=""line-height:0;"">&nbsp</p>"));
            }

            return output;
        }
    }
}
