/*
 * Groups CoinMarketCal events for one coin by category. LoadDatas fetches the whole DTO on a
 * worker thread and keeps the coin links whose symbol equals the static MarketCoinToDisplay. It
 * resolves each link to its event and files that event under every category linked to it. The
 * categories become Collection, and a toast is shown when there are none. UICoinMarketCalCate
 * holds one category's events keyed by id, so repeats are dropped.
 */
using MvvmCross.Navigation;
using MvvmCross.Commands;
using telrizo.FOMO.Core.Services;
using telrizo.FOMO.Core.ViewModels;
using System.Threading.Tasks;
using System.Collections.Generic;
using telrizo.FOMO.DTO;
using System.Linq;

namespace telrizo.FOMO.Core.ViewModels
{
    public class Sub_SingleCoin_CalVM : _BaseSubViewVM<CoinReportHomeVM>
    {

        /// <summary>
        /// Because this is static, it must be set before Prepare runs, and every instance shares
        /// it.
        /// </summary>
        public static string MarketCoinToDisplay;
        public UICoinMarketCalCate[] Collection = new UICoinMarketCalCate[] { };
        public System.Action Loaded;
        public CoinReportHomeVM ParentVM => base.ParentVM as CoinReportHomeVM;
        public override void Prepare(CoinReportHomeVM parameter)
        {
            base.Prepare(parameter);
            LoadDatas();
        }

        public async void LoadDatas()
        {
            ParentVM.IsLoading = ParentVM.IsLoadingMini = (Collection?.Length == 0);
            var dto = await Task.Run(() =>
            {
                return BackEndServices.GetCoinMarketCalDTO();
            });
            // Categories
            var DIC = new Dictionary<long, UICoinMarketCalCate>();
            // Each link for the coin is resolved to its event. A link with no matching event is
            // skipped.
            foreach (var even in dto
                .CoiLinks.Where(p => p.Symbol == MarketCoinToDisplay)
                .Select(p => dto.Events.FirstOrDefault(e => e.Id == p.EventId)).Where(e => e != null))
            {
                // An event linked to several categories is added to each of them.
                foreach (var link in dto.CatLinks.Where(p => p.EventId == even.Id))
                {
                    // The first event seen for a category id creates its entry, and later ones are
                    // added to it. For example, event A in categories 1 and 2 plus event B in
                    // category 1 gives 1 → {A, B} and 2 → {A}.
                    if (DIC.ContainsKey(link.CatId))
                    {
                        DIC[link.CatId].AddEvent(even);
                    }
                    else
                    {
                        // The category title comes from the first link seen for that id.
                        DIC.Add(link.CatId, new UICoinMarketCalCate(link.CatName, even));
                    }
                }
            }
            if (DIC.Count == 0)
            {
                CoreApp.DoToast("No CoinmarketCal event for " + MarketCoinToDisplay);
            }
            Collection = DIC.Values.ToArray();
            // This waits in 50 ms steps until the view assigns Loaded, so a load that finishes
            // before the view is ready still reaches it.
            while (Loaded == null)
                await Task.Delay(50);
            Loaded();
            ParentVM.IsLoading = ParentVM.IsLoadingMini = false;
        }

        public void SelectCate(UICoinMarketCalCate selected)
        {
            ParentVM.NavTo<CoinMarketCalCateVM, UICoinMarketCalCate>(selected);
        }

    }

    public class UICoinMarketCalCate
    {
        Dictionary<long, CMCEvent> DIC;
        public string Title { get; set; }

        /// <summary>
        /// Returns a new array of the stored events on each call.
        /// </summary>
        public CMCEvent[] GetEvents() => DIC.Values.ToArray();

        public UICoinMarketCalCate(string catName, CMCEvent even)
        {
            Title = catName;
            DIC = new Dictionary<long, CMCEvent>() { { even.Id, even} };
        }

        public void AddEvent(CMCEvent even)
        {
            // An event already held is ignored, so an event reached through two coin links appears
            // only once per category.
            if (!DIC.ContainsKey(even.Id))
                DIC.Add(even.Id, even);
        }
    }
}
