/*
 * Main screen: a bottom navigation bar whose tab selection removes the previous page fragment and
 * puts a summary, notifications, hints, news or settings fragment into fragment_container.
 * Selection runs LoadFragment, which raises the loading flag and awaits a short delay before
 * touching fragments. The last loaded tab is kept in a static field so a recreated screen reopens
 * on it. A launch for a received message forces the notifications tab instead. The Back key is
 * routed to the OnBackButt callback.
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
using Android.Views;
using Android.Widget;
using telrizo.FOMO.Core;

namespace telrizo.FOMO.Droid.Views
{
    [Activity(
    Label = "@string/app_name", 
        Theme = "@style/AppTheme.NoActionBar",
        NoHistory = false
        )]
    public class HomeView : BaseFragmentView<HomeVM>
    {
        /// <summary>
        /// Invoked on Back key-up in place of the base handling; null means Back does nothing here.
        /// </summary>
        public Action OnBackButt;
        BottomNavigationView botNav;
        LinearLayout TitleBar;
        int lastId = -99;

        public override bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            // Back never reaches base.OnKeyUp; it only fires OnBackButt, if set.
            if (keyCode == Keycode.Back)
            {
                OnBackButt?.Invoke();
                return false; //disable it
            }

            return base.OnKeyUp(keyCode, e);
        }


        private static int cachedId = Resource.Id.Hints;

        public HomeVM HomeVM => ViewModel;

        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.Page_Home);
            botNav = FindViewById<BottomNavigationView>(Resource.Id.bottomNavigation);

            botNav.SetShiftMode(false, false);

            botNav.NavigationItemSelected += (s, e) =>
            {
                LoadFragment(e.Item.ItemId);
            };

            TitleBar = FindViewById<LinearLayout>(Resource.Id.TitleBar);

            // A launch for a received message opens Notify once; resetting Purpose to None lets
            // later openings fall back to the cached tab.
            if(HomeVM.Purpose == LocalNotifyingPurpose.MessageRerceived)
            {
                cachedId = Resource.Id.Notify;
                HomeVM.Purpose = LocalNotifyingPurpose.None;
            }

            // This raises NavigationItemSelected, which loads the initial tab through the handler
            // attached above.
            botNav.SelectedItemId = cachedId;
        }

        /// <summary>
        /// Kept so the previous page can be removed before the next one is placed.
        /// </summary>
        MvxFragment lastFragment;


        async void LoadFragment(int tabId)
        {
            // A repeat tap on the same tab changes nothing.
            if (lastId == tabId)
                return;

            HomeVM.IsLoading = true;

            //needed to remove main thread blocking and update the GUI
            await Task.Delay(50);

            // The await resumes on the UI thread's context, so the fragment work below runs there
            // without an explicit hop.
            lastId = tabId;

            cachedId = lastId;

            // The old fragment is removed in its own transaction before the replacement is
            // committed.
            if (lastFragment != null)
                SupportFragmentManager.BeginTransaction().Remove(lastFragment).Commit();

            switch (tabId)
            {
                case Resource.Id.Summary:
                    lastFragment = new SubViewSummary().Init(HomeVM);
                    break;
                case Resource.Id.Notify:
                    lastFragment = new SubViewNotifyHtml().Init(HomeVM, SupportFragmentManager);
                    break;
                case Resource.Id.Hints:
                    lastFragment = new SubVw_Hints().Init(HomeVM);
                    break;
                case Resource.Id.News:
                    lastFragment = new SubViewNewsOverview().Init(HomeVM);
                    break;
                case Resource.Id.Settings:
                    lastFragment = new PrefsProfileFragment().Init(HomeVM, SupportFragmentManager);
                    // Only the settings tab clears IsLoading in this method; for the other tabs it
                    // is still set when the method returns.
                    ViewModel.IsLoading = false;
                    break;
            }

            // Summary collapses the title bar to 0 height; every other tab gets 32 dp.
            var lp = new global::Android.Widget.RelativeLayout.LayoutParams(TitleBar.LayoutParameters);
            lp.Height = tabId == Resource.Id.Summary ?
                Extensions.DpToPixel(0, this) :
                Extensions.DpToPixel(32, this);
            TitleBar.LayoutParameters = lp;


            if (lastFragment == null)
                return;


            SupportFragmentManager
                .BeginTransaction()
                .Replace(Resource.Id.fragment_container, lastFragment)
                .Commit();
        }

    }
}
