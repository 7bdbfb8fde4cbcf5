using System;

namespace telrizo.FOMO.Core
{
    public static class CoreExtensions
    {
        public static void doCatch(this Exception ex)
        {
            CoreApp.doCatch(ex);
        }

        /// <summary>
        /// An exchange name becomes its short code from the exchange list, e.g. "Bittrex" to "btx";
        /// a code or an unknown name comes back unchanged.
        /// </summary>
        public static string ToExchangeCode(this string exch)
        {
            var shorts = DalsaVikDataServices.GetExchShorts();
            var key = exch?.ToLower();
            return key != null && shorts != null && shorts.ContainsKey(key) ? shorts[key] : exch;
        }
    }
}
