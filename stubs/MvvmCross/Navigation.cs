// Stand-in for MvvmCross core's navigation: MvvmCross.Navigation (IMvxNavigationService,
// MvxNavigationService) and MvvmCross.Presenters (IMvxViewPresenter, which the platform implements),
// written from the app's calls.
using System;
using System.Threading.Tasks;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters
{
	/// <summary>The platform part that puts a loaded view model on screen and takes it off again.</summary>
	public interface IMvxViewPresenter
	{
		/// <summary>request.ViewModelInstance is the prepared view model the new view must use.</summary>
		void Show(MvxViewModelRequest request);

		/// <summary>Closes the view showing viewModel (the view then calls ViewDestroy(true)); false if none does.</summary>
		bool Close(IMvxViewModel viewModel);
	}
}

namespace MvvmCross.Navigation
{
	public interface IMvxNavigationService
	{
		Task Navigate<TViewModel>() where TViewModel : IMvxViewModel;
		Task Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>;
		Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param) where TViewModel : IMvxViewModel<TParameter, TResult>;
		Task<bool> Close(IMvxViewModel viewModel);
		Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result);
	}

	/// <summary>
	/// Loads the view model through the loader and hands the request to the presenter (the one given,
	/// else the IMvxViewPresenter registered in Mvx.IoCProvider at the time of the call).
	/// Navigate with a result completes when the view model is closed.
	/// </summary>
	public class MvxNavigationService : IMvxNavigationService
	{
		readonly IMvxViewPresenter _presenter;
		readonly IMvxViewModelLoader _loader;

		public MvxNavigationService(IMvxViewPresenter presenter, IMvxViewModelLoader loader)
		{
			_presenter = presenter;
			_loader = loader;
		}

		IMvxViewPresenter Presenter => _presenter ?? Mvx.Resolve<IMvxViewPresenter>();
		IMvxViewModelLoader Loader => _loader ?? Mvx.Resolve<IMvxViewModelLoader>();

		public async Task Navigate<TViewModel>() where TViewModel : IMvxViewModel
		{
			var request = new MvxViewModelRequest(typeof(TViewModel));
			Loader.LoadViewModel(request, null);
			Presenter.Show(request);
		}

		public async Task Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : IMvxViewModel<TParameter>
		{
			var request = new MvxViewModelRequest(typeof(TViewModel));
			Loader.LoadViewModel(request, param, null);
			Presenter.Show(request);
		}

		public async Task<TResult> Navigate<TViewModel, TParameter, TResult>(TParameter param) where TViewModel : IMvxViewModel<TParameter, TResult>
		{
			var request = new MvxViewModelRequest(typeof(TViewModel));
			var vm = (IMvxViewModelResult<TResult>)Loader.LoadViewModel(request, param, null);
			// The caller resumes in its own context after Close, not inside it.
			var closed = new TaskCompletionSource<TResult>(TaskCreationOptions.RunContinuationsAsynchronously);
			vm.CloseCompletionSource = closed;
			Presenter.Show(request);
			return await closed.Task;
		}

		public Task<bool> Close(IMvxViewModel viewModel)
			=> Task.FromResult(Presenter.Close(viewModel));

		public Task<bool> Close<TResult>(IMvxViewModelResult<TResult> viewModel, TResult result)
		{
			viewModel.CloseCompletionSource?.TrySetResult(result);
			return Close(viewModel);
		}
	}
}
