/*
 * Holds one selectable value for a condition node, keyed by machine-operation columns, condition
 * code and node.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    public class MachineOperationConditionSelectionValueDBEntity : CommonColumnDBEntity
    {
        public String MachineOperationYear { get; set; }
        public String MachineOperationMonth { get; set; }
        public Int16 MachineOperationRevision { get; set; }
        public String MachineOperationOrdererCategoryCode { get; set; }
        public String MachineOperationStandardCategoryCode { get; set; }
        public String MachineOperationCode { get; set; }
        public String ConditionCode { get; set; }
        /// <summary>
        /// Node is 64-bit, while the selectable value beside it is free text.
        /// </summary>
        public Int64 Node { get; set; }
        public String SelectionValue { get; set; }

        public MachineOperationConditionSelectionValueDBEntity() : base() { }
    }
}
