/*
 * Builds the signal report page shown inside HomeVM as one HTML string. LoadDatas first shows the
 * cached HTML, builds the shared filter data on its first run, optionally pulls fresh reports,
 * then filters them, trims them to ten, renders them with GetReportHtmlString and caches the
 * result. New reports come in through Insert, and the filter command replaces the static refiner
 * data. Both rerun LoadDatas without pulling and then raise OnInserted or OnFiltered. The view
 * must attach Loaded before any rendered string is delivered, and all loading flags are set on the
 * parent HomeVM.
 */
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using telrizo.FOMO.Core.DB;
using MvvmCross.Commands;
using Central_API.DTO;
using telrizo.FOMO.Core.UIModels;
using telrizo.FOMO.Core.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using telrizo.FOMO.DTO;
using telrizo.FOMO.Core.DTO;
using Xamarin.Essentials;

namespace telrizo.FOMO.Core.ViewModels
{
    public class Sub_FrameSignalsVM : _BaseSubViewVM<HomeVM>
    {
        public new HomeVM ParentVM
        {
            get
            {
                return base.ParentVM as HomeVM;
            }
        }
        public bool IsActive;

        /// <summary>
        /// Set in Prepare and cleared in ViewDestroy, so it is null when no signals view is live.
        /// </summary>
        public static Sub_FrameSignalsVM Singleton;
        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);
            Singleton = null;
        }

        //  Begin

        public System.Collections.Generic.List<FrameReportHtml> ALL_HTMLS = new System.Collections.Generic.List<FrameReportHtml>();
        /// <summary>
        /// Holds the last rendered page even when Loaded is not invoked, so OnInserted and
        /// OnFiltered handlers can read it.
        /// </summary>
        public string CurrentHtmlString;

        public System.Action<string> Loaded;

        public System.Action OnInserted;
        public System.Action OnFiltered;

        /// <summary>
        /// Static, so the chosen filter outlives this instance and applies to the next one as well.
        /// </summary>
        public static DBRefinerSet DBRefiner;
        public static RefinerSetContentData_SumSignal_v1 RefinerData;

        public Sub_FrameSignalsVM()
        {
        }

        public override async void Prepare(HomeVM parameter)
        {
            Singleton = this;
            base.Prepare(parameter);
            // The catch resets the mini indicator, which a failed LoadDatas would otherwise leave
            // on.
            try { await LoadDatas(true, false); }
            catch (Exception ex) { ParentVM.IsLoadingMini = false; CoreApp.doCatch(ex); }
        }
        /// <summary>
        /// pullNew fetches reports from the back end. test skips filtering.
        /// </summary>
        public async System.Threading.Tasks.Task LoadDatas(bool pullNew, bool test = false)
        {
            ParentVM.IsLoadingMini = true;
            await Task.Delay(50);

            // Shows the HTML cached by an earlier run right away, before any network work, so the
            // page is not blank while fresh data loads.
            MsgPackCacher.TryRetrieve("Sub_FrameSignalsVM.CurrentHtmlString", out this.CurrentHtmlString);
            if (!string.IsNullOrEmpty(this.CurrentHtmlString))
            {
                CoreApp.DoInUIThread(() =>
                {
                    this.Loaded?.Invoke(this.CurrentHtmlString);
                });
            }

            // RefinerData is null only on the first load in the process; that load builds it and
            // skips filtering.
            var firstLoad = RefinerData == null;
            if (RefinerData == null)
            {
                var botDs = await BackEndServices.GetSignalConfigs();
                var baseCs = new System.Collections.Generic.HashSet<string>();
                var exchs = new System.Collections.Generic.HashSet<string>();
                var frames = new System.Collections.Generic.HashSet<string>();
                var markCs = new System.Collections.Generic.HashSet<string>();

                await Task.Run(() =>
                {
                    // The sets created above are replaced by the ones these calls return.
                    baseCs = DalsaVikDataServices.GetBases();
                    exchs = DalsaVikDataServices.GetExchs();
                    frames = BackEndServices.GetFrames();
                    markCs = DalsaVikDataServices.GetMarks();
                });

                // Each bot config becomes an item built from its ID, its name and true, and every
                // other set becomes one item per string.
                RefinerData = new RefinerSetContentData_SumSignal_v1(false,
                    botDs.Select(p => new UIModels.RefinerItemData(p.Id, p.Name, true)).ToArray(),
                    markCs.Select(p => new UIModels.RefinerItemData(p)).ToArray(),
                    baseCs.Select(p => new UIModels.RefinerItemData(p)).ToArray(),
                    exchs.Select(p => new UIModels.RefinerItemData(p)).ToArray(),
                    frames.Select(p => new UIModels.RefinerItemData(p)).ToArray());
            }
            // The full loading state ends once filter data exists, before any report fetch.
            ParentVM.IsLoading = false;

            if (pullNew)
            {
                this.ALL_HTMLS = await BackEndServices.GetReportHtml();
            }

            var results = this.ALL_HTMLS;
            // Filtering runs whenever there are reports, so a widened filter also resets the
            // children an earlier filter narrowed.
            if (!test && !firstLoad && ALL_HTMLS.Count > 0)
                {
                    results = (await FrameReportHtml.ApplyFilter(RefinerData, null, this.ALL_HTMLS));
                }

            // Only the first ten results are rendered, e.g. 25 filtered reports still give a
            // ten-report page.
            results = results.Take(10).ToList();
            var reportStr = GetReportHtmlString(results);
            while (this.Loaded == null)
            {
                await Task.Delay(30);
            }
            // Each "╚" in the rendered HTML becomes a double quote, and a null string becomes
            // empty.
            this.CurrentHtmlString = reportStr?.Replace("╚", "\"")??"";
            if (!string.IsNullOrEmpty(this.CurrentHtmlString))
            {
                // An empty page is never cached, so it cannot overwrite the last stored one.
                MsgPackCacher.TryStore("Sub_FrameSignalsVM.CurrentHtmlString", this.CurrentHtmlString);
            }
            // Loaded receives the new page only when reports were pulled; local reruns leave
            // delivery to the OnInserted or OnFiltered handlers.
            if (pullNew)
            {
                CoreApp.DoInUIThread(() =>
                {
                    this.Loaded?.Invoke(this.CurrentHtmlString);
                });
            }

            ParentVM.IsLoadingMini = false;
        }

        /// <summary>
        /// Wraps each report's own HTML between the shared style, body-start and body-end strings;
        /// an empty list yields just the wrapper.
        /// </summary>
        public static string GetReportHtmlString(System.Collections.Generic.List<FrameReportHtml> htmls)
        {
            string str = Html.PushReportStyle + Html.PushReportBodyStart;
            foreach (var h in htmls)
            {
                str += h.ToHtml();
            }
            str += Html.PushReportBodyEnd;
            return str;
        }
        internal async void Insert(System.Collections.Generic.IEnumerable<FrameReportHtml> newItems)
        {
            // New reports go in at the front so they come first and survive the ten-item cut.
            ALL_HTMLS.InsertRange(0, newItems);
            await LoadDatas(false, false);
            if (OnInserted != null) this.OnInserted();
        }
        /// <summary>
        /// A report that fails to convert shows a toast and is skipped, while the rest are still
        /// inserted. The call below resolves to the IEnumerable overload, since res is a List of
        /// FrameReportHtml.
        /// </summary>
        internal void Insert(System.Collections.Generic.List<DBFrameReport> dbItems)
        {
            System.Collections.Generic.List<FrameReportHtml> res = new System.Collections.Generic.List<FrameReportHtml>();
            foreach (var p in dbItems)
            {
                try
                {
                    res.Add(new FrameReportHtml(p.ToDTO()));
                }
                catch (Exception e)
                {
                    CoreApp.DoToastNoti(e);
                }
            }
            this.Insert(res);
        }

        public virtual IMvxCommand OpenFilterCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    Config_ViewDataRefinerVM.Show(this, new Config_ViewDataRefinerVM.Data()
                    {
                        Purpose = RefinerPurposes.Signals,
                        DBData = DBRefiner,
                        SetData = RefinerData
                    }, async (rs) =>
                    {
                        // A null result means the dialog was cancelled, and the filter stays
                        // unchanged.
                        if (rs == null)
                        {
                            return;
                        }
                        else
                        {
                            DBRefiner = rs.DBData;
                            RefinerData = rs.SetData;
                            // The new data is stored either way, but the reload and OnFiltered run
                            // only when it has values.
                            if (RefinerData != null && RefinerData.HasValues)
                            {
                                await this.LoadDatas(false, false);
                                CoreApp.DoInUIThread(() =>
                                {
                                    if (OnFiltered != null) this.OnFiltered();
                                });
                            }
                        }
                    });
                }
            );
            }
        }
        //End
    }
}
