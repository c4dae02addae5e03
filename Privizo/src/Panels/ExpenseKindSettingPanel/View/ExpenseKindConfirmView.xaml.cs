/*
 * A confirmation view whose code-behind only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Privizo.Panels.ExpenseKindSettingPanel.View
{
    public partial class ExpenseKindConfirmView : UserControl
    {
        public ExpenseKindConfirmView()
        {
            InitializeComponent();
        }
    }
}
