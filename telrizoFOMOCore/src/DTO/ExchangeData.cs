/*
 * An exchange's name, short name and its markets, each given as a market and base pair.
 */
namespace telrizo.FOMO.Core.DTO
{
    public class ExchangeData
    {
        public string Name { get; set; }
        public string ShortName { get; set; }
        public MarketData[] Markets { get; set; }
    }

    public class MarketData
    {
        public string Market { get; set; }
        public string Base { get; set; }
    }
}
