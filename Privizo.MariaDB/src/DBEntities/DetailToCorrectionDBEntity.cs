/*
 * Links a correction code under a correction year, month and revision to a short default setting
 * and a string value; it derives from BaseDBEntity.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class DetailToCorrectionDBEntity : BaseDBEntity
    {
        public string CorrectionYear { get; set; }

        public string CorrectionMonth { get; set; }

        public short CorrectionRevision { get; set; }

        public string CorrectionCode { get; set; }
        public short DefaultSetting { get; set; }
        public string DefaultSettingValue { get; set; }
    }
}
