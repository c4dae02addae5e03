/*
 * One column of condition values on a condition screen: a ListBox over the items of the
 * condition list view model (Items), its model (ViewModelObj, the DataContext) following the
 * selection. SelectedItem and DoubleClickItem are bound by the screen to the list view model; a
 * double click, or ListBox_MouseDoubleClickImpl called by a key handler, hands the selected item
 * to DoubleClickItem.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Reactive.Bindings;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Conditions;

namespace Privizo.Function.DaikaHyouSentaku.CustomControl
{
    /// <summary>
    /// The binding paths in the constructor are resolved against the model passed as DataContext,
    /// not against the abstract RpItems. The model therefore needs RpItems and RpSelectedItem
    /// properties under exactly those names.
    /// </summary>
    public abstract class ConditionListBoxBase : UserControl
    {
        /// <summary>
        /// BindsTwoWayByDefault pushes the selection back to a screen binding even when that
        /// binding does not set a Mode.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            nameof(SelectedItem), typeof(PriceTableConditionListItemViewModel), typeof(ConditionListBoxBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Registered like SelectedItemProperty, so a double click reaches the screen's view model
        /// through an ordinary binding.
        /// </summary>
        public static readonly DependencyProperty DoubleClickItemProperty = DependencyProperty.Register(
            nameof(DoubleClickItem), typeof(PriceTableConditionListItemViewModel), typeof(ConditionListBoxBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public PriceTableConditionListItemViewModel SelectedItem
        {
            get => (PriceTableConditionListItemViewModel)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public PriceTableConditionListItemViewModel DoubleClickItem
        {
            get => (PriceTableConditionListItemViewModel)GetValue(DoubleClickItemProperty);
            set => SetValue(DoubleClickItemProperty, value);
        }

        /// <summary>
        /// Each item is shown through its Value.SelectionValue path.
        /// </summary>
        public ListBox listBox { get; } = new ListBox { DisplayMemberPath = "Value.SelectionValue" };

        /// <summary>
        /// Supplied by the subclass from the same model that is the DataContext. Items reads and
        /// writes through it, so a new list assigned here reaches the ListBox through the binding.
        /// </summary>
        protected abstract ReactiveProperty<PriceTableConditionListBoxViewModel> RpItems { get; }

        public PriceTableConditionListBoxViewModel Items
        {
            get => RpItems.Value;
            set => RpItems.Value = value;
        }

        /// <summary>
        /// DataContext is set before the bindings are created, so they resolve against the model as
        /// soon as they are attached.
        /// </summary>
        protected ConditionListBoxBase(object viewModel)
        {
            DataContext = viewModel;
            listBox.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("RpItems.Value.Items"));
            listBox.SetBinding(Selector.SelectedItemProperty, new Binding("RpSelectedItem.Value") { Mode = BindingMode.TwoWay });
            // Anything selected that is not a PriceTableConditionListItemViewModel, or a cleared
            // selection, sets SelectedItem to null.
            listBox.SelectionChanged += (s, e) => SelectedItem = listBox.SelectedItem as PriceTableConditionListItemViewModel;
            listBox.MouseDoubleClick += ListBox_MouseDoubleClickImpl;
            Content = listBox;
        }

        /// <summary>
        /// Key handlers can call this directly. The item is read from sender, so the sender must be
        /// the ListBox, and any other sender sets DoubleClickItem to null.
        /// </summary>
        public void ListBox_MouseDoubleClickImpl(object sender, MouseButtonEventArgs e)
        {
            DoubleClickItem = (sender as ListBox)?.SelectedItem as PriceTableConditionListItemViewModel;
        }
    }

    /// <summary>
    /// The parameterless constructor creates the control's own model, so the control can be created
    /// without arguments.
    /// </summary>
    public class EditListBox : ConditionListBoxBase
    {
        public EditListBoxModel ViewModelObj { get; }

        public EditListBox() : this(new EditListBoxModel()) { }

        /// <summary>
        /// The base constructor runs before ViewModelObj is assigned, so RpItems must not be read
        /// inside that constructor.
        /// </summary>
        private EditListBox(EditListBoxModel viewModel) : base(viewModel)
        {
            ViewModelObj = viewModel;
        }

        protected override ReactiveProperty<PriceTableConditionListBoxViewModel> RpItems => ViewModelObj.RpItems;
    }

    /// <summary>
    /// Same structure as EditListBox, but backed by a SekopaEditListBoxModel.
    /// </summary>
    public class SekopaEditListBox : ConditionListBoxBase
    {
        public SekopaEditListBoxModel ViewModelObj { get; }

        public SekopaEditListBox() : this(new SekopaEditListBoxModel()) { }

        private SekopaEditListBox(SekopaEditListBoxModel viewModel) : base(viewModel)
        {
            ViewModelObj = viewModel;
        }

        protected override ReactiveProperty<PriceTableConditionListBoxViewModel> RpItems => ViewModelObj.RpItems;
    }
}
