/*
 * Starts the controller host and checks three things: that it loads the configured Subscriber
 * plug-in, hands it only messages its filter lists, and stops it on Halt. A second test asks for a
 * class that does not exist.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Valraria.ServiceBus.Interface;
using Valraria.ServiceBus.Tests;
using Xunit;

namespace Valraria.ServiceBus.Controller.Tests
{
    public class Subscriber : IMicroservice
    {
        /// <summary>
        /// These fields are static because the host creates its own instance of the plug-in. The
        /// test can only read what that instance received through them.
        /// </summary>
        public static readonly List<string> Received = new List<string>();
        public static bool Stopped;
        /// <summary>
        /// The empty entry does not let every message through: the test below expects the unlisted
        /// message to be dropped.
        /// </summary>
        public List<string> GetMessageFilter() { return new List<string> { "Ping", "" }; }
        public void Init(IServiceBusController controller) { }
        public void Event(IMessage E) { lock (Received) Received.Add(E.DBID); }
        public void Stop() { Stopped = true; }
    }

    public class ControllerTests
    {
        [Fact]
        public void ServiceLoadsConfiguredPluginsAndRoutesTheirMessages()
        {
            var host = new Host();
            host.Start();
            Assert.True(Publisher.Started.WaitOne(TimeSpan.FromSeconds(30)), "the configured plug-in was not loaded");

            Publisher.Bus.Event(new TestMessage { Message = "Ping", DBID = "db1" });
            Publisher.Bus.Event(new TestMessage { Message = "Nobody listens", DBID = "db2" });
            // Only db1 arrived, so delivery had finished by the time Event returned, and "Nobody
            // listens" matched no filter entry.
            Assert.Equal(new[] { "db1" }, Subscriber.Received);

            host.Halt();
            Assert.True(Subscriber.Stopped);
        }

        [Fact]
        public void LoadingAClassThatIsNotThereFails()
        {
            // A missing class gives a plain Exception whose message names the class.
            var e = Assert.Throws<Exception>(() => Plugin.LoadMicroservice("ValrariaServiceBus.Controller.Tests.dll", "Valraria.ServiceBus.Controller.Tests.NoSuchService"));
            Assert.Contains("NoSuchService", e.Message);
        }
    }
}
