/*
 * Code-behind for the unit popup's three lists: filtered matches, recent units and the full unit
 * list. Mouse-up and key presses in any list are passed to the owning popup. Whichever list gains
 * focus copies its selected item into the view model's RpSelectedUnit, the value
 * AddSelectedUnitToRecent reads. Unloading disposes the view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Privizo.Function.Popup.Unit.ViewModel;
using Privizo.Function.Popup.Wrapper;

namespace Privizo.Function.Popup.Unit.View
{
    public partial class UnitSelectView
    {
        public UnitSelectView(UnitSelectPopup popup)
        {
            InitializeComponent();
            
            this.popup = popup;
            
            Unloaded += (s, e) => OnUnload();
        }

        private readonly UnitSelectPopup popup;

        /// <summary>
        /// ViewModel
        /// </summary>
        public UnitSelectViewModel ViewModel => (UnitSelectViewModel)DataContext;
        
        /// <summary>
        /// Checks the filtered list first and the recent list second; the full list gets focus even
        /// when it is empty.
        /// </summary>
        public void FocusList()
        {
            if (FilteredUnitListBox.Items.Count > 0)
            {
                FilteredUnitListBox.Focus();
            }
            else if (RecentUnitListBox.Items.Count > 0)
            {
                RecentUnitListBox.Focus();            
            }
            else
            {
                 ListUnitListBox.Focus();
            }
        }

        private void UnitListBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            popup.SelectItem();
        }

        private void UnitListBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            popup.ProcessListKeyDown(sender, e);
        }

        private void UnitListBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var lb = (ListBox)sender;
            // A list with no selection sets RpSelectedUnit to null, and the cast throws if
            // DataContext is not a UnitSelectViewModel.
            ViewModel.RpSelectedUnit.Value = (UnitSelectViewModel.UnitViewModel)lb.SelectedItem;
        }

        private void OnUnload()
        {
            ViewModel.Dispose();
        }
    }
}
