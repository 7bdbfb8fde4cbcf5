using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using telrizo.FOMO.Core;
using telrizo.FOMO.Core.ViewModels;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace telrizo.FOMO.Droid.Views
{
    /// <summary>
    /// Calendar tab of the coin screen: the coin's event categories; a tap opens the category's
    /// events. Call Init before the fragment is shown.
    /// </summary>
    [MvxFragmentPresentation(ViewModelType = typeof(Sub_SingleCoin_CalVM))]
    public class SubVw_SingleC_Calendar : MvxFragment
    {
        Sub_SingleCoin_CalVM VM;
        FragmentManager ActiFragmentManager;
        MvxRecyclerView RV;

        public SubVw_SingleC_Calendar()
        {
        }

        /// <summary>
        /// Writes a static on the view model type, so the next load lists this coin's events.
        /// </summary>
        public SubVw_SingleC_Calendar(string marketCoinToDisplay)
        {
            Sub_SingleCoin_CalVM.MarketCoinToDisplay = marketCoinToDisplay;
        }

        public SubVw_SingleC_Calendar Init(_IBaseVM parentVM, FragmentManager actiFragmentManager)
        {
            ActiFragmentManager = actiFragmentManager;

            VM = (Sub_SingleCoin_CalVM)Mvx.Resolve<IMvxViewModelLoader>()
                    .LoadViewModel(
                        new MvxViewModelRequest(typeof(Sub_SingleCoin_CalVM)),
                        (parentVM as CoinReportHomeVM), null
                    );

            ViewModel = VM;

            // Loaded may fire off the UI thread.
            VM.Loaded = () => CoreApp.DoInUIThread(() => RV.ItemsSource = VM.Collection);

            return this;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.Sub_SingleC_Calendar, null);

            RV = view.FindViewById<MvxRecyclerView>(Resource.Id.rv);
            RV.ItemClick = new MvxCommand<UICoinMarketCalCate>(VM.SelectCate);

            return view;
        }
    }
}
