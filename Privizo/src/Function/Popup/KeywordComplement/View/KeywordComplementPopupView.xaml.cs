/*
 * Code-behind for the keyword completion grid; it forwards user input to the popup wrapper passed
 * to its constructor. Double-clicks on a row and every preview key press go to the wrapper, which
 * does the selection and key handling. MeisaiData reads and writes the view model's RpContent, the
 * line being completed. CtlDataGridFocus puts keyboard focus on the selected row. Unloading the
 * control disposes it, and that disposes its DataContext.
 */
using Prism.Interactivity.InteractionRequest;
using Privizo.Common;
using Privizo.Function.Popup.KeywordComplement.ViewModel;
using Privizo.Function.Popup.Wrapper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privizo.Function.Popup.KeywordComplement.View
{
    /// <summary>
    /// KeywordComplementPopupView.xaml の相互作用ロジック
    /// </summary>
    public partial class KeywordComplementPopupView : UserControl, IDisposable
    {
        /// <summary>
        /// ポップアップウインドウラッパー
        /// </summary>
        private KeywordComplementPopup popupWrapper;

        /// <summary>
        /// Both accessors pass straight through to RpContent of the view model instance declared as
        /// the DataContext in the XAML.
        /// </summary>
        public Pages.Stack.Common.ViewModels.BaseStackNodeViewModel MeisaiData
        {
            get => ViewModelObj.RpContent.Value;
            set => ViewModelObj.RpContent.Value = value;
        }

        public KeywordComplementPopupView(KeywordComplementPopup popupWrapper)
        {
            InitializeComponent();

            this.popupWrapper = popupWrapper;

            // Dispose runs on every Unloaded event; the disposedValue flag keeps a second unload
            // from disposing the DataContext again.
            Unloaded += (_, _) =>
            {
                Dispose();
            };
        }

        /// <summary>
        /// ダブルクリック時に入力補完ポップアップを非表示にして、選択値を連携する
        /// </summary>
        private void CtlDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // DirectlyOver is the element under the pointer. The item is selected only when that
            // element is a FrameworkElement inside a DataGridRow, so double-clicks on headers or
            // on empty grid area do nothing.
            var directlyOverItem = e.MouseDevice.DirectlyOver;
            if (directlyOverItem is FrameworkElement enumerableObj)
            {
                var row = UIHelpers.TryFindParent<DataGridRow>(enumerableObj);
                if (row is not null)
                {
                    this.popupWrapper.SelectItem();
                }
            }
        }

        private void DataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            this.popupWrapper.ProcessPopupDataGridKeyDown(sender, e);
        }

        /// <summary>
        /// データグリッドにフォーカスを当てて、データグリッドの最上行を選択する
        /// </summary>
        public void CtlDataGridFocus()
        {
            CtlDataGrid.Focus();
            // With an empty grid only the grid itself takes focus and no row is selected.
            if (CtlDataGrid.Items.Count > 0)
            {
                if (CtlDataGrid.SelectedIndex == -1)
                {
                    CtlDataGrid.SelectedIndex = 0;
                }

                // ContainerFromIndex returns null when the row's container has not been generated,
                // for example under virtualization. The null-conditional then skips the focus
                // move.
                DataGridRow row = (DataGridRow)CtlDataGrid.ItemContainerGenerator.ContainerFromIndex(CtlDataGrid.SelectedIndex);
                row?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        #region IDisposable Support
        private bool disposedValue = false; // 重複する呼び出しを検出するには

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    (DataContext as IDisposable)?.Dispose();
                }

                disposedValue = true;
            }
        }

        #endregion

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
