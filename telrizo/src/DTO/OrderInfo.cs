/*
 * Describes one order; every member but Identifier is nullable, so each can stay null
 * independently.
 */
using System;

namespace telrizo.DTO
{
    public class OrderInfo
    {
        public String Identifier { get; set; }
        public OrderType? Type { get; set; }
        public fraction? Quantity { get; set; }
        public fraction? QuantityRemaining { get; set; }
        public fraction? Price { get; set; }
        public DateTime? Created { get; set; }
        public bool? IsOpen { get; set; }
    }
}
