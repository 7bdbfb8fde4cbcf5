using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Webkit;
using telrizo.FOMO.Core;
using telrizo.FOMO.Core.ViewModels;
using MvvmCross;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace telrizo.FOMO.Droid.Views
{
    /// <summary>
    /// Chart tab of the coin screen: the chart HTML for one coin in a WebView, with the exchange
    /// and base filter button. Call Init before the fragment is shown.
    /// </summary>
    [MvxFragmentPresentation(ViewModelType = typeof(Sub_SingleCoin_ChartVM))]
    public class SubVw_SingleC_Chart : MvxFragment
    {
        Sub_SingleCoin_ChartVM VM;
        FragmentManager ActiFragmentManager;
        WebView _WebView;

        public SubVw_SingleC_Chart()
        {
        }

        /// <summary>
        /// Writes a static on the view model type, so the next chart loads this coin.
        /// </summary>
        public SubVw_SingleC_Chart(string marketCoinToDisplay)
        {
            Sub_SingleCoin_ChartVM.MarketCoinToDisplay = marketCoinToDisplay;
        }

        public SubVw_SingleC_Chart Init(_IBaseVM parentVM, FragmentManager actiFragmentManager)
        {
            ActiFragmentManager = actiFragmentManager;

            VM = (Sub_SingleCoin_ChartVM)Mvx.Resolve<IMvxViewModelLoader>()
                    .LoadViewModel(
                        new MvxViewModelRequest(typeof(Sub_SingleCoin_ChartVM)),
                        (parentVM as CoinReportHomeVM), null
                    );

            ViewModel = VM;

            // Both are raised on the UI thread by the view model.
            VM.OnFiltered = () => LoadContent(VM.CurrentHtmlString);
            VM.Loaded = (content) => LoadContent(content);

            return this;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Same page as the signals tab: a WebView and the filter button.
            var view = this.BindingInflate(Resource.Layout.Sub_SingleC_Signal, null);

            _WebView = (WebView)view.FindViewById(Resource.Id.webView);
            _WebView.SetBackgroundColor(Android.Graphics.Color.Black);
            // The chart is drawn by script.
            _WebView.Settings.JavaScriptEnabled = true;

            return view;
        }

        private void LoadContent(string content)
        {
            _WebView.LoadDataWithBaseURL("about:blank", content, "text/html; charset=UTF-8", null, null);
        }
    }
}
