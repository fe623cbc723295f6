using System.ServiceProcess;
using System.Threading;

namespace Valraria.ServiceBus.Controller
{
    /// <summary>
    /// The Windows service that hosts the service bus: it runs the bus on its own thread when it starts
    /// and stops the bus when it stops.
    /// </summary>
    public class ValrariaServiceBus : ServiceBase
    {
        private ServiceBus bus;
        private Thread worker;

        public ValrariaServiceBus()
        {
            ServiceName = "Valraria Service Bus Controller";
        }

        protected override void OnStart(string[] args)
        {
            bus = new ServiceBus();
            worker = new Thread(bus.Run);
            worker.IsBackground = true;
            worker.Start();
        }

        protected override void OnStop()
        {
            bus.Stop();
        }
    }
}
