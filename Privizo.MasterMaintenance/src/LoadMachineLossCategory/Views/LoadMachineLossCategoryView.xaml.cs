/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadMachineLossCategory.Views
{
    /// <summary>
    /// Interaction logic for LoadMachineLossCategoryView.xaml
    /// </summary>
    public partial class LoadMachineLossCategoryView : UserControl
    {
        public LoadMachineLossCategoryView()
        {
            // Without this call the control stays empty and its named XAML elements stay null.
            InitializeComponent();
        }
    }
}
