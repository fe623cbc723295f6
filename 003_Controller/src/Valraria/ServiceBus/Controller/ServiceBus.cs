using Valraria.ServiceBus.Interface;
using System.Collections.Generic;
using System.Threading;

namespace Valraria.ServiceBus.Controller
{
    /// <summary>
    /// Internal Service Bus controller implementation class
    /// </summary>
    class ServiceBus : IServiceBusController
    {
        /// <summary>
        /// Constructor
        /// </summary>
        internal ServiceBus()
        {
            AllServices = new List<IMicroservice>();
            MessageMap = new Dictionary<string, List<IMicroservice>>();
            initLock = new object();
            initFlag = false;
        }

        /// <summary>
        /// Lock object to control sequence of started microservices
        /// </summary>
        private object initLock;

        /// <summary>
        /// Flag to mark if initialization sequence has completed
        /// </summary>
        private bool initFlag;

        /// <summary>
        /// Run flag to control event detection
        /// </summary>
        static bool running = true;

        /// <summary>
        /// Internal list of all microservices to run as a worker thread and manage
        /// </summary>
        List<IMicroservice> AllServices;

        /// <summary>
        /// Internal message map that links a message to all microservices that have subscribed / are interested in the message
        /// </summary>
        Dictionary<string, List<IMicroservice>> MessageMap;

        /// <summary>
        /// Internal method to be called by the service bus Windows Service to start all microservices
        /// </summary>
        internal void Run()
        {
            //Wait for 10 seconds so that the service can finish starting
            Thread.Sleep(10000);

            //Create and cache microservice objects
            var services = MicroserviceConfiguration.GetServices();
            // Services are loaded in configuration order. A service that fails to load is skipped
            // with no error, and the others still start.
            foreach (MicroserviceElement service in services)
            {
                string sName = service.Name;
                string sPath = service.Path;
                string sClass = service.Class;
                try
                {
                    IMicroservice s = Plugin.LoadMicroservice(sPath, sClass);
                    AllServices.Add(s);
                }
                catch
                {
                }
            }

            //Build up a message map
            foreach(IMicroservice v in AllServices)
            {
                // A null filter or empty message names mean the service receives no events.
                var FilteredMessages = v.GetMessageFilter();
                if (FilteredMessages != null)
                {
                    foreach (var message in FilteredMessages)
                    {
                        if (!string.IsNullOrEmpty(message))
                        {
                            if (!MessageMap.ContainsKey(message))
                            {
                                MessageMap.Add(message, new List<IMicroservice>());
                            }
                            // A service that lists the same message twice is added twice and gets
                            // each such event twice.
                            MessageMap[message].Add(v);
                        }
                    }
                }
            }

            //Call Init on the microservices - use a lock to ensure that no service starts detecting events before all services are initialized
            lock (initLock)
            {
                // Init runs in configuration order, holding initLock, so Event and Stop calls from
                // other threads wait until every Init has returned.
                foreach (IMicroservice v in AllServices)
                {
                    v.Init(this);
                }
            }

            initFlag = true;
        }

        /// <summary>
        /// Method to stop all managed microservices - e.g. for shutdown - can be called from outside of the service bus
        /// </summary>
        internal void Stop()
        {
            // running is static, so the stop sequence runs at most once per process.
            if (running)
            {
                running = false;
                lock (initLock)
                {
                    // Call stop method on all microservices
                    foreach (IMicroservice v in AllServices)
                    {
                        v.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// External interface method that will be called by each microservice to publish events that are part of a message.
        /// This class will route messages to interested microservices
        /// </summary>
        /// <param name="E"></param>
        public void Event(IMessage E)
        {
            // Monitor locks are reentrant. A service that publishes from inside its own Init on
            // this thread does not block, and later subscribers can get the event before their
            // Init.
            if(!initFlag)
            {
                //Make sure the initialization sequence has finished, to avoid possible race conditions
                lock(initLock)
                {
                }
            }
            if (!string.IsNullOrEmpty(E.Message))
            {
                if (MessageMap.ContainsKey(E.Message))
                {
                    var Interested = MessageMap[E.Message];
                    foreach (IMicroservice v in Interested)
                    {
                        // Delivery is synchronous, on the publisher's thread, in subscription
                        // order. The publisher gets its own message if it subscribed, and an
                        // exception stops delivery to the remaining subscribers.
                        v.Event(E);
                    }
                }
            }
        }
    }
}
