using System;
using System.Globalization;

namespace QuaneTec.Client
{
    /// <summary>
    /// Represents the time and date context of a subscriber.
    /// </summary>
    public interface IDateTimeContext
    {
        /// <summary>
        /// The current time value in the subscriber's time zone.
        /// </summary>
        DateTime Now { get; }

        /// <summary>
        /// The current time value in UTC.
        /// </summary>
        DateTime UtcNow { get; }

        /// <summary>
        /// The time zone of the subscriber.
        /// </summary>
        TimeZoneInfo TimeZoneInfo { get; }

        /// <summary>
        /// The time zone identifier of the subscriber.
        /// </summary>
        string TimeZoneId { get; }

        /// <summary>
        /// True if the <see cref="DateTime"/> of this instance should use the 'Z' designator when rendered as a <see cref="string"/>, otherwise false.
        /// </summary>
        bool TimeZoneDesignator { get; }

        /// <summary>
        /// The culture of the subscriber.
        /// </summary>
        CultureInfo CultureInfo { get; }

        /// <summary>
        /// The culture identifier of the subscriber.
        /// </summary>
        string CultureId { get; }
    }
}
