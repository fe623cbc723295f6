using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;
using System.Collections;

namespace Valraria
{
    /// <summary>
    /// A container class to manage functions required to be executed on startup.
    /// </summary>
    internal class RunonceList : System.Collections.Stack
    {
        private static object _lockStaticMembers = new object();

        internal static RunonceList _instance;

        // Static constructor for RunonceList
        [System.Security.SecurityCritical()]
        static RunonceList()
        {
            // The single instance is built on first use of the type, which hooks the shutdown
            // events.
            _instance = new RunonceList();
        }

        /// <summary>
        /// Hook the AppDomain events and registers the method that runs all
        /// pushed event handlers.
        /// </summary>
        [System.Security.SecuritySafeCritical()]
        private RunonceList()
        {
            EventHandler runList = new EventHandler(RunonceCleanup);
            // Both events are hooked; a handler list may run once per event, so handlers should
            // tolerate repeated calls.
            AppDomain.CurrentDomain.DomainUnload += runList;
            AppDomain.CurrentDomain.ProcessExit += runList;
        } // Constructor (RunonceList)

        /// <summary>
        /// Pushes an event handler onto the stack of event handlers.
        /// </summary>
        /// <param name="handler">The event handler to be pushed onto the stack.</param>
        [System.Security.SecuritySafeCritical()]
        internal void AddRunonce(EventHandler handler)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                try
                {
                }
                finally
                {
                    // Taking the lock inside a finally of a constrained region keeps a thread
                    // abort from leaving it held without lockTaken set.
                    Monitor.Enter(_lockStaticMembers, ref lockTaken);
                    // None of the alarms on FxCop should go off here...
                    // I'm using the PrepareDelegate method to prevent
                    // preparation failures in the finally block.
                    RuntimeHelpers.PrepareDelegate(handler);
                }
                // Reliable
                Push(handler);
                // End Reliable
            } // try 
            finally
            {
                // Release only if Enter actually succeeded, otherwise Exit would throw.
                if (lockTaken)
                {
                    Monitor.Exit(_lockStaticMembers);
                }
            } // finally 
        } // AddRunonce

        /// <summary>
        /// Performs any registered event handler cleanup operations.
        /// </summary>
        [System.Security.SecurityCritical()]
        [PrePrepareMethod()]
        private void RunonceCleanup(object sender, EventArgs args)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                try
                {
                }
                finally
                {
                    Monitor.Enter(_lockStaticMembers, ref lockTaken);
                }
                // Reliable
                IEnumerator e = GetEnumerator();
                while (e.MoveNext())
                {
                    ((EventHandler)e.Current)(sender, args);
                }
            } // try 
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(_lockStaticMembers);
                }
            } // finally 
        } // RunonceCleanup
    }
}
