/*
 * Gives one construction access to the base unit price data held in the static
 * BasicUnitPriceDataStore. Each data set is a flat list of hierarchy nodes linked by Node and
 * ParentNode, plus a list of price records. Most queries first narrow both lists to one five-part
 * key: the hierarchy category type plus the category's year, month, revision and category code.
 * They then either walk the tree recursively or join nodes to price records into
 * BasicUnitPriceHeaderEntity rows. The accessor keeps only the current construction, and every
 * property reads the store again on each access.
 */
using Privizo.Core.Entities;
using Privizo.Core.Entities.Construction;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Privizo.Core.StackData
{
    public class BasicUnitPriceAccessor
    {
        /// <summary>
        /// Picks which data set the store calls read; it is the accessor's only state, so replacing
        /// it leaves nothing cached to invalidate.
        /// </summary>
        private ConstructionEntity Construction { get; set; }

        internal BasicUnitPriceAccessor(ConstructionEntity construction)
        {
            // A null construction is rejected here, so every later store call receives a non-null
            // construction.
            this.Construction = construction ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// Redirects all later queries and store operations to another construction; results
        /// already returned keep the old data.
        /// </summary>
        public void ChangeUnitPriceKind(ConstructionEntity construction)
        {
            this.Construction = construction ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// Takes no construction, so the reset is not limited to this accessor's construction.
        /// </summary>
        public void Reset()
        {
            BasicUnitPriceDataStore.Reset();
        }

        /// <summary>
        /// Create and both Recreate methods act on the current Construction; call
        /// ChangeUnitPriceKind first if they should act on another one.
        /// </summary>
        public void Create()
        {
            BasicUnitPriceDataStore.Create(this.Construction);
        }

        public void RecreateRegistrationBasicUnitPriceData()
        {
            BasicUnitPriceDataStore.RecreateRegistrationBasicUnitPriceData(this.Construction);
        }

        public void RecreateOriginalBasicUnitPriceData()
        {
            BasicUnitPriceDataStore.RecreateOriginalBasicUnitPriceData(this.Construction);
        }

        /// <summary>
        /// These three properties query the store on every read, so methods that use one inside a
        /// lambda call ToArray first to avoid querying again per element.
        /// </summary>
        public IEnumerable<BasicUnitPriceHierarchyCategoryEntity> BasicUnitPriceHierarchyCategories => BasicUnitPriceDataStore.GetBasicUnitPriceHierarchyCategories(Construction);
        public IEnumerable<BasicUnitPriceHierarchyInformationEntity> BasicUnitPriceHierarchies => BasicUnitPriceDataStore.GetBasicUnitPriceHierarchies(Construction);
        public IEnumerable<BasicUnitPriceInformationEntity> BasicUnitPrices => BasicUnitPriceDataStore.GetBasicUnitPrices(Construction);

        /// <summary>
        /// Returns null when no category matches the five-part key, and also when the match has no
        /// name.
        /// </summary>
        public string GetBasicUnitPriceCategoryName(BasicUnitPriceHierarchyCategoryType type, BasicUnitPriceCategoryEntity category)
        {
            var info = this.BasicUnitPriceHierarchyCategories.FirstOrDefault(x => IsEqualKey(x, (type, category)));

            return info?.BasicUnitPriceCategoryName;
        }

        /// <summary>
        /// Returns the chain from the top category down to the price node with the given code, or
        /// an empty sequence if that code has no price node under the key.
        /// </summary>
        public IEnumerable<BasicUnitPriceHierarchyInformationEntity> GetUpperHierarchies(BasicUnitPriceHierarchyCategoryType type, BasicUnitPriceCategoryEntity category, string basicUnitPriceCode)
        {
            var sourceHierarchies = BasicUnitPriceDataStore.GetBasicUnitPriceHierarchies(this.Construction).
                Where(x => IsEqualKey(x, (type, category))).ToArray();
            var targetHierarchies = new List<BasicUnitPriceHierarchyInformationEntity>();
            // Only price elements are matched; if several nodes share the code, the first one in
            // store order is used.
            var target = sourceHierarchies.FirstOrDefault(x => x.ElementType == BasicUnitPriceElementType.BasicUnitPrice && x.BasicUnitPriceCode == basicUnitPriceCode);

            if (target == null)
            {
                return targetHierarchies;
            }

            // Climbs one parent at a time and stops at the first ParentNode that no node under the
            // key has, which is the root's parent.
            void Search(long node)
            {
                var info = sourceHierarchies.FirstOrDefault(x => x.Node == node);
                if (info != null)
                {
                    targetHierarchies.Add(info);
                    Search(info.ParentNode);
                }
            }

            Search(target.Node);

            // The walk collects nodes from the price upward. For example, price node 30 under
            // category 20 under root category 10, whose ParentNode matches nothing, gives 30, 20,
            // 10; reversing yields 10, 20, 30.
            return targetHierarchies.AsEnumerable().Reverse();
        }

        /// <summary>
        /// Lists the direct child categories of parentNode in DisplayOrder, each paired with
        /// whether it has child categories of its own.
        /// </summary>
        public IEnumerable<(BasicUnitPriceHierarchyInformationEntity, bool)> GetCategoryHierarchies(BasicUnitPriceHierarchyCategoryType type, BasicUnitPriceCategoryEntity category, long parentNode)
        {
            // Price elements are filtered out here, so the flag stays false for a category whose
            // children are all prices.
            var hierarchies = BasicUnitPriceDataStore.GetBasicUnitPriceHierarchies(this.Construction)
                .Where(x => IsEqualKey(x, (type, category)) && x.ElementType == BasicUnitPriceElementType.Category)
                .ToArray();

            return hierarchies.
                Where(x => x.ParentNode == parentNode).
                OrderBy(x => x.DisplayOrder).
                ToArray().
                Select(x => (x, hierarchies.Any(y => y.ParentNode == x.Node))).
                ToArray();
        }

        /// <summary>
        /// Returns every price node at any depth below parentNode, each paired with its price
        /// record under the same key.
        /// </summary>
        public IEnumerable<BasicUnitPriceHeaderEntity> GetBasicUnitPriceList(BasicUnitPriceHierarchyCategoryType type, BasicUnitPriceCategoryEntity category, long parentNode)
        {
            var list = new List<BasicUnitPriceHierarchyInformationEntity>();
            BasicUnitPriceHierarchyInformationEntity[] hierarchies = BasicUnitPriceDataStore.GetBasicUnitPriceHierarchies(this.Construction).
                Where(x => IsEqualKey(x, (type, category))).ToArray();

            RecursiveAddChildren(list, hierarchies, parentNode);

            BasicUnitPriceHierarchyInformationEntity[] sourceHierarchies = list.ToArray();
            // Price records are limited to the same key, so the join below matches on the code
            // alone.
            var sourceInformations = BasicUnitPrices.Where(x => IsEqualKey(x, (type, category))).ToArray();

            // GroupJoin is a left join: a node whose code has no price record still yields a
            // header, with a null record, and each node yields exactly one row using its first
            // matching record.
            return sourceHierarchies.
                GroupJoin(sourceInformations, hierarchy => hierarchy.BasicUnitPriceCode, informations => informations.BasicUnitPriceCode, (hierarchy, informations) => (hierarchy, informations)).
                Select(x => (x.hierarchy, x.informations.FirstOrDefault(y => y.BasicUnitPriceCode == x.hierarchy.BasicUnitPriceCode))).
                Select(x => new BasicUnitPriceHeaderEntity(x.Item1, x.Item2)).
                ToArray();
        }

        /// <summary>
        /// Searches the price records of every kind and period, then maps each hit back to its
        /// hierarchy nodes.
        /// </summary>
        public IEnumerable<BasicUnitPriceHeaderEntity> GetBasicUnitPriceListBySearch(string searchWord, CancellationToken token)
        {
            var searcher = new BasicUnitPriceSearcher(this.BasicUnitPrices);
            IEnumerable<BasicUnitPriceInformationEntity> result = searcher.Search(searchWord, token);

            // Cancellation is checked again after the search, so a cancelled search throws
            // OperationCanceledException instead of returning a partial list.
            token.ThrowIfCancellationRequested();

            // The join uses the full six-part key, because codes alone may repeat across kinds and
            // periods. It is an inner join, so a hit with no node is dropped, and a price placed
            // under two nodes yields two headers.
            return this.BasicUnitPriceHierarchies.
                Join(result,
                        h => new
                        {
                            h.BasicUnitPriceHierarchyCategoryType,
                            h.BasicUnitPriceYear,
                            h.BasicUnitPriceMonth,
                            h.BasicUnitPriceRevision,
                            h.BasicUnitPriceCategoryCode,
                            h.BasicUnitPriceCode
                        },
                        i => new
                        {
                            i.BasicUnitPriceHierarchyCategoryType,
                            i.BasicUnitPriceYear,
                            i.BasicUnitPriceMonth,
                            i.BasicUnitPriceRevision,
                            i.BasicUnitPriceCategoryCode,
                            i.BasicUnitPriceCode
                        },
                        (hierarchy, information) => (hierarchy, information)).
                Select(x => new BasicUnitPriceHeaderEntity(x.hierarchy, x.information)).
                ToArray();
        }

        /// <summary>
        /// Same as the global search, but limited to the price nodes below parentNode and to the
        /// price records of one category key.
        /// </summary>
        public IEnumerable<BasicUnitPriceHeaderEntity> GetBasicUnitPriceListBySearch(BasicUnitPriceHierarchyCategoryType type, BasicUnitPriceCategoryEntity category, long parentNode, string searchWord, CancellationToken token)
        {
            var list = new List<BasicUnitPriceHierarchyInformationEntity>();
            BasicUnitPriceHierarchyInformationEntity[] hierarchies = BasicUnitPriceDataStore.GetBasicUnitPriceHierarchies(this.Construction).
                Where(x => IsEqualKey(x, (type, category))).ToArray();

            RecursiveAddChildren(list, hierarchies, parentNode);

            BasicUnitPriceHierarchyInformationEntity[] sourceHierarchies = list.ToArray();
            var searcher = new BasicUnitPriceSearcher(this.BasicUnitPrices.Where(x => IsEqualKey(x, (type, category))).ToArray());
            IEnumerable<BasicUnitPriceInformationEntity> informations = searcher.Search(searchWord, token);

            token.ThrowIfCancellationRequested();

            // Both sides already share one key, so joining on the code suffices; unlike
            // GetBasicUnitPriceList, nodes without a hit are dropped.
            return sourceHierarchies.
                Join(informations, hierarchy => hierarchy.BasicUnitPriceCode, information => information.BasicUnitPriceCode, (hierarchy, information) => (hierarchy, information)).
                Select(x => new BasicUnitPriceHeaderEntity(x.hierarchy, x.information)).
                ToArray();
        }

        /// <summary>
        /// Appends parentNode's direct price children first, then recurses into each child category
        /// in store order, not DisplayOrder. For example, under root R with price P1 and categories
        /// C1 (price P2) and C2 (price P3), the result is P1, P2, P3.
        /// </summary>
        private static void RecursiveAddChildren(List<BasicUnitPriceHierarchyInformationEntity> list, IEnumerable<BasicUnitPriceHierarchyInformationEntity> hierarchies, long parentNode)
        {
            BasicUnitPriceHierarchyInformationEntity[] dependence = hierarchies.Where(x => x.ParentNode == parentNode && x.ElementType == BasicUnitPriceElementType.BasicUnitPrice).ToArray();

            list.AddRange(dependence);

            foreach (var category in hierarchies.Where(x => x.ParentNode == parentNode && x.ElementType == BasicUnitPriceElementType.Category).ToArray())
            {
                RecursiveAddChildren(list, hierarchies, category.Node);
            }
        }

        /// <summary>
        /// Only named records of the material kind are kept, and duplicates are removed according
        /// to BasicUnitPriceInformationEqualityComparer.
        /// </summary>
        public IEnumerable<BasicUnitPriceInformationEntity> GetMaterialBasicUnitPrices()
        {
            return this.BasicUnitPrices.
                Where(x => !string.IsNullOrEmpty(x.Name) && x.BasicUnitPriceHierarchyCategoryType == BasicUnitPriceHierarchyCategoryType.MaterialUnitPrice).
                ToArray().
                Distinct(new BasicUnitPriceInformationEqualityComparer()).
                ToArray();
        }

        /// <summary>
        /// Requires a name but not a display code, and excludes records of the
        /// OriginalBasicUnitPrice kind.
        /// </summary>
        public IEnumerable<BasicUnitPriceHeaderEntity> GetPDFCandidateBasicUnitPrices()
        {
            return this.GetBasicUnitPrices(false, true);
        }

        /// <summary>
        /// Requires both a name and a display code, and keeps every kind, including original
        /// prices.
        /// </summary>
        public IEnumerable<BasicUnitPriceHeaderEntity> GetKeywordComplementBasicUnitPrices()
        {
            return this.GetBasicUnitPrices(true, false);
        }

        /// <summary>
        /// The three IsEqualKey overloads apply the same five-part key test to categories,
        /// hierarchy nodes and price records; a change to the key must be made in all three.
        /// </summary>
        private static bool IsEqualKey(BasicUnitPriceHierarchyCategoryEntity hierarchyCategory, (BasicUnitPriceHierarchyCategoryType type, BasicUnitPriceCategoryEntity value) value)
        {
            return hierarchyCategory.BasicUnitPriceHierarchyCategoryType == value.type &&
                hierarchyCategory.BasicUnitPriceYear == value.value.BasicUnitPriceYear &&
                hierarchyCategory.BasicUnitPriceMonth == value.value.BasicUnitPriceMonth &&
                hierarchyCategory.BasicUnitPriceRevision == value.value.BasicUnitPriceRevision &&
                hierarchyCategory.BasicUnitPriceCategoryCode == value.value.BasicUnitPriceCategoryCode;
        }

        private static bool IsEqualKey(BasicUnitPriceHierarchyInformationEntity hierarchy, (BasicUnitPriceHierarchyCategoryType type, BasicUnitPriceCategoryEntity value) value)
        {
            return hierarchy.BasicUnitPriceHierarchyCategoryType == value.type &&
                hierarchy.BasicUnitPriceYear == value.value.BasicUnitPriceYear &&
                hierarchy.BasicUnitPriceMonth == value.value.BasicUnitPriceMonth &&
                hierarchy.BasicUnitPriceRevision == value.value.BasicUnitPriceRevision &&
                hierarchy.BasicUnitPriceCategoryCode == value.value.BasicUnitPriceCategoryCode;
        }

        private static bool IsEqualKey(BasicUnitPriceInformationEntity info, (BasicUnitPriceHierarchyCategoryType type, BasicUnitPriceCategoryEntity category) value)
        {
            return info.BasicUnitPriceHierarchyCategoryType == value.type &&
                        info.BasicUnitPriceYear == value.category.BasicUnitPriceYear &&
                        info.BasicUnitPriceMonth == value.category.BasicUnitPriceMonth &&
                        info.BasicUnitPriceRevision == value.category.BasicUnitPriceRevision &&
                        info.BasicUnitPriceCategoryCode == value.category.BasicUnitPriceCategoryCode;
        }

        /// <summary>
        /// Builds headers for the document and keyword candidate lists. The two flags choose the
        /// record filters, and the node side always keeps only price nodes that have a code.
        /// </summary>
        private IEnumerable<BasicUnitPriceHeaderEntity> GetBasicUnitPrices(bool isRequireDisplayCode, bool isExceptOriginalBasicUnitPrice)
        {
            bool IsExistsNameAndDisplayCode(BasicUnitPriceInformationEntity info)
            {
                return !string.IsNullOrEmpty(info.Name) && !string.IsNullOrEmpty(info.DisplayCode);
            }

            bool IsExistsName(BasicUnitPriceInformationEntity info)
            {
                return !string.IsNullOrEmpty(info.Name);
            }

            // The method groups are chosen once, so the filter does not test the flag again for
            // each record.
            var predicateName = isRequireDisplayCode
                ? (Predicate<BasicUnitPriceInformationEntity>)IsExistsNameAndDisplayCode
                : IsExistsName;

            // When the flag is false, the identity lambda keeps every kind.
            var predicateExceptOriginal = isExceptOriginalBasicUnitPrice
                ? (Predicate<BasicUnitPriceInformationEntity>)(x => x.BasicUnitPriceHierarchyCategoryType != BasicUnitPriceHierarchyCategoryType.OriginalBasicUnitPrice)
                : _ => true;

            BasicUnitPriceHierarchyInformationEntity[] hierarchies = this.BasicUnitPriceHierarchies.
                Where(x => x.ElementType == BasicUnitPriceElementType.BasicUnitPrice && !string.IsNullOrEmpty(x.BasicUnitPriceCode)).
                ToArray();

            var informations = this.BasicUnitPrices.
                Where(x => predicateName(x) && predicateExceptOriginal(x)).
                ToArray();

            // The six-part key join can pair one record with several nodes, so duplicate headers
            // are then removed according to BasicUnitPriceHeaderEqualityComparer.
            return hierarchies.
                Join(informations,
                        h => new
                        {
                            h.BasicUnitPriceHierarchyCategoryType,
                            h.BasicUnitPriceYear,
                            h.BasicUnitPriceMonth,
                            h.BasicUnitPriceRevision,
                            h.BasicUnitPriceCategoryCode,
                            h.BasicUnitPriceCode
                        },
                        i => new
                        {
                            i.BasicUnitPriceHierarchyCategoryType,
                            i.BasicUnitPriceYear,
                            i.BasicUnitPriceMonth,
                            i.BasicUnitPriceRevision,
                            i.BasicUnitPriceCategoryCode,
                            i.BasicUnitPriceCode
                        },
                        (hierarchy, information) => new BasicUnitPriceHeaderEntity(hierarchy, information)).
                Distinct(new BasicUnitPriceHeaderEqualityComparer()).
                ToArray();
        }
    }
}
