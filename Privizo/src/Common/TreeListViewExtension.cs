/*
 * Extension and helper methods that find a TreeListView's VirtualizingStackPanel and its
 * ItemContainerGenerator to map data items to row indexes and realized row containers. They scroll
 * an item up to the viewport bottom, return the row after the selection, compute auto-scroll
 * offsets while dragging near either edge, and build a storyboard that animates
 * TreeListViewBehavior.VerticalOffset toward such an offset. A separate helper moves focus into
 * one column of a row.
 */
using ActiproSoftware.Windows.Controls.Grids;
using ActiproSoftware.Windows.Controls.Grids.Primitives;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Privizo.Common {
    public static class TreeListViewExtension {
        // ドラッグアンドドロップ時に同期して使う
        public static ISelectedTreeItemCollection TreeListViewSelectedItems { get; set; }

        #region スクロール処理のヘルパーメソッド
        public static void ScrollIntoView(this TreeListView treeListView, object item) {
            if (item == null) throw new ArgumentNullException();

            var panel = UIHelpers.TryFindChild<VirtualizingStackPanel>(treeListView) ?? throw new Exception();
            var items = (panel.ItemContainerGenerator as ItemContainerGenerator ?? throw new Exception()).Items;
            if (items == null || !items.Any(x => x == item)) return;
            var itemIndex = items.Select((c, i) => (c, i))
                .Single(x => x.c == item).i;
            // Bringing the index into view first realizes its container, and the Single below
            // needs exactly one realized row with that Content. Example: top 180, height 30,
            // viewport 200 and offset 50 give a bottom of 210, so the offset becomes 60.
            panel.BringIndexIntoViewPublic(itemIndex);
            var itemUIElement = panel.Children.Cast<TreeListViewItem>()
                .Single(x => (object)x.Content == item);
            double itemOffsetFromTop = VisualTreeHelper.GetOffset(itemUIElement).Y + itemUIElement.ActualHeight;
            double heightOfViewport = panel.ViewportHeight;
            if (itemOffsetFromTop > heightOfViewport) panel.SetVerticalOffset(itemOffsetFromTop - heightOfViewport + panel.VerticalOffset);
        }

        public static TreeListViewItem GetNextRow(this TreeListView treeListView) {
            if (treeListView.SelectedItem == null) return null;
            var generator = ((UIHelpers
                .TryFindChild<VirtualizingStackPanel>(treeListView) ?? throw new Exception())
                .ItemContainerGenerator as ItemContainerGenerator
                ?? throw new Exception()
                );
            var items = generator.Items;
            var itemIndex = items.Select((c, i) => (c, i))
                .Single(x => x.c == treeListView.SelectedItem).i;
            // Returns null for the last item, and ContainerFromIndex returns null when the next
            // row is not realized.
            if (itemIndex < items.Count() - 1) return generator.ContainerFromIndex(itemIndex + 1) as TreeListViewItem;
            return null;
        }
        #endregion

        #region ドラッグ時の垂直スクロール処理のヘルパーメソッド

        // ドラッグ時の垂直スクロール処理
        // dropArea: ドラッグアイテムのabove(上),under(下),over(上下の中間)の位置指定
        public static double? GetNewOffsetByItemDragging(this TreeListBox treeListBox, object dropTargetItem, TreeItemDropArea dropArea) {
            var tree = treeListBox as TreeListView ?? throw new ArgumentException();
            if (dropTargetItem == null) throw new ArgumentNullException();
            var panel = UIHelpers.TryFindChild<VirtualizingStackPanel>(tree) ?? throw new Exception();
            var item = panel.Children.Cast<TreeListViewItem>()
                .Single(x => (object)x.Content == dropTargetItem);
            double itemHeight = item.ActualHeight;
            double itemOffsetFromTop = VisualTreeHelper.GetOffset(item).Y;

            // Top zone: a row within 20 of the top, for a drop that is not After, scrolls up one
            // row height, clamped at zero; offset 15 and height 24 give 0.
            if (itemOffsetFromTop >= 0 && itemOffsetFromTop <= 20 && dropArea != TreeItemDropArea.After) {
                double newProp = panel.VerticalOffset - itemHeight;
                return (newProp < 0) ? 0d : newProp;
            }

            double offsetBottom = itemOffsetFromTop + item.ActualHeight;
            // Bottom zone, for a drop that is not Before and a row that is not the last: viewport
            // 300, row top 270 and height 25 give a bottom of 295, and with offset 100 the result
            // is 295 + 25 - 300 + 100 = 120. null means no scroll.
            if (offsetBottom >= panel.ViewportHeight - 20 && dropArea != TreeItemDropArea.Before) {
                var generator = panel.ItemContainerGenerator as ItemContainerGenerator
                    ?? throw new Exception();
                var items = generator.Items;
                var itemIndex = items.Select((c, i) => (c, i)).Single(x => x.c == dropTargetItem).i;
                if (itemIndex < items.Count() - 1) {
                    return offsetBottom + itemHeight - panel.ViewportHeight + panel.VerticalOffset;
                }
            }
            return null;
        }

        public static Storyboard CreateVerticalScrollingStoryboard(
                    this TreeListBox treeListBox,
                    double offset)
                    {

            var tree = treeListBox as TreeListView
                ?? throw new ArgumentException();
            var stackPanel = UIHelpers.TryFindChild<VirtualizingStackPanel>(tree)
                ?? throw new Exception();

            // Animation
            var anim = new DoubleAnimation();
            // Starts from the current offset; the caller must begin the storyboard, and each frame
            // reaches the panel through OnVerticalOffsetChanged.
            anim.From = stackPanel.VerticalOffset;
            anim.To = offset;
            anim.Duration = TimeSpan.FromMilliseconds(150);
            // Storyboard
            var sb = new Storyboard();
            sb.Children.Add(anim);
            // AttachedDependencyPropertyをとりあえずAttachedプロパティで置き換えた
            Storyboard.SetTarget(anim, tree);
            Storyboard.SetTargetProperty(anim, new PropertyPath(TreeListViewBehavior.VerticalOffsetProperty));
            return sb;
        }
        #endregion
    }

    public static class TreeListViewHelper {
        // 指定列のセル内にある要素（なければセル自体）にフォーカスする
        public static void FocusUIElementOrCell<T>(TreeListViewItem row, int columnIndex) where T : UIElement {
            var rowPanel = UIHelpers.TryFindChild<TreeListViewItemRowPanel>(row);
            TreeListViewItemCell cell;
            if (rowPanel != null && rowPanel.Children != null) {
                // Returns without focusing anything when there is no row panel or no cell for the
                // column.
                cell = rowPanel.Children.OfType<TreeListViewItemCell>().SingleOrDefault(x => x.Column.Index == columnIndex);
                if (cell == null) return;
            }
            else {
                return;
            }

            // The first T found in the cell takes focus, and the cell itself is the fallback.
            var preferredChild = UIHelpers.TryFindChild<T>(cell);
            if (preferredChild != null) {
                preferredChild.Focus();
                return;
            }
            cell.Focus();
        }
    }
}
