/*
 * Returns common table headers, their cells and their remark rows together. All three types carry
 * a CommonTableCode field, and each list stays null until it is assigned.
 */
using System.Collections.Generic;

namespace Privizo.WebAPI.Entities.MachineOperations
{
    public class MachineOperationCommonTableResultEntity
    {
        public IList<MachineOperationCommonTableEntity> MachineOperationCommonTables { get; set; }

        public IList<MachineOperationCommonTableCellEntity> MachineOperationCommonTableCells { get; set; }

        public IList<MachineOperationCommonTableRemarksEntity> MachineOperationCommonTableRemarks { get; set; }
    }
}
