/*
 * Base for the entity access classes: it holds the client and keeps the messages of the most
 * recent service call, which each ReturnWith helper overwrites before handing back its result.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using QuaneTec.Client.Object;
using QuaneTec.Client.TJson;
using QuaneTec.Client.Query;

namespace QuaneTec.Client
{
    public abstract class Access
    {
        protected QuaneTecClient client;
        protected List<QuaneTecClient.Result.Info> lastMsgs;

        public Access(QuaneTecClient client)
        {
            this.client = client;
        }

        protected int ReturnWith(int retVal)
        {
            // Clears the messages so that an earlier call's messages are not reported after this
            // one.
            lastMsgs = null;
            return retVal;
        }
        protected int ReturnWith(int retVal, List<QuaneTecClient.Result.Info> msgs)
        {
            lastMsgs = msgs;
            return retVal;
        }
        protected IEnumerable<T> ReturnWith<T>(IEnumerable<T> e, List<QuaneTecClient.Result.Info> msgs) where T : MxObject
        {
            lastMsgs = msgs;
            return e;
        }
        protected T ReturnWith1<T>(IEnumerable<T> e, List<QuaneTecClient.Result.Info> msgs) where T : MxObject
        {
            lastMsgs = msgs;
            // A failed read passes null and gets null back; otherwise the result is the first
            // record, or null if none came back.
            if (e == null) { return null; }
            return e.FirstOrDefault();
        }

        /// <summary>
        /// Get out-bound parameter values of service call(results from last service call)
        /// </summary>
        public void GetLastMessages(out List<QuaneTecClient.Result.Info> msgs)
        {
            msgs = this.lastMsgs;
        }
    }
}
