/*
 * Builds the property panel state for a basic unit price item that supports unit conversion. The
 * constructor wraps the selected stack node in a basic unit price node view model and formats its
 * update date. From the stack entity it creates the aggregation category and unit conversion view
 * models. The open command reloads the unit table, preselects its first row and raises an
 * interaction request that carries this view model, so the dialog reaches UnitConversion through
 * it.
 */
using static Privizo.Core.CoreContext;
using Privizo.Core.Entities.Stack;
using Privizo.Function.PropertyPanel.Common.ViewModel;
using Privizo.Pages.Stack.Common.ViewModels;
using Prism.Interactivity.InteractionRequest;
using Reactive.Bindings;
using System.Linq;

namespace Privizo.Function.PropertyPanel.Kisotanka.ViewModel
{
    internal class KisotankaPropertyViewModel : BaseCommonViewModel
    {
        public KisotankaPropertyViewModel() : base()
        {
            this.RcOpenUnitConversion = new ReactiveCommand();
            this.OpenUnitConversionRequest = new InteractionRequest<Confirmation>();
            this.RcOpenUnitConversion.Subscribe(this.OpenUnitConversion);

            var stackNode = new BasicUnitPriceStackNodeViewModel(this.SelectedBaseStackNode, false);
            this.StackNodeVM = stackNode;

            // Formatted once here with a four-digit year, two-digit month and two-digit day, each
            // followed by 年, 月 or 日; later changes to RpUpdateDate do not refresh this string.
            this.UpdateDate = stackNode.RpUpdateDate.Value.ToString("yyyy年MM月dd日");

            // Throws if the selected stack is not a BasicUnitPriceStackEntity, so this panel
            // cannot be built for other stack kinds.
            var stack = this.SelectedBaseStackNode.Stack as BasicUnitPriceStackEntity ?? throw new System.Exception();

            this.AggregateCategory = new BasicUnitPriceAggregateCategoryViewModel(stack);
            this.UnitConversion = new UnitConversionViewModel(stack);
        }

        public ReactiveCommand RcOpenUnitConversion { get; }

        public InteractionRequest<Confirmation> OpenUnitConversionRequest { get; }

        /// <summary>
        /// 集計用区分
        /// </summary>
        public BasicUnitPriceAggregateCategoryViewModel AggregateCategory { get; }

        public UnitConversionViewModel UnitConversion { get; }

        public string UpdateDate { get; }

        private void OpenUnitConversion()
        {
            // The table is reloaded on every opening and the first row is selected, with its
            // factor copied to RpFactor; if Units is empty the selection is null and RpFactor
            // keeps its last value.
            this.UnitConversion.LoadUnits();
            this.UnitConversion.RpSelectdUnit.Value = this.UnitConversion.Units.FirstOrDefault();
            if (this.UnitConversion.RpSelectdUnit.Value != null)
            {
                this.UnitConversion.RpFactor.Value = this.UnitConversion.RpSelectdUnit.Value.Factor;
            }
            this.OpenUnitConversionRequest.Raise(new Confirmation { Content = this });
        }

        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first; the aggregation category view model is disposed
            // afterwards, only on the disposing path.
            base.Dispose(disposing);

            if (disposing)
            {
                if (!(this.SelectedBaseStackNode.Stack is BasicUnitPriceStackEntity stack)) throw new System.Exception();

                this.AggregateCategory.Dispose();
            }
        }
    }
}
