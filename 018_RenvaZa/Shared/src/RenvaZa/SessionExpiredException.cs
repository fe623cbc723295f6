using System;

namespace RenvaZa
{
    /// <summary>Thrown by a page when its session holds no signed-in user; Application_Error sends the browser to the
    /// sign-in page when it sees it.</summary>
    [Serializable]
    public class SessionExpiredException : Exception
    {
        public SessionExpiredException() : base("The session has expired.") { }
        public SessionExpiredException(string message) : base(message) { }
    }
}
