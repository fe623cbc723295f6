// Stand-in for the remote data web service (QuaneTec/Data.svc); not the real service. What it keeps: databases
// with their users, sign-in tokens, schema entries, records and uploaded document files, all in one JSON tree
// (optionally saved to a file), and the service's JSON operations on them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuaneTecDataService
{
    public class DataStore
    {
        // The Code of a reply: 0 is success; the client signs in again on Authentication.
        public const int Ok = 0, Unsuccessful = -1, Authentication = -2, QueryError = -4, DataError = -6;

        static readonly string[] Reserved = { "Token", "Compatibility", "Globalization", "Configuration" };
        static readonly string[] Verbs = { "CreateOrUpdate", "Create", "Read", "Update", "Delete" };

        class Session { public string Database; public string Uid; public DateTime Expires; }

        readonly object sync = new object();
        readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        readonly JObject root;
        readonly string saveFile;

        /// <summary> How long a token stays valid after sign-in. </summary>
        public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromMinutes(30);

        /// <summary> Loads the data file; with persist, every change is written back to it. </summary>
        public DataStore(string dataFile, bool persist = false)
        {
            root = Parse(File.ReadAllText(dataFile));
            saveFile = persist ? dataFile : null;
        }

        /// <summary> Ends every session, as the service does when tokens time out. </summary>
        public void ExpireTokens()
        {
            lock (sync) foreach (var s in sessions.Values) s.Expires = DateTime.MinValue;
        }

        /// <summary> Answers one request of the JSON protocol: operation is the IData operation name. </summary>
        public string Handle(string operation, string request)
        {
            JObject req = Parse(request), res;
            lock (sync)
            {
                try { res = Dispatch(operation, req); }
                catch (ServiceError e) { res = Reply(e.Code, e.Message); }
            }
            return res.ToString(Formatting.None);
        }

        JObject Dispatch(string operation, JObject req)
        {
            switch (operation)
            {
                case "Authenticate": return SignIn(req);
                case "TokenValid": return Reply(GetSession(req) != null ? Ok : Authentication, null);
                case "GetSystemInfo":
                    return Reply(Ok, null, "Data", new JObject(new JProperty("VersionMajor", root["VersionMajor"]), new JProperty("VersionMinor", root["VersionMinor"])));
            }
            var session = GetSession(req);
            if (session == null) return Reply(Authentication, "The token is not valid or has expired.");
            var db = Database(session.Database);
            if (operation == "GetSessionInfo")
            {
                var user = User(db, session.Uid);
                return Reply(Ok, null, "Data", new JObject(
                    new JProperty("AddressBook", new JObject(new JProperty("Name", session.Database), new JProperty("DisplayValue", session.Database))),
                    new JProperty("User", new JObject(new JProperty("Key", new JObject(new JProperty("UID", user["UID"]))), new JProperty("DisplayName", user["DisplayName"])))));
            }
            if (operation.EndsWith("GetFieldOptions", StringComparison.Ordinal)) return FieldOptions(db, req);
            var verb = Verbs.FirstOrDefault(v => operation.EndsWith(v, StringComparison.Ordinal));
            if (verb == null) throw new ServiceError(Unsuccessful, "Operation not supported by this service: " + operation);

            var reply = Reply(Ok, null);
            bool changed = false;
            foreach (var op in req.Properties().Where(p => !Reserved.Contains(p.Name, StringComparer.OrdinalIgnoreCase)).ToList())
            {
                var body = op.Value as JObject ?? new JObject();
                if (verb == "Read") reply.Add(op.Name, new JObject(new JProperty("Data", Read(db, op.Name, body))));
                else
                {
                    if (op.Name == "Schema") throw new ServiceError(Unsuccessful, "The schema is read-only here.");
                    reply.Add(op.Name, new JObject(new JProperty("Data", Save(db, op.Name, verb, body["Data"] as JObject))));
                    changed = true;
                }
            }
            if (changed && saveFile != null) File.WriteAllText(saveFile, root.ToString());
            return reply;
        }

        /// <summary> The option lists of the fields named in Options, from the "Options" of their schema entries. </summary>
        JObject FieldOptions(JObject db, JObject req)
        {
            var reply = Reply(Ok, null);
            foreach (var op in req.Properties().Where(p => !Reserved.Contains(p.Name, StringComparer.OrdinalIgnoreCase)).ToList())
            {
                var data = new JObject();
                foreach (var f in ((op.Value as JObject)?["Options"] as JObject ?? new JObject()).Properties())
                {
                    var entry = ((JArray)db["Schema"]).OfType<JObject>().FirstOrDefault(e => Same((string)Get(e, "Key"), "/" + op.Name + "/" + f.Name));
                    data.Add(f.Name, (entry == null ? null : Get(entry, "Options"))?.DeepClone() ?? new JArray());
                }
                reply.Add(op.Name, new JObject(new JProperty("Data", data)));
            }
            return reply;
        }

        JObject SignIn(JObject req)
        {
            var db = (JObject)((JObject)root["Databases"]).Properties().FirstOrDefault(p => Same(p.Name, (string)req["Database"]))?.Value;
            var user = db == null ? null : User(db, (string)req["UID"]);
            if (user == null || (string)user["Password"] != ((string)req["Password"] ?? ""))
                return Reply(Authentication, "Sign-in refused: unknown database, user or password.");
            var token = Guid.NewGuid().ToString("N");
            sessions[token] = new Session { Database = (string)req["Database"], Uid = (string)user["UID"], Expires = DateTime.UtcNow + TokenLifetime };
            return Reply(Ok, null, "Data", new JObject(new JProperty("Token", token)));
        }

        Session GetSession(JObject req)
        {
            Session s;
            var token = (string)req["Token"];
            if (token == null || !sessions.TryGetValue(token, out s)) return null;
            if (s.Expires < DateTime.UtcNow) { sessions.Remove(token); return null; }
            return s;
        }

        JObject Database(string name)
        {
            return (JObject)((JObject)root["Databases"]).Properties().First(p => Same(p.Name, name)).Value;
        }

        static JObject User(JObject db, string uid)
        {
            return ((JArray)db["Users"]).OfType<JObject>().FirstOrDefault(u => Same((string)u["UID"], uid));
        }

        static JArray Records(JObject db, string entity)
        {
            if (entity == "Schema") return (JArray)db["Schema"];
            var all = (JObject)(db["Records"] ?? (db["Records"] = new JObject()));
            var p = all.Properties().FirstOrDefault(x => Same(x.Name, entity));
            if (p == null) all.Add(p = new JProperty(entity, new JArray()));
            return (JArray)p.Value;
        }

        JArray Read(JObject db, string entity, JObject body)
        {
            var fields = body.SelectToken("Scope.Fields") as JObject;
            var query = body.SelectToken("Criteria.SearchQuery");
            var result = new JArray();
            foreach (JObject rec in Records(db, entity))
            {
                if (!Criteria.Matches(query, rec)) continue;
                var o = Project(rec, fields);
                if (Same(entity, "Document") && fields != null)
                {
                    var url = fields.Properties().FirstOrDefault(p => Same(p.Name, "downloadUrl"));
                    var file = Files(db).OfType<JObject>().LastOrDefault(f => (string)f["Key"] == (string)Get(rec, "Key"));
                    if (url != null && file != null) o[url.Name] = "Download/" + (string)file["Id"];
                }
                result.Add(o);
            }
            return result;
        }

        JObject Save(JObject db, string entity, string verb, JObject data)
        {
            if (data == null) throw new ServiceError(DataError, "No Data to save.");
            var records = Records(db, entity);
            var key = (string)Get(data, "Key");
            var rec = key == null ? null : records.OfType<JObject>().FirstOrDefault(r => (string)Get(r, "Key") == key);
            if (verb == "CreateOrUpdate") verb = rec != null ? "Update" : "Create";
            if (verb != "Create" && rec == null) throw new ServiceError(DataError, string.Format("{0} not found: {1}", entity, key));

            if (verb == "Delete")
            {
                rec.Remove();
                foreach (var f in Files(db).Where(f => (string)f["Key"] == key).ToList()) f.Remove();
                return new JObject(new JProperty("Key", key));
            }
            if (verb == "Create")
            {
                rec = new JObject();
                records.Add(rec);
                var id = (int)db["NextId"] + 1;
                db["NextId"] = id;
                // A key that the client builds itself (e.g. a configuration setting's) is kept.
                rec["Key"] = key ?? NewKey(db, entity, data, id);
            }
            foreach (var p in data.Properties().Where(p => !Same(p.Name, "Key")))
            {
                var old = rec.Properties().FirstOrDefault(x => Same(x.Name, p.Name));
                if (old != null) old.Value = p.Value.DeepClone(); else rec.Add(p.Name, p.Value.DeepClone());
            }
            // The reply carries the saved fields and the key, which the client reads back into its object.
            var reply = new JObject(new JProperty(data.Properties().FirstOrDefault(p => Same(p.Name, "Key"))?.Name ?? "Key", rec["Key"]));
            foreach (var p in data.Properties().Where(p => !Same(p.Name, "Key"))) reply.Add(p.Name, Get(rec, p.Name).DeepClone());
            return reply;
        }

        /// <summary>
        /// Builds a key from the database's template for the entity, e.g. "Note\t{id}" or "{Type}\t{id}\t0",
        /// packed as the Base64 of its UTF-8 text.
        /// </summary>
        static string NewKey(JObject db, string entity, JObject data, int id)
        {
            var template = (string)((JObject)db["Keys"]).Properties().FirstOrDefault(p => Same(p.Name, entity))?.Value ?? entity + "\t{id}";
            var text = System.Text.RegularExpressions.Regex.Replace(template, @"\{(\w+)\}",
                m => m.Groups[1].Value == "id" ? id.ToString() : (string)Get(data, m.Groups[1].Value) ?? "");
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        static JArray Files(JObject db)
        {
            return (JArray)(db["Files"] ?? (db["Files"] = new JArray()));
        }

        /// <summary> Keeps the file of a document record; false without a valid token or such a document. </summary>
        public bool Upload(string token, string key, string fileName, byte[] content)
        {
            lock (sync)
            {
                var s = GetSession(new JObject(new JProperty("Token", token)));
                if (s == null) return false;
                var db = Database(s.Database);
                if (!Records(db, "Document").OfType<JObject>().Any(r => (string)Get(r, "Key") == key)) return false;
                var id = (int)db["NextId"] + 1;
                db["NextId"] = id;
                Files(db).Add(new JObject(new JProperty("Id", id), new JProperty("Key", key), new JProperty("Name", fileName), new JProperty("Content", Convert.ToBase64String(content))));
                if (saveFile != null) File.WriteAllText(saveFile, root.ToString());
                return true;
            }
        }

        /// <summary> The file that a document's downloadUrl names, or null. </summary>
        public byte[] Download(int id, out string fileName)
        {
            lock (sync)
            {
                var f = ((JObject)root["Databases"]).Properties().SelectMany(p => Files((JObject)p.Value)).OfType<JObject>().FirstOrDefault(x => (int)x["Id"] == id);
                fileName = (string)f?["Name"];
                return f == null ? null : Convert.FromBase64String((string)f["Content"]);
            }
        }

        /// <summary> The requested fields of a record; a field with sub-fields is projected in turn. </summary>
        static JObject Project(JObject rec, JObject fields)
        {
            if (fields == null) return (JObject)rec.DeepClone();
            var o = new JObject();
            foreach (var f in fields.Properties())
            {
                var v = Get(rec, f.Name);
                if (v == null) continue;
                if (f.Value is JObject sub && v is JObject vo) o.Add(f.Name, Project(vo, sub));
                else if (f.Value is JObject sub2 && v is JArray va) o.Add(f.Name, new JArray(va.Select(x => x is JObject xo ? Project(xo, sub2) : x.DeepClone())));
                else o.Add(f.Name, v.DeepClone());
            }
            return o;
        }

        /// <summary> Parses JSON keeping dates as the text that was sent. </summary>
        static JObject Parse(string json)
        {
            using (var r = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                return JObject.Load(r);
        }

        internal static JToken Get(JObject o, string name)
        {
            return o.GetValue(name, StringComparison.OrdinalIgnoreCase);
        }

        internal static bool Same(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        static JObject Reply(int code, string msg, string name = null, JToken data = null)
        {
            var o = new JObject(new JProperty("Code", code), new JProperty("Msg", msg == null ? new JArray() : new JArray(msg)));
            if (name != null) o.Add(name, data);
            return o;
        }
    }

    /// <summary> A refused request: its Code and message go back in the reply. </summary>
    public class ServiceError : Exception
    {
        public int Code { get; private set; }
        public ServiceError(int code, string message) : base(message) { Code = code; }
    }
}
