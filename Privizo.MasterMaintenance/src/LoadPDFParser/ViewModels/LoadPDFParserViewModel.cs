/*
 * Drives a page that loads PDF parser definitions from an Excel workbook into the database. The
 * constructor creates the commands, listens to the orderer selection and immediately fills the
 * orderer list with every orderer the model returns. Picking an orderer then fetches the PDF
 * parsers registered under that orderer's key. Execute is enabled only once a path is chosen and
 * the Excel version view model is prepared. It passes the path, version, management user code and
 * current time to LoadPDFParserModel.Load. Return switches KeepAlive off first, so Prism discards
 * the page rather than caching it.
 */
using Microsoft.Win32;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace Privizo.MasterMaintenance.Pages.LoadPDFParser.ViewModels
{
    class LoadPDFParserViewModel : IRegionMemberLifetime, INavigationAware
    {
        public IRegionManager RegionManager { get; set; }

        /// <summary>
        /// Supplies the version passed to Load and, through RpIsPrepared, half of ExecuteCommand's
        /// enabling condition.
        /// </summary>
        public ExcelVersionViewModel<PDFParserExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<PDFParserExcelVersion>();

        /// <summary>
        /// While this is true, Prism keeps the view in the region after it is deactivated, so
        /// coming back shows the same instance and state.
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        public ReactiveCommand ReferenceExcelFilePDFParserCommand { get; private set; }
        public ReactiveCommand ReturnCommand { get; private set; }
        public ReactiveCommand ExecuteCommand { get; private set; }

        public ReactiveProperty<PathListViewModel> PDFParserPath { get; private set; } = new ReactiveProperty<PathListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> Orderers { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedOrderer { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> PDFParsers { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        //コンストラクタ
        public LoadPDFParserViewModel(IRegionManager regionManager)
        {
            this.RegionManager = regionManager;

            ReferenceExcelFilePDFParserCommand = new ReactiveCommand();
            ReferenceExcelFilePDFParserCommand.Subscribe(_ => ReferenceExcelFilePDFParser());

            ReturnCommand = new ReactiveCommand();
            ReturnCommand.Subscribe(_ => Return());

            // Both streams must produce a value before CombineLatest emits. After that, the
            // command is enabled only while the path is non-empty and the version is prepared; a
            // set path with an unprepared version gives false.
            ExecuteCommand = PDFParserPath.Select(x => x != null && !string.IsNullOrEmpty(x.Path))
                                .CombineLatest(ExcelVersion.RpIsPrepared.Select(x => x), (p, e) => p && e)
                                .ToReactiveCommand();
            ExecuteCommand.Subscribe(_ => Execute());

            // Each change notification from the selection, such as a new Value, re-queries the
            // parser list.
            SelectedOrderer.PropertyChanged += SelectedOrderer_PropertyChanged;

            // No filter is passed here, so the full orderer list is loaded once at construction.
            GetOrderers();
        }

        ~LoadPDFParserViewModel()
        {
            // Removes the handler attached in the constructor.
            SelectedOrderer.PropertyChanged -= SelectedOrderer_PropertyChanged;
        }

        //---------------------------------イベント---------------------------------
        private void SelectedOrderer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            GetPDFParsers();
        }

        // ---------------------------------ボタン（Excelファイル参照）---------------------------------
        private void ReferenceExcelFilePDFParser()
        {
            // ファイル選択ダイアログを表示する
            var dialog = new OpenFileDialog();
            dialog.Title = "ファイル選択";
            dialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            // FilterIndex counts from 1, so the .xlsx entry is the default filter.
            dialog.FilterIndex = 1;
            dialog.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            dialog.Multiselect = false;
            var result = dialog.ShowDialog();

            //ダイアログのOKが押された場合
            if (result == true)
            {
                // A cancelled dialog leaves the previous path, if any, untouched.
                this.PDFParserPath.Value = new PathListViewModel(dialog.FileName);
            }
        }

        // ---------------------------------ボタン（戻る）---------------------------------
        private void Return()
        {
            // Set first because Prism consults KeepAlive when the navigation below deactivates
            // this view.
            this.KeepAlive = false;
            this.RegionManager.RequestNavigate("MainRegion", nameof(MainMenu.Views.MainMenuView));
        }

        // ---------------------------------ボタン（実行）---------------------------------
        private void Execute()
        {
            try
            {
                // Runs synchronously in the command handler, blocking the UI until Load returns.
                // Any exception from gathering the arguments or from Load is caught below.
                new LoadPDFParserModel().Load(this.PDFParserPath.Value.Path, this.ExcelVersion.GetVersion(), DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode, DateTime.Now);
                var messageBox = new MessageBoxView("Privizo", "正常に終了しました");
                messageBox.ShowDialog();
            }
            catch (Exception e)
            {
                // Shows only the exception's message; the error is not rethrown.
                var messageBox = new MessageBoxView("Privizo", e.Message);
                messageBox.ShowDialog();
            }
        }

        // ---------------------------------発注者取得---------------------------------
        private void GetOrderers()
        {
            IEnumerable<OrdererDBEntity> entities = new OrdererModel().Get();
            // When no orderers are found, the list is set to null, not to an empty list.
            if (entities.Count() == 0)
            {
                this.Orderers.Value = null;
            }
            else
            {
                this.Orderers.Value = entities.Select(x => new KeyValueListViewModel(x.OrdererCode, x.OrdererName)).ToList();
            }
        }

        // ---------------------------------PDF種別取得---------------------------------
        private void GetPDFParsers()
        {
            // Uses the selected orderer's key as the filter.
            IEnumerable<PDFParserDBEntity> entities = new PDFParserModel().Get(SelectedOrderer.Value.Key);
            if (entities.Count() == 0)
            {
                this.PDFParsers.Value = null;
            }
            else
            {
                // PDFParserType is turned into its ToString text to serve as the key, so any later
                // lookup by Key compares text, not the original type.
                this.PDFParsers.Value = entities.Select(x => new KeyValueListViewModel(x.PDFParserType.ToString(), x.PDFParserName)).ToList();
            }
        }

        /// <summary>
        /// Returning true makes Prism reuse this instance rather than create a new one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Nothing is refreshed on arrival, so a kept instance shows its earlier lists and path.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
    }
}
