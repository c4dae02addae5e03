/*
 * Row view model for a special machine-operation stack. At construction it reads the price table
 * type and PDF source from the entity and sets the display text and icon. It allows database
 * registration on the common checks alone.
 */
using Reactive.Bindings;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.PDFSource;
using Privizo.Core.Interfaces.Stack;
using Privizo.Types;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    public class SpecialMachineOperationStackNodeViewModel : BranchStackNodeViewModel
    {
        public IPDFSource PDFSource { get; private set; }

        public PriceTableType PriceTableType { get; }

        public SpecialMachineOperationStackNodeViewModel(IStackNode stackNode, bool isReport = false) : base(stackNode, isReport)
        {
            // Throws InvalidCastException when the node holds a different stack type.
            var specialMachineOperationStack = (SpecialMachineOperationStackEntity)stackNode.Stack;

            PriceTableType = specialMachineOperationStack.PriceTableType.Value;
            // With None, the price table text property is left unchanged.
            if (PriceTableType != PriceTableType.None)
            {
                RpPriceTableTypeText.Value = PriceTableType.GetDisplayName();
            }

            RpStackIconType.Value = StackIconType.SpecialMachineOperation;
            PDFSource = specialMachineOperationStack.PDFSource;
        }

        public override bool IsEnableAddDatabase()
        {
            return IsEnabledAddDatabaseCommon();
        }
    }
}
