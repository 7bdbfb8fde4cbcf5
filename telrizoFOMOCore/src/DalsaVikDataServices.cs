/*
 * Keeps an in-memory cache of exchanges, markets and bases pulled from ConfigRepo.HOST +
 * "/exchanges.json". Every getter and LOOKUP_CHECK calls needPull on a cached field and, when it
 * returns true, Pull rebuilds all five collections together. If the request fails, Pull falls back
 * to the copy MsgPackCacher stored under "exchange_datas". LOOKUP_CHECK tests whether an exchange,
 * market and base triple exists.
 */
using telrizo.FOMO.Core.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace telrizo.FOMO.Core
{
    /// <summary>
    /// HashSet lookups use the struct's default field-by-field equality, so a triple matches only
    /// when all three strings are equal, case included.
    /// </summary>
    public struct ExchMarkBase
    {
        /// <summary>
        /// Chaining to this() zero-initializes the struct so the auto-properties can be assigned in
        /// the constructor.
        /// </summary>
        public ExchMarkBase(string exch, string mark, string @base) : this()
        {
            Exch = exch;
            Mark = mark;
            Base = @base;
        }

        public string Exch { get; set; }
        public string Mark { get; set; }
        public string Base { get; set; }
    }
    public class DalsaVikDataServices
    {
        public static HashSet<ExchMarkBase> LOOKUP = new HashSet<ExchMarkBase>();

        private static HashSet<string> _marks = null;
        private static HashSet<string> _bases = null;
        private static HashSet<string> _exchs = null;
        private static Dictionary<string, string> _exchShorts = null;

        public static bool LOOKUP_CHECK(ExchMarkBase struc)
        {
            // Staleness is judged by _marks alone, although Pull refreshes LOOKUP together with
            // it.
            if (needPull(_marks)) Pull();
            if (LOOKUP == null)
            {
                CoreApp.DebugNotify("NO LOOKUP");
                return false;
            }
            return LOOKUP.Contains(struc);
        }

        private static DateTime lastPull;

        /// <summary>
        /// Returns true when the field is null or no pull has counted as successful yet. Otherwise
        /// it returns true only once more than 60 minutes have passed: a pull at 10:00 is refreshed
        /// on a call at 11:01 (61 minutes) but not at 11:00.
        /// </summary>
        private static bool needPull(object notNull)
        {
            if (notNull != null && lastPull != DateTime.MinValue)
                return (DateTime.Now - lastPull).TotalMinutes > 60;

            return true;
        }

        private static void Pull()
        {
            HashSet<string> marks = new HashSet<string>();
            HashSet<string> bases = new HashSet<string>();
            HashSet<string> exchs = new HashSet<string>();
            Dictionary<string, string> exchShorts = new Dictionary<string, string>();
            HashSet<ExchMarkBase> lookup = new HashSet<ExchMarkBase>();

            try
            {
                using (HttpClient client = new HttpClient())
                {
                    var wrsp = client.GetAsync(ConfigRepo.HOST + "/exchanges.json").Result;

                    ExchangeData[] datas;

                    if (wrsp.IsSuccessStatusCode)
                    {
                        datas = JsonConvert.DeserializeObject<ExchangeData[]>(wrsp.Content.ReadAsStringAsync().Result);
                        // A successful response is cached so later failed requests still have data
                        // to work from.
                        MsgPackCacher.TryStore("exchange_datas", datas);
                    }
                    else
                    {
                        MsgPackCacher.TryRetrieve("exchange_datas", out datas);
                        // With neither network nor cache, the empty array empties every
                        // collection, and lastPull stays unset so the next call tries again.
                        if (datas == null) datas = new ExchangeData[0];
                    }

                    foreach (var data in datas)
                    {
                        // Exchanges missing a name or short name are left out of _exchs and
                        // _exchShorts, but their markets still reach LOOKUP, marks and bases.
                        if (!string.IsNullOrEmpty(data.Name) && !string.IsNullOrEmpty(data.ShortName))
                        {
                            exchs.Add(data.Name.ToLower());
                            // Keys are lowercased, so names that differ only in case overwrite
                            // each other and the last short name wins.
                            exchShorts[data.Name.ToLower()] = data.ShortName.ToLower();
                        }

                        foreach (var marketData in data.Markets)
                        {
                            // Unlike _exchs, LOOKUP keeps the exchange name and the market and
                            // base strings as received, without lowercasing.
                            lookup.Add(new ExchMarkBase(data.Name, marketData.Market, marketData.Base));

                            marks.Add(marketData.Market);
                            bases.Add(marketData.Base);
                        }
                    }

                    // Everything is built in locals first, so an exception during parsing leaves
                    // the previous collections in place.
                    _marks = marks;
                    _bases = bases;
                    _exchs = exchs;
                    _exchShorts = exchShorts;
                    LOOKUP = lookup;

                    // The timestamp advances only when all four collections are non-empty, so an
                    // empty result makes every later call pull again.
                    if (_marks.Count > 0 && _bases.Count > 0 && _exchs.Count > 0 && _exchShorts.Count > 0)
                        lastPull = DateTime.Now;
                }
            }
            catch (Exception exc)
            {
                CoreApp.doCatch(exc);
            }
        }

        public static HashSet<string> GetMarks()
        {
            if (needPull(_marks)) Pull();
            // Returns the shared cached set itself, not a copy.
            return _marks;
        }
        public static HashSet<string> GetBases()
        {
            if (needPull(_bases)) Pull();
            return _bases;
        }
        public static HashSet<string> GetExchs()
        {
            if (needPull(_exchs)) Pull();
            return _exchs;
        }

        public static Dictionary<string, string> GetExchShorts()
        {
            if (needPull(_exchShorts)) Pull();
            return _exchShorts;
        }
    }
}
