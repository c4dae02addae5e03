/*
 * Forwards the ICorrectionItemView settings to the CorrectionItemTableSelectViewModel that the
 * XAML creates, and adds a popup for picking a value from a table. The constructor wraps the XAML
 * TablePopup in a CorrectionTableSelectionPopup. Clicking the cell button opens that popup with
 * the view model's CellTable and gives the resulting CorrectionTableView a callback. The callback
 * writes the chosen cell into RpSelectedCell and closes the popup, and Dispose detaches it again.
 */
using Privizo.Function.Popup.Correction.Model;
using Privizo.Function.Popup.Correction.View.Items.Tables;
using Privizo.Function.Popup.Correction.ViewModel;
using Privizo.Function.Popup.Correction.ViewModel.Items;
using Privizo.Function.Popup.Wrapper;

using System;
using System.Windows;
using System.Windows.Controls;

using static System.Windows.Input.Key;
using static System.Windows.Input.KeyEventArgs;

namespace Privizo.Function.Popup.Correction.View.Items
{
    /// <summary>
    /// CorrectionItemTableSelectView.xaml の相互作用ロジック
    /// </summary>
    public partial class CorrectionItemTableSelectView : UserControl, ICorrectionItemView, IDisposable
    {
        /// <summary>
        /// Set only in the constructor, so every handler below uses it without a null check.
        /// </summary>
        public CorrectionTableSelectionPopup CorrectionTableSelectionPopup { get; private set; }


        public CorrectionDetailViewModel Correction { set => ViewModelObj.RpContent.Value = value; }
        public bool IsPopup { set => ViewModelObj.IsPopup = value; }
        public bool IsChanged => ViewModelObj.IsChanged;
        public bool IsFirstBorderFocusable { set => ViewModelObj.RpFirstBorderFocusable.Value = value; }


        public CorrectionItemTableSelectView()
        {
            InitializeComponent();
            // Must come after InitializeComponent, because TablePopup is assigned only once the
            // XAML has loaded.
            this.CorrectionTableSelectionPopup = new CorrectionTableSelectionPopup(this.TablePopup);
        }

        private void CellButton_Click(object sender, RoutedEventArgs e)
        {
            // A null CellTable throws before anything opens. The callback is attached after Open,
            // so it goes to whatever View the popup holds once opened. If that View is not a
            // CorrectionTableView, the message includes the CorrectionCode, and the code part is
            // blank when RpContent is null.
            this.CorrectionTableSelectionPopup.Open(this.ViewModelObj.CellTable ?? throw new Exception());
            if (this.CorrectionTableSelectionPopup.View is CorrectionTableView ctv) ctv.SelectCell = this.SelectCell;
            else throw new Exception($"{this.ViewModelObj.RpContent.Value?.CorrectionCode}の補正表選択値マスタ情報が欠落している可能性あり。");
        }

        private void CorrectionItem_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // This runs on the tunnelling PreviewKeyDown pass and leaves the key unhandled, so Tab
            // navigation continues.
            if (e.Key == Tab) this.ViewModelObj.RpFirstBorderFocusable.Value = false;
        }

        private void SelectCell(CorrectionCellValue cell)
        {
            // The cell is stored before closing, so the view model already holds the selection
            // when the popup closes.
            this.ViewModelObj.RpSelectedCell.Value = cell;
            this.CorrectionTableSelectionPopup.Close();
        }
        #region IDisposable Support
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The callback delegate references this view, so clearing it stops the table view
                // from calling back into a disposed item.
                if (this.CorrectionTableSelectionPopup.View is CorrectionTableView ctv) ctv.SelectCell = null;
            }
        }
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
