/*
 * Tests the TELTATIX filter language on a small feed given both as text lines and as JSON.
 * Expression.Parse turns a query into an expression or an error with type, index and length; Test
 * then checks one Data record against a clock time, or filters a list. Unknown results, from a
 * missing indicator or no frame in range, count as false at the top but stay unknown under
 * negation.
 */
using System;
using System.Linq;
using TELTATIX;
using Xunit;

namespace FOMO.Tests.Lib
{
    public class TeltatixTests
    {
        // list time 1700000000; data 10 min and report 5 min before it
        const string Txt = "ETH/BTC/BINANCE.COM/-600/-300/1700000000/H1;SUD:2U;PUD:U15;RSI:60 55 50 45 40 35/H3;SUD:2D;PUD:D5/D1;SUD:3U\n"
                         + "LTC/USDT/BINANCE.COM/-600/-300/1700000000/H1;SUD:2D\n"
                         + "XRP/BTC/BINANCE.COM/-600/-300/1700000000";
        /// <summary>
        /// The JSON carries the same ETH and LTC records, with stamps written out: 1699999400 and
        /// 1699999700 are the list stamp less 600 and 300 seconds.
        /// </summary>
        const string Json = "[{\"Market\":\"ETH\",\"Base\":\"BTC\",\"Exchange\":\"BINANCE.COM\",\"DataTimeStamp\":1699999400,\"ReportTimeStamp\":1699999700,\"ListTimeStamp\":1700000000,"
                          + "\"Frames\":[{\"Frame\":\"H1\",\"Indicators\":[{\"Key\":\"SUD\",\"Value\":\"2U\"}]}]},"
                          + "{\"Market\":\"LTC\",\"Base\":\"USDT\",\"Exchange\":\"BINANCE.COM\",\"DataTimeStamp\":1699999400,\"ReportTimeStamp\":1699999700,\"ListTimeStamp\":1700000000,"
                          + "\"Frames\":[{\"Frame\":\"H1\",\"Indicators\":[{\"Key\":\"SUD\",\"Value\":\"2D\"}]}]}]";
        /// <summary>
        /// Passed as the clock time so ages are measured from the list stamp: data 10 minutes old,
        /// report 5, list 0.
        /// </summary>
        static readonly DateTime ListTime = new DateTime(2023, 11, 14, 22, 13, 20);

        [Fact]
        public void Expression_filters_text_and_json_feeds()
        {
            var exp = Expression.Parse("ex:binance.com & sud:2u@h1 & (mk:*btc | mk:ltc*)");
            Assert.False(exp.IsError);
            // ETH passes; LTC fails on SUD 2D; XRP has no frames, so its SUD is unknown and it is
            // left out. Lower-case keys and values parse too.
            Assert.Equal(new[] { "ETH" }, exp.Test(Data.ParseTxt(Txt)).Select(d => d.MarketCurrency));
            Assert.Equal(new[] { "ETH" }, exp.Test(Data.ParseJson(Json)).Select(d => d.MarketCurrency));
            Assert.Equal("ETH", Data.ParseJson(Json, d => d.MarketCurrency)["ETH"].MarketCurrency);
            Assert.Equal(3, Data.ParseTxt(Txt, d => d.MarketCurrency).Count); // a line with no frames is kept
        }

        [Fact]
        public void Syntax_error_reports_type_and_position()
        {
            var exp = Expression.Parse("MK:*BTC & SUD:2U@H2");
            Assert.True(exp.IsError);
            Assert.Equal(ErrorType.NotSupportedTimeFrame, exp.Error.Type);
            // H2 starts at index 17 of the query, two characters long; an expression with an error
            // tests false.
            Assert.Equal((17, 2), (exp.Error.Index, exp.Error.Length));
            Assert.False(exp.Test(Data.ParseTxt(Txt)[0]));
        }

        [Theory]
        [InlineData("SUD:2U", ErrorType.MissingTimeFrame, 4, 2)]
        [InlineData("FOO:1@H1", ErrorType.NotSupportedIndicator, 0, 3)]
        [InlineData("SUD:2U@H1 &", ErrorType.MissingRightOperand, 10, 1)]
        [InlineData("(SUD:2U@H1", ErrorType.MissingCloseBracket, 0, 1)]
        [InlineData("SUD:2U@H1)", ErrorType.MissingOpenBracket, 9, 1)]
        [InlineData("SUD:2X@H1", ErrorType.SyntaxError, 4, 2)]
        [InlineData("SUD:2U@H1-D1.H2", ErrorType.NotSupportedTimeFrame, 13, 2)]
        [InlineData("SUD:2U@H1 MK:ETHBTC", ErrorType.MissingOperator, 10, 2)]
        [InlineData("MK:*ETH*", ErrorType.SyntaxError, 3, 5)]
        [InlineData("SUD:(MK:ETHBTC)@H1", ErrorType.NestedIndicator, 7, 1)]
        [InlineData("", ErrorType.EmptyExpression, 0, 0)]
        public void Syntax_errors(string input, ErrorType type, int index, int length)
        {
            var e = Expression.Parse(input).Error;
            // Index and length point at the offending token, e.g. the trailing & at 10 or the
            // unmatched ( at 0.
            Assert.Equal((type, index, length), (e.Type, e.Index, e.Length));
        }

        [Theory]
        // three-valued logic: PUD is missing in H1 of LTC, SUD there is 2D
        [InlineData("SUD:D@H1 | PUD:U@H1", true)]   // true | unknown
        [InlineData("SUD:D@H1 & PUD:U@H1", false)]  // true & unknown = unknown
        [InlineData("!(SUD:U@H1 & PUD:U@H1)", false)] // !(false & unknown) = unknown
        [InlineData("!(SUD:U@H1 | PUD:U@H1)", true)]  // false | unknown = false
        [InlineData("!PUD:U@H1", false)]
        [InlineData("!SUD:U@H1", true)]
        public void Three_valued_logic(string input, bool expected)
        {
            // Test maps an unknown overall result to false.
            Assert.Equal(expected, Expression.Parse(input).Test(Data.ParseTxt(Txt)[1], ListTime));
        }

        [Theory]
        // ETH: H1 SUD 2U, H3 SUD 2D, D1 SUD 3U; RSI only in H1
        [InlineData("SUD:U@H1-D1", false)]
        [InlineData("SUD:U@H1-D1.H3", true)]
        [InlineData("SUD:UD@H1-D1", true)]
        [InlineData("SUD:3U@D1-MN1", true)]
        [InlineData("!SUD:U@H1-D1", true)]     // a failing frame gives false
        [InlineData("!SUD:U@W1-MN1", false)]   // no frame in range: unknown
        [InlineData("!RSI:V>50@H1-D1", false)] // a frame without the indicator: unknown
        [InlineData("RSI:V>V3@H1 & PUD:10-20@H1 & PUD:D@H3", true)]
        public void Frame_ranges_and_exclusions(string input, bool expected)
        {
            // Data[0] is ETH. H1-D1 spans H1, H3 and D1, so SUD:U fails on H3's 2D unless .H3
            // excludes it; 15 of PUD U15 lies in 10-20.
            Assert.Equal(expected, Expression.Parse(input).Test(Data.ParseTxt(Txt)[0], ListTime));
        }

        [Theory]
        [InlineData("MK:ETHBTC", true)]
        [InlineData("MK:BTCETH", false)]
        [InlineData("MK:*BTC", true)]
        [InlineData("MK:ETH*", true)]
        [InlineData("MK:*USDT", false)]
        [InlineData("EX:BINANCE.COM", true)]
        [InlineData("EX:BITTREX.COM", false)]
        [InlineData("TIME:D<11", true)]
        [InlineData("TIME:D<10", false)]  // bounds are strict
        [InlineData("TIME:D>9", true)]
        [InlineData("TIME:R<1H", true)]
        [InlineData("TIME:L>0", false)]
        public void Data_testers(string input, bool expected)
        {
            // TIME ages count from ListTime: D is 10 minutes, so D<11 and D>9 hold but D<10 does
            // not; R is 5 minutes, L is 0. MK matches market then base, so ETHBTC but not BTCETH.
            Assert.Equal(expected, Expression.Parse(input).Test(Data.ParseTxt(Txt)[0], ListTime));
        }
    }
}
