/*
 * Hosts the Word add-in's entry point and the helpers around it. Word drives Connect through
 * IDTExtensibility2: OnConnection keeps the Application in a static field and picks a toolbar or a
 * ribbon provider. Button clicks from either surface end in Run, which checks that the client
 * answers and then dispatches to the DataManager singleton. Errors from a command go to
 * Utilities.ShowException to be shown. ToolbarPosCache keeps toolbar positions by name, loads them
 * lazily from the current user's registry and writes them back only in SaveAll. Utilities also
 * converts display strings between Latin-1 and the default encoding, and starts the desktop client
 * from its installed path.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Extensibility;
using System.Diagnostics;
using System.Security;
using System.Security.Principal;
using System.Security.Permissions;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using System.Text;    // for encoding/decoding
using System.Xml;    // for encoding/decoding
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using Aspose.Words;
using WordPageSetup = Microsoft.Office.Interop.Word.PageSetup;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;

namespace CyteDor
{
    public class TerminalServices
    {
        [DllImport("Kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.U4)]
        private static extern uint WTSGetActiveConsoleSessionId();

        [DllImport("user32.dll")]
        private static extern Int32 GetSystemMetrics(SystemMetric smIndex);

        public enum SystemMetric
        {
            /// <summary>
            /// Win32 index for which GetSystemMetrics returns nonzero inside a Remote Desktop
            /// session.
            /// </summary>
            SM_REMOTESESSION = 0x1000,
        }

        /// <summary>
        /// Returns the console session id, or, in a remote session, the current process's session
        /// id plus 100; for example, a remote process in session 3 returns 103, while a console
        /// process gets the console id unchanged.
        /// </summary>
        public static uint GetSessionID()
        {
            uint ClientSessionId = WTSGetActiveConsoleSessionId();

            if (GetSystemMetrics(SystemMetric.SM_REMOTESESSION) != 0)
            {
                ClientSessionId = (uint)Process.GetCurrentProcess().SessionId;

                ClientSessionId += 100;
            }

            return ClientSessionId;
        }
    }

    public class ToolbarPosition
    {
        public string Name = "";
        public bool IsValid;
        public int Position;
        public int RowIndex;
        public int Top;
        public int Left;
        public int Height;
        public int Width;
    }

    public static class ToolbarPosCache
    {
        /// <summary>
        /// Maps a toolbar name to its ToolbarPosition, or to null when the registry held nothing
        /// for that name; entries stay for the life of the process and reach the registry only
        /// through SaveAll.
        /// </summary>
        private static Hashtable m_Positions = new Hashtable();
        private const string MaxSoft = "SOFTWARE\\Valraria Software";
        private const string MaxUser = MaxSoft + "\\WordAddIn";

        /// <summary>
        /// Returns the cached entry when there is one. Otherwise it reads the comma-separated value
        /// under the user key and caches the result, null included, so a missing value is never
        /// looked up twice. A null or empty name returns null and leaves the cache untouched.
        /// </summary>
        public static ToolbarPosition GetToolbarPosition(string Name)
        {
            Logger.Enter("GetToolbarPosition");
            ToolbarPosition ret = null;
            if (Name == null || Name.Length == 0) return null;

            if (m_Positions.ContainsKey (Name))
            {
                ret = m_Positions[Name] as ToolbarPosition;
            }
            else
            {
                RegistryKey user = Registry.CurrentUser;
                RegistryKey key = user.OpenSubKey(MaxUser);
                if (key != null)
                {
                    object o = key.GetValue(Name);
                    if (o != null)
                    {
                        // The cast sits outside the try, so a registry value that is not a string
                        // throws out of the method instead of being marked invalid.
                        string s = (string)o;
                        ret = new ToolbarPosition ();
                        ret.Name = Name;
                        try
                        {
                            // An empty string still caches a non-null entry, with IsValid false.
                            if (s.Length > 0)
                            {
                                char[] splitter = { ',' };
                                // The six fields come in the order SaveAll writes them:
                                // "1,2,10,20,30,200" gives Position 1, RowIndex 2, Top 10, Left
                                // 20, Height 30 and Width 200. Fewer than six parts or a
                                // non-number throws here and is swallowed below, which leaves
                                // IsValid false and keeps any fields already parsed.
                                string[] parts = s.Split(splitter, 6);
                                ret.Position = Convert.ToInt32(parts[0]);
                                ret.RowIndex = Convert.ToInt32(parts[1]);
                                ret.Top = Convert.ToInt32(parts[2]);
                                ret.Left = Convert.ToInt32(parts[3]);
                                ret.Height = Convert.ToInt32(parts[4]);
                                ret.Width = Convert.ToInt32(parts[5]);
                                ret.IsValid = true;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                m_Positions.Add(Name, ret);
            }
            Logger.Leave("GetToolbarPosition");
            return ret;
        }

        /// <summary>
        /// Stores the position for the next SaveAll. IsValid becomes true when any field is
        /// nonzero, so an all-zero position is kept but AddButton will not apply it.
        /// </summary>
        public static void SetToolbarPosition(string Name, ToolbarPosition Pos)
        {
            Pos.IsValid = (Pos.Position != 0 ||
                Pos.RowIndex != 0 ||
                Pos.Top != 0 ||
                Pos.Left != 0 ||
                Pos.Height != 0 ||
                Pos.Width != 0);

            if (m_Positions.ContainsKey(Name))
                m_Positions[Name] = Pos;
            else
                m_Positions.Add(Name, Pos);
        }

        /// <summary>
        /// Writes each cached entry as "Position,RowIndex,Top,Left,Height,Width" under the user
        /// key, creating the key when needed. A null entry cached by GetToolbarPosition fails
        /// inside the try and is skipped, and so is any registry error.
        /// </summary>
        public static void SaveAll()
        {
            foreach (string Name in m_Positions.Keys)
            {
                try
                {
                    ToolbarPosition Pos = (ToolbarPosition)m_Positions[Name];
                    string s = String.Format("{0},{1},{2},{3},{4},{5}",
                        Pos.Position, Pos.RowIndex, Pos.Top,
                        Pos.Left, Pos.Height, Pos.Width);
                    RegistryKey user = Registry.CurrentUser;
                    RegistryKey key = user.CreateSubKey(MaxUser);
                    if (key != null)
                        key.SetValue(Name, s, RegistryValueKind.String);
                }
                catch (Exception)
                {
                    // Ignore
                }
            }
        }
    }

    class Utilities
    {
        public const string TableClients = "Clients";
        public const string TableUsers = "Users";
        public const string TableOpps = "Opportunities";
        public const string TableCases = "Cases";

        /// <summary>
        /// Takes the text's Latin-1 bytes and reads them back in the process's default encoding.
        /// Characters outside Latin-1 become '?', and the result depends on the machine's code
        /// page; on a Windows-1252 system "é" (byte 0xE9) comes back unchanged.
        /// </summary>
        public static string EncodeDisplayString(String text)
        {
            Encoding srcEncodingFormat = Encoding.GetEncoding("iso-8859-1");
            Encoding dstEncodingFormat = Encoding.Default;
            Byte[] originalByteString = srcEncodingFormat.GetBytes(text);
            return dstEncodingFormat.GetString(originalByteString);
        }
        
        /// <summary>
        /// The reverse step: the bytes in the default encoding are read as Latin-1, one character
        /// per byte.
        /// </summary>
        public static string DecodeDisplayString(String text)
        {
            Encoding srcEncodingFormat = Encoding.Default;
            Encoding dstEncodingFormat = Encoding.GetEncoding("iso-8859-1");
            Byte[] originalByteString = srcEncodingFormat.GetBytes(text);
            return dstEncodingFormat.GetString(originalByteString);
        }
        
        /// <summary>
        /// Shows the resource string for the id, or the id itself when the lookup returns an empty
        /// string.
        /// </summary>
        public static void ShowMessage(string MessageId)
        {
            string sMessage = Data.DataManager.Instance.ResString(MessageId);
            if (sMessage.Length == 0) sMessage = MessageId;
            System.Windows.Forms.MessageBox.Show(sMessage,
                Data.DataManager.Instance.ResString("VALRARIA"));
        }
        
        public static void ShowException(System.Exception e)
        {
            string sCaption;
            string sMessage;

            // Tests for the exact type, so a subclass of InterfaceVersionException takes the
            // general path below.
            if (e.GetType() == typeof(InterfaceVersionException))
            {
                sCaption = e.Message;
                // The dialog gets the install URL from the exception. On OK, the dialog's own
                // download URL is opened through the shell, and a failure to start it is ignored.
                MSWordVersionDownloadDlg dlg = new MSWordVersionDownloadDlg(e.Message, (e as InterfaceVersionException).URL_MSWord_Install);
                DialogResult msgresult = dlg.ShowDialog();
                if (msgresult == DialogResult.OK)
                {
                    try
                    {
                        System.Diagnostics.Process.Start(dlg.URL_MSWord_Download);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            else
            {
                // This trace is of the current call, not of the exception, so the log records
                // where the error was reported.
                StackTrace testStackTrace = new System.Diagnostics.StackTrace();
                if (e.InnerException != null)
                {
                    sMessage = e.InnerException.Message;
                }
                else
                {
                    sMessage = e.Message;
                }

                // Only this exact message text maps to the session-expired caption; any other
                // caption is the message itself.
                if (e.Message == "The server committed a protocol violation. Section=ResponseStatusLine")
                {
                    sCaption = Data.DataManager.Instance.ResString("SESSION_EXPIRED");
                }
                else
                {
                    sCaption = sMessage;
                }

                sMessage += "\n";

                sMessage += testStackTrace.ToString();

                Logger.Log(sMessage);

                // Only the caption goes into the box; the message and the stack trace go only to
                // the log.
                MessageBox.Show(sCaption, "Valraria");
            }
        }

        /// <summary>
        /// Reads the install path from the local machine key and starts the executable with that
        /// folder as its working directory. A missing key or an empty path returns silently, while
        /// a failed start throws to the caller.
        /// </summary>
        public static void LaunchValraria()
        {
            RegistryKey HKLM = Registry.LocalMachine;
            RegistryKey Key = HKLM.OpenSubKey("SOFTWARE\\Valraria Software\\Valraria\\Common");
            if (Key == null)
                return;
            string MaximizedLocation = Key.GetValue("Install Path") as string;
            if (MaximizedLocation == null || MaximizedLocation.Length == 0)
                return;
            // Makes sure the folder ends in a backslash, so "C:\App" becomes "C:\App\" before the
            // executable name is added.
            if (MaximizedLocation[MaximizedLocation.Length - 1] != '\\')
                MaximizedLocation += '\\';
            string ExeName = MaximizedLocation + "MaxWin.exe";

            Process prc = new Process();
            prc.StartInfo.FileName = ExeName;
            prc.StartInfo.WorkingDirectory = MaximizedLocation;
            prc.Start();
        }
   }

    /// <summary>
    /// The add-in that Word loads: it keeps Word's Application for the rest of the add-in and hands the ribbon's
    /// (or, in Word 2003, the toolbar's) commands to the DataManager jobs.
    /// </summary>
    [ComVisible(true), Guid("4C2D8E1A-7B3F-4A96-9E05-6D1B2F8C3A70"), ProgId("CyteDor.Connect")]
    public class Connect : IDTExtensibility2, IRibbonExtensibility
    {
        /// <summary>
        /// Static so that the toolbar provider's static helpers can reach Word's command bars; it
        /// is set from OnConnection until OnDisconnection.
        /// </summary>
        public static Microsoft.Office.Interop.Word.Application m_Application;
        private IToolbarInterface m_Toolbar;
        private IRibbonUI m_Ribbon;
        /// <summary>
        /// Holds the state of the ribbon's merge-and-save check box and is passed to both
        /// print-merge commands; the toolbar path never sets it, so there it stays false.
        /// </summary>
        private bool m_MergeAndSave;

        /// <summary>
        /// Ids of the toolbar buttons, each of which needs a matching case in Run.
        /// </summary>
        private static readonly string[] Commands = { "InsertMerge", "Preview", "PrevEntry", "NextEntry", "SendTo",
            "SelectTemplate", "SaveDocument", "CreateTemplate", "UpdateTemplate", "PrintCurrent", "PrintSelected",
            "PrintEnvelops", "PrintLabels" };

        /// <summary>
        /// Word calls this first. The provider chosen here serves every later callback, and its
        /// Init runs before OnStartupComplete creates any button.
        /// </summary>
        public void OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom)
        {
            m_Application = (Microsoft.Office.Interop.Word.Application)Application;
            // Word 2003 (the same test as the print dialog's) has no ribbon: it gets the toolbar.
            if (m_Application.ProductCode().Split('-')[3][0] == '1')
                m_Toolbar = new ToolbarButtonProvider();
            else
                m_Toolbar = new RibbonButtonProvider();
            m_Toolbar.Init(m_Application, Data.DataManager.Instance.ResString("SESSION_EXPIRED"));
        }

        public void OnStartupComplete(ref Array custom)
        {
            // Only the toolbar provider builds buttons here; each id serves as tag, name and
            // caption, and all buttons share one icon base.
            if (m_Toolbar is ToolbarButtonProvider)
                foreach (string id in Commands)
                    m_Toolbar.CreateButton(id, id, id, "Valraria", OnToolbarClick);
        }

        /// <summary>
        /// HideToolbar must run before the Application is cleared, because it reads the command
        /// bars through the static field to save the bar's position.
        /// </summary>
        public void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom)
        {
            m_Toolbar.HideToolbar();
            m_Application = null;
        }

        public void OnAddInsUpdate(ref Array custom)
        {
        }

        public void OnBeginShutdown(ref Array custom)
        {
        }

        /// <summary>The fuller ribbon, with saving and templates, unless the Windows client was used last.</summary>
        public string GetCustomUI(string RibbonID)
        {
            return m_Toolbar.GetCustomUI(RibbonID, Data.DataManager.ReadClientLastSession() != TalkToBrowser.CLIENT.WIN);
        }

        public void Ribbon_Load(IRibbonUI ribbon)
        {
            m_Ribbon = ribbon;
        }

        public stdole.IPictureDisp GetImage(string imageName)
        {
            return m_Toolbar.GetImage(imageName);
        }

        public void OnMergeAndSave(IRibbonControl control, bool pressed)
        {
            m_MergeAndSave = pressed;
        }

        public bool GetMergeAndSave(IRibbonControl control)
        {
            return m_MergeAndSave;
        }

        /// <summary>
        /// Ribbon button callback; for field buttons the tag holds the text that GetCustomUI filled
        /// in.
        /// </summary>
        public void OnAction(IRibbonControl control)
        {
            Run(control.Id, control.Tag);
        }

        /// <summary>
        /// AddButton stores the command id in Tag, and the caption goes to Run as the tag argument.
        /// </summary>
        private void OnToolbarClick(CommandBarButton Ctrl, ref bool CancelDefault)
        {
            Run(Ctrl.Tag, Ctrl.Caption);
        }

        /// <summary>Runs a command once a Valraria client answers; a field button (id "C.*", "UC.*") inserts its field.</summary>
        public void Run(string id, string tag)
        {
            Data.DataManager data = Data.DataManager.Instance;
            try
            {
                // When no client answers, the command is dropped and nothing is shown from here.
                if (!data.ClientIsRunning(true))
                    return;
                switch (id)
                {
                    case "InsertMerge": data.InsertField(); break;
                    case "Preview": data.Preview(); break;
                    case "PrevEntry": data.MovePreviousNext(true); break;
                    case "NextEntry": data.MovePreviousNext(false); break;
                    case "SendTo": data.LinkDocument(); break;
                    case "SelectTemplate": data.OpenTemplateDoc(); break;
                    case "SaveDocument":
                    // Both save ids run the same save.
                    case "SaveToValraria": data.SaveDocument(); break;
                    case "CreateTemplate": data.CreateNewTemplate(); break;
                    case "UpdateTemplate": data.UpdateTemplate(); break;
                    case "PrintCurrent": data.PrintMergedDocument(false, m_MergeAndSave); break;
                    case "PrintSelected": data.PrintMergedDocument(true, m_MergeAndSave); break;
                    case "PrintEnvelops": data.PrintEnvelopes(); break;
                    case "PrintLabels": data.PrintLabels(); break;
                    default:
                        // Any other id is taken as a field button: the field list is loaded first,
                        // and the field is inserted only when that succeeds.
                        if (data.LoadAllFields())
                            data.InsertField(id, tag);
                        break;
                }
            }
            catch (Exception ex)
            {
                // A failure in any command is shown here instead of reaching Word.
                Utilities.ShowException(ex);
            }
        }
    }
}
