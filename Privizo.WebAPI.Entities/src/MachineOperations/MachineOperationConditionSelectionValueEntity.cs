/*
 * Holds one selection value string for a condition node of a machine operation. It is keyed by
 * version, both category codes, operation code, condition code and an Int64 Node, the same type as
 * Node on the condition rows.
 */
using System;

namespace Privizo.WebAPI.Entities.MachineOperations
{
    public class MachineOperationConditionSelectionValueEntity : CommonColumnEntity
    {
        public string MachineOperationYear { get; set; }

        public string MachineOperationMonth { get; set; }

        public Int16 MachineOperationRevision { get; set; }

        public string MachineOperationOrdererCategoryCode { get; set; }

        public string MachineOperationStandardCategoryCode { get; set; }

        public string MachineOperationCode { get; set; }

        public string ConditionCode { get; set; }

        public Int64 Node { get; set; }

        public string SelectionValue { get; set; }
    }
}
