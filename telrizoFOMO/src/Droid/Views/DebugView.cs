using Android.App;
using Android.OS;
using Android.Support.V7.Widget;
using telrizo.FOMO.Core.ViewModels;

namespace telrizo.FOMO.Droid.Views
{
    /// <summary>
    /// Debug page: port, stored user, data files, version, device and log values, and the debug
    /// switch.
    /// </summary>
    [Activity(Label = "Debug", Theme = "@style/AppTheme.NoActionBar")]
    public class DebugView : BaseView<DebugVM>
    {
        protected override void OnViewModelSet()
        {
            SetContentView(Resource.Layout.Page_Debug);

            var debugSwit = FindViewById<SwitchCompat>(Resource.Id.switch_debug);
            debugSwit.Checked = ViewModel.Debug;
            // Stored through the view model, which keeps the bound value and the setting together.
            debugSwit.CheckedChange += (s, e) => { ViewModel.ToggleDebug(e.IsChecked); };
        }
    }
}
