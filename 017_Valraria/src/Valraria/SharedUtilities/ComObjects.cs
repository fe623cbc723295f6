using System.Runtime.InteropServices;

namespace Valraria.SharedUtilities
{
    /// <summary>
    /// Releases the COM objects of the BridaTix server. An object that is not a COM object (as the managed
    /// stand-ins of the server are) holds no COM reference, so there is nothing to release.
    /// </summary>
    public static class ComObjects
    {
        public static int Release(object o)
        {
            return Marshal.IsComObject(o) ? Marshal.ReleaseComObject(o) : 0;
        }
    }
}
