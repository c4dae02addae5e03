/*
 * Carries a CRI unit code and name within one district code under a CRI basic unit price year,
 * month and revision.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class CRIBasicUnitPriceUnitDBEntity : CommonColumnDBEntity
    {
        public string CRIBasicUnitPriceYear { get; set; }

        public string CRIBasicUnitPriceMonth { get; set; }

        public short CRIBasicUnitPriceRevision { get; set; }

        public string CRIBasicUnitPriceDistrictCode { get; set; }

        public string CRIUnitCode { get; set; }

        public string CRIUnitName { get; set; }
    }
}
