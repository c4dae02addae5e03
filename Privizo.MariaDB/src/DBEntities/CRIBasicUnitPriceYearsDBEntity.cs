/*
 * Holds just the year, month and revision triple that the other CRI basic unit price entities
 * repeat.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class CRIBasicUnitPriceYearsDBEntity : CommonColumnDBEntity
    {
        public string CRIBasicUnitPriceYear { get; set; }

        public string CRIBasicUnitPriceMonth { get; set; }

        public short CRIBasicUnitPriceRevision { get; set; }
    }
}
