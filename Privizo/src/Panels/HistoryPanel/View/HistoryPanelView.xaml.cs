/*
 * Code-behind that passes the selected history entry to HistoryPanelVM when the left mouse button
 * is released over the list or Enter is pressed on it. Both handlers ignore senders that are not a
 * ListView and selections that are not a HistoryItemViewModel.
 */
using Privizo.Panels.HistoryPanel.ViewModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privizo.Panels.HistoryPanel.View
{
    /// <summary>
    /// HistoryPanelView.xaml の相互作用ロジック
    /// </summary>
    public partial class HistoryPanelView : UserControl
    {
        public HistoryPanelView()
        {
            InitializeComponent();
        }

        private void ListView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var control = sender as ListView;
            if (control == null) return;
            var historyItem = control.SelectedItem as HistoryItemViewModel;
            if (historyItem == null) return;
            this.HistoryPanelVM.SelectedUndoRedoStacReason(historyItem);
        }
        private void ListView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var control = sender as ListView;
            if (control == null) return;

            // This is a preview handler, so it sees Enter before the list does. e.Handled stays
            // false, so the key keeps routing after the call.
            if (e.Key == Key.Enter)
            {
                var historyItem = control.SelectedItem as HistoryItemViewModel;
                if (historyItem == null) return;
                this.HistoryPanelVM.SelectedUndoRedoStacReason(historyItem);
            }
        }
    }
}
