/*
 * Releases the cached MAPI helper first, then runs Utilities.Shutdown, logging entry and exit
 * around both.
 */
using System.Security.Cryptography;

namespace BrivoRia
{
    public static class UtilitiesShutdown
    {
        public static void Shutdown()
        {
            Logger.Enter("Shutdown");

            UtilitiesGetMAPIHelper.Shutdown();

            Utilities.Shutdown();

            Logger.Leave("Shutdown");
        }
    }
}
