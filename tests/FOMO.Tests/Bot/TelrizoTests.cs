/*
 * Tests the trading library's candle time buckets, its exact fractions, and the market and order
 * registries. The exchange and account here are in-memory subclasses. TestExchange supplies a
 * fixed market list, order book and ticker, and TestAccount keeps the exchange's side of each
 * order in a dictionary keyed by identifier. Each test loads its market under its own exchange
 * name, because Market.Load, Market.Get and Order.Get work on shared static registries that the
 * tests would otherwise mix.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using telrizo.DTO;
using telrizo.Entities;
using Xunit;

namespace FOMO.Tests.Bot
{
    public class TelrizoTests
    {
        // the caller's exchange adapter: one ETH/BTC market after an unusable entry, a fixed book and ticker
        class TestExchange : Exchange
        {
            public TestExchange(string name) : base(name) { }
            /// <summary>
            /// Single() in LoadMarket relies on only the ETH entry becoming a market. Its 3 ETH
            /// minimum is the amount the tradable-price walk has to reach.
            /// </summary>
            protected override MarketInfo[] _Markets => new[] { new MarketInfo { MarketCurrencyShort = "XRP", BaseCurrencyShort = "BTC", MarketName = "" }, new MarketInfo { MarketCurrencyShort = "ETH", BaseCurrencyShort = "BTC", MarketName = "BTC-ETH", MinBaseCurrencyTradingSize = 0.001m, MinMarketCurrencyTradingSize = 3m, IsActive = true } };
            /// <summary>
            /// Bids are listed best first (0.05, then 0.0495), and asks lowest first (0.051, then
            /// 0.052).
            /// </summary>
            protected override OrderBook _GetOrderBook(Market market) => new OrderBook
            {
                Buy = new[] { new OrderBookRecord { Quantity = 2m, Price = 0.05m }, new OrderBookRecord { Quantity = 5m, Price = 0.0495m } },
                Sell = new[] { new OrderBookRecord { Quantity = 1m, Price = 0.051m }, new OrderBookRecord { Quantity = 4m, Price = 0.052m } },
            };
            /// <summary>
            /// Ask 0.0625 gives the inverse price 1 / 0.0625 = 16, and Last 0.04 gives 1 / 0.04 =
            /// 25.
            /// </summary>
            protected override TickerInfo _GetTicker(Market market) => new TickerInfo { Bid = 0.05m, Ask = 0.0625m, Last = 0.04m };
        }

        class TestAccount : Account
        {
            public Dictionary<string, OrderInfo> Orders = new Dictionary<string, OrderInfo>();
            /// <summary>
            /// Holds the quantity and rate from the last _Buy or _Sell call, so the rounding test
            /// can see what reached the exchange.
            /// </summary>
            public (decimal Quantity, decimal Rate) Placed;
            /// <summary>
            /// When this is false, _GetOrder returns null, as if the exchange had not yet listed
            /// the order.
            /// </summary>
            public bool Listed = true;
            public TestAccount(Exchange exchange) : base(exchange) { }
            protected override OrderInfo _GetOrder(OrderInfo info) => Listed && Orders.TryGetValue(info.Identifier, out var o) ? o : null;
            protected override OrderInfo _Buy(Market market, decimal quantity, decimal rate) => _Open(OrderType.Buy, quantity, rate);
            protected override OrderInfo _Sell(Market market, decimal quantity, decimal rate) => _Open(OrderType.Sell, quantity, rate);
            /// <summary>
            /// Cancelling marks the exchange's record closed, and a later Update reads that state.
            /// </summary>
            protected override bool _Cancel(Order order) { Orders[order.Identifier].IsOpen = false; return true; }
            OrderInfo _Open(OrderType type, decimal quantity, decimal rate)
            {
                Placed = (quantity, rate);
                // the exchange keeps its own record (in market units); the answer is another object
                Orders["T" + Orders.Count] = new OrderInfo { Identifier = "T" + Orders.Count, Type = type, Quantity = quantity, QuantityRemaining = quantity, Price = rate, IsOpen = true };
                // Count has already grown by one here, so Count - 1 gives back the same
                // identifier. The answer carries no quantity or price.
                return new OrderInfo { Identifier = "T" + (Orders.Count - 1), Type = type, IsOpen = true };
            }
        }

        static Market LoadMarket(string exchangeName)
        {
            var exchange = new TestExchange(exchangeName);
            // Load runs after the exchange has been constructed, and Update fills prices before
            // the tests read Bid or the book.
            Market.Load();
            var market = Market.Get(exchange).Single();
            market.Update();
            return market;
        }

        static DateTime T(string s) => DateTime.ParseExact(s, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);

        /// <summary>
        /// Worked cases: 10:58 is minute 658 and 658 = 94 × 7, so the bucket opens right there.
        /// 23:58 is minute 1438, 205 × 7 = 1435 gives 23:55, and the close at 00:02 is cut to
        /// midnight. For hours, 21 lies in the 20–25 bucket, and 25:00 is cut to 24:00. 2024-03-06
        /// is a Wednesday, so its week opens on Monday 03-04.
        /// </summary>
        [Theory]
        [InlineData(Period.M, 15, "2024-03-05 10:37", "2024-03-05 10:30", "2024-03-05 10:45")]
        [InlineData(Period.H, 4, "2024-03-05 10:37", "2024-03-05 08:00", "2024-03-05 12:00")]
        [InlineData(Period.D, 1, "2024-03-05 10:37", "2024-03-05 00:00", "2024-03-06 00:00")]
        [InlineData(Period.W, 1, "2024-03-06 10:37", "2024-03-04 00:00", "2024-03-11 00:00")]
        // minute buckets count from midnight: one crosses the hour, and only the day's end cuts it
        [InlineData(Period.M, 7, "2024-03-05 10:58", "2024-03-05 10:58", "2024-03-05 11:05")]
        [InlineData(Period.M, 7, "2024-03-05 23:58", "2024-03-05 23:55", "2024-03-06 00:00")]
        // hour buckets that would cross the day are cut back to it
        [InlineData(Period.H, 5, "2024-03-05 21:30", "2024-03-05 20:00", "2024-03-06 00:00")]
        // before the year's first Monday: counted from last year's first Monday
        [InlineData(Period.W, 1, "2023-01-01 12:00", "2022-12-26 00:00", "2023-01-02 00:00")]
        public void Candle_open_and_close_times(Period period, int interval, string time, string open, string close)
        {
            Assert.Equal(T(open), Candle.GetOpenTime(T(time), period, interval));
            Assert.Equal(T(close), Candle.GetCloseTime(T(time), period, interval));
        }

        [Fact]
        public void Fraction_arithmetic_is_exact()
        {
            fraction third = new fraction(1, 3), sixth = new fraction(1, 6);
            Assert.True(third + sixth == new fraction(1, 2));
            Assert.True(third - sixth == sixth);
            // The product is exactly 1 because 1/3 × 3 is computed on the fraction. A decimal
            // 0.3333… times 3 would give 0.9999….
            Assert.True(third * 3 == decimal.One);
            Assert.True(third / sixth == 2m);
            Assert.True(third > sixth && sixth < third);
            Assert.Equal(0.5m, (decimal)(third + sixth));
            Assert.False(default(fraction).IsValid);
        }

        [Fact]
        public void Market_load_get_and_prices_through_an_adapter()
        {
            var market = LoadMarket("TEX-LOAD");
            Assert.Equal("ETH/BTC @ TEX-LOAD", market.ToString());
            // Lookup by exchange and both currencies returns the same instance, and lookup by
            // currencies alone, across exchanges, includes it.
            Assert.Same(market, Market.Get(market.Exchange, market.BaseCurrency, market.MarketCurrency));
            Assert.Contains(market, Market.Get(market.BaseCurrency, market.MarketCurrency));
            Market.Load();
            Assert.Same(market, Market.Get(market.Exchange).Single()); // a reload keeps the instance
            Assert.Equal(0.05m, (decimal)market.Bid);
            // This is the midpoint of bid 0.05 and ask 0.0625: (0.05 + 0.0625) / 2 = 0.05625.
            Assert.Equal(0.05625m, (decimal)market.GetAverageExchangePrice(market.MarketCurrency, market.BaseCurrency));
            // The ETH volume is the ask quantities, 1 + 4 = 5. The BTC volume is the bids' value,
            // 2 × 0.05 + 5 × 0.0495 = 0.1 + 0.2475 = 0.3475.
            Assert.Equal(5m, (decimal)market.GetVolume(market.MarketCurrency));
            Assert.Equal(0.3475m, (decimal)market.GetVolume(market.BaseCurrency));
        }

        [Fact]
        public void Market_price_direction_rules()
        {
            var market = LoadMarket("TEX-PRICE");
            Currency eth = market.MarketCurrency, btc = market.BaseCurrency;
            Assert.Equal(0.05m, (decimal)market.GetCurrentExchangePrice(eth, btc));   // selling ETH gets the bid
            Assert.Equal(16m, (decimal)market.GetCurrentExchangePrice(btc, eth));     // spending BTC: 1 / ask
            Assert.Equal(25m, (decimal)market.GetLastExchangePrice(btc, eth));
            // Exchanging a currency for itself gives a price of 0.
            Assert.Equal(0m, (decimal)market.GetCurrentExchangePrice(eth, eth));
            var otherEth = LoadMarket("TEX-OTHER").MarketCurrency;                   // currencies are per exchange
            Assert.NotSame(eth, otherEth);
            Assert.Equal(0m, (decimal)market.GetCurrentExchangePrice(otherEth, btc));
            // the walk goes on until the exchange minimum (3 ETH) is reached: 2 at 0.05, then 5 at 0.0495
            Assert.Equal(0.0495m, (decimal)market.GetCurrentTradablePrice(eth, btc));
            // At 0.0495 both bid levels qualify, 2 + 5 = 7. At 0.05 only the first level does,
            // giving 2.
            Assert.Equal(7m, (decimal)market.GetCurrentTradableVolume(eth, btc, 0.0495m));
            Assert.Equal(2m, (decimal)market.GetCurrentTradableVolume(eth, btc, 0.05m));
        }

        [Fact]
        public void Order_create_update_cancel()
        {
            var market = LoadMarket("TEX-ORDER");
            var account = new TestAccount(market.Exchange);
            // Going from ETH to BTC makes this a sell of 1.5 at 0.06. Order.Get then returns this
            // same instance by exchange and identifier.
            var order = Order.Create(account, market, market.MarketCurrency, market.BaseCurrency, 1.5m, 0.06m);
            Assert.Same(order, Order.Get(market.Exchange, order.Identifier));
            Assert.Equal((OrderType.Sell, 1.5m, 0.06m, true), (order.Type, (decimal)order.Quantity, (decimal)order.Price, order.IsOpen));

            // Only the exchange's record is changed here, and Update copies the remaining quantity
            // into the order.
            account.Orders[order.Identifier].QuantityRemaining = 0.5m;
            Assert.True(order.Update());
            Assert.Equal(0.5m, (decimal)order.QuantityRemaining);

            Assert.True(order.Cancel());
            // After the cancel, Update reads the closed record, so IsOpen turns false.
            order.Update();
            Assert.False(order.IsOpen);

            // an order the exchange does not list yet is still registered, with its quantity and price
            account.Listed = false;
            var pending = Order.Create(account, market, market.MarketCurrency, market.BaseCurrency, 2m, 0.07m);
            Assert.Same(pending, Order.Get(market.Exchange, pending.Identifier));
            Assert.Equal((2m, 0.07m), ((decimal)pending.Quantity, (decimal)pending.Price));

            var foreign = new TestAccount(new TestExchange("TEX-FOREIGN"));
            // The account belongs to a different exchange than the market, so Create returns null.
            Assert.Null(Order.Create(foreign, market, market.MarketCurrency, market.BaseCurrency, 1m, 1m));
        }

        [Fact]
        public void Order_create_rounds_to_eight_decimals()
        {
            var market = LoadMarket("TEX-ROUND");
            var account = new TestAccount(market.Exchange);
            // spend 1 BTC at 3 ETH per BTC: a buy at 0.33333333, quantity floored so the cost stays within 1 BTC
            var buy = Order.Create(account, market, market.BaseCurrency, market.MarketCurrency, 1m, 3m);
            // The buy price is 1/3 rounded to 0.33333333. The quantity is 1 / 0.33333333 =
            // 3.0000000300…, floored to 3.00000003, and 3.00000003 × 0.33333333 < 1.
            Assert.Equal((3.00000003m, 0.33333333m), account.Placed);
            Assert.Equal(OrderType.Buy, buy.Type);
            Assert.Equal(1m, (decimal)buy.Quantity); // in the from currency, not the exchange's 3.00000003 ETH
            Order.Create(account, market, market.MarketCurrency, market.BaseCurrency, 1.123456789m, 2.123456789m);
            // On a sell, both values round to the nearest eighth decimal, so the trailing ...789
            // becomes ...79. The quantity is not floored here.
            Assert.Equal((1.12345679m, 2.12345679m), account.Placed);
        }
    }
}
