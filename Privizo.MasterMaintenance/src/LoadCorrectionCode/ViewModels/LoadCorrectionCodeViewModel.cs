/*
 * Imports correction codes from a single chosen workbook and shows two tables read back from the
 * database: correction codes and correction target basic unit price types. The file dialog sets
 * one path, and Execute becomes enabled once that path is non-empty. Execute runs the import with
 * the chosen workbook version and the current user code, then reloads both tables and reports
 * success, or shows the exception message. Both tables are also loaded once at construction.
 */
namespace Privizo.MasterMaintenance.Pages.LoadCorrectionCode.ViewModels
{
    using Microsoft.Win32;
    using Reactive.Bindings;
    using Reactive.Bindings.Extensions;
    using Privizo.MariaDB.DBEntities;
    using Privizo.MasterMaintenance.Configurations;
    using Privizo.MasterMaintenance.ExcelVersions;
    using Privizo.MasterMaintenance.Models;
    using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
    using Privizo.MasterMaintenance.Windows.MessageBox.Views;
    using System;
    using System.Linq;
    using System.Reactive.Linq;

    public class LoadCorrectionCodeViewModel: PageViewModelBase
    {
        public ReactiveCommand ReferenceExcelFileCorrectionCodeCommand { get; } = new ReactiveCommand();
        /// <summary>
        /// The instance created here is replaced in the constructor by one whose enabled state
        /// follows CorrectionCodePath.
        /// </summary>
        public ReactiveCommand ExecuteCommand { get; } = new ReactiveCommand();

        public ReactivePropertySlim<PathListViewModel> CorrectionCodePath { get; } = new ReactivePropertySlim<PathListViewModel>();

        /// <summary>
        /// Starts as an empty sequence rather than null, so the grids bind to nothing until the
        /// first load replaces it with an array.
        /// </summary>
        public ReactivePropertySlim<System.Collections.Generic.IEnumerable<CorrectionCodeRowViewModel>> CorrectionCodes { get; } = new ReactivePropertySlim<System.Collections.Generic.IEnumerable<CorrectionCodeRowViewModel>>(Enumerable.Empty<CorrectionCodeRowViewModel>());
        public ReactivePropertySlim<System.Collections.Generic.IEnumerable<CorrectionTargetBasicUnitPriceTypesRowViewModel>> CorrectionTargetBasicUnitPriceTypes { get; } = new ReactivePropertySlim<System.Collections.Generic.IEnumerable<CorrectionTargetBasicUnitPriceTypesRowViewModel>>(Enumerable.Empty<CorrectionTargetBasicUnitPriceTypesRowViewModel>());

        public ExcelVersionViewModel<CorrectionCodeExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<CorrectionCodeExcelVersion>();

        public LoadCorrectionCodeViewModel()
        {
            this.ReferenceExcelFileCorrectionCodeCommand.Subscribe(this.ReferenceExcelFileCorrectionCode);

            // Enabled only when a path is set and is not empty.
            this.ExecuteCommand = this.CorrectionCodePath
                .Select(x => x != null && !string.IsNullOrEmpty(x.Path))
                .ToReactiveCommand(
                    initialValue: true
                );
            this.ExecuteCommand.Subscribe(this.Execute);

            this.ShowCorrectionCodes();
        }

        ~LoadCorrectionCodeViewModel()
        {
        }

        private void ReferenceExcelFileCorrectionCode()
        {
            // Only one workbook may be chosen; a new choice replaces the previous path.
            var dialog = new OpenFileDialog()
            {
                Title = "ファイル選択",
                InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory,
                FilterIndex = 1,
                Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*",
                Multiselect = false
            };

            // A cancelled dialog keeps the previous path.
            var result = dialog.ShowDialog();
            if (result == true)
            {
                this.CorrectionCodePath.Value = new PathListViewModel(dialog.FileName);
            }
        }

        private void Execute()
        {
            // Repeats the command's condition, so a direct call without a path does nothing.
            if (this.CorrectionCodePath.Value == null)
            {
                return;
            }

            try
            {
                // The workbook version and the user code are read at the moment of execution.
                var model = new LoadCorrectionCodeModel(this.CorrectionCodePath.Value.Path, this.ExcelVersion.GetVersion(), DataStore.Models.DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);
                model.LoadCorrectionCodes();

                // Reloads only after a successful import; on an exception the grids keep their
                // previous contents.
                this.ShowCorrectionCodes();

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

        private void ShowCorrectionCodes()
        {
            // One model serves both queries; ToArray runs each projection once here instead of
            // every time a grid enumerates the rows.
            var model = new CorrectionCodeModel();

            // 補正コード区分
            {
                var entities = model.GetCorrectionCodes();
                this.CorrectionCodes.Value = entities
                    .Select(x => new CorrectionCodeRowViewModel(x))
                    .ToArray();
            }

            // 補正対象基礎単価型
            {
                var entities = model.GetCorrectionTargetBasicUnitPriceTypes();
                this.CorrectionTargetBasicUnitPriceTypes.Value = entities
                    .Select(x => new CorrectionTargetBasicUnitPriceTypesRowViewModel(x))
                    .ToArray();
            }
        }
    }
}
