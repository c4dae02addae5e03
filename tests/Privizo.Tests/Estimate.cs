/*
 * Builds one estimate in code and hands it to App, so the tests work on the same construction
 * manager that App holds. Reopen passes a construction read from a file through the same App call.
 * RowNames flattens a construction's stack tree to names for comparison.
 */
using System.Linq;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.Core.Managers;
using Privizo.Types;

namespace Privizo.Tests
{
    /// <summary>
    /// A small estimate opened through App as the client opens one (no unit-price databases): a
    /// heading "土工" with a basic unit price "砕石" of 3 at 1200.
    /// </summary>
    internal static class Estimate
    {
        /// <summary>
        /// Returns App's manager after the construction is reflected, not one made here, so callers
        /// act on App's current state.
        /// </summary>
        public static ConstructionManager Open()
        {
            var construction = new ConstructionEntity(
                new ConstructionNameElement("テスト工事"),
                new ConstructionTypeElement(ConstructionType.Single),
                new BusinessClassificationTypeElement(0),
                new LicenseDistrictCodeElement("01", "地区"),
                new OrdererCodeElement("01", "発注者"),
                new UnitPriceDistrictCodeElement("01", "単価地区"),
                new UnitPriceYearEntity(new UnitPriceYearElement("2024"), new UnitPriceMonthElement("04"), new UnitPriceRevisionElement(1)),
                StackViewType.HierarchicalType,
                2);
            // Set before ReflectConstruction so App is told no unit-price database exists; Reopen
            // does the same for constructions read from files.
            construction.ExistsUnitPriceKindDB.Value = false;
            construction.UnitPriceKind.BasicUnitPrices = new[]
            {
                new BasicUnitPriceUnitPriceKindEntity(new BasicUnitPriceYearElement("2024"), new BasicUnitPriceMonthElement("04"), new BasicUnitPriceRevisionElement(1), new BasicUnitPriceCategoryCodeElement("01")),
            };
            construction.UnitPriceKind.PriceTableStandards = new[]
            {
                new PriceTableStandardEntity(new PriceTableStandardYearElement("2024"), new PriceTableStandardMonthElement("04"), new PriceTableStandardRevisionElement(1)),
            };
            // The selected standard is taken from the list just set, which has one entry.
            construction.UnitPriceKind.SelectedPriceTableStandard = construction.UnitPriceKind.PriceTableStandards.First();
            construction.UnitPriceKind.PriceTables = new[]
            {
                new PriceTableUnitPriceKindEntity(new PriceTableStandardYearElement("2024"), new PriceTableStandardMonthElement("04"), new PriceTableStandardRevisionElement(1),
                    new PriceTableYearElement("2024"), new PriceTableMonthElement("04"), new PriceTableRevisionElement(1), new PriceTableOrdererCategoryCodeElement("01"),
                    new YardstickYearElement("2024"), new YardstickMonthElement("04"), new YardstickRevisionElement(1),
                    new ConstructionPackageYearElement("2024"), new ConstructionPackageMonthElement("04"), new ConstructionPackageRevisionElement(1), new DisplayOrderElement(1)),
            };
            // Undo and redo are set up for the stack view before the construction is reflected and
            // rows are added.
            Core.UndoRedo.UndoRedo.UndoRedoInitialize(DocumentViewType.Stack, null, null);
            App.ReflectConstruction(construction, string.Empty);
            var manager = App.RpConstructionManager.Value;
            // Both root nodes are set before any Add; the heading is then added under
            // construction.StackNodes.RootStackId.
            manager.StackManager.SetRootNode();
            manager.StackManager.SetRootPDFFloatedNode();

            var heading = new ClassificationStackEntity(construction.RoundSetting.Classification, Enumerable.Empty<ExpenseKindAggregateEntity>());
            heading.Name.Value = "土工";
            manager.StackManager.Add(construction.StackNodes.RootStackId, heading);
            var price = new BasicUnitPriceStackEntity(BasicUnitPriceType.Material);
            price.Name.Value = "砕石";
            price.UnitPrice.Value = "1200";
            price.SourceQuantity.Value = "3";
            // Added under the heading's StackId, giving root, heading, price; RowNames on this
            // estimate gives "土工" then "砕石", as the file and backup tests expect.
            manager.StackManager.Add(heading.StackId, price);
            return manager;
        }

        /// <summary>
        /// Opens a construction read from a file as the start screen does (here no unit-price
        /// database exists).
        /// </summary>
        public static ConstructionEntity Reopen(ConstructionEntity construction, string filePath)
        {
            construction.ExistsUnitPriceKindDB.Value = false;
            App.ReflectConstruction(construction, filePath);
            return App.RpConstructionManager.Value.Construction;
        }

        /// <summary>
        /// Takes the root's descendants in GetDescendants order, keeps the StackEntity ones and
        /// returns their names.
        /// </summary>
        public static string[] RowNames(ConstructionEntity construction) =>
            construction.StackNodes.GetDescendants(construction.StackNodes.RootStackId).OfType<StackEntity>().Select(x => x.Name.Value).ToArray();
    }
}
