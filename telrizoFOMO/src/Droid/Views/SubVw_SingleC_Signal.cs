/*
 * Renders signals for one coin as HTML in a WebView, as the Signals tab of the coin report screen.
 * The constructor stores the coin in a static field of Sub_SingleCoin_SignalsVM. Init then loads
 * that view model with the parent CoinReportHomeVM, so construction must come before Init. Filter
 * changes reload the page and scroll it to the top. Load notices are handed to DoInUIThread, and
 * both write to the WebView made in OnCreateView.
 */
using Android.Animation;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Content.Res;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using telrizo.FOMO.Core;
using telrizo.FOMO.Core.DTO;
using telrizo.FOMO.Core.Services;
using telrizo.FOMO.Core.UIModels;
using telrizo.FOMO.Core.ViewModels;
using PelneVan.DB;
using Newtonsoft.Json;
using ModernHttpClient;
using Xamarin.Essentials;

using Android.Support.V4.App;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using PelneVan.Core;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace telrizo.FOMO.Droid.Views
{
    [MvxFragmentPresentation(ViewModelType = typeof(Sub_SingleCoin_SignalsVM))]
    public class SubVw_SingleC_Signal : MvxFragment
    {
        Sub_SingleCoin_SignalsVM VM;
        FragmentManager ActiFragmentManager;
        WebView _WebView;

        public SubVw_SingleC_Signal()
        {
        }

        /// <summary>
        /// The coin goes into a static shared by every instance of the view model, before Init
        /// loads it.
        /// </summary>
        public SubVw_SingleC_Signal(string marketCoinToDisplay)
        {
            Sub_SingleCoin_SignalsVM.MarketCoinToDisplay = marketCoinToDisplay;
        }

        public SubVw_SingleC_Signal Init(_IBaseVM parentVM, FragmentManager actiFragmentManager)
        {
            ActiFragmentManager = actiFragmentManager;


            // A parent of any type other than CoinReportHomeVM is passed on as null.
            VM = (Sub_SingleCoin_SignalsVM)Mvx.Resolve<IMvxViewModelLoader>()
                    .LoadViewModel(
                        new MvxViewModelRequest(typeof(Sub_SingleCoin_SignalsVM)),
                        (parentVM as CoinReportHomeVM), null
                    );




            ViewModel = VM;



            VM.OnFiltered = () =>
            {
                var cont = VM.CurrentHtmlString;
                cont = cont.Length.ToString();
                _WebView.LoadDataWithBaseURL("about:blank", VM.CurrentHtmlString, "text/html; charset=UTF-8", null, null);

                // Scrolls from 400 to 0 pixels over 300 ms so the reloaded page eases to its top.
                var a = ObjectAnimator.OfInt(_WebView, "scrollY", 400, 0).SetDuration(300);

                a.Start();
            };

            VM.Loaded = (content) =>
            {
                
                // WebView calls must run on the UI thread.
                CoreApp.DoInUIThread(() =>
                {
                    LoadContent(content);
                });


            };


            return this;
        }



        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {


            base.OnCreateView(inflater, container, savedInstanceState);


            var view = this.BindingInflate(Resource.Layout.Sub_SingleC_Signal, null);


            _WebView = (WebView)view.FindViewById(Resource.Id.webView);
            _WebView.SetBackgroundColor(Android.Graphics.Color.Black);
            _WebView.Settings.JavaScriptEnabled = true;


            return view;
        }

        /// <summary>
        /// Requires OnCreateView to have run; it renders VM.CurrentHtmlString, not the content
        /// argument, as UTF-8 HTML with about:blank as base.
        /// </summary>
        private void LoadContent(string content)
        {
            var cont = VM.CurrentHtmlString;
            cont = cont.Length.ToString();
            _WebView.LoadDataWithBaseURL("about:blank", VM.CurrentHtmlString, "text/html; charset=UTF-8", null, null);
        }

     
    }
}
