/*
 * Binds a price table version and orderer category to a yardstick version and to a construction
 * package version. Each of these versions is pinned by its own string year, string month and Int16
 * revision.
 */
using System;

namespace Privizo.WebAPI.Entities.PriceTables
{
    public class PriceTableKindEntity : CommonColumnEntity
    {
        public string PriceTableYear { get; set; }

        public string PriceTableMonth { get; set; }

        public Int16 PriceTableRevision { get; set; }

        public string PriceTableOrdererCategoryCode { get; set; }

        public string YardstickYear { get; set; }

        public string YardstickMonth { get; set; }

        public Int16 YardstickRevision { get; set; }

        public string ConstructionPackageYear { get; set; }

        public string ConstructionPackageMonth { get; set; }

        public Int16 ConstructionPackageRevision { get; set; }
    }
}
