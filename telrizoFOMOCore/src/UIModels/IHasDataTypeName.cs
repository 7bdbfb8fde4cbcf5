/*
 * Exposes a read-only DataTypeName string from an implementing UI model.
 */
namespace telrizo.FOMO.Core.UIModels
{
	public interface IHasDataTypeName
	{
		string DataTypeName { get; }
	}
}
