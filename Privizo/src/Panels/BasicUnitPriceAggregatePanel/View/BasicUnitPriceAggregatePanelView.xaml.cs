/*
 * Code-behind that creates its own view model as the data context, forwards the item and return
 * button clicks to it, and moves keyboard focus to the grid of whichever page becomes visible.
 * GotFocus and LostFocus of the unit price box share the view model's LatestFocusedTreeItem: the
 * first sets the editing flag on the selected item and records it, and the second clears the flag
 * on that recorded item.
 */
using Privizo.Panels.BasicUnitPriceAggregatePanel.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Privizo.Panels.BasicUnitPriceAggregatePanel.View
{
    /// <summary>
    /// BasicUnitPriceAggregatePanelView.xaml の相互作用ロジック
    /// </summary>
    public partial class BasicUnitPriceAggregatePanelView : UserControl
    {
        public BasicUnitPriceAggregatePanelView()
        {
            // The view model is set before InitializeComponent so the XAML loads against it, and
            // the two subscriptions below attach to this same instance.
            DataContext = new BasicUnitPriceAggregatePanelViewModel();
            InitializeComponent();
            (DataContext as BasicUnitPriceAggregatePanelViewModel).RpPage1Visibility.PropertyChanged += RpPage1Visibility_PropertyChanged;
            (DataContext as BasicUnitPriceAggregatePanelViewModel).RpPage2Visibility.PropertyChanged += RpPage2Visibility_PropertyChanged;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as BasicUnitPriceAggregatePanelViewModel).OnRcClickItem();
        }

        private void Button_ReturnClick(object sender, RoutedEventArgs e)
        {
            (DataContext as BasicUnitPriceAggregatePanelViewModel).OnRcClickReturn();
        }

        private void RpPage1Visibility_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // PropertyChanged also fires when the page is hidden, so focus moves only when the new
            // value is Visible.
            if ((DataContext as BasicUnitPriceAggregatePanelViewModel).RpPage1Visibility.Value == Visibility.Visible)
            {
                DaiBunruiGrid.Focus();
            }
        }

        private void RpPage2Visibility_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if ((DataContext as BasicUnitPriceAggregatePanelViewModel).RpPage2Visibility.Value == Visibility.Visible)
            {
                SyouBunruiGrid.Focus();
            }
        }

        private void UnitPriceEditBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as BasicUnitPriceAggregatePanelViewModel;
            var selectedTreeItem = viewModel.RpSelectedTreeItem;
            if (selectedTreeItem.Value != null)
            {
                //フォーカスを得たフィールドの単価欄の入力を編集中とする
                selectedTreeItem.Value.RpIsUnitPriceEditing.Value = true;
                // The item is recorded so LostFocus resets the flag on this same item even if the
                // selection changes while the box has focus.
                viewModel.LatestFocusedTreeItem = selectedTreeItem.Value;
            }

        }

        private void UnitPriceEditBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as BasicUnitPriceAggregatePanelViewModel;
            // This is null when GotFocus found no selection, so losing focus then changes nothing.
            if (viewModel.LatestFocusedTreeItem != null)
            {
                viewModel.LatestFocusedTreeItem.RpIsUnitPriceEditing.Value = false;
                // Clearing the reference makes a second LostFocus without a new GotFocus do
                // nothing.
                viewModel.LatestFocusedTreeItem = null;
            }
        }
    }
}
