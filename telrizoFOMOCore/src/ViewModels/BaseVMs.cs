/*
 * Base view models for an MvvmCross app. Top-level view models own the navigation service and a
 * loading flag. Sub-view view models keep no loading state of their own and forward IsLoading and
 * every NavTo call to a parent view model, which must be assigned, directly or through Prepare,
 * before either is used. Setting IsLoading runs the OnLoading hook and callback before the value
 * is stored, so callbacks run while the flag still holds its old value. Each top-level view model
 * makes itself CoreApp.CurMainVM when its view is created.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace telrizo.FOMO.Core.ViewModels
{
	/// <summary>
	/// Here the parent is assigned through the ParentVM property; the generic variants below take
	/// it from the navigation parameter.
	/// </summary>
	public class _BaseSubViewVM : MvxViewModel, _ISubViewVM
	{
		public _IBaseVM ParentVM { get; set; }

		public Action<bool> OnLoadingA { get; set; }

		public bool IsLoading
		{
			get
			{
				return ParentVM.IsLoading;
			}
			set
			{
				// The sub-view's callback runs first, then the parent's setter runs the parent's
				// own OnLoading, so both callbacks fire for one change.
				OnLoading(value);
				ParentVM.IsLoading = value;
			}
		}

		public void OnLoading(bool doLoad)
		{
			// Runs the shared hook before the optional callback; with no callback assigned, only
			// the hook runs.
			Ext.OnLoadingExt(this, doLoad);
			OnLoadingA?.Invoke(doLoad);
		}

		public Task NavTo<T>() where T : MvxViewModel
		{
			return ParentVM.NavTo<T>();
		}

		public Task NavTo<T, P>(P param) where T : MvxViewModel<P>
		{
			return ParentVM.NavTo<T, P>(param);
		}

		public Task<R> NavTo<T, P, R>(P param) where T : MvxViewModel<P, R>
		{
			return ParentVM.NavTo<T, P, R>(param);
		}
	}

	public abstract class _BaseSubViewVM<TParentVM> : MvxViewModel<TParentVM>, _ISubViewVM
	{
		public _IBaseVM ParentVM { get; set; }

		public override void Prepare(TParentVM parameter)
		{
			// The as cast yields null when the parameter does not implement _IBaseVM, and
			// IsLoading or NavTo would then throw.
			ParentVM = parameter as _IBaseVM;
    }

		public Action<bool> OnLoadingA { get; set; }

		public bool IsLoading
		{
			get
			{
				return ParentVM.IsLoading;
			}
			set
			{
				OnLoading(value);
				ParentVM.IsLoading = value;
			}
		}

		public void OnLoading(bool doLoad)
		{
			Ext.OnLoadingExt(this, doLoad);
			OnLoadingA?.Invoke(doLoad);
		}

		public Task NavTo<T>() where T : MvxViewModel
		{
			return ParentVM.NavTo<T>();
		}

		public Task NavTo<T, P>(P param) where T : MvxViewModel<P>
		{
			return ParentVM.NavTo<T, P>(param);
		}

		public Task<R> NavTo<T, P, R>(P param) where T : MvxViewModel<P, R>
		{
			return ParentVM.NavTo<T, P, R>(param);
		}

    }

	/// <summary>
	/// The navigation parameter is a Pair, so it carries both the parent view model and a payload
	/// of type TParam.
	/// </summary>
	public abstract class _BaseSubViewVM<TParentVM, TParam> : MvxViewModel<Pair<TParentVM, TParam>>, _ISubViewVM
	{
		public _IBaseVM ParentVM { get; set; }

		public override void Prepare(Pair<TParentVM, TParam> parameter)
		{
			ParentVM = parameter.ParentVM as _IBaseVM;
    }

		public Action<bool> OnLoadingA { get; set; }

		public bool IsLoading
		{
			get
			{
				return ParentVM.IsLoading;
			}
			set
			{
				OnLoading(value);
				ParentVM.IsLoading = value;
			}
		}

		public void OnLoading(bool doLoad)
		{
			Ext.OnLoadingExt(this, doLoad);
			OnLoadingA?.Invoke(doLoad);
		}

		public Task NavTo<T>() where T : MvxViewModel
		{
			return ParentVM.NavTo<T>();
		}

		public Task NavTo<T, P>(P param) where T : MvxViewModel<P>
		{
			return ParentVM.NavTo<T, P>(param);
		}

		public Task<R> NavTo<T, P, R>(P param) where T : MvxViewModel<P, R>
		{
			return ParentVM.NavTo<T, P, R>(param);
		}

	}

	/// <summary>
	/// Immutable holder used as the navigation parameter of the two-argument sub-view base.
	/// </summary>
	public class Pair<TParentVM, TParam>
  {
		public TParentVM ParentVM { get; }
		public TParam Param { get; }

		public Pair(TParentVM parentVM, TParam param)
    {
			ParentVM = parentVM;
			Param = param;
		}
	}

	public static class Ext
	{
		public static void OnLoadingExt(this _IBaseVM vm, bool load)
    {
    }
  }

	public class _BaseViewVM : MvxViewModel, _IBaseVM
	{
		private IMvxNavigationService _nav;
		public _BaseViewVM(IMvxNavigationService nav) {
      _nav = nav;
			// Goes through the setter, so OnLoading(false) runs during construction, before any
			// OnLoadingA can have been assigned.
			IsLoading = false;
		}

		public IMvxNavigationService GetNav() => _nav;
		public IMvxNavigationService NavigationService => _nav;

		public Action<bool> OnLoadingA { get; set; }

		private bool _il;
		public bool IsLoading
		{
			get
			{
				return _il;
			}
			set
			{
				OnLoading(value);
				// SetProperty stores the value and raises the change notification for bound views.
				SetProperty(ref _il, value);
			}
		}

		public void OnLoading(bool doLoad)
    {
			Ext.OnLoadingExt(this, doLoad);
			OnLoadingA?.Invoke(doLoad);
		}

		public async Task NavTo<T>() where T : MvxViewModel
		{
			await _nav.Navigate<T>();
		}

		public async Task NavTo<T, P>(P param) where T : MvxViewModel<P>
		{
			await _nav.Navigate<T, P>(param);
		}

		public async Task<R> NavTo<T, P, R>(P param) where T : MvxViewModel<P, R>
		{
			// Returns the result R produced by the view model that was navigated to.
			return await _nav.Navigate<T, P, R>(param);
		}

    public override void ViewCreated()
    {
      base.ViewCreated();
      // Whichever view was created most recently makes its view model the current one.
      CoreApp.CurMainVM = this;
    }
  }

	public abstract class _BaseViewVM<TParameter> : MvxViewModel<TParameter>, _IBaseVM
	{

		private IMvxNavigationService _nav;
		public _BaseViewVM(IMvxNavigationService nav) {
      _nav = nav;
			IsLoading = false;
		}

		protected IMvxNavigationService GetNav() => _nav;
		public IMvxNavigationService NavigationService => _nav;

		public Action<bool> OnLoadingA { get; set; }


		private bool _il;
		public bool IsLoading
		{
			get
			{
				return _il;
			}
			set
			{
				OnLoading(value);
				SetProperty(ref _il, value);
			}
		}

		public void OnLoading(bool doLoad)
    {
			Ext.OnLoadingExt(this, doLoad);
			OnLoadingA?.Invoke(doLoad);
		}

		public async Task NavTo<T>() where T : MvxViewModel
		{
			await _nav.Navigate<T>();
		}

		public async Task NavTo<T, P>(P param) where T : MvxViewModel<P>
		{
			await _nav.Navigate<T, P>(param);
		}

		public async Task<R> NavTo<T, P, R>(P param) where T : MvxViewModel<P, R>
		{
			return await _nav.Navigate<T, P, R>(param);
		}

    public override void ViewCreated()
    {
      base.ViewCreated();
      // As in the non-generic base, the view model of the most recently created view becomes
      // CoreApp.CurMainVM.
      CoreApp.CurMainVM = this;
    }

  }

	public abstract class _BaseViewVM<TParameter, TResult> : MvxViewModel<TParameter, TResult>, _IBaseVM
	{
		private IMvxNavigationService _nav;
		public _BaseViewVM(IMvxNavigationService nav) {
      _nav = nav;
			IsLoading = false;
		}

		protected IMvxNavigationService GetNav() => _nav;
		public IMvxNavigationService NavigationService => _nav;

		public Action<bool> OnLoadingA { get; set; }

		private bool _il;
		public bool IsLoading
		{
			get
			{
				return _il;
			}
			set
			{
				OnLoading(value);
				SetProperty(ref _il, value);
			}
		}

		public void OnLoading(bool doLoad)
    {
			Ext.OnLoadingExt(this, doLoad);
			OnLoadingA?.Invoke(doLoad);
		}

		public async Task NavTo<T>() where T : MvxViewModel
		{
			await _nav.Navigate<T>();
		}

		public async Task NavTo<T, P>(P param) where T : MvxViewModel<P>
		{
			await _nav.Navigate<T, P>(param);
		}

		public async Task<R> NavTo<T, P, R>(P param) where T : MvxViewModel<P, R>
		{
			return await _nav.Navigate<T, P, R>(param);
		}

    public override void ViewCreated()
    {
      base.ViewCreated();
      // Same rule again: the last created view wins CoreApp.CurMainVM.
      CoreApp.CurMainVM = this;
    }
  }
}
