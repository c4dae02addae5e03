using System.Windows.Controls;

namespace Privizo.Function.PropertyPanel.Common.View
{
    /// <summary>
    /// 価格表取込条件一覧の詳細ビュー
    /// </summary>
    public partial class PDFImportPriceTableConditionList : UserControl
    {
        /// <summary>
        /// 本クラスのメインで利用するコンストラクタ
        /// </summary>
        public PDFImportPriceTableConditionList()
        {
            //初期化
            this.InitializeComponent();
        }
    }
}
