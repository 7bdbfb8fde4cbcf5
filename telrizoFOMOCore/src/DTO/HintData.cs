/*
 * Holds one trading hint as shown in signal lists: coin, exchange, buy text and three target
 * texts, with only the stop loss kept as a number.
 */
using System;

namespace telrizo.FOMO.Core.DTO
{
    public class HintData
    {
        public long ID { get; set; }
        public DateTime CreatedOn { get; set; }
        public string CoinName { get; set; }
        public string Exchange { get; set; }
        public string Buy { get; set; }
        public double StopLoss { get; set; }
        public string ShortTermTarget { get; set; }
        public string MiddleTermTarget { get; set; }
        public string LongTermTarget { get; set; }
    }
}
