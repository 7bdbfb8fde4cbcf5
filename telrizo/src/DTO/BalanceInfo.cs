/*
 * Plain data holder with three fraction amounts: Balance, Available and Pending.
 */
namespace telrizo.DTO
{
	public class BalanceInfo
	{
		public fraction Balance { get; set; }
		public fraction Available { get; set; }
		public fraction Pending { get; set; }
	}
}
