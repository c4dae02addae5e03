/*
 * Remarks line for a common table. Several rows can share one table code, and each is numbered by
 * a short sequence.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public class ConstructionPackageCommonTableRemarksDBEntity : CommonColumnDBEntity
    {
        public string ConstructionPackageYear { get; set; }
        public string ConstructionPackageMonth { get; set; }
        public short ConstructionPackageRevision { get; set; }
        public string ConstructionPackageOrdererCategoryCode { get; set; }
        public string ConstructionPackageStandardCategoryCode { get; set; }
        public string CommonTableCode { get; set; }
        /// <summary>
        /// A short, so one table can number its remarks up to 32767.
        /// </summary>
        public short CommonTableRemarksSequence { get; set; }
        public string Remarks { get; set; }
    }
}
