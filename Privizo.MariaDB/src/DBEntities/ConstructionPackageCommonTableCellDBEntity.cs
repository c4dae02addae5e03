/*
 * One cell of a common table. It is located by year, month, revision, orderer and standard
 * category codes, table code and a cell string. Its value is a string, paired with a short cell
 * type.
 */
using Privizo.MariaDB.DBEntities.Bases;
namespace Privizo.MariaDB.DBEntities
{
    public class ConstructionPackageCommonTableCellDBEntity : CommonColumnDBEntity
    {
        public string ConstructionPackageYear { get; set; }
        public string ConstructionPackageMonth { get; set; }
        public short ConstructionPackageRevision { get; set; }
        public string ConstructionPackageOrdererCategoryCode { get; set; }
        public string ConstructionPackageStandardCategoryCode { get; set; }
        public string CommonTableCode { get; set; }
        /// <summary>
        /// The cell reference is a single string, not separate row and column numbers.
        /// </summary>
        public string CommonTableCell { get; set; }
        public short CommonTableCellType { get; set; }
        /// <summary>
        /// Always a string here, even when the cell holds a number.
        /// </summary>
        public string CommonTableCellValue { get; set; }
    }
}
