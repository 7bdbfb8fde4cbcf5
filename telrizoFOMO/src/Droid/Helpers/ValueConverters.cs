/*
 * MvvmCross value converters turn bool flags into Android view visibility and color strings into
 * colors or color drawables, and a small helper checks and requests runtime permissions. Both
 * color converters work the same way. A null string returns magenta without caching. A string seen
 * before returns the result stored in that class's static dictionary. Otherwise Color.ParseColor
 * runs and a successful result is cached, while a parse failure shows a toast through CoreApp and
 * returns magenta uncached, so the same string is parsed again next time.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using telrizo.FOMO.Core;

namespace telrizo.FOMO.Droid.Helpers {

    /// <summary>
    /// true maps to Gone and false to Visible, the inverse of the next converter; Gone also takes
    /// the view out of layout, unlike Invisible.
    /// </summary>
    public class MvxBoolToViewStatesGoneInvertValueConverter : MvvmCross.Converters.MvxValueConverter<bool , ViewStates> {
        protected override ViewStates Convert(bool value , Type targetType , object parameter , System.Globalization.CultureInfo culture) {
            if(value)
                return ViewStates.Gone;
            else
                return ViewStates.Visible;
        }
    }
    public class MvxBoolToViewStatesGoneValueConverter : MvvmCross.Converters.MvxValueConverter<bool , ViewStates> {
        protected override ViewStates Convert(bool value , Type targetType , object parameter , System.Globalization.CultureInfo culture) {
            if(value)
                return ViewStates.Visible;
            else
                return ViewStates.Gone;
        }
    }
    /// <summary>
    /// Unlike the Gone variant, false yields Invisible, so the hidden view still keeps its layout
    /// space.
    /// </summary>
    public class MvxBoolToViewStatesValueConverter : MvvmCross.Converters.MvxValueConverter<bool , ViewStates> {
        protected override ViewStates Convert(bool value , Type targetType , object parameter , System.Globalization.CultureInfo culture) {
            if(value)
                return ViewStates.Visible;
            else
                return ViewStates.Invisible;
        }
    }

    public class MvxStringToColorDrawableValueConverter : MvvmCross.Converters.MvxValueConverter<string , Android.Graphics.Drawables.ColorDrawable> {
        /// <summary>
        /// One dictionary is shared by every instance for the life of the process; keys compare
        /// case-sensitively, so "#FF0000" and "#ff0000" are cached separately.
        /// </summary>
        static Dictionary<string , Android.Graphics.Drawables.ColorDrawable> Cache = new Dictionary<string , Android.Graphics.Drawables.ColorDrawable>();
        protected override Android.Graphics.Drawables.ColorDrawable Convert(string value , Type targetType , object parameter , System.Globalization.CultureInfo culture) {

            if(value == null)
                return new Android.Graphics.Drawables.ColorDrawable(Color.Magenta);

            if(Cache.ContainsKey(value))
                return Cache[value];

            try {
                var drawable = new Android.Graphics.Drawables.ColorDrawable(Color.ParseColor(value));
                Cache[value] = drawable;
                return drawable;
            }
            catch(Exception x) {
                CoreApp.DoToastNoti(x);
                return new Android.Graphics.Drawables.ColorDrawable(Color.Magenta);
            }
        }
    }
        

    public class MvxStringToColorValueConverter : MvvmCross.Converters.MvxValueConverter<string , Android.Graphics.Color> {
        static Dictionary<string , Android.Graphics.Color> Cache = new Dictionary<string , Android.Graphics.Color>();

        protected override Android.Graphics.Color Convert(string value , Type targetType , object parameter , System.Globalization.CultureInfo culture) {
            return Convert(value);
        }

        /// <summary>
        /// Public static entry point so code outside bindings gets the same parse, cache and
        /// magenta fallback.
        /// </summary>
        public static Android.Graphics.Color Convert(string value) {

            if(value == null)
                return Android.Graphics.Color.Magenta;

            if(Cache.ContainsKey(value))
                return Cache[value];

            try {
                var color = Android.Graphics.Color.ParseColor(value);
                Cache[value] = color;
                return color;
            }
            catch(Exception x) {
                CoreApp.DoToastNoti(x);
                return Android.Graphics.Color.Magenta;
            }


        }
    }


    public class PermHelper {
        public static bool Check(string perm) {
            // Below Android M permissions are granted at install time, so every permission is
            // reported as held.
            if(Build.VERSION.SdkInt < BuildVersionCodes.M)
                return true;
            return Android.App.Application.Context.ApplicationContext.CheckSelfPermission(perm) == Android.Content.PM.Permission.Granted;
        }


        internal static void Request(Activity acti , string perm) {
            // Request code 0 is fixed, so an activity's result callback cannot tell these requests
            // apart by code.
            acti.RequestPermissions(new[] { perm } , 0);
        }
    }
}
