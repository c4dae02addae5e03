/*
 * WPF user control whose constructor just builds the visual tree declared in its XAML markup.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadExpenseKindCategory.Views {
    public partial class LoadExpenseKindCategoryView : UserControl {
        public LoadExpenseKindCategoryView() {
            InitializeComponent();
		}
	}
}
