/*
 * Lets the user load a spreadsheet that maps basic unit prices to aggregate categories, for a
 * chosen year, month and revision and a chosen category. The selections cascade: changing the
 * period reloads the category list, and changing the category reloads the list of existing
 * mappings. Execute is enabled only when a period, a category and a non-empty file path are set
 * and ExcelVersion reports it is prepared. A run builds a LoadBasicUnitPriceToAggregateModel,
 * loads the file, refreshes the period list and reports the outcome in a message box.
 */
using System.ComponentModel;
using Microsoft.Win32;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MasterMaintenance.Configurations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;

namespace Privizo.MasterMaintenance.Pages.LoadBasicUnitPriceToAggregate.ViewModels
{
    /// <summary>
    /// Through IRegionMemberLifetime, Prism reads KeepAlive to decide whether the region keeps this
    /// instance after navigating away.
    /// </summary>
    internal class LoadBasicUnitPriceToAggregateViewModel : IRegionMemberLifetime, INavigationAware
    {
        public IRegionManager RegionManager { get; set; }

        /// <summary>
        /// Starts true so the instance and its selections survive navigation; only Return sets it
        /// to false.
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        public ReactiveCommand ReferenceExcelFileBasicUnitPriceAggregateCategoryCommand { get; private set; }
        public ReactiveCommand ReturnCommand { get; private set; }
        public ReactiveCommand ExecuteCommand { get; private set; }

        /// <summary>
        /// Whole list is replaced, never edited in place, by SetBasicUnitPriceYears.
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> BasicUnitPriceYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
        public ReactiveProperty<YearsListViewModel> SelectedBasicUnitPriceYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> BasicUnitPriceCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedBasicUnitPriceCategory { get; private set; } =new ReactiveProperty<KeyValueListViewModel>();
        public ReactiveProperty<PathListViewModel> BasicUnitPriceAggregateCategoryPath { get; private set; } = new ReactiveProperty<PathListViewModel>();
        /// <summary>
        /// Each entry's key is an aggregate category code and its value is the display caption plus
        /// a default-setting mark.
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> BasicUnitPricesToAggregates { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        public ExcelVersionViewModel<ExcelVersions.BasicUnitPriceToAggregateExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<ExcelVersions.BasicUnitPriceToAggregateExcelVersion>();

        public LoadBasicUnitPriceToAggregateViewModel(IRegionManager regionManager)
        {
            RegionManager = regionManager;

            //参照ボタンを表示。
            ReferenceExcelFileBasicUnitPriceAggregateCategoryCommand = new ReactiveCommand();
            ReferenceExcelFileBasicUnitPriceAggregateCategoryCommand.Subscribe(_ => ReferenceExcelFileBasicUnitPriceAggregateCategory());

            //戻るボタンを表示。
            ReturnCommand = new ReactiveCommand();
            ReturnCommand.Subscribe(_ => Return());

            //実行ボタンを表示。
            ExecuteCommand = new[]
            {
              SelectedBasicUnitPriceYears.Select(x => x != null),
              SelectedBasicUnitPriceCategory.Select(x => x != null),
              BasicUnitPriceAggregateCategoryPath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)),
              ExcelVersion.RpIsPrepared.Select(x => x)
            }.CombineLatest(x => x.All(y => y))
            .ToReactiveCommand();
            // The command created above is enabled only while the latest values of all four
            // conditions are true; a chosen file whose path is an empty string keeps it disabled.
            ExecuteCommand.Subscribe(_ => Execute());

            // The PropertyChanged handlers wire the cascade: a period change rebuilds categories
            // and a category change rebuilds the mapping list.
            SelectedBasicUnitPriceYears.PropertyChanged += SelectedBasicUnitPriceYears_PropertyChanged;
            SelectedBasicUnitPriceCategory.PropertyChanged += SelectedBasicUnitPriceCategory_PropertyChanged;

            // Fills the period list at construction, before any navigation callback runs.
            SetBasicUnitPriceYears();
        }

        ~LoadBasicUnitPriceToAggregateViewModel()
        {
            SelectedBasicUnitPriceYears.PropertyChanged -= SelectedBasicUnitPriceYears_PropertyChanged;
            SelectedBasicUnitPriceCategory.PropertyChanged -= SelectedBasicUnitPriceCategory_PropertyChanged;
        }

        /// <summary>
        /// Runs for any property change on the selected period, including when it becomes null,
        /// which empties the category list.
        /// </summary>
        private void SelectedBasicUnitPriceYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetBasicUnitPriceCategories();
        }

        private void SelectedBasicUnitPriceCategory_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetBasicUnitPricesToAggregates();
        }
        private void ReferenceExcelFileBasicUnitPriceAggregateCategory()
        {
            var dialog = new OpenFileDialog
            {
                Title = "ファイル選択",
                InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory,
                FilterIndex = 1,
                Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*",
                Multiselect = false
            };
            // ShowDialog returns a nullable bool, so only an explicit true (OK) replaces the path;
            // cancelling keeps the previous file.
            var selected = dialog.ShowDialog();
            if (selected == true)
            {
                BasicUnitPriceAggregateCategoryPath.Value = new PathListViewModel(dialog.FileName);
            }
        }

        private void Return()
        {
            // Set before navigating so the region drops this view on leaving, and the next visit
            // gets a new instance with cleared selections.
            this.KeepAlive = false;
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        private void Execute()
        {
            // Returns silently if a selection is missing; the Excel version readiness is not
            // rechecked here.
            if(SelectedBasicUnitPriceYears.Value == null || SelectedBasicUnitPriceCategory.Value == null || BasicUnitPriceAggregateCategoryPath.Value == null)
            {
                return;
            }

            try
            {
                var model = new LoadBasicUnitPriceToAggregateModel(
                                SelectedBasicUnitPriceYears.Value.Year,
                                SelectedBasicUnitPriceYears.Value.Month,
                                SelectedBasicUnitPriceYears.Value.Revision,
                                SelectedBasicUnitPriceCategory.Value.Key,
                                BasicUnitPriceAggregateCategoryPath.Value.Path,
                                ExcelVersion.GetVersion());

                model.LoadBasicUnitPricesToAggregates();
                // Reloads the periods after a successful load so any new period appears, which
                // replaces the list the view is bound to.
                SetBasicUnitPriceYears();
                new MessageBoxView("Privizo", "正常に終了しました").ShowDialog();
            }
            catch (Exception ex)
            {
                // Any exception is shown only by its message and is not rethrown, so the screen
                // stays usable.
                new MessageBoxView("Privizo", ex.Message).ShowDialog();
            }
        }

        private void SetBasicUnitPriceYears()
        {
            // A new BasicUnitPriceModel is created on every call, and all periods are queried each
            // time.
            var model = new BasicUnitPriceModel();
            BasicUnitPriceYears.Value
                = model.GetBasicUnitPriceYears()
                       .Select(x => new YearsListViewModel(x.BasicUnitPriceYear, x.BasicUnitPriceMonth, x.BasicUnitPriceRevision))
                       .ToList();
        }

        private void SetBasicUnitPriceCategories()
        {
            // Uses null rather than an empty list both when no period is selected and when the
            // period has no categories.
            if(SelectedBasicUnitPriceYears.Value == null)
            {
                BasicUnitPriceCategories.Value = null;
                return;
            }

            var model = new BasicUnitPriceModel();
            var categories = model.GetBasicUnitPriceCategories(SelectedBasicUnitPriceYears.Value.Year, SelectedBasicUnitPriceYears.Value.Month, SelectedBasicUnitPriceYears.Value.Revision);
            if(!categories.Any())
            {
                BasicUnitPriceCategories.Value = null;
                return;
            }

            BasicUnitPriceCategories.Value
                = categories.Select(x => new KeyValueListViewModel(x.BasicUnitPriceCategoryCode, x.BasicUnitPriceCategoryName))
                            .ToList();
        }

        /// <summary>
        /// Pairs each existing mapping for the selected period and category with the aggregate
        /// master entry that has the same code.
        /// </summary>
        private void SetBasicUnitPricesToAggregates()
        {
            if(SelectedBasicUnitPriceYears.Value == null || SelectedBasicUnitPriceCategory.Value == null)
            {
                BasicUnitPricesToAggregates.Value = null;
                return;
            }

            var model = new BasicUnitPriceModel();
            var bups = model.GetBasicUnitPricesToAggregates(SelectedBasicUnitPriceYears.Value.Year, SelectedBasicUnitPriceYears.Value.Month, SelectedBasicUnitPriceYears.Value.Revision, SelectedBasicUnitPriceCategory.Value.Key);
            var aggregateModel = new BasicUnitPriceAggregateModel();
            // The master list is fetched before the empty check below, so it is read even when
            // there are no mappings.
            var aggregates = aggregateModel.GetBasicUnitPriceAggregates();

            if (!bups.Any())
            {
                BasicUnitPricesToAggregates.Value = null;
                return;
            }

            // For a mapping whose code has master name N and DefaultSetting true, the value
            // becomes N, a space and 〇. A code missing from the master shows 【マスタに登録無し】, and with
            // DefaultSetting false the caption ends in a single trailing space.
            var rows =
            from row in bups
            let key = row.BasicUnitPriceAggregateCategoryCode
            let aggregate = aggregates.FirstOrDefault(y => y.BasicUnitPriceAggregateCategoryCode == row.BasicUnitPriceAggregateCategoryCode)
            let aggregateCaption = aggregate?.BasicUnitPriceAggregateCategoryName ?? "【マスタに登録無し】"
            let isDefaultSettingMark = row.DefaultSetting ? "〇" : string.Empty
            select (key, aggregateCaption, isDefaultSettingMark);

            BasicUnitPricesToAggregates.Value
                = rows.Select(x => new KeyValueListViewModel(x.key, x.aggregateCaption + " " + x.isDefaultSettingMark))
                      .ToList();
        }

        /// <summary>
        /// Always true, so Prism reuses this instance, if it is still alive, when navigating back
        /// to this view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Does nothing on leaving, so selections persist while KeepAlive is true.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Does not refresh on arrival; lists hold data from construction or the last successful
        /// Execute.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
    }
}
