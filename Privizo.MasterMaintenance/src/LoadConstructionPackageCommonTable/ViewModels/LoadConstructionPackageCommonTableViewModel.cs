/*
 * Drives a WPF screen for loading Excel common-table files into a construction package, or copying
 * one package's common tables into another. The user picks a year/month/revision entry, an orderer
 * category and a standard category. Each choice clears everything below it and reloads the next
 * list from ConstructionPackageModel. Chosen file paths, together with the Excel version, go to
 * LoadConstructionPackageCommonTableModel.Load. A copy/paste context menu remembers one selection
 * in CopyData and passes it to Duplicate as the source for the currently selected target.
 */
using Prism.Regions;
using Prism.Mvvm;
using Reactive.Bindings;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Collections.Generic;

using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.ExcelVersions;

namespace Privizo.MasterMaintenance.Pages.LoadConstructionPackageCommonTable.ViewModels
{
    /// <summary>
    /// Acts as a Prism region member: as INavigationAware it is reused on navigation, and as
    /// IRegionMemberLifetime its KeepAlive flag decides whether the region keeps the view after
    /// navigating away.
    /// </summary>
    class LoadConstructionPackageCommonTableViewModel : IRegionMemberLifetime, INavigationAware
    {
        /// <summary>
        /// The remembered paste source. As a struct field it starts with null members and is filled
        /// only by Copy; Paste reads it.
        /// </summary>
        private CopyDatasStruct CopyData;

        public IRegionManager RegionManager { get; set; }

        /// <summary>
        /// Read by Prism when the view is navigated away from. It stays true so the screen keeps
        /// its state, and Return sets it false so the view is discarded.
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        /// <summary>
        /// Top of the selection cascade, filled once from the constructor; each lower list depends
        /// on the item selected here.
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> ConstructionPackageYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
        public ReactiveProperty<YearsListViewModel> SelectedConstructionPackageYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> ConstructionPackageOrdererCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedConstructionPackageOrdererCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> ConstructionPackageStandardCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedConstructionPackageStandardCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        /// <summary>
        /// Common tables already stored for the full selection, reloaded after Load or Duplicate.
        /// Paste is only offered while this list is empty.
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> ConstructionPackageCommonTables { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        public ReactiveCommand ReferenceExcelFileConstructionPackageCommonTableCommand { get; private set; }
        /// <summary>
        /// Replaced with a new list on every change rather than mutated, because the bound command
        /// guards and the UI react only to a new Value.
        /// </summary>
        public ReactiveProperty<List<PathListViewModel>> ConstructionPackageCommonTableFilePaths { get; private set; } = new ReactiveProperty<List<PathListViewModel>>();
        public ReactiveCommand ExcludeExcelFileConstructionPackageCommonTableCommand { get; private set; }

        /// <summary>
        /// Its RpIsPrepared stream is one of the conditions enabling ExecuteCommand, and GetVersion
        /// supplies the version passed to Load.
        /// </summary>
        public ExcelVersionViewModel<ConstructionPackageCommonTableExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<ConstructionPackageCommonTableExcelVersion>();

        public ReactiveCommand ReturnCommand { get; private set; }
        
        public ReactiveCommand ExecuteCommand { get; private set; }

        public ReactiveCommand RcContextMenuOpeningCommand { get; private set; }
        public ReactiveCommand RcCopyCommand { get; private set; }
        public ReactiveCommand RcPasteCommand { get; private set; }

        /// <summary>
        /// Enable flags for the context menu items, recomputed each time the menu opens rather than
        /// on every selection change.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsEnabledContextMenuCopy { get; private set; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<bool> RpIsEnabledContextMenuPaste { get; private set; } = new ReactivePropertySlim<bool>(false);
        /// <summary>
        /// Holds the label of the copied selection. While it stays empty, meaning Copy has never
        /// run, Paste stays disabled.
        /// </summary>
        public ReactivePropertySlim<string> RpCopyDataText { get; private set; } = new ReactivePropertySlim<string>(string.Empty);

        /// <summary>
        /// Wires every command to its private handler, hooks the three selection properties to the
        /// cascade handlers, then loads the first list.
        /// </summary>
        public LoadConstructionPackageCommonTableViewModel(IRegionManager regionManager)
        {
            this.RegionManager = regionManager;

            this.ReferenceExcelFileConstructionPackageCommonTableCommand = new ReactiveCommand();
            this.ReferenceExcelFileConstructionPackageCommonTableCommand.Subscribe(_ =>
            {
                this.ReferenceExcelFileConstructionPackageCommonTable();
            });

            // Enabled only while at least one path is listed. This keeps the handler from walking
            // a null list when triggered through the command.
            this.ExcludeExcelFileConstructionPackageCommonTableCommand = this.ConstructionPackageCommonTableFilePaths.Select(x => {
                return x != null && x.Count > 0; }).ToReactiveCommand(true);
            this.ExcludeExcelFileConstructionPackageCommonTableCommand.Subscribe(_ =>
            {
                this.ExcludeExcelFileConstructionPackageCommonTable();
            });

            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ =>
            {
                this.Return();
            });

            // ReactiveProperty pushes its current value on subscribe, so CombineLatest gets an
            // initial value from each selection property. The command is enabled only when all
            // three selections are set, at least one file is listed and the Excel version reports
            // prepared. The true argument makes it start enabled until the combined stream first
            // emits.
            this.ExecuteCommand = this.SelectedConstructionPackageYears.Select(x => { return x != null; })
                .CombineLatest(this.SelectedConstructionPackageOrdererCategory.Select(x => { return x != null; })
                , this.SelectedConstructionPackageStandardCategory.Select(x => { return x != null; })
                , this.ConstructionPackageCommonTableFilePaths.Select(x => { return x != null && x.Count > 0; })
                , this.ExcelVersion.RpIsPrepared.Select(x => { return x; })
                , (w, x, y, z, e) => w && x && y && z && e)
                .ToReactiveCommand(true);
            this.ExecuteCommand.Subscribe(_ =>
            {
                this.Execute();
            });

            // These handlers form the cascade. Setting a child selection to null inside a parent
            // handler raises the child's own handler too, but only if the value actually changed.
            this.SelectedConstructionPackageYears.PropertyChanged += SelectedConstructionPackageYears_PropertyChanged;
            this.SelectedConstructionPackageOrdererCategory.PropertyChanged += SelectedConstructionPackageOrdererCategory_PropertyChanged;
            this.SelectedConstructionPackageStandardCategory.PropertyChanged += SelectedConstructionPackageStandardCategory_PropertyChanged;

            this.RcContextMenuOpeningCommand = new ReactiveCommand();
            this.RcContextMenuOpeningCommand.Subscribe(_ =>
            {
                this.SetContextMenuEnableStatus();
            });
            this.RcCopyCommand = new ReactiveCommand();
            this.RcCopyCommand.Subscribe(_ =>
            {
                this.Copy();
            });
            this.RcPasteCommand = new ReactiveCommand();
            this.RcPasteCommand.Subscribe(_ =>
            {
                this.Paste();
            });

            // Loads the years list here because nothing else triggers it. The category lists are
            // filled only by selection changes.
            this.GetConstructionPackageYears();

        }

        ~LoadConstructionPackageCommonTableViewModel()
        {
            this.SelectedConstructionPackageYears.PropertyChanged -= SelectedConstructionPackageYears_PropertyChanged;
            this.SelectedConstructionPackageOrdererCategory.PropertyChanged -= SelectedConstructionPackageOrdererCategory_PropertyChanged;
            this.SelectedConstructionPackageStandardCategory.PropertyChanged -= SelectedConstructionPackageStandardCategory_PropertyChanged;
        }

        /// <summary>
        /// Clears both category lists, their selections and the common tables, then reloads orderer
        /// categories for the new year. Nulling the orderer selection re-enters its handler, whose
        /// reload returns early because no orderer is selected.
        /// </summary>
        private void SelectedConstructionPackageYears_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.ConstructionPackageOrdererCategories.Value = null;
            this.SelectedConstructionPackageOrdererCategory.Value = null;
            this.ConstructionPackageStandardCategories.Value = null;
            this.SelectedConstructionPackageStandardCategory.Value = null;
            this.ConstructionPackageCommonTables.Value = null;

            this.GetConstructionPackageOrdererCategories();
            
        }

        /// <summary>
        /// Clears the standard categories, their selection and the common tables, then reloads
        /// standard categories for the year plus the orderer key.
        /// </summary>
        private void SelectedConstructionPackageOrdererCategory_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.ConstructionPackageStandardCategories.Value = null;
            this.SelectedConstructionPackageStandardCategory.Value = null;
            this.ConstructionPackageCommonTables.Value = null;

            this.GetConstructionPackageStandardCategories();

        }

        /// <summary>
        /// Only the common tables depend on the standard category, so only they are cleared and
        /// reloaded.
        /// </summary>
        private void SelectedConstructionPackageStandardCategory_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.ConstructionPackageCommonTables.Value = null;

            this.GetConstructionPackageCommonTables();

        }

        /// <summary>
        /// Wraps each year row as a YearsListViewModel built from year, month and revision. These
        /// three values are the key passed to every later query.
        /// </summary>
        private void GetConstructionPackageYears()
        {
            ConstructionPackageModel model = new ConstructionPackageModel();

            this.ConstructionPackageYears.Value = model.GetConstructionPackageYears()
                .Select(x => new YearsListViewModel(x.ConstructionPackageYear, x.ConstructionPackageMonth, x.ConstructionPackageRevision)).ToList();

        }

        /// <summary>
        /// Returns without loading when no year is selected; this happens when the cascade clears
        /// the year.
        /// </summary>
        private void GetConstructionPackageOrdererCategories()
        {
            if (this.SelectedConstructionPackageYears.Value == null) return;

            ConstructionPackageModel model = new ConstructionPackageModel();

            this.ConstructionPackageOrdererCategories.Value = model.GetConstructionPackageOrdererCategories(this.SelectedConstructionPackageYears.Value.Year,
                 this.SelectedConstructionPackageYears.Value.Month, this.SelectedConstructionPackageYears.Value.Revision)
                 .Select(x => new KeyValueListViewModel(x.ConstructionPackageOrdererCategoryCode, x.ConstructionPackageOrdererCategoryName)).ToList();

        }

        /// <summary>
        /// Needs both a year and an orderer category; if either is missing the list stays null, as
        /// the handlers left it.
        /// </summary>
        private void GetConstructionPackageStandardCategories()
        {
            if (this.SelectedConstructionPackageYears.Value == null) return;
            if (this.SelectedConstructionPackageOrdererCategory.Value == null) return;


            ConstructionPackageModel model = new ConstructionPackageModel();

            this.ConstructionPackageStandardCategories.Value = model.GetConstructionPackageStandardCategories(this.SelectedConstructionPackageYears.Value.Year,
                 this.SelectedConstructionPackageYears.Value.Month, this.SelectedConstructionPackageYears.Value.Revision,
                 this.SelectedConstructionPackageOrdererCategory.Value.Key)
                 .Select(x => new KeyValueListViewModel(x.ConstructionPackageStandardCategoryCode, x.ConstructionPackageStandardCategoryName)).ToList();

        }

        /// <summary>
        /// Requires the full three-level selection. In each item's display text, an empty table
        /// number shows the title alone; otherwise the number and title are joined by a space, e.g.
        /// number "A-1" with title "Floor" gives "A-1 Floor".
        /// </summary>
        private void GetConstructionPackageCommonTables()
        {
            if (this.SelectedConstructionPackageYears.Value == null) return;
            if (this.SelectedConstructionPackageOrdererCategory.Value == null) return;
            if (this.SelectedConstructionPackageStandardCategory.Value == null) return;

            ConstructionPackageModel model = new ConstructionPackageModel();

            this.ConstructionPackageCommonTables.Value = model.GetConstructionPackageCommonTables(this.SelectedConstructionPackageYears.Value.Year,
                 this.SelectedConstructionPackageYears.Value.Month, this.SelectedConstructionPackageYears.Value.Revision,
                 this.SelectedConstructionPackageOrdererCategory.Value.Key, this.SelectedConstructionPackageStandardCategory.Value.Key)
                 .Select(x => new KeyValueListViewModel(x.CommonTableCode, x.CommonTableNumber == "" ?
                 x.CommonTableTitle : string.Format("{0} {1}", x.CommonTableNumber, x.CommonTableTitle))).ToList();

        }

        /// <summary>
        /// Opens a multi-select file dialog and appends the chosen files to the current list.
        /// Cancelling or closing the dialog leaves the list untouched.
        /// </summary>
        private void ReferenceExcelFileConstructionPackageCommonTable()
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Title = "ファイル選択";
            dialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            dialog.FilterIndex = 1;
            dialog.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            // Several files can be chosen in one pass. Paths are not de-duplicated, so picking the
            // same file again lists it twice.
            dialog.Multiselect = true;
            bool? result = dialog.ShowDialog();

            if (result == true)
            {
                // Existing entries are rebuilt from their Path alone into a fresh list, so the
                // assignment below raises change notification.
                List<PathListViewModel> paths = new List<PathListViewModel>();
                if (this.ConstructionPackageCommonTableFilePaths.Value != null)
                {
                    foreach (PathListViewModel path in this.ConstructionPackageCommonTableFilePaths.Value)
                    {
                        paths.Add(new PathListViewModel(path.Path));
                    }
                }

                foreach (string path in dialog.FileNames)
                {
                    paths.Add(new PathListViewModel(path));
                }

                this.ConstructionPackageCommonTableFilePaths.Value = paths;
            }
        }

        /// <summary>
        /// Keeps only entries whose IsSelected is false and assigns the survivors as a new list. If
        /// every entry was selected, the list becomes empty, which disables both Exclude and
        /// Execute.
        /// </summary>
        private void ExcludeExcelFileConstructionPackageCommonTable()
        {
            List<PathListViewModel> paths = new List<PathListViewModel>();

            foreach (var x in this.ConstructionPackageCommonTableFilePaths.Value)
            {
                if (x.IsSelected == false)
                {
                    paths.Add(x);
                }
            }
            this.ConstructionPackageCommonTableFilePaths.Value = paths;
        }

        /// <summary>
        /// Turns KeepAlive off before navigating, so Prism removes this view from the region.
        /// Returning to the screen later starts from fresh state.
        /// </summary>
        private void Return()
        {
            this.KeepAlive = false;
            this.RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        /// <summary>
        /// Runs the load for the current selection and file list, then refreshes the common tables
        /// so the stored result is visible. Any exception is caught and its message shown instead
        /// of propagating.
        /// </summary>
        private void Execute()
        {
            try
            {
                LoadConstructionPackageCommonTableModel model = new LoadConstructionPackageCommonTableModel();
                // The ExecuteCommand guard ensures that the selections and the path list are
                // non-null here. The user code from DataManagerModel is passed along with the
                // data.
                model.Load(this.SelectedConstructionPackageYears.Value.Year, this.SelectedConstructionPackageYears.Value.Month, this.SelectedConstructionPackageYears.Value.Revision,
                    this.SelectedConstructionPackageOrdererCategory.Value.Key, this.SelectedConstructionPackageStandardCategory.Value.Key,
                    this.ConstructionPackageCommonTableFilePaths.Value.Select(x => x.Path).ToList(), this.ExcelVersion.GetVersion(), DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);

                // Reloads before the message box, so the refreshed list is already shown when the
                // user sees the result.
                this.GetConstructionPackageCommonTables();

                MessageBoxView messageBox = new MessageBoxView("Privizo", "正常に終了しました");
                messageBox.ShowDialog();
            }
            catch (Exception e)
            {
                // Shows only e.Message; no stack trace or inner exception reaches the user.
                MessageBoxView messageBox = new MessageBoxView("Privizo", e.Message);
                messageBox.ShowDialog();
            }
        }

        /// <summary>
        /// Copy is allowed whenever a standard category is selected, since that means the whole
        /// three-level selection exists. Paste additionally needs a prior Copy and an empty target
        /// common-table list.
        /// </summary>
        private void SetContextMenuEnableStatus()
        {
            if (this.SelectedConstructionPackageStandardCategory.Value != null)
            {
                this.RpIsEnabledContextMenuCopy.Value = true;
            }
            else
            {
                this.RpIsEnabledContextMenuCopy.Value = false;
            }

            // Paste is offered only onto a selection that has no common tables yet. For example, a
            // selection that already lists two tables keeps Paste disabled.
            if (this.RpCopyDataText.Value != string.Empty && this.SelectedConstructionPackageStandardCategory.Value != null
                && this.ConstructionPackageCommonTables.Value.Any() == false)
            {
                this.RpIsEnabledContextMenuPaste.Value = true;
            }
            else
            {
                this.RpIsEnabledContextMenuPaste.Value = false;
            }
        }

        /// <summary>
        /// Records the current selection as the paste source and builds a visible label for it.
        /// Copy stays enabled only while a standard category is selected, so the parent selections
        /// exist as well.
        /// </summary>
        private void Copy()
        {
            this.CopyData.Years = this.SelectedConstructionPackageYears.Value;
            this.CopyData.ConstructionPackageOrdererCategoryCode = this.SelectedConstructionPackageOrdererCategory.Value.Key;
            this.CopyData.ConstructionPackageStandardCategoryCode = this.SelectedConstructionPackageStandardCategory.Value.Key;
            this.CopyData.ConstructionPackageStandardCategoryDisplayKeyValue = this.SelectedConstructionPackageStandardCategory.Value.DisplayKeyValue;
            // Label parts are separated by " / ". The label also marks that copied data exists,
            // which SetContextMenuEnableStatus checks.
            this.RpCopyDataText.Value = "コピー中データ  " + SelectedConstructionPackageYears.Value.DisplayYears + "  /  " +
                this.SelectedConstructionPackageOrdererCategory.Value.DisplayKeyValue + "  /  " +
                this.SelectedConstructionPackageStandardCategory.Value.DisplayKeyValue;

        }

        /// <summary>
        /// Copies the remembered source's common tables into the current selection through
        /// Duplicate. If the standard category codes differ, the user must confirm first.
        /// </summary>
        private void Paste()
        {
            // Only the standard category code is compared; differing years or orderer categories
            // paste without asking.
            if (this.SelectedConstructionPackageStandardCategory.Value.Key != this.CopyData.ConstructionPackageStandardCategoryCode)
            {
                YesNoMessageBoxView m = new YesNoMessageBoxView("Privizo", "コピー元と貼り付け先で基準分類コードが異なります。本当に実行しますか？\n\n"
                    + "コピー元       " + this.CopyData.ConstructionPackageStandardCategoryDisplayKeyValue + "\n" +
                     "貼り付け先  " + this.SelectedConstructionPackageStandardCategory.Value.DisplayKeyValue);
                m.ShowDialog();
                // Any answer other than Yes, including closing the box, cancels the paste before
                // the model is called.
                if (m.MessageBoxResult != System.Windows.MessageBoxResult.Yes)
                {
                    return;
                }
            }

            try
            {
                LoadConstructionPackageCommonTableModel model = new LoadConstructionPackageCommonTableModel();
                // Arguments run source first (year, month, revision, orderer code, standard code),
                // then the target in the same order, then the user code.
                model.Duplicate(this.CopyData.Years.Year, this.CopyData.Years.Month, this.CopyData.Years.Revision, this.CopyData.ConstructionPackageOrdererCategoryCode,
                    this.CopyData.ConstructionPackageStandardCategoryCode
                    , this.SelectedConstructionPackageYears.Value.Year, this.SelectedConstructionPackageYears.Value.Month, this.SelectedConstructionPackageYears.Value.Revision,
                    this.SelectedConstructionPackageOrdererCategory.Value.Key, this.SelectedConstructionPackageStandardCategory.Value.Key, DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);

                // Refreshes the target's table list. Once it is non-empty, Paste is disabled again
                // for this selection.
                this.GetConstructionPackageCommonTables();

                MessageBoxView messageBox = new MessageBoxView("Privizo", "正常に終了しました");
                messageBox.ShowDialog();
            }
            catch (Exception e)
            {
                MessageBoxView messageBox = new MessageBoxView("Privizo", e.Message);
                messageBox.ShowDialog();
            }
        }

        /// <summary>
        /// Returning true makes Prism reuse this instance for every navigation to the view, so
        /// selections persist while KeepAlive is true.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
        
        /// <summary>
        /// A value type copied whenever it is assigned, which is why Copy writes each member
        /// directly on the CopyData field.
        /// </summary>
        public struct CopyDatasStruct
        {
            public YearsListViewModel Years;
            public string ConstructionPackageOrdererCategoryCode;
            public string ConstructionPackageStandardCategoryCode;
            public string ConstructionPackageStandardCategoryDisplayKeyValue;
        }
    }
}
