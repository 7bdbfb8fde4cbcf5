// Stand-in for MvvmCross core's MvvmCross.ViewModels namespace: MvxNotifyPropertyChanged, the
// MvxViewModel family with its lifecycle, MvxViewModelRequest, IMvxViewModelLoader, MvxApplication
// and IMvxAppStart, written from the app's calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
	/// <summary>PropertyChanged is raised on the caller's thread; a view that needs its UI thread posts there itself.</summary>
	public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public void RaisePropertyChanged(string propertyName)
			=> PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

		public void RaisePropertyChanged<T>(Expression<Func<T>> property)
		{
			var body = property.Body as MemberExpression ?? (MemberExpression)((UnaryExpression)property.Body).Operand;
			RaisePropertyChanged(body.Member.Name);
		}

		/// <summary>Stores the value and raises PropertyChanged only when it differs; returns whether it did.</summary>
		protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(storage, value))
				return false;
			storage = value;
			RaisePropertyChanged(propertyName);
			return true;
		}
	}

	/// <summary>
	/// Lifecycle: the loader calls Prepare(), Prepare(parameter) and Initialize(); the view calls the
	/// View* methods as it is created, shown, hidden and destroyed.
	/// </summary>
	public interface IMvxViewModel : INotifyPropertyChanged
	{
		void Prepare();
		Task Initialize();
		void ViewCreated();
		void ViewAppearing();
		void ViewAppeared();
		void ViewDisappearing();
		void ViewDisappeared();
		void ViewDestroy(bool viewFinishing = true);
	}

	public interface IMvxViewModel<TParameter> : IMvxViewModel
	{
		void Prepare(TParameter parameter);
	}

	/// <summary>The navigation service completes CloseCompletionSource when the view model closes.</summary>
	public interface IMvxViewModelResult<TResult> : IMvxViewModel
	{
		TaskCompletionSource<TResult> CloseCompletionSource { get; set; }
	}

	public interface IMvxViewModel<TParameter, TResult> : IMvxViewModel<TParameter>, IMvxViewModelResult<TResult>
	{
	}

	public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
	{
		public virtual void Prepare() { }
		public virtual Task Initialize() => Task.CompletedTask;
		public virtual void ViewCreated() { }
		public virtual void ViewAppearing() { }
		public virtual void ViewAppeared() { }
		public virtual void ViewDisappearing() { }
		public virtual void ViewDisappeared() { }
		public virtual void ViewDestroy(bool viewFinishing = true) { }
	}

	public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
	{
		public virtual void Prepare(TParameter parameter) { }
	}

	public abstract class MvxViewModelResult<TResult> : MvxViewModel, IMvxViewModelResult<TResult>
	{
		public TaskCompletionSource<TResult> CloseCompletionSource { get; set; }

		/// <summary>A view finished without a Close(this, result) (back pressed) hands the caller default(TResult).</summary>
		public override void ViewDestroy(bool viewFinishing = true)
		{
			if (viewFinishing)
				CloseCompletionSource?.TrySetResult(default);
			base.ViewDestroy(viewFinishing);
		}
	}

	public abstract class MvxViewModel<TParameter, TResult> : MvxViewModelResult<TResult>, IMvxViewModel<TParameter, TResult>
	{
		public virtual void Prepare(TParameter parameter) { }
	}

	/// <summary>What to show: the view model type and, once loaded, its instance (read by the presenter).</summary>
	public class MvxViewModelRequest
	{
		public MvxViewModelRequest(Type viewModelType)
		{
			ViewModelType = viewModelType;
		}

		public Type ViewModelType { get; set; }
		public IMvxViewModel ViewModelInstance { get; set; }
	}

	public interface IMvxViewModelLoader
	{
		IMvxViewModel LoadViewModel(MvxViewModelRequest request, object savedState);
		IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, object savedState);
	}

	/// <summary>
	/// Builds the requested view model by constructor injection from Mvx.IoCProvider, then runs
	/// Prepare(), Prepare(param) and Initialize(). Saved state is not kept by the stand-in.
	/// </summary>
	public class MvxViewModelLoader : IMvxViewModelLoader
	{
		public IMvxViewModel LoadViewModel(MvxViewModelRequest request, object savedState)
		{
			var vm = Create(request);
			vm.Initialize();
			return vm;
		}

		public IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, object savedState)
		{
			var vm = Create(request);
			if (!(vm is IMvxViewModel<TParameter> withParam))
				throw new InvalidOperationException(request.ViewModelType.FullName + " takes no " + typeof(TParameter).FullName);
			withParam.Prepare(param);
			vm.Initialize();
			return vm;
		}

		static IMvxViewModel Create(MvxViewModelRequest request)
		{
			var vm = (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(request.ViewModelType);
			request.ViewModelInstance = vm;
			vm.Prepare();
			return vm;
		}
	}

	public interface IMvxAppStart
	{
		void Start(object hint = null);
	}

	/// <summary>Start navigates to TViewModel; a failure to load or show it is thrown to the host.</summary>
	public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
	{
		public void Start(object hint = null)
			=> Mvx.Resolve<IMvxNavigationService>().Navigate<TViewModel>().GetAwaiter().GetResult();
	}

	/// <summary>The app's root: the host creates it, calls Initialize, then resolves IMvxAppStart and starts it.</summary>
	public abstract class MvxApplication
	{
		public virtual void Initialize() { }

		protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel
			=> Mvx.IoCProvider.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>());
	}
}
