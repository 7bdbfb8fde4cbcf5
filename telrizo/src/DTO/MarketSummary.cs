/*
 * Holds decimal high, low, volume, last, bid and ask figures with a timestamp; it uses decimal,
 * not fraction.
 */
using System;

namespace telrizo.DTO
{
    public class MarketSummary
    {
        public decimal High { get; set; }
        public decimal Low { get; set; }
        public decimal Volume { get; set; }
        public decimal Last { get; set; }
        public decimal BaseVolume { get; set; }
        public DateTime Time { get; set; }
        public decimal Bid { get; set; }
        public decimal Ask { get; set; }
    }
}
