/*
 * A page that lets the user pick an .xlsx file, load notifications from it into the data store,
 * and see the notifications already stored. The constructor wires three commands and fills the
 * list once. ExecuteCommand becomes usable only when a path has been chosen and the Excel version
 * selector reports it is prepared. A successful load re-reads the list so it shows the new rows.
 * Any exception from the load is shown to the user as its message text instead of being rethrown.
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

namespace Privizo.MasterMaintenance.Pages.LoadNotification.ViewModels
{
    class LoadNotificationViewModel : BaseViewModel
    {
        public ReactiveProperty<PathListViewModel> NotificationPath { get; private set; } = new ReactiveProperty<PathListViewModel>();
        public ReactiveProperty<List<KeyValueListViewModel>> Notifications { get; private set; } = new ReactiveProperty<List<KeyValueListViewModel>>();
        public ExcelVersionViewModel<NotificationExcelVersion> ExcelVersion { get; } = new ExcelVersionViewModel<NotificationExcelVersion>();
        public ReactiveCommand ReferenceExcelFileNotificationCommand { get; }
        public ReactiveCommand ReturnCommand { get; }
        public ReactiveCommand ExecuteCommand { get; }

        /// <summary>
        /// The constructor calls GetNotifications after the commands are built, so the list is
        /// filled as soon as the page is created.
        /// </summary>
        public LoadNotificationViewModel(IRegionManager regionManager)
            : base(regionManager)
        {
            ReferenceExcelFileNotificationCommand = new ReactiveCommand();
            ReferenceExcelFileNotificationCommand.Subscribe(_ => { ReferenceExcelFileNotification(); });
            ReturnCommand = new ReactiveCommand();
            ReturnCommand.Subscribe(_ => { Return(); });
            // CombineLatest emits once both sources have produced a value and again whenever
            // either changes, and the command's CanExecute follows the last result. For example, a
            // chosen path with RpIsPrepared false gives false & true, so the command stays
            // disabled. A null PathListViewModel or an empty path also disables it.
            ExecuteCommand = NotificationPath.Select(x => x != null && !string.IsNullOrEmpty(x.Path)).CombineLatest(
                    ExcelVersion.RpIsPrepared.Select(x => x), (p, e) => p & e
                    ).ToReactiveCommand();
            ExecuteCommand.Subscribe(_ => { Execute(); });
            GetNotifications();
        }

        private void ReferenceExcelFileNotification()
        {
            var folderBrowserDialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = "ファイル選択",
                InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory,
                FilterIndex = 1,
                Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*",
                Multiselect = false
            };

            // ShowDialog returns a nullable bool, and "is true" treats both cancel (false) and
            // null as no selection, which leaves the current path unchanged.
            if (folderBrowserDialog.ShowDialog() is true)
            {
                NotificationPath.Value = new PathListViewModel(folderBrowserDialog.FileName);
            }
        }

        private void Return()
        {
            // KeepAlive is cleared before RequestNavigate runs, so the flag is already false when
            // the region navigates away from this page.
            KeepAlive = false;
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        private void Execute()
        {
            try
            {
                var model = new LoadNotificationModel();
                // NotificationPath.Value is not null here because ExecuteCommand is enabled only
                // when a non-empty path is set. The load is stamped with the current management
                // user's code and the local time.
                model.Load(NotificationPath.Value.Path, ExcelVersion.GetVersion(), DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode, DateTime.Now);
                // The list is re-read only after Load returns. If Load throws, control goes to the
                // catch block and the old list stays in place.
                GetNotifications();
                var messageBox = new MessageBoxView("Privizo", "正常に終了しました");
                messageBox.ShowDialog();
            }
            catch (Exception ex)
            {
                var messageBox = new MessageBoxView("Privizo", ex.Message);
                messageBox.ShowDialog();
            }
        }

        private void GetNotifications()
        {
            var entities = new NotificationModel().Get();
            // An empty result sets the list to null rather than to an empty list.
            if (entities.Count() == 0)
            {
                Notifications.Value = null;
                return;
            }
            // Each entry's key is the notification code. Its text is the display date in
            // yyyy-MM-dd form, then " : ", then the subject.
            Notifications.Value = entities.Select(x => new KeyValueListViewModel(x.NotificationCode, string.Format("{0} : {1}", x.DisplayDate.ToString("yyyy-MM-dd"), x.Subject))).ToList();
        }
    }
}
