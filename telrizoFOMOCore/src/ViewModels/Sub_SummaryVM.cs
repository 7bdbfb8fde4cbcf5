/*
 * Drives a summary list of coin reports. Prepare loads filter data and starts a one-second
 * countdown loop that calls Refresh every 21 counted ticks; Refresh empties Reports so that
 * LoadDatas goes on to ApplyFilter. ApplyFilter fetches detailed reports through BackEndServices
 * using the static RefinerData selections, then ApplySortHeaders and ApplySort order them by the
 * current column and flatten each into a title row followed by its entries, and SetReports
 * publishes the result with blank padding rows. SortCommand re-sorts the already fetched buffer
 * without fetching again. The filter dialog replaces the static refiner state and refreshes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using telrizo.FOMO.DTO;
using telrizo.FOMO.Core.UIModels;
using MvvmCross.Commands;
using telrizo.FOMO.Core.ViewModels;
using telrizo.FOMO.Core.Services;
using telrizo.FOMO.Core.DB;

namespace telrizo.FOMO.Core.ViewModels
{
    /// <summary>
    /// Sub-view of HomeVM whose loading flags (IsLoading, IsLoadingMini) it reads in the countdown
    /// loop and writes while loading, filtering and sorting.
    /// </summary>
    public class Sub_SummaryVM : _BaseSubViewVM<HomeVM>
    {
        /// <summary>
        /// Column highlight strings bound to the table headers; ApplySortHeaders sets the current
        /// sort column to colPosi or colNega and resets every other column to this same default
        /// string.
        /// </summary>
        private string _colAbc = "#00000000";
        public string ColAbc { get => _colAbc; set { _colAbc = value; RaisePropertyChanged(() => ColAbc); } }
        private string _colAt = "#00000000";
        public string ColAt { get => _colAt; set { _colAt = value; RaisePropertyChanged(() => ColAt); } }
        private string _colBase = "#00000000";
        public string ColBase { get => _colBase; set { _colBase = value; RaisePropertyChanged(() => ColBase); } }
        private string _colExch = "#00000000";
        public string ColExch { get => _colExch; set { _colExch = value; RaisePropertyChanged(() => ColExch); } }
        private string _colM5Pt = "#00000000";
        public string ColM5Pt { get => _colM5Pt; set { _colM5Pt = value; RaisePropertyChanged(() => ColM5Pt); } }
        private string _colM5Pr = "#00000000";
        public string ColM5Pr { get => _colM5Pr; set { _colM5Pr = value; RaisePropertyChanged(() => ColM5Pr); } }
        private string _colH1Pt = "#00000000";
        public string ColH1Pt { get => _colH1Pt; set { _colH1Pt = value; RaisePropertyChanged(() => ColH1Pt); } }
        private string _colH1Pr = "#00000000";
        public string ColH1Pr { get => _colH1Pr; set { _colH1Pr = value; RaisePropertyChanged(() => ColH1Pr); } }
        private string _colD1Pt = "#00000000";
        public string ColD1Pt { get => _colD1Pt; set { _colD1Pt = value; RaisePropertyChanged(() => ColD1Pt); } }
        private string _colD1Pr = "#00000000";
        public string ColD1Pr { get => _colD1Pr; set { _colD1Pr = value; RaisePropertyChanged(() => ColD1Pr); } }
        /// <summary>
        /// Header texts start with these defaults but ApplySortHeaders replaces them with short
        /// labels such as "COIN", "B" or "P5", adding an arrow on the sorted column.
        /// </summary>
        private string _abcHeader = "ABC";
        public string ABCHeader { get => _abcHeader; set { _abcHeader = value; RaisePropertyChanged(() => ABCHeader); } }
        private string _atHeader = "@";
        public string AtHeader { get => _atHeader; set { _atHeader = value; RaisePropertyChanged(() => AtHeader); } }
        private string _baseHeader = "Base";
        public string BaseHeader { get => _baseHeader; set { _baseHeader = value; RaisePropertyChanged(() => BaseHeader); } }
        private string _exchHeader = "Exch";
        public string ExchHeader { get => _exchHeader; set { _exchHeader = value; RaisePropertyChanged(() => ExchHeader); } }
        private string _m5PtHeader = "M5Pt";
        public string M5PtHeader { get => _m5PtHeader; set { _m5PtHeader = value; RaisePropertyChanged(() => M5PtHeader); } }
        private string _m5PrHeader = "M5Pr";
        public string M5PrHeader { get => _m5PrHeader; set { _m5PrHeader = value; RaisePropertyChanged(() => M5PrHeader); } }
        private string _h1PtHeader = "H1Pt";
        public string H1PtHeader { get => _h1PtHeader; set { _h1PtHeader = value; RaisePropertyChanged(() => H1PtHeader); } }
        private string _h1PrHeader = "H1Pr";
        public string H1PrHeader { get => _h1PrHeader; set { _h1PrHeader = value; RaisePropertyChanged(() => H1PrHeader); } }
        private string _d1PtHeader = "D1Pt";
        public string D1PtHeader { get => _d1PtHeader; set { _d1PtHeader = value; RaisePropertyChanged(() => D1PtHeader); } }
        private string _d1PrHeader = "D1Pr";
        public string D1PrHeader { get => _d1PrHeader; set { _d1PrHeader = value; RaisePropertyChanged(() => D1PrHeader); } }
        private bool _isRefreshing;
        public bool IsRefreshing { get => _isRefreshing; set { _isRefreshing = value; RaisePropertyChanged(() => IsRefreshing); } }
        /// <summary>
        /// Set by the view; called with the removeOldFirst flag from Refresh, and with false each
        /// time SetReports publishes a new list.
        /// </summary>
        public Action<bool> StartRefreshData;

        /// <summary>
        /// The "as" cast yields null if the base parent is not a HomeVM, so every ParentVM flag
        /// access below relies on a HomeVM having been passed to Prepare.
        /// </summary>
        public HomeVM ParentVM => base.ParentVM as HomeVM;

        /// <summary>
        /// Rows bound to the list; after SetReports it holds one blank row, then title and entry
        /// rows, then five blank rows.
        /// </summary>
        private List<UICoinReport> _d = new List<UICoinReport>();
        public List<UICoinReport> Reports { get => _d; set { _d = value; RaisePropertyChanged(() => Reports); } }
        private string _fs;
        public string FilterStatus { get => _fs; set { _fs = value; RaisePropertyChanged(() => FilterStatus); } }

        /// <summary>
        /// Both calls are async void and are not awaited, so data loading and the countdown loop
        /// run side by side from here.
        /// </summary>
        public override void Prepare(HomeVM parameter)
        {
            base.Prepare(parameter);

            LoadDatas();
            PeriodicUpdate();
        }

        /// <summary>
        /// Countdown length in loop ticks; with one tick per second a refresh fires about every 21
        /// seconds of non-loading time.
        /// </summary>
        const int interval = 21;
        int nextUpdate = interval;

        /// <summary>
        /// Setting 1 rather than 0 makes the next tick decrement to 0 and refresh at once, instead
        /// of going to -1 and showing a negative count.
        /// </summary>
        public void PeriodicUpdateNow() { nextUpdate = 1; }
        async void PeriodicUpdate()
        {
            // Started from Prepare and ends only when periodicUpdatable becomes false.
            while (periodicUpdatable)
            {
                // Ticks are only counted while the parent shows no loader, so a slow load pauses
                // the countdown rather than stacking refreshes.
                if (!ParentVM.IsLoading && !ParentVM.IsLoadingMini)
                {
                    nextUpdate--;
                    // Example: starting at 21, the first counted tick shows "Update: 20 (s)"; the
                    // 21st reaches 0, resets to 21 and calls Refresh(true).
                    FilterStatus = string.Format("Update: {0} (s)", nextUpdate);

                    if (nextUpdate <= 0)
                    {
                        nextUpdate = interval;

                        Refresh(true);
                    }
                }

                // One tick per second. The loop stops within a second of ViewDestroy clearing
                // periodicUpdatable.
                await Task.Delay(1000);
            }
        }

        /// <summary>
        /// Cleared by ViewDestroy; the only exit condition of the PeriodicUpdate loop.
        /// </summary>
        bool periodicUpdatable = true;

        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);

            periodicUpdatable = false;
        }

        /// <summary>
        /// True until the first SetReports; passed as the first argument to ReportCoins so the
        /// backend can tell the first pull from later ones.
        /// </summary>
        bool FirstPull = true;
        void SetReports(IEnumerable<UICoinReport> newIs)
        {
            // Copies the given rows into a new list, so the caller's list keeps its own count;
            // ApplyFilter relies on this for its "no data" check.
            Reports = new List<UICoinReport>(newIs);
            AddBlanks();
            StartRefreshData?.Invoke(false);

            FirstPull = false;
        }
        /// <summary>
        /// Pads Reports with one blank row in front and five behind; e.g. 10 rows become 16.
        /// Because of this, Reports is never empty after a load, so a later LoadDatas skips
        /// ApplyFilter unless Refresh has emptied it first.
        /// </summary>
        void AddBlanks()
        {
            Reports.Insert(0, new UICoinReport(true));
            for (int i = 0; i < 5; i++)
            {
                Reports.Add(new UICoinReport(true));
            }
        }
        /// <summary>
        /// IsRefreshing must be set before LoadDatas, which uses it to choose the mini loader over
        /// the full one.
        /// </summary>
        public void Refresh(bool removeOldFirst)
        {
            IsRefreshing = true;
            StartRefreshData?.Invoke(removeOldFirst);
            // Emptying Reports is what lets LoadDatas reach ApplyFilter; without it the padded
            // list from the last load would stop a new fetch.
            Reports = new List<UICoinReport>();

            LoadDatas();
        }
        public async void LoadDatas()
        {
            try
            {
                // The full loader shows only on a first load with nothing on screen; during a
                // refresh neither loader flag is raised here.
                ParentVM.IsLoading = !IsRefreshing && (Reports is null || Reports.Count == 0);
                ParentVM.IsLoadingMini = !IsRefreshing;

                // RefinerData is static, so the signal configs, bases and exchanges are fetched
                // once and shared by every instance until the filter dialog replaces them.
                if (RefinerData == null || !RefinerData.HasValues)
                {
                    SignalConfigData[] all = await BackEndServices.GetSignalConfigs();

                    HashSet<string> baseCs = new HashSet<string>();
                    HashSet<string> exchs = new HashSet<string>();

                    await Task.Run(() =>
                    {
                        baseCs = DalsaVikDataServices.GetBases();
                        exchs = DalsaVikDataServices.GetExchs();
                    });

                    // Bot items carry the config Id and Name and start checked; base and exchange
                    // items are built from their strings alone.
                    RefinerData = new RefinerSetContentData_SumSignal_v1(
                        all.Select(p => new RefinerItemData(p.Id, p.Name, true)).ToArray(),
                        baseCs.Select(p => new RefinerItemData(p)).ToArray(),
                        exchs.Select(p => new RefinerItemData(p)).ToArray()
                    );
                }

                if (Reports == null || Reports.Count == 0)
                {
                    await Task.Run(() => ApplyFilter());
                }
            }
            catch (Exception ex)
            {
                CoreApp.DoToastNoti(ex);
            }
            finally
            {
                // Clears all three loading flags once loading ends, also after an exception.
                ParentVM.IsLoading = ParentVM.IsLoadingMini = IsRefreshing = false;
            }
        }
        void ApplyFilter()
        {
            try
            {
                // ApplyFilter runs inside Task.Run from LoadDatas, so these flag and property
                // writes happen off the calling thread.
                ParentVM.IsLoading = !IsRefreshing;

                if (Reports is null) Reports = new List<UICoinReport>();

                FilterStatus = "...";
                // Reset before the call so that, if ReportCoins throws, the sort runs on an empty
                // buffer and only blank padding rows are published.
                buffer = new List<UICoinReportDetailed>();
                try
                {
                    // Arguments: FirstPull, whether any bot is unchecked, the checked bots'
                    // ExtraIds, and the checked base and exchange titles.
                    buffer = BackEndServices.ReportCoins(
                            FirstPull,
                            RefinerData.Bots.Any(p => p.Checked == false),
                            new HashSet<long>(RefinerData.Bots.Where(p=>p.Checked).Select(p=>p.ExtraId)),
                            new HashSet<string>(RefinerData.BaseCs.Where(p=>p.Checked).Select(p=>p.Title)),
                            new HashSet<string>(RefinerData.Exchs.Where(p=>p.Checked).Select(p=>p.Title))
                        );
                }
                catch (System.Exception ex) { CoreApp.doCatch(ex); }

                ApplySortHeaders();

                List<UICoinReport> sorted = ApplySort();

                SetReports(sorted);

                // sorted is checked rather than Reports, because Reports always gains six blank
                // rows in SetReports.
                if (sorted.Count == 0) CoreApp.DoToast("no data");

                ParentVM.IsLoading = IsRefreshing = false;
            }
            catch (Exception ex) { CoreApp.DoToastNoti(ex); }
        }
        /// <summary>
        /// Example: with curSort At and sortAsc false, ColAt becomes colNega and AtHeader becomes
        /// "@ ↓"; the other nine columns get the default color string and a label without an arrow.
        /// </summary>
        void ApplySortHeaders()
        {
            ColAbc = curSort == CoinReportSorts.ABC ? (sortAsc ? colPosi : colNega) : "#00000000";
            ColAt = curSort == CoinReportSorts.At ? (sortAsc ? colPosi : colNega) : "#00000000";
            ColBase = curSort == CoinReportSorts.Base ? (sortAsc ? colPosi : colNega) : "#00000000";
            ColExch = curSort == CoinReportSorts.Exch ? (sortAsc ? colPosi : colNega) : "#00000000";
            ColM5Pt = curSort == CoinReportSorts.M5Pt ? (sortAsc ? colPosi : colNega) : "#00000000";
            ColM5Pr = curSort == CoinReportSorts.M5Pr ? (sortAsc ? colPosi : colNega) : "#00000000";
            ColH1Pt = curSort == CoinReportSorts.H1Pt ? (sortAsc ? colPosi : colNega) : "#00000000";
            ColH1Pr = curSort == CoinReportSorts.H1Pr ? (sortAsc ? colPosi : colNega) : "#00000000";
            ColD1Pt = curSort == CoinReportSorts.D1Pt ? (sortAsc ? colPosi : colNega) : "#00000000";
            ColD1Pr = curSort == CoinReportSorts.D1Pr ? (sortAsc ? colPosi : colNega) : "#00000000";

            ABCHeader = "COIN" + (curSort == CoinReportSorts.ABC ? (sortAsc ? " ↑" : " ↓") : "");
            AtHeader = "@" + (curSort == CoinReportSorts.At ? (sortAsc ? " ↑" : " ↓") : "");
            BaseHeader = "B" + (curSort == CoinReportSorts.Base ? (sortAsc ? " ↑" : " ↓") : "");
            ExchHeader = "E" + (curSort == CoinReportSorts.Exch ? (sortAsc ? " ↑" : " ↓") : "");
            M5PtHeader = "P5" + (curSort == CoinReportSorts.M5Pt ? (sortAsc ? " ↑" : " ↓") : "");
            M5PrHeader = "$5" + (curSort == CoinReportSorts.M5Pr ? (sortAsc ? " ↑" : " ↓") : "");
            H1PtHeader = "PH" + (curSort == CoinReportSorts.H1Pt ? (sortAsc ? " ↑" : " ↓") : "");
            H1PrHeader = "$H" + (curSort == CoinReportSorts.H1Pr ? (sortAsc ? " ↑" : " ↓") : "");
            D1PtHeader = "PD" + (curSort == CoinReportSorts.D1Pt ? (sortAsc ? " ↑" : " ↓") : "");
            D1PrHeader = "$D" + (curSort == CoinReportSorts.D1Pr ? (sortAsc ? " ↑" : " ↓") : "");
        }

        /// <summary>
        /// Last detailed result from ReportCoins; SortCommand re-sorts this same list, so changing
        /// the sort never fetches again.
        /// </summary>
        List<UICoinReportDetailed> buffer = new List<UICoinReportDetailed>();
        /// <summary>
        /// Starts on At with sortAsc false; the field is changed only by SortCommand.
        /// </summary>
        CoinReportSorts curSort = CoinReportSorts.At;
        bool sortAsc;
        /// <summary>
        /// Sorts buffer in place with a comparer chosen by curSort and sortAsc; a curSort value
        /// without a case leaves buffer in its current order.
        /// </summary>
        private List<UICoinReport> ApplySort()
        {
            List<UICoinReport> sorted = new List<UICoinReport>();

            switch (curSort)
            {
                case CoinReportSorts.ABC: buffer.Sort((x, y) => sortAsc ? (x.MarketC.CompareTo(y.MarketC)) : (y.MarketC.CompareTo(x.MarketC))); break;
                // The lambda's parameters are named (y, x), so here x is the second element passed
                // by Sort; the same holds for Base and Exch.
                case CoinReportSorts.At: buffer.Sort((y, x) => sortAsc ? (x.SMaxAvgAt.Value.CompareTo(y.SMaxAvgAt)) : (y.SMaxAvgAt.Value.CompareTo(x.SMaxAvgAt))); break;
                case CoinReportSorts.Base: buffer.Sort((y, x) => sortAsc ? (x.BaseC.CompareTo(y.BaseC)) : (y.BaseC.CompareTo(x.BaseC))); break;
                case CoinReportSorts.Exch: buffer.Sort((y, x) => sortAsc ? (x.Exch.CompareTo(y.Exch)) : (y.Exch.CompareTo(x.Exch))); break;
                case CoinReportSorts.M5Pt: buffer.Sort((x, y) => sortAsc ? (x.AvgM5Pt.CompareTo(y.AvgM5Pt)) : (y.AvgM5Pt.CompareTo(x.AvgM5Pt))); break;
                case CoinReportSorts.H1Pt: buffer.Sort((x, y) => sortAsc ? (x.AvgH1Pt.CompareTo(y.AvgH1Pt)) : (y.AvgH1Pt.CompareTo(x.AvgH1Pt))); break;
                case CoinReportSorts.D1Pt: buffer.Sort((x, y) => sortAsc ? (x.AvgD1Pt.CompareTo(y.AvgD1Pt)) : (y.AvgD1Pt.CompareTo(x.AvgD1Pt))); break;
                // For the price columns, sortAsc true compares y against x, so this flag reverses
                // the order the other columns give for the same flag; a null left-side price is
                // compared as -1.
                case CoinReportSorts.M5Pr: buffer.Sort((x, y) => sortAsc ? ((y.PriM5 ?? -1).CompareTo(x.PriM5)) : ((x.PriM5 ?? -1).CompareTo(y.PriM5))); break;
                case CoinReportSorts.H1Pr: buffer.Sort((x, y) => sortAsc ? ((y.PriH1 ?? -1).CompareTo(x.PriH1)) : ((x.PriH1 ?? -1).CompareTo(y.PriH1))); break;
                case CoinReportSorts.D1Pr: buffer.Sort((x, y) => sortAsc ? ((y.PriD1 ?? -1).CompareTo(x.PriD1)) : ((x.PriD1 ?? -1).CompareTo(y.PriD1))); break;
            }

            // Flattens the sorted reports: each report adds its title row and then every one of
            // its UIBotEntries, in that order.
            foreach (var rep in buffer)
            {
                sorted.Add(rep.GetUITitle());
                foreach (var item in rep.UIBotEntries)
                {
                    sorted.Add(item);
                }
            }
            return sorted;
        }
        const string colPosi = "#888888";
        const string colNega = "#888888";
        /// <summary>
        /// A new command is created on each property read. Choosing the column already sorted flips
        /// sortAsc; choosing another column keeps the current direction. Unknown parameters return
        /// before the sort.
        /// </summary>
        public IMvxCommand SortCommand => new MvxCommand<string>(async (string param) =>
        {
            ParentVM.IsLoading = true;
            // This local shadows the field; it holds the requested column until the comparison
            // with this.curSort decides whether to flip the direction.
            CoinReportSorts curSort = CoinReportSorts.At;
            switch (param)
            {
                case "ABC": curSort = CoinReportSorts.ABC; break;
                case "At": curSort = CoinReportSorts.At; break;
                case "M5Pt": curSort = CoinReportSorts.M5Pt; break;
                case "M5Pr": curSort = CoinReportSorts.M5Pr; break;
                case "H1Pt": curSort = CoinReportSorts.H1Pt; break;
                case "H1Pr": curSort = CoinReportSorts.H1Pr; break;
                case "D1Pt": curSort = CoinReportSorts.D1Pt; break;
                case "D1Pr": curSort = CoinReportSorts.D1Pr; break;
                case "Base": curSort = CoinReportSorts.Base; break;
                case "Exch": curSort = CoinReportSorts.Exch; break;
                default: return;
            }

            if (curSort == this.curSort) sortAsc = !sortAsc;

            this.curSort = curSort;

            ApplySortHeaders();

            // Gives control back for 10 ms after the headers change and before the sort runs on a
            // background task.
            await Task.Delay(10);
            List<UICoinReport> sorted = new List<UICoinReport>();
            await Task.Run(() => { sorted = ApplySort(); });

            SetReports(sorted);

            ParentVM.IsLoading = IsRefreshing = false;
        });

        /// <summary>
        /// Static, so filter selections survive this view model and are shared by every instance;
        /// OpenReportFilterConfig is where both fields are replaced.
        /// </summary>
        public static RefinerSetContentData_SumSignal_v1 RefinerData;
        public static DBRefinerSet DBRefiner;

        /// <summary>
        /// Maps each report frame to its color string; any other frame value falls to the default
        /// string.
        /// </summary>
        private static string colorFrame(UICoinReport.Frame frame)
        {
            switch (frame)
            {
                case UICoinReport.Frame.M5: return "#ba3b85";
                case UICoinReport.Frame.H1: return "#6f509e";
                case UICoinReport.Frame.D1: return "#547f8c";
                default: return "#ff0000";
            }
        }

        public virtual IMvxCommand OpenFilterCommand => new MvxCommand(OpenReportFilterConfig);
        /// <summary>
        /// The dialog receives the current static refiner state. A null result leaves everything as
        /// it was; otherwise both static fields are replaced and Refresh(false) reloads with the
        /// new filters.
        /// </summary>
        private async void OpenReportFilterConfig()
        {
            Config_ViewDataRefinerVM.Show(this, new Config_ViewDataRefinerVM.Data()
            {
                Purpose = DTO.RefinerPurposes.Summary,
                DBData = DBRefiner,
                SetData = RefinerData,
            }, async (Config_ViewDataRefinerVM.Data rs) =>
            {
                if (rs == null) return;

                DBRefiner = rs.DBData;
                RefinerData = rs.SetData;
                Refresh(false);
            });

        }

        /// <summary>
        /// Opens the coin report view for the tapped row; blank padding rows are passed through as
        /// well.
        /// </summary>
        public void SelectItem(UICoinReport rep)
        {
            CoinReportHomeVM.Show(this, rep);
        }
    }
}
