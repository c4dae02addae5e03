/*
 * A page that lets the user pick an .xlsx file and load orderer round settings from it into the
 * data store. It also lets the user browse stored data: a list of orderers, and for the selected
 * orderer, the round settings linked to it. The orderer list is read once in the constructor. A
 * handler on SelectedOrderer rebuilds the round-setting list each time the selection changes,
 * combining the orderer-to-round-setting links with the full round-setting table to get names.
 * Execute follows the same enable rule and error handling as the other load pages: it runs only
 * with a non-empty path and a prepared Excel version, and it reports success or the exception
 * message in a message box.
 */
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace Privizo.MasterMaintenance.Pages.LoadOrdererRoundSetting.ViewModels
{
    class LoadOrdererRoundSettingViewModel : BaseViewModel
    {
        public ReactiveProperty<PathListViewModel> OrdererRoundSettingPath { get; private set; } = new ReactiveProperty<PathListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> Orderers { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ReactiveProperty<KeyValueListViewModel> SelectedOrderer { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> RoundSettings { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ExcelVersionViewModel<OrdererRoundSettingExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<OrdererRoundSettingExcelVersion>();
        public ReactiveCommand ReferenceExcelFileOrdererRoundSettingCommand { get; private set; }
        public ReactiveCommand ReturnCommand { get; private set; }
        public ReactiveCommand ExecuteCommand { get; private set; }

        public LoadOrdererRoundSettingViewModel(IRegionManager regionManager)
            : base(regionManager)
        {
            ReferenceExcelFileOrdererRoundSettingCommand = new ReactiveCommand();
            ReferenceExcelFileOrdererRoundSettingCommand.Subscribe(_ => { ReferenceExcelFileOrdererRoundSetting(); });
            ReturnCommand = new ReactiveCommand();
            ReturnCommand.Subscribe(_ => { Return(); });
            // The command is enabled only when the latest path is non-null and non-empty and the
            // latest RpIsPrepared value is true. Both sources must have produced a value before it
            // can become enabled.
            ExecuteCommand = OrdererRoundSettingPath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)).CombineLatest(
                    ExcelVersion.RpIsPrepared.Select(x => x), (p, e) => p & e
                    ).ToReactiveCommand();
            ExecuteCommand.Subscribe(_ => { Execute(); });

            // The handler does not check which property changed. Any PropertyChanged raised by the
            // ReactiveProperty, such as a new Value, triggers a full rebuild of RoundSettings.
            SelectedOrderer.PropertyChanged += SelectedOrderer_PropertyChanged;

            GetOrderers();
        }

        /// <summary>
        /// The finalizer detaches the handler that the constructor attached.
        /// </summary>
        ~LoadOrdererRoundSettingViewModel()
        {
            SelectedOrderer.PropertyChanged -= SelectedOrderer_PropertyChanged;
        }

        private void SelectedOrderer_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            GetRoundSettings();
        }

        private void ReferenceExcelFileOrdererRoundSetting()
        {
            var folderBrowserDialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = "ファイル選択",
                InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory,
                FilterIndex = 1,
                Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*",
                Multiselect = false
            };

            if (folderBrowserDialog.ShowDialog() is true)
            {
                OrdererRoundSettingPath.Value = new PathListViewModel(folderBrowserDialog.FileName);
            }
        }

        private void Return()
        {
            KeepAlive = false;
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        private void Execute()
        {
            try
            {
                var model = new LoadOrdererRoundSettingModel();
                // The path is not null here because ExecuteCommand's enable condition requires a
                // non-empty path. The load is stamped with the current management user's code and
                // the local time.
                model.Load(OrdererRoundSettingPath.Value.Path, ExcelVersion.GetVersion(), DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode, DateTime.Now);
                var messageBox = new MessageBoxView("Privizo", "正常に終了しました");
                messageBox.ShowDialog();
            }
            catch (Exception ex)
            {
                var messageBox = new MessageBoxView("Privizo", ex.Message);
                messageBox.ShowDialog();
            }
        }

        /// <summary>
        /// Each orderer's key is its OrdererCode. GetOrderersToRoundSettings later uses that key to
        /// look up the orderer's links.
        /// </summary>
        private void GetOrderers()
        {
            var entities = new OrdererModel().Get();
            // An empty result sets the list to null rather than to an empty list.
            if (entities.Count() == 0)
            {
                Orderers.Value = null;
                return;
            }
            Orderers.Value = entities.Select(x => new KeyValueListViewModel(x.OrdererCode, x.OrdererName)).ToList();
        }

        private void GetRoundSettings()
        {
            var model = new RoundSettingModel();
            var entities = model.Get();
            // If the round-setting table has no rows at all, the list becomes null even when the
            // selected orderer has links.
            if (entities.Count() == 0)
            {
                RoundSettings.Value = null;
                return;
            }
            // There is one entry per link of the selected orderer, and the key is the link's
            // RoundSettingCode as a string. The name comes from the first round-setting row with
            // the same code, or null if none matches. For example, a link with code 3 and a table
            // row with code 3 named "A" gives the key "3" and the text "A".
            RoundSettings.Value = GetOrderersToRoundSettings().Select(x => new KeyValueListViewModel(x.RoundSettingCode.ToString(), entities.Where(y => y.RoundSettingCode == x.RoundSettingCode).Select(y => y.RoundSettingName).FirstOrDefault())).ToList();
        }

        private IEnumerable<Privizo.MariaDB.DBEntities.OrdererToRoundSettingDBEntity> GetOrderersToRoundSettings()
        {
            var model = new OrdererToRoundSettingModel();
            // The links are filtered by the Key of the selected orderer, which is the OrdererCode
            // set in GetOrderers.
            return model.Get(SelectedOrderer.Value.Key);
        }
    }
}
