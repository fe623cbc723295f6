/*
 * Provides a JSON-over-stream service client: it logs in to get a token, then sends requests built
 * from Operation objects. Each Execute call fills one request object with the Token, the
 * Compatibility level, each operation's content under its Name, Globalization and, when drivers
 * are set, Configuration.Drivers. If the reply reports an authentication error, Execute logs in
 * again with the stored credentials and resends. On success, each operation parses its own section
 * of the reply. The token and credentials are shared state: a password login stores both, while
 * setting a token directly clears the credentials. MX gathers case-insensitive string helpers,
 * code-path helpers and enums.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.IO;
using System.ServiceModel.Channels;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.Serialization.Json;

using QuaneTec.Client.QuaneTec.ServiceReference;
using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client.TJson;

namespace QuaneTec.Client
{
    public class QuaneTecClient : DataClient
    {
        #region Fields and Properties
        /// <summary>
        /// These credentials are kept after a successful login so Execute can log in again when the
        /// server reports an authentication error. They are cleared whenever a token is supplied
        /// directly.
        /// </summary>
        private string _db;
        private string _uid;
        private string _pwd;

        /// <summary>
        /// These go into the login request only when the vendor id is non-empty.
        /// </summary>
        private string _vendorId;
        private string _appKey;

        private string _token;

        /// <summary>
        /// These stay 0 until ValidateVersion reads them from the server.
        /// </summary>
        protected int _VersionMajorAPI;
        protected int _VersionMinorAPI;
        public int VersionMajor_API { get { return _VersionMajorAPI; } }
        public int VersionMinor_API { get { return _VersionMinorAPI; } }

        public MxEnvironment Environment { get; protected set; }

        /// <summary>
        /// These name/value pairs are sent as Configuration.Drivers, but only when the dictionary
        /// is non-empty.
        /// </summary>
        public Dictionary<string, string> Drivers { get; set; }

        public string Token
        {
            get { return _token; }
            set {
                // The setter rejects null or empty tokens and drops the stored credentials. Later
                // re-logins in Execute then run with null database, user and password.
                if (String.IsNullOrEmpty(value)) throw new Exception("QuaneTecClient, invalid token");
                _token = value;
                _db = null; _uid = null; _pwd = null;
            }
        }
        #endregion

        #region Factory
        public static QuaneTecClient Create(MxEnvironment e, string apiUrl)
        {
            var endpointAddress = new EndpointAddress(apiUrl);

            // This caps the size of a received message at 4096000 bytes, and larger responses are
            // rejected by the binding.
            var basicHttpBinding = new BasicHttpBinding() { MaxReceivedMessageSize = 4096000 };
            bool auth = false;
            if (MX.ToSysLower(apiUrl).StartsWith("https://"))
            {
                basicHttpBinding.Security.Mode = BasicHttpSecurityMode.Transport;
            }
            else if (auth)
            {
                basicHttpBinding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
            }
            else
            {
                basicHttpBinding.Security.Mode = BasicHttpSecurityMode.None;
            }
            
            // With no vendor id, the login body carries no VendorId or AppKey.
            return new QuaneTecClient(e, basicHttpBinding, endpointAddress, null,null);
        }

        public static QuaneTecClient Create(MxEnvironment e, string apiUrl, string vendorId, string applicationKey)
        {
            var endpointAddress = new EndpointAddress(apiUrl);

            var basicHttpBinding = new BasicHttpBinding() { MaxReceivedMessageSize = 4096000 };
            bool auth = false;
            if (MX.ToSysLower(apiUrl).StartsWith("https://"))
            {
                basicHttpBinding.Security.Mode = BasicHttpSecurityMode.Transport;
            }
            else if (auth)
            {
                basicHttpBinding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
            }
            else
            {
                basicHttpBinding.Security.Mode = BasicHttpSecurityMode.None;
            }

            return new QuaneTecClient(e, basicHttpBinding, endpointAddress, vendorId, applicationKey);
        }
        #endregion

        /// <summary>
        /// This is the number of resends after an authentication error. With 2, Execute sends the
        /// request at most three times.
        /// </summary>
        public int AuthRetry = 2;

        /// <summary>
        /// Every constructor starts with no token, no credentials and version 0, so Authenticate or
        /// the Token setter must run before requests carry a token.
        /// </summary>
        public QuaneTecClient(MxEnvironment e, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress address) : base(binding, address)
        {
            this.Environment = e;
            this.Drivers = new Dictionary<string, string>(64);
            this._vendorId = null;
            this._appKey = null;
            this._db = null; this._uid = null; this._pwd = null;
            this._token = null;
            this._VersionMajorAPI = this._VersionMinorAPI = 0;
        }

        public QuaneTecClient(MxEnvironment e, string endpointConfigName, System.ServiceModel.EndpointAddress address) : base(endpointConfigName, address)
        {
            this.Environment = e;
            this.Drivers = new Dictionary<string, string>(64);
            this._vendorId = null;
            this._appKey = null;
            this._db = null; this._uid = null; this._pwd = null;
            this._token = null;
            this._VersionMajorAPI = this._VersionMinorAPI = 0;
        }

        public QuaneTecClient(MxEnvironment e, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress address, string vendorId, string applicationKey) : base(binding, address)
        {
            this.Environment = e;
            this.Drivers = new Dictionary<string, string>(64);
            this._vendorId = vendorId;
            this._appKey = applicationKey;
            this._db = null; this._uid = null; this._pwd = null;
            this._token = null;
            this._VersionMajorAPI = this._VersionMinorAPI = 0;
        }

        public bool Authenticate(string db)
        {
            // Logs in to the database with empty user id and password.
            return Authenticate(db, "", "");
        }

        /// <summary>
        /// Authenticates the client using the default authentication method provided by the service.
        /// </summary>
        /// <param name="db">The database name.</param>
        /// <param name="uid">User ID.</param>
        /// <param name="pwd">Password.</param>
        /// <returns>True if success, false otherwise.</returns>
        public bool Authenticate(string db, string uid, string pwd)
        {
            try
            {
                // The body looks like {"VendorId":..., "AppKey":..., "Database":db, "UID":uid,
                // "Password":pwd}, and the first two appear only when a vendor id exists.
                JObject auth = new JObject();
                if (!string.IsNullOrEmpty(_vendorId))
                {
                    auth.Add("VendorId", _vendorId);
                    auth.Add("AppKey", _appKey);
                }
                auth.Add("Database", db);
                auth.Add("UID", uid);
                auth.Add("Password", pwd);
                string req = auth.ToString();

                // The reply must hold an integer Code and a Data.Token. Any exception, whether
                // transport, parse or a missing Data, returns false and leaves the previous token
                // and credentials untouched.
                JToken jtres = JToken.Parse(new StreamReader(Authenticate(new MemoryStream(Encoding.UTF8.GetBytes(req)))).ReadToEnd() );
                int code = jtres.Value<int>("Code");
                if (code != 0) { return false; }
     
                if (string.IsNullOrEmpty(jtres["Data"].Value<string>("Token"))) { return false; }
                _token = jtres["Data"].Value<string>("Token");
                // Credentials are stored only on success, for the re-login step in Execute.
                _db = db; _uid = uid; _pwd = pwd;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// With validate false, any non-empty token is accepted without a server call.
        /// </summary>
        public bool Authenticate(string token, bool validate)
        {
            if (string.IsNullOrEmpty(token)) return false;
            if (validate && !ValidateToken(token)) return false;

            this._token = token;
            _db = null; _uid = null; _pwd = null;

            return true;
        }

        public bool ValidateToken(string token)
        {
            try
            {
                if (string.IsNullOrEmpty(token)) { return false; }

                // The body is {"Token": token}, and a Code of 0 in the reply means the token is
                // valid.
                var jtoken = new JObject(new JProperty("Token",token));
                string res = new StreamReader(TokenValid(new MemoryStream(Encoding.UTF8.GetBytes(jtoken.ToString())))).ReadToEnd();
                JToken jtres = JToken.Parse(res);
                int code = jtres.Value<int>("Code");
                if (code != 0) { return false; }
            }
            catch (Exception)
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// Transport or parse errors here are not caught and reach the caller.
        /// </summary>
        public bool ValidateVersion()
        {
            string req = new JObject().ToString();
            JToken jtres = JToken.Parse(new StreamReader(GetSystemInfo(new MemoryStream(Encoding.UTF8.GetBytes(req)))).ReadToEnd());
            int code = jtres.Value<int>("Code");
            if (code != 0) { return false; }
            // The version is stored even when it is rejected. For example, 2.5 returns true, while
            // 3.0 stores 3 and 0 and returns false.
            _VersionMajorAPI = jtres["Data"].Value<int>("VersionMajor");
            _VersionMinorAPI = jtres["Data"].Value<int>("VersionMinor");


            if (VersionMajor_API != 2) // V2.x only
            {
                return false;
            }

            return true;
        }


        public void GetSessionInfo()
        {
            // { Token:$!TOKEN, AddressBook:{UDBID:1,Name:1,DisplayValue:1}, User:{Key:{UID:1},DisplayName:1} }";
            string req = string.Format(@"{{
                    ""Token"": ""{0}"",
                    ""AddressBook"":{{
                        ""UDBID"":1, ""Name"":1, ""DisplayValue"":1
                    }},
                    ""User"": {{
                        ""Key"": {{""UID"":1}}, ""DisplayName"":1
                    }}
                }}", Token);
            // The request is built as text, with doubled braces escaping the JSON braces and the
            // current token inserted verbatim.
            string res = new StreamReader(GetSessionInfo(new MemoryStream(Encoding.UTF8.GetBytes(req)))).ReadToEnd();
        }

        /// <summary>
        /// Any service operation that takes a request stream and returns a response stream, such as
        /// SchemaRead, fits here.
        /// </summary>
        public delegate Stream ServiceFn(Stream s);
        /// <summary>
        /// Encodes the request as UTF-8 and returns the whole response as text.
        /// </summary>
        public string Execute(ServiceFn fn, string request)
        {
            Stream sin = new MemoryStream(Encoding.UTF8.GetBytes(request));
            return new StreamReader(fn(sin)).ReadToEnd();
        }

        /// <summary>
        /// StatusCode and Message from the execution
        /// </summary>
        public class Result
        {
            public int Code { get; protected set; }
            public List<Info> Msg { get; protected set; }

            public struct Info
            {
                public int ErrorCode;
                public string Message;
                public string Trace;
            }

            /// <summary>
            /// Each message may be a plain string, which sets only Message, or an object mapped by
            /// name onto ErrorCode, Message and Trace. For example, ["x",
            /// {"ErrorCode":5,"Message":"y"}] gives two entries, and a null msgs gives an empty
            /// list.
            /// </summary>
            public Result(int code, JArray msgs)
            {
                Code = code;
                if (Msg == null) Msg = new List<Info>();
                if (msgs != null)
                {
                    foreach (JToken jtMsg in msgs)
                    {
                        if (jtMsg.Type == JTokenType.String)
                        {
                            Msg.Add(new Info() { Message = jtMsg.ToObject<string>()});
                        }
                        else
                        {
                            Msg.Add(jtMsg.ToObject<Info>());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Execute requests other than read (like read aggregate and update operations)
        /// </summary>
        public Result Execute(ServiceFn fn, params Operation[] ee)
        {
            Result result = null;
            JObject jreq = new JObject();
            JObject jresp = null;
            AddTokenTo(jreq);
            AddCompatibilityTo(jreq);

            // Each operation's JSON goes under its Name. Two operations with the same Name make
            // JObject.Add throw.
            foreach (var e in ee) AddContentTo(jreq, e);
            AddGlobalizationTo(jreq);
            if (Drivers.Count() > 0) AddConfigurationTo(jreq);

            // If the Code is 0, the loop stops. Any other non-auth code returns at once without
            // parsing the operations. An authentication error that persists through all
            // AuthRetry+1 sends ends in InvalidProgramException("Auth").
            for (int retry = 0; retry <= AuthRetry; retry++)
            {
                jresp = Execute(fn, jreq);
                result = new Result(jresp["Code"].ToObject<int>(), jresp["Msg"] as JArray);
                if (result.Code == 0) break;
                if (result.Code == (int)ErrorCode.Authentication)
                {
                    // A successful re-login swaps the token inside the same request object. A
                    // failed one resends with the old token, and that still uses up a retry.
                    if (Authenticate(_db, _uid, _pwd))
                    {
                        jreq["Token"] = _token;
                    }
                }
                else
                {
                    return result;
                }
            }

            if (result.Code == (int)ErrorCode.Authentication)
                throw new InvalidProgramException("Auth");

            // This runs only on success. Each operation parses the reply property under its Name,
            // and a missing property hands it a null token.
            foreach (var e in ee)
            {
                e.ParseJson(jresp[e.Name]);
            }

            return result;
        }

        /// <summary>
        /// DateParseHandling.None keeps date-like strings as strings instead of DateTime, so
        /// operations see the server's exact text. The using blocks dispose every stream.
        /// </summary>
        protected JObject Execute(ServiceFn fn, JObject jrequest)
        {
            string req = jrequest.ToString();
            JObject jresp = null;
            using (var m1 = new MemoryStream(Encoding.UTF8.GetBytes(req)))
            using (var sr = fn(m1))
            using (var r1 = new StreamReader(sr))
            using (var reader = new JsonTextReader(r1) { DateParseHandling = Newtonsoft.Json.DateParseHandling.None } )
            {
                jresp = JObject.Load(reader);
            }
            return jresp;
        }

        /// <summary>
        /// Gets (or augments) the schema information for an environment (or a sub environment (represented by Source))
        /// </summary>
        public bool ReadSchema(MxMultiValueSchema sch, Clause q, Scope scp = null)
        {
            // With no scope given, a default set is used. A caller's scope is modified in place,
            // gaining key and type if they are missing.
            Scope scope;
            if (scp == null) scope = new Scope(new string[] { "key", "type", "AppliesTo", "Attributes" });
            else
            {
                scope = scp;
                if (!scope.Contains("key")) scope.Add("key");
                if (!scope.Contains("type")) scope.Add("type");
            }

            var sse = new SchemaEntrySchema(sch.Environment, new FieldCode("/Schema"));
            sse.CreateProperties(scope);
            var reqSch = new SchemaEntryReadOperation(new SchemaEntryTransformer(sse), sse, scope, q);
            // Execute can still throw here when authentication keeps failing. Other non-zero codes
            // return false.
            var res = Execute(SchemaRead, reqSch);
            if (res.Code != 0) return false;

            // Each entry's key and type properties are read, which is why the scope above ensures
            // them, and then the entry is added to sch.
            foreach (var se in reqSch.GetData())
            {
                string msg = string.Format(" Code:{0}, Type:{1}", se.Property<MxString>("key").Value, se.Property<MxString>("type").Value);
                sch.AddProperty(se);
            }
            return true;
        }

        /// <summary>
        /// Read a set of SchemaEntry (a set of pairs />/Schema/<code,schemaentry>)
        /// </summary>
        /// <param name="e">environment</param>
        /// <param name="scope">properties to fill, used to filter the Schema.Response </param>
        /// <param name="q">query</param>
        public IEnumerable<SchemaEntry> ReadSchema(MxEnvironment e, Scope scope, Clause q)
        {
            // Unlike the other overload, this one uses the scope as given and returns null on a
            // non-zero code.
            var sse = new SchemaEntrySchema(e, new FieldCode("/Schema"));
            sse.CreateProperties(scope);
            var reqSch = new SchemaEntryReadOperation(new SchemaEntryTransformer(sse), sse, scope, q);
            var res = Execute(SchemaRead, reqSch);
            if (res.Code != 0) return null;
            return reqSch.GetData();
        }

        protected void AddTokenTo(JObject to)
        {
            // Before any login, Token is null and goes out as JSON null.
            to.Add("Token", Token);
        }

        protected void AddCompatibilityTo(JObject to)
        {
            // Compatibility.None leaves the property out. Any other level is sent as its numeric
            // enum value.
            if (Environment.CompatibilityLevel == Compatibility.None) return;
            to.Add("Compatibility", Json.Int32To((int)Environment.CompatibilityLevel));
        }

        protected void AddContentTo(JObject to, Operation e)
        {
            to.Add(e.Name, e.BuildJson());
        }

        protected void AddGlobalizationTo(JObject to)
        {
            JObject jType = null;
            jType = new JObject();
            // For the default context under an en-US thread, this yields
            // {"Culture":"en-US","TimeZone":null,"TimeZoneDesignator":true}.
            jType.Add("Culture", Json.StringTo(Environment.DateTimeContext.CultureId));
            jType.Add("TimeZone", Json.StringTo(Environment.DateTimeContext.TimeZoneId));
            jType.Add("TimeZoneDesignator", Json.BooleanTo(Environment.DateTimeContext.TimeZoneDesignator));
            to.Add("Globalization", jType);
        }

        protected void AddConfigurationTo(JObject to)
        {
            JObject jDrivers = new JObject();
            JObject jConfig = new JObject();
            // The entries are copied in the dictionary's enumeration order.
            foreach (var k in Drivers)
            {
                jDrivers.Add(k.Key, k.Value);
            }
            jConfig.Add("Drivers", jDrivers);
            to.Add("Configuration", jConfig);
        }
    }

    public static class MX
    {
        /// <summary> The levels as files of another client version name them. </summary>
        public static class CompatibilityLevel
        {
            public const Compatibility L2P9 = Compatibility.L2P9;
        }

		public class CaselessSysComparer : IEqualityComparer<string>
        {
            public bool Equals(string x, string y)
            {
                return CaselessSysEqual(x, y);
            }

            public int GetHashCode(string x)
            {
                // Hashes the invariant upper-case form so that strings differing only in letter
                // case hash alike. A null x throws.
                return x.ToUpperInvariant().GetHashCode();
            }
        }

        public static int CaselessSysCompare(string s1, string s2)
        {
            return String.Compare(s1, s2, StringComparison.OrdinalIgnoreCase);
        }

        public static bool CaselessSysEqual(string s1, string s2)
        {

            return CaselessSysCompare(s1, s2) == 0;
        }

        public static bool CaselessSysEqual(string s1, params string[] s)
        {
            // Returns true if s1 equals any of s ignoring case. An empty s gives false.
            return s.Any(s2 => CaselessSysEqual(s1, s2));
        }

        public static string ToSysLower(string s)
        {
            return s.ToLowerInvariant();
        }

        public static bool StartWith(string s, string match)
        {
            // A null or empty s gives false before any comparison.
            if (string.IsNullOrEmpty(s)) { return false; }

            return s.StartsWith(match, StringComparison.OrdinalIgnoreCase);
        }

        public static bool EndWith(string s, string match)
        {
            if (string.IsNullOrEmpty(s)) { return false; }

            return s.EndsWith(match, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// EntityType define the origin of a database. 
        /// </summary>
        public enum EntityType
        {
            /// <summary>
            /// AbEntry shares value 1 with AddressBook, so a value of 1 cannot tell them apart.
            /// </summary>
            Unknown = 0,
            AddressBook = 1,
            AbEntry = AddressBook,
            Opportunity = 2,
            Campaign = 3,
            User = 4,
            CustomerService = 5,
            KnowledgeBase = 6,

            Order = 7,
            OrderItem = 8,
            DefaultEntry = 9,
            Appointment = 10,
            ActionPlan = 11,
            EmailTemplate = 12,
            ProductSetup = 13,
            Product = 14,
            Task = 15,
            Import = 16,
            ImportTemplate = 17,
            EmailMessage = 18,
            Lead = 19,

            CustomTable = 100,
            CustomChildTable = 101,

            Udf = 1000,

            CompanyLibFolder = 1001,
            KeyFieldList = 1002,
            ColumnSetup = 1003,
            KeyFieldDefinition = 1004,

            AuditLog = 50,
            Territory = 51,
            EmailProfile = 52,
            Folder = 53,
            SearchCatalog = 54,
            Location = 55,
            Resource = 56,
            Event = 57,
            NotificationSetup = 58,
            NotificationMessage = 59,
            NotificationTarget = 60,
            ConfigurationSetting = 61,
            Address = 63,
            FavoriteList = 64,
            Customization = 65,

            Note = 1005,
            Document = 1006,
            SalesProcess = 1007,
            SalesStage = 1008,
            SalesTeam = 1009,
            WidgetConfig = 1010,
            WidgetLayout = 1011,
            RecentEntry = 1012,
            Attachment = 1013,
            RelatedEntry = 1014,
            ProcessSetup = 1015,
            ProcessStageSetup = 1016,
            Process = 1017,
            ProcessStage = 1018,
            FieldMapping = 1019,
            Link = 1020,
        CustomizationString = 1021,
        CustomizationLink = 1022,

            RecurringPattern = 10001
        }

        public enum LOG
        {
            Default = 0,
            Debug = 1,
            Value = 2
        }

        /// <summary>
        /// Splits v into a leading table part, which is returned, and the rest, which is written
        /// back to v. For example, "Fld/1020/Comment" returns "Fld" and leaves v as "1020/Comment".
        /// A single segment such as "Comment" returns "Comment" and sets v to null.
        /// </summary>
        public static string ParseScode(ref string v, string entityName = null)
        {
            if (entityName != null)
            {
                // Drops everything up to and including the entity name and a slash. For example,
                // with entityName "Ab", "Ab/Fld/x" becomes "Fld/x".
                int entityNameIdx = v.IndexOf(entityName + "/", StringComparison.OrdinalIgnoreCase);
                if (entityNameIdx >= 0)
                {
                    v = v.Substring(entityNameIdx + entityName.Length);
                    if (v.StartsWith("/")) v = v.Substring(1);
                }
            }

            bool bUdf = v.StartsWith("Udf/", StringComparison.OrdinalIgnoreCase);

            bool bUdfWithName = false;
            // Only the exact-case "Udf/$NAME" prefix is checked. The text between "Udf/$NAME(" (10
            // characters) and the next ")" is tested for a slash.
            if (bUdf && v.StartsWith("Udf/$NAME"))
            {
                int par = v.IndexOf("Udf/$NAME(") + 10;
                int parEnd = v.IndexOf(')', par);
                bUdfWithName = v.Substring(par, parEnd - par).Contains('/');
            }

            // The split count keeps the tail intact: 2 parts normally, 3 for Udf, and 4 for a
            // $NAME containing a slash. RemoveEmptyEntries drops empty segments.
            var f = v.Split(new char[] { '/' }, bUdf && bUdfWithName ? 4 : bUdf ? 3 : 2, StringSplitOptions.RemoveEmptyEntries);
            string tb;

            // "Udf/Table/Field" returns "Udf/Table" with v "Field". "Udf/$NAME(A/B)/X" splits into
            // Udf, $NAME(A, B) and X, so it returns "Udf/$NAME(A/B)" with v "X".
            if (f.Length > 3 && bUdfWithName) { tb = f[0] + "/" + f[1] + "/" + f[2]; v = f[3]; }
            else if (f.Length > 2 && !bUdfWithName) { tb = f[0] + "/" + f[1]; v = f[2]; }
            else if (f.Length > 1 && !bUdf) { tb = f[0]; v = f[1]; }
            else { tb = v; v = null; }
            
            return tb;
        }

        /// <summary>
        /// Removes base from fcode if it's there, otherwise fcode.
        /// </summary>
        public static string GetRelative(string fcode, string sbase)
        {
            // The match may sit anywhere in fcode, not only at its start, and letter case is
            // ignored.
            int si = fcode.IndexOf(sbase, StringComparison.OrdinalIgnoreCase);

            if (si < 0)	return fcode;

            // One character past the match is skipped as a separator. For example, fcode
            // "Fld/1020/Comment" with sbase "Fld/1020" gives "Comment", while fcode "Fld/1020"
            // gives null.
            int ei= si + sbase.Length + 1;
            if (ei >= fcode.Length) return null;

            fcode = fcode.Substring(ei);

            if (fcode.StartsWith("/")) return fcode.Substring(1);
            return fcode;
        }

        /// <summary>
        /// Builds a scode with pcode and scode. Examples:
        /// BuildScode(Fld/1020, Comment) : "Fld/1020/Comment"
        /// BuildScode(null, Comment) : "Comment"
        /// BuildScode("", Comment) : "Comment"
        /// </summary>
        public static string BuildScode(string pcode, params string[] scodes)
        {
            if (string.IsNullOrEmpty(pcode))
            {
                return string.Join("/", scodes);
            }

            // A non-empty pcode is joined in front. With no scodes, "Fld" becomes "Fld/".
            return string.Join("/", pcode, string.Join("/", scodes));
        }
    }
}
