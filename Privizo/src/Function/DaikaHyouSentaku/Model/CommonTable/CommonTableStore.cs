/*
 * Caches common-table variables per standard category, keeping one list for each of three
 * price-table kinds. The public GetVariables dispatches on the runtime type of the selection
 * entity. Each typed overload builds the primary key and a loader, and the private GetVariables
 * searches the kind's list on all five key parts. It returns the cached Variables on a hit, or
 * builds a PriceTableCommonTable from the loader and appends it. A loader opens its database only
 * when the entity's StackType matches its kind, and Clear empties all caches so the next call
 * loads again.
 */
using Privizo.Core.StackData;
using Privizo.Entities;
using Privizo.Elements;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.DaikaHyouSentaku.Model.CommonTable
{
    public class CommonTableStore
    {
        /// <summary>
        /// Separate lists keep identical keys of different kinds apart.
        /// </summary>
        private List<PriceTableCommonTable> YardstickCommonTables { get; } = new List<PriceTableCommonTable>();
        private List<PriceTableCommonTable> MachineOperationCommonTables { get; } = new List<PriceTableCommonTable>();
        private List<PriceTableCommonTable> ConstructionPackageCommonTables { get; } = new List<PriceTableCommonTable>();

        public CommonTableStore()
        {
        }

        public void Clear()
        {
            YardstickCommonTables.Clear();
            MachineOperationCommonTables.Clear();
            ConstructionPackageCommonTables.Clear();
        }

        public IEnumerable<VariableEntity> GetVariables(PriceTablePriceTableSelectionEntity priceTable)
        {
            // Only these three subtypes are handled; any other subtype, and also null (type
            // patterns never match null), falls to the default branch and throws
            // NotSupportedException.
            switch (priceTable)
            {
                case YardstickPriceTableSelectionEntity yardstick:
                    return GetVariables(yardstick);
                case MachineOperationPriceTableSelectionEntity machineOperation:
                    return GetVariables(machineOperation);
                case ConstructionPackagePriceTableSelectionEntity constructionPackage:
                    return GetVariables(constructionPackage);
                default:
                    throw new NotSupportedException();
            }
        }

        public IEnumerable<VariableEntity> GetVariables(YardstickPriceTableSelectionEntity yardstick)
        {
            var key = yardstick.GetPrimaryKey();

            return GetVariables(key, YardstickCommonTables, () =>
            {
                // When StackType differs, the empty result is still cached under this key, so
                // later calls with the same key get no variables until Clear.
                if (yardstick.StackType.Value == StackType.Yardstick)
                {
                    using (var database = new YardstickCommonTableCellDBLibrary(key.Year, key.Month, key.Revision, key.OrdererCategoryCode, key.StandardCategoryCode))
                    {
                        // Each row is turned into the common PriceTableCommonTableCell shape, so
                        // all three kinds feed one PriceTableCommonTable constructor.
                        return database.Select().Select(x => new PriceTableCommonTableCell(x));
                    }
                }
                else
                {
                    return Enumerable.Empty<PriceTableCommonTableCell>();
                }
            });
        }

        public IEnumerable<VariableEntity> GetVariables(MachineOperationPriceTableSelectionEntity machineOperation)
        {
            var key = machineOperation.GetPrimaryKey();

            return GetVariables(key, MachineOperationCommonTables, () =>
            {
                if (machineOperation.StackType.Value == StackType.MachineOperation)
                {
                    using (var database = new MachineOperationCommonTableCellDBLibrary(key.Year, key.Month, key.Revision, key.OrdererCategoryCode, key.StandardCategoryCode))
                    {
                        return database.Select().Select(x => new PriceTableCommonTableCell(x));
                    }
                }
                else
                {
                    return Enumerable.Empty<PriceTableCommonTableCell>();
                }
            });
        }

        public IEnumerable<VariableEntity> GetVariables(ConstructionPackagePriceTableSelectionEntity constructionPackage)
        {
            var key = constructionPackage.GetPrimaryKey();

            return GetVariables(key, ConstructionPackageCommonTables, () =>
            {
                if (constructionPackage.StackType.Value == StackType.ConstructionPackage)
                {
                    using (var database = new ConstructionPackageCommonTableCellDBLibrary(key.Year, key.Month, key.Revision, key.OrdererCategoryCode, key.StandardCategoryCode))
                    {
                        return database.Select().Select(x => new PriceTableCommonTableCell(x));
                    }
                }
                else
                {
                    return Enumerable.Empty<PriceTableCommonTableCell>();
                }
            });
        }

        private IEnumerable<VariableEntity> GetVariables(PriceTablePrimaryKeyEntity key, List<PriceTableCommonTable> targetList, Func<IEnumerable<PriceTableCommonTableCell>> getCommonTableCells)
        {
            // SingleOrDefault would throw if two entries matched. Entries are added only after a
            // miss, so each key appears at most once in a list.
            var commonTable = targetList.SingleOrDefault(x => key.Year == x.StandardCategory.Year
                                                        && key.Month == x.StandardCategory.Month
                                                        && key.Revision == x.StandardCategory.Revision
                                                        && key.OrdererCategoryCode == x.StandardCategory.OrdererCategoryCode
                                                        && key.StandardCategoryCode == x.StandardCategory.StandardCategoryCode);

            if (commonTable != null)
            {
                return commonTable.Variables;
            }
            else
            {   // キャッシュがない場合
                // The loader runs only on a cache miss. The constructor builds the variables at
                // once, so the cached entry holds the finished variables.
                var t = new PriceTableCommonTable(key.Year, key.Month, key.Revision, key.OrdererCategoryCode, key.StandardCategoryCode, getCommonTableCells());
                targetList.Add(t);
                return t.Variables;
            }
        }
    }
}
