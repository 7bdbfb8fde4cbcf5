/*
 * Fills the hints list on HomeVM from the EditorSignals table of the local SQLite database. A
 * static cache lets a new instance show the previous list at once. LoadDatas then reloads,
 * publishes the result as the new cache and calls DoneLoading, with loading flags set on the
 * parent HomeVM.
 */
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using telrizo.FOMO.Core.DB;
using MvvmCross.Commands;
using Central_API.DTO;
using telrizo.FOMO.Core.UIModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using PelneVan.DB;

namespace telrizo.FOMO.Core.ViewModels
{
    public class Sub_HintsVM : _BaseSubViewVM<HomeVM>
    {
        public new HomeVM ParentVM
        {
            get
            {
                return base.ParentVM as HomeVM;
            }
        }
        /// <summary>
        /// Shared by all instances; it holds whichever collection LoadDatas last published.
        /// </summary>
        private static ObservableCollection<UISignalListItem> Cache { get; set; }
        ObservableCollection<UISignalListItem> _d = new ObservableCollection<UISignalListItem>();
        public ObservableCollection<UISignalListItem> Signals
        {
            get { return this._d; }
            set
            {
                this._d = value;
                // Raises PropertyChanged when the whole collection is replaced; changes inside the
                // collection are reported by ObservableCollection itself.
                RaisePropertyChanged(() => Signals);
            }
        }

        public override void Prepare(HomeVM parameter)
        {
            base.Prepare(parameter);
            LoadDatas(false);
        }
        public System.Action DoneLoading;
        public async void LoadDatas(bool ignoreCache)
        {
            if (!ignoreCache && Cache != null)
            {
                Signals = Cache;
            }
            // The full loading state appears only when there is nothing to show, e.g. on a first
            // run with no cache.
            ParentVM.IsLoading = Signals?.Count == 0;
            ParentVM.IsLoadingMini = true;

            int c = 0;
            // With ignoreCache set, the count is skipped and c stays 0, so the 200 ms wait below
            // always runs.
            if (!ignoreCache)
                await Task.Run(() =>
                {
                    BaseDBContext_SQLite<DBCtx>.Process(db => { c = db.EditorSignals.Count(); });
                });
            // The single | evaluates both operands; on bools the result is the same as with ||.
            if (c == 0 | ignoreCache) await Task.Delay(200);

            BaseDBContext_SQLite<DBCtx>.Process(db =>
            {
                List<DB.DBEditorSignal> Model = db.EditorSignals.ToList();
                // The parameters are named in swapped order, so x.CompareTo(y) sorts newest first:
                // rows created at 10:00 and 09:00 come out 10:00, then 09:00.
                Model.Sort(delegate (DB.DBEditorSignal y, DB.DBEditorSignal x)
                {
                    return x.CreatedOn.CompareTo(y.CreatedOn);
                });

                // Clears and refills the existing collection in place; if it is the cached one,
                // every instance sharing it sees the change.
                Signals.Clear();
                foreach (DB.DBEditorSignal dbEditor in Model)
                {
                    Signals.Add(new UISignalListItem(dbEditor));
                }

                // Signals is then set to the fixed list from sampleSignals, and that list is what
                // gets cached below.
                this.Signals = sampleSignals();
            });
            ParentVM.IsLoading = ParentVM.IsLoadingMini = false;
            Cache = Signals;
            this.DoneLoading?.Invoke();
        }

        public MvxCommand<UISignalListItem> ItemSelected
        {
            get
            {
                return new MvxCommand<UISignalListItem>((UISignalListItem article) =>
                {
                });
            }
        }

        private ObservableCollection<UISignalListItem> sampleSignals()
        {
            return new ObservableCollection<UISignalListItem>()
            {
                new UISignalListItem() { CoinName = "VIB", Time = System.DateTime.UtcNow, Body = "Bittrex/Binance\n\nBUY : 0.00001700\n\nShort Term Targets: 0.00001785\n\nMiddle Term Targets: 0.00001785\n\nLong Term Targets: 0.00001785\n\nStop Loss: 0.00001480" },
                new UISignalListItem() { CoinName = "ADA", Time = System.DateTime.UtcNow, Body = "Bittrex\n\nBUY : 01700\n\nShort Term Targets: 01785\n\nMiddle Term Targets: 01785\n\nLong Term Targets: 01785\n\nStop Loss: 1800" },
                new UISignalListItem() { CoinName = "POLY", Time = System.DateTime.UtcNow, Body = "Bittrex\n\nBUY : 6000\n\nShort Term Targets: 01785\n\nMiddle Term Targets: 01785\n\nLong Term Targets: 01785\n\nStop Loss: 4900" },
                new UISignalListItem() { CoinName = "ENG", Time = System.DateTime.UtcNow, Body = "Bittrex/Binance\n\nBUY : 6000\n\nShort Term Targets: 01785\n\nMiddle Term Targets: 01785\n\nLong Term Targets: 01785\n\nStop Loss: 0.0026" }
            };
        }

    }
}
