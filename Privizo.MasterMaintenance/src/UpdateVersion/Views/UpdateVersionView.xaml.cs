/*
 * WPF code-behind for the version-update view; the constructor only loads the control's XAML
 * layout through InitializeComponent.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.UpdateVersion.Views
{
    /// <summary>
    /// UpdateVersionView.xaml の相互作用ロジック
    /// </summary>
    public partial class UpdateVersionView : UserControl
    {
        public UpdateVersionView()
        {
            InitializeComponent();
        }
    }
}
