// Stand-in for the MaConfigLib COM configuration library (interop MaConfigLib: IMaConfig, MaConfig, MaConfigClass),
// which can't be had here. It keeps the configuration store in an INI-style text file:
//   [Section]
//   KEY=value
// The file is the one named by the environment variable MACONFIG_FILE, else MaConfig.ini beside this assembly.
// A non-empty "file" argument names another store file in the same folder. Credentials are read from the sections
// "Token Credentials", "MaConfig Credentials" and "System Credentials" (keys USER, PASSWORD, SERVER, DATABASE).
// The subscription (expiry) check is a licence check: this stand-in always answers expired.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace MaConfigLib
{
    public interface IMaConfig
    {
        bool GetConfigString(string file, string section, string key, out string value);
        bool SetConfigString(string file, string section, string key, string value);
        bool RemoveConfigSectionKey(string file, string section, string key);
        bool RemoveConfigSection(string file, string section);
        string GetTokenCredentials(out string password, out string server, out string database);
        string GetMaConfigCredentials(out string password, out string server, out string database);
        string GetSystemCredentials(ref string password);
        bool GetFileVersionString(out object version);
        bool IsSubscriptionExpired(string productKey, out object expiryDate);
        void Reset();
    }

    /// <summary>The coclass interface: <c>new MaConfig()</c> creates a <see cref="MaConfigClass"/>.</summary>
    [ComImport, Guid("6F2A4C1E-3B7D-4E59-9A0C-2D8E5B1F7A34"), CoClass(typeof(MaConfigClass))]
    public interface MaConfig : IMaConfig
    {
    }

    public class MaConfigClass : MaConfig
    {
        private static readonly object s_lock = new object();

        /// <summary>The store file: MACONFIG_FILE, else MaConfig.ini beside this assembly; "file" names a sibling.</summary>
        internal static string StorePath(string file)
        {
            string path = Environment.GetEnvironmentVariable("MACONFIG_FILE");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Path.GetDirectoryName(typeof(MaConfigClass).Assembly.Location), "MaConfig.ini");
            }
            if (!string.IsNullOrEmpty(file))
            {
                path = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), file);
            }
            return path;
        }

        // Sections in file order; keys compared without case, as in an INI file.
        private static List<KeyValuePair<string, Dictionary<string, string>>> Load(string path)
        {
            var sections = new List<KeyValuePair<string, Dictionary<string, string>>>();
            if (!File.Exists(path))
            {
                return sections;
            }
            Dictionary<string, string> current = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                {
                    continue;
                }
                if (line[0] == '[' && line.EndsWith("]"))
                {
                    current = Section(sections, line.Substring(1, line.Length - 2).Trim(), true);
                }
                else if (current != null && line.IndexOf('=') > 0)
                {
                    int eq = line.IndexOf('=');
                    current[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            return sections;
        }

        private static void Save(string path, List<KeyValuePair<string, Dictionary<string, string>>> sections)
        {
            var lines = new List<string>();
            foreach (var section in sections)
            {
                lines.Add("[" + section.Key + "]");
                foreach (var entry in section.Value)
                {
                    lines.Add(entry.Key + "=" + entry.Value);
                }
                lines.Add("");
            }
            File.WriteAllLines(path, lines);
        }

        private static Dictionary<string, string> Section(List<KeyValuePair<string, Dictionary<string, string>>> sections, string name, bool create)
        {
            foreach (var section in sections)
            {
                if (string.Equals(section.Key, name, StringComparison.OrdinalIgnoreCase))
                {
                    return section.Value;
                }
            }
            if (!create)
            {
                return null;
            }
            var added = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            sections.Add(new KeyValuePair<string, Dictionary<string, string>>(name, added));
            return added;
        }

        public bool GetConfigString(string file, string section, string key, out string value)
        {
            lock (s_lock)
            {
                Dictionary<string, string> entries = Section(Load(StorePath(file)), section ?? "", false);
                value = null;
                return entries != null && entries.TryGetValue(key ?? "", out value);
            }
        }

        public bool SetConfigString(string file, string section, string key, string value)
        {
            lock (s_lock)
            {
                string path = StorePath(file);
                var sections = Load(path);
                Section(sections, section ?? "", true)[key ?? ""] = value ?? "";
                Save(path, sections);
                return true;
            }
        }

        public bool RemoveConfigSectionKey(string file, string section, string key)
        {
            lock (s_lock)
            {
                string path = StorePath(file);
                var sections = Load(path);
                Dictionary<string, string> entries = Section(sections, section ?? "", false);
                if (entries == null || !entries.Remove(key ?? ""))
                {
                    return false;
                }
                Save(path, sections);
                return true;
            }
        }

        public bool RemoveConfigSection(string file, string section)
        {
            lock (s_lock)
            {
                string path = StorePath(file);
                var sections = Load(path);
                int removed = sections.RemoveAll(s => string.Equals(s.Key, section ?? "", StringComparison.OrdinalIgnoreCase));
                if (removed == 0)
                {
                    return false;
                }
                Save(path, sections);
                return true;
            }
        }

        // Credentials come back as non-empty-or-empty strings, never null (callers read .Length).
        private string Credentials(string section, out string password, out string server, out string database)
        {
            string user;
            GetConfigString("", section, "USER", out user);
            GetConfigString("", section, "PASSWORD", out password);
            GetConfigString("", section, "SERVER", out server);
            GetConfigString("", section, "DATABASE", out database);
            password = password ?? "";
            server = server ?? "";
            database = database ?? "";
            return user ?? "";
        }

        public string GetTokenCredentials(out string password, out string server, out string database)
        {
            return Credentials("Token Credentials", out password, out server, out database);
        }

        public string GetMaConfigCredentials(out string password, out string server, out string database)
        {
            return Credentials("MaConfig Credentials", out password, out server, out database);
        }

        public string GetSystemCredentials(ref string password)
        {
            string server, database;
            return Credentials("System Credentials", out password, out server, out database);
        }

        public bool GetFileVersionString(out object version)
        {
            version = FileVersionInfo.GetVersionInfo(typeof(MaConfigClass).Assembly.Location).FileVersion;
            return version != null;
        }

        /// <summary>Licence check: no subscription can be confirmed here, so it is always expired.</summary>
        public bool IsSubscriptionExpired(string productKey, out object expiryDate)
        {
            expiryDate = null;
            return true;
        }

        /// <summary>Nothing is cached between calls: each call reads the store afresh.</summary>
        public void Reset()
        {
        }
    }
}
