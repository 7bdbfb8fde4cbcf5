/*
 * Builds a report of every coin from a set of filters that Operator.Map groups by market. For each
 * market it creates the coin's CoinSummary on first sight, records the exchange and base, fills
 * that pair's prices once, and adds one FilterSummary per filter keyed by the caller's identifier
 * function. Each FilterSummary stores the filter's score at every requested interval and the
 * shortest interval whose score is positive.
 */
using System;
using System.Collections.Generic;
using IBot.Data;
using System.Linq;
using ProtoBuf;
using System.Runtime.Serialization;

namespace IBot.DTO
{
    [ProtoContract]
    [DataContract]
    public class Summary : Report<Summary>
    {
        [DataMember, ProtoMember(1)] public Dictionary<string, CoinSummary> Data { get; set; }
        public static Summary GenerateReport(IEnumerable<Filter> filters, IEnumerable<DataType> priceExtractionTypes, IEnumerable<Monitorable> pointExtractionTypes, Func<Filter, long> filterIdentifierExtractor)
        {
            var map = Operator.Map(filters);
            var output = new Summary { Data = new Dictionary<string, CoinSummary>() };
            // The latest requested interval in enum order, which is the longest, seeds every
            // FilterSummary before scores lower it.
            var longest = pointExtractionTypes.Max();
            foreach (var info in map)
            {
                if (!output.Data.ContainsKey(info.Key.Coin))
                    output.Data[info.Key.Coin] = new CoinSummary
                    {
                        Bases = new HashSet<string>(),
                        Exchanges = new HashSet<string>(),
                        Filters = new Dictionary<string, Dictionary<long, FilterSummary>>(),
                        Prices = new Dictionary<string, Dictionary<DataType, float>>(),
                    };
                var cs = output.Data[info.Key.Coin];
                cs.Exchanges.Add(info.Key.Exchange);
                cs.Bases.Add(info.Key.Base);
                // Uses the same base/exchange key format that CoinSummary builds with its '/'
                // character.
                var pair = string.Join("/", info.Key.Base, info.Key.Exchange);
                if (!cs.Filters.ContainsKey(pair)) cs.Filters[pair] = new Dictionary<long, FilterSummary>();
                // Prices are computed only the first time a pair is seen for a coin; a price is 0
                // when the now data is missing, stale for that type, or has no PRI value.
                if (!cs.Prices.ContainsKey(pair)) cs.Prices[pair] = priceExtractionTypes.ToDictionary(i => i, i =>
                {
                    var nowData = Operator.Get(DataType.now, info.Key);
                    // The price counts only when the report time and the data time fall in the
                    // same session for type i, so data from an earlier session yields 0.
                    if (nowData == null || !Operator.TryGetSessionStart(nowData.ReportTime.Value, i, out var reportSession) ||
                        !Operator.TryGetSessionStart(nowData.DataTime.Value, i, out var dataSession) ||
                        reportSession != dataSession)
                        return 0;
                    var timeFrame = i.ToString();
                    if (nowData == null || !(nowData?.ContainsKey(timeFrame) == true) || !nowData[timeFrame].ContainsKey("PRI"))
                        return 0;
                    var pdata = nowData[timeFrame]["PRI"];
                    // A value of exactly two space-separated tokens gets "NA " in front, so its
                    // first token becomes "NA", fails to parse and yields 0; other values are
                    // parsed from their first token.
                    if (pdata.Split(' ').Length == 2)
                        pdata = "NA " + pdata;
                    if (!float.TryParse(pdata.Split(' ')[0], out var p))
                        return 0;
                    return p;
                });
                foreach (var filter in info.Value)
                {
                    var fs = new FilterSummary { HighestSatisfiedInterval = longest, Points = new Dictionary<Monitorable, float>() };
                    foreach (var interval in pointExtractionTypes)
                    {
                        fs.Points[interval] = filter.GetPoint(info.Key, interval);
                        // Moves the interval down whenever a shorter one scores above 0, so with
                        // M5, H1 and D1 scoring 0, 30 and 50 the result is H1, whatever order the
                        // intervals come in.
                        if (fs.Points[interval] > 0 && fs.HighestSatisfiedInterval > interval)
                        {
                            fs.HighestSatisfiedInterval = interval;
                        }
                    }
                    // Two filters with the same identifier on one pair overwrite each other, and
                    // the last one wins.
                    cs.Filters[pair][filterIdentifierExtractor(filter)] = fs;
                }
            }
            return output;
        }

        /// <summary>
        /// Returns an empty array when Data is null.
        /// </summary>
        public string[] Coins { get => Data?.Keys.ToArray() ?? new string[0]; }
    }
}
