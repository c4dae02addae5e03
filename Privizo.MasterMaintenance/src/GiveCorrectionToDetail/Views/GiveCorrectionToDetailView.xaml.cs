/*
 * Code-behind for the detail-check correction page; it only loads the XAML-defined layout and
 * holds no logic of its own.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.GiveCorrectionToDetail.Views
{
    public partial class GiveCorrectionToDetailView : UserControl
    {
        /// <summary>
        ///     コンストラクタ
        /// </summary>
        public GiveCorrectionToDetailView()
        {
            InitializeComponent();
        }
    }
}
