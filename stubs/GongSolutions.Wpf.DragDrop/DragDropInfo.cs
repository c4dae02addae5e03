// Stand-in for GongSolutions.Wpf.DragDrop's DragInfo and DropInfo (the library is not served here):
// what the pointer is over, worked out from WPF's own mouse and drag events.
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    public class DragInfo : IDragInfo
    {
        public DragInfo(object sender, MouseEventArgs e)
        {
            VisualSource = sender as UIElement;
            DragStartPosition = e.GetPosition(VisualSource);
            var itemsControl = sender as ItemsControl;
            var container = itemsControl == null ? null : ItemContainerAt(itemsControl, e.OriginalSource as DependencyObject);
            if (container != null)
            {
                var owner = ItemsControl.ItemsControlFromItemContainer(container) ?? itemsControl;
                SourceItem = owner.ItemContainerGenerator.ItemFromContainer(container);
                SourceIndex = owner.ItemContainerGenerator.IndexFromContainer(container);
                SourceCollection = owner.ItemsSource ?? owner.Items;
                PositionInDraggedItem = e.GetPosition(container);
                var selected = (owner as MultiSelector)?.SelectedItems ?? (owner as ListBox)?.SelectedItems;
                SourceItems = selected != null && selected.Contains(SourceItem) ? selected.Cast<object>().ToList() : new[] { SourceItem };
            }
            else
            {
                SourceIndex = -1;
                SourceItems = Array.Empty<object>();
            }
            Data = SourceItems.Cast<object>().Count() == 1 ? SourceItem : SourceItems;
        }

        public object Data { get; set; }

        public DragDropEffects Effects { get; set; }

        public IEnumerable SourceItems { get; }

        public object DataObject { get; set; }

        public Point PositionInDraggedItem { get; }

        public int SourceIndex { get; }

        public object SourceItem { get; }

        public IEnumerable SourceCollection { get; }

        public UIElement VisualSource { get; }

        public Point DragStartPosition { get; }

        /// <summary>The item container of itemsControl that holds element, or null.</summary>
        internal static UIElement ItemContainerAt(ItemsControl itemsControl, DependencyObject element)
        {
            for (var node = element; node != null && node != itemsControl; node = node is Visual ? VisualTreeHelper.GetParent(node) : LogicalTreeHelper.GetParent(node))
            {
                var owner = ItemsControl.ItemsControlFromItemContainer(node);
                if (owner != null && owner.ItemContainerGenerator.ItemFromContainer(node) != DependencyProperty.UnsetValue)
                {
                    return node as UIElement;
                }
            }
            return null;
        }
    }

    public class DropInfo : IDropInfo
    {
        /// <summary>
        /// Fills the target from the item container under the pointer: the pointer in the upper quarter
        /// of it means before the item, in the lower quarter after it, else on its centre (with
        /// before/after for its upper/lower half). Past the last item, InsertIndex is the item count.
        /// </summary>
        public DropInfo(object sender, DragEventArgs e, IDragInfo dragInfo)
        {
            DragInfo = dragInfo;
            KeyStates = e.KeyStates;
            Data = e.Data.GetDataPresent(DragDrop.DataFormatName) ? e.Data.GetData(DragDrop.DataFormatName) : e.Data;
            VisualTarget = sender as UIElement;
            VisualTargetFlowDirection = (VisualTarget as FrameworkElement)?.FlowDirection ?? FlowDirection.LeftToRight;
            if (!(sender is ItemsControl itemsControl))
            {
                return;
            }
            var container = GongSolutions.Wpf.DragDrop.DragInfo.ItemContainerAt(itemsControl, e.OriginalSource as DependencyObject) as FrameworkElement;
            var owner = container == null ? itemsControl : ItemsControl.ItemsControlFromItemContainer(container) ?? itemsControl;
            TargetCollection = owner.ItemsSource ?? owner.Items;
            VisualTargetOrientation = ItemsHostOrientation(owner);
            if (container == null)
            {
                InsertIndex = owner.Items.Count;
                return;
            }
            VisualTargetItem = container;
            TargetItem = owner.ItemContainerGenerator.ItemFromContainer(container);
            TargetGroup = (container.DataContext as CollectionViewGroup) ?? FindGroup(owner, TargetItem);
            var index = owner.ItemContainerGenerator.IndexFromContainer(container);
            var position = e.GetPosition(container);
            var length = VisualTargetOrientation == Orientation.Vertical ? container.ActualHeight : container.ActualWidth;
            var offset = VisualTargetOrientation == Orientation.Vertical ? position.Y : position.X;
            // In this stub the split into before, centre and after always measures from the
            // container's top or left edge and ignores VisualTargetFlowDirection, unlike
            // GongSolutions.Wpf.DragDrop, which reverses before and after on a horizontal
            // right-to-left target.
            var firstHalf = offset < length / 2;
            if (offset < length / 4 || offset > length * 3 / 4)
            {
                InsertPosition = firstHalf ? RelativeInsertPosition.BeforeTargetItem : RelativeInsertPosition.AfterTargetItem;
            }
            else
            {
                InsertPosition = RelativeInsertPosition.TargetItemCenter
                    | (firstHalf ? RelativeInsertPosition.BeforeTargetItem : RelativeInsertPosition.AfterTargetItem);
            }
            InsertIndex = firstHalf ? index : index + 1;
        }

        public object Data { get; }

        public DragDropEffects Effects { get; set; }

        public DragDropKeyStates KeyStates { get; }

        public IEnumerable TargetCollection { get; }

        public RelativeInsertPosition InsertPosition { get; }

        public int InsertIndex { get; }

        public IDragInfo DragInfo { get; }

        public Type DropTargetAdorner { get; set; }

        public object TargetItem { get; }

        public CollectionViewGroup TargetGroup { get; }

        public UIElement VisualTarget { get; }

        public UIElement VisualTargetItem { get; }

        public Orientation VisualTargetOrientation { get; }

        public FlowDirection VisualTargetFlowDirection { get; }

        private static Orientation ItemsHostOrientation(DependencyObject node)
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(node); i++)
            {
                var child = VisualTreeHelper.GetChild(node, i);
                if (child is Panel panel && panel.IsItemsHost)
                {
                    return (panel as StackPanel)?.Orientation ?? (panel as VirtualizingStackPanel)?.Orientation ?? (panel as WrapPanel)?.Orientation ?? Orientation.Vertical;
                }
                if (!(child is ItemsControl))
                {
                    var orientation = ItemsHostOrientation(child);
                    if (orientation != Orientation.Vertical)
                    {
                        return orientation;
                    }
                }
            }
            return Orientation.Vertical;
        }

        private static CollectionViewGroup FindGroup(ItemsControl owner, object item)
        {
            return owner.Items.Groups?.OfType<CollectionViewGroup>().FirstOrDefault(g => g.IsBottomLevel && g.Items.Contains(item));
        }
    }
}
