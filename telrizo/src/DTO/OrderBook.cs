/*
 * Pairs two arrays of order book entries, one Buy side and one Sell side.
 */
namespace telrizo.DTO
{
    public class OrderBook
    {
        public OrderBookRecord[] Buy { get; set; }
        public OrderBookRecord[] Sell { get; set; }
    }
}
