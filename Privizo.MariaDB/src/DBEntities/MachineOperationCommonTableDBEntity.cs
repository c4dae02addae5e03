/*
 * Describes one common table heading, with its number, title and 64-bit display order, under the
 * same machine-operation key columns plus a table code.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    public class MachineOperationCommonTableDBEntity : CommonColumnDBEntity
    {
        public String MachineOperationYear { get; set; }
        public String MachineOperationMonth { get; set; }
        public Int16 MachineOperationRevision { get; set; }
        public String MachineOperationOrdererCategoryCode { get; set; }
        public String MachineOperationStandardCategoryCode { get; set; }
        public String CommonTableCode { get; set; }
        /// <summary>
        /// Kept as a string, so a number such as "01" keeps its leading zero.
        /// </summary>
        public String CommonTableNumber { get; set; }
        public String CommonTableTitle { get; set; }
        public Int64 DisplayOrder { get; set; }

        public MachineOperationCommonTableDBEntity() : base() { }
    }
}
