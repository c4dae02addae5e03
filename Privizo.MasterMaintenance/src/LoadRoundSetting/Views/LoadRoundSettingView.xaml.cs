/*
 * Code-behind for the round-setting page's user control, which only loads its XAML-defined layout
 * when it is constructed.
 */
namespace Privizo.MasterMaintenance.Pages.LoadRoundSetting.Views
{
    using System.Windows.Controls;

    /// <summary>
    /// LoadRoundSettingView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadRoundSettingView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LoadRoundSettingView()
        {
            InitializeComponent();
        }
    }
}
