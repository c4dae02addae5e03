/*
 * Handles the events of the machine-detail list. When MeisaiData changes, the static callback
 * copies the new ScreenLayerManager into the view model's RpContent. That raises PropertyChanged,
 * which the constructor subscribed to RpContent_PropertyChanged, and the breadcrumb panel is
 * rebuilt. A double-click on a grid cell, or Enter in the grid, moves on to the next view through
 * the view model. Clicks on headers, borders or scrollbar parts are ignored.
 */
namespace Privizo.Function.DaikaHyouSentaku.View
{
    using GongSolutions.Wpf.DragDrop;
    using Privizo.Function.DaikaHyouSentaku.Model.Managers;
    using Privizo.Function.DaikaHyouSentaku.ViewModel;
    using Privizo.Function.DaikaHyouSentaku.ViewModel.MaterialSelections;
    using Privizo.Function.DaikaHyouSentaku.ViewModel.Utilities;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    /// <summary>
    /// 機械明細のView
    /// </summary>
    public partial class DaikaKikaiMeisaiView : UserControl, IDaikaNavigationTargetView
    {
        #region "04_イベント処理"
        /// <summary>ScreenLayerManager変更時</summary>
        /// <param name="dpObj">対象</param>
        /// <param name="e">対象</param>
        private static void MeisaiDataPropertyChanged(DependencyObject dpObj, DependencyPropertyChangedEventArgs e)
        {
            ((dpObj as DaikaKikaiMeisaiView).DataContext as DaikaKikaiMeisaiViewModel).RpContent.Value = e.NewValue as ScreenLayerManager;
        }
        /// <summary>コンテンツ</summary>
        /// <param name="sender">対象</param>
        /// <param name="e">対象</param>
        private void RpContent_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
            // Runs on every PropertyChanged of RpContent and rebuilds the whole breadcrumb panel
            // from the current ScreenLayerManager.
            ScreenLayerManager smg_ViewModel = this.ViewModelObj.RpContent.Value;
            BreadCrumbsUtility.CreateBreadCrumbs(this.CtlStkPnlBreadCrumbs, smg_ViewModel);
		}
        private void ThemedDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        /// <summary>
        /// DirectlyOver is the element under the pointer, so these checks tell a click on a data
        /// cell apart from one on the grid's surrounding chrome.
        /// </summary>
        private void CtlDataGridItemList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // セルでの ダブルクリック かつ ドラッグ以外
            if ((e.MouseDevice.DirectlyOver is DataGridColumnHeader) ||
                (e.MouseDevice.DirectlyOver is Border) ||
                (e.MouseDevice.DirectlyOver is Thumb) ||
                (e.MouseDevice.DirectlyOver is RepeatButton))
            {
                // A hit on a column header, border, thumb or repeat button is not a data cell, so
                // nothing happens.
                return;
            }

            // スクロールバーをダブルクリックしたとき
            if (e.MouseDevice.DirectlyOver is ActiproSoftware.Windows.Controls.Primitives.ElementChrome &&
                (e.MouseDevice.DirectlyOver as ActiproSoftware.Windows.Controls.Primitives.ElementChrome).Parent != null)
            {
                // An Actipro ElementChrome that has a parent is taken as part of the scrollbar, so
                // the double-click is ignored.
                return;
            }

            // Only a double-click on a cell gets here, and it calls the handler directly, while
            // Enter below goes through RcNextView.CanExecute.
            this.ViewModelObj.On_RcNextView();
        }
        #endregion

        #region "03_メソッド定義"
        public void FocusAny()
        {
            // Focuses the grid itself and does not pick a current cell.
            this.CtlDataGridItemList.Focus();
        }
        #endregion

        private void DataGridItemList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Enter)
            {
                // Enter runs the next-view command only when it can execute, and e.Handled is left
                // unset, so the grid still receives the key.
                if(this.ViewModelObj.RcNextView.CanExecute())
                {
                    this.ViewModelObj.RcNextView.Execute();
                }
            }
        }
    }
}
