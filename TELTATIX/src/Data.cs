/*
 * Holds one market report as a map from upper-cased time frame to a map from upper-cased indicator
 * name to upper-cased value, alongside market, exchange and time fields. The static parsers turn a
 * JSON array or newline-separated text into MarketReport objects. They then build one Data per
 * report by calling SetMarket, SetTime and SetIndicator for every frame indicator. The result
 * comes back as a list, or as a dictionary keyed by a function the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using TELTATIX.DTO;

namespace TELTATIX
{
    /// <summary>
    /// Keys use the default case-sensitive string comparer, and SetIndicator upper-cases both
    /// levels of key, so a caller must upper-case a frame or indicator name before looking it up.
    /// </summary>
    public class Data : Dictionary<string, Dictionary<string, string>>
    {
        #region Declarations
        public string MarketCurrency { get; private set; }
        public string BaseCurrency { get; private set; }
        public string Exchange { get; private set; }
        /// <summary>
        /// These three times stay null until SetTime or SetMarket runs; the TIME tester reports
        /// DataNotAvailable for a null time.
        /// </summary>
        public DateTime? DataTime { get; private set; }
        public DateTime? ReportTime { get; private set; }
        public DateTime? ListTime { get; private set; }
        #endregion
        #region Methods
        /// <summary>
        /// Null currency or exchange arguments stay null instead of throwing, and the testers then
        /// report DataNotAvailable for them.
        /// </summary>
        public void SetMarket(string marketCurrency, string baseCurrency, string exchange, DateTime listTime)
        {
            MarketCurrency = marketCurrency?.ToUpper();
            BaseCurrency = baseCurrency?.ToUpper();
            Exchange = exchange?.ToUpper();
            ListTime = listTime;
        }
        /// <summary>
        /// A null indicatorValue removes that indicator, but the frame map is created first, so a
        /// frame can be left present and empty. A null timeFrame or indicatorName throws from
        /// ToUpper. Setting the same name twice keeps the last value.
        /// </summary>
        public void SetIndicator(string timeFrame, string indicatorName, string indicatorValue)
        {
            timeFrame = timeFrame.ToUpper();
            indicatorName = indicatorName.ToUpper();
            if (!ContainsKey(timeFrame))
            {
                this[timeFrame] = new Dictionary<string, string>();
            }
            if (indicatorValue != null)
            {
                this[timeFrame][indicatorName] = indicatorValue.ToUpper();
            }
            else
            {
                this[timeFrame].Remove(indicatorName);
            }
        }
        public void SetTime(DateTime dataTime, DateTime reportTime)
        {
            DataTime = dataTime;
            ReportTime = reportTime;
        }
        /// <summary>
        /// Both null and empty input throw ArgumentNullException, and deserializer exceptions reach
        /// the caller, unlike the keyed overload, which returns an empty dictionary for bad JSON.
        /// </summary>
        public static List<Data> ParseJson(string teltatixRawData)
        {
            if (string.IsNullOrEmpty(teltatixRawData))
            {
                throw new ArgumentNullException(nameof(teltatixRawData));
            }
            MarketReport[] deserializedData;
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(teltatixRawData)))
            {
                deserializedData = _Serializer.ReadObject(ms) as MarketReport[];
            }
            var data = new List<Data>();
            foreach (var item in deserializedData)
            {
                var marketData = new Data();
                marketData.SetMarket(item.Market, item.Base, item.Exchange, item.ListTime);
                marketData.SetTime(item.DataTime, item.ReportTime);
                // A report with no Frames still yields a Data with its market and times, just with
                // no indicator entries.
                foreach (var frame in item.Frames ?? new List<FrameReport>())
                {
                    foreach (var indicator in frame.Indicators)
                    {
                        marketData.SetIndicator(frame.Frame, indicator.Key, indicator.Value);
                    }
                }
                data.Add(marketData);
            }
            return data;
        }
        public static List<Data> ParseTxt(string teltatixRawData)
        {
            if (string.IsNullOrEmpty(teltatixRawData))
            {
                throw new ArgumentNullException(nameof(teltatixRawData));
            }
            // Only '\n' splits lines, so any '\r' stays in the line passed to MarketReport.Parse;
            // lines for which Parse returns null are skipped, so the list can be shorter than the
            // line count.
            var deserializedData = teltatixRawData.Split(new[] { '\n' })
                .Select(i => MarketReport.Parse(i))
                .Where(i => i != null);

            var data = new List<Data>();
            foreach (var item in deserializedData)
            {
                var marketData = new Data();
                marketData.SetMarket(item.Market, item.Base, item.Exchange, item.ListTime);
                marketData.SetTime(item.DataTime, item.ReportTime);
                foreach (var frame in item.Frames ?? new List<FrameReport>())
                {
                    foreach (var indicator in frame.Indicators)
                    {
                        marketData.SetIndicator(frame.Frame, indicator.Key, indicator.Value);
                    }
                }
                data.Add(marketData);
            }
            return data;
        }
        /// <summary>
        /// Reports are built exactly as in ParseJson, then stored under keyGenerator applied to the
        /// finished Data, so the key can depend on market, exchange, times or indicators.
        /// </summary>
        public static Dictionary<T, Data> ParseJson<T>(string teltatixRawData, Func<Data, T> keyGenerator)
        {
            if (string.IsNullOrEmpty(teltatixRawData))
            {
                throw new ArgumentNullException(nameof(teltatixRawData));
            }
            if (keyGenerator == null)
            {
                throw new ArgumentNullException(nameof(keyGenerator));
            }
            MarketReport[] deserializedData;
            var data = new Dictionary<T, Data>();
            // Malformed JSON, which makes ReadObject throw SerializationException or
            // ArgumentException, yields an empty dictionary rather than an exception.
            try
            {
                using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(teltatixRawData)))
                {
                    deserializedData = _Serializer.ReadObject(ms) as MarketReport[];
                }
            }
            catch (SerializationException)
            {
                return data;
            }
            catch (ArgumentException)
            {
                return data;
            }
            foreach (var item in deserializedData)
            {
                var marketData = new Data();
                marketData.SetMarket(item.Market, item.Base, item.Exchange, item.ListTime);
                marketData.SetTime(item.DataTime, item.ReportTime);
                foreach (var frame in item.Frames ?? new List<FrameReport>())
                {
                    foreach (var indicator in frame.Indicators)
                    {
                        marketData.SetIndicator(frame.Frame, indicator.Key, indicator.Value);
                    }
                }
                // Duplicate keys do not throw: the indexer assignment lets a later report replace
                // an earlier one, so two reports keyed to the same market keep only the second.
                data[keyGenerator(marketData)] = marketData;
            }
            return data;
        }
        public static Dictionary<T, Data> ParseTxt<T>(string teltatixRawData, Func<Data, T> keyGenerator)
        {
            if (string.IsNullOrEmpty(teltatixRawData))
            {
                throw new ArgumentNullException(nameof(teltatixRawData));
            }
            if (keyGenerator == null)
            {
                throw new ArgumentNullException(nameof(keyGenerator));
            }
            var deserializedData = teltatixRawData.Split(new[] { '\n' })
                .Select(i => MarketReport.Parse(i))
                .Where(i => i != null);

            var data = new Dictionary<T, Data>();
            foreach (var item in deserializedData)
            {
                var marketData = new Data();
                marketData.SetMarket(item.Market, item.Base, item.Exchange, item.ListTime);
                marketData.SetTime(item.DataTime, item.ReportTime);
                foreach (var frame in item.Frames ?? new List<FrameReport>())
                {
                    foreach (var indicator in frame.Indicators)
                    {
                        marketData.SetIndicator(frame.Frame, indicator.Key, indicator.Value);
                    }
                }
                // As in the JSON overload, a later line with the same key replaces the earlier
                // Data.
                data[keyGenerator(marketData)] = marketData;
            }
            return data;
        }
        #endregion
        #region Off-class members
        /// <summary>
        /// One serializer serves every parse call and expects a top-level JSON array of
        /// MarketReport.
        /// </summary>
        private static DataContractJsonSerializer _Serializer = new DataContractJsonSerializer(typeof(MarketReport[]));
        private static DateTime _UnixAnchor = new DateTime(1970, 01, 01);
        #endregion
    }
}
