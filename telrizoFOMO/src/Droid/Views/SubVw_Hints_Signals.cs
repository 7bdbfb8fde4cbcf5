/*
 * Builds the signals sub-tab fragment. Init first awaits the static LoadData. The fetched hints
 * and the parent HomeVM then go, as a pair, to MvvmCross's loader, which creates the view model.
 * That view model becomes the fragment's ViewModel, and OnCreateView inflates a layout bound to
 * it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using telrizo.FOMO.Core.UIModels;
using telrizo.FOMO.Core.ViewModels;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace telrizo.FOMO.Droid.Views
{
    /// <summary>
    /// Signals sub-tab of the hints tab: the hints, fetched before the view model is
    /// loaded and bound as its list.
    /// </summary>
    [MvxFragmentPresentation(ViewModelType = typeof(Sub_Hints_SignalsVM))]
    public class SubVw_Hints_Signals : MvvmCross.Droid.Support.V4.MvxFragment
    {
        Sub_Hints_SignalsVM VM;

        public async Task<SubVw_Hints_Signals> Init(_IBaseVM parentVM)
        {
            // The parent shows its loading state from the start of the fetch until the view model
            // is set.
            parentVM.IsLoading = true;
            var data = await Sub_Hints_SignalsVM.LoadData();
            // If the parent is not a HomeVM, the pair holds null for it, and only the signal items
            // arrive.
            VM = (Sub_Hints_SignalsVM)Mvx.Resolve<IMvxViewModelLoader>()
                .LoadViewModel(new MvxViewModelRequest(typeof(Sub_Hints_SignalsVM)), new Pair<HomeVM, List<UISignalListItem>>(parentVM as HomeVM, data), null);
            ViewModel = VM;
            parentVM.IsLoading = false;
            return this;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // Signal rows have their own layout, Sub_SignalList, unlike the news-style sub-tabs.
            return this.BindingInflate(Resource.Layout.Sub_SignalList, null);
        }
    }
}
