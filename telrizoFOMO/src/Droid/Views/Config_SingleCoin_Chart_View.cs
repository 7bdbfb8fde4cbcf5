/*
 * Shows the single-coin chart settings editor as a title-less dialog activity; the view model's
 * Result type is both its input and its output, and the Editor_Chart_Config layout supplies the
 * rest.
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
    public class Config_SingleCoin_Chart_View : BaseView<Config_SingleCoin_ChartVM, Config_SingleCoin_ChartVM.Result, Config_SingleCoin_ChartVM.Result>
    {
        protected override void OnViewModelSet()
        {
            // The no-title feature is requested before SetContentView, as Android accepts window
            // features only before content is set.
            SupportRequestWindowFeature((int)WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.Editor_Chart_Config);
      }
    }
}
