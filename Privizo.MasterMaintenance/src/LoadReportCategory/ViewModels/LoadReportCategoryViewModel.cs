/*
 * Manages report years and imports a report category spreadsheet into the selected year. The
 * constructor loads the year list. Changing the selected year clears and reloads the category list
 * through a change handler, so adding or deleting a year, which both reset the selection, also
 * refreshes the categories. The execute command needs a year, a path and a ready Excel version,
 * and passes them to the model's Load. RegionManager and KeepAlive come from BaseViewModel.
 */
using Prism.Mvvm;
using Prism.Regions;
using Reactive.Bindings;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Collections.Generic;

using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.Entities;

using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.CreateYears.Views;
using Microsoft.Win32;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;

namespace Privizo.MasterMaintenance.Pages.LoadReportCategory.ViewModels
{
    internal class LoadReportCategoryViewModel : BaseViewModel
    {
        /// <summary>帳票年リスト</summary>
        public ReactiveProperty<List<YearsListViewModel>> ReportYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
        /// <summary>選択した帳票年</summary>
        public ReactiveProperty<YearsListViewModel> SelectedReportYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();

        /// <summary>帳票分類マスタのファイルパス</summary>
        public ReactiveProperty<PathListViewModel> ReportCategoryPath { get; private set; } = new ReactiveProperty<PathListViewModel>();

        /// <summary>帳票分類リスト</summary>
        public ReactiveProperty<List<KeyValueListViewModel>> ReportCategories { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        public ReactiveCommand EntryReportYearsCommand { get; private set; }
        public ReactiveCommand DeleteReportYearsCommand { get; private set; }
        public ReactiveCommand ReferenceExcelFileReportCategoryCommand { get; private set; }
        public ReactiveCommand ReturnCommand { get; private set; }
        public ReactiveCommand ExecuteCommand { get; private set; }

        /// <summary>
        /// Supplies the layout version for Load, and its RpIsPrepared stream gates Execute.
        /// </summary>
        public ExcelVersionViewModel<ReportCategoryExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<ReportCategoryExcelVersion>();

        public LoadReportCategoryViewModel(IRegionManager regionManager): base(regionManager)
        {
            this.EntryReportYearsCommand = new ReactiveCommand();
            this.EntryReportYearsCommand.Subscribe(_ => this.EntryReportYears());

            this.DeleteReportYearsCommand = new ReactiveCommand();
            this.DeleteReportYearsCommand.Subscribe(_ => this.DeleteReportYears());

            this.ReferenceExcelFileReportCategoryCommand = new ReactiveCommand();
            this.ReferenceExcelFileReportCategoryCommand.Subscribe(_ => this.ReferenceExcelFileReportCategory());

            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ => this.Return());

            // Enabled only while a year is selected, the path is non-empty and the Excel version
            // is ready. initialValue: true holds it enabled until CombineLatest has a value from
            // all three streams.
            this.ExecuteCommand = this.SelectedReportYears.Select(x => x != null).CombineLatest(this.ReportCategoryPath.Select(x => x?.Path != null && !string.IsNullOrEmpty(x?.Path)), this.ExcelVersion.RpIsPrepared.Select(x => x), (x, y, z) => x && y && z).ToReactiveCommand(initialValue: true);
            this.ExecuteCommand.Subscribe(_ => this.Execute());

            this.SelectedReportYears.PropertyChanged += this.SelectedReportYears_PropertyChanged;
            this.GetReportYears();
        }

        ~LoadReportCategoryViewModel()
        {
            this.SelectedReportYears.PropertyChanged -= this.SelectedReportYears_PropertyChanged;
        }
        /// <summary>
        /// Clearing first matters when the new selection is null: GetReportCategories then returns
        /// early, and without the clear the previous year's categories would stay listed.
        /// </summary>
        private void SelectedReportYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.ReportCategories.Value = null;
            this.GetReportCategories();
        }

        /// <summary>
        /// A cancelled dialog does nothing. On confirmation, the year and month come from the
        /// dialog's combo boxes and the revision from the model's GetReportYearsMaxRevision for
        /// that pair. The entry is stored enabled and stamped with the user code and the current
        /// time.
        /// </summary>
        private void EntryReportYears()
        {
            var createsYearsView = new CreateYearsView();

            if (createsYearsView.ShowDialog() == true)
            {
                var modeel = new ReportModel();
                var year = createsYearsView.cbYears.SelectedValue.ToString();
                var month = createsYearsView.cbMonths.SelectedValue.ToString();

                var entity = new ReportYearsDBEntity();
                entity.ReportYear = year;
                entity.ReportMonth = month;
                entity.ReportRevision = modeel.GetReportYearsMaxRevision(year, month);
                entity.Enabled = true;
                entity.UpdateUserCode = DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode;
                entity.UpdateTimestamp = DateTime.Now;

                modeel.EntryReportYears(entity);

                // Selects the new entry by year, month and revision, which reloads its categories;
                // if Find matches nothing, the selection becomes null.
                this.GetReportYears();
                this.SelectedReportYears.Value = this.ReportYears.Value.Find(x => x.Year == entity.ReportYear && x.Month == entity.ReportMonth && x.Revision == entity.ReportRevision);
            }
        }
        /// <summary>
        /// Ignored when no year is selected. After deleting, the first remaining year is selected,
        /// or null when none remain, and the change handler refreshes the categories.
        /// </summary>
        private void DeleteReportYears()
        {
            if (this.SelectedReportYears.Value == null)
                return;

            var model = new ReportModel();
            model.DeleteReportYears(this.SelectedReportYears.Value.Year, this.SelectedReportYears.Value.Month, this.SelectedReportYears.Value.Revision);

            this.GetReportYears();
            this.SelectedReportYears.Value = this.ReportYears.Value.FirstOrDefault();
        }

        private void ReferenceExcelFileReportCategory()
        {
            var dlg = new OpenFileDialog();
            dlg.Title = "ファイル選択";
            dlg.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            dlg.FilterIndex = 1;
            dlg.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            dlg.Multiselect = false;
            if (dlg.ShowDialog() == true)
            {
                this.ReportCategoryPath.Value = new PathListViewModel(dlg.FileName);
            }
        }
        /// <summary>
        /// Setting KeepAlive false before navigating makes Prism remove this view from the region
        /// instead of keeping it.
        /// </summary>
        private void Return()
        {
            this.KeepAlive = false;
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }
        /// <summary>
        /// Inputs are read without null checks because the execute gate guarantees them. Any
        /// exception from Load or from the category reload is shown by its message only.
        /// </summary>
        private void Execute()
        {
            var model = new LoadReportCategoryModel();
            try
            {
                // Arguments in order: year, month, revision, file path, Excel layout version,
                // management user code, and the current time as the update stamp.
                model.Load(this.SelectedReportYears.Value.Year, this.SelectedReportYears.Value.Month, this.SelectedReportYears.Value.Revision, this.ReportCategoryPath.Value.Path, this.ExcelVersion.GetVersion(), DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode, DateTime.Now);
                this.GetReportCategories();

                var msgBox = new MessageBoxView("Privizo", "正常に終了しました");
                msgBox.ShowDialog();
            }
            catch (Exception ex)
            {
                var msgBox = new MessageBoxView("Privizo", ex.Message);
                msgBox.ShowDialog();
            }
        }

        // ------------

        private void GetReportYears()
        {
            var model = new ReportModel();

            // An empty query result yields an empty list rather than null.
            this.ReportYears.Value = model.GetReportYears().Select(x => new YearsListViewModel(x.ReportYear, x.ReportMonth, x.ReportRevision)).ToList();
        }

        /// <summary>
        /// Leaves the list untouched when no year is selected; an empty result sets null instead of
        /// an empty list.
        /// </summary>
        private void GetReportCategories()
        {
            if (this.SelectedReportYears.Value == null)
                return;

            var model = new ReportModel();
            var res = model.GetReportCategories(this.SelectedReportYears.Value.Year, this.SelectedReportYears.Value.Month, this.SelectedReportYears.Value.Revision);
            if (res.Count == 0)
            {
                this.ReportCategories.Value = null;
                return;
            }
            this.ReportCategories.Value = res.Select(x => new KeyValueListViewModel(x.ReportCategoryCode, x.ReportCategoryName)).ToList();
        }
    }
}
