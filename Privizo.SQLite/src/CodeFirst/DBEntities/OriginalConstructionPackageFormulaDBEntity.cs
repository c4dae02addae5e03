/*
 * Row of M_OriginalConstructionPackageFormulas in a user store (Entity Framework).
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Privizo.SQLite.CodeFirst.DBEntities.Bases;
using Privizo.SQLite.DBEntities;

namespace Privizo.SQLite.CodeFirst.DBEntities
{
    /// <summary>
    /// Maps one row of M_OriginalConstructionPackageFormulas under a seven-part composite key, in
    /// Column Order 0 to 6: package year, month, revision, orderer category, standard category,
    /// formula type and formula sequence. OriginalConstructionPackageFormulaEqualityComparer
    /// compares rows by exactly these seven values. ToFormulaDBEntity gives the row as a package
    /// formula entity.
    /// </summary>
    [Table("M_OriginalConstructionPackageFormulas")]
    public class OriginalConstructionPackageFormulaDBEntity : BaseDBEntity
    {
        [Key]
        [Column(Order = 0)]
        public string ConstructionPackageYear { get; set; }

        [Key]
        [Column(Order = 1)]
        public string ConstructionPackageMonth { get; set; }

        /// <summary>
        /// DatabaseGeneratedOption.None stops Entity Framework from treating this numeric key
        /// column as store-generated, so the value set in code is the value saved. FormulaType and
        /// FormulaSequence carry the same setting for the same reason.
        /// </summary>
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

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Column(Order = 5)]
        public long FormulaType { get; set; }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Column(Order = 6)]
        public long FormulaSequence { get; set; }

        public string Formula { get; set; }

        public string RoundFormula { get; set; }

        public string RoundInheritedType { get; set; }

        public ConstructionPackageFormulaDBEntity ToFormulaDBEntity()
        {
            // Only the formula type, sequence and formula texts are carried over; the five
            // package-version and category key values are dropped. FormulaType narrows from long
            // to short. Without overflow checking a value outside the short range wraps, so 32768
            // becomes -32768; with overflow checking on, the cast throws instead.
            return new ConstructionPackageFormulaDBEntity { FormulaType = (short)this.FormulaType, FormulaSequence = this.FormulaSequence, Formula = this.Formula, RoundInheritedType = this.RoundInheritedType, RoundFormula = this.RoundFormula };
        }
    }
}
