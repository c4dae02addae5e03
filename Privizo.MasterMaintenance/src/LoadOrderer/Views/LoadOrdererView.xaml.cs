/*
 * WPF user control code-behind whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadOrderer.Views
{
    /// <summary>
    /// LoadOrdererView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadOrdererView : UserControl
    {
        public LoadOrdererView()
        {
            // Must run before any named XAML element is used.
            InitializeComponent();
        }
    }
}
