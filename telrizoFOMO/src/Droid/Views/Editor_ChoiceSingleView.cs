/*
 * Shows a single-choice picker dialog: it receives an array of refiner items and returns the one
 * chosen, laid out in a two-column grid.
 */
using Android.Content;
using Android.Util;
using Android.OS;
using Android.Support.V4.App;

using Android.Widget;

using telrizo.FOMO.Core.DTO;


using MvvmCross.Commands;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

using Android.App;

using telrizo.FOMO.Core;
using telrizo.FOMO.Core.ViewModels;
using Android.Views;
using Android.Support.V7.Widget;
using static telrizo.FOMO.Core.ViewModels.Editor_ChoiceSingleVM;
using telrizo.FOMO.Core.UIModels;
using System.Diagnostics;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Droid.Support.V4;

namespace telrizo.FOMO.Droid.Views
{
    [Activity(Theme = "@style/Theme.UserDialog.Light")]
    public class Editor_ChoiceSingleView : BaseView<Editor_ChoiceSingleVM, RefinerItemData[], RefinerItemData>
    {
        protected override void OnViewModelSet()
        {
            SupportRequestWindowFeature((int)WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.Editor_Choice);

            // GridLayoutManager with span 2 places the choices two per row.
            FindViewById<RecyclerView>(Resource.Id.currencySelectionList).SetLayoutManager(new GridLayoutManager(this, 2));
        }
        protected override void OnCreate(Bundle bundle)
        {
            // The no-title feature is requested before base.OnCreate so it precedes any content
            // being set; OnViewModelSet asks again through the support call.
            RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(bundle);
        }
    }
}
