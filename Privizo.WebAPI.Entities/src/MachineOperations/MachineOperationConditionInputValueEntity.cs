/*
 * Holds three formula strings for one condition node of a machine operation: a default input
 * value, a placeholder value and an input check. The row is keyed by version, both category codes,
 * operation code, condition code and an Int64 Node. Nothing in this type evaluates the formulas.
 */
using System;

namespace Privizo.WebAPI.Entities.MachineOperations
{
    public class MachineOperationConditionInputValueEntity : CommonColumnEntity
    {
        public string MachineOperationYear { get; set; }

        public string MachineOperationMonth { get; set; }

        public Int16 MachineOperationRevision { get; set; }

        public string MachineOperationOrdererCategoryCode { get; set; }

        public string MachineOperationStandardCategoryCode { get; set; }

        public string MachineOperationCode { get; set; }

        public string ConditionCode { get; set; }

        public Int64 Node { get; set; }

        public string DefaultInputValueFormula { get; set; }

        public string PlaceHolderValueFormula { get; set; }

        public string InputCheckFormula { get; set; }
    }
}
