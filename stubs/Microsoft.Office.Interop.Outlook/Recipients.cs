// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook): this is not the real library.
// Recipients, address entries, accounts, attachments and MAPI properties of the in-memory profile.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>MAPI properties by their schema name (http://schemas.microsoft.com/mapi/proptag/...).</summary>
    public class PropertyAccessor
    {
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object GetProperty(string SchemaName)
        {
            object value;
            // An unknown property throws ArgumentException in this stub, unlike Outlook, which
            // raises a COMException.
            if (!m_Values.TryGetValue(SchemaName, out value))
                throw new ArgumentException("The property \"" + SchemaName + "\" is unknown or cannot be found.");
            return value;
        }

        public void SetProperty(string SchemaName, object Value)
        {
            m_Values[SchemaName] = Value;
        }
    }

    public class ExchangeUser
    {
        public string PrimarySmtpAddress { get; set; }
    }

    public class AddressEntry
    {
        public AddressEntry(string name, string address)
        {
            Name = name;
            Address = address;
            Type = "SMTP";
            AddressEntryUserType = OlAddressEntryUserType.olSmtpAddressEntry;
        }

        public string Name { get; set; }
        public string Address { get; set; }
        /// <summary>"SMTP", or "EX" for an Exchange user (whose Address is then the Exchange DN).</summary>
        public string Type { get; set; }
        public OlAddressEntryUserType AddressEntryUserType { get; set; }
        public string PrimarySmtpAddress { get; set; }

        public ExchangeUser GetExchangeUser()
        {
            if (Type != "EX")
                return null;
            return new ExchangeUser { PrimarySmtpAddress = PrimarySmtpAddress };
        }
    }

    public class Recipient
    {
        private readonly PropertyAccessor m_Properties = new PropertyAccessor();

        public Recipient(string name, string address)
        {
            Name = name;
            Address = address;
            Type = 1;
        }

        public string Name { get; set; }
        public string Address { get; set; }
        /// <summary>1 To, 2 CC, 3 BCC.</summary>
        public int Type { get; set; }
        public bool Resolved { get; private set; }
        public AddressEntry AddressEntry { get; private set; }
        public PropertyAccessor PropertyAccessor { get { return m_Properties; } }

        /// <summary>"Name &lt;address&gt;", "address" or a plain name resolve; a plain name keeps no address.</summary>
        public bool Resolve()
        {
            // This stub resolves only by parsing the recipient's own text and looks in no address
            // book, unlike Outlook, which matches the name against the profile's address lists. A
            // plain name with no address therefore never resolves here.
            string text = Address ?? Name ?? "";
            int lt = text.IndexOf('<'), gt = text.IndexOf('>');
            if (lt >= 0 && gt > lt)
            {
                Address = text.Substring(lt + 1, gt - lt - 1).Trim();
                Name = text.Substring(0, lt).Trim().Trim('"');
            }
            else if (text.Contains("@"))
                Address = text.Trim();
            if (string.IsNullOrEmpty(Name))
                Name = Address;
            Resolved = Address != null;
            if (Resolved)
            {
                AddressEntry = new AddressEntry(Name, Address);
                m_Properties.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E", Address);
            }
            return Resolved;
        }
    }

    public class Recipients : IEnumerable
    {
        private readonly List<Recipient> m_Items = new List<Recipient>();

        public int Count { get { return m_Items.Count; } }
        public Recipient this[object Index] { get { return m_Items[Convert.ToInt32(Index) - 1]; } }

        public Recipient Add(string Name)
        {
            Recipient r = new Recipient(Name, null);
            m_Items.Add(r);
            return r;
        }

        /// <summary>
        /// In this stub Remove is internal and takes the recipient itself, whereas Outlook's
        /// Recipients.Remove is public and takes a 1-based index.
        /// </summary>
        internal void Remove(Recipient r)
        {
            m_Items.Remove(r);
        }

        public bool ResolveAll()
        {
            bool all = true;
            foreach (Recipient r in m_Items)
                all &= r.Resolved || r.Resolve();
            return all;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Items.ToArray().GetEnumerator();
        }
    }

    public class Account
    {
        public string UserName { get; set; }
        public string SmtpAddress { get; set; }
    }

    public class Attachment
    {
        private readonly PropertyAccessor m_Properties = new PropertyAccessor();

        internal Attachment(string fileName, byte[] data)
        {
            FileName = fileName;
            DisplayName = fileName;
            Data = data;
            m_Properties.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x3712001E", "");
        }

        public string FileName { get; private set; }
        public string DisplayName { get; set; }
        public byte[] Data { get; private set; }
        public int Size { get { return Data.Length; } }
        public PropertyAccessor PropertyAccessor { get { return m_Properties; } }

        public void SaveAsFile(string Path)
        {
            File.WriteAllBytes(Path, Data);
        }
    }

    public class Attachments : IEnumerable
    {
        private readonly List<Attachment> m_Items = new List<Attachment>();

        public int Count { get { return m_Items.Count; } }
        public Attachment this[object Index] { get { return m_Items[Convert.ToInt32(Index) - 1]; } }

        /// <summary>Attaches a file (its content is read now).</summary>
        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            // This stub ignores Type and Position, so every attachment is a copy of the file's
            // bytes. In Outlook, Type can make an attachment a link or an embedded item, and
            // Position places it in the body.
            string path = (string)Source;
            Attachment a = new Attachment(Path.GetFileName(path), File.ReadAllBytes(path));
            if (DisplayName is string)
                a.DisplayName = (string)DisplayName;
            m_Items.Add(a);
            return a;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Items.ToArray().GetEnumerator();
        }
    }
}
