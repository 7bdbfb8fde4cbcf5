namespace telrizo.FOMO.Core
{
    /// <summary>
    /// Page parts for the report and chart web views. The report page wraps the cards of
    /// FrameReportHtml.ToHtml (classes card, title, time, body, market, bot).
    /// </summary>
    public static class Html
    {
        public const string PushReportStyle = "<html><head><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\"><style>"
            + "body{font-family:sans-serif;font-size:14px;margin:0;padding:4px;background:#eee;}"
            + ".card{background:#fff;margin:6px 2px;padding:8px;border-radius:4px;}"
            + ".title{font-weight:bold;}.time{color:#888;font-size:12px;}"
            + ".market{font-weight:bold;}.bot{padding-left:12px;}"
            + "</style></head>";
        public const string PushReportBodyStart = "<body>";
        public const string PushReportBodyEnd = "</body></html>";

        /// <summary>
        /// A TradingView chart of coin/base on the exchange, e.g. ("BINANCE", "BTC", "USDT") shows
        /// BINANCE:BTCUSDT.
        /// </summary>
        public static string TradingViewChart(string exch, string coin, string @base)
        {
            return "<html><head><meta name=\"viewport\" content=\"width=device-width, initial-scale=1\"></head><body style=\"margin:0\">"
                + "<div id=\"chart\"></div><script src=\"https://s3.tradingview.com/tv.js\"></script><script>"
                + $"new TradingView.widget({{\"autosize\":true,\"symbol\":\"{exch}:{coin}{@base}\",\"interval\":\"60\",\"container_id\":\"chart\"}});"
                + "</script></body></html>";
        }
    }
}
