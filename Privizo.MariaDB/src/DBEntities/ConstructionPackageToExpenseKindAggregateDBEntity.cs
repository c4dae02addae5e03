/*
 * Links a construction package, by its six construction package fields, to an expense kind
 * aggregate code with a short default setting; it derives from BaseDBEntity rather than
 * CommonColumnDBEntity.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class ConstructionPackageToExpenseKindAggregateDBEntity : BaseDBEntity
    {
        public string ConstructionPackageYear { get; set; }

        public string ConstructionPackageMonth { get; set; }

        public short ConstructionPackageRevision { get; set; }

        public string ConstructionPackageOrdererCategoryCode { get; set; }

        public string ConstructionPackageStandardCategoryCode { get; set; }

        public string ConstructionPackageCode { get; set; }

        public string ExpenseKindAggregateCode { get; set; }
        public short DefaultSetting { get; set; }
    }
}
