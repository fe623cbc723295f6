// Stand-in for the CRM web server that the Outlook and Word add-ins talk to (not in this tree): this is not the real
// server. Serves /Services/Search.aspx and /Services/Import.aspx (requests by ?request=NAME, answers in the XML the
// add-ins read), /Services/Merge.aspx (the Word add-in's merge requests, Merge.cs, else the web client's auto-login)
// and the sync service (SyncService.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace ValrariaWebServer
{
    public partial class WebServer : IDisposable
    {
        private readonly HttpListener m_Listener = new HttpListener();
        private Thread m_Thread;

        public readonly Crm Crm;
        public readonly SyncService Sync;

        public WebServer(Crm crm)
        {
            Crm = crm;
            Sync = new SyncService(crm);
        }

        /// <summary>Listens on the prefix, e.g. "http://127.0.0.1:8011/".</summary>
        public void Start(string prefix)
        {
            m_Listener.Prefixes.Add(prefix);
            m_Listener.Start();
            m_Thread = new Thread(Serve) { IsBackground = true, Name = "ValrariaWebServer" };
            m_Thread.Start();
        }

        public void Dispose()
        {
            if (m_Listener.IsListening)
                m_Listener.Stop();
            m_Listener.Close();
        }

        private void Serve()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = m_Listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            int status = 200;
            string contentType = "text/xml; charset=utf-8";
            byte[] answer;
            try
            {
                byte[] body;
                using (MemoryStream ms = new MemoryStream())
                {
                    ctx.Request.InputStream.CopyTo(ms);
                    body = ms.ToArray();
                }
                string path = ctx.Request.Url.AbsolutePath;
                lock (Crm.Lock)
                {
                    if (path.EndsWith("/OutlookSyncService.svc", StringComparison.OrdinalIgnoreCase))
                        answer = Encoding.UTF8.GetBytes(Sync.Handle(ctx.Request.Headers["SOAPAction"], body));
                    else if (path.EndsWith("/Merge.aspx", StringComparison.OrdinalIgnoreCase)
                        && (ctx.Request.QueryString["request"] != null || ctx.Request.QueryString["key"] != null))
                        answer = Merge(ctx.Request.QueryString, body, out status);
                    else if (path.EndsWith("/Merge.aspx", StringComparison.OrdinalIgnoreCase))
                    {
                        contentType = "text/html; charset=utf-8";
                        answer = Encoding.UTF8.GetBytes("<html><body>" + HttpUtility.HtmlEncode(ctx.Request.QueryString["LoginString"]) + "</body></html>");
                    }
                    else if (path.EndsWith("/Search.aspx", StringComparison.OrdinalIgnoreCase) || path.EndsWith("/Import.aspx", StringComparison.OrdinalIgnoreCase))
                        answer = Request(ctx.Request.QueryString, body, ctx.Request.Headers["Authorization"], out status);
                    else
                    {
                        status = 404;
                        answer = new byte[0];
                    }
                }
            }
            catch (Exception ex)
            {
                status = 500;
                Console.Error.WriteLine(ex);
                answer = Encoding.UTF8.GetBytes(ex.ToString());
            }
            try
            {
                ctx.Response.StatusCode = status;
                if (status == 401)
                    ctx.Response.AddHeader("WWW-Authenticate", "Basic realm=\"Valraria\"");
                ctx.Response.ContentType = contentType;
                ctx.Response.ContentLength64 = answer.Length;
                ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        private static byte[] Xml(XElement e)
        {
            return Encoding.UTF8.GetBytes(e.ToString(SaveOptions.DisableFormatting));
        }

        private byte[] Request(System.Collections.Specialized.NameValueCollection q, byte[] body, string authorization, out int status)
        {
            status = 200;
            string request = (q["request"] ?? "").ToUpperInvariant();
            switch (request)
            {
                case "PING":
                    return Xml(new XElement("SearchResults", new XAttribute("message", "ECHO")));
                case "GETVERSION":
                    return Xml(new XElement("SearchResults", new XAttribute("VersionMajor", 4), new XAttribute("VersionMinor", 0),
                        new XAttribute("UrlOutlook", "http://127.0.0.1/Downloads/Outlook")));
                case "LISTAB":
                    return Xml(new XElement("SearchResults", Crm.Users.Select(u => u.AddressBook).Distinct()
                        .Select(ab => new XElement("SearchResult", new XAttribute("B.Name", ab), new XAttribute("B.AlternateDisplayName", ab)))));
                case "TOKEN":
                    return Encoding.UTF8.GetBytes(Login(Encoding.UTF8.GetString(body), authorization, out status));
            }

            // Everything else acts for the user of the token (the Word add-in sends the web client's as LoginString).
            User user = TokenUser(q);
            if (user == null)
            {
                status = 403;
                return new byte[0];
            }
            XElement input = body.Length > 0 ? XDocument.Load(new MemoryStream(body)).Root : null;
            XElement result = Answer(request, q, input, user);
            if (result == null)
            {
                status = 400;
                return Encoding.UTF8.GetBytes("Unknown request " + request);
            }
            return Xml(result);
        }

        /// <summary>
        /// "addressbook|user|password": a new token, "disabled", or nothing for wrong credentials. "addressbook||" signs in
        /// the Windows account of the request as the user it is mapped to; with no account given it is asked for (401,
        /// HTTP Basic "account:password"; checking the account's password is Windows' part).
        /// </summary>
        private string Login(string credentials, string authorization, out int status)
        {
            status = 200;
            string[] parts = credentials.Split('|');
            User user = parts.Length == 3 ? Crm.Users.FirstOrDefault(u => string.Equals(u.AddressBook, parts[0], StringComparison.OrdinalIgnoreCase)
                && string.Equals(u.UserId, parts[1], StringComparison.OrdinalIgnoreCase) && u.Password == parts[2]) : null;
            if (parts.Length == 3 && parts[1] == "" && parts[2] == "")
            {
                string account = authorization != null && authorization.StartsWith("Basic ")
                    ? Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(':')[0] : "";
                if (account == "")
                {
                    status = 401;
                    return "";
                }
                Crm.WindowsAccounts.TryGetValue(account, out user);
                if (user != null && !string.Equals(user.AddressBook, parts[0], StringComparison.OrdinalIgnoreCase))
                    user = null;
            }
            if (user == null)
                return "";
            if (user.Disabled)
                return "disabled";
            string token = "t" + Guid.NewGuid().ToString("N");
            Crm.Tokens[token] = user;
            return token;
        }

        private static string Text(XElement e, string name)
        {
            XElement c = e.Element(name);
            return c == null ? "" : c.Value;
        }

        private static IEnumerable<XElement> Choices(string list, string item, IEnumerable<string> values)
        {
            yield return new XElement(list, values.Select((v, i) => new XElement(item, new XAttribute("Name", v), new XAttribute("Value", v),
                new XAttribute("Default", i == 0 ? "1" : "0"))));
        }

        private IEnumerable<XElement> DocumentChoices(User user)
        {
            return Choices("Owners", "Owner", new[] { user.UserId })
                .Concat(Choices("ReadAccessLists", "ReadAccess", Crm.ReadAccessLists))
                .Concat(Choices("Categories", "Category", Crm.DocumentCategories));
        }

        private XElement EntryResult(Entry e)
        {
            return new XElement("SearchResult", new XAttribute("C.Key", e.Key), new XAttribute("C.FirstName", e.FirstName),
                new XAttribute("C.LastName", e.LastName), new XAttribute("C.CompanyName", e.CompanyName),
                new XAttribute("C.ContactNumber", e.ContactNumber), new XAttribute("U.58850", e.Emails.FirstOrDefault() ?? ""));
        }

        /// <summary>The entries a search selects, with their companies' and contacts' keys for opportunities and cases.</summary>
        private HashSet<string> Related(List<Entry> found)
        {
            HashSet<string> keys = new HashSet<string>(found.Select(e => e.Key));
            foreach (Entry e in found.Where(e => e.ParentKey.Length > 0))
                keys.Add(e.ParentKey);
            return keys;
        }

        private XElement Answer(string request, System.Collections.Specialized.NameValueCollection q, XElement input, User user)
        {
            switch (request)
            {
                case "CURRENTUSER":
                    return new XElement("SearchResults", new XElement("SearchResult",
                        new XAttribute("DocumentInsert", user.DocumentInsert ? "true" : "false"), new XAttribute("CSCaseInsert", user.CSCaseInsert ? "true" : "false")));
                case "OUTLOOKSTRINGCUSTOMIZATION":
                    return new XElement("CustomStrings", Crm.CustomStrings.Select(s => new XElement("String", new XAttribute("ID", s.Key), new XAttribute("Value", s.Value))));
                case "GETEMAILTYPEITEMS":
                    return new XElement("EmailTypes", new XElement("EmailType", new XAttribute("Id", 1), new XAttribute("Name", "Sales"),
                        new XAttribute("Aggregation", 1), new XAttribute("Default", 0)));
                case "GETPHONEEMAILDESCRIPTIONS":
                    return new XElement("PhoneEmailDescriptions", new[] { "Business", "Mobile", "Home", "Fax" }.Select(p => new XElement("Phone", new XAttribute("Description", p))),
                        new[] { "Business", "Private" }.Select(m => new XElement("Email", new XAttribute("Description", m))));
                case "GETCOLUMNSETUPID":
                    return new XElement("SearchResults", new XElement("ColumnID", new XAttribute("ID", "")));
                case "GETCOLUMNSETUPLIST":
                    return new XElement("SearchResults");
                case "SEARCHAB":
                    return new XElement("SearchResults", Crm.Search(q["ss"]).Select(EntryResult), DocumentChoices(user));
                case "SEARCHPARENTKEYS":
                    return new XElement("ParentKeys", Crm.Search(q["ss"]).Select(e => e.ParentKey.Length > 0 ? e.ParentKey : e.Key).Distinct()
                        .Select(k => new XElement("ParentKey", new XAttribute("Value", k))));
                case "SEARCHOPPFORAB":
                {
                    HashSet<string> keys = Related(Crm.Search(q["ss"]));
                    return new XElement("SearchResults", Crm.Opportunities.Where(o => keys.Contains(o.EntryKey)).Select(o => new XElement("SearchResult",
                        new XAttribute("O.Key", o.Key), new XAttribute("O.ParentName", EntryName(o.EntryKey)), new XAttribute("O.ContactName", ""),
                        new XAttribute("O.StatusName", o.StatusName), new XAttribute("O.Rating", o.Stage),
                        new XAttribute("O.CloseDate", o.CloseDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
                        new XAttribute("O.Objective", o.Objective))), DocumentChoices(user));
                }
                case "SEARCHCASEFORAB":
                {
                    HashSet<string> keys = Related(Crm.Search(q["ss"]));
                    return new XElement("SearchResults", Crm.Cases.Where(c => keys.Contains(c.EntryKey)).Select(c => new XElement("SearchResult",
                        new XAttribute("S.Key", c.Key), new XAttribute("S.CaseNumber", c.Number), new XAttribute("S.ParentName", EntryName(c.EntryKey)),
                        new XAttribute("S.ContactName", ""), new XAttribute("S.StatusName", c.StatusName),
                        new XAttribute("S.DeadlineDate", c.Deadline.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)), new XAttribute("S.Subject", c.Subject))),
                        DocumentChoices(user));
                }
                case "SEARCHLEAD":
                {
                    HashSet<string> emails = new HashSet<string>((q["emails"] ?? "").Split(',').Select(s => s.Trim().ToLowerInvariant()));
                    return new XElement("SearchResults", Crm.Leads.Where(l => emails.Contains((l.Email ?? "").ToLowerInvariant())).Select(l => new XElement("SearchResult",
                        new XAttribute("Key", l.Key), new XAttribute("FirstName", l.FirstName), new XAttribute("LastName", l.LastName),
                        new XAttribute("CompanyName", l.CompanyName), new XAttribute("Email", l.Email), new XAttribute("AssignedTo", l.AssignedTo ?? ""),
                        new XAttribute("Status", l.Status), new XAttribute("Process", l.Process), new XAttribute("Source", l.Source))),
                        Choices("Owners", "Owner", new[] { user.UserId }), Choices("ReadAccessLists", "ReadAccess", Crm.ReadAccessLists));
                }
                case "ABENTRY":
                    return new XElement("Result", new XAttribute("Key", AddEntry(input)));
                case "DOCUMENT":
                    return SaveDocument(input);
                case "SAVETEMPLATE":
                    return SaveTemplate(input, user);
                case "LEADENTRY":
                {
                    Lead lead = new Lead { Key = Crm.NewKey("LD"), FirstName = Text(input, "FirstName"), LastName = Text(input, "LastName"),
                        CompanyName = Text(input, "CompanyName"), Email = Text(input, "EmailAddress"), AssignedTo = Text(input, "AssignedTo") };
                    Crm.Leads.Add(lead);
                    return new XElement("Result", new XAttribute("Key", lead.Key));
                }
                case "EMAILASDOC":
                    return new XElement("Result", new XAttribute("Inserted", SaveEmail(input, user)));
                case "CSCASE":
                {
                    List<XElement> keys = new List<XElement>();
                    foreach (XElement k in input.Descendants("ABEntryKey"))
                    {
                        Case c = new Case { Key = Crm.NewKey("CS"), Number = (1000 + Crm.Cases.Count + 1).ToString(), EntryKey = k.Value,
                            Subject = Text(input, "Subject"), Description = Text(input, "Description"), Categories = Text(input, "Categories"),
                            Products = Text(input, "Products"), Deadline = DateTime.Today.AddDays(7) };
                        Crm.Cases.Add(c);
                        keys.Add(new XElement("Key", new XAttribute("Value", c.Key)));
                    }
                    return new XElement("Result", keys);
                }
                case "TASK":
                {
                    List<string> entries = input.Descendants("ABEntryKey").Select(k => k.Value).DefaultIfEmpty("").ToList();
                    List<XElement> keys = new List<XElement>();
                    foreach (string entry in entries)
                    {
                        CrmTask t = new CrmTask { Key = Crm.NewKey("TK"), EntryKey = entry, Activities = Text(input, "Activities"),
                            DateTime = Text(input, "DateTime"), Priority = Text(input, "Priority"), AssignTo = Text(input, "AssignTo") };
                        Crm.Tasks.Add(t);
                        keys.Add(new XElement("Key", new XAttribute("Value", t.Key)));
                    }
                    return new XElement("Result", keys, new XElement("NotificationOption", new XAttribute("Value", "0")),
                        new XElement("AssignedUserEmail", new XAttribute("Value", "")));
                }
                case "GETPRIORITIES":
                    return new XElement("ApptTaskPriorities", new[] { "High", "Normal", "Low" }.Select(p => new XElement("Priority", new XAttribute("Value", p))),
                        new XElement("Interval", new XAttribute("Value", "30")), new XElement("LeadUnit", new XAttribute("Value", "minute")),
                        new XElement("LeadValue", new XAttribute("Value", "15")));
                case "GETAVAILABLEUSERS":
                    return new XElement("AvailableUsers", Crm.Users.Where(u => u.AddressBook == user.AddressBook).Select(u => new XElement("User",
                        new XAttribute("Name", u.Key), new XAttribute("Value", u.Name), new XAttribute("UID", u.UserId))));
                case "GETPRODUCTCATEGORYUDFS":
                    return new XElement("UDFs",
                        new XElement("UDF", new XAttribute("Type", "Products"), new XAttribute("Name", "Products"), Crm.Products.Select(p => new XElement("Value", p))),
                        new XElement("UDF", new XAttribute("Type", "Categories"), new XAttribute("Name", "Categories"), Crm.Categories.Select(p => new XElement("Value", p))));
                case "GETEMAILTRACKERLIST":
                    return TrackerList(input, user);
                case "GETEMAILTRACKERBYEMAILLIST":
                    return new XElement("Result", Crm.TrackRules.Where(r => r.UserKey == user.Key && r.Email != null).Select(r =>
                    {
                        Entry e = Crm.Entries.FirstOrDefault(x => x.Key == r.Key) ?? new Entry();
                        return new XElement("TrackerLists", new XAttribute("RecordId", r.RecordId), new XAttribute("Key", r.Key),
                            new XAttribute("Name", EntryName(r.Key)), new XAttribute("FirstName", e.FirstName), new XAttribute("LastName", e.LastName),
                            new XAttribute("CompanyName", e.CompanyName), new XAttribute("Eamil", r.Email));
                    }));
                case "STOPEMAILTRACKING":
                {
                    string subject = input.Descendants("Subject").Select(s => s.Value).FirstOrDefault();
                    List<TrackRule> removed = Crm.TrackRules.Where(r => r.UserKey == user.Key && r.Subject != null && r.Subject == subject).ToList();
                    removed.ForEach(r => Crm.TrackRules.Remove(r));
                    return new XElement("Result", removed.Select(r => r.Subject).Distinct().Select(h => new XElement("RemovedHash", new XAttribute("Value", h))));
                }
                case "STOPEMAILTRACKINGBYEMAIL":
                {
                    HashSet<string> ids = new HashSet<string>(input.Descendants("Email").SelectMany(e => ((string)e.Attribute("RecordID") ?? "").Split(',')));
                    Crm.TrackRules.RemoveAll(r => r.UserKey == user.Key && ids.Contains(r.RecordId));
                    return new XElement("Result");
                }
                default:
                    return null;
            }
        }

        private string EntryName(string key)
        {
            Entry e = Crm.Entries.FirstOrDefault(x => x.Key == key);
            if (e == null)
                return "";
            return e.Type == "Company" ? e.CompanyName : (e.FirstName.Length > 0 ? e.LastName + ", " + e.FirstName : e.LastName);
        }

        /// <summary>ABENTRY: an individual, or a contact of the company ParentKey, or of a new company of that name.</summary>
        private string AddEntry(XElement input)
        {
            string email = input.Descendants("EmailAddress").Select(e => e.Value).FirstOrDefault(v => v.Length > 0);
            string company = Text(input, "CompanyName");
            if (input.Name == "Individual")
                return Crm.AddEntry("Individual", Text(input, "FirstName"), Text(input, "LastName"), company, email, "").Key;
            string parent = Text(input, "ParentKey");
            if (parent.Length == 0)
                parent = Crm.AddEntry("Company", "", "", company, "", "").Key;
            Entry contact = Crm.AddEntry("Contact", Text(input, "FirstName"), Text(input, "LastName"), company, email, parent);
            foreach (string other in input.Descendants("EmailAddress").Select(e => e.Value).Where(v => v.Length > 0 && v != email))
                contact.Emails.Add(other);
            return contact.Key;
        }

        /// <summary>EMAILASDOC: a document for each key; tracking adds rules for the thread or for the addresses.</summary>
        private int SaveEmail(XElement input, User user)
        {
            List<string> keys = input.Descendants("SaveToKey").Select(k => k.Value).ToList();
            if (keys.Count == 0)
                return 0;
            // The texts of the e-mail come base64-encoded (UTF-8).
            Func<string, string> text = name => Encoding.UTF8.GetString(Convert.FromBase64String(Text(input, name)));
            Document doc = new Document { Keys = keys, From = text("From"), To = text("To"), Subject = text("Subject"),
                Body = text("Body"), Owner = text("Owner"), Category = text("Category"), ReadAccess = text("Readaccess"),
                Attachments = input.Descendants("Attachment").Count() };
            Crm.Documents.Add(doc);
            XElement hashes = input.Element("TrackHashes");
            if (hashes != null)
            {
                string subject = hashes.Elements("Subject").Select(s => s.Value).FirstOrDefault();
                foreach (string key in keys)
                {
                    if (subject != null)
                        foreach (XElement address in hashes.Elements("Address"))
                            Crm.TrackRules.Add(new TrackRule { RecordId = Crm.NewKey("TR"), Key = key, UserKey = user.Key, Subject = subject, Address = address.Value });
                    foreach (XElement both in hashes.Elements("EmailAndUserHash"))
                    {
                        string email = "";
                        XElement next = both.ElementsAfterSelf("EmailAddresses").FirstOrDefault();
                        if (next != null)
                            email = Encoding.UTF8.GetString(Convert.FromBase64String(next.Value));
                        Crm.TrackRules.Add(new TrackRule { RecordId = Crm.NewKey("TR"), Key = key, UserKey = user.Key, Address = both.Value, Email = email });
                    }
                }
            }
            return keys.Count;
        }

        /// <summary>GETEMAILTRACKERLIST: for each e-mail, the keys its thread (subject and an address) or its addresses are tracked to.</summary>
        private XElement TrackerList(XElement input, User user)
        {
            XElement result = new XElement("Result");
            foreach (XElement email in input.Elements("Email"))
            {
                string subject = email.Elements("Subject").Select(s => s.Value).FirstOrDefault();
                HashSet<string> addresses = new HashSet<string>(email.Elements("Address").Select(a => a.Value));
                HashSet<string> both = new HashSet<string>(email.Elements("EmailAndUserHash").Select(a => a.Value));
                List<string> byThread = Crm.TrackRules.Where(r => r.UserKey == user.Key && r.Subject != null && r.Subject == subject && addresses.Contains(r.Address))
                    .Select(r => r.Key).Distinct().ToList();
                List<string> byEmail = Crm.TrackRules.Where(r => r.UserKey == user.Key && r.Email != null && both.Contains(r.Address))
                    .Select(r => r.Key).Distinct().ToList();
                string id = (string)email.Attribute("EntryID");
                if (byThread.Count > 0)
                    result.Add(new XElement("Email", new XAttribute("EntryID", id), byThread.Select(k => new XElement("Key", new XAttribute("Value", k)))));
                if (byEmail.Count > 0)
                    result.Add(new XElement("EmailByEamil", new XAttribute("EntryID", id), byEmail.Select(k => new XElement("KeyByEamil", new XAttribute("Value", k)))));
            }
            return result;
        }
    }
}
