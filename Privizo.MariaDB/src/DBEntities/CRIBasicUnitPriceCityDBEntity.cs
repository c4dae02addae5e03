/*
 * Carries a CRI basic unit price city, its code and name, filed under a year, month, revision and
 * district code.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class CRIBasicUnitPriceCityDBEntity : CommonColumnDBEntity
    {
        public string CRIBasicUnitPriceYear { get; set; }

        public string CRIBasicUnitPriceMonth { get; set; }

        public short CRIBasicUnitPriceRevision { get; set; }

        public string CRIBasicUnitPriceDistrictCode { get; set; }

        public string CRICityCode { get; set; }

        public string CRICityName { get; set; }
    }
}
