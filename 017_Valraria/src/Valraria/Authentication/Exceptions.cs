using System;

namespace Valraria.Authentication
{
    /// <summary>The address-book database of a login can't be found or reached.</summary>
    public class DBNotAvailableException : Exception
    {
        public DBNotAvailableException(string message, Exception inner = null) : base(message, inner) { }
    }

    /// <summary>The user has reached the address book's maximum of failed logins within its lockout duration.</summary>
    public class LockedOutException : Exception
    {
        public LockedOutException(string message) : base(message) { }
    }

    /// <summary>The address-book database has a version that this program can't work with.</summary>
    public class CompatibleDbVersionException : Exception
    {
        public CompatibleDbVersionException(string message) : base(message) { }
    }
}
