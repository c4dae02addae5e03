/*
 * Loads the XAML of the start-up preparation user control and adds no behaviour of its own.
 */
using System.Windows.Controls;

namespace Privizo.Pages.Start.View
{
    /// <summary>
    /// 起動時の準備 (InitializeViewModel)
    /// </summary>
    public partial class InitializeView : UserControl
    {
        public InitializeView()
        {
            InitializeComponent();
        }
    }
}
