/*
 * Code-behind for the license linking view. It turns each list box's selection into the view
 * model's selected-license lists, and it enables the Add or Remove button only while at least one
 * item is selected in the matching list.
 */
using Privizo.MasterMaintenance.Pages.LinkNotificationToLicense.ViewModels;
using System.Linq;
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LinkNotificationToLicense.Views
{
    /// <summary>
    /// LinkNotificationToLicenseView.xaml の相互作用ロジック
    /// </summary>
    public partial class LinkNotificationToLicenseView : UserControl
    {
        /// <summary>
        /// Read once from DataContext in the constructor; a DataContext set later does not reach
        /// this field.
        /// </summary>
        LinkNotificationToLicenseViewModel viewmodel;

        public LinkNotificationToLicenseView()
        {
            InitializeComponent();

            viewmodel = this.DataContext as LinkNotificationToLicenseViewModel;
        }

        /// <summary>
        /// Enables Remove only while at least one registered license is selected.
        /// </summary>
        private void RegisteredLicenses_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var items = (sender as ListBox).SelectedItems;

            if(items.Count >= 1)
            {
                // 削除ボタンを有効にする
                RemoveButton.IsEnabled = true;
            }
            else
            {
                // 削除ボタンを無効にする
                RemoveButton.IsEnabled = false;
            }

            // Cast and ToList copy the items, so the view model holds a fixed snapshot rather than
            // the list box's live SelectedItems.
            viewmodel.SelectedNotificationRegisteredLicenses = items.Cast<Pages.Common.ViewModels.Controls.KeyValueListViewModel>().ToList();
        }

        /// <summary>
        /// Enables Add only while at least one unregistered license is selected, then passes a copy
        /// of the selection to the view model.
        /// </summary>
        private void UnregisteredLicenses_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var items = (sender as ListBox).SelectedItems;

            if(items.Count >= 1)
            {
                // 登録ボタンを有効にする
                AddButton.IsEnabled = true;
            }
            else
            {
                // 登録ボタンを無効にする
                AddButton.IsEnabled = false;
            }

            viewmodel.SelectedNotificationUnregisteredLicenses = items.Cast<Pages.Common.ViewModels.Controls.KeyValueListViewModel>().ToList();
        }
    }
}
