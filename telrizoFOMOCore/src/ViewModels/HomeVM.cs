/*
 * Home screen view model that clears the loading flag. It also exposes a separate IsLoadingMini
 * flag with change notification and a static nullable Purpose.
 */
namespace telrizo.FOMO.Core.ViewModels
{
    using telrizo.FOMO.Core.UIModels;
    using MvvmCross.Commands;
    using MvvmCross.Navigation;

    public class HomeVM : _BaseViewVM
    {
        /// <summary>
        /// Static, so a value set here is shared by every HomeVM and stays until changed.
        /// </summary>
        public static LocalNotifyingPurpose? Purpose;

        public bool IsLoadingMini
        {
            get => _ilm;
            set
            {
                _ilm = value;
                RaisePropertyChanged(() => IsLoadingMini);
            }
        }
        private bool _ilm = false;

        public HomeVM(IMvxNavigationService navigationService) : base(navigationService)
        {
            IsLoading = false;
        }
    }
}
