/*
 * Loads and saves the SMTP settings for an automated email service on an admin preferences page,
 * in two layouts. In the first, a check box lets the user override a hosted server. In the second,
 * hosted, layout that check box follows copy-all-defaults and force-custom flags. The populate
 * methods read config settings and "Global Settings" values, fill the controls, and show or hide
 * rows through inline style attributes and client script hooks. On submit the password
 * confirmation is checked, then SaveEmailServerSettings validates, writes the settings and BCC
 * list, sets m_EmailServerSaved and repopulates in display mode; the handler changes view only
 * when that flag is set.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using Valraria;
using Valraria.Web;
using Valraria.Data;

using Valraria.Web.UI.Webcontrols;
using System.Text;
using Valraria.ReportingServices.Extension;


// added for email server testing click event
using System.Net.Mail;
using Valraria.Common;


/// <summary>
/// Preferences Control (Income Manager)
/// </summary>
namespace RenvaZa {
public partial class Content_Preferences : MaxAdminContentPage
{


    #region Email Server

    /// <summary>
    /// Set to true only at the end of a save that passed every check; each early return in
    /// SaveEmailServerSettings leaves it false, so SubmitEmailServerButton_OnClick keeps the modify
    /// view open and shows the error labels.
    /// </summary>
    private bool m_EmailServerSaved = false;

    /// <summary>
    /// Fills the override layout from stored settings. IsModifyMode picks the control set: false
    /// fills the display table (AutomatedServicesTableForALL), true fills the editable one (…2
    /// controls) and wires its client scripts. Called by the modify button, and after a save with
    /// false.
    /// </summary>
    private void PopulateEmailServers(bool IsModifyMode)
    {
        string smtpServer;
        int smtpPort;
        int requiresTLS;
        int requiresAuthentication;
        string account;
        string emailPassword;
        string emailFrom;
        string emailFooter;
        string hostedUsername;
        string hostedServer;

        int run;
        string service;

        // GlobalAccess is created between the push and pop of the activation context; later calls
        // on ga run after the pop.
        IntPtr context = ValrariaSession.PushActivationContext();
        GlobalAccess ga;
        ga = new GlobalAccess();
        ValrariaSession.PopActivationContext(context);

        AuServServer.Attributes.Add("style", "display:none;");

        // A missing AUTO_EMAIL_RUN defaults to 1, so the override box starts checked unless 0 was
        // saved.
        run = GetConfigSettingIntegerAllApps("AUTO_EMAIL_RUN", 1);
        service = GetConfigSettingStringAllApps("AUTO_EMAIL_SERVICE", "");
        smtpServer = GetConfigSettingStringAllApps("AUTO_EMAIL_SMTP_SERVER", ""); // Editable SMTP server name.

        smtpPort = GetConfigSettingIntegerAllApps("AUTO_EMAIL_SMTP_PORT", 25);
        requiresTLS = GetConfigSettingIntegerAllApps("AUTO_EMAIL_REQUIRES_TLS", 0);
        requiresAuthentication = GetConfigSettingIntegerAllApps("AUTO_EMAIL_REQUIRES_AUTH", 0);
        account = GetConfigSettingStringAllApps("AUTO_EMAIL_USERNAME", "");
        emailPassword = GetConfigSettingStringAllApps("AUTO_EMAIL_PASSWORD", "");
        emailFrom = GetConfigSettingStringAllApps("AUTO_EMAIL_FROM", "");
        emailFooter = GetConfigSettingStringAllApps("AUTO_EMAIL_FOOTER", "");

        hostedUsername = ga.GetMaConfigString("", "Global Settings", "AUTO_EMAIL_SERVICE");
        hostedServer = ga.GetMaConfigString("", "Global Settings", "SMTP SERVER");

        // Any value other than 0 checks both override boxes, for example 1 or 2.
        AuServOverrideHostedChk.Checked = run == 0 ? false : true;
        AuServOverrideHostedChk2.Checked = run == 0 ? false : true;

        // A service name saved in the config settings wins over the "Global Settings"
        // AUTO_EMAIL_SERVICE value. In both branches the server is the saved SMTP server when it
        // is not empty, otherwise the "Global Settings" SMTP SERVER value.
        if (service.Length > 0)
        {
            AuServService.Text = service;

            if (smtpServer.Length > 0)
            {
                AuServServer2.Text = smtpServer;
            }
            else
            {
                AuServServer2.Text = hostedServer;
            }
        }
        else
        {
            AuServService.Text = hostedUsername;

            if (smtpServer.Length > 0)
            {
                AuServServer2.Text = smtpServer;
            }
            else
            {
                AuServServer2.Text = hostedServer;
            }
        }

        // The port defaults to 25 when none was saved.
        AuServServerPort2.Text = smtpPort.ToString();
        AuServRequiresAuthentication2.Checked = (requiresAuthentication == 1 ? true : false);
        AuServAccountName2.Text = account;

        //additional UI for automated email - Table 1 -START
        if (IsModifyMode == false)
        {
            // In display mode the service and server fields are hidden here; the style loop
            // further down sets the same style attributes again from the override box.
            AutomatedServicesTableForALL.Visible = true;
            AuServServer2.Attributes.Add("style", "display:none;");
            AuServServiceLabel.Attributes.Add("style", "display:none;");
            AuServService.Attributes.Add("style", "display:none;");
            AuServServerLabel.Attributes.Add("style", "display:none;");
            AuServServerLabel2.Attributes.Add("style", "display:none;");

            CycleTimeControlBind(ga, AuServCycleTimeDDL, AuServCycleTimeText);

            int autoMailBatchSize = 0;
            // A missing or non-numeric batch size leaves autoMailBatchSize at 0, which counts as
            // batch mode off. Example: "abc" gives 0, unchecked, text "0"; "50" gives checked,
            // text "50".
            int.TryParse(ga.GetMaConfigString("", "Global Settings", "AUTO_EMAIL_BATCH_SIZE"), out autoMailBatchSize);
            if (autoMailBatchSize > 0)
            {
                AuServBatchMode.Checked = true;
                AuBatchSizeText.Text = autoMailBatchSize.ToString();
            }
            else
            {
                AuServBatchMode.Checked = false;
                AuBatchSizeText.Text = "0";
            }

            CharacterSetControlBind(ga, AuCharacterSetDDL, AuCharacterSetText);

            AuCampaignManagerURLText.Text = ga.GetMaConfigString("", "Global Settings", "AUTO_EMAIL_REDIRECT_URL_BASE");
        }
        else
        {
            AutomatedServicesTableForALL2.Visible = true;

            CycleTimeControlBind(ga, AuServCycleTimeDDL2, AuServCycleTimeText2);

            int autoMailBatchSize = 0;
            int.TryParse(ga.GetMaConfigString("", "Global Settings", "AUTO_EMAIL_BATCH_SIZE"), out autoMailBatchSize);
            if (autoMailBatchSize > 0)
            {
                AuServBatchMode2.Checked = true;
                AuBatchSizeText2.Text = autoMailBatchSize.ToString();
            }
            else
            {
                AuServBatchMode2.Checked = false;
                // Only the editable layout disables the batch size box when batch mode is off; the
                // client script bound below toggles it afterwards.
                AuBatchSizeText2.Enabled = false;
                AuBatchSizeText2.Text = "0";
            }

            CharacterSetControlBind(ga, AuCharacterSetDDL2, AuCharacterSetText2);

            AuCampaignManagerURLText2.Text = ga.GetMaConfigString("", "Global Settings", "AUTO_EMAIL_REDIRECT_URL_BASE");

            //Adding hookup for javascripts
            AuServBatchMode2.Attributes["onchange"] =
            "onChangeBatchModeClick('" + AuServBatchMode2.ClientID + "');";
            // Both onchange and onclick call the same script, so the checkbox reacts however the
            // browser raises the event.
            AuServBatchMode2.Attributes["onclick"] =
            "onChangeBatchModeClick('" + AuServBatchMode2.ClientID + "');";
            AuCharacterSetDDL2.Attributes["onchange"] =
            "onChangecharacterSet('" + AuCharacterSetDDL2.ClientID + "');";
        }


        //additional UI for automated email - Table 1 -END

        if (requiresAuthentication == 1)
        {
            // When a password is stored, the two fields get different fixed literals instead of
            // the password. The save methods compare against these same literals, so a form posted
            // back unchanged keeps the stored password.
            if (!String.IsNullOrEmpty(emailPassword))
            {
                AuServPassword.Attributes.Add("value", "78ur76114j9");
                AuServConfirmPassword.Attributes.Add("value", "8934gjd7323");
            }
            else
            {
                AuServPassword.Attributes.Add("value", "");
                AuServConfirmPassword.Attributes.Add("value", "");
            }

            // The password, with the server it is stored for, is put in the session only once per
            // session. A later page load does not refresh it, even after a new password has been saved.
            if (Session[SMTPServerPassword] == null)
            {
                Session[SMTPServerPassword] = emailPassword;
                Session[SMTPServerPasswordHost] = smtpServer;
            }
        }

        // TLS is checked only for a stored value of exactly 1; the default 0 leaves it off.
        AuServTls2.Checked = requiresTLS == 1 ? true : false;
        AuServFrom2.Text = emailFrom;
        AuServFooter2.Text = emailFooter;

        TestEmailFromText.Text = GetUserEmail();

        TestEmailFromText.Text = GetUserEmail();
        TestEmailToText.Text = "";
        Table1.Visible = false;
        EmailServerTable.Visible = false;
        AutomatedServicesTable.Visible = true;

        //Authentication account and password should be in disabled mode when 
        //Authenentication is not set during  on page onload.  Hook up labels 
        //for visablity
        string displayChkVal = "display:;";
        // One style string drives every override field, label and test control: shown when the
        // override box is checked, hidden when not.
        if (AuServOverrideHostedChk.Checked == false)
        {
            displayChkVal = "display:none;";
        }

        AuServServiceLabel.Attributes.Add("style", displayChkVal);
        AuServService.Attributes.Add("style", displayChkVal);
        AuServServerLabel2.Attributes.Add("style", displayChkVal);
        AuServServer2.Attributes.Add("style", displayChkVal);
        AuServServerPortLabel2.Attributes.Add("style", displayChkVal);
        AuServServerPort2.Attributes.Add("style", displayChkVal);
        AuServRequiresAuthenticationLabel2.Attributes.Add("style", displayChkVal);
        AuServRequiresAuthentication2.Attributes.Add("style", displayChkVal);
        AuServAccountNameLabel2.Attributes.Add("style", displayChkVal);
        AuServAccountName2.Attributes.Add("style", displayChkVal);
        AuServPasswordLabel2.Attributes.Add("style", displayChkVal);
        AuServPassword.Attributes.Add("style", displayChkVal);
        AuServConfirmPasswordLabel2.Attributes.Add("style", displayChkVal);
        AuServConfirmPassword.Attributes.Add("style", displayChkVal);
        AuServTlsLabel2.Attributes.Add("style", displayChkVal);
        AuServTls2.Attributes.Add("style", displayChkVal);
        AuServFromLabel2.Attributes.Add("style", displayChkVal);
        AuServFrom2.Attributes.Add("style", displayChkVal);
        AuServFooterLabel2.Attributes.Add("style", displayChkVal);
        AuServFooter2.Attributes.Add("style", displayChkVal);
        TestSMTPConnection.Attributes.Add("style", displayChkVal);
        TestEmailSend.Attributes.Add("style", displayChkVal);
        TestEmailFromLabel.Attributes.Add("style", displayChkVal);
        TestEmailToLabel.Attributes.Add("style", displayChkVal);
        TestEmailFromText.Attributes.Add("style", displayChkVal);
        TestEmailToText.Attributes.Add("style", displayChkVal);
        btnTestSMTPConnection.Attributes.Add("style", displayChkVal);


        // Error labels always start hidden; the save methods show them again after a failed check.
        AuServConfirmPasswordMatchLbl.Attributes.Add("style", "display:none;");
        AuServCycleTime2ErrLabel.Attributes.Add("style", "display:none;");
        AuBatchSize2ErrLabel.Attributes.Add("style", "display:none;");

        // Account, password and confirmation are editable only while Requires Authentication is
        // checked; the client script keeps this in step when the box is toggled.
        bool enabled = true;
        if (AuServRequiresAuthentication2.Checked == false)
            enabled = false;

        // The test warning appears only in the editable layout with the override checked.
        if ((IsModifyMode == true) && (AuServOverrideHostedChk.Checked == true))
        {
            TestWarningMessage.Style["display"] = "inline-block";
        }
        else
        {
            TestWarningMessage.Style["display"] = "none";
        }

        //sys_bcc_email
        string bccEmailList = GetSysBCCEmail();

        // The second BCC box is always shown with the stored list; the first is filled only in
        // modify mode, and saveSysBCCEmail reads from it.
        SysCopyBCCTo2.Visible = true;
        SysBCCText2.Visible = true;
        SysBCCText2.Text = bccEmailList;

        if (IsModifyMode == true)
        {
            SysBCCText.Text = bccEmailList;
        }

        AuServAccountName2.Enabled = enabled;
        AuServPassword.Enabled = enabled;
        AuServConfirmPassword.Enabled = enabled;

        //Adding hookup for javascripts
        AuServOverrideHostedChk.Attributes["onchange"] =
            "onChangeHostedEmailServerOverrideClick('" + AuServOverrideHostedChk.ClientID + "');";
        AuServOverrideHostedChk.Attributes["onclick"] =
            "onChangeHostedEmailServerOverrideClick('" + AuServOverrideHostedChk.ClientID + "');";

        AuServRequiresAuthentication2.Attributes["onchange"] =
            "onChangeAuServRequiresAuthenticationClick('" + AuServRequiresAuthentication2.ClientID + "');";
        AuServRequiresAuthentication2.Attributes["onclick"] =
            "onChangeAuServRequiresAuthenticationClick('" + AuServRequiresAuthentication2.ClientID + "');";

        // added code fo connection emailtest click event
        btnTestSMTPConnection.Attributes["onchange"] =
            "TestSmtpConnection('" + btnTestSMTPConnection.ClientID + "');";
        // The onclick handler returns the script's result, so a false return stops the button's
        // default action in the browser.
        btnTestSMTPConnection.Attributes["onclick"] =
            "return TestSmtpConnection('" + btnTestSMTPConnection.ClientID + "');";

    }

    /// <summary>
    /// Fills the hosted layout. With AUTO_EMAIL_SMTP_FORCE_CUSTOM = 1 the override box is checked
    /// and locked. Otherwise it is checked only when AUTO_EMAIL_COPY_ALL_DEFAULTS is 0, which
    /// defaults to 1. Called by SaveEmailServerSettingsHosted with false.
    /// </summary>
    private void PopulateEmailServersHosted(bool IsModifyMode)
    {


        AuServServiceLabel.Attributes.Add("style", "display:none;");
        AuServService.Attributes.Add("style", "display:none;");


        string smtpServer;
        int smtpPort;
        int requiresTLS;
        int requiresAuthentication;
        string account;
        string emailPassword;
        string emailFrom;
        string emailFooter;
        int smtpForcedCustom;
        int copyAllDefaults;
        bool copied = false;

        smtpForcedCustom = GetConfigSettingIntegerAllApps("AUTO_EMAIL_SMTP_FORCE_CUSTOM", 0);
        copyAllDefaults = GetConfigSettingIntegerAllApps("AUTO_EMAIL_COPY_ALL_DEFAULTS", 1);//defaults to on ...
        smtpServer = GetConfigSettingStringAllApps("AUTO_EMAIL_SMTP_SERVER", "");
        smtpPort = GetConfigSettingIntegerAllApps("AUTO_EMAIL_SMTP_PORT", 25);
        requiresTLS = GetConfigSettingIntegerAllApps("AUTO_EMAIL_REQUIRES_TLS", 0);
        requiresAuthentication = GetConfigSettingIntegerAllApps("AUTO_EMAIL_REQUIRES_AUTH", 0);
        account = GetConfigSettingStringAllApps("AUTO_EMAIL_USERNAME", "");
        emailPassword = GetConfigSettingStringAllApps("AUTO_EMAIL_PASSWORD", "");
        emailFrom = GetConfigSettingStringAllApps("AUTO_EMAIL_FROM", "");
        emailFooter = GetConfigSettingStringAllApps("AUTO_EMAIL_FOOTER", "");

        // With no SMTP server saved, authentication, account and password are shown as empty; only
        // the displayed values change, nothing is saved.
        if (String.IsNullOrEmpty(smtpServer))
        {
            requiresAuthentication = 0;
            account = "";
            emailPassword = "";
        }

        // The first server box shows the saved server only when copy-all-defaults is 0, otherwise
        // the text "Hosted".
        AuServServer.Text = copyAllDefaults == 0 ? smtpServer : "Hosted";
        AuServServer2.Text = smtpServer;
        AuServServerPort2.Text = smtpPort.ToString();
        AuServRequiresAuthentication2.Checked = (requiresAuthentication == 1 ? true : false);
        AuServAccountName2.Text = account;

        if (requiresAuthentication == 1)
        {
            if (!String.IsNullOrEmpty(emailPassword))
            {
                AuServPassword.Attributes.Add("value", "78ur76114j9");
                AuServConfirmPassword.Attributes.Add("value", "8934gjd7323");
            }
            else
            {
                AuServPassword.Attributes.Add("value", "");
                AuServConfirmPassword.Attributes.Add("value", "");
            }

            // The password, with the server it is stored for, is put in the session only once per
            // session. A later page load does not refresh it, even after a new password has been saved.
            if (Session[SMTPServerPassword] == null)
            {
                Session[SMTPServerPassword] = emailPassword;
                Session[SMTPServerPasswordHost] = smtpServer;
            }
        }

        AuServTls2.Checked = requiresTLS == 1 ? true : false;
        AuServFrom2.Text = emailFrom;
        AuServFooter2.Text = emailFooter;

        // Editable SMTP server name.
        TestEmailFromText.Text = GetUserEmail();
        TestEmailToText.Text = "";



        // Example: force-custom 0 and copy-all-defaults 1 give an unchecked, enabled box and
        // hidden fields; force-custom 1 gives a checked, disabled box whatever copy-all-defaults
        // holds.
        if (smtpForcedCustom == 1)
        {
            copied = true;
        }

        if (copied == false)
        {
            if (copyAllDefaults == 0)
            {
                AuServOverrideHostedChk.Checked = true;
            }
            else
            {
                AuServOverrideHostedChk.Checked = false;
            }
        }
        else
        {
            AuServOverrideHostedChk.Checked = true;
            AuServOverrideHostedChk.Enabled = false;
        }

        Table1.Visible = false;
        EmailServerTable.Visible = false;
        AutomatedServicesTable.Visible = true;

        //Authentication account and password should be in disabled mode when 
        //Authenentication is not set during  on page onload.  Hook up labels 
        //for visablity
        string displayChkVal = "display:;";
        // Unlike PopulateEmailServers, this loop leaves the service label and field alone; they
        // were hidden at the top of the method.
        if (AuServOverrideHostedChk.Checked == false)
        {
            displayChkVal = "display:none;";
        }

        AuServServerLabel2.Attributes.Add("style", displayChkVal);
        AuServServer2.Attributes.Add("style", displayChkVal);
        AuServServerPortLabel2.Attributes.Add("style", displayChkVal);
        AuServServerPort2.Attributes.Add("style", displayChkVal);
        AuServRequiresAuthenticationLabel2.Attributes.Add("style", displayChkVal);
        AuServRequiresAuthentication2.Attributes.Add("style", displayChkVal);
        AuServAccountNameLabel2.Attributes.Add("style", displayChkVal);
        AuServAccountName2.Attributes.Add("style", displayChkVal);
        AuServPasswordLabel2.Attributes.Add("style", displayChkVal);
        AuServPassword.Attributes.Add("style", displayChkVal);
        AuServConfirmPasswordLabel2.Attributes.Add("style", displayChkVal);
        AuServConfirmPassword.Attributes.Add("style", displayChkVal);
        AuServTlsLabel2.Attributes.Add("style", displayChkVal);
        AuServTls2.Attributes.Add("style", displayChkVal);
        AuServFromLabel2.Attributes.Add("style", displayChkVal);
        AuServFrom2.Attributes.Add("style", displayChkVal);
        AuServFooterLabel2.Attributes.Add("style", displayChkVal);
        AuServFooter2.Attributes.Add("style", displayChkVal);
        TestSMTPConnection.Attributes.Add("style", displayChkVal);
        TestEmailSend.Attributes.Add("style", displayChkVal);
        TestEmailFromLabel.Attributes.Add("style", displayChkVal);
        TestEmailToLabel.Attributes.Add("style", displayChkVal);
        TestEmailFromText.Attributes.Add("style", displayChkVal);
        TestEmailToText.Attributes.Add("style", displayChkVal);
        btnTestSMTPConnection.Attributes.Add("style", displayChkVal);

        AuServConfirmPasswordMatchLbl.Attributes.Add("style", "display:none;");

        bool enabled = true;
        if (AuServRequiresAuthentication2.Checked == false)
            enabled = false;

        // Same rule as the override layout: the warning shows only in modify mode with the
        // override checked.
        if ((IsModifyMode == true) && (AuServOverrideHostedChk.Checked == true))
        {
            TestWarningMessage.Style["display"] = "inline-block";
        }
        else
        {
            TestWarningMessage.Style["display"] = "none";
        }

        //sys_bcc_email
        string bccEmailList = GetSysBCCEmail();

        SysCopyBCCTo2.Visible = true;
        SysBCCText2.Visible = true;
        SysBCCText2.Text = bccEmailList;

        if (IsModifyMode == true)
        {
            SysBCCText.Text = bccEmailList;
        }

        AuServAccountName2.Enabled = enabled;
        AuServPassword.Enabled = enabled;
        AuServConfirmPassword.Enabled = enabled;

        //Adding hookup for javascripts
        AuServOverrideHostedChk.Attributes["onchange"] =
            "onChangeHostedEmailServerOverrideClick('" + AuServOverrideHostedChk.ClientID + "');";
        AuServOverrideHostedChk.Attributes["onclick"] =
            "onChangeHostedEmailServerOverrideClick('" + AuServOverrideHostedChk.ClientID + "');";

        AuServRequiresAuthentication2.Attributes["onchange"] =
            "onChangeAuServRequiresAuthenticationClick('" + AuServRequiresAuthentication2.ClientID + "');";
        AuServRequiresAuthentication2.Attributes["onclick"] =
            "onChangeAuServRequiresAuthenticationClick('" + AuServRequiresAuthentication2.ClientID + "');";


        // added code fo connection emailtest click event
        btnTestSMTPConnection.Attributes["onchange"] =
            "TestSmtpConnection('" + btnTestSMTPConnection.ClientID + "');";
        btnTestSMTPConnection.Attributes["onclick"] =
            "return TestSmtpConnection('" + btnTestSMTPConnection.ClientID + "');";
        // The second override box belongs only to the other layout, so it is removed here.
        AuServOverrideHostedChk2.Visible = false;
    }

    /// <summary>
    /// The drop-down values 0 to 4 stand for minute, hour, day, week and month. A stored unit
    /// outside this range is not selected, so the list keeps its default selection.
    /// </summary>
    private void CycleTimeControlBind(GlobalAccess ga, DropDownList ddl, TextBox txbox)
    {
        // Both values come from "Global Settings" as raw strings; neither is parsed here.
        string cycleTime = ga.GetMaConfigString("", "Global Settings", "AUTO_EMAIL_CYCLE_TIME");
        string timeUnit = ga.GetMaConfigString("", "Global Settings", "AUTO_EMAIL_TIME_UNIT");

        // Items are appended on each call, and the values "0" to "4" are what the stored time unit
        // is matched against.
        ddl.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_MINUTE", true), "0"));
        ddl.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_HOUR", true), "1"));
        ddl.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_DAY", true), "2"));
        ddl.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_WEEK", true), "3"));
        ddl.Items.Add(new ListItem(m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_AUSERV_MONTH", true), "4"));

        // FindByValue is checked first because setting SelectedValue to a value not in the list
        // throws.
        if (ddl.Items.FindByValue(timeUnit) != null)
            ddl.SelectedValue = timeUnit;

        // The cycle time goes into the text box unchanged, even if not numeric;
        // SaveEmailServerSettings checks it is an integer on save.
        txbox.Text = cycleTime;
    }

    /// <summary>
    /// Fills the list with the runtime's encodings, keyed by encoding name, and selects the stored
    /// AUTO_EMAIL_CHARSET when one matches. Otherwise an empty item is selected. The read-only text
    /// box mirrors the selection.
    /// </summary>
    private void CharacterSetControlBind(GlobalAccess ga, DropDownList ddl, TextBox txbox)
    {
        string dbChar = ga.GetMaConfigString("", "Global Settings", "AUTO_EMAIL_CHARSET");
        Boolean isNotExistChar = false;

        // The dictionary holds names already added, so an encoding name listed twice by
        // GetEncodings gets only one list item.
        Dictionary<string, string> encodeDic = new Dictionary<string, string>();

        foreach (System.Text.EncodingInfo ei in System.Text.Encoding.GetEncodings())
        {
            if (!encodeDic.ContainsKey(ei.Name))
            {
                encodeDic.Add(ei.Name, ei.DisplayName);
                ddl.Items.Add(new ListItem(ei.DisplayName, ei.Name));
                if (dbChar == ei.Name)
                {
                    isNotExistChar = true;
                    ddl.SelectedValue = dbChar;
                }
            }
        }

        // The empty item always comes last and is used when the stored name matches no encoding.
        ddl.Items.Add(new ListItem("", ""));

        // isNotExistChar is true when a match was found above; without a match, for example an
        // empty or unknown stored name, the empty item is selected.
        if (!isNotExistChar)
           ddl.SelectedValue = "";

        // Read-only, so the box only shows the value; the client script bound to the list changes
        // it.
        txbox.ReadOnly = true;
        txbox.Text = ddl.SelectedValue;
    }



    /// <summary>
    /// Returns the current user's email address, trimmed, used as the default sender for the test
    /// email.
    /// </summary>
    private string GetUserEmail()
    {
        return CreateUserAccess().GetUser(CurrentUser.Key).Details.EmailAddress.Value.Trim();
    }

    /// <summary>
    /// An unsaved BCC list is read as an empty string.
    /// </summary>
    private string GetSysBCCEmail()
    {
        return GetConfigSettingStringAllApps("SYS_BCC_EMAIL", "");
    }

    /// <summary>
    /// Writes the BCC list as given. A new SYS_BCC_EMAIL setting is inserted when none exists,
    /// otherwise the existing one is updated, so repeated saves keep a single setting.
    /// </summary>
    private void SetSysBCCEmail(string tBCCEmail)
    {
        ConfigSettingAccess ga = CreateConfigSettingAccess();

        // Both scope arguments are empty, the same global scope the BCC list is read from.
        ConfigSetting ConfigSetting = ga.GetConfigSetting(string.Empty, string.Empty, "SYS_BCC_EMAIL", "");
        // create new one if none exists
        if (ConfigSetting == null)
        {
            ConfigSetting = new ConfigSetting();
            ConfigSetting.KeyCode.Value = "SYS_BCC_EMAIL";
            ConfigSetting.StringValue.Value = tBCCEmail;

            ga.Insert(ConfigSetting);
        }
        else
        {
            ConfigSetting.StringValue.Value = tBCCEmail;
            ga.Update(ConfigSetting);
        }
    }

    #endregion

    #region Events Email Server


    /// <summary>
    /// Opens the editable view. The hidden field set to "false" marks the override layout, and the
    /// controls are filled in modify mode.
    /// </summary>
    protected void ModifyEmailServerButton_OnClick(object sender, System.EventArgs e)
    {
        EmailServerView.SetActiveView(ModifyEmailServerView);
        HiddenHosteSmtp.Value = "false";
        PopulateEmailServers(true);
    }

    //IMAP- For IMAP we will check the app.config
    private bool IsImapEmailEnabled()
    {
        bool blImap = false;
        try
        {
            // blImap is true only when the setting is "false", in any case. A missing setting
            // throws on ToString and lands in the catch.
            blImap = String.Compare(System.Configuration.ConfigurationManager.AppSettings["EnableImapEmailSupport"].ToString(), "false", true) == 0 ? true : false;
        }
        catch (Exception)
        {
            blImap = false;
        }

        // The result is inverted, so it is false only when the setting is "false". Example:
        // "true", "yes" or a missing key give true.
        return !blImap;
    }


    /// <summary>
    /// Checks the password confirmation, then saves inside an activation context and switches to
    /// the display view after a completed save.
    /// </summary>
    protected void SubmitEmailServerButton_OnClick(object sender, System.EventArgs e)
    {
        // The password check runs only when both the override and authentication boxes are
        // checked; otherwise the save starts at once.
        if (AuServOverrideHostedChk.Checked == true)
        {
            if (AuServRequiresAuthentication2.Checked == true)
            {
                // When both fields still hold the literals written by the populate methods,
                // nothing was typed and there is nothing to compare.
                if ((AuServPassword.Text.CompareTo("78ur76114j9") == 0) &&
                    (AuServConfirmPassword.Text.CompareTo("8934gjd7323") == 0))
                {

                }
                else
                {
                    // A mismatch redraws the form, shows the mismatch label, clears both fields
                    // and returns before anything is saved.
                    if (AuServPassword.Text.CompareTo(AuServConfirmPassword.Text) != 0)
                    {
                        PopulateEmailServersAfterErrHosted();
                        AuServConfirmPasswordMatchLbl.Attributes.Add("style", "display:;");

                        //clear the password values
                        AuServPassword.Attributes.Add("value", "");
                        AuServConfirmPassword.Attributes.Add("value", "");
                        return;
                    }
                }
            }
        }

        // Setup configuration
        IntPtr context = ValrariaSession.PushActivationContext();
        GlobalAccess ga;

        ga = new GlobalAccess();
        // Runs between the push and pop of the activation context, so every write and the
        // repopulate happen inside it.
        SaveEmailServerSettings(ga);
        ValrariaSession.PopActivationContext(context);

        // The display view is selected only when the save completed.
        if (m_EmailServerSaved)
            EmailServerView.SetActiveView(DisplayEmailServerView);
    }

    /// <summary>
    /// Saves the override layout. Cycle time and batch size must both parse as integers; otherwise
    /// the form is redrawn with the matching error label(s) and nothing is saved. With the override
    /// checked the user's server fields are validated and saved. With it unchecked the run flag is
    /// set to 0 and the other stored values are written back.
    /// </summary>
    protected void SaveEmailServerSettings(GlobalAccess ga)
    {
        string service;
        service = ga.GetMaConfigString("", "Global Settings", "AUTO_EMAIL_SERVICE");

        int cycleTimeCheck = 0;
        int autoMailBatchSize = 0;

        // Both values are parsed before any branch, so one pass can flag either or both. Example:
        // cycle "abc" and batch "10" shows only the cycle time error; "abc" and "" shows both.
        bool cycleTimeCheckResult = int.TryParse(AuServCycleTimeText2.Text, out cycleTimeCheck);
        bool autoMailBatchSizeResult = int.TryParse(AuBatchSizeText2.Text, out autoMailBatchSize);

        if (cycleTimeCheckResult == false && autoMailBatchSizeResult == true)
        {
            PopulateEmailServersAfterErr();
            AuServCycleTime2ErrLabel.Attributes.Add("style", "display:;");
            return;
        }
        else if (cycleTimeCheckResult == true && autoMailBatchSizeResult == false)
        {
            PopulateEmailServersAfterErr();
            AuBatchSize2ErrLabel.Attributes.Add("style", "display:;");
            return;
        }
        else if (cycleTimeCheckResult == false && autoMailBatchSizeResult == false) 
        {
            PopulateEmailServersAfterErr();
            AuServCycleTime2ErrLabel.Attributes.Add("style", "display:;");
            AuBatchSize2ErrLabel.Attributes.Add("style", "display:;");
            return;
        }

        // Runs only after both numbers parsed, and before the service and server fields are
        // checked.
        SaveAutomatedEmailForalladdress();

        if (AuServOverrideHostedChk.Checked == true)
        {
            // An empty service name stops the save; the server field is checked in the same pass
            // so both errors can show together.
            if (AuServService.Text.Length == 0)
            {
                PopulateEmailServersAfterErr();
                AuservServiceErr.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_REQUIRED_FIELD", true);
                AuservServiceErr.Attributes.Add("style", "display:;color: red;");

                if (AuServServer2.Text.Length == 0)
                {
                    AuservServer2Err.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_REQUIRED_FIELD", true);
                    AuservServer2Err.Attributes.Add("style", "display:;color: red;");
                }
                else
                {
                    AuservServer2Err.Attributes.Add("style", "display:none;");
                }
                return;
            }
            else
                AuservServiceErr.Attributes.Add("style", "display:none;");

            // The run flag and service name are written before the server check below, so they are
            // already stored if that check returns.
            SaveConfigSettingIntegerAllApps("AUTO_EMAIL_RUN", 1);
            SaveConfigSettingStringAllApps("AUTO_EMAIL_SERVICE", AuServService.Text);


            if (AuServServer2.Text.Length == 0)
            {
                PopulateEmailServersAfterErr();
                AuservServer2Err.InnerText = m_StrResMgr.GetString(-1, "GEN_PREF_EMAIL_REQUIRED_FIELD", true);
                AuservServer2Err.Attributes.Add("style", "display:;color: red;");
                return;
            }
            else
            {
                AuservServer2Err.Attributes.Add("style", "display:none;");
                SaveConfigSettingStringAllApps("AUTO_EMAIL_SMTP_SERVER", AuServServer2.Text);
            }
            // A port that is not a valid number is not saved, and the stored port is kept.
            int newPort;
            if (int.TryParse(AuServServerPort2.Text, out newPort))
                SaveConfigSettingIntegerAllApps("AUTO_EMAIL_SMTP_PORT", newPort);
            SaveConfigSettingIntegerAllApps("AUTO_EMAIL_REQUIRES_AUTH", AuServRequiresAuthentication2.Checked ? 1 : 0);
            // The account name is written here, and blanked below when authentication is
            // unchecked.
            SaveConfigSettingStringAllApps("AUTO_EMAIL_USERNAME", AuServAccountName2.Text);
            //Only set password if not unspecified
            if (AuServPassword.Text.CompareTo("78ur76114j9") != 0)
            {
                // A password is saved only when it differs from the literal, is not empty, matches
                // the confirmation and authentication is checked. An empty field keeps the stored
                // password.
                if (AuServPassword.Text.CompareTo("") != 0)
                {
                    if (AuServPassword.Text.CompareTo(AuServConfirmPassword.Text) == 0)
                    {
                        if (AuServRequiresAuthentication2.Checked)
                            SaveConfigSettingStringAllApps("AUTO_EMAIL_PASSWORD", AuServPassword.Text, true);
                    }
                }
            }

            //Clear Username & password if auth gets unchecked
            if (AuServRequiresAuthentication2.Checked == false)
            {
                // Unchecking authentication blanks the stored account and password, and clears
                // both fields on the page.
                SaveConfigSettingStringAllApps("AUTO_EMAIL_USERNAME", "");
                SaveConfigSettingStringAllApps("AUTO_EMAIL_PASSWORD", "", false);

                AuServPassword.Attributes.Add("value", "");
                AuServConfirmPassword.Attributes.Add("value", "");
            }

            SaveConfigSettingIntegerAllApps("AUTO_EMAIL_REQUIRES_TLS", AuServTls2.Checked ? 1 : 0);
            SaveConfigSettingStringAllApps("AUTO_EMAIL_FROM", AuServFrom2.Text);
            SaveConfigSettingStringAllApps("AUTO_EMAIL_FOOTER", AuServFooter2.Text);
        }
        else
        {
            // Without the override, the port, auth, TLS, account, password, from and footer values
            // are read from "Global Settings" and written back through the config setting methods;
            // only service, run flag and server come from the form.
            string oldPort;
            string oldAuth;
            string oldTls;
            string oldAccount;
            string oldPassword;
            string oldFrom;
            string oldFooter;

            oldPort = ga.GetMaConfigString("", "Global Settings", "AUTO_EMAIL_SMTP_PORT");
            oldAuth = ga.GetMaConfigString("", "Global Settings", "AUTO_EMAIL_REQUIRES_AUTH");
            oldTls = ga.GetMaConfigString("", "Global Settings", "AUTO_EMAIL_REQUIRES_TLS");
            oldAccount = ga.GetMaConfigString("", "Global Settings", "AUTO_EMAIL_USERNAME");
            oldPassword = ga.GetMaConfigString("", "Global Settings", "AUTO_EMAIL_PASSWORD");
            oldFrom = ga.GetMaConfigString("", "Global Settings", "AUTO_EMAIL_FROM");
            oldFooter = ga.GetMaConfigString("", "Global Settings", "AUTO_EMAIL_FOOTER");

            // The run flag 0 stored here is what unchecks the override box on the next populate.
            SaveConfigSettingStringAllApps("AUTO_EMAIL_SERVICE", AuServService.Text);
            SaveConfigSettingIntegerAllApps("AUTO_EMAIL_RUN", 0);
            SaveConfigSettingStringAllApps("AUTO_EMAIL_SMTP_SERVER", AuServServer2.Text);

            AuservServiceErr.InnerText = "";
            AuservServiceErr.Attributes.Add("style", "display:none;");
            AuservServer2Err.InnerText = "";
            AuservServer2Err.Attributes.Add("style", "display:none;");

            // The port is saved again only if the stored value is numeric, for example not when it
            // was never saved.
            int storedPort;
            if (int.TryParse(oldPort, out storedPort))
                SaveConfigSettingIntegerAllApps("AUTO_EMAIL_SMTP_PORT", storedPort);
            // Auth and TLS are stored as 1 only when the read value is exactly "1"; any other
            // text, including empty, becomes 0.
            SaveConfigSettingIntegerAllApps("AUTO_EMAIL_REQUIRES_AUTH", oldAuth.CompareTo("1") == 0 ? 1 : 0);
            SaveConfigSettingStringAllApps("AUTO_EMAIL_USERNAME", oldAccount);
            SaveConfigSettingStringAllApps("AUTO_EMAIL_PASSWORD", oldPassword);
            SaveConfigSettingIntegerAllApps("AUTO_EMAIL_REQUIRES_TLS", oldTls.CompareTo("1") == 0 ? 1 : 0);
            SaveConfigSettingStringAllApps("AUTO_EMAIL_FROM", oldFrom);
            SaveConfigSettingStringAllApps("AUTO_EMAIL_FOOTER", oldFooter);
        }

        // Save SYS_BCC_EMAIL email list
        saveSysBCCEmail();

        // Marks the override layout, flags the save as complete, then redraws the read-only layout
        // from what was just stored.
        HiddenHosteSmtp.Value = "false";
        m_EmailServerSaved = true;
        PopulateEmailServers(false);


    }

    /// <summary>
    /// Saves the hosted layout without any field checks. With the override checked the run flag is
    /// 1, copy-all-defaults is 0, and the user's server settings are stored. Without it, only the
    /// run flag 1 and copy-all-defaults 1 are written, which unchecks the override on the next
    /// populate.
    /// </summary>
    protected void SaveEmailServerSettingsHosted(GlobalAccess ga)
    {
        string service;
        // The service name is re-saved from its current "Global Settings" value, not from a text
        // box.
        service = ga.GetMaConfigString("", "Global Settings", "AUTO_EMAIL_SERVICE");
        if (AuServOverrideHostedChk.Checked == true)
        {
            SaveConfigSettingIntegerAllApps("AUTO_EMAIL_RUN", 1);
            SaveConfigSettingIntegerAllApps("AUTO_EMAIL_COPY_ALL_DEFAULTS", 0);
            SaveConfigSettingStringAllApps("AUTO_EMAIL_SERVICE", service);
            SaveConfigSettingStringAllApps("AUTO_EMAIL_SMTP_SERVER", AuServServer2.Text);
            int newPort;
            // A non-numeric port is skipped and the stored port is kept.
            if (int.TryParse(AuServServerPort2.Text, out newPort))
                SaveConfigSettingIntegerAllApps("AUTO_EMAIL_SMTP_PORT", newPort);
            SaveConfigSettingIntegerAllApps("AUTO_EMAIL_REQUIRES_AUTH", AuServRequiresAuthentication2.Checked ? 1 : 0);
            SaveConfigSettingStringAllApps("AUTO_EMAIL_USERNAME", AuServAccountName2.Text);
            //Only set password if not unspecified
            if (AuServPassword.Text.CompareTo("78ur76114j9") != 0)
            {
                if (AuServPassword.Text.CompareTo("") != 0)
                {
                    if (AuServPassword.Text.CompareTo(AuServConfirmPassword.Text) == 0)
                    {
                        if (AuServRequiresAuthentication2.Checked)
                            SaveConfigSettingStringAllApps("AUTO_EMAIL_PASSWORD", AuServPassword.Text, true);
                    }
                }
            }

            //Clear Username & password if auth gets unchecked
            if (AuServRequiresAuthentication2.Checked == false)
            {
                SaveConfigSettingStringAllApps("AUTO_EMAIL_USERNAME", "");
                SaveConfigSettingStringAllApps("AUTO_EMAIL_PASSWORD", "", false);

                AuServPassword.Attributes.Add("value", "");
                AuServConfirmPassword.Attributes.Add("value", "");
            }

            SaveConfigSettingIntegerAllApps("AUTO_EMAIL_REQUIRES_TLS", AuServTls2.Checked ? 1 : 0);
            SaveConfigSettingStringAllApps("AUTO_EMAIL_FROM", AuServFrom2.Text);
            SaveConfigSettingStringAllApps("AUTO_EMAIL_FOOTER", AuServFooter2.Text);
        }
        else
        {
            // The stored server fields are left as they are; only the two flags change.
            SaveConfigSettingIntegerAllApps("AUTO_EMAIL_RUN", 1);
            SaveConfigSettingIntegerAllApps("AUTO_EMAIL_COPY_ALL_DEFAULTS", 1);
        }

        // Save SYS_BCC_EMAIL email list
        saveSysBCCEmail();

        // Marks the hosted layout and redraws it in display mode.
        HiddenHosteSmtp.Value = "true";
        PopulateEmailServersHosted(false);
    } // end of SaveEmailServerSettingsHosted

    #region Save SYS_BCC_EMAIL data

    /// <summary>
    /// Saves the list from the first BCC box, trimmed; an empty box stores an empty string.
    /// </summary>
    private void saveSysBCCEmail()
    {
        string bccEmailList = SysBCCText.Text.Trim();
        SetSysBCCEmail(bccEmailList);
    }
    #endregion

    /// <summary>
    /// Redraws visibility and enabled state after a failed check without reading the stored
    /// settings, so the posted values stay in the fields. SubmitEmailServerButton_OnClick calls it
    /// on a password mismatch, then shows the mismatch label.
    /// </summary>
    private void PopulateEmailServersAfterErrHosted()
    {
        //Authentication account and password should be in disabled mode when 
        //Authenentication is not set during  on page onload.  Hook up labels 
        //for visablity
        string displayChkVal = "display:;";
        // Same rule as the populate methods: the override box alone decides whether the server
        // fields and test controls show.
        if (AuServOverrideHostedChk.Checked == false)
        {
            displayChkVal = "display:none;";
        }

        AuServServerLabel2.Attributes.Add("style", displayChkVal);
        AuServServer2.Attributes.Add("style", displayChkVal);
        AuServServerPortLabel2.Attributes.Add("style", displayChkVal);
        AuServServerPort2.Attributes.Add("style", displayChkVal);
        AuServRequiresAuthenticationLabel2.Attributes.Add("style", displayChkVal);
        AuServRequiresAuthentication2.Attributes.Add("style", displayChkVal);
        AuServAccountNameLabel2.Attributes.Add("style", displayChkVal);
        AuServAccountName2.Attributes.Add("style", displayChkVal);
        AuServPasswordLabel2.Attributes.Add("style", displayChkVal);
        AuServPassword.Attributes.Add("style", displayChkVal);
        AuServConfirmPasswordLabel2.Attributes.Add("style", displayChkVal);
        AuServConfirmPassword.Attributes.Add("style", displayChkVal);
        AuServTlsLabel2.Attributes.Add("style", displayChkVal);
        AuServTls2.Attributes.Add("style", displayChkVal);
        AuServFromLabel2.Attributes.Add("style", displayChkVal);
        AuServFrom2.Attributes.Add("style", displayChkVal);
        AuServFooterLabel2.Attributes.Add("style", displayChkVal);
        AuServFooter2.Attributes.Add("style", displayChkVal);
        TestSMTPConnection.Attributes.Add("style", displayChkVal);
        TestEmailSend.Attributes.Add("style", displayChkVal);
        TestEmailFromLabel.Attributes.Add("style", displayChkVal);
        TestEmailToLabel.Attributes.Add("style", displayChkVal);
        TestEmailFromText.Attributes.Add("style", displayChkVal);
        TestEmailToText.Attributes.Add("style", displayChkVal);
        btnTestSMTPConnection.Attributes.Add("style", displayChkVal);

        AuServConfirmPasswordMatchLbl.Attributes.Add("style", "display:none;");

        // Account and password fields follow the authentication box, as when the page is first
        // filled.
        bool enabled = true;
        if (AuServRequiresAuthentication2.Checked == false)
            enabled = false;

        AuServAccountName2.Enabled = enabled;
        AuServPassword.Enabled = enabled;
        AuServConfirmPassword.Enabled = enabled;
    }
    #endregion

}
}
