/*
 * Shows a multi-choice picker dialog that takes a fuzz value with an array of offered refiner
 * items and returns the chosen items, shown in a two-column grid.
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
using static telrizo.FOMO.Core.ViewModels.Editor_ChoicesVM;
using telrizo.FOMO.Core.UIModels;
using System.Diagnostics;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace telrizo.FOMO.Droid.Views
{
    [Activity(Theme = "@style/Theme.UserDialog.Light")]
    public class Editor_ChoicesView : BaseView<Editor_ChoicesVM, (double fuzz, RefinerItemData[] offers), RefinerItemData[]>
    {
        protected override void OnViewModelSet()
        {
            SupportRequestWindowFeature((int)WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.Editor_Choices);

            // Span 2: the offered items fill the grid two per row.
            FindViewById<RecyclerView>(Resource.Id.currencySelectionList).SetLayoutManager(new GridLayoutManager(this, 2));
        }

        protected override void OnCreate(Bundle bundle)
        {
            // Soft input mode and the no-title feature are set before base.OnCreate, so both are
            // in place before any layout is attached and the window resizes for the keyboard.
            Window.SetSoftInputMode(SoftInput.AdjustResize);
            RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(bundle);
        }
    }
}
