/*
 * Groups history records into three arrays, All, Buy and Sell, with nothing linking them.
 */
namespace telrizo.DTO
{
    public class MarketHistory
    {
        public MarketHistoryRecord[] All { get; set; }
        public MarketHistoryRecord[] Buy { get; set; }
        public MarketHistoryRecord[] Sell { get; set; }
    }
}
