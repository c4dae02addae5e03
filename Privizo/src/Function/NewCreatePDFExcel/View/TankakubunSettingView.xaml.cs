/*
 * The unit-price classification page: the cascade from business classification down to revision
 * of the TankakubunSettingViewModel that is its DataContext.
 */
using System.Windows.Controls;

namespace Privizo.Function.NewCreatePDFExcel.View
{
    public partial class TankakubunSettingView : UserControl
    {
        public TankakubunSettingView()
        {
            InitializeComponent();
        }
    }
}
