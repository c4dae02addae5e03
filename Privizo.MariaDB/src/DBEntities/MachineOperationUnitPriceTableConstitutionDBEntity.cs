/*
 * Describes one constitution row of a machine operation. It has fixed name, standard, unit,
 * quantity and summary text, a reference type, formulas for the reference code, name, standard,
 * unit and hiding, and a display order.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    public class MachineOperationUnitPriceTableConstitutionDBEntity : CommonColumnDBEntity
    {
        public String MachineOperationYear { get; set; }
        public String MachineOperationMonth { get; set; }
        public Int16 MachineOperationRevision { get; set; }
        public String MachineOperationOrdererCategoryCode { get; set; }
        public String MachineOperationStandardCategoryCode { get; set; }
        public String MachineOperationCode { get; set; }
        public Int16 ConstitutionSequence { get; set; }
        public String ConstitutionName { get; set; }
        public String ConstitutionStandardName { get; set; }
        public String Unit { get; set; }
        /// <summary>
        /// Quantity is a string here, unlike the Decimal quantity on the deployment entity, so no
        /// numeric format is enforced.
        /// </summary>
        public String Quantity { get; set; }
        public String Summary { get; set; }
        public String ReferenceType { get; set; }
        /// <summary>
        /// Each Formula column is held as text next to its fixed counterpart; nothing in this class
        /// chooses between them.
        /// </summary>
        public String ReferenceCodeFormula { get; set; }
        public String ConstitutionNameFormula { get; set; }
        public String ConstitutionStandardNameFormula { get; set; }
        public String UnitFormula { get; set; }
        public String HiddenFormula { get; set; }
        /// <summary>
        /// A 64-bit display order.
        /// </summary>
        public Int64 DisplayOrder { get; set; }

        public MachineOperationUnitPriceTableConstitutionDBEntity() : base() { }
    }
}
