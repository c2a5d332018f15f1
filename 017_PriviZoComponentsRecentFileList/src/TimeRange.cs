/*
 * Half-open span of time, start included and end excluded, with helpers that build ranges from
 * midnight of the current local day.
 */
using System;

namespace PriviZo.Components.RecentFileList
{
    public struct TimeRange
    {
        public DateTime Start { get; }
        public DateTime End { get; }

        public TimeRange(DateTime start, DateTime end)
        {
            // Equal start and end are allowed and give a range that contains no time.
            if (start > end) throw new ArgumentException(string.Format("Start:{0} must earlier than end:{1}", start, end));
            Start = start;
            End = end;
        }

        public bool IsInRange(DateTime time)
        {
            return Start <= time && time < End;
        }

        public static TimeRange Today()
        {
            DateTime start = DateTime.Today;
            DateTime end = start + GetDaySpan(1);
            return new TimeRange(start, end);
        }
    
        public static TimeRange FromToday(int days)
        {
            if(days < 0) throw new ArgumentOutOfRangeException("days is expected to greater than 0.");
            DateTime end = DateTime.Today + GetDaySpan(1);
            // FromToday(0) covers today only; FromToday(2) starts two midnights before today's and
            // ends at tomorrow's midnight.
            DateTime start = end - GetDaySpan(days + 1);
            return new TimeRange(start, end);
        }
    
        public static TimeRange DaysAgo(int day)
        {
            if (day < 0) throw new ArgumentOutOfRangeException("day is expected to greater than 0.");
            DateTime start = DateTime.MinValue;
            // DaysAgo(1) ends at today's midnight, so it covers everything before today;
            // DaysAgo(2) also excludes yesterday.
            DateTime end = DateTime.Today - GetDaySpan(day - 1); // last day end time is equal to today start time.
            return new TimeRange(start, end);
        }
    
        private static TimeSpan GetDaySpan(int days)
        {
            return new TimeSpan(days, 0, 0, 0);
        }
    }
}
