/*
 * Keeps an ordered stack of screen sources, with the bottom layer as the home screen and the last
 * entry as the screen now shown. GoToNext pushes either a prepared source or one resolved from a
 * stack id through the PriceTableSelectionManager, while BackToPrevious, ReturnHome and GoTo pop
 * layers. Each of these calls CollectionChangeRaise after changing the stack, so the owner can
 * refresh its view. The query methods read only the ScreenLayers collection and match layers by
 * the Value of their stack ids.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Privizo.Core.Elements;
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Nodes;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.ScreenSources;
using Privizo.Function.DaikaHyouSentaku.Model.Interfaces;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Managers
{
    public class ScreenLayerManager
    {
        /// <summary>
        /// Resolves stack ids into price table entities and their child nodes; the constructor
        /// rejects null, so it is always set.
        /// </summary>
        public PriceTableSelectionManager PriceTableSelectionManager { get; }
        /// <summary>
        /// The top of the stack, or null when no screen has been pushed.
        /// </summary>
        public PriceTableDetailNodeScreenSourceEntity CurrentScreen => ScreenLayers.LastOrDefault();
        /// <summary>
        /// Index 0 is the home layer and the last index is the screen on display;
        /// ObservableCollection lets bound views follow pushes and pops.
        /// </summary>
        public ObservableCollection<PriceTableDetailNodeScreenSourceEntity> ScreenLayers { get; } =
            new ObservableCollection<PriceTableDetailNodeScreenSourceEntity>();

        public bool IsFocusWhenCollectionChangeRaise { get; set; } = true;
        public ScreenLayerManager(PriceTableSelectionManager priceTableSelectionManager)
        {
            PriceTableSelectionManager = priceTableSelectionManager ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// Invoked directly by every navigation method that changes the stack, so it must be
        /// assigned before navigation starts.
        /// </summary>
        public Action<ScreenLayerManager> CollectionChangeRaise { get; set; }

        public bool IsInProcessOfRendering { get; set; }

        public void BackToPrevious()
        {
            // On an empty stack nothing is removed, but the callback below still fires.
            if (ScreenLayers.Count() > 0)
            {
                ScreenLayers.RemoveAt(ScreenLayers.Count() - 1);
            }
            CollectionChangeRaise(this);
        }

        public void GoToNext(PriceTableDetailNodeScreenSourceEntity source)
        {
            // Nulls are rejected before any change, so the stack never holds a null layer.
            if (source == null)
            {
                throw new ArgumentNullException();
            }
            ScreenLayers.Add(source);
            CollectionChangeRaise(this);
        }

        /// <summary>
        /// Chooses what to push from the table's stack type: its condition screen when it has
        /// conditions, otherwise its own detail screen.
        /// </summary>
        public void GoToNext(StackIdElement stackId)
        {
            var priceTableSelectionEntity = PriceTableSelectionManager.GetPriceTableDetail(stackId);
            switch (priceTableSelectionEntity.StackType.Value)
            {
                case StackType.Yardstick:
                case StackType.SpecialYardstick:
                case StackType.OriginalYardstick:
                    {
                        var yardStickPriceTable = (priceTableSelectionEntity as YardstickPriceTableSelectionEntity) ?? throw new Exception();
                        // Conditions must be set before the detail can be shown, so the condition
                        // screen from the ConditionManager is pushed instead.
                        if (yardStickPriceTable.ConditionManager.HasAnyConditions)
                        {
                            var screenSource = yardStickPriceTable.ConditionManager.GetScreenSourceNode();
                            GoToNext(screenSource);
                        }
                        else
                        {
                            // With no conditions, the detail is fetched again by the entity's own
                            // StackId and wrapped, so the detail entity itself serves as the
                            // screen source.
                            var screen = (PriceTableSelectionManager.GetPriceTableDetail(yardStickPriceTable.StackId) as IPriceTableSelectionScreenSource) ?? throw new Exception();
                            GoToNext(new PriceTableDetailNodeScreenSourceEntity(yardStickPriceTable.StackId, screen));
                        }
                        break;
                    }

                case StackType.MachineOperation:
                case StackType.SpecialMachineOperation:
                case StackType.OriginalMachineOperation:
                    {
                        var machineOperationPriceTable = (priceTableSelectionEntity as MachineOperationPriceTableSelectionEntity) ?? throw new Exception();

                        if (machineOperationPriceTable.ConditionManager.HasAnyConditions)
                        {
                            var screenSource = machineOperationPriceTable.ConditionManager.GetScreenSourceNode();
                            GoToNext(screenSource);
                        }
                        else
                        {
                            var screen = (PriceTableSelectionManager.GetPriceTableDetail(machineOperationPriceTable.StackId) as IPriceTableSelectionScreenSource) ?? throw new Exception();
                            GoToNext(new PriceTableDetailNodeScreenSourceEntity(machineOperationPriceTable.StackId, screen));
                        }
                        break;
                    }

                case StackType.ConstructionPackage:
                case StackType.SpecialConstructionPackage:
                case StackType.OriginalConstructionPackage:
                    {
                        var constructionPackagePriceTable = (priceTableSelectionEntity as ConstructionPackagePriceTableSelectionEntity) ?? throw new Exception();

                        if (constructionPackagePriceTable.ConditionManager.HasAnyConditions)
                        {
                            var screenSource = constructionPackagePriceTable.ConditionManager.GetScreenSourceNode();
                            GoToNext(screenSource);
                        }
                        else
                        {
                            // Construction packages require the narrower construction package
                            // screen source interface; an entity without it throws.
                            var screen =
                                (PriceTableSelectionManager.GetPriceTableDetail(constructionPackagePriceTable.StackId) as
                                    IPriceTableSelectionConstructionPackageScreenSource) ?? throw new Exception();
                            GoToNext(new PriceTableDetailNodeScreenSourceEntity(constructionPackagePriceTable.StackId,
                                        screen));
                        }

                        break;
                    }
                    case StackType.ConstructionPackageDetails:
                    case StackType.SpecialConstructionPackageDetails:
                    {
                        // A details row has no screen of its own, so navigation recurses into its
                        // first child's stack id. With no children, nothing is pushed and no
                        // callback fires.
                        var childNode = PriceTableSelectionManager.GetPriceTableChildrenNodes(stackId).FirstOrDefault();
                        if (childNode != null)
                        {
                            GoToNext(childNode.Stack.StackId);
                        }
                        break;
                    }
                case StackType.SundryExpense:
                case StackType.RateDetail:
                case StackType.Memo:
                case StackType.AdjustmentPrice:
                case StackType.ExpenseItem:
                case StackType.Unknown:
                // Other stack types open no screen: the stack is unchanged and no callback fires.
                default:
                    return;
            }
        }

        public void ReturnHome()
        {
            // With one layer or none there is nothing above home, so neither a removal nor a
            // callback happens.
            if (ScreenLayers.Count() > 1)
            {
                // Removes from the top down and keeps index 0, so [A, B, C] becomes [A].
                for (var i = ScreenLayers.Count() - 1; i > 0; i--)
                {
                    ScreenLayers.RemoveAt(i);
                }
                CollectionChangeRaise(this);
            }
        }
        /// <summary>
        /// Pops every layer above the first layer whose stack id matches.
        /// </summary>
        public void GoTo(StackIdElement stackId)
        {
            // If the same id appears more than once, the lowest match wins and everything above it
            // is dropped.
            var target = ScreenLayers.Where(x => x.ScreenSourceStackId.Value == stackId.Value).FirstOrDefault();
            if (target == null) return;

            int targetIndex = ScreenLayers.IndexOf(target);
            // When the target is already the top, the stack is left alone and no callback fires.
            if (targetIndex >= ScreenLayers.Count() - 1)
                return;

            // Works from the top down so the indexes still to visit stay valid. For [A, B, C, D]
            // with target B, index 1, it removes D and then C, leaving [A, B].
            for (int i = ScreenLayers.Count() - 1; i >= (targetIndex + 1); i--)
                ScreenLayers.RemoveAt(i);

            CollectionChangeRaise(this);
        }

        /// <summary>
        /// Returns the stack id of the price table that the top screen belongs to. Detail screens
        /// are the table entities themselves, while condition and material screens point to their
        /// ParentPriceTable.
        /// </summary>
        public StackIdElement GetLastPriceTableStackId()
        {
            var currentScreen = ScreenLayers.LastOrDefault();
            // An empty stack gives null rather than throwing.
            if (currentScreen == null) return null;
            switch (currentScreen.ScreenSource.ScreenType)
            {
                case PriceTableSelectionScreenType.YardstickDetail:
                    var yardstickPriceTable = (currentScreen.ScreenSource as YardstickPriceTableSelectionEntity) ?? throw new Exception();

                    return yardstickPriceTable.StackId;
                case PriceTableSelectionScreenType.MachineOperationDetail:
                    var machineOperationPriceTable = (currentScreen.ScreenSource as MachineOperationPriceTableSelectionEntity) ?? throw new Exception();

                    return machineOperationPriceTable.StackId;

                case PriceTableSelectionScreenType.ConstructionPackageDetail:

                    var constructionPackagePriceTable = (currentScreen.ScreenSource as ConstructionPackagePriceTableSelectionEntity) ?? throw new Exception();

                    return constructionPackagePriceTable.StackId;

                case PriceTableSelectionScreenType.YardstickCondition:
                case PriceTableSelectionScreenType.MachineOperationCondition:
                case PriceTableSelectionScreenType.ConstructionPackageCondition:

                    var condtionsPriceTable = (currentScreen.ScreenSource as ConditionScreenSourceEntity) ?? throw new Exception();

                    return condtionsPriceTable.ParentPriceTable.StackId;

                case PriceTableSelectionScreenType.MaterialSelection:
                    var materialPriceTable = (currentScreen.ScreenSource as MaterialSelectionScreenSourceEntity) ?? throw new Exception();

                    return materialPriceTable.ParentPriceTable.StackId;

                case PriceTableSelectionScreenType.Table:
                    // The table list screen belongs to no single price table, so the result is
                    // null.
                    return null;

                default:
                    // Any other screen type on top throws, so new screen types need their own case
                    // here.
                    throw new NotSupportedException();
            }
        }
        public bool IsCurrentScreenTopLayer()
        {
            if (CurrentScreen == null) return false;
            // Takes the index of the first layer sharing the top screen's stack id. If the top id
            // also appears lower down, that lower index is used.
            int currentIndex = ScreenLayers.Select(x => x.ScreenSourceStackId).ToList().FindIndex(x => x.Value == CurrentScreen.ScreenSourceStackId.Value);
            if (currentIndex == -1) return false;

            // Home is index 0, or index 1 when the bottom layer is the table list. For [Table, X]
            // with X on top, the index is 1, so the result is true.
            int desiredIndex = 0;
            if (ScreenLayers.FirstOrDefault()?.ScreenSource.ScreenType == PriceTableSelectionScreenType.Table) desiredIndex = 1; // This is a spcial screen for first page.
            if (currentIndex == desiredIndex) return true;
            return false;
        }

        public bool IsTableView(StackIdElement stackId)
        {
            // Checks only the lowest layer with this stack id; an id not in the stack gives false.
            var node = ScreenLayers.Where(x => x.ScreenSourceStackId.Value == stackId.Value).FirstOrDefault();
            if (node == null) return false;
            return node.ScreenSource.ScreenType == PriceTableSelectionScreenType.Table;
        }

        public bool IsCurrentScreenBackable()
        {
            if (CurrentScreen == null) return false;
            // True when a layer lies under the current one. The first-match lookup gives false
            // when the top id also sits at index 0.
            int currentIndex = ScreenLayers.Select(x => x.ScreenSourceStackId).ToList().FindIndex(x => x.Value == CurrentScreen.ScreenSourceStackId.Value);
            if (currentIndex > 0) return true;
            return false;
        }
        /// <summary>
        /// True when the stack did not start from the table list screen, meaning it was opened
        /// straight onto a table's own screen. An empty stack gives false.
        /// </summary>
        public bool IsConditionReconfiguring()
        {
            var target = ScreenLayers.FirstOrDefault();
            if (target == null) return false;
            if (target.ScreenSource.ScreenType != PriceTableSelectionScreenType.Table) return true;
            return false;
        }

    }
}
