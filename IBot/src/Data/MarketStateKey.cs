/*
 * Keys market state by market, interval and whether the state is final, with a text form that
 * parses back.
 */
using System;

namespace IBot.Data
{
    internal struct MarketStateKey
    {
        public Market Market { get; set; }
        public Monitorable Interval { get; set; }
        public bool IsFinalized { get; set; }

        /// <summary>
        /// Gives text such as "C/B/E:4:f", where 4 is H1's position in Monitorable.
        /// </summary>
        public override string ToString() => $"{Market}:{(int)Interval}:{(IsFinalized ? 'f' : 'n')}";
        /// <summary>
        /// Splits on ':' and gives the default key for any other count; a non-numeric interval
        /// makes int.Parse throw, and only "f" means final.
        /// </summary>
        public static MarketStateKey Parse(string data)
        {
            var split = data.Split(':');
            if (split.Length != 3)
                return default(MarketStateKey);
            return new MarketStateKey { Market = Market.Parse(split[0]), Interval = (Monitorable)int.Parse(split[1]), IsFinalized = split[2] == "f" };
        }
    }
}
