/*
 * Carries data for one market: short and long names of its two currencies, its name, minimum
 * trading sizes as fractions, an active flag and a listing time.
 */
using System;

namespace telrizo.DTO
{
    public class MarketInfo
    {
        public String MarketCurrencyShort { get; set; }
        public String BaseCurrencyShort { get; set; }
        public String MarketCurrencyLong { get; set; }
        public String BaseCurrencyLong { get; set; }
        public String MarketName { get; set; }
        public fraction MinBaseCurrencyTradingSize { get; set; }

        public fraction MinMarketCurrencyTradingSize { get; set; }

        public bool IsActive { get; set; }

        public DateTime ListedTime { get; set; }
    }
}
