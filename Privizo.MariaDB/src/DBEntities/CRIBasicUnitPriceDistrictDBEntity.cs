/*
 * Carries a CRI basic unit price district code and name for one year, month and revision, with a
 * sort position.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class CRIBasicUnitPriceDistrictDBEntity : CommonColumnDBEntity
    {
        public string CRIBasicUnitPriceYear { get; set; }

        public string CRIBasicUnitPriceMonth { get; set; }

        public short CRIBasicUnitPriceRevision { get; set; }

        public string CRIBasicUnitPriceDistrictCode { get; set; }

        public string CRIBasicUnitPriceDistrictName { get; set; }
        /// <summary>
        /// A long; a row that never assigns it keeps 0.
        /// </summary>
        public long DisplayOrder { get; set; }
    }
}
