/*
 * Runs queued global edit tasks on background threads, with at most one open worker per database
 * id. ProcessPendingGlobalEdit prunes entries whose workers have finished and takes one task from
 * GlobalEditServer.taskQueue. It then either appends the task to the open entry for the same
 * database or, while fewer than eight entries remain, starts a new worker for it. Each worker
 * drains its own queue and marks itself closed once the queue is empty, running every task under
 * that task's culture and, if asked, the caller's identity. Shared state is guarded by locking
 * globalEditsRunning, and FinishThreads waits about thirty seconds at most for workers to stop.
 */
using System;
using Valraria.Import.CSVImport.JSON;
using System.Threading;
using System.Collections.Generic;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using QuaneTec.Client.Object;
using QuaneTec.Client.Query;
using QuaneTec.Client;


namespace Valraria.Import.CSVImport.GlobalEdit
{
    /// <summary>
    /// Per-database worker record: the tasks waiting for that database, the thread running them,
    /// and the flag the worker sets when it stops taking tasks.
    /// </summary>
    class RunningGlobalEdit
    {
        public RunningGlobalEdit(string dbUniqueID)
        {
            queuedGlobalEdits = new Queue<GlobalEditTask>();
            m_dbUniqueId = dbUniqueID;
            bOpen = false;
            bClosed = false;

        }

        /// <summary>
        /// Read and written only while holding the lock on GlobalEditEngine.globalEditsRunning.
        /// </summary>
        public Queue<GlobalEditTask> queuedGlobalEdits;
        public string m_dbUniqueId;
        public bool bOpen;
        /// <summary>
        /// Set by the worker, under that lock, once it finds its queue empty; a closed entry
        /// receives no further tasks and is dropped on the next ProcessPendingGlobalEdit call.
        /// </summary>
        public bool bClosed;
        public Thread workerThread;
    }

    public class GlobalEditEngine
    {
        /// <summary>
        /// Live worker entries; the list is also the lock object for every entry's queue and flags.
        /// </summary>
        internal static List<RunningGlobalEdit> globalEditsRunning = new List<RunningGlobalEdit>();
        const int MAX_GLOBAL_EDIT_THREADS = 8;
        const int GLOBAL_EDIT_THREAD_FINISH_SECONDS = 30;


        /// <summary>
        /// Handles at most one task per call and always ends with a 200 ms pause, so repeated calls
        /// dispatch no more than about five tasks per second.
        /// </summary>
        internal static void ProcessPendingGlobalEdit()
        {
            GlobalEditTask geTask;
            int cntRunning = 0;


            lock (globalEditsRunning)
            {
                // Closed entries are collected first and removed afterwards, because removing from
                // a List while a foreach enumerates it throws.
                List<RunningGlobalEdit> markedClosed = new List<RunningGlobalEdit>();

                foreach (RunningGlobalEdit running in globalEditsRunning)
                {
                    if (running.bClosed)
                    {
                        markedClosed.Add(running);
                    }
                }

                foreach (RunningGlobalEdit close in markedClosed)
                {
                    globalEditsRunning.Remove(close);
                }

                cntRunning = globalEditsRunning.Count;
            }

            // When eight entries are still present, the task stays in the server queue for a later
            // call.
            if (cntRunning < MAX_GLOBAL_EDIT_THREADS && GlobalEditServer.taskQueue.TryDequeue(out geTask))
            {
                lock (globalEditsRunning)
                {
                    bool bFoundOpen = false;
                    String databaseId = geTask.databaseId;

                    // Tasks for a database that already has an open worker join its queue, so
                    // edits to one database run one after another in arrival order.
                    foreach (RunningGlobalEdit running in globalEditsRunning)
                    {
                        if (running.m_dbUniqueId == databaseId && !running.bClosed)
                        {
                            running.queuedGlobalEdits.Enqueue(geTask);
                            bFoundOpen = true;
                        }
                    }

                    if (!bFoundOpen)
                    {
                        RunningGlobalEdit toRun = new RunningGlobalEdit(databaseId);

                        toRun.queuedGlobalEdits.Enqueue(geTask);

                        // The entry is added and its thread started inside the lock, so the new
                        // worker cannot check its queue until this block releases the lock.
                        globalEditsRunning.Add(toRun);

                        toRun.workerThread = new Thread(ThreadStart);

                        toRun.workerThread.Start(toRun);
                    }
                }
            }
            Thread.Sleep(200);
        }

        internal static void FinishThreads()
        {
            bool bRunning = true;

            // 30 seconds times 5 polls per second gives 150 polls of 200 ms each.
            for (int cnt = GLOBAL_EDIT_THREAD_FINISH_SECONDS * 5; bRunning && cnt > 0; cnt--)
            {
                bRunning = false;

                lock (globalEditsRunning)
                {
                    foreach (RunningGlobalEdit running in globalEditsRunning)
                    {
                        if (!running.bClosed)
                        {
                            // Only a thread whose state is exactly Running keeps the loop waiting.
                            if (running.workerThread.ThreadState == ThreadState.Running)
                            {
                                bRunning = true;
                            }
                        }
                    }
                }

                if (bRunning)
                {
                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// Checking for an empty queue and setting bClosed in the same locked block that
        /// ProcessPendingGlobalEdit uses means no task can be appended between the check and the
        /// close.
        /// </summary>
        internal static void ThreadStart(object parameter)
        {
            RunningGlobalEdit rge = (RunningGlobalEdit)parameter;
            rge.bOpen = true;
            bool bGo = true;


            while (bGo)
            {
                GlobalEditTask toRun = null;

                lock (globalEditsRunning)
                {
                    if (rge.queuedGlobalEdits.Count > 0)
                    {
                        toRun = rge.queuedGlobalEdits.Dequeue();
                    }
                    else
                    {
                        bGo = false;
                        rge.bClosed = true;
                    }
                }

                if (bGo)
                {
                    // Runs outside the lock, so the dispatcher and other workers are not blocked
                    // during a long edit.
                    RunGlobalEditProcessInContext(toRun);
                }
            }
        }

        internal static void RunGlobalEditProcessInContext(GlobalEditTask geTask)
        {
            try
            {
                // The culture stays on this worker thread for later tasks that carry none; an
                // unknown culture name throws, is ignored, and the current culture is kept.
                if (!String.IsNullOrEmpty(geTask.sCulture))
                {
                    System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo(geTask.sCulture);

                    System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
                    System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
                }


            }
            catch
            {
            }

            // Any exception from the edit is caught here, so a failing task ends only itself and
            // the worker goes on to the next queued task.
            try
            {
                if (geTask.impersonateCaller)
                {
                    // The using block ends the impersonation when the run returns or throws.
                    using (geTask.m_winIdentity.Impersonate())
                    {
                        RunGlobalEditProcess(geTask);
                    }
                }
                else
                {
                    RunGlobalEditProcess(geTask);
                }
            }
            catch (Exception)
            {
            }
        }

        private static void RunGlobalEditProcess(GlobalEditTask geTask)
        {
            // Builds a client from the credentials carried by the task, deserializes the JSON
            // package (enum members may appear as their names), and hands it with the key list,
            // status and user id to GlobalEditProcess.
            QuaneTecClient client = Engine.GetClient(geTask.APIUrl, geTask.Token, geTask.BasicAuthenticationHeader);

            client.Environment.CompatibilityLevel = (Compatibility)209;


            GlobalEditProcess geProcess = new GlobalEditProcess(client);

            GlobalEditPackage gep = JsonConvert.DeserializeObject<GlobalEditPackage>(geTask.JSONImportPackage, new StringEnumConverter());

            geProcess.ProcessGlobalEditPackage(gep, geTask.KeyList, geTask.Status, geTask.CurrentUserId);

            return;
        }          
    }
}
