/*
 * Single-choice picker over RefinerItemData. Prepare turns the items into rows sorted by title and
 * keeps them in OrgChoices, while Choices holds the visible list. Each change to CurSearch runs a
 * fuzzy Levenshtein match on a background task with the fuzz threshold and replaces Choices.
 * Selecting a row closes the screen and returns that row's ID, title and checked state.
 */
namespace telrizo.FOMO.Core.ViewModels
{
    using telrizo.FOMO.Core.UIModels;
    using PelneVan.Core;
    using MvvmCross.Commands;
    using MvvmCross.Navigation;
    using MvvmCross.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;

    public class Editor_ChoiceSingleVM : _BaseViewVM<UIModels.RefinerItemData[], UIModels.RefinerItemData>
    {
        public Action DoneLoading;
        public double fuzz { get => fz; set => SetProperty(ref fz, value); }
        private double fz = 0.1;
        /// <summary>
        /// The setter stores the text and then starts a search, and it does so even when the new
        /// value equals the old one.
        /// </summary>
        public string CurSearch
        {
            get => _curs;
            set
            {
                SetProperty(ref _curs, value);
                DoSearch(CurSearch);
            }
        }
        private string _curs;

        public Editor_ChoiceSingleVM(IMvxNavigationService navigationService) : base(navigationService) { IsLoading = false; }

        public ObservableCollection<UIOptionItemCheck> OrgChoices { get; set; }
        public ObservableCollection<UIOptionItemCheck> Choices
        {
            get => _choices;
            set => SetProperty(ref _choices, value);
        }
        private ObservableCollection<UIOptionItemCheck> _choices;

        public override void Prepare(UIModels.RefinerItemData[] parameter)
        {
            List<UIOptionItemCheck> orgc = new List<UIOptionItemCheck>();
            try
            {
                // A null parameter makes the Select null and the List constructor throw. The empty
                // catch then leaves orgc as the empty list it started as, so the screen shows no
                // rows.
                orgc = new List<UIOptionItemCheck>((parameter?.Select(p => new UIOptionItemCheck(p)))!);
                orgc.Sort((UIOptionItemCheck x, UIOptionItemCheck y) => x.Title.CompareTo(y.Title));
            }
            catch
            { }

            OrgChoices = new ObservableCollection<UIOptionItemCheck>(orgc);
            // Choices is a separate collection, so filtering can replace it while OrgChoices keeps
            // every row.
            Choices = new ObservableCollection<UIOptionItemCheck>(OrgChoices);
        }

        public async void LoadDatas()
        {

        }

        private async void DoSearch(string value)
        {
            await Task.Run(() =>
            {
                // return everything
                if (string.IsNullOrEmpty(value))
                {
                    Choices = new ObservableCollection<UIOptionItemCheck>(OrgChoices);
                    return;
                }

                // The query is uppercased before it is compared with each row's SearchString.
                value = value.ToUpper();

                List<UIOptionItemCheck> NewChoices = new List<UIOptionItemCheck>();
                foreach (var choice in OrgChoices)
                {
                    // A row is kept when Search reports a match within fuzz, which defaults to 0.1
                    // here. The mag value it returns is not used.
                    if (LevenshteinDistance.Search(value, choice.SearchString, fuzz, out var mag))
                    {
                        NewChoices.Add(choice);
                    }
                }

                // A search that a newer one has replaced leaves the list alone.
                if (value == CurSearch?.ToUpper())
                    Choices = new ObservableCollection<UIOptionItemCheck>(NewChoices);
            });
        }

        public virtual IMvxCommand ItemSelected
        {
            get
            {
                return new MvxCommand<UIOptionItemCheck>((p) =>
                {
                    this.NavigationService.Close(this, new UIModels.RefinerItemData(p.ExtraId, p.Title, p.Checked));
                });
            }
        }
    }
}
