/*
 * WPF user control code-behind whose constructor builds the control's content from its
 * accompanying XAML.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadExpenseKindCommonTable.Views
{
    /// <summary>
    /// LoadExpenseKindCommonTableView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadExpenseKindCommonTableView : UserControl
    {
        public LoadExpenseKindCommonTableView()
        {
            // Loads the XAML-defined content, so any named elements are unset until this call
            // completes.
            InitializeComponent();
        }
    }
}
