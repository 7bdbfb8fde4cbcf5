using Android.OS;
using Android.Views;
using telrizo.FOMO.Core;
using telrizo.FOMO.Core.ViewModels;
using MvvmCross;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace telrizo.FOMO.Droid.Views
{
    /// <summary>
    /// Links tab of the coin screen: the exchange links. Call Init before the fragment is shown.
    /// </summary>
    [MvxFragmentPresentation(ViewModelType = typeof(Sub_ExchangeLinksVM))]
    public class SubVw_ExchangeLinks : MvxFragment
    {
        Sub_ExchangeLinksVM VM;
        MvxRecyclerView RV;

        public SubVw_ExchangeLinks Init(_IBaseVM parentVM)
        {
            VM = (Sub_ExchangeLinksVM)Mvx.Resolve<IMvxViewModelLoader>()
                    .LoadViewModel(
                        new MvxViewModelRequest(typeof(Sub_ExchangeLinksVM)),
                        (parentVM as CoinReportHomeVM), null
                    );

            ViewModel = VM;

            // Set at once: the view model calls Loaded without a null check once the fetch ends.
            VM.Loaded = () => CoreApp.DoInUIThread(() => RV.ItemsSource = VM.Collection);

            return this;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.Sub_ExchangeLinks, null);

            RV = view.FindViewById<MvxRecyclerView>(Resource.Id.rv);

            return view;
        }
    }
}
