/*
 * Lists the events of one calendar category. Prepare sets the title and starts the load, which
 * fills Collection from the category. The load then waits for the view to attach Loaded before
 * calling it. SelectItem passes an event's Source to OpenLink only when that Source is non-empty.
 */
using telrizo.FOMO.DTO;
using MvvmCross.Navigation;
using System;
using System.Threading.Tasks;

namespace telrizo.FOMO.Core.ViewModels
{
    public class CoinMarketCalCateVM : _BaseViewVM<UICoinMarketCalCate>
    {
        string _title; public string Title { get { return _title; } set { SetProperty(ref _title, value); } }

        public Action Loaded;
        public Action<string> OpenLink;

        public CMCEvent[] Collection = new CMCEvent[0];

        public CoinMarketCalCateVM(IMvxNavigationService navigationService) : base(navigationService)
        {
            IsLoading = false;
        }

        public override void Prepare(UICoinMarketCalCate parameter)
        {
            Title = parameter?.Title ?? "...";
            LoadDatas(parameter);
        }

        async void LoadDatas(UICoinMarketCalCate cate)
        {
            IsLoading = true;
            Collection = cate?.GetEvents() ?? new CMCEvent[0];
            // Polls every 50 ms until the view sets Loaded, so the callback is not skipped when
            // the data is ready before the view has hooked in.
            while (Loaded == null) { await Task.Delay(50); }
            Loaded();
            IsLoading = false;
        }

        public void SelectItem(CMCEvent selected)
        {
            if (string.IsNullOrEmpty(selected?.Source)) { return; }
            OpenLink?.Invoke(selected?.Source);
        }

    }
}
