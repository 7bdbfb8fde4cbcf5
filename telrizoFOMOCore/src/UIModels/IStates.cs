/*
 * A settable State plus HTML rendering. NoData is an alias of None, and both are zero.
 */
namespace telrizo.FOMO.Core.UIModels
{
	public enum States { None, Lost, New, NoData = None }

	public interface IStates
	{
		States State { get; set; }
		string ToHtml();
	}
}
