/*
 * Describes one correction rule for a machine operation. It uses formulas for the target unit
 * price code, the correction code and the correction value.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    public class MachineOperationCorrectionConditionDBEntity : CommonColumnDBEntity
    {
        public String MachineOperationYear { get; set; }
        public String MachineOperationMonth { get; set; }
        public Int16 MachineOperationRevision { get; set; }
        public String MachineOperationOrdererCategoryCode { get; set; }
        public String MachineOperationStandardCategoryCode { get; set; }
        public String MachineOperationCode { get; set; }
        /// <summary>
        /// The two Int16 sequences number the rule itself and the constitution row it targets, each
        /// up to 32767.
        /// </summary>
        public Int16 CorrectionConditionSequence { get; set; }
        public Int16 CorrectionTargetConstitutionSequence { get; set; }
        /// <summary>
        /// All three formula columns are strings and are not evaluated in this class.
        /// </summary>
        public String CorrectionTargetBasicUnitPriceCodeFormula { get; set; }
        public String CorrectionCodeFormula { get; set; }
        public String CorrectionValueFormula { get; set; }

        public MachineOperationCorrectionConditionDBEntity() : base() { }
    }
}
