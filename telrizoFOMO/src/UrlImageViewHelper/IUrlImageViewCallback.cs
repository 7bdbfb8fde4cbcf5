/*
 * Declares the callback an image loader invokes once a URL's drawable is ready, passing the
 * ImageView, drawable, URL and whether the drawable came from cache.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Console = System.Console;
using Object = Java.Lang.Object;
using String = System.String;
using Exception = System.Exception;

namespace UrlImageViewHelper {
    public interface IUrlImageViewCallback {
        void OnLoaded(ImageView imageView , Drawable loadedDrawable ,
                                   string url , bool loadedFromCache);
    }
}
