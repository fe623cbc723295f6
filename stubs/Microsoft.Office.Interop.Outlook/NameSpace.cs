// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook): this is not the real library.
// The mail profile: its default folders, the current user, categories and lookup by entry id.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
    public class NameSpace
    {
        private readonly Application m_Application;
        private readonly Folders m_Folders = new Folders();
        private readonly Dictionary<OlDefaultFolders, Folder> m_Defaults = new Dictionary<OlDefaultFolders, Folder>();

        public NameSpace(Application application, string userName, string userAddress)
        {
            m_Application = application;
            Folder root = new Folder(application, "Mailbox - " + userName, OlItemType.olMailItem, null);
            m_Folders.Add(root);
            AddDefault(root, OlDefaultFolders.olFolderInbox, "Inbox", OlItemType.olMailItem);
            AddDefault(root, OlDefaultFolders.olFolderSentMail, "Sent Items", OlItemType.olMailItem);
            AddDefault(root, OlDefaultFolders.olFolderDrafts, "Drafts", OlItemType.olMailItem);
            AddDefault(root, OlDefaultFolders.olFolderOutbox, "Outbox", OlItemType.olMailItem);
            AddDefault(root, OlDefaultFolders.olFolderDeletedItems, "Deleted Items", OlItemType.olMailItem);
            AddDefault(root, OlDefaultFolders.olFolderContacts, "Contacts", OlItemType.olContactItem);
            AddDefault(root, OlDefaultFolders.olFolderCalendar, "Calendar", OlItemType.olAppointmentItem);
            AddDefault(root, OlDefaultFolders.olFolderTasks, "Tasks", OlItemType.olTaskItem);
            CurrentUser = new Recipient(userName, userAddress);
            CurrentUser.Resolve();
            DefaultStore = new Store();
            Categories = new Categories();
        }

        private void AddDefault(Folder root, OlDefaultFolders id, string name, OlItemType type)
        {
            Folder f = new Folder(m_Application, name, type, root);
            root.Folders.Add(f);
            m_Defaults[id] = f;
        }

        public Recipient CurrentUser { get; private set; }
        public Store DefaultStore { get; private set; }
        public Categories Categories { get; private set; }
        public string ExchangeMailboxServerName { get; set; }
        public Folders Folders { get { return m_Folders; } }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            return m_Defaults[FolderType];
        }

        public Recipient CreateRecipient(string RecipientName)
        {
            return new Recipient(RecipientName, null);
        }

        public object GetItemFromID(string EntryIDItem, object EntryIDStore = null)
        {
            // This stub ignores the store id, and an id it cannot find throws ArgumentException,
            // where Outlook throws a COMException.
            object item = FindItem(m_Folders, EntryIDItem);
            if (item == null)
                throw new ArgumentException("The item could not be found: " + EntryIDItem);
            return item;
        }

        /// <summary>Where an item with this entry id lives, or null.</summary>
        public ItemBase FindItem(string entryId)
        {
            return FindItem(m_Folders, entryId);
        }

        private static ItemBase FindItem(Folders folders, string entryId)
        {
            foreach (MAPIFolder f in folders)
            {
                ItemBase item = f.Items.All.FirstOrDefault(i => i.EntryID == entryId) ?? FindItem(f.Folders, entryId);
                if (item != null)
                    return item;
            }
            return null;
        }
    }

    public class Store
    {
        /// <summary>
        /// This stub always reports olNotExchange unless the value is set, whereas Outlook reports
        /// the type of the actual store.
        /// </summary>
        public OlExchangeStoreType ExchangeStoreType { get; set; } = OlExchangeStoreType.olNotExchange;
    }

    public class Category
    {
        public string Name { get; set; }
    }

    public class Categories : IEnumerable
    {
        private readonly List<Category> m_Items = new List<Category>();

        public int Count { get { return m_Items.Count; } }

        /// <summary>
        /// Outlook's Categories.Add also takes optional Color and ShortcutKey arguments; this stub
        /// stores the name only.
        /// </summary>
        public Category Add(string Name)
        {
            Category c = new Category { Name = Name };
            m_Items.Add(c);
            return c;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Items.ToArray().GetEnumerator();
        }
    }

    public class MAPIFolder
    {
        private readonly Folders m_Folders = new Folders();

        public MAPIFolder(Application application, string name, OlItemType type, MAPIFolder parent)
        {
            Name = name;
            DefaultItemType = type;
            Parent = parent;
            Items = new Items(application, this);
        }

        public string Name { get; set; }
        public OlItemType DefaultItemType { get; private set; }
        public MAPIFolder Parent { get; private set; }
        public Folders Folders { get { return m_Folders; } }
        public Items Items { get; private set; }
        public string FolderPath { get { return (Parent == null ? "\\\\" : Parent.FolderPath + "\\") + Name; } }
    }

    public class Folder : MAPIFolder
    {
        public Folder(Application application, string name, OlItemType type, MAPIFolder parent)
            : base(application, name, type, parent)
        {
        }
    }

    public class Folders : IEnumerable
    {
        private readonly List<MAPIFolder> m_Items = new List<MAPIFolder>();

        public int Count { get { return m_Items.Count; } }
        public MAPIFolder this[object Index]
        {
            // A name that matches no folder gives null in this stub, unlike Outlook, which throws
            // a COMException; numeric indexes are 1-based, as in Outlook.
            get { return Index is string ? m_Items.Find(f => f.Name == (string)Index) : m_Items[Convert.ToInt32(Index) - 1]; }
        }

        /// <summary>
        /// This method is internal and takes a folder object, unlike Outlook's Folders.Add, which
        /// creates a folder from a name and an optional type.
        /// </summary>
        internal void Add(MAPIFolder folder)
        {
            m_Items.Add(folder);
        }

        public IEnumerator GetEnumerator()
        {
            return m_Items.ToArray().GetEnumerator();
        }
    }

    public delegate void ItemsEvents_ItemAddEventHandler(object Item);

    public interface ItemsEvents_Event
    {
        event ItemsEvents_ItemAddEventHandler ItemAdd;
    }

    /// <summary>
    /// The items of a folder, or a view of them after Sort / Restrict. Restrict understands the filters Outlook
    /// documents for Jet ("[Prop] op 'value'" joined by AND / OR) and the DASL category match
    /// ("@SQL=(\"urn:schemas-microsoft-com:office:office#Keywords\" LIKE '%x%')").
    /// </summary>
    public class Items : IEnumerable, ItemsEvents_Event
    {
        private readonly Application m_Application;
        private readonly MAPIFolder m_Folder;
        private List<ItemBase> m_View;

        public Items(Application application, MAPIFolder folder)
        {
            m_Application = application;
            m_Folder = folder;
        }

        private Items(Items source, List<ItemBase> view) : this(source.m_Application, source.m_Folder)
        {
            m_View = view;
        }

        internal readonly List<ItemBase> Stored = new List<ItemBase>();
        internal IEnumerable<ItemBase> All { get { return m_View ?? Stored; } }

        /// <summary>
        /// This value is stored but never read: Outlook expands recurring appointments into their
        /// occurrences when it is true and the items are sorted by Start, while this stub never
        /// does.
        /// </summary>
        public bool IncludeRecurrences { get; set; }

        public event ItemsEvents_ItemAddEventHandler ItemAdd;

        internal void RaiseItemAdd(ItemBase item)
        {
            if (ItemAdd != null)
                ItemAdd(item);
        }
        public int Count { get { return All.Count(); } }
        public object this[object Index] { get { return All.ElementAt(Convert.ToInt32(Index) - 1); } }

        public object Add(object Type = null)
        {
            OlItemType type = Type is OlItemType ? (OlItemType)Type : m_Folder.DefaultItemType;
            ItemBase item = (ItemBase)m_Application.CreateItem(type);
            item.Folder = m_Folder;
            return item;
        }

        public object GetFirst()
        {
            return All.FirstOrDefault();
        }

        public void Remove(int Index)
        {
            ItemBase item = All.ElementAt(Index - 1);
            item.Delete();
        }

        public void Sort(string Property, object Descending = null)
        {
            string name = Property.Trim('[', ']');
            List<ItemBase> sorted = All.OrderBy(i => i.GetValue(name)).ToList();
            if (Descending is bool && (bool)Descending)
                sorted.Reverse();
            m_View = sorted;
        }

        public Items Restrict(string Filter)
        {
            Func<ItemBase, bool> test = Parse(Filter);
            return new Items(this, All.Where(test).ToList());
        }

        private static readonly Regex s_Dasl = new Regex(
            "^@SQL=\\(?\\s*\"urn:schemas-microsoft-com:office:office#Keywords\"\\s+LIKE\\s+'%(.*)%'\\s*\\)?$");
        private static readonly Regex s_Jet = new Regex("^\\s*\\[([^\\]]+)\\]\\s*(>=|<=|<>|=|<|>)\\s*(?:'((?:[^']|'')*)'|\"((?:[^\"]|\"\")*)\")\\s*$");

        private static Func<ItemBase, bool> Parse(string filter)
        {
            // Of the DASL filters, only this Keywords LIKE form is understood; Outlook accepts any
            // DASL query, while here other forms fall through to the Jet parser and throw.
            Match m = s_Dasl.Match(filter);
            if (m.Success)
            {
                string part = m.Groups[1].Value.Replace("''", "'");
                return i => (i.GetValue("Categories") as string ?? "").Contains(part);
            }
            // Jet filters in Outlook also allow NOT and parentheses, which this parser rejects
            // with an ArgumentException.
            string[] ors = Regex.Split(filter, "\\s+OR\\s+", RegexOptions.IgnoreCase);
            if (ors.Length > 1)
            {
                Func<ItemBase, bool>[] any = ors.Select(Parse).ToArray();
                return i => any.Any(t => t(i));
            }
            string[] ands = Regex.Split(filter, "\\s+AND\\s+", RegexOptions.IgnoreCase);
            if (ands.Length > 1)
            {
                Func<ItemBase, bool>[] all = ands.Select(Parse).ToArray();
                return i => all.All(t => t(i));
            }
            m = s_Jet.Match(filter);
            if (!m.Success || !ItemBase.HasProperty(m.Groups[1].Value))
                throw new ArgumentException("Cannot parse condition: " + filter);
            string prop = m.Groups[1].Value, op = m.Groups[2].Value;
            string text = m.Groups[3].Success ? m.Groups[3].Value.Replace("''", "'") : m.Groups[4].Value.Replace("\"\"", "\"");
            return i =>
            {
                object value = i.GetValue(prop);
                int cmp;
                if (value is DateTime)
                    cmp = ((DateTime)value).CompareTo(DateTime.Parse(text, CultureInfo.CurrentCulture));
                else if (value is int || value is Enum)
                    cmp = Convert.ToInt32(value).CompareTo(int.Parse(text));
                else if (value is bool)
                    cmp = ((bool)value).CompareTo(bool.Parse(text));
                else if (prop == "Categories")
                    return (op == "=") == ((value as string ?? "").Split(new[] { ", " }, StringSplitOptions.None).Contains(text));
                else
                    cmp = string.Compare(value as string ?? "", text, StringComparison.OrdinalIgnoreCase);
                switch (op)
                {
                    case "=": return cmp == 0;
                    case "<>": return cmp != 0;
                    case "<": return cmp < 0;
                    case "<=": return cmp <= 0;
                    case ">": return cmp > 0;
                    default: return cmp >= 0;
                }
            };
        }

        public IEnumerator GetEnumerator()
        {
            return All.ToArray().GetEnumerator();
        }
    }
}
