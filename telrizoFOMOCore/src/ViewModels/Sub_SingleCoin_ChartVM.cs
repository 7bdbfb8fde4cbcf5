/*
 * Shows a chart for the coin in the static MarketCoinToDisplay. On the first load, LoadDatas sets
 * up a shared filter from the first base given by the data service and the first exchange in the
 * config dictionary. ApplyFilter then builds the chart HTML and the parent title, and Loaded
 * receives the HTML on the UI thread. OpenFilterCommand opens the config dialog with the current
 * filter. A non-null result replaces the filter and redraws, while a null one only clears
 * IsLoading.
 */
using MvvmCross.Navigation;
using MvvmCross.Commands;
using telrizo.FOMO.Core.Services;
using telrizo.FOMO.Core.ViewModels;
using System.Threading.Tasks;
using System.Linq;

namespace telrizo.FOMO.Core.ViewModels
{
    public class Sub_SingleCoin_ChartVM : _BaseSubViewVM<CoinReportHomeVM>
    {

        public static string MarketCoinToDisplay;

        // public interface
        public string CurrentHtmlString; // bound in View for initial load
        public System.Action<string> Loaded; // invoked at the end of loads
        public System.Action OnFiltered;

        #region private
        /// <summary>
        /// Because this is static, the chosen base and exchange carry over to later instances, and
        /// only the first load fills it.
        /// </summary>
        static Config_SingleCoin_ChartVM.Result Refiner;

        public CoinReportHomeVM ParentVM => base.ParentVM as CoinReportHomeVM;
        #endregion

        public override void ViewDisappearing()
        {
            base.ViewDisappearing();
            // Resets the parent title to the bare coin name, dropping the base and exchange suffix
            // that ApplyFilter adds.
            ParentVM.Title = MarketCoinToDisplay;
        }
        public override void Prepare(CoinReportHomeVM parameter)
        {
            base.Prepare(parameter);
            LoadDatas();
        }

        public async void LoadDatas()
        {
            if (Refiner == null)
                Refiner = new Config_SingleCoin_ChartVM.Result()
                {
                    Base = await Task.Run(() => 
                            {
                                return DalsaVikDataServices.GetBases().FirstOrDefault();
                            }),
                    Exch = Config_SingleCoin_ChartVM.ExchDic.Values.FirstOrDefault()
                };
            await ApplyFilter();
            CoreApp.DoInUIThread(() =>
            {
                // The HTML passed is the CurrentHtmlString that ApplyFilter has just built.
                Loaded?.Invoke(CurrentHtmlString);
            });
        }
        async Task ApplyFilter()
        {
            // This waits in 30 ms steps until a view has set Loaded, and only then builds the HTML
            // and title.
            while (Loaded == null)
                await Task.Delay(30);
            CurrentHtmlString = Html.TradingViewChart(Refiner.Exch, MarketCoinToDisplay, Refiner.Base);
            // A coin C with base B on exchange E gives the title "C / B @ E".
            ParentVM.Title = MarketCoinToDisplay + " / " + Refiner.Base + " @ " + Refiner.Exch;
            IsLoading = false;
        }
        public virtual IMvxCommand OpenFilterCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    Config_SingleCoin_ChartVM.Show(this, Refiner, async (Config_SingleCoin_ChartVM.Result rs) =>
                    { 
                        if (rs != null)
                        {
                            Refiner = rs;
                            await ApplyFilter();
                            CoreApp.DoInUIThread(() =>
                            {
                                // OnFiltered is raised only after the new filter has been applied,
                                // and on the UI thread.
                                OnFiltered?.Invoke();
                            });
                        }
                        else
                        {
                            IsLoading = false;
                        }
                    });
                });
            }
        }
    }
}
