// Stand-in for the CRM web server that the Word add-in talks to (not in this tree): this is not the real server.
// /Services/Merge.aspx?LoginString=<the web client's token>&request=NAME, or &key=ID for a record's field values: the
// merge field lists, field values, formatted addresses, document and template choices, templates, merge notes; and
// Import.aspx's DOCUMENT and SAVETEMPLATE uploads. Merge answers are ASCII XML (other characters as references), as the
// add-in reads them.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace ValrariaWebServer
{
    public partial class WebServer
    {
        /// <summary>
        /// The merge fields of each list, name then friendly name: C. the record's address book entry (an opportunity's or
        /// case's entry for those), UC. the user, O. the opportunity, S. the case.
        /// </summary>
        private static readonly Dictionary<string, string[]> MergeFields = new Dictionary<string, string[]>
        {
            { "FieldListAbEntry", new[] { "C.MrMs", "Mr/Ms", "C.FirstName", "First Name", "C.LastName", "Last Name", "C.CompanyName", "Company",
                "C.AddressLine1", "Address Line 1", "C.AddressLine2", "Address Line 2", "C.City", "City", "C.StateProvince", "State/Province",
                "C.ZipCode", "Zip Code", "C.Country", "Country", "C.Phone1", "Phone 1", "C.Phone2", "Phone 2", "C.EmailAddress", "E-mail",
                "C.NameAndAddress", "Name and Address" } },
            { "FieldListUser", new[] { "UC.Name", "User Name", "UC.UserId", "User ID", "UC.schrxfbkEmailschrx0020Address", "User E-mail" } },
            { "FieldListOpportunity", new[] { "O.Objective", "Objective", "O.StatusName", "Status", "O.Stage", "Stage", "O.CloseDate", "Close Date" } },
            { "FieldListCSCase", new[] { "S.CaseNumber", "Case Number", "S.Subject", "Subject", "S.StatusName", "Status", "S.Deadline", "Deadline" } },
        };

        private User TokenUser(NameValueCollection q)
        {
            User user;
            foreach (string name in new[] { "token", "altoken", "LoginString" })
                if (Crm.Tokens.TryGetValue(q[name] ?? "", out user))
                    return user;
            return null;
        }

        private static byte[] Ascii(XElement e)
        {
            MemoryStream ms = new MemoryStream();
            using (XmlWriter w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = Encoding.ASCII, OmitXmlDeclaration = true }))
                e.WriteTo(w);
            return ms.ToArray();
        }

        private byte[] Merge(NameValueCollection q, byte[] body, out int status)
        {
            status = 200;
            User user = TokenUser(q);
            if (user == null)
            {
                status = 403;
                return new byte[0];
            }
            string request = q["request"], key = q["key"] ?? "", text = Encoding.UTF8.GetString(body);
            string[] fields;
            if (request == null)
                return Ascii(new XElement("AbEntries", new XElement("AbEntry", text.Split(',').Distinct()
                    .Select(f => new { f, v = FieldValue(f, key, user) }).Where(p => p.v != null).Select(p => new XAttribute(p.f, p.v)))));
            if (MergeFields.TryGetValue(request, out fields))
                return Ascii(new XElement("MergeFields", Enumerable.Range(0, fields.Length / 2)
                    .Select(i => new XElement("Field", new XAttribute("name", fields[2 * i]), new XAttribute("friendlyName", fields[2 * i + 1])))));
            switch (request.ToUpperInvariant())
            {
                case "WORDSTRINGCUSTOMIZATION":
                    return Ascii(new XElement("CustomStrings", Crm.CustomStrings.Select(s => new XElement("String", new XAttribute("ID", s.Key), new XAttribute("Value", s.Value)))));
                case "GETENVELOPEFORMAT":
                    // No envelope format is set up on this server: the add-in keeps its own.
                    return Ascii(new XElement("WordAddonConfigs"));
                case "GETCUSTOMFORMATADDRESS":
                    return Ascii(new XElement("CustomFormatAddresses", text.Split('|').Select(k => new XElement("Address", new XAttribute("Value", Address(k))))));
                case "GETDOCUMENTOPTIONS":
                    return Ascii(DocumentOptions(key, user));
                case "FULLACCESSREADACCESS":
                    return Ascii(new XElement("Accesses", Crm.Users.Select(u => new XElement("FullAccess", new XAttribute("ID", u.UserId), new XAttribute("Value", u.Name))),
                        Crm.ReadAccessLists.Select(r => new XElement("ReadAccess", new XAttribute("ID", r), new XAttribute("Value", r)))));
                case "TEMPLATELIST":
                    return Ascii(new XElement("Templates", Crm.Templates.Where(t => t.FullAccess == user.UserId || t.ReadAccess == "Public")
                        .Select(t => new XElement("Template", new XAttribute("ID", t.Key), new XAttribute("Value", t.Name), new XAttribute("Description", t.Description)))));
                case "TEMPLATEDOC":
                    Template template = Crm.Templates.FirstOrDefault(t => t.Key == key);
                    if (template != null)
                        return template.Data;
                    status = 404;
                    return new byte[0];
                case "NOTEPRINT":
                case "NOTEFAX":
                case "NOTEEMAIL":
                case "NOTELABELPRINT":
                    // The add-in sends < and > of the note as $LT40444692 and $GT40444692.
                    bool known = Crm.Entries.Any(e => e.Key == key) || Crm.Opportunities.Any(o => o.Key == key) || Crm.Cases.Any(c => c.Key == key);
                    if (known)
                        Crm.Notes.Add(new Note { Key = key, UserKey = user.Key, Type = request.Substring(4),
                            Text = (q["note"] ?? "").Replace("$LT40444692", "<").Replace("$GT40444692", ">") });
                    return Ascii(new XElement("Result", new XAttribute("Inserted", known ? 1 : 0)));
                default:
                    status = 400;
                    return Encoding.UTF8.GetBytes("Unknown request " + request);
            }
        }

        /// <summary>The value of a known merge field for the record, or null.</summary>
        private string FieldValue(string field, string key, User user)
        {
            if (!MergeFields.Values.Any(f => Array.IndexOf(f, field) % 2 == 0))
                return null;
            Opportunity opp = Crm.Opportunities.FirstOrDefault(o => o.Key == key);
            Case cs = Crm.Cases.FirstOrDefault(c => c.Key == key);
            Entry entry = Crm.Entries.FirstOrDefault(e => e.Key == (opp != null ? opp.EntryKey : cs != null ? cs.EntryKey : key));
            switch (field)
            {
                case "UC.Name": return user.Name;
                case "UC.UserId": return user.UserId;
                case "UC.schrxfbkEmailschrx0020Address": return user.Email;
                case "O.Objective": return opp == null ? null : opp.Objective;
                case "O.StatusName": return opp == null ? null : opp.StatusName;
                case "O.Stage": return opp == null ? null : opp.Stage;
                case "O.CloseDate": return opp == null ? null : opp.CloseDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case "S.CaseNumber": return cs == null ? null : cs.Number;
                case "S.Subject": return cs == null ? null : cs.Subject;
                case "S.StatusName": return cs == null ? null : cs.StatusName;
                case "S.Deadline": return cs == null ? null : cs.Deadline.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case "C.NameAndAddress": return entry == null ? null : Address(entry.Key);
                default: return entry == null ? null : entry.Field(field.Substring(2));
            }
        }

        private static string Join(string separator, params string[] parts)
        {
            return string.Join(separator, parts.Where(p => !string.IsNullOrEmpty(p)));
        }

        /// <summary>The entry's postal address, one line each: name, company of a contact, street, city, country.</summary>
        private string Address(string key)
        {
            Entry e = Crm.Entries.FirstOrDefault(x => x.Key == key);
            if (e == null)
                return "";
            Func<string, string> f = e.Field;
            return Join("\r\n", e.Type == "Company" ? e.CompanyName : Join(" ", f("MrMs"), e.FirstName, e.LastName), e.Type == "Contact" ? e.CompanyName : "",
                f("AddressLine1"), f("AddressLine2"), Join(" ", f("City"), f("StateProvince"), f("ZipCode")), f("Country"));
        }

        /// <summary>GETDOCUMENTOPTIONS: the record's name and the owners, read access and categories a document may have.</summary>
        private XElement DocumentOptions(string key, User user)
        {
            Opportunity opp = Crm.Opportunities.FirstOrDefault(o => o.Key == key);
            Case cs = Crm.Cases.FirstOrDefault(c => c.Key == key);
            Entry entry = Crm.Entries.FirstOrDefault(e => e.Key == key);
            XElement options = new XElement("DocumentOptions",
                new XAttribute("CurrentABEntry", opp != null ? opp.Objective : cs != null ? cs.Subject : entry == null ? "" : EntryName(key)),
                new XAttribute("DefaultOwner", user.UserId), new XAttribute("DefaultReadAccess", Crm.ReadAccessLists[0]),
                new XAttribute("DefaultCategory", Crm.DocumentCategories.Last()),
                new XElement("Categories", Crm.DocumentCategories.Select(c => new XElement("Option", new XAttribute("Value", c), new XAttribute("Name", c)))),
                new XElement("Owners", Crm.Users.Select(u => new XElement("Option", new XAttribute("Value", u.Name), new XAttribute("Name", u.UserId)))),
                new XElement("ReadAccess", Crm.ReadAccessLists.Select(r => new XElement("Option", new XAttribute("Value", r), new XAttribute("Name", r)))));
            if (cs != null)
                options.Add(new XAttribute("CaseNumber", cs.Number));
            if (entry != null && entry.Type == "Contact")
                options.Add(new XAttribute("CompanyName", entry.CompanyName));
            return options;
        }

        private static string Base64(XElement input, string name)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(Text(input, name)));
        }

        /// <summary>DOCUMENT: the Word document, saved to each record of SaveToKeys.</summary>
        private XElement SaveDocument(XElement input)
        {
            Document doc = new Document { Keys = input.Descendants("SaveToKey").Select(k => k.Value).ToList(), FileName = Base64(input, "FileName"),
                Name = Base64(input, "Name"), Description = Base64(input, "Description"), Owner = Base64(input, "Owner"),
                ReadAccess = Base64(input, "ReadAccess"), Category = Base64(input, "Category"), Data = Convert.FromBase64String(Text(input, "Data")) };
            if (doc.Keys.Count > 0)
                Crm.Documents.Add(doc);
            return new XElement("Result", new XAttribute("Inserted", doc.Keys.Count));
        }

        /// <summary>SAVETEMPLATE: a new template, or without a name the new content of the template TemplateKey, which its full-access user may change.</summary>
        private XElement SaveTemplate(XElement input, User user)
        {
            string key = Base64(input, "TemplateKey");
            byte[] data = Convert.FromBase64String(Text(input, "Data"));
            Template template = Crm.Templates.FirstOrDefault(t => t.Key == key && t.FullAccess == user.UserId);
            if (key.Length == 0)
                Crm.Templates.Add(template = new Template { Key = Crm.NewKey("TP"), Name = Base64(input, "Name"), Description = Base64(input, "Description"),
                    FullAccess = Base64(input, "FullAccess"), ReadAccess = Base64(input, "ReadAccess") });
            if (template != null)
            {
                template.FileName = Base64(input, "FileName");
                template.Data = data;
            }
            return new XElement("Result", new XAttribute("Inserted", template != null ? 1 : 0));
        }
    }
}
