// Stand-in for the CRM web server that the Outlook and Word add-ins talk to (not in this tree): this is not the real
// server.
// Starts it on the address of its setting (App.config ListenUrl, or the first argument) with the demo data.
using System;
using System.Configuration;
using System.Threading;

namespace ValrariaWebServer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["ListenUrl"];
            using (WebServer server = new WebServer(Crm.Demo()))
            {
                server.Start(prefix);
                Console.WriteLine("Listening on " + prefix + " (address book Demo, user ADMIN, password admin, or the Windows account " + Environment.UserName + ")");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
