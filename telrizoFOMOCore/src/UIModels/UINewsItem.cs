/*
 * Two bindable view models for the news screens. UINewsItem shows one article or one video with a
 * title, source, image and link. UINewsOverviewItem shows one news category with the title, image
 * and post id of a single preview article set through AddPreview.
 */
using telrizo.FOMO.Core.DB;
using MvvmCross.ViewModels;

namespace telrizo.FOMO.Core.UIModels
{
    public class UINewsItem : MvxViewModel
    {
        string _source;
        public string Source
        {
            get => _source;
            set { SetProperty(ref _source, value, nameof(Source)); }
        }

        string _title;
        public string Title
        {
            get => _title;
            set { SetProperty(ref _title, value, nameof(Title)); }
        }

        string _img1;
        public string Img1
        {
            get => _img1;
            set { SetProperty(ref _img1, value, nameof(Img1)); }
        }

        public bool IsVideo { get; set; }
        public string Permalink;

        DBYTVideo vid;

        public UINewsItem(DBNewsItem newsItem)
        {
            Title = newsItem.Title;
            Source = newsItem.Source;
            Img1 = newsItem.Thumb;
            Permalink = newsItem.Permalink;
        }
        /// <summary>
        /// A video gets IsVideo, a fixed source string, the high-resolution thumbnail, and a
        /// watch-page link built by appending the video Id.
        /// </summary>
        public UINewsItem(DBYTVideo newsItem)
        {
            IsVideo = true;
            Title = newsItem.Title;
            Source = "pririlia.com";
            Img1 = newsItem.Thumb_HighRes;
            Permalink = "https://www.youtube.com/watch?v=" + newsItem.Id;
        }
    }

    public class UINewsOverviewItem : MvxViewModel
    {
        string _title;
        public string Title
        {
            get => _title;
            set { SetProperty(ref _title, value, nameof(Title)); }
        }

        string _img1;
        public string Img1
        {
            get => _img1;
            set { SetProperty(ref _img1, value, nameof(Img1)); }
        }

        string _title1;
        public string Title1
        {
            get => _title1;
            set { SetProperty(ref _title1, value, nameof(Title1)); }
        }

        public int PostId;
        public DBNewsCate Cate;
        public UINewsOverviewItem(DBNewsCate cate, DBNewsCate findParent)
        {
            Cate = cate;
            // A parent category prefixes the title as "Parent/ Child"; without one, only the
            // category's own name is shown.
            if (findParent != null)
                Title = findParent.SafeName + "/ " + cate.SafeName;
            else
                Title = cate.SafeName;
        }

        /// <summary>
        /// Each call replaces the previous preview, so the last item passed is the one shown.
        /// </summary>
        internal void AddPreview(DBNewsItem dni)
        {
            Img1 = dni.Thumb;
            Title1 = dni.Title;
            PostId = dni.PostId;
        }
    }
}
