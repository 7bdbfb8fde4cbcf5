/*
 * Sort orders for coin report listings, numbered from zero in declaration order.
 */
namespace telrizo.FOMO.Core.UIModels
{
	public enum CoinReportSorts
	{
		ABC,
		At,
		M5Pt,
		M5Pr,
		H1Pt,
		H1Pr,
		D1Pt,
		D1Pr,
		Base,
		Exch,
	}
}
