using Valraria.ServiceBus.Interface;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;

namespace Valraria.Notification.Iterator
{
    /// <summary>
    /// Used to read the list of databases from Valraria and launch loggers to log in to each database listed
    /// Implement the IMicroservice interface
    /// </summary>
    public class Iterator : IMicroservice
    {
        /// <summary>
        /// Delay in seconds between notification messages.  
        /// Default of 300 is 5 minutes
        /// </summary>
        public const int NOTIFICATION_INTERVAL_SECONDS = 300;

        /// <summary>
        /// Time in seconds to wait before retrying if there was a problem reading the database list
        /// </summary>
        public const int DATABASE_RETRY_SECONDS = 60;

        /// <summary>
        /// Maximum number of threads to use to process notifications concurrently
        /// </summary>
        public const int NOTIFICATION_MAX_THREADS = 1;

        public bool running;
        public IServiceBusController serviceBus;

        public Iterator()
        {
            running = true;
        }

        /// <summary>
        /// Returns null rather than an empty list.
        /// </summary>
        public List<string> GetMessageFilter()
        {
            return null;
        }

        #region IMicroservice Members

        /// <summary>
        /// The database list reader runs on its own foreground thread, so Init returns at once and
        /// the loop keeps going until Stop clears running.
        /// </summary>
        public void Init(IServiceBusController S)
        {
            serviceBus = S;
            DatabaseListReader L = new DatabaseListReader(this);
            ThreadStart threadStart = new ThreadStart(L.Run);
            Thread myThread = new Thread(threadStart);
            myThread.Start();
        }

        /// <summary>
        /// Only sets a flag; the reader loop sees it within about one second, but threads already
        /// logging in finish their current workspace first.
        /// </summary>
        public void Stop()
        {
            running = false;
        }

        public void Event(IMessage E)
        {
        }

        #endregion
    }
}
