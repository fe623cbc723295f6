/*
 * Runs queued spreadsheet imports on background threads, with at most one worker per database. New
 * workers start only while fewer than eight are listed. ProcessPendingImport is the scheduler: it
 * drops finished workers, takes one task from Server.taskQueue, and either appends it to the open
 * worker for that task's database or starts a new thread on ThreadStart. Every few minutes it also
 * revalidates the tokens of tasks still waiting. Each worker runs its tasks through
 * RunImportMethodInContext, which applies the task's culture and optional Windows impersonation
 * before calling RunImportProcess; that method reads the file into ImportRow objects via
 * ReadSpreadsheet and hands them, with the deserialized JSON package, to ImportProcess.
 * importsRunning is both the shared worker list and the lock that guards every RunningImport's
 * queue and flags.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuaneTec.Client;
using QuaneTec.Client.Object;
using GemBox.Spreadsheet;
using Newtonsoft.Json;
using System.Text;
using Valraria.Import.CSVImport.JSON;
using Newtonsoft.Json.Converters;
using System.Globalization;
using System.Security.Principal;
using System.Runtime.CompilerServices;
using System.ServiceModel;

namespace Valraria.Import.CSVImport
{
    /// <summary>
    /// Per-database worker record: the tasks waiting for one thread, which drains them in order.
    /// bClosed is set by the worker itself, under the importsRunning lock, once it finds its queue
    /// empty. After that no task is added to it, and ProcessPendingImport removes it from the list.
    /// </summary>
    internal class RunningImport
    {
        public Queue<ImportTask> queuedImports;
        public string m_dbUniqueId;
        public bool bOpen;
        public bool bClosed;
        public Thread workerThread;
        public RunningImport(string dbUniqueID)
        {
            queuedImports = new Queue<ImportTask>();
            m_dbUniqueId = dbUniqueID;
            bOpen = false;
            bClosed = false;
        }
    }
    public class Engine
    {
        /// <summary>
        /// Cap on listed workers. A task that arrives while eight are listed stays in
        /// Server.taskQueue until a later call finds room, even when its database already has a
        /// worker.
        /// </summary>
        const int MAX_IMPORT_THREADS = 8;
        /// <summary>
        /// FinishThreads checks five times a second, so 30 seconds gives it 150 checks.
        /// </summary>
        const int IMPORT_THREAD_FINISH_SECONDS = 30;
        /// <summary>
        /// Tokens of waiting tasks are revalidated once more than five minutes have passed since
        /// the last refresh.
        /// </summary>
        const int TOKEN_REFRESH_MINUTES = 5;
        internal static List<RunningImport> importsRunning = new List<RunningImport>();
        /// <summary>
        /// Set when the static fields are initialized, so the first refresh comes more than five
        /// minutes after the class is first used.
        /// </summary>
        private static DateTime LastTokenRefresh = DateTime.UtcNow;
        internal static void ProcessPendingImport()
        {
            ImportTask importTask;
            int runningCount = 0;

            // Closed workers are collected first and removed after the loop, because removing from
            // a List<T> while enumerating it throws.
            lock (importsRunning)
            {
                List<RunningImport> runningImportToRemove = new List<RunningImport>();
                foreach (RunningImport runningImport in importsRunning)
                {
                    if (runningImport.bClosed)
                    {
                        runningImportToRemove.Add(runningImport);
                    }
                }
                foreach (RunningImport runningImport in runningImportToRemove)
                {
                    importsRunning.Remove(runningImport);
                }
                runningCount = importsRunning.Count;
            }
            if (runningCount < MAX_IMPORT_THREADS)
            {
                // Only one task is taken per call; a backlog drains over successive calls, each
                // ending with the 200 ms pause below.
                if (Server.taskQueue.TryDequeue(out importTask))
                {
                    lock (importsRunning)
                    {
                        bool bUsed = false;
                        string currDbUID = importTask.databaseId;
                        foreach (RunningImport runningImport in importsRunning)
                        {
                            // A worker that has set bClosed has already left its loop, so a task
                            // for its database gets a new worker instead. This check runs under
                            // the same lock the worker uses to close, so the two cannot
                            // interleave.
                            if ((runningImport.m_dbUniqueId == currDbUID) && (!runningImport.bClosed))
                            {
                                runningImport.queuedImports.Enqueue(importTask);
                                bUsed = true;
                            }
                        }
                        if (!bUsed)
                        {
                            RunningImport newImport = new RunningImport(currDbUID);
                            newImport.queuedImports.Enqueue(importTask);
                            importsRunning.Add(newImport);
                            // The RunningImport is listed before its thread starts, so a later
                            // call for the same database finds it even if the thread has not run
                            // yet.
                            newImport.workerThread = new Thread(ThreadStart);
                            //note ThreadStart takes a parameter list.
                            newImport.workerThread.Start(newImport);
                        }
                    }
                }
            }
            if ((DateTime.UtcNow - LastTokenRefresh).TotalMinutes > TOKEN_REFRESH_MINUTES)
            {
                LastTokenRefresh = DateTime.UtcNow;
                // Waiting tasks are copied under the lock and refreshed after releasing it, so
                // slow service calls do not hold up workers taking their next task. A task already
                // dequeued by its worker is not in this snapshot.
                List<ImportTask> importUsageType = new List<ImportTask>();
                lock (importsRunning)
                {
                    foreach (RunningImport runningImport in importsRunning)
                    {
                        foreach (ImportTask importTask1 in runningImport.queuedImports)
                        {
                            importUsageType.Add(importTask1);
                        }
                    }
                }
                foreach (ImportTask importTask1 in importUsageType)
                {
                    try
                    {
                        // Each refresh runs with that task's culture and impersonation; a failed
                        // refresh is ignored and the loop moves on to the next task.
                        Engine.RunImportMethodInContext(new ImportProcessDelegate(Engine.RefreshToken), importTask1);
                    }
                    catch
                    {
                    }
                }
            }
            // Every call ends with a 200 ms pause.
            Thread.Sleep(200);
        }
        /// <summary>
        /// Waits up to 30 seconds for workers to end. Each pass checks, under the lock, whether any
        /// unclosed worker's thread is still alive, and sleeps 200 ms if so. It returns as soon as
        /// a pass finds none and after 150 passes returns regardless; it never stops or joins a
        /// thread.
        /// </summary>
        internal static void FinishThreads()
        {
            bool bWaiting = true;
            for (int i = IMPORT_THREAD_FINISH_SECONDS * 5; bWaiting && (i > 0); i--)
            {
                bWaiting = false;
                lock (importsRunning)
                {
                    foreach (RunningImport runningImport in importsRunning)
                    {
                        // Every live worker counts, including one blocked or sleeping inside an
                        // import.
                        if ((!runningImport.bClosed) && runningImport.workerThread.IsAlive)
                        {
                            bWaiting = true;
                        }
                    }
                }
                if (bWaiting)
                {
                    Thread.Sleep(200);
                }
            }
        }

        /// <summary>
        /// Worker body for one RunningImport: takes tasks one at a time under the importsRunning
        /// lock and runs each outside it, so the scheduler can append tasks while an import runs.
        /// Finding the queue empty and setting bClosed happen in one locked block, so no task can
        /// be enqueued between them and be left behind.
        /// </summary>
        internal static void ThreadStart(Object parameter)
        {
            RunningImport runningImport = (RunningImport)parameter;
            runningImport.bOpen = true;

            bool continueLoop = true;
            while (continueLoop)
            {
                ImportTask currTask = null;
                lock (importsRunning)
                {
                    if (runningImport.queuedImports.Count > 0)
                    {
                        currTask = runningImport.queuedImports.Dequeue();
                    }
                    else
                    {
                        continueLoop = false;
                        runningImport.bClosed = true;
                    }
                }
                if (continueLoop)
                {
                    // Failures are swallowed inside RunImportMethodInContext, so one failed import
                    // neither ends this loop nor abandons the tasks queued behind it.
                    Engine.RunImportMethodInContext(new ImportProcessDelegate(Engine.RunImportProcess), currTask);
                }
            }
        }
        /// <summary>
        /// Calls ProcessMethod with the task's culture applied to the current thread and, when
        /// impersonateCaller holds, while impersonating the identity captured when the task was
        /// created. The culture is not restored afterwards, so it stays on the worker thread until
        /// a later task sets another. Any exception from ProcessMethod is swallowed.
        /// </summary>
        internal static void RunImportMethodInContext(ImportProcessDelegate ProcessMethod, ImportTask importTask)
        {
            // switch to the caller thread's culture so resource strings can be translated into
            // the server thread's appropriate language
            try
            {
                // Don't crash the thread. If cannot set the culture just use whatever is defined in the Valraria Server service Windows settings
                if (!string.IsNullOrEmpty(importTask.sCulture))
                {
                    // An unknown culture name throws here and is ignored by the catch below,
                    // leaving the thread's current culture in place.
                    CultureInfo cultureInfo = new CultureInfo(importTask.sCulture);
                    System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
                    System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
                }
            }
            catch { }
           
            try
            {
                if (importTask.impersonateCaller)
                {
                    // Disposing the context at the end of the using block returns the thread to
                    // its own identity, also when ProcessMethod throws.
                    using (WindowsImpersonationContext wic = importTask.m_winIdentity.Impersonate())
                    {
                        ProcessMethod(importTask);
                    }
                }
                else
                {
                    ProcessMethod(importTask);
                }
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Performs one import: connects to the service with the task's URL and credentials,
        /// deserializes the JSON package, reads the file into rows and lets ImportProcess write its
        /// results to the task's history.
        /// </summary>
        private static void RunImportProcess(ImportTask importTask)
        {
            try
            {
                QuaneTecClient mxclient = GetClient(importTask.APIUrl, importTask.Token, importTask.BasicAuthenticationHeader);
                mxclient.Environment.CompatibilityLevel = (Compatibility)209;
                ImportProcess importProcess = new ImportProcess(mxclient, importTask.history);
                // StringEnumConverter lets enum-typed package properties be given as names in the
                // JSON.
                ImportPackage importPackage = JsonConvert.DeserializeObject<ImportPackage>(importTask.JSONImportPackage, new StringEnumConverter());
                ImportRow headerRow;
                List<ImportRow> importRows = ReadSpreadsheet(importTask.spreadheetfile, importTask.fileExtension, importTask.delimiter, importTask.encodingName, importTask.columnHeaders, out headerRow);
                // ReadSpreadsheet returns a header row only when the task says the file has column
                // headers.
                if (headerRow != null)
                {
                    importTask.history.AddHeaderRowToHistory(headerRow);
                }
                importProcess.ProcessImportPackage(importPackage, importRows);
            }
            catch (Exception e)
            {
                // A step that throws (a bad package, an unreadable file, a failed service call) is
                // recorded as ImportProcess records a failed row: a failed entry with the reason in
                // the import's log, and the import finished.
                importTask.history.AddRowToHistory(new ImportRow() { Columns = new List<object>(), bFailed = true,
                    logMessages = new List<string>() { ImportString.FAIL_REASON_GENERAL_EXCEPTION + e.Message } });
                importTask.history.SetFinished();
            }
        }
        /// <summary>
        /// Asks the service to validate the task's token through a fresh client. Nothing is
        /// returned, and any exception goes to the caller.
        /// </summary>
        private static void RefreshToken(ImportTask importTask)
        {
            QuaneTecClient mxclient = GetClient(importTask.APIUrl, importTask.Token, importTask.BasicAuthenticationHeader);
            mxclient.ValidateToken(importTask.Token);
        }
        /// <summary>
        /// Loads the first worksheet and turns each data row into an ImportRow whose column count
        /// comes from the sheet's first row. With column headers, sheet row 0 becomes HeaderRow and
        /// data starts at row 1. Without them, a header of column numbers is made up for the rows
        /// to reference, but null is returned through HeaderRow. RowNumber is the 1-based sheet
        /// row: with headers and three data rows, the rows are numbered 2, 3 and 4.
        /// </summary>
        private static List<ImportRow> ReadSpreadsheet(byte[] buffer, string fileExtension, string delimiter, string encodingName, bool ColumnHeaders, out ImportRow HeaderRow)
        {
            SpreadsheetInfo.SetLicense("YOUR-GEMBOX-LICENSE-KEY");
      
            List<ImportRow> list = new List<ImportRow>();
            HeaderRow = null;
            ExcelFile excelFile = null;
            MemoryStream stream = new MemoryStream(buffer);
           
            // Any other extension, including an empty one, is loaded as xlsx.
            switch (fileExtension)
            {
                case ".xlsx":
                    excelFile = ExcelFile.Load(stream, LoadOptions.XlsxDefault);
                    break;
                case ".csv":
                case ".txt":
                    {
                        CsvLoadOptions options = LoadOptions.CsvDefault;
                        // The encoding and delimiter settings apply only to .csv and .txt files.
                        options.Encoding = GetEncoding(encodingName);
                        options.Type = GetDelimiterType(delimiter);
                        excelFile = ExcelFile.Load(stream, options);
                        break;
                    }
                case ".xls":
                    excelFile = ExcelFile.Load(stream, LoadOptions.XlsDefault);
                    break;
                default:
                    excelFile = ExcelFile.Load(stream, LoadOptions.XlsxDefault);
                    break;
            }

            // Only the first worksheet is read; other sheets are ignored.
            ExcelWorksheet worksheet = excelFile.Worksheets[0];

            int rowCount;
            int allocatedCells = 0;

            // With headers, a sheet holding only the header row gives rowCount 0 and an empty
            // sheet gives -1; both yield no rows.
            if (ColumnHeaders)
            {
                rowCount = worksheet.Rows.Count - 1;
            }
            else
            {
                rowCount = worksheet.Rows.Count;
            }

            if (rowCount > 0)
            {
                // The width comes from sheet row 0 even when that row is the header, so later
                // cells past it are dropped and shorter rows are padded with null. With no data
                // rows the width stays 0.
                allocatedCells = worksheet.Rows[0].AllocatedCells.Count();

            }
            int rowOffset = 0;
            if (ColumnHeaders)
            {
                rowOffset = 1;
            }
            HeaderRow = new ImportRow()
            {
                logMessages = new List<string>(),
                RowNumber = 0
            };
            // With headers but no data rows, the header is not read, and HeaderRow is returned
            // with an empty Columns list.
            if ((rowCount > 0) && (ColumnHeaders != false))
            {
                ExcelRow eRow = worksheet.Rows[0];
                AddColumnsToRow(HeaderRow, eRow, allocatedCells);
                HeaderRow.logMessages.Add(ImportString.HEADER_LOGMESSAGE);
            }
            else
            {
                HeaderRow.Columns = new List<object>();
                for (int j = 0; j < allocatedCells; j++)
                {
                    // Made-up names are 1-based column numbers: a width of 3 gives "1", "2" and
                    // "3".
                    HeaderRow.Columns.Add((j + 1).ToString());
                }
            }
            for (int i = 0; i < rowCount; i++)
            {
                ImportRow currImportRow = new ImportRow()
                {
                    logMessages = new List<string>(),
                    RowNumber = 1 + rowOffset
                };
                // rowOffset is the 0-based sheet index of the current row, which is why RowNumber
                // above adds one.
                ExcelRow eRow = worksheet.Rows[rowOffset];

                AddColumnsToRow(currImportRow, eRow, allocatedCells);

                // Every row shares the same header object, including the made-up one when there
                // are no headers.
                currImportRow.headerRow = HeaderRow;
                list.Add(currImportRow);
                rowOffset++;
            }
            if (!ColumnHeaders)
            {
                HeaderRow = null;
            }
            return list;
        }
        /// <summary>
        /// Any value other than "1" or "2", including null or an unknown code, falls back to comma.
        /// </summary>
        private static CsvType GetDelimiterType(string delimiterType)
        {
            //  ' 0=comma, 1=tab, 2=pipe
            switch (delimiterType)
            {
                case "1":
                    return CsvType.TabDelimited;
                case "2":
                    return CsvType.PipeDelimited;
                default:
                    break;
            }
            return CsvType.CommaDelimited;
        }
        /// <summary>
        /// Fills a fresh Columns list with exactly columns values, trimming string cells and
        /// keeping other cell values as they are. Example: columns 4 and a row with cells " a " and
        /// 5 gives ["a", 5, null, null].
        /// </summary>
        private static void AddColumnsToRow(ImportRow row, ExcelRow eRow, int columns)
        {
            row.Columns = new List<object>();
            int allocatedCellCount = eRow.AllocatedCells.Count();
            for (int j = 0; j < columns; j++)
            {
                if (j < allocatedCellCount)
                {
                    if (eRow.AllocatedCells[j].Value is string)
                    {
                        row.Columns.Add(((string)eRow.AllocatedCells[j].Value).Trim());
                    }
                    else
                    {
                        row.Columns.Add(eRow.AllocatedCells[j].Value);
                    }
                }
                else
                {
                    row.Columns.Add(null);
                }
            }
        }
        /// <summary>
        /// Picks UTF-8 or UTF-16 (Encoding.Unicode) when encodingName equals that encoding's
        /// EncodingName exactly; any other name, null included, gives Encoding.Default.
        /// </summary>
        private static Encoding GetEncoding(string encodingName)
        {
            Encoding enc = Encoding.Default;
            if (encodingName == Encoding.UTF8.EncodingName)
            {
                enc = Encoding.UTF8;
            }
            else if (encodingName == Encoding.Unicode.EncodingName)
            {
                enc = Encoding.Unicode;
            }
            return enc;
        }

        /// <summary>
        /// A basic authentication header ("Basic " and the Base64 of user:password) becomes the
        /// client's Basic credentials when the API URL is https; to a plain-http URL the password
        /// is not sent.
        /// </summary>
        internal static QuaneTecClient GetClient(string APIUrl, string Token, string BasicAuthenticationHeader)
        {
            EndpointAddress endpoint = new EndpointAddress(APIUrl);
            MxEnvironment environment = new MxEnvironment((Compatibility)217);
            QuaneTecClient quaneTecClient = new QuaneTecClient(environment, "BasicHttpBindingEndPoint", endpoint);
            // The scheme check ignores case. Without a header, or for a URL that is not https,
            // only the token is set.
            if (!String.IsNullOrEmpty(BasicAuthenticationHeader) && APIUrl.ToLowerInvariant().StartsWith("https://"))
            {
                BasicHttpBinding binding = (BasicHttpBinding)quaneTecClient.Endpoint.Binding;
                binding.Security.Mode = BasicHttpSecurityMode.Transport;
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
                // Splitting into at most two parts breaks at the first colon only, so a password
                // may itself contain colons. With no colon no credentials are set, though the
                // binding has already been switched to Basic transport security.
                string[] tokens = Encoding.UTF8.GetString(Convert.FromBase64String(BasicAuthenticationHeader.Substring("Basic ".Length))).Split(new char[] { ':' }, 2);
                if (tokens.Length == 2)
                {
                    quaneTecClient.ClientCredentials.UserName.UserName = tokens[0];
                    quaneTecClient.ClientCredentials.UserName.Password = tokens[1];
                }
            }
            // The token is set in every case.
            quaneTecClient.Token = Token;
            return quaneTecClient;
        }
    }
    /// <summary>
    /// One queued import: the uploaded file and its read options, the JSON package, the service
    /// connection details and the history that receives the results. databaseId decides which
    /// worker runs it.
    /// </summary>
    internal class ImportTask
    {
        internal WindowsIdentity m_winIdentity;
        public ImportTask()
        {
            // Captures the identity of the thread that creates the task; RunImportMethodInContext
            // later impersonates this identity on a worker thread.
            m_winIdentity = WindowsIdentity.GetCurrent();
        }
        internal string Token
        {
            get; set;
        }
        internal string APIUrl
        {
            get; set;
        }
        internal string BasicAuthenticationHeader
        {
            get; set;
        }
        internal byte[] spreadheetfile
        {
            get; set;
        }
        internal string fileExtension
        {
            get; set;
        }
        internal string delimiter
        {
            get; set;
        }
        internal string encodingName
        {
            get; set;
        }
        internal bool columnHeaders
        {
            get; set;
        }
        internal string importName
        {
            get; set;
        }
        internal string JSONImportPackage
        {
            get; set;
        }
        internal IHistory history
        {
            get; set;
        }
        internal string sCulture
        {
            get; set;
        }
        internal string databaseId
        {
            get; set;
        }
        /// <summary>
        /// Impersonation applies only when the token ends in "w" and no basic header was given. A
        /// token ending in "w" that comes with a basic header runs under the worker's own identity.
        /// </summary>
        internal bool impersonateCaller
        {
            get
            {
                bool isWindowsAuthenticated = Token.EndsWith("w");
                return isWindowsAuthenticated && string.IsNullOrEmpty(BasicAuthenticationHeader);
            }
        }
    }
}
