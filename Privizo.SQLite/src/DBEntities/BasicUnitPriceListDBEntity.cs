/*
 * Row of a SQLite master or user table (or of a query over one); Dapper maps its columns by name.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
    /// <summary>
    /// Node and ParentNode link rows into a tree, as in BasicUnitPriceHierarchyDBEntity. The
    /// columns of BasicUnitPriceDBEntity and BasicUnitPriceDetailDBEntity sit beside them in the
    /// same row.
    /// </summary>
    public sealed class BasicUnitPriceListDBEntity : BaseDBEntity
    {
        public long Node { get; set; }
        public long ParentNode { get; set; }
        public short ElementType { get; set; }
        public string BasicUnitPriceCode { get; set; }
        public string BasicUnitPriceDisplayCode { get; set; }
        public string BasicUnitPriceName { get; set; }
        public string BasicUnitPriceNameKana { get; set; }
        public string BasicUnitPriceNameAlias { get; set; }
        public string BasicUnitPriceStandardName { get; set; }
        public string BasicUnitPriceAggregateCategoryCode { get; set; }
        public short BasicUnitPriceType { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// UnitPrice and UpdateDate are strings here, unlike the decimal and DateTime in
        /// BasicUnitPriceDetailDBEntity, so both arrive as text.
        /// </summary>
        public string UnitPrice { get; set; }
        public string UpdateDate { get; set; }
        public string Remarks { get; set; }
        public bool IsNotSiteClosingCorrectionTarget { get; set; }
        public long DisplayOrder { get; set; }
    }
}
