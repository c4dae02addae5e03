/*
 * Code-behind for the expense-kind import view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadExpenseKind.Views {
    public partial class LoadExpenseKindView : UserControl {
        public LoadExpenseKindView() {
            InitializeComponent();
        }
    }
}
