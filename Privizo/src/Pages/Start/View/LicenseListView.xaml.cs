/*
 * Loads the XAML of the licence list user control and adds no behaviour of its own.
 */
using System.Windows.Controls;

namespace Privizo.Pages.Start.View
{
    /// <summary>
    /// ライセンス一覧 (LicenseListViewModel)
    /// </summary>
    public partial class LicenseListView : UserControl
    {
        public LicenseListView()
        {
            InitializeComponent();
        }
    }
}
