/*
 * Records one year, month and revision combination for machine operations, with year and month as
 * strings and revision as a 16-bit integer.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    public class MachineOperationYearsDBEntity : CommonColumnDBEntity
    {
        public String MachineOperationYear { get; set; }
        public String MachineOperationMonth { get; set; }
        public Int16 MachineOperationRevision { get; set; }

        public MachineOperationYearsDBEntity() : base() { }
    }
}
