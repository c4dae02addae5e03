/*
 * Extension methods on the Entity Framework sets for user-defined price tables and their related
 * rows. They stage additions and edits in the context, and nothing reaches the database until the
 * caller saves the context's changes. Most Insert overloads pass the batch straight to
 * GrossInsert, which adds every value as given. Updates find the stored price table by its code
 * and copy editable fields onto the tracked entity. Hierarchy inserts give each entry the next
 * Node and DisplayOrder within its StandardCategoryCode, and formula inserts add a deduplicated
 * batch only when its first value is not already stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using Privizo.SQLite.CodeFirst.DBEntities;
using Privizo.SQLite.CodeFirst.DBEntities.Bases;

namespace Privizo.Model.OriginalPriceTables
{
    public static class OriginalPriceTableDBExtension
    {
        public static void Insert(
            this DbSet<OriginalPriceTableDBEntity> table,
            IEnumerable<OriginalPriceTableDBEntity> values)
        {
            // Values are added unchanged, with no duplicate or key check.
            GrossInsert(table, values);
        }
        public static void Update(
            this DbSet<OriginalPriceTableDBEntity> table,
            IEnumerable<OriginalPriceTableDBEntity> values)
        {
            // Each value goes through the single-value Update below. A value whose PriceTableCode
            // matches no stored row, or more than one, throws and stops the loop, while values
            // before it stay applied in the context.
            foreach (var e in values)
            {
                table.Update(e);
            }
        }
        public static void Update(
            this DbSet<OriginalPriceTableDBEntity> table,
            OriginalPriceTableDBEntity value)
        {
            // Single queries by PriceTableCode and throws unless exactly one row matches. The
            // returned entity is tracked, so the assignments below are saved with the context.
            var t = table.Single(x => x.PriceTableCode == value.PriceTableCode);

            // Only these seven fields are copied. PriceTableCode is the lookup key and is never
            // changed, and any other column keeps its stored value.
            t.PriceTableDisplayCode = value.PriceTableDisplayCode;
            t.PriceTableName = value.PriceTableName;
            t.PriceTableStandardName = value.PriceTableStandardName;
            t.PriceTableType = value.PriceTableType;
            t.Unit = value.Unit;
            t.QuantitySurveyFormula = value.QuantitySurveyFormula;
            t.Remarks = value.Remarks;
        }

        public static void Insert(
            this DbSet<OriginalPriceTableHierarchyDBEntity> table,
            IEnumerable<OriginalPriceTableHierarchyDBEntity> values)
        {
            // Stored rows are read once and grouped by category. Entries added by the loop below
            // are not part of these groups, so the dictionaries carry the running maxima instead.
            var existedGroupedHierarchies =
                table.GroupBy(x => x.StandardCategoryCode)
                .ToArray();

            // Node and DisplayOrder maxima are kept separately, so each numbering continues from
            // its own highest value within a category.
            var existedMaxNodesDictionary =
                existedGroupedHierarchies
                .Select(x => (x.Key, x.Max(y => y.Node)))
                .ToDictionary(key => key.Key, value => value.Item2);

            var existedMaxDisplayOrdersDictionary =
                existedGroupedHierarchies
                .Select(x => (x.Key, x.Max(y => y.DisplayOrder)))
                .ToDictionary(key => key.Key, value => value.Item2);

            // For example, if category A already holds Nodes up to 3 and DisplayOrders up to 5,
            // two new A entries get Node 4 and 5 and DisplayOrder 6 and 7. A first entry for a new
            // category B gets 1 and 1.
            foreach (var h in values)
            {
                long maxNode;
                long nextNode;
                // Storing the new value back makes the next entry of the same category in this
                // batch follow on from it rather than repeat it.
                if (existedMaxNodesDictionary.TryGetValue(h.StandardCategoryCode, out maxNode)) // 既出
                {
                    nextNode = maxNode + 1L;
                    existedMaxNodesDictionary[h.StandardCategoryCode] = nextNode;
                }
                else // 初出
                {
                    // A category with no stored rows starts numbering at 1, and the added
                    // dictionary entry lets later entries in the batch continue from it.
                    nextNode = 1L;
                    existedMaxNodesDictionary.Add(h.StandardCategoryCode, nextNode);
                }

                long maxDisplayOrder;
                long nextDisplayOrder;
                if (existedMaxDisplayOrdersDictionary.TryGetValue(h.StandardCategoryCode, out maxDisplayOrder)) // 既出
                {
                    nextDisplayOrder = maxDisplayOrder + 1L;
                    existedMaxDisplayOrdersDictionary[h.StandardCategoryCode] = nextDisplayOrder;
                }
                else // 初出
                {
                    nextDisplayOrder = 1L;
                    existedMaxDisplayOrdersDictionary.Add(h.StandardCategoryCode, nextDisplayOrder);
                }

                // Any Node or DisplayOrder already set on the incoming entry is overwritten.
                h.Node = nextNode;
                h.DisplayOrder = nextDisplayOrder;

                table.Add(h);
            }
        }
        
        public static void Insert(
            this DbSet<OriginalPriceTableFixedSurveyUnitPriceDBEntity> table,
            IEnumerable<OriginalPriceTableFixedSurveyUnitPriceDBEntity> values)
        {
            GrossInsert(table, values);
        }
        public static void Insert(
            this DbSet<OriginalUnitPriceTableConstitutionDBEntity> table,
            IEnumerable<OriginalUnitPriceTableConstitutionDBEntity> values)
        {
            GrossInsert(table, values);
        }
        public static void Insert(
            this DbSet<OriginalUnitPriceTableConstitutionQuantityDBEntity> table,
            IEnumerable<OriginalUnitPriceTableConstitutionQuantityDBEntity> values)
        {
            GrossInsert(table, values);
        }
        public static void Insert(
            this DbSet<OriginalUnitPriceTableConstitutionUnitPriceDBEntity> table,
            IEnumerable<OriginalUnitPriceTableConstitutionUnitPriceDBEntity> values)
        {
            GrossInsert(table, values);
        }
        public static void Insert(
            this DbSet<OriginalUnitPriceTableConstitutionPriceDBEntity> table,
            IEnumerable<OriginalUnitPriceTableConstitutionPriceDBEntity> values)
        {
            GrossInsert(table, values);
        }
        public static void Insert(
            this DbSet<OriginalUnitPriceTableConstitutionRateDBEntity> table,
            IEnumerable<OriginalUnitPriceTableConstitutionRateDBEntity> values)
        {
            GrossInsert(table, values);
        }
        public static void Insert(
            this DbSet<OriginalUnitPriceTableConstitutionYearDBEntity> table,
            IEnumerable<OriginalUnitPriceTableConstitutionYearDBEntity> values)
        {
            GrossInsert(table, values);
        }
        public static void Insert(
            this DbSet<OriginalUnitPriceTableSpecialConstitutionDBEntity> table,
            IEnumerable<OriginalUnitPriceTableSpecialConstitutionDBEntity> values)
        {
            GrossInsert(table, values);
        }
        public static void Insert(
            this DbSet<OriginalPriceTableUnitPriceTableConstitutionAggregateDBEntity> table,
            IEnumerable<OriginalPriceTableUnitPriceTableConstitutionAggregateDBEntity> values)
        {
            GrossInsert(table, values);
        }
        public static void Insert(
            this DbSet<OriginalConstructionPackageContitutionRateTableDBEntity> table,
            IEnumerable<OriginalConstructionPackageContitutionRateTableDBEntity> values)
        {
            GrossInsert(table, values);
        }
        public static void Insert(
            this DbSet<OriginalConstructionPackageContitutionRateItemDBEntity> table,
            IEnumerable<OriginalConstructionPackageContitutionRateItemDBEntity> values)
        {
            GrossInsert(table, values);
        }
        public static void Insert(
            this DbSet<OriginalConstructionPackageFormulaAddressDBEntity> table,
            IEnumerable<OriginalConstructionPackageFormulaAddressDBEntity> values)
        {
            GrossInsert(table, values);
        }
        public static void InsertIfNotExist(
            this DbSet<OriginalConstructionPackageFormulaTypeDBEntity> table,
            IEnumerable<OriginalConstructionPackageFormulaTypeDBEntity> values)
        {
            // The comparer decides which formula types count as the same, both when removing
            // duplicates in the batch and when matching stored rows.
            GrossInsertFormulasIfNotExist(table, values, new OriginalConstructionPackageFormulaTypeEqualityComparer());
        }
        public static void InsertIfNotExist(
            this DbSet<OriginalConstructionPackageFormulaDBEntity> table,
            IEnumerable<OriginalConstructionPackageFormulaDBEntity> values)
        {
            // Formulas use the same check as formula types, with the formula comparer.
            GrossInsertFormulasIfNotExist(table, values, new OriginalConstructionPackageFormulaEqualityComparer());
        }

        static IEnumerable<T> GrossInsert<T>(this DbSet<T> table, IEnumerable<T> values)
            where T : BaseDBEntity
        {
            // Returns the entities as AddRange returns them, and the public Insert methods discard
            // this result.
            return table.AddRange(values);
        }

        static IEnumerable<T> GrossInsertFormulasIfNotExist<T>(
            this DbSet<T> table,
            IEnumerable<T> values,
            IEqualityComparer<T> comparer)
            where T : BaseDBEntity
        {
            // An empty batch returns at once, which also keeps First below from throwing.
            if (!values.Any())
            {
                return Enumerable.Empty<T>();
            }

            // All stored rows are loaded and compared in memory, because the comparer runs as C#
            // code and not as a database query.
            var existedValues = table.ToArray();
            // Duplicates within the batch are removed first, keeping the first value of each
            // group.
            var singles = values.Distinct(comparer).ToArray();
            var first = singles.First();
            // Only the first distinct value is checked against stored rows. If it matches, the
            // whole batch is skipped and nothing is added; otherwise every distinct value is
            // added.
            var isExisted = existedValues.FirstOrDefault(x => comparer.Equals(x, first)) != null;
            if (isExisted)
            {
                return Enumerable.Empty<T>();
            }
            return table.GrossInsert(singles);
        }

        static IEnumerable<T> GrossDelete<T>(
            this DbSet<T> table,
            Predicate<T> isDeleteTarget)
            where T : BaseDBEntity
        {
            // Every row is loaded and the predicate runs in memory, so any C# condition can select
            // the rows. The matching rows are marked for removal and deleted when the context is
            // saved.
            return table.RemoveRange(
                table.ToArray()
                    .Where(x => isDeleteTarget.Invoke(x)));
        }
    }
}
