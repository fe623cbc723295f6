using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Security.Principal;

namespace Valraria.Import.CSVImport
{
    class Server
    {
        CSVImport m_csvImport;
        /// <summary>
        /// Static and replaced by every constructor call, so a second Server would drop tasks
        /// queued before it.
        /// </summary>
        internal static ConcurrentQueue<ImportTask> taskQueue;

        /// <summary>
        /// constructor of server
        /// </summary>
        /// <param name="import"></param>
        public Server(CSVImport import)
        {
            taskQueue = new ConcurrentQueue<ImportTask>();
            m_csvImport = import;
        }

        /// <summary>
        /// Runs the server to recieve import jobs, and perform the imports using the engine
        /// </summary>
        public void Run()
        {
            //baseAddress holds the running address (where the service will be hosted)
            //The below grabs the port number from the app.config (We will probably change this in the future).
            string portNumber = "5508";
            // A missing, empty or unreadable setting keeps the default port.
            try
            {

                string port = System.Configuration.ConfigurationManager.AppSettings.Get("CSVImportPort");
                if (!String.IsNullOrEmpty(port))
                {
                    portNumber = port;
                }
            }
            catch
            {
            }

            //Security mode, defaults to SQL; "windows" enables transport security
            string security = "SQL";
            try
            {
                string setting = System.Configuration.ConfigurationManager.AppSettings.Get("CSVImportSecurity");
                if (!String.IsNullOrEmpty(setting))
                {
                    security = setting;
                }
            }
            catch
            {

            }


            // Bound to loopback only, so only processes on this machine can reach the service.
            Uri baseAddress = new Uri("net.tcp://127.0.0.1:" + portNumber);

            System.ServiceModel.NetTcpBinding binding = new System.ServiceModel.NetTcpBinding();
            // Compared case-insensitively. Any value other than "windows", including the default
            // "SQL", leaves the binding without security.
            if (security.ToLowerInvariant() == "windows")
            {
                binding.Security.Mode = System.ServiceModel.SecurityMode.Transport;
                binding.Security.Transport.ClientCredentialType = System.ServiceModel.TcpClientCredentialType.Windows;
            }
            else
            {
                binding.Security.Mode = System.ServiceModel.SecurityMode.None;

            }

            //Big buffer size - we can stop requiring this if the api's support chunking the data, but for now this should suffice.
            binding.MaxBufferSize = 2147483647; //Int32 MAX.  Important we don't go over as otherwise we cannot open the port
            // In buffered transfer, WCF requires MaxBufferSize to equal MaxReceivedMessageSize, so
            // change both together.
            binding.MaxReceivedMessageSize = 2147483647;
            binding.ReaderQuotas.MaxArrayLength = 2147483647;
            binding.ReaderQuotas.MaxStringContentLength = 2147483647;

            using (System.ServiceModel.ServiceHost host = new System.ServiceModel.ServiceHost(typeof(WCFService), new System.Uri[] { baseAddress }))
            {
                if (security.ToLowerInvariant() == "windows")
                {
                    var auth = host.Description.Behaviors
                            .Find<System.ServiceModel.Description.ServiceAuthorizationBehavior>();
                    // Only in windows mode; without transport credentials there is no caller
                    // identity to impersonate.
                    auth.ImpersonateCallerForAllOperations = true;
                }

                System.ServiceModel.Description.ServiceDebugBehavior debug = host
                        .Description.Behaviors.Find<System.ServiceModel.Description.ServiceDebugBehavior>();
                debug.IncludeExceptionDetailInFaults = true;

                host.AddServiceEndpoint(typeof(IWCFService), binding, baseAddress);

                // The host must be open before the loop, because queued tasks come from calls into
                // WCFService.
                host.Open();

                // Keeps polling for imports until running turns false. The host stays open for the
                // whole loop.
                while (m_csvImport.running)
                {
                    Engine.ProcessPendingImport();
                }

                // Cleanly finish background workers before stopping
                Engine.FinishThreads();

                host.Close();
            }
        }
    }
}
