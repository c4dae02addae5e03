/*
 * Pairs a screen's stack id with the screen source it shows, and derives that screen's display
 * name. GetName switches on the source's ScreenType and casts the source to the class that type
 * implies. Detail screens use their own price table's name, condition and material selection
 * screens use their parent table's name, and the table screen gets a fixed title.
 */
namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.ScreenSources
{
    using Privizo.Core.Elements;
    using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
    using Privizo.Function.DaikaHyouSentaku.Model.Interfaces;
    using Privizo.Function.DaikaHyouSentaku.Model.Types;
    using System;

    public class PriceTableDetailNodeScreenSourceEntity
    {
        public StackIdElement ScreenSourceStackId { get; set; }

        public IPriceTableSelectionScreenSource ScreenSource { get; set; }
        
        public PriceTableDetailNodeScreenSourceEntity(
            StackIdElement stackId,
            IPriceTableSelectionScreenSource screenSource)
        {
            // Both arguments are required, and a null for either throws at construction, so
            // GetName can read ScreenSource without a null check.
            ScreenSourceStackId = stackId ?? throw new ArgumentNullException();
            ScreenSource = screenSource ?? throw new ArgumentNullException();
        }

        public string GetName()
        {
            switch (ScreenSource.ScreenType)
            {
                // If ScreenType and the actual class disagree, the as-cast yields null and a plain
                // Exception is thrown.
                case PriceTableSelectionScreenType.YardstickDetail:
                    return (ScreenSource as YardstickPriceTableSelectionEntity ?? throw new Exception()).Name.Value;
                case PriceTableSelectionScreenType.MachineOperationDetail:
                    return (ScreenSource as MachineOperationPriceTableSelectionEntity ?? throw new Exception()).Name.Value;
                case PriceTableSelectionScreenType.ConstructionPackageDetail:
                    return (ScreenSource as ConstructionPackagePriceTableSelectionEntity ?? throw new Exception()).Name.Value;
                // All three condition types share one entity class and take the name of the table
                // they belong to.
                case PriceTableSelectionScreenType.YardstickCondition:
                case PriceTableSelectionScreenType.MachineOperationCondition:
                case PriceTableSelectionScreenType.ConstructionPackageCondition:
                    return (ScreenSource as ConditionScreenSourceEntity ?? throw new Exception()).ParentPriceTable.Name.Value;
                case PriceTableSelectionScreenType.MaterialSelection:
                    return (ScreenSource as MaterialSelectionScreenSourceEntity ?? throw new Exception()).ParentPriceTable.Name.Value;
                case PriceTableSelectionScreenType.Table:
                    return "選択画面";
                // Any other screen type value throws NotSupportedException.
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
