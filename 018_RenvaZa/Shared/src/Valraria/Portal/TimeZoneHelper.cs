using System;
using System.Web;
using Valraria.Data;

namespace Valraria.Portal.Shared
{
    /// <summary>
    /// The time zone of the signed-in user: the one set in the user's preferences, else the one whose offset matches
    /// the browser's at sign-in. It is set up at sign-in (InitializeTimeZoneHelper) and kept in the session.
    /// </summary>
    public class TimeZoneHelper
    {
        private const string SessionKeyPrefix = "__TimeZoneHelper_";
        private readonly TimeZoneInfo zone;

        private TimeZoneHelper(TimeZoneInfo zone)
        {
            this.zone = zone;
        }

        /// <param name="clientOffsetMinutes">The browser's offset from UTC in minutes (east positive).</param>
        public static void InitializeTimeZoneHelper(string userKey, UserAccess userAccess, int clientOffsetMinutes)
        {
            TimeZoneInfo zone = null;
            bool autoAdjustDaylightSaving = false;
            userAccess.GetUserTimeZoneInfo(userKey, ref zone, ref autoAdjustDaylightSaving);
            if (zone == null)
                zone = LookupTimeZoneByClientTimeOffset(clientOffsetMinutes);
            HttpContext.Current.Session[SessionKeyPrefix + userKey] = new TimeZoneHelper(zone);
        }

        /// <summary>The helper of the user the session holds under <paramref name="userSessionKey"/>; the server's
        /// own time zone when none was set up.</summary>
        public static TimeZoneHelper GetLoginUserTimeZoneHelper(string userSessionKey)
        {
            HttpContext context = HttpContext.Current;
            MxObject user = context == null || context.Session == null ? null : context.Session[userSessionKey] as MxObject;
            TimeZoneHelper helper = user == null ? null : context.Session[SessionKeyPrefix + user.Key] as TimeZoneHelper;
            return helper ?? new TimeZoneHelper(TimeZoneInfo.Local);
        }

        /// <summary>A time zone whose offset from UTC is <paramref name="offsetMinutes"/>: the server's own when it
        /// has that offset now, else the first system zone of that standard offset, else a fixed zone.</summary>
        public static TimeZoneInfo LookupTimeZoneByClientTimeOffset(int offsetMinutes)
        {
            TimeSpan offset = TimeSpan.FromMinutes(offsetMinutes);
            if (TimeZoneInfo.Local.GetUtcOffset(DateTime.Now) == offset)
                return TimeZoneInfo.Local;
            foreach (TimeZoneInfo z in TimeZoneInfo.GetSystemTimeZones())
            {
                if (z.BaseUtcOffset == offset)
                    return z;
            }
            string name = "UTC" + (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString(@"hh\:mm");
            return TimeZoneInfo.CreateCustomTimeZone(name, offset, name, name);
        }

        public DateTime ConvertServerTimeToUserTime(DateTime serverTime)
        {
            return TimeZoneInfo.ConvertTime(serverTime, TimeZoneInfo.Local, zone);
        }

        public DateTime GetUserLocalToday()
        {
            return ConvertServerTimeToUserTime(DateTime.Now).Date;
        }
    }
}
