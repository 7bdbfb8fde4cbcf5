/*
 * Shared lookup tables: known frame names with their indices, supported exchange names, and the
 * registries that resolve tester codes to the methods that run them.
 */
using System.Collections.Generic;

namespace TELTATIX
{
    public static class Global
    {
        /// <summary>
        /// Indices run from 0 to 12 in order of increasing period length, so comparing two indices
        /// compares frame lengths.
        /// </summary>
        public static Dictionary<string, int> Frames { get; private set; } = new Dictionary<string, int>
        {
            { "M5", 0 }, { "M10", 1 }, { "M15", 2 }, { "M30", 3 }, 
            { "H1", 4 }, { "H3", 5 }, { "H6", 6 },{ "H12", 7 }, 
            { "D1", 8 },{ "D3", 9 }, { "W1", 10 },{ "W2", 11 }, { "MN1", 12 } 
        };

        public static HashSet<string> Exchanges { get; private set; } = new HashSet<string>
        {
            "BITTREX.COM", "BINANCE.COM", "HUOBI.COM", "OKEX.COM", "HITBTC.COM"
        };

        /// <summary>
        /// Keys are three-letter codes looked up with the default case-sensitive comparer, so
        /// callers must use uppercase codes.
        /// </summary>
        public static Dictionary<string, FrameTester> FrameTesters { get; private set; } = new Dictionary<string, FrameTester>
        {
            { "SUD", TELTATIX.FrameTesters.SUD }, { "PUD", TELTATIX.FrameTesters.PUD }, { "MUD", TELTATIX.FrameTesters.MUD }, { "BUD", TELTATIX.FrameTesters.BUD }, 
            { "SRL", TELTATIX.FrameTesters.SRL }, { "VOL", TELTATIX.FrameTesters.VOL }, { "MFI", TELTATIX.FrameTesters.MFI }, { "PRI", TELTATIX.FrameTesters.PRI },
            { "RSI", TELTATIX.FrameTesters.RSI }
        };

        public static Dictionary<string, DataTester> DataTesters { get; private set; } = new Dictionary<string, DataTester>
        {
            { "MK", TELTATIX.DataTesters.MK }, { "EX", TELTATIX.DataTesters.EX }, { "TIME", TELTATIX.DataTesters.TIME }
        };
    }
}
