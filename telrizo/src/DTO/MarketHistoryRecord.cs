/*
 * Describes one executed trade: identifier, side, execution time, and quantity, price and total as
 * fraction values.
 */
using System;

namespace telrizo.DTO
{
    public class MarketHistoryRecord
    {
        public String Identifier { get; set; }
        public OrderType Type { get; set; }
        public DateTime ExecutionTime { get; set; }
        public fraction Quantity { get; set; }
        public fraction Price { get; set; }
        public fraction Total { get; set; }
    }
}
