/*
 * A trigger action that, when fired on a TreeListView or a ThemedDataGrid, scrolls the selected
 * row into view and, for stack node rows, passes focus to a field of that row. The scroll is
 * queued on the application dispatcher so that it runs after the control has processed pending
 * collection updates. Focus is requested by setting a flag on the row's view model, not by calling
 * a control directly. The public static helpers raise the same kind of flag for the code field or
 * the standard field of a row.
 */
using ActiproSoftware.Windows.Controls.DataGrid;
using ActiproSoftware.Windows.Controls.Grids;
using Privizo.Common;
using Privizo.Pages.Stack.Common.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Controls.Primitives;

namespace Privizo.Pages.Stack.Common.Behaviors
{
    /// <summary>
    /// 表示の位置合わせ、位置にフォーカスを設定するビヘイビア。
    /// ビヘイビア(TargetedTriggerAction)をベースとしています。
    /// スクロール対象はItemsControlを想定しており、ItemsControlの派生クラスで個別対応しています。
    /// TreeListViewの場合、スクロール対象がスクロールViewに部分的にしか露出しない場合、うまくいきません。
    /// </summary>
    /// <remarks>
    /// （補足説明）
    /// 編集ビューの位置をスクロールしたい場合があります。例えば編集ビューで削除操作後にスクロールをしたいときです。
    /// この場合、スクロール対象コントロール（TreeListView、DataGridなど）のViewModelのコレクションプロパティ（ItemSource）の更新、
    /// 例えばItemSourceに、ObservableCollection{T}をセットしている場合、
    /// ObservableCollection{T}.Clear、ObservableCollection{T}.Remove、ObservableCollection{T}.Addなどの実行でスクロールしてしまい、
    /// スクロール対象コントロール（TreeListView、DataGridなど）のビューが更新できていないのが理由でｎ。
    /// </remarks>
    public class ScrollAndFocusAction : TriggerAction<ItemsControl>
    {
        /// <summary>
        /// Any other ItemsControl throws NotSupportedException, so this action is usable only on
        /// these two control types.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            var associatedObject = AssociatedObject;
            Action action;
            // The TreeListView test comes first, so a control matching both types is handled as a
            // TreeListView.
            if (associatedObject is TreeListView treeListView)
            {
                action = new Action(() => ScrollTreeListView(treeListView));
            }
            else if (associatedObject is ThemedDataGrid themedDataGrid)
            {
                action = new Action(() => ScrollThemedDataGrid(themedDataGrid));
            }
            else
            {
                throw new NotSupportedException();
            }
            // The chosen delegate runs synchronously here; each scroll method then defers its own
            // work to the dispatcher.
            action();
        }

        /// <summary>表示位置の合わせ込み（方法１）（TreeListView対応）</summary>
        /// <param name="treeListView">TreeListView</param>
        public static void ScrollTreeListView(TreeListView treeListView)
        {
            // Nothing is scrolled or focused when the selection is empty or is not a stack node
            // row.
            if (treeListView.SelectedItem == null)
            {
                return;
            }

            if (!(treeListView.SelectedItem is StackNodeViewModel vm))
            {
                return;
            }

            // 反映を行うと、表示処理ができない場合があったため、Dispatcherを間に入れて、少し遅らせている。
            var uiDispatcher = Application.Current.Dispatcher;
            // BeginInvoke returns at once; the scroll and focus run later on the UI thread, after
            // Invoke has returned.
            uiDispatcher.BeginInvoke((Action)(() =>
            {
                // NOTE: スクロール位置を合わせる場合はここ。
                treeListView.ScrollIntoView(vm);
                // Focus raises a field's focus flag only when the id from FocusRequestIdStore.Pop
                // is non-null, equals the row's StackId, and the row is not read-only. It picks
                // the name field when the name is empty and the quantity field otherwise. For
                // example, a new row with an empty name and a matching id gets its name field
                // focused.
                Focus(vm);
            }));
        }

        /// <summary>表示位置の合わせ込み（ThemedDataGrid対応）</summary>
        /// <param name="themedDataGrid">ThemedDataGrid</param>
        private static void ScrollThemedDataGrid(ThemedDataGrid themedDataGrid)
        {
            // The selection type chooses among three cases: stack node rows get a scroll and a
            // focus attempt, construction package rows get a scroll only, and anything else,
            // including no selection, scrolls the grid to its top.
            if (themedDataGrid.SelectedItem is StackNodeViewModel vm)
            {
                // 反映を行うと、表示処理ができない場合があったため、Dispatcherを間に入れて、少し遅らせている。
                var uiDispatcher = Application.Current.Dispatcher;
                uiDispatcher.BeginInvoke((Action)(() =>
                {
                    // ThemedDataGridのスクロール位置を合わせる場合の拡張ScrollIntoViewExを使用している。
                    themedDataGrid.ScrollIntoViewEx(vm);

                    Focus(vm);
                }));
            }
            else if (themedDataGrid.SelectedItem is IConstructionPackageViewModel vm2)
            {
                // 反映を行うと、表示処理ができない場合があったため、Dispatcherを間に入れて、少し遅らせている。
                var uiDispatcher = Application.Current.Dispatcher;
                // No focus flag is raised for construction package rows, so only the scroll
                // position changes.
                uiDispatcher.BeginInvoke((Action)(() =>
                {
                    // ThemedDataGridのスクロール位置を合わせる場合の拡張ScrollIntoViewExを使用している。
                    themedDataGrid.ScrollIntoViewEx(vm2);
                }));
            }
            else
            {
                // 反映を行うと、表示処理ができない場合があったため、Dispatcherを間に入れて、少し遅らせている。
                var uiDispatcher = Application.Current.Dispatcher;
                uiDispatcher.BeginInvoke((Action)(() =>
                {
                    // Looks for a Decorator inside the grid and scrolls its child as a
                    // ScrollViewer; when no Decorator is found, nothing scrolls.
                    var scollViewer = UIHelpers.TryFindChild<Decorator>(themedDataGrid);
                    if (scollViewer != null)
                    {
                        (scollViewer.Child as ScrollViewer).ScrollToTop();
                    }
                }));
            }
        }
        
        /// <summary>
        /// 表示位置にフォーカスを設定する。
        /// </summary>
        /// <param name="vm">ViewModel参考。</param>
        private static void Focus(StackNodeViewModel vm)
        {
            // フォーカス設定要求したIDを取り出す。
            // 例えば今削除した自身を下の要素と合わせて削除となった場合、
            // 再びフォーカスを当てるべきところは、自身がいた場所になるが、
            // その場所には別の自分と同じ階層の要素がいるが、表示上には違いがない。
            var id = FocusRequestIdStore.Pop();

            // フォーカス設定要求したIDが押された要素と異なるなら…
            if (id == null || vm.StackId.Value != id.Value || vm.RpIsReadOnly.Value)
            {
                // フォーカスを設定しない。
                return;
            }

            // フォーカス設定要求したIDが押された要素と同じなら…
            if (string.IsNullOrEmpty(vm.RpName.Value))
            {
                // フォーカスを名称項目に設定する。
                vm.RpIsDoFocusName.Value = true;
            }
            else
            {
                // フォーカスを数量項目に設定する。
                vm.RpIsDoFocusQuantity.Value = true;
            }
        }

        /// <summary>表示位置にフォーカスを設定する。（コードにフォーカス対応）</summary>
        /// <param name="vm">ViewModel</param>
        public static void FocusStackNodeViewAtCode(StackNodeViewModel vm)
        {
            // フォーカス設定を依頼する。
            vm.RpIsDoFocusCode.Value = true;
        }

        /// <summary>表示位置にフォーカスを設定する。（コードにフォーカス対応）</summary>
        /// <param name="vm">ViewModel</param>
        public static void FocusStackNodeViewAtCode(ConstructionPackageDetailStackNodeViewModel vm)
        {
            // フォーカス設定を依頼する。
            vm.RpIsSearchAndFocusedCode.Value = true;
        }

        /// <summary>表示位置にフォーカスを設定する。（規格にフォーカス対応）</summary>
        /// <param name="vm">ViewModel</param>
        public static void FocusStackNodeViewAtStandard(StackNodeViewModel vm)
        {
            // フォーカス設定を依頼する。
            vm.RpIsDoFocusStandard.Value = true;
        }

        /// <summary>表示位置にフォーカスを設定する。（規格にフォーカス対応）</summary>
        /// <param name="vm">ViewModel</param>
        public static void FocusStackNodeViewAtStandard(ConstructionPackageDetailStackNodeViewModel vm)
        {
            // フォーカス設定を依頼する。
            vm.RpIsSearchAndFocusedStandard.Value = true;
        }
    }
}
