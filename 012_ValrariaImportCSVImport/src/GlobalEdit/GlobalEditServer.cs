using System.Collections.Concurrent;

namespace Valraria.Import.CSVImport.GlobalEdit
{
    // This class processes global edits in the background on a dedicated thread
    // Internal class that monitors the taskQueue and processes tasks while running
    internal class GlobalEditServer
    {
        // Create queue of global edit tasks
        internal static ConcurrentQueue<GlobalEditTask> taskQueue;
        /// <summary>
        /// Set once per server; Run stops looping as soon as this import's running flag turns
        /// false.
        /// </summary>
        internal CSVImport m_csvImport;
        // This function will create a instance of a GlobalEditServer object
        public GlobalEditServer(CSVImport import)
        {

            // Initialize the taskQueue to store all global edit tasks.
            taskQueue = new ConcurrentQueue<GlobalEditTask>();
            // The queue is static, so constructing a second server replaces the queue every
            // instance shares.
            m_csvImport = import;
        }

        // Whilst the dedicated background thread is running, process global edit tasks.
        public void Run()
        {
            // Busy loop: keeps calling the engine for as long as running stays true, then finishes
            // its threads once before returning.
            while (m_csvImport.running)
            {
                GlobalEditEngine.ProcessPendingGlobalEdit();
            }
            GlobalEditEngine.FinishThreads();
        }
    }
}
