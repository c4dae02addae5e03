/*
 * Partial view class whose constructor only builds the controls declared in its markup.
 */
namespace Privizo.MasterMaintenance.Pages.RegistrationUnitPriceKind.Views {
    /// <summary>
    /// RegistrationUnitPriceKindView.xaml の相互作用ロジック
    /// </summary>
    public partial class RegistrationUnitPriceKindView {
        public RegistrationUnitPriceKindView() {
            // Must run before anything touches the markup-declared elements, since it creates
            // them.
            InitializeComponent();
        }
    }
}
