/*
 * Collects, for one coin, the exchanges and base currencies it trades against, per-pair filter
 * results and per-pair prices, all keyed by the text base + '/' + exchange. Each lookup walks the
 * nested dictionaries with null checks and returns null, or an empty array, as soon as a level is
 * missing. The highest-satisfied-interval helpers combine the stored per-filter interval with
 * GetPoint to read the matching score. Inheriting Report lets the object be written and read as a
 * length-prefixed protobuf message.
 */
using System;
using System.Collections.Generic;
using IBot.Data;
using System.Linq;
using ProtoBuf;
using System.Runtime.Serialization;

namespace IBot.DTO
{
    [DataContract]
    [ProtoContract]
    public class CoinSummary : Report<CoinSummary>
    {
        [DataMember, ProtoMember(1)] public HashSet<string> Exchanges { get; set; }
        [DataMember, ProtoMember(2)] public HashSet<string> Bases { get; set; }
        [DataMember, ProtoMember(3)] public Dictionary<string, Dictionary<long, FilterSummary>> Filters { get; set; }

        public bool HasExchange(string exchange) => Exchanges?.Contains(exchange) ?? false;
        public bool HasBase(string basecoin) => Bases?.Contains(basecoin) ?? false;
        /// <summary>
        /// Builds the pair key, for example base "USD" and exchange "X" give "USD/X", then returns
        /// the score only if the pair, the filter id and the interval are all present.
        /// </summary>
        public float? GetPoint(string exchange, string basecoin, long filterID, Monitorable interval)
        {
            var info = basecoin + '/' + exchange;
            if (Filters?.ContainsKey(info) == true)
                if (Filters[info]?.ContainsKey(filterID) == true)
                    if (Filters[info][filterID]?.Points?.ContainsKey(interval) == true)
                        return Filters[info][filterID].Points[interval];
            return null;
        }
        public Monitorable? GetHighestSatisfiedInterval(string exchange, string basecoin, long filterID)
        {
            var info = basecoin + '/' + exchange;
            if (Filters?.ContainsKey(info) == true && Filters[info]?.ContainsKey(filterID) == true)
                return Filters[info][filterID]?.HighestSatisfiedInterval;
            return null;

        }
        public float? GetHighestSatisfiedIntervalPoint(string exchange, string basecoin, long filterID)
        {
            var highest = GetHighestSatisfiedInterval(exchange, basecoin, filterID);
            if (highest is Monitorable h)
                return GetPoint(exchange, basecoin, filterID, h);
            return null;
        }
        /// <summary>
        /// Takes the smallest Monitorable across every filter of the pair, which is the shortest of
        /// their satisfied intervals, since the enum runs from shortest to longest.
        /// </summary>
        public Monitorable? GetHighestSatisfiedInterval(string exchange, string basecoin)
        {
            var info = basecoin + '/' + exchange;
            if (Filters?.ContainsKey(info) != true)
                return null;
            return Filters[info].Min(i => i.Value.HighestSatisfiedInterval);
        }
        /// <summary>
        /// The combined interval only decides whether any result exists; the value is the mean of
        /// each filter's score at its own highest satisfied interval.
        /// </summary>
        public float? GetHighestSatisfiedIntervalPoint(string exchange, string basecoin)
        {
            var highest = GetHighestSatisfiedInterval(exchange, basecoin);
            if (highest is Monitorable h)
            {
                var info = basecoin + '/' + exchange;
                // Average over nullable floats skips nulls, so scores of 40 and 60 with one
                // missing filter give 50.
                return Filters[info].Average(i => GetHighestSatisfiedIntervalPoint(exchange, basecoin, i.Key));
            }
            return null;
        }

        [DataMember, ProtoMember(4)] public Dictionary<string, Dictionary<DataType, float>> Prices { get; set; }

        public float? GetPrice(string exchange, string basecoin, DataType type)
        {
            var info = basecoin + '/' + exchange;
            if (Prices?.ContainsKey(info) == true && Prices[info]?.ContainsKey(type) == true)
                return Prices[info][type];
            return null;
        }

        /// <summary>
        /// Returns an empty array, not null, when the pair is absent or its filter map is null.
        /// </summary>
        public long[] GetFilters(string exchange, string basecoin)
        {
            var info = basecoin + '/' + exchange;
            if (Filters?.ContainsKey(info) != true || Filters[info] == null)
                return new long[0];
            return Filters[info].Keys.ToArray();
        }
    }
}
