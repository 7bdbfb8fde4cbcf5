/*
 * Edits a single string. Show marks the caller as loading and navigates here with a title and the
 * starting text. When the screen closes, Show clears the loading flag and passes the returned
 * string to the callback. Done closes the screen with the current text.
 */
namespace telrizo.FOMO.Core.ViewModels
{
    using telrizo.FOMO.Core.DB;
    using telrizo.FOMO.Core.DTO;
    using PelneVan.DB;
    using MvvmCross.Commands;
    using MvvmCross.Navigation;
    using System;
    using System.Linq;

    public class Editor_StringVM : _BaseViewVM<(string title, string data), string>
    {
        public Editor_StringVM(IMvxNavigationService navigationService) : base(navigationService)
        {

        }

        /// <summary>
        /// Show is async void, so the caller carries on at once and gets the result only through
        /// returnAction.
        /// </summary>
        public static async void Show(_IBaseVM from, string title, string param, Action<string> returnAction)
        {
            from.IsLoading = true;

            // Go to Editor
            var result = await from.NavTo<Editor_StringVM, (string title, string data), string>((title, param));

            from.IsLoading = false;
            returnAction?.Invoke(result);
        }

        /// <summary>
        /// "..." is shown only until Prepare replaces both values, and a null input replaces it
        /// with null.
        /// </summary>
        private string _title = "...";
        public string Title { get => _title; set => SetProperty(ref _title, value); }

        private string _currentstring = "...";
        public string CurrentString { get => _currentstring; set => SetProperty(ref _currentstring, value); }

        public override void Prepare((string title, string data) parameter)
        {
            Title = parameter.title;
            CurrentString = parameter.data;
        }

        public virtual IMvxCommand DoneCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    this.NavigationService.Close(this, CurrentString);
                });
            }
        }

    }

}
