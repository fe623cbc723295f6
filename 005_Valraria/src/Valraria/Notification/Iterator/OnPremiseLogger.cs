using Valraria.ServiceBus.Interface;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;

namespace Valraria.Notification.Iterator
{
    public class OnPremiseLogger : ILogging
    {
        // keys, value names and paths related to where the log files are written
        private const String RegistryPathCommon = "Software\\Valraria Software\\Valraria\\Common";
        private const String RegistryPathModule = "Software\\Valraria Software\\Valraria\\Modules\\NOTIFY";
        private const String InstallPath = "Install Path";  // common log path
        private const String LogPathReg = "Log Path";       // module log path if set this variable overrides the install path
        private const String LogLevelReg = "Log Level";
        private const String NTEventLog = "NT Event Log";    // readonly
        private const String Purge = "Purge";                // override option to enable/disable purge of log files
        private const String PurgeDays = "Purge Days";       // override the number of days at which logs become old enough to purge
        private const String TruncateLog = "Truncate Log";

        private const String LogSubfolder = "Logs\\";

        private const string ModulePrefix = "NOTIFY";
        private static object m_purgeLock = new object();
        /// <summary>
        /// Starts above PURGE_CYCLE so the first logger created in the process purges, and after
        /// that only every 101st logger created does.
        /// </summary>
        private static int m_purge_count = PURGE_CYCLE; // purge on start up
        private const int PURGE_CYCLE = 100;

        // member variables
        private string m_path;
        private string m_filename;        
        private int m_nteventlog;
        private int m_purge;
        private int m_purgedays;
        private int m_truncatelog;


        public OnPremiseLogger() 
        {
            Verbosity = LogLevel.Error;
            // The file name is fixed at construction, so a logger created before midnight keeps
            // writing to that day's file.
            m_filename = ModulePrefix + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log";
            m_path = null;
            m_nteventlog = 0;
            m_purge = 1;
            m_purgedays = 5;
            m_truncatelog = 0;

            ReadRegistry();
            PurgeOldLogs();
        }

        public LogLevel Verbosity  { get; set; }

        private void ReadRegistry()
        {
            try
            {
                // first read the common key - for the install directory
                using (RegistryKey driverKey = Registry.LocalMachine.OpenSubKey(RegistryPathCommon))
                {
                    if (driverKey != null)
                    {
                        // The install path gives the default folder Logs under the install
                        // directory; a common Log Path replaces it, and the module Log Path below
                        // replaces both.
                        Object Value = driverKey.GetValue(InstallPath);
                        if (Value != null)
                        {
                            String InstallFolder = Value.ToString();
                            if (!String.IsNullOrEmpty(InstallFolder))
                            {
                                // tack on the LogSubFolder path in case a log path isn't set
                                if (!InstallFolder.EndsWith(@"\")) InstallFolder += @"\";
                                m_path = InstallFolder + LogSubfolder;
                            }
                        }

                        Value = driverKey.GetValue(LogPathReg);
                        if (Value != null)
                        {
                            String LogFolder = Value.ToString();
                            if (!String.IsNullOrEmpty(LogFolder))
                            {
                                // add a trailing slash to the LogFolder if one isn't set
                                if (!LogFolder.EndsWith(@"\")) LogFolder += @"\";

                                // override use of an with the user's log folder
                                m_path = LogFolder;
                            }
                        }
                    } // not finding the key will use the default
                }

                // now read the module key - its settings take priority over the common key
                try
                {
                    using (RegistryKey moduleKey = Registry.LocalMachine.OpenSubKey(RegistryPathModule))
                    {
                        if (moduleKey != null)
                        {
                            Object Value2 = moduleKey.GetValue(LogPathReg);
                            if (Value2 != null)
                            {
                                String LogFolder = Value2.ToString();
                                if (!String.IsNullOrEmpty(LogFolder))
                                {
                                    // add a trailing slash to the LogFolder if one isn't set
                                    if (!LogFolder.EndsWith(@"\")) LogFolder += @"\";

                                    // override use of an with the user's log folder
                                    m_path = LogFolder;
                                }
                            }

                            // Read the log setting
                            Value2 = moduleKey.GetValue(LogLevelReg);
                            if (Value2 != null)
                            {
                                // verbosity registry key has low values for conciseness and high values that are verbose
                                // reverse the values to correspond to the Logging interface's levels (1-5)
                                int VerbosityA = (int)Value2;
                                if (VerbosityA == 1) // reg: errors only -> error
                                {
                                    Verbosity = LogLevel.Error;
                                }
                                else if (VerbosityA == 2) // reg: summary -> warn
                                {
                                    Verbosity = LogLevel.Warn;
                                }
                                else if (VerbosityA == 3) // reg: verbose -> info
                                {
                                    Verbosity = LogLevel.Info;
                                }
                                else if (VerbosityA >= 4) // reg: detailed -> debug
                                {
                                    Verbosity = LogLevel.Debug;
                                }
                                else
                                {
                                    // reg is set to zero - logging is off
                                    m_path = null;
                                }
                            }

                            // Read NT event log flag
                            Value2 = moduleKey.GetValue(NTEventLog);
                            if (Value2 != null)
                                m_nteventlog = (int)Value2;

                            // Read purge log file sentinel flag
                            Value2 = moduleKey.GetValue(Purge);
                            if (Value2 != null)
                            {
                                m_purge = (int)Value2;
                            }

                            // Read purge days after they are considered old enough to be removed
                            Value2 = moduleKey.GetValue(PurgeDays);
                            if (Value2 != null)
                                m_purgedays = (int)Value2;

                            // Read truncation after day's end cycle flag
                            Value2 = moduleKey.GetValue(TruncateLog);
                            if (Value2 != null)
                                m_truncatelog = (int)Value2;
                        } // not finding the key will use the default

                    }
                }
                catch
                {
                    // not finding the key will use the default
                }
            }
            catch
            {
                // any other errors in the logging registry options will not prevent this
            }
        }

        private void PurgeOldLogs()
        {
            // Purging runs only when Purge is exactly 1 and Purge Days is positive.
            if (m_purge != 1)
                return;

            if (m_purgedays <= 0)
                return;

            if (String.IsNullOrEmpty(m_path))
                return;
           
            // The count is static and shared by all threads, so the lock keeps the counter and the
            // purge from running twice at the same time.
            lock (m_purgeLock)
            {

                m_purge_count++;
                if (m_purge_count > PURGE_CYCLE)
                {
                    m_purge_count = 0;


                    // Calculate the cut-off time
                    // Subtract 1 extra day to be safe
                    DateTime oldestCreateDate = DateTime.Now;
                    try
                    {
                        // One extra day is added, so with the default of 5 only files created more
                        // than 6 days ago are removed.
                        oldestCreateDate = DateTime.Now.AddDays(-(m_purgedays + 1));
                    }
                    catch
                    {
                        // do nothing
                    }

                    DirectoryInfo logDirectory = new DirectoryInfo(m_path);
                    if (!logDirectory.Exists)
                        return;
                    var logFiles = logDirectory.EnumerateFiles(ModulePrefix + "_*.log");

                    // two step delete to prevent nested transactions on DirectoryInfo
                    // build a list for removal
                    List<FileInfo> delist = new List<FileInfo>();
                    foreach (FileInfo file in logFiles)
                    {
                        if (file.CreationTime < oldestCreateDate)
                        {
                            delist.Add(file);
                        }
                    }

                    foreach (FileInfo file in delist)
                    {
                        try
                        {
                            // A file that cannot be deleted, for example one another logger has
                            // open, is left for a later purge.
                            file.Delete();
                        }
                        catch
                        {
                            // do nothing (possible file lock)
                        }
                    }
                }
            }
        }

        private void Log(LogLevel level,string message,string XMLText, string Request)
        {
            // Lower levels are dropped, so with the default Error level, Info and Warn messages
            // are not written.
            if (!String.IsNullOrEmpty(m_path) && level >= Verbosity)
            {
                // only log this message if it is equal to our threshold or greater - for example it has a higher priority
                try 
                {
                    // The file is opened and closed for every line, so many loggers on many
                    // threads can append to the same daily file; a write that fails because of a
                    // lock is lost.
                    using (StreamWriter sw = File.AppendText(m_path + m_filename))
                    {
                        // Only the message text is written; XMLText and Request are ignored.
                        string L = $"{DateTime.Now:G}: {message}.";

                        // add the message
                        sw.WriteLine(L);

                        // close the file
                        sw.Close();
                    }
                }
                catch 
                { 
                }
            }
        }


        public void Debug(String message, String XMLText=null, String Request=null)
        {
            Log(LogLevel.Debug, message, XMLText, Request);
        }
        public void Error(String message, String XMLText = null, String Request = null)
        {
            Log(LogLevel.Error, message, XMLText, Request);
        }
        public void Fatal(String message, String XMLText = null, String Request = null)
        {
            Log(LogLevel.Fatal, message, XMLText, Request);
        }
        public void Info(String message, String XMLText = null, String Request = null)
        {
            Log(LogLevel.Info, message, XMLText, Request);
        }
        public void Warn(String message, String XMLText = null, String Request = null)
        {
            Log(LogLevel.Warn, message, XMLText, Request);
        }
    }
}
