/*
 * Sends notification events through the service bus to a DataService over HTTP and checks what it
 * stored. The test starts the service on a free port, takes a token from its store, starts the
 * controller host and publishes four events. It then halts the host and reads the stored
 * notification records and e-mails straight from the store. Log keeps only error messages, in
 * order, so the test can match them exactly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using QuaneTecDataService;
using Valraria.ServiceBus.Controller;
using Valraria.ServiceBus.Interface;
using Valraria.ServiceBus.Tests;
using Xunit;

namespace Valraria.Notification.WebFormatter.Tests
{
    class Log : ILogging
    {
        public readonly List<string> Errors = new List<string>();
        public LogLevel Verbosity { get; set; }
        public void Debug(string m, string x = null, string r = null) { }
        public void Info(string m, string x = null, string r = null) { }
        public void Warn(string m, string x = null, string r = null) { }
        public void Error(string m, string x = null, string r = null) { Errors.Add(m); }
        public void Fatal(string m, string x = null, string r = null) { }
    }

    public class WebFormatterTests
    {
        /// <summary>
        /// Every event shares entry key 42, setup key 7 and the same subject, body and web URL;
        /// only the target, entity type and recipients vary.
        /// </summary>
        static Dictionary<string, object> Event(int target, int entityType, object recipients)
        {
            return new Dictionary<string, object> {
                { "Recipients", recipients }, { "SetupKey", 7 }, { "EntityType", entityType }, { "EntryKeyID", "42" },
                { "EntryKeyNumber", 0 }, { "TargetKey", target }, { "Subject", "Deal won" }, { "Body", "It closed." },
                { "WEB_URL", "http://crm.example/web" } };
        }

        [Fact]
        public void NotificationEventsBecomeRecordsAndStoredEmailsThroughTheBus()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var store = new DataStore(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users.json"));
            using (var service = new DataService(store, port))
            {
                service.Start();
                // The token is taken from the store directly, not over HTTP, and is then sent with
                // each event as API_token.
                string token = (string)JObject.Parse(store.Handle("Authenticate", "{\"Database\":\"Demo\",\"UID\":\"ADMIN\",\"Password\":\"admin\"}"))["Data"]["Token"];
                var host = new Host();
                host.Start();
                Assert.True(Publisher.Started.WaitOne(TimeSpan.FromSeconds(30)), "the plug-ins were not loaded");

                var log = new Log();
                // Each event gets the running service's URL, the token and the one shared log, so
                // errors from all four events land in a single list.
                Func<Dictionary<string, object>, TestMessage> publish = p =>
                {
                    var e = new TestMessage { Message = "NotificationEvent", DBID = "Demo", API_URL = service.ServiceUrl, API_token = token, Logging = log, ExtendedProperties = p };
                    Publisher.Bus.Event(e);
                    return e;
                };
                // NOMAIL, which the logged error shows has no e-mail address, is listed beside
                // RNS.
                publish(Event(60000, 2, new List<string> { "RNS", "NOMAIL" }));
                publish(Event(60001, 2, new List<string> { "RNS", "NOMAIL" }));
                publish(Event(60002, 2, new List<string> { "RNS" }));            // no such target: dropped
                publish(Event(60000, 2, new[] { "RNS" }));                        // recipients not a List<string>
                host.Halt();

                JObject stored = JObject.Parse(store.Handle("NotificationMessageRead", "{\"Token\":\"" + token + "\",\"NotificationMessage\":{},\"EmailMessage\":{}}"));
                var records = stored["NotificationMessage"]["Data"];
                // Two records only: the dropped event and the malformed one add none.
                Assert.Equal(2, records.Count());
                Assert.All(records, r => Assert.Equal("42", (string)r["EntryKey"]["ID"]));
                Assert.All(records, r => Assert.Equal(2, (int)r["EntryKey"]["EntityType"]));

                // one e-mail, to the recipient who has an address, linking to the opportunity
                var email = (JObject)stored["EmailMessage"]["Data"].Single();
                Assert.Contains("rns@example.com", (string)email["To"][0]);
                Assert.Equal("Deal won", (string)email["Subject"]);
                // The body is the event's Body, a blank line, then WEB_URL with ab set to the
                // database and ssopp set to the escaped EQ filter on OpportunityId 42; for
                // example, each quote becomes %22 and each space %20.
                Assert.Equal("It closed.\r\n\r\nhttp://crm.example/web?ab=Demo&ssopp=" + Uri.EscapeDataString("EQ(\"OpportunityId\", \"42\")"), (string)email["Body"]);
                // The list must hold exactly these two errors in this order, so the dropped target
                // 60002 must log nothing.
                Assert.Equal(new[] { "User NOMAIL in database Demo does not have an email address", "NotificationEvent message format incorrect" }, log.Errors);
            }
        }
    }
}
