/*
 * Runs a single import. The user picks a yardstick year, month and revision, then an orderer
 * category, then a standard category, together with an Excel file and an Excel version, and the
 * Excel data is loaded through LoadYardstickToExpenseKindAggregateModel. The year list is loaded
 * once in the constructor, and each later list is loaded from the choice made before it. A new
 * choice clears every list and selection below it, so a lower choice never survives a change above
 * it. ExecuteCommand is enabled only while every input is present, and success or any exception is
 * reported in a message box.
 */
using Microsoft.Win32;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.Elements;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using System.Linq;
using System.Reactive.Linq;

namespace Privizo.MasterMaintenance.Pages.GiveExpenseKindAggregateToYardstick.ViewModels
{
    internal class GiveExpenseKindAggregateToYardstickViewModel : Prism.Regions.IRegionMemberLifetime, Prism.Regions.INavigationAware
    {
        public IRegionManager RegionManager { get; set; }

        /// <summary>
        /// Prism keeps this view in its region after navigation away while this is true; Return
        /// sets it to false so the view is dropped when leaving for the main menu.
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        /// <summary>
        /// Filled once by GetYardstickYears in the constructor; each entry's Year, Month and
        /// Revision together form the key for the category queries.
        /// </summary>
        public ReactiveProperty<System.Collections.Generic.List<YearsListViewModel>> YardstickYears { get; private set; } = new ReactiveProperty<System.Collections.Generic.List<YearsListViewModel>>();

        public ReactiveProperty<YearsListViewModel> SelectedYardstickYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// Null until a year is selected, and reset to null before every reload, so the list never
        /// shows categories of a previous year.
        /// </summary>
        public ReactiveProperty<System.Collections.Generic.List<KeyValueListViewModel>> YardstickOrdererCategories { get; private set; } = new ReactiveProperty<System.Collections.Generic.List<KeyValueListViewModel>>();

        public ReactiveProperty<KeyValueListViewModel> SelectedYardstickOrdererCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        public ReactiveProperty<System.Collections.Generic.List<KeyValueListViewModel>> YardstickStandardCategories { get; private set; } = new ReactiveProperty<System.Collections.Generic.List<KeyValueListViewModel>>();

        public ReactiveProperty<KeyValueListViewModel> SelectedYardstickStandardCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        /// <summary>
        /// Stays null until the file dialog is confirmed; ExecuteCommand also treats a path that is
        /// null or empty as missing.
        /// </summary>
        public ReactiveProperty<PathListViewModel> GiveExpenseKindAggregateToYardstickPath { get; private set; } = new ReactiveProperty<PathListViewModel>();

        public ExcelVersionViewModel<YardstickToExpenseKindAggregateExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<YardstickToExpenseKindAggregateExcelVersion>();

        public ReactiveCommand ReferenceExcelFileGiveExpenseKindAggregateToYardstickCommand { get; private set; }

        public ReactiveCommand ReturnCommand { get; private set; }

        public ReactiveCommand ExecuteCommand { get; private set; }

        public GiveExpenseKindAggregateToYardstickViewModel(IRegionManager regionManager)
        {
            this.RegionManager = regionManager;

            ReferenceExcelFileGiveExpenseKindAggregateToYardstickCommand = new ReactiveCommand();
            ReferenceExcelFileGiveExpenseKindAggregateToYardstickCommand.Subscribe(_ => ReferenceExcelFileGiveExpenseKindAggregateToYardstick());

            ReturnCommand = new ReactiveCommand();
            ReturnCommand.Subscribe(_ => Return());

            // Execute is enabled only when all five conditions hold; the true argument is the
            // starting CanExecute, used until the combined stream first produces a value.
            ExecuteCommand = Observable.CombineLatest(
                SelectedYardstickYears.Select(x => x != null),
                SelectedYardstickOrdererCategory.Select(x => x != null),
                SelectedYardstickStandardCategory.Select(x => x != null),
                GiveExpenseKindAggregateToYardstickPath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)),
                ExcelVersion.RpIsPrepared.Select(x => x),
                (a, b, c, d, e) => a && b && c && d && e)
                .ToReactiveCommand(true);
            ExecuteCommand.Subscribe(_ => Execute());

            // Hooking these before GetYardstickYears means each later selection change triggers
            // the cascading reload.
            SelectedYardstickYears.PropertyChanged += SelectedYardstickYears_PropertyChanged;
            SelectedYardstickOrdererCategory.PropertyChanged += SelectedYardstickOrdererCategory_PropertyChanged;

            GetYardstickYears();
        }

        /// <summary>
        /// Detaches the cascade handlers when the instance is finalized.
        /// </summary>
        ~GiveExpenseKindAggregateToYardstickViewModel()
        {
            SelectedYardstickYears.PropertyChanged -= SelectedYardstickYears_PropertyChanged;
            SelectedYardstickOrdererCategory.PropertyChanged -= SelectedYardstickOrdererCategory_PropertyChanged;
        }

        /// <summary>
        /// Runs on any change of the year selection. Clearing the orderer selection also fires the
        /// orderer handler, which clears the standard list and returns early because no orderer is
        /// selected; the orderer list is then reloaded for the new year.
        /// </summary>
        private void SelectedYardstickYears_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            YardstickOrdererCategories.Value = default(System.Collections.Generic.List<KeyValueListViewModel>);
            SelectedYardstickOrdererCategory.Value = default(KeyValueListViewModel);
            YardstickStandardCategories.Value = default(System.Collections.Generic.List<KeyValueListViewModel>);
            SelectedYardstickStandardCategory.Value = default(KeyValueListViewModel);

            GetYardstickOrdererCategories();
        }

        /// <summary>
        /// Clears the standard categories, then reloads them for the current year and orderer; with
        /// either selection null the reload returns without filling the list.
        /// </summary>
        private void SelectedYardstickOrdererCategory_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            YardstickStandardCategories.Value = default(System.Collections.Generic.List<KeyValueListViewModel>);
            SelectedYardstickStandardCategory.Value = default(KeyValueListViewModel);

            GetYardstickStandardCategories();
        }

        /// <summary>
        /// Opens a single-file picker that starts in the configured directory and shows .xlsx files
        /// by default.
        /// </summary>
        private void ReferenceExcelFileGiveExpenseKindAggregateToYardstick()
        {
            var ofd = new OpenFileDialog()
            {
                Title = "ファイル選択",
                InitialDirectory = Configurations.ExcelConfiguration.GetInstance().InitialDirectory,
                FilterIndex = 1,
                Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*",
                Multiselect = false,
            };

            var ret = ofd.ShowDialog();
            // ShowDialog returns a nullable bool, and only true means a file was confirmed; on
            // cancel the previous path is kept.
            if (ret == true)
            {
                GiveExpenseKindAggregateToYardstickPath.Value = new PathListViewModel(ofd.FileName);
            }
        }

        private void Return()
        {
            KeepAlive = false;
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        /// <summary>
        /// Reading the selections without null checks relies on ExecuteCommand only being enabled
        /// when all of them are set. Any exception from building or loading the model is caught,
        /// and its message is shown instead of the success message.
        /// </summary>
        private void Execute()
        {
            try
            {
                // モデル生成
                var model = new LoadYardstickToExpenseKindAggregateModel(
                    new FilePathElement(GiveExpenseKindAggregateToYardstickPath.Value.Path),
                    ExcelVersion.GetVersion(),
                    new YardstickYearElement(SelectedYardstickYears.Value.Year),
                    new YardstickMonthElement(SelectedYardstickYears.Value.Month),
                    new YardstickRevisionElement(SelectedYardstickYears.Value.Revision),
                    new YardstickOrdererCategoryCodeElement(SelectedYardstickOrdererCategory.Value.Key),
                    new YardstickStandardCategoryCodeElement(SelectedYardstickStandardCategory.Value.Key));

                // 実行
                model.Load();

                var dialog = new MessageBoxView("Privizo", "正常に終了しました");
                dialog.ShowDialog();
            }
            catch (Exception ex)
            {
                var dialog = new MessageBoxView("Privizo", ex.Message);
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Maps every yardstick period from YardstickModel to a list item holding year, month and
        /// revision.
        /// </summary>
        private void GetYardstickYears()
        {
            var model = new YardstickModel();
            YardstickYears.Value = model.GetYardstickYears().Select(x => new YearsListViewModel(x.YardstickYear, x.YardstickMonth, x.YardstickRevision)).ToList();
        }

        private void GetYardstickOrdererCategories()
        {
            // The year handler runs on any change, including a change to null, and then there is
            // nothing to query.
            if (SelectedYardstickYears.Value == null) return;

            var model = new YardstickModel();
            // Orderer category code becomes the Key and the name becomes the displayed value; the
            // Key is later passed to the standard category query and to the import.
            YardstickOrdererCategories.Value = model.GetYardstickOrdererCategories(SelectedYardstickYears.Value.Year, SelectedYardstickYears.Value.Month, SelectedYardstickYears.Value.Revision).Select(x => new KeyValueListViewModel(x.YardstickOrdererCategoryCode, x.YardstickOrdererCategoryName)).ToList();
        }

        private void GetYardstickStandardCategories()
        {
            // Both the year and the orderer selection are needed to query standard categories.
            if (SelectedYardstickYears.Value == null) return;
            if (SelectedYardstickOrdererCategory.Value == null) return;

            var model = new YardstickModel();
            YardstickStandardCategories.Value = model.GetYardstickStandardCategories(SelectedYardstickYears.Value.Year, SelectedYardstickYears.Value.Month, SelectedYardstickYears.Value.Revision, SelectedYardstickOrdererCategory.Value.Key).Select(x => new KeyValueListViewModel(x.YardstickStandardCategoryCode, x.YardstickStandardCategoryName)).ToList();
        }

        #region necessary implementations

        /// <summary>
        /// Returning true makes Prism reuse this existing instance when the view is navigated to
        /// again, so earlier selections remain while KeepAlive is true.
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

        #endregion necessary implementations
    }
}
