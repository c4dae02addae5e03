/*
 * Lists one selectable material for a condition item, using a basic unit price code, a
 * recommendation formula, remarks and a display order.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    public class MachineOperationConditionMaterialSelectionDBEntity : CommonColumnDBEntity
    {
        public String MachineOperationYear { get; set; }
        public String MachineOperationMonth { get; set; }
        public Int16 MachineOperationRevision { get; set; }
        public String MachineOperationOrdererCategoryCode { get; set; }
        public String MachineOperationStandardCategoryCode { get; set; }
        public String MachineOperationCode { get; set; }
        public String ConditionCode { get; set; }
        public String ConditionItemCode { get; set; }
        /// <summary>
        /// Kept as a string code, so formats with leading zeros or letters stay as written.
        /// </summary>
        public String BasicUnitPriceCode { get; set; }
        /// <summary>
        /// Kept as formula text; this class does not run it.
        /// </summary>
        public String RecommendFormula { get; set; }
        public String Remarks { get; set; }
        public Int64 DisplayOrder { get; set; }

        public MachineOperationConditionMaterialSelectionDBEntity() : base() { }
    }
}
