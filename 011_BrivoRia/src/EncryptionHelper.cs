using System;

namespace BrivoRia
{
    /// <summary>
    /// Decodes the add-in's encrypted built-in strings (Options.s_EncryptedEntropy). The decoder is not part of
    /// this tree and is not rebuilt: these strings stay hidden, so the call fails.
    /// </summary>
    internal static class EncryptionHelper
    {
        internal static string Decrypt(byte[] encrypted)
        {
            throw new NotSupportedException("The add-in's encrypted built-in strings are not available.");
        }
    }
}
