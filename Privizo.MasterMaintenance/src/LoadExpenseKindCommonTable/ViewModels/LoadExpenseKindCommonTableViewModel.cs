/*
 * A Prism page view model for loading Excel files of expense-kind common tables into the store for
 * one chosen year, month and revision and one category. Choices cascade: picking a year reloads
 * the categories, and picking a category reloads the common tables already stored for it. The user
 * builds a file list through an open-file dialog and can remove checked entries. Execute becomes
 * available only when a year, a category, at least one file and a prepared Excel version are all
 * present. After a successful load, the table list is refreshed and a completion message box is
 * shown.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;

namespace Privizo.MasterMaintenance.Pages.LoadExpenseKindCommonTable.ViewModels
{
    using Privizo.MariaDB.DBEntities;
    using Privizo.MasterMaintenance.DataStore.Models;
    using Privizo.MasterMaintenance.ExcelVersions;
    using Privizo.MasterMaintenance.Models;
    using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
    using Privizo.MasterMaintenance.Windows.MessageBox.Views;

    public class LoadExpenseKindCommonTableViewModel : IRegionMemberLifetime, INavigationAware
    {
        public IRegionManager RegionManager { get; set; }
        /// <summary>
        /// True by default, so Prism keeps this instance in the region when the user navigates
        /// away, and its selections and file list survive. Return sets it to false before leaving.
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        public ReactiveCommand ReferenceExcelFileExpenseKindCommonTableCommand { get; private set; }
        public ReactiveCommand ExcludeExcelFileExpenseKindCommonTableCommand { get; private set; }
        public ReactiveCommand ReturnCommand { get; private set; }
        public ReactiveCommand ExecuteCommand { get; private set; }

        public ReactiveProperty<List<YearsListViewModel>> ExpenseKindYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
        public ReactiveProperty<YearsListViewModel> SelectedExpenseKindYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> ExpenseKindCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedExpenseKindCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> ExpenseKindCommonTables { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        /// <summary>
        /// This list is always replaced with a new list rather than changed in place. That makes
        /// the property raise a change, so the commands that watch it re-check whether they can
        /// run.
        /// </summary>
        public ReactiveProperty<List<PathListViewModel>> ExpenseKindCommonTableFilePaths { get; private set; } = new ReactiveProperty<List<PathListViewModel>>();
        public ExcelVersionViewModel<ExpenseKindCommonTableExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<ExpenseKindCommonTableExcelVersion>();

        public LoadExpenseKindCommonTableViewModel(IRegionManager regionManager)
        {
            this.RegionManager = regionManager;

            this.ReferenceExcelFileExpenseKindCommonTableCommand = new ReactiveCommand();
            this.ReferenceExcelFileExpenseKindCommonTableCommand.Subscribe(_ => this.ReferenceExcelFileExpenseKindCommonTable());

            // Enabled only while the file list is non-null and non-empty. This also lets the
            // exclude handler assume Value is not null.
            this.ExcludeExcelFileExpenseKindCommonTableCommand = this.ExpenseKindCommonTableFilePaths.Select(x => x != null && x.Count > 0).ToReactiveCommand();
            this.ExcludeExcelFileExpenseKindCommonTableCommand.Subscribe(_ => this.ExcludeExcelFileExpenseKindCommonTable());

            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ => this.Return());

            // CombineLatest needs a value from each of the four sources before it decides.
            // ReactiveProperty pushes its current value on subscribe, so the command starts out
            // disabled. For example, with a year chosen, a null category and two files, the result
            // is true&false&true&e, which is false.
            this.ExecuteCommand = 
                this.SelectedExpenseKindYears.Select(x => x != null)
                .CombineLatest(
                    this.SelectedExpenseKindCategory.Select(x => x != null),
                    this.ExpenseKindCommonTableFilePaths.Select(x => x != null && x.Count>0),
                    this.ExcelVersion.RpIsPrepared.Select(x=>x),
                    (x,y,z,e) => x&y&z&e
                    )
                .ToReactiveCommand();
            this.ExecuteCommand.Subscribe(_ => this.Execute());

            // PropertyChanged fires on every Value change, including the nulls the handlers set
            // themselves. Because of this, the year handler also triggers the category handler.
            SelectedExpenseKindYears.PropertyChanged += SelectedExpenseKindYears_PropertyChanged;
            SelectedExpenseKindCategory.PropertyChanged += SelectedExpenseKindCategory_PropertyChanged;

            // Years are read once, at construction. Because KeepAlive is true, they are not reread
            // when the page is revisited.
            GetExpenseKindYears();
        }

        ~LoadExpenseKindCommonTableViewModel()
        {
            SelectedExpenseKindYears.PropertyChanged -= SelectedExpenseKindYears_PropertyChanged;
            SelectedExpenseKindCategory.PropertyChanged -= SelectedExpenseKindCategory_PropertyChanged;
        }

        /// <summary>
        /// Dependent lists are cleared before reloading. Setting the category to null fires its
        /// handler, which clears the tables again and then returns early because no category is
        /// selected.
        /// </summary>
        private void SelectedExpenseKindYears_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ExpenseKindCategories.Value = null;
            SelectedExpenseKindCategory.Value = null;
            ExpenseKindCommonTables.Value = null;

            GetExpenseKindCategories();
        }

        private void SelectedExpenseKindCategory_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ExpenseKindCommonTables.Value = null;

            GetExpenseKindCommonTables();
        }
        
        private void GetExpenseKindYears()
        {
            var model = new ExpenseKindModel();
            ExpenseKindYears.Value = model.GetExpenseKindYears().Select(x => new YearsListViewModel(x.ExpenseKindYear, x.ExpenseKindMonth, x.ExpenseKindRevision)).ToList();
        }

        /// <summary>
        /// Returns early when the year is cleared, which leaves the categories null.
        /// </summary>
        private void GetExpenseKindCategories()
        {
            if (SelectedExpenseKindYears.Value == null)
            {
                return;
            }

            var model = new ExpenseKindModel();
            ExpenseKindCategories.Value = model.GetExpenseKindCategories(SelectedExpenseKindYears.Value.Year, SelectedExpenseKindYears.Value.Month, SelectedExpenseKindYears.Value.Revision).Select(x => new KeyValueListViewModel(x.ExpenseKindCategoryCode, x.ExpenseKindCategoryName)).ToList();
        }

        private void GetExpenseKindCommonTables()
        {
            if (SelectedExpenseKindYears.Value == null)
            {
                return;
            }
            if (SelectedExpenseKindCategory.Value == null)
            {
                return;
            }

            var model = new ExpenseKindModel();
            // The label is the title alone when CommonTableNumber is exactly the empty string.
            // Otherwise it is the number and title joined by a space, so number "3" and title
            // "Rent" give "3 Rent". A null number takes the format branch and yields a leading
            // space.
            ExpenseKindCommonTables.Value = model.GetExpenseKindCommonTables(SelectedExpenseKindYears.Value.Year, SelectedExpenseKindYears.Value.Month, SelectedExpenseKindYears.Value.Revision, SelectedExpenseKindCategory.Value.Key).Select(x => new KeyValueListViewModel(x.CommonTableCode, (x.CommonTableNumber == "" ? x.CommonTableTitle : String.Format("{0} {1}", x.CommonTableNumber, x.CommonTableTitle)))).ToList();
        }

        /// <summary>
        /// Chosen files are appended after the existing ones, and duplicates are not filtered out.
        /// Existing entries are rebuilt from their path only, so the list is a new instance.
        /// Cancelling the dialog leaves the list untouched.
        /// </summary>
        private void ReferenceExcelFileExpenseKindCommonTable()
        {
            var view = new Microsoft.Win32.OpenFileDialog();
            view.Title = "ファイル選択";
            view.InitialDirectory = Privizo.MasterMaintenance.Configurations.ExcelConfiguration.GetInstance().InitialDirectory;
            view.FilterIndex = 1;
            view.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            view.Multiselect = true;
            if (view.ShowDialog() == true)
            {
                var value = new List<PathListViewModel>();
                if (ExpenseKindCommonTableFilePaths.Value != null)
                {
                    foreach (var i in ExpenseKindCommonTableFilePaths.Value)
                    {
                        value.Add(new PathListViewModel(i.Path));
                    }
                }
                foreach (var i in view.FileNames)
                {
                    value.Add(new PathListViewModel(i));
                }
                ExpenseKindCommonTableFilePaths.Value = value;
            }
        }

        /// <summary>
        /// Keeps only the unchecked entries. If every entry is checked, the list becomes empty,
        /// which disables both Exclude and Execute.
        /// </summary>
        private void ExcludeExcelFileExpenseKindCommonTable()
        {
            var value = new List<PathListViewModel>();
            foreach (var i in ExpenseKindCommonTableFilePaths.Value)
            {
                if (!i.IsSelected)
                {
                    value.Add(i);
                }
            }
            ExpenseKindCommonTableFilePaths.Value = value;
        }

        /// <summary>
        /// KeepAlive is cleared first so the region discards this instance on navigation. The next
        /// visit then starts with a fresh page.
        /// </summary>
        private void Return()
        {
            this.KeepAlive = false;
            this.RegionManager.RequestNavigate("MainRegion", nameof(Pages.MainMenu.Views.MainMenuView));
        }

        /// <summary>
        /// The paths are passed in list order, together with the chosen Excel version and the
        /// current management user's code. If Load throws, the table list is not refreshed. The
        /// exception is not rethrown; only its message is shown.
        /// </summary>
        private void Execute()
        {
            try
            {
                var model = new Models.LoadExpenseKindCommonTableModel();
                model.Load(SelectedExpenseKindYears.Value.Year, SelectedExpenseKindYears.Value.Month, SelectedExpenseKindYears.Value.Revision, SelectedExpenseKindCategory.Value.Key, ExpenseKindCommonTableFilePaths.Value.Select(x=>x.Path).ToList(), ExcelVersion.GetVersion(), DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);
                // Reloads the common tables for the same year and category, so the list reflects
                // what was just loaded.
                GetExpenseKindCommonTables();
                var message = new MessageBoxView("Privizo", "正常に終了しました");
                message.ShowDialog();
            }
            catch (Exception ex)
            {
                var message = new MessageBoxView("Privizo", ex.Message);
                message.ShowDialog();
            }
        }

        /// <summary>
        /// Always true, so Prism reuses this kept-alive instance instead of creating a new one when
        /// the page is navigated to again.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Nothing is reset on arrival, so a reused instance shows the previous selections and file
        /// list.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
    }
}
