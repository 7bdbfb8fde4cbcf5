/*
 * Marks the side of an order or trade: Buy or Sell.
 */
namespace telrizo.DTO
{
    public enum OrderType
    {
        Buy,
        Sell
    }
}
