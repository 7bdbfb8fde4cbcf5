/*
 * Builds a per-category news overview for HomeVM, with one entry per child category showing its
 * newest post. Prepare starts LoadDatas. LoadDatas turns on the parent's loading flags only when
 * nothing is loaded yet and runs the listing refresh on a worker thread. It then rebuilds
 * Collection from the database, sorts it by post id and calls Loaded. SelectItem navigates to the
 * single-category view for a chosen entry.
 */
using MvvmCross.Commands;
using System;
using telrizo.FOMO.Core.DB;
using telrizo.FOMO.Core.Services;
using telrizo.FOMO.Core.UIModels;
using PelneVan.DB;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

namespace telrizo.FOMO.Core.ViewModels
{
    public class Sub_NewsOverviewVM : _BaseSubViewVM<HomeVM>
    {

        public List<UINewsOverviewItem> Collection = new List<UINewsOverviewItem>();
        public Action Loaded;
        
        public HomeVM ParentVM => base.ParentVM as HomeVM;
        public override void Prepare(HomeVM parameter)
        {
            base.Prepare(parameter);
            LoadDatas();
        }

        public async void LoadDatas()
        {
            // Collection starts empty, so the first load shows both loading flags. On a reload
            // with entries already present they stay off.
            ParentVM.IsLoading = ParentVM.IsLoadingMini = (Collection?.Count == 0);
            await Task.Run(() =>
            {
                pririliaServices.GetNewNewsListing();
            }); 
            // A fresh list is assigned before filling, so a reload replaces the earlier entries
            // instead of appending to them.
            Collection = new List<UINewsOverviewItem>();
            BaseDBContext_SQLite<DBCtx>.Process(db =>
            {
                foreach (var cate in db.NewsCates)
                {
                    // Categories with ParentId 0 are top-level and get no entry. Only child
                    // categories are listed.
                    if (cate.ParentId == 0)
                        // parent cate { Blog for parentId }
                        continue;
                    // so far we show last new of the list.
                    var link = db.NewsCateLinks
                                    .Where(p => p.CateId == cate.TermId)
                                    .OrderByDescending(p => p.PostId)
                                    .FirstOrDefault();
                    // Categories with no linked post or no stored item for that post are left out.
                    if (link == null)
                        continue;
                    var newsItem = db.NewsItems.FirstOrDefault(p => p.PostId == link.PostId);
                    if (newsItem == null)
                        continue;
                    var parentCate = db.NewsCates.FirstOrDefault(p => p.TermId == cate.ParentId);
                    var uiItem = new UINewsOverviewItem(cate, parentCate);
                    uiItem.AddPreview(newsItem);
                    Collection.Add(uiItem);
                }
                // The comparer takes its arguments as (y, x), so the sort is descending. Post ids
                // 5, 9, 7 become 9, 7, 5.
                Collection.Sort((y, x) => x.PostId.CompareTo(y.PostId));
                CoreApp.DebugNotify("Collection.OrderByDescending", string.Join("\n", Collection.Select(p => p.PostId)));
            });
            // Loaded is called without a null check, so the view must have set it by the time the
            // load ends.
            Loaded();
            ParentVM.IsLoading = ParentVM.IsLoadingMini = false;
        }

        public void SelectItem(UINewsOverviewItem selected)
        {
            ParentVM.NavTo<NewsSingleCategoryVM, UINewsOverviewItem>(selected);
        }

    }

}
