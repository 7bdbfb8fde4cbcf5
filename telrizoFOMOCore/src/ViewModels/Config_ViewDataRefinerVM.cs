/*
 * Backs a filter screen that edits a refiner set: five checklists (signals, MarkCs, BaseCs, Exchs,
 * frames), a news-only flag, and named presets stored as rows in a SQLite table. Show fills static
 * lookups on a worker thread and then navigates here. Prepare deep-copies the incoming set, then
 * fills each list from that copy or from the full lookup. Each picker command opens a choices
 * editor, and its Apply method writes the returned array into the list, the summary text and the
 * working copy, and marks the screen dirty. Preset commands load, create, rename or soft-delete
 * rows, and Done closes with the working copy, first offering to save when dirty.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

using PelneVan.DB;
using telrizo.FOMO.Core.DTO;
using telrizo.FOMO.DTO;
using telrizo.FOMO.Core.DB;
using telrizo.FOMO.Core.UIModels;
using Newtonsoft.Json;
using static telrizo.FOMO.Core.DalsaVikDataServices;
using static telrizo.FOMO.Core.BackEndServices;
using static telrizo.FOMO.Core.CoreApp;

namespace telrizo.FOMO.Core.ViewModels
{
    /// <summary>
    /// The same Data type is both the navigation input and the result, so the caller gets back the
    /// shape it passed in.
    /// </summary>
    public class Config_ViewDataRefinerVM : _BaseViewVM<Config_ViewDataRefinerVM.Data, Config_ViewDataRefinerVM.Data>
    {
        /// <summary>
        /// Prepare reads one of these, and ReturnWithResult closes with a new one that holds the
        /// edited working copy and the current preset row.
        /// </summary>
        public class Data
        {
            public RefinerPurposes Purpose;
            /// <summary>
            /// Preset row, or null when no preset is chosen; the screen treats null as "no preset"
            /// when it builds labels, options and the save path.
            /// </summary>
            public DBRefinerSet DBData;
            /// <summary>
            /// DoPrepare copies this through JSON, so a null here gives a null working copy, and
            /// the obj?. guards there then fall back to the full lookups.
            /// </summary>
            public RefinerSetContentData_SumSignal_v1 SetData;
        }

        /// <summary>
        /// Working list for each picker; each stays null until DoPrepare fills it, and stays null
        /// if its lookup throws, because each catch there swallows the error.
        /// </summary>
        public RefinerItemData[] Signals = null;
        public RefinerItemData[] MarkCs = null;
        public RefinerItemData[] BaseCs = null;
        public RefinerItemData[] Exchs = null;
        public RefinerItemData[] Frames = null;

        #region construct
        public Config_ViewDataRefinerVM(IMvxNavigationService navigationService)
        : base(navigationService)
        {
        }
        #endregion construct

        #region static
        //setup cache
        static HashSet<string> StaticMarket;
        /// <summary>
        /// These are filled by Show on a worker thread, before navigation to this screen.
        /// </summary>
        static HashSet<string> StaticBase;
        static HashSet<string> StaticExch;
        static HashSet<string> StaticFrames;
        #endregion static

        /// <summary>
        /// Because this is async void, callers cannot await it, so the returnAction callback is the
        /// only way to receive the edited result.
        /// </summary>
        internal async static void Show(_IBaseVM from, Data param, Action<Data> returnAction)
        {
            RefinerOperators.Sync();
            
            from.IsLoading = true;
            await Task.Run(() =>
            {
                StaticMarket = GetMarks();
                StaticBase = GetBases();
                StaticExch = GetExchs();
                StaticFrames = GetFrames();
            });
            // This awaits until the screen closes; vm is the Data handed to
            // NavigationService.Close in ReturnWithResult, not the view model.
            var vm = await from.NavTo<Config_ViewDataRefinerVM, Data, Data>(param);
            // The await above returns only on close, so the caller's IsLoading stays set for as
            // long as this screen is shown.
            from.IsLoading = false;
            returnAction?.Invoke(vm);
        }

        bool _currentNewsOnly = false;
        /// <summary>
        /// The setter calls ApplyNewsOnly after SetProperty, so every assignment writes the working
        /// copy: from the toggle, from DoPrepare and from loading a preset.
        /// </summary>
        public bool CurrentNewsOnly
        {
            get => _currentNewsOnly;
            set
            {
                SetProperty(ref _currentNewsOnly, value);
                ApplyNewsOnly();
            }
        }

        /// <summary>
        /// Each summary is "ALL ..." when every item is checked, "..." when a picker returned an
        /// empty list, and otherwise the checked titles joined by "; ".
        /// </summary>
        string _currentMarks = "ALL MARKETS";
        public string CurrentMarks
        {
            get => _currentMarks;
            set
            {
                SetProperty(ref _currentMarks, value);
            }
        }

        string _currentBases = "ALL BASES";
        public string CurrentBases
        {
            get => _currentBases;
            set
            {
                SetProperty(ref _currentBases, value);
            }
        }

        string _currentExchs = "ALL EXCHANGES";
        public string CurrentExchs
        {
            get => _currentExchs;
            set
            {
                SetProperty(ref _currentExchs, value);
            }
        }

        string _currentSignals = "ALL SIGNALS";
        public string CurrentSignals
        {
            get => _currentSignals;
            set
            {
                SetProperty(ref _currentSignals, value);
            }
        }

        string _currentFrames = "ALL FRAMES";
        public string CurrentFrames
        {
            get => _currentFrames;
            set
            {
                SetProperty(ref _currentFrames, value);
            }
        }

        /// <summary>
        /// Passed on to the preset list and to RefinerOperators.Create, so presets are listed and
        /// saved under the same purpose.
        /// </summary>
        public RefinerPurposes Purpose;
        /// <summary>
        /// The current preset row, or null. It decides which options RefinerOptionCommand offers
        /// and whether Done saves by update or as a new preset.
        /// </summary>
        DBRefinerSet CurrentRefinerDBObj;
        RefinerSetContentData_SumSignal_v1 CurrentRefinerObj
        {
            get => _currentRefinerObj;
            set
            {
                _currentRefinerObj = value;
            }
        }
        RefinerSetContentData_SumSignal_v1 _currentRefinerObj;


        /// <summary>
        /// Prepare cannot await, so DoPrepare runs as async void: the lists and summaries are
        /// filled after Prepare returns, once the awaited lookups finish.
        /// </summary>
        public override void Prepare(Data parameter)
        {
            DoPrepare(parameter);
        }

        /// <summary>
        /// Also called from PickRefinerCommand with an empty set, to reset every list to its
        /// default.
        /// </summary>
        async void DoPrepare(Data parameter)
        {
            Purpose = parameter.Purpose;
            CurrentRefinerDBObj = parameter.DBData;
            // The screen edits a copy; the tab's own filter changes only when Done hands it back.
            CurrentRefinerObj = JsonConvert.DeserializeObject<RefinerSetContentData_SumSignal_v1>(JsonConvert.SerializeObject(parameter.SetData));
            var obj = CurrentRefinerObj;
            // This assigns through the property, so ApplyNewsOnly also runs; the copy already
            // holds the same value, so dirty comes out false.
            CurrentNewsOnly = obj?.NewsOnly == true;
            // A stored list with at least one item is used as is. An empty or missing list is
            // replaced by every signal config, all checked, so Bots of length 0 ends with the
            // summary "ALL SIGNALS".
            Signals = ((obj?.Bots?.Length > 0) ? obj.Bots : (await GetSignalConfigs(default)).Select(p => new RefinerItemData(p.Id, p.Name, true)).ToArray());

            // Each lookup has its own try, so one failing lookup leaves only its own list null and
            // the others still load.
            await Task.Run(() =>
            {
                try
                {
                    MarkCs = ((obj?.MarkCs?.Length > 0) ? obj.MarkCs : GetMarks().Select(p => new RefinerItemData(p)).ToArray());
                }
                catch { }
                try
                {
                    BaseCs = ((obj?.BaseCs?.Length > 0) ? obj.BaseCs : GetBases().Select(p => new RefinerItemData(p)).ToArray());
                }
                catch { }
                try
                {
                    Exchs = ((obj?.Exchs?.Length > 0) ? obj.Exchs : GetExchs().Select(p => new RefinerItemData(p)).ToArray());
                }
                catch { }
                try
                {
                    Frames = ((obj?.Frames?.Length > 0) ? obj.Frames : GetFrames().Select(p => new RefinerItemData(p)).ToArray());
                }
                catch { }
            });

            // Example: the checked titles from 3 of 40 bots join to 150 characters, so the summary
            // keeps the first 100 and appends "... (40 bots)". The count is the whole list length,
            // not the checked count. A null list or a fully checked one gives "ALL SIGNALS".
            if (Signals?.Any(p => !p.Checked) == true)
            {
                var t = String.Join("; ", Signals.Where(p => p.Checked).Select(p => p.Title));
                if (t.Length > 100) t = t.Substring(0, 100) + "... (" + Signals.Length + " bots)";
                CurrentSignals = t;
            }
            else
            {
                CurrentSignals = "ALL SIGNALS";
            }

            if (MarkCs?.Any(p => !p.Checked) == true)
            {
                var t = String.Join("; ", MarkCs.Where(p => p.Checked).Select(p => p.Title));
                if (t.Length > 100) t = t.Substring(0, 100) + "... (" + MarkCs.Length + " markets)";
                CurrentMarks = t;
            }
            else
            {
                CurrentMarks = "ALL MARKETS";
            }


            // Unlike signals and markets, the base, exchange and frame summaries are not cut at
            // 100 characters.
            if (BaseCs?.Any(p => !p.Checked) == true)
            {
                CurrentBases = String.Join("; ", BaseCs.Where(p => p.Checked).Select(p => p.Title));
            }
            else
            {
                CurrentBases = "ALL BASES";
            }

            if (Exchs?.Any(p => !p.Checked) == true)
            {
                CurrentExchs = String.Join("; ", Exchs.Where(p => p.Checked).Select(p => p.Title));
            }
            else
            {
                CurrentExchs = "ALL EXCHANGES";
            }

            if (Frames?.Any(p => !p.Checked) == true)
            {
                CurrentFrames = String.Join("; ", Frames.Where(p => p.Checked).Select(p => p.Title));
            }
            else
            {
                CurrentFrames = "ALL FRAMES";
            }


            // The preset label falls back to "PRESETS..." when no preset row is set.
            CurrentRefiner = CurrentRefinerDBObj?.Name ?? "PRESETS...";
        }

        /// <summary>
        /// Each Apply method and ApplyNewsOnly set this. Loading, saving, renaming or deleting a
        /// preset clears it, and DoneCommand asks about saving only while it is true.
        /// </summary>
        bool dirty = false;

        /// <summary>
        /// This sets dirty from whether the flag differs from the working copy, then writes the
        /// flag; with no working copy it does neither.
        /// </summary>
        void ApplyNewsOnly()
        {
            if (CurrentRefinerObj != null)
            {
                dirty = !(CurrentRefinerObj.NewsOnly == CurrentNewsOnly);
                CurrentRefinerObj.NewsOnly = CurrentNewsOnly;
            }
        }

        #region pickers
        /// <summary>
        /// Each get builds a new MvxCommand that starts the async picker without awaiting it.
        /// </summary>
        public virtual IMvxCommand PickSignalsCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DoPickSignals();
                });
            }
        }

        async void DoPickSignals()
        {
            // Opens the choices editor with 0.6 as the fuzz value and the current list, and awaits
            // the edited array.
            var result = await GetNav().Navigate<Editor_ChoicesVM, (double fuzz, RefinerItemData[] offers), RefinerItemData[]>((0.6, Signals));
            ApplySignals(result);
        }

        /// <summary>
        /// A null result leaves everything unchanged. Otherwise the same array becomes both the
        /// screen list and the working copy's Bots, so later edits to one are seen in the other.
        /// </summary>
        void ApplySignals(RefinerItemData[] signals)
        {
            if (signals == null) return;
            Signals = signals;
            // An empty array shows "..." rather than the "ALL SIGNALS" text used when every item
            // is checked.
            if (Signals.Length == 0)
            {
                CurrentSignals = "...";
            }
            else if (Signals.Any(p => !p.Checked))
            {
                var t = String.Join("; ", Signals.Where(p => p.Checked).Select(p => p.Title));
                if (t.Length > 100) t = t.Substring(0, 100) + "... (" + Signals.Length + " bots)";
                CurrentSignals = t;
            }
            else
            {
                CurrentSignals = "ALL SIGNALS";
            }

            CurrentRefinerObj.Bots = Signals;
            dirty = true;
        }

        public virtual IMvxCommand PickExchsCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DoPickExchs();
                });
            }
        }

        async void DoPickExchs()
        {
            var result = await GetNav().Navigate<Editor_ChoicesVM, (double fuzz, RefinerItemData[] offers), RefinerItemData[]>((0.6, Exchs));
            ApplyExchs(result);
        }

        /// <summary>
        /// Works like ApplySignals, with a summary that is not cut; the result goes to the working
        /// copy's Exchs.
        /// </summary>
        void ApplyExchs(RefinerItemData[] exchs)
        {
            if (exchs == null) return;
            Exchs = exchs;
            if (Exchs.Length == 0)
            {
                CurrentExchs = "...";
            }
            else if (Exchs.Any(p => !p.Checked))
            {
                CurrentExchs = String.Join("; ", Exchs.Where(p => p.Checked).Select(p => p.Title));
            }
            else
            {
                CurrentExchs = "ALL EXCHANGES";
            }

            CurrentRefinerObj.Exchs = Exchs;
            dirty = true;
        }

        public virtual IMvxCommand PickBasesCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DoPickBases();
                });
            }
        }

        async void DoPickBases()
        {
            var result = await GetNav().Navigate<Editor_ChoicesVM, (double fuzz, RefinerItemData[] offers), RefinerItemData[]>((0.6, BaseCs));
            ApplyBases(result);
        }

        /// <summary>
        /// Works like ApplyExchs, writing BaseCs into the working copy.
        /// </summary>
        void ApplyBases(RefinerItemData[] bases)
        {
            if (bases == null) return;
            BaseCs = bases;
            if (BaseCs.Length == 0)
            {
                CurrentBases = "...";
            }
            else if (BaseCs.Any(p => !p.Checked))
            {
                CurrentBases = String.Join("; ", BaseCs.Where(p => p.Checked).Select(p => p.Title));
            }
            else
            {
                CurrentBases = "ALL BASES";
            }

            if (CurrentRefinerObj == null)
            {
                LocalNotify(error.er001, "", null, LocalNotifyingPurpose.Debug);
            }
            CurrentRefinerObj.BaseCs = BaseCs;
            dirty = true;
        }

        public virtual IMvxCommand PickFramesCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DoPickFrames();
                });
            }
        }

        async void DoPickFrames()
        {
            var result = await GetNav().Navigate<Editor_ChoicesVM, (double fuzz, RefinerItemData[] offers), RefinerItemData[]>((0.6, Frames));
            ApplyFrames(result);
        }

        /// <summary>
        /// Works like ApplyExchs, writing Frames into the working copy.
        /// </summary>
        void ApplyFrames(RefinerItemData[] frames)
        {
            if (frames == null) return;
            Frames = frames;
            if (Frames.Length == 0)
            {
                CurrentFrames = "...";
            }
            else if (Frames.Any(p => !p.Checked))
            {
                CurrentFrames = String.Join("; ", Frames.Where(p => p.Checked).Select(p => p.Title));
            }
            else
            {
                CurrentFrames = "ALL FRAMES";
            }

            CurrentRefinerObj.Frames = Frames;
            dirty = true;
        }

        public virtual IMvxCommand PickMarketsCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DoPickMarkets();
                });
            }
        }

        async void DoPickMarkets()
        {
            var result = await GetNav().Navigate<Editor_ChoicesVM, (double fuzz, RefinerItemData[] offers), RefinerItemData[]>((0.6, MarkCs));
            ApplyMarkets(result);
        }

        /// <summary>
        /// Works like ApplySignals, including the 100-character cut with the whole list count, for
        /// example "... (12 markets)".
        /// </summary>
        void ApplyMarkets(RefinerItemData[] markets)
        {
            if (markets == null) return;
            MarkCs = markets;
            if (MarkCs.Length == 0)
            {
                CurrentMarks = "...";
            }
            else if (MarkCs.Any(p => !p.Checked))
            {
                var t = String.Join("; ", MarkCs.Where(p => p.Checked).Select(p => p.Title));
                if (t.Length > 100) t = t.Substring(0, 100) + "... (" + MarkCs.Length + " markets)";
                CurrentMarks = t;
            }
            else
            {
                CurrentMarks = "ALL MARKETS";
            }

            CurrentRefinerObj.MarkCs = MarkCs;
            dirty = true;
        }
        #endregion pickers

        #region presets
        /// <summary>
        /// Label of the chosen preset; DoPrepare and preset selection set it to the row name or
        /// "PRESETS...".
        /// </summary>
        string _currentRefiner = "Presets";
        public string CurrentRefiner
        {
            get => _currentRefiner;
            set
            {
                SetProperty(ref _currentRefiner, value);
            }
        }

        /// <summary>
        /// Opens the preset list with the purpose and current row; the callback runs when the list
        /// returns.
        /// </summary>
        public virtual IMvxCommand PickRefinerCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    EditorPicker_RefinerListVM.Show(this, new EditorPicker_RefinerListVM.Input(Purpose, CurrentRefinerDBObj), (EditorPicker_RefinerListVM.Output result) =>
                    {
                        // A null output keeps the current preset and filter.
                        if (result == null) return;
                        CurrentRefinerDBObj = result.DBSet;
                        CurrentRefiner = CurrentRefinerDBObj?.Name ?? "PRESETS...";

                        // A preset without stored content resets the screen. Preparing again with
                        // an empty set reloads every list at its full default, and keeps the preset.
                        if (String.IsNullOrEmpty(CurrentRefinerDBObj?.ContentData))
                        {
                            dirty = false;
                            DoPrepare(new Data() { Purpose = Purpose, DBData = CurrentRefinerDBObj, SetData = new RefinerSetContentData_SumSignal_v1() });
                            return;
                        }

                        try
                        {
                            // The stored JSON is parsed. Each list with items goes through its
                            // Apply method, which updates the screen list, its summary and the old
                            // working copy. A list with no items skips its call, so the screen
                            // keeps what it showed.
                            var obj = JsonConvert.DeserializeObject<RefinerSetContentData_SumSignal_v1>(CurrentRefinerDBObj?.ContentData);
                            CurrentNewsOnly = obj.NewsOnly;
                            if (obj.BaseCs.Length > 0) ApplyBases(obj.BaseCs);
                            if (obj.Bots.Length > 0) ApplySignals(obj.Bots);
                            if (obj.Exchs.Length > 0) ApplyExchs(obj.Exchs);
                            if (obj.Frames.Length > 0) ApplyFrames(obj.Frames);
                            if (obj.MarkCs.Length > 0) ApplyMarkets(obj.MarkCs);
                            // The Apply calls set dirty, so it is cleared afterward, and then the
                            // parsed object becomes the working copy.
                            dirty = false;
                            CurrentRefinerObj = obj;
                        }
                        catch (Exception ex)
                        {
                            // Any exception from parsing or applying ends up here; Apply calls
                            // made before the exception stay in effect.
                            CoreApp.doCatch(ex);
                        }
                    });
                });
            }
        }

        /// <summary>
        /// With no preset only "save new" is offered; with a preset, rename, save-as-another and
        /// delete are offered.
        /// </summary>
        public virtual IMvxCommand RefinerOptionCommand
        {
            get
            {
                return new MvxCommand(async () =>
                {
                    var tasks = new List<(string, Action)>();
                    if (CurrentRefinerDBObj == null)
                    {
                        tasks.Add(("Save a new preset", SaveAsNew));
                    }
                    else
                    {
                        tasks.Add(("Rename " + CurrentRefinerDBObj.Name, Rename));
                        tasks.Add(("Save as another preset", SaveAsNew));
                        tasks.Add(("Delete " + CurrentRefinerDBObj.Name, Delete));
                    }

                    DoPopupDialog("Preset options", CurrentRefinerDBObj?.Name ?? "New preset", tasks);
                });
            }
        }

        /// <summary>
        /// Asks for a name, and an empty or null name cancels. Create stores the working copy under
        /// Purpose and reports success together with the new row.
        /// </summary>
        void SaveAsNew()
        {
            Editor_StringVM.Show(this, "Type new name", "", (string newName) =>
            {
                if (String.IsNullOrEmpty(newName)) return;
                RefinerOperators.Create(Purpose, newName, CurrentRefinerObj, (rs, newDb) =>
                {
                    if (rs == true)
                    {
                        // On success the new row becomes the current preset, so a later Done or
                        // RefinerOptionCommand treats the screen as editing that preset.
                        CurrentRefinerDBObj = newDb;
                        CurrentRefiner = newName;
                        dirty = false;
                        RefinerOperators.ResetCache();
                        RefinerOperators.Sync();
                    }
                    else
                    {
                        LocalNotify("Couldn't save preset", "", null, LocalNotifyingPurpose.Debug);
                    }
                });
            });
        }

        /// <summary>
        /// The ID is captured before the editor opens, and the callback later looks the row up by
        /// that ID in the context that Process supplies.
        /// </summary>
        void Rename()
        {
            long ID = CurrentRefinerDBObj.ID;
            Editor_StringVM.Show(this, "Type new name", CurrentRefinerDBObj?.Name, (string newStr) =>
            {
                if (String.IsNullOrEmpty(newStr)) return;
                // Process returns the callback's bool, and false shows the failure toast.
                if (!BaseDBContext_SQLite<DBCtx>.Process((db) =>
                {
                    var obj = db.RefinerSets.FirstOrDefault(p => p.ID == ID);
                    bool result = true;
                    // The current filter content is serialized onto the row, and that row becomes
                    // the current preset object; it is saved with the name.
                    if (obj != null)
                    {
                        var str = JsonConvert.SerializeObject(CurrentRefinerObj);
                        obj.ContentData = str;
                        CurrentRefinerDBObj = obj;
                    }

                    // Name, content and version are saved when the name or the content changed.
                    // Nothing changed counts as success.
                    if (obj.Name != newStr || db.ChangeTracker.HasChanges())
                    {
                        // Version goes up on every save of this row, and the result is true only
                        // if SaveChanges wrote at least one row.
                        obj.Name = newStr;
                        obj.Version++;
                        result = db.SaveChanges() > 0;
                    }

                    return result;
                }))
                {
                    DoToast("Couldn't save");
                }
                else
                {
                    // On success the label, preset cache and dirty flag follow the new name, in
                    // the same order that SaveAsNew and delete use.
                    DoToast("Saved " + newStr);
                    CurrentRefiner = newStr;
                    RefinerOperators.ResetCache();
                    RefinerOperators.Sync();
                    dirty = false;
                }
            });
        }

        /// <summary>
        /// A confirmation step; only its single action runs DoDeleteRefiner.
        /// </summary>
        void Delete()
        {
            DoPopupDialog(CurrentRefinerDBObj.Name, "Delete this preset?",
                    new List<(string, Action)>() { ("Yes, delete", DoDeleteRefiner) });
        }

        /// <summary>
        /// The ID and name are read before Process, because success clears CurrentRefinerDBObj and
        /// the toast still needs the name.
        /// </summary>
        void DoDeleteRefiner()
        {
            long ID = CurrentRefinerDBObj.ID;
            var N = CurrentRefinerDBObj.Name;
            if (!BaseDBContext_SQLite<DBCtx>.Process((db) =>
                {
                    var obj = db.RefinerSets.FirstOrDefault(p => p.ID == ID);
                    // A soft delete: the row is marked Deleted with a version bump instead of
                    // being deleted.
                    obj.State = PelneVan.Core.BusinessStates.Deleted;
                    obj.Version++;
                    return db.SaveChanges() > 0;
                }))
            {
                DoToast("Couldn't delete");
            }
            else
            {
                DoToast("Deleted " + N);
                // With the row cleared, RefinerOptionCommand offers only "Save a new preset" and
                // Done saves as new.
                CurrentRefiner = "PRESETS...";
                CurrentRefinerDBObj = null;
                RefinerOperators.ResetCache();
                RefinerOperators.Sync();
                dirty = false;
            }
        }

        /// <summary>
        /// Writes the working copy as JSON onto the current row and bumps Version. dirty is cleared
        /// and Sync runs inside the database callback.
        /// </summary>
        void SaveUpdates()
        {
            long ID = CurrentRefinerDBObj.ID;
            BaseDBContext_SQLite<DBCtx>.Process((db) =>
            {
                var obj = db.RefinerSets.FirstOrDefault(p => p.ID == ID);
                var str = JsonConvert.SerializeObject(CurrentRefinerObj);
                obj.ContentData = str;
                obj.Version++;
                db.SaveChanges();
                dirty = false;
                RefinerOperators.Sync();
            });
        }
        #endregion presets

        #region dismiss
        /// <summary>
        /// When nothing is dirty the screen closes at once; otherwise a dialog offers to save, by
        /// update or as new, or to return without saving.
        /// </summary>
        public virtual IMvxCommand DoneCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    if (!dirty)
                    {
                        ReturnWithResult();
                    }
                    else
                    {
                        var s = (CurrentRefinerDBObj != null) ? "Save " + CurrentRefinerDBObj.Name : "Save as new preset";
                        DoPopupDialog("Unsaved changes", s, new List<(string, Action)>()
                        {
                            ("Yes" ,()=>
                            {
                                // SaveAsNew only opens the name editor and returns, so
                                // ReturnWithResult below runs before a name is entered.
                                if (CurrentRefinerDBObj == null)
                                {
                                    SaveAsNew();
                                }
                                else
                                {
                                    SaveUpdates();
                                }
                                ReturnWithResult();
                            }),
                            ("No, just display result", ()=>
                            {
                                ReturnWithResult();
                            })
                        });
                    }
                });
            }
        }

        /// <summary>
        /// The caller receives this Data through the await in Show; SetData is the working copy
        /// itself, with every applied list and flag.
        /// </summary>
        void ReturnWithResult()
        {
            NavigationService.Close(this, new Data()
            {
                Purpose = Purpose,
                DBData = CurrentRefinerDBObj,
                SetData = CurrentRefinerObj
            });
        }
        #endregion dismiss
    }
}
