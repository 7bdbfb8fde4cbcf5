/*
 * Pairs a market with a filter in one value.
 */
namespace IBot.Data
{
    internal struct MarketFilter
    {
        public Market Market;
        public Filter Filter;
    }
}
