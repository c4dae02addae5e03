/*
 * Holds only the ERA machine loss year, month and revision that the district entity repeats.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class ERAMachineLossYearsDBEntity : CommonColumnDBEntity
    {
        public string ERAMachineLossYear { get; set; }

        public string ERAMachineLossMonth { get; set; }

        public short ERAMachineLossRevision { get; set; }
    }
}
