using System;

namespace BrivoRia
{
    /// <summary>
    /// A sync range offset such as "5 days" or "2 weeks", stored in the sync criteria XML as "5 Days".
    /// </summary>
    public class MaxSyncTimeSpan
    {
        public enum MaxSyncTimeSpanInterval
        {
            Days = 0,
            Weeks = 1,
            Months = 2
        }

        public int Value;
        public MaxSyncTimeSpanInterval Interval;

        /// <summary>Reads "N Interval"; a missing or bad text gives the defaults.</summary>
        public MaxSyncTimeSpan(string text, MaxSyncTimeSpanInterval defaultInterval, int defaultValue)
        {
            Value = defaultValue;
            Interval = defaultInterval;
            string[] parts = (text ?? "").Split(' ');
            int value;
            MaxSyncTimeSpanInterval interval;
            if (parts.Length == 2 && int.TryParse(parts[0], out value) && Enum.TryParse(parts[1], out interval))
            {
                Value = value;
                Interval = interval;
            }
        }

        /// <summary>The time this span after (forward) or before the given time.</summary>
        public DateTime AdjustedTime(DateTime time, bool forward)
        {
            int n = forward ? Value : -Value;
            switch (Interval)
            {
                case MaxSyncTimeSpanInterval.Weeks: return time.AddDays(7 * n);
                case MaxSyncTimeSpanInterval.Months: return time.AddMonths(n);
                default: return time.AddDays(n);
            }
        }

        public override string ToString()
        {
            return Value + " " + Interval;
        }
    }
}
