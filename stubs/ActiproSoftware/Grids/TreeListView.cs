// Stand-in for ActiproSoftware's tree list controls (not served here): a TreeListBox is a ListBox
// of its items (shown flat: the stand-in has no hierarchy, so every item is a root item), whose
// template holds a ScrollViewer "PART_ScrollViewer" over a VirtualizingStackPanel of
// TreeListViewItems; ItemSelecting is raised before a click selects an item and can cancel it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Grids.Primitives;
using ActiproSoftware.Windows.Input;

namespace ActiproSoftware.Windows.Controls.Grids
{
    public enum TreeItemDropArea
    {
        None,
        Before,
        After,
        On,
    }

    public class TreeListBoxItemEventArgs : RoutedEventArgs
    {
        public TreeListBoxItemEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }

        /// <summary>Set by an ItemSelecting handler to keep the item from being selected.</summary>
        public bool Cancel { get; set; }
    }

    /// <summary>Walks the tree from an item.</summary>
    public interface ITreeItemNavigator
    {
        object CurrentItem { get; }

        /// <summary>Moves to the nearest item that is an ancestor of both the current item and item (or is one of them); false when there is none.</summary>
        bool GoToCommonAncestor(object item);

        /// <summary>Moves to the next item with the same parent; false when there is none.</summary>
        bool GoToNextSibling();
    }

    public class TreeListBox : ListBox
    {
        static TreeListBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeListBox), new FrameworkPropertyMetadata(typeof(TreeListBox)));
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            var scrollViewer = new FrameworkElementFactory(typeof(ScrollViewer), "PART_ScrollViewer");
            scrollViewer.SetValue(ScrollViewer.CanContentScrollProperty, true);
            scrollViewer.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            border.AppendChild(scrollViewer);
            TemplateProperty.OverrideMetadata(typeof(TreeListBox), new FrameworkPropertyMetadata(new ControlTemplate(typeof(TreeListBox)) { VisualTree = border }));
            ItemsPanelProperty.OverrideMetadata(typeof(TreeListBox), new FrameworkPropertyMetadata(new ItemsPanelTemplate(new FrameworkElementFactory(typeof(VirtualizingStackPanel)))));
            SelectionModeProperty.OverrideMetadata(typeof(TreeListBox), new FrameworkPropertyMetadata(SelectionMode.Extended));
        }

        public TreeListBox()
        {
            SelectedItems = new SelectedTreeItemCollection(base.SelectedItems);
        }

        public event EventHandler<TreeListBoxItemEventArgs> ItemSelecting;

        public new ISelectedTreeItemCollection SelectedItems { get; }

        /// <summary>A navigator positioned on the item, or null when the item is not in the tree.</summary>
        public ITreeItemNavigator GetItemNavigator(object item)
        {
            return Items.Contains(item) ? new FlatNavigator(Items, item) : null;
        }

        protected override DependencyObject GetContainerForItemOverride() => new TreeListViewItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is TreeListViewItem;

        /// <summary>Raises ItemSelecting; true when a handler cancelled.</summary>
        internal bool OnItemSelecting(object item)
        {
            var args = new TreeListBoxItemEventArgs(item);
            ItemSelecting?.Invoke(this, args);
            return args.Cancel;
        }

        private sealed class SelectedTreeItemCollection : ISelectedTreeItemCollection
        {
            private readonly IList items;

            public SelectedTreeItemCollection(IList items)
            {
                this.items = items;
            }

            public int Count => items.Count;

            public IEnumerator<object> GetEnumerator() => items.Cast<object>().ToList().GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        /// <summary>Navigation among root items: the only common ancestor of an item is itself.</summary>
        private sealed class FlatNavigator : ITreeItemNavigator
        {
            private readonly ItemCollection items;

            public FlatNavigator(ItemCollection items, object item)
            {
                this.items = items;
                CurrentItem = item;
            }

            public object CurrentItem { get; private set; }

            public bool GoToCommonAncestor(object item) => Equals(item, CurrentItem);

            public bool GoToNextSibling()
            {
                var index = items.IndexOf(CurrentItem);
                if (index < 0 || index + 1 >= items.Count)
                {
                    return false;
                }
                CurrentItem = items[index + 1];
                return true;
            }
        }
    }

    public class TreeListView : TreeListBox
    {
    }

    public class TreeListViewItem : ListBoxItem
    {
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (ItemsControl.ItemsControlFromItemContainer(this) is TreeListBox owner
                && !IsSelected
                && owner.OnItemSelecting(owner.ItemContainerGenerator.ItemFromContainer(this)))
            {
                e.Handled = true;
                return;
            }
            base.OnMouseLeftButtonDown(e);
        }
    }

    /// <summary>
    /// The base of the project's item adapters, which take part in dragging items of a tree. The
    /// stand-in calls none of these itself: each does nothing (or allows nothing) unless overridden.
    /// </summary>
    public class TreeListBoxItemAdapter
    {
        public virtual void OnDragStart(InputPointerEventArgs e, TreeListBox sourceControl, DataObject dataObject, DragDropEffects allowedEffects)
        {
        }

        public virtual void OnDragComplete(InputPointerEventArgs e, TreeListBox sourceControl, DataObject dataObject, DragDropEffects effect)
        {
        }

        public virtual DragDropEffects InitializeDataObject(TreeListBox sourceControl, IDataObject dataObject, IEnumerable<object> items)
        {
            return DragDropEffects.None;
        }

        public virtual TreeItemDropArea OnDragOver(DragEventArgs e, TreeListBox targetControl, object targetItem, TreeItemDropArea dropArea)
        {
            return TreeItemDropArea.None;
        }

        public virtual void OnDrop(DragEventArgs e, TreeListBox targetControl, object targetItem, TreeItemDropArea dropArea)
        {
        }
    }
}

namespace ActiproSoftware.Windows.Controls.Grids.Primitives
{
    public interface ISelectedTreeItemCollection : IEnumerable<object>
    {
        int Count { get; }
    }

    /// <summary>The column a cell belongs to.</summary>
    public class TreeListViewColumn
    {
        public int Index { get; set; }
    }

    /// <summary>The panel that holds a row's cells.</summary>
    public class TreeListViewItemRowPanel : StackPanel
    {
        public TreeListViewItemRowPanel()
        {
            Orientation = Orientation.Horizontal;
        }
    }

    public class TreeListViewItemCell : ContentControl
    {
        public TreeListViewColumn Column { get; set; }
    }
}
