/*
 * Drives a screen that loads orderer-category rows from an Excel file into a chosen stack-area
 * year, month and revision. The constructor builds the commands and fills the year list. Changing
 * the selected year raises PropertyChanged, which reloads the category list. Adding or deleting a
 * year writes through model classes, refetches the list and reselects an entry, which also
 * refreshes the categories. Execute is enabled only when a year, a non-empty path and a prepared
 * Excel version are all present.
 */
using Microsoft.Win32;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.Windows.CreateYears.Views;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;


namespace Privizo.MasterMaintenance.Pages.LoadStackAreaOrdererCategory.ViewModels
{
    internal class LoadStackAreaOrdererCategoryViewModel : BaseViewModel
    {
        public ReactiveProperty<List<YearsListViewModel>> StackAreaYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
        public ReactiveProperty<YearsListViewModel> SelectedStackAreaYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();
        public ReactiveCommand EntryStackAreaYearsCommand { get; private set; }
        public ReactiveCommand DeleteStackAreaYearsCommand { get; private set; }
        public ReactiveProperty<PathListViewModel> StackAreaOrdererCategoryPath { get; private set; } = new ReactiveProperty<PathListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> StackAreaOrdererCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ExcelVersionViewModel<StackAreaOrdererCategoryExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<StackAreaOrdererCategoryExcelVersion>();
        public ReactiveCommand ReferenceExcelFileStackAreaOrdererCategoryCommand { get; private set; }
        public ReactiveCommand ReturnCommand { get; private set; }
        public ReactiveCommand ExecuteCommand { get; private set; }

        public LoadStackAreaOrdererCategoryViewModel(IRegionManager regionManager) : base(regionManager)
        {
            this.EntryStackAreaYearsCommand = new ReactiveCommand();
            this.EntryStackAreaYearsCommand.Subscribe(_ => this.EntryStackAreaYears());

            this.DeleteStackAreaYearsCommand = new ReactiveCommand();
            this.DeleteStackAreaYearsCommand.Subscribe(_ => this.DeleteStackAreaYears());

            this.ReferenceExcelFileStackAreaOrdererCategoryCommand = new ReactiveCommand();
            this.ReferenceExcelFileStackAreaOrdererCategoryCommand.Subscribe(_ => this.ReferenceExcelFileStackAreaOrdererCategory());

            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ => this.Return());

            // CombineLatest emits only after each source has produced a value, and until then
            // initialValue: true keeps the command enabled. For example, year selected (true),
            // path "" (false) and version prepared (true) give true & false & true = false, so the
            // command is disabled.
            this.ExecuteCommand = this
                .SelectedStackAreaYears.Select(x => x != null)
                .CombineLatest(
                    this.StackAreaOrdererCategoryPath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)),
                    this.ExcelVersion.RpIsPrepared.Select(x => x),
                    (y, z, e) => (y & z & e))
                .ToReactiveCommand(initialValue: true);
            this.ExecuteCommand.Subscribe(_ => this.Execute());

            // Assignments to the selection's Value that raise PropertyChanged reload the
            // categories here, including the ones made after a year is added or deleted.
            this.SelectedStackAreaYears.PropertyChanged += this.SelectedStackAreaYears_PropertyChanged;

            // Only the year list is loaded here, so the category list stays unset until something
            // is selected.
            this.GetStackAreaYears();
        }

        ~LoadStackAreaOrdererCategoryViewModel()
        {
            this.SelectedStackAreaYears.PropertyChanged -= this.SelectedStackAreaYears_PropertyChanged;
        }

        private void SelectedStackAreaYears_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        { 
            this.GetStackAreaOrdererCategories();
        }

        // 年月度の登録
        private void EntryStackAreaYears()
        {
            var view = new CreateYearsView();
            // Nothing is written unless the dialog returns true. SelectedValue is read with no
            // null check, so both combo boxes must hold a value at that point.
            if (view.ShowDialog() == true)
            {
                var year = view.cbYears.SelectedValue.ToString();
                var month = view.cbMonths.SelectedValue.ToString();

                // The value from SelectMaxRevision becomes the new entry's revision and is used
                // again after the refetch to find that same entry.
                var maxRevision = new StackAreaYearsModel().SelectMaxRevision(year, month);
                var entryStackAreaYearsModel = new EntryStackAreaYearsModel(year, month, maxRevision, true, DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode, DateTime.Now);
                entryStackAreaYearsModel.Execute();

                this.GetStackAreaYears();

                // The list was rebuilt from new objects, so the entry is matched by year, month
                // and revision. If nothing matches, Find returns null and the category list is
                // cleared.
                this.SelectedStackAreaYears.Value = this.StackAreaYears.Value.Find(x => (x.Year == year && x.Month == month && x.Revision == maxRevision));
            }
        }

        // 年月度の削除
        private void DeleteStackAreaYears()
        {
            var selectedYears = this.SelectedStackAreaYears.Value;
            if (selectedYears == null)
            {
                return;
            }

            var deleteStackyearsModel = new DeleteStackAreaYearsModel(selectedYears.Year, selectedYears.Month, selectedYears.Revision);
            deleteStackyearsModel.Execute();

            // 削除後の再取得
            this.GetStackAreaYears();
            // The old selection object is not in the refetched list, so the first entry is chosen
            // instead. When no years remain this is null, which clears the categories.
            this.SelectedStackAreaYears.Value = this.StackAreaYears.Value.FirstOrDefault();
        }


        // エクセルファイル指定
        private void ReferenceExcelFileStackAreaOrdererCategory()
        {
            // FilterIndex is 1-based, so the .xlsx filter is preselected.
            var ofd = new OpenFileDialog
            {
                Title = "ファイル選択",
                InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory,
                FilterIndex = 1,
                Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*",
                Multiselect = false
            };

            if (ofd.ShowDialog() == true)
            {
                // Cancelling keeps the previous path. A new path re-evaluates whether Execute can
                // run.
                this.StackAreaOrdererCategoryPath.Value = new PathListViewModel(ofd.FileName);
            }
        }


        // 戻るボタン押下時
        private void Return()
        {
            // The flag is cleared before the navigation request, so it is already false when the
            // region handles leaving this page.
            this.KeepAlive = false;
            this.RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }


        // 実行ボタン押下時
        private void Execute()
        {
            try
            {
                // The selection, path and Excel version come from the values that the command's
                // enable condition checks. The current user code and timestamp are passed along
                // with the load.
                var loadStackAreaOrdererCategoryModel = new LoadStackAreaOrdererCategoryModel(
                    this.SelectedStackAreaYears.Value.Year,
                    this.SelectedStackAreaYears.Value.Month,
                    this.SelectedStackAreaYears.Value.Revision,
                    this.StackAreaOrdererCategoryPath.Value.Path, 
                    this.ExcelVersion.GetVersion(),
                    DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode,
                    DateTime.Now);
                loadStackAreaOrdererCategoryModel.Execute();

                // The refetch makes the list show the categories just stored for the selected
                // year.
                this.GetStackAreaOrdererCategories();

                // Dialog表示
                var view = new MessageBoxView("Privizo", "正常に終了しました");
                view.ShowDialog();
            }
            catch (Exception e)
            {
                // Dialog表示
                var view = new MessageBoxView("Privizo", e.Message);
                // Any exception from building or running the load ends here. Its message is shown,
                // and the category list is not refreshed.
                view.ShowDialog();
            }
        }

        private void GetStackAreaYears()
        {
            // Each call replaces the whole list with new objects, so callers reassign the
            // selection afterwards.
            var dbRows = new StackAreaYearsModel().Select();
            this.StackAreaYears.Value = dbRows
                .Select(x => new YearsListViewModel(x.StackAreaYear, x.StackAreaMonth, x.StackAreaRevision))
                .ToList();
        }

        // 発注者区分の取得
        private void GetStackAreaOrdererCategories()
        {
            var selectStackAreaYears = this.SelectedStackAreaYears.Value;
            if (selectStackAreaYears == null)
            {
                this.StackAreaOrdererCategories.Value = null;
                return;
            }

            var dbRows = new StackAreaOrdererCategoryModel().Select(selectStackAreaYears.Year, selectStackAreaYears.Month, selectStackAreaYears.Revision);
            // An empty result is also set to null, so the bound list looks the same for no
            // selection and for no rows.
            if (dbRows.Count() == 0)
            {
                this.StackAreaOrdererCategories.Value = null;
                return;
            }

            this.StackAreaOrdererCategories.Value = dbRows
                .Select(x => new KeyValueListViewModel(x.StackAreaOrdererCategoryCode, x.StackAreaOrdererCategoryName))
                .ToList();
        }
    }
}
