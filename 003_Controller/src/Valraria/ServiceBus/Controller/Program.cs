using System.ServiceProcess;

namespace Valraria.ServiceBus.Controller
{
    /// <summary>
    /// Main program to run as a Windows Service
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new ValrariaServiceBus()
            };
            // This blocks until the service stops and only works when the Service Control Manager
            // starts the process.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
