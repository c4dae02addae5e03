/*
 * Links one unit price kind, given by district code, year, month and revision, to a price table
 * version and to the price table standard version it belongs to. Each version is pinned by its own
 * string year, string month and Int16 revision. The row also carries the orderer category code and
 * name, and an Int64 display order.
 */
using System;

namespace Privizo.WebAPI.Entities.UnitPriceKinds
{
    public class UnitPriceKindToPriceTableEntity
    {
        public string UnitPriceDistrictCode { get; set; }

        public string UnitPriceYear { get; set; }

        public string UnitPriceMonth { get; set; }

        public Int16 UnitPriceRevision { get; set; }

        public string PriceTableStandardYear { get; set; }

        public string PriceTableStandardMonth { get; set; }

        public Int16 PriceTableStandardRevision { get; set; }

        public string PriceTableYear { get; set; }

        public string PriceTableMonth { get; set; }

        public Int16 PriceTableRevision { get; set; }

        public string PriceTableOrdererCategoryCode { get; set; }

        public string PriceTableOrdererCategoryName { get; set; }

        public Int64 DisplayOrder { get; set; }
    }
}
