using System;
using System.Collections.Generic;

using telrizo.DTO;

namespace telrizo.Entities
{
	/// <summary>
	/// Base of an exchange adapter: the caller derives one per exchange and creates it once, which
	/// puts it in All. Market calls the hooks; one the exchange does not offer returns null.
	/// </summary>
	public abstract class Exchange
	{
		protected Exchange(string name)
		{
			Name = name;
			lock (_All)
				_All.Add(this);
		}

		public override string ToString()
		{
			return Name;
		}

		public string Name { get; private set; }

		static private List<Exchange> _All = new List<Exchange>();

		static public Exchange[] All
		{
			get
			{
				lock (_All) return _All.ToArray();
			}
		}

		protected internal abstract MarketInfo[] _Markets { get; }
		protected internal virtual OrderBook _GetOrderBook(Market market) { return null; }
		protected internal virtual MarketHistory _GetHistory(Market market) { return null; }
		protected internal virtual MarketSummary _GetSummary(Market market) { return null; }
		protected internal virtual Candle[] _GetCandles(Market market, Period period, int interval, DateTime from, int limit) { return null; }
		protected internal virtual TickerInfo _GetTicker(Market market) { return null; }
	}
}
