/*
 * Holds one cell of a common table. The cell is keyed by machine-operation year, month, revision,
 * orderer and standard category codes, table code and a cell identifier string.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    public class MachineOperationCommonTableCellDBEntity : CommonColumnDBEntity
    {
        public String MachineOperationYear { get; set; }
        public String MachineOperationMonth { get; set; }
        public Int16 MachineOperationRevision { get; set; }
        public String MachineOperationOrdererCategoryCode { get; set; }
        public String MachineOperationStandardCategoryCode { get; set; }
        public String CommonTableCode { get; set; }
        public String CommonTableCell { get; set; }
        /// <summary>
        /// The Int16 cell type is stored beside the value, while the value itself stays a string
        /// whatever the type says.
        /// </summary>
        public Int16 CommonTableCellType { get; set; }
        public String CommonTableCellValue { get; set; }

        public MachineOperationCommonTableCellDBEntity() : base() { }
    }
}
