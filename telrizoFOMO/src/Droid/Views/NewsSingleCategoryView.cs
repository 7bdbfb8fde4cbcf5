using Android.App;
using Android.Content;
using Android.OS;
using telrizo.FOMO.Core;
using telrizo.FOMO.Core.UIModels;
using telrizo.FOMO.Core.ViewModels;
using MvvmCross.Commands;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace telrizo.FOMO.Droid.Views
{
    /// <summary>
    /// The articles of one news category; a tap opens the article's link.
    /// </summary>
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme.NoActionBar")]
    public class NewsSingleCategoryView : BaseView<NewsSingleCategoryVM, UINewsOverviewItem>
    {
        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.Page_NewsSingleCategory);

            var rv = FindViewById<MvxRecyclerView>(Resource.Id.rv);
            rv.ItemClick = new MvxCommand<UINewsItem>(ViewModel.SelectItem);

            ViewModel.OpenLink = (link) => StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(link)));
            // The list is replaced, not changed, when loading ends.
            ViewModel.Loaded = () => CoreApp.DoInUIThread(() => rv.ItemsSource = ViewModel.Collection);
        }
    }
}
