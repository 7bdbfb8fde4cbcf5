/*
 * Implements the per-field filter tests applied to one Data: currency pair, exchange, and the age
 * of a timestamp. Each tester takes the filter text, the Data and a test time. It returns
 * FilterSyntaxError before looking at the data, then DataNotAvailable when the needed field is
 * missing, and otherwise Pass or Fail.
 */
using System;

namespace TELTATIX
{
    public static class DataTesters
    {
        public static TestResult MK(string filter, Data data, DateTime testTimeUtc)
        {
            var filterMatch = System.Text.RegularExpressions.Regex.Match(filter.ToUpper(), @"([\*]{0,1})([A-Z0-9]+)([\*]{0,1})");
            // Regex.Match takes the first match anywhere, so requiring its length to equal the
            // filter's rejects stray characters, e.g. "BTC-" only matches "BTC". A star on both
            // sides makes the product of the two group lengths nonzero and is rejected as well.
            if (!filterMatch.Success || filterMatch.Value.Length != filter.Length || (filterMatch.Groups[1].Value.Length * filterMatch.Groups[3].Value.Length) > 0)
            {
                return TestResult.FilterSyntaxError;
            }
            if (data == null || string.IsNullOrEmpty(data.BaseCurrency) || string.IsNullOrEmpty(data.MarketCurrency))
            {
                return TestResult.DataNotAvailable;
            }
            // A leading star tests the base alone: "*BTC" passes for any market quoted in BTC. A
            // trailing star, as in "ETH*", tests the market alone.
            if (filterMatch.Groups[1].Value.Length > 0)
            {
                if (filterMatch.Groups[2].Value != data.BaseCurrency)
                {
                    return TestResult.Fail;
                }
                return TestResult.Pass;
            }
            if (filterMatch.Groups[3].Value.Length > 0)
            {
                if (filterMatch.Groups[2].Value != data.MarketCurrency)
                {
                    return TestResult.Fail;
                }
                return TestResult.Pass;
            }
            // With no star the filter must equal market followed by base, so "ETHBTC" passes for
            // market ETH and base BTC.
            if (filterMatch.Groups[2].Value != data.MarketCurrency + data.BaseCurrency)
            {
                return TestResult.Fail;
            }
            return TestResult.Pass;
        }
        public static TestResult EX(string filter, Data data, DateTime testTimeUtc)
        {
            // An exchange name missing from Global.Exchanges is a syntax error rather than a Fail;
            // the comparison below ignores case.
            if (!Global.Exchanges.Contains(filter.ToUpper()))
            {
                return TestResult.FilterSyntaxError;
            }
            if (data == null || string.IsNullOrEmpty(data.Exchange))
            {
                return TestResult.DataNotAvailable;
            }
            if (data.Exchange.ToUpper() != filter.ToUpper())
            {
                return TestResult.Fail;
            }
            return TestResult.Pass;
        }
        public static TestResult TIME(string filter, Data data, DateTime testTimeUtc)
        {
            // The filter form is a field letter (R for report, D for data or L for list time),
            // then < or >, a count, and an optional unit M, H or D; no unit means minutes.
            var filterMatch = System.Text.RegularExpressions.Regex.Match(filter.ToUpper(), @"(R|D|L)(<|>)([0-9]+)([MHD]{0,1})");
            if (!filterMatch.Success || filterMatch.Value.Length != filter.Length)
            {
                return TestResult.FilterSyntaxError;
            }
            if (data == null)
            {
                return TestResult.DataNotAvailable;
            }
            DateTime? dataTime = null;
            switch (filterMatch.Groups[1].Value)
            {
                case "R":
                    dataTime = data.ReportTime;
                    break;
                case "D":
                    dataTime = data.DataTime;
                    break;
                case "L":
                    dataTime = data.ListTime;
                    break;
            }
            if (!dataTime.HasValue)
            {
                return TestResult.DataNotAvailable;
            }
            var scaleFactor = 1;
            switch (filterMatch.Groups[4].Value)
            {
                case "M":
                    scaleFactor = 1;
                    break;
                case "H":
                    scaleFactor = 60;
                    break;
                case "D":
                    scaleFactor = 1440;
                    break;
            }
            // Distance is the age of the stamp in minutes at testTimeUtc and is negative for a
            // stamp in the future.
            var distance = (testTimeUtc - dataTime.Value).TotalMinutes;
            // Both bounds are strict: "R>2H" means 120 minutes, so a report 90 or exactly 120
            // minutes old fails and one 121 minutes old passes. int.Parse throws OverflowException
            // for counts beyond the int range.
            if (filterMatch.Groups[2].Value == ">" && distance <= int.Parse(filterMatch.Groups[3].Value) * scaleFactor
                || filterMatch.Groups[2].Value == "<" && distance >= int.Parse(filterMatch.Groups[3].Value) * scaleFactor)
            {
                return TestResult.Fail;
            }
            return TestResult.Pass;
        }
    }
}
