using System.Collections.Generic;
using System.Threading;
using Valraria.ServiceBus.Controller;
using Valraria.ServiceBus.Interface;

namespace Valraria.ServiceBus.Tests
{
    /// <summary>The controller's service, started and stopped as the service control manager would.</summary>
    public class Host : ValrariaServiceBus
    {
        public void Start() { OnStart(new string[0]); }
        public void Halt() { OnStop(); }
    }

    /// <summary>A plug-in that publishes nothing by itself: the test publishes through the controller it was given.</summary>
    public class Publisher : IMicroservice
    {
        public static IServiceBusController Bus;
        public static readonly ManualResetEvent Started = new ManualResetEvent(false);
        public List<string> GetMessageFilter() { return null; }
        public void Init(IServiceBusController controller) { Bus = controller; Started.Set(); }
        public void Event(IMessage E) { }
        public void Stop() { }
    }

    /// <summary>A message as a test publishes it.</summary>
    public class TestMessage : IMessage
    {
        public string Message { get; set; }
        public string API_token { get; set; }
        public string API_URL { get; set; }
        public string API_basicAuthenticationPassword { get; set; }
        public string UserId { get; set; }
        public string DBID { get; set; }
        public ILogging Logging { get; set; }
        public Dictionary<string, object> ExtendedProperties { get; set; } = new Dictionary<string, object>();
    }
}
