/*
 * Names a construction package standard category under a year, month, revision and orderer
 * category code, with a long display position.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class ConstructionPackageStandardCategoryDBEntity : CommonColumnDBEntity
    {
        public string ConstructionPackageYear { get; set; }

        public string ConstructionPackageMonth { get; set; }

        public short ConstructionPackageRevision { get; set; }

        public string ConstructionPackageOrdererCategoryCode { get; set; }

        public string ConstructionPackageStandardCategoryCode { get; set; }

        public string ConstructionPackageStandardCategoryName { get; set; }
        /// <summary>
        /// Left at 0 when not set, so unassigned rows share the same position.
        /// </summary>
        public long DisplayOrder { get; set; }
    }
}
