/*
 * Equal when two rows have the same key: the package version and orderer/standard category, the
 * formula type and the formula sequence.
 */
using System.Collections.Generic;

namespace Privizo.SQLite.CodeFirst.DBEntities
{
    /// <summary>
    /// Lets hash-based collections and LINQ set operations such as Distinct treat two formula rows
    /// as the same when all seven key values match. Formula, RoundFormula and RoundInheritedType
    /// play no part in the comparison. Strings are compared with ==, which is ordinal and
    /// case-sensitive.
    /// </summary>
    public sealed class OriginalConstructionPackageFormulaEqualityComparer : IEqualityComparer<OriginalConstructionPackageFormulaDBEntity>
    {
        /// <summary>
        /// Neither argument is checked for null, so passing a null row throws
        /// NullReferenceException instead of returning false.
        /// </summary>
        public bool Equals(OriginalConstructionPackageFormulaDBEntity x, OriginalConstructionPackageFormulaDBEntity y)
        {
            return x.ConstructionPackageYear == y.ConstructionPackageYear
                && x.ConstructionPackageMonth == y.ConstructionPackageMonth
                && x.ConstructionPackageRevision == y.ConstructionPackageRevision
                && x.ConstructionPackageOrdererCategoryCode == y.ConstructionPackageOrdererCategoryCode
                && x.ConstructionPackageStandardCategoryCode == y.ConstructionPackageStandardCategoryCode
                && x.FormulaType == y.FormulaType
                && x.FormulaSequence == y.FormulaSequence;
        }

        public int GetHashCode(OriginalConstructionPackageFormulaDBEntity obj)
        {
            // Hashes a value tuple of the same seven values that Equals compares, so equal rows
            // always get equal hash codes. Null key strings inside a row hash without throwing.
            return (obj.ConstructionPackageYear, obj.ConstructionPackageMonth, obj.ConstructionPackageRevision, obj.ConstructionPackageOrdererCategoryCode, obj.ConstructionPackageStandardCategoryCode, obj.FormulaType, obj.FormulaSequence).GetHashCode();
        }
    }
}
