/*
 * Provides the base activities for the Android screens in five generic forms, which differ only in
 * the MvvmCross activity type and the view-model type parameters. Each form locks the screen to
 * portrait, forwards permission results to Xamarin.Essentials and records itself as
 * DroidApp.CurActi. After creation, each one adds a loading overlay through CreateDim. CreateDim
 * lays a translucent white layer with a centred spinner over the content and binds both to the
 * view model's IsLoading flag, so a screen is covered while its view model reports loading.
 */
using System;
using Android.App;
using telrizo.FOMO.Core.ViewModels;
using MvvmCross.Droid.Support.V7.AppCompat;
using Android.OS;
using Android.Runtime;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using Xamarin.Essentials;
using Android.Content.PM;
using telrizo.FOMO.Core;
using telrizo.FOMO.Droid;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Support.V4.Content;
using Android.Widget;

namespace telrizo.FOMO.Droid.Views
{
    /// <summary>
    /// Base for activities built on MvxFragmentActivity whose view model is the non-generic
    /// _BaseViewVM.
    /// </summary>
    [Activity(Icon = "@mipmap/ic_launcher")]
    public abstract class BaseFragmentView<VM> : MvxFragmentActivity<VM>, IBaseView where VM : _BaseViewVM
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Set after base.OnCreate, so every screen derived from these bases runs in portrait
            // only.
            RequestedOrientation = ScreenOrientation.Portrait;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Xamarin.Essentials needs these results to complete its own permission requests, and
            // the base call then delivers them as usual.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            // Set before the base call, so code that runs during the rest of post-creation already
            // sees this activity as current.
            DroidApp.CurActi = this;

            base.OnPostCreate(savedInstanceState);

            // OnPostCreate follows OnCreate in the activity lifecycle, so the layout is already in
            // place when the overlay is added over it.
            this.CreateDim(ViewModel);
        }
    }

    /// <summary>
    /// Same behaviour for view models of type _BaseViewVM&lt;P&gt;.
    /// </summary>
    [Activity(Icon = "@mipmap/ic_launcher")]
    public abstract class BaseFragmentView<VM, P> : MvxFragmentActivity<VM>, IBaseView where VM : _BaseViewVM<P>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            RequestedOrientation = ScreenOrientation.Portrait;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }


        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            DroidApp.CurActi = this;

            base.OnPostCreate(savedInstanceState);

            this.CreateDim(ViewModel);
        }
    }

    /// <summary>
    /// Same behaviour, built on MvxAppCompatActivity.
    /// </summary>
    [Activity(Icon = "@mipmap/ic_launcher")]
    public abstract class BaseView<VM> : MvxAppCompatActivity<VM>, IBaseView where VM : _BaseViewVM
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            RequestedOrientation = ScreenOrientation.Portrait;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }


        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            DroidApp.CurActi = this;

            base.OnPostCreate(savedInstanceState);

            this.CreateDim(ViewModel);
        }
    }

    [Activity(Icon = "@mipmap/ic_launcher")]
    public abstract class BaseView<VM, P> : MvxAppCompatActivity<VM>, IBaseView where VM : _BaseViewVM<P>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            RequestedOrientation = ScreenOrientation.Portrait;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }


        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            DroidApp.CurActi = this;

            base.OnPostCreate(savedInstanceState);

            this.CreateDim(ViewModel);
        }
    }

    /// <summary>
    /// Variant for _BaseViewVM&lt;P, R&gt; view models, where R must be a reference type.
    /// </summary>
    [Activity(Icon = "@mipmap/ic_launcher")]
    public abstract class BaseView<VM, P, R> : MvxAppCompatActivity<VM>, IBaseView where VM : _BaseViewVM<P, R> where R : class
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            RequestedOrientation = ScreenOrientation.Portrait;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }


        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            DroidApp.CurActi = this;

            base.OnPostCreate(savedInstanceState);

            this.CreateDim(ViewModel);
        }
    }

    public static class BaseViewExtensions
    {
        /// <summary>
        /// Needs an activity that owns a binding context, so that bindings can target VM. The
        /// overlay and the spinner start hidden and follow IsLoading from then on.
        /// </summary>
        public static void CreateDim<TView, TVM>(this TView acti, TVM VM) where TView : Activity, IMvxBindingContextOwner where TVM : _IBaseVM
        {

            // Android.Resource.Id.Content is the frame that holds the activity's layout.
            var decorView = acti.FindViewById<ViewGroup>(Android.Resource.Id.Content);

            var dim = new RelativeLayout(acti)
            {
                Visibility = ViewStates.Gone,
                Background = new ColorDrawable(Android.Graphics.Color.White.ColorWithAlpha(0.6f))
            };
            // It is added last to the content view, so it covers the whole screen and draws on top.
            decorView.AddView(dim, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
            dim.SetGravity(Android.Views.GravityFlags.Center);


            var bind = acti.CreateBindingSet<TView, TVM>();
            // The Visibility converter maps true to Visible and false to Gone, so the overlay
            // shows only while IsLoading is true.
            bind.Bind(dim).For(p => p.Visibility).To(vm => vm.IsLoading).WithConversion("Visibility");
            bind.Apply();


            var progress = new ProgressBar(acti);
            // Gravity on the dim centres the spinner.
            dim.AddView(progress, new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent));

            progress.Indeterminate = true;
            // Multiply tints the spinner drawable with the app's accent colour.
            progress.IndeterminateDrawable.SetColorFilter(new Android.Graphics.Color(ContextCompat.GetColor(acti, Resource.Color.accent)),
                     Android.Graphics.PorterDuff.Mode.Multiply);
            progress.Progress = 50;

            var bind1 = acti.CreateBindingSet<TView, TVM>();
            // The spinner has its own IsLoading binding as well as sitting inside the overlay.
            bind1.Bind(progress).For(p => p.Visibility).To(vm => vm.IsLoading).WithConversion("Visibility");
            bind1.Apply();


            // A long press hides the overlay by hand and vibrates, and the binding shows it again
            // the next time IsLoading changes. The handler also makes the overlay long-clickable,
            // so it consumes touches and keeps them from the views beneath.
            dim.LongClick += (s, a) => { Core.CoreApp.DoInUIThread(() => { dim.Visibility = ViewStates.Gone; Core.CoreApp.DoVibrate(); }); };
        }
    }
}
