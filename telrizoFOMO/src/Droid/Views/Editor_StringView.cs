/*
 * Shows a title-less text editor dialog that starts from a value and a prompt text and hands back
 * the edited string through its view model.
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

namespace telrizo.FOMO.Droid.Views
{
    [Activity(Theme = "@style/Theme.UserDialog")]
    public class Editor_StringView : BaseView<Editor_StringVM, (string value, string promptText), string>
    {
        protected override void OnViewModelSet()
        {
            SupportRequestWindowFeature((int)WindowFeatures.NoTitle);
#pragma warning disable CS0618 // Type or member is obsolete
            // The no-title feature above must come before this call, since Android accepts window
            // features only before content is set.
            SetContentView(Resource.Layout.Editor_String);
#pragma warning restore CS0618 // Type or member is obsolete
        }
    }
}
