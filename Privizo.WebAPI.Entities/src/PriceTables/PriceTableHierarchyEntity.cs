/*
 * One row of a price table hierarchy for a given version, orderer category and standard category.
 * Each row is placed by an Int64 Node and ParentNode and ordered by DisplayOrder. It carries an
 * Int16 ElementType, a category code and name, and a price table code.
 */
using System;

namespace Privizo.WebAPI.Entities.PriceTables
{
    public class PriceTableHierarchyEntity : CommonColumnEntity
    {
        public string PriceTableYear { get; set; }

        public string PriceTableMonth { get; set; }

        public Int16 PriceTableRevision { get; set; }

        public string PriceTableOrdererCategoryCode { get; set; }

        public string PriceTableStandardCategoryCode { get; set; }

        public Int64 Node { get; set; }

        public Int64 ParentNode { get; set; }

        public Int16 ElementType { get; set; }

        public string CategoryCode { get; set; }

        public string CategoryName { get; set; }

        public string PriceTableCode { get; set; }

        public Int64 DisplayOrder { get; set; }
    }
}
