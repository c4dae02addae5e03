/*
 * Code-behind for the error panel view, whose data context is set in its XAML.
 */
using System.Windows.Controls;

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
    }
}
