/*
 * One order book entry: a quantity and a price, both fraction values.
 */
namespace telrizo.DTO
{
    public class OrderBookRecord
    {
        public fraction Quantity { get; set; }
        public fraction Price { get; set; }
    }
}
