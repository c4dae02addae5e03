/*
 * Locates a basic unit price or a price table item in the construction's category tree and packs
 * the result into a location record. Each public overload first turns its input (category values,
 * a stack entry, a list row or a header) into a hierarchy category type or stack type plus a code.
 * It then asks the construction's BasicUnitPriceAccessor or PriceTableAccessor for the item
 * together with its upper hierarchy rows, wraps each row as HierarchyItemEntity and picks the
 * target node. GetNodes walks parent links from that node and keeps the category ancestors, root
 * first, as the record's path. An overload returns null when the input is a special kind or the
 * lookup finds nothing.
 */
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Location;
using Privizo.Core.Interfaces.Stack;
using Privizo.Model.Location.Entities;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Model.Location.Utilities
{
    /// <summary>
    /// Stateless helpers: every method works only from its arguments and the accessors reached
    /// through them, so calls may come in any order.
    /// </summary>
    public static class LocationUtility
    {
        /// <summary>
        /// 工事所基本単価の対象ノードのロケーションを取得する。
        /// </summary>
        public static BasicUnitPriceLocationEntity? GetBasicUnitPriceLocation(
            ConstructionEntity construction,
            BasicUnitPriceHierarchyCategoryType hierarchyCategoryType,
            Core.Entities.BasicUnitPriceCategoryEntity category,
            string basicUnitPriceCode)
        {
            // A null category gives no location instead of an exception; construction is not
            // checked and is dereferenced on the next line.
            if (category is null) return null;
            // A missing category name becomes an empty string, so the name element is always built
            // with a non-null value.
            var categoryName = construction.BasicUnitPriceAccessor.GetBasicUnitPriceCategoryName(hierarchyCategoryType, category) ?? string.Empty;
            // The rows are materialized once, because Any, FirstOrDefault and GetNodes below each
            // scan the same collection.
            var allNodes = construction.BasicUnitPriceAccessor
                .GetUpperHierarchies(hierarchyCategoryType, category, basicUnitPriceCode)
                .Select(x => new HierarchyItemEntity(x))
                .ToArray();
            // An empty hierarchy means the code was not found under this category, so no location
            // is returned.
            if (!allNodes.Any()) return null;

            // The target is the first row whose mapped element type is BasicUnitPrice; category
            // rows are skipped, and if several item rows come back, the first one wins.
            var targetNode = allNodes.FirstOrDefault(x => x.ElementType == HierarchyItemEntity.HierarcyElementType.BasicUnitPrice);
            if (targetNode is null) return null;

            // Year, month, revision and category code come from the category argument, the code
            // comes from the caller, the path comes from GetNodes, and the target node comes last.
            return new BasicUnitPriceLocationEntity(
                new Core.Elements.BasicUnitPriceHierarchyCategoryTypeElement(hierarchyCategoryType),
                new Core.Elements.BasicUnitPriceYearElement(category.BasicUnitPriceYear),
                new Core.Elements.BasicUnitPriceMonthElement(category.BasicUnitPriceMonth),
                new Core.Elements.BasicUnitPriceRevisionElement(category.BasicUnitPriceRevision),
                new Core.Elements.BasicUnitPriceCategoryCodeElement(category.BasicUnitPriceCategoryCode),
                new Core.Elements.BasicUnitPriceCategoryNameElement(categoryName),
                new Core.Elements.BasicUnitPriceCodeElement(basicUnitPriceCode),
                GetNodes(allNodes, targetNode.Node),
                new Core.Elements.NodeElement(targetNode.Node)
                );
        }

        /// <summary>
        /// Overload for a basic unit price stack entry: it derives the hierarchy category type and
        /// the category key from the entry and delegates to the overload above.
        /// </summary>
        public static BasicUnitPriceLocationEntity? GetBasicUnitPriceLocation(
            ConstructionEntity construction,
            IBasicUnitPriceStack basicUnitPriceStack)
        {
            // Special basic unit prices are never located; they return null before any hierarchy
            // lookup.
            if (basicUnitPriceStack is null || basicUnitPriceStack.StackType.Value == StackType.SpecialBasicUnitPrice) return null;

            // Original and registration stack types map to their own hierarchy category types, and
            // every other non-special stack type falls back to Default.
            var hierarchyCategoryType =
                basicUnitPriceStack.StackType.Value == StackType.OriginalBasicUnitPrice
                ? BasicUnitPriceHierarchyCategoryType.OriginalBasicUnitPrice
                : basicUnitPriceStack.StackType.Value == StackType.RegistrationBasicUnitPrice
                ? BasicUnitPriceHierarchyCategoryType.RegistrationBasicUnitPrice
                : BasicUnitPriceHierarchyCategoryType.Default;
            // The category key is rebuilt from the stack's year, month, revision and category code
            // values, in the order the category constructor takes them.
            var category = new Core.Entities.BasicUnitPriceCategoryEntity(
                basicUnitPriceStack.BasicUnitPriceYear.Value,
                basicUnitPriceStack.BasicUnitPriceMonth.Value,
                basicUnitPriceStack.BasicUnitPriceRevision.Value,
                basicUnitPriceStack.BasicUnitPriceCategoryCode.Value);

            return GetBasicUnitPriceLocation(construction, hierarchyCategoryType, category, basicUnitPriceStack.BasicUnitPriceCode.Value);
        }
        /// <summary>
        /// Overload for a system unit price stack: it always searches the Default hierarchy and
        /// returns null only for a null stack or a failed lookup.
        /// </summary>
        public static BasicUnitPriceLocationEntity? GetBasicUnitPriceLocation(
            ConstructionEntity construction,
            ISystemUnitPriceStack sys)
        {
            if (sys is null) return null;

            var category = new Core.Entities.BasicUnitPriceCategoryEntity(
                sys.BasicUnitPriceYear.Value,
                sys.BasicUnitPriceMonth.Value,
                sys.BasicUnitPriceRevision.Value,
                sys.BasicUnitPriceCategoryCode.Value);

            return GetBasicUnitPriceLocation(construction, BasicUnitPriceHierarchyCategoryType.Default, category, sys.BasicUnitPriceCode.Value);
        }


        /// <summary>
        /// 工事所価格表の対象ノードのロケーションを取得する。
        /// </summary>
        public static PriceTableLocationEntity? GetPriceTableLocation(
            Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases.PriceTablePriceTableSelectionEntity priceTable)
        {
            // A null argument throws; the three special price table kinds are not located and
            // return null.
            if (priceTable is null) throw new ArgumentNullException();
            if (priceTable.StackType.Value == StackType.SpecialYardstick
                || priceTable.StackType.Value == StackType.SpecialMachineOperation
                || priceTable.StackType.Value == StackType.SpecialConstructionPackage) return null;

            // A missing selection manager or price table standard throws instead of returning
            // null.
            var priceTableStandard = priceTable?.PriceTableSelectionManager?.PriceTableStandard ?? throw new ArgumentNullException();
            // A missing construction throws a general Exception. The accessor returns a pair:
            // Item1 holds the group's year, month, revision, category codes and names, and Item2
            // holds the hierarchy rows for the code.
            var category = (priceTable.PriceTableSelectionManager.Construction ?? throw new Exception()).PriceTableAccessor.GetGroupAndUpperHierarchies(priceTableStandard.ToPriceTableStandardCore(), priceTable.StackType.Value, priceTable.PriceTableCode.Value);
            // The location needs both the group and at least one hierarchy row; if either is
            // missing, the result is null.
            if (category.Item1 is null || !category.Item2.Any()) return null;

            var allNodes = category.Item2.Select(x => new HierarchyItemEntity(x)).ToArray();
            // The last hierarchy row is taken as the item itself, so the accessor's order decides
            // the target. Its element type and node are read from the raw row rather than from the
            // wrapped copy.
            var elementType = category.Item2.Last().ElementType;
            var targetNode = category.Item2.Last().Node;

            return new PriceTableLocationEntity(
                new Core.Elements.PriceTableStandardYearElement(priceTableStandard.PriceTableStandardYear),
                new Core.Elements.PriceTableStandardMonthElement(priceTableStandard.PriceTableStandardMonth),
                new Core.Elements.PriceTableStandardRevisionElement(priceTableStandard.PriceTableStandardRevision),
                new Core.Elements.PriceTableYearElement(category.Item1.Year),
                new Core.Elements.PriceTableMonthElement(category.Item1.Month),
                new Core.Elements.PriceTableRevisionElement(category.Item1.Revision),
                new Core.Elements.PriceTableOrdererCategoryCodeElement(category.Item1.OrdererCategoryCode),
                new Core.Elements.PriceTableOrdererCategoryNameElement(category.Item1.OrdererCategoryName),
                new Core.Elements.PriceTableStandardCategoryCodeElement(category.Item1.StandardCategoryCode),
                new Core.Elements.PriceTableStandardCategoryNameElement(category.Item1.StandardCategoryName),
                new Core.Elements.PriceTableCodeElement(priceTable.PriceTableCode.Value),
                new Core.Elements.PriceTableElementTypeElement(elementType),
                GetNodes(allNodes, targetNode),
                new Core.Elements.NodeElement(targetNode)
                );
        }
        /// <summary>
        /// Overload for a price table list row: its element type is translated into a stack type
        /// before the same group-and-hierarchy lookup runs.
        /// </summary>
        public static PriceTableLocationEntity? GetPriceTableLocation(
            ConstructionEntity construction,
            Function.DaikaHyouSentaku.Model.Entities.PriceTableListValueEntity priceTableListValue)
        {
            var hasValue = true;
            var stackType = StackType.None;
            // Only the three standard and three original item kinds map to a stack type. Special
            // kinds, categories and any other value reach default and give null.
            switch (priceTableListValue.ElementType)
            {
                case PriceTableElementType.Yardstick:
                    (hasValue, stackType) = (true, StackType.Yardstick);
                    break;
                case PriceTableElementType.MachineOperation:
                    (hasValue, stackType) = (true, StackType.MachineOperation);
                    break;
                case PriceTableElementType.ConstructionPackage:
                    (hasValue, stackType) = (true, StackType.ConstructionPackage);
                    break;
                case PriceTableElementType.OriginalYardstick:
                    (hasValue, stackType) = (true, StackType.OriginalYardstick);
                    break;
                case PriceTableElementType.OriginalMachineOperation:
                    (hasValue, stackType) = (true, StackType.OriginalMachineOperation);
                    break;
                case PriceTableElementType.OriginalConstructionPackage:
                    (hasValue, stackType) = (true, StackType.OriginalConstructionPackage);
                    break;
                default:
                    (hasValue, stackType) = (false, StackType.None);
                    break;
            }
            // hasValue is false exactly when the switch took the default branch.
            if (!hasValue) return null;

            // The standard comes from the construction's selected price table standard, and the
            // method throws when none is selected. Its year, month and revision are read through
            // .Value, unlike the selection-entity overload.
            var priceTableStandard = construction.UnitPriceKind.SelectedPriceTableStandard ?? throw new Exception();
            var category = construction.PriceTableAccessor.GetGroupAndUpperHierarchies(priceTableStandard, stackType, priceTableListValue.PriceTableCode);
            if (category.Item1 is null || !category.Item2.Any()) return null;

            var allNodes = category.Item2.Select(x => new HierarchyItemEntity(x)).ToArray();
            var elementType = category.Item2.Last().ElementType;
            var targetNode = category.Item2.Last().Node;

            return new PriceTableLocationEntity(
                new Core.Elements.PriceTableStandardYearElement(priceTableStandard.PriceTableStandardYear.Value),
                new Core.Elements.PriceTableStandardMonthElement(priceTableStandard.PriceTableStandardMonth.Value),
                new Core.Elements.PriceTableStandardRevisionElement(priceTableStandard.PriceTableStandardRevision.Value),
                new Core.Elements.PriceTableYearElement(category.Item1.Year),
                new Core.Elements.PriceTableMonthElement(category.Item1.Month),
                new Core.Elements.PriceTableRevisionElement(category.Item1.Revision),
                new Core.Elements.PriceTableOrdererCategoryCodeElement(category.Item1.OrdererCategoryCode),
                new Core.Elements.PriceTableOrdererCategoryNameElement(category.Item1.OrdererCategoryName),
                new Core.Elements.PriceTableStandardCategoryCodeElement(category.Item1.StandardCategoryCode),
                new Core.Elements.PriceTableStandardCategoryNameElement(category.Item1.StandardCategoryName),
                new Core.Elements.PriceTableCodeElement(priceTableListValue.PriceTableCode),
                new Core.Elements.PriceTableElementTypeElement(elementType),
                GetNodes(allNodes, targetNode),
                new Core.Elements.NodeElement(targetNode)
                );
        }
        /// <summary>
        /// Overload for a price table header: its StackType is passed straight to the lookup with
        /// no special-kind filter, so a special header is located if the accessor returns rows for
        /// it.
        /// </summary>
        public static PriceTableLocationEntity? GetPriceTableLocation(
            ConstructionEntity construction,
            Core.StackData.PriceTableHeaderEntity priceTable)
        {
            // Null arguments and a construction with no selected standard both throw; an empty
            // lookup returns null.
            if (construction is null || priceTable is null) throw new ArgumentNullException();

            var priceTableStandard = construction.UnitPriceKind.SelectedPriceTableStandard ?? throw new ArgumentNullException();
            var category = construction.PriceTableAccessor.GetGroupAndUpperHierarchies(priceTableStandard, priceTable.StackType, priceTable.PriceTableCode);
            if (category.Item1 is null || !category.Item2.Any()) return null;

            var allNodes = category.Item2.Select(x => new HierarchyItemEntity(x)).ToArray();
            var elementType = category.Item2.Last().ElementType;
            var targetNode = category.Item2.Last().Node;

            return new PriceTableLocationEntity(
                new Core.Elements.PriceTableStandardYearElement(priceTableStandard.PriceTableStandardYear.Value),
                new Core.Elements.PriceTableStandardMonthElement(priceTableStandard.PriceTableStandardMonth.Value),
                new Core.Elements.PriceTableStandardRevisionElement(priceTableStandard.PriceTableStandardRevision.Value),
                new Core.Elements.PriceTableYearElement(category.Item1.Year),
                new Core.Elements.PriceTableMonthElement(category.Item1.Month),
                new Core.Elements.PriceTableRevisionElement(category.Item1.Revision),
                new Core.Elements.PriceTableOrdererCategoryCodeElement(category.Item1.OrdererCategoryCode),
                new Core.Elements.PriceTableOrdererCategoryNameElement(category.Item1.OrdererCategoryName),
                new Core.Elements.PriceTableStandardCategoryCodeElement(category.Item1.StandardCategoryCode),
                new Core.Elements.PriceTableStandardCategoryNameElement(category.Item1.StandardCategoryName),
                new Core.Elements.PriceTableCodeElement(priceTable.PriceTableCode),
                new Core.Elements.PriceTableElementTypeElement(elementType),
                GetNodes(allNodes, targetNode),
                new Core.Elements.NodeElement(targetNode)
                );
        }


        /// <summary>
        /// Builds the category path above a target by walking ParentNode links through the given
        /// rows. For example, with target 7 whose parent is category 4, whose parent is category 1,
        /// whose parent is not among the rows, the walk collects 4 and then 1 and returns [1, 4].
        /// </summary>
        private static IEnumerable<Core.Entities.Location.LocationListItemEntity> GetNodes(IEnumerable<HierarchyItemEntity> hierarchies, long targetNode)
        {
            var nodes = new List<Core.Entities.Location.LocationListItemEntity>();
            // If the target node is not among the rows, the loop never runs and the path is empty.
            var current = hierarchies.FirstOrDefault(x => x.Node == targetNode);
            while (current is not null)
            {
                var parent = hierarchies.FirstOrDefault(x => x.Node == current.ParentNode);
                // Only category parents are recorded, but the walk still climbs through a
                // non-category parent to reach the categories above it. The target itself is never
                // added.
                if (parent is not null && parent.IsCategory) nodes.Add(new Core.Entities.Location.LocationListItemEntity(
                    new Core.Elements.NodeElement(parent.Node),
                    new Core.Elements.LocationNameElement(parent.CategoryName)));
                // The walk ends when a parent node is not found among the rows, which marks the
                // top of the returned hierarchy.
                current = parent;
            }
            // The nodes were collected bottom-up, so they are reversed to give root first,
            // target's direct category last, and copied to an array.
            return nodes.AsEnumerable().Reverse().ToArray();
        }
    }
}
