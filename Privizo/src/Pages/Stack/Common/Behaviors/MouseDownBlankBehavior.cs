/*
 * Provides an attached property that, when set to true on a ThemedDataGrid, hooks the grid's
 * PreviewMouseDown so that a press on empty grid space still moves focus to a title row. The
 * property's change callback subscribes the handler when the value becomes true and unsubscribes
 * it when the value becomes false. The handler always focuses the grid first. It then ignores
 * presses that land on a row or a scroll bar. Otherwise it runs the RcSelectTitle command of
 * whichever of the two supported view models is the grid's DataContext. For any other DataContext
 * the press only focuses the grid.
 */
using ActiproSoftware.Windows.Controls.DataGrid;
using Privizo.Common;
using Privizo.Pages.Stack.ClassificationType.ViewModel;
using Privizo.Pages.Stack.ClassificationTypeForConstructionPackage.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Privizo.Pages.Stack.Common.Behaviors
{
    /// <summary>
    /// ThemedDataGridの縮小時の空白エリアのマウスダウンに対応するビヘイビア。
    /// </summary>
    public static class MouseDownBlankBehavior
    {
        /// <summary>
        /// 「マウスダウンによるフォーカス対応」のアタッチドプロパティ。
        /// </summary>
        public static readonly DependencyProperty IsBlankMouseDownProperty =
            DependencyProperty.RegisterAttached("IsBlankMouseDown", typeof(bool), typeof(MouseDownBlankBehavior), new PropertyMetadata(false, IsBlankMouseDown_PropertyChangedCallback));


        /// <summary>「マウスダウンによるフォーカス対応」の状態を取得する。</summary>
        /// <param name="dataGrid">ThemedDataGrid</param>
        /// <returns>true:対応中</returns>
        public static bool GetIsBlankMouseDown(ThemedDataGrid dataGrid)
        {
            return (bool)dataGrid.GetValue(IsBlankMouseDownProperty);
        }

        /// <summary>「マウスダウンによるフォーカス対応」の状態を設定する。</summary>
        /// <param name="dataGrid">ThemedDataGrid</param>
        /// <param name="value">true:対応中</param>
        public static void SetIsBlankMouseDown(ThemedDataGrid dataGrid, bool value)
        {
            dataGrid.SetValue(IsBlankMouseDownProperty, value);
        }

        /// <summary>「マウスダウンによるフォーカス対応」のアタッチドプロパティ値変更時処理。</summary>
        /// <param name="d">ThemedDataGrid</param>
        /// <param name="e">値変更情報</param>
        private static void IsBlankMouseDown_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // WPF calls this callback only when the value actually changes, so repeated true
            // values do not stack subscriptions; with the default of false, nothing is hooked
            // until the property is set.
            if ((bool)e.NewValue)
            {
                // When the property is attached to anything other than a ThemedDataGrid, the value
                // is stored but has no effect.
                if (d is ThemedDataGrid dataGrid)
                {
                    dataGrid.PreviewMouseDown += ThemedDataGrid_PreviewMouseDown;
                }
            }
            else
            {
                if (d is ThemedDataGrid dataGrid)
                {
                    dataGrid.PreviewMouseDown -= ThemedDataGrid_PreviewMouseDown;
                }
            }
        }

        /// <summary>
        /// Runs in the tunneling preview phase, before the grid's own handling, and never marks the
        /// event handled, so ordinary row clicks and scrolling proceed as usual.
        /// </summary>
        private static void ThemedDataGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var dataGrid = (ThemedDataGrid)sender;
            // Focus is taken on every press, including presses on rows and scroll bars that return
            // early below.
            dataGrid.Focus();
            if (UIHelpers.TryFindFromPoint<DataGridRow>(dataGrid, e.GetPosition(dataGrid)) != null)
            {
                // マウスを押した位置が行の場合
                return;
            }
            if (UIHelpers.TryFindFromPoint<ScrollBar>(dataGrid, e.GetPosition(dataGrid)) != null)
            {
                // スクロールバーの場合
                return;
            }

            // マウスを押した位置が行以外の場合
            // ⇒フォーカスの設定の試行
            if (dataGrid.DataContext is ClassificationTypeViewModel classificationTypeViewModel)
            {
                // 表示対象
                if (Privizo.Common.DocumentManager.StackAreaPopup.Popup.IsOpen)
                {
                    // 行動対象入力中
                    return;
                }

                // CanExecute is checked first so the command runs only when it allows it; this
                // branch also returns early while the stack area popup is open, a check the
                // construction-package branch below does not make.
                if (classificationTypeViewModel.RcSelectTitle.CanExecute())
                {
                    // 行動対象が入力中ではないとき
                    // ⇒フォーカスの設定の試行
                    classificationTypeViewModel.RcSelectTitle.Execute();
                }
            }
            else if (dataGrid.DataContext is ClassificationTypeForConstructionPackageViewModel classificationTypeForConstructionPackageViewModel)
            {
                // 構想対象
                if (classificationTypeForConstructionPackageViewModel.RcSelectTitle.CanExecute())
                {
                    // 行動対象が入力中ではないとき
                    // ⇒フォーカスの設定の試行
                    classificationTypeForConstructionPackageViewModel.RcSelectTitle.Execute();
                }
            }
        }
    }
}
