/*
 * Row of M_OriginalConstructionPackageFormulaTypes in a user store (Entity Framework).
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Privizo.SQLite.CodeFirst.DBEntities.Bases;
using Privizo.SQLite.DBEntities;

namespace Privizo.SQLite.CodeFirst.DBEntities
{
    /// <summary>
    /// Maps one row of M_OriginalConstructionPackageFormulaTypes. Its key is the formula rows' key
    /// without FormulaSequence: package year, month, revision, orderer category, standard category
    /// and formula type. OriginalConstructionPackageFormulaTypeEqualityComparer compares rows by
    /// these six values. ToFormulaTypeDBEntity gives the row as a package formula type entity.
    /// </summary>
    [Table("M_OriginalConstructionPackageFormulaTypes")]
    public class OriginalConstructionPackageFormulaTypeDBEntity : BaseDBEntity
    {
        [Key]
        [Column(Order = 0)]
        public string ConstructionPackageYear { get; set; }

        [Key]
        [Column(Order = 1)]
        public string ConstructionPackageMonth { get; set; }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Column(Order = 2)]
        public short ConstructionPackageRevision { get; set; }

        [Key]
        [Column(Order = 3)]
        public string ConstructionPackageOrdererCategoryCode { get; set; }

        [Key]
        [Column(Order = 4)]
        public string ConstructionPackageStandardCategoryCode { get; set; }

        /// <summary>
        /// Being the last key column, there is one row per formula type within a package version
        /// and category pair, while formula rows add a sequence beneath it.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Column(Order = 5)]
        public long FormulaType { get; set; }

        public string DisplayFormula { get; set; }

        public string Remarks { get; set; }

        public long DisplayOrder { get; set; }

        public ConstructionPackageFormulaTypeDBEntity ToFormulaTypeDBEntity()
        {
            // Keeps only the formula type, display formula, remarks and display order; the version
            // and category keys are not carried over. FormulaType narrows from long to short here
            // as in the formula row conversion.
            return new ConstructionPackageFormulaTypeDBEntity { FormulaType = (short)this.FormulaType, DisplayFormula = this.DisplayFormula, Remarks = this.Remarks, DisplayOrder = this.DisplayOrder };
        }
    }
}
