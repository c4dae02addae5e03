/*
 * Drives a page that loads sundry-expense Excel files for one basic-unit-price year/month/revision
 * and category. The constructor loads the year list. Choosing a year reloads the categories, and
 * choosing a category rebuilds the base class's duplicate-check data and reloads the unit price
 * list. Files are added through a dialog, and the checked ones can be removed. Execute is enabled
 * only when a year, a category, a non-empty file list and a prepared Excel version are all
 * present; it then runs the load through the base class's duplicate check and refreshes the
 * prices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Microsoft.Win32;
using Prism.Regions;
using Reactive.Bindings;
using System.ComponentModel;

using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;

namespace Privizo.MasterMaintenance.Pages.LoadBasicUnitPriceSundryExpense.ViewModels {
    internal class LoadBasicUnitPriceSundryExpenseViewModel : BaseDuplicateCheckableViewModel {
        public ReactiveProperty<List<YearsListViewModel>> BasicUnitPriceYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
        public ReactiveProperty<YearsListViewModel> SelectedBasicUnitPriceYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> BasicUnitPriceCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedBasicUnitPriceCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> BasicUnitPrices { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<List<PathListViewModel>> BasicUnitPriceSundryExpenseFilePaths { get; private set; } = new ReactiveProperty<List<PathListViewModel>>();
        public ExcelVersionViewModel<BasicUnitPriceSundryExpenseExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<BasicUnitPriceSundryExpenseExcelVersion>();
        public ReactiveCommand ReferenceExcelFileBasicUnitPriceSundryExpenseCommand { get; private set; }
        public ReactiveCommand ExcludeExcelFileBasicUnitPriceSundryExpenseCommand { get; private set; }
        public ReactiveCommand ReturnCommand { get; private set; }
        public ReactiveCommand ExecuteCommand { get; private set; }

        public LoadBasicUnitPriceSundryExpenseViewModel(IRegionManager regionManager) : base(regionManager) {
            this.ReferenceExcelFileBasicUnitPriceSundryExpenseCommand = new ReactiveCommand();
            this.ReferenceExcelFileBasicUnitPriceSundryExpenseCommand.Subscribe(_ => {
                this.ReferenceExcelFileBasicUnitPriceSundryExpense();
            });

            // Exclude is enabled only while the file list is non-null and non-empty, so
            // ExcludeExcelFileBasicUnitPriceSundryExpense can walk Value without a null check.
            this.ExcludeExcelFileBasicUnitPriceSundryExpenseCommand = this.BasicUnitPriceSundryExpenseFilePaths.Select(x => x != null && x.Count() > 0).ToReactiveCommand();
            this.ExcludeExcelFileBasicUnitPriceSundryExpenseCommand.Subscribe(_ => {
                this.ExcludeExcelFileBasicUnitPriceSundryExpense();
            });

            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ => {
                this.Return();
            });

            // Execute is enabled only while all four conditions are true at once. Execute
            // dereferences the selected year, the category and the file list without null checks
            // and relies on this gate.
            this.ExecuteCommand = this.SelectedBasicUnitPriceYears.Select(x => x != null)
                .CombineLatest(this.SelectedBasicUnitPriceCategory.Select(x => x != null),
                this.BasicUnitPriceSundryExpenseFilePaths.Select(x => x != null && x.Count() > 0),
                this.ExcelVersion.RpIsPrepared.Select(x => x),
                (x, y, z, e) => x && y && z && e).ToReactiveCommand();
            this.ExecuteCommand.Subscribe(_ => {
                this.Execute();
            });

            // These are plain PropertyChanged handlers rather than Rx subscriptions, so they run
            // on each change of Value, including a change back to null.
            SelectedBasicUnitPriceYears.PropertyChanged += SelectedBasicUnitPriceYears_PropertyChanged;
            SelectedBasicUnitPriceCategory.PropertyChanged += SelectedBasicUnitPriceCategory_PropertyChanged;
            this.GetBasicUnitPriceYears();
        }

        ~LoadBasicUnitPriceSundryExpenseViewModel() {
            SelectedBasicUnitPriceYears.PropertyChanged -= SelectedBasicUnitPriceYears_PropertyChanged;
            SelectedBasicUnitPriceCategory.PropertyChanged -= SelectedBasicUnitPriceCategory_PropertyChanged;
        }

        /// <summary>
        /// Changing the year reloads the categories for the new year/month/revision; the current
        /// category selection is left as it is.
        /// </summary>
        private void SelectedBasicUnitPriceYears_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            this.GetBasicUnitPriceCategories();
        }

        private void SelectedBasicUnitPriceCategory_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // The current year and category are passed to the base class even when either is null,
            // and the prices are then reloaded, which clears them if either selection is null.
            CreateBasicUnitPriceDisplayCodeDuplicateChackData(this.SelectedBasicUnitPriceYears.Value, this.SelectedBasicUnitPriceCategory.Value);
            this.GetBasicUnitPrices();
        }

        private void GetBasicUnitPriceYears() {
            var model = new BasicUnitPriceModel();
            var yearsList = model.GetBasicUnitPriceYears();
            this.BasicUnitPriceYears.Value = yearsList.Select(x => new YearsListViewModel(x.BasicUnitPriceYear, x.BasicUnitPriceMonth, x.BasicUnitPriceRevision)).ToList();
        }

        /// <summary>
        /// With no year selected, the method returns and leaves the existing category list
        /// untouched. An empty query result is stored as null rather than as an empty list.
        /// </summary>
        private void GetBasicUnitPriceCategories() {
            if (this.SelectedBasicUnitPriceYears.Value == null) {
                return;
            }
            var model = new BasicUnitPriceModel();
            var basicUnitPriceCategoryList = model.GetBasicUnitPriceCategories(SelectedBasicUnitPriceYears.Value.Year, SelectedBasicUnitPriceYears.Value.Month, SelectedBasicUnitPriceYears.Value.Revision);
            if (basicUnitPriceCategoryList.Count == 0) {
                this.BasicUnitPriceCategories.Value = null;
            } else {
                this.BasicUnitPriceCategories.Value = basicUnitPriceCategoryList.Select(x => new KeyValueListViewModel(x.BasicUnitPriceCategoryCode, x.BasicUnitPriceCategoryName)).ToList();
            }
        }

        /// <summary>
        /// If either selection is missing, the price list is cleared so it never shows prices from
        /// an earlier category.
        /// </summary>
        private void GetBasicUnitPrices() {
            if (this.SelectedBasicUnitPriceYears.Value == null || this.SelectedBasicUnitPriceCategory.Value == null) {
                this.BasicUnitPrices.Value = null;
                return;
            }
            var model = new BasicUnitPriceModel();
            var basicUnitPriceCategoryList = model.GetBasicUnitPrices(SelectedBasicUnitPriceYears.Value.Year, SelectedBasicUnitPriceYears.Value.Month, SelectedBasicUnitPriceYears.Value.Revision, SelectedBasicUnitPriceCategory.Value.Key);
            if (basicUnitPriceCategoryList.Count == 0) {
                this.BasicUnitPrices.Value = null;
            } else {
                // The display text is the name plus a space and the standard name. For example,
                // name "Pipe" with standard "20A" gives "Pipe 20A", and an empty standard name
                // gives just "Pipe".
                this.BasicUnitPrices.Value = basicUnitPriceCategoryList.Select(x => new KeyValueListViewModel(x.BasicUnitPriceCode, x.BasicUnitPriceName+(x.BasicUnitPriceStandardName == "" ? "" : (" " + x.BasicUnitPriceStandardName)))).ToList();
            }
        }

        private void ReferenceExcelFileBasicUnitPriceSundryExpense() {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "ファイル選択";
            openFileDialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            openFileDialog.FilterIndex = 1;
            openFileDialog.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            openFileDialog.Multiselect = true;

            // ShowDialog returns bool?, so comparing it to true treats both cancel (false) and
            // null as no selection.
            if (openFileDialog.ShowDialog() == true) {
                // A new list is built and assigned so that the ReactiveProperty gets a new
                // reference and raises its change, which re-evaluates both command gates. Existing
                // entries are recreated from their Path alone, and the new files are appended
                // after them in dialog order. The same file picked twice is listed twice.
                var paths = new List<PathListViewModel>();
                if (this.BasicUnitPriceSundryExpenseFilePaths.Value != null) {
                    foreach (var path in this.BasicUnitPriceSundryExpenseFilePaths.Value) {
                        paths.Add(new PathListViewModel(path.Path));
                    }
                }
                foreach (var path in openFileDialog.FileNames) {
                    paths.Add(new PathListViewModel(path));
                }

                this.BasicUnitPriceSundryExpenseFilePaths.Value = paths;
            }
        }

        /// <summary>
        /// Only entries with IsSelected false are kept. Assigning the new list can leave it empty,
        /// which disables both Exclude and Execute.
        /// </summary>
        private void ExcludeExcelFileBasicUnitPriceSundryExpense() {
            List<PathListViewModel> paths = new List<PathListViewModel>();
            foreach (var path in this.BasicUnitPriceSundryExpenseFilePaths.Value) {
                if (path.IsSelected == false) {
                    paths.Add(path);
                }
            }

            this.BasicUnitPriceSundryExpenseFilePaths.Value = paths;
        }

        /// <summary>
        /// The duplicate-check data is reset with nulls and KeepAlive is dropped before navigating
        /// back to the main menu.
        /// </summary>
        private void Return() {
            CreateBasicUnitPriceDisplayCodeDuplicateChackData(null, null);
            this.KeepAlive = false;

            base.RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        private void Execute() {
            try {
                // The file paths go to the model in list order, together with the chosen Excel
                // version and the code of the current management user from DataManagerModel.
                var model = new LoadBasicUnitPriceSundryExpenseModel(
                    this.SelectedBasicUnitPriceYears.Value.Year,
                    this.SelectedBasicUnitPriceYears.Value.Month,
                    this.SelectedBasicUnitPriceYears.Value.Revision,
                    this.SelectedBasicUnitPriceCategory.Value.Key,
                    this.BasicUnitPriceSundryExpenseFilePaths.Value.Select(x => x.Path).ToArray(),
                    this.ExcelVersion.GetVersion(),
                    DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode
                );

                // If the model constructor or the load throws, the catch shows the exception
                // message, and the refresh and success message below are skipped.
                LoadWithDuplicateCheck(model);

                // After a successful load, the duplicate-check data is rebuilt and the price list
                // is reloaded so they reflect the rows just loaded.
                CreateBasicUnitPriceDisplayCodeDuplicateChackData(this.SelectedBasicUnitPriceYears.Value, this.SelectedBasicUnitPriceCategory.Value);
                this.GetBasicUnitPrices();
                var dialog = new MessageBoxView("Privizo", "正常に終了しました");
                dialog.ShowDialog();
            } catch (Exception e) {
                var dialog = new MessageBoxView("Privizo", e.Message);
                dialog.ShowDialog();
            }

        }
    }
}
