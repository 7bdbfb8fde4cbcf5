/*
 * Lets the user pick one refiner set for a given purpose. Show marks the caller as loading,
 * fetches all sets into the Input, navigates here and awaits the Output. It then clears the
 * loading flag and hands the result to the callback. Prepare keeps only the sets of the requested
 * purpose and puts a "No filter" row with ID 0 at the top. Selecting a row looks the set up by ID
 * in SQLite and closes the screen with it, or with null for the "No filter" row.
 */
namespace telrizo.FOMO.Core.ViewModels
{
    using telrizo.FOMO.Core.DB;
    using telrizo.FOMO.Core.DTO;
    using PelneVan.DB;
    using MvvmCross.Commands;
    using MvvmCross.Navigation;
    using MvvmCross.ViewModels;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    public class EditorPicker_RefinerListVM : _BaseViewVM<EditorPicker_RefinerListVM.Input, EditorPicker_RefinerListVM.Output>
    {
        public EditorPicker_RefinerListVM(IMvxNavigationService navigationService) : base(navigationService)
        {

        }

        /// <summary>
        /// If fetching fails, the error goes to CoreApp.doCatch and navigation still goes ahead
        /// with Datas as passed in. Input is a struct, so param is a copy and setting Datas does
        /// not change the caller's value.
        /// </summary>
        internal static async void Show(_IBaseVM from, Input param, Action<Output> returnAction)
        {
            from.IsLoading = true;

            // Setup collection of sets
            try
            {
                var list = await RefinerOperators.GetRefinerSets();
                // A null list becomes an empty array, so Prepare gets a non-null Datas when called
                // through Show.
                param.Datas = list?.ToArray() ?? new RefinerSetData[0];
            }
            catch (Exception e) { CoreApp.doCatch(e); }

            // Go to Editor
            var result = await from.NavTo<EditorPicker_RefinerListVM, Input, Output>(param);

            from.IsLoading = false;
            returnAction?.Invoke(result);
        }

        private RefinerPurposes CurrentPurpose;
        private DBRefinerSet CurrentSet;
        private RefinerSetData[] CurrentDatas;

        public override void Prepare(Input parameter)
        {
            CurrentDatas = parameter.Datas;
            CurrentPurpose = parameter.Purpose;
            CurrentSet = parameter.DBSet;


            // A null Datas array yields an empty list, not an exception. Only the sets of this purpose are listed.
            var d = CurrentDatas?.Where(da => da.Purpose == CurrentPurpose).Select(da => new UIRefinerSets(da))?.ToArray();
            if (d == null)
                d = new UIRefinerSets[0];
            Collection = new ObservableCollection<UIRefinerSets>(d);
            // Index 0 is reserved for the "No filter" row, whose SetID of 0 is what ItemSelected
            // reads as "no set".
            Collection.Insert(0, new UIRefinerSets(0, "No filter"));

        }

        private ObservableCollection<UIRefinerSets> _collection;

        public ObservableCollection<UIRefinerSets> Collection
        {
            get => _collection;
            set => SetProperty(ref _collection, value);
        }

        /// <summary>
        /// The constructor sets only Purpose and DBSet, and Datas is filled in later by Show.
        /// </summary>
        public struct Input
        {
            public RefinerSetData[] Datas;
            public RefinerPurposes Purpose;
            public DBRefinerSet DBSet;

            public Input(RefinerPurposes purpose, DBRefinerSet dBSet) : this()
            {
                Purpose = purpose;
                DBSet = dBSet;
            }
        }

        public class Output
        {
            public DBRefinerSet DBSet;
        }

        /// <summary>
        /// Each read of this property builds a new command object.
        /// </summary>
        public virtual IMvxCommand ItemSelected
        {
            get
            {
                return new MvxCommand<UIRefinerSets>((item) =>
                {
                    // An ID of 0 skips the database and gives a null DBSet. A nonzero ID with no
                    // matching row also gives null through FirstOrDefault.
                    var set = item.SetID == 0 ? null : BaseDBContext_SQLite<DBCtx>.Process((db) => db.RefinerSets.FirstOrDefault(p => p.ID == item.SetID));
                    var result = new Output { DBSet = set };

                    this.NavigationService.Close(this, result);
                });
            }
        }

    }

    /// <summary>
    /// When the name or the source data is null the row shows "?", and null source data also gets
    /// ID 0, the same ID as the "No filter" row.
    /// </summary>
    public class UIRefinerSets : MvxViewModel
    {
        public long SetID;

        public UIRefinerSets(long setID, string name)
        {
            SetID = setID;
            Title = name ?? "?";

        }

        public UIRefinerSets(RefinerSetData p)
        {
            SetID = p?.Id ?? 0;
            Title = p?.Name ?? "?";
        }

        private string _title;
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }
    }

}
