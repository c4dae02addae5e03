/*
 * Drives a screen that loads an Excel workbook against a construction package period, orderer
 * category and standard category chosen in cascading lists. The constructor loads the periods, and
 * two change handlers keep the cascade consistent: a new period clears both category levels and
 * refetches orderer categories, and a new orderer category clears the standard level and refetches
 * it. Execute is enabled only when all three selections, a non-empty path and a prepared Excel
 * version are present. It hands them to LoadConstructionPackageToExpenseKindAggregateModel and
 * shows either a completion message or the exception message. Return drops KeepAlive and navigates
 * back to the main menu.
 */
using Microsoft.Win32;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.Elements;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace Privizo.MasterMaintenance.Pages.GiveExpenseKindAggregateToConstructionPackage.ViewModels
{
    /// <summary>
    /// Implements IRegionMemberLifetime so Prism keeps or drops the view according to KeepAlive,
    /// and INavigationAware so navigation can reuse this instance.
    /// </summary>
    class GiveExpenseKindAggregateToConstructionPackageViewModel : IRegionMemberLifetime, INavigationAware
    {
        public IRegionManager RegionManager { get; set; }
        public ReactiveCommand ReferenceExcelFileGiveExpenseKindAggregateToConstructionPackageCommand { get; private set; }
        public ReactiveCommand ReturnCommand { get; private set; }
        public ReactiveCommand ExecuteCommand { get; private set; }
        /// <summary>
        /// While true, Prism keeps this instance after navigating away, so the cascade selections
        /// and the chosen path survive a return visit.
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        /// <summary>
        /// Filled once in the constructor; each entry carries the year, month and revision of one
        /// construction package period.
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> ConstructionPackageYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();

        public ReactiveProperty<YearsListViewModel> SelectedConstructionPackageYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// Orderer categories depend on the selected period; the standard categories below depend
        /// on both the period and the selected orderer key.
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> ConstructionPackageOrdererCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedConstructionPackageOrdererCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> ConstructionPackageStandardCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedConstructionPackageStandardCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        public ReactiveProperty<PathListViewModel> GiveExpenseKindAggregateToConstructionPackagePath { get; private set; } = new ReactiveProperty<PathListViewModel>();

        public ExcelVersionViewModel<ExcelVersions.ConstructionPackageToExpenseKindAggregateExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<ExcelVersions.ConstructionPackageToExpenseKindAggregateExcelVersion>();


        public GiveExpenseKindAggregateToConstructionPackageViewModel(IRegionManager regionManager)
        {
            this.RegionManager = regionManager;

            this.ReferenceExcelFileGiveExpenseKindAggregateToConstructionPackageCommand = new ReactiveCommand();
            this.ReferenceExcelFileGiveExpenseKindAggregateToConstructionPackageCommand.Subscribe(_ =>
            {
                ReferenceExcelFileGiveExpenseKindAggregateToConstructionPackage();
            });
            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ =>
            {
                Return();
            });
            // Five inputs are combined with &, and each ReactiveProperty emits its current value
            // on subscription, so the flag starts false. Example: period and orderer chosen,
            // standard category cleared by a cascade reset, path set and version prepared gives
            // true & true & false & true & true = false.
            this.ExecuteCommand = SelectedConstructionPackageYears.Select(x => x != null)
                .CombineLatest(SelectedConstructionPackageOrdererCategory.Select(x => x != null), (a, b) => a & b)
                .CombineLatest(SelectedConstructionPackageStandardCategory.Select(x => x != null), (a, b) => a & b)
                .CombineLatest(GiveExpenseKindAggregateToConstructionPackagePath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)), (a, b) => a & b)
                .CombineLatest(ExcelVersion.RpIsPrepared.Select(x => x), (a, b) => a & b)
                .ToReactiveCommand();
            this.ExecuteCommand.Subscribe(_ =>
            {
                Execute();
            });

            // Period changes drive the top of the cascade; both handlers must be attached before
            // the period list is loaded.
            SelectedConstructionPackageYears.PropertyChanged += SelectedConstructionPackageYears_PropertyChanged;
            // The period handler sets this property to null, so when an orderer was selected this
            // handler also runs, clears the standard level again and then returns early from its
            // fetch.
            SelectedConstructionPackageOrdererCategory.PropertyChanged += SelectedConstructionPackageOrdererCategory_PropertyChanged;

            GetConstructionPackageYears();
        }

        /// <summary>
        /// Detaches both cascade handlers when the object is finalized.
        /// </summary>
        ~GiveExpenseKindAggregateToConstructionPackageViewModel()
        {
            SelectedConstructionPackageYears.PropertyChanged -= SelectedConstructionPackageYears_PropertyChanged;
            SelectedConstructionPackageOrdererCategory.PropertyChanged -= SelectedConstructionPackageOrdererCategory_PropertyChanged;
        }

        private void SelectedConstructionPackageYears_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Clears from the top down before fetching, so no orderer or standard selection from
            // the previous period can satisfy the execute guard. Example: switching periods with
            // both categories chosen leaves all four properties null and ExecuteCommand disabled
            // until new choices are made.
            ConstructionPackageOrdererCategories.Value = null;
            SelectedConstructionPackageOrdererCategory.Value = null;
            ConstructionPackageStandardCategories.Value = null;
            SelectedConstructionPackageStandardCategory.Value = null;
            GetConstructionPackageOrdererCategories();
        }

        private void SelectedConstructionPackageOrdererCategory_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Clears the standard level first so a standard category chosen for the previous
            // orderer cannot remain selected.
            ConstructionPackageStandardCategories.Value = null;
            SelectedConstructionPackageStandardCategory.Value = null;
            GetConstructionPackageStandardCategories();
        }

        private void ReferenceExcelFileGiveExpenseKindAggregateToConstructionPackage()
        {
            // Only a confirmed dialog replaces the path; cancelling keeps any earlier choice. The
            // starting folder comes from the shared Excel configuration, and the first filter
            // entry limits the view to .xlsx files.
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "ファイル選択";
            openFileDialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            openFileDialog.FilterIndex = 1;
            openFileDialog.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            openFileDialog.Multiselect = false;
            var result = openFileDialog.ShowDialog();

            if (result == true)
            {
                GiveExpenseKindAggregateToConstructionPackagePath.Value = new PathListViewModel(openFileDialog.FileName);
            }
        }

        private void Return()
        {
            // Set before navigating so Prism removes this instance when it is deactivated; the
            // next visit starts with freshly loaded lists.
            KeepAlive = false;
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        private void Execute()
        {
            // Dereferences the path and all three selections, which ExecuteCommand's guard
            // requires to be non-null. Any exception from building the elements or from Load is
            // caught and its message shown, so a failed load never escapes to the UI.
            try
            {
                new LoadConstructionPackageToExpenseKindAggregateModel(
                    new FilePathElement(GiveExpenseKindAggregateToConstructionPackagePath.Value.Path),
                    ExcelVersion.GetVersion(),
                    new ConstructionPackageYearElement(SelectedConstructionPackageYears.Value.Year),
                    new ConstructionPackageMonthElement(SelectedConstructionPackageYears.Value.Month),
                    new ConstructionPackageRevisionElement(SelectedConstructionPackageYears.Value.Revision),
                    new ConstructionPackageOrdererCategoryCodeElement(SelectedConstructionPackageOrdererCategory.Value.Key),
                    new ConstructionPackageStandardCategoryCodeElement(SelectedConstructionPackageStandardCategory.Value.Key)
                ).Load();

                var messageBox = new MessageBoxView("Privizo", "正常に終了しました");
                messageBox.ShowDialog();
            }
            catch (Exception e)
            {
                var messageBox = new MessageBoxView("Privizo", e.Message);
                messageBox.ShowDialog();
            }
        }

        /// <summary>
        /// Maps each period row from the model into a list item holding year, month and revision.
        /// </summary>
        private void GetConstructionPackageYears()
        {
            var model = new ConstructionPackageModel();
            ConstructionPackageYears.Value =
            model.GetConstructionPackageYears()
            .Select(x =>
            {
                return new YearsListViewModel(x.ConstructionPackageYear, x.ConstructionPackageMonth, x.ConstructionPackageRevision);
            }).ToList();
        }

        private void GetConstructionPackageOrdererCategories()
        {
            // When the period becomes null the handler has already cleared the lists, so returning
            // here leaves them empty.
            if(SelectedConstructionPackageYears.Value == null)
            {
                return;
            }

            var model = new ConstructionPackageModel();
            // An empty result becomes an empty list rather than null.
            ConstructionPackageOrdererCategories.Value =
            model.GetConstructionPackageOrdererCategories(
                SelectedConstructionPackageYears.Value.Year,
                SelectedConstructionPackageYears.Value.Month,
                SelectedConstructionPackageYears.Value.Revision)
                .Select(x =>
                {
                    return new KeyValueListViewModel(x.ConstructionPackageOrdererCategoryCode, x.ConstructionPackageOrdererCategoryName);
                }).ToList();
        }

        private void GetConstructionPackageStandardCategories()
        {
            // Both the period and the orderer key are needed for the query; if either is missing,
            // the standard list stays as the handlers left it.
            if(SelectedConstructionPackageYears.Value == null)
            {
                return;
            }

            if(SelectedConstructionPackageOrdererCategory.Value == null)
            {
                return;
            }

            var model = new ConstructionPackageModel();
            ConstructionPackageStandardCategories.Value =
            model.GetConstructionPackageStandardCategories(
                SelectedConstructionPackageYears.Value.Year,
                SelectedConstructionPackageYears.Value.Month,
                SelectedConstructionPackageYears.Value.Revision,
                SelectedConstructionPackageOrdererCategory.Value.Key)
                .Select(x =>
                {
                    return new KeyValueListViewModel(x.ConstructionPackageStandardCategoryCode, x.ConstructionPackageStandardCategoryName);
                }).ToList();
        }


        /// <summary>
        /// Returning true lets Prism reuse this instance for any navigation to this view instead of
        /// creating a new one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// No state is saved or restored here; the cascade and the path persist only through
        /// KeepAlive.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {

        }
    }
}
