// Stand-in for Microsoft.VisualBasic.dll, which Debian's Mono does not ship (and NuGet's
// Microsoft.VisualBasic has no DateAndTime for .NET Framework). It holds only what
// BelreRo.DatabaseFix.DyNamitDoWork calls: DateAndTime.DateDiff and the three enums it passes.
using System;

namespace Microsoft.VisualBasic
{
    public enum DateInterval { Day = 4, Hour = 7, Minute = 8, Second = 9 }

    public enum FirstDayOfWeek { Sunday = 1 }

    public enum FirstWeekOfYear { Jan1 = 1 }

    public sealed class DateAndTime
    {
        /// <summary>Number of whole intervals from date1 to date2 (negative when date2 is earlier).</summary>
        public static long DateDiff(DateInterval interval, DateTime date1, DateTime date2,
            FirstDayOfWeek dayOfWeek = FirstDayOfWeek.Sunday, FirstWeekOfYear weekOfYear = FirstWeekOfYear.Jan1)
        {
            TimeSpan span = date2.Subtract(date1);
            switch (interval)
            {
                case DateInterval.Day: return (long)span.TotalDays;
                case DateInterval.Hour: return (long)span.TotalHours;
                case DateInterval.Minute: return (long)span.TotalMinutes;
                case DateInterval.Second: return (long)span.TotalSeconds;
            }
            throw new ArgumentException("Unsupported interval", "interval");
        }
    }
}
