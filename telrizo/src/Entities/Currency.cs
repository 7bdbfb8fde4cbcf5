using System.Collections.Generic;

using telrizo.DTO;

namespace telrizo.Entities
{
	/// <summary>
	/// One shared instance per exchange and short name, so currencies compare by reference.
	/// </summary>
	public class Currency
	{
		private Currency()
		{
			// all internal
		}

		public override string ToString()
		{
			return ShortName;
		}

		public string ShortName { get; private set; }

		static private Dictionary<Exchange, Dictionary<string, Currency>> _Currencies = new Dictionary<Exchange, Dictionary<string, Currency>>();

		/// <summary>
		/// Returns the exchange's instance for the short name, creating it on first use; null when
		/// the exchange or name is missing.
		/// </summary>
		static internal Currency _GetOrCreate(Exchange exchange, CurrencyInfo info)
		{
			if (exchange == null || string.IsNullOrEmpty(info?.ShortName))
				return null;

			lock (_Currencies)
			{
				if (!_Currencies.ContainsKey(exchange))
					_Currencies[exchange] = new Dictionary<string, Currency>();
				if (!_Currencies[exchange].ContainsKey(info.ShortName))
					_Currencies[exchange][info.ShortName] = new Currency { ShortName = info.ShortName };
				return _Currencies[exchange][info.ShortName];
			}
		}
	}
}
