/*
 * The view hands the view model a callback that focuses the search TextBox, found as a child of
 * the Grid inside CtlSearchTextControl, and selects all its text; the GotFocus handler finds the
 * same TextBox and selects its text.
 */
using Privizo.Panels.StackSearchPanel.ViewModel;
using System;
using System.Linq;
using System.Windows.Controls;

namespace Privizo.Panels.StackSearchPanel.View {
	/// <summary>
	/// StackSearchPanelView.xaml の相互作用ロジック
	/// </summary>
	public partial class StackSearchPanelView : UserControl {
		public StackSearchPanelView() {
			InitializeComponent();

			// The callback is assigned only when none is set, so an existing one is kept.
			if (VM.ForcusSearchTextBoxAction == null) {
				VM.ForcusSearchTextBoxAction = ForcusSearchTextBox;
			}
		}
		StackSearchPanelViewModel VM {
			get { return this.DataContext as StackSearchPanelViewModel; }
		}

        public void ForcusSearchTextBox() {
			var grid = Common.UIHelpers.TryFindChild<Grid>(CtlSearchTextControl);

			var textBox = grid.Children.OfType<TextBox>().FirstOrDefault();
			if (textBox != null) {
				textBox.Focus();
				textBox.SelectAll();
			}
		}

		async private void CtlSearchTextControl_GotFocus(object sender, EventArgs e) {
			
			var grid = Common.UIHelpers.TryFindChild<Grid>(CtlSearchTextControl);

			var textBox = grid.Children.OfType<TextBox>().FirstOrDefault();
			if (textBox != null) {
				// Selection is queued on the dispatcher rather than run inside the GotFocus
				// handler.
				await textBox.Dispatcher.BeginInvoke(new Action(textBox.SelectAll));
			}
		}
	}
}
