/*
 * Creates the price table condition popup's view and puts the given price table source into the
 * view model that the markup creates.
 */
using Privizo.Function.Popup.PriceTableCondition.ViewModel;
using Privizo.Core.Entities.PDFSource;
using System.Windows.Controls;

namespace Privizo.Function.Popup.PriceTableCondition.View
{
    public partial class PriceTableConditionPopupView : UserControl
    {
        public PriceTableConditionPopupView(PriceTablePDFSourceEntity priceTablePDF)
        {
            InitializeComponent();
            // This must follow InitializeComponent, which creates ViewModelObj from the markup.
            ViewModelObj.RpPDFSource.Value = priceTablePDF;
        }
    }
}
