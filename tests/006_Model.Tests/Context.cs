using System;
using System.Globalization;
using System.Linq;
using Valraria.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valraria.Model.Tests
{
    /// <summary>
    /// The object model as a host opens it: an AccessContext for one login of an address book on the
    /// in-memory BridaTix server, with the data layer's security context.
    /// </summary>
    public abstract class OnContext
    {
        protected readonly string Login = "CRMDB;user=ADMIN;" + Guid.NewGuid().ToString("N");
        protected readonly AccessContext Context;

        protected OnContext()
        {
            BridaTix.MaHostClass.Server.AddLogin(Login, "ADMIN", "CRMDB", "localhost");
            if (!Table("Users").Rows.Any(r => Equals(r["User_Id"], "ADMIN")))
                Table("Users").Add(new { User_Id = "ADMIN", User_DisplayName = "Administrator", User_Email_Address = "admin@example.com", Max_UD_Rights = new short[] { 0 } });
            Context = new AccessContext(new Clock(), new ValrariaDataSecurityContext(Login, "Tests", "CRMDB", "ADMIN"),
                "CRMDB", Login, "Tests", "ADMIN", false, new VersionInfo(3, 0));
        }

        /// <summary>A context for another user of the same address book, the row added to Users the first time.</summary>
        protected static AccessContext ContextAs(string userId, Func<object> row)
        {
            if (!Table("Users").Rows.Any(r => Equals(r["User_Id"], userId)))
                Table("Users").Add(row());
            string login = "CRMDB;user=" + userId + ";" + Guid.NewGuid().ToString("N");
            BridaTix.MaHostClass.Server.AddLogin(login, userId, "CRMDB", "localhost");
            return new AccessContext(new Clock(), new ValrariaDataSecurityContext(login, "Tests", "CRMDB", userId),
                "CRMDB", login, "Tests", userId, false, new VersionInfo(3, 0));
        }

        protected static BridaTix.Server.Table Table(string name)
        {
            return BridaTix.MaHostClass.Server.Table(name);
        }

        private sealed class Clock : IDateTimeContext
        {
            public DateTime Now { get { return new DateTime(2026, 3, 10, 9, 30, 0); } }
            public DateTime UtcNow { get { return Now; } }
            public bool IsDatabaseUtc { get { return false; } }
            public TimeZoneInfo TimeZoneInfo { get { return TimeZoneInfo.Utc; } }
            public bool TimeZoneDesignator { get { return false; } }
            public CultureInfo CultureInfo { get { return CultureInfo.InvariantCulture; } }
            public bool ShortDateTimeFormat { get { return false; } }
        }
    }
}
