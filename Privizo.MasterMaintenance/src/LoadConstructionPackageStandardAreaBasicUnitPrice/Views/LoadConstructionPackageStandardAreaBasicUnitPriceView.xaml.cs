namespace Privizo.MasterMaintenance.Pages.LoadConstructionPackageStandardAreaBasicUnitPrice.Views
{
    using System.Windows.Controls;

    /// <inheritdoc cref="UserControl"/>
    /// <summary>
    /// 工事パッケージ標準面積基本単価読込 コードビハインド
    /// </summary>
    public partial class LoadConstructionPackageStandardAreaBasicUnitPriceView : UserControl
    {
        /// <inheritdoc cref="UserControl.UserControl"/>
        /// <summary>
        /// 初期化
        /// </summary>
        public LoadConstructionPackageStandardAreaBasicUnitPriceView()
        {
            this.InitializeComponent();
        }
    }
}
