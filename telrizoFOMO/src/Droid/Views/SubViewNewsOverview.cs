/*
 * Hosts the news overview list as a fragment. Init loads the view model with the parent HomeVM and
 * subscribes to its Loaded event. OnCreateView builds the adapter and fills it with the collection
 * present at that moment, and later loads refresh the adapter through the event. A selected card
 * is passed to VM.SelectItem.
 */
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using telrizo.FOMO.Core;
using telrizo.FOMO.Core.UIModels;
using telrizo.FOMO.Core.ViewModels;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace telrizo.FOMO.Droid.Views
{
    [MvxFragmentPresentation(ViewModelType = typeof(Sub_NewsOverviewVM))]
    public class SubViewNewsOverview : MvvmCross.Droid.Support.V4.MvxFragment
    {
        Sub_NewsOverviewVM VM;
        RecyclerView RV;
        NewsOverviewAdap mAdapter;

        /// <summary>
        /// Must be called before the fragment's view is created. Loaded updates mAdapter once it
        /// exists; OnCreateView fills it with what is loaded by then.
        /// </summary>
        public SubViewNewsOverview Init(_IBaseVM parentVM)
        {
            // parentVM is passed through as the parameter, and if it is not a HomeVM the cast
            // hands over null.
            VM = MvvmCross.Mvx.Resolve<MvvmCross.ViewModels.IMvxViewModelLoader>()
                .LoadViewModel<HomeVM>(new MvvmCross.ViewModels.MvxViewModelRequest(typeof(Sub_NewsOverviewVM)), parentVM as HomeVM, null)
                as Sub_NewsOverviewVM;

            ViewModel = VM;
            VM.Loaded += () =>
            {
                CoreApp.DoInUIThread(() =>
                {
                    mAdapter?.ChangeData(VM.Collection);
                });
            };
            return this;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.Sub_NewsOverview, null);

            RV = view.FindViewById<RecyclerView>(Resource.Id.rv);
            // Each holder invokes this callback from its image tap, with the item that holder is
            // showing.
            mAdapter = new NewsOverviewAdap((UINewsOverviewItem selected) => { VM.SelectItem(selected); }
            );

            RV.SetAdapter(mAdapter);
            mAdapter.ChangeData(VM.Collection);

            return view;
        }
    }

}
