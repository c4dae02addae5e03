/*
 * Code-behind for the detail view that ShowPDFSource puts in the grid for registration unit price
 * sources; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Privizo.Function.PropertyPanel.Common.View
{
    /// <summary>
    /// 登録単価取り込み
    /// </summary>
    public partial class PDFImportRegistrationUnitPrice : UserControl
    {
        /// <summary>
        /// 本クラスのメインで利用するコンストラクタ
        /// </summary>
        public PDFImportRegistrationUnitPrice()
        {
            this.InitializeComponent();
        }
    }
}
