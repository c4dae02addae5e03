/*
 * Code-behind for a WPF user control whose constructor does nothing beyond loading its
 * XAML-defined layout.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadStackAreaOrdererCategory.Views
{
    /// <summary>
    /// Interaction logic for LoadStackAreaOrdererCategoryView.xaml
    /// </summary>
    public partial class LoadStackAreaOrdererCategoryView : UserControl
    {
        public LoadStackAreaOrdererCategoryView()
        {
            // Must run before any named XAML elements are used.
            InitializeComponent();
        }
    }
}
