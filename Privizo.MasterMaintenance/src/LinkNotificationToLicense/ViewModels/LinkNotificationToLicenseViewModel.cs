/*
 * Maintains the links between a notification and licenses. Notifications are loaded once at
 * construction, and choosing one fills two lists: the licenses registered to it and those not
 * registered. Add inserts a link for each selected unregistered license, and Remove deletes the
 * link for each selected registered license. Both then reload the two lists and report the outcome
 * in a message box. The selected items in each list are supplied by the view's code-behind rather
 * than by binding.
 */
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;

namespace Privizo.MasterMaintenance.Pages.LinkNotificationToLicense.ViewModels
{
    internal sealed class LinkNotificationToLicenseViewModel : BaseViewModel
    {
        /// <summary>
        /// Built once in the constructor and not reloaded afterwards.
        /// </summary>
        public List<KeyValueListViewModel> Notifications { get; private set; } = new List<KeyValueListViewModel>();
        public ReactiveProperty<KeyValueListViewModel> SelectedNotification { get; private set; } = new ReactiveProperty<KeyValueListViewModel>();
        /// <summary>
        /// An ObservableCollection so it can be cleared and refilled in place, letting a bound list
        /// box follow each reload.
        /// </summary>
        public ObservableCollection<KeyValueListViewModel> NotificationRegisteredLicenses { get; private set; } = new ObservableCollection<KeyValueListViewModel>();
        /// <summary>
        /// Replaced as a whole by the view's SelectionChanged handler; AddLicense and RemoveLicense
        /// read whatever snapshot was assigned last.
        /// </summary>
        public List<KeyValueListViewModel> SelectedNotificationRegisteredLicenses { get; set; } = new List<KeyValueListViewModel>();
        public ObservableCollection<KeyValueListViewModel> NotificationUnregisteredLicenses { get; private set; } = new ObservableCollection<KeyValueListViewModel>();
        public List<KeyValueListViewModel> SelectedNotificationUnregisteredLicenses { get; set; } = new List<KeyValueListViewModel>();

        public ReactiveCommand ReturnCommand { get; }
        public ReactiveCommand AddLicenseCommand { get; }
        public ReactiveCommand RemoveLicenseCommand { get; }

        public LinkNotificationToLicenseViewModel(IRegionManager regionManager) : base(regionManager)
        {
            ReturnCommand = new ReactiveCommand();
            ReturnCommand.Subscribe(_ => Return());

            AddLicenseCommand = new ReactiveCommand();
            AddLicenseCommand.Subscribe(_ => AddLicense());

            RemoveLicenseCommand = new ReactiveCommand();
            RemoveLicenseCommand.Subscribe(_ => RemoveLicense());

            SelectedNotification.PropertyChanged += SelectedNotification_PropertyChanged;

            GetNotifications();
        }

        ~LinkNotificationToLicenseViewModel()
        {
            SelectedNotification.PropertyChanged -= SelectedNotification_PropertyChanged;
        }

        /// <summary>
        /// Any change of the selected notification reloads both license lists for it.
        /// </summary>
        private void SelectedNotification_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GetNotificationRegisteredLicenses();
            GetNotificationUnregisteredLicenses();
        }

        private void Return()
        {
            KeepAlive = false;
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        /// <summary>
        /// Issues one insert per selected unregistered license, using the notification code and the
        /// product key. An exception ends the loop, skips the reload and shows its message; inserts
        /// already made before it are not undone here.
        /// </summary>
        private void AddLicense()
        {
            try
            {
                foreach (var selectedNotificationUnregisteredLicense in SelectedNotificationUnregisteredLicenses)
                {
                    var model = new NotificationToLicenseModel();
                    model.Insert(SelectedNotification.Value.Key, selectedNotificationUnregisteredLicense.Key);
                }

                // 通知ライセンス情報を再取得
                GetNotificationRegisteredLicenses();
                // The reload moves the newly linked licenses from the unregistered list to the
                // registered list.
                GetNotificationUnregisteredLicenses();

                var dialog = new MessageBoxView("Privizo", "正常に終了しました");
                dialog.ShowDialog();
            }
            catch(Exception ex)
            {
                var dialog = new MessageBoxView("Privizo", ex.Message);
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Mirrors AddLicense with deletes; with nothing selected the loop does nothing, and the
        /// lists are still reloaded and success is reported.
        /// </summary>
        private void RemoveLicense()
        {
            try
            {
                foreach (var selectedNotificationRegisteredLicense in SelectedNotificationRegisteredLicenses)
                {
                    var model = new NotificationToLicenseModel();
                    model.Delete(SelectedNotification.Value.Key, selectedNotificationRegisteredLicense.Key);
                }

                // 通知ライセンス情報を再取得
                GetNotificationRegisteredLicenses();
                GetNotificationUnregisteredLicenses();

                var dialog = new MessageBoxView("Privizo", "正常に終了しました");
                dialog.ShowDialog();
            }
            catch (Exception ex)
            {
                var dialog = new MessageBoxView("Privizo", ex.Message);
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// The notification code is the Key and the subject is the displayed value.
        /// </summary>
        private void GetNotifications()
        {
            var model = new NotificationModel();
            this.Notifications = model.Get().Select(x => new KeyValueListViewModel(x.NotificationCode, x.Subject)).ToList();
        }

        /// <summary>
        /// Builds the complete list before clearing, so the collection is only touched after the
        /// query returns. The product key is the Key and the remarks are the displayed value.
        /// </summary>
        private void GetNotificationRegisteredLicenses()
        {
            var model = new NotificationRegisteredLicenseModel();
            var tmp = model.Get(SelectedNotification.Value.Key).Select(x => new KeyValueListViewModel(x.ProductKey, x.Remarks)).ToList();

            NotificationRegisteredLicenses.Clear();
            foreach (var item in tmp)
            {
                NotificationRegisteredLicenses.Add(item);
            }
        }

        /// <summary>
        /// Same as GetNotificationRegisteredLicenses, but for licenses not yet linked to the
        /// selected notification.
        /// </summary>
        private void GetNotificationUnregisteredLicenses()
        {
            var model = new NotificationUnregisteredLicenseModel();
            var tmp = model.Get(SelectedNotification.Value.Key).Select(x => new KeyValueListViewModel(x.ProductKey, x.Remarks)).ToList();

            NotificationUnregisteredLicenses.Clear();
            foreach (var item in tmp)
            {
                NotificationUnregisteredLicenses.Add(item);
            }
        }
    }
}
