/*
 * Tracks orders in a process-wide registry keyed by exchange name and order identifier, so
 * repeated reports of one order update a single instance. The static _Update gets or creates that
 * instance and merges an OrderInfo into it, where only fields that carry a value overwrite. Create
 * turns a from/to conversion into a buy or sell on the account, registers the result and returns
 * it through Get; Update and Cancel go back to the account with the same identifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using telrizo.DTO;

namespace telrizo.Entities
{
	public class Order
	{
		public string Identifier { get; private set; }
		public Account Account { get; private set; }
		public Market Market { get; private set; }

		public OrderType Type { get; private set; }
		public fraction Quantity { get; private set; }
		public fraction QuantityRemaining { get; private set; }
		public fraction Limit { get; private set; }
		public fraction Reserved { get; private set; }
		public fraction ReservedRemaining { get; private set; }
		public fraction CommissionReserved { get; private set; }
		public fraction CommissionReservedRemaining { get; private set; }
		public fraction CommissionPaid { get; private set; }
		public fraction Price { get; private set; }
		public fraction PricePerUnit { get; private set; }

		public DateTime Opened { get; private set; }
		public DateTime Closed { get; private set; }
		public bool IsOpen { get; private set; }
		public bool CancelInitiated { get; private set; }

		private Order()
		{
			// all internal
		}

		/// <summary>
		/// Keys are exchange name, a dot and the exchange's identifier, so identifiers need only be
		/// unique per exchange.
		/// </summary>
		static private Dictionary<string, Order> _Orders = new Dictionary<string, Order>();
		/// <summary>
		/// The lock covers only get-or-create; Account, Market and the fields are assigned after it
		/// and are overwritten on every call.
		/// </summary>
		static internal Order _Update(Account account, Market market, OrderInfo info)
		{
			if (account == null || market == null || info == null)
				return null;

			string id = account.Exchange.Name + "." + info.Identifier;

			Order order;
			lock (_Orders)
			{
				if (!_Orders.ContainsKey(id))
					_Orders[id] = new Order();
				order = _Orders[id];
			}

			order.Account = account;
			order.Market = market;
			order.Identifier = info.Identifier;
			order._Update(info);

			return order;
		}
		/// <summary>
		/// Fields absent from info keep their values, so a partial report refines an order.
		/// </summary>
		private void _Update(OrderInfo info)
		{
			if (info.Type.HasValue)
				Type = info.Type.Value;
			if (info.Quantity.HasValue)
				Quantity = info.Quantity.Value;
			if (info.QuantityRemaining.HasValue)
				QuantityRemaining = info.QuantityRemaining.Value;
			if (info.Price.HasValue)
				Price = info.Price.Value;
			if (info.Created.HasValue)
				Opened = info.Created.Value;
			if (info.IsOpen.HasValue)
				IsOpen = info.IsOpen.Value;
		}

		/// <summary>
		/// Looks the order up by identifier only; returns false and leaves fields unchanged when
		/// the account returns nothing.
		/// </summary>
		public bool Update()
		{
			var orderInfo = Account._GetOrder(new OrderInfo { Identifier = Identifier });
			if (orderInfo == null)
				return false;

			_Update(orderInfo);
			return true;
		}

		static public Order Get(Exchange exchange, string identifier)
		{
			if (exchange == null || string.IsNullOrEmpty(identifier))
				return null;

			string id = exchange.Name + "." + identifier;
			lock (_Orders)
				return _Orders.ContainsKey(id) ? _Orders[id] : null;
		}
		/// <summary>
		/// amount is in from units and rate is to per from; paying with base becomes a buy of
		/// market currency, selling market currency a direct sell.
		/// </summary>
		static public Order Create(Account account, Market market, Currency from, Currency to, fraction amount, fraction rate)
		{
			if (account == null || market == null || from == null || to == null || from == to || market.Exchange != account.Exchange)
				return null;
			if (from != market.BaseCurrency && from != market.MarketCurrency)
				return null;
			if (to != market.BaseCurrency && to != market.MarketCurrency)
				return null;

			OrderInfo info;
			if (from == market.BaseCurrency)
			{
				// Example: amount 1 base at rate 4 market per base becomes limit 0.25 base per
				// market and quantity floor(1/0.25) at 8 decimals = 4 market units.
				rate = Math.Round((decimal)(decimal.One / rate), 8);
				amount = Math.Floor((decimal)(amount * 100000000 / rate)) / 100000000;
				info = account._Buy(market, (decimal)amount, (decimal)rate);
			}
			else
			{
				info = account._Sell(market, Math.Round((decimal)amount, 8), Math.Round((decimal)rate, 8));
			}
			if (info != null)
			{
				// Quantity is stored in from units and Price as to per from: in the example, 4
				// times 0.25 gives 1 and Price becomes 4.
				info.Quantity = (fraction)(from == market.BaseCurrency ? Math.Round((decimal)(amount * rate), 8) : Math.Round((decimal)amount, 8));
				info.QuantityRemaining = info.Quantity;
				info.Price = (from == market.BaseCurrency ? decimal.One / rate : rate);
				// Registered even while the exchange does not list the order yet; the computed
				// quantity and price are kept over what a fresh record reports.
				_Update(account, market, account._GetOrder(info) ?? info);
				_Update(account, market, new OrderInfo { Identifier = info.Identifier, Quantity = info.Quantity, QuantityRemaining = info.QuantityRemaining, Price = info.Price });

				// Returns the registered instance rather than info.
				return Get(account.Exchange, info.Identifier);
			}
			else
				return null;
		}

		/// <summary>
		/// Returns false when the order has no account.
		/// </summary>
		public bool Cancel()
		{
			return Account?._Cancel(this) ?? false;
		}
	}
}
