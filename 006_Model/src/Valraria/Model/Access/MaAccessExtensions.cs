/*
 * Both conversion helpers return the current local time, and both AssignFrom extensions leave
 * their target unchanged.
 */
using System;

using Valraria.Data.Types;
using Valraria.Data.Records;
using Valraria.Data.Entities;

namespace Valraria.Model.Access
{
    public static class MaAccessExtensions
    {
        public static DateTime CreateFromMaAccess(string dt, bool utc)
        {
            return DateTime.Now;
        }

        /// <summary>
        /// Ignores all three arguments, including toUtc, so the result is always local time from
        /// DateTime.Now.
        /// </summary>
        public static DateTime ConvertFromMaAccess(string dt, bool isUtc, bool toUtc)
        {
            return DateTime.Now;
        }

        public static void AssignFrom(this DateTimeValue v, DateTimeSchema sch, string dt, IContext ctx)
        {

        }

        public static void AssignFrom(this DateTimeField v, string dt, IContext ctx)
        {

        }

    }
}
