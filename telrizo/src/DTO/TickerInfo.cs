/*
 * Holds bid, ask and last prices as fraction values, with no logic.
 */
namespace telrizo.DTO
{
    public class TickerInfo
    {
        public fraction  Bid { get; set; }
        public fraction Ask { get; set; }
        public fraction Last { get; set; }
    }
}
