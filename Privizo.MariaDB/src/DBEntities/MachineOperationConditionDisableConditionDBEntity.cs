/*
 * Holds one disabling rule for a machine operation, made of a formula and the condition code and
 * item it refers to.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    public class MachineOperationConditionDisableConditionDBEntity : CommonColumnDBEntity
    {
        public String MachineOperationYear { get; set; }
        public String MachineOperationMonth { get; set; }
        public Int16 MachineOperationRevision { get; set; }
        public String MachineOperationOrdererCategoryCode { get; set; }
        public String MachineOperationStandardCategoryCode { get; set; }
        public String MachineOperationCode { get; set; }
        /// <summary>
        /// An Int16 sequence that lets one operation carry several disabling rules, up to 32767.
        /// </summary>
        public Int16 DisableConditionSequence { get; set; }
        /// <summary>
        /// The formula is only text here; nothing in this class evaluates it.
        /// </summary>
        public String DisableConditionFormula { get; set; }
        public String DisableConditionCode { get; set; }
        public String DisableConditionItemCode { get; set; }

        public MachineOperationConditionDisableConditionDBEntity() : base() { }
    }
}
