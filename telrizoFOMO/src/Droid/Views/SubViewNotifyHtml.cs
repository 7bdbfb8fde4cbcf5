/*
 * Renders the notifications feed as HTML in a WebView inside a fragment of the main screen. Init
 * loads a Sub_FrameSignalsVM with the parent HomeVM as its parameter and registers callbacks. An
 * insertion plays a pop sound and reloads the page, and a filter change reloads it. Both scroll
 * the page from 400 down to 0 over 300 ms. A load notice is handed to DoInUIThread. Content that
 * is already present when OnCreateView runs is shown once the WebView exists, and the view model's
 * IsActive follows the fragment from resume to destroy.
 */
using Android.Renderscripts;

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

using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Commands;

using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

using Android.Support.V4.App;

using PelneVan.Core;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace telrizo.FOMO.Droid.Views
{
    [MvxFragmentPresentation(ViewModelType = typeof(Sub_FrameSignalsVM))]
    public class SubViewNotifyHtml : MvxFragment
    {
        /// <summary>
        /// Static, so every instance shares the last value passed to the constructor.
        /// </summary>
        private static string MarketCoinToDisplay;

        Sub_FrameSignalsVM VM;
        FragmentManager ActiFragmentManager;
        WebView _WebView;

        /// <summary>
        /// A public parameterless constructor lets Android recreate the fragment.
        /// </summary>
        public SubViewNotifyHtml()
        {
        }

        public SubViewNotifyHtml(string marketCoinToDisplay)
        {
            MarketCoinToDisplay = marketCoinToDisplay;
        }

        /// <summary>
        /// Must be called before the fragment is shown; it returns this so construction and Init
        /// chain in one expression.
        /// </summary>
        public SubViewNotifyHtml Init(_IBaseVM parentVM, FragmentManager actiFragmentManager)
        {
            ActiFragmentManager = actiFragmentManager;


            // The parent is passed on as a HomeVM; a parent of any other type arrives as null.
            VM = (Sub_FrameSignalsVM)Mvx.Resolve<IMvxViewModelLoader>()
                    .LoadViewModel(
                        new MvxViewModelRequest(typeof(Sub_FrameSignalsVM)),
                        (parentVM as HomeVM), null
                    );




            ViewModel = VM;

            // These callbacks use _WebView, which exists only after OnCreateView has run.
            VM.OnInserted = () =>
            {
                AudioHelper.PlayPopSound();

                _WebView.LoadDataWithBaseURL("about:blank", VM.CurrentHtmlString, "text/html; charset=UTF-8", null, null);
                // scrollY animates from 400 to 0 pixels in 300 ms, easing the refreshed page back
                // to its top.
                ObjectAnimator.OfInt(_WebView, "scrollY", 400, 0).SetDuration(300).Start();
            };

            VM.OnFiltered = () =>
            {
                var cont = VM.CurrentHtmlString;
                cont = cont.Length.ToString();
                _WebView.LoadDataWithBaseURL("about:blank", VM.CurrentHtmlString, "text/html; charset=UTF-8", null, null);

                var a = ObjectAnimator.OfInt(_WebView, "scrollY", 400, 0).SetDuration(300);

                a.Start();
            };

            // Handed to DoInUIThread, as WebView calls must run on the UI thread.
            VM.Loaded = (content) =>
            {
                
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
            // Content loaded before the web view existed is shown now.
            if (VM?.CurrentHtmlString != null)
                LoadContent(VM.CurrentHtmlString);

            return view;
        }

        private void LoadContent(string content)
        {
            // Returns early if a load notice comes before OnCreateView has created the WebView.
            if (_WebView == null)
                return;
            var cont = VM.CurrentHtmlString;
            cont = cont.Length.ToString();
            // Renders VM.CurrentHtmlString rather than the content argument, as UTF-8 HTML with
            // about:blank as the base URL.
            _WebView.LoadDataWithBaseURL("about:blank", VM.CurrentHtmlString, "text/html; charset=UTF-8", null, null);
        }


        public override void OnDestroy()
        {
            base.OnDestroy();
            // IsActive is false from OnDestroy and set true again by OnResume.
            if (VM != null)
                VM.IsActive = false;
        }


        public override void OnResume()
        {
            base.OnResume();
            if (VM != null)
                VM.IsActive = true;
        }
    }
}
