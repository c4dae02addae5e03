/*
 * Holds the construction package year, month and revision triple on its own; month is a string, so
 * "1" and "01" are different values.
 */
using Privizo.MariaDB.DBEntities.Bases;

namespace Privizo.MariaDB.DBEntities
{
    public class ConstructionPackageYearsDBEntity : CommonColumnDBEntity
    {
        public string ConstructionPackageYear { get; set; }

        public string ConstructionPackageMonth { get; set; }

        public short ConstructionPackageRevision { get; set; }
    }
}
