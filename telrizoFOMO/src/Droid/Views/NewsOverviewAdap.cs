/*
 * Shows a list of news items in a RecyclerView, one card per item with an image and two text lines
 * over dark gradient strips. The owner passes a selection callback to the adapter, which hands it
 * to every view holder it creates. A tap on a card's image invokes that callback with the item the
 * holder last bound. ChangeData stores the new list and its count, then asks for a full redraw on
 * the UI thread.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Com.Bumptech.Glide;
using Com.Bumptech.Glide.Request;
using telrizo.FOMO.Core;
using telrizo.FOMO.Core.UIModels;

namespace telrizo.FOMO.Droid.Views
{
    public class NewsOverviewAdap : RecyclerView.Adapter
    {
        Action<UINewsOverviewItem> Select;
        List<UINewsOverviewItem> Collection;
        /// <summary>
        /// Item count cached by ChangeData; it stays 0 until then, so no holder is bound while
        /// Collection is still null.
        /// </summary>
        int _count = 0;

        public NewsOverviewAdap(Action<UINewsOverviewItem> select)
        {
            Select = select;
        }

        public override int ItemCount => _count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            (holder as NewsOverviewViewHolder).Bind(Collection[position]);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context)
                        .Inflate(Resource.Layout.Itm_NewsOverview, parent, false);


            return new NewsOverviewViewHolder(itemView, Select);
        }

        internal void ChangeData(List<UINewsOverviewItem> collection)
        {
            // A null list gives a count of 0, so the list shows nothing instead of indexing into
            // null.
            _count = collection?.Count ?? 0;
            Collection = collection;
            CoreApp.DoInUIThread(() => NotifyDataSetChanged());
        }
    }

    public class NewsOverviewViewHolder : RecyclerView.ViewHolder
    {
        public ImageView img1;
        public TextView title, title1;
        /// <summary>
        /// Colour values for the gradients (black at 75%, 50% and 30% opacity, and transparent),
        /// computed once and shared by all holders.
        /// </summary>
        static int black7 = Color.Black.ColorWithAlpha(0.75f).ToArgb();
        static int black5 = Color.Black.ColorWithAlpha(0.5f).ToArgb();
        static int black3 = Color.Black.ColorWithAlpha(0.3f).ToArgb();
        static int tran = Color.Transparent.ToArgb();

        public UINewsOverviewItem CurData;

        public NewsOverviewViewHolder(View itemView, Action<UINewsOverviewItem> select) : base(itemView)
        {
            img1 = itemView.FindViewById<ImageView>(Resource.Id.img_1);
            img1.SetScaleType(ImageView.ScaleType.FitCenter);
            // CurData is read at tap time, so a recycled holder reports the item it shows now, not
            // the first one it bound.
            img1.Click += (s, a) => { select.Invoke(CurData); };

            title = itemView.FindViewById<TextView>(Resource.Id.txt_head);
            title1 = itemView.FindViewById<TextView>(Resource.Id.txt_2);

            var gradh1 = itemView.FindViewById<View>(Resource.Id.grad_h1);
            var gradh2 = itemView.FindViewById<View>(Resource.Id.grad_h2);

            // Each strip fades from 75% black through 50% to transparent, and the two run in
            // opposite directions.
            gradh1.Background = new GradientDrawable(GradientDrawable.Orientation.TopBottom, new int[] { black7, black5, tran });
            gradh2.Background = new GradientDrawable(GradientDrawable.Orientation.BottomTop, new int[] { black7, black5, tran });
        }


        internal void Bind(UINewsOverviewItem dat)
        {
            CurData = dat;

            // Glide loads Img1 asynchronously and applies a centre-crop transform, so the picture
            // fills the view.
            Glide.With(Android.App.Application.Context)
            .Load(dat.Img1)
            .Apply(RequestOptions.CenterCropTransform())
            .Into(img1);

            title.Text = dat.Title;
            title1.Text = dat.Title1;
        }
    }
}
