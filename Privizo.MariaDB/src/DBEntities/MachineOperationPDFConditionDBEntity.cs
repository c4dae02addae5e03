/*
 * Records one machine operation, by its key columns, together with a DateTime for its PDF
 * condition data.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    public class MachineOperationPDFConditionDBEntity : CommonColumnDBEntity
    {
        public String MachineOperationYear { get; set; }
        public String MachineOperationMonth { get; set; }
        public Int16 MachineOperationRevision { get; set; }
        public String MachineOperationOrdererCategoryCode { get; set; }
        public String MachineOperationStandardCategoryCode { get; set; }
        public String MachineOperationCode { get; set; }
        /// <summary>
        /// An unassigned DateTime stays at DateTime.MinValue rather than null.
        /// </summary>
        public DateTime UpdateDate { get; set; }

        public MachineOperationPDFConditionDBEntity() : base() { }
    }
}
