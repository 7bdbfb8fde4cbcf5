/*
 * Shows the summary list of reports in a swipe-to-refresh list inside the main screen. Init loads
 * a Sub_SummaryVM with the parent HomeVM and listens for its refresh notices. OnCreateView builds
 * the RecyclerView in code, attaches an adapter and wires both swipe and long-press to a forced
 * refresh. When a refresh ends, the adapter receives VM.Reports and the spinner stops, so refresh
 * completion relies on OnCreateView having run.
 */
using telrizo.FOMO.Core;

using System;

using Android.Animation;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Content.Res;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using telrizo.FOMO.Core.DTO;
using telrizo.FOMO.Core.Services;
using telrizo.FOMO.Core.UIModels;
using telrizo.FOMO.Core.ViewModels;
using PelneVan.DB;
using Newtonsoft.Json;
using ModernHttpClient;
using Xamarin.Essentials;

using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Commands;

using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

using Android.Support.V4.App;

using Android.Support.V4.Widget;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.RecyclerView;

using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace telrizo.FOMO.Droid.Views
{
    [MvxFragmentPresentation(ViewModelType = typeof(Sub_SummaryVM))]
    public class SubViewSummary : MvxFragment
    {
        Sub_SummaryVM VM;
        SwipeRefreshLayout _swipeRefresh;
        RecyclerView RV;
        ReportAdap mAdapter;

        public SubViewSummary()
        {
        }

        public SubViewSummary Init(HomeVM parentVM)
        {
            // The parent HomeVM is passed as the view model's parameter.
            VM = (Sub_SummaryVM)Mvx.Resolve<IMvxViewModelLoader>()
            .LoadViewModel(
                new MvxViewModelRequest(typeof(Sub_SummaryVM)),
                parentVM, null
            );


            ViewModel = VM;

            // When start is false the adapter gets VM.Reports and the spinner stops; a true value
            // does nothing here. The work goes through DoInUIThread because it changes views.
            VM.StartRefreshData += (start) => CoreApp.DoInUIThread(() =>
            {
                if (!start)
                {
                    mAdapter.ChangeData(VM.Reports);
                    _swipeRefresh.Refreshing = false;
                }
            });

            return this;
        }



        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {


            base.OnCreateView(inflater, container, savedInstanceState);

            var frame_parent = this.BindingInflate(Resource.Layout.Sub_Summary, null);

            var percentL = frame_parent.FindViewById<ProgressBar>(Resource.Id.percentLoading);
            // Indeterminate mode overrides the 50% progress just set, showing an open-ended
            // spinner.
            percentL.Progress = 50;
            percentL.Indeterminate = true;

             var fetchListTxt = frame_parent.FindViewById<TextView>(Resource.Id.listFetchTxt);

            // A long press on the fetch text forces the same refresh as a swipe.
            fetchListTxt.LongClick += (s, a) =>
            {
                VM.Refresh(true);
            };

            _swipeRefresh = frame_parent.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeRefreshLayout);
            // The pull must travel 300 dp, converted to pixels, before a refresh fires.
            _swipeRefresh.SetDistanceToTriggerSync(Extensions.DpToPixel(300));

            _swipeRefresh.Refresh += (s, e) => { VM.Refresh(true); };


            // The list is created in code rather than inflated, then placed inside the refresh
            // layout below.
            RV = new RecyclerView(this.Activity);

            RV.SetBackgroundColor(Android.Graphics.Color.Black);

            ((Android.Support.V7.Widget.SimpleItemAnimator)RV.GetItemAnimator()).SupportsChangeAnimations = true;
            // The list fills the refresh layout.
            _swipeRefresh.AddView(RV, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

            var l = new Android.Support.V7.Widget.LinearLayoutManager(this.Activity);

            RV.SetLayoutManager(l);
            // Item taps go straight to VM.SelectItem.
            mAdapter = new ReportAdap((clickedItem) =>
            {
                VM.SelectItem(clickedItem);
            });
            RV.SetAdapter(mAdapter);

            // Returns the inflated root, which now holds the refresh layout and the list.
            return frame_parent;
        }






    }
}
