/*
 * An exception that carries a ValrariaSyncService.enSyncError code along with its message text.
 */
using System;

namespace BrivoRia
{
    class MaxSyncException : System.Exception
    {
        public ValrariaSyncService.enSyncError ErrorCode { get; private set; }
        public MaxSyncException(ValrariaSyncService.enSyncError enError, string sMessage) : base(sMessage) 
        {
            ErrorCode = enError;
        }
    }
}
