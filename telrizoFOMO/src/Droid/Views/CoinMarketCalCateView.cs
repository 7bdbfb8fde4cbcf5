/*
 * Links the category's events page to its view model through callbacks. Taps on list items go to
 * SelectItem, and the view model replies through the OpenLink and Loaded delegates that this
 * activity sets.
 */
using Android.App;
using Android.Content;
using Android.OS;
using telrizo.FOMO.Core;
using telrizo.FOMO.Core.ViewModels;
using telrizo.FOMO.DTO;
using MvvmCross.Commands;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace telrizo.FOMO.Droid.Views
{
    /// <summary>
    /// The calendar events of one category; a tap opens the event's source link.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme.NoActionBar")]
    public class CoinMarketCalCateView : BaseView<CoinMarketCalCateVM, UICoinMarketCalCate>
    {
        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.Page_CoinMarketCalCate);

            var rv = FindViewById<MvxRecyclerView>(Resource.Id.rv);
            // MvxCommand passes the tapped CMCEvent straight to the view model.
            rv.ItemClick = new MvxCommand<CMCEvent>(ViewModel.SelectItem);

            // ACTION_VIEW with the parsed link lets the system choose which app shows it.
            ViewModel.OpenLink = (link) => StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(link)));
            // The RecyclerView's source must change on the UI thread, so the assignment goes
            // through DoInUIThread.
            ViewModel.Loaded = () => CoreApp.DoInUIThread(() => rv.ItemsSource = ViewModel.Collection);
        }
    }
}
