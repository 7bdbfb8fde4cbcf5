using telrizo.DTO;

namespace telrizo.Entities
{
	/// <summary>
	/// Base of an exchange adapter's trading account; Order calls the hooks, which return null
	/// (or false) when the exchange refuses.
	/// </summary>
	public abstract class Account
	{
		protected Account(Exchange exchange)
		{
			Exchange = exchange;
		}

		public Exchange Exchange { get; private set; }

		protected internal abstract OrderInfo _GetOrder(OrderInfo info);
		protected internal abstract OrderInfo _Buy(Market market, decimal quantity, decimal rate);
		protected internal abstract OrderInfo _Sell(Market market, decimal quantity, decimal rate);
		protected internal abstract bool _Cancel(Order order);
	}
}
