/*
 * Runs telrizo's Market and Order against an exchange and an account kept in memory.
 * MemoryExchange answers every query with fixed data: two markets, and one order book and one
 * ticker whatever the market. MemoryAccount keeps each order it opens in a dictionary under an
 * identifier it makes up. Main loads and lists the markets, updates BTC-ETH and prints its prices
 * and book volumes. It then opens an order through the account, fills part of it by hand, updates
 * it, cancels it and updates it again. Fill changes the stored OrderInfo that _GetOrder returns,
 * and it runs ahead of order.Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using telrizo.DTO;
using telrizo.Entities;

namespace Trading
{
	/// <summary>
	/// The caller's part for telrizo's Market and Order: an exchange kept in memory, with a fixed
	/// market list, order books and tickers, and an account that holds its orders.
	/// </summary>
	class MemoryExchange : Exchange
	{
		public MemoryExchange() : base("MEMORY") { }

		/// <summary>
		/// Expression body: each read builds a new array of new MarketInfo objects, so nothing
		/// written into a returned one is kept. Minimum sizes are per currency: for example,
		/// BTC-ETH needs at least 0.001 BTC and 0.01 ETH.
		/// </summary>
		protected override MarketInfo[] _Markets => new[]
		{
			new MarketInfo { MarketCurrencyShort = "ETH", BaseCurrencyShort = "BTC", MarketName = "BTC-ETH", MinBaseCurrencyTradingSize = 0.001m, MinMarketCurrencyTradingSize = 0.01m, IsActive = true, ListedTime = new DateTime(2017, 1, 1) },
			new MarketInfo { MarketCurrencyShort = "LTC", BaseCurrencyShort = "BTC", MarketName = "BTC-LTC", MinBaseCurrencyTradingSize = 0.001m, MinMarketCurrencyTradingSize = 0.1m, IsActive = true, ListedTime = new DateTime(2017, 6, 1) },
		};

		/// <summary>
		/// The market argument is not read, so BTC-LTC gets the same book as BTC-ETH. Bids are
		/// listed from the highest price down and asks from the lowest up.
		/// </summary>
		protected override OrderBook _GetOrderBook(Market market) => new OrderBook
		{
			Buy = new[] { new OrderBookRecord { Quantity = 2m, Price = 0.0500m }, new OrderBookRecord { Quantity = 5m, Price = 0.0495m } },
			Sell = new[] { new OrderBookRecord { Quantity = 1m, Price = 0.0510m }, new OrderBookRecord { Quantity = 4m, Price = 0.0520m } },
		};

		/// <summary>
		/// This is also the same for every market: bid 0.0500 and ask 0.0510 leave a spread of
		/// 0.0010, with last at the midpoint 0.0505.
		/// </summary>
		protected override TickerInfo _GetTicker(Market market) => new TickerInfo { Bid = 0.0500m, Ask = 0.0510m, Last = 0.0505m };
	}

	class MemoryAccount : Account
	{
		/// <summary>
		/// Keyed by Identifier, this holds the very OrderInfo objects that _Buy and _Sell return.
		/// Entries are never removed, cancelled ones included.
		/// </summary>
		private Dictionary<string, OrderInfo> _Orders = new Dictionary<string, OrderInfo>();

		public MemoryAccount(Exchange exchange) : base(exchange) { }

		/// <summary>
		/// Fills part of an open order, as a trade on the exchange would.
		/// </summary>
		public void Fill(string identifier, decimal quantity)
		{
			// An unknown identifier throws KeyNotFoundException. The quantity is subtracted as
			// given, so filling 0.5 of a 1.5 order leaves 1.0.
			_Orders[identifier].QuantityRemaining -= quantity;
		}

		/// <summary>
		/// Looks up the identifier of the info passed in and returns the stored object itself, or
		/// null if no order has that identifier.
		/// </summary>
		protected override OrderInfo _GetOrder(OrderInfo info) => _Orders.TryGetValue(info.Identifier, out var order) ? order : null;
		/// <summary>
		/// The market argument is not used; buy and sell differ only in the OrderType that is
		/// stored.
		/// </summary>
		protected override OrderInfo _Buy(Market market, decimal quantity, decimal rate) => _Open(OrderType.Buy, quantity, rate);
		protected override OrderInfo _Sell(Market market, decimal quantity, decimal rate) => _Open(OrderType.Sell, quantity, rate);
		protected override bool _Cancel(Order order)
		{
			// The != true test treats a closed order like an unknown one, so cancelling the same
			// order twice gives true, then false.
			if (!_Orders.TryGetValue(order.Identifier, out var info) || info.IsOpen != true)
				return false;
			info.IsOpen = false;
			return true;
		}

		private OrderInfo _Open(OrderType type, decimal quantity, decimal rate)
		{
			// Identifiers count up from the number of stored orders: the first is O1 and the next
			// O2, and since entries are never removed, none repeats. Created is in UTC, and the
			// whole quantity starts as remaining.
			var info = new OrderInfo { Identifier = "O" + (_Orders.Count + 1), Type = type, Quantity = quantity, QuantityRemaining = quantity, Price = rate, Created = DateTime.UtcNow, IsOpen = true };
			_Orders[info.Identifier] = info;
			return info;
		}
	}

	static class Program
	{
		static void Main()
		{
			var exchange = new MemoryExchange();
			var account = new MemoryAccount(exchange);

			Market.Load();
			Console.WriteLine("Markets:");
			foreach (var m in Market.Get(exchange).OrderBy(i => i.Name))
				Console.WriteLine($"  {m} ({m.Name}, listed {m.ListedTime:yyyy-MM-dd})");

			// First throws InvalidOperationException if Market.All holds no market named BTC-ETH.
			var market = Market.All.First(i => i.Name == "BTC-ETH");
			market.Update();
			Console.WriteLine($"{market}: bid {market.Bid}, ask {market.Ask}, last {market.Last}");
			// The format prints up to eight decimals and drops trailing zeros.
			Console.WriteLine($"  selling 1 ETH gets {market.GetCurrentExchangePrice(market.MarketCurrency, market.BaseCurrency)} BTC; 1 BTC buys {market.GetCurrentExchangePrice(market.BaseCurrency, market.MarketCurrency).ToString("0.########")} ETH");
			Console.WriteLine($"  book volume: {market.GetVolume(market.MarketCurrency)} ETH for sale, {market.GetVolume(market.BaseCurrency)} BTC bid");

			var order = Order.Create(account, market, market.MarketCurrency, market.BaseCurrency, 1.5m, 0.0515m);
			Console.WriteLine($"Created {order.Identifier}: {order.Type} {order.Quantity} ETH at {order.Price}, open {order.IsOpen}");
			account.Fill(order.Identifier, 0.5m);
			order.Update();
			Console.WriteLine($"Updated {order.Identifier}: remaining {order.QuantityRemaining} of {order.Quantity}");
			// If this reaches MemoryAccount._Cancel, O1 is still open, so it is marked closed and
			// true comes back.
			Console.WriteLine($"Cancel {order.Identifier}: {order.Cancel()}");
			order.Update();
			Console.WriteLine($"After cancel: open {order.IsOpen}, remaining {order.QuantityRemaining}");
		}
	}
}
