/*
 * Code-behind for a WPF user control; construction loads the layout declared in its XAML and adds
 * no further logic.
 */
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Pages.LoadOrdererRoundSetting.Views
{
    /// <summary>
    /// LoadOrdererRoundSettingView.xaml の相互作用ロジック
    /// </summary>
    public partial class LoadOrdererRoundSettingView : UserControl
    {
        public LoadOrdererRoundSettingView()
        {
            // Builds the XAML markup; named elements are null until this returns.
            InitializeComponent();
        }
    }
}
