using System.Collections.Generic;
using System.Threading;
using Valraria.ServiceBus.Interface;
using GemBox.Spreadsheet;
using Valraria.Import.CSVImport.GlobalEdit;

namespace Valraria.Import.CSVImport
{
    public class CSVImport : IMicroservice
    {
        public bool running;
        private Thread ServerThread;
        private Thread GlobalEditServerThread;

        public CSVImport()
        {
            // Must be true before Init starts the workers, since they run only while this stays
            // true.
            running = true; // Set to false to close program
        }

        /// <summary>
        /// This is used to filter all messages from being sent to the microservice.
        /// </summary>
        /// <returns>Returns a list of all the message names that are being filtered out.</returns>
        public List<string> GetMessageFilter()
        {
            return null;
        }

        /// <summary>
        /// A event that is first called when a microservice is first ran.
        /// </summary>
        /// <param name="ServiceBus">The Service Bus Controller being passed in so that it can be saved.</param>
        public void Init(IServiceBusController ServiceBus)
        {
            // Passing this lets the worker read the running flag.
            Server S = new Server(this);
            ThreadStart Ts = new ThreadStart(S.Run);
            ServerThread = new Thread(Ts);
            ServerThread.Start();

            // Create GlobalEdit server
            GlobalEditServer globalEditServer = new GlobalEditServer(this);
            ThreadStart globalEditThreadStart = new ThreadStart(globalEditServer.Run);
            GlobalEditServerThread = new Thread(globalEditThreadStart);
            GlobalEditServerThread.Start();
        }

        /// <summary>
        /// A event that is called when the service is being stopped.
        /// </summary>
        public void Stop()
        {
            // Both worker threads share this one flag; clearing it before the joins lets each
            // worker leave its loop, otherwise Join would wait forever.
            running = false;

            // The threads are only created in Init, so they are null if Stop is called before
            // Init.
            if (ServerThread != null)
            {
                // Blocks the caller until the import worker returns, so Stop does not finish while
                // an import is still running.
                ServerThread.Join();
            }

            if (GlobalEditServerThread != null)
            {
                GlobalEditServerThread.Join();
            }
        }

        /// <summary>
        /// A event for when a message is sent to the ServiceBus which has not been filtered out.
        /// </summary>
        /// <param name="E">The Message that was received.</param>
        public void Event(IMessage E)
        {
        }
    }
}
