/*
 * Entry screen that, 50 ms after it is constructed, navigates to HomeVM on the UI thread.
 */
namespace telrizo.FOMO.Core.ViewModels
{
    using MvvmCross.Navigation;
    using System.Threading.Tasks;
    public class HomeAltVM : _BaseViewVM
    {
        public HomeAltVM(IMvxNavigationService navigationService) : base(navigationService)
        {
            DoItSlow();
        }

        private async void DoItSlow()
        {
            // DoItSlow is called from the constructor and not awaited, so this delay makes the
            // navigation start after the constructor has returned.
            await Task.Delay(50); // delayed process. Do not remove!

            CoreApp.DoInUIThread(() =>
            {
                NavTo<HomeVM>();
            });
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();
        }

    }


}
