/*
 * Wraps one grid cell: the Cell setter passes the value to the RpCell of the view model declared
 * in the XAML, and unloading the control disposes that view model, with disposedValue keeping it
 * to one disposal.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Privizo.Function.Popup.Correction.ViewModel.Items.Tables;

namespace Privizo.Function.Popup.Correction.View.Items.Tables {
	/// <summary>
	/// CorrectionCellView.xaml の相互作用ロジック
	/// </summary>
	public partial class CorrectionCellView : UserControl ,IDisposable {
		private bool disposedValue;

		public Model.CorrectionCellValue Cell {
			set {
				ViewModelObj.RpCell.Value = value;
			}
		}        

		public CorrectionCellView() {
			InitializeComponent();
			// Dispose runs when the control leaves the visual tree, so the owner never has to call
			// it.
			Unloaded += (s, e) => this.Dispose();
		}

		protected virtual void Dispose(bool disposing) {
			if (!disposedValue) {
				if (disposing) {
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
