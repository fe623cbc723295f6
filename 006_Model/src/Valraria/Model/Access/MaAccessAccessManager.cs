/*
 * Wraps a lazily created BridaTix COM host and hands out COM objects that the host creates for one
 * login string, keeping each object in a per-name cache. The MaHost property builds and
 * initialises the host on first use inside a pushed activation context. Get and the data machine
 * name lookups both go through that property. Dispose releases every cached object and then the
 * host, so objects obtained from Get must not be used after disposal.
 */
using BridaTix;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Valraria.Model.Access
{
    public class MaAccessAccessManager : MxDisposable
    {
        protected string abKey;
        protected string loginString;
        protected bool convertTimeZone;        
        /// <summary>
        /// COM objects returned by Get, keyed by the name passed to CreateObject; Dispose releases
        /// each one.
        /// </summary>
        protected Dictionary<string, object> objectCache;
        protected BridaTix.IMaHost maHost;

        /// <summary>
        /// Names per data machine id, filled on demand by GetDataMachineName; null is stored for
        /// ids the host could not resolve.
        /// </summary>
        protected Dictionary<int, string > DataMachineNameCache = new Dictionary<int, string>();

        public MaAccessAccessManager(string abKey, string loginString)
        {
            this.abKey = abKey;
            this.loginString = loginString;
            this.maHost = null;
            this.objectCache = new Dictionary<string, object>();
        }

        public T Get<T>(string name)
        {
            object obj = null;
            if (!objectCache.TryGetValue(name, out obj))
            {
                // The cast runs before the object is stored, so an object that is not a T throws
                // here and is never cached. Later calls with the same name return the cached
                // object cast to whatever T they ask for.
                obj = (T)this.MaHost.CreateObject(name, loginString);
                objectCache[name] = obj;
            }

            return ((T)obj);
        }

        public string RetrieveDataMachineName(int id)
        {
            string name;
            if (!MaHost.RetrieveDataMachineName(loginString, id, out name))
            {
                return null;
            }

            return name;
        }

        public string GetDataMachineName(int dmid)
        {
            string name;
            if (!DataMachineNameCache.TryGetValue(dmid, out name))
            {
                name = RetrieveDataMachineName(dmid);
                // Add is safe because the key was just found absent. A null name is cached as
                // well, so a failed id is not sent to the host again.
                DataMachineNameCache.Add(dmid, name);
            }

            return name;
        }

        #region dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (objectCache != null)
                {
                    foreach(var kvp in objectCache)
                    {
                        Marshal.ReleaseComObject(kvp.Value);
                    }

                    objectCache = null;
                }

                if (maHost != null)
                {
                    Marshal.ReleaseComObject(maHost);
                    maHost = null;
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        internal IMaHost MaHost
        {
            get
            {
                // The activation context must be active while the host is created and initialized,
                // and is popped on every call, even when the host already exists or creating it
                // throws.
                var cookie = RegFreeCOM.PushActivationContext();
                try
                {
                    if (maHost == null)
                    {
                        maHost = new BridaTix.MaHostClass();
                        maHost.Init("Valraria.Net", abKey, 4, "", "");
                        maHost.EnableTimeZoneConversion(convertTimeZone);
                    }
                }
                finally
                {
                    RegFreeCOM.PopActivationContext(cookie);
                }

                return maHost;
            }                       
        }
    }
}
