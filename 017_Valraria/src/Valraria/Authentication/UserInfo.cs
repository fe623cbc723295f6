using System;
using System.Collections.Generic;

namespace Valraria.Authentication
{
    /// <summary>A Windows account mapped to a user of an address book.</summary>
    [Serializable]
    public class NtUserInfo
    {
        public string NtUser { get; set; }
        public int NtUserEnabled { get; set; }

        public NtUserInfo(string ntUser, int ntUserEnabled)
        {
            NtUser = ntUser;
            NtUserEnabled = ntUserEnabled;
        }
    }

    /// <summary>The failed logins of a user of an address book since the last good one.</summary>
    public class FailureUserInfo
    {
        public string UserID { get; set; }
        public int NumFailures { get; set; }
        public DateTime DateTimeFailures { get; set; }
    }

    /// <summary>An identity provider that an address book offers at login ("valraria" is the native one).</summary>
    public class IdPInfo
    {
        public enum IdPStatus
        {
            Disabled = 0,
            Enabled = 1
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public int Status { get; set; }
        public string Login { get; set; }
    }

    /// <summary>The identity providers of an address book, read as a list or as an array.</summary>
    public class IdPList : List<IdPInfo>
    {
        public static implicit operator IdPInfo[](IdPList list) { return list.ToArray(); }
    }
}
