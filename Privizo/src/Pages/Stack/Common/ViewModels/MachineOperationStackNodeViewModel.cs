/*
 * A price-table row for machine operations. It reads the year, month and revision of the
 * operation, plus the price table type, from the stack. It sets the type label only when the type
 * is not None, and picks the original or regular machine-operation icon from the stack type.
 */
using Reactive.Bindings;
using Privizo.Core.Elements;
using Privizo.Core.Interfaces.Stack;
using Privizo.Types;
using System.Collections.Generic;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    public class MachineOperationStackNodeViewModel : PriceTableStackNodeViewModel
    {
        public MachineOperationYearElement MachineOperationYear { get; }

        public MachineOperationMonthElement MachineOperationMonth { get; }

        public MachineOperationRevisionElement MachineOperationRevision { get; }

        public PriceTableTypeElement PriceTableType { get; }

        public MachineOperationStackNodeViewModel(IStackNode stackNode, bool isReport = false) : base(stackNode, isReport)
        {
            // The cast throws InvalidCastException if the node's stack is not an
            // IMachineOperationStack.
            var machineOperationStack = (IMachineOperationStack)stackNode.Stack;
            this.MachineOperationYear = new MachineOperationYearElement(machineOperationStack.MachineOperationYear.Value);
            this.MachineOperationMonth = new MachineOperationMonthElement(machineOperationStack.MachineOperationMonth.Value);
            this.MachineOperationRevision = new MachineOperationRevisionElement(machineOperationStack.MachineOperationRevision.Value);
            this.PriceTableType = new PriceTableTypeElement(machineOperationStack.PriceTableType.Value);

            // With type None, the text is left as the base class set it.
            if (PriceTableType.Value != Types.PriceTableType.None)
                this.RpPriceTableTypeText.Value = PriceTableType.Value.GetDisplayName();

            // Only the OriginalMachineOperation stack type gets the original icon; every other
            // type gets the regular one.
            this.RpStackIconType.Value = machineOperationStack.StackType.Value == Types.StackType.OriginalMachineOperation
                ? StackIconType.OriginalMachineOperation
                : StackIconType.MachineOperation;
        }
    }
}
