using System;
using System.IO;
using System.IO.Pipes;

namespace BrivoRia.NamedPipes
{
    /// <summary>
    /// One request and its answer over a named pipe, as the Windows CallNamedPipe call does: connect within the
    /// time-out, send, read the answer, close. False when no one serves the pipe (the browser is not running).
    /// </summary>
    internal static class NamedPipeNative
    {
        internal static bool CallNamedPipe(string lpNamedPipeName, byte[] lpInBuffer, uint nInBufferSize,
            byte[] lpOutBuffer, uint nOutBufferSize, byte[] lpBytesRead, uint nTimeOut)
        {
            string name = lpNamedPipeName.Substring(lpNamedPipeName.LastIndexOf('\\') + 1);
            try
            {
                using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", name, PipeDirection.InOut))
                {
                    pipe.Connect((int)nTimeOut);
                    pipe.Write(lpInBuffer, 0, (int)nInBufferSize);
                    pipe.Flush();
                    int read = pipe.Read(lpOutBuffer, 0, (int)nOutBufferSize);
                    BitConverter.GetBytes(read).CopyTo(lpBytesRead, 0);
                    return true;
                }
            }
            catch (Exception e) when (e is TimeoutException || e is IOException || e is NotImplementedException || e is PlatformNotSupportedException)
            {
                return false;
            }
        }
    }
}
