/*
 * Equal when two rows have the same key: the package version and orderer/standard category, the
 * formula type.
 */
using System.Collections.Generic;

namespace Privizo.SQLite.CodeFirst.DBEntities
{
    /// <summary>
    /// Treats two formula type rows as the same when their six key values match: year, month,
    /// revision, orderer and standard category codes and formula type. Display formula, remarks and
    /// display order are ignored. Strings compare with ==, which is ordinal and case-sensitive.
    /// </summary>
    public sealed class OriginalConstructionPackageFormulaTypeEqualityComparer : IEqualityComparer<OriginalConstructionPackageFormulaTypeDBEntity>
    {
        /// <summary>
        /// A null argument throws NullReferenceException rather than comparing as unequal.
        /// </summary>
        public bool Equals(OriginalConstructionPackageFormulaTypeDBEntity x, OriginalConstructionPackageFormulaTypeDBEntity y)
        {
            return x.ConstructionPackageYear == y.ConstructionPackageYear
                && x.ConstructionPackageMonth == y.ConstructionPackageMonth
                && x.ConstructionPackageRevision == y.ConstructionPackageRevision
                && x.ConstructionPackageOrdererCategoryCode == y.ConstructionPackageOrdererCategoryCode
                && x.ConstructionPackageStandardCategoryCode == y.ConstructionPackageStandardCategoryCode
                && x.FormulaType == y.FormulaType;
        }

        public int GetHashCode(OriginalConstructionPackageFormulaTypeDBEntity obj)
        {
            // The tuple holds exactly the values Equals compares, so rows that are equal always
            // fall into the same hash bucket.
            return (obj.ConstructionPackageYear, obj.ConstructionPackageMonth, obj.ConstructionPackageRevision, obj.ConstructionPackageOrdererCategoryCode, obj.ConstructionPackageStandardCategoryCode, obj.FormulaType).GetHashCode();
        }
    }
}
