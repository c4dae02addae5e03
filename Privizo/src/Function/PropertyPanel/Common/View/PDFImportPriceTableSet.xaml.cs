using System.Windows.Controls;

namespace Privizo.Function.PropertyPanel.Common.View
{
    /// <summary>
    /// 価格表取込セットの詳細ビュー
    /// </summary>
    public partial class PDFImportPriceTableSet : UserControl
    {
        /// <summary>
        /// 本クラスのメインで利用するコンストラクタ
        /// </summary>
        public PDFImportPriceTableSet()
        {
            //初期化
            this.InitializeComponent();
        }
    }
}
