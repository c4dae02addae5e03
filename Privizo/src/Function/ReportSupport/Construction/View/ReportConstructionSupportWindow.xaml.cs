/*
 * Code-behind for a modal dialog that wires the slider, number box and buttons to a
 * ReportConstructionSupportViewModel built from the combined expense items. Arrow keys on the
 * slider, and the number box on Enter or focus loss, are forwarded to the view model. OK writes
 * the box's amount into RpBiddingAmountAdjustment before closing with a true DialogResult.
 */
using ActiproSoftware.Windows.Controls.Editors;
using Privizo.Function.ReportSupport.Construction.Model;
using Privizo.Function.ReportSupport.Construction.ViewModel;
using Privizo.Pages.ExpenseDetails.ViewModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Privizo.Function.ReportSupport.Construction.View
{
    /// <summary>
    /// ReportConstructionSupportWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ReportConstructionSupportWindow : Window
    {
        public ReportConstructionSupportViewModel ViewModelObj { get; }

        public ReportConstructionSupportWindow(
            IEnumerable<ExpenseItemViewModel> combinedItems, AdjustmentSupportAssortment adjustmentSupportAssortment
            )
        {
            this.InitializeComponent();
            // InitializeComponent must run first so that PriceSlider exists when its Height is
            // read for the view model.
            this.ViewModelObj = new ReportConstructionSupportViewModel(this.PriceSlider.Height, combinedItems, adjustmentSupportAssortment);
            this.DataContext = this.ViewModelObj;
        }

        private void OK_Button_Click(object sender, RoutedEventArgs e)
        {
            // The box's value is parsed to decimal through its string form.
            this.ViewModelObj.RpBiddingAmountAdjustment.Value = decimal.Parse(this.PriceEditBox.Value.Value.ToString());
            this.DialogResult = true;
            this.Close();
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void PriceSlider_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                // Marking the key handled stops the slider's own Up/Down stepping; the slider-move
                // state is set before ResolveKeyInput runs.
                e.Handled = true;
                this.ViewModelObj.ReportConstructionSupportViewOperationState = ReportConstructionSupportViewOperationType.SliderMove;
                this.ViewModelObj.ResolveKeyInput(e.Key);
            }
        }

        private void PriceEditBox_LostFocus(object sender, RoutedEventArgs e)
        {
            this.ViewModelObj.InputPrice(this.PriceEditBox.Value);
        }

        private void PriceEditBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // The Enter preview fires before the box commits its text, so the in-progress
                // IntermediateValue is passed instead of Value.
                this.ViewModelObj.InputPrice(this.PriceEditBox.IntermediateValue);
            }
        }
    }
}
