/*
 * Code-behind for a WPF user control that only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadExpenseKindHierarchy.Views
{
    /// <summary>
    /// Interaction logic for LoadExpenseKindHierarchyView.xaml
    /// </summary>
    public partial class LoadExpenseKindHierarchyView : UserControl
    {
        public LoadExpenseKindHierarchyView()
        {
            // Builds the XAML-declared element tree; named elements are null before this call.
            InitializeComponent();
        }
    }
}
