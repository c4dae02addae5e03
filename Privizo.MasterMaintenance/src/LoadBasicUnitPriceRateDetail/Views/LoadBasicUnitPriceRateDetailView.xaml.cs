using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadBasicUnitPriceRateDetail.Views
{
    /// <summary>
    /// LoadBasicUnitPriceRateDetailView.xaml 
    /// </summary>
    public partial class LoadBasicUnitPriceRateDetailView : UserControl
    {
        #region Public Constructors

        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        public LoadBasicUnitPriceRateDetailView() { InitializeComponent(); }

        #endregion Public Constructors
    }
}
