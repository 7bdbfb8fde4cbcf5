/*
 * Multi-select picker. Rows are built from the offers, sorted by title and kept in OrgChoices, and
 * Choices is the filtered view on screen. Each change to CurSearch waits 20 ms and then matches
 * every row against the uppercased query on a background task, using the fuzz threshold passed in.
 * SelectAll sets the checked state of the rows currently in Choices, and Done returns all rows
 * from OrgChoices with their checked states.
 */
namespace telrizo.FOMO.Core.ViewModels
{
    using telrizo.FOMO.Core.UIModels;
    using PelneVan.Core;
    using MvvmCross.Commands;
    using MvvmCross.Navigation;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Multi-select picker: input is a fuzz threshold plus the offers, and the output is every
    /// choice, each with its checked state.
    /// </summary>
    public class Editor_ChoicesVM : _BaseViewVM<(double fuzz, UIModels.RefinerItemData[] offers), UIModels.RefinerItemData[]>
    {
        public Action DoneLoading;
        public double fuzz { get => fz; set => SetProperty(ref fz, value); }
        /// <summary>
        /// The default of 0.6 holds only until Prepare copies the threshold from the input.
        /// </summary>
        private double fz = 0.6;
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
        /// <summary>
        /// Rows are changed before the value is stored, so setting the property acts on the visible
        /// rows even when the value stays the same. The initial true does not check any rows by
        /// itself.
        /// </summary>
        public bool SelectAll {
            get => _all;
            set
            {
                DoSelectAll(value);
                SetProperty(ref _all, value);
            }
        }
        private bool _all = true;

        public Editor_ChoicesVM(IMvxNavigationService navigationService) : base(navigationService) { IsLoading = false; }

        public ObservableCollection<UIOptionItemCheck> OrgChoices { get; set; }
        public ObservableCollection<UIOptionItemCheck> Choices
        {
            get => _choices;
            set => SetProperty(ref _choices, value);
        }
        private ObservableCollection<UIOptionItemCheck> _choices;

        public override void Prepare((double fuzz, UIModels.RefinerItemData[] offers) parameter)
        {
            fuzz = parameter.fuzz;
            List<UIOptionItemCheck> orgc = new List<UIOptionItemCheck>();
            try
            {
                    // A null offers array makes the List constructor throw, and the empty catch
                    // leaves orgc empty, so the picker opens with no rows.
                    orgc = new List<UIOptionItemCheck>((parameter.offers?.Select(p => new UIOptionItemCheck(p)))!);
                orgc.Sort((UIOptionItemCheck x, UIOptionItemCheck y) => x.Title.CompareTo(y.Title));
            }
            catch
            { }

            OrgChoices = new ObservableCollection<UIOptionItemCheck>(orgc);
            // Copies OrgChoices so that search results can replace Choices without losing rows.
            Choices = new ObservableCollection<UIOptionItemCheck>(OrgChoices);
        }

        public async void LoadDatas()
        {

        }

        private async void DoSearch(string value)
        {
            // Short pause before filtering. The Task.Run below is not awaited, so searches can
            // overlap; only the one for the current search text replaces the list.
            await Task.Delay(20);
            Task.Run(() =>
            {
                // return everything
                if (string.IsNullOrEmpty(value))
                {
                    Choices = new ObservableCollection<UIOptionItemCheck>(OrgChoices);
                    return;
                }

                value = value.ToUpper();

                var dbg = "";
                List<UIOptionItemCheck> NewChoices = new List<UIOptionItemCheck>();
                foreach (var choice in OrgChoices)
                {
                    // The threshold is the one from Prepare, so callers can set how loosely the
                    // query matches.
                    var res = LevenshteinDistance.Search(value, choice.SearchString, fuzz, out var mag);
                    if (res) { NewChoices.Add(choice); }
                    dbg += $"\n {res} : {value}, {choice.SearchString}, {mag} / {fuzz}";
                }

                if (value == CurSearch?.ToUpper())
                    Choices = new ObservableCollection<UIOptionItemCheck>(NewChoices);
            });
        }

        /// <summary>
        /// Only rows in Choices are changed, so rows hidden by an active search keep their state,
        /// yet Done still returns them. Prepare must have set Choices before this runs.
        /// </summary>
        private void DoSelectAll(bool value)
        {
            foreach (var choice in Choices)
            {
                choice.Checked = value;
            }
        }

        /// <summary>
        /// Each read of this property builds a new command object.
        /// </summary>
        public virtual IMvxCommand DoneCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // Every choice is returned, also rows hidden by an active search. Returns null if OrgChoices is null.
                    this.NavigationService.Close(this, OrgChoices?.Select(p => new UIModels.RefinerItemData(p.ExtraId, p.Title, p.Checked))?.ToArray());
                });
            }
        }
    }
}
