using System;

namespace telrizo.FOMO.DTO
{
	/// <summary>
	/// A coin calendar event; Source is the link opened when it is picked.
	/// </summary>
	public class CMCEvent
	{
		public long Id { get; set; }
		public string Title { get; set; }
		public DateTime Date { get; set; }
		public string Source { get; set; }
	}

	public class CMCCoinLink
	{
		public string Symbol { get; set; }
		public long EventId { get; set; }
	}

	public class CMCCatLink
	{
		public long EventId { get; set; }
		public long CatId { get; set; }
		public string CatName { get; set; }
	}

	/// <summary>
	/// Calendar events with the coins and categories they belong to; a new one is empty.
	/// </summary>
	public class CoinMarketCalDTO
	{
		public CMCEvent[] Events { get; set; } = new CMCEvent[0];
		public CMCCoinLink[] CoiLinks { get; set; } = new CMCCoinLink[0];
		public CMCCatLink[] CatLinks { get; set; } = new CMCCatLink[0];
	}
}
