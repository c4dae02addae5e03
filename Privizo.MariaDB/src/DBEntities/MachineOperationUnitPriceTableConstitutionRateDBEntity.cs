/*
 * Holds the rate formula of one constitution row, with an input type and a rounding formula, under
 * the machine-operation key columns.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    public class MachineOperationUnitPriceTableConstitutionRateDBEntity : CommonColumnDBEntity
    {
        public String MachineOperationYear { get; set; }
        public String MachineOperationMonth { get; set; }
        public Int16 MachineOperationRevision { get; set; }
        public String MachineOperationOrdererCategoryCode { get; set; }
        public String MachineOperationStandardCategoryCode { get; set; }
        public String MachineOperationCode { get; set; }
        /// <summary>
        /// The Int16 constitution sequence links this rate to one constitution row of the
        /// operation.
        /// </summary>
        public Int16 ConstitutionSequence { get; set; }
        public String InputType { get; set; }
        public String Formula { get; set; }
        public String RoundFormula { get; set; }

        public MachineOperationUnitPriceTableConstitutionRateDBEntity() : base() { }
    }
}
