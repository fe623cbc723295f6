/*
 * Holds the data for one queued global edit job and captures the Windows identity of the thread
 * that constructs it.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;

namespace Valraria.Import.CSVImport.GlobalEdit
{
    
    internal class GlobalEditTask
    {
        // object that holds information on a global edit job
        internal WindowsIdentity m_winIdentity;

        public GlobalEditTask()
        {
            this.m_winIdentity = WindowsIdentity.GetCurrent();
        }

        internal string Token { get; set; }
        internal string APIUrl { get; set; }
        internal string BasicAuthenticationHeader { get; set; }
        internal String JSONImportPackage { get; set; }
        internal string sCulture { get; set; }
        internal List<string> KeyList { get; set; }
        internal GlobalEditStatus Status { get; set; }
        internal String CurrentUserId { get; set; }
        internal String databaseId { get; set; }

        /// <summary>
        /// True only when Token ends with "w" and no basic authentication header is set; Token must
        /// be assigned first, because a null Token makes this getter throw.
        /// </summary>
        internal bool impersonateCaller
        {
            get
            {
                var notGlobal = Token.EndsWith("w");
                return notGlobal && String.IsNullOrEmpty(BasicAuthenticationHeader);
            }    
        }
    }
}
