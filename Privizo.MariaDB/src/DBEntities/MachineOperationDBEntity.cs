/*
 * Describes one machine operation. It has display code, names, kana and alias, standard name,
 * price table type, quantity, unit and rounding formulas, document text, dates, remarks and
 * display order. These sit under the shared year, month, revision and category keys.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    public class MachineOperationDBEntity : CommonColumnDBEntity
    {
        public String MachineOperationYear { get; set; }
        public String MachineOperationMonth { get; set; }
        public Int16 MachineOperationRevision { get; set; }
        public String MachineOperationOrdererCategoryCode { get; set; }
        public String MachineOperationStandardCategoryCode { get; set; }
        public String MachineOperationCode { get; set; }
        /// <summary>
        /// A separate display code stored beside MachineOperationCode; the class does not tie the
        /// two together.
        /// </summary>
        public String MachineOperationDisplayCode { get; set; }
        public String MachineOperationName { get; set; }
        public String MachineOperationNameKana { get; set; }
        public String MachineOperationNameAlias { get; set; }
        public String MachineOperationStandardName { get; set; }
        /// <summary>
        /// A numeric Int16 type rather than a string code.
        /// </summary>
        public Int16 PriceTableType { get; set; }
        /// <summary>
        /// The quantity, unit and rounding formulas are all plain strings with no parsing here.
        /// </summary>
        public String QuantitySurveyFormula { get; set; }
        public String UnitFormula { get; set; }
        public String UnitPriceRoundFormula { get; set; }
        public String Document { get; set; }
        /// <summary>
        /// An unassigned DateTime holds DateTime.MinValue, not null.
        /// </summary>
        public DateTime UpdateDate { get; set; }
        /// <summary>
        /// A full DateTime, so a day and time part travel with the year and month.
        /// </summary>
        public DateTime StatementYearMonth { get; set; }
        public String Remarks { get; set; }
        public Int64 DisplayOrder { get; set; }

        public MachineOperationDBEntity() : base() { }
    }
}
