/*
 * One column of a category hierarchy: a ListBox inside a Grid inside this control, so that a
 * handler can climb from the ListBox (ListBoxControl) through the Grid to the column. The view
 * model behind it (DataContext) holds the items and the selected item as RpItems and
 * RpSelectedItem; the list shows each item's CategoryName and keeps RpSelectedItem in step.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Reactive.Bindings;

namespace Privizo.Function.Common.View
{
    public abstract class CategoryListBoxBase<TItem> : UserControl
    {
        public ListBox ListBoxControl { get; } = new ListBox { DisplayMemberPath = "CategoryName" };

        protected abstract ReactiveProperty<IEnumerable<TItem>> RpItems { get; }
        protected abstract ReactiveProperty<TItem> RpSelectedItem { get; }

        public IEnumerable<TItem> Items
        {
            get => RpItems.Value;
            set => RpItems.Value = value;
        }

        public TItem SelectedItem
        {
            get => RpSelectedItem.Value;
            set => RpSelectedItem.Value = value;
        }

        protected CategoryListBoxBase(object viewModel)
        {
            DataContext = viewModel;
            ListBoxControl.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("RpItems.Value"));
            ListBoxControl.SetBinding(Selector.SelectedItemProperty, new Binding("RpSelectedItem.Value") { Mode = BindingMode.TwoWay });
            var grid = new Grid();
            grid.Children.Add(ListBoxControl);
            Content = grid;
        }

        public int GetSelectedIndex() => ListBoxControl.SelectedIndex;

        /// <summary>
        /// Focuses the item at index and selects it again, so the selection change is raised even
        /// for the item already selected. Nothing happens while no container exists for index.
        /// </summary>
        public void SetFocusOnListItem(int index)
        {
            if (ListBoxControl.ItemContainerGenerator.ContainerFromIndex(index) is ListBoxItem item)
            {
                item.Focus();
                ListBoxControl.SelectedItem = null;
                ListBoxControl.SelectedItem = ListBoxControl.Items[index];
            }
        }
    }
}
