/*
 * Drives the screen that imports a permit-district Excel workbook and shows the stored districts.
 * A file dialog fills the selected path, and the ExcelVersion child view model supplies the format
 * version. ExecuteCommand is enabled only while both inputs are present. Execute runs the import
 * under the current management user's code, then re-reads the district list from the database. It
 * reports success or the exception message in a message box. Return lets Prism discard this view
 * and navigates back to the main menu.
 */
using Prism.Regions;
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

using Microsoft.Win32;

using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Pages.LoadLicenseDistrict.ViewModels {
    /// <summary>
    /// 認可管轄ファイル読込 View Model
    /// </summary>
    internal class LoadLicenseDistrictViewModel : IRegionMemberLifetime, INavigationAware {
        /// <summary>
        /// Region manager 
        /// </summary>
        public IRegionManager RegionManager { get; set; }

        /// <summary>
        /// KeepAlive
        /// </summary>
        public bool KeepAlive { get; set; } = true;


        /// <summary>
        /// 認可管轄ファイル参照 command
        /// </summary>
        public ReactiveCommand ReferenceExcelFileLicenseDistrictCommand { get; private set; }

        /// <summary>
        /// 指定パス
        /// </summary>
        public ReactiveProperty<PathListViewModel> LicenseDistrictPath { get; private set; } = new ReactiveProperty<PathListViewModel>();

        /// <summary>
        /// Return command
        /// </summary>
        public ReactiveCommand ReturnCommand { get; private set; }

        /// <summary>
        /// 実行 command
        /// </summary>
        public ReactiveCommand ExecuteCommand { get; private set; }

        /// <summary>
        /// Holds one key/value row per stored district, keyed by district code. It is set to null,
        /// not to an empty list, when the database has no districts.
        /// </summary>
        public ReactiveProperty<List<KeyValueListViewModel>> LicenseDistricts { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        /// <summary>
        /// Its RpIsPrepared stream is one of the two inputs that enable ExecuteCommand. Its
        /// GetVersion result tells the import which workbook layout to read.
        /// </summary>
        public ExcelVersionViewModel<LicenseDistrictExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<LicenseDistrictExcelVersion>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="regionManager"></param>
        public LoadLicenseDistrictViewModel(IRegionManager regionManager) {
            this.RegionManager = regionManager;

            this.ReferenceExcelFileLicenseDistrictCommand = new ReactiveCommand();
            this.ReferenceExcelFileLicenseDistrictCommand.Subscribe(_ => this.ReferenceExcelFileLicenseDistrict());
            this.ReturnCommand = new ReactiveCommand();
            this.ReturnCommand.Subscribe(_ => this.Return());
            // CombineLatest re-evaluates whenever either the path or RpIsPrepared changes. The
            // command can execute only when the latest path is non-null and non-empty and the
            // latest RpIsPrepared value is true.
            this.ExecuteCommand = this.LicenseDistrictPath
                .Select(x => (x != null) && !string.IsNullOrEmpty(x.Path))
                .CombineLatest(this.ExcelVersion.RpIsPrepared.Select(x => x),
                    (p, e) => p && e
                )
                .ToReactiveCommand();
            this.ExecuteCommand.Subscribe(_ => this.Execute());

            // Runs at construction, so the list is already filled the first time the view is
            // shown.
            GetLicenseDistricts();
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~LoadLicenseDistrictViewModel() {
        }

        /// <summary>
        /// 認可管轄ファイル参照 command
        /// </summary>
        private void ReferenceExcelFileLicenseDistrict() {
            var dialog = new OpenFileDialog();
            dialog.Title = "ファイル選択";
            dialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            // FilterIndex is 1-based, so the .xlsx filter is selected first.
            dialog.FilterIndex = 1;
            dialog.Filter = "Excelファイル(.xlsx)|*.xlsx"
                + "|All Files (*.*)|*.*";
            dialog.Multiselect = false; // 単一選択
            bool? ret = dialog.ShowDialog();
            // ShowDialog returns false or null on cancel, which leaves any previously chosen path
            // unchanged.
            if (ret == true) {
                this.LicenseDistrictPath.Value = new PathListViewModel(dialog.FileName);
            }
        }

        /// <summary>
        /// Return command
        /// </summary>
        private void Return() {
            // KeepAlive must be cleared before navigating, so that Prism removes this view from
            // the region instead of caching it when it is deactivated.
            this.KeepAlive = false;
            this.RegionManager.RequestNavigate(
                "MainRegion",
                "MainMenuView");
        }

        /// <summary>
        /// 実行 command
        /// </summary>
        private void Execute() {
            try {
                var model = new LoadLicenseDistrictModel();

                // The current time is passed as the timestamp for this import.
                model.Load(
                    this.LicenseDistrictPath.Value.Path,
                    this.ExcelVersion.GetVersion(),
                    DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode,
                    DateTime.Now
                    );

                // This is reached only if Load did not throw, so the list is refreshed only after
                // a successful import.
                this.GetLicenseDistricts();

                var messageBoxView = new MessageBoxView(
                                "Privizo",
                                "正常に終了しました"
                                );
                messageBoxView.ShowDialog();
            }
            catch(Exception ex) {
                var messageBoxView = new MessageBoxView(
                                "Privizo",
                                ex.Message
                                );
                messageBoxView.ShowDialog();
            }
        }

        /// <summary>
        /// 認可管轄の情報を取得します。
        /// </summary>
        private void GetLicenseDistricts() {
            var models = new LicenseDistrictModel().Get();
            // An empty result sets the list to null and skips building rows.
            if (models.Count() == 0) {
                this.LicenseDistricts.Value = null;
                return;
            }

            // Each display text is the name followed by the kind in parentheses. ProjectKindCode 0
            // gives 土木 (civil engineering), and any other value gives 建築 (building work). For
            // example, a district named A with code 0 shows as "A (土木)".
            this.LicenseDistricts.Value = models.Select(x =>
                            new KeyValueListViewModel(
                                x.LicenseDistrictCode, x.LicenseDistrictName + " ("
                                    + (x.ProjectKindCode == 0 ? "土木" : "建築")
                                    + ")")
                            ).ToList();
        }

        /// <summary>
        /// INavigateAware
        /// </summary>
        /// <param name="navigationContext"></param>
        /// <returns></returns>
        public bool IsNavigationTarget(NavigationContext navigationContext) {
            // Returning true makes Prism reuse this existing instance when the view is navigated
            // to again, as long as KeepAlive has kept it in the region.
            return true;
        }

        /// <summary>
        /// INavigateAware
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedFrom(NavigationContext navigationContext) {
        }

        /// <summary>
        /// INavigateAware
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedTo(NavigationContext navigationContext) {
        }
    }
}
