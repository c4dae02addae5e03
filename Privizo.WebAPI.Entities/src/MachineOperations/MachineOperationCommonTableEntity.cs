/*
 * Heads one common table for a machine operation version, orderer category and standard category,
 * with a code, number, title and display order. CommonTableNumber is a string, so when numbers are
 * compared as text, "10" comes before "9".
 */
using System;

namespace Privizo.WebAPI.Entities.MachineOperations
{
    public class MachineOperationCommonTableEntity : CommonColumnEntity
    {
        public string MachineOperationYear { get; set; }

        public string MachineOperationMonth { get; set; }

        public Int16 MachineOperationRevision { get; set; }

        public string MachineOperationOrdererCategoryCode { get; set; }

        public string MachineOperationStandardCategoryCode { get; set; }

        public string CommonTableCode { get; set; }

        public string CommonTableNumber { get; set; }

        public string CommonTableTitle { get; set; }

        public Int64 DisplayOrder { get; set; }
    }
}
