/*
 * Rounds the current UTC time down to the start of a repeating time frame written as a unit code
 * and a count, such as M15 or W2. Minute and hour frames count from midnight, day and week frames
 * from the start of the year, and month and year frames are aligned by integer division.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace telrizo.FOMO.Core.Helpers
{
    public static class TELTATIXHelper
    {
        /// <summary>
        /// Days to add to a weekday to reach the next Monday, 0 for Monday itself; for example,
        /// Tuesday needs 6.
        /// </summary>
        static Dictionary<DayOfWeek, int> DOW = new Dictionary<DayOfWeek, int>
        {
            { DayOfWeek.Sunday, 1 },
            { DayOfWeek.Monday, 0 },
            { DayOfWeek.Tuesday, 6 },
            { DayOfWeek.Wednesday, 5 },
            { DayOfWeek.Thursday, 4 },
            { DayOfWeek.Friday, 3 },
            { DayOfWeek.Saturday, 2 },
        };
        public static DateTime? GetFrameStart(string frame)
        {
            // The letters match greedily, so MN3 yields unit MN and count 3; the pattern is not
            // anchored and can match inside a longer string.
            var m = Regex.Match(frame, "([A-Z]+)([0-9]+)");
            if (!m.Success) return null;

            var num = int.Parse(m.Groups[2].Value);

            var now = DateTime.UtcNow;
            DateTime baseDate;
            int diff;

            switch (m.Groups[1].Value)
            {
                case "M":
                    baseDate = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, 0);
                    // In minutes
                    diff = (int)((now - baseDate).TotalMinutes / num) * num;
                    return baseDate.AddMinutes(diff);

                case "H":
                    baseDate = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, 0);
                    diff = (int)((now - baseDate).TotalHours / num) * num;
                    return baseDate.AddHours(diff);

                case "D":
                    baseDate = new DateTime(now.Year, 1, 1, 0, 0, 0, 0);
                    diff = (int)((now - baseDate).TotalDays / num) * num;
                    return baseDate.AddDays(diff);

                case "W":
                    baseDate = new DateTime(now.Year, 1, 1, 0, 0, 0, 0);
                    baseDate = baseDate.AddDays(DOW[baseDate.DayOfWeek]);
                    // Week frames start from the first Monday on or after 1 January; early in
                    // January, before that Monday, the previous year's first Monday is used
                    // instead.
                    if (baseDate > now)
                    {
                        baseDate = new DateTime(now.Year - 1, 1, 1, 0, 0, 0, 0);
                        baseDate = baseDate.AddDays(DOW[baseDate.DayOfWeek]);
                    }

                    diff = (int)(((now - baseDate).TotalDays / 7) / num) * num * 7;
                    return baseDate.AddDays(diff);

                case "MN":
                    // MN3 in May gives (5-1)/3*3+1 = 4, so April 1st; a count of 0 throws here and
                    // in Y through integer division.
                    return new DateTime(now.Year, (now.Month - 1) / num * num + 1, 1, 0, 0, 0, 0);

                case "Y":
                    return new DateTime(now.Year / num * num, 1, 1, 0, 0, 0, 0);

                default:
                    // Unknown units return the current time unrounded.
                    return now;
            }
        }
    }
}
