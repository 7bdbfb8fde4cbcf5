/*
 * Builds the videos sub-tab fragment. Init awaits the static LoadData. MvvmCross's loader then
 * creates the view model from a pair of the parent HomeVM and the fetched videos. That view model
 * is set as the fragment's ViewModel, so OnCreateView's bound layout shows the list.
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
    /// Videos sub-tab of the hints tab: the videos, fetched before the view model is
    /// loaded and bound as its list.
    /// </summary>
    [MvxFragmentPresentation(ViewModelType = typeof(Sub_Hints_VideosVM))]
    public class SubVw_Hints_Videos : MvvmCross.Droid.Support.V4.MvxFragment
    {
        Sub_Hints_VideosVM VM;

        public async Task<SubVw_Hints_Videos> Init(_IBaseVM parentVM)
        {
            // The parent's loading state covers the fetch and the creation of the view model.
            parentVM.IsLoading = true;
            var data = await Sub_Hints_VideosVM.LoadData();
            // If the parent is not a HomeVM, the pair holds null for it, and only the video items
            // are passed.
            VM = (Sub_Hints_VideosVM)Mvx.Resolve<IMvxViewModelLoader>()
                .LoadViewModel(new MvxViewModelRequest(typeof(Sub_Hints_VideosVM)), new Pair<HomeVM, List<UINewsItem>>(parentVM as HomeVM, data), null);
            ViewModel = VM;
            parentVM.IsLoading = false;
            return this;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The videos reuse the Sub_NewsList layout of the analysis sub-tab.
            return this.BindingInflate(Resource.Layout.Sub_NewsList, null);
        }
    }
}
