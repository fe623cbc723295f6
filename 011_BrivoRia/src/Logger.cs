using System;
using System.IO;

namespace BrivoRia
{
    /// <summary>
    /// Trace log of the add-in: Enter/Leave mark a method's start and end, Log writes a line. Lines go to
    /// BrivoRia.log in the user's temporary folder.
    /// </summary>
    public static class Logger
    {
        private static readonly object s_Lock = new object();
        private static int s_Depth;

        public static string LogFile = Path.Combine(Path.GetTempPath(), "BrivoRia.log");

        public static void Enter(string method)
        {
            Write("> " + method);
            s_Depth++;
        }

        public static void Leave(string method)
        {
            if (s_Depth > 0)
                s_Depth--;
            Write("< " + method);
        }

        public static void Log(string message)
        {
            Write(message);
        }

        private static void Write(string line)
        {
            lock (s_Lock)
            {
                try
                {
                    File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " "
                        + new string(' ', s_Depth * 2) + line + Environment.NewLine);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
