/*
 * Lets the user pick an .xlsx file and an Excel version, load that file as a report template, and
 * delete existing templates. Each ReactiveCommand subscription calls one private method. The
 * delete and execute commands take their enabled state from the bound properties.
 * GetReportTemplates reloads the template list from ReportTemplateModel in the constructor and
 * after each successful delete or load. Both delete and load catch exceptions and show them in a
 * message box.
 */
namespace Privizo.MasterMaintenance.Pages.LoadReportTemplate.ViewModels
{
    using Reactive.Bindings;
    using Privizo.MasterMaintenance.Configurations;
    using Privizo.MasterMaintenance.ExcelVersions;
    using Privizo.MasterMaintenance.Models;
    using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
    using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
    using Privizo.MasterMaintenance.Windows.MessageBox.Views;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;

    internal class LoadReportTemplateViewModel : BaseDuplicateCheckableViewModel
    {
        public ReactiveProperty<PathListViewModel> ReportTemplateFilePath { get; private set; } = new ReactiveProperty<PathListViewModel>();
        public ReactiveProperty<KeyValueListViewModel> SelectedReportTemplate { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        /// <summary>
        /// Set to null, not to an empty list, when no templates exist (see GetReportTemplates).
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> ReportTemplates { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ExcelVersionViewModel<ReportTemplateExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<ReportTemplateExcelVersion>();

        public ReactiveCommand ReferenceExcelFileReportTemplateCommand { get; private set; }
        public ReactiveCommand DeleteReportTemplateCommand { get; private set; }
        public ReactiveCommand ReturnCommand { get; private set; }
        public ReactiveCommand ExecuteCommand { get; private set; }

        public LoadReportTemplateViewModel(Prism.Regions.IRegionManager regionManager) : base(regionManager)
        {
            this.ReferenceExcelFileReportTemplateCommand = new ReactiveCommand();
            this.ReferenceExcelFileReportTemplateCommand.Subscribe(_ => { this.ReferenceExcelFileReportTemplate(); });

            // Enabled only while the selected item has a non-empty Key, so DeleteReportTemplate
            // can read Key directly. The true argument is only the state before the first value
            // arrives.
            this.DeleteReportTemplateCommand = this.SelectedReportTemplate.Select(x => !string.IsNullOrEmpty(x?.Key)).ToReactiveCommand(true);
            this.DeleteReportTemplateCommand.Subscribe(_ => { this.DeleteReportTemplate(); });

            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ => { this.Return(); });

            // CombineLatest emits only after both sources have produced a value. The command is
            // then enabled only when a path is set and the Excel version reports it is prepared.
            this.ExecuteCommand =
                this.ReportTemplateFilePath.Select(x => !string.IsNullOrEmpty(x?.Path))
                    .CombineLatest(this.ExcelVersion.RpIsPrepared.Select(x => x), (x, y) => x && y)
                    .ToReactiveCommand(true);
            this.ExecuteCommand.Subscribe(_ => { this.Execute(); });

            // Loads the list during construction so the view has it before it is first shown.
            this.GetReportTemplates();
        }

        private void ReferenceExcelFileReportTemplate()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Title = "ファイル選択";
            dialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            // FilterIndex is 1-based, so 1 preselects the .xlsx entry of the description|pattern
            // pairs below.
            dialog.FilterIndex = 1;
            dialog.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            dialog.Multiselect = false;

            var ret = dialog.ShowDialog();
            // ShowDialog returns a nullable bool, so cancelling or closing the dialog leaves the
            // previous path unchanged.
            if (ret == true)
            {
                this.ReportTemplateFilePath.Value = new PathListViewModel(dialog.FileName);
            }
        }

        private void DeleteReportTemplate()
        {
            var keyValue = this.SelectedReportTemplate.Value;
            try
            {
                var model = new ReportTemplateModel();
                model.DeleteReportTemplate(keyValue.Key);
            }
            catch (Exception ex)
            {
                // Returning here means a failed delete neither refreshes the list nor shows the
                // success message.
                var msg = new MessageBoxView("Privizo", "エラーが発生しました。\n" + ex.Message);
                msg.ShowDialog();
                return;
            }
            this.GetReportTemplates();
            var msg2 = new MessageBoxView("Privizo", "正常に終了しました");
            msg2.ShowDialog();
        }

        private void Return()
        {
            // KeepAlive is cleared before the navigation request, so the flag is already false
            // when this view is navigated away from.
            this.KeepAlive = false;
            this.RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        private void Execute()
        {
            try
            {
                // The loader gets the chosen path, the version from ExcelVersion and the current
                // management user's code from the DataManagerModel singleton. It is then handed to
                // the base class's static LoadWithDuplicateCheck.
                var loader = new LoadReportTemplateModel(this.ReportTemplateFilePath.Value.Path, this.ExcelVersion.GetVersion(), Privizo.MasterMaintenance.DataStore.Models.DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);
                BaseDuplicateCheckableViewModel.LoadWithDuplicateCheck(loader);
                // Runs only if the load did not throw, since any exception jumps straight to the
                // catch below.
                this.GetReportTemplates();
                var msgBox = new MessageBoxView("Privizo", "正常に終了しました");
                msgBox.ShowDialog();
            }
            catch (Exception ex)
            {
                var msg = new MessageBoxView("Privizo", ex.Message);
                msg.ShowDialog();
            }
        }

        private void GetReportTemplates()
        {
            var templates = new ReportTemplateModel().SelectAllOtherThanTemplateData();
            if (templates.Count == 0)
            {
                this.ReportTemplates.Value = null;
                return;
            }

            // Each entry is keyed on ReportTemplateCode and labelled with name, type and a marker
            // for missing data. For example, name Sales, type 2 and IsHasData false give
            // "Sales=Type(2) [NoData]".
            this.ReportTemplates.Value = templates.Select(x => new KeyValueListViewModel(x.ReportTemplateCode, x.ReportTemplateName + string.Format("=Type({0}){1}", x.ReportTemplateType, (x.IsHasData ? "" : " [NoData]")))).ToList();
        }
    }
}
