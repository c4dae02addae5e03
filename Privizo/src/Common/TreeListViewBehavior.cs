/*
 * Attached properties that, set to true on a TreeListView, a text box or a Rectangle, hook the
 * event handlers below, and unhook them when set back to false, so each feature is switched from
 * XAML or a binding alone. Scroll lock and selection cancel both save the PART_ScrollViewer offset
 * into one private attached slot on enable and restore it on disable, so enabling one after the
 * other overwrites the offset the first one saved. VerticalOffset is the animation target for the
 * storyboards built in TreeListViewExtension, and it passes each animated value on to the tree's
 * VirtualizingStackPanel.
 */
using ActiproSoftware.Windows.Controls.Editors;
using ActiproSoftware.Windows.Controls.Grids;
using ActiproSoftware.Windows.Controls.Primitives;
using Privizo.Common;
using Privizo.Pages.Stack.Common.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Privizo.Common {
    public static class TreeListViewBehavior {
        #region 現在の垂直スクロール位置が変わってもスクロールしないようにする（TreeListView選択変更への対応）
        /// <summary>
        /// Private slot for the offset saved on enable, shared by IsCancelItemSelecting and
        /// IsScurollStoped; if no ScrollViewer was found on enable it keeps 0.0 or the last saved
        /// value, and that value is what the disable branch restores.
        /// </summary>
        static readonly DependencyProperty ScrollViewerVerticalOffsetProperty =
            DependencyProperty.RegisterAttached(
                "ScrollViewerVerticalOffset",
                typeof(double),
                typeof(TreeListViewBehavior),
                new PropertyMetadata(0.0));

        static double GetScrollViewerVerticalOffset(DependencyObject obj) {
            return (double)obj.GetValue(ScrollViewerVerticalOffsetProperty);
        }

        static void SetScrollViewerVerticalOffset(DependencyObject obj, double value) {
            obj.SetValue(ScrollViewerVerticalOffsetProperty, value);
        }

        /// <summary>
        /// Public switch: while true, every selection change on the tree is cancelled and the
        /// scroll position is kept.
        /// </summary>
        public static readonly DependencyProperty IsCancelItemSelectingProperty =
            DependencyProperty.RegisterAttached(
                "IsCancelItemSelecting",
                typeof(bool),
                typeof(TreeListViewBehavior),
                new PropertyMetadata(false, new PropertyChangedCallback(IsCancelItemSelecting_PropertyChangedCallback)));

        public static bool GetIsCancelItemSelecting(TreeListView treeListView) {
            return (bool)treeListView.GetValue(IsCancelItemSelectingProperty);
        }

        public static void SetIsCancelItemSelecting(TreeListView treeListView, bool value) {
            treeListView.SetValue(IsCancelItemSelectingProperty, value);
        }

        /// <summary>
        /// On true, hooks the cancelling handler and records the current offset; on false, unhooks
        /// it, scrolls back at once and refocuses the tree so keyboard input resumes. The callback
        /// fires only on a real change, so repeated true values never add the handler twice.
        /// </summary>
        private static void IsCancelItemSelecting_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var treeListView = (TreeListView)d;
            if ((bool)e.NewValue) {
                // Discard the change in selected item.
                treeListView.ItemSelecting += TreeListViewBehavior_ItemSelecting;
                // The offset is saved only when PART_ScrollViewer is found; otherwise the slot
                // keeps whatever it held before.
                var sv = UIHelpers.TryFindChildWithName<ScrollViewer>(treeListView, "PART_ScrollViewer");
                if (sv != null) SetScrollViewerVerticalOffset(treeListView, sv.VerticalOffset);
            }
            else {
                treeListView.ItemSelecting -= TreeListViewBehavior_ItemSelecting;
                var sv = UIHelpers.TryFindChildWithName<ScrollViewer>(treeListView, "PART_ScrollViewer");
                if (sv != null) {
                    sv.ScrollToVerticalOffset(GetScrollViewerVerticalOffset(treeListView));
                    treeListView.Focus();
                }
            }
        }
        #endregion

        #region スクロール位置を保存し、解除時に元の位置へ戻す

        public static readonly DependencyProperty IsScurollStopedProperty =
            DependencyProperty.RegisterAttached(
                "IsScurollStoped",
                typeof(bool),
                typeof(TreeListViewBehavior),
                new PropertyMetadata(false, new PropertyChangedCallback(IsScurollStoped_PropertyChangedCallback)));

        public static bool GetIsScurollStoped(TreeListView treeListView) {
            return (bool)treeListView.GetValue(IsScurollStopedProperty);
        }

        public static void SetIsScurollStoped(TreeListView treeListView, bool value) {
            treeListView.SetValue(IsScurollStopedProperty, value);
        }

        /// <summary>
        /// Same save and restore as IsCancelItemSelecting, but selection stays enabled and the
        /// restore is queued on the application dispatcher rather than run inside the callback.
        /// </summary>
        private static void IsScurollStoped_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var tree = (TreeListView)d;
            if ((bool)e.NewValue) {
                var sv = UIHelpers.TryFindChildWithName<ScrollViewer>(tree, "PART_ScrollViewer");
                if (sv != null) SetScrollViewerVerticalOffset(tree, sv.VerticalOffset);
            }
            else {
                var sv = UIHelpers.TryFindChildWithName<ScrollViewer>(tree, "PART_ScrollViewer");
                if (sv != null)
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        sv.ScrollToVerticalOffset(GetScrollViewerVerticalOffset(tree)))); // こうしないとスクロールが戻らない（他のアイテムに復帰すると戻る）
            }
        }
        #endregion

        /// <summary>
        /// Shared handler: marks every pending selection change cancelled and handled, so clicks
        /// and keys leave the current selection as it is.
        /// </summary>
        private static void TreeListViewBehavior_ItemSelecting(object sender, TreeListBoxItemEventArgs e) {
            e.Cancel = true;
            e.Handled = true;
        }

        #region TreeListViewのマウス操作をサポートする

        // デフォルトではマウスホイールで縦スクロールできないため、それをサポートする
        public static readonly DependencyProperty IsMouseOperationSupportingProperty =
            DependencyProperty.RegisterAttached(
                "IsMouseOperationSupporting",
                typeof(bool),
                typeof(TreeListViewBehavior),
                new PropertyMetadata(false, new PropertyChangedCallback(IsMouseOperationSupportTarget_PropertyChangedCallback)));

        public static bool GetIsMouseOperationSupporting(TreeListView treeListView) {
            return (bool)treeListView.GetValue(IsMouseOperationSupportingProperty);
        }

        public static void SetIsMouseOperationSupporting(TreeListView treeListView, bool value) {
            treeListView.SetValue(IsMouseOperationSupportingProperty, value);
        }

        /// <summary>
        /// Wires three handlers as one set (wheel forwarding, image click forwarding and same-level
        /// multi-selection), and false removes all three together.
        /// </summary>
        private static void IsMouseOperationSupportTarget_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if ((bool)e.NewValue) {
                ((TreeListView)d).PreviewMouseWheel += MouseWheelingToVerticalScrolling_PreviewMouseWheel;
                ((TreeListView)d).MouseLeftButtonUp += ClickSupporting_MouseLeftButtonUp;
                ((TreeListView)d).PreviewMouseDown += MultiLevelSelectCancel_PreviewMouseDown;
            }
            else {
                ((TreeListView)d).PreviewMouseWheel -= MouseWheelingToVerticalScrolling_PreviewMouseWheel;
                ((TreeListView)d).MouseLeftButtonUp -= ClickSupporting_MouseLeftButtonUp;
                ((TreeListView)d).PreviewMouseDown -= MultiLevelSelectCancel_PreviewMouseDown;
            }
        }

        /// <summary>
        /// Marks the preview handled so the tree does not process the wheel itself, then raises a
        /// fresh MouseWheel event with the same device, timestamp and delta directly on
        /// PART_ScrollViewer so that it scrolls; an exception is thrown when that ScrollViewer is
        /// not found.
        /// </summary>
        private static void MouseWheelingToVerticalScrolling_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
            e.Handled = true;
            var sv = UIHelpers.TryFindChildWithName<ScrollViewer>((TreeListView)sender, "PART_ScrollViewer")
                ?? throw new Exception();
            sv.RaiseEvent(
                new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) {
                    RoutedEvent = UIElement.MouseWheelEvent
                });
        }

        // クリック位置の画像にマウスボタンアップを伝える
        private static void ClickSupporting_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            var tree = (TreeListView)sender;
            // With Ctrl or Shift held, the click is left to the tree so multi-selection still
            // works.
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control) || Keyboard.Modifiers.HasFlag(ModifierKeys.Shift)) return;
            var img = UIHelpers.TryFindFromPoint<Image>(tree, e.GetPosition(tree));
            // Only an Image under the pointer gets the new left-button-up event, and the original
            // is marked handled so later handlers skip it.
            if (img != null) {
                e.Handled = true;
                var newArgs = new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left) {
                    RoutedEvent = UIElement.MouseLeftButtonUpEvent
                };
                img.RaiseEvent(newArgs);
            }
        }

        // Ctrl／Shift押下時に、選択中のアイテムと異なる階層のアイテムは選択させない
        private static void MultiLevelSelectCancel_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            // Only Ctrl- or Shift-clicks are filtered; plain clicks replace the selection and need
            // no check.
            if (!Keyboard.Modifiers.HasFlag(ModifierKeys.Control) && !Keyboard.Modifiers.HasFlag(ModifierKeys.Shift)) return;
            var tree = (TreeListView)sender;

            var selectedItem = tree.SelectedItem as StackNodeViewModel;
            // A selection that is not a StackNodeViewModel, or one with a negative RpLevel, turns
            // the filter off.
            if (selectedItem == null || selectedItem.RpLevel.Value < 0) return;
            var clickedItem = (tree.TryFindFromPoint<TreeListViewItem>(e.GetPosition(tree)))?.DataContext as StackNodeViewModel;
            // Example: with a level 2 row selected, a Ctrl-click on a level 3 row is swallowed
            // here before selection runs, while a level 2 row is added as usual; clicks on empty
            // space or on rows of another type pass through.
            if (clickedItem != null && clickedItem.RpLevel.Value != selectedItem.RpLevel.Value) {
                e.Handled = true;
                return;
            }
        }
        #endregion

        #region テンキーの演算子キーを文字として入力する

        public static readonly DependencyProperty IsNumPadOperatorIgnoreProperty =
            DependencyProperty.RegisterAttached(
                "IsNumPadOperatorIgnore",
                typeof(bool),
                typeof(TreeListViewBehavior),
                new PropertyMetadata(false, new PropertyChangedCallback(IsNumPadOperatorIgnore_PropertyChangedCallback)));

        public static bool GetIsNumPadOperatorIgnore(TextBox textBox) {
            return (bool)textBox.GetValue(IsNumPadOperatorIgnoreProperty);
        }

        public static void SetIsNumPadOperatorIgnore(TextBox textBox, bool value) {
            textBox.SetValue(IsNumPadOperatorIgnoreProperty, value);
        }

        public static readonly DependencyProperty IsNumPadOperatorIgnoreDoubleEditBoxProperty =
            DependencyProperty.RegisterAttached(
                "IsNumPadOperatorIgnoreDoubleEditBox",
                typeof(bool),
                typeof(TreeListViewBehavior),
                new PropertyMetadata(false, new PropertyChangedCallback(IsNumPadOperatorIgnore_PropertyChangedCallback)));

        public static bool GetIsNumPadOperatorIgnoreDoubleEditBox(DoubleEditBox editBox) {
            return (bool)editBox.GetValue(IsNumPadOperatorIgnoreDoubleEditBoxProperty);
        }

        public static void SetIsNumPadOperatorIgnoreDoubleEditBox(DoubleEditBox editBox, bool value) {
            editBox.SetValue(IsNumPadOperatorIgnoreDoubleEditBoxProperty, value);
        }

        /// <summary>
        /// Shared by both properties. A plain TextBox gets its KeyDown hooked at once. A
        /// DoubleEditBox is hooked on Loaded, when its PART_TextBox child can be searched for.
        /// Disabling removes both the Loaded handler and the embedded KeyDown handler.
        /// </summary>
        private static void IsNumPadOperatorIgnore_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if ((bool)e.NewValue) {
                if (d is TextBox box) {
                    box.KeyDown += NumPadOperatorIgnore_KeyDown;
                }
                else if (d is DoubleEditBox editBox) {
                    editBox.Loaded += AddEmbeddedTextBoxHandler;
                }
            }
            else {
                if (d is TextBox box) {
                    box.KeyDown -= NumPadOperatorIgnore_KeyDown;
                }
                else if (d is DoubleEditBox editBox) {
                    editBox.Loaded -= AddEmbeddedTextBoxHandler;
                    RemoveEmbeddedTextBoxHandler(editBox);
                }
            }
        }

        private static void AddEmbeddedTextBoxHandler(object sender, RoutedEventArgs e) {
            // Does nothing when no PART_TextBox is found, so the keypad keys then behave as usual.
            var embTextBox = UIHelpers.TryFindChildWithName<EmbeddedTextBox>((DoubleEditBox)sender, "PART_TextBox");
            if (embTextBox != null) embTextBox.KeyDown += NumPadOperatorIgnore_KeyDown;
        }

        private static void RemoveEmbeddedTextBoxHandler(DoubleEditBox editBox) {
            var embTextBox = UIHelpers.TryFindChildWithName<EmbeddedTextBox>(editBox, "PART_TextBox");
            if (embTextBox != null) embTextBox.KeyDown -= NumPadOperatorIgnore_KeyDown;
        }

        /// <summary>
        /// Keypad operator keys become typed characters that replace the current selection; every
        /// other key returns early and is processed normally.
        /// </summary>
        private static void NumPadOperatorIgnore_KeyDown(object sender, KeyEventArgs e) {
            var newInput = GetNewInputText(e.Key);
            if (string.IsNullOrEmpty(newInput)) return;

            var box = (TextBox)sender;
            // Example: with "34" selected in "1234", keypad Divide gives "12/", and the Select
            // call leaves the caret after the slash at index 3 with nothing selected.
            e.Handled = true;
            box.SelectedText = newInput;
            box.Select(box.SelectionStart + box.SelectionLength, 0);
            return;

            string GetNewInputText(Key key) {
                return
                    key == Key.Add ? "+" :
                    key == Key.Subtract ? "-" :
                    key == Key.Multiply ? "*" :
                    key == Key.Divide ? "/" :
                    String.Empty;
            }
        }
        #endregion

        #region ドロップターゲットの太線表示
        public static readonly DependencyProperty IsThickDropTargetProperty =
            DependencyProperty.RegisterAttached(
                "IsThickDropTarget",
                typeof(bool),
                typeof(TreeListViewBehavior),
                new PropertyMetadata(false, new PropertyChangedCallback(IsThickDropTarget_PropertyChangedCallback)));

        public static bool GetIsThickDropTarget(Rectangle rect) {
            return (bool)rect.GetValue(IsThickDropTargetProperty);
        }

        public static void SetIsThickDropTarget(Rectangle rect, bool value) {
            rect.SetValue(IsThickDropTargetProperty, value);
        }

        private static void IsThickDropTarget_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            // Only the switch to true acts, and only on a Rectangle named dropIndicator; setting
            // false leaves the height of 4 and the red fill in place.
            if (!((bool)e.NewValue)) return;

            var rect = (Rectangle)d;
            if (rect.Name == "dropIndicator") {
                rect.Height = 4;
                rect.Fill = Brushes.Red;
            }
        }
        #endregion

        #region ストーリーボードで垂直スクロール位置を変えるための添付プロパティ
        public static DependencyProperty VerticalOffsetProperty =
            DependencyProperty.RegisterAttached(
                "VerticalOffset",
                typeof(double),
                typeof(TreeListViewBehavior),
                new UIPropertyMetadata(0d, new PropertyChangedCallback(OnVerticalOffsetChanged)));

        /// <summary>
        /// Runs for each animated value: finds the tree's VirtualizingStackPanel and sets its
        /// offset directly; the target must be a TreeListView that contains the panel, otherwise an
        /// exception is thrown.
        /// </summary>
        private static void OnVerticalOffsetChanged(DependencyObject target, DependencyPropertyChangedEventArgs e) {
            var panel = UIHelpers.TryFindChild<VirtualizingStackPanel>(target as TreeListView ?? throw new ArgumentException())
                ?? throw new Exception();
            panel.SetVerticalOffset((double)e.NewValue);
        }
        #endregion

        #region ItemContainerを選択解除する

        public static bool GetIsClickInvalidAreaToDeselectItem(DependencyObject obj) {
            return (bool)obj.GetValue(IsClickInvalidAreaToDeselectItemProperty);
        }

        public static void SetIsClickInvalidAreaToDeselectItem(DependencyObject obj, bool value) {
            obj.SetValue(IsClickInvalidAreaToDeselectItemProperty, value);
        }

        // Using a DependencyProperty as the backing store for IsClickInvalidAreaToDeselectItem.
        // This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsClickInvalidAreaToDeselectItemProperty =
            DependencyProperty.RegisterAttached("IsClickInvalidAreaToDeselect", typeof(bool), typeof(TreeListViewBehavior), new PropertyMetadata(false, IsClickInvalidAreaToDeselectItem_PropertyChanged));

        /// <summary>
        /// Only a TreeListView is wired; on other elements the value is stored but has no effect.
        /// </summary>
        private static void IsClickInvalidAreaToDeselectItem_PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e) {
            if (obj is TreeListView tree) {
                if ((bool)e.NewValue) {
                    tree.PreviewMouseDown += DeselectItem;
                }
                else {
                    tree.PreviewMouseDown -= DeselectItem;
                }
            }
        }

        //プレビューマウスダウンイベント
        //全ての UI 要素上で他のマウス ボタンがプレスされるとき発生。
        private static void DeselectItem(object sender, MouseButtonEventArgs e) {
            if (sender is TreeListView tree) {
                // InputHitTest returns the element actually under the pointer, so this is true
                // only on bare ScrollViewer area, such as below the last row; clicks on rows hit
                // the row's own elements and keep the selection.
                if (tree.InputHitTest(e.GetPosition(tree)) is ScrollViewer) {
                    tree.SelectedItem = null;
                    tree.Focus(); // キーボード操作をするため
                }
            }
        }

        #endregion
    }
}
