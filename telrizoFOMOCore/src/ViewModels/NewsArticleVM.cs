/*
 * Shows a single news article. Prepare passes the item to LoadDatas, which waits until the view
 * has attached its Loaded callback and then hands it the article's permalink. The back command
 * returns to the category list.
 */
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using telrizo.FOMO.Core.DB;
using MvvmCross.Commands;
using System;
using telrizo.FOMO.Core.UIModels;
using telrizo.FOMO.DTO;
using System.Threading.Tasks;

namespace telrizo.FOMO.Core.ViewModels
{
    public class NewsArticleVM : _BaseViewVM<UINewsItem>
    {
        public NewsArticleVM(IMvxNavigationService navigationService) : base(navigationService)
        {
            IsLoading = false;
        }
        public System.Action<string> Loaded;
        public override void Prepare(UINewsItem parameter)
        {
            LoadDatas(parameter);
        }
        private async void LoadDatas(UINewsItem art)
        {
            this.IsLoading = true;
            // Polls every 50 ms because Prepare can run before the view sets Loaded; the loop has
            // no timeout.
            while (this.Loaded == null)
            {
                await Task.Delay(50);
            }
            this.Loaded?.Invoke(art.Permalink);

            this.IsLoading = false;
        }

        public IMvxCommand GoBackCommand
        {
            get
            {
                return new MvxCommand(
                    () =>
                    {
                        this.NavTo<NewsSingleCategoryVM>();
                    }
                );
            }
        }
    }
}
