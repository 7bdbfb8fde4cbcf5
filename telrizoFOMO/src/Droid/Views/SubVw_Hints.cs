/*
 * Shows a tabbed hints screen in which three buttons switch a child fragment inside fra_cont
 * between analysis, signals and videos views. Click removes the previous child fragment and clears
 * the previous button's highlight. It then awaits the new fragment's Init with the parent view
 * model, highlights the chosen button and commits a Replace. lastButtId, lastButt and lastFragment
 * carry the current tab between calls, and the first tab opens by itself once the view model is
 * set.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using telrizo.FOMO.Core;
using telrizo.FOMO.Core.ViewModels;
using telrizo.FOMO.Droid.Helpers;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Newtonsoft.Json;

namespace telrizo.FOMO.Droid.Views
{
    [MvxFragmentPresentation(ViewModelType = typeof(Sub_HintsVM))]
    public class SubVw_Hints : MvvmCross.Droid.Support.V4.MvxFragment
    {
        Sub_HintsVM VM;
        _IBaseVM ParentVM;
        Android.Graphics.Color accent = new Android.Graphics.Color(ContextCompat.GetColor(Application.Context, Resource.Color.accent));
        Button butt_anal, butt_hints, butt_vids;
        Button lastButt = null;
        /// <summary>
        /// Starts at 0, which no resource id equals, so the first Click always goes ahead.
        /// </summary>
        int lastButtId = 0;
        MvvmCross.Droid.Support.V4.MvxFragment lastFragment;

        public SubVw_Hints Init(_IBaseVM parentVM)
        {
            VM = (Sub_HintsVM)MvvmCross.Mvx.Resolve<MvvmCross.ViewModels.IMvxViewModelLoader>()
                .LoadViewModel<HomeVM>(new MvvmCross.ViewModels.MvxViewModelRequest(typeof(Sub_HintsVM)), parentVM as HomeVM, null)
                ;
            ParentVM = parentVM;

            ViewModel = VM;

            return this;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.Sub_Hints, null);

            butt_anal = view.FindViewById<Button>(Resource.Id.butt_anal);
            butt_hints = view.FindViewById<Button>(Resource.Id.butt_hints);
            butt_vids = view.FindViewById<Button>(Resource.Id.butt_vids);

            butt_anal.Click += (a, d) => { Click(Resource.Id.butt_anal); };
            butt_hints.Click += (a, d) => { Click(Resource.Id.butt_hints); };
            butt_vids.Click += (a, d) => { Click(Resource.Id.butt_vids); };

            return view;
        }

        public async override void OnViewModelSet()
        {
            base.OnViewModelSet();
            // Click uses the buttons that OnCreateView assigns, so the first tab is opened after a
            // short delay rather than at once.
            await Task.Delay(200);
            Click(Resource.Id.butt_anal);
        }

        private async void Click(int buttId)
        {
            // Tapping the tab that is already shown does nothing.
            if (buttId == lastButtId) return;
            lastButtId = buttId;

            if (lastFragment != null)
            {
                // The old fragment is removed before the new Init is awaited, so the container
                // stays empty while the next fragment loads.
                ChildFragmentManager.BeginTransaction().Remove(lastFragment).Commit();
            }
            if (lastButt != null)
            {
                lastButt.SetBackgroundColor(Color.Transparent);
            }

            switch (buttId)
            {
                case Resource.Id.butt_anal:
                    lastButt = butt_anal;
                    // Init returns an awaitable fragment, and it completes before the fragment is
                    // attached below.
                    lastFragment = await new SubVw_Hints_Anal().Init(ParentVM);
                    break;

                case Resource.Id.butt_hints:
                    lastButt = butt_hints;
                    lastFragment = await new SubVw_Hints_Signals().Init(ParentVM);
                    break;

                case Resource.Id.butt_vids:
                    lastButt = butt_vids;
                    lastFragment = await new SubVw_Hints_Videos().Init(ParentVM);
                    break;
            }

            // The selected tab gets a half-transparent white background, and the previous tab was
            // reset to transparent above.
            lastButt.SetBackgroundColor(Color.White.ColorWithAlpha(0.5f));

            if (lastFragment == null) return;
            // Exceptions from the commit go to CoreApp.doCatch rather than escaping this async
            // void method.
            try
            {
                ChildFragmentManager.BeginTransaction().Replace(Resource.Id.fra_cont, lastFragment).Commit();
            }
            catch (Exception ex)
            {
                CoreApp.doCatch(ex);
            }
        }
    }
}
