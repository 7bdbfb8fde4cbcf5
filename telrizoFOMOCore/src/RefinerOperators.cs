/*
 * Serves refiner sets from three layers: a static in-memory list, the RefinerSets table and the
 * backend. GetRefinerSets fills the list from the table and asks the server only when the list is
 * empty and no fetch time was ever stored. Otherwise it refreshes in the background once the last
 * fetch is over 10 minutes old. Server replies are merged into the table by ID and version. Create
 * and ResetCache clear the list so the next read reloads it, and Sync sends the local rows and
 * merges the answer.
 */
using telrizo.FOMO.Core.DB;
using telrizo.FOMO.Core.DTO;
using telrizo.FOMO.Core.UIModels;
using PelneVan.Core;
using PelneVan.DB;
using Microsoft.EntityFrameworkCore.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace telrizo.FOMO.Core
{
    public class RefinerOperators
    {
        /// <summary>
        /// The fetch time is held in _lg and persisted under "RefinersLastGet", so it survives
        /// restarts; it reads as default(DateTime) when nothing was stored.
        /// </summary>
        static DateTime? _lg;
        static DateTime _lastGet
        {

            get {
                if (!_lg.HasValue)
                {
                    var dt = default(DateTime);
                    MsgPackCacher.TryRetrieve<DateTime>("RefinersLastGet", out dt);
                    _lg = dt;
                }
                return _lg.Value; }
            set
            {
                _lg = value;
                MsgPackCacher.TryStore("RefinersLastGet", _lg.Value);
            }
        }
        static List<RefinerSetData> _cache;
        public static async Task<List<RefinerSetData>> GetRefinerSets()
        {
            if (_cache == null)
                BaseDBContext_SQLite<DBCtx>.Process(db=> 
                {
                    _cache = new List<RefinerSetData>();
                    // Rows flagged Deleted are left out of the list.
                    foreach (var r in db.RefinerSets.AsEnumerable().Where(p => !p.State.HasFlag(BusinessStates.Deleted)))
                        _cache.Add(r.ToDTO());
                });

            if (_cache?.Count == 0)
                if (_lastGet == default)
                {
                    _cache = await BackEndServices.GetRefinerSets();
                    _lastGet = DateTime.Now;
                    StoreCacheIntoDB();
                    return _cache;
                }
            var rs = _cache;
            // The caller gets the current list at once. With the last fetch 12 minutes ago, a
            // background pull also starts and merges into the table for the next read.
            if ((DateTime.Now - _lastGet).TotalMinutes > 10)
                PullCacheInBackground();
            return rs;
        }

        /// <summary>
        /// Merges the server's reply into the database and clears the cache, so the next read
        /// reloads the enabled sets, local ones included; callers already hold the previous list.
        /// </summary>
        static async void PullCacheInBackground()
        {
            _cache = await BackEndServices.GetRefinerSets();
            _lastGet = DateTime.Now;
            StoreCacheIntoDB();
            _cache = null;
        }

        static void StoreCacheIntoDB()
        {
            BaseDBContext_SQLite<DBCtx>.Process(db =>
            {
                foreach (var cc in _cache)
                {
                    // Upsert by ID: unknown IDs are added, and a known row is updated only when
                    // the server version is higher. An equal version leaves the row as it is, and
                    // rows missing from the reply stay.
                    var l = db.RefinerSets.FirstOrDefault(p => p.ID == cc.Id);
                    if (l == null)
                        db.RefinerSets.Add(DBRefinerSet.FromDTO(cc));
                    else
                        if (l.Version < cc.Version)
                        l.UpdateWith(cc);
                }
                db.SaveChanges();
            });
        }



        internal static void Create(RefinerPurposes purpose, string newName, RefinerSetContentData_SumSignal_v1 contentData, Action<bool, DBRefinerSet> result)
        {
            BaseDBContext_SQLite<DBCtx>.Process(db =>
            {
                var n = new DBRefinerSet(LocalStorage.StoredUserID, purpose, newName, RefinerSetContentData_SumSignal_v1.StaticDataTypeName, contentData);
                db.RefinerSets.Add(n);
                // When the save fails, the caller gets false and the cache is kept; result runs
                // inside the database callback.
                if (db.SaveChanges() <= 0)
                {
                    CoreApp.LocalNotify("Couldn't save preset");
                    result?.Invoke(false, n);
                    return;
                }

                _cache = null;
                result?.Invoke(true, n);
            });
        }

        internal static void ResetCache()
        {
            _cache = null;
        }

        public static async void Sync()
        {
            using (var db = new DBCtx())
            {
                try
                {
                    CoreApp.DebugToast("SyncRefiners");
                    // Every row is sent, Deleted ones included, and the reply is merged by the
                    // same version rule as StoreCacheIntoDB.
                    var synced = await BackEndServices.SyncRefiners(db.RefinerSets.Select(p => p.ToDTO()).ToArray());

                    foreach (var got in synced)
                    {
                        var old = db.RefinerSets.FirstOrDefault(p => p.ID == got.Id);
                        if (old == null)
                            db.RefinerSets.Add(DBRefinerSet.FromDTO(got));
                        else
                        if (got.Version > old.Version)
                            old.UpdateWith(got);
                    }
                    db.SaveChanges();
                }
                catch (Exception ex) { CoreApp.doCatch(ex); }
            }

        }
    }
}
