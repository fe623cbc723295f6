// Stand-in for kernel32.dll's GetPrivateProfileString (Windows only; not in Mono on Linux): reads a value from an INI
// file in managed code. As the Windows function: section and key names match without regard to case, the value is
// the text after '=' with surrounding blanks and one pair of enclosing quotes removed, the default is copied when
// the file, section or key is missing, the result is cut to nSize - 1 characters, and the number of characters
// copied is returned. Backslashes in the file name are read as directory separators.
using System;
using System.IO;
using System.Text;

namespace Kernel32
{
    public static class ProfileApi
    {
        public static uint GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault,
            StringBuilder lpReturnedString, uint nSize, string lpFileName)
        {
            string value = Read(lpAppName, lpKeyName, lpFileName) ?? lpDefault ?? "";
            if (nSize == 0)
                return 0;
            if (value.Length > nSize - 1)
                value = value.Substring(0, (int)nSize - 1);
            lpReturnedString.Clear();
            lpReturnedString.Append(value);
            return (uint)value.Length;
        }

        private static string Read(string section, string key, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return null;
            string path = Path.DirectorySeparatorChar == '\\' ? fileName : fileName.Replace('\\', Path.DirectorySeparatorChar);
            if (!File.Exists(path))
                return null;
            bool inSection = false;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line[0] == ';')
                    continue;
                if (line[0] == '[')
                {
                    int end = line.IndexOf(']');
                    inSection = end > 0 && string.Equals(line.Substring(1, end - 1).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                int eq = line.IndexOf('=');
                if (!inSection || eq <= 0 || !string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    continue;
                string value = line.Substring(eq + 1).Trim();
                if (value.Length >= 2 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
                    value = value.Substring(1, value.Length - 2);
                return value;
            }
            return null;
        }
    }
}
