/*
 * Names one standard category within a price table version. It is keyed by year, month, revision
 * and both the orderer category code and the standard category code, and has an Int64 display
 * order.
 */
using System;

namespace Privizo.WebAPI.Entities.PriceTables
{
    public class PriceTableStandardCategoryEntity : CommonColumnEntity
    {
        public string PriceTableYear { get; set; }

        public string PriceTableMonth { get; set; }

        public Int16 PriceTableRevision { get; set; }

        public string PriceTableOrdererCategoryCode { get; set; }

        public string PriceTableStandardCategoryCode { get; set; }

        public string PriceTableStandardCategoryName { get; set; }

        public Int64 DisplayOrder { get; set; }
    }
}
