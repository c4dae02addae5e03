/*
 * Drives a Prism screen that loads expense kind definitions from one or more Excel files for a
 * chosen year, month, revision and category. The constructor fills the year list, and the two
 * selection handlers cascade from there: picking a year loads its categories, and picking a
 * category loads its expense kinds. The user adds Excel paths through a file dialog and removes
 * the checked ones. Execute is enabled only while a year, a category, at least one file and a
 * prepared Excel version are all present. It hands everything to LoadExpenseKindModel.Load and
 * then reloads the expense kinds.
 */
using System;
using System.Linq;

using Prism.Commands;
using Reactive.Bindings;
using System.Collections.Generic;
using Privizo.MasterMaintenance.ExcelVersions;
using System.Reactive.Linq;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.DataStore.Models;
using Microsoft.Win32;
using Privizo.MasterMaintenance.Configurations;

namespace Privizo.MasterMaintenance.Pages.LoadExpenseKind.ViewModels
{
    /// <summary>
    /// Implements IRegionMemberLifetime, so Prism reads KeepAlive to decide whether this instance
    /// stays in its region after navigating away, and INavigationAware, so Prism asks it whether it
    /// can be reused.
    /// </summary>
    public class LoadExpenseKindViewModel : Prism.Regions.IRegionMemberLifetime, Prism.Regions.INavigationAware
    {
        public Prism.Regions.IRegionManager RegionManager
        {
            get;
            set;
        }

        public ReactiveCommand ReferenceExcelFileExpenseKindCommand
        {
            get;
            private set;
        }

        public ReactiveCommand ExcludeExcelFileExpenseKindCommand
        {
            get;
            private set;
        }

        public ReactiveCommand ReturnCommand
        {
            get;
            private set;
        }

        public ReactiveCommand ExecuteCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Starts true, so the chosen year, category and file list survive navigation away and
        /// back; Return sets it false so Prism drops this instance when it leaves.
        /// </summary>
        public Boolean KeepAlive
        {
            get;
            set;
        } = true;

        /// <summary>
        /// Gets the expense kind years.
        /// </summary>
        /// <value>The have expense kind years.</value>
        public ReactiveProperty<List<YearsListViewModel>> ExpenseKindYears
        {
            get;
            private set;
        } = new ReactiveProperty<List<YearsListViewModel>>();

        /// <summary>
        /// Gets the selected expense kind years.
        /// </summary>
        /// <value>The select expense kind years.</value>
        public ReactiveProperty<YearsListViewModel> SelectedExpenseKindYears
        {
            get;
            private set;
        } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// Gets the expense kind categories.
        /// </summary>
        /// <value>The expense kind categories.</value>
        public ReactiveProperty<List<KeyValueListViewModel>> ExpenseKindCategories
        {
            get;
            private set;
        } = new ReactiveProperty<List<KeyValueListViewModel>>();

        /// <summary>
        /// Gets the select expense kind category.
        /// </summary>
        /// <value>The select expense kind category.</value>
        public ReactiveProperty<KeyValueListViewModel> SelectedExpenseKindCategory
        {
            get;
            private set;
        } = new ReactiveProperty<KeyValueListViewModel>();

        /// <summary>
        /// Gets the expense kind.
        /// </summary>
        /// <value>The expense kind.</value>
        public ReactiveProperty<List<KeyValueListViewModel>> ExpenseKinds
        {
            get;
            private set;
        } = new ReactiveProperty<List<KeyValueListViewModel>>();

        /// <summary>
        /// Gets the expense kind File paths.
        /// </summary>
        /// <value>The expense kind File paths.</value>
        public ReactiveProperty<List<PathListViewModel>> ExpenseKindFilePaths
        {
            get;
            private set;
        } = new ReactiveProperty<List<PathListViewModel>>();

        /// <summary>
        /// Gets the excel version.
        /// </summary>
        /// <value>The excel version.</value>
        public ExcelVersionViewModel<ExpenseKindExcelVersion> ExcelVersion
        {
            get;
        } = new ExcelVersionViewModel<ExpenseKindExcelVersion>();

        public LoadExpenseKindViewModel(Prism.Regions.IRegionManager regionManager)
        {
            this.RegionManager = regionManager;

            this.ReferenceExcelFileExpenseKindCommand = new ReactiveCommand();
            this.ReferenceExcelFileExpenseKindCommand.Subscribe(_ => this.ReferenceExcelFileExpenseKind());

            // Enabled only while the path list is non-null and has at least one entry; the true
            // argument is the can-execute state until the observable produces its first value.
            this.ExcludeExcelFileExpenseKindCommand = this.ExpenseKindFilePaths.Select(x => (x != null) && (x.Count > 0)).ToReactiveCommand(true);
            this.ExcludeExcelFileExpenseKindCommand.Subscribe(_ => this.ExcludeExcelFileExpenseKind());

            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ => this.Return());
            // All four conditions must hold at once; for example, a selected year and category
            // with two files but an unprepared Excel version yields false and keeps Execute
            // disabled.
            this.ExecuteCommand = this.SelectedExpenseKindYears.Select(x => x != null)
                .CombineLatest(this.SelectedExpenseKindCategory.Select(x => x != null),
                           this.ExpenseKindFilePaths.Select(x => (x != null) && (x.Count > 0)),
                           this.ExcelVersion.RpIsPrepared.Select(x => x),
                           (x, y, z, e) => { return x && y && z && e; }).ToReactiveCommand(true);
            this.ExecuteCommand.Subscribe(_ => this.Execute());

            // PropertyChanged fires when the selected Value changes, which drives the year, then
            // category, then expense kind cascade; the initial year list is loaded only after both
            // handlers are attached.
            this.SelectedExpenseKindYears.PropertyChanged += SelectedExpenseKindYears_PropertyChanged;
            this.SelectedExpenseKindCategory.PropertyChanged += SelectedExpenseKindCategory_PropertyChanged;
            this.GetExpenseKindYears();
        }

        ~LoadExpenseKindViewModel()
        {
            // Detaches the same two handlers that the constructor attached.
            this.SelectedExpenseKindYears.PropertyChanged -= SelectedExpenseKindYears_PropertyChanged;
            this.SelectedExpenseKindCategory.PropertyChanged -= SelectedExpenseKindCategory_PropertyChanged;
        }

        /// <summary>
        /// Selecteds the expense kind years property changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void SelectedExpenseKindYears_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Clears everything that depended on the old year. Setting the selected category to
            // null also raises its own handler, which clears ExpenseKinds and calls
            // GetExpenseKinds; that call returns early because no category is selected.
            this.ExpenseKindCategories.Value = null;
            this.SelectedExpenseKindCategory.Value = null;
            this.ExpenseKinds.Value = null;

            // If the year selection itself became null, this returns at once and the category list
            // stays null.
            this.GetExpenseKindCategories();
        }

        /// <summary>
        /// Selecteds the expense kind category property changed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        private void SelectedExpenseKindCategory_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.ExpenseKinds.Value = null;

            this.GetExpenseKinds();
        }

        /// <summary>
        /// Gets the expense kind years.
        /// </summary>
        private void GetExpenseKindYears()
        {
            ExpenseKindModel model = new ExpenseKindModel();

            // Each stored row becomes one list entry carrying its year, month and revision; this
            // runs only from the constructor.
            ExpenseKindYears.Value = model.GetExpenseKindYears().Select(x => new YearsListViewModel(x.ExpenseKindYear, x.ExpenseKindMonth, x.ExpenseKindRevision)).ToList();
        }

        /// <summary>
        /// Gets the expense kind categories.
        /// </summary>
        private void GetExpenseKindCategories()
        {
            // Guards the cascade when the year selection is cleared.
            if (this.SelectedExpenseKindYears.Value == null)
            {
                return;
            }

            ExpenseKindModel model = new ExpenseKindModel();

            // The category code becomes the entry's Key and its name the display value;
            // GetExpenseKinds and Execute later pass that Key back to the models.
            this.ExpenseKindCategories.Value = model.GetExpenseKindCategories(this.SelectedExpenseKindYears.Value.Year,
                                                                              this.SelectedExpenseKindYears.Value.Month,
                                                                              this.SelectedExpenseKindYears.Value.Revision).Select(x => new KeyValueListViewModel(x.ExpenseKindCategoryCode, x.ExpenseKindCategoryName)).ToList();
        }

        /// <summary>
        /// Gets the expense kinds.
        /// </summary>
        private void GetExpenseKinds()
        {
            // Both selections are required, because the query is scoped by year, month, revision
            // and category code.
            if (this.SelectedExpenseKindYears.Value == null)
            {
                return;
            }

            if (this.SelectedExpenseKindCategory.Value == null)
            {
                return;
            }

            ExpenseKindModel model = new ExpenseKindModel();

            // Each expense kind is mapped to a code and name pair, using the same
            // KeyValueListViewModel shape as the categories.
            this.ExpenseKinds.Value = model.GetExpenseKinds(this.SelectedExpenseKindYears.Value.Year,
                                                            this.SelectedExpenseKindYears.Value.Month,
                                                            this.SelectedExpenseKindYears.Value.Revision,
                                                            this.SelectedExpenseKindCategory.Value.Key).Select(x => new KeyValueListViewModel(x.ExpenseKindCode, x.ExpenseKindName)).ToList();
        }

        /// <summary>
        /// Referenceの経費区分定義EXCELファイル Execute.
        /// </summary>
        private void ReferenceExcelFileExpenseKind()
        {
            var dialog = new OpenFileDialog();
            dialog.Title = "ファイル選択";
            // The starting folder comes from the shared ExcelConfiguration instance.
            dialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            // FilterIndex is 1-based, so the .xlsx filter, the first pair in Filter, is
            // preselected, with an all-files option as the second.
            dialog.FilterIndex = 1;
            dialog.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            dialog.Multiselect = true;

            var result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool; if the dialog is cancelled or closed, it returns
            // false and the current list is left unchanged.
            if (result == true)
            {
                // Builds a fresh list holding the earlier paths followed by the newly chosen ones,
                // and assigns the new reference so the property notifies and both command states
                // re-evaluate. No duplicate check is made, so picking the same file twice lists it
                // twice.
                List<PathListViewModel> paths = new List<PathListViewModel>();
                if (this.ExpenseKindFilePaths.Value != null)
                {
                    foreach (var path in this.ExpenseKindFilePaths.Value)
                    {
                        paths.Add(new PathListViewModel(path.Path));
                    }
                }

                foreach (var path in dialog.FileNames)
                {
                    paths.Add(new PathListViewModel(path));
                }
                this.ExpenseKindFilePaths.Value = paths;
            }
        }

        /// <summary>
        /// Excludes the EXCELファイル Execute.
        /// </summary>
        private void ExcludeExcelFileExpenseKind()
        {
            // Keeps only the unchecked entries. If every entry was checked, the new list is empty,
            // which disables both Exclude and Execute.
            List<PathListViewModel> paths = new List<PathListViewModel>();
            // Value is non-null here because the command can only run while the list has entries.
            foreach (var path in this.ExpenseKindFilePaths.Value)
            {
                if (path.IsSelected == false)
                {
                    paths.Add(path);
                }
            }
            this.ExpenseKindFilePaths.Value = paths;
        }

        /// <summary>
        /// Return.
        /// </summary>
        private void Return()
        {
            // Must be set before navigating so Prism removes this instance when the region
            // switches to the main menu.
            this.KeepAlive = false;
            this.RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        /// <summary>
        /// Execute.
        /// </summary>
        private void Execute()
        {

            // Every value passed to Load is read from the current selections; Execute can run only
            // when the combined condition above holds, so the selections and the path list are
            // set.
            LoadExpenseKindModel model = new LoadExpenseKindModel();

            try
            {
                // File paths are passed in list order, along with the version chosen in
                // ExcelVersion and the management user code of the current DataManagerModel user.
                model.Load(this.SelectedExpenseKindYears.Value.Year,
                           this.SelectedExpenseKindYears.Value.Month,
                           this.SelectedExpenseKindYears.Value.Revision,
                           this.SelectedExpenseKindCategory.Value.Key,
                           this.ExpenseKindFilePaths.Value.Select(x => x.Path).ToList(),
                           ExcelVersion.GetVersion(),
                           DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);

                // Reloads the expense kinds for the same year and category so the screen shows the
                // newly loaded data before the completion message.
                this.GetExpenseKinds();
                var messageBox = new Privizo.MasterMaintenance.Windows.MessageBox.Views.MessageBoxView("Privizo", "正常に終了しました");
                messageBox.ShowDialog();
            }
            catch (Exception e)
            {
                // Any exception from loading is written to the console in full, and only its
                // Message is shown to the user; the selections and file list are kept so the load
                // can be retried.
                Console.WriteLine(e);
                var messageBox = new Privizo.MasterMaintenance.Windows.MessageBox.Views.MessageBoxView("Privizo", e.Message);
                messageBox.ShowDialog();
            }
        }

        public bool IsNavigationTarget(Prism.Regions.NavigationContext navigationContext)
        {
            // Always returning true makes Prism reuse this instance whenever this view is
            // navigated to again, keeping its state while KeepAlive is true.
            return true;
        }

        /// <summary>
        /// Nothing happens when navigating away; the region lifetime is governed only by KeepAlive.
        /// </summary>
        public void OnNavigatedFrom(Prism.Regions.NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// No navigation parameters are read, and the year list is loaded in the constructor rather
        /// than here.
        /// </summary>
        public void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
        {
        }
    }
}
