/*
 * Code-behind for a WPF user control whose constructor builds its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.MergeERAMachineLoss.Views
{
    /// <summary>
    /// MergeERAMachineLossView.xaml の相互作用ロジック
    /// </summary>
    public partial class MergeERAMachineLossView : UserControl
    {
        public MergeERAMachineLossView()
        {
            // Named XAML elements stay null until this call creates the control tree.
            InitializeComponent();
        }
    }
}
