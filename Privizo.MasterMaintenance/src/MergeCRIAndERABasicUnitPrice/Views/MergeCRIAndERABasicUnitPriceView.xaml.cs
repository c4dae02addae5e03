/*
 * WPF code-behind for a user control whose layout comes entirely from its paired XAML markup.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.MergeCRIAndERABasicUnitPrice.Views
{
    /// <summary>
    /// MergeCRIAndERABasicUnitPriceView.xaml の相互作用ロジック
    /// </summary>
    public partial class MergeCRIAndERABasicUnitPriceView : UserControl
    {
        public MergeCRIAndERABasicUnitPriceView()
        {
            // Loads the XAML content; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
