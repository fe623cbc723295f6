/*
 * Holds the per-client settings that go out with every request: the compatibility level, and a
 * date-time context made of a culture, a time zone and a designator flag. MxEnvironment owns a
 * replaceable IDateTimeContext. DateTimeContext keeps the time zone either as a TimeZoneInfo or as
 * a string id, and its Use* methods switch between the two forms.
 * QuaneTecClient.AddGlobalizationTo reads CultureId, TimeZoneId and TimeZoneDesignator from this
 * context.
 */
using System;
using System.Globalization;
using QuaneTec.Client.TJson;
using QuaneTec.Client.Object;

namespace QuaneTec.Client
{
    public class MxEnvironment
    {
        public Compatibility CompatibilityLevel;
        protected IDateTimeContext dctx;
        public IDateTimeContext DateTimeContext { get { return dctx; } }

        /// <summary>
        /// By default the level is L2P17, and the context is UTC with the current thread's culture.
        /// </summary>
        public MxEnvironment(Compatibility cl = Compatibility.L2P17)
        {
            this.CompatibilityLevel = cl;
            this.dctx = new DateTimeContext();
        }

        public void SetDateTimeContext(IDateTimeContext ctx)
        {
            dctx = ctx;
        }
    }

    public class DateTimeContext : IDateTimeContext
    {
        protected string tziid; // timezoneinfo id, actually windows timezone name, unless defined by the user
        protected TimeZoneInfo tzi;
        protected bool timeZoneDesignator;
        protected System.Globalization.CultureInfo cultureInfo;

        public DateTime Now { get { return DateTime.Now; } }
        public DateTime UtcNow { get { return DateTime.UtcNow; } }
        public TimeZoneInfo TimeZoneInfo { get { return tzi; } }
        public string TimeZoneId { get { return tziid; } }
        public bool TimeZoneDesignator { get { return timeZoneDesignator; } }
        public CultureInfo CultureInfo { get { return cultureInfo; } }
        public string CultureId { get { return this.CultureInfo.Name; } }

        public DateTimeContext()
        {
            this.tziid = null;
            // The default keeps UTC as a TimeZoneInfo but leaves the id null, so TimeZoneId
            // reports null.
            this.tzi = TimeZoneInfo.Utc;
            this.timeZoneDesignator = true;
            this.cultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
        }

        public DateTimeContext(TimeZoneInfo tzi, System.Globalization.CultureInfo ci = null, bool tzd = true)
        {
            this.tziid = null;
            this.tzi = tzi;
            this.timeZoneDesignator = tzd;
            this.cultureInfo = ci;
        }
        /// <summary>
        /// The string form leaves tzi null. In every constructor and Use* method, only one of tzi
        /// and tziid is set.
        /// </summary>
        public DateTimeContext(string tziid, System.Globalization.CultureInfo ci = null, bool tzd = true)
        {
            this.tziid = tziid;
            this.tzi = null;
            this.timeZoneDesignator = tzd;
            this.cultureInfo = ci;
        }

        public void UseCurrentUserTimeZone()
        {
            // Stores a fixed marker id in place of a TimeZoneInfo and forces the designator on.
            // The id is sent unchanged as the TimeZone value.
            this.tziid = "$CURRENTUSER()";
            this.tzi = null;
            this.timeZoneDesignator = true;
        }

        public void UseUtcTimeZone(bool tzd = true)
        {
            UseTimeZone(TimeZoneInfo.Utc, tzd);
        }

        public void UseLocalTimeZone(bool tzd = true)
        {
            UseTimeZone(TimeZoneInfo.Local, tzd);
        }

        public void UseTimeZone(TimeZoneInfo tzi, bool tzd = true)
        {
            // Clears the id, so after UseUtcTimeZone or UseLocalTimeZone, TimeZoneId is null and
            // only TimeZoneInfo is set.
            this.tziid = null;
            this.tzi = tzi;            
            this.timeZoneDesignator = tzd;
        }

        public void UseCulture(System.Globalization.CultureInfo ci)
        {
            this.cultureInfo = ci;
        }
    }
}
