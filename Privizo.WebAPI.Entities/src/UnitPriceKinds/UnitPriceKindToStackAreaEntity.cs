/*
 * Ties one unit price kind, given by district code, year, month and revision, to a stack area
 * version pinned by its own year, month and revision. It also carries the orderer category code
 * and name for that version.
 */
using System;

namespace Privizo.WebAPI.Entities.UnitPriceKinds
{
    public class UnitPriceKindToStackAreaEntity
    {
        public string UnitPriceDistrictCode { get; set; }

        public string UnitPriceYear { get; set; }

        public string UnitPriceMonth { get; set; }

        public Int16 UnitPriceRevision { get; set; }

        public string StackAreaYear { get; set; }

        public string StackAreaMonth { get; set; }

        public Int16 StackAreaRevision { get; set; }

        public string StackAreaOrdererCategoryCode { get; set; }

        public string StackAreaOrdererCategoryName { get; set; }

    }
}
