/*
 * Wraps one TELTATIX.Data record and its record time in a Cachable payload that can be dropped
 * from memory and rebuilt from the cache provider. The payload writes itself as a fixed sequence
 * of binary fields and reads them back in the same order. The two properties go through Data, so
 * each access may rebuild the payload from cached bytes.
 */
using System;

using TELTATIX;

namespace IBot.Data
{
    internal class HistoricalData : Cachable<HistoricalData.HDData>
    {
        internal class HDData : CachingData
        {
            public TELTATIX.Data Data { get; set; }
            public DateTime RecordTimeUtc { get; set; }
            public HDData(HistoricalData hd) : base(hd)
            {

            }

            /// <summary>
            /// Writes record ticks, then market, base, exchange, list, data and report ticks, then
            /// each time frame with its indicator name and value pairs; with no record, an empty
            /// string follows the ticks.
            /// </summary>
            public override void Store(System.IO.BinaryWriter writer)
            {
                writer.Write(RecordTimeUtc.Ticks);
                if (Data != null)
                {
                    writer.Write(Data.MarketCurrency);
                    writer.Write(Data.BaseCurrency);
                    writer.Write(Data.Exchange);
                    // A missing time is written as 0 ticks and comes back as DateTime with 0
                    // ticks, not as null.
                    writer.Write(Data.ListTime?.Ticks ?? 0);
                    writer.Write(Data.DataTime?.Ticks ?? 0);
                    writer.Write(Data.ReportTime?.Ticks ?? 0);
                    writer.Write(Data.Count);
                    if (Data.Count > 0)
                        foreach (var timeFrame in Data)
                        {
                            writer.Write(timeFrame.Key);
                            writer.Write(timeFrame.Value.Count);
                            foreach (var indicator in timeFrame.Value)
                            {
                                writer.Write(indicator.Key);
                                writer.Write(indicator.Value);
                            }
                        }
                }
                else
                {
                    // The empty string is the marker that Restore checks to leave Data unset.
                    writer.Write("");
                }
            }

            public override void Restore(System.IO.BinaryReader reader)
            {
                // Only ticks are stored, so restored times have an unspecified DateTimeKind.
                RecordTimeUtc = new DateTime(reader.ReadInt64());
                var market = reader.ReadString();
                if (market != "")
                {
                    Data = new TELTATIX.Data();
                    // Arguments are evaluated left to right, so base, exchange and list time are
                    // read in the order Store wrote them.
                    Data.SetMarket(market, reader.ReadString(), reader.ReadString(), new DateTime(reader.ReadInt64()));
                    // Data time is read before report time, matching the order of the Store
                    // writes.
                    Data.SetTime(new DateTime(reader.ReadInt64()), new DateTime(reader.ReadInt64()));
                    var count = reader.ReadInt32();
                    while (count-- > 0)
                    {
                        var timeFrame = reader.ReadString();
                        var Indicators = reader.ReadInt32();
                        while (Indicators-- > 0)
                        {
                            // Reads each indicator's name and value pair in order, as Store wrote
                            // them.
                            Data.SetIndicator(timeFrame, reader.ReadString(), reader.ReadString());
                        }
                    }
                }
            }
        }

        public HistoricalData(string identifier) : base(identifier)
        {
        }

        protected override HDData GenerateData()
        {
            return new HDData(this);
        }

        /// <summary>
        /// Setting changes the current payload only; the value reaches the cache provider when
        /// Store is called or the payload is finalized.
        /// </summary>
        public TELTATIX.Data RecordData
        {
            set { Data.Data = value; }
            get => Data.Data;
        }

        public DateTime RecordTimeUtc
        {
            set { Data.RecordTimeUtc = value; }
            get => Data.RecordTimeUtc;
        }
    }
}
