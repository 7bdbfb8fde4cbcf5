/*
 * Lists the news items of one category from the local SQLite database. Prepare sets the title and
 * starts LoadDatas, which rebuilds Collection from the category's links and then waits for the
 * view to attach Loaded before signalling it. The view reads Collection and reports taps through
 * SelectItem, which passes the item's permalink to the OpenLink callback.
 */
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using telrizo.FOMO.Core.DB;
using MvvmCross.Commands;
using System;
using telrizo.FOMO.Core.UIModels;
using telrizo.FOMO.DTO;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using PelneVan.DB;

namespace telrizo.FOMO.Core.ViewModels
{
    public class NewsSingleCategoryVM : _BaseViewVM<UINewsOverviewItem>
    {
        string _title = null;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public System.Action Loaded;
        public System.Action<string> OpenLink;

        public List<UINewsItem> Collection = new List<UINewsItem>();

        public NewsSingleCategoryVM(IMvxNavigationService navigationService) : base(navigationService)
        {
            IsLoading = false;
        }

        public override void Prepare(UINewsOverviewItem parameter)
        {
            // The title falls back to "..." when there is no parameter, and the list stays empty.
            Title = parameter?.Title ?? "...";
            LoadDatas(parameter);
        }
        private async void LoadDatas(UINewsOverviewItem cate)
        {
            this.IsLoading = true;

            // A new list replaces the old one instead of clearing it, so a reference the view
            // already holds keeps its previous contents.
            this.Collection = new List<UINewsItem>();
            BaseDBContext_SQLite<DBCtx>.Process(db =>
            {
                if (cate?.Cate == null) return;
                // Links are ordered by PostId descending, e.g. posts 42, 17 and 5 come out in that
                // order, and each link's item is then looked up separately.
                var linksres = db.NewsCateLinks.Where(p => p.CateId == cate.Cate.TermId).OrderByDescending(p => p.PostId);
                var linksres_count = linksres.Count();
                foreach (var link in linksres)
                {
                    var dbact = db.NewsItems.FirstOrDefault(p => p.PostId == link.PostId);
                    this.Collection.Add(new UINewsItem(dbact));
                }
            });
            // No await comes before this loop, so the database query above runs synchronously
            // inside Prepare.
            while (this.Loaded == null)
            {
                await Task.Delay(50);
            }
            this.Loaded();
            this.IsLoading = false;
        }

        public void SelectItem(UINewsItem selected)
        {
            // A null selection or an item without a permalink is ignored.
            if (!string.IsNullOrEmpty(selected?.Permalink))
            {
                this.OpenLink?.Invoke(selected?.Permalink);
            }
        }

        public IMvxCommand GoBackCommand
        {
            get
            {
                return new MvxCommand(
                    () =>
                    {
                        this.NavTo<HomeVM>();
                    }
                );
            }
        }
    }
}
