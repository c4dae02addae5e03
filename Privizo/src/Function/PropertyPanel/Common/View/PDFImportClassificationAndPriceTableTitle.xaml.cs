using System.Windows.Controls;

namespace Privizo.Function.PropertyPanel.Common.View
{
    /// <summary>
    /// 区分一覧取込タイトルの詳細ビュー
    /// </summary>
    public partial class PDFImportClassificationAndPriceTableTitle : UserControl
    {
        /// <summary>
        /// 本クラスのメインで利用するコンストラクタ
        /// </summary>
        public PDFImportClassificationAndPriceTableTitle()
        {
            //初期化
            this.InitializeComponent();
        }
    }
}
