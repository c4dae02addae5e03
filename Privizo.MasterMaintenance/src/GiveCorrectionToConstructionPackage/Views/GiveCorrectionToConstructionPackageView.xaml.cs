/*
 * Code-behind for the construction-package page; it only loads the XAML-defined layout and
 * contains no behaviour of its own.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.GiveCorrectionToConstructionPackage.Views
{
    public partial class GiveCorrectionToConstructionPackageView : UserControl
    {
        /// <summary>
        ///     コンストラクタ
        /// </summary>
        public GiveCorrectionToConstructionPackageView()
        {
            InitializeComponent();
        }
    }
}
