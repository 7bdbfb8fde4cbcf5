/*
 * Keeps a process-wide registry of markets, each a currency pair on one exchange. Load fills it
 * from every exchange's market list into three locked lookups: by full key, by exchange, and by
 * pair across exchanges. Instances are built only inside this class, so the static Get methods are
 * the way to reach them. Each market answers price and volume questions for either conversion
 * direction, using its cached Bid, Ask and Last or an order book and trade history fetched through
 * its exchange, which callers may replace with their own copies. Setting AutoUpdate puts a market
 * in a per-exchange set that a background handler walks to refresh tickers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Shark;

using telrizo.DTO;

namespace telrizo.Entities
{
	public class Market
	{
		private Market()
		{
			// all internal
		}

		/// <summary>
		/// Formats as market/base @ exchange: market currency X quoted in base Y on exchange Z
		/// gives "X/Y @ Z".
		/// </summary>
		public override string ToString()
		{
			return 
				MarketCurrency.ShortName + 
				@"/" + 
				BaseCurrency.ShortName +
				@" @ " +
				Exchange.Name;
		}

		public Currency MarketCurrency { get; private set; }
		public Currency BaseCurrency { get; private set; }
		/// <summary>
		/// Exchange minimum order sizes, one per currency; GetMinExchangeVolume counts only those
		/// whose IsValid is true.
		/// </summary>
		public fraction MinBaseCurrencyTradingSize { get; private set; }
		public fraction MinMarketCurrencyTradingSize { get; private set; }

		public string Name { get; private set; }
		public Exchange Exchange { get; private set; }
		public bool IsActive { get; private set; }
		public DateTime ListedTime { get; private set; }
		/// <summary>
		/// Ticker prices in base units per market unit, as the conversions below treat them; set
		/// only by Update, so they hold their defaults until the first refresh.
		/// </summary>
		public fraction Bid { get; private set; }
		public fraction Ask { get; private set; }
		public fraction Last { get; private set; }
		/// <summary>
		/// Membership in the exchange's set in _AutoUpdateMarkets. The dictionary lock is held only
		/// to find or create the set, then the set's own lock guards membership, so the two locks
		/// are never held together.
		/// </summary>
		public bool AutoUpdate
		{
			get
			{
				HashSet<Market> markets;
				lock (_AutoUpdateMarkets)
				{
					if (!_AutoUpdateMarkets.ContainsKey(Exchange))
						return false;
					markets = _AutoUpdateMarkets[Exchange];
				}
				lock (markets)
				{
					return markets.Contains(this);
				}
			}
			set
			{
				if (value)
				{
					bool keyNew = false;
					HashSet<Market> markets;
					lock (_AutoUpdateMarkets)
					{
						if (!_AutoUpdateMarkets.ContainsKey(Exchange))
						{
							_AutoUpdateMarkets[Exchange] = new HashSet<Market>();
							keyNew = true;
						}
						markets = _AutoUpdateMarkets[Exchange];
					}
					lock (markets)
					{
						if (!markets.Contains(this))
							markets.Add(this);
					}

					// Only the call that created the exchange's set starts a handler, passing that
					// set as its state, so one handler serves every market that joins later.
					if (keyNew)
						Shark.Runtime.Parallel.Start(new Shark.Task(_AutoUpdateHandler), markets, true);
				}
				else
				{
					// Disabling removes only this market; the exchange's set stays in the
					// dictionary, so enabling again later adds to it without starting another
					// handler.
					HashSet<Market> markets;
					lock (_AutoUpdateMarkets)
					{
						if (!_AutoUpdateMarkets.ContainsKey(Exchange))
							return;
						markets = _AutoUpdateMarkets[Exchange];
					}
					lock (markets)
					{
						markets.Remove(this);
					}
				}
			}
		}

		/// <summary>
		/// Each read asks the exchange again; Market keeps no copy of the book, history or summary.
		/// </summary>
		public OrderBook OrderBook
		{
			get { return Exchange._GetOrderBook(this); }
		}
		public MarketHistory History
		{
			get { return Exchange._GetHistory(this); }
		}
		public MarketSummary Summary
		{
			get { return Exchange._GetSummary(this); }
		}
		public Candle[] GetCandles(Period period, int interval, DateTime from, int limit)
		{
			return Exchange._GetCandles(this, period, interval, from, limit);
		}

		/// <summary>
		/// Splits recent trades into an early window (the last start minutes) and a middle window
		/// (start to range minutes back) and treats volume like distance: middle speed is volume
		/// per minute, and the accelerator solves early volume = speed*start + accel*start*start/2.
		/// Buy and sell outputs swap when currency is the base currency.
		/// </summary>
		public void GetCurrentSpeed(
			Currency currency, int start, int range,
			out fraction buyAccelerator, out fraction buySpeed, out fraction sellAccelerator, out fraction sellSpeed, out fraction reliable,
			MarketHistory history = null
		)
		{
			//
			// history is only used if provided (so that a fixed history set can
			// be used, allowing for backtesting)
			//

			if (history == null)
				history = History;

			// All outputs are zero when there is no history or the currency is not part of this
			// pair.
			if (history == null || (currency != MarketCurrency && currency != BaseCurrency))
			{
				reliable = buyAccelerator = buySpeed = sellAccelerator = sellSpeed = decimal.Zero;
				return;
			}

			DateTime now = DateTime.UtcNow;
			fraction buyEarly = decimal.Zero, buyMiddle = decimal.Zero;
			fraction sellEarly = decimal.Zero, sellMiddle = decimal.Zero;
			int age = 0;
			HashSet<int> ages = new HashSet<int>();
			// Both loops stop at the first record older than range minutes, so history lists are
			// expected newest first; age carries over from the buy loop into the sell loop.
			foreach (var vRecord in history.Buy)
			{
				if (vRecord.ExecutionTime < now.AddMinutes(-range))
					break;

				if (vRecord.ExecutionTime >= now.AddMinutes(-start))
					buyEarly += vRecord.Quantity;
				else
					buyMiddle += vRecord.Quantity;

				// age keeps the running maximum of minutes back, and ages collects each running
				// maximum: records 1, 3, 3 and 7 minutes old add 1, 3 and 7.
				age = Math.Max(age, (int)(now - vRecord.ExecutionTime).TotalMinutes);
				ages.Add(age);
			}
			foreach (var vRecord in history.Sell)
			{
				if (vRecord.ExecutionTime < now.AddMinutes(-range))
					break;

				if (vRecord.ExecutionTime >= now.AddMinutes(-start))
					sellEarly += vRecord.Quantity;
				else
					sellMiddle += vRecord.Quantity;

				age = Math.Max(age, (int)(now - vRecord.ExecutionTime).TotalMinutes);
				ages.Add(age);
			}
			// After subtracting start, age is the middle window's length in minutes; zero or less
			// makes the middle speeds zero.
			age -= start;

			var buyMiddleSpeed = age <= 0 ? (fraction)decimal.Zero : buyMiddle / age;
			// Example: start 5 and age 20 leave a 15 minute middle window; buyMiddle 30 gives
			// speed 2, and buyEarly 30 gives 2*(30-2*5)/5/5 = 1.6.
			var buySpeedVar = 2 * (buyEarly - buyMiddleSpeed * start) / start / start;
			var sellMiddleSpeed = age <= 0 ? (fraction)decimal.Zero : sellMiddle / age;
			var sellSpeedVar = 2 * (sellEarly - sellMiddleSpeed * start) / start / start;

			buyAccelerator = (currency == MarketCurrency ? buySpeedVar : sellSpeedVar);
			buySpeed = (currency == MarketCurrency ? buyMiddleSpeed : sellMiddleSpeed);
			sellAccelerator = (currency == MarketCurrency ? sellSpeedVar : buySpeedVar);
			sellSpeed = (currency == MarketCurrency ? sellMiddleSpeed : buyMiddleSpeed);
			// Distinct running maxima over range: 3 values with range 10 give 3/10.
			reliable = new fraction(ages.Count, range);
		}
		/// <summary>
		/// Walks the book side that takes the from currency in listed order, summing volume in from
		/// units until it reaches the exchange minimum at the current level's price, and returns
		/// that level's price as to per from. If the book runs out first it returns the last
		/// level's price; an empty or missing book gives zero.
		/// </summary>
		public fraction GetCurrentTradablePrice(Currency from, Currency to, OrderBook orderBook = null)
		{
			if (from == null || to == null || from == to)
				return decimal.Zero;
			if (from != BaseCurrency && from != MarketCurrency)
				return decimal.Zero;
			if (to != BaseCurrency && to != MarketCurrency)
				return decimal.Zero;

			if (orderBook == null)
				orderBook = OrderBook;

			OrderBookRecord[] buySellAsFrom;
			if (from == BaseCurrency)
				// we want sellers (and then we need to take inverted indexing to take it into account)
				buySellAsFrom = orderBook?.Sell ?? new OrderBookRecord[0];
			else
				// we want buyers
				buySellAsFrom = orderBook?.Buy ?? new OrderBookRecord[0];

			fraction agg = decimal.Zero, price = decimal.Zero;
			foreach (var vRecord in buySellAsFrom)
			{
				if (from == BaseCurrency)
				{
					// Example: a sell level at 0.5 base per market with quantity 10 gives price 2
					// market per base and adds 5 base to agg.
					price = decimal.One / vRecord.Price;
					agg += vRecord.Quantity * vRecord.Price;
				}
				else
				{
					price = vRecord.Price;
					agg += vRecord.Quantity;
				}

				if (agg >= GetMinExchangeVolume(from, to, price))
					break;
			}

			return price;
		}
		/// <summary>
		/// Like the overload above, but the walk must also cover minVolume, counted in
		/// minVolumeCurrency (market quantity, or quantity times price for the base), and the
		/// exchange minimum is checked in that same currency.
		/// </summary>
		public fraction GetCurrentTradablePrice(
			Currency from, Currency to,
			fraction minVolume, Currency minVolumeCurrency,
			OrderBook orderBook = null
		)
		{
			if (from == null || to == null || from == to)
				return decimal.Zero;
			if (from != BaseCurrency && from != MarketCurrency)
				return decimal.Zero;
			if (to != BaseCurrency && to != MarketCurrency)
				return decimal.Zero;

			if (orderBook == null)
				orderBook = OrderBook;

			OrderBookRecord[] buySellAsFrom;
			if (from == BaseCurrency)
				// we want sellers (and then we need to take inverted indexing to take it into account)
				buySellAsFrom = orderBook?.Sell ?? new OrderBookRecord[0];
			else
				// we want buyers
				buySellAsFrom = orderBook?.Buy ?? new OrderBookRecord[0];

			fraction agg = decimal.Zero, price = decimal.Zero;
			foreach (var vRecord in buySellAsFrom)
			{
				price = (from == BaseCurrency ? decimal.One / vRecord.Price : vRecord.Price);
				agg += (minVolumeCurrency == MarketCurrency ? vRecord.Quantity : vRecord.Quantity * vRecord.Price);

				// Both thresholds must hold at the same level; reaching minVolume alone does not
				// stop the walk.
				if (agg >= minVolume)
				{
					if (agg >= GetMinExchangeVolume(
						minVolumeCurrency,
						(minVolumeCurrency == from ? to : from),
						(minVolumeCurrency == BaseCurrency ?
							decimal.One / vRecord.Price :
							vRecord.Price
						)
					))
						break;
				}
			}

			return price;
		}
		/// <summary>
		/// Sums how much of from can be exchanged at a rate of at least price (to per from),
		/// stopping at the first worse level, so levels must be listed best first. The result is in
		/// from units: base via the sell side (quantity times price), market via the buy side.
		/// </summary>
		public fraction GetCurrentTradableVolume(
			Currency from, Currency to,
			fraction price,
			OrderBook orderBook = null
		)
		{
			if (from == null || to == null || from == to)
				return decimal.Zero;
			if (from != BaseCurrency && from != MarketCurrency)
				return decimal.Zero;
			if (to != BaseCurrency && to != MarketCurrency)
				return decimal.Zero;

			if (orderBook == null)
				orderBook = OrderBook;

			OrderBookRecord[] buySellAsFrom;
			if (from == BaseCurrency)
				// we want sellers (and then we need to take inverted indexing to take it into account)
				buySellAsFrom = orderBook?.Sell ?? new OrderBookRecord[0];
			else
				// we want buyers
				buySellAsFrom = orderBook?.Buy ?? new OrderBookRecord[0];

			fraction agg = decimal.Zero;
			foreach (var vRecord in buySellAsFrom)
			{
				if (from == BaseCurrency)
				{
					if (decimal.One / vRecord.Price < price)
						break;

					agg += vRecord.Quantity * vRecord.Price;
				}
				else
				{
					if (vRecord.Price < price)
						break;

					agg += vRecord.Quantity;
				}
			}

			return agg;
		}

		/// <summary>
		/// For the base currency, sums quantity times price over the buy side; for the market
		/// currency, sums quantity over the sell side. A missing book or side gives zero.
		/// </summary>
		public fraction GetVolume(Currency currency, OrderBook orderBook = null)
		{
			if (currency == null)
				return decimal.Zero;
			if (currency != BaseCurrency && currency != MarketCurrency)
				return decimal.Zero;

			if (orderBook == null)
				orderBook = OrderBook;

			if (currency == BaseCurrency)
				return (fraction)(orderBook?.Buy?.Sum(i => (decimal)(i.Quantity * i.Price)) ?? decimal.Zero);
			else
				return (fraction)(orderBook?.Sell?.Sum(i => (decimal)i.Quantity) ?? decimal.Zero);
		}
		/// <summary>
		/// Larger of the valid exchange minimums, each converted into from units by dividing by
		/// price when it is set in the other currency, so price must be to per from. Example: base
		/// minimum 0.001 with from the market currency at price 0.0005 needs 2 market units.
		/// </summary>
		public fraction GetMinExchangeVolume(Currency from, Currency to, fraction price)
		{
			if (from == null || to == null || from == to)
				return decimal.Zero;
			if (from != BaseCurrency && from != MarketCurrency)
				return decimal.Zero;
			if (to != BaseCurrency && to != MarketCurrency)
				return decimal.Zero;

			decimal min = 0;
			if (MinBaseCurrencyTradingSize.IsValid)
				min = Math.Max(
					(decimal)(from == BaseCurrency ?
						MinBaseCurrencyTradingSize :
						MinBaseCurrencyTradingSize / price),
					min
				);
			if (MinMarketCurrencyTradingSize.IsValid)
				min = Math.Max(
					(decimal)(from == MarketCurrency ?
						MinMarketCurrencyTradingSize :
						MinMarketCurrencyTradingSize / price),
					min
				);
			return min;
		}

		/// <summary>
		/// Midpoint of Bid and Ask when selling market currency, or its inverse when from is the
		/// base: Bid 0.4 and Ask 0.6 give 0.5, or 2/1.0 = 2; a zero sum gives zero.
		/// </summary>
		public fraction GetAverageExchangePrice(Currency from, Currency to)
		{
			if (from == null || to == null || from == to)
				return decimal.Zero;
			if (from != BaseCurrency && from != MarketCurrency)
				return decimal.Zero;
			if (to != BaseCurrency && to != MarketCurrency)
				return decimal.Zero;

			if (Bid + Ask == decimal.Zero)
				return decimal.Zero;

			// just for sure not loosing the opportunity that it is a non-trivial fraction (it won't anyway)
			if (from != BaseCurrency)
				return new fraction((decimal)(Bid + Ask), 2);
			else
				return new fraction(2, (decimal)(Bid + Ask));
		}
		/// <summary>
		/// Last trade price, inverted when from is the base; zero while Last is zero.
		/// </summary>
		public fraction GetLastExchangePrice(Currency from, Currency to)
		{
			if (from == null || to == null || from == to)
				return decimal.Zero;
			if (from != BaseCurrency && from != MarketCurrency)
				return decimal.Zero;
			if (to != BaseCurrency && to != MarketCurrency)
				return decimal.Zero;
			if (Last == decimal.Zero)
				return decimal.Zero;

			if (from != BaseCurrency)
				return Last;
			else
				if (Last != decimal.Zero)
					return new fraction(decimal.One, (decimal)Last);
				else
					return decimal.Zero;
		}
		/// <summary>
		/// Uses the side a conversion would hit: selling market currency gets Bid, paying with base
		/// gets 1/Ask; a zero Ask gives zero.
		/// </summary>
		public fraction GetCurrentExchangePrice(Currency from, Currency to)
		{
			if (from == null || to == null || from == to)
				return decimal.Zero;
			if (from != BaseCurrency && from != MarketCurrency)
				return decimal.Zero;
			if (to != BaseCurrency && to != MarketCurrency)
				return decimal.Zero;

			if (from != BaseCurrency)
				return Bid;
			else
				if (Ask != decimal.Zero)
					return new fraction(decimal.One, (decimal)Ask);
				else
					return decimal.Zero;
		}


		#region Static Database

		/// <summary>
		/// Full-key lookup by exchange name plus market and base short names; the next two hold the
		/// same instances grouped by exchange and by pair across exchanges. Each dictionary is
		/// locked on itself.
		/// </summary>
		static private Dictionary<Exchange, HashSet<Market>> _Exchange2MarketsLU = new Dictionary<Exchange, HashSet<Market>>();
		static private Dictionary<string, Market> _ID2MarketLU = new Dictionary<string, Market>();
		static private Dictionary<string, HashSet<Market>> _Pair2MarketsLU = new Dictionary<string, HashSet<Market>>();

		/// <summary>
		/// Markets with AutoUpdate on, per exchange; each set is locked on itself while read or
		/// changed.
		/// </summary>
		static private Dictionary<Exchange, HashSet<Market>> _AutoUpdateMarkets = new Dictionary<Exchange, HashSet<Market>>();

		/// <summary>
		/// Registers markets from every exchange; keys already known keep their first instance.
		/// </summary>
		static public void Load()
		{
			foreach (var vExchange in Exchange.All)
				_Update(vExchange);
		}

		/// <summary>
		/// Returns a copied array, so callers can iterate without holding any lock; the Get methods
		/// below do the same.
		/// </summary>
		static public Market[] All
		{
			get
			{
				lock (_ID2MarketLU) return _ID2MarketLU.Values.ToArray();
			}
		}
		/// <summary>
		/// A null or unknown exchange gives an empty array.
		/// </summary>
		static public Market[] Get(Exchange exchange)
		{
			if (exchange == null)
				return new Market[0];

			Market[] markets;
			lock (_Exchange2MarketsLU)
				markets =
					_Exchange2MarketsLU.ContainsKey(exchange) ?
					_Exchange2MarketsLU[exchange].ToArray() :
					new Market[0];

			return markets;
		}
		/// <summary>
		/// Key order is market then base, matching ToString; returns the pair's markets on every
		/// exchange.
		/// </summary>
		static public Market[] Get(Currency baseCurrency, Currency marketCurrency)
		{
			if (baseCurrency == null || marketCurrency == null)
				return new Market[0];

			Market[] markets;
			string key = marketCurrency.ShortName + "/" + baseCurrency.ShortName;
			lock (_Pair2MarketsLU)
				markets =
					_Pair2MarketsLU.ContainsKey(key) ?
					_Pair2MarketsLU[key].ToArray() :
					new Market[0];

			return markets;
		}
		/// <summary>
		/// Returns null when any argument is null or the pair is not listed on that exchange.
		/// </summary>
		static public Market Get(Exchange exchange, Currency baseCurrency, Currency marketCurrency)
		{
			if (exchange == null || baseCurrency == null || marketCurrency == null)
				return null;

			Market market;
			string key = exchange.Name + "." + marketCurrency.ShortName + "/" + baseCurrency.ShortName;
			lock (_ID2MarketLU)
				market =
					_ID2MarketLU.ContainsKey(key) ?
					_ID2MarketLU[key] :
					null;

			return market;
		}

		/// <summary>
		/// A null ticker leaves the previous prices in place.
		/// </summary>
		private void _Update(TickerInfo info)
		{
			if (info == null)
				return;

			Bid = info.Bid;
			Ask = info.Ask;
			Last = info.Last;
		}
		/// <summary>
		/// Currencies are fetched or created per exchange for each listed market. An existing key
		/// keeps its Market, so IsActive, ListedTime and the minimum sizes are set only when a
		/// market is first seen; the grouping sets are then filled with that instance.
		/// </summary>
		static private void _Update(Exchange exchange)
		{
			if (exchange == null)
				return;

			// update markets for this exchange list
			var exMarkets = exchange._Markets;
			if (exMarkets == null)
				return;

			foreach (var vMarket in exMarkets)
			{
				var baseCurrency = Currency._GetOrCreate(exchange, new CurrencyInfo { ShortName = vMarket.BaseCurrencyShort, LongName = vMarket.BaseCurrencyLong });
				var marketCurrency = Currency._GetOrCreate(exchange, new CurrencyInfo { ShortName = vMarket.MarketCurrencyShort, LongName = vMarket.MarketCurrencyLong });
				// An unusable entry is skipped; the rest of that exchange's list still loads.
				if (baseCurrency == null || marketCurrency == null || string.IsNullOrEmpty(vMarket.MarketName))
					continue;

				//
				// update our absolute database _ID2MarketLU
				//

				string key = exchange.Name + "." + marketCurrency.ShortName + "/" + baseCurrency.ShortName;

				Market market;
				lock (_ID2MarketLU)
				{
					if (!_ID2MarketLU.ContainsKey(key))
						_ID2MarketLU[key] = new Market
						{
							BaseCurrency = baseCurrency,
							MarketCurrency = marketCurrency,
							Name = vMarket.MarketName,
							Exchange = exchange,
							MinBaseCurrencyTradingSize = vMarket.MinBaseCurrencyTradingSize,
							MinMarketCurrencyTradingSize = vMarket.MinMarketCurrencyTradingSize,
							IsActive = vMarket.IsActive,
							ListedTime = vMarket.ListedTime,
						};

					market = _ID2MarketLU[key];
				}

				//
				// update our relative cache _Exchange2MarketsLU
				//

				lock (_Exchange2MarketsLU)
				{
					if (!_Exchange2MarketsLU.ContainsKey(exchange))
						_Exchange2MarketsLU[exchange] = new HashSet<Market>();

					if (!_Exchange2MarketsLU[exchange].Contains(market))
						_Exchange2MarketsLU[exchange].Add(market);
				}

				//
				// update our inexact cache _Pair2MarketsLU
				//

				key = marketCurrency.ShortName + "/" + baseCurrency.ShortName;
				lock (_Pair2MarketsLU)
				{
					if (!_Pair2MarketsLU.ContainsKey(key))
						_Pair2MarketsLU[key] = new HashSet<Market>();

					if (!_Pair2MarketsLU[key].Contains(market))
						_Pair2MarketsLU[key].Add(market);
				}
			}
		}

		/// <summary>
		/// Replaces Bid, Ask and Last from the exchange's current ticker.
		/// </summary>
		public void Update()
		{
			_Update(Exchange._GetTicker(this));
		}

		/// <summary>
		/// Copies the set under its lock, then refreshes each market outside the lock, so
		/// AutoUpdate changes are not blocked during the refreshes.
		/// </summary>
		static private void _AutoUpdateHandler(object state)
		{
			// grab the list of markets to auto update
			Market[] markets;
			lock (state)
				markets = (state as HashSet<Market>).ToArray();

			// update the markets
			foreach (var vMarket in markets)
				vMarket.Update();
		}

		#endregion
	}
}
