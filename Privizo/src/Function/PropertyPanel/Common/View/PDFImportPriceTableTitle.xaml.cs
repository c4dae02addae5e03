using System.Windows.Controls;

namespace Privizo.Function.PropertyPanel.Common.View
{
    /// <summary>
    /// 価格表取込タイトルの詳細ビュー
    /// </summary>
    public partial class PDFImportPriceTableTitle : UserControl
    {
        /// <summary>
        /// 本クラスのメインで利用するコンストラクタ
        /// </summary>
        public PDFImportPriceTableTitle()
        {
            //初期化
            this.InitializeComponent();
        }
    }
}
