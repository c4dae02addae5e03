/*
 * Holds one remark line for a common table, keyed by the machine-operation columns and table code
 * plus a sequence.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    public class MachineOperationCommonTableRemarksDBEntity : CommonColumnDBEntity
    {
        public String MachineOperationYear { get; set; }
        public String MachineOperationMonth { get; set; }
        public Int16 MachineOperationRevision { get; set; }
        public String MachineOperationOrdererCategoryCode { get; set; }
        public String MachineOperationStandardCategoryCode { get; set; }
        public String CommonTableCode { get; set; }
        /// <summary>
        /// An Int16 sequence that separates several remarks under one table; the highest value is
        /// 32767.
        /// </summary>
        public Int16 CommonTableRemarksSequence { get; set; }
        public String Remarks { get; set; }

        public MachineOperationCommonTableRemarksDBEntity() : base() { }
    }
}
