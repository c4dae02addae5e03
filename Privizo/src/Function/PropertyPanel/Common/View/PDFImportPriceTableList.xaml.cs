using System.Windows.Controls;

namespace Privizo.Function.PropertyPanel.Common.View
{
    /// <summary>
    /// 価格表取込一覧の詳細ビュー
    /// </summary>
    public partial class PDFImportPriceTableList : UserControl
    {
        /// <summary>
        /// 本クラスのメインで利用するコンストラクタ
        /// </summary>
        public PDFImportPriceTableList()
        {
            //初期化
            this.InitializeComponent();
        }
    }
}
