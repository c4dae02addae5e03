/*
 * Shows a grid of package classification rows whose selection the view model can ask to restore.
 * Each user selection change is cached in instance fields. A view model that becomes the
 * DataContext receives a callback that replays the cached event. The replay selects the grid item
 * whose StackId matches the currently selected stack. Enter commits the grid's pending edit.
 */
using ActiproSoftware.Windows.Controls.DataGrid;
using Privizo.Core;
using Privizo.Pages.Stack.ClassificationTypeForConstructionPackage.ViewModel;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privizo.Pages.Stack.ClassificationTypeForConstructionPackage.View
{
    /// <summary>
    /// ClassificationTypeForConstructionPackageView.xaml の相互作用ロジック
    /// </summary>
    public partial class ClassificationTypeForConstructionPackageView : UserControl
    {
        /// <summary>
        /// Each instance of this view keeps its own last cached selection event, and both stay
        /// null until the first user selection.
        /// </summary>
        object tempSender;
        SelectionChangedEventArgs selectionChangedEventArgs;

        public ClassificationTypeForConstructionPackageView()
        {
            // This handler is attached before InitializeComponent, so a DataContext set later
            // still receives the callback.
            this.DataContextChanged += (s, e) =>
            {
                if (e.NewValue is ClassificationTypeForConstructionPackageViewModel)
                {
                    (e.NewValue as ClassificationTypeForConstructionPackageViewModel).CtlDataGridItemList_SelectionChangedAction =
                        CtlDataGridItemList_SelectionChangedAction;
                    (e.NewValue as ClassificationTypeForConstructionPackageViewModel).CtlDataGridItemList_SelectedItems = () => CtlDataGridItemList?.SelectedItems;
                }
            };

            InitializeComponent();
            // ViewModel is read once here, and later DataContext changes only rewire the callback.
            ViewModel = DataContext as ClassificationTypeForConstructionPackageViewModel;
        }

        private void CtlDataGridItemList_SelectionChangedAction()
        {
            CtlDataGridItemList_SelectionChanged(tempSender, selectionChangedEventArgs,
                EventType.ViewModel);
        }

        internal ClassificationTypeForConstructionPackageViewModel ViewModel { get; }

        private void CtlDataGridItemList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                (FindName("CtlDataGridItemList") as DataGrid).CommitEdit();
            }
        }

        private void CtlDataGridItemList_SelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            CtlDataGridItemList_SelectionChanged(sender, args, EventType.View);
        }

        private void CtlDataGridItemList_SelectionChanged(object sender, SelectionChangedEventArgs args, EventType eventType)
        {
            switch (eventType)
            {
                case EventType.View:
                    tempSender = sender;
                    selectionChangedEventArgs = args;
                    break;
                case EventType.ViewModel:
                    // There is nothing to replay until the user has changed the selection at least
                    // once.
                    if (args is null)
                        return;

                    // The view model's callback is unset while the selection is set, and restored
                    // afterwards.
                    ViewModel.CtlDataGridItemList_SelectionChangedAction = null;

                    // Rows come from the cached event's source grid and are matched on StackId.
                    var current =
                        (args.OriginalSource as ThemedDataGrid).Items
                        .OfType<Common.ViewModels.ConstructionPackageDetailStackNodeViewModel>()
                        .Where((vm) => vm.StackId == CoreContext.Construction.RpSelectedStackId.Value);

                    // The selection changes only when exactly one row matches; zero or several
                    // matches leave it as it is.
                    if (current.Count() == 1)
                        (sender as ThemedDataGrid).SelectedItem = current.First();

                    ViewModel.CtlDataGridItemList_SelectionChangedAction =
                        CtlDataGridItemList_SelectionChangedAction;
                    break;
            }

        }

        /// <summary>
        /// A real grid event is cached, and a request from the view model replays it.
        /// </summary>
        internal enum EventType
        {
            View,
            ViewModel
        }
    }
}
