/*
 * View model for a page that loads basic unit price memo Excel files for a chosen
 * year/month/revision and category. The constructor wires commands whose enabled state is derived
 * from the reactive properties, and it fills the year list at once. Selecting a year reloads the
 * categories. Selecting a category calls CreateBasicUnitPriceDisplayCodeDuplicateChackData and
 * reloads the unit price list. Execute passes the selection, the file paths, the Excel version and
 * the current management user code to LoadWithDuplicateCheck, then refreshes the same data and
 * reports success, or the exception message, in a message box.
 */
using Microsoft.Win32;
using Prism.Regions;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace Privizo.MasterMaintenance.Pages.LoadBasicUnitPriceMemo.ViewModels
{
    internal class LoadBasicUnitPriceMemoViewModel : BaseDuplicateCheckableViewModel
    {
        public ReactiveProperty<List<YearsListViewModel>> BasicUnitPriceYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
        public ReactiveProperty<YearsListViewModel> SelectedBasicUnitPriceYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> BasicUnitPriceCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedBasicUnitPriceCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> BasicUnitPrices { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<List<PathListViewModel>> BasicUnitPriceMemoFilePaths { get; private set; } = new ReactiveProperty<List<PathListViewModel>>();
        public ExcelVersionViewModel<BasicUnitPriceMemoExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<BasicUnitPriceMemoExcelVersion>();

        public ReactiveCommand ReferenceExcelFileBasicUnitPriceMemoCommand { get; private set; }
        public ReactiveCommand ExcludeExcelFileBasicUnitPriceMemoCommand { get; private set; }
        public ReactiveCommand ReturnCommand { get; private set; }
        public ReactiveCommand ExecuteCommand { get; private set; }

        public LoadBasicUnitPriceMemoViewModel(IRegionManager regionManager) : base(regionManager)
        {
            ReferenceExcelFileBasicUnitPriceMemoCommand = new ReactiveCommand();
            ReferenceExcelFileBasicUnitPriceMemoCommand.Subscribe(_ => ReferenceExcelFileBasicUnitPriceMemo());

            // Exclude is enabled only while the file list is non-null and has at least one entry.
            // It disables itself again once every file has been removed.
            ExcludeExcelFileBasicUnitPriceMemoCommand = BasicUnitPriceMemoFilePaths
                .Select(x => x != null && x.Count() > 0)
                .ToReactiveCommand();
            ExcludeExcelFileBasicUnitPriceMemoCommand.Subscribe(_ => ExcludeExcelFileBasicUnitPriceMemo());

            ReturnCommand = new ReactiveCommand();
            ReturnCommand.Subscribe(_ => Return());

            // Each property publishes its current value on subscription, so CombineLatest emits at
            // once and Execute starts disabled. It is enabled only when a year, a category, a
            // non-empty file list and a prepared Excel version are all present. This is why
            // Execute can dereference those values without null checks.
            ExecuteCommand = SelectedBasicUnitPriceYears
            .Select(x => x != null)
            .CombineLatest(
                SelectedBasicUnitPriceCategory.Select(x => x != null),
                BasicUnitPriceMemoFilePaths.Select(x => x != null && x.Count() > 0),
                ExcelVersion.RpIsPrepared.Select(x => x),
                (x, y, z, e) => x && y && z && e)
            .ToReactiveCommand();
            ExecuteCommand.Subscribe(_ => Execute());

            // These handlers run when a property's Value changes, which drives the year →
            // categories → prices cascade.
            SelectedBasicUnitPriceYears.PropertyChanged += SelectedBasicUnitPriceYears_PropertyChanged;
            SelectedBasicUnitPriceCategory.PropertyChanged += SelectedBasicUnitPriceCategory_PropertyChanged;

            // Loaded here so the year list is already filled when the page first shows.
            GetBasicUnitPriceYears();
        }

        /// <summary>
        /// Detaches the cascade handlers from this instance's own properties when it is finalized.
        /// </summary>
        ~LoadBasicUnitPriceMemoViewModel()
        {
            SelectedBasicUnitPriceYears.PropertyChanged -= SelectedBasicUnitPriceYears_PropertyChanged;
            SelectedBasicUnitPriceCategory.PropertyChanged -= SelectedBasicUnitPriceCategory_PropertyChanged;
        }


        private void SelectedBasicUnitPriceYears_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            GetBasicUnitPriceCategories();
        }

        /// <summary>
        /// Either value may be null at this point, and GetBasicUnitPrices then clears the price
        /// list.
        /// </summary>
        private void SelectedBasicUnitPriceCategory_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            CreateBasicUnitPriceDisplayCodeDuplicateChackData(SelectedBasicUnitPriceYears.Value, SelectedBasicUnitPriceCategory.Value);

            GetBasicUnitPrices();
        }

        private void GetBasicUnitPriceYears()
        {
            var model = new BasicUnitPriceModel();
            BasicUnitPriceYears.Value = model
                   .GetBasicUnitPriceYears().Select(x => new YearsListViewModel(x.BasicUnitPriceYear, x.BasicUnitPriceMonth, x.BasicUnitPriceRevision)).ToList();
        }

        private void GetBasicUnitPriceCategories()
        {
            // With no year selected, the category list keeps its current value instead of being
            // cleared.
            if (SelectedBasicUnitPriceYears.Value == null)
            {
                return;
            }

            var model = new BasicUnitPriceModel();
            var dbEntities = model
                   .GetBasicUnitPriceCategories(SelectedBasicUnitPriceYears.Value.Year, SelectedBasicUnitPriceYears.Value.Month, SelectedBasicUnitPriceYears.Value.Revision);

            // An empty query result is stored as null rather than as an empty list.
            if (dbEntities.Count == 0)
            {
                BasicUnitPriceCategories.Value = null;
            }
            else
            {
                BasicUnitPriceCategories.Value = dbEntities.Select(x => new KeyValueListViewModel(x.BasicUnitPriceCategoryCode, x.BasicUnitPriceCategoryName)).ToList();
            }
        }

        private void GetBasicUnitPrices()
        {
            // A missing year or category clears the price list so stale prices are not shown.
            if (SelectedBasicUnitPriceYears.Value == null || SelectedBasicUnitPriceCategory.Value == null)
            {
                BasicUnitPrices.Value = null;
                return;
            }

            var model = new BasicUnitPriceModel();
            var dbEntities = model
                   .GetBasicUnitPrices(SelectedBasicUnitPriceYears.Value.Year, SelectedBasicUnitPriceYears.Value.Month, SelectedBasicUnitPriceYears.Value.Revision, SelectedBasicUnitPriceCategory.Value.Key);

            if (dbEntities.Count == 0)
            {
                BasicUnitPrices.Value = null;
            }
            else
            {
                // The display text appends the standard name after a space only when it is not
                // empty. For example, name "Pipe" with standard "20A" gives "Pipe 20A", and with
                // standard "" gives "Pipe".
                BasicUnitPrices.Value = dbEntities.Select(x => new KeyValueListViewModel(x.BasicUnitPriceCode, x.BasicUnitPriceName + (x.BasicUnitPriceStandardName == "" ? "" : " " + x.BasicUnitPriceStandardName))).ToList();
            }
        }

        private void ReferenceExcelFileBasicUnitPriceMemo()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "ファイル選択";
            openFileDialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            openFileDialog.FilterIndex = 1;
            openFileDialog.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            openFileDialog.Multiselect = true;

            // ShowDialog returns a nullable bool, so cancel or close leaves the list unchanged.
            if (openFileDialog.ShowDialog() == true)
            {
                // A new list is built and assigned instead of adding to the existing one. The
                // ReactiveProperty then sees a new reference, raises a change, and both commands
                // re-evaluate. Files are appended after the existing entries without removing
                // duplicates: with [a.xlsx], choosing b.xlsx and c.xlsx gives [a, b, c], and
                // choosing a.xlsx again lists it twice.
                List<PathListViewModel> basicUnitPriceMemoFilePaths = new List<PathListViewModel>();

                if (BasicUnitPriceMemoFilePaths.Value != null)
                {
                    foreach (var basicUnitPriceMemoFilePath in BasicUnitPriceMemoFilePaths.Value)
                    {
                        basicUnitPriceMemoFilePaths.Add(new PathListViewModel(basicUnitPriceMemoFilePath.Path));
                    }
                }

                foreach (string filePath in openFileDialog.FileNames)
                {
                    basicUnitPriceMemoFilePaths.Add(new PathListViewModel(filePath));
                }

                BasicUnitPriceMemoFilePaths.Value = basicUnitPriceMemoFilePaths;
            }
        }

        /// <summary>
        /// Keeps only the entries whose IsSelected is false and assigns them as a new list. For
        /// example, [a (selected), b] becomes [b]. The Value is non-null here because the command
        /// is disabled otherwise.
        /// </summary>
        private void ExcludeExcelFileBasicUnitPriceMemo()
        {
            List<PathListViewModel> basicUnitPriceMemoFilePaths = new List<PathListViewModel>();

            foreach (var basicUnitPriceMemoFilePath in BasicUnitPriceMemoFilePaths.Value)
            {
                if (!basicUnitPriceMemoFilePath.IsSelected)
                {
                    basicUnitPriceMemoFilePaths.Add(basicUnitPriceMemoFilePath);
                }
            }

            BasicUnitPriceMemoFilePaths.Value = basicUnitPriceMemoFilePaths;
        }

        private void Return()
        {
            // The duplicate-check data is reset with nulls before leaving the page.
            CreateBasicUnitPriceDisplayCodeDuplicateChackData(null, null);

            // KeepAlive is cleared before navigating MainRegion back to MainMenuView.
            KeepAlive = false;
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        private void Execute()
        {
            try
            {
                // Any exception thrown by the load or the refresh below is shown as its message,
                // and the success message is then skipped.
                LoadWithDuplicateCheck(
                    new LoadBasicUnitPriceMemoModel(
                        SelectedBasicUnitPriceYears.Value.Year, SelectedBasicUnitPriceYears.Value.Month, SelectedBasicUnitPriceYears.Value.Revision, SelectedBasicUnitPriceCategory.Value.Key,
                        BasicUnitPriceMemoFilePaths.Value.Select(x => x.Path).ToArray(),
                        ExcelVersion.GetVersion(), DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode));

                // After a successful load, the duplicate-check data and the price list are rebuilt
                // for the same selection, so they reflect what was just loaded.
                CreateBasicUnitPriceDisplayCodeDuplicateChackData(SelectedBasicUnitPriceYears.Value, SelectedBasicUnitPriceCategory.Value);

                GetBasicUnitPrices();
                var message = new MessageBoxView("Privizo", "正常に終了しました");
                message.ShowDialog();
            }
            catch (Exception e)
            {
                var message = new MessageBoxView("Privizo", e.Message);
                message.ShowDialog();
            }
        }
    }
}
