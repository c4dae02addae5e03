/*
 * Detail row for one sequence of a basic unit price. It holds the unit, a decimal price, type
 * codes as shorts, a flag, document and remarks text, and its own UpdateDate.
 */
using Privizo.MariaDB.DBEntities.Bases;
using System;
namespace Privizo.MariaDB.DBEntities
{
    public sealed class BasicUnitPriceDetailDBEntity : CommonColumnDBEntity
    {
        public string BasicUnitPriceYear { get; set; }
        public string BasicUnitPriceMonth { get; set; }
        public short BasicUnitPriceRevision { get; set; }
        public string BasicUnitPriceCategoryCode { get; set; }
        public string BasicUnitPriceCode { get; set; }
        public short BasicUnitPriceSequence { get; set; }
        public short BasicUnitPriceType { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// Decimal, while SelectionUnitPrice below is a string, so only this field is numeric here.
        /// </summary>
        public decimal UnitPrice { get; set; }
        public short UnitPriceType { get; set; }
        /// <summary>
        /// A bool that defaults to false until a value is set.
        /// </summary>
        public bool IsNotSiteClosingCorrectionTarget { get; set; }
        public string Document { get; set; }
        public string SelectionUnitPrice { get; set; }
        /// <summary>
        /// A DateTime cannot be null, so an unset value is default(DateTime) rather than empty.
        /// </summary>
        public DateTime UpdateDate { get; set; }
        public string Remarks { get; set; }
    }
}
