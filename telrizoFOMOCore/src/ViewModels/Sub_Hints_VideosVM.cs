/*
 * Loads video entries for a HomeVM sub-view. On a worker thread it calls GetVideos and then wraps
 * every row of the YTVideos table in a UINewsItem, in table order. Prepare keeps the list passed
 * in with the parent.
 */
using MvvmCross.Commands;
using telrizo.FOMO.Core.DB;
using telrizo.FOMO.Core.Services;
using PelneVan.DB;
using telrizo.FOMO.Core.UIModels;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace telrizo.FOMO.Core.ViewModels
{
    public class Sub_Hints_VideosVM : _BaseSubViewVM<HomeVM, List<UINewsItem>>
    {

        public static async Task<List<UINewsItem>> LoadData()
        {
            return await Task.Run(() =>
            {
                // videos
                pririliaServices.GetVideos();
                return DBCtx.Process(db =>
                {
                    var videoItems = new List<UINewsItem>();
                    foreach(var link in db.YTVideos)
                        videoItems.Add(new UINewsItem(link));
                    return videoItems;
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
