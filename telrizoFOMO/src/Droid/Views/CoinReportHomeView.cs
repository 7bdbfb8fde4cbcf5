/*
 * Hosts the single-coin report screen: a bottom navigation bar whose tab selection puts a signals,
 * chart, calendar or exchange-links fragment into fragment_container. A tab tap goes through
 * StartLoadFragment. It raises the view model's loading flag and waits briefly, then LoadFragment
 * builds the fragment through CoreApp.DoInUIThread. The last loaded tab is kept in a static field,
 * so a new instance reopens on it. lastId stops a repeat selection of the same tab from rebuilding
 * anything.
 */
using Android.App;
using Android.OS;
using telrizo.FOMO.Core.ViewModels;
using MvvmCross.Droid.Support.V4;

using System;
using System.Threading.Tasks;
using Android.Content.PM;
using Android.Support.Design.Widget;




using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Widget;
using telrizo.FOMO.Core;
using telrizo.FOMO.Core.UIModels;
using Android.Views;

namespace telrizo.FOMO.Droid.Views
{
    [Activity(
    Label = "@string/app_name", 
        Theme = "@style/AppTheme.NoActionBarFull",
        NoHistory = false,
        Immersive = true)]
    public class CoinReportHomeView : BaseFragmentView<CoinReportHomeVM, UICoinReportDetailed>
    {
        BottomNavigationView botNav;
        LinearLayout TitleBar;
        /// <summary>
        /// -99 is a sentinel that matches no tab id, so the first selection always loads.
        /// </summary>
        int lastId = -99;
        /// <summary>
        /// Static, so it outlives this activity instance; each new screen starts on the tab last
        /// loaded, Signals by default.
        /// </summary>
        private static int cachedId = Resource.Id.Signals;
        public CoinReportHomeVM CoinReportHomeVM => ViewModel;

        protected override void OnViewModelSet()
        {
            // Window features are requested before SetContentView, which Android requires.
            RequestWindowFeature(WindowFeatures.
                NoTitle
            );
            RequestWindowFeature(WindowFeatures.ActionModeOverlay);

                SetContentView(Resource.Layout.Page_CoinReportHome);
                botNav = FindViewById<BottomNavigationView>(Resource.Id.bottomNavigation);

                botNav.SetShiftMode(false, false);

                botNav.NavigationItemSelected += (s, e) =>
                {
                    StartLoadFragment(e.Item.ItemId);
                };

                TitleBar = FindViewById<LinearLayout>(Resource.Id.TitleBar);

            // Selecting the item raises NavigationItemSelected, so the handler above must already
            // be attached for the initial tab to load.
            botNav.SelectedItemId = cachedId;
        }

        async void StartLoadFragment(int tabId)
        {
            if (lastId == tabId)
                return;
            ViewModel.IsLoading = true;
            await Task.Delay(50); //Promote re-render

            // LoadFragment touches views and the fragment manager, so it is handed to
            // DoInUIThread.
            CoreApp.DoInUIThread(() =>
            {
                LoadFragment(tabId);
            });
        }

        void LoadFragment(int tabId)
        {
            // lastId changes only here, after the delay, so the duplicate check in
            // StartLoadFragment sees the new tab only once loading has begun.
            lastId = tabId;

            cachedId = lastId;

            MvxFragment fragment = null;

            switch (tabId)
            {
                case Resource.Id.Signals:
                    // The three coin pages take the coin from the view model parameter plus the
                    // activity's fragment manager; the links page takes only the view model.
                    fragment = new SubVw_SingleC_Signal(CoinReportHomeVM.Parameter.MarketC).Init(CoinReportHomeVM, SupportFragmentManager);
                    break;
                case Resource.Id.Chart:
                    fragment = new SubVw_SingleC_Chart(CoinReportHomeVM.Parameter.MarketC).Init(CoinReportHomeVM, SupportFragmentManager);
                    break;

                case Resource.Id.Calendar:
                    fragment = new SubVw_SingleC_Calendar(CoinReportHomeVM.Parameter.MarketC).Init(CoinReportHomeVM, SupportFragmentManager);
                    break;

                case Resource.Id.Links:
                    fragment = new SubVw_ExchangeLinks().Init(CoinReportHomeVM);
                    break;
            }


            // The title bar gets 0 height for Summary and 32 dp for any other tab; it is resized
            // even when no fragment was built.
            var lp = new global::Android.Widget.RelativeLayout.LayoutParams(TitleBar.LayoutParameters);
            lp.Height = tabId == Resource.Id.Summary ?
                Extensions.DpToPixel(0, this) :
                Extensions.DpToPixel(32, this);
            TitleBar.LayoutParameters = lp;

            // A tab id with no matching case starts no transaction, leaving the current page
            // shown.
            if (fragment == null)
                return;


            SupportFragmentManager
                .BeginTransaction()
                .Replace(Resource.Id.fragment_container, fragment)
                .Commit();
        }


    }
}
