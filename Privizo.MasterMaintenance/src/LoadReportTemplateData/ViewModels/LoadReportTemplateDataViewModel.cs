/*
 * Lets the user pick an .rdlx file and load it as the data of an existing report template chosen
 * from a list. The execute command is enabled only when a file path and a template are both
 * selected. Its handler builds a LoadReportTemplateDataModel and calls Update with the selected
 * template's key. The template list comes from ReportTemplateModel at construction and is reloaded
 * after each successful update, so its [NoData] markers follow the stored data. Update errors are
 * caught and shown in a message box.
 */
namespace Privizo.MasterMaintenance.Pages.LoadReportTemplateData.ViewModels
{
    using Reactive.Bindings;
    using Privizo.MasterMaintenance.Configurations;
    using Privizo.MasterMaintenance.Models;
    using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
    using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
    using Privizo.MasterMaintenance.Windows.MessageBox.Views;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;

    internal class LoadReportTemplateDataViewModel : BaseDuplicateCheckableViewModel
    {
        public ReactiveProperty<PathListViewModel> ReportTemplateDataFilePath { get; private set; } = new ReactiveProperty<PathListViewModel>();
        public ReactiveProperty<KeyValueListViewModel> SelectedReportTemplate { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        /// <summary>
        /// Set to null, not to an empty list, when no templates exist.
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> ReportTemplates { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        public ReactiveCommand ReferenceReportTemplateDataFileCommand { get; private set; }
        public ReactiveCommand ReturnCommand { get; private set; }
        public ReactiveCommand ExecuteCommand { get; private set; }

        public LoadReportTemplateDataViewModel(Prism.Regions.IRegionManager regionManager) : base(regionManager)
        {
            this.ReferenceReportTemplateDataFileCommand = new ReactiveCommand();
            this.ReferenceReportTemplateDataFileCommand.Subscribe(_ => { this.ReferenceReportTemplateDataFile(); });

            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ => { this.Return(); });

            // Requires a non-empty path and a non-null selection. The selection's Key itself is
            // not checked here.
            this.ExecuteCommand =
                this.ReportTemplateDataFilePath.Select(x => !string.IsNullOrEmpty(x?.Path))
                    .CombineLatest(this.SelectedReportTemplate.Select(x => x != null), (x, y) => x && y)
                    .ToReactiveCommand(true);
            this.ExecuteCommand.Subscribe(_ => { this.Execute(); });

            this.GetReportTemplates();
        }

        private void ReferenceReportTemplateDataFile()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Title = "ファイル選択";
            dialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            dialog.FilterIndex = 1;
            // Offers .rdlx first and any file second, and FilterIndex 1 preselects the .rdlx
            // entry.
            dialog.Filter = "Rpxファイル(.rdlx)|*.rdlx|All Files (*.*)|*.*";
            dialog.Multiselect = false;

            var ret = dialog.ShowDialog();
            // Cancelling or closing the dialog leaves the previously chosen path in place.
            if (ret == true)
            {
                this.ReportTemplateDataFilePath.Value = new PathListViewModel(dialog.FileName);
            }
        }

        private void Return()
        {
            // Clears KeepAlive first, so the flag is already false when navigation to MainMenuView
            // happens.
            this.KeepAlive = false;
            this.RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        private void Execute()
        {
            try
            {
                // The loader is built from the file path and the management user's code. Update
                // then applies it to the template whose key is selected.
                var loader = new LoadReportTemplateDataModel(this.ReportTemplateDataFilePath.Value.Path, Privizo.MasterMaintenance.DataStore.Models.DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);
                loader.Update(this.SelectedReportTemplate.Value.Key);
                // Reached only when Update did not throw, so a failed update neither refreshes the
                // list nor reports success.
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
            // An empty result sets the list to null rather than to an empty list.
            if (templates.Count == 0)
            {
                this.ReportTemplates.Value = null;
                return;
            }
            // Labels match the template-loading screen: the name, then "=Type(n)", then "
            // [NoData]" when IsHasData is false. For example, "Sales=Type(2) [NoData]".
            this.ReportTemplates.Value = templates.Select(x => new KeyValueListViewModel(x.ReportTemplateCode, x.ReportTemplateName + string.Format("=Type({0}){1}", x.ReportTemplateType, (x.IsHasData ? "" : " [NoData]")))).ToList();
        }
    }
}
