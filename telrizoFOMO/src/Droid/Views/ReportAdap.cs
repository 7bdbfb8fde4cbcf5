/*
 * Shows coin reports in a RecyclerView. Each row holds a title and three point/price pairs,
 * labelled M5, H1 and D1, each with its own background colour. The adapter wraps its click
 * callback in a lambda that reads the field at tap time and skips it when null. Each holder calls
 * that lambda with the report it last bound. ChangeData swaps in the list, caches its count and
 * requests a full redraw on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using telrizo.FOMO.Core;
using telrizo.FOMO.Core.UIModels;
using telrizo.FOMO.Droid.Helpers;

namespace telrizo.FOMO.Droid.Views
{
    public class ReportAdap : RecyclerView.Adapter
    {
        private Action<UICoinReport> Click;
        List<UICoinReport> Reports;
        /// <summary>
        /// Cached count: 0 until ChangeData runs, and 0 again whenever ChangeData receives null.
        /// </summary>
        int _count = 0;

        public ReportAdap(Action<UICoinReport> click)
        {
            Click = click;
        }

        public override int ItemCount => _count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as ReportViewHolder).Bind(Reports[position]);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context)
                        .Inflate(Resource.Layout.Itm_CoinReport, parent, false);


            return new ReportViewHolder(itemView, (clickedItem) =>
            {
                this.Click?.Invoke(clickedItem);
            });
        }

        internal void ChangeData(List<UICoinReport> reports)
        {
            // LINQ Count() on a List returns its Count, and a null list yields 0.
            _count = reports?.Count() ?? 0;
            Reports = reports;
            CoreApp.DoInUIThread(() => NotifyDataSetChanged());
        }
    }

    public class ReportViewHolder : RecyclerView.ViewHolder
    {
        public View Parent;
        public TextView Title, M5Point, M5Pri, H1Point, H1Pri, D1Point, D1Pri;
        Action<UICoinReport> Click;
        public UICoinReport CurData;

        public ReportViewHolder(View itemView, Action<UICoinReport> click) : base(itemView)
        {
            Click = click;
            Parent = itemView.FindViewById<View>(Resource.Id.relpare);
            // The whole row is the tap target. CurData is read on each tap, so a recycled row
            // reports the report it shows now.
            Parent.Click += (s, a) =>
            {
                Click?.Invoke(CurData);
            };
            Title = itemView.FindViewById<TextView>(Resource.Id.txt_head);
            M5Point = itemView.FindViewById<TextView>(Resource.Id.txt_m5point);
            M5Pri = itemView.FindViewById<TextView>(Resource.Id.txt_m5pri);
            H1Point = itemView.FindViewById<TextView>(Resource.Id.txt_h1point);
            H1Pri = itemView.FindViewById<TextView>(Resource.Id.txt_h1pri);
            D1Point = itemView.FindViewById<TextView>(Resource.Id.txt_d1point);
            D1Pri = itemView.FindViewById<TextView>(Resource.Id.txt_d1pri);
        }

        internal void Bind(UICoinReport dat)
        {
            CurData = dat;
            Title.Text = dat.Title;
            M5Point.Text = dat.M5Point;
            M5Pri.Text = dat.M5Pri;
            H1Point.Text = dat.H1Point;
            H1Pri.Text = dat.H1Pri;
            D1Point.Text = dat.D1Point;
            D1Pri.Text = dat.D1Pri;

            // Each colour string goes through MvxStringToColorValueConverter.Convert. The row
            // background uses ColorMain, and each price cell uses its own interval's colour.
            Parent.SetBackgroundColor(MvxStringToColorValueConverter.Convert(dat.ColorMain));
            M5Pri.SetBackgroundColor(MvxStringToColorValueConverter.Convert(dat.ColorM5));
            H1Pri.SetBackgroundColor(MvxStringToColorValueConverter.Convert(dat.ColorH1));
            D1Pri.SetBackgroundColor(MvxStringToColorValueConverter.Convert(dat.ColorD1));
        }
    }
}
