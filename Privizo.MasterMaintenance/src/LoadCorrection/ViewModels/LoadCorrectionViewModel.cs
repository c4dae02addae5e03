/*
 * Drives the correction-loading page, keeping the registered correction periods, the selected
 * period and the chosen workbook paths as reactive properties that the view binds to. Registering
 * a period asks for a year and month in a dialog, stores a new row, reloads the list and selects
 * the new row. Deleting a period reloads the list and selects the first row left. Execute builds a
 * load model from the selection, the paths, the workbook version and the user code, asks the user
 * to confirm any warning, then loads. Return drops this cached page and navigates to the main
 * menu.
 */
using Prism.Regions;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Microsoft.Win32;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.Windows.CreateYears.Views;

namespace Privizo.MasterMaintenance.Pages.LoadCorrection.ViewModels
{
    public class LoadCorrectionViewModel : IRegionMemberLifetime, INavigationAware
    {
        public IRegionManager RegionManager { get; set; }
        /// <summary>
        /// True keeps this instance in the region, so returning to the page reuses it with its list
        /// and selections; Return sets it to false before leaving.
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        /// <summary>
        /// Replaced with a new list on every reload, so an object held in SelectedCorrectionYears
        /// is no longer one of its items until the selection is assigned again.
        /// </summary>
        public ReactiveProperty<List<YearsListViewModel>> CorrectionYears { get; private set; } = new ReactiveProperty<List<YearsListViewModel>>();
        public ReactiveProperty<YearsListViewModel> SelectedCorrectionYears { get; private set; } = new ReactiveProperty<YearsListViewModel>();
        /// <summary>
        /// Null until the first file selection, and always replaced with a new list rather than
        /// changed in place, so subscribers such as ExcludeExcelFileCorrectionCommand see each
        /// change.
        /// </summary>
        public ReactiveProperty<List<PathListViewModel>> CorrectionFilePaths { get; private set; } = new ReactiveProperty<List<PathListViewModel>>();
        public ExcelVersionViewModel<CorrectionExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<CorrectionExcelVersion>();

        public ReactiveCommand EntryCorrectionYearsCommand { get; private set; }
        public ReactiveCommand DeleteCorrectionYearsCommand { get; private set; }
        public ReactiveCommand ReferenceExcelFileCorrectionCommand { get; private set; }
        public ReactiveCommand ExcludeExcelFileCorrectionCommand { get; private set; }
        public ReactiveCommand ReturnCommand { get; private set; }
        public ReactiveCommand ExecuteCommand { get; private set; }

        public LoadCorrectionViewModel(IRegionManager regionManager)
        {
            this.RegionManager = regionManager;

            this.EntryCorrectionYearsCommand = new ReactiveCommand();
            this.EntryCorrectionYearsCommand.Subscribe(_ => this.EntryCorrectionYears());

            this.DeleteCorrectionYearsCommand = new ReactiveCommand();
            this.DeleteCorrectionYearsCommand.Subscribe(_ => this.DeleteCorrectionYears());

            this.ReferenceExcelFileCorrectionCommand = new ReactiveCommand();
            this.ReferenceExcelFileCorrectionCommand.Subscribe(_ => this.ReferenceExcelFileCorrection());

            // Enabled only while at least one path is listed; for example, excluding every entry
            // leaves an empty list and disables it.
            this.ExcludeExcelFileCorrectionCommand = this.CorrectionFilePaths
                .Select(x => x != null && x.Count > 0)
                .ToReactiveCommand(initialValue: true);
            this.ExcludeExcelFileCorrectionCommand.Subscribe(_ => this.ExcludeExcelFileCorrection());

            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ => this.Return());

            // Enabled only when a period is selected and the workbook version reports it is
            // prepared; CombineLatest recomputes this whenever either source changes.
            this.ExecuteCommand = this.SelectedCorrectionYears.Select(x => x != null)
                .CombineLatest(
                    this.ExcelVersion.RpIsPrepared.Select(x => x),
                    (y, e) => y && e
                ).ToReactiveCommand(initialValue: true);
            this.ExecuteCommand.Subscribe(_ => this.Execute());

            // Fills the period list at construction; nothing is selected yet, so Execute starts
            // disabled.
            this.GetCorrectionYears();
        }

        ~LoadCorrectionViewModel()
        {
        }
        
        private void EntryCorrectionYears()
        {
            var view = new CreateYearsView();
            // Only a true dialog result registers a period; cancelling or closing the dialog
            // changes nothing.
            var result = view.ShowDialog();
            if (result == true)
            {

                var model = new CorrectionModel();
                // Year and month are kept as strings, the same form that the Find below compares
                // against the reloaded rows.
                var year = view.cbYears.SelectedValue.ToString();
                var month = view.cbMonths.SelectedValue.ToString();

                var entity = new CorrectionYearsDBEntity()
                {
                    CorrectionYear = year,
                    CorrectionMonth = month,
                    CorrectionRevision = model.GetCorrectionYearsMaxRevision(year,month),
                    Enabled = true,
                    UpdateUserCode = DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode,
                    UpdateTimestamp = DateTime.Now
                };

                model.EntryCorrectionYears(entity);

                // The reload has to come first, because the new row exists only in the freshly
                // queried list; if no row matches year, month and revision, Find returns null and
                // nothing is selected.
                this.GetCorrectionYears();

                //追加されたものを選択する
                this.SelectedCorrectionYears.Value = 
                    this.CorrectionYears.Value.Find(x => x.Year == entity.CorrectionYear && x.Month == entity.CorrectionMonth && x.Revision == entity.CorrectionRevision);
            }
        }

        private void DeleteCorrectionYears()
        {
            if (this.SelectedCorrectionYears.Value == null)
            {
                return;
            }

            var model = new CorrectionModel();
            // The selected period is deleted immediately, without a confirmation prompt.
            model.DeleteCorrectionYears(
                this.SelectedCorrectionYears.Value.Year,
                this.SelectedCorrectionYears.Value.Month,
                this.SelectedCorrectionYears.Value.Revision
                );

            this.GetCorrectionYears();
            // Selects the first remaining period, or null when the list is now empty, which
            // disables Execute.
            this.SelectedCorrectionYears.Value = this.CorrectionYears.Value.FirstOrDefault();
        }

        private void ReferenceExcelFileCorrection()
        {
            // Several workbooks may be picked at once, and they are appended to the files already
            // listed.
            var dialog = new OpenFileDialog()
            {
                Title = "ファイル選択",
                InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory,
                FilterIndex = 1,
                Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*",
                Multiselect = true
            };

            // A cancelled dialog leaves the current list unchanged.
            var result = dialog.ShowDialog();
            if (result == true)
            {
                // 既存リストを追加しておく
                var items = new List<PathListViewModel>();
                // Null before the first selection, in which case only the newly picked files end
                // up in the list.
                if (this.CorrectionFilePaths.Value != null)
                {
                    foreach (var item in this.CorrectionFilePaths.Value)
                    {
                        // Existing entries are rebuilt from their paths instead of reused;
                        // duplicate paths are not filtered out.
                        items.Add(new PathListViewModel(item.Path));
                    }
                }

                // 選択ファイルを追加
                foreach (var fileName in dialog.FileNames)
                {
                    items.Add(new PathListViewModel(fileName));
                }
                // Assigning a new list raises the change that updates
                // ExcludeExcelFileCorrectionCommand.
                this.CorrectionFilePaths.Value = items;
            }
        }

        private void ExcludeExcelFileCorrection()
        {
            var items = new List<PathListViewModel>();
            // Reached only through a command that requires a non-empty list, so the value is not
            // null here.
            foreach (var item in this.CorrectionFilePaths.Value)
            {
                // Keeps the same objects for the unselected entries and drops the ticked ones.
                if (!item.IsSelected)
                {
                    items.Add(item);
                }
            }

            this.CorrectionFilePaths.Value = items;
        }

        private void Return()
        {
            // Set before navigating, so the region drops this instance instead of keeping it
            // alive.
            this.KeepAlive = false;
            this.RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        private void Execute()
        {
            // A single catch handles every failure, including a user's refusal below, by showing
            // the exception message in place of the success box.
            try
            {
                var model = new LoadCorrectionModel(
                    this.SelectedCorrectionYears.Value.Year,
                    this.SelectedCorrectionYears.Value.Month,
                    this.SelectedCorrectionYears.Value.Revision,
                    (this.CorrectionFilePaths.Value ?? new List<PathListViewModel>()).Select(x => x.Path).ToList(),
                    this.ExcelVersion.GetVersion(),
                    DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode
                );

                // When no warning is returned, loading proceeds without a prompt.
                if (model.TryGetAlertMessage(out var message))
                {
                    var box = new YesNoMessageBoxView("Privizo", message);
                    box.ShowDialog();

                    // 中断
                    if (box.MessageBoxResult != System.Windows.MessageBoxResult.Yes)
                    {
                        throw new Exception("ユーザー選択による処理の中止");
                    }
                }

                // Runs only after any warning has been confirmed.
                model.Load();

                // 結果の表示
                var window = new MessageBoxView("Privizo", "正常に終了しました");
                window.ShowDialog();
            }
            catch (Exception e)
            {
                var window = new MessageBoxView("Privizo", e.Message);
                window.ShowDialog();
            }
        }

        private void GetCorrectionYears()
        {
            var model = new CorrectionModel();
            var years = model.GetCorrectionYears();
            // Builds new row objects on every call; callers that need a selection assign it again
            // afterwards.
            this.CorrectionYears.Value = years.Select(x => new YearsListViewModel(x.CorrectionYear, x.CorrectionMonth, x.CorrectionRevision)).ToList();
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // 常に同じインスタンスに遷移する場合はtrueを返す
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
    }
}
