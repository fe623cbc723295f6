/*
 * Remembers toolbar layouts per toolbar name in a process-wide Hashtable, backed by string values
 * under a current-user registry key. GetToolbarPosition reads a name's value on first request and
 * caches the result. SetToolbarPosition changes only the cache, and nothing reaches the registry
 * until SaveAll writes every cached entry back as six comma-separated integers.
 */
using System;
using Microsoft.Win32;
using System.Collections;

namespace BrivoRia
{
    #region class ToolbarPosition
    /// <summary>
    /// One toolbar's layout. The six integers follow the stored order Position, RowIndex, Top,
    /// Left, Height, Width.
    /// </summary>
    public class ToolbarPosition
    {
        #region public declarations
        public bool IsValid = false;
        public string Name = "";
        public int Position = 0;
        public int RowIndex = 0;
        public int Top = 0;
        public int Left = 0;
        public int Height = 0;
        public int Width = 0;
        #endregion
    }
    #endregion

    #region class ToolbarPosCache
    public static class ToolbarPosCache
    {
        /// <summary>
        /// Keyed by toolbar name. A value can be null after a failed read, and SaveAll skips such
        /// entries because formatting them throws inside its try.
        /// </summary>
        private static Hashtable m_Positions = new Hashtable();
        private static string sRegKey = "SOFTWARE\\Valraria Software\\Valraria\\Modules\\BrivoRia\\Toolbars";
        private const string eFile = "Outlook-Addon";


        #region GetToolbarPosition
        /// <summary>
        /// Returns null for an empty name or a missing registry key; the missing-key case is not
        /// cached, so the registry is read again next time. A failed read, including an absent
        /// value that comes back null, is cached as null and never retried. A value without six
        /// integers still returns an object, with IsValid false and fields filled up to the failing
        /// part.
        /// </summary>
        public static ToolbarPosition GetToolbarPosition(string Name)
        {
            Logger.Enter("GetToolbarPosition");
            ToolbarPosition pos = null;
            string s="";

            if ((Name == null) || (Name.Length == 0))
            {
                return null;
            }
            if (m_Positions.ContainsKey(Name))
            {
                pos = m_Positions[Name] as ToolbarPosition;
            }
            else
            {
                try
                {
                    s = ReadRegString(Name);
                    if (s.Length > 0)
                    {
                        pos = new ToolbarPosition();
                        pos.Name = Name;
                        try
                        {
                            if (s.Length > 0)
                            {
                                char[] sep = { ',' };
                                // The limit of 6 puts any extra commas into the last part. For
                                // example, 1,2,3,4,5,6,7 leaves 6,7 for Width, which fails to
                                // convert.
                                string[] ss = s.Split(sep, 6);
                                pos.Position = Convert.ToInt32(ss[0]);
                                pos.RowIndex = Convert.ToInt32(ss[1]);
                                pos.Top = Convert.ToInt32(ss[2]);
                                pos.Left = Convert.ToInt32(ss[3]);
                                pos.Height = Convert.ToInt32(ss[4]);
                                pos.Width = Convert.ToInt32(ss[5]);
                                pos.IsValid = true;
                            }
                        }
                        catch (Exception)
                        {
                        }
                        m_Positions.Add(Name, pos);
                    }
                }
                catch (Exception)
                {
                    m_Positions.Add(Name, null);
                }
            }
            Logger.Leave("GetToolbarPosition");
            return pos;
        }
        #endregion

        #region SetToolbarPosition
        public static void SetToolbarPosition(string Name, ToolbarPosition Pos)
        {
            //set the isvalid flag if any of the values are not 0
            Pos.IsValid = ((Pos.Position != 0) || (Pos.RowIndex != 0) || (Pos.Top != 0) || (Pos.Left != 0) || (Pos.Height != 0) || (Pos.Width != 0));

            // Updates only the cache; the registry changes when SaveAll runs.
            if (m_Positions.ContainsKey(Name))
            {
                m_Positions[Name] = Pos;
            }
            else
            {
                m_Positions.Add(Name, Pos);
            }
        }
        #endregion 

        #region SaveAll
        /// <summary>
        /// Writes each cached entry as its registry value. A failure on one entry is swallowed, and
        /// the rest are still written.
        /// </summary>
        public static void SaveAll()
        {
            IDictionaryEnumerator enm = m_Positions.GetEnumerator();

            while (enm.MoveNext())
            {
                try
                {
                    DictionaryEntry de = (DictionaryEntry)enm.Current;
                    ToolbarPosition pos;
                    string s;
                    pos = (de.Value as ToolbarPosition);
                    s = String.Format("{0},{1},{2},{3},{4},{5}", pos.Position, pos.RowIndex, pos.Top, pos.Left, pos.Height, pos.Width);
                    // The registry value name comes from the cache key, so an entry whose Name
                    // was never set is still written under its toolbar name.
                    WriteRegString((string)de.Key, s);
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion

        #region ReadRegString
        /// <summary>
        /// Returns an empty string when the subkey is absent. It returns null when the value is
        /// missing or not a string, because the lookup uses as string.
        /// </summary>
        public static string ReadRegString(string key)
        {
            //Opening the registry
            RegistryKey root = Registry.CurrentUser;
            //Open a subKey as read-only
            RegistryKey sk1 = root.OpenSubKey(sRegKey);

            //If subKey is null that means that it doesn't exist
            if (sk1 == null)
            {
                return "";
            }
            return sk1.GetValue(key) as string;
        }
        #endregion  

        #region WriteRegString
        public static void WriteRegString(string key, string value)
        {
            // Write key=value
            RegistryKey root = Registry.CurrentUser;
            // CreateSubKey opens the key for writing, creating it and any missing parents.
            RegistryKey sk1 = root.CreateSubKey(sRegKey);
            if (sk1 == null)
            {
                return;
            }
            sk1.SetValue(key, value, RegistryValueKind.String);
        }
        #endregion
    }
    #endregion

}
