/*
 * An attached property that, when set to true on a ListBox, hooks PreviewKeyDown so that Tab and
 * Shift+Tab move the selection through the list. The selection wraps around at both ends. Steps
 * that land on a row whose RpIsEnabled is false are repeated in the same direction. Setting the
 * property back to false unhooks the handler.
 */
using Privizo.Common;
using Privizo.Function.Popup.ExpenseKindAggregates.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privizo.Function.Popup.ExpenseKindAggregates.Behavior
{
    internal class ExpenseKindAggregatePopupBehavior
    {

        #region Attached Property

        /// <summary> タブキーでも選択できるようにアタッチするAttached Property </summary>
        public static readonly DependencyProperty TabKeyToMoveListProperty
          = DependencyProperty.RegisterAttached("TabKeyToMoveList"
                                          , typeof(bool)
                                          , typeof(ExpenseKindAggregatePopupBehavior)
                                          , new PropertyMetadata(false, TabKeyToMoveListEventChanged));

        // getter
        public static bool GetTabKeyToMoveList(DependencyObject obj) => (bool)obj.GetValue(TabKeyToMoveListProperty);

        // setter
        public static void SetTabKeyToMoveList(DependencyObject obj, bool value) => obj.SetValue(TabKeyToMoveListProperty, value);

        /// <summary>
        /// Only ListBox targets are handled; on any other element the property has no effect.
        /// </summary>
        private static void TabKeyToMoveListEventChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is ListBox listBox)
            {
                if (listBox == null) return;

                if ((bool)e.NewValue)
                {
                    listBox.PreviewKeyDown += TabKeyToMoveListEvent;
                }
                else
                {
                    listBox.PreviewKeyDown -= TabKeyToMoveListEvent;
                }
            }
        }

        #endregion


        /// <summary> Tab / Shift + Tab で移動するカレントアイテムの移動用イベント </summary>
        private static void TabKeyToMoveListEvent(object sender, KeyEventArgs e)
        {
            // The check reads live keyboard state instead of e.Key, so any key that goes down
            // while Tab is held also takes this path.
            if (Keyboard.IsKeyDown(Key.Tab))
            {
                var lb = sender as ListBox;
                var selectedIdx = lb.SelectedIndex;
                var itemsCount = lb.Items.Count;

                // With an empty list the Tab press is swallowed, so focus does not leave the list.
                if (itemsCount == 0)
                {
                    e.Handled = true;
                    return;
                }

                // With no selection (-1) or the first row selected, this wraps to the last row.
                // With five rows, index 0 moves to 4.
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    if (selectedIdx <= 0)
                    {
                        lb.SelectedIndex = itemsCount - 1;
                    }
                    else
                    {
                        lb.SelectedIndex--;
                    }
                }
                else
                {
                    // The last row wraps to 0. With no selection (-1), the increment also gives 0.
                    if (selectedIdx >= itemsCount - 1)
                    {
                        lb.SelectedIndex = 0;
                    }
                    else
                    {
                        lb.SelectedIndex++;
                    }
                }

                // For a disabled row the handler calls itself again, stepping once more in the
                // same direction and with the same wrap rules.
                if (lb.SelectedItem is ExpenseKindAggregateItem item)
                {
                    // 無効の場合は連続で動かす
                    if (!item.RpIsEnabled.Value)
                    {
                        TabKeyToMoveListEvent(sender, e);
                    }
                }
            }
        }
    }
}
