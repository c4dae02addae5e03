/*
 * Offers one basic unit price code as a selectable material for a condition item of a machine
 * operation. The row sits under the version and category keys and carries a recommend formula
 * string, remarks and an Int64 display order.
 */
using System;

namespace Privizo.WebAPI.Entities.MachineOperations
{
    public class MachineOperationConditionMaterialSelectionEntity : CommonColumnEntity
    {
        public string MachineOperationYear { get; set; }

        public string MachineOperationMonth { get; set; }

        public Int16 MachineOperationRevision { get; set; }

        public string MachineOperationOrdererCategoryCode { get; set; }

        public string MachineOperationStandardCategoryCode { get; set; }

        public string MachineOperationCode { get; set; }

        public string ConditionCode { get; set; }

        public string ConditionItemCode { get; set; }

        public string BasicUnitPriceCode { get; set; }

        public string RecommendFormula { get; set; }

        public string Remarks { get; set; }

        public Int64 DisplayOrder { get; set; }
    }
}
