// Stand-in for the add-in extensibility library (Extensibility.dll) that Office hosts use to load COM add-ins;
// this is not the real library. The host (Outlook, Word, or an example playing their part) calls these members
// on the add-in's Connect class.
using System;
using System.Runtime.InteropServices;

namespace Extensibility
{
    /// <summary>How the add-in was loaded.</summary>
    public enum ext_ConnectMode
    {
        ext_cm_AfterStartup = 0,
        ext_cm_Startup = 1,
        ext_cm_External = 2,
        ext_cm_CommandLine = 3
    }

    /// <summary>Why the add-in is unloaded.</summary>
    public enum ext_DisconnectMode
    {
        ext_dm_HostShutdown = 0,
        ext_dm_UserClosed = 1
    }

    /// <summary>The interface every COM add-in implements; the host calls it.</summary>
    [Guid("B65AD801-ABAF-11D0-BB8B-00A0C90F2744")]
    public interface IDTExtensibility2
    {
        void OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom);
        void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom);
        void OnAddInsUpdate(ref Array custom);
        void OnStartupComplete(ref Array custom);
        void OnBeginShutdown(ref Array custom);
    }
}
