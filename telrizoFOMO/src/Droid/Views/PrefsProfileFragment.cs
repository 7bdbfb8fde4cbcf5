/*
 * Builds the profile preferences screen, with a mute switch and a share button driven by a view
 * model that Init loads and links to the parent view model. Init must run before the view is
 * created, because both handlers read VM.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using telrizo.FOMO.Core;
using telrizo.FOMO.Core.ViewModels;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Newtonsoft.Json;

namespace telrizo.FOMO.Droid.Views
{
    [MvxFragmentPresentation(ViewModelType = typeof(Sub_PrefsProfileVM))]
    public class PrefsProfileFragment : MvvmCross.Droid.Support.V4.MvxFragment
    {
        Sub_PrefsProfileVM VM;
        Android.Support.V4.App.FragmentManager ActiFragmentManager;
        Android.Support.V4.Widget.SwipeRefreshLayout _swipeRefresh;


        public PrefsProfileFragment() { }
        public PrefsProfileFragment Init(_IBaseVM parentVM, Android.Support.V4.App.FragmentManager actiFragmentManager)
        {
            ActiFragmentManager = actiFragmentManager;
            // The view model is loaded directly through the MvvmCross loader, then set as
            // ViewModel so that bindings in the inflated layout target it.
            VM = (Sub_PrefsProfileVM)MvvmCross.Mvx.Resolve<MvvmCross.ViewModels.IMvxViewModelLoader>()
                .LoadViewModel(new MvvmCross.ViewModels.MvxViewModelRequest(typeof(Sub_PrefsProfileVM)), null)
                ;
            VM.ParentVM = parentVM;
            ViewModel = VM;

            return this;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.Sub_Prefs_Profile, null);

            var muteSwit = view.FindViewById<Android.Support.V7.Widget.SwitchCompat>(Resource.Id.switch_mute);
            // A checked switch means sound is on, so it shows the inverse of the stored mute flag.
            // The value is set before the handler is attached, so this first assignment does not
            // call ToggleMute.
            muteSwit.Checked = !LocalStorage.Mute;
            muteSwit.CheckedChange += (s, e) => { VM.ToggleMute(e.IsChecked); };

            view.FindViewById<ImageButton>(Resource.Id.butt_share).Click += (a, d) =>
            {
                var intent = new Intent();
                intent.SetAction(Intent.ActionSend);
                intent.PutExtra(Intent.ExtraText, VM.SelfRefCode);
                intent.SetType("text/plain");
                StartActivity(intent);
            };


            return view;
        }
    }
}
