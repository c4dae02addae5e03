/*
 * Carries an ERA basic unit price district code and name for one year, month and revision, with a
 * long display order.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class ERABasicUnitPriceDistrictDBEntity : CommonColumnDBEntity
    {
        public string ERABasicUnitPriceYear { get; set; }

        public string ERABasicUnitPriceMonth { get; set; }

        public short ERABasicUnitPriceRevision { get; set; }

        public string ERABasicUnitPriceDistrictCode { get; set; }

        public string ERABasicUnitPriceDistrictName { get; set; }
        public long DisplayOrder { get; set; }
    }
}
