/*
 * Holds only the ERA basic unit price year, month and revision that the district entity repeats.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class ERABasicUnitPriceYearsDBEntity : CommonColumnDBEntity
    {
        public string ERABasicUnitPriceYear { get; set; }

        public string ERABasicUnitPriceMonth { get; set; }

        public short ERABasicUnitPriceRevision { get; set; }
    }
}
