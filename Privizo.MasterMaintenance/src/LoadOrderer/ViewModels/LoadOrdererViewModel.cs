/*
 * Drives a page that loads orderer data from an Excel workbook into the database. The constructor
 * builds the commands, hooks the district selection and fills the district list at once. Choosing
 * a district then refills the orderer list for that district's key. Execute stays disabled until a
 * file path is picked and the Excel version view model reports it is prepared. It then passes the
 * path, version, management user code and current time to LoadOrdererModel.Load. Return turns
 * KeepAlive off before navigating to the main menu, so Prism drops this page instead of keeping it
 * cached.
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

namespace Privizo.MasterMaintenance.Pages.LoadOrderer.ViewModels
{
    class LoadOrdererViewModel : IRegionMemberLifetime, INavigationAware
    {
        public IRegionManager RegionManager { get; set; }

        /// <summary>
        /// Execute reads the chosen version through GetVersion, and the RpIsPrepared stream gates
        /// ExecuteCommand.
        /// </summary>
        public ExcelVersionViewModel<OrdererExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<OrdererExcelVersion>();

        /// <summary>
        /// Prism reads this through IRegionMemberLifetime. While it is true, the view stays in the
        /// region after navigating away, so coming back reuses this instance and its selections.
        /// </summary>
        public bool KeepAlive { get; set; } = true;

        public ReactiveCommand ReferenceExcelFileOrdererCommand { get; private set; }
        public ReactiveCommand ReturnCommand { get; private set; }
        public ReactiveCommand ExecuteCommand { get; private set; }

        public ReactiveProperty<PathListViewModel> OrdererPath { get; private set; } = new ReactiveProperty<PathListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> LicenseDistricts { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedLicenseDistrict { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> Orderers { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();

        //コンストラクタ
        public LoadOrdererViewModel(IRegionManager regionManager)
        {
            this.RegionManager = regionManager;

            ReferenceExcelFileOrdererCommand = new ReactiveCommand();
            ReferenceExcelFileOrdererCommand.Subscribe(_ => ReferenceExcelFileOrderer());

            ReturnCommand = new ReactiveCommand();
            ReturnCommand.Subscribe(_ => Return());

            // CombineLatest yields true only when the latest path is non-null with a non-empty
            // Path and the latest prepared flag is true. For example, a chosen file with an
            // unprepared version leaves the button disabled.
            ExecuteCommand = OrdererPath.Select(x => x != null && !string.IsNullOrEmpty(x.Path))
                                .CombineLatest(ExcelVersion.RpIsPrepared.Select(x => x), (p, e) => p && e)
                                .ToReactiveCommand();
            ExecuteCommand.Subscribe(_ => Execute());

            // Any PropertyChanged on the selection, including a change of Value, triggers a new
            // orderer query.
            SelectedLicenseDistrict.PropertyChanged += SelectedLicenseDistrict_PropertyChanged;

            // Runs only here, so the district list is not refreshed when a kept instance is
            // revisited.
            GetLicenseDistricts();
        }

        ~LoadOrdererViewModel()
        {
            // Detaches the handler added in the constructor.
            SelectedLicenseDistrict.PropertyChanged -= SelectedLicenseDistrict_PropertyChanged;
        }

        //---------------------------------イベント---------------------------------
        private void SelectedLicenseDistrict_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            GetOrderers();
        }

        // ---------------------------------ボタン（Excelファイル参照）---------------------------------
        private void ReferenceExcelFileOrderer()
        {
            // ファイル選択ダイアログを表示する
            var dialog = new OpenFileDialog();
            dialog.Title = "ファイル選択";
            dialog.InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory;
            // FilterIndex is 1-based, so the .xlsx filter is preselected.
            dialog.FilterIndex = 1;
            dialog.Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*";
            dialog.Multiselect = false;
            var result = dialog.ShowDialog();

            //ダイアログのOKが押された場合
            if (result == true)
            {
                // Only an OK result replaces the path. Cancelling keeps any earlier choice and
                // leaves Execute's enabled state unchanged.
                this.OrdererPath.Value = new PathListViewModel(dialog.FileName);
            }
        }

        // ---------------------------------ボタン（戻る）---------------------------------
        private void Return()
        {
            // Must be set before RequestNavigate, because Prism checks KeepAlive when this view is
            // deactivated.
            this.KeepAlive = false;
            this.RegionManager.RequestNavigate("MainRegion", nameof(MainMenu.Views.MainMenuView));
        }

        // ---------------------------------ボタン（実行）---------------------------------
        private void Execute()
        {
            try
            {
                // Runs synchronously inside the command handler, so the UI waits until Load
                // finishes. An exception thrown while gathering the arguments or during Load lands
                // in the catch below.
                new LoadOrdererModel().Load(this.OrdererPath.Value.Path, this.ExcelVersion.GetVersion(), DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode, DateTime.Now);
                var messageBox = new MessageBoxView("Privizo", "正常に終了しました");
                messageBox.ShowDialog();
            }
            catch (Exception e)
            {
                // The failure is reported only through the exception message; nothing is rethrown
                // or logged here.
                var messageBox = new MessageBoxView("Privizo", e.Message);
                messageBox.ShowDialog();
            }
        }

        // ---------------------------------都道府県取得---------------------------------
        private void GetLicenseDistricts()
        {
            IEnumerable<LicenseDistrictDBEntity> entities = new LicenseDistrictModel().Get();
            // An empty result sets the list to null rather than to an empty list.
            if (entities.Count() == 0)
            {
                this.LicenseDistricts.Value = null;
            }
            else
            {
                // Each label appends the project kind. A district "A" with ProjectKindCode 0 shows
                // as "A (土木)", and any other code gives "A (建築)".
                this.LicenseDistricts.Value = entities.Select(x =>
                    new KeyValueListViewModel(x.LicenseDistrictCode, x.LicenseDistrictName + " (" + (x.ProjectKindCode == 0 ? "土木" : "建築") + ")")
                    ).ToList();
            }
        }

        // ---------------------------------発注者取得---------------------------------
        private void GetOrderers()
        {
            // Filters orderers by the key of the currently selected district.
            IEnumerable<OrdererDBEntity> entities = new OrdererModel().Get(SelectedLicenseDistrict.Value.Key);
            if (entities.Count() == 0)
            {
                this.Orderers.Value = null;
            }
            else
            {
                this.Orderers.Value = entities.Select(x => new KeyValueListViewModel(x.OrdererCode, x.OrdererName)).ToList();
            }
        }

        /// <summary>
        /// Returning true lets Prism reuse this existing instance for navigation to this view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Nothing is reloaded on arrival, so a reused instance keeps its earlier lists and path.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }
    }
}
