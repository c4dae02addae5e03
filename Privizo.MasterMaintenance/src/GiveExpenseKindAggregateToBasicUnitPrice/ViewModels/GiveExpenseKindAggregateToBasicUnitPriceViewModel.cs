/*
 * Drives a screen that loads an Excel workbook against a chosen basic unit price period and
 * category. The constructor wires three commands, loads the period list once, and hooks changes of
 * the chosen period so the category list is refetched for that period. The execute command stays
 * disabled until a period, a category, a non-empty file path and a prepared Excel version are all
 * present. Running it hands these values to LoadBasicUnitPriceToExpenseKindAggregateModel and
 * reports the outcome in a message box. Returning sets KeepAlive to false before navigating the
 * main region back to the main menu.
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

namespace Privizo.MasterMaintenance.Pages.GiveExpenseKindAggregateToBasicUnitPrice.ViewModels
{
    /// <summary>
    /// Implements IRegionMemberLifetime so Prism keeps or drops the view on navigation according to
    /// KeepAlive, and INavigationAware so navigation can reuse this instance.
    /// </summary>
    class GiveExpenseKindAggregateToBasicUnitPriceViewModel : IRegionMemberLifetime, INavigationAware
    {
        public IRegionManager RegionManager { get; set; }
        public ReactiveCommand ReferenceExcelFileGiveExpenseKindAggregateToBasicUnitPriceCommand { get; private set; }
        public ReactiveCommand ReturnCommand { get; private set; }
        public ReactiveCommand ExecuteCommand { get; private set; }
        /// <summary>
        /// While true, Prism keeps this instance in the region after navigating away, so selections
        /// and the chosen path survive a return visit.
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        /// <summary>
        /// Filled once in the constructor; each entry carries the year, month and revision of one
        /// basic unit price period.
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> BasicUnitPriceYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();

        public ReactiveProperty<YearsListViewModel> SelectedBasicUnitPriceYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>
        /// Becomes null rather than an empty list when the chosen period has no categories.
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> BasicUnitPriceCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        public ReactiveProperty<KeyValueListViewModel> SelectedBasicUnitPriceCategory { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();

        public ReactiveProperty<PathListViewModel> GiveExpenseKindAggregateToBasicUnitPricePath { get; private set; } = new ReactiveProperty<PathListViewModel>();

        public ExcelVersionViewModel<ExcelVersions.BasicUnitPriceToExpenseKindAggregateExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<ExcelVersions.BasicUnitPriceToExpenseKindAggregateExcelVersion>();

        public GiveExpenseKindAggregateToBasicUnitPriceViewModel(IRegionManager regionManager)
        {
            this.RegionManager = regionManager;
            
            this.ReferenceExcelFileGiveExpenseKindAggregateToBasicUnitPriceCommand = new ReactiveCommand();
            this.ReferenceExcelFileGiveExpenseKindAggregateToBasicUnitPriceCommand.Subscribe(_ =>
            {
                ReferenceExcelFileGiveExpenseKindAggregateToBasicUnitPrice();
            });
            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ =>
            {
                Return();
            });
            // Each ReactiveProperty emits its current value on subscription, so the combined flag
            // starts false and is recomputed whenever any input changes. Example: period and
            // category chosen but no file picked gives true & true & false & prepared = false, so
            // the command stays disabled.
            this.ExecuteCommand = SelectedBasicUnitPriceYears.Select(x => x != null)
                .CombineLatest(SelectedBasicUnitPriceCategory.Select(x => x != null), (a, b) => a & b)
                .CombineLatest(GiveExpenseKindAggregateToBasicUnitPricePath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)), (a, b) => a & b)
                .CombineLatest(ExcelVersion.RpIsPrepared.Select(x => x), (a, b) => a & b)
                .ToReactiveCommand();
            this.ExecuteCommand.Subscribe(_ =>
            {
                Execute();
            });

            // Fires when Value changes, so every new period selection reloads the category list.
            SelectedBasicUnitPriceYears.PropertyChanged += SelectedBasicUnitPriceYears_PropertyChanged;

            // Loads the period list synchronously while the view model is being constructed.
            GetBasicUnitPriceYears();
        }

        /// <summary>
        /// Detaches the period handler when the object is finalized.
        /// </summary>
        ~GiveExpenseKindAggregateToBasicUnitPriceViewModel()
        {
            SelectedBasicUnitPriceYears.PropertyChanged -= SelectedBasicUnitPriceYears_PropertyChanged;
        }

        private void SelectedBasicUnitPriceYears_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            GetBasicUnitPriceCategories();
        }

        /// <summary>
        /// Only a confirmed dialog replaces the path; cancelling keeps any earlier choice. The
        /// starting folder comes from the shared Excel configuration, and the first filter entry
        /// limits the view to .xlsx files.
        /// </summary>
        private void ReferenceExcelFileGiveExpenseKindAggregateToBasicUnitPrice()
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "ファイル選択";
            openFileDialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            openFileDialog.FilterIndex = 1;
            openFileDialog.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            openFileDialog.Multiselect = false;
            var result = openFileDialog.ShowDialog();

            if (result == true)
            {
                GiveExpenseKindAggregateToBasicUnitPricePath.Value = new PathListViewModel(openFileDialog.FileName);
            }
        }

        private void Return()
        {
            // Set before navigating so Prism removes this instance when it is deactivated; the
            // next visit builds a new one with freshly loaded lists.
            KeepAlive = false;
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        private void Execute()
        {
            // Dereferences the path and both selections, which ExecuteCommand's guard requires to
            // be non-null. Any exception from building the elements or from Load is caught and its
            // message shown, so a failed load never escapes to the UI.
            try
            {
                new LoadBasicUnitPriceToExpenseKindAggregateModel(
                    new FilePathElement(GiveExpenseKindAggregateToBasicUnitPricePath.Value.Path),
                    ExcelVersion.GetVersion(),
                    new BasicUnitPriceYearElement(SelectedBasicUnitPriceYears.Value.Year),
                    new BasicUnitPriceMonthElement(SelectedBasicUnitPriceYears.Value.Month),
                    new BasicUnitPriceRevisionElement(SelectedBasicUnitPriceYears.Value.Revision),
                    new BasicUnitPriceCategoryCodeElement(SelectedBasicUnitPriceCategory.Value.Key)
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
        private void GetBasicUnitPriceYears()
        {
            var model = new BasicUnitPriceModel();
            BasicUnitPriceYears.Value =
            model.GetBasicUnitPriceYears()
            .Select(x => 
            {
                return new YearsListViewModel(x.BasicUnitPriceYear, x.BasicUnitPriceMonth, x.BasicUnitPriceRevision);
            }).ToList();
        }

        private void GetBasicUnitPriceCategories()
        {
            // With no period selected the current category list is left as it is.
            if (SelectedBasicUnitPriceYears.Value == null)
            {
                return;
            }

            var model = new BasicUnitPriceModel();
            var data = model.GetBasicUnitPriceCategories(SelectedBasicUnitPriceYears.Value.Year, SelectedBasicUnitPriceYears.Value.Month, SelectedBasicUnitPriceYears.Value.Revision);
            // An empty result clears the list to null so the dropdown has no items to show.
            if(data.Count == 0)
            {
                BasicUnitPriceCategories.Value = null;
                return;
            }

            BasicUnitPriceCategories.Value =
            data.Select(x =>
            {
                return new KeyValueListViewModel(x.BasicUnitPriceCategoryCode, x.BasicUnitPriceCategoryName);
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
        /// No state is saved or restored here; lists and selections persist only through KeepAlive.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {

        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {

        }
    }
}
