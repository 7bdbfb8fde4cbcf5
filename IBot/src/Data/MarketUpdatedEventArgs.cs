/*
 * Event data giving the data type, the market and the record of a market update; only internal
 * code can build it.
 */
using System;
using TELTATIX;

namespace IBot.Data
{
    public class MarketUpdatedEventArgs : EventArgs
    {
        public DataType DataType { get; private set; }
        public Market Market { get; private set; }
        public TELTATIX.Data Data { get; private set; }

        internal MarketUpdatedEventArgs(DataType type, Market market, TELTATIX.Data data)
        {
            this.DataType = type;
            this.Market = market;
            this.Data = data;
        }
    }
}
