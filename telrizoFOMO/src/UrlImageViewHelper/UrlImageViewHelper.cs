/*
 * Caching support for URL-backed ImageViews. ExtensionMethods exposes the
 * UrlImageViewHelper.SetUrlDrawable overloads as ImageView extensions and passes every argument on
 * unchanged. SoftReferenceHashTable and HashTable guard an LRUCache and a Dictionary with a lock,
 * so Put, Get and Remove never overlap. UrlImageCache is the shared string-to-Drawable table,
 * created on first access.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using telrizo.FOMO.Core;
using PelneVan;
using PelneVan.DB;

namespace UrlImageViewHelper
{
    public static class ExtensionMethods
    {
        public static void SetUrlDrawable(this ImageView imageView, string url, int defaultResource)
        {
            UrlImageViewHelper.SetUrlDrawable(imageView, url, defaultResource);
        }

        public static void SetUrlDrawable(this ImageView imageView, string url)
        {
            UrlImageViewHelper.SetUrlDrawable(imageView, url);
        }

        public static void SetUrlDrawable(this ImageView imageView, string url, Drawable defaultDrawable)
        {
            UrlImageViewHelper.SetUrlDrawable(imageView, url, defaultDrawable);
        }

        public static void SetUrlDrawable(this ImageView imageView, string url, int defaultResource,
            long cacheDurationMs)
        {
            UrlImageViewHelper.SetUrlDrawable(imageView, url, defaultResource, cacheDurationMs);
        }

        public static void SetUrlDrawable(this ImageView imageView, string url, Drawable defaultDrawable,
            long cacheDurationMs)
        {
            UrlImageViewHelper.SetUrlDrawable(imageView, url, defaultDrawable, cacheDurationMs);
        }

        public static void SetUrlDrawable(this ImageView imageView, string url, IUrlImageViewCallback callback)
        {
            UrlImageViewHelper.SetUrlDrawable(imageView, url, callback);
        }

        public static void SetUrlDrawable(this ImageView imageView, string url, Drawable defaultDrawable,
            IUrlImageViewCallback callback)
        {
            UrlImageViewHelper.SetUrlDrawable(imageView, url, defaultDrawable, callback);
        }

        /// <summary>
        /// Same forwarding as the overload with the same parameters, under a separate name.
        /// </summary>
        public static void SetUrlDrawableWithCallBack(this ImageView imageView, string url, Drawable defaultDrawable,
            IUrlImageViewCallback callback)
        {
            UrlImageViewHelper.SetUrlDrawable(imageView, url, defaultDrawable, callback);
        }

        public static void SetUrlDrawable(this ImageView imageView, string url, int defaultResource,
            long cacheDurationMs,
            IUrlImageViewCallback callback)
        {
            UrlImageViewHelper.SetUrlDrawable(imageView, url, defaultResource, cacheDurationMs, callback);
        }

        public static void SetUrlDrawable(this ImageView imageView, string url, Drawable defaultDrawable,
            long cacheDurationMs,
            IUrlImageViewCallback callback)
        {
            UrlImageViewHelper.SetUrlDrawable(imageView, url, defaultDrawable, cacheDurationMs, callback);
        }
    }

    /// <summary>
    /// A thread-safe cache that keeps up to 100 entries in an LRU cache.
    /// </summary>
    public class SoftReferenceHashTable<TKey, TValue>
    {
        /// <summary>
        /// Each Put and Get takes this lock for its whole lookup and update.
        /// </summary>
        private readonly object cacheLock = new object();

        /// <summary>
        /// Every instance, the shared UrlImageCache included, gets its own cache built with
        /// capacity 100.
        /// </summary>
        private LRUCache<TKey, TValue> cache = new LRUCache<TKey, TValue>(100);

        public TValue Put(TKey key, TValue value)
        {
            lock (cacheLock)
            {
                // Check and write happen under one lock, so a key that is already present is
                // overwritten and not passed to Add.
                if (cache.ContainsKey(key))
                    cache[key] = value;
                else
                    cache.Add(key, value);

                // Returns the value it was given, so callers can store and use a value in one
                // expression.
                return value;
            }
        }

        public TValue Get(TKey key)
        {
            lock (cacheLock)
            {
                // A missing key gives default(TValue), which is null for Drawable.
                if (!cache.ContainsKey(key))
                    return default(TValue);

                var softRef = cache[key];

                // A stored null counts as a lost entry; for example, Put(url, null) followed by
                // Get(url) posts a debug toast, removes the key and returns null.
                if (softRef == null)
                {
                    CoreApp.DebugToast(key + " Lost Reference");
                    cache.Remove(key);
                    return default(TValue);
                }

                return softRef;
            }
        }
    }

    /// <summary>
    /// A lock-guarded Dictionary with no size limit; Get returns default for a missing key, and
    /// Remove of a missing key does nothing.
    /// </summary>
    public class HashTable<TKey, TValue>
    {
        private readonly object lockObj = new object();
        private readonly Dictionary<TKey, TValue> hashset = new Dictionary<TKey, TValue>();

        public void Put(TKey key, TValue value)
        {
            lock (lockObj)
            {
                if (hashset.ContainsKey(key))
                {
                    hashset[key] = value;
                    return;
                }

                hashset.Add(key, value);
            }
        }

        public TValue Get(TKey key)
        {
            // The lookup runs under the lock, and the result is returned after the lock is
            // released.
            TValue result = default (TValue);
            lock (lockObj)
            {
                if (hashset.ContainsKey(key))
                {
                    result = hashset[key];
                }
            }
            return result;
        }

        public void Remove(TKey key)
        {
            lock (lockObj)
            {
                hashset.Remove(key);
            }
        }
    }

    /// <summary>
    /// Simple holder of a reference to a target.
    /// </summary>
    public class SoftReference<T>
    {
        /// <summary>
        /// Kept as an ordinary readonly field, so Get returns exactly the constructor argument for
        /// the holder's whole lifetime.
        /// </summary>
        private readonly T _target;

        public SoftReference(T target)
        {
            _target = target;
        }

        public T Get()
        {
            return _target;
        }
    }

    /// <summary>
    /// The shared image cache.
    /// </summary>
    public class UrlImageCache : SoftReferenceHashTable<string, Drawable>
    {
        private static UrlImageCache instance;

        public static UrlImageCache Instance
        {
            get
            {
                // Created on first access to Instance and reused after that.
                if (instance == null)
                    instance = new UrlImageCache();

                return instance;
            }
        }
    }
}
