// Stands in for the UrlImageViewHelper library's static UrlImageViewHelper class, the part that
// telrizoFOMO (src/UrlImageViewHelper/) does not hold. Compiled into telrizoFOMO with that part: each uses the other.
using System;
using System.IO;
using System.Net.Http;
using Android.Graphics.Drawables;
using Android.Widget;

namespace UrlImageViewHelper
{
    /// <summary>
    /// Loads an image URL into an ImageView: from UrlImageCache while the entry is fresh, else
    /// downloaded in the background while the default drawable shows.
    /// </summary>
    public static class UrlImageViewHelper
    {
        public const long CacheDurationThreeDays = 3L * 24 * 60 * 60 * 1000;
        public const long CacheDurationInfinite = long.MaxValue;

        static readonly HttpClient Http = new HttpClient();
        static readonly HashTable<string, DateTime> Expiry = new HashTable<string, DateTime>();
        /// <summary>
        /// The last URL asked for each view, so a late download never replaces a newer request.
        /// </summary>
        static readonly HashTable<ImageView, string> Pending = new HashTable<ImageView, string>();

        public static void SetUrlDrawable(ImageView imageView, string url)
        {
            SetUrlDrawable(imageView, url, null, CacheDurationThreeDays, null);
        }

        public static void SetUrlDrawable(ImageView imageView, string url, int defaultResource)
        {
            SetUrlDrawable(imageView, url, defaultResource, CacheDurationThreeDays, null);
        }

        public static void SetUrlDrawable(ImageView imageView, string url, Drawable defaultDrawable)
        {
            SetUrlDrawable(imageView, url, defaultDrawable, CacheDurationThreeDays, null);
        }

        public static void SetUrlDrawable(ImageView imageView, string url, int defaultResource, long cacheDurationMs)
        {
            SetUrlDrawable(imageView, url, defaultResource, cacheDurationMs, null);
        }

        public static void SetUrlDrawable(ImageView imageView, string url, Drawable defaultDrawable, long cacheDurationMs)
        {
            SetUrlDrawable(imageView, url, defaultDrawable, cacheDurationMs, null);
        }

        public static void SetUrlDrawable(ImageView imageView, string url, IUrlImageViewCallback callback)
        {
            SetUrlDrawable(imageView, url, null, CacheDurationThreeDays, callback);
        }

        public static void SetUrlDrawable(ImageView imageView, string url, Drawable defaultDrawable, IUrlImageViewCallback callback)
        {
            SetUrlDrawable(imageView, url, defaultDrawable, CacheDurationThreeDays, callback);
        }

        public static void SetUrlDrawable(ImageView imageView, string url, int defaultResource, long cacheDurationMs, IUrlImageViewCallback callback)
        {
            var d = defaultResource == 0 ? null : Android.Support.V4.Content.ContextCompat.GetDrawable(imageView.Context, defaultResource);
            SetUrlDrawable(imageView, url, d, cacheDurationMs, callback);
        }

        /// <summary>
        /// The callback gets the drawable (null when the download failed) and whether it came from
        /// the cache.
        /// </summary>
        public static async void SetUrlDrawable(ImageView imageView, string url, Drawable defaultDrawable, long cacheDurationMs, IUrlImageViewCallback callback)
        {
            Pending.Put(imageView, url);
            var cached = UrlImageCache.Instance.Get(url);
            if (cached != null && DateTime.UtcNow < Expiry.Get(url))
            {
                imageView.SetImageDrawable(cached);
                callback?.OnLoaded(imageView, cached, url, true);
                return;
            }

            imageView.SetImageDrawable(defaultDrawable);
            Drawable loaded = null;
            try
            {
                var bytes = await Http.GetByteArrayAsync(url);
                loaded = Drawable.CreateFromStream(new MemoryStream(bytes), url);
                UrlImageCache.Instance.Put(url, loaded);
                Expiry.Put(url, cacheDurationMs == CacheDurationInfinite ? DateTime.MaxValue : DateTime.UtcNow.AddMilliseconds(cacheDurationMs));
            }
            catch (Exception)
            {
            }

            if (Pending.Get(imageView) != url)
                return;
            Pending.Remove(imageView);
            if (loaded != null)
                imageView.SetImageDrawable(loaded);
            callback?.OnLoaded(imageView, loaded, url, false);
        }
    }
}
