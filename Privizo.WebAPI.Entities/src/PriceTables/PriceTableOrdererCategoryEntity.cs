/*
 * Names one orderer category within a price table version, given by year, month and revision, with
 * an Int64 display order.
 */
using System;

namespace Privizo.WebAPI.Entities.PriceTables
{
    public class PriceTableOrdererCategoryEntity : CommonColumnEntity
    {
        public string PriceTableYear { get; set; }

        public string PriceTableMonth { get; set; }

        public Int16 PriceTableRevision { get; set; }

        public string PriceTableOrdererCategoryCode { get; set; }

        public string PriceTableOrdererCategoryName { get; set; }

        public Int64 DisplayOrder { get; set; }
    }
}
