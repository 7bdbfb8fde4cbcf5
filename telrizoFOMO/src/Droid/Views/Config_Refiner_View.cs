/*
 * Shows the data-refiner editor as a title-less dialog whose layout depends on the view model's
 * purpose, with the popup held to a minimum width so it does not shrink to its content.
 */
using System;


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
using Exception = System.Exception;


namespace telrizo.FOMO.Droid.Views
{
    [Activity(Theme = "@style/Theme.UserDialog")]
    public class Config_Refiner_View : BaseView<Config_ViewDataRefinerVM, Config_ViewDataRefinerVM.Data, Config_ViewDataRefinerVM.Data>
    {
        protected override void OnViewModelSet()
        {
            SupportRequestWindowFeature((int)WindowFeatures.NoTitle);

#pragma warning disable CS0618 // Type or member is obsolete
            // Fetch gets the data layout and Delete the config layout; any other purpose sets no
            // layout here.
            if (ViewModel.Purpose == RefinerPurposes.Config_ViewData_Fetch)
                SetContentView(Resource.Layout.Editor_Refiner_Data);
            else if (ViewModel.Purpose == RefinerPurposes.Config_ViewData_Delete)
                SetContentView(Resource.Layout.Editor_Refiner_Config);
#pragma warning restore CS0618 // Type or member is obsolete


            // The popup container is held at least 320 dp wide, converted to pixels, so the dialog
            // does not collapse to its content width.
            FindViewById<Android.Views.View>(Resource.Id.dataPopup_Container).SetMinimumWidth(Extensions.DpToPixel(320));
        }
    }
}
