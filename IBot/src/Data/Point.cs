/*
 * A count out of a total that converts to a percentage.
 */
namespace IBot.Data
{
    internal class Point
    {
        public int Current { get; set; }
        public int Total { get; set; }

        /// <summary>
        /// 3 of 4 gives 75, and a Total of 0 gives 0 rather than dividing by zero.
        /// </summary>
        public static implicit operator float(Point point)=> point.Total == 0 ? 0 :
         point.Current * 100f / point.Total;
    }
}
