// Stand-in for the CRM web server that the Outlook and Word add-ins talk to (not in this tree): this is not the real
// server. The CRM data it keeps in memory: users, address book entries, opportunities, cases, leads, tasks, the e-mails
// and documents saved to records, the Word templates, the merge notes and the e-mail tracking rules; and the search
// expressions the add-in sends.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValrariaWebServer
{
    public class User
    {
        public string AddressBook, UserId, Password, Key, Name, Email = "";
        public bool Disabled;
        public bool DocumentInsert = true, CSCaseInsert = true;
    }

    public class Entry
    {
        public string Key, FirstName = "", LastName = "", CompanyName = "", Type = "Individual", ParentKey = "", LeadStatus = "0";
        public List<string> Emails = new List<string>();
        /// <summary>The other fields of the entry (MrMs, AddressLine1, City, ZipCode, Phone1, ...).</summary>
        public readonly Dictionary<string, string> Details = new Dictionary<string, string>();

        public string Field(string name)
        {
            switch (name)
            {
                case "FirstName": return FirstName;
                case "LastName": return LastName;
                case "CompanyName": return CompanyName;
                case "AbEntryType": return Type;
                case "LeadStatus": return LeadStatus;
                case "Key": return Key;
                case "EmailAddress": return Emails.FirstOrDefault() ?? "";
                default:
                    string value;
                    return Details.TryGetValue(name, out value) ? value : "";
            }
        }

        /// <summary>Individual 0, Company 1, Contact 2.</summary>
        public string ContactNumber { get { return Type == "Individual" ? "0" : Type == "Company" ? "1" : "2"; } }
    }

    public class Opportunity
    {
        public string Key, EntryKey, Objective, Status = "1", StatusName = "Open", Stage = "";
        public DateTime CloseDate;
    }

    public class Case
    {
        public string Key, Number, EntryKey, Subject, Description = "", Categories = "", Products = "", Status = "1", StatusName = "Open";
        public DateTime Deadline;
    }

    public class Lead
    {
        public string Key, FirstName, LastName, CompanyName, Email, AssignedTo, Status = "New", Process = "", Source = "";
    }

    public class CrmTask
    {
        public string Key, EntryKey, Activities, DateTime, Priority, AssignTo;
    }

    public class Document
    {
        public List<string> Keys = new List<string>();
        public string From, To, Subject, Body, Owner, Category, ReadAccess, Name, Description, FileName;
        public int Attachments;
        public byte[] Data;
    }

    /// <summary>A Word template on the server; FullAccess is the user who may change it.</summary>
    public class Template
    {
        public string Key, Name, Description, FileName, FullAccess, ReadAccess;
        public byte[] Data;
    }

    /// <summary>A merge note on a record: what was printed, faxed, e-mailed or labelled for it.</summary>
    public class Note
    {
        public string Key, UserKey, Type, Text;
    }

    /// <summary>A tracking rule: mail of the thread (subject hash and an address hash) or of an address goes to Key.</summary>
    public class TrackRule
    {
        public string RecordId, Key, UserKey, Subject, Address, Email;
    }

    public class Crm
    {
        private int m_NextKey;
        public readonly object Lock = new object();
        public readonly List<User> Users = new List<User>();
        public readonly Dictionary<string, User> Tokens = new Dictionary<string, User>();
        /// <summary>The Windows accounts ("account" or "domain\account") that sign in as a user.</summary>
        public readonly Dictionary<string, User> WindowsAccounts = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
        public readonly List<Entry> Entries = new List<Entry>();
        public readonly List<Opportunity> Opportunities = new List<Opportunity>();
        public readonly List<Case> Cases = new List<Case>();
        public readonly List<Lead> Leads = new List<Lead>();
        public readonly List<CrmTask> Tasks = new List<CrmTask>();
        public readonly List<Document> Documents = new List<Document>();
        public readonly List<TrackRule> TrackRules = new List<TrackRule>();
        public readonly List<Template> Templates = new List<Template>();
        public readonly List<Note> Notes = new List<Note>();
        public readonly List<string> DocumentCategories = new List<string> { "E-mail", "Correspondence" };
        public readonly List<string> ReadAccessLists = new List<string> { "Public", "Private" };
        public readonly Dictionary<string, string> CustomStrings = new Dictionary<string, string>();
        public readonly List<string> Products = new List<string> { "Licence", "Support" };
        public readonly List<string> Categories = new List<string> { "Question", "Complaint" };

        public string NewKey(string prefix)
        {
            return prefix + (++m_NextKey).ToString("D6");
        }

        /// <summary>
        /// A CRM with one address book "Demo", its user ADMIN (password admin, and the Windows account this server runs
        /// under) and three entries.
        /// </summary>
        public static Crm Demo()
        {
            Crm crm = new Crm();
            crm.Users.Add(new User { AddressBook = "Demo", UserId = "ADMIN", Password = "admin", Key = crm.NewKey("US"), Name = "Administrator",
                Email = "admin@valraria.example" });
            crm.WindowsAccounts[Environment.UserName] = crm.Users[0];
            Entry company = crm.AddEntry("Company", "", "", "Smith Trading", "info@smith.example", "");
            crm.AddEntry("Contact", "Ann", "Smith", "Smith Trading", "ann.smith@example.com", company.Key);
            foreach (Entry e in crm.Entries)
            {
                e.Details["AddressLine1"] = "12 High Street";
                e.Details["City"] = "Leeds";
                e.Details["ZipCode"] = "LS1 4AB";
            }
            crm.AddEntry("Individual", "Ada", "Lovelace", "", "ada@lovelace.example", "").Details["City"] = "London";
            crm.Opportunities.Add(new Opportunity { Key = crm.NewKey("OP"), EntryKey = company.Key, Objective = "20 licences", Stage = "Proposal", CloseDate = DateTime.Today.AddDays(30) });
            crm.Cases.Add(new Case { Key = crm.NewKey("CS"), Number = "1001", EntryKey = company.Key, Subject = "Installation", Deadline = DateTime.Today.AddDays(7) });
            return crm;
        }

        public Entry AddEntry(string type, string first, string last, string company, string email, string parentKey)
        {
            Entry e = new Entry { Key = NewKey("AB"), Type = type, FirstName = first, LastName = last, CompanyName = company, ParentKey = parentKey ?? "" };
            if (!string.IsNullOrEmpty(email))
                e.Emails.Add(email);
            Entries.Add(e);
            return e;
        }

        /// <summary>The entries an add-in search expression selects.</summary>
        public List<Entry> Search(string expression)
        {
            Func<Entry, bool> test = SearchExpression.Parse(expression);
            return Entries.Where(test).ToList();
        }
    }

    /// <summary>
    /// The add-in's search expressions: AND(...), OR(...), LIST("key",...), KEY("key"), EQ("Field","v"),
    /// NEQ("Field","v"), LIKE(Field,"v") (equal, case-insensitive) and LIKE(Field,"v"%) (starts with).
    /// LIKE(EmailAddresses,...) looks at every address of the entry.
    /// </summary>
    public static class SearchExpression
    {
        private class Node
        {
            public string Name;
            public string Text;
            public bool Prefix;
            public List<Node> Args = new List<Node>();
        }

        public static Func<Entry, bool> Parse(string expression)
        {
            int pos = 0;
            Node n = ParseNode(expression ?? "", ref pos);
            return Compile(n);
        }

        private static Node ParseNode(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
            Node n = new Node();
            if (pos < s.Length && s[pos] == '"')
            {
                int end = s.IndexOf('"', pos + 1);
                n.Text = s.Substring(pos + 1, end - pos - 1);
                pos = end + 1;
                if (pos < s.Length && s[pos] == '%') { n.Prefix = true; pos++; }
                return n;
            }
            int start = pos;
            while (pos < s.Length && s[pos] != '(' && s[pos] != ',' && s[pos] != ')') pos++;
            string word = s.Substring(start, pos - start).Trim();
            if (pos < s.Length && s[pos] == '(')
            {
                n.Name = word.ToUpperInvariant();
                pos++;
                while (pos < s.Length && s[pos] != ')')
                {
                    n.Args.Add(ParseNode(s, ref pos));
                    while (pos < s.Length && (s[pos] == ',' || char.IsWhiteSpace(s[pos]))) pos++;
                }
                pos++;
            }
            else
                n.Text = word;
            return n;
        }

        private static Func<Entry, bool> Compile(Node n)
        {
            List<Func<Entry, bool>> args;
            switch (n.Name)
            {
                case "AND":
                    args = n.Args.Select(Compile).ToList();
                    return e => args.All(a => a(e));
                case "OR":
                    args = n.Args.Select(Compile).ToList();
                    return e => args.Any(a => a(e));
                case "LIST":
                case "KEY":
                    HashSet<string> keys = new HashSet<string>(n.Args.Select(a => a.Text));
                    return e => keys.Contains(e.Key);
                case "EQ":
                    return e => string.Equals(e.Field(n.Args[0].Text), n.Args[1].Text, StringComparison.OrdinalIgnoreCase);
                case "NEQ":
                    return e => !string.Equals(e.Field(n.Args[0].Text), n.Args[1].Text, StringComparison.OrdinalIgnoreCase);
                case "LIKE":
                    string field = n.Args[0].Text, value = n.Args[1].Text;
                    bool prefix = n.Args[1].Prefix;
                    Func<string, bool> match = v => prefix ? (v ?? "").StartsWith(value, StringComparison.OrdinalIgnoreCase)
                        : string.Equals(v, value, StringComparison.OrdinalIgnoreCase);
                    if (field == "EmailAddresses")
                        return e => e.Emails.Any(match);
                    return e => match(e.Field(field));
                default:
                    throw new ArgumentException("Unknown search function " + n.Name);
            }
        }
    }
}
