/*
 * Holds a data session start and a list of historical records that starts empty.
 */
using System;
using System.Collections.Generic;

namespace IBot.Data
{
    internal class MarketStateValue
    {
        public DateTime DataSessionStart { get; set; }

        public List<HistoricalData> History { get; set; }
        public MarketStateValue()
        {
            this.History = new List<HistoricalData>();
        }
    }
}
