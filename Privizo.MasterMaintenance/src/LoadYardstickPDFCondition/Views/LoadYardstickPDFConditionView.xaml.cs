/*
 * Code-behind for a WPF user control whose layout comes from its paired XAML markup.
 */
namespace Privizo.MasterMaintenance.Pages.LoadYardstickPDFCondition.Views {
    using System.Windows.Controls;
    
    
    /// <summary>
    /// LoadYardstickPDFConditionView
    /// </summary>
    public partial class LoadYardstickPDFConditionView : UserControl {
        
        public LoadYardstickPDFConditionView() {
            // Builds the XAML-defined elements; without this call the control renders empty.
            this.InitializeComponent();
        }
    }
}
