/*
 * Backs a WPF user control that adds no behaviour beyond loading its XAML-declared content.
 */
using System.Windows;
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadBasicUnitPriceCategory.Views
{
    /// <summary>
    /// LoadBasicUnitPriceCategoryView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadBasicUnitPriceCategoryView : UserControl
    {
        public LoadBasicUnitPriceCategoryView()
        {
            // Without this call the control stays blank and its named elements remain unset.
            InitializeComponent();
        }
    }
}
