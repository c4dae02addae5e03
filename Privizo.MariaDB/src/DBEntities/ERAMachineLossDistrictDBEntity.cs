/*
 * Carries an ERA machine loss district code and name for one year, month and revision, with a long
 * display order.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class ERAMachineLossDistrictDBEntity : CommonColumnDBEntity
    {
        public string ERAMachineLossYear { get; set; }

        public string ERAMachineLossMonth { get; set; }

        public short ERAMachineLossRevision { get; set; }

        public string ERAMachineLossDistrictCode { get; set; }

        public string ERAMachineLossDistrictName { get; set; }
        public long DisplayOrder { get; set; }
    }
}
