/*
 * Receives import and global-edit requests, reads connection details from an Authentication object
 * in the JSON, and queues a task for background work instead of running it inside the call. Each
 * operation builds its task, tries to create a history or status record through a client from
 * Engine.GetClient, and queues the task even when that step fails. The reply is "OK" once the task
 * is queued, or "FAIL" when the Authentication object is missing, so import results are never
 * returned through this call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Valraria.Import.CSVImport
{
    public class WCFService : IWCFService
    {
        /// <summary>
        /// Allowed makes the call run as the caller's Windows identity only when the host turns on
        /// ImpersonateCallerForAllOperations, which Server does in windows security mode.
        /// </summary>
        [System.ServiceModel.OperationBehavior(Impersonation = System.ServiceModel.ImpersonationOption.Allowed)]
        public string DoImport(string ImportName, string JSONImportPackage, string JSONAuthentication, byte[] spreadheetfile, string fileExtension, string encodingName, string delimiter, bool columnHeaders)
        {
            string returnvalue = "";

            // A JSONAuthentication that is not valid JSON throws from Parse, before any task is
            // created.
            JObject authenticationOBJ = JObject.Parse(JSONAuthentication);

            if (authenticationOBJ["Authentication"] != null)
            {
                JObject Authentication = (JObject)authenticationOBJ["Authentication"];
                string APIUrl = Authentication["APIUrl"].Value<string>();
                string Token = Authentication["Token"].Value<string>();
                string Auth = Authentication["BasicAuthenticationHeader"].Value<string>();
                string sCulture = Authentication["Culture"].Value<string>();
                string databaseId = Authentication["DatabaseId"].Value<string>();

                ImportTask newTask = new ImportTask()
                {
                    Token = Token,
                    APIUrl = APIUrl,
                    BasicAuthenticationHeader = Auth,
                    fileExtension = fileExtension,
                    delimiter = delimiter,
                    JSONImportPackage = JSONImportPackage,
                    spreadheetfile = spreadheetfile,
                    importName = ImportName,
                    encodingName = encodingName,
                    columnHeaders = columnHeaders,
                    sCulture = sCulture,
                    databaseId = databaseId
                };

                /* Init history at this point */
                IHistory history = null;

                try
                {
                    // When the task asks to impersonate the caller, the client is created and
                    // history is initialised inside that Windows identity, so the API calls made
                    // here run as the caller.
                    if (newTask.impersonateCaller)
                    {
                        using (var WindowsImpersonationContext = newTask.m_winIdentity.Impersonate())
                        {
                            var _client = Engine.GetClient(newTask.APIUrl, newTask.Token, newTask.BasicAuthenticationHeader);
                            history = new BuiltInHistory(_client);
                            history.InitHistory(newTask.JSONImportPackage, newTask.importName);
                        }
                    }
                    else
                    {
                        var _client = Engine.GetClient(newTask.APIUrl, newTask.Token, newTask.BasicAuthenticationHeader);
                        history = new BuiltInHistory(_client);
                        history.InitHistory(newTask.JSONImportPackage, newTask.importName);
                    }
                    
                }
                catch (System.Exception)
                {

                }

                // Any failure creating or initialising history is swallowed, so history may be
                // null, or set but not fully initialised if InitHistory threw, and the task is
                // queued either way.
                newTask.history = history;
                // Server.taskQueue is a static ConcurrentQueue created in the Server constructor,
                // so a Server must exist before imports arrive, and the queue handles enqueues
                // from concurrent calls.
                Server.taskQueue.Enqueue(newTask);
                returnvalue = "OK";
            }
            else
            {
                // FAIL covers only a missing Authentication object, and missing fields inside it
                // are not checked here.
                returnvalue = "FAIL";
            }

            return returnvalue;
        }


        /// <summary>
        /// Same flow as DoImport, but it also reads CurrentUserId and queues onto the global edit
        /// server's own queue.
        /// </summary>
        [System.ServiceModel.OperationBehavior(Impersonation = System.ServiceModel.ImpersonationOption.Allowed)]
        public string DoGlobalEdit(string JSONImportPackage, List<string> globalEditKeyList, string JSONAuthentication)
        {
            string returnvalue = "";

            JObject authenticationOBJ = JObject.Parse(JSONAuthentication);

            if (authenticationOBJ["Authentication"] != null)
            {
                JObject Authentication = (JObject)authenticationOBJ["Authentication"];
                string APIUrl = Authentication["APIUrl"].Value<string>();
                string Token = Authentication["Token"].Value<string>();
                string Auth = Authentication["BasicAuthenticationHeader"].Value<string>();
                string sCulture = Authentication["Culture"].Value<string>();
                string currentUserId = Authentication["CurrentUserId"].Value<string>();
                string databaseId = Authentication["DatabaseId"].Value<string>();

                GlobalEdit.GlobalEditTask newGETask = new GlobalEdit.GlobalEditTask()
                {
                    Token = Token,
                    APIUrl = APIUrl,
                    BasicAuthenticationHeader = Auth,
                    JSONImportPackage = JSONImportPackage,
                    sCulture = sCulture,
                    KeyList = globalEditKeyList,
                    CurrentUserId = currentUserId,
                    databaseId = databaseId
                };

                GlobalEdit.GlobalEditStatus status = null;
                try
                {
                    if (newGETask.impersonateCaller)
                    {
                        using (var WindowsImpersonationContext = newGETask.m_winIdentity.Impersonate())
                        {
                            var _client = Engine.GetClient(newGETask.APIUrl, newGETask.Token, newGETask.BasicAuthenticationHeader);
                            status = new GlobalEdit.GlobalEditStatus(_client, newGETask.CurrentUserId);
                            // The status is sized by the number of keys, so a null key list throws
                            // here and the catch below swallows it, leaving status null.
                            status.Init(globalEditKeyList.Count);
                        }
                    }
                    else
                    {
                        var _client = Engine.GetClient(newGETask.APIUrl, newGETask.Token, newGETask.BasicAuthenticationHeader);
                        status = new GlobalEdit.GlobalEditStatus(_client, newGETask.CurrentUserId);
                        status.Init(globalEditKeyList.Count);
                    }
                }
                catch (System.Exception)
                {

                }

                // As in DoImport, the task is queued with whatever status was produced, which may
                // be null, and the reply is OK.
                newGETask.Status = status;
                GlobalEdit.GlobalEditServer.taskQueue.Enqueue(newGETask);
                returnvalue = "OK";
            }
            else
            {
                returnvalue = "FAIL";
            }

            return returnvalue;
        }
    }
}
