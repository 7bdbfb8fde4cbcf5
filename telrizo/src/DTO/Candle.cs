/*
 * Describes one price bar with open, close, high and low prices, volume totals and a timestamp,
 * and supplies static helpers that place times into period buckets. GetOpenTime floors a time to
 * the start of its bucket. GetCloseTime builds on it to find where the next bucket begins. Merge
 * uses GetOpenTime to roll fine candles into coarser ones. The helpers share only the weekday
 * offset table, which nothing here writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace telrizo.DTO
{
    [DataContract]
    public class Candle
    {
        [DataMember]
        public Decimal Open { get; set; }
        [DataMember]
        public Decimal Close { get; set; }
        [DataMember]
        public Decimal High { get; set; }
        [DataMember]
        public Decimal Low { get; set; }
        [DataMember]
        public Decimal BuyVolume { get; set; }
        [DataMember]
        public Decimal SellVolume { get; set; }
        [DataMember]
        public Decimal Volume { get; set; }
        [DataMember]
        public Decimal BaseVolume { get; set; }
        [DataMember]
        public Decimal BaseBuyVolume { get; set; }
        [DataMember]
        public Decimal BaseSellVolume { get; set; }
        [DataMember]
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Days to add to a January 1 on each weekday to reach the first Monday on or after it, so
        /// week buckets in GetOpenTime always start on a Monday.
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

        /// <summary>
        /// Adds one interval to GetOpenTime's result, so it follows the same alignment. An unknown
        /// period returns time unchanged.
        /// </summary>
        public static DateTime GetCloseTime(DateTime time, Period period, int interval)
        {

            DateTime open = GetOpenTime(time, period, interval);
            DateTime tmp;
            switch (period)
            {
                // Minute buckets restart at midnight, so only a bucket that would cross the day is cut
                // back to midnight; e.g. 7-minute buckets opening at 23:55 close at 00:00, not
                // 00:02.
                case Period.M:
                    tmp = open.AddMinutes(interval);
                    if (tmp.Day == open.Day)
                        return tmp;
                    return tmp.Date;
                // Hour buckets also restart at midnight. Subtracting tmp.Hour lands on midnight,
                // e.g. 5-hour buckets opening at 20:00 reach 01:00 and are cut back to 00:00.
                case Period.H:
                    tmp = open.AddHours(interval);
                    if (tmp.Day == open.Day)
                        return tmp;
                    return tmp.AddHours(-tmp.Hour);
                case Period.D:
                    // Day buckets count from January 1, so one running past the year end closes at
                    // January 1 of the new year rather than days into it.
                    tmp = open.AddDays(interval);
                    if (tmp.Year == open.Year)
                        return tmp;
                    return new DateTime(tmp.Year, 1, 1, 0, 0, 0, 0);
                case Period.W:
                    // Week buckets are not clipped at the year end.
                    return open.AddDays(interval * 7);
                case Period.MN:
                    // Month groups start in January, e.g. 5-month groups opening in November would
                    // end in April but close at January 1.
                    tmp = open.AddMonths(interval);
                    if (tmp.Year == open.Year)
                        return tmp;
                    return new DateTime(tmp.Year, 1, 1, 0, 0, 0, 0);
                case Period.Y:
                    return open.AddYears(interval);
            }
            return time;
        }
        /// <summary>
        /// Floors time to its bucket start by truncating the non-negative quotient with an (int)
        /// cast. Minutes and hours count from midnight, days, weeks and months from the start of
        /// the year, and years from zero. Results come from the DateTime constructor, so their Kind
        /// is Unspecified. Interval must be positive; zero throws in the month and year cases.
        /// </summary>
        public static DateTime GetOpenTime(DateTime time, Period period, int interval)
        {
            DateTime baseTime;
            int baseLong;
            switch (period)
            {
                case Period.M:
                    baseTime = new DateTime(time.Year, time.Month, time.Day, 0, 0, 0, 0);
                    // e.g. 15-minute buckets at 10:37: 637 / 15 = 42.46, truncated to 42, times 15
                    // = 630, giving 10:30.
                    baseLong = (int)((time - baseTime).TotalMinutes / interval)*interval;
                    return baseTime.AddMinutes(baseLong);
                case Period.H:
                    baseTime = new DateTime(time.Year, time.Month, time.Day, 0, 0, 0, 0);
                    baseLong = (int)((time - baseTime).TotalHours / interval)*interval;
                    return baseTime.AddHours(baseLong);
                case Period.D:
                    baseTime = new DateTime(time.Year, 1, 1, 0, 0, 0, 0);
                    baseLong = (int)((time - baseTime).TotalDays / interval)*interval;
                    return baseTime.AddDays(baseLong);
                case Period.W:
                    baseTime = new DateTime(time.Year, 1, 1, 0, 0, 0, 0);
                    baseTime = baseTime.AddDays(DOW[baseTime.DayOfWeek]);
                    // Times before the year's first Monday belong to the previous year's last
                    // weeks, so counting restarts from that year's first Monday.
                    if (baseTime > time)
                    {
                        baseTime = new DateTime(time.Year - 1, 1, 1, 0, 0, 0, 0);
                        baseTime = baseTime.AddDays(DOW[baseTime.DayOfWeek]);
                    }
                    baseLong = (int)((time - baseTime).TotalDays/7/interval) *interval *7;
                    return baseTime.AddDays(baseLong);
                case Period.MN:
                    // e.g. interval 3 and August: (8 - 1) / 3 = 2, then 2 * 3 + 1 = 7, so July;
                    // the groups start in January, April, July and October.
                    return new DateTime(time.Year, 
                        ((time.Month-1)/interval)*interval+1, 1, 0, 0, 0, 0);
                case Period.Y:
                    return new DateTime(time.Year / 
                        interval*interval, 1, 1, 0, 0, 0, 0);
            }
            return time;
        }
        /// <summary>
        /// The first candle seen in a bucket supplies Open and the last supplies Close, so input
        /// must be in time order for those to be right. Empty input gives an empty array. The
        /// result follows Dictionary value order, which is not documented to be sorted.
        /// </summary>
        public static Candle[] Merge(IEnumerable<Candle> candles, 
            Period period, int interval)
        {
            Dictionary<DateTime, Candle> d = new Dictionary<DateTime, Candle>();
            foreach(var c in candles)
            {
                DateTime time = Candle.GetOpenTime(c.TimeStamp, period, interval);
                if (!d.ContainsKey(time))
                {
                    // Copies rather than stores the candle, so merging never changes the caller's
                    // objects, and stamps it with the bucket's open time.
                    d[time] = new Candle
                    {
                        Low = c.Low,
                        High = c.High,
                        Open = c.Open,
                        Close = c.Close,
                        BuyVolume = c.BuyVolume,
                        SellVolume = c.SellVolume,
                        Volume = c.Volume,
                        BaseVolume = c.BaseVolume,
                        BaseBuyVolume = c.BaseBuyVolume,
                        BaseSellVolume = c.BaseSellVolume,
                        TimeStamp = time
                    };
                }
                else
                {
                    Candle a = d[time];
                    a.Low = Math.Min(a.Low, c.Low);
                    a.High = Math.Max(a.High, c.High);
                    a.Close = c.Close;
                    a.BuyVolume += c.BuyVolume;
                    a.SellVolume += c.SellVolume;
                    a.BaseBuyVolume += c.BaseBuyVolume;
                    a.BaseSellVolume += c.BaseSellVolume;
                    a.BaseVolume += c.BaseVolume;
                    a.Volume += c.Volume;
                }
            }
            return d.Values.ToArray();
        }
    }
}
