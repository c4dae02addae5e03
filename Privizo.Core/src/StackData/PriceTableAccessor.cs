/*
 * Serves one construction's price tables out of the static PriceTableDataStore, always passing the
 * construction the accessor currently holds. Hierarchy groups carry the category tree of each
 * standard category, and their items link to price table entries by element type and code. Entries
 * are resolved in GetPriceTableData by trying the exact standard category first, then groups that
 * share the orderer, then all other groups. The listing, search and output methods all build
 * PriceTableHeaderEntity objects through GetPriceTable. Calling ChangeUnitPriceKind switches every
 * later store call to the new construction, and the store is rebuilt only when Create or Recreate
 * is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.Types;

namespace Privizo.Core.StackData
{
    public class PriceTableAccessor
    {
        
        #region コンストラクタ

        /// <summary>
        /// The construction that every store call is keyed by; the constructor and
        /// ChangeUnitPriceKind reject null, so it is never null.
        /// </summary>
        private ConstructionEntity Construction { get; set; }

        internal PriceTableAccessor(ConstructionEntity construction)
        {
            Construction = construction ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// Only swaps the construction reference; the store's data is not rebuilt, so Create or
        /// Recreate is needed if the tables for the new construction must be loaded.
        /// </summary>
        public void ChangeUnitPriceKind(ConstructionEntity construction)
        {
            Construction = construction ?? throw new ArgumentNullException();
        }

        #endregion

        #region データストア操作

        /// <summary>
        /// These three calls act on the static store, so their effect is shared with every accessor
        /// instance, not only this one.
        /// </summary>
        public void Reset()
        {
            PriceTableDataStore.Reset();
        }

        public void Create()
        {
            PriceTableDataStore.Create(this.Construction);
        }

        public void Recreate()
        {
            PriceTableDataStore.Recreate(this.Construction);
        }
        
        #endregion
        
        #region 公開インスタンスメソッド

        public IEnumerable<PriceTableHierarchyGroupEntity> GetPriceTableHierarchyGroups(PriceTableStandardEntity standard)
        {
            return PriceTableDataStore.GetPriceTableHierarchyGroups(Construction, standard);
        }

        /// <summary>
        /// Unlike GetPriceTableHierarchyGroups, this is not filtered by a pricing standard, so
        /// lookups built on it can see groups of every standard in the construction.
        /// </summary>
        private IEnumerable<PriceTableHierarchyGroupEntity> GetAllPriceTableHierarchyGroups()
        {
            return PriceTableDataStore.GetAllPriceTableHierarchyGroups(Construction);
        }

        /// <summary>
        /// Each of these properties queries the store again on every read; nothing is cached here.
        /// </summary>
        public IEnumerable<PriceTableGroupEntity> OriginalYardstickGroups => PriceTableDataStore.GetOriginalYardstickGroups(Construction);
        public IEnumerable<PriceTableGroupEntity> OriginalMachineOperationGroups => PriceTableDataStore.GetOriginalMachineOperation(Construction);
        public IEnumerable<PriceTableGroupEntity> OriginalConstructionPackageGroups => PriceTableDataStore.GetOriginalConstructionPackageGroups(Construction);

        public IEnumerable<PriceTableGroupEntity> GetOlderYardstickGroups(PriceTableStandardEntity priceTableStandard)
        {
            return PriceTableDataStore.GetOlderYardstickGroups(Construction, priceTableStandard);
        }

        public IEnumerable<PriceTableGroupEntity> GetOlderMachineOperationGroups(PriceTableStandardEntity priceTableStandard)
        {
            return PriceTableDataStore.GetOlderMachineOperationGroups(Construction, priceTableStandard);
        }

        public IEnumerable<PriceTableGroupEntity> GetOlderConstructionPackageGroups(PriceTableStandardEntity priceTableStandard)
        {
            return PriceTableDataStore.GetOlderConstructionPackageGroups(Construction, priceTableStandard);
        }

        /// <summary>
        /// The three primary-key lookups differ only in which older-edition group set they search;
        /// all of them fall back across editions through GetPriceTableData.
        /// </summary>
        public PriceTablePrimaryKeyEntity GetYardstickPrimaryKey(PriceTableStandardEntity priceTableStandard, StandardCategoryEntity derivedStandardCategory, string yardstickCode)
        {
            return CommonGetPriceTablePrimaryKey(GetOlderYardstickGroups(priceTableStandard), derivedStandardCategory, yardstickCode);
        }

        public PriceTablePrimaryKeyEntity GetMachineOperationPrimaryKey(PriceTableStandardEntity priceTableStandard, StandardCategoryEntity derivedStandardCategory, string machineOperationCode)
        {
            return CommonGetPriceTablePrimaryKey(GetOlderMachineOperationGroups(priceTableStandard), derivedStandardCategory, machineOperationCode);
        }

        public PriceTablePrimaryKeyEntity GetConstructionPackagePrimaryKey(PriceTableStandardEntity priceTableStandard, StandardCategoryEntity derivedStandardCategory, string constructionPackageCode)
        {
            return CommonGetPriceTablePrimaryKey(GetOlderConstructionPackageGroups(priceTableStandard), derivedStandardCategory, constructionPackageCode);
        }

        /// <summary>
        /// Builds the key from the header fields of whichever group the fallback search hit, so the
        /// returned year, month and revision can belong to an older edition than the one asked for.
        /// The predicate casts each item to PriceTableInformationEntity, and an item of another
        /// type would throw an InvalidCastException. Returns null when no group holds the code.
        /// </summary>
        private static PriceTablePrimaryKeyEntity CommonGetPriceTablePrimaryKey(IEnumerable<PriceTableGroupEntity> groups, StandardCategoryEntity standard, string priceTableCode)
        {
            var data = GetPriceTableData(groups, standard, x => ((PriceTableInformationEntity) x).Code == priceTableCode);
            if (data.HasValue)
            {
                return new PriceTablePrimaryKeyEntity(data.Value.Item1.Year, data.Value.Item1.Month, data.Value.Item1.Revision, data.Value.Item1.OrdererCategoryCode, data.Value.Item1.StandardCategoryCode, priceTableCode);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Each orderer appears once per distinct year, month, revision and orderer code, because
        /// value tuples compare component by component. An empty standard returns an empty
        /// sequence, and the array keeps later enumerations from querying the store again.
        /// </summary>
        public IEnumerable<OrdererCategoryEntity> GetOrderers(PriceTableStandardEntity standard)
        {
            var items = GetPriceTableHierarchyGroups(standard);
            if (!items.Any())
            {
                return Enumerable.Empty<OrdererCategoryEntity>();
            }
            else
            {
                var datas = items.Select(x => (x.Year, x.Month, x.Revision, x.OrdererCategoryCode)).Distinct();
                return datas.Select(x => new OrdererCategoryEntity(x.Year, x.Month, x.Revision, x.OrdererCategoryCode)).ToArray();
            }
        }

        public string GetOrdererName(OrdererCategoryEntity orderer)
        {
            // Searches groups of every standard and takes the first match; an unknown orderer
            // yields an empty string rather than null.
            var group = GetAllPriceTableHierarchyGroups().FirstOrDefault(x => x.Year == orderer.Year && x.Month == orderer.Month && x.Revision == orderer.Revision && x.OrdererCategoryCode == orderer.OrdererCategoryCode);
            return group == null ? string.Empty : group.OrdererCategoryName;
        }

        /// <summary>
        /// Lists the standard categories of one orderer edition, sorted by display order and made
        /// distinct on their key, name and child flag. The seventh tuple item is true when the
        /// group's hierarchy contains at least one Category element, which tells the caller whether
        /// the category has a tree to open.
        /// </summary>
        public IEnumerable<StandardCategoryExtendedEntity> GetExtendedStandardCategories(OrdererCategoryEntity orderer)
        {
            IEnumerable<PriceTableHierarchyGroupEntity> items = GetAllPriceTableHierarchyGroups();
            if (!items.Any())
            {
                return Enumerable.Empty<StandardCategoryExtendedEntity>();
            }
            else
            {
                var datas = items.Where(x => x.Year == orderer.Year && x.Month == orderer.Month && x.Revision == orderer.Revision && x.OrdererCategoryCode == orderer.OrdererCategoryCode)
                                 .OrderBy(x => x.StandardCategoryDisplayOrder)
                                 .Select(x => (x.Year, x.Month, x.Revision, x.OrdererCategoryCode, x.StandardCategoryCode, x.StandardCategoryName, x.HierarchyItems.Any(y => y.ElementType == PriceTableElementType.Category)))
                                 .Distinct();
                return datas.Select(x => new StandardCategoryExtendedEntity(x.Year, x.Month, x.Revision, x.OrdererCategoryCode, x.StandardCategoryCode, x.StandardCategoryName, x.Item7)).ToArray();
            }
        }

        /// <summary>
        /// Finds where a price table code sits in the category tree and returns its group together
        /// with the path from the top node down to that entry. An unsupported stack type throws
        /// NotSupportedException, and a code that is not found returns a null group with an empty
        /// path.
        /// </summary>
        public (PriceTableHierarchyGroupEntity, IEnumerable<PriceTableHierarchyInformationEntity>) GetGroupAndUpperHierarchies(PriceTableStandardEntity standard, StackType stackType, string priceTableCode)
        {
            PriceTableElementType type;
            switch (stackType)
            {
                case StackType.Yardstick:
                    type = PriceTableElementType.Yardstick;
                    break;
                case StackType.OriginalYardstick:
                    type = PriceTableElementType.OriginalYardstick;
                    break;
                case StackType.MachineOperation:
                    type = PriceTableElementType.MachineOperation;
                    break;
                case StackType.OriginalMachineOperation:
                    type = PriceTableElementType.OriginalMachineOperation;
                    break;
                case StackType.ConstructionPackage:
                    type = PriceTableElementType.ConstructionPackage;
                    break;
                case StackType.OriginalConstructionPackage:
                    type = PriceTableElementType.OriginalConstructionPackage;
                    break;
                default:
                    throw new NotSupportedException();
            }
            IEnumerable<PriceTableHierarchyGroupEntity> hierarchyGroups = GetPriceTableHierarchyGroups(standard);
            // Takes the first group, in store order, that contains an item of the mapped element
            // type with this code. FirstOrDefault on the tuple sequence yields a default tuple
            // with both items null when nothing matches.
            var (header, hieararchy) = hierarchyGroups
                .Select(x => (x, x.HierarchyItems.FirstOrDefault(y => y.ElementType == type && y.PriceTableCode == priceTableCode)))
                .FirstOrDefault(x => x.Item2 != null);

            if (header == null || hieararchy == null)
            {
                return (null, Enumerable.Empty<PriceTableHierarchyInformationEntity>());
            }
            // Looks the group up again by its full key, so the path is built from the first group
            // in the list that has that key.
            var priceTableHierarchyGroup = hierarchyGroups.FirstOrDefault(x => x.Year == header.Year && x.Month == header.Month && x.Revision == header.Revision && x.OrdererCategoryCode == header.OrdererCategoryCode && x.StandardCategoryCode == header.StandardCategoryCode);
            if (priceTableHierarchyGroup == null)
            {
                return (null, Enumerable.Empty<PriceTableHierarchyInformationEntity>());
            }
            var infos = priceTableHierarchyGroup.HierarchyItems.ToArray();
            var hierarchies = new List<PriceTableHierarchyInformationEntity>();
            // Walks parent links upward, adding each node it finds, and stops at the first parent
            // node number that has no item in the group. For example, entry node 5 with parent 3,
            // whose parent 1 has parent 0 and 0 is absent, collects 5, 3, 1.
            void Register(long node)
            {
                var n = infos.FirstOrDefault(x => x.Node == node);
                if (n != null)
                {
                    hierarchies.Add(n);
                    Register(n.ParentNode);
                }
            }
            Register(hieararchy.Node);
            // Reversing turns the collected child-to-root order into root-first order, so 5, 3, 1
            // becomes 1, 3, 5.
            return (header, hierarchies.AsEnumerable().Reverse());
        }

        /// <summary>
        /// Returns the Category children of parentNode sorted by DisplayOrder, each paired with
        /// whether any Category item names it as parent, so the caller can tell which nodes can be
        /// expanded. Single throws unless exactly one group of all standards matches the category.
        /// </summary>
        public IEnumerable<(PriceTableHierarchyInformationEntity, bool)> GetCategoryHierarchies(StandardCategoryEntity priceTableStandardCategory, long parentNode)
        {
            var hierarchies = GetAllPriceTableHierarchyGroups().Single(x => x.IsEqualStandardCategory(priceTableStandardCategory)).HierarchyItems.Where(x => x.ElementType == PriceTableElementType.Category).ToArray();
            return hierarchies.Where(x => x.ParentNode == parentNode)
                .OrderBy(x => x.DisplayOrder).ToArray()
                .Select(x => (x, hierarchies.Any(y => y.ParentNode == x.Node))).ToArray();
        }

        /// <summary>
        /// Collects every price table entry beneath parentNode at any depth and pairs each one with
        /// its resolved table. As in GetCategoryHierarchies, Single throws unless exactly one group
        /// matches the category.
        /// </summary>
        public IEnumerable<PriceTableHeaderEntity> GetPriceTableList(PriceTableStandardEntity priceTableStandard, StandardCategoryEntity priceTableStandardCategory, long parentNode)
        {
            var hierarchies = GetAllPriceTableHierarchyGroups().Single(x => x.IsEqualStandardCategory(priceTableStandardCategory))
                .HierarchyItems.ToArray();
            // Recursive, lazily evaluated, depth-first walk: each child is yielded before its own
            // descendants, and it passes through items of every element type, not only categories.
            IEnumerable<PriceTableHierarchyInformationEntity> GetChildren(long parentNode)
            {
                var children = hierarchies.Where(x => x.ParentNode == parentNode);
                foreach (var node in children)
                {
                    yield return node;
                    foreach (var n in GetChildren(node.Node))
                    {
                        yield return n;
                    }
                }
            }

            var datas = GetChildren(parentNode).Where(x => IsPriceTableSelectionElementType(x.ElementType)).ToArray();

            // The yardstick and construction package standard categories are worked out once here
            // and reused for every entry below.
            var yardstickStandard = GetYardstickStandard(priceTableStandardCategory);
            var constructionPackageStandard = GetConstructionPackageStandard(priceTableStandardCategory);
            var originalMachineOperationStandard = OriginalPriceTableConstant.OriginalMachineOperationStandardCategoryEntity;

            // The Select is not materialized, so GetPriceTable runs, and can throw, each time the
            // caller enumerates the result.
            return datas.Select(x => new PriceTableHeaderEntity(priceTableStandardCategory, x, GetPriceTable(priceTableStandard, x, yardstickStandard, constructionPackageStandard, originalMachineOperationStandard)));
        }

        private IEnumerable<PriceTableHeaderEntity> GetPriceTableListAll(PriceTableStandardEntity priceTableStandard)
        {
            IEnumerable<PriceTableHierarchyGroupEntity> priceTableHierarchyGroups = GetPriceTableHierarchyGroups(priceTableStandard);
            // Passing hierarchy groups where PriceTableGroupEntity is expected relies on
            // IEnumerable covariance, which means the hierarchy group type derives from the group
            // type.
            return GetPriceTableList(priceTableStandard, priceTableHierarchyGroups);
        }

        private IEnumerable<PriceTableHeaderEntity> GetPriceTableListByOrdererCategory(PriceTableStandardEntity priceTableStandard, OrdererCategoryEntity orderer)
        {
            var hierarchyGroups = GetAllPriceTableHierarchyGroups().Where(x => x.Year == orderer.Year && x.Month == orderer.Month && x.Revision == orderer.Revision && x.OrdererCategoryCode == orderer.OrdererCategoryCode).ToArray();
            return GetPriceTableList(priceTableStandard, hierarchyGroups);
        }

        /// <summary>
        /// Unlike the public overload, this one takes every selectable entry in each group
        /// regardless of depth, and it materializes the result, so any resolution failure surfaces
        /// here.
        /// </summary>
        private IEnumerable<PriceTableHeaderEntity> GetPriceTableList(PriceTableStandardEntity priceTableStandard, IEnumerable<PriceTableGroupEntity> hierarchyGroups)
        {
            var result = new List<PriceTableHeaderEntity>();

            foreach (var hierarchyGroup in hierarchyGroups)
            {
                // The group's own key becomes the standard category that the yardstick and
                // construction package standards are derived from.
                var priceTableStandardCategory = new StandardCategoryEntity(hierarchyGroup.Year, hierarchyGroup.Month, hierarchyGroup.Revision, hierarchyGroup.OrdererCategoryCode, hierarchyGroup.StandardCategoryCode);

                // OfType keeps only hierarchy information items and drops group items of any other
                // type.
                var hierarchies = hierarchyGroup.Items.OfType<PriceTableHierarchyInformationEntity>().Where(x => IsPriceTableSelectionElementType(x.ElementType)).ToArray();

                StandardCategoryEntity yardstickStandard = GetYardstickStandard(priceTableStandardCategory);
                StandardCategoryEntity constructionPackageStandard = GetConstructionPackageStandard(priceTableStandardCategory);
                StandardCategoryEntity originalMachineOperationStandard = OriginalPriceTableConstant.OriginalMachineOperationStandardCategoryEntity;

                result.AddRange(hierarchies.Select(x => new PriceTableHeaderEntity(priceTableStandardCategory, x, GetPriceTable(priceTableStandard, x, yardstickStandard, constructionPackageStandard, originalMachineOperationStandard))));
            }

            return result.ToArray();
        }

        /// <summary>
        /// Resolves a hierarchy entry to the group and price table information it points at. For
        /// regular element types, a code that is found in no edition still returns the nearest
        /// group with null information, and HasPriceTableData on the header presumably reflects
        /// this.
        /// </summary>
        private (PriceTableGroupEntity, PriceTableInformationEntity) GetPriceTable(PriceTableStandardEntity priceTableStandard, PriceTableHierarchyInformationEntity hierarchy, StandardCategoryEntity yardstickStandardCategory, StandardCategoryEntity constructionPackageStandardCategory, StandardCategoryEntity originalMachineOperationCategory)
        {
            // Picks a group in the same tier order as GetPriceTableData, but without requiring an
            // entry match. First throws InvalidOperationException when the group sequence is
            // empty.
            PriceTableGroupEntity GetPriceTableGroup(IEnumerable<PriceTableGroupEntity> priceTableGroups, StandardCategoryEntity standardCategory)
            {
                var exactlyGroup = priceTableGroups.FirstOrDefault(x => x.IsEqualStandardCategory(standardCategory));
                if (exactlyGroup != null)
                {
                    return exactlyGroup;
                }
                var ordererGroup = priceTableGroups.Where(x => x.IsEqualOrdererCategory(standardCategory));
                if (ordererGroup.Any())
                {
                    return ordererGroup.First();
                }
                var yearGroup = priceTableGroups.Where(x => x.IsEqualYear(standardCategory));
                if (yearGroup.Any())
                {
                    return yearGroup.First();
                }
                return priceTableGroups.First();
            }

            switch (hierarchy.ElementType)
            {
                case PriceTableElementType.Yardstick:
                    {
                        var data = GetPriceTableData(GetOlderYardstickGroups(priceTableStandard), yardstickStandardCategory, x => ((PriceTableInformationEntity) x).Code == hierarchy.PriceTableCode);
                        if (data.HasValue)
                        {
                            return (data.Value.Item1, data.Value.Item2 as PriceTableInformationEntity);
                        }
                        else
                        {
                            var group = GetPriceTableGroup(GetOlderYardstickGroups(priceTableStandard), yardstickStandardCategory);
                            if (group != null)
                            {
                                return (group, null);
                            }
                        }
                        break;
                    }
                case PriceTableElementType.MachineOperation:
                    {
                        // Machine operation entries are looked up under the yardstick standard
                        // category, the same one used for yardsticks.
                        var data = GetPriceTableData(GetOlderMachineOperationGroups(priceTableStandard), yardstickStandardCategory, x => ((PriceTableInformationEntity)x).Code == hierarchy.PriceTableCode);
                        if (data.HasValue)
                        {
                            return (data.Value.Item1, data.Value.Item2 as PriceTableInformationEntity);
                        }
                        else
                        {
                            var group = GetPriceTableGroup(GetOlderMachineOperationGroups(priceTableStandard), yardstickStandardCategory);
                            if (group != null)
                            {
                                return (group, null);
                            }
                        }
                        break;
                    }
                case PriceTableElementType.ConstructionPackage:
                    {
                        var data = GetPriceTableData(GetOlderConstructionPackageGroups(priceTableStandard), constructionPackageStandardCategory, x => ((PriceTableInformationEntity) x).Code == hierarchy.PriceTableCode);
                        if (data.HasValue)
                        {
                            return (data.Value.Item1, data.Value.Item2 as PriceTableInformationEntity);
                        }
                        else
                        {
                            var group = GetPriceTableGroup(GetOlderConstructionPackageGroups(priceTableStandard), constructionPackageStandardCategory);
                            if (group != null)
                            {
                                return (group, null);
                            }
                        }
                        break;
                    }
                // Original entry types search the construction's original groups and have no
                // group-only fallback, so an original code that is not found ends at the exception
                // below.
                case PriceTableElementType.OriginalYardstick:
                    {
                        var data = GetPriceTableData(OriginalYardstickGroups, yardstickStandardCategory, x => ((PriceTableInformationEntity) x).Code == hierarchy.PriceTableCode);
                        if (data.HasValue)
                        {
                            return (data.Value.Item1, data.Value.Item2 as PriceTableInformationEntity);
                        }
                        break;
                    }
                case PriceTableElementType.OriginalMachineOperation:
                    {
                        // Original machine operations use the fixed constant category passed in,
                        // rather than one derived from the unit price kind.
                        var data = GetPriceTableData(OriginalMachineOperationGroups, originalMachineOperationCategory, x => ((PriceTableInformationEntity) x).Code == hierarchy.PriceTableCode);
                        if (data.HasValue)
                        {
                            return (data.Value.Item1, data.Value.Item2 as PriceTableInformationEntity);
                        }
                        break;
                    }
                case PriceTableElementType.NewProductItem:
                case PriceTableElementType.MaterialPrice:
                case PriceTableElementType.ConsumptionTax:
                    return (null, null);
                case PriceTableElementType.OriginalConstructionPackage:
                    {
                        var data = GetPriceTableData(OriginalConstructionPackageGroups, constructionPackageStandardCategory, x => ((PriceTableInformationEntity) x).Code == hierarchy.PriceTableCode);
                        if (data.HasValue)
                        {
                            return (data.Value.Item1, data.Value.Item2 as PriceTableInformationEntity);
                        }
                        break;
                    }
            }
            // Reached for element types that have no case above and for original entries that are
            // not found.
            throw new Exception("階層情報が代価表を示してない");
        }

        /// <summary>
        /// Matches the construction's unit price kind entry on year, month, revision and orderer.
        /// First throws when none matches, and reading Value throws when a matched field is null.
        /// </summary>
        private PriceTableUnitPriceKindEntity GetPriceTableUnitPriceKind(StandardCategoryEntity priceTableStandardCategory)
        {
            return Construction.UnitPriceKind.PriceTables.First(x => x.PriceTableYear.Value == priceTableStandardCategory.Year &&
                                                                     x.PriceTableMonth.Value == priceTableStandardCategory.Month &&
                                                                     x.PriceTableRevision.Value == priceTableStandardCategory.Revision &&
                                                                     x.PriceTableOrdererCategoryCode.Value == priceTableStandardCategory.OrdererCategoryCode);
        }

        /// <summary>
        /// An original standard maps straight to its constant. Otherwise the yardstick edition
        /// comes from the unit price kind while the category code is kept. For example, a price
        /// table category with edition a/b/c, orderer O and code X, whose unit price kind names
        /// yardstick edition d/e/f, gives d/e/f, O, X.
        /// </summary>
        private StandardCategoryEntity GetYardstickStandard(StandardCategoryEntity priceTableStandardCategory)
        {
            if (priceTableStandardCategory.IsOriginalPriceTableStandard())
            {
                return OriginalPriceTableConstant.OriginalYardstickStandardCategoryEntity;
            }
            var priceTableUnitPriceKind = GetPriceTableUnitPriceKind(priceTableStandardCategory);
            return new StandardCategoryEntity(priceTableUnitPriceKind.YardstickYear.Value, priceTableUnitPriceKind.YardstickMonth.Value, priceTableUnitPriceKind.YardstickRevision.Value, priceTableUnitPriceKind.PriceTableOrdererCategoryCode.Value, priceTableStandardCategory.StandardCategoryCode);
        }

        /// <summary>
        /// Mirrors GetYardstickStandard, using the construction package edition fields of the same
        /// unit price kind entry.
        /// </summary>
        private StandardCategoryEntity GetConstructionPackageStandard(StandardCategoryEntity priceTableStandardCategory)
        {
            if (priceTableStandardCategory.IsOriginalPriceTableStandard())
            {
                return OriginalPriceTableConstant.OriginalConstructionPackageStandardCategoryEntity;
            }
            var priceTableUnitPriceKind = GetPriceTableUnitPriceKind(priceTableStandardCategory);
            return new StandardCategoryEntity(priceTableUnitPriceKind.ConstructionPackageYear.Value, priceTableUnitPriceKind.ConstructionPackageMonth.Value, priceTableUnitPriceKind.ConstructionPackageRevision.Value, priceTableUnitPriceKind.PriceTableOrdererCategoryCode.Value, priceTableStandardCategory.StandardCategoryCode);
        }

        /// <summary>
        /// Searches across every entry of the standard and removes duplicate headers with
        /// PriceTableHeaderEquilityComparer. The token is handed to the searcher, which is where
        /// any cancellation takes effect.
        /// </summary>
        public IEnumerable<PriceTableHeaderEntity> GetPriceTableListBySearch(PriceTableStandardEntity standard, string searchWord, CancellationToken token)
        {
            var candidates = GetPriceTableListAll(standard);
            var searcher = new PriceTableSearcher(candidates);
            return searcher.Search(searchWord, token).Distinct(new PriceTableHeaderEquilityComparer());
        }

        /// <summary>
        /// Limits the candidates to one orderer edition, taken from groups of every standard,
        /// before searching and removing duplicates.
        /// </summary>
        public IEnumerable<PriceTableHeaderEntity> GetPriceTableListBySearch(PriceTableStandardEntity priceTableStandard, OrdererCategoryEntity orderer, string searchWord, CancellationToken token)
        {
            var candidates = GetPriceTableListByOrdererCategory(priceTableStandard, orderer);
            var searcher = new PriceTableSearcher(candidates);
            return searcher.Search(searchWord, token).Distinct(new PriceTableHeaderEquilityComparer());
        }

        /// <summary>
        /// Searches only the subtree below parentNode, and unlike the other two overloads it does
        /// not remove duplicate headers.
        /// </summary>
        public IEnumerable<PriceTableHeaderEntity> GetPriceTableListBySearch(PriceTableStandardEntity priceTableStandard, StandardCategoryEntity standardCategory,long parentNode, string searchWord, CancellationToken token)
        {
            var candidates = GetPriceTableList(priceTableStandard, standardCategory, parentNode);
            var searcher = new PriceTableSearcher(candidates);
            return searcher.Search(searchWord, token);
        }

        /// <summary>
        /// Keeps only entries that resolved to actual data and have a display code. The Distinct is
        /// lazy, so the whole list is rebuilt on each enumeration.
        /// </summary>
        public IEnumerable<PriceTableHeaderEntity> GetKeywordComplementPriceTables(PriceTableStandardEntity standard)
        {
            var candidates = GetPriceTableListAll(standard)
                .Where(x => x.HasPriceTableData && !string.IsNullOrEmpty(x.DisplayCode));
            return candidates.Distinct(new PriceTableHeaderEquilityComparer());
        }

        /// <summary>
        /// Throws when the construction has no selected pricing standard. Only the three regular
        /// element types with resolved data qualify, and the result is materialized.
        /// </summary>
        public IEnumerable<PriceTableHeaderEntity> GetPDFCandidatePriceTables()
        {
            var priceTableStandard = Construction.UnitPriceKind.SelectedPriceTableStandard ?? throw new Exception();
            var candidates = GetPriceTableListAll(priceTableStandard).Where(x => IsPDFCandidatePriceTableElementType(x.ElementType) && x.HasPriceTableData);
            return candidates.Distinct(new PriceTableHeaderEquilityComparer()).ToArray();
        }

        #endregion
        
        #region private

        /// <summary>
        /// Searches groups in three tiers and returns the first entry that matches. The tiers are
        /// the group with the exact standard category, then groups of the same orderer but another
        /// category, then groups matching neither. Within a tier, input order decides. For example,
        /// given groups A/X, A/Y and B/X and a request for A/X, it checks A/X, then A/Y, then B/X.
        /// It returns null when no tier holds a match.
        /// </summary>
        private static (PriceTableGroupEntity, IPriceTableInformation)? GetPriceTableData(IEnumerable<PriceTableGroupEntity> priceTableGroups, StandardCategoryEntity standardCategory, Predicate<IPriceTableInformation> isMatch)
        {
            var exactlyGroup = priceTableGroups.FirstOrDefault(x => x.IsEqualStandardCategory(standardCategory));
            if (exactlyGroup != null)
            {
                var priceTableInformation = exactlyGroup.Items.FirstOrDefault((x) => isMatch(x));
                if (priceTableInformation != null)
                {
                    return (exactlyGroup, priceTableInformation);
                }
            }

            // The category check excludes the exact group, so a miss in tier one is not searched
            // again.
            var ordererGroup = priceTableGroups.Where(x => x.IsEqualOrdererCategory(standardCategory) && !x.IsEqualStandardCategory(standardCategory));
            if (ordererGroup != null)
            {
                foreach (var group in ordererGroup)
                {
                    var priceTableInformation = group.Items.FirstOrDefault((x) => isMatch(x));
                    if (priceTableInformation != null)
                    {
                        return (group, priceTableInformation);
                    }
                }
            }

            // This last tier applies no year test; it covers every group outside the first two
            // tiers.
            var yearGroup = priceTableGroups.Where(x => !x.IsEqualOrdererCategory(standardCategory) && !x.IsEqualStandardCategory(standardCategory));
            if (yearGroup != null)
            {
                foreach (var group in yearGroup)
                {
                    var priceTableInformation = group.Items.FirstOrDefault((x) => isMatch(x));
                    if (priceTableInformation != null)
                    {
                        return (group, priceTableInformation);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Only the three regular entry types are offered for document output; original and other
        /// entry types are left out.
        /// </summary>
        private static bool IsPDFCandidatePriceTableElementType(PriceTableElementType type)
        {
            switch (type)
            {
                case PriceTableElementType.Yardstick:
                    return true;
                case PriceTableElementType.MachineOperation:
                    return true;
                case PriceTableElementType.ConstructionPackage:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Decides which hierarchy items count as price table entries in the lists; categories and
        /// any type not listed here are excluded.
        /// </summary>
        private static bool IsPriceTableSelectionElementType(PriceTableElementType type)
        {
            switch (type)
            {
                case PriceTableElementType.Yardstick:
                    return true;
                case PriceTableElementType.MachineOperation:
                    return true;
                case PriceTableElementType.ConstructionPackage:
                    return true;
                case PriceTableElementType.NewProductItem:
                    return true;
                case PriceTableElementType.MaterialPrice:
                    return true;
                case PriceTableElementType.ConsumptionTax:
                    return true;
                case PriceTableElementType.OriginalYardstick:
                    return true;
                case PriceTableElementType.OriginalMachineOperation:
                    return true;
                case PriceTableElementType.OriginalConstructionPackage:
                    return true;
                default:
                    return false;
            }
        }
        
        #endregion
    }
}
