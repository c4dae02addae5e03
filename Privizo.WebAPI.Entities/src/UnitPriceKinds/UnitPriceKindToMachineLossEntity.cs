/*
 * Links one unit price kind, keyed by district code, year, month and revision, to a machine loss
 * version pinned by its own year, month and revision, with that version's category code and name.
 */
using System;

namespace Privizo.WebAPI.Entities.UnitPriceKinds
{
    public class UnitPriceKindToMachineLossEntity
    {
        public string UnitPriceDistrictCode { get; set; }

        public string UnitPriceYear { get; set; }

        public string UnitPriceMonth { get; set; }

        public Int16 UnitPriceRevision { get; set; }

        public string MachineLossYear { get; set; }

        public string MachineLossMonth { get; set; }

        public Int16 MachineLossRevision { get; set; }

        public string MachineLossCategoryCode { get; set; }

        public string MachineLossCategoryName { get; set; }
    }

}
