// Stand-in for the coclass of the BridaTix MaHost COM server (interop MaHost, MaHostClass), which can't be had here.
// "new MaHostClass()" and "new MaHost()" give a host on the one in-memory server of this process (see
// BridaTix.Server.MaHost), as every instance of the real server works on the same databases; its data and logins are
// set up through MaHostClass.Server.
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace BridaTix
{
    [ComImport, Guid("500CDB65-EA2B-11D3-905C-0080C8E65DBE"), CoClass(typeof(MaHostClass))]
    public interface MaHost : IMaHost
    {
    }

    public class MaHostClass : BridaTix.Server.MaHost, MaHost
    {
        /// <summary>The server every MaHostClass works on.</summary>
        public static readonly BridaTix.Server.MaHost Server = new BridaTix.Server.MaHost();

        public MaHostClass() : base(Server)
        {
        }

        public bool GetFileVersionString(out object version)
        {
            version = FileVersionInfo.GetVersionInfo(typeof(MaHostClass).Assembly.Location).FileVersion;
            return version != null;
        }
    }
}
