using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Extensibility;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Core;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Reflection;
using System.IO;
using System.Xml;

namespace BrivoRia
{
    internal class ButtonManager
    {
        private const String CONTROLID_HOME_VIEWCONTACT         = "ViewContactInHome";
        private const String CONTROLID_HOME_SAVE2               = "SaveToInHome";
        private const String CONTROLID_HOME_SAVE2AB             = "Save2ABEntryInHome";
        private const String CONTROLID_HOME_SAVE2OPP            = "Save2OpportunityInHome";
        private const String CONTROLID_HOME_SAVE2CASE           = "Save2CSCaseInHome";
        private const String CONTROLID_HOME_SAVE2LEAD           = "Save2LeadInHome";

        private const String CONTROLID_OPTIONS                  = "Options";
        private const String CONTROLID_SYNC                     = "Sync";
        private const String CONTROLID_VIEWCONTACT              = "ViewContact";
        private const String CONTROLID_CREATECONTACT            = "CreateContact";
        private const String CONTROLID_CREATECASE               = "CreateCase";
        private const String CONTROLID_CREATELEAD               = "CreateLead";
        private const String CONTROLID_CREATETASK               = "CreateTask";
        private const String CONTROLID_SAVE2                    = "SaveTo";
        private const String CONTROLID_SAVE2AB                  = "Save2ABEntry";
        private const String CONTROLID_SAVE2OPP                 = "Save2Opportunity";
        private const String CONTROLID_SAVE2CASE                = "Save2CSCase";
        private const String CONTROLID_SAVE2LEAD                = "Save2Lead";
        private const String CONTROLID_SAVEANDTRACK             = "SaveAndTrack";
        private const String CONTROLID_TRACK_BYEMAIL            = "SaveTrackByEmail";
        private const String CONTROLID_VIEWTRACKING             = "ViewTracking";
        private const String CONTROLID_STOPTRACKING             = "StopTracking";

        private const String CONTROLID_R_HOME_VIEWCONTACT       = "R.ViewContactInHome";
        private const String CONTROLID_R_HOME_SAVE2             = "R.SaveToInHome";
        private const String CONTROLID_R_HOME_SAVE2AB           = "R.Save2ABEntryInHome";
        private const String CONTROLID_R_HOME_SAVE2OPP          = "R.Save2OpportunityInHome";
        private const String CONTROLID_R_HOME_SAVE2CASE         = "R.Save2CSCaseInHome";
        private const String CONTROLID_R_HOME_SAVE2LEAD         = "R.Save2LeadInHome";

        private const String CONTROLID_R_VIEWCONTACT            = "R.ViewContact";
        private const String CONTROLID_R_CREATECONTACT          = "R.CreateContact";
        private const String CONTROLID_R_CREATECASE             = "R.CreateCase";
        private const String CONTROLID_R_CREATELEAD             = "R.CreateLead";
        private const String CONTROLID_R_CREATETASK             = "R.CreateTask";
        private const String CONTROLID_R_SAVE2                  = "R.SaveTo";
        private const String CONTROLID_R_SAVE2AB                = "R.Save2ABEntry";
        private const String CONTROLID_R_SAVE2OPP               = "R.Save2Opportunity";
        private const String CONTROLID_R_SAVE2CASE              = "R.Save2CSCase";
        private const String CONTROLID_R_SAVE2LEAD              = "R.Save2Lead";
        private const String CONTROLID_R_SAVEANDTRACK           = "R.SaveAndTrack";
        private const String CONTROLID_R_TRACK_BYEMAIL          = "R.SaveTrackByEmail";
        private const String CONTROLID_R_VIEWTRACKING           = "R.ViewTracking";
        private const String CONTROLID_R_STOPTRACKING           = "R.StopTracking";

        private const String CONTROLID_HOME_SENDANDSAVETOINHOME = "SendAndSaveToInHome";
        private const String CONTROLID_HOME_SENDANDSAVE2AB      = "SendAndSave2ABEntryInHome";
        private const String CONTROLID_HOME_SENDANDSAVE2OPP     = "SendAndSave2OpportunityInHome";
        private const String CONTROLID_HOME_SENDANDSAVE2CASE    = "SendAndSave2CSCaseInHome";
        private const String CONTROLID_HOME_SENDANDSAVE2LEAD    = "SendAndSave2LeadInHome";
        
        private const String CONTROLID_SENDANDSAVE2AB           = "SendAndSave2ABEntry";
        private const String CONTROLID_SENDANDSAVE2OPP          = "SendAndSave2Opportunity";
        private const String CONTROLID_SENDANDSAVE2CASE         = "SendAndSave2CSCase";
        private const String CONTROLID_SENDANDSAVE2LEAD         = "SendAndSave2Lead";

        private const String CONTROLID_ADDMAXADDRESS            = "AddMaxAddress";

        private const String CONTROLID_EMAILTYPE                = "EmailType";

        private const String CONTROLID_C_VIEWCONTACT            = "C.ViewContact";
        private const String CONTROLID_C_CREATECONTACT          = "C.CreateContact";

        private bool m_bRibbon;
        private double m_Version;

        private Connect m_Host;
        private Microsoft.Office.Interop.Outlook.Explorer m_Explorer;
        private Outlook.Inspectors m_Inspectors;
        private Outlook.Inspector m_Inspector;

        private IRibbonUI m_Ribbon;
        private IRibbonControl m_dropdown;
        private bool m_bSyncRibbonEnabled = false;
        private bool m_bSave2ABEntryRibbonEnabled = false;
        private bool m_bSaveAndTrackRibbonEnabled = false;
        private bool m_bSaveTrackByEmailRibbonEnabled = false;
        private bool m_bViewTrackingRibbonEnabled = false;
        private bool m_bStopTrackingRibbonEnabled = false;

        private bool m_bViewContactRibbonEnabled = false;
        private bool m_bSaveContactRibbonEnabled = false;
        private bool m_bSave2OpportunityRibbonEnabled = false;
        private bool m_bSave2CaseRibbonEnabled = false;
        private bool m_bSave2LeadRibbonEnabled = false;

        private bool m_bCreateCaseRibbonEnabled = false;
        private bool m_bCreateTaskRibbonEnabled = false;
        private bool m_bCreateLeadRibbonEnabled = false;

        private string m_bDefaultEmailType;
        private string m_bDefaultEmailTypeName;

        private Dictionary<string, string> EmailTypeDictionary;
        private int m_bEmailType = 0;

        private SaveEmailButton m_SaveEmailButton;
        private SaveEmailButton m_SaveAndTrackEmailButton;
        private SaveEmailButton m_SaveAndTrackByEmailAddButton;
        private ViewTrackingButton m_ViewTrackingButton;
        private StopTrackingButton m_StopTrackingButton;
        private SaveEmail2OppButton m_SaveEmail2OppButton;
        private SaveEmail2CSCaseButton m_SaveEmail2CSCaseButton;
        private SaveEmail2LeadButton m_SaveEmail2LeadButton;
        private SaveClientButton m_SaveClientButton;
        private GetValrariaAddressButton m_GetValrariaAddressButton;
        private ViewContactInValrariaButton m_ViewContactInValrariaButton;
        private CreateCSCaseButton m_CreateCSCaseButton;
        private CreateLeadButton m_CreateLeadButton;
        private CreateTaskButton m_CreateTaskButton;
        private MaxSyncSyncButton m_MaxSyncButton;
        private OptionsButton m_OptionsButton;

        /// <summary>
        /// Wires the add-in into Outlook: sending mail (ItemSend), new inspector windows and the explorer's
        /// selection, which decides what the ribbon buttons enable. Outlook versions without the ribbon get
        /// the command bar buttons instead.
        /// </summary>
        internal ButtonManager(Connect host, Outlook._Application application, bool bRibbon, double version)
        {
            m_Host = host;
            m_bRibbon = bRibbon;
            m_Version = version;
            m_Explorer = application.ActiveExplorer();
            if (m_Explorer == null)
            {
                throw new BaseButton_NoExplorer_Exception();
            }
            m_Inspectors = application.Inspectors;
            m_bSyncRibbonEnabled = Options.m_bEnableSyncButton;

            ((Outlook.ApplicationEvents_11_Event)application).ItemSend += Application_ItemSend;
            ((Outlook.InspectorsEvents_Event)m_Inspectors).NewInspector += Inspectors_NewInspector;
            ((Outlook.ExplorerEvents_10_Event)m_Explorer).SelectionChange += Explorer_SelectionChange;
            if (m_Version >= 15.0)
            {
                // Outlook 2013 and later: a reply written in the reading pane is sent through its own Send event.
                ((Outlook.ExplorerEvents_10_Event)m_Explorer).InlineResponse += item => ((Outlook.ItemEvents_10_Event)item).Send += Inline_Response_ItemSend;
            }

            if (!m_bRibbon)
            {
                m_SaveEmailButton = new SaveEmailButton(host, false, false);
                m_SaveAndTrackEmailButton = new SaveEmailButton(host, true, false);
                m_SaveAndTrackByEmailAddButton = new SaveEmailButton(host, false, true);
                m_ViewTrackingButton = new ViewTrackingButton(application);
                m_StopTrackingButton = new StopTrackingButton(application);
                m_SaveEmail2OppButton = new SaveEmail2OppButton(application);
                m_SaveEmail2CSCaseButton = new SaveEmail2CSCaseButton(application);
                m_SaveEmail2LeadButton = new SaveEmail2LeadButton(application);
                m_SaveClientButton = new SaveClientButton(application);
                m_GetValrariaAddressButton = new GetValrariaAddressButton(application);
                m_ViewContactInValrariaButton = new ViewContactInValrariaButton(application);
                m_CreateCSCaseButton = new CreateCSCaseButton(application);
                m_CreateLeadButton = new CreateLeadButton(application);
                m_CreateTaskButton = new CreateTaskButton(application);
                m_MaxSyncButton = new MaxSyncSyncButton(host);
                m_OptionsButton = new OptionsButton(host);
                EnableSyncButton(Options.m_bEnableSyncButton);
            }
            Explorer_SelectionChange();
        }

        /// <summary>
        /// The ribbon buttons of the explorer follow the selection; the ribbon asks for their state again.
        /// </summary>
        private void Explorer_SelectionChange()
        {
            m_bSave2ABEntryRibbonEnabled = SaveEmailButton.IsEnabled(m_Explorer, false);
            m_bSaveAndTrackRibbonEnabled = SaveEmailButton.IsEnabled(m_Explorer, true);
            m_bSaveTrackByEmailRibbonEnabled = m_bSaveAndTrackRibbonEnabled;
            m_bViewTrackingRibbonEnabled = ViewTrackingButton.IsEnabled(m_Explorer);
            m_bStopTrackingRibbonEnabled = StopTrackingButton.IsEnabled(m_Explorer);
            m_bViewContactRibbonEnabled = ViewContactInValrariaButton.IsEnabled(m_Explorer);
            m_bSaveContactRibbonEnabled = SaveClientButton.IsEnabled(m_Explorer);
            m_bSave2OpportunityRibbonEnabled = SaveEmail2OppButton.IsEnabled(m_Explorer);
            m_bSave2CaseRibbonEnabled = SaveEmail2CSCaseButton.IsEnabled(m_Explorer);
            m_bSave2LeadRibbonEnabled = SaveEmail2LeadButton.IsEnabled(m_Explorer);
            m_bCreateCaseRibbonEnabled = CreateTaskButton.IsEnabled(m_Explorer);
            m_bCreateTaskRibbonEnabled = CreateTaskButton.IsEnabled(m_Explorer);
            m_bCreateLeadRibbonEnabled = CreateLeadButton.IsEnabled(m_Explorer);
            if (m_Ribbon != null)
            {
                m_Ribbon.Invalidate();
            }
        }

        /// <summary>
        /// A new window: a mail being written counts as a compose item until its window closes.
        /// </summary>
        private void Inspectors_NewInspector(Outlook.Inspector inspector)
        {
            m_Inspector = inspector;
            Outlook.MailItem mail = inspector.CurrentItem as Outlook.MailItem;
            if (mail != null && !mail.Sent)
            {
                StaticCondition.Conditions.IncreaseCount();
                ((Outlook.InspectorEvents_10_Event)inspector).Close += () => StaticCondition.Conditions.DecreaseCount();
            }
        }



        /// <summary>
        /// Before sending sinke Item_Send Event
        /// </summary>
        private void Application_ItemSend(object Item, ref bool Cancel)
        {
            bool replay = false;
            Outlook.MailItem SaveMailItem = Item as Outlook.MailItem;
            if (Options.m_bConfirmSending)
            {
                if (StaticCondition.Conditions.GetSaveAndSendOverride())
                {

                    ValrariaSendingEmailDlg dlg = new ValrariaSendingEmailDlg();
                    dlg.ShowDialog();

                    if (!dlg.m_DefaultSend && dlg.m_Closing)
                    {

                        try
                        {
                            Outlook._MailItem replayMailItem = m_Explorer.GetType().InvokeMember("ActiveInlineResponse", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty, null, m_Explorer, null) as Outlook._MailItem;
                            if (SaveMailItem == replayMailItem)
                            {
                                replay = true;
                            }
                        }
                        catch (Exception) { }

                        if (dlg.m_SendSaveToContact)
                        {
                            Cancel = SaveEmailButton.ButtonSaveAndSend_Click_Inspector(m_Host, SaveMailItem,m_bEmailType, m_bDefaultEmailTypeName, true, replay);
                        }
                        else if (dlg.m_SendSaveToOpp)
                        {
                            Cancel = SaveEmail2OppButton.ButtonSaveAndSend_Click_Inspector(m_Host.Application, SaveMailItem, m_bEmailType, m_bDefaultEmailTypeName, true, replay);
                        }
                        else if (dlg.m_SendSaveToCS)
                        {
                            Cancel = SaveEmail2CSCaseButton.ButtonSaveAndSend_Click_Inspector(m_Host.Application, SaveMailItem, m_bEmailType, m_bDefaultEmailTypeName, true, replay);
                        }
                        else if (dlg.m_SendSaveToLead)
                        {
                            Cancel = SaveEmail2LeadButton.ButtonSaveAndSend_Click_Inspector(m_Host.Application, SaveMailItem, m_bEmailType, m_bDefaultEmailTypeName, true,replay);
                        }
                    }
                    else if (dlg.m_DefaultSend && dlg.m_Closing)
                    {

                        if (StaticCondition.Conditions.GetEmailSaved())
                        {
                            StaticCondition.Conditions.SetEmailSaved(false);
                        }

                    }
                    else if (!dlg.m_Closing)
                    {
                        Cancel = true;
                    }
                }
            }
            else
            {
                if (StaticCondition.Conditions.GetEmailSaved())
                {
                    StaticCondition.Conditions.SetEmailSaved(false);
                }
            }


           if (!Cancel)
            {
                bool Isoverrided = StaticCondition.Conditions.GetIsOverrided();
                int ComposeItemsCount = StaticCondition.Conditions.GetComposeItemsCount();
                StaticCondition.Conditions.initialConditcion();
                if (Isoverrided)
                {
                    StaticCondition.Conditions.SetComposeItemsCount(ComposeItemsCount);
                    StaticCondition.Conditions.SetIsOverrided(Isoverrided);
                }
               if(!replay)
                {
                    Inspector_Close(SaveMailItem);
                }
            }
            else
            {
                Outlook.Inspector inspector = m_Host.Application.ActiveInspector();
                // The send was cancelled: a later save-and-send press must send again.
                StaticCondition.Conditions.SetSaveAndSend(false);

                if (inspector != null && !replay)
                {
                    object item = inspector.CurrentItem;
                  
                    if (SaveMailItem != null)
                    {
                        SaveMailItem.Save();
                    }

                    StaticCondition.Conditions.SetEmailSaved(true);
                }        
                else
                {
                    //save item when send message and cancel send
                    Outlook._MailItem replayMailItem = m_Explorer.GetType().InvokeMember("ActiveInlineResponse", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty, null, m_Explorer, null) as Outlook._MailItem;
                    replayMailItem.Save();
                    StaticCondition.Conditions.SetEmailSaved(true);
                }
            }
        }
        private void Inline_Response_ItemSend( ref bool Cancel)
        {
            if (Options.m_bConfirmSending)
            {
                if (StaticCondition.Conditions.GetSaveAndSendOverride())
                {

                    ValrariaSendingEmailDlg dlg = new ValrariaSendingEmailDlg();
                    dlg.ShowDialog();
                    if (!dlg.m_DefaultSend && dlg.m_Closing)
                    {

                        if (dlg.m_SendSaveToContact)
                        {
                            
                            Cancel = SaveEmailButton.ButtonSaveAndSend_Click_Inspector(m_Host,m_bEmailType, m_bDefaultEmailTypeName, true);
                        }
                        else if (dlg.m_SendSaveToOpp)
                        {
                           
                            Cancel = SaveEmail2OppButton.ButtonSaveAndSend_Click_Inspector(m_Host.Application, m_bEmailType, m_bDefaultEmailTypeName, true);
                        }
                        else if (dlg.m_SendSaveToCS)
                        {
                          
                            Cancel = SaveEmail2CSCaseButton.ButtonSaveAndSend_Click_Inspector(m_Host.Application, m_bEmailType, m_bDefaultEmailTypeName, true);
                        }
                        else if (dlg.m_SendSaveToLead)
                        {
                           
                            Cancel = SaveEmail2LeadButton.ButtonSaveAndSend_Click_Inspector(m_Host.Application, m_bEmailType, m_bDefaultEmailTypeName, true);
                        }
                    }
                    else if (dlg.m_DefaultSend && dlg.m_Closing)
                    {
                        if (StaticCondition.Conditions.GetEmailSaved())
                        {
                            StaticCondition.Conditions.SetEmailSaved(false);
                        }
                        
                    }
                    else if (!dlg.m_Closing)
                    {
                        Cancel = true;
                       
                    }
                }
            }
            else
            {
                if (StaticCondition.Conditions.GetEmailSaved())
                {
                    StaticCondition.Conditions.SetEmailSaved(false);
                }
            }

            if (!Cancel)
            {
                bool ItemIsOverrided = StaticCondition.Conditions.GetItemIsOverrided();
                int ItemComposeItemsCount = StaticCondition.Conditions.GetComposeItemsCount();
                StaticCondition.Conditions.initialConditcion();
                if (ItemIsOverrided)
                {
                    StaticCondition.Conditions.SetComposeItemsCount(ItemComposeItemsCount);
                    StaticCondition.Conditions.SetItemIsOverrided(ItemIsOverrided);
                }
            }
            else
            {
                StaticCondition.Conditions.SetSaveAndSend(false);
                Outlook.Inspector inspector = m_Host.Application.ActiveInspector();

                //save item when send message and cancel send
                Outlook._MailItem replayMailItem = m_Explorer.GetType().InvokeMember("ActiveInlineResponse", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty, null, m_Explorer, null) as Outlook._MailItem;
                replayMailItem.Save();
                StaticCondition.Conditions.SetEmailSaved(true);
            }
        }

        /// <summary>
        /// When close email about replymsg
        /// </summary>
        private void Inspector_Close(Outlook.MailItem currentitem)
        {
            if (StaticCondition.Conditions.GetEmailSaved() && !StaticCondition.Conditions.GetEmailSent())
            {
                int Index = 0;
                int CheckIndex = 0;
                string CheckItemEntryId = "";
                bool CheckifExistInDeleted = false;
                Outlook.Inspector inspector = m_Inspector.Application.ActiveInspector();

                Outlook._MailItem item = currentitem;
                Outlook.Folder folder = m_Inspector.Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderDrafts) as Outlook.Folder;
                if (item != null && folder.Items.Count > 0)
                {
                    DialogResult result = MessageBox.Show(UtilitiesResString.ResString("GEN_MESSAGE_SAVE_EMAIL"),UtilitiesResString.ResString("VALRARIA_CRM"),
                                                MessageBoxButtons.YesNo);
                    if (result == DialogResult.No)
                    {
                        foreach (Outlook._MailItem i in folder.Items)
                        {
                            Index++;
                            if (i.EntryID == item.EntryID)
                            {
                                CheckItemEntryId = item.EntryID;
                                CheckIndex = Index;
                                break;
                            }
                        }

                        if (CheckIndex > 0)
                        {
                            folder.Items.Remove(CheckIndex);
                        }
                        Index = 0;
                        CheckIndex = 0;
                        Outlook.Folder deletedfolder = m_Inspector.Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderDeletedItems) as Outlook.Folder;
                        if (deletedfolder.Items.Count > 0)
                        {
                            try
                            {
                                foreach (Outlook._MailItem i in deletedfolder.Items)
                                {
                                    Index++;
                                    if (i.EntryID == CheckItemEntryId)
                                    {
                                        CheckifExistInDeleted = true;
                                        CheckIndex = Index;
                                        break;
                                    }
                                }
                                if (CheckifExistInDeleted)
                                {
                                    deletedfolder.Items.Remove(CheckIndex);
                                }
                            }
                            catch
                            { 
                            }
                        }
                    }
                }
            }

            StaticCondition.Conditions.SetEmailSaved(false);
            StaticCondition.Conditions.SetEmailSent(false);

            if (StaticCondition.Conditions.GetComposeItemsCount() < 1)
            {
                if (!StaticCondition.Conditions.GetItemIsOverrided())
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    m_Inspector = null;
                }
            }
        }


        #region RibbonButtonCalls
        /// <summary>
        /// Update the common visual property state
        /// </summary>
        internal void EnableSyncButton(bool bEnable)
        {
            if (m_MaxSyncButton != null)
            {
                m_MaxSyncButton.Enabled = bEnable;
            }
            // Ribbons
            else
            {
                if (bEnable != m_bSyncRibbonEnabled)
                {
                    m_bSyncRibbonEnabled = bEnable;
                    if (m_Ribbon != null)
                    {
                        m_Ribbon.InvalidateControl(CONTROLID_SYNC);
                    }
                }
            }
        }

        #endregion

        #region RibbonCallBack
        /// <summary>
        /// Return Office ribbon's custom UI XML document. 
        /// </summary>
        public string GetCustomUI(string input)
        {


            if (!m_bRibbon)
            {
                // Outlook 2007 custom UI
                if (m_Version >= 12.0)
                {
                    switch (input)
                    {
                        case "Microsoft.Outlook.Explorer":
                            return CustermizeRibbonStrings();

                        case "Microsoft.Outlook.Mail.Read":
                            return CustermizeRibbonReadStrings();

                        case "Microsoft.Outlook.Mail.Compose":
                            return CustermizeRibbonComposeStrings();
                    }
                }

                // Outlook2003 uses UI changes
                return null;
            }

            // Outlook 2007 custom UI
            switch (input)
            {
                case "Microsoft.Outlook.Explorer":
                    return CustermizeRibbonStrings();

                case "Microsoft.Outlook.Mail.Read":
                    return CustermizeRibbonReadStrings();

                case "Microsoft.Outlook.Mail.Compose":
                    return CustermizeRibbonComposeStrings();

                case "Microsoft.Outlook.Contact":
                    return CustermizeRibbonContactStrings();
            }

            return null;
        }

        private String CustermizeRibbonStrings()
        {
            XmlDocument doc = new XmlDocument();

            //load the embedded ribbon xml
            Assembly asm = Assembly.GetExecutingAssembly();

            Stream stream = asm.GetManifestResourceStream("BrivoRia.imagesRibbon.Ribbon.xml");
            
            doc.Load(stream);

            XmlNodeList nodelist = doc.GetElementsByTagName("button");

            foreach (XmlNode node in nodelist)
            {
                if (node.Attributes["id"].Value == CONTROLID_OPTIONS)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_PREFERENCES");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_PREFERENCES_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_PREFERENCES_SUPERTIP");


                }
                else if
                 (node.Attributes["id"].Value == CONTROLID_SYNC)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SYNC_VALRARIA");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SYNC_VALRARIA_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SYNC_VALRARIA_SUPERTIP");

                }
                else if
                 (node.Attributes["id"].Value == CONTROLID_VIEWCONTACT)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_VIEW_CONTACT");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_VIEW_CONTACT_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_VIEW_CONTACT_SUPERTIP");

                }
                else if
                 (node.Attributes["id"].Value == CONTROLID_HOME_SAVE2)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SAVE_TO_VALRARIA");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SAVE_TO_VALRARIA_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SAVE_TO_VALRARIA_SUPERTIP");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_HOME_SAVE2AB)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SAVE_TO_AB");
                }
                else if
               (node.Attributes["id"].Value == CONTROLID_HOME_SAVE2OPP)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SAVE_TO_OPP");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_HOME_SAVE2CASE)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SAVE_TO_CASE");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_HOME_SAVE2LEAD)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SAVE_TO_LEAD");
                }
                else if
               (node.Attributes["id"].Value == CONTROLID_HOME_VIEWCONTACT)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_VIEW_CONTACT");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_VIEW_CONTACT_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_VIEW_CONTACT_SUPERTIP");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_CREATETASK)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_CREATE_TASK");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_CREATE_TASK_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_CREATE_TASK_SUPERTIP");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_CREATECONTACT)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_CREATE_CONTACT");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_CREATE_CONTACT_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_CREATE_CONTACT_SUPERTIP");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_CREATECASE)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_CREATE_CASE");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_CREATE_CASE_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_CREATE_CASE_SUPERTIP");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_CREATELEAD)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_CREATE_LEAD");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_CREATE_LEAD_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_CREATE_LEAD_SUPERTIP");
                }
                else if
                 (node.Attributes["id"].Value == CONTROLID_SAVE2)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SAVE_TO_VALRARIA");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SAVE_TO_VALRARIA_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SAVE_TO_VALRARIA_SUPERTIP");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_SAVE2AB)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SAVE_TO_AB");
                }
                else if
               (node.Attributes["id"].Value == CONTROLID_SAVE2OPP)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SAVE_TO_OPP");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_SAVE2CASE)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SAVE_TO_CASE");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_SAVE2LEAD)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SAVE_TO_LEAD");
                }
                else if
               (node.Attributes["id"].Value == CONTROLID_SAVEANDTRACK)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SAVE_TRACK_BY_THREAD");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_TRACK_BYEMAIL)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SAVE_TRACK_BY_EMAIL");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_VIEWTRACKING)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_VIEW_TRACK_LIST");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_VIEW_TRACK_LIST_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_VIEW_TRACK_LIST_SUPERTIP");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_STOPTRACKING)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_STOP_TRACK");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_STOP_TRACK_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_STOP_TRACK_SUPERTIP");
                }
            }

            XmlNodeList menulist = doc.GetElementsByTagName("menu");
            foreach (XmlNode node in menulist)
            {
                if (node.Attributes["id"].Value == "SaveToShortcutInHome")
                {
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_MENU_SAVE_TO_SHORTCUT_SUPERTIP");
                }
                if (node.Attributes["id"].Value == "SaveToShortcut")
                {
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_MENU_SAVE_TO_SHORTCUT_SUPERTIP");
                }
                if (node.Attributes["id"].Value == "SaveAndTrackShortcut")
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SAVE_TRACK");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SAVE_TRACK_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SAVE_TRACK_SUPERTIP");
                }
            }


            using (StringWriter stringWriter = new StringWriter())
            using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter))
            {
                doc.WriteTo(xmlWriter);
                xmlWriter.Flush();
                return stringWriter.GetStringBuilder().ToString();
            }
        }

        private String CustermizeRibbonComposeStrings()
        {
            XmlDocument doc = new XmlDocument();
            EmailTypeItems EmailTypeValues = new EmailTypeItems();
            //load the embedded ribbon xml
            Assembly asm = Assembly.GetExecutingAssembly();

            Stream stream = asm.GetManifestResourceStream("BrivoRia.imagesRibbon.RibbonCompose.xml");

            doc.Load(stream);
            //Get name space for customer test get entry items
            XmlNode rootNode = doc.DocumentElement;
            String Namesparce = rootNode.Attributes["xmlns"].Value;

            XmlNodeList nodelist = doc.GetElementsByTagName("button");

            foreach (XmlNode node in nodelist)
            {
                if (node.Attributes["id"].Value == CONTROLID_HOME_SENDANDSAVETOINHOME)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_AB_MESSAGE_TAB");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_AB_TIP_MESSAGE_TAB");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_AB_SUPERTIP_MESSAGE_TAB");

                }
                else if (node.Attributes["id"].Value == CONTROLID_HOME_SENDANDSAVE2AB)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_AB");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_AB_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_AB_SUPERTIP");
                }
                else if
               (node.Attributes["id"].Value == CONTROLID_HOME_SENDANDSAVE2OPP)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_OPP");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_OPP_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_OPP_SUPERTIP");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_HOME_SENDANDSAVE2CASE)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_CASE");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_CASE_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_CASE_SUPERTIP");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_HOME_SENDANDSAVE2LEAD)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_LEAD");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_LEAD_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_LEAD_SUPERTIP");
                }
                else if (node.Attributes["id"].Value == CONTROLID_SENDANDSAVE2AB)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_AB");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_AB_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_AB_SUPERTIP");
                }
                else if
               (node.Attributes["id"].Value == CONTROLID_SENDANDSAVE2OPP)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_OPP");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_OPP_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_OPP_SUPERTIP");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_SENDANDSAVE2CASE)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_CASE");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_CASE_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_CASE_SUPERTIP");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_SENDANDSAVE2LEAD)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_LEAD");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_LEAD_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_SEND_SAVE_LEAD_SUPERTIP");
                }
                else if
               (node.Attributes["id"].Value == CONTROLID_ADDMAXADDRESS)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_ADD_VALRARIA_ADDRESSES");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_ADD_VALRARIA_ADDRESSES_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_COMPOSE_ADD_VALRARIA_ADDRESSES_SUPERTIP");
                }
            }

            XmlNodeList menulist = doc.GetElementsByTagName("menu");
            foreach (XmlNode node in menulist)
            {
                if (node.Attributes["id"].Value == "SendAndSaveToShortcutInHome")
                {
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_MENU_COMPOSE_SEND_SAVE_TO_SHORTCUT_SUPERTIP_MESSAGE_TAB");
                }
            }

            //create emailtype according to the current user.
            XmlNodeList dropDownlist = doc.GetElementsByTagName("dropDown");
            foreach (XmlNode node in dropDownlist)
            {
                if (node.Attributes["id"].Value == CONTROLID_EMAILTYPE)
                {
                    EmailTypeValues.RegenerateXML(doc, node, Namesparce, ref m_bDefaultEmailType, ref m_bDefaultEmailTypeName, ref EmailTypeDictionary);
                    //get first emailtype entry id for instance entry id.
                    OnInitEamilType(m_bDefaultEmailType);
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_DROPDWON_EMAIL_TYPE");
                }
            }

            using (StringWriter stringWriter = new StringWriter())
            using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter))
            {
                doc.WriteTo(xmlWriter);
                xmlWriter.Flush();
                return stringWriter.GetStringBuilder().ToString();
            }
        }

        private String CustermizeRibbonContactStrings()
        {
            XmlDocument doc = new XmlDocument();

            //load the embedded ribbon xml
            Assembly asm = Assembly.GetExecutingAssembly();

            Stream stream = asm.GetManifestResourceStream("BrivoRia.imagesRibbon.RibbonContact.xml");

            doc.Load(stream);

            XmlNodeList nodelist = doc.GetElementsByTagName("button");

            foreach (XmlNode node in nodelist)
            {
                if (node.Attributes["id"].Value == CONTROLID_C_VIEWCONTACT)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_CONTACT_VIEW_CONTACT");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_CONTACT_VIEW_CONTACT_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_CONTACT_VIEW_CONTACT_SUPERTIP");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_C_CREATECONTACT)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_CONTACT_CREATE_CONTACT");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_CONTACT_CREATE_CONTACT_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_CONTACT_CREATE_CONTACT_SUPERTIP");
                }
            }

            using (StringWriter stringWriter = new StringWriter())
            using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter))
            {
                doc.WriteTo(xmlWriter);
                xmlWriter.Flush();
                return stringWriter.GetStringBuilder().ToString();
            }
        }

        private String CustermizeRibbonReadStrings()
        {
            XmlDocument doc = new XmlDocument();

            //load the embedded ribbon xml
            Assembly asm = Assembly.GetExecutingAssembly();

            Stream stream = asm.GetManifestResourceStream("BrivoRia.imagesRibbon.RibbonRead.xml");

            doc.Load(stream);

            XmlNodeList nodelist = doc.GetElementsByTagName("button");

            foreach (XmlNode node in nodelist)
            {
                if (node.Attributes["id"].Value == CONTROLID_R_HOME_VIEWCONTACT)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_VIEW_CONTACT");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_VIEW_CONTACT_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_VIEW_CONTACT_SUPERTIP");
                }
                else if (node.Attributes["id"].Value == CONTROLID_R_HOME_SAVE2)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_SAVE_TO");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_SAVE_TO_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_SAVE_TO_SUPERTIP");
                }
                else if
                 (node.Attributes["id"].Value == CONTROLID_R_HOME_SAVE2AB)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_SAVE_TO_AB");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_R_HOME_SAVE2OPP)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_SAVE_TO_OPP");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_R_HOME_SAVE2CASE)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_SAVE_TO_CS");
                }
                else if
                 (node.Attributes["id"].Value == CONTROLID_R_HOME_SAVE2LEAD)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_SAVE_TO_LEAD");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_R_VIEWCONTACT)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_VIEW_CONTACT");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_VIEW_CONTACT_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_VIEW_CONTACT_SUPERTIP");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_R_CREATETASK)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_CREATE_TASK");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_CREATE_TASK_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_CREATE_TASK_SUPERTIP");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_R_CREATECONTACT)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_CONTACT");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_CONTACT_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_CONTACT_SUPERTIP");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_R_CREATECASE)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_CREATE_CASE");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_CREATE_CASE_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_CREATE_CASE_SUPERTIP");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_R_CREATELEAD)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_CREATE_LEAD");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_CREATE_LEAD_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_CREATE_LEAD_SUPERTIP");
                }
                else if
                 (node.Attributes["id"].Value == CONTROLID_R_SAVE2)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_SAVE_TO");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_SAVE_TO_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_SAVE_TO_SUPERTIP");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_R_SAVE2AB)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_SAVE_TO_AB");
                }
                else if
               (node.Attributes["id"].Value == CONTROLID_R_SAVE2OPP)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_SAVE_TO_OPP");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_R_SAVE2CASE)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_SAVE_TO_CS");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_R_SAVE2LEAD)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_SAVE_TO_LEAD");
                }
                else if
               (node.Attributes["id"].Value == CONTROLID_R_SAVEANDTRACK)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_SAVE_TRACK_BY_THREAD");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_R_TRACK_BYEMAIL)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_SAVE_TRACK_BY_EMAIL");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_R_VIEWTRACKING)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_VIEW_TRACK_LIST");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_VIEW_TRACK_LIST_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_VIEW_TRACK_LIST_SUPERTIP");
                }
                else if
                (node.Attributes["id"].Value == CONTROLID_R_STOPTRACKING)
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_STOP_TRACK");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_STOP_TRACK_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_READ_STOP_TRACK_SUPERTIP");
                }
            }

            XmlNodeList menulist = doc.GetElementsByTagName("menu");
            foreach (XmlNode node in menulist)
            {
                if (node.Attributes["id"].Value == "R.SaveToShortcutInHome")
                {
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_MENU_SAVE_TO_SHORTCUT_SUPERTIP");
                }
                if (node.Attributes["id"].Value == CONTROLID_R_SAVE2)
                {
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_MENU_SAVE_TO_SHORTCUT_SUPERTIP");
                }
                if (node.Attributes["id"].Value == "R.SaveAndTrackShortcut")
                {
                    node.Attributes["label"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SAVE_TRACK");
                    node.Attributes["screentip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SAVE_TRACK_TIP");
                    node.Attributes["supertip"].Value = UtilitiesResString.ResString("TOOLBAR_BUTTON_SAVE_TRACK_SUPERTIP");
                }
            }

            using (StringWriter stringWriter = new StringWriter())
            using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter))
            {
                doc.WriteTo(xmlWriter);
                xmlWriter.Flush();
                return stringWriter.GetStringBuilder().ToString();
            }
        }

        /// <summary>
        /// load image
        /// </summary>
        public stdole.IPictureDisp GetImage(string imagebase)
        {
            //load the embedded image            
            Assembly asm = Assembly.GetExecutingAssembly();
            Stream stream = asm.GetManifestResourceStream("BrivoRia.imagesRibbon." + imagebase);
#if DEBUG
            string[] names = asm.GetManifestResourceNames();
#endif
            return (ImageConverter.Convert(System.Drawing.Image.FromStream(stream)));

        }

        /// <summary>
        /// Stores the ribbon object implementing Outlook 2007 user interface
        /// </summary>
        public void OnRibbonLoaded(IRibbonUI ribbon)
        {
            m_Ribbon = ribbon;
        }

        /// <summary>
        /// On action handler for ribbon buttons. 
        /// Calls the appropriate button method.
        /// </summary>
        public void OnRibbonAction(IRibbonControl control)
        {
            switch (control.Id)
            {
                case CONTROLID_OPTIONS:
                    OptionsButton.ButtonClickHandler(m_Host);
                    break;
                case CONTROLID_SYNC:
                    MaxSyncSyncButton.ButtonClickHandler(m_Host);
                    break;

                case CONTROLID_VIEWCONTACT:
                    ViewContactInValrariaButton.Button_Click_Explorer(m_Host.Application);
                    break;
                case CONTROLID_CREATECONTACT:
                    SaveClientButton.Button_Click_Explorer(m_Host.Application);
                    break;
                case CONTROLID_CREATECASE:
                    CreateCSCaseButton.Button_Click_Explorer(m_Host.Application);
                    break;
                case CONTROLID_CREATELEAD:
                    CreateLeadButton.Button_Click_Explorer(m_Host.Application);
                    break;
                case CONTROLID_CREATETASK:
                    CreateTaskButton.Button_Click_Explorer(m_Host.Application);
                    break;
                case CONTROLID_SAVE2:
                case CONTROLID_SAVE2AB:
                    SaveEmailButton.ButtonSave_Click_Explorer(m_Host, false, false);
                    break;
                case CONTROLID_SAVE2OPP:
                    SaveEmail2OppButton.Button_Click_Explorer(m_Host.Application);
                    break;
                case CONTROLID_SAVE2CASE:
                    SaveEmail2CSCaseButton.Button_Click_Explorer(m_Host.Application);
                    break;
                case CONTROLID_SAVE2LEAD:
                    SaveEmail2LeadButton.Button_Click_Explorer(m_Host.Application);
                    break;
                case CONTROLID_SAVEANDTRACK:
                    SaveEmailButton.ButtonSave_Click_Explorer(m_Host, true, false);
                    break;
                case CONTROLID_TRACK_BYEMAIL:
                    SaveEmailButton.ButtonSave_Click_Explorer(m_Host, false, true);
                    break;
                case CONTROLID_VIEWTRACKING:
                    ViewTrackingButton.Button_Click_Explorer(m_Host);
                    break;
                case CONTROLID_STOPTRACKING:
                    StopTrackingButton.Button_Click_Explorer(m_Host.Application);
                    break;
                case CONTROLID_R_VIEWCONTACT:
                    ViewContactInValrariaButton.Button_Click_Inspector(m_Host.Application);
                    break;
                case CONTROLID_R_CREATECONTACT:
                    SaveClientButton.Button_Click_Inspector(m_Host.Application);
                    break;
                case CONTROLID_R_CREATECASE:
                    CreateCSCaseButton.Button_Click_Inspector(m_Host.Application);
                    break;
                case CONTROLID_R_CREATELEAD:
                    CreateLeadButton.Button_Click_Inspector(m_Host.Application);
                    break;
                case CONTROLID_R_CREATETASK:
                    CreateTaskButton.Button_Click_Inspector(m_Host.Application);
                    break;
                case CONTROLID_R_SAVE2:
                case CONTROLID_R_SAVE2AB:
                    SaveEmailButton.ButtonSave_Click_Inspector(m_Host, false, false);
                    break;
                case CONTROLID_R_SAVE2OPP:
                    SaveEmail2OppButton.ButtonSave_Click_Inspector(m_Host.Application);
                    break;
                case CONTROLID_R_SAVE2CASE:
                    SaveEmail2CSCaseButton.ButtonSave_Click_Inspector(m_Host.Application);
                    break;
                case CONTROLID_R_SAVE2LEAD:
                    SaveEmail2LeadButton.ButtonSave_Click_Inspector(m_Host.Application);
                    break;
                case CONTROLID_R_SAVEANDTRACK:
                    SaveEmailButton.ButtonSave_Click_Inspector(m_Host, true, false);
                    break;
                case CONTROLID_R_TRACK_BYEMAIL:
                    SaveEmailButton.ButtonSave_Click_Inspector(m_Host, false, true);
                    break;
                case CONTROLID_R_VIEWTRACKING:
                    ViewTrackingButton.ButtonSave_Click_Inspector(m_Host.Application);
                    break;
                case CONTROLID_R_STOPTRACKING:
                    StopTrackingButton.ButtonSave_Click_Inspector(m_Host.Application);
                    break;
                case CONTROLID_SENDANDSAVE2AB:
                    SaveEmailButton.ButtonSaveAndSend_Click_Inspector(m_Host, m_bEmailType, m_bDefaultEmailTypeName);
                    break;
                case CONTROLID_SENDANDSAVE2OPP:
                    SaveEmail2OppButton.ButtonSaveAndSend_Click_Inspector(m_Host.Application, m_bEmailType, m_bDefaultEmailTypeName);
                    break;
                case CONTROLID_SENDANDSAVE2CASE:
                    SaveEmail2CSCaseButton.ButtonSaveAndSend_Click_Inspector(m_Host.Application, m_bEmailType, m_bDefaultEmailTypeName);
                    break;
                case CONTROLID_SENDANDSAVE2LEAD:
                    SaveEmail2LeadButton.ButtonSaveAndSend_Click_Inspector(m_Host.Application, m_bEmailType, m_bDefaultEmailTypeName);
                    break;
                case CONTROLID_ADDMAXADDRESS:
                    GetValrariaAddressButton.InspectorButton_Click(m_Host.Application);
                    break;
                case CONTROLID_C_VIEWCONTACT:
                    ViewContactInValrariaButton.Button_Click_Inspector(m_Host.Application);
                    break;
                case CONTROLID_C_CREATECONTACT:
                    SaveClientButton.Button_Click_Inspector(m_Host.Application);
                    break;

            }
        }
        public void OnRibbonActionInMainTab(IRibbonControl control)
        {
            switch(control.Id)
            {
                case CONTROLID_HOME_VIEWCONTACT:
                case CONTROLID_VIEWCONTACT:
                    ViewContactInValrariaButton.Button_Click_Explorer(m_Host.Application);
                    break;
                case CONTROLID_HOME_SAVE2:
                case CONTROLID_HOME_SAVE2AB:
                    SaveEmailButton.ButtonSave_Click_Explorer(m_Host, false, false);
                    break;
                case CONTROLID_HOME_SAVE2OPP:
                    SaveEmail2OppButton.Button_Click_Explorer(m_Host.Application);
                    break;
                case CONTROLID_HOME_SAVE2CASE:
                    SaveEmail2CSCaseButton.Button_Click_Explorer(m_Host.Application);
                    break;
                case CONTROLID_HOME_SAVE2LEAD:
                    SaveEmail2LeadButton.Button_Click_Explorer(m_Host.Application);
                    break;
                case CONTROLID_R_HOME_VIEWCONTACT:
                    ViewContactInValrariaButton.Button_Click_Inspector(m_Host.Application);
                    break;
                case CONTROLID_R_HOME_SAVE2:
                case CONTROLID_R_HOME_SAVE2AB:
                    SaveEmailButton.ButtonSave_Click_Inspector(m_Host, false, false);
                    break;
                case CONTROLID_R_HOME_SAVE2OPP:
                    SaveEmail2OppButton.ButtonSave_Click_Inspector(m_Host.Application);
                    break;
                case CONTROLID_R_HOME_SAVE2CASE:
                    SaveEmail2CSCaseButton.ButtonSave_Click_Inspector(m_Host.Application);
                    break;
                case CONTROLID_R_HOME_SAVE2LEAD:
                    SaveEmail2LeadButton.ButtonSave_Click_Inspector(m_Host.Application);
                    break;
                case CONTROLID_HOME_SENDANDSAVETOINHOME:
                case CONTROLID_HOME_SENDANDSAVE2AB:
                    SaveEmailButton.ButtonSaveAndSend_Click_Inspector(m_Host, m_bEmailType, m_bDefaultEmailTypeName);
                    break;
                case CONTROLID_HOME_SENDANDSAVE2OPP:
                    SaveEmail2OppButton.ButtonSaveAndSend_Click_Inspector(m_Host.Application, m_bEmailType, m_bDefaultEmailTypeName);
                    break;
                case CONTROLID_HOME_SENDANDSAVE2CASE:
                    SaveEmail2CSCaseButton.ButtonSaveAndSend_Click_Inspector(m_Host.Application, m_bEmailType, m_bDefaultEmailTypeName);
                    break;
                case CONTROLID_HOME_SENDANDSAVE2LEAD:
                    SaveEmail2LeadButton.ButtonSaveAndSend_Click_Inspector(m_Host.Application, m_bEmailType, m_bDefaultEmailTypeName);
                    break;
            }
        }

        public bool OnGetEnabledInMainTab(IRibbonControl control)
        {
            switch (control.Id)
            {
                case CONTROLID_HOME_SAVE2:
                case CONTROLID_HOME_SAVE2AB:
                case CONTROLID_R_HOME_SAVE2:
                case CONTROLID_R_HOME_SAVE2AB:
                    return m_bSave2ABEntryRibbonEnabled;

                case CONTROLID_HOME_VIEWCONTACT:
                case CONTROLID_R_HOME_VIEWCONTACT:
                    return m_bViewContactRibbonEnabled;

                case CONTROLID_HOME_SAVE2OPP:
                case CONTROLID_R_HOME_SAVE2OPP:
                    return m_bSave2OpportunityRibbonEnabled;

                case CONTROLID_HOME_SAVE2CASE:
                case CONTROLID_R_HOME_SAVE2CASE:
                    return m_bSave2CaseRibbonEnabled;

                case CONTROLID_HOME_SAVE2LEAD:
                case CONTROLID_R_HOME_SAVE2LEAD:
                    return m_bSave2LeadRibbonEnabled;

                default:
                    return true;
            }
        }

        /// <summary>
        /// This is the on-showing event handler used by all ribbon buttons. 
        /// In this handler we check which control it is and based on common and local state
        /// set the button's visual State like enabled or not.
        /// </summary>
        public bool OnGetEnabled(IRibbonControl control)
        {
            switch (control.Id)
            {
                case CONTROLID_SYNC:
                    return m_bSyncRibbonEnabled;

                case CONTROLID_HOME_SAVE2:
                case CONTROLID_HOME_SAVE2AB:
                case CONTROLID_SAVE2:
                case CONTROLID_SAVE2AB:
                case CONTROLID_R_SAVE2:
                case CONTROLID_R_SAVE2AB:
                    return m_bSave2ABEntryRibbonEnabled;

                case CONTROLID_SAVEANDTRACK:
                case CONTROLID_TRACK_BYEMAIL:
                case CONTROLID_R_TRACK_BYEMAIL:
                case CONTROLID_R_SAVEANDTRACK:
                    return m_bSaveAndTrackRibbonEnabled;

                case CONTROLID_VIEWTRACKING:
                case CONTROLID_R_VIEWTRACKING:
                    return m_bViewTrackingRibbonEnabled;

                case CONTROLID_STOPTRACKING:
                case CONTROLID_R_STOPTRACKING:
                    return m_bStopTrackingRibbonEnabled;

                case CONTROLID_VIEWCONTACT:
                case CONTROLID_C_VIEWCONTACT:
                    return m_bViewContactRibbonEnabled;

                case CONTROLID_CREATECONTACT:
                case CONTROLID_C_CREATECONTACT:
                    return m_bSaveContactRibbonEnabled;

                case CONTROLID_SAVE2OPP:
                    return m_bSave2OpportunityRibbonEnabled;

                case CONTROLID_SAVE2CASE:
                    return m_bSave2CaseRibbonEnabled;

                case CONTROLID_SAVE2LEAD:
                    return m_bSave2LeadRibbonEnabled;

                case CONTROLID_CREATECASE:
                    return m_bCreateCaseRibbonEnabled;

                case CONTROLID_CREATELEAD:
                    return m_bCreateLeadRibbonEnabled;

                case CONTROLID_CREATETASK:
                    return m_bCreateTaskRibbonEnabled;

                default:
                    return true;
            }
        }

        public void OnEmailTypeAction(IRibbonControl control, string selectedId, int selectedIndex)
        {
            //get defualt email type's type name and entry id ...
            OnInitEamilType(selectedId);
            if (EmailTypeDictionary.Count > 0)
            {
                foreach (var type in EmailTypeDictionary)
                {
                    if (type.Key == selectedId)
                    {
                        m_bDefaultEmailTypeName = type.Value;
                    }

                }
            }
            m_bDefaultEmailType = selectedId;
        }

        public string GetSelectedItemID(IRibbonControl control)
        {
            //get email type entry id if the email type belongs to this user.
            OnInitEamilType(m_bDefaultEmailType);
            return m_bDefaultEmailType;
        }

        public void OnInitEamilType(string defaultEmailType)
        {
            string Aggregation = "";
            string[] CurrentEmailType = defaultEmailType.Split('_');
            m_bEmailType = Convert.ToInt32(CurrentEmailType[1]);
            if (!string.IsNullOrEmpty(CurrentEmailType[2]))
            {
                Aggregation = CurrentEmailType[2];
            }
            if (Aggregation == "0")
            {
                m_bEmailType = 0;
            }

        }

        internal class ImageConverter : System.Windows.Forms.AxHost
        {
            private ImageConverter()
                : base(null)
            {

            }

            public static stdole.IPictureDisp Convert(System.Drawing.Image image)
            {
                try
                {
                    return (System.Windows.Forms.AxHost.GetIPictureDispFromPicture(image) as stdole.IPictureDisp);
                }
                catch (NotImplementedException)
                {
                    // Mono has no OLE pictures: the host takes the image itself.
                    return new stdole.StdPicture(image);
                }
            }
        }
        #endregion



    }
}
