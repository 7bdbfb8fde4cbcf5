/*
 * Loads exchange links for the coin report screen and uses the parent CoinReportHomeVM's loading
 * flags as its own. LoadDatas fetches the links on the thread pool, stores them in Collection and
 * then signals the view through Loaded.
 */
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using telrizo.FOMO.Core.DB;
using MvvmCross.Commands;
using Central_API.DTO;
using telrizo.FOMO.Core.UIModels;
using telrizo.FOMO.Core.Services;
using System;
using telrizo.FOMO.Core.DTO;
using telrizo.FOMO.DTO;
using System.Threading.Tasks;

namespace telrizo.FOMO.Core.ViewModels
{
    public class Sub_ExchangeLinksVM : _BaseSubViewVM<CoinReportHomeVM>
    {
        /// <summary>
        /// Hides the base property with one typed as CoinReportHomeVM; the "as" cast yields null if
        /// the parent is some other type.
        /// </summary>
        public new CoinReportHomeVM ParentVM
        {
            get
            {
                return base.ParentVM as CoinReportHomeVM;
            }
        }

        public ExchangeLinkDTO[] Collection = new ExchangeLinkDTO[0];

        public System.Action Loaded;
        public override void Prepare(CoinReportHomeVM parameter)
        {
            base.Prepare(parameter);
            this.LoadDatas();
        }

        public async void LoadDatas()
        {
            // The full loading state shows only while Collection is empty, which is true on the
            // first load because it starts as an empty array; later reloads show just the mini
            // indicator.
            this.ParentVM.IsLoading = this.Collection?.Length == 0;
            this.ParentVM.IsLoadingMini = true;

            var d = await Task.Run(() => BackEndServices.GetExchangeLinks());

            this.Collection = d;

            // The fetch can finish before the view attaches Loaded, so this polls every 50 ms until
            // it is set.
            while (this.Loaded == null)
                await Task.Delay(50);
            this.Loaded();
            this.ParentVM.IsLoading = this.ParentVM.IsLoadingMini = false;
        }
    }
}
