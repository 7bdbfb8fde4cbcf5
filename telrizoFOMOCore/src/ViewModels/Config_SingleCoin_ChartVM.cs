/*
 * Lets the user choose a base and an exchange for a single-coin chart and returns them as a
 * Result. Show is the entry point: it loads the base list into the shared StaticBase, which
 * PickBasesCommand later reads. It then awaits the navigation and passes the returned Result to
 * the caller's callback. Prepare copies the incoming values into the displayed properties. Each
 * pick command opens a single-choice editor, and DoneCommand closes with whatever is currently
 * shown.
 */
using telrizo.FOMO.Core;
using telrizo.FOMO.Core.UIModels;
using telrizo.FOMO.DTO;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace telrizo.FOMO.Core.ViewModels {
    public class Config_SingleCoin_ChartVM : _BaseViewVM<Config_SingleCoin_ChartVM.Result, Config_SingleCoin_ChartVM.Result> {

        /// <summary>
        /// Serves as both the navigation parameter and the returned value.
        /// </summary>
        public class Result {
            public string Base { set; get; }
            public string Exch { set; get; }
        }

        public Config_SingleCoin_ChartVM(IMvxNavigationService navigationService) : base(navigationService) {
        }

        /// <summary>
        /// Because this is async void, the caller regains control at the first await and gets the
        /// result only through returnAction. The caller's IsLoading stays true until the navigation
        /// returns.
        /// </summary>
        internal static async void Show(_IBaseVM from, Result param, Action<Result> returnAction) {
            from.IsLoading = true;

            StaticBase = DalsaVikDataServices.GetBases();

            var result = await from.NavTo<Config_SingleCoin_ChartVM, Result, Result>(param);
            from.IsLoading = false;
            returnAction?.Invoke(result);
        }


        string _currentBases = "..."; public string CurrentBases { get { return _currentBases; } set { SetProperty(ref _currentBases, value); } }
        string _currentExchs = "..."; public string CurrentExchs { get { return _currentExchs; } set { SetProperty(ref _currentExchs, value); } }

        public override void Prepare(Result parameter) {
            CurrentBases = parameter.Base;
            CurrentExchs = parameter.Exch;
        }

        /// <summary>
        /// Each read of this property builds a new command. The picker offers the ExchDic display
        /// names, and the chosen name is stored as its code, so picking "Bitfinex" sets
        /// CurrentExchs to "BITFINEX". A cancelled pick or an unknown title keeps the current
        /// value.
        /// </summary>
        public virtual IMvxCommand PickExchsCommand => new MvxCommand(async () => {
            var chkd = await GetNav().Navigate<Editor_ChoiceSingleVM, RefinerItemData[], RefinerItemData>
                                                              (ExchDic.Keys.Select(p => new RefinerItemData(p)).ToArray()
                                        /*NOT CACHE LAST CHOICE TO KEEP THE CONFIG TITLE*/);
            if (chkd?.Title != null && ExchDic.ContainsKey(chkd.Title)) { CurrentExchs = ExchDic[chkd.Title]; }
        });

        /// <summary>
        /// Keys are the names shown in the picker; values are the codes held in CurrentExchs and
        /// returned in Result.Exch.
        /// </summary>
        public static readonly Dictionary<string, string> ExchDic = new Dictionary<string, string> {
            {"Binance", "BINANCE" },
            {"Bitfinex" ,"BITFINEX"},
            {"bitFlyer","BITFLYER"},
            {"Bithumb","BITHUMB"},
            {"BitMEX","BITMEX"},
            {"Bitso","BITSO"},
            {"Bitstamp","BITSTAMP"},
            {"Bittrex","BITTREX"},
            {"BTCYou","BTCYOU"},
            {"BX.in.th","BXTH"},
            {"CEX.IO","CEXIO"},
            {"Coinbase","COINBASE"},
            {"Coinfloor","COINFLOOR"},
            {"FoxBit","FOXBIT"},
            {"Gemini","GEMINI"},
            {"Gocio","GOCIO"},
            {"HitBTC","HITBTC"},
            {"itBit","ITBIT"},
            {"Korbit","KORBIT"},
            {"Kraken","KRAKEN"},
            {"Mercado","MERCADO"},
            {"Okcoin","OKCOIN"},
            {"Poloniex","POLONIEX"},
            {"The Rock Trading","THEROCKTRADING"},
            {"WEX","WEX"},
            {"Xcoin","XCOIN"},
        };


        /// <summary>
        /// Shared by every instance and assigned only in Show, so PickBasesCommand depends on Show
        /// having run first.
        /// </summary>
        static HashSet<string> StaticBase;
        public virtual IMvxCommand PickBasesCommand => new MvxCommand(async () => {
            var chkd = await GetNav().Navigate<Editor_ChoiceSingleVM, RefinerItemData[], RefinerItemData>
                                                              (StaticBase.Select(p => new RefinerItemData(p)).ToArray()
                                        /*NOT CACHE LAST CHOICE TO KEEP THE CONFIG TITLE*/);
            // Like the exchange pick, a cancelled pick leaves the current base unchanged.
            CurrentBases = chkd?.Title ?? CurrentBases;
        });

        /// <summary>
        /// If nothing was picked, these are still the values copied in by Prepare.
        /// </summary>
        public virtual IMvxCommand DoneCommand => new MvxCommand(() => {
            NavigationService.Close(this, new Result { Base = CurrentBases, Exch = CurrentExchs });
        });

    }
}
