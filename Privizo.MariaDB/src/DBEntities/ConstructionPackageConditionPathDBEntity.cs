/*
 * Condition path row of a construction package. It places a condition code and item code at a
 * constitution sequence and a condition sequence.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public class ConstructionPackageConditionPathDBEntity : CommonColumnDBEntity
    {
        public string ConstructionPackageYear { get; set; }
        public string ConstructionPackageMonth { get; set; }
        public short ConstructionPackageRevision { get; set; }
        public string ConstructionPackageOrdererCategoryCode { get; set; }
        public string ConstructionPackageStandardCategoryCode { get; set; }
        public string ConstructionPackageCode { get; set; }
        /// <summary>
        /// Both sequences are longs. Each constitution sequence can have many condition sequences
        /// under it.
        /// </summary>
        public long ConstitutionSequence { get; set; }
        public long ConditionSequence { get; set; }
        public string ConditionCode { get; set; }
        public string ConditionItemCode { get; set; }
    }
}
