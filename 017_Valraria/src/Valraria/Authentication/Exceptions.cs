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
        public CompatibleDbVersionException(string message, string errorDetail = null) : base(message) { ErrorDetail = errorDetail ?? ""; }

        /// <summary>Why: "NEW" (the database is newer), "OLD" (older) or "SQLONLY" (no such database).</summary>
        public string ErrorDetail { get; private set; }
    }

    /// <summary>A login was refused.</summary>
    public class LoginException : Exception
    {
        public LoginException(string message) : base(message) { }
    }

    /// <summary>What was entered to log in is incomplete or wrong.</summary>
    public class LoginInputException : LoginException
    {
        public LoginInputException(string message) : base(message) { }
    }

    /// <summary>The user's login is disabled.</summary>
    public class LoginDisabledException : LoginException
    {
        public LoginDisabledException(string userId) : base("The login of " + userId + " is disabled.") { }
    }

    /// <summary>The user lacks the administrator role that the program needs.</summary>
    public class AdministratorRoleException : Exception
    {
        public AdministratorRoleException(string message) : base(message) { }
    }

    /// <summary>The Windows (NT) authentication of the user failed.</summary>
    public class NtAuthenticationException : Exception
    {
        public NtAuthenticationException(string message) : base(message) { }
    }
}
