/*
 * Builds the correction grid out of nested stack panels. Setting CellTable pushes the array into
 * the view model, and CreateCellView is handed to that view model as the callback that builds the
 * rows. Each row is one horizontal panel per first-dimension index, holding one CorrectionCellView
 * per second-dimension index. A press on any cell is routed through PressCell to the SelectCell
 * action that the owner sets. Unloading clears the panels, detaches the callback and disposes the
 * view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Privizo.Function.Popup.Correction.ViewModel.Items.Tables;

namespace Privizo.Function.Popup.Correction.View.Items.Tables {
	/// <summary>
	/// CorrectionTableView.xaml の相互作用ロジック
	/// </summary>
	public partial class CorrectionTableView : UserControl, IDisposable {
		private bool disposedValue;

		public Model.CorrectionCellValue[,] CellTable {
			set {
				ViewModelObj.RpContent.Value = value;
			}
		}

		public Action<Model.CorrectionCellValue> SelectCell {
			set; get;
		}

		public CorrectionTableView() {
			InitializeComponent();

			// This has to follow InitializeComponent, because ViewModelObj is created by the XAML.
			ViewModelObj.CreateCellView = CreateCellView;
			Unloaded += (s,e)=>this.Dispose();
		}

		private void CreateCellView(Model.CorrectionCellValue[,] table) {
			// Clearing first keeps a rebuild from adding rows after the old grid; a null table
			// leaves the grid empty.
			CellEventDispose();

			if (table == null) {
				return;
			}

			// For a 2x3 table this adds two row panels of three cells each.
			for (int num_r = 0; num_r < table.GetLength(0); num_r++) {
				StackPanel stkPnl = new StackPanel() {
					Orientation = Orientation.Horizontal
				};
				for (int num_c = 0; num_c < table.GetLength(1); num_c++) {
					CorrectionCellView cell = new CorrectionCellView() {
						Cell = table[num_r, num_c]
					};
					cell.ViewModelObj.PressCell = PressCell;
					stkPnl.Children.Add(cell);
				}
				MainStkPnl.Children.Add(stkPnl);
			}
		}

		private void PressCell(Model.CorrectionCellValue cell) {
			SelectCell(cell);
		}

		private void CellEventDispose() {
			if (MainStkPnl.Children == null) {
				return;
			}

			foreach (var tmpItem in MainStkPnl.Children) {
				var pnl = tmpItem as StackPanel;
				if (pnl != null && pnl.Children != null) {
					pnl.Children.Clear();
				}
			}
			MainStkPnl.Children.Clear();
		}

		protected virtual void Dispose(bool disposing) {
			if (!disposedValue) {
				if (disposing) {
					CellEventDispose();
					ViewModelObj.CreateCellView = null;
					ViewModelObj.Dispose();
					ViewModelObj = null;
				}

				disposedValue = true;
			}
		}

		public void Dispose() {
			Dispose(true);
		}
	}
}
