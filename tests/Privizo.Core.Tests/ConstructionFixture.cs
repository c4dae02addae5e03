/*
 * Builds and opens the estimate that the core tests share. NewConstruction makes a single
 * construction with one basic unit price kind, one price table standard and one price table. Open
 * turns it into a live ConstructionManager that becomes the core context. Tests call
 * NewConstruction, may change the construction, and then call Open before adding any stacks.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.Core.Managers;
using Privizo.Types;
using System.Linq;

namespace Privizo.Core.Tests
{
    /// <summary>
    /// An estimate opened the way the client opens a saved one: a construction handed to
    /// ConstructionManager.Reflect, which builds the managers, and set as the core context.
    /// It has no unit price kind database, so master data is what the test gives it.
    /// </summary>
    internal static class ConstructionFixture
    {
        /// <summary>
        /// Each call builds a new entity, so a test can change its round settings before Open
        /// without affecting other tests.
        /// </summary>
        public static ConstructionEntity NewConstruction()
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
            construction.ExistsUnitPriceKindDB.Value = false;
            construction.UnitPriceKind.BasicUnitPrices = new[]
            {
                new BasicUnitPriceUnitPriceKindEntity(new BasicUnitPriceYearElement("2024"), new BasicUnitPriceMonthElement("04"), new BasicUnitPriceRevisionElement(1), new BasicUnitPriceCategoryCodeElement("01")),
            };
            construction.UnitPriceKind.PriceTableStandards = new[]
            {
                new PriceTableStandardEntity(new PriceTableStandardYearElement("2024"), new PriceTableStandardMonthElement("04"), new PriceTableStandardRevisionElement(1)),
            };
            // The selected standard is the only entry of PriceTableStandards.
            construction.UnitPriceKind.SelectedPriceTableStandard = construction.UnitPriceKind.PriceTableStandards.First();
            construction.UnitPriceKind.PriceTables = new[]
            {
                new PriceTableUnitPriceKindEntity(new PriceTableStandardYearElement("2024"), new PriceTableStandardMonthElement("04"), new PriceTableStandardRevisionElement(1),
                    new PriceTableYearElement("2024"), new PriceTableMonthElement("04"), new PriceTableRevisionElement(1), new PriceTableOrdererCategoryCodeElement("01"),
                    new YardstickYearElement("2024"), new YardstickMonthElement("04"), new YardstickRevisionElement(1),
                    new ConstructionPackageYearElement("2024"), new ConstructionPackageMonthElement("04"), new ConstructionPackageRevisionElement(1), new DisplayOrderElement(1)),
            };
            return construction;
        }

        public static ConstructionManager Open(ConstructionEntity construction, bool setRoot = true)
        {
            // Undo and redo are initialised for the stack view on every Open, before the manager
            // is built. Tests that call Undo rely on this.
            UndoRedo.UndoRedo.UndoRedoInitialize(DocumentViewType.Stack, null, null);
            var manager = new ConstructionManager();
            manager.Reflect(construction);
            // The context is set after Reflect, so it holds a manager that already has its
            // construction.
            CoreContext.SetInstance(manager);
            // Roots are made for both the main tree and the floated tree. With setRoot false,
            // neither exists and the caller must create them.
            if (setRoot)
            {
                manager.StackManager.SetRootNode();
                manager.StackManager.SetRootPDFFloatedNode();
            }
            return manager;
        }
    }
}
