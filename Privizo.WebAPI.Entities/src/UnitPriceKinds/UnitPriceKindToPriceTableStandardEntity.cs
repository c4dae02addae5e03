/*
 * Pairs one unit price kind, given by district code, year, month and revision, with a price table
 * standard version. IsDefault marks the pairing and is false when it is not set.
 */
using System;

namespace Privizo.WebAPI.Entities.UnitPriceKinds
{
    public class UnitPriceKindToPriceTableStandardEntity
    {
        public string UnitPriceDistrictCode { get; set; }

        public string UnitPriceYear { get; set; }

        public string UnitPriceMonth { get; set; }

        public Int16 UnitPriceRevision { get; set; }

        public string PriceTableStandardYear { get; set; }

        public string PriceTableStandardMonth { get; set; }

        public Int16 PriceTableStandardRevision { get; set; }

        public Boolean IsDefault { get; set; }
    }
}
