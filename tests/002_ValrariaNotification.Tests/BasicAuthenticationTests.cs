/*
 * Checks that a notification sent to an API at a plain http URL never carries the configured Basic
 * password, even when that API answers every request with a Basic challenge. An HttpListener on a
 * free loopback port records each request's Authorization header. The controller host is started,
 * one NotificationEvent goes through the static Publisher, the host is halted, and the recorded
 * headers are searched for the password.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Valraria.ServiceBus.Tests;
using Xunit;

// Both test classes start a controller and publish through the one static Publisher: they must not run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valraria.Notification.WebFormatter.Tests
{
    public class BasicAuthenticationTests
    {
        [Fact]
        public void TheBasicPasswordIsNotSentToAPlainHttpApiUrl()
        {
            // Binding to port 0 lets the system pick a free port; the probe is stopped at once so
            // that HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // a web API that asks for Basic credentials, and notes what each request brought
            var seen = new List<string>();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            var server = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        // GetContext throws once the listener is stopped, which ends the loop
                        // through the empty catch.
                        HttpListenerContext ctx = listener.GetContext();
                        // A request without credentials is recorded as an empty string. The lock
                        // is needed because the test thread reads the list later.
                        lock (seen) seen.Add(ctx.Request.Headers["Authorization"] ?? "");
                        ctx.Response.StatusCode = 401;
                        ctx.Response.AddHeader("WWW-Authenticate", "Basic realm=\"crm\"");
                        ctx.Response.Close();
                    }
                }
                catch (Exception) { }
            });
            // As a background thread it cannot keep the test process alive while GetContext
            // blocks.
            server.IsBackground = true;
            server.Start();

            // Resetting first makes the wait below see this host's signal rather than one left
            // from an earlier test; the reset after Halt clears it for the next test.
            Publisher.Started.Reset();
            var host = new Host();
            host.Start();
            Assert.True(Publisher.Started.WaitOne(TimeSpan.FromSeconds(30)), "the plug-ins were not loaded");
            var e = new TestMessage { Message = "NotificationEvent", DBID = "Demo", API_URL = "http://127.0.0.1:" + port + "/QuaneTec/Data.svc",
                API_token = "token-w", API_basicAuthenticationPassword = "s3cret", Logging = new Log(),
                ExtendedProperties = new Dictionary<string, object> {
                    { "Recipients", new List<string> { "RNS" } }, { "SetupKey", 7 }, { "EntityType", 2 }, { "EntryKeyID", "42" },
                    { "EntryKeyNumber", 0 }, { "TargetKey", 60000 }, { "Subject", "Deal won" }, { "Body", "It closed." }, { "WEB_URL", "http://crm.example/web" } } };
            // the API refuses every call, so the write fails: only what was sent to it matters here
            try { Publisher.Bus.Event(e); } catch (Exception) { }
            host.Halt();
            Publisher.Started.Reset();
            listener.Stop();

            lock (seen)
            {
                // A Basic header is "Basic " followed by the Base64 of user:password. The
                // six-character prefix is dropped and the rest decoded, so a header carrying the
                // Base64 of "admin:s3cret" would fail the test.
                Assert.DoesNotContain(seen, h => h.StartsWith("Basic ") && Encoding.UTF8.GetString(Convert.FromBase64String(h.Substring(6))).EndsWith(":s3cret"));
            }
        }
    }
}
