/*
 * Info popup for price-table selection. Its constructor only loads the XAML layout through
 * InitializeComponent, and the code-behind holds no other logic.
 */
namespace Privizo.Function.DaikaHyouSentaku.View
{
    using System.Windows.Controls;

    /// <summary>
    /// 代価表選択の情報表示用のView
    /// </summary>
    public partial class DaikaPopupInfo : UserControl
    {
        #region "02_コンストラクタ"

        /// <summary>
        /// 代価表選択の情報表示用Viewの新しいインスタンスを生成します。
        /// </summary>
        public DaikaPopupInfo()
        {
            this.InitializeComponent();
        }

        #endregion "02_コンストラクタ"
    }
}
