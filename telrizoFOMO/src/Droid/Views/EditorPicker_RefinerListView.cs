/*
 * Shows the refiner list picker as a title-less dialog that takes an Input and yields an Output
 * through its view model.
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

namespace telrizo.FOMO.Droid.Views
{
    [Activity(Theme = "@style/Theme.UserDialog")]
    public class EditorPicker_RefinerListView : BaseView<EditorPicker_RefinerListVM, EditorPicker_RefinerListVM.Input, EditorPicker_RefinerListVM.Output>
    {

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // AdjustResize shrinks the window when the soft keyboard opens, so editable content in
            // the list stays reachable.
            Window.SetSoftInputMode(SoftInput.AdjustResize);
        }
        protected override void OnViewModelSet()
        {
            SupportRequestWindowFeature((int)WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.Editor_RefinerList);
        }
    }
}
