/*
 * Code-behind for the error panel view, whose data context is set in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Privizo.Core;

/// <summary>
/// Includes classes of views for ErrorPanel.
/// </summary>
namespace Privizo.Function.Panels.ErrorPanel.View {
    /// <summary>
    /// Interaction logic for ErrorPanelView.xaml
    /// </summary>
    public partial class ErrorPanelView : UserControl {
        public ErrorPanelView() {
            // Loading the XAML here also creates the ErrorPanelViewModel that becomes this
            // control's DataContext.
            InitializeComponent();
        }

        /// <summary>
        /// Tells the view model whether the double-click landed on a row.
        /// </summary>
        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            this.ViewModel.RcDoubleClick.Execute(ItemsControl.ContainerFromElement((DataGrid)sender, (DependencyObject)e.OriginalSource) is DataGridRow);
        }
    }
}
