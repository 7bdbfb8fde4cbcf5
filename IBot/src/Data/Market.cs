/*
 * Identifies a trading pair by coin, base and exchange. It converts from a TELTATIX.Data record,
 * turns into "coin/base/exchange" text and parses that text back, and passes point queries to a
 * filter.
 */
using System;
using System.Collections.Generic;
using TELTATIX;

namespace IBot.Data
{
    public struct Market
    {
        public string Coin { get; set; }
        public string Base { get; set; }
        public string Exchange { get; set; }

        /// <summary>
        /// A null record gives the default Market, whose three fields are null.
        /// </summary>
        public static implicit operator Market(TELTATIX.Data data)
        {
            if (data == null)
                return default(Market);
            return new Market {
                Coin = data.MarketCurrency,
                Base = data.BaseCurrency,
                Exchange = data.Exchange
            };
        }

        public override string ToString()=> Coin + "/" + Base + "/" + Exchange;
        /// <summary>
        /// "A/B/C" parses to coin A, base B, exchange C; any other number of parts gives the
        /// default Market.
        /// </summary>
        public static Market Parse(string data)
        {
            var split = data.Split('/');
            if (split.Length != 3)
                return default(Market);
            return new Market { Coin = split[0], Base = split[1], Exchange = split[2] };
        }

        /// <summary>
        /// A null filter scores 0 instead of throwing.
        /// </summary>
        public float GetPoint(Filter filter, Monitorable interval) =>
            filter == null ? 0
            : filter.GetPoint(this, interval);

        /// <summary>
        /// Gives 0 for every Monitorable value when the filter is null.
        /// </summary>
        public Dictionary<Monitorable, float> GetPoints(Filter filter)
        {
            var output = filter?.GetPoints(this);
            if (output == null)
            {
                output = new Dictionary<Monitorable, float>();
                foreach (Monitorable interval in Enum.GetValues(typeof(Monitorable)))
                {
                    output[interval] = 0.0f;
                }
            }
            return output;
        }
    }
}
