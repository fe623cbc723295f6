/*
 * Drives the notification event worker end to end. A data file is copied from notifications.json
 * with its NOW placeholder set to one minute ago and served by DataService on a free local port. A
 * token is obtained by calling the store directly, and the plug-in host is started. A
 * GenerateNotifications message is then published on the bus. Recorder, loaded by the host as a
 * plug-in, collects the NotificationEvent messages, while Log gathers the message text of every
 * log level. The test then reads the notification and e-mail records that the worker stored.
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

namespace Valraria.Notification.EventWorker.Tests
{
    /// <summary>
    /// The host creates this plug-in itself, so the messages are kept in a static list where the
    /// test can read them. The list is never cleared.
    /// </summary>
    public class Recorder : IMicroservice
    {
        public static readonly List<IMessage> Received = new List<IMessage>();
        /// <summary>
        /// Only messages whose name is NotificationEvent reach Event.
        /// </summary>
        public List<string> GetMessageFilter() { return new List<string> { "NotificationEvent" }; }
        public void Init(IServiceBusController controller) { }
        /// <summary>
        /// Additions are locked, so concurrent deliveries cannot corrupt the list.
        /// </summary>
        public void Event(IMessage E) { lock (Received) Received.Add(E); }
        public void Stop() { }
    }

    class Log : ILogging
    {
        public readonly List<string> Lines = new List<string>();
        public LogLevel Verbosity { get; set; }
        public void Debug(string m, string x = null, string r = null) { Lines.Add(m); }
        public void Info(string m, string x = null, string r = null) { Lines.Add(m); }
        public void Warn(string m, string x = null, string r = null) { Lines.Add(m); }
        public void Error(string m, string x = null, string r = null) { Lines.Add(m); }
        public void Fatal(string m, string x = null, string r = null) { Lines.Add(m); }
    }

    public class EventWorkerTests
    {
        [Fact]
        public void RulesAndAuditLogGiveNotificationEventsRecordsAndEmailsThroughTheBus()
        {
            // the audit log entries were written a minute ago, inside the first 5-minute window
            string data = Path.GetTempFileName();
            // Only the quoted "NOW" token is replaced, with a UTC time one minute back in ISO form
            // ending in Z.
            File.WriteAllText(data, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "notifications.json"))
                .Replace("\"NOW\"", "\"" + DateTime.UtcNow.AddMinutes(-1).ToString("yyyy-MM-ddTHH:mm:ssZ") + "\""));
            // Binding to port 0 makes the OS choose a free port, which is read and released for
            // DataService to use.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var store = new DataStore(data);
            using (var service = new DataService(store, port))
            {
                service.Start();
                // Authenticate is handled in-process through store.Handle, and the token is taken
                // from the response's Data.Token.
                string token = (string)JObject.Parse(store.Handle("Authenticate", "{\"Database\":\"Demo\",\"UID\":\"ADMIN\",\"Password\":\"admin\"}"))["Data"]["Token"];

                var host = new Host();
                host.Start();
                // Publishing before the plug-ins are loaded would reach no worker, so the test
                // waits up to 30 seconds for Publisher.Started.
                Assert.True(Publisher.Started.WaitOne(TimeSpan.FromSeconds(30)), "the plug-ins were not loaded");
                var message = new TestMessage { Message = "GenerateNotifications", DBID = "Demo", API_URL = service.ServiceUrl, API_token = token, UserId = "ADMIN", Logging = new Log() };
                // WEB_URL goes into the extended properties, and it comes back on every event and
                // in the e-mail body.
                message.ExtendedProperties["WEB_URL"] = "http://crm.example/web";
                Publisher.Bus.Event(message);
                host.Halt();

                // insert rule 7 fires for the new Smith (both targets), update rule 8 only where the change makes the
                // name Smith, and its disabled e-mail target is skipped; the creator ADMIN is not told; the note entry is not read
                var events = Recorder.Received.Select(e => e.ExtendedProperties)
                    .Select(p => p["SetupKey"] + "/" + p["TargetKey"] + "/" + p["EntryKeyID"] + "/" + string.Join(",", (List<string>)p["Recipients"]));
                // Each string is setup/target/entry/recipients. For example, "7/60000/5/RNS" is
                // setup 7 sent to target 60000 about entry 5 for recipient RNS.
                Assert.Equal(new[] { "7/60000/5/RNS", "7/60001/5/RNS", "8/60000/6/RNS" }, events);
                Assert.All(Recorder.Received, e => Assert.Equal("http://crm.example/web", e.ExtendedProperties["WEB_URL"]));

                JObject stored = JObject.Parse(store.Handle("NotificationMessageRead", "{\"Token\":\"" + token + "\",\"NotificationMessage\":{},\"EmailMessage\":{}}"));
                // Stored notification messages exist for entries 5 and 6 only, in that order.
                Assert.Equal(new[] { "5", "6" }, stored["NotificationMessage"]["Data"].Select(r => (string)r["EntryKey"]["ID"]));
                var email = (JObject)stored["EmailMessage"]["Data"].Single();
                Assert.Equal("Contact added", (string)email["Subject"]);
                Assert.Contains("rns@example.com", (string)email["To"][0]);
                // The body is the subject with the name, a blank line, then WEB_URL with the
                // database in ab= followed by ss=.
                Assert.StartsWith("Contact added (Smith)\r\n\r\nhttp://crm.example/web?ab=Demo&ss=", (string)email["Body"]);
            }
            // The temporary data file is removed only after the service has been disposed.
            File.Delete(data);
        }
    }
}
