/*
 * Builds the list of news items for one fixed category and hands it to a sub-view under HomeVM.
 * LoadData runs on a worker thread. It first calls the listing refresh, then reads the local
 * database and returns the items newest first by post id. Prepare only stores the list passed in
 * with the parent and does no loading itself.
 */
using MvvmCross.Commands;
using telrizo.FOMO.Core.DB;
using telrizo.FOMO.Core.Services;
using PelneVan.DB;
using telrizo.FOMO.Core.UIModels;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;

namespace telrizo.FOMO.Core.ViewModels
{
    public class Sub_Hints_AnalVM : _BaseSubViewVM<HomeVM, List<UINewsItem>>
    {

        public static async Task<List<UINewsItem>> LoadData()
        {
            return await Task.Run(() =>
            {
                // analytics
                pririliaServices.GetNewNewsListing();
                // The list built inside the lambda is what Process hands back, and LoadData
                // returns it.
                return DBCtx.Process(db =>
                {
                    var dayReports = new List<UINewsItem>();
                    foreach(var link in db.NewsCateLinks
                        .Where(p => p.CateId == 639)
                        .OrderByDescending(p => p.PostId))
                    {
                        // One entry is added per link, so the list's count and order follow the
                        // links rather than the news table.
                        var item = db.NewsItems.FirstOrDefault(p => p.PostId == link.PostId);
                        dayReports.Add(new UINewsItem(item));
                    }
                    return dayReports;
                });
            });
        }

        public List<UINewsItem> Collection { get; private set; }

        public HomeVM ParentVM => base.ParentVM as HomeVM;
        public override void Prepare(Pair<HomeVM, List<UINewsItem>> parameter)
        {
            base.Prepare(parameter);
            Collection = parameter.Param;
        }
    }
}
