/*
 * Row view model for a special yardstick stack, built like the machine-operation row. The price
 * table type, display text, icon and PDF source come from the entity, plus a flag for a PDF
 * special price table.
 */
using Reactive.Bindings;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.PDFSource;
using Privizo.Core.Interfaces.Stack;
using Privizo.Types;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    public class SpecialYardstickStackNodeViewModel : BranchStackNodeViewModel
    {
        public IPDFSource PDFSource { get; private set; }

        public PriceTableType PriceTableType { get; }

        #region RpIsPDFSpecialPriceTable

        /// <summary>
        /// Starts false. The constructor sets it once from the entity, and nothing here updates it
        /// later.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsPDFSpecialPriceTable { get; } = new ReactivePropertySlim<bool>(false);

        #endregion

        public SpecialYardstickStackNodeViewModel(IStackNode stackNode, bool isReport = false) : base(stackNode, isReport)
        {
            var specialYardstickStack = (SpecialYardstickStackEntity)stackNode.Stack;

            PriceTableType = specialYardstickStack.PriceTableType.Value;
            // No display text is set for None.
            if (PriceTableType != PriceTableType.None)
            {
                RpPriceTableTypeText.Value = PriceTableType.GetDisplayName();
            }

            RpStackIconType.Value = StackIconType.SpecialYardstick;
            PDFSource = specialYardstickStack.PDFSource;
            RpIsPDFSpecialPriceTable.Value = specialYardstickStack.IsPDFSpecialPriceTable.Value;
        }

        /// <summary>
        /// Database registration depends only on the common checks.
        /// </summary>
        public override bool IsEnableAddDatabase()
        {
            return IsEnabledAddDatabaseCommon();
        }
    }
}
