using System;

namespace telrizo.FOMO.DTO
{
	/// <summary>
	/// A signal config (bot) the user's reports are made from; mirrored by DBSignalConfig.
	/// </summary>
	public class SignalConfigData
	{
		public long Id { get; set; }
		public string Name { get; set; }
		public string NotificationWith { get; set; }
		public string Base { get; set; }
		public string Market { get; set; }
		public string Condition { get; set; }
	}

	/// <summary>
	/// An editor's trading signal; mirrored by DBEditorSignal.
	/// </summary>
	public class SignalData
	{
		public long ID { get; set; }
		public DateTime CreatedOn { get; set; }
		public string CoinName { get; set; }
		public string Exchange { get; set; }
		public string Buy { get; set; }
		public string ShortTermTarget { get; set; }
		public string MiddleTermTarget { get; set; }
		public string LongTermTarget { get; set; }
		public string StopLoss { get; set; }
	}

	/// <summary>
	/// A link to an exchange, listed on the coin screen.
	/// </summary>
	public class ExchangeLinkDTO
	{
		public string Name { get; set; }
		public string Link { get; set; }
	}
}
