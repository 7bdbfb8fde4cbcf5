/*
 * Lets many wrapper objects share one payload per identifier, held only through a weak reference
 * in a static pool that also counts live wrappers. Reading Data returns the live payload or
 * rebuilds it: a default payload is created and then filled from the bytes that the cache provider
 * holds for the identifier. When the garbage collector finalizes a payload, its finalizer writes
 * it to the cache provider, so a later read can restore it. When the last wrapper of an identifier
 * is finalized, the cache entry and both pool entries are removed, and later stores for it are
 * skipped.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

namespace IBot.Data
{
    // cachable object
    internal abstract class Cachable
    {
        public Cachable(string identifier)
        {
            Identifier = identifier;
        }

        public string Identifier { get; private set; }
    }

    // weak reference cache
    internal abstract class Cachable<T> : Cachable where T : Cachable<T>.CachingData
    {
        /// <summary>
        /// A payload keeps its wrapper so that its finalizer can find the identifier and weak
        /// reference to write under.
        /// </summary>
        internal abstract class CachingData
        {
            private Cachable<T> _Wrapper;

            public abstract void Store(BinaryWriter writer); // order should be exactly same as restore
            public abstract void Restore(BinaryReader reader); // order should be exactly same as store

            public CachingData(Cachable<T> wrapper)
            {
                _Wrapper = wrapper;
            }

            /// <summary>
            /// Writes the payload to the cache provider as it is collected, so the next Data read
            /// restores these values rather than defaults.
            /// </summary>
            ~CachingData(){
                _Store(this, _Wrapper);
            }
        }

        // references pool
        private static Dictionary<string, WeakReference<T>> _References = new Dictionary<string, WeakReference<T>>();
        /// <summary>
        /// Counts the live wrappers per identifier, so shared pool entries are dropped only when
        /// the last one is finalized.
        /// </summary>
        private static Dictionary<string, int> _ReferenceCount = new Dictionary<string, int>();

        // generate default null value
        protected abstract T GenerateData();

        /// <summary>
        /// Reads under the pool lock and returns null once the identifier's entry has been removed.
        /// </summary>
        private WeakReference<T> _Reference
        {
            get
            {
                lock (_References)
                {
                    return _References.ContainsKey(Identifier) ? _References[Identifier] : null;
                }
            }
        }

        /// <summary>
        /// The first wrapper of an identifier creates an empty weak reference with a count of 0,
        /// and every wrapper then adds one.
        /// </summary>
        public Cachable(string identifier) : base(identifier)
        {
            lock (_References)
            {
                if (!_References.ContainsKey(identifier))
                {
                    // The target starts as null, so the first Data read misses and goes to the
                    // cache provider.
                    _References[identifier] = new WeakReference<T>(default(T));
                    _ReferenceCount[identifier] = 0;
                }
                _ReferenceCount[identifier]++;
            }
        }

        /// <summary>
        /// Locks the same weak reference object that _Store and _Restore lock, so the cache entry
        /// is not removed in the middle of a write or restore for this identifier.
        /// </summary>
        ~Cachable()
        {
            lock (_References)
            {
                _ReferenceCount[Identifier]--;
                if (_ReferenceCount[Identifier] == 0)
                {
                    lock (_Reference)
                    {
                        Operator.CacheProvider.TryRemove(Identifier);
                    }
                    _ReferenceCount.Remove(Identifier);
                    _References.Remove(Identifier);
                }
            }
        }

        /// <summary>
        /// Reading Data first rebuilds the payload if it was collected, so Store writes current or
        /// restored values.
        /// </summary>
        public void Store() => _Store(Data, this);
        /// <summary>
        /// Only loads the payload; the result is discarded and so stays reachable only until the
        /// next collection.
        /// </summary>
        public void Restore() => _Restore(this);

        // store cache value in reference
        private static void _Store(CachingData data, Cachable<T> cachable)
        {
            // A null reference means the last wrapper was already finalized and its entry removed.
            var reference = cachable._Reference;
            // cached object is gone, no need to do anything
            if (reference == null)
                return;
            lock (reference)
            {
                using (var value = new MemoryStream())
                {
                    using (var writer = new BinaryWriter(value))
                    {
                        data.Store(writer);
                        writer.Flush();
                        // A failed TryStore is ignored, so the next restore may see older bytes or
                        // none.
                        Operator.CacheProvider.TryStore(cachable.Identifier, value.ToArray());
                    }
                }
            }
        }

        // cached value for any reason is null restore the cached version
        private static T _Restore(Cachable<T> cachable)
        {
            lock (cachable._Reference)
            {
                if (cachable._Reference.TryGetTarget(out var data)) // reference is alive
                    return data;
                data = cachable.GenerateData();
                // Target is set before reading the cache; a failed restore is replaced by a fresh
                // default payload.
                cachable._Reference.SetTarget(data);
                // When the provider has no bytes, the fresh default payload is returned as it is.
                if (Operator.CacheProvider.TryRetrieve(cachable.Identifier, out var bs))
                {
                    try
                    {
                        using (var value = new MemoryStream(bs))
                        {
                            using (var reader = new BinaryReader(value))
                            {
                                data.Restore(reader);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        data = cachable.GenerateData();
                        cachable._Reference.SetTarget(data);
                    }
                }
                // The caller gets a strong reference and must hold it; otherwise the payload may
                // be collected, written out and rebuilt between reads.
                return data;
            }
        }

        /// <summary>
        /// Each read can rebuild the payload, so code that reads several values should hold one
        /// result, or use KeepAlive.
        /// </summary>
        protected T Data { get => _Restore(this); }

        /// <summary>
        /// Holds a strong reference to the payload while the action runs, so reads of Data inside
        /// it see one payload that is not collected in between.
        /// </summary>
        public void KeepAlive(Action action)
        {
            var data = Data;
            action?.Invoke();
            GC.KeepAlive(data);
        }

        /// <summary>
        /// Returns the action's result, or default when the action is null, and keeps the payload
        /// reachable until it returns.
        /// </summary>
        public D KeepAlive<D>(Func<D> action)
        {
            var data = Data;
            try
            {
                if (action != null)
                    return action();
                return default;
            }
            finally { GC.KeepAlive(data); }
        }
    }
}
