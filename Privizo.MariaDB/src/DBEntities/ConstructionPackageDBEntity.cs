/*
 * Main construction package row. It has the year, month, revision, orderer category and standard
 * category fields shared with the other construction package entities, plus a code, a display
 * code, name variants, a unit, a rounding formula, document text, two DateTime fields, remarks and
 * a display order.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;

namespace Privizo.MariaDB.DBEntities
{
    public class ConstructionPackageDBEntity : CommonColumnDBEntity
    {
        public string ConstructionPackageYear { get; set; }
        public string ConstructionPackageMonth { get; set; }
        public short ConstructionPackageRevision { get; set; }
        public string ConstructionPackageOrdererCategoryCode { get; set; }
        public string ConstructionPackageStandardCategoryCode { get; set; }
        public string ConstructionPackageCode { get; set; }
        /// <summary>
        /// Separate from ConstructionPackageCode, so the displayed and stored codes can differ.
        /// </summary>
        public string ConstructionPackageDisplayCode { get; set; }
        public string ConstructionPackageName { get; set; }
        public string ConstructionPackageNameKana { get; set; }
        public string ConstructionPackageNameAlias { get; set; }
        public string ConstructionPackageStandardName { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// A text formula, stored without parsing.
        /// </summary>
        public string UnitPriceRoundFormula { get; set; }
        public string Document { get; set; }
        /// <summary>
        /// Neither DateTime can be null. If unset, each holds default(DateTime).
        /// </summary>
        public DateTime UpdateDate { get; set; }
        /// <summary>
        /// A full DateTime, even though only a year and month are named, so the day and time parts
        /// are whatever is stored.
        /// </summary>
        public DateTime StatementYearMonth { get; set; }
        public string Remarks { get; set; }
        public long DisplayOrder { get; set; }
    }
}
