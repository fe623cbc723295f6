/*
 * Shows and edits system-wide address book preferences: general defaults, up to four
 * phone-integration options, the fiscal year start month, multi-currency and corporate currency, a
 * user-tracking flag and the mobile result limit. Page_Load labels the controls and fills the
 * month and currency lists on first load, then LoadSettings copies stored values into the
 * controls, and SaveSettings validates and writes them back through the AbMaster access objects.
 * The Mode property switches every control between read-only View and editable Modify, keeping the
 * page state in a hidden field. Fiscal year, corporate currency and multi-currency changes are
 * raised as events while the control sits in View mode. The host answers by calling the matching
 * On...Changed method, which restores Modify mode and either commits or rolls back against the
 * value kept in a hidden field.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Runtime.InteropServices;
using System.Text;
using Valraria.Data;
using Valraria.Portal.Shared;
using static Valraria.Data.AddressBook;
using Valraria.Web;

namespace RenvaZa.Content.Controls
{
    public class Pref_SysOptions : System.Web.UI.UserControl
    {
        /// <summary>
        /// Selects the localized confirmation text that GetMessage returns for each kind of
        /// sensitive change the host may confirm.
        /// </summary>
        public enum MessageId
        { 
            ChangeFiscalYear = 0,
            EnableMultiCurrency = 1,
            ChangeCorporateCurrency = 2
        };
        
        protected enum MessageType
        { 
            Warning,
            Information,
            Error
        };

        /// <summary>
        /// Holds the PageState name as text; the Mode getter parses it with Enum.Parse, so it must
        /// already contain a valid name before Mode is read.
        /// </summary>
        protected HiddenField hdfCtrlMode;
        protected Label lblSysTitle;
        protected Label lblAbName;
        protected TextBox txtAbName;
        protected Label lblIDPrefix;
        protected TextBox txtIdPrefix;
        protected Label lblOverviewPageTitle;
        protected TextBox txtOverviewTitle;
        protected CheckBox ckAutoAssignAbId;
        protected CheckBox ckAutoAssignOppId;
        protected CheckBox ckPhoneFormat;
        protected HtmlGenericControl lblPhoneFormatText;
        protected CheckBox ckNotifyPartner;
        protected HtmlGenericControl lblNotifyPartnerText;
        protected CheckBox ckShowOnlyMemOf;
        protected HtmlGenericControl lblShowOnlyMemOfText;
        protected CheckBox ckHideLoggingNoteValue;
        protected HtmlGenericControl lblckHideLoggingNoteValue;
        protected Label lblVoipTitle;
        protected Label lblVoipOption1;
        protected Label lblVoipDesc1;
        protected TextBox txtVoipDesc1;
        protected Label lblVoipURL1;
        protected TextBox txtVoipURL1;
        protected Label lblVoipOption2;
        protected Label lblVoipDesc2;
        protected TextBox txtVoipDesc2;
        protected Label lblVoipURL2;
        protected TextBox txtVoipURL2;
        protected Label lblVoipOption3;
        protected Label lblVoipDesc3;
        protected TextBox txtVoipDesc3;
        protected Label lblVoipURL3;
        protected TextBox txtVoipURL3;
        protected Label lblVoipOption4;
        protected Label lblVoipDesc4;
        protected TextBox txtVoipDesc4;
        protected Label lblVoipURL4;
        protected TextBox txtVoipURL4;
        protected Label VOIPOptionErrorLabel;
        protected Label lblFiscalTitle;
        protected Label lblFiscalYear;
        /// <summary>
        /// Last accepted fiscal year start month as a list index; used as the baseline when
        /// detecting and rolling back a change of ddlFiscalYear.
        /// </summary>
        protected HiddenField hdfFiscalYear;
        protected DropDownList ddlFiscalYear;
        protected Label lblFiscalYearText;
        protected Panel panelCurrencyMgr;
        protected Label lblCurrencyTitle;
        /// <summary>
        /// Holds "True" or "False" (from Convert.ToString on a bool) once LoadSettings has run; the
        /// Mode setter and ddlCurrency_SelectedIndexChanged parse it with Convert.ToBoolean.
        /// </summary>
        protected HiddenField hdfMultiCurrencyEnabled;
        /// <summary>
        /// Set by OnMulitCurrencyEnabled; SaveSettings compares it to "TRUE" ignoring case to
        /// decide whether to add the currency key field to opportunity lists.
        /// </summary>
        protected HiddenField hdfAddCurrencyField;
        protected CheckBox ckEnableMultiCurrency;
        protected HtmlGenericControl lblEnableMultiCurrencyText;
        protected Label lblCorpCurrency;
        /// <summary>
        /// Last accepted corporate currency id, the baseline for detecting and rolling back a
        /// change of ddlCurrency.
        /// </summary>
        protected HiddenField hdfCorpCurrencyId;
        protected DropDownList ddlCurrency;
        protected Label lblCorpCurrencyText;
        protected TextBox txtCurrency;
        protected Panel lblUIUserTrackSettingPanel;
        protected Label lblUIUserTrackSettingTitle;
        protected HiddenField hdfUIUserTrackEnabled;
        protected CheckBox ckEnableUIUserTrack;
        protected HtmlGenericControl lblEnableUIUserTrackText;
        protected Label lblEnableUIUserTrackPolicyText;
        protected HyperLink lblEnableUIUserTrackPolicyLink;
        protected Label lblEnableUIUserTrackNoteText;
        protected Label lblMobileAccess;
        protected Label lblMaxNumEntriesReturn;
        protected DropDownList ddlMaxNumEntries;

        /// <summary>
        /// Occurs when the user attempts to change the Fiscal Year.
        /// </summary>
        public event EventHandler FiscalYearChanging;

        /// <summary>
        /// Occurs when the user attempts to change the Corporate Currency.
        /// </summary>
        public event EventHandler CorporateCurrencyChanging;

        /// <summary>
        /// Occurs when the user attempts to enable Multi-Currency.
        /// </summary>
        public event EventHandler MultiCurrencyEnabling;

        #region Properties
        /// <summary>
        /// Windows INI reader. When the key is missing, it copies the given default (here empty)
        /// into the buffer. (kernel32 is not on Linux: the stand-in in stubs/Kernel32 reads the file.)
        /// </summary>
        private static UInt32 GetPrivateProfileString(
           string lpAppName,
           string lpKeyName,
           string lpDefault,
           StringBuilder lpReturnedString,
           UInt32 nSize,
           string lpFileName) => Kernel32.ProfileApi.GetPrivateProfileString(lpAppName, lpKeyName, lpDefault, lpReturnedString, nSize, lpFileName);

        /// <summary>
        /// Address book master kept on the session; every data access object in this control is
        /// created from it with LoginString.
        /// </summary>
        protected Valraria.Data.AddressBookMaster AbMaster
        {
            get
            {
                return ValrariaSession.AbMaster;
            }
        }

        protected string LoginString
        {
            get
            {
                // Reads the login string with "as", so a missing or non-string session value
                // yields null rather than an exception.
                return Session["loginString"] as string;
            }
        }
        protected User CurrentUser
        {
            get
            {
                // Direct cast: a value of another type throws InvalidCastException, and a missing
                // entry yields null, which fails on the Rights lookups.
                return (Valraria.Data.User)Session["loggedInUser"];
            }
        }
        protected RenvaZa.StrResourceMgr StrResMgr
        {
            get
            {
                // Page_Load returns early when this is null, so no labels, lists or settings are
                // loaded in that case.
                return (StrResourceMgr)Session["StringResourceManager"];
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the controls are in view or modify mode.
        /// </summary>
        public PageState Mode
        {
            get
            {
                return (PageState)System.Enum.Parse(typeof(PageState), hdfCtrlMode.Value);
            }
            set
            {
                // Stores the name first, so each later read of Mode in this setter returns the new
                // value.
                hdfCtrlMode.Value = System.Enum.GetName(typeof(PageState), value);

                // put all controls in a List
                List<Control> lstCtrl = new List<Control>();
                // Only direct children of the control and of panelCurrencyMgr are collected;
                // controls nested deeper are not switched by the loop below.
                foreach (Control ctrl in Controls)
                {
                    lstCtrl.Add(ctrl);
                }

                foreach (Control ctrl in panelCurrencyMgr.Controls)
                {
                    lstCtrl.Add(ctrl);
                }

                foreach (Control ctrl in lstCtrl)
                {
                    // Exact type comparison: a class derived from TextBox or CheckBox is not
                    // matched and keeps its current state.
                    if (ctrl.GetType() == typeof(TextBox))
                    {
                        TextBox txt = (TextBox)ctrl;
                        txt.ReadOnly = (Mode == PageState.View);
                        // An empty CssClass in Modify mode drops the view styling that was set in
                        // View mode.
                        txt.CssClass = (Mode == PageState.View) ? "textbox_view" : "";
                    }
                    else if (ctrl.GetType() == typeof(CheckBox))
                    {
                        ((CheckBox)ctrl).Enabled = ((Mode != PageState.View));
                    }
                }

                if (Mode == PageState.Modify)
                {
                    // Convert.ToBoolean throws on an empty hidden field, so this setter must run
                    // only after LoadSettings has filled hdfMultiCurrencyEnabled.
                    if (System.Convert.ToBoolean(hdfMultiCurrencyEnabled.Value))
                    {
                        // Once Multi-Currency was enabled, can't disable it.
                        ckEnableMultiCurrency.Enabled = false;
                    }

                    // The dropdown is editable when the checkbox is disabled (multi-currency is
                    // already on and locked) or when it is enabled and checked; e.g.
                    // multi-currency off and box unchecked gives false, so the currency cannot be
                    // picked.
                    ddlCurrency.Enabled = !(ckEnableMultiCurrency).Enabled || (ckEnableMultiCurrency.Enabled && ckEnableMultiCurrency.Checked);
                    // The symbol text box follows the dropdown: editable only while a currency may
                    // be chosen.
                    txtCurrency.ReadOnly = !ddlCurrency.Enabled;
                    txtCurrency.Enabled = ddlCurrency.Enabled;
                    ckEnableUIUserTrack.Enabled = (Mode == PageState.Modify);
                    ddlMaxNumEntries.Enabled = (Mode == PageState.Modify);
                }
                else
                {
                    // View mode branch: the read-only currency label is used instead of the hidden
                    // dropdown.
                    lblCorpCurrencyText.Enabled = true;
                    txtCurrency.ReadOnly = false;
                }

                lblFiscalYearText.Visible = (Mode == PageState.View);
                // The currency text label is shown only in View mode and only to users allowed to
                // manage currencies.
                lblCorpCurrencyText.Visible = (Mode == PageState.View && CurrentUser.Rights.AllowManageCurrencies.Value == true);

                // For Team or Group editions, the visibility of the fiscal year list does not follow the page state
                if (!Editions.IsGroupEdition() && !Editions.IsTeamEdtion())
                {
                  ddlFiscalYear.Visible = (Mode == PageState.Modify);
                }
                // Outside Modify mode the dropdowns are hidden and the matching text labels shown
                // instead.
                ddlCurrency.Visible = (Mode == PageState.Modify);
                
                // For Team Edition, don't display the whole Currency block ("Enable Multi-currency", "Product corporate currency" and "Settings")
                if (Editions.IsTeamEdtion())
                {
                    panelCurrencyMgr.Visible = false;
                }

                // The "User Track Settings" tab should be always displayed in the Admin tool.
                lblUIUserTrackSettingPanel.Visible = true;
            }
        }

        /// <summary>
        /// Returns the localized text for the given message id; an id outside the three cases
        /// yields an empty string.
        /// </summary>
        public string GetMessage(MessageId msgId)
        {
            string strMsg = "";

            switch(msgId)
            { 
                case MessageId.ChangeCorporateCurrency :
                    strMsg = StrResMgr.GetString(-1, "MSG_PREF_SYSOP_SYSTEM_UPDATE_CORP_CURRENCY", true);
                    break;
                case MessageId.ChangeFiscalYear :
                    strMsg = StrResMgr.GetString(-1, "MSG_PREF_SYSOP_SYSTEM_CHANGE_FISCAL_YEAR", true);
                    break;
                case MessageId.EnableMultiCurrency :
                    strMsg = StrResMgr.GetString(-1, "MSG_PREF_SYSOP_SYSTEM_ENABLE_MULTICURRENCY", true);
                    break;
            }

            return strMsg;
        }
                    
        /// <summary>
        /// Loads the settings.
        /// </summary>
        public void LoadSettings()
        {
            // The activation context is pushed before reading the system settings and popped right
            // after, so the later access objects in this method are created outside it.
            IntPtr hActCtx = ValrariaSession.PushActivationContext();

            SystemSettings abSetting = AbMaster.ReadAbSystemSettings(LoginString);
            GlobalAccess glbSetting = new GlobalAccess();

            ValrariaSession.PopActivationContext(hActCtx);

            // Text fields and the two auto-assign checkboxes come straight from the system
            // settings record.
            txtAbName.Text = abSetting.AddressBookName;
            txtIdPrefix.Text = abSetting.IdPrefix;
            txtOverviewTitle.Text = abSetting.OverviewPageTitle;
            
            ckAutoAssignAbId.Checked = abSetting.SystemToAssignAbEntryId;
            ckAutoAssignOppId.Checked = abSetting.SystemToAssignOpportunityId;

            ConfigSettingAccess csAccess = AbMaster.CreateConfigSettingAccess(LoginString);

            // Auto Phone Format
            ConfigSetting csAutoPhoneFmt = csAccess.GetConfigSetting(string.Empty, string.Empty, "Auto Phone Format", string.Empty);
            if (csAutoPhoneFmt != null)
            {
                // Stored text is compared in lower case, so "True" as written by SaveSettings with
                // bool.ToString() checks the box and any other text clears it.
                ckPhoneFormat.Checked = (csAutoPhoneFmt.StringValue.Value.ToLower() == "true") ? true : false;
            }
            else
            {
                // With no stored row, automatic phone formatting is shown as on.
                ckPhoneFormat.Checked = true;
            }

            ckNotifyPartner.Checked = abSetting.NotifyPartner;
            // Others
            ckShowOnlyMemOf.Checked = abSetting.ShowOnlyMyGroups;

            // Hide Logging Note Value 
            ConfigSetting csHideLoggingNoteValue = csAccess.GetConfigSetting(string.Empty, string.Empty, @"Preferences", "HideLoggingNoteValue");
            if (csHideLoggingNoteValue != null)
            {
                // Only an integer value of 1 checks the box; any other stored integer clears it.
                ckHideLoggingNoteValue.Checked = (csHideLoggingNoteValue.IntegerValue.Value == 1) ? true : false;
            }
            else
            {
                ckHideLoggingNoteValue.Checked = false;
            }

            if (!Editions.IsGroupEdition() && !Editions.IsTeamEdtion())
            {
              // The dropdown index is the enum value cast to int. Item order filled in Page_Load
              // (January..December) must stay aligned with FiscalYearStartMonth.
              ddlFiscalYear.SelectedIndex = (int)abSetting.FiscalYearStart;

              OptionAccess optionAccess = AbMaster.CreateOptionAccess(LoginString);
              // Replaces the ShowOnlyMyGroups value set above with the option access result when
              // the fiscal year block applies.
              ckShowOnlyMemOf.Checked = optionAccess.IsUserAndGroupUniverseRestricted();

              MxAbAccessFiscal access = AbMaster.CreateQuotaAccess(LoginString);

              FiscalYearStartMonth fiscalYearStartMonth = access.ReadFiscalYearStartMonth();
              // Sets the index last from the quota access value, which is what the page shows
              // after load; the index relies on the dropdown holding January to December in enum
              // order.
              ddlFiscalYear.SelectedIndex = (int)fiscalYearStartMonth;
              // Records the loaded month as the baseline that the fiscal year change handler and
              // OnFiscalYearChanged compare against or restore.
              hdfFiscalYear.Value = Convert.ToString((int)fiscalYearStartMonth);
            }

            // Multi-Currency & Corporate Currency setting
            MxAbAccessFiscal currencyAccess = AbMaster.CreateCurrencyAccess(LoginString);
            // An empty or null corporate currency key means multi-currency has not been turned on
            // yet.
            string strCorpCurrency = currencyAccess.ReadCorporateCurrencyKey();
            hdfMultiCurrencyEnabled.Value = Convert.ToString(!string.IsNullOrEmpty(strCorpCurrency));   // empty value if multi-currency not enabled
            ckEnableMultiCurrency.Checked = !string.IsNullOrEmpty(strCorpCurrency);
            if (Mode == PageState.Modify)
            {
                ckEnableMultiCurrency.Enabled = !string.IsNullOrEmpty(strCorpCurrency);   // Once multi-currency is enabled, make it irreversable
            }

            if (!string.IsNullOrEmpty(strCorpCurrency))
            {
                // Both the dropdown and the baseline get the converted id; DropDownList throws
                // when SelectedValue is set to a value not among its items, so the id must match
                // one read from the currency file.
                hdfCorpCurrencyId.Value = ddlCurrency.SelectedValue = Currency.ConvertToCurrencyId(strCorpCurrency); // Update the hidden field and the selected value of the dropdownlist as well
            }
            else
            {
                // With no stored currency and a filled list, the first list entry becomes both the
                // selection and the baseline.
                if (ddlCurrency.Items.Count > 0)
                {
                    ddlCurrency.SelectedIndex = 0;  // Default selection to USD
                    hdfCorpCurrencyId.Value = ddlCurrency.SelectedValue;
                }
            }
            // Refresh the text box for Corporate Currency Symbol
            SetSelectedCurrencyFormat();

            // Recomputes dropdown state from the checkbox after the stored values are applied; the
            // Mode setter later recomputes it again when Page_Load reassigns Mode.
            ddlCurrency.Enabled = (ckEnableMultiCurrency.Enabled && ckEnableMultiCurrency.Checked) ? true : false;  // Disable the dropdownlist if the multi currency is not enabled or the setting is irreversable.
            txtCurrency.ReadOnly = !ddlCurrency.Enabled;

            // Text labels used in View mode mirror the selected items, or stay empty when nothing
            // is selected.
            lblFiscalYearText.Text = (ddlFiscalYear.SelectedItem == null) ? "" : ddlFiscalYear.SelectedItem.Text;
            lblCorpCurrencyText.Text = (ddlCurrency.SelectedItem == null) ? "" : ddlCurrency.SelectedItem.Text;

            // Clears all eight fields first so options with no stored row, or an empty stored
            // value, show as blank.
            txtVoipDesc1.Text = "";
            txtVoipURL1.Text = "";
            txtVoipDesc2.Text = "";
            txtVoipURL2.Text = "";
            txtVoipDesc3.Text = "";
            txtVoipURL3.Text = "";
            txtVoipDesc4.Text = "";
            txtVoipURL4.Text = "";
            // Reads the PhoneIntegration rows with empty application and task codes; SaveSettings
            // uses the same filter, so both touch the same rows.
            ConfigSettingList VoipSettings = csAccess.ReadList(@"AND(EQ(KeyCode,""PhoneIntegration""),EQ(ApplicationCode,""""),EQ(TaskCode,""""))");
            foreach (ConfigSetting setting in VoipSettings)
            {
                // Rows with empty text are skipped and their fields keep the blank set above; the
                // sub key code picks which of the eight fields receives the value.
                if(setting.StringValue.Value != "")
                {
                    string value = setting.StringValue.Value;
                    string subKeyCode = setting.SubKeyCode.Value;
                    if(subKeyCode == "VOIP_DESC1")
                    {
                        txtVoipDesc1.Text = value;
                    }
                    if(subKeyCode == "VOIP_URL1")
                    {
                        txtVoipURL1.Text = value;
                    }
                    if(subKeyCode == "VOIP_DESC2")
                    {
                        txtVoipDesc2.Text = value;
                    }
                    if(subKeyCode == "VOIP_URL2")
                    {
                        txtVoipURL2.Text = value;
                    }
                    if(subKeyCode == "VOIP_DESC3")
                    {
                        txtVoipDesc3.Text = value;
                    }
                    if(subKeyCode == "VOIP_URL3")
                    {
                        txtVoipURL3.Text = value;
                    }
                    if(subKeyCode == "VOIP_DESC4")
                    {
                        txtVoipDesc4.Text = value;
                    }
                    if(subKeyCode == "VOIP_URL4")
                    {
                        txtVoipURL4.Text = value;
                    }
                }
            }
            // Hides any validation message left from an earlier failed save.
            VOIPOptionErrorLabel.Visible = false;

            string sPendoEnableValue = glbSetting.GetMaConfigString("", "Global Settings", "ENABLE_PENDO_ON_PREMISE");
            // Only the exact text "1" turns the tracking box on; null, "0" or any other text
            // leaves it off.
            ckEnableUIUserTrack.Checked = (sPendoEnableValue != null) && (sPendoEnableValue == "1");

            lblUIUserTrackSettingTitle.Text = HttpUtility.HtmlDecode(StrResMgr.GetString(-1, "GEN_TXT_USER_TRACK", true));
            ckEnableUIUserTrack.Text = "";
            lblEnableUIUserTrackText.InnerText = StrResMgr.GetString(-1, "GEN_TXT_ENABLE_USER_TRACK", true);
            // The "for" attribute ties the visible label to the checkbox's client id, so clicking
            // the text toggles the box.
            lblEnableUIUserTrackText.Attributes["for"] = ckEnableUIUserTrack.ClientID;
            lblEnableUIUserTrackPolicyText.Text = HttpUtility.HtmlDecode(StrResMgr.GetString(-1, "GEN_TXT_USER_TRACK_POLICY", true));
            lblEnableUIUserTrackPolicyLink.Text = HttpUtility.HtmlDecode(StrResMgr.GetString(-1, "GEN_TXT_USER_TRACK_POLICY_LINK", true));
            lblEnableUIUserTrackPolicyLink.NavigateUrl = "https://www.vendor.example/about-us/privacy-policy/";
            lblEnableUIUserTrackPolicyLink.CssClass = "hyper_link_text";
            lblEnableUIUserTrackPolicyLink.Target = "_blank";
            lblEnableUIUserTrackNoteText.Text = HttpUtility.HtmlDecode(StrResMgr.GetString(-1, "GEN_TXT_USER_TRACK_POLICY_NOTE", true));
            ckEnableUIUserTrack.Enabled = (Mode == PageState.Modify);

            // Mobile Access setting related
            lblMobileAccess.Text = StrResMgr.GetString(-1, "GEN_TXT_MOBILE_ACCESS", true);
            lblMaxNumEntriesReturn.Text = StrResMgr.GetString(-1, "GEN_MOBILE_MAX_NUM_RENTRIES_RETURN", true);
            // The list is rebuilt on every load; its values are what SaveSettings stores, with "0"
            // standing for all entries.
            ddlMaxNumEntries.Items.Clear();
            ddlMaxNumEntries.Items.Add(new ListItem(StrResMgr.GetString(-1, "GEN_ITEM_ALL", true), "0"));
            ddlMaxNumEntries.Items.Add(new ListItem("200", "200"));
            ddlMaxNumEntries.Items.Add(new ListItem("500", "500"));
            ddlMaxNumEntries.Items.Add(new ListItem("1000", "1000"));
            ddlMaxNumEntries.Items.Add(new ListItem("2000", "2000"));
            ddlMaxNumEntries.SelectedIndex = 2; // Default value "500"
            ConfigSetting cfgMaxNumEntries = csAccess.GetConfigSetting(string.Empty, string.Empty, @"Mobile Max Num Return", string.Empty);
            if (cfgMaxNumEntries != null)
            {
                // Maps the stored text to the list position; a value not in the list, e.g. "300",
                // leaves the default "500" selected.
                switch (cfgMaxNumEntries.StringValue.Value)
                {
                    case "0":
                        ddlMaxNumEntries.SelectedIndex = 0;
                        break;
                    case "200":
                        ddlMaxNumEntries.SelectedIndex = 1;
                        break;
                    case "500":
                        ddlMaxNumEntries.SelectedIndex = 2;
                        break;
                    case "1000":
                        ddlMaxNumEntries.SelectedIndex = 3;
                        break;
                    case "2000":
                        ddlMaxNumEntries.SelectedIndex = 4;
                        break;
                    default:
                        break;
                }
            }
            ddlMaxNumEntries.Enabled = (Mode == PageState.Modify);

            ValrariaSession.PopActivationContext(ValrariaSession.PushActivationContext());
        }


        /// <summary>
        /// Saves the settings.
        /// </summary>
        /// <returns></returns>
        public bool SaveSettings()
        {
            // Validate Lync Option
            if ((txtVoipDesc1.Text.Trim().Length == 0 && txtVoipURL1.Text.Trim().Length > 0) ||
                (txtVoipURL1.Text.Trim().Length == 0 && txtVoipDesc1.Text.Trim().Length > 0) ||
                (txtVoipDesc2.Text.Trim().Length == 0 && txtVoipURL2.Text.Trim().Length > 0) ||
                (txtVoipURL2.Text.Trim().Length == 0 && txtVoipDesc2.Text.Trim().Length > 0) ||
                (txtVoipDesc3.Text.Trim().Length == 0 && txtVoipURL3.Text.Trim().Length > 0) ||
                (txtVoipURL3.Text.Trim().Length == 0 && txtVoipDesc3.Text.Trim().Length > 0) ||
                (txtVoipDesc4.Text.Trim().Length == 0 && txtVoipURL4.Text.Trim().Length > 0) ||
                (txtVoipURL4.Text.Trim().Length == 0 && txtVoipDesc4.Text.Trim().Length > 0))
            {
                VOIPOptionErrorLabel.Visible = true;
                VOIPOptionErrorLabel.Text = StrResMgr.GetString(-1, "MSG_PREF_SYSOP_VOIP_OPTION_INCOMPLETE", true);
                return false;
            }
            else
            {
                VOIPOptionErrorLabel.Visible = false;
            }
 
            IntPtr hActCtx = ValrariaSession.PushActivationContext();

            // Reads the current record and overwrites only the fields this control edits before
            // writing it back, so other stored system fields keep their values.
            SystemSettings abSetting = AbMaster.ReadAbSystemSettings(LoginString);

            abSetting.OverviewPageTitle = txtOverviewTitle.Text.Trim();
            abSetting.AddressBookName = txtAbName.Text.Trim();
            abSetting.IdPrefix = txtIdPrefix.Text.Trim();
            abSetting.SystemToAssignAbEntryId = ckAutoAssignAbId.Checked;
            abSetting.SystemToAssignOpportunityId = ckAutoAssignOppId.Checked;
            abSetting.NotifyPartner = ckNotifyPartner.Checked;

            abSetting.ShowOnlyMyGroups = ckShowOnlyMemOf.Checked;

            // Converts the list position back to the enum, so position 0 becomes the first month
            // value; this relies on the same list order used on load.
            abSetting.FiscalYearStart = (FiscalYearStartMonth)ddlFiscalYear.SelectedIndex;
            AbMaster.UpdateAbSystemSettings(abSetting, LoginString);

            ValrariaSession.PopActivationContext(hActCtx);

            // Update Corporate Currency & Multi-Currency setting
            if (CurrentUser.Rights.AllowManageCurrencies.Value)
            {
                // Writes the corporate currency when multi-currency is being enabled (box enabled
                // and checked) or is already locked on (box disabled).
                if ((ckEnableMultiCurrency.Enabled && ckEnableMultiCurrency.Checked) ||
                    (!ckEnableMultiCurrency.Enabled))
                {
                    AbMaster.CreateCurrencyAccess(LoginString).UpdateCorporateCurrency(Currency.ConvertToKey(ddlCurrency.SelectedValue), ddlCurrency.SelectedItem.Text, txtCurrency.Text);
                    // The key field is added only when the host answered the multi-currency prompt
                    // with bAddCurrencyField set to true.
                    if (hdfAddCurrencyField.Value.ToUpper().Equals("TRUE"))
                    {
                        UdfAccess udfAccess = AbMaster.CreateUdfAccess(LoginString);
                        DetailFieldAccess detailAccess = AbMaster.CreateDetailFieldAccess(LoginString);
                        OpportunityAccess opAccess = AbMaster.CreateOpportunityAccess(LoginString);
                        // One option list entry per master opportunity type; each gets the key
                        // field definition below if it lacks one.
                        OptionList masterOppAccesses = opAccess.ReadKeyFieldListList(new Opportunity(),
                                                                                      AbMaster.CreateOptionAccess(LoginString));
                        KeyFieldDefinition definition = new KeyFieldDefinition();
                        definition.CodeId = 2;
                        definition.TypeId = 40;
                        // TypeId is the value the existence check compares, so a second save does
                        // not add a duplicate definition.
                        definition.IsUdfField = false; // always create a non-UDF key field 
                        definition.RightColumn = true;
                        
                        foreach (Option option in masterOppAccesses)
                        {
                            KeyFieldDefinitionList currentDefinitions = udfAccess.ReadKeyFieldDefinitionList(option.FieldValue, 
                                                                                                              AccessModeTypes.Create);
                            bool exist = false;
                            UdfDefinitionList oppUdfDeftList = udfAccess.ReadKeyFieldList(option.FieldValue);
                                                                                                           
                            // Any existing non-UDF key field with the same TypeId counts as
                            // already present and stops the search.
                            foreach (UdfDefinition fdf in oppUdfDeftList)
                            {
                                if ((fdf is KeyFieldDefinition) && ((KeyFieldDefinition)fdf).IsUdfField == false && fdf.TypeId == definition.TypeId)
                                {
                                    exist = true;
                                    break;
                                }
                            }
                            if (exist == false)
                            {
                                // The definition is appended to the list read for this option and
                                // the whole list is written back in Create mode.
                                oppUdfDeftList.Add(definition);
                                udfAccess.ModifyKeyFieldDefinitionList(currentDefinitions, AccessModeTypes.Create, oppUdfDeftList);
                            }
                        }
                    }
                }
            }

            // Update the Config settings
            List<string> strConfig_Name = new List<string>();
            List<string> strConfig_Value = new List<string>();

            // Names pair with the values added below by position, so both lists must keep the same
            // order and length (eight entries).
            strConfig_Name.AddRange(new string[] {"VOIP_DESC1", "VOIP_URL1", "VOIP_DESC2", "VOIP_URL2",
                                          "VOIP_DESC3", "VOIP_URL3", "VOIP_DESC4", "VOIP_URL4",});

            // Values are saved untrimmed, although the validation above checks the trimmed
            // lengths.
            strConfig_Value.Add(txtVoipDesc1.Text);
            strConfig_Value.Add(txtVoipURL1.Text);

            strConfig_Value.Add(txtVoipDesc2.Text);
            strConfig_Value.Add(txtVoipURL2.Text);

            strConfig_Value.Add(txtVoipDesc3.Text);
            strConfig_Value.Add(txtVoipURL3.Text);

            strConfig_Value.Add(txtVoipDesc4.Text);
            strConfig_Value.Add(txtVoipURL4.Text);
            ConfigSettingAccess csaAccess = AbMaster.CreateConfigSettingAccess(LoginString);

            ConfigSettingList cslCfgList = csaAccess.ReadList(@"AND(EQ(KeyCode,""PhoneIntegration""),EQ(ApplicationCode,""""),EQ(TaskCode,""""))");
            // Sub key codes are upper-cased so the lookup below ignores case; Dictionary.Add
            // throws if two rows share a sub key that differs only in case.
            Dictionary<string, ConfigSetting> allConfigSetting = new Dictionary<string,ConfigSetting>();
	        foreach (ConfigSetting cfg in cslCfgList)
	        {
                allConfigSetting.Add(cfg.SubKeyCode.Value.ToUpperInvariant(), cfg);
	        }
            // Existing rows are updated in place; a missing sub key gets a new PhoneIntegration
            // row, so an empty option is saved as an empty string rather than removed.
            for(int i = 0; i < strConfig_Name.Count; i++)
            {
                string name = strConfig_Name[i];
                string value = strConfig_Value[i];
                if(allConfigSetting.ContainsKey(name.ToUpperInvariant()))
                {
                    ConfigSetting cfg = allConfigSetting[name.ToUpperInvariant()];
                    cfg.StringValue.Value = value;
                    csaAccess.Update(cfg);
                }
                else
                {
                    ConfigSetting cfg = new ConfigSetting();
                    cfg.KeyCode.Value = "PhoneIntegration";
                    cfg.ApplicationCode.Value = "";
                    cfg.TaskCode.Value = "";
                    cfg.Flag.Value = 0;
                    cfg.IntegerValue.Value = 0;
                    cfg.SubKeyCode.Value = name;
                    cfg.StringValue.Value = value;
                    csaAccess.Insert(cfg);
                }

            }

            // Auto Phone format
            ConfigSetting csAutoPhoneFmt = csaAccess.GetConfigSetting(string.Empty, string.Empty, @"Auto Phone Format", string.Empty);
            // Stores "True" or "False" from bool.ToString(), which LoadSettings reads back by
            // comparing in lower case.
            if (csAutoPhoneFmt != null)
            {
                csAutoPhoneFmt.StringValue.Value = ckPhoneFormat.Checked.ToString();
                csaAccess.Update(csAutoPhoneFmt);
            }
            else
            {
                ConfigSetting cfgAddNew = new ConfigSetting();
                cfgAddNew.ApplicationCode.Value = "";
                cfgAddNew.TaskCode.Value = "";
                cfgAddNew.KeyCode.Value = "Auto Phone Format";
                cfgAddNew.SubKeyCode.Value = "";
                cfgAddNew.StringValue.Value = ckPhoneFormat.Checked.ToString();
                csaAccess.Insert(cfgAddNew);
            }

            // Hide Logging Note Value 
            ConfigSetting csHideLoggingNoteValue = csaAccess.GetConfigSetting(string.Empty, string.Empty, @"Preferences", @"HideLoggingNoteValue");
            // Stored as an integer, 1 for checked and 0 for unchecked, with an empty string value
            // on a new row, matching the integer test in LoadSettings.
            if (csHideLoggingNoteValue != null)
            {
                csHideLoggingNoteValue.IntegerValue.Value = (ckHideLoggingNoteValue.Checked == true) ? 1 : 0;
                csaAccess.Update(csHideLoggingNoteValue);
            }
            else
            {
                ConfigSetting csHideLoggingNoteValueAddNew = new ConfigSetting();

                csHideLoggingNoteValueAddNew.ApplicationCode.Value = "";
                csHideLoggingNoteValueAddNew.TaskCode.Value = "";
                csHideLoggingNoteValueAddNew.KeyCode.Value = @"Preferences";
                csHideLoggingNoteValueAddNew.SubKeyCode.Value = @"HideLoggingNoteValue";
                csHideLoggingNoteValueAddNew.StringValue.Value = "";
                csHideLoggingNoteValueAddNew.IntegerValue.Value = ((ckHideLoggingNoteValue.Checked == true) ? 1 : 0);
                csaAccess.Insert(csHideLoggingNoteValueAddNew);
            }

            // Writes the tracking flag as "1" or "0" to the global setting that LoadSettings reads
            // through GlobalAccess.
            SavePendoConfiguration();
            
            // Mobile Max Num Return setting
            string sMobMaxNumReturn = ddlMaxNumEntries.SelectedValue;
            // Saves the selected list value, e.g. "0" for all entries or "1000", which
            // LoadSettings maps back to a list position.
            ConfigSetting csMobMaxNumRetAddNew = csaAccess.GetConfigSetting(string.Empty, string.Empty, @"Mobile Max Num Return", string.Empty);
            if (csMobMaxNumRetAddNew != null)
            {
                csMobMaxNumRetAddNew.StringValue.Value = sMobMaxNumReturn;
                csaAccess.Update(csMobMaxNumRetAddNew);
            }
            else
            {
                ConfigSetting cfgMobMaxNumRetAddNew = new ConfigSetting();
                cfgMobMaxNumRetAddNew.ApplicationCode.Value = "";
                cfgMobMaxNumRetAddNew.TaskCode.Value = "";
                cfgMobMaxNumRetAddNew.KeyCode.Value = "Mobile Max Num Return";
                cfgMobMaxNumRetAddNew.SubKeyCode.Value = "";
                cfgMobMaxNumRetAddNew.StringValue.Value = sMobMaxNumReturn;
                csaAccess.Insert(cfgMobMaxNumRetAddNew);
            }

            ValrariaSession.PopActivationContext(ValrariaSession.PushActivationContext());

            // The only false result is the phone option validation failure above; everything after
            // it reports true.
            return true;
        }

        /// <summary>
        /// Turns the tracking checkbox into "1" or "0" and writes it as a global setting inside its
        /// own activation context push and pop.
        /// </summary>
        protected void SavePendoConfiguration()
        {
            IntPtr hActCtx = ValrariaSession.PushActivationContext();
            String strVal = "0";

            ConfigSettingAccess csaGlbSettingAccess = AbMaster.CreateConfigSettingAccess(LoginString);

            strVal = (ckEnableUIUserTrack.Checked == true) ? "1" : "0";
            csaGlbSettingAccess.SetGlobalSetting("ENABLE_PENDO_ON_PREMISE", strVal);

            ValrariaSession.PopActivationContext(hActCtx);
        }

        /// <summary>
        /// Called when the Fiscal Year change attempt is rejected or accepted.
        /// </summary>
        /// <param name="cancel">true if the change was rejected.</param>
        public void OnFiscalYearChanged(bool cancel)
        {
            // The change handler switched to View mode while the host asked for confirmation; this
            // restores editing before applying the answer.
            Mode = PageState.Modify;

            if (cancel)
            {
                // Rolls back to the baseline index, e.g. baseline 0 and selection 3 returns to 0,
                // and refreshes the View-mode label to match.
                ddlFiscalYear.SelectedIndex = Convert.ToInt32(hdfFiscalYear.Value);
                lblFiscalYearText.Text = (ddlFiscalYear.SelectedItem == null) ? "" : ddlFiscalYear.SelectedItem.Text;
            }
            else
            {
                // Accepts the new month by making the current index the new baseline for later
                // comparisons.
                hdfFiscalYear.Value = ddlFiscalYear.SelectedIndex.ToString();
            }
        }

        /// <summary>
        /// Called with the host's answer after MultiCurrencyEnabling; cancel clears the box before
        /// Mode is reapplied, so the currency dropdown is disabled again.
        /// </summary>
        public void OnMulitCurrencyEnabled(bool cancel, bool bAddCurrencyField)
        {
            if(cancel)
            {
                // Uncheck the checkbox for enabling multi currency if the user decides NOT to enable it.
                ckEnableMultiCurrency.Checked = false;
            }
            Mode = PageState.Modify;
            // Stored as "True" or "False" and read by SaveSettings ignoring case.
            hdfAddCurrencyField.Value = bAddCurrencyField.ToString();
        }

        /// <summary>
        /// Called with the host's answer after CorporateCurrencyChanging; Modify mode is restored
        /// first.
        /// </summary>
        public void OnCorporateCurrencyChanged(bool cancel)
        {
            Mode = PageState.Modify;

            if (cancel)
            {
                // Rolls the dropdown back to the baseline id and refreshes both the label and the
                // symbol text box for that currency.
                ddlCurrency.SelectedValue = hdfCorpCurrencyId.Value;
                lblCorpCurrencyText.Text = (ddlCurrency.SelectedItem == null) ? "" : ddlCurrency.SelectedItem.Text;
                SetSelectedCurrencyFormat();
            }
            else
            {
                // Accepts the new currency by making it the baseline.
                hdfCorpCurrencyId.Value = ddlCurrency.SelectedValue;
            }
        }

        #endregion

        #region Events

        protected void Page_Load(object sender, EventArgs e)
        {

            // Without the string resource manager nothing can be labelled, so the whole load is
            // skipped.
            if (StrResMgr == null)
                return;

            // Everything below runs only on the first request; postbacks keep control contents and
            // states through view state.
            if (!IsPostBack)
            {
                if (!Editions.IsQuotaManagementAvailable() || Editions.IsGroupEdition() || Editions.IsTeamEdtion())
                {
                  // Chained assignment hides the title, label and month list together.
                  lblFiscalTitle.Visible = lblFiscalYear.Visible = ddlFiscalYear.Visible = false;

                }
                lblSysTitle.Text = StrResMgr.GetString(-1, "FLD_PREF_SYSOP_SYSTEM_DEFAULTS", true);
                lblAbName.Text = StrResMgr.GetFieldLabel(-1, "FLD_PREF_SYSOP_AB_NAME");

                // For Team Edition, don't display the ID Prefix for Address, Opportunity, etc. Otherwise, the long "Idprefix" would bust the page layout 
                if (Editions.IsTeamEdtion())
                {
                    lblIDPrefix.Visible = false;
                    txtIdPrefix.Visible = false;
                }
                else
                {
                    lblIDPrefix.Text = StrResMgr.GetFieldLabel(-1, "FLD_PREF_SYSOP_ID_PREFIX");
                }

                lblOverviewPageTitle.Text = StrResMgr.GetFieldLabel(-1, "FLD_PREF_SYSOP_OVERVIEWPAGE_TITLE");

                ckAutoAssignAbId.Text = StrResMgr.GetString(-1, "FLD_PREF_SYSOP_AUTO_ASSIGN_AB_ID", true);
                ckAutoAssignOppId.Text = StrResMgr.GetString(-1, "FLD_PREF_SYSOP_AUTO_ASSIGN_OPP_ID", true);

                // Checkbox text is emptied because the separate label element carries the visible
                // text.
                ckPhoneFormat.Text = "";

                // for Accessibility for Disable Users - Visible text uses <label for />
                lblPhoneFormatText.InnerText = HttpUtility.HtmlDecode(StrResMgr.GetString(-1, "FLD_PREF_SYSOP_PHONE_FORMAT", true));
                lblPhoneFormatText.Attributes["for"] = ckPhoneFormat.ClientID;

                ckNotifyPartner.Text = "";
                // for Accessibility for Disable Users - Visible text uses <label for />
                lblNotifyPartnerText.InnerText = HttpUtility.HtmlDecode(StrResMgr.GetString(-1, "FLD_PREF_SYSOP_NOTIFY_PARTNER", true));
                lblNotifyPartnerText.Attributes["for"] = ckNotifyPartner.ClientID;

                // Hide the "Notify Partners" setting for Team Edition
                if (Editions.IsTeamEdtion())
                {
                    ckNotifyPartner.Visible = false;
                    lblNotifyPartnerText.Visible = false;
                }

                ckShowOnlyMemOf.Text = "";
                // for Accessibility for Disable Users - Visible text uses <label for />
                lblShowOnlyMemOfText.InnerText = StrResMgr.GetString(-1, "GEN_PREF_USER_GROUP_OPTIONS_SHOW_ONLY_MEMBERS", true);
                lblShowOnlyMemOfText.Attributes["for"] = ckShowOnlyMemOf.ClientID;

                ckHideLoggingNoteValue.Text = "";
                lblckHideLoggingNoteValue.InnerText = StrResMgr.GetString(-1, "GEN_PREF_USER_GROUP_OPTIONS_HIDE_OPP_CS_LOGGING_NOTES_VALUE", true);
                lblckHideLoggingNoteValue.Attributes["for"] = ckHideLoggingNoteValue.ClientID;

                // Voip / Lync Options
                lblVoipTitle.Text = StrResMgr.GetString(-1, "FLD_PREF_SYSOP_VOIP_INTEGRATION", true);
                lblVoipDesc1.Text = StrResMgr.GetString(-1, "FLD_PREF_SYSOP_VOIP_DESC", true);
                lblVoipURL1.Text = StrResMgr.GetString(-1, "FLD_PREF_SYSOP_VOIP_URL", true);
                lblVoipDesc2.Text = StrResMgr.GetString(-1, "FLD_PREF_SYSOP_VOIP_DESC", true);
                lblVoipURL2.Text = StrResMgr.GetString(-1, "FLD_PREF_SYSOP_VOIP_URL", true);
                lblVoipDesc3.Text = StrResMgr.GetString(-1, "FLD_PREF_SYSOP_VOIP_DESC", true);
                lblVoipURL3.Text = StrResMgr.GetString(-1, "FLD_PREF_SYSOP_VOIP_URL", true);
                lblVoipDesc4.Text = StrResMgr.GetString(-1, "FLD_PREF_SYSOP_VOIP_DESC", true);
                lblVoipURL4.Text = StrResMgr.GetString(-1, "FLD_PREF_SYSOP_VOIP_URL", true);
                lblVoipOption1.Text = StrResMgr.GetString(-1, "FLD_PREF_SYSOP_VOIP_OPTION1", true);
                lblVoipOption2.Text = StrResMgr.GetString(-1, "FLD_PREF_SYSOP_VOIP_OPTION2", true);
                lblVoipOption3.Text = StrResMgr.GetString(-1, "FLD_PREF_SYSOP_VOIP_OPTION3", true);
                lblVoipOption4.Text = StrResMgr.GetString(-1, "FLD_PREF_SYSOP_VOIP_OPTION4", true);

                lblFiscalTitle.Text = StrResMgr.GetString(-1, "FLD_PREF_SYSOP_FISCAL_YEAR", true);
                lblFiscalYear.Text = StrResMgr.GetFieldLabel(-1, "GEN_PREF_FISCAL_YEAR_START_MONTH");

                lblCurrencyTitle.Text = StrResMgr.GetString(-1, "FLD_PREF_SYSOP_MULTICURRENCY", true);
                ckEnableMultiCurrency.Text = "";
                lblEnableMultiCurrencyText.InnerText = StrResMgr.GetString(-1, "FLD_PREF_SYSOP_ENABLE_MULTI_CURRENCY", true);
                lblEnableMultiCurrencyText.Attributes["for"] = ckEnableMultiCurrency.ClientID;
                lblCorpCurrency.Text = StrResMgr.GetFieldLabel(-1, "FLD_PREF_SYSOP_COPR_CURRENCY");

                // Used here only for the localized month names.
                MxAbAccessFiscal quotaAccess = AbMaster.CreateQuotaAccess(LoginString);

                // Fill the month names into the combo box (Fiscal Year start month)
                if (!Editions.IsGroupEdition() && !Editions.IsTeamEdtion())
                {
                    // Items are added in enum order from January, so list position equals the enum
                    // value cast to int, which LoadSettings and SaveSettings rely on.
                    ddlFiscalYear.Items.Clear();
                    ddlFiscalYear.Items.Add(new ListItem(quotaAccess.GetMonthName(FiscalYearStartMonth.January)));
                    ddlFiscalYear.Items.Add(new ListItem(quotaAccess.GetMonthName(FiscalYearStartMonth.February)));
                    ddlFiscalYear.Items.Add(new ListItem(quotaAccess.GetMonthName(FiscalYearStartMonth.March)));
                    ddlFiscalYear.Items.Add(new ListItem(quotaAccess.GetMonthName(FiscalYearStartMonth.April)));
                    ddlFiscalYear.Items.Add(new ListItem(quotaAccess.GetMonthName(FiscalYearStartMonth.May)));
                    ddlFiscalYear.Items.Add(new ListItem(quotaAccess.GetMonthName(FiscalYearStartMonth.June)));
                    ddlFiscalYear.Items.Add(new ListItem(quotaAccess.GetMonthName(FiscalYearStartMonth.July)));
                    ddlFiscalYear.Items.Add(new ListItem(quotaAccess.GetMonthName(FiscalYearStartMonth.August)));
                    ddlFiscalYear.Items.Add(new ListItem(quotaAccess.GetMonthName(FiscalYearStartMonth.September)));
                    ddlFiscalYear.Items.Add(new ListItem(quotaAccess.GetMonthName(FiscalYearStartMonth.October)));
                    // Twelve entries: January through December.
                    ddlFiscalYear.Items.Add(new ListItem(quotaAccess.GetMonthName(FiscalYearStartMonth.November)));
                    ddlFiscalYear.Items.Add(new ListItem(quotaAccess.GetMonthName(FiscalYearStartMonth.December)));
                }
                // Fill the currencies into the combo box (Corporate Currency)
                panelCurrencyMgr.Visible = CurrentUser.Rights.AllowManageCurrencies.Value;
                if (CurrentUser.Rights.AllowManageCurrencies.Value)
                {
                    // Reads the currency list from Config\Currency.ini under the application's
                    // physical path.
                    string strIniFilePath = string.Format(@"{0}Config\{1}", Request.PhysicalApplicationPath, "Currency.ini");
                    // Reads Symbol1/Name1, Symbol2/Name2 and so on, stopping at the first missing
                    // symbol; e.g. entries 1, 2 and 4 give only two items, since the gap at 3 ends
                    // the loop.
                    for (int i = 1; i < 2048; ++i)
                    {
                        StringBuilder sbCurrencyId = new StringBuilder(128);
                        GetPrivateProfileString(
                           "Currencies",
                           "Symbol" + i.ToString(),
                           "",
                           sbCurrencyId,
                           (UInt32)sbCurrencyId.Capacity,
                           strIniFilePath);


                        StringBuilder sbCurrencyName = new StringBuilder(128);

                        GetPrivateProfileString(
                            "Currencies",
                           "Name" + i.ToString(),
                           "",
                           sbCurrencyName,
                           (UInt32)sbCurrencyName.Capacity,
                            strIniFilePath);

                        if (sbCurrencyId.Length == 0)
                        {
                            break;
                        }
                        else
                        {
                            // The name is shown and the symbol becomes the item value used as the
                            // currency id.
                            ddlCurrency.Items.Add(new ListItem(sbCurrencyName.ToString(), sbCurrencyId.ToString()));
                        }
                    }
                }

                // LoadSettings needs the month and currency lists filled above to select the
                // stored values.
                LoadSettings();

                // Reassigns the mode read from the hidden field so the setter applies control
                // states after LoadSettings has filled the hidden fields it reads.
                Mode = Mode;

                if (Editions.IsTeamEdtion())
                {
                    ckShowOnlyMemOf.Visible = false;
                    lblShowOnlyMemOfText.Visible = false;
                }
            }

        }

        /// <summary>
        /// Reacts only when the selection differs from the accepted baseline in hdfCorpCurrencyId.
        /// </summary>
        protected void ddlCurrency_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ddlCurrency.SelectedValue != hdfCorpCurrencyId.Value)
            {
                // The symbol text box is refreshed at once, even while confirmation is pending.
                SetSelectedCurrencyFormat();

                if (Convert.ToBoolean(hdfMultiCurrencyEnabled.Value))
                {
                    if (CorporateCurrencyChanging != null)
                    {
                        // With multi-currency already on and a listener attached, the control
                        // switches to View mode, shows the new currency in the label and raises
                        // the event; the baseline stays unchanged until OnCorporateCurrencyChanged
                        // is called.
                        Mode = PageState.View;
                        lblCorpCurrencyText.Text = (ddlCurrency.SelectedItem == null) ? "" : ddlCurrency.SelectedItem.Text;

                        CorporateCurrencyChanging(this, EventArgs.Empty);
                    }
                    else
                    {
                        // With no listener, the change is accepted without confirmation.
                        hdfCorpCurrencyId.Value = ddlCurrency.SelectedValue;
                    }
                }
                else
                {
                    // Before multi-currency is enabled the currency is accepted directly, with no
                    // event.
                    hdfCorpCurrencyId.Value = ddlCurrency.SelectedValue;
                }
            }
        }

        protected void ddlMaxNumEntries_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Fills the symbol text box for the selected currency from the saved currency list,
        /// matching ShortName without regard to case.
        /// </summary>
        protected void SetSelectedCurrencyFormat()
        {
            if(ddlCurrency.SelectedIndex != -1)
            {
                CurrencyList currentSavedCurrency = AbMaster.CreateCurrencyAccess(LoginString).ReadList();
                string strCurrency = ddlCurrency.SelectedValue;
                bool bCurrencyFound = false;
                foreach(Currency item in currentSavedCurrency)
                {
                    if(String.Compare(item.ShortName.Value, strCurrency, true) == 0)
                    {
                        txtCurrency.Text = item.Prefix.Value;
                        bCurrencyFound = true;
                        break;
                    }
                }
                // When the saved list has no match, the currency id itself is shown; e.g.
                // selecting "ABC" with no saved row puts "ABC" in the box.
                if(!bCurrencyFound)
                {
                    txtCurrency.Text = strCurrency;
                }
            }
            else
            {
                // Nothing selected leaves the symbol box empty.
                txtCurrency.Text = "";
            }
        }

        protected void ddlFiscalYear_SelectedIndexChanged(object sender, EventArgs e)
        {
            // hdfFiscalYear must hold an integer here; it is compared with the new index to see
            // whether the month really changed.
            if (ddlFiscalYear.SelectedIndex != Convert.ToInt32(hdfFiscalYear.Value))
            {
                // Without a listener the change is neither confirmed nor accepted as a new
                // baseline here; with one, the control goes to View mode and waits for
                // OnFiscalYearChanged.
                if (FiscalYearChanging != null)
                {
                    Mode = PageState.View;
                    lblFiscalYearText.Text = (ddlFiscalYear.SelectedItem == null) ? "" : ddlFiscalYear.SelectedItem.Text;

                    FiscalYearChanging(this, EventArgs.Empty);
                }
            }
        }

        protected void ckEnableUIUserTrack_CheckedChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Checking the box raises MultiCurrencyEnabling in View mode when a listener exists; the
        /// host answers through OnMulitCurrencyEnabled.
        /// </summary>
        protected void ckEnableMultiCurrency_CheckedChanged(object sender, EventArgs e)
        {
            if (ckEnableMultiCurrency.Checked)
            {
                if (MultiCurrencyEnabling != null)
                {
                    Mode = PageState.View;
                    MultiCurrencyEnabling(this, EventArgs.Empty);
                }
            }
            else
            {
                // Unchecking makes the inner expression false, which is assigned to the label's
                // Enabled and then to the dropdown's, so the currency cannot be picked and the
                // symbol box becomes read-only.
                ddlCurrency.Enabled = (lblCorpCurrencyText.Enabled = ((ckEnableMultiCurrency.Enabled && ckEnableMultiCurrency.Checked))) ? true : false;
                txtCurrency.ReadOnly = !ddlCurrency.Enabled;
            }

        }
        #endregion
    }
}
