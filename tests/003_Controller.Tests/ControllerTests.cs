using System;
using System.Collections.Generic;
using System.Threading;
using Valraria.ServiceBus.Interface;
using Xunit;

namespace Valraria.ServiceBus.Controller.Tests
{
    public class Ping : IMessage
    {
        public string Message { get; set; }
        public string API_token { get; set; }
        public string API_URL { get; set; }
        public string API_basicAuthenticationPassword { get; set; }
        public string UserId { get; set; }
        public string DBID { get; set; }
        public ILogging Logging { get; set; }
        public Dictionary<string, object> ExtendedProperties { get; set; }
    }

    /// <summary>Publishes nothing by itself; the test publishes through the controller it was given.</summary>
    public class Publisher : IMicroservice
    {
        public static IServiceBusController Bus;
        public static readonly ManualResetEvent Started = new ManualResetEvent(false);
        public List<string> GetMessageFilter() { return null; }
        public void Init(IServiceBusController controller) { Bus = controller; Started.Set(); }
        public void Event(IMessage E) { }
        public void Stop() { }
    }

    public class Subscriber : IMicroservice
    {
        public static readonly List<string> Received = new List<string>();
        public static bool Stopped;
        public List<string> GetMessageFilter() { return new List<string> { "Ping", "" }; }
        public void Init(IServiceBusController controller) { }
        public void Event(IMessage E) { lock (Received) Received.Add(E.DBID); }
        public void Stop() { Stopped = true; }
    }

    class Host : ValrariaServiceBus
    {
        public void Start() { OnStart(new string[0]); }
        public void Halt() { OnStop(); }
    }

    public class ControllerTests
    {
        [Fact]
        public void ServiceLoadsConfiguredPluginsAndRoutesTheirMessages()
        {
            var host = new Host();
            host.Start();
            Assert.True(Publisher.Started.WaitOne(TimeSpan.FromSeconds(30)), "the configured plug-in was not loaded");

            Publisher.Bus.Event(new Ping { Message = "Ping", DBID = "db1" });
            Publisher.Bus.Event(new Ping { Message = "Nobody listens", DBID = "db2" });
            Assert.Equal(new[] { "db1" }, Subscriber.Received);

            host.Halt();
            Assert.True(Subscriber.Stopped);
        }

        [Fact]
        public void LoadingAClassThatIsNotThereFails()
        {
            var e = Assert.Throws<Exception>(() => Plugin.LoadMicroservice("ValrariaServiceBus.Controller.Tests.dll", "Valraria.ServiceBus.Controller.Tests.NoSuchService"));
            Assert.Contains("NoSuchService", e.Message);
            Assert.ThrowsAny<Exception>(() => Plugin.LoadMicroservice("NoSuch.dll", "Valraria.ServiceBus.Controller.Tests.Subscriber"));
        }
    }
}
