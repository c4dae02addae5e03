/*
 * Holds one remark line for a common table. It is keyed by the machine operation version, both
 * category codes, the table code and an Int16 sequence number.
 */
using System;

namespace Privizo.WebAPI.Entities.MachineOperations
{
    public class MachineOperationCommonTableRemarksEntity : CommonColumnEntity
    {
        public string MachineOperationYear { get; set; }

        public string MachineOperationMonth { get; set; }

        public Int16 MachineOperationRevision { get; set; }

        public string MachineOperationOrdererCategoryCode { get; set; }

        public string MachineOperationStandardCategoryCode { get; set; }

        public string CommonTableCode { get; set; }

        public Int16 CommonTableRemarksSequence { get; set; }

        public string Remarks { get; set; }
    }
}
