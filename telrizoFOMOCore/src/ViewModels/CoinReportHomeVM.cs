/*
 * Detail screen for one coin report. The static Show helper ignores null or blank reports and
 * otherwise navigates here with the report's detail. Prepare keeps that detail and uses its
 * MarketC as the title.
 */
using telrizo.FOMO.Core;
using telrizo.FOMO.Core.ViewModels;
using telrizo.FOMO.Core.UIModels;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace telrizo.FOMO.Core.ViewModels {
    public class CoinReportHomeVM : _BaseViewVM<UICoinReportDetailed> {


        bool _ilm; // IsLoadingMini
        public UICoinReportDetailed Parameter;
        /// <summary>
        /// Unlike SetProperty, this setter raises the change notification even when the value is
        /// unchanged.
        /// </summary>
        public bool IsLoadingMini { get { return _ilm; } set { _ilm = value; RaisePropertyChanged(() => IsLoadingMini); } }

        public CoinReportHomeVM(IMvxNavigationService navigationService) : base(navigationService) {
            IsLoading = false;
        }

        public static void Show(_IBaseVM from, UICoinReport rep) {
            if (rep == null || rep.IsBlank) { return; }
            from.NavTo<CoinReportHomeVM, UICoinReportDetailed>(rep.GetDetail());
        }


        string _title; public string Title { get { return _title; } set { SetProperty(ref _title, value); } }

        public override void Prepare(UICoinReportDetailed parameter) {
            Parameter = parameter;
            Title = parameter.MarketC;
        }

    }
}
