/*
 * Wires mouse and selection events of both tree lists to the view model declared in the XAML.
 * Double-clicking the main tree runs RcMoveToSelect, and each tree keeps its own flag: the main
 * tree writes RpIsItemSelecting and the sub tree writes RpIsItemSelectingPDF.
 */
using ActiproSoftware.Windows.Controls.Grids;
using Privizo.Panels.ClassificationTreePanel.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Privizo.Panels.ClassificationTreePanel.View {
	/// <summary>
	/// ClassificationTreePanelView.xaml の相互作用ロジック
	/// </summary>

	public partial class ClassificationTreePanelView : UserControl {
		public ClassificationTreePanelView() {
			InitializeComponent();
		}

		private void ClassificationTreePanelMain_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e) {
			if (ViewModelObj.RcMoveToSelect.CanExecute()) {
				ViewModelObj.RcMoveToSelect.Execute();
			}
			// Marked handled even when the command cannot run, so the double-click stops routing
			// here and no later handler acts on it.
			e.Handled = true;
		}

		private void ClassificationTreePanelMain_ItemSelecting(object sender, TreeListBoxItemEventArgs e) {
			(DataContext as ClassificationTreePanelViewModel).RpIsItemSelecting.Value = true;
		}

		/// <summary>
		/// Right-click and menu opening both recompute the flag, so a click on anything else clears
		/// a true value left by an earlier selection.
		/// </summary>
		private void ClassificationTreePanelMain_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {
			(DataContext as ClassificationTreePanelViewModel).RpIsItemSelecting.Value = SetIsSelecting(e.OriginalSource);
		}

		private void ClassificationTreePanelMain_ContextMenuOpening(object sender, ContextMenuEventArgs e) {
			(DataContext as ClassificationTreePanelViewModel).RpIsItemSelecting.Value = SetIsSelecting(e.OriginalSource);
		}

		private void ClassificationTreePanelSub_ItemSelecting(object sender, TreeListBoxItemEventArgs e) {
			(DataContext as ClassificationTreePanelViewModel).RpIsItemSelectingPDF.Value = true;
		}

		private void ClassificationTreePanelSub_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {
			(DataContext as ClassificationTreePanelViewModel).RpIsItemSelectingPDF.Value = SetIsSelecting(e.OriginalSource);
		}

		private void ClassificationTreePanelSub_ContextMenuOpening(object sender, ContextMenuEventArgs e) {
			(DataContext as ClassificationTreePanelViewModel).RpIsItemSelectingPDF.Value = SetIsSelecting(e.OriginalSource);
		}

		/// <summary>
		/// True only when the hit element is a TextBlock, Image or Border; any other source yields
		/// false.
		/// </summary>
		private bool SetIsSelecting(object originalSource) {
			return originalSource is TextBlock || originalSource is Image || originalSource is Border;
		}
	}
}
