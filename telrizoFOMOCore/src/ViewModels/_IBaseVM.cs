/*
 * View-model contract for navigating with an optional parameter and an awaited result, plus a
 * loading flag and callback. Sub-view models also hold their parent view model.
 */
using telrizo.FOMO.Core.DTO;
using MvvmCross.ViewModels;
using System;
using System.Threading.Tasks;

namespace telrizo.FOMO.Core.ViewModels
{
	public interface _IBaseVM
	{
		Task NavTo<T>() where T : MvxViewModel;
		Task NavTo<T, P>(P param) where T : MvxViewModel<P>;
		Task<R> NavTo<T, P, R>(P param) where T : MvxViewModel<P, R>;
		bool IsLoading { get; set; }
		Action<bool> OnLoadingA { get; set; }
		void OnLoading(bool doLoad);
	}

	public interface _ISubViewVM : _IBaseVM
	{
		_IBaseVM ParentVM { get; set; }
	}
}
