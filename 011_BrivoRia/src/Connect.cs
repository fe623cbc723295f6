/*
 * Outlook loads this COM add-in through OnConnection, unloads it through OnDisconnection and sends
 * its ribbon callbacks here. OnConnection writes a per-user browser emulation value for the host
 * executable, loads options, fetches server string customizations into a shared static dictionary,
 * then builds the button manager from Outlook's major version and creates the sync manager. Every
 * ribbon callback forwards to the button manager, so each needs OnConnection to have got that far.
 * OnDisconnection stops syncing, saves toolbar positions and drops the shared application
 * reference.
 */
using System;
using System.Collections.Generic;
using Extensibility;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Microsoft.Office.Core;
using System.Windows.Forms;
using System.IO;

namespace BrivoRia
{
    /// <summary>
    /// The Guid and ProgId give the COM identity under which Outlook finds and creates this class,
    /// so changing them breaks the existing registration.
    /// </summary>
    [GuidAttribute("A989372C-9BE7-4b6a-80BD-75981D6BBC2D")]
    [ProgId("BrivoRia.Connect")]
    public class Connect : IDTExtensibility2, IRibbonExtensibility
    {
        /// <summary>
        /// Touchpoint Strings that are customized on the server
        /// </summary>
        public static Dictionary<string, string> m_CustomizedStrings = null;

        /// <summary>
        /// Outlook Application object
        /// </summary>
        public static Microsoft.Office.Interop.Outlook._Application m_Application;

        /// <summary>
        /// Stays null until OnConnection builds it, and every ribbon callback and EnableSyncButton
        /// dereference it without a check.
        /// </summary>
        private ButtonManager m_ButtonManager = null;
        /// <summary>
        /// Can stay null if OnConnection throws first; OnDisconnection checks for that.
        /// </summary>
        private MaxSyncManager m_MaxSyncManager = null;
        private TalkToServer m_TalkToServer = null;
        
        public Connect()
        {
        }

        internal void EnableSyncButton(bool bEnable)
        {
            m_ButtonManager.EnableSyncButton(bEnable);
        }

        internal MaxSyncManager SyncManager
        {
            get 
            {
                return m_MaxSyncManager;
            }
        }
        internal Microsoft.Office.Interop.Outlook._Application Application
        {
            get
            {
                return m_Application;
            }
        }

        /// <summary>
        /// Implements the OnConnection method of the IDTExtensibility2 interface.
        /// Receives notification that the add-in is beign loaded
        /// </summary>
        /// <param name="application">Root object of Outlook</param>
        /// <param name="connectMode">Describes how add-in is loaded</param>
        /// <param name="addInInst">Object representing the instance of the add-in</param>
        /// <param name="custom">Custom data [unused]</param>
        public void OnConnection(object application,
                        ext_ConnectMode connectMode,
                        object addInInst,
                        ref System.Array custom)
        {
            Logger.Enter("OnConnection");

            try
            {
                Logger.Enter("Registering FEATURE_BROWSER_EMULATION");
                // Opens or creates the key under HKEY_CURRENT_USER, so no machine-wide rights are
                // needed.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(
                    "Software\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION"))
                {
                    string appFileName = Path.GetFileName(System.Windows.Forms.Application.ExecutablePath);
                    // The value is named after the host executable's file name and written only
                    // when absent, so an existing per-user setting is kept and the restart notice
                    // shows only on the load that writes it.
                    if (key.GetValue(appFileName) == null)
                    {
                        key.SetValue(appFileName, 11001, RegistryValueKind.DWord);
                        key.Close();
                        MessageBox.Show(UtilitiesResString.ResString("MSG_REGISTRY_REQUIRE_RESTART"),
								UtilitiesResString.ResString("VALRARIA"));

                    }
                }
                Logger.Leave("Added FEATURE_BROWSER_EMULATION");

                Options.Load();

                m_TalkToServer = new TalkToServer();
                // A failed or empty fetch leaves the dictionary empty, so the next connection
                // tries the server again.
                if (m_CustomizedStrings == null || m_CustomizedStrings.Count == 0)
                {
                    m_CustomizedStrings = new Dictionary<string, string>();
                    try
                    {
                        Logger.Enter("Start Loading Customization string. ");
                        m_TalkToServer.GetStringCustomization(ref m_CustomizedStrings);
                        Logger.Leave("End Loading Customization string. ");
                    }
                    catch (System.Exception e)
                    {
                        Logger.Enter("Fail to get Customization string. " + e.Message);
                    }
                }

                m_Application = (Microsoft.Office.Interop.Outlook._Application)(application);
                // Only the major part counts: for example "16.0.0.4266" gives 16.0, and 16.0 >=
                // 14.0 passes true to the button manager.
                string[] versionParts = m_Application.Version.Split('.');
                double version = double.Parse(versionParts[0]);
                m_ButtonManager = new ButtonManager(this, m_Application, (version >= 14.0), version);

                //initialize options singleton
                Options.Init(m_Application);

                m_MaxSyncManager = new MaxSyncManager(this);

                // The version check runs here only when the show-on-startup option is off.
                if (!Options.m_bShowOnStartup)
                {
                    m_MaxSyncManager.CheckVersion();
                }
            }
            catch (BaseButton_NoExplorer_Exception)
            {
                Logger.Log("Looks like Application.Explorer is null... Whatever!");
            }
            catch (System.Exception exp)
            {
                UtilitiesShowException.ShowException(exp);
            }
            Logger.Leave("OnConnection");
        }
        
        public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom)
        {
            Logger.Enter("OnDisconnection");

            try
            {
                if (m_MaxSyncManager != null)
                {
                    m_MaxSyncManager.Stop();
                }

                m_MaxSyncManager = null;
                // Toolbar positions are saved while the add-in is still being torn down, before
                // the application and button manager references are dropped.
                ToolbarPosCache.SaveAll();
                m_Application = null;

                m_ButtonManager = null;

                // Shutdown runs last, after the sync manager has been stopped and positions saved.
                UtilitiesShutdown.Shutdown();
            }
            catch (System.Exception exp)
            {
                UtilitiesShowException.ShowException(exp);
            }

            Logger.Leave("OnDisconnection");
        }

        /// <summary>
        /// These three are required by IDTExtensibility2 and do nothing.
        /// </summary>
        public void OnAddInsUpdate(ref System.Array custom)
        {
        }

        public void OnStartupComplete(ref System.Array custom)
        {
            
        }

        public void OnBeginShutdown(ref System.Array custom)
        {
        }
        #region Ribbon Methods

        /// <summary>
        /// Office asks for the ribbon XML here; the callbacks that XML names are looked up by name
        /// among this class's public methods, so renaming those methods breaks the ribbon.
        /// </summary>
        public string GetCustomUI(string input)
        {
            return m_ButtonManager.GetCustomUI(input);
        }

        public stdole.IPictureDisp GetRibbonImage(string imageName)
        {
            return m_ButtonManager.GetImage(imageName);
        }

        public void OnRibbonLoaded(Microsoft.Office.Core.IRibbonUI ribbon)
        {
            m_ButtonManager.OnRibbonLoaded(ribbon);
        }

        public void OnRibbonActionInMainTab(Microsoft.Office.Core.IRibbonControl control)
        {
            m_ButtonManager.OnRibbonActionInMainTab(control);
        }

        public void OnRibbonAction(Microsoft.Office.Core.IRibbonControl control)
        {
            m_ButtonManager.OnRibbonAction(control);
        }


        public string GetSelectedItemID(Microsoft.Office.Core.IRibbonControl control)
        {
            return m_ButtonManager.GetSelectedItemID(control);
        }

        /// <summary>
        /// This signature matches the dropdown onAction callback, which passes the chosen item's id
        /// and index.
        /// </summary>
        public void OnEmailTypeAction(Microsoft.Office.Core.IRibbonControl control, string selectedId, int selectedIndex)
        {
            m_ButtonManager.OnEmailTypeAction(control, selectedId, selectedIndex);
        }

        public bool OnGetEnabledInMainTab(Microsoft.Office.Core.IRibbonControl control)
        {
            return m_ButtonManager.OnGetEnabledInMainTab(control);
        }

        public bool OnGetEnabled(Microsoft.Office.Core.IRibbonControl control)
        {
            return m_ButtonManager.OnGetEnabled(control);
        }

        #endregion
    }
}
