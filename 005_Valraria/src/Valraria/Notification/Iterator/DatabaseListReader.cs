/*
 * Runs on its own thread and, about every NOTIFICATION_INTERVAL_SECONDS, reads the comma-separated
 * workspace list from Global Settings. Each workspace whose type is SqlServer and that has a
 * notification service user becomes a Workspace. The workspaces are dealt round-robin into
 * per-thread jobs, and an EventPump runs on each job; every thread is joined before the next
 * cycle. Time spent on a cycle counts toward the next wait, and a failed first settings read
 * shortens the wait to DATABASE_RETRY_SECONDS. The Iterator's running flag, cleared by Stop and
 * also polled by each EventPump, ends the loops.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Valraria.ServiceBus.Interface;

namespace Valraria.Notification.Iterator
{

    /// <summary>
    /// Used to check for new databases every NOTIFICATION_INTERVAL_SECONDS seconds
    /// </summary>
    public class DatabaseListReader
    {
            /// <summary>
            /// Shared owner whose running flag is polled here, in ReadListOnPremise and in every
            /// EventPump, and whose serviceBus receives the messages those pumps raise.
            /// </summary>
            private Iterator m_Iterator;

        //
        // constructor
        //
        public DatabaseListReader(Iterator I)
        {
            m_Iterator = I;
        }

        //
        // thread run method
        //
        public void Run()
        {
            // Starting at the full interval makes the first cycle fire after the first one-second
            // sleep: 300 becomes 301, which passes the check below.
            int delaySeconds = Iterator.NOTIFICATION_INTERVAL_SECONDS;

            while (m_Iterator.running)
            {
                // run on startup, and after NOTIFICATION_INTERVAL_SECONDS seconds
                Thread.Sleep(1000);
                delaySeconds++;

                if (delaySeconds >= Iterator.NOTIFICATION_INTERVAL_SECONDS)
                {
                    bool databaseAccessible = true;
                    delaySeconds = 0;

                    // start a timer to determine how long to wait
                    Stopwatch stopwatch = new Stopwatch();
                    // Timing the whole read-and-process cycle lets the wait subtract the time
                    // already spent, so cycles start about NOTIFICATION_INTERVAL_SECONDS apart
                    // rather than that long after the previous one ends.
                    stopwatch.Start();

                    List<Workspace> Workspaces = null;
                    try
                    {
                        // Exceptions from settings reads after the first one propagate out of
                        // ReadListOnPremise and are swallowed here. Workspaces then stays null, so
                        // no threads start, and databaseAccessible stays true, so the normal
                        // interval applies.
                        Workspaces = ReadListOnPremise(ref databaseAccessible);
                    }
                    catch (Exception)
                    {
                    }

                    if (Workspaces != null)
                    {
                        // spin up threads to processes the notifications
                        int threadCount = Iterator.NOTIFICATION_MAX_THREADS;
                        // The thread count is capped at the number of workspaces, so an empty list
                        // gives zero threads and each started thread has at least one workspace.
                        if (Workspaces.Count < threadCount)
                        {
                            threadCount = Workspaces.Count;
                        }
                        List<List<Workspace>> threadjobs = divideWorkspaces(Workspaces, threadCount);

                        // A Stop that arrives while the list is being read skips starting threads
                        // for this cycle.
                        if (Workspaces.Count > 0 && m_Iterator.running)
                        {
                            List<Thread> threadList = new List<Thread>();
                            for (int i = 0; i < threadCount; i++)
                            {
                                EventPump eventpump = new EventPump(m_Iterator, threadjobs[i]);
                                ThreadStart threadStart = new ThreadStart(eventpump.GenerateMessages);
                                Thread myThread = new Thread(threadStart);
                                threadList.Add(myThread);
                                myThread.Start();
                            }

                            // Joining every thread keeps cycles from overlapping and makes the
                            // stopwatch include the notification work.
                            for (int i = 0; i < threadCount; i++)
                            {
                                threadList[i].Join();
                            }
                        }
                    }

                    stopwatch.Stop();
                    // Elapsed time seeds the counter: a cycle taking 45 s sets it to 45, so the
                    // next cycle fires after 255 more one-second passes.
                    delaySeconds = (int)(stopwatch.ElapsedMilliseconds / 1000);

                    // When the first settings read failed, the counter becomes 240 (300 - 60), so
                    // the next attempt comes after about 60 seconds, however long this cycle took.
                    if (!databaseAccessible)
                    {
                        ILogging Logger = new OnPremiseLogger();
                        Logger.Warn("Unable to read the database list.  The database server may not be ready to accept connections");
                        // wait DATABASE_RETRY_SECONDS before trying again to read the database list
                        delaySeconds = (Iterator.NOTIFICATION_INTERVAL_SECONDS - Iterator.DATABASE_RETRY_SECONDS);
                    }
                }
            }
        }

        /// <summary>
        /// Deals workspaces round-robin into one list per thread: 5 workspaces over 2 threads give
        /// [0, 2, 4] and [1, 3]. The inner k check stops partway through a round when the input
        /// runs out.
        /// </summary>
        private List<List<Workspace>> divideWorkspaces(List<Workspace> workspaces, int threads)
        {
            List<List<Workspace>> threadjobs = new List<List<Workspace>>();
            for (int i = 0; i < threads; i++)
            {
                threadjobs.Add(new List<Workspace>());
            }

            int k = 0;
            while (k < workspaces.Count)
            {
                for (int i = 0; i < threads; i++)
                {
                    if (k < workspaces.Count)
                    {
                        threadjobs[i].Add(workspaces[k]);
                        k++;
                    }
                }
            }
            return threadjobs;
        }

        /// <summary>
        /// Only the first settings read decides DatabaseAccessible: if it throws, the flag is
        /// cleared and an empty list is returned. Later reads are not guarded, so their exceptions
        /// reach Run. A database is kept only if DB_SYS_TYPE is exactly "SqlServer" and
        /// SERVICE_NTFC_USERID is returned and non-empty.
        /// </summary>
        private List<Workspace> ReadListOnPremise(ref bool DatabaseAccessible)
        {
            MaConfigLib.IMaConfig maConfig = new MaConfigLib.MaConfigClass(); // Need to get latest Application Registry (pulled at login from DB)
            string workspaces = "";

            try
            {
                maConfig.GetConfigString("", "Global Settings", "COMMON_WORKSPACES", out workspaces);
                DatabaseAccessible = true;
            }
            catch
            {
                DatabaseAccessible = false;
                return new List<Workspace>();
            }
            List<string> databaseIdList = splitWorkspaces(workspaces);
            List<Workspace> Workspaces = new List<Workspace>();

            foreach (string databaseId in databaseIdList)
            {
                // Once running is cleared, the remaining ids are passed over without further
                // settings reads, so a Stop cuts the list short.
                if (m_Iterator.running)
                {
                    string sType;
                    maConfig.GetConfigString("", databaseId, "DB_SYS_TYPE", out sType);

                    if (sType == "SqlServer")
                    {
                        string serviceUserId;
                        if (maConfig.GetConfigString("", databaseId, "SERVICE_NTFC_USERID", out serviceUserId))
                        {
                            if (!String.IsNullOrEmpty(serviceUserId))
                            {
                                string dbName;
                                maConfig.GetConfigString("", databaseId, "DB_NAME", out dbName);
                                string WinAuth;
                                maConfig.GetConfigString("", databaseId, "USE_NT_AUTHENTICATION", out WinAuth);
                                // A missing USE_NT_AUTHENTICATION setting that comes back as null
                                // counts as not using Windows authentication.
                                Boolean WindowsAuthentication = "YES" == (WinAuth ?? "").ToUpperInvariant();
                                string sPassword = "";

                                string basicAuthenticationPassword = null;
                                if (WindowsAuthentication)
                                {
                                    // This password is read only for Windows-authentication
                                    // workspaces and stays null otherwise. It is stored as read;
                                    // EventPump decrypts it later.
                                    maConfig.GetConfigString("", databaseId, "SERVICE_NTFC_BASIC_PASSWORD", out basicAuthenticationPassword);
                                }

                                Workspace workspace = new Workspace
                                {
                                    bWindowsAuthentication = WindowsAuthentication,
                                    dbName = dbName,
                                    sUserId = serviceUserId,
                                    sPasswordEnc = sPassword,
                                    sBasicAuthenticationPasswordEnc = basicAuthenticationPassword
                                };

                                Workspaces.Add(workspace);
                            }
                        }
                    }
                }
            }
            return Workspaces;
        }

        /// <summary>
        /// Splits on commas and removes every period from each piece. For example, "A.B,C" gives
        /// "AB" (i=0, comma at 3) and then "C" (i=4, no comma, so j=5). The comma search starts one
        /// past i, so each piece has at least one character before periods are removed; an empty
        /// string yields an empty list.
        /// </summary>
        private List<string> splitWorkspaces(string sWorkspaces)
        {
            List<string> workspaceList = new List<string>();

            int i = 0;
            while (i < sWorkspaces.Length)
            {
                int j = sWorkspaces.IndexOf(",", i + 1);
                if (0 > j)
                {
                    j = sWorkspaces.Length;
                }
                string work = sWorkspaces.Substring(i, j - i);
                work = work.Replace(".", "");
                workspaceList.Add(work);

                i = j + 1;
            }

            return workspaceList;
        }

    }
}
