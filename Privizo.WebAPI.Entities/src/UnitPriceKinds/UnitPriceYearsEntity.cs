/*
 * Names one unit price version by its district code, string year, string month and Int16 revision.
 */
using System;

namespace Privizo.WebAPI.Entities.UnitPriceKinds
{
    public class UnitPriceYearsEntity : CommonColumnEntity
    {
        public string UnitPriceDistrictCode { get; set; }

        public string UnitPriceYear { get; set; }

        public string UnitPriceMonth { get; set; }

        public Int16 UnitPriceRevision { get; set; }
    }
}
