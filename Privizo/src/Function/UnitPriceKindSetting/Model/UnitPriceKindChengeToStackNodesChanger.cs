/*
 * Rebuilds the stacks of a construction estimate after its unit price kind has changed. Change
 * first remaps work areas. It then processes the main tree and the PDF-floated tree in turn: it
 * resets the expense-kind aggregates and corrections of branch stacks, sorts the remaining stacks
 * by kind, and matches each one by code against the PDF candidates collected in the constructor.
 * Matching produces (old, new, manager) tuples, and a final loop either swaps in the new stack or
 * rebuilds a price table tree from the manager. User settings from the old stacks are carried over
 * (conditions, correction state, aggregate overrides, names and quantities), and a stack without
 * exactly one match becomes an UnknownStackEntity.
 */
using Privizo.Common;
using Privizo.Common.Format;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.ClassificationSummary;
using Privizo.Core.Entities.Correction;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Master.Corrections;
using Privizo.Core.Entities.PDFSource;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Inheritences;
using Privizo.Core.Interfaces.PDFSource;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.Core.StackData;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.MaterialSelections;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Nodes;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Function.NewCreatePDFExcel.Model;
using Privizo.Model.Corrections.Utilities;
using Privizo.Model.DocumentRegistration;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using XMLParserLibrary.Entities;
using Privizo.Common.Utility;

namespace Privizo.Function.UnitPriceKindSetting.Model
{
    /// <summary>
    /// The constructor reads the candidates and the connection pool once, from the construction as
    /// it is at that moment. Change then works against that snapshot throughout, so an instance
    /// reflects whatever unit price kind was set before it was constructed.
    /// </summary>
    public class UnitPriceKindChengeToStackNodesChanger
    {
        /// <summary>
        /// Resolved through App on every access, so it always points at the current construction's
        /// main tree; nothing is cached in this class.
        /// </summary>
        private StackNodeCollection StackNodes { get => App.RpConstructionManager.Value.Construction.StackNodes; }

        /// <summary>
        /// The second tree, holding stacks floated from PDF. Every step that reads or replaces
        /// nodes chooses between this tree and StackNodes through an isFloatedStacks flag.
        /// </summary>
        private StackNodeCollection PDFFloatedStackNodes { get => App.RpConstructionManager.Value.Construction.PDFFloatedStackNodes; }

        /// <summary>
        /// Also resolved through App on every access. All additions, replacements and master
        /// lookups below go through this manager.
        /// </summary>
        private StackManager StackManager { get => App.RpConstructionManager.Value.StackManager; }

        /// <summary>
        /// Built once from the construction's basic unit prices and passed to every
        /// CreateStackByPDFCandidate call, so all candidate stacks in one run are built against the
        /// same pool.
        /// </summary>
        private BasicUnitPriceDBConnectionPool BasicUnitPriceDBConnectionPool { get; }

        /// <summary>
        /// Basic unit price candidates followed by price table candidates. Every lookup matches on
        /// Code, so a code that appears twice yields two hits, and most callers then treat the item
        /// as unmatched because they require exactly one.
        /// </summary>
        private List<IUnitPriceChangeCandidate> CandidateItems { get; } = new List<IUnitPriceChangeCandidate>();

        public UnitPriceKindChengeToStackNodesChanger()
        {
            // Reads the basic unit prices of the construction's current UnitPriceKind.
            BasicUnitPriceDBConnectionPool = new BasicUnitPriceDBConnectionPool(StackManager.Construction.UnitPriceKind.BasicUnitPrices);
            // The two candidate lists are filled here only; nothing later adds to or removes from
            // CandidateItems.
            CandidateItems.AddRange(StackManager.Construction.BasicUnitPriceAccessor.GetPDFCandidateBasicUnitPrices());
            CandidateItems.AddRange(StackManager.Construction.PriceTableAccessor.GetPDFCandidatePriceTables());
        }

        /// <summary>
        /// The order is fixed: work areas are remapped on the main tree, then StackChange runs on
        /// the main tree and then on the floated tree. Within one StackChange every replacement
        /// tuple is collected before any is applied, so the selection queries see the tree as it
        /// was at the start of that pass.
        /// </summary>
        public void Change()
        {
            // StackAreaChange scans StackNodes only, so floated stacks keep the work areas they
            // had.
            StackAreaChange();
            StackChange(StackNodes, false);
            // The floated tree is processed after the main tree. Each pass reads its own tree
            // through targetStackNodes.
            StackChange(PDFFloatedStackNodes, true);

            // Local worker for one tree. The flag is threaded into every helper so that descendant
            // lookups, the upper-package check and the final replace calls all go to the same
            // tree.
            void StackChange(StackNodeCollection targetStackNodes, bool isFloatedStacks)
            {
                // Branch stacks are those of type Classification, OriginalBasicUnitPrice,
                // RegistrationBasicUnitPrice, SpecialYardstick or SpecialMachineOperation. The
                // query is lazy and is enumerated separately by each of the two reset calls below.
                var currentStackNodeEntityStacks = targetStackNodes.Select(x => x.Stack).Where(x => x.StackType.Value == StackType.Classification || x.StackType.Value == StackType.OriginalBasicUnitPrice || x.StackType.Value == StackType.RegistrationBasicUnitPrice || x.StackType.Value == StackType.SpecialYardstick || x.StackType.Value == StackType.SpecialMachineOperation).OfType<IStack>();

                // Both resets run before any replacement, so the branch stacks already hold the
                // current master lists of aggregates and corrections when the matched stacks
                // around them are rebuilt.
                ExpenseKindAggregatesChangeBranchStacks(currentStackNodeEntityStacks, isFloatedStacks);

                CorrectionsChangeBranchStacks(currentStackNodeEntityStacks);

                // A tuple with a null manager means NewStack is swapped in directly. A non-null
                // manager means a price table must be rebuilt from it, and NewStack is then either
                // the manager's top stack or null.
                List<(IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager)> targetStacks = new List<(IStack, IStack, PriceTableSelectionManager)>();

                {
                    //判別不能ノード
                    var unknownStacks = targetStackNodes.Select(x => x.Stack).OfType<UnknownStackEntity>();
                    // Every UnknownStackEntity is retried, so an item left undetermined by an
                    // earlier change is matched again against the current candidates.
                    targetStacks.AddRange(UnknownStacksChange(unknownStacks, isFloatedStacks));
                }

                {
                    //代価表ルートのノード
                    var priceTableStackEntities = targetStackNodes.Select(x => x.Stack).OfType<PriceTableStackEntity>().Where(x => x.IsRootPriceTable.Value || !x.IsRootPriceTable.Value && !targetStackNodes.GetAncestors(x).OfType<PriceTableStackEntity>().Any());
                    // A price table counts as a root when it is flagged IsRootPriceTable, or when
                    // no ancestor is a PriceTableStackEntity. Nested price tables are skipped here
                    // because they are rebuilt together with their root.
                    targetStacks.AddRange(RootPriceTablesChange(priceTableStackEntities, isFloatedStacks));
                }

                {
                    //特殊ヤードステックスのノード
                    var specialYardstickStackEntities = targetStackNodes.Select(x => x.Stack).OfType<SpecialYardstickStackEntity>().Where(x => x.Source != null);
                    // Only special yardsticks with a Source are processed. They are updated in
                    // place through UpdateSource and add no tuple.
                    SpecialYardstickStackChange(specialYardstickStackEntities);
                }

                {
                    //特殊機械損料スタックのノード
                    var specialMachineOperationStackEntities = targetStackNodes.Select(x => x.Stack).OfType<SpecialMachineOperationStackEntity>().Where(x => x.Source != null);
                    // Same as the special yardsticks: only those with a Source, updated in place,
                    // with no tuple.
                    SpecialMachineOperationStackChange(specialMachineOperationStackEntities);
                }

                //特殊工事パッケージスタック
                {
                    // All special construction packages are taken, including those without a
                    // Source. For those GetTargetCandidateItem returns nothing, so they become
                    // unknown stacks.
                    var specialConstructionPackageStackEntities = targetStackNodes.Select(x => x.Stack).OfType<SpecialConstructionPackageStackEntity>();
                    targetStacks.AddRange(SpecialConstructionPackageStacksChange(specialConstructionPackageStackEntities, isFloatedStacks));
                }

                //基本単価スタックノード
                {
                    // Plain basic unit prices that stand on their own, outside any price table.
                    var independentBasicUnitPrices = targetStackNodes
                        .Select(x => x.Stack)
                        .OfType<BasicUnitPriceStackEntity>()
                        .Where(x =>
                        {
                            // Original basic unit prices were already reset as branch stacks and
                            // are not matched again.
                            if (x.StackType.Value == Types.StackType.OriginalBasicUnitPrice)
                                return false;

                            // A basic unit price whose ancestors include a yardstick, machine
                            // operation or construction package (plain, special or original)
                            // belongs to that price table and is rebuilt with it, so it is
                            // skipped. For example, a basic unit price under a Yardstick returns
                            // false here.
                            if (targetStackNodes.GetAncestors(x).ToArray().Any(a => a.StackType.Value == Types.StackType.Yardstick || a.StackType.Value == Types.StackType.MachineOperation || a.StackType.Value == Types.StackType.ConstructionPackage || a.StackType.Value == Types.StackType.SpecialConstructionPackage ||
                            a.StackType.Value == Types.StackType.OriginalYardstick || a.StackType.Value == Types.StackType.OriginalMachineOperation || a.StackType.Value == Types.StackType.OriginalConstructionPackage))
                                return false;

                            // Registration basic unit prices are excluded as well; they were
                            // handled as branch stacks.
                            return x.StackType.Value != Types.StackType.RegistrationBasicUnitPrice;
                        });
                    // Each remaining basic unit price yields one tuple: either a matched candidate
                    // or an unknown stack.
                    targetStacks.AddRange(IndependentBasicUnitPricesChange(independentBasicUnitPrices));
                }

                //経費ノード
                {
                    // Expense stacks (sundry expense, rate detail, memo) that stand outside any
                    // price table.
                    var independentSystemUnitPrices = targetStackNodes
                        .Select(x => x.Stack)
                        .OfType<SystemUnitPriceStackEntity>()
                        .Where(x =>
                        {
                            // Without a basic unit price code there is nothing to match Code
                            // against, so the stack is left untouched.
                            if (string.IsNullOrEmpty(x.BasicUnitPriceCode.Value))
                                return false;

                            // The same ancestor rule as for basic unit prices: expenses inside a
                            // price table are rebuilt with that table.
                            if (targetStackNodes.GetAncestors(x).ToArray().Any(a => a.StackType.Value == Types.StackType.Yardstick || a.StackType.Value == Types.StackType.MachineOperation || a.StackType.Value == Types.StackType.ConstructionPackage || a.StackType.Value == Types.StackType.SpecialConstructionPackage ||
                            a.StackType.Value == Types.StackType.OriginalYardstick || a.StackType.Value == Types.StackType.OriginalMachineOperation || a.StackType.Value == Types.StackType.OriginalConstructionPackage))
                                return false;

                            return true;
                        });
                    // These tuples are applied in the final loop together with all the others.
                    targetStacks.AddRange(IndependentSystemUnitPricesChange(independentSystemUnitPrices));
                }

                //置き換え処理
                foreach (var targetStack in targetStacks)
                {
                    // Special construction packages take their own path. When a manager is
                    // present, the old stack stays in the tree and is updated in place; without
                    // one, the tuple holds an unknown stack that replaces it.
                    if (targetStack.OldStack is SpecialConstructionPackageStackEntity specialConstructionPackageStackEntity)
                    {
                        if (targetStack.PriceTableSelectionManager != null)
                        {
                            // Reached only when CreateStackByCandidateSpecialConstructionPackage
                            // found matching detail structure and returned NewStack as null.
                            UpdateSpecialConstructionPackageStackEntity(specialConstructionPackageStackEntity, targetStack.PriceTableSelectionManager, isFloatedStacks);
                        }
                        else
                        {
                            ReplaceStack(specialConstructionPackageStackEntity, targetStack.NewStack, isFloatedStacks);
                        }
                    }
                    else
                    {
                        // A manager means the new item is a yardstick, machine operation or
                        // construction package whose subtree has to be rebuilt. Otherwise NewStack
                        // is complete and is swapped in directly.
                        if (targetStack.PriceTableSelectionManager != null)
                        {
                            // NewStack is not used on this path; the new stack is resolved again
                            // from the manager's top node.
                            ReplaceStackPriceTable(targetStack.OldStack, targetStack.PriceTableSelectionManager, isFloatedStacks);
                        }
                        else
                        {
                            ReplaceStack(targetStack.OldStack, targetStack.NewStack, isFloatedStacks);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Remaps each changeable stack's level-0 area (StackArea1) and level-1 area (StackArea2)
        /// to the current construction's area list. If a level-0 area matches on node, parent,
        /// code, name and type, or on code alone, the level-1 step runs next. If the code is gone,
        /// the stack falls back to the direct construction cost area.
        /// </summary>
        private void StackAreaChange()
        {
            // Only main-tree stacks that StackManager reports as changeable are remapped; each is
            // treated as a StackEntity to reach its area fields.
            var canChangeStackAreaStacks = StackNodes.Where(x => StackManager.IsCanChangeStackArea(x.Stack.StackId)).Select(x => x.Stack as StackEntity);

            // The level-0 list is fetched once and reused for every stack.
            var level0Items = StackManager.GetStackAreaLevel0Items();

            foreach (var canChangeStackAreaStack in canChangeStackAreaStacks)
            {
                // A full match requires all five fields to be equal. Any difference, for example a
                // renamed area with the same code, falls through to the code-only check.
                if (!level0Items.Any(x => x.Node.Value == canChangeStackAreaStack.StackArea1.Node.Value && x.ParentNode.Value == canChangeStackAreaStack.StackArea1.ParentNode.Value && x.StackAreaCode.Value == canChangeStackAreaStack.StackArea1.StackAreaCode.Value && x.StackAreaName.Value == canChangeStackAreaStack.StackArea1.StackAreaName.Value && x.StackAreaType.Value == canChangeStackAreaStack.StackArea1.StackAreaType.Value))
                {
                    // Code-only match: the area still exists under its old code but with other
                    // attributes.
                    if (level0Items.Any(x => x.StackAreaCode.Value == canChangeStackAreaStack.StackArea1.StackAreaCode.Value))
                    {
                        var one = level0Items.First(x => x.StackAreaCode.Value == canChangeStackAreaStack.StackArea1.StackAreaCode.Value);
                        // Both the full-match and the code-match paths end in the level-1 step,
                        // which looks up the level-0 entity again by code from the new list. The
                        // variable on the line above is not used further.
                        StackAreaLevel1ItemChange(canChangeStackAreaStack, level0Items);
                    }
                    else
                    {
                        // No area with the old code exists any more, so the stack moves to the
                        // construction's direct construction cost area with an empty level-1 area.
                        StackManager.UpdateStackArea(canChangeStackAreaStack, StackManager.Construction.Expense.DirectConstructionCostStackArea, StackAreaEntity.Empty);
                    }
                }
                else
                {
                    // Full match: the level-0 area is rewritten from the new list together with
                    // the level-1 result.
                    StackAreaLevel1ItemChange(canChangeStackAreaStack, level0Items);
                }
            }
        }

        /// <summary>
        /// Picks the level-1 area under the stack's level-0 node and writes both levels with
        /// UpdateStackArea. The order of preference is: no level-1 areas at all gives empty; a full
        /// match gives that area; a code match gives the first area with that code; otherwise a
        /// fresh area of type None.
        /// </summary>
        private void StackAreaLevel1ItemChange(StackEntity canChangeStackAreaStack, IEnumerable<StackAreaEntity> stackAreaLevel0Items)
        {
            // A stack with no level-1 area returns here, and its level-0 area is not rewritten
            // either.
            if (canChangeStackAreaStack.StackArea2.StackAreaType.Value == StackAreaType.None)
                return;

            // Callers reach this method only after an area with this code was found in the list,
            // so First finds one. The entity written back is the one from the new list, not the
            // stack's old object.
            var oldlevel0StackAreaEntity = stackAreaLevel0Items.First(x => x.StackAreaCode.Value == canChangeStackAreaStack.StackArea1.StackAreaCode.Value);

            //工区②を元に判定する。
            var stackAreaLevel1Items = StackManager.GetStackAreaLevel1Items(oldlevel0StackAreaEntity.Node.Value);

            // The level-0 node now has no level-1 areas, so StackArea2 is cleared to
            // StackAreaEntity.Empty.
            if (!stackAreaLevel1Items.Any())
            {
                //工区２が存在しなければ
                StackManager.UpdateStackArea(canChangeStackAreaStack, oldlevel0StackAreaEntity, StackAreaEntity.Empty);
                return;
            }
            else if (stackAreaLevel1Items.Any(x => x.Node.Value == canChangeStackAreaStack.StackArea2.Node.Value && x.ParentNode.Value == canChangeStackAreaStack.StackArea2.ParentNode.Value && x.StackAreaCode.Value == canChangeStackAreaStack.StackArea2.StackAreaCode.Value && x.StackAreaName.Value == canChangeStackAreaStack.StackArea2.StackAreaName.Value && x.StackAreaType.Value == canChangeStackAreaStack.StackArea2.StackAreaType.Value))
            {
                //工区②が完全一致していたら
                var newStackAreaEntity = stackAreaLevel1Items.First(x => x.Node.Value == canChangeStackAreaStack.StackArea2.Node.Value && x.ParentNode.Value == canChangeStackAreaStack.StackArea2.ParentNode.Value && x.StackAreaCode.Value == canChangeStackAreaStack.StackArea2.StackAreaCode.Value && x.StackAreaName.Value == canChangeStackAreaStack.StackArea2.StackAreaName.Value && x.StackAreaType.Value == canChangeStackAreaStack.StackArea2.StackAreaType.Value);
                // All five fields are equal, so the stack's level-1 area is bound to the entity
                // from the new list.
                StackManager.UpdateStackArea(canChangeStackAreaStack, oldlevel0StackAreaEntity, newStackAreaEntity);
                return;
            }
            else if (stackAreaLevel1Items.Any(x => x.StackAreaCode.Value == canChangeStackAreaStack.StackArea2.StackAreaCode.Value))
            {
                //工区②コードが一致していたら
                var newStackAreaEntity = stackAreaLevel1Items.First(x => x.StackAreaCode.Value == canChangeStackAreaStack.StackArea2.StackAreaCode.Value);
                // Same code with other attributes: the first area carrying that code is used.
                StackManager.UpdateStackArea(canChangeStackAreaStack, oldlevel0StackAreaEntity, newStackAreaEntity);
                return;
            }
            else
            {
                // The level-1 code is gone under this node. The stack keeps its level-0 area and
                // gets a new level-1 area of type None, with node and parent 0.
                StackManager.UpdateStackArea(canChangeStackAreaStack, oldlevel0StackAreaEntity, new StackAreaEntity(0, 0, "", "指定なし", StackAreaType.None));
            }
        }

        /// <summary>
        /// 判別不能で管理されたスタックをする。
        /// </summary>
        private IEnumerable<(IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager)> UnknownStacksChange(IEnumerable<UnknownStackEntity> unknownStacks, bool isFloatedStacks)
        {
            // An empty input returns an empty sequence, which keeps the AddRange in StackChange a
            // no-op.
            if (!unknownStacks.Any())
                return Enumerable.Empty<(IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager)>();

            List<(IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager)> targetStacks = new List<(IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager)>();

            foreach (var stack in unknownStacks)
            {
                // An unknown stack that came from a price table PDF is matched through its parent
                // row's grid contents; any other unknown stack is matched through the stack
                // itself.
                var priceTablePDFSourceEntity = stack.PDFSource as PriceTablePDFSourceEntity;

                //近いものを予測で抽出
                var candidateItems = priceTablePDFSourceEntity != null
                    ? CandidateItemUtility.GetTargetCandidateItems(priceTablePDFSourceEntity.GridContentsCoreFromParent, CandidateItems)
                    : CandidateItemUtility.GetTargetCandidateItems(stack, CandidateItems);

                // The first candidate wins. Unlike every other kind in this class, an unknown
                // stack does not need exactly one candidate. Only a price table PDF source is
                // passed on, and no descendants, so for a price table candidate
                // PriceTableConditionSetting takes its Unknown branch.
                if (candidateItems.IsCandidateExists)
                {
                    //候補があれば置き換え対象
                    var targetStack = CreateStackByCandidate(stack, candidateItems.CandidateItems.First(), priceTablePDFSourceEntity, null);
                    targetStacks.Add(targetStack);
                }
                else
                {
                    //該当がない場合は、Unknownを作る。
                    var targetStack = CreateUnknownStack(stack, stack.PDFSource, isFloatedStacks);
                    // With no candidate, the unknown stack is rebuilt as a fresh unknown stack,
                    // with the tree flag passed on.
                    targetStacks.Add(targetStack);
                }
            }

            // The list is materialised, so StackChange's AddRange does not rerun the matching.
            return targetStacks;
        }

        /// <summary>
        /// 代価表のルートノードを変更する。
        /// </summary>
        private IEnumerable<(IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager)> RootPriceTablesChange(IEnumerable<PriceTableStackEntity> oldRootPriceTables, bool isFloatedStacks)
        {
            // An empty input returns an empty sequence, as in the other matchers.
            if (!oldRootPriceTables.Any())
                return Enumerable.Empty<(IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager)>();

            List<(IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager)> targetStacks = new List<(IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager)>();

            foreach (var oldPriceTable in oldRootPriceTables)
            {
                // Matches by the code belonging to the old stack's own StackType. A price table
                // stack of a type that GetTargetCandidateItem does not list throws
                // NotSupportedException.
                var targetItems = GetTargetCandidateItem(oldPriceTable);

                //ターゲットにしたものが1つならば
                if (targetItems.Count() == 1)
                {
                    // The old descendants are collected from the tree being processed, and ToArray
                    // fixes the list before any replacement. They supply the conditions of the old
                    // child price tables for the recursive condition replay.
                    List<StackNodeEntity> replaceTargetDescendantsSelfItem = new List<StackNodeEntity>();
                    if (isFloatedStacks)
                    {
                        replaceTargetDescendantsSelfItem.AddRange(PDFFloatedStackNodes.GetDescendantStackNodes(oldPriceTable.StackId).ToArray());
                    }
                    else
                    {
                        replaceTargetDescendantsSelfItem.AddRange(StackManager.Construction.StackNodes.GetDescendantStackNodes(oldPriceTable.StackId).ToArray());
                    }

                    // The PDF source is passed unchanged; CreateStackByCandidate copies it onto
                    // the new stack or the manager's top stack.
                    var targetStack = CreateStackByCandidate(oldPriceTable, targetItems.First(), oldPriceTable.PDFSource, replaceTargetDescendantsSelfItem);
                    targetStacks.Add(targetStack);
                }
                else
                {
                    //代価表だが、該当がない場合は、Unknownを作る。
                    var targetStack = CreateUnknownStack(oldPriceTable, oldPriceTable.PDFSource, isFloatedStacks);
                    // Zero matches and several matches both end here, so an ambiguous code is
                    // treated like a missing one.
                    targetStacks.Add(targetStack);
                }
            }

            return targetStacks;
        }

        /// <summary>
        /// 特殊ヤードスティックスの置き換え
        /// </summary>
        private void SpecialYardstickStackChange(IEnumerable<SpecialYardstickStackEntity> oldSpecialYardstickStacks)
        {
            // An empty input returns at once. The caller has already filtered out stacks without a
            // Source.
            if (!oldSpecialYardstickStacks.Any())
                return;

            foreach (var stack in oldSpecialYardstickStacks)
            {
                // Looked up by the YardstickCode of the stack's Source.
                var targetItems = GetTargetCandidateItem(stack);

                //ターゲットにしたものが1つならば
                if (targetItems.Count() == 1)
                {
                    // The candidate is built into a full stack only so it can serve as the new
                    // Source; it is never added to the tree.
                    var newStack = targetItems.First().CreateStackByPDFCandidate(StackManager, BasicUnitPriceDBConnectionPool);
                    // A matching code that builds some other stack type clears the Source instead
                    // of storing a stack of the wrong type.
                    if (newStack.StackType.Value == StackType.Yardstick)
                    {
                        stack.UpdateSource(newStack as YardstickStackEntity);
                    }
                    else
                    {
                        stack.UpdateSource(null);
                    }
                }
                else
                {
                    // Without exactly one match the Source is cleared. Because StackChange filters
                    // on Source != null, this stack is skipped by later changes.
                    stack.UpdateSource(null);
                }
            }
        }

        /// <summary>
        /// 特殊機械社料スタックの置き換え
        /// </summary>
        private void SpecialMachineOperationStackChange(IEnumerable<SpecialMachineOperationStackEntity> oldSpecialMachineOperationStacks)
        {
            // Mirrors the special yardstick logic, using MachineOperationCode.
            if (!oldSpecialMachineOperationStacks.Any())
                return;

            foreach (var stack in oldSpecialMachineOperationStacks)
            {
                var targetItems = GetTargetCandidateItem(stack);

                //ターゲットにしたものが1つならば
                if (targetItems.Count() == 1)
                {
                    // Built only to become the Source, never added to the tree.
                    var newStack = targetItems.First().CreateStackByPDFCandidate(StackManager, BasicUnitPriceDBConnectionPool);
                    // Only a MachineOperation result is kept; any other type clears the Source.
                    if (newStack.StackType.Value == StackType.MachineOperation)
                    {
                        stack.UpdateSource(newStack as MachineOperationStackEntity);
                    }
                    else
                    {
                        stack.UpdateSource(null);
                    }
                }
                else
                {
                    // No single match: the Source is cleared, so later passes skip this stack.
                    stack.UpdateSource(null);
                }
            }
        }

        /// <summary>
        /// 特殊工事パッケージスタックの置き換え
        /// </summary>
        private IEnumerable<(IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager)> SpecialConstructionPackageStacksChange(IEnumerable<SpecialConstructionPackageStackEntity> oldSpecialConstructionPackageStacks, bool isFloatedStacks)
        {
            // An empty input returns an empty sequence.
            if (!oldSpecialConstructionPackageStacks.Any())
                return Enumerable.Empty<(IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager)>();

            List<(IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager)> targetStacks = new List<(IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager)>();

            foreach (var oldStack in oldSpecialConstructionPackageStacks)
            {
                // Looked up by the Source's ConstructionPackageCode; a package without a Source
                // gets no candidates and goes to the unknown branch.
                var targetItems = GetTargetCandidateItem(oldStack);

                //ターゲットにしたものが1つならば
                if (targetItems.Count() == 1)
                {
                    // The old descendants are captured before any replacement. The condition
                    // replay uses them to find the old child price tables by parent id and code.
                    List<StackNodeEntity> replaceTargetDescendantsSelfItem = new List<StackNodeEntity>();
                    if (isFloatedStacks)
                    {
                        replaceTargetDescendantsSelfItem.AddRange(PDFFloatedStackNodes.GetDescendantStackNodes(oldStack.StackId).ToArray());
                    }
                    else
                    {
                        replaceTargetDescendantsSelfItem.AddRange(StackManager.Construction.StackNodes.GetDescendantStackNodes(oldStack.StackId).ToArray());
                    }

                    // This path can return a tuple whose NewStack is null and whose manager is
                    // set. The final loop sends such a tuple to
                    // UpdateSpecialConstructionPackageStackEntity instead of replacing the stack.
                    var targetStack = CreateStackByCandidateSpecialConstructionPackage(oldStack, targetItems.First(), oldStack.PDFSource, replaceTargetDescendantsSelfItem);
                    targetStacks.Add(targetStack);
                }
                else
                {
                    //見つからなかったらUnknown
                    var targetStack = CreateUnknownStack(oldStack, oldStack.PDFSource, isFloatedStacks);
                    // With no single match, the special package is replaced by an unknown stack.
                    targetStacks.Add(targetStack);
                }
            }

            return targetStacks;
        }

        /// <summary>
        /// 独立する基本単価を変更する。
        /// </summary>
        private IEnumerable<(IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager)> IndependentBasicUnitPricesChange(IEnumerable<BasicUnitPriceStackEntity> independentBasicUnitPrices)
        {
            // Also called from UpdateSpecialConstructionPackageStackEntity for the basic unit
            // prices under a special estimate-area detail.
            if (!independentBasicUnitPrices.Any())
                return Enumerable.Empty<(IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager)>();

            List<(IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager)> targetStacks = new List<(IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager)>();

            foreach (var oldStack in independentBasicUnitPrices)
            {
                // Matched by BasicUnitPriceCode. Each stack's StackType must be one that
                // GetTargetCandidateItem handles, or NotSupportedException is thrown.
                var targetItems = GetTargetCandidateItem(oldStack);

                //ターゲットにしたものが1つならば
                if (targetItems.Count() == 1)
                {
                    // No descendants are passed. If the candidate builds a price table, its
                    // conditions are replayed from the old stack alone.
                    var targetStack = CreateStackByCandidate(oldStack, targetItems.First(), oldStack.PDFSource, null);
                    targetStacks.Add(targetStack);
                }
                else
                {
                    //見つからなかったらUnknown
                    var targetStack = CreateUnknownStack(oldStack, oldStack.PDFSource, IsInPDFFloatedStackNodes(oldStack));
                    // Zero or several matches both produce an unknown stack.
                    targetStacks.Add(targetStack);
                }
            }

            return targetStacks;
        }

        /// <summary>
        /// 独立する経費を変更する。
        /// </summary>
        private IEnumerable<(IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager)> IndependentSystemUnitPricesChange(IEnumerable<SystemUnitPriceStackEntity> independentSystemUnitPrices)
        {
            // An empty input returns an empty sequence.
            if (!independentSystemUnitPrices.Any())
                return Enumerable.Empty<(IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager)>();

            List<(IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager)> targetStacks = new List<(IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager)>();

            foreach (var oldStack in independentSystemUnitPrices)
            {
                // Sundry expense, rate detail and memo stacks are all matched by
                // BasicUnitPriceCode. The new stack may be a different one of these types, and
                // ReplaceStack copies the fields that carry across.
                var targetItems = GetTargetCandidateItem(oldStack);

                //ターゲットにしたものが1つならば
                if (targetItems.Count() == 1)
                {
                    // The PDF source is passed so CreateStackByCandidate can copy it onto the new
                    // stack.
                    var targetStack = CreateStackByCandidate(oldStack, targetItems.First(), oldStack.PDFSource, null);
                    targetStacks.Add(targetStack);
                }
                else
                {
                    //見つからなかったらUnknown
                    var targetStack = CreateUnknownStack(oldStack, oldStack.PDFSource, IsInPDFFloatedStackNodes(oldStack));
                    // No single match gives an unknown stack.
                    targetStacks.Add(targetStack);
                }
            }

            return targetStacks;
        }

        /// <summary>
        /// Copies user overrides from the old aggregates onto a new stack's aggregates, matched by
        /// ExpenseKindAggregateCode. Only an old aggregate whose IsSelected differs from its
        /// IsSelectedDefault is copied, so the new default wins wherever the user had not changed
        /// it. Example: old A selected with default off sets new A on; old B selected with default
        /// on leaves new B alone.
        /// </summary>
        private void ExpenseKindAggregatesChange(IEnumerable<ExpenseKindAggregateEntity> oldStackExpenseKindAggregates, StackEntity newStack)
        {
            // Callers pass the result of an `as StackEntity` cast, so a stack that is not a
            // StackEntity arrives as null and is skipped.
            if (newStack == null)
                return;

            //フレームワークをまたぐプロパティの変換していく。
            foreach (var newStackExpenseKindAggregate in newStack.ExpenseKindAggregates)
            {
                // A code missing on the old side leaves the new aggregate as created; old codes
                // absent from the new list are dropped.
                var oldStackExpenseKindAggregate = oldStackExpenseKindAggregates.FirstOrDefault(x => x.ExpenseKindAggregateCode.Value == newStackExpenseKindAggregate.ExpenseKindAggregateCode.Value);
                if (oldStackExpenseKindAggregate != null && oldStackExpenseKindAggregate.IsSelected.Value != oldStackExpenseKindAggregate.IsSelectedDefault.Value)
                {
                    newStackExpenseKindAggregate.IsSelected.Value = oldStackExpenseKindAggregate.IsSelected.Value;
                }
            }

            //リース資材置き換え
            if(newStack.ExpenseKindAggregates.Any(x=>x.ExpenseKindAggregateType.Value == ExpenseKindAggregateType.FreeLoanMachine && x.IsSelected.Value))
            {
                // Runs after the overrides are copied, so the FreeLoanMachine check above sees the
                // carried-over selection. Only a stack that implements IBasicUnitPriceCore gets
                // GeneralUnitPriceToUnitPriceForStack.
                var newBasic = newStack as IBasicUnitPriceCore;
                if(newBasic != null)
                {
                    StackManager.GeneralUnitPriceToUnitPriceForStack(newBasic);
                }
            }
        }

        /// <summary>
        /// Resets each branch stack's aggregates to the full master list and then reapplies the
        /// user's overrides from a copy taken before the reset.
        /// </summary>
        private void ExpenseKindAggregatesChangeBranchStacks(IEnumerable<IStack> stacks, bool isFloatStack)
        {
            foreach (var item in stacks)
            {
                //工種区分集計を元に戻す。左端以外は上書きされるため
                var oldStackExpenseKindAggregates = item.ExpenseKindAggregates.Clone();
                // The master list depends on whether a construction package detail exists above
                // the stack in the chosen tree. The property is reassigned here, which is why the
                // old list was cloned first.
                item.ExpenseKindAggregates = StackManager.GetAllExpenseKindAggregates(StackManager.IsExistsUpperConstructionPackageDetail(item.StackId, isFloatStack));

                // An IStack that is not a StackEntity gets the fresh list without carried-over
                // overrides.
                ExpenseKindAggregatesChange(oldStackExpenseKindAggregates, item as StackEntity);
            }
        }

        /// <summary>
        /// Copies the old corrections' state onto the new ones, pairing them by CorrectionCode and
        /// CorrectionType. Constant, switch and addition-rate corrections copy flags only; input
        /// corrections also copy the entered value. The selection-based types copy flags and
        /// re-read their value from the current correction master, using the old sequence or cell
        /// as the key.
        /// </summary>
        private void CorrectionsChange(IEnumerable<CorrectionEntity> oldCorrections, IEnumerable<CorrectionEntity> newCorrections)
        {
            //フレームワークをまたぐプロパティの変換していく。
            foreach (var newCorrection in newCorrections)
            {
                // A new correction with no old counterpart keeps the state it was created with.
                var oldCorrection = oldCorrections.FirstOrDefault(x => x.CorrectionCode.Value == newCorrection.CorrectionCode.Value && x.CorrectionType.Value == newCorrection.CorrectionType.Value);

                // New corrections fixed by their parent or by context, or already invalid, keep
                // their own state; only free, valid ones take the old values.
                if (oldCorrection == null || newCorrection.IsFixedByParent.Value || newCorrection.IsFixedByContext.Value || newCorrection.IsInvalid.Value)
                    continue;//存在しないか、親または工種区分集計で固定化されている場合は変割り込む必要がない

                // Constant corrections carry only the selected and invalid flags.
                if (newCorrection is CorrectionConstantEntity correctionConstantEntity)
                {
                    correctionConstantEntity.IsSelected.Value = oldCorrection.IsSelected.Value;
                    correctionConstantEntity.IsInvalid.Value = oldCorrection.IsInvalid.Value;
                }
                else if (newCorrection is CorrectionInputEntity correctionInputEntity)
                {
                    // Input corrections also carry the user-entered CorrectionValue unchanged.
                    correctionInputEntity.IsSelected.Value = oldCorrection.IsSelected.Value;
                    correctionInputEntity.IsInvalid.Value = oldCorrection.IsInvalid.Value;
                    correctionInputEntity.CorrectionValue.Value = oldCorrection.CorrectionValue.Value;
                }
                else if (newCorrection is CorrectionSelectionEntity correctionSelectionEntity)
                {
                    // The cast relies on the code-and-type pairing to give an old correction of
                    // the same class.
                    var oldCorrectionSelectionEntity = (CorrectionSelectionEntity)oldCorrection;

                    //Oldの情報を使い、New 側のInfo情報で値を作成
                    var info = (StackManager.Construction.DynamicMasterData.CorrectionMasterData.CorrectionSelectionValues ?? throw new Exception("補正選択値マスタが存在しない")).FirstOrDefault(x => x.CorrectionCode.Value == oldCorrectionSelectionEntity.CorrectionCode.Value && x.SelectionSequence.Value == oldCorrectionSelectionEntity.SelectionSequence.Value);
                    // The old SelectionSequence is looked up in the current selection master (a
                    // null master throws). A hit copies the flags and parses the master's
                    // SelectionValue with decimal.Parse under the current culture, so a
                    // non-numeric value throws FormatException. A miss clears both flags instead.
                    if (info != null)
                    {
                        correctionSelectionEntity.IsSelected.Value = oldCorrectionSelectionEntity.IsSelected.Value;
                        correctionSelectionEntity.IsInvalid.Value = oldCorrectionSelectionEntity.IsInvalid.Value;
                        correctionSelectionEntity.CorrectionValue.Value = decimal.Parse(info.SelectionValue.Value);
                        correctionSelectionEntity.SelectionSequence.Value = info.SelectionSequence.Value;
                    }
                    else
                    {
                        // The old sequence no longer exists in the master, so the choice is not
                        // kept.
                        correctionSelectionEntity.IsSelected.Value = false;
                        correctionSelectionEntity.IsInvalid.Value = false;
                    }
                }
                else if (newCorrection is CorrectionInputSelectionEntity correctionInputSelectionEntity)
                {
                    // Same handling as plain selection corrections, for the input-selection
                    // variant.
                    var oldCorrectionInputSelectionEntity = (CorrectionInputSelectionEntity)oldCorrection;

                    //Oldの情報を使い、New 側のInfo情報で値を作成
                    var info = (StackManager.Construction.DynamicMasterData.CorrectionMasterData.CorrectionSelectionValues ?? throw new Exception("補正選択値マスタが存在しない")).FirstOrDefault(x => x.CorrectionCode.Value == oldCorrectionInputSelectionEntity.CorrectionCode.Value && x.SelectionSequence.Value == oldCorrectionInputSelectionEntity.SelectionSequence.Value);
                    // A hit takes the master's value and sequence; a miss clears the selection.
                    if (info != null)
                    {
                        correctionInputSelectionEntity.IsSelected.Value = oldCorrectionInputSelectionEntity.IsSelected.Value;
                        correctionInputSelectionEntity.IsInvalid.Value = oldCorrectionInputSelectionEntity.IsInvalid.Value;
                        correctionInputSelectionEntity.CorrectionValue.Value = decimal.Parse(info.SelectionValue.Value);
                        correctionInputSelectionEntity.SelectionSequence.Value = info.SelectionSequence.Value;
                    }
                    else
                    {
                        correctionInputSelectionEntity.IsSelected.Value = false;
                        correctionInputSelectionEntity.IsInvalid.Value = false;
                    }
                }
                else if (newCorrection is CorrectionTableSelectionEntity correctionTableSelectionEntity)
                {
                    // Table selections are keyed by Cell instead of by sequence.
                    var oldCorrectionTableSelectionEntity = (CorrectionTableSelectionEntity)oldCorrection;

                    //Oldの情報を使い、New 側のInfo情報で値を作成
                    var info = (StackManager.Construction.DynamicMasterData.CorrectionMasterData.CorrectionTableSelectionValues ?? throw new Exception("補正表選択値マスタが存在しない")).FirstOrDefault(x => x.CorrectionCode.Value == oldCorrectionTableSelectionEntity.CorrectionCode.Value && x.Cell.Value == oldCorrectionTableSelectionEntity.Cell.Value);
                    // Looked up in the table selection master (a null master throws). A hit copies
                    // the flags and takes the value parsed from CellValue and the master's Cell; a
                    // miss clears the flags.
                    if (info != null)
                    {
                        correctionTableSelectionEntity.IsSelected.Value = oldCorrectionTableSelectionEntity.IsSelected.Value;
                        correctionTableSelectionEntity.IsInvalid.Value = oldCorrectionTableSelectionEntity.IsInvalid.Value;
                        correctionTableSelectionEntity.CorrectionValue.Value = decimal.Parse(info.CellValue.Value);
                        correctionTableSelectionEntity.Cell.Value = info.Cell.Value;
                    }
                    else
                    {
                        correctionTableSelectionEntity.IsSelected.Value = false;
                        correctionTableSelectionEntity.IsInvalid.Value = false;
                    }
                }
                else if (newCorrection is CorrectionSwitchEntity)
                {
                    // Switch corrections have no value; only the flags move.
                    var correctionSwitchEntity = (CorrectionSwitchEntity)newCorrection;
                    correctionSwitchEntity.IsSelected.Value = oldCorrection.IsSelected.Value;
                    correctionSwitchEntity.IsInvalid.Value = oldCorrection.IsInvalid.Value;
                }
                else if (newCorrection is CorrectionAdditionRateEntity)
                {
                    // Addition-rate corrections likewise copy just the flags.
                    var correctionAdditionRateEntity = (CorrectionAdditionRateEntity)newCorrection;
                    correctionAdditionRateEntity.IsSelected.Value = oldCorrection.IsSelected.Value;
                    correctionAdditionRateEntity.IsInvalid.Value = oldCorrection.IsInvalid.Value;
                }
                else
                {
                    // Any other correction class throws NotSupportedException, which aborts the
                    // whole Change; a new correction type needs its own branch here.
                    throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// The same reset-and-restore as for aggregates: clone the old list, clear it, refill it
        /// from the construction's master, then copy the old state back.
        /// </summary>
        private void CorrectionsChangeBranchStacks(IEnumerable<IStack> stacks)
        {
            foreach (var item in stacks)
            {
                //補正を元に戻す。左端以外は上書きされるため
                var oldStackCorrections = item.Corrections.Clone();
                // Clear and AddRange keep the same collection instance on the stack, unlike the
                // aggregate reset, which assigns a new list.
                item.Corrections.Clear();
                // GetAllCorrections receives the whole Construction here, while CreateUnknownStack
                // passes the correction master data. ToArray materialises the list before
                // AddRange.
                item.Corrections.AddRange(CorrectionCreationUtility.GetAllCorrections(StackManager.Construction).ToArray());

                CorrectionsChange(oldStackCorrections, item.Corrections);
            }
        }

        /// <summary>
        /// Returns the candidates whose Code equals the code that identifies the old stack. That
        /// code is the yardstick, machine operation or construction package code; the Source's code
        /// for special stacks; or BasicUnitPriceCode for basic unit prices and expenses. The result
        /// is a lazy query over CandidateItems. Callers test Count() == 1, so no match and
        /// duplicate codes are treated alike. Any StackType not listed throws
        /// NotSupportedException.
        /// </summary>
        private IEnumerable<IUnitPriceChangeCandidate> GetTargetCandidateItem(IBaseStack oldStack)
        {
            switch (oldStack.StackType.Value)
            {
                case StackType.Yardstick:
                    {
                        // The cast follows from the StackType; a stack whose type value and class
                        // disagree throws InvalidCastException.
                        var yardstick = (YardstickStackEntity)oldStack;
                        return CandidateItems.Where(x => x.Code == yardstick.YardstickCode.Value);
                    }
                case StackType.MachineOperation:
                    {
                        var machineOperation = (MachineOperationStackEntity)oldStack;
                        return CandidateItems.Where(x => x.Code == machineOperation.MachineOperationCode.Value);
                    }
                case StackType.ConstructionPackage:
                    {
                        var constructionPackage = (ConstructionPackageStackEntity)oldStack;
                        return CandidateItems.Where(x => x.Code == constructionPackage.ConstructionPackageCode.Value);
                    }
                case StackType.SpecialYardstick:
                    {
                        var specialYardstick = (SpecialYardstickStackEntity)oldStack;
                        // A special stack without a Source has no code to match and yields an
                        // empty sequence.
                        if (specialYardstick.Source != null)
                            return CandidateItems.Where(x => x.Code == specialYardstick.Source.YardstickCode.Value);
                        else
                            return Enumerable.Empty<IUnitPriceChangeCandidate>();
                    }
                case StackType.SpecialMachineOperation:
                    {
                        var specialMachineOperation = (SpecialMachineOperationStackEntity)oldStack;
                        if (specialMachineOperation.Source != null)
                            return CandidateItems.Where(x => x.Code == specialMachineOperation.Source.MachineOperationCode.Value);
                        else
                            return Enumerable.Empty<IUnitPriceChangeCandidate>();
                    }
                // Special construction packages match on the code of their Source package.
                case StackType.SpecialConstructionPackage:
                    {
                        var specialConstructionPackage = (SpecialConstructionPackageStackEntity)oldStack;
                        if (specialConstructionPackage.Source != null)
                            return CandidateItems.Where(x => x.Code == specialConstructionPackage.Source.ConstructionPackageCode.Value);
                        else
                            return Enumerable.Empty<IUnitPriceChangeCandidate>();
                    }
                case StackType.BasicUnitPrice:
                    {
                        var basicUnitPrice = (BasicUnitPriceStackEntity)oldStack;
                        return CandidateItems.Where(x => x.Code == basicUnitPrice.BasicUnitPriceCode.Value);
                    }
                // The three expense-like kinds all take their code from
                // SystemUnitPriceStackEntity.BasicUnitPriceCode.
                case StackType.SundryExpense:
                case StackType.RateDetail:
                case StackType.Memo:
                    {
                        var systemUnitPrice = (SystemUnitPriceStackEntity)oldStack;
                        return CandidateItems.Where(x => x.Code == systemUnitPrice.BasicUnitPriceCode.Value);
                    }
                default:
                    // Reached, for example, by Unknown or Classification stacks; callers do not
                    // pass those.
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Copies the old stack's visible and calculation fields onto the new stack, carries over
        /// its aggregates, corrections and unit price correction, and then hands the new stack to
        /// the chosen tree's replace call under the old stack's id. Every field is set before that
        /// call, so the stack is complete when it is inserted.
        /// </summary>
        private void ReplaceStack(IStack oldStack, IStack newStack, bool isFloatedStacks)
        {
            // The display sub-code, names, unit, quantities and summary overwrite whatever the
            // candidate provided, so the item keeps the wording and quantities it had.
            newStack.DisplaySubCode.Value = oldStack.DisplaySubCode.Value;
            newStack.Name.Value = oldStack.Name.Value;
            newStack.StandardName.Value = oldStack.StandardName.Value;
            newStack.Unit.Value = oldStack.Unit.Value;
            newStack.Quantity.Value = oldStack.Quantity.Value;
            newStack.SourceQuantity.Value = oldStack.SourceQuantity.Value;
            newStack.Summary.Value = oldStack.Summary.Value;
            // Aggregates are handled before corrections, matching the order used in StackChange.
            ExpenseKindAggregatesChange(oldStack.ExpenseKindAggregates, newStack as StackEntity);
            CorrectionsChange(oldStack.Corrections, newStack.Corrections);
            newStack.UnitPriceCorrection = oldStack.UnitPriceCorrection.Clone();
            // All six sundry expense target flags are copied one to one.
            newStack.IsSundryExpenseTarget1.Value = oldStack.IsSundryExpenseTarget1.Value;
            newStack.IsSundryExpenseTarget2.Value = oldStack.IsSundryExpenseTarget2.Value;
            newStack.IsSundryExpenseTarget3.Value = oldStack.IsSundryExpenseTarget3.Value;
            newStack.IsSundryExpenseTarget4.Value = oldStack.IsSundryExpenseTarget4.Value;
            newStack.IsSundryExpenseTarget5.Value = oldStack.IsSundryExpenseTarget5.Value;
            newStack.IsSundryExpenseTarget6.Value = oldStack.IsSundryExpenseTarget6.Value;
            newStack.Memo.Value = oldStack.Memo.Value;

            // Extra fields depend on both types. From an old sundry expense, the number, rate and
            // process type are copied. From an old rate detail, the number and rate are copied and
            // the process type is set to Rate. From any other old type nothing more is set.
            if (newStack is SundryExpenseStackEntity newSundryExpense)
            {
                if (oldStack is SundryExpenseStackEntity oldSundryExpense)
                {
                    newSundryExpense.SundryExpenseNumber.Value = oldSundryExpense.SundryExpenseNumber.Value;
                    newSundryExpense.Rate.Value = oldSundryExpense.Rate.Value;
                    newSundryExpense.SundryExpenseProcessType.Value = oldSundryExpense.SundryExpenseProcessType.Value;
                }
                else if (oldStack is RateDetailStackEntity oldRateDetail)
                {
                    newSundryExpense.SundryExpenseNumber.Value = oldRateDetail.SundryExpenseNumber.Value;
                    newSundryExpense.Rate.Value = oldRateDetail.Rate.Value;
                    newSundryExpense.SundryExpenseProcessType.Value = SundryExpenseProcessType.Rate;
                }
            }
            else if (newStack is RateDetailStackEntity newRateDetail)
            {
                // A new rate detail takes only the sundry expense number, from any old stack that
                // implements ISystemUnitPriceCalculateStack.
                if (oldStack is ISystemUnitPriceCalculateStack oldRateDetail)
                {
                    newRateDetail.SundryExpenseNumber.Value = oldRateDetail.SundryExpenseNumber.Value;
                }
            }

            // Each tree has its own replace method; both are keyed by the old stack's id.
            if (isFloatedStacks)
            {
                StackManager.ReplacePDFFloatedStackNodes(oldStack.StackId, newStack);
            }
            else
            {
                StackManager.Replace(oldStack.StackId, newStack);
            }
        }

        /// <summary>
        /// Resolves the top node of a condition-matched manager into a price table stack, copies
        /// the old stack's fields onto it and swaps it in. Then, when the new root is not temporary
        /// and its conditions are committed, it registers the manager's child nodes under it
        /// through RegistChildrenStack, matching them against the old descendants collected before
        /// the swap.
        /// </summary>
        private void ReplaceStackPriceTable(IStack oldStack, PriceTableSelectionManager newPriceTableSelectionManager, bool isFloatedStacks)
        {
            var newPriceTableSelectionRootStack = newPriceTableSelectionManager.GetTopNode();
            // A manager without a top node throws NotSupportedException, and a top node that is
            // not a PriceTablePriceTableSelectionEntity throws InvalidCastException on the next
            // line.
            if (newPriceTableSelectionRootStack == null)
                throw new NotSupportedException();

            var newPriceTableSelectionRootPriceTableStack = (newPriceTableSelectionRootStack.Stack as PriceTablePriceTableSelectionEntity) ?? throw new InvalidCastException("代価表にキャスト不可");

            // One inheritance object refers to the old stack and is passed to every child
            // registered below, so all children resolve against the same source.
            RegistrationInheritence registrationInheritence = new RegistrationInheritence(RegistrationInheritationReason.Stack, oldStack, StackManager);

            var newPriceTableStack = newPriceTableSelectionRootPriceTableStack.ResolveAsDocumentOfPriceTableRoot(registrationInheritence, "0");

            //フレームワークをまたぐプロパティの変換していく。
            newPriceTableStack.DisplaySubCode.Value = oldStack.DisplaySubCode.Value;
            // Same field carry-over as ReplaceStack, applied to the resolved price table root.
            newPriceTableStack.Name.Value = oldStack.Name.Value;
            newPriceTableStack.StandardName.Value = oldStack.StandardName.Value;
            newPriceTableStack.Unit.Value = oldStack.Unit.Value;
            newPriceTableStack.Quantity.Value = oldStack.Quantity.Value;
            newPriceTableStack.SourceQuantity.Value = oldStack.SourceQuantity.Value;
            newPriceTableStack.Summary.Value = oldStack.Summary.Value;
            // Aggregate overrides and corrections from the old root move onto the new root.
            ExpenseKindAggregatesChange(oldStack.ExpenseKindAggregates, newPriceTableStack);
            CorrectionsChange(oldStack.Corrections, newPriceTableStack.Corrections);
            newPriceTableStack.UnitPriceCorrection = oldStack.UnitPriceCorrection.Clone();

            newPriceTableStack.IsSundryExpenseTarget1.Value = oldStack.IsSundryExpenseTarget1.Value;
            newPriceTableStack.IsSundryExpenseTarget2.Value = oldStack.IsSundryExpenseTarget2.Value;
            newPriceTableStack.IsSundryExpenseTarget3.Value = oldStack.IsSundryExpenseTarget3.Value;
            newPriceTableStack.IsSundryExpenseTarget4.Value = oldStack.IsSundryExpenseTarget4.Value;
            newPriceTableStack.IsSundryExpenseTarget5.Value = oldStack.IsSundryExpenseTarget5.Value;
            newPriceTableStack.IsSundryExpenseTarget6.Value = oldStack.IsSundryExpenseTarget6.Value;
            newPriceTableStack.Memo.Value = oldStack.Memo.Value;

            // The PDF link and the condition-link settings move only when the old stack was a
            // PriceTableStackEntity. The link id is wrapped in a new StackIdElement instead of
            // reusing the old element.
            if (oldStack is PriceTableStackEntity oldPDFStack)
            {
                newPriceTableStack.PDFSource = oldPDFStack.PDFSource;
                newPriceTableStack.IsConditionLinkSource.Value = oldPDFStack.IsConditionLinkSource.Value;
                newPriceTableStack.ConditionLinkStackId = new StackIdElement(oldPDFStack.ConditionLinkStackId.Value);
                newPriceTableStack.IsVisibleConditionLinkIcon.Value = oldPDFStack.IsVisibleConditionLinkIcon.Value;
            }

            // The old id is wrapped in its own element before the swap. Children are matched to
            // old descendants whose ParentStackId equals this value.
            StackIdElement oldParentStackId = new StackIdElement(oldStack.StackId.Value);
            var replaceTargetDescendantsSelfItem = new List<IStackNode>();
            if (isFloatedStacks)
            {
                // Descendants are listed before the replace call, so the lookup sees the old
                // subtree as it was.
                replaceTargetDescendantsSelfItem.AddRange(PDFFloatedStackNodes.GetDescendantStackNodes(oldStack.StackId).ToArray());

                StackManager.ReplacePDFFloatedStackNodes(oldStack.StackId, newPriceTableStack);

                // Children are registered only when the resolved root is not temporary and the
                // root selection's conditions are committed; otherwise the root is inserted alone.
                if (!newPriceTableStack.IsTemporary.Value && newPriceTableSelectionRootPriceTableStack.ConditionManager.IsConditionCommitted.Value)
                {
                    //代価表スタックノードの場合は完全に登録
                    foreach (var current in newPriceTableSelectionManager.GetPriceTableChildrenNodes(newPriceTableSelectionRootStack.Stack.StackId))
                    {
                        // Each top-level child starts matching from the old root's id.
                        RegistChildrenStack(newPriceTableSelectionManager, newPriceTableStack.StackId, registrationInheritence, current, isFloatedStacks, oldParentStackId, replaceTargetDescendantsSelfItem);
                    }
                }
            }
            else
            {
                // The main-tree branch mirrors the floated one, except for the collection read and
                // the replace call used.
                replaceTargetDescendantsSelfItem.AddRange(StackManager.Construction.StackNodes.GetDescendantStackNodes(oldStack.StackId).ToArray());

                StackManager.Replace(oldStack.StackId, newPriceTableStack);

                // The same gate as in the floated branch: not temporary, and conditions committed.
                if (!newPriceTableStack.IsTemporary.Value && newPriceTableSelectionRootPriceTableStack.ConditionManager.IsConditionCommitted.Value)
                {
                    //代価表スタックノードの場合は完全に登録
                    var children = newPriceTableSelectionManager.GetPriceTableChildrenNodes(newPriceTableSelectionRootStack.Stack.StackId);

                    foreach (var current in children)
                    {
                        // Children are added under the new root's id and matched against the old
                        // root's descendants.
                        RegistChildrenStack(newPriceTableSelectionManager, newPriceTableStack.StackId, registrationInheritence, current, isFloatedStacks, oldParentStackId, replaceTargetDescendantsSelfItem);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves one selection node into a stack, adds it under parentStackId and recurses into
        /// its children. On the way it finds the old stack at the same place, meaning a child of
        /// oldParentStackId with the same type and code, and copies that stack's aggregates and
        /// corrections. The matched old id becomes the old parent for the next level, so the old
        /// and new trees are walked in step.
        /// </summary>
        private void RegistChildrenStack(PriceTableSelectionManager newPriceTableSelectionManager, StackIdElement parentStackId, RegistrationInheritence inheritItem, PriceTableDetailNodeEntity current, bool isFloatedStacks, StackIdElement oldParentStackId, IEnumerable<IStackNode> oldDescendantsAndSelf)
        {
            // Returns the id of the single old child that matches newStack, or null. Example: a
            // new yardstick with code Y and old parent 10 looks at old descendants whose
            // ParentStackId is 10 and whose type is Yardstick with code Y. Exactly one hit copies
            // its aggregates and corrections and returns its id; zero or two hits return null.
            StackIdElement ExpenseAggregateCorrectionChange(IBaseStack newStack, StackIdElement t, IEnumerable<IStackNode> oldDescendants)
            {
                // A null old parent means an ancestor had no match, so nothing below it is carried
                // over.
                if (t == null || !oldDescendants.Any())
                    return null;

                // The type filter uses the new stack's StackType, so an old child of a different
                // type never matches.
                var oldChildren = oldDescendants.Where(x => x.ParentStackId.Value == t.Value && x.Stack.StackType.Value == newStack.StackType.Value);
                if (!oldChildren.Any())
                    return null;

                {
                    // Basic unit prices of all three basic types are matched by
                    // BasicUnitPriceCode.
                    if (newStack is BasicUnitPriceStackEntity newBasicUnitPrice && (newStack.StackType.Value == StackType.BasicUnitPrice || newStack.StackType.Value == StackType.OriginalBasicUnitPrice || newStack.StackType.Value == StackType.RegistrationBasicUnitPrice))
                    {
                        var oldChildrenSelection = oldChildren.Where(x => (x.Stack as BasicUnitPriceStackEntity) is var dm && dm != null && dm.BasicUnitPriceCode.Value == newBasicUnitPrice.BasicUnitPriceCode.Value);
                        if (oldChildrenSelection.Count() == 1)
                        {
                            var oldNode = oldChildrenSelection.First().Stack as BasicUnitPriceStackEntity;
                            ExpenseKindAggregatesChange(oldNode.ExpenseKindAggregates, newBasicUnitPrice);
                            CorrectionsChange(oldNode.Corrections, newBasicUnitPrice.Corrections);
                            return oldNode.StackId;
                        }
                        return null;
                    }
                    else if (newStack is YardstickStackEntity newYardstick && (newStack.StackType.Value == StackType.Yardstick))
                    {
                        // Yardsticks are matched by YardstickCode among old children of the same
                        // parent.
                        var oldChildrenSelection = oldChildren.Where(x => (x.Stack as YardstickStackEntity) is var dm && dm != null && dm.YardstickCode.Value == newYardstick.YardstickCode.Value);
                        if (oldChildrenSelection.Count() == 1)
                        {
                            var oldNode = oldChildrenSelection.First().Stack as YardstickStackEntity;
                            ExpenseKindAggregatesChange(oldNode.ExpenseKindAggregates, newYardstick);
                            CorrectionsChange(oldNode.Corrections, newYardstick.Corrections);
                            return oldNode.StackId;
                        }
                        return null;
                    }
                    else if (newStack is MachineOperationStackEntity newMachineOperation && (newStack.StackType.Value == StackType.MachineOperation))
                    {
                        // Machine operations are matched by MachineOperationCode.
                        var oldChildrenSelection = oldChildren.Where(x => (x.Stack as MachineOperationStackEntity) is var dm && dm != null && dm.MachineOperationCode.Value == newMachineOperation.MachineOperationCode.Value);
                        if (oldChildrenSelection.Count() == 1)
                        {
                            var oldNode = oldChildrenSelection.First().Stack as MachineOperationStackEntity;
                            ExpenseKindAggregatesChange(oldNode.ExpenseKindAggregates, newMachineOperation);
                            CorrectionsChange(oldNode.Corrections, newMachineOperation.Corrections);
                            return oldNode.StackId;
                        }
                        return null;
                    }
                    else if (newStack is ConstructionPackageStackEntity newConstructionPackage && newStack.StackType.Value == StackType.ConstructionPackage)
                    {
                        // Nested construction packages are matched by ConstructionPackageCode.
                        var oldChildrenSelection = oldChildren.Where(x => (x.Stack as ConstructionPackageStackEntity) is var dm && dm != null && dm.ConstructionPackageCode.Value == newConstructionPackage.ConstructionPackageCode.Value);
                        if (oldChildrenSelection.Count() == 1)
                        {
                            var oldNode = oldChildrenSelection.First().Stack as ConstructionPackageStackEntity;
                            ExpenseKindAggregatesChange(oldNode.ExpenseKindAggregates, newConstructionPackage);
                            CorrectionsChange(oldNode.Corrections, newConstructionPackage.Corrections);
                            return oldNode.StackId;
                        }
                        return null;
                    }
                    else if (newStack is ConstructionPackageDetailStackEntity newConstructionPackageDetail && newStack.StackType.Value == StackType.ConstructionPackageDetails)
                    {
                        // Package details are matched by ConstructionPackageDetailType, only among
                        // old estimate-area details. Only the id is returned; no aggregates or
                        // corrections are copied at this level.
                        var oldChildrenSelection = oldChildren.Where(x => (x.Stack as ConstructionPackageDetailEstimateAreaUnitPriceStackEntity) is var dm && dm != null && dm.ConstructionPackageDetailType.Value == newConstructionPackageDetail.ConstructionPackageDetailType.Value);
                        if (oldChildrenSelection.Count() == 1)
                        {
                            return (oldChildrenSelection.First().Stack as ConstructionPackageDetailStackEntity).StackId;
                        }
                        return null;
                    }
                    else if (newStack.StackType.Value == StackType.SundryExpense || newStack.StackType.Value == StackType.RateDetail || newStack.StackType.Value == StackType.Memo)
                    {
                        // Expense and memo children are added fresh, and no id is returned for
                        // them.
                        return null;
                    }
                    else
                    {
                        // Any other new stack type throws NotSupportedException and aborts the
                        // registration.
                        throw new NotSupportedException();
                    }
                }
            }

            // Every node must hold a BasePriceTableSelectionEntity; anything else throws.
            var targetRootPriceTable = current.Stack as BasePriceTableSelectionEntity ?? throw new Exception();
            // A hidden node is not added, and neither is anything beneath it.
            if (targetRootPriceTable.IsHidden.Value)
            {
                return;
            }
            // A nested price table is added, and its children are registered only when its own
            // conditions are committed.
            if (targetRootPriceTable is PriceTablePriceTableSelectionEntity)
            {
                var c = (PriceTablePriceTableSelectionEntity)targetRootPriceTable;
                var document = c.ResolveAsDocument(inheritItem);
                // Matching happens before the stack is added, so the old tree is searched
                // unaffected by this insertion.
                var oldStackId = ExpenseAggregateCorrectionChange(document, oldParentStackId, oldDescendantsAndSelf);
                if (isFloatedStacks)
                {
                    StackManager.AddPDFFloatedStackNodes(parentStackId, document);
                }
                else
                {
                    StackManager.Add(parentStackId, document);
                }

                // An uncommitted nested price table is added without its details.
                if (c.ConditionManager.IsConditionCommitted.Value)
                {
                    foreach (var _current in newPriceTableSelectionManager.GetPriceTableChildrenNodes(c.StackId))
                    {
                        // Recursion continues under the new document's id, with the matched old id
                        // (possibly null) as the old parent.
                        RegistChildrenStack(newPriceTableSelectionManager, document.StackId, inheritItem, _current, isFloatedStacks, oldStackId, oldDescendantsAndSelf);
                    }
                }
            }
            else if (targetRootPriceTable is ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity)
            {
                // An estimate-area detail registers only the first of its children.
                var c = (ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity)targetRootPriceTable;
                var document = c.ResolveAsDocument(inheritItem);
                var oldStackId = ExpenseAggregateCorrectionChange(document, oldParentStackId, oldDescendantsAndSelf);
                if (isFloatedStacks)
                {
                    StackManager.AddPDFFloatedStackNodes(parentStackId, document);
                }
                else
                {
                    StackManager.Add(parentStackId, document);
                }

                // FirstOrDefault: a detail with no child nodes is added on its own.
                var first = newPriceTableSelectionManager.GetPriceTableChildrenNodes(c.StackId).FirstOrDefault();
                if (first != null)
                {
                    RegistChildrenStack(newPriceTableSelectionManager, document.StackId, inheritItem, first, isFloatedStacks, oldStackId, oldDescendantsAndSelf);
                }
            }
            else
            {
                // Any other selection becomes a leaf. Its matched old id is not kept because
                // nothing is registered beneath it.
                var c = targetRootPriceTable;
                var document = c.ResolveAsDocument(inheritItem);
                // Still called for the carry-over of aggregates and corrections onto the leaf.
                ExpenseAggregateCorrectionChange(document, oldParentStackId, oldDescendantsAndSelf);
                if (isFloatedStacks)
                {
                    StackManager.AddPDFFloatedStackNodes(parentStackId, document);
                }
                else
                {
                    StackManager.Add(parentStackId, document);
                }
            }
        }

        /// <summary>
        /// 既存の工事パッケージを強制的に中身を含めて置き換える。
        /// </summary>
        /// <param name="oldSpecialConstructionPackageStackEntity"></param>
        /// <param name="newPriceTableSelectionManager"></param>
        /// <param name="isFloatedStacks"></param>
        private void UpdateSpecialConstructionPackageStackEntity(SpecialConstructionPackageStackEntity oldSpecialConstructionPackageStackEntity, PriceTableSelectionManager newPriceTableSelectionManager, bool isFloatedStacks)
        {
            // As in ReplaceStackPriceTable: no top node throws, and a top that is not a price
            // table selection throws InvalidCastException.
            var newPriceTableSelectionRootStack = newPriceTableSelectionManager.GetTopNode();
            if (newPriceTableSelectionRootStack == null)
                throw new NotSupportedException();

            var newPriceTableSelectionRootPriceTableStack = (newPriceTableSelectionRootStack.Stack as PriceTablePriceTableSelectionEntity) ?? throw new InvalidCastException("代価表にキャスト不可");

            // The inheritance refers to the special package itself and is shared by every detail
            // resolved below.
            RegistrationInheritence registrationInheritence = new RegistrationInheritence(RegistrationInheritationReason.Stack, oldSpecialConstructionPackageStackEntity, StackManager);

            // Updates one old detail from its paired selection. A plain rate, standard unit price
            // or estimate-area detail is replaced by the resolved stack and gets the selection's
            // first child registered under it. A special estimate-area detail stays in place,
            // takes the resolved stack as its Source, and has its basic unit price descendants
            // matched again. Any other old type is left unchanged.
            void UpdateConstructionPackageDetail(BaseStackEntity oldStack, BasePriceTableSelectionEntity newStackSelectionEntity)
            {
                // A hidden selection leaves the old detail untouched.
                if (newStackSelectionEntity.IsHidden.Value)
                    return;

                var newStackEntity = newStackSelectionEntity.ResolveAsDocument(registrationInheritence);

                if (oldStack is ConstructionPackageDetailRateStackEntity || oldStack is ConstructionPackageDetailStandardUnitPriceStackEntity || oldStack is ConstructionPackageDetailEstimateAreaUnitPriceStackEntity)
                {
                    if (isFloatedStacks)
                    {
                        StackManager.ReplacePDFFloatedStackNodes(oldStack.StackId, newStackEntity);
                    }
                    else
                    {
                        StackManager.Replace(oldStack.StackId, newStackEntity);
                    }

                    // Only the first child of the selection is registered, as in the estimate-area
                    // branch of RegistChildrenStack.
                    var childOfCurrent = newPriceTableSelectionManager.GetPriceTableChildrenNodes(newStackSelectionEntity.StackId).FirstOrDefault();
                    if (childOfCurrent != null)
                    {
                        // The old detail's id becomes the old parent for matching inside
                        // RegistChildrenStack.
                        StackIdElement oldParentStackId = new StackIdElement(oldStack.StackId.Value);
                        var replaceTargetDescendantsSelfItem = new List<IStackNode>();
                        if (isFloatedStacks)
                        {
                            replaceTargetDescendantsSelfItem.AddRange(PDFFloatedStackNodes.GetDescendantStackNodes(oldStack.StackId).ToArray());
                        }
                        else
                        {
                            replaceTargetDescendantsSelfItem.AddRange(StackManager.Construction.StackNodes.GetDescendantStackNodes(oldStack.StackId).ToArray());
                        }
                        RegistChildrenStack(newPriceTableSelectionManager, newStackEntity.StackId, registrationInheritence, childOfCurrent, isFloatedStacks, oldParentStackId, replaceTargetDescendantsSelfItem);
                    }
                }
                else if (oldStack is SpecialConstructionPackageDetailEstimateAreaUnitPriceStackEntity specialConstructionPackageDetailEstimateAreaUnitPriceStackEntity)
                {
                    // The resolved stack must be a
                    // ConstructionPackageDetailEstimateAreaUnitPriceStackEntity; any other type
                    // throws InvalidCastException.
                    specialConstructionPackageDetailEstimateAreaUnitPriceStackEntity.UpdateSource((ConstructionPackageDetailEstimateAreaUnitPriceStackEntity)newStackEntity);

                    //配下の基本単価を置き換える。
                    var targets = (isFloatedStacks ? PDFFloatedStackNodes : StackNodes).GetDescendants(specialConstructionPackageDetailEstimateAreaUnitPriceStackEntity).OfType<BasicUnitPriceStackEntity>().ToArray();

                    // The basic unit prices under the detail are matched again by code, and every
                    // result, matched or unknown, replaces the old stack directly through
                    // ReplaceStack.
                    if (targets.Count() > 0)
                    {
                        List<(IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager)> targetStacks = new List<(IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager)>();
                        targetStacks.AddRange(IndependentBasicUnitPricesChange(targets));

                        foreach (var targetStack in targetStacks)
                        {
                            // Any manager in these tuples is ignored; NewStack is swapped in as it
                            // is.
                            ReplaceStack(targetStack.OldStack, targetStack.NewStack, isFloatedStacks);
                        }
                    }
                }
            }

            //古い工事パッケージの置き換え
            var newSpecialConstructionPackageStackEntity = (ConstructionPackageStackEntity)(newPriceTableSelectionRootPriceTableStack.ResolveAsDocumentOfPriceTableRoot(registrationInheritence, "0"));

            // The old special package stays in the tree; only its Source is updated to the
            // resolved package.
            oldSpecialConstructionPackageStackEntity.UpdateSource(newSpecialConstructionPackageStackEntity);
            // Aggregate overrides and corrections are carried from the special package onto the
            // new Source.
            ExpenseKindAggregatesChange(oldSpecialConstructionPackageStackEntity.ExpenseKindAggregates, newSpecialConstructionPackageStackEntity);
            CorrectionsChange(oldSpecialConstructionPackageStackEntity.Corrections, newSpecialConstructionPackageStackEntity.Corrections);

            //過去の単価がある場合は、過去の単価置き換え処理を入れる。
            var oldChildren = (isFloatedStacks ? PDFFloatedStackNodes : StackNodes).GetChildStacks(oldSpecialConstructionPackageStackEntity.StackId).ToArray();
            // Old children and the manager's top-level children are paired by position.
            // CreateStackByCandidateSpecialConstructionPackage accepted the manager only after
            // checking that the detail counts and the estimate-area detail types line up.
            var newChildren = newPriceTableSelectionManager.GetPriceTableChildrenNodes(newPriceTableSelectionRootStack.Stack.StackId).ToArray();

            for (int i = 0; i < oldChildren.Count(); i++)
            {
                BaseStackEntity targetOldStack = oldChildren[i];
                // A paired node that is not a BasePriceTableSelectionEntity throws.
                BasePriceTableSelectionEntity targetNewPriceTableSelectionEntity = newChildren[i].Stack as BasePriceTableSelectionEntity ?? throw new Exception();

                UpdateConstructionPackageDetail(targetOldStack, targetNewPriceTableSelectionEntity);
            }
        }

        /// <summary>
        /// True when the stack is held in the PDF-floated tree.
        /// </summary>
        private bool IsInPDFFloatedStackNodes(IStack stack)
        {
            return PDFFloatedStackNodes.GetStackNode(stack.StackId) != null;
        }

        /// <summary>
        /// Builds an UnknownStackEntity from the old stack. It keeps the old stack's PDF source,
        /// aggregate overrides, corrections and unit price correction, and every candidate
        /// CandidateItemUtility finds is attached as a built stack. The returned tuple has a null
        /// manager, so the final loop swaps it in directly.
        /// </summary>
        private (IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager) CreateUnknownStack(IStack oldStack, IPDFSource pdfSource, bool isFloatStack = false)
        {
            UnknownStackEntity newStack = new UnknownStackEntity(oldStack);

            //候補地を抽出
            var candidateStackItems = CandidateItemUtility.GetTargetCandidateItems(oldStack, CandidateItems);

            // Candidates are searched by the old stack itself. This is a wider search than the
            // exact-code lookups that failed before this method was called.
            if (candidateStackItems.CandidateItems.Count() > 0)
            {
                // Every candidate is built into a stack now, each through
                // CreateStackByPDFCandidate with the shared pool.
                newStack.CandidateStacks = candidateStackItems.CandidateItems.Select(x => x.CreateStackByPDFCandidate(StackManager, BasicUnitPriceDBConnectionPool)).ToArray();
            }

            // The PDF source is rebuilt through the copy constructor of its concrete type. A
            // source of any other type is not assigned here.
            if (pdfSource != null)
            {
                if (pdfSource is ClassificationPDFSourceEntity classificationPDFSource)
                    newStack.PDFSource = new ClassificationPDFSourceEntity(classificationPDFSource);
                else if (pdfSource is PriceTablePDFSourceEntity priceTablePDFSourceEntity)
                    newStack.PDFSource = new PriceTablePDFSourceEntity(priceTablePDFSourceEntity);
                else if (pdfSource is UnitPricePDFSourceEntity unitPricePDFSourceEntity)
                    newStack.PDFSource = new UnitPricePDFSourceEntity(unitPricePDFSourceEntity);
                else if (pdfSource is RegistrationUnitPricePDFSourceEntity registrationUnitPricePDFSourceEntity)
                    newStack.PDFSource = new RegistrationUnitPricePDFSourceEntity(registrationUnitPricePDFSourceEntity);
            }

            // The flag chooses which tree is searched for an upper construction package detail
            // when the master list of aggregates is built.
            newStack.ExpenseKindAggregates = StackManager.GetAllExpenseKindAggregates(StackManager.IsExistsUpperConstructionPackageDetail(oldStack.StackId, isFloatStack)).ToArray();
            ExpenseKindAggregatesChange(oldStack.ExpenseKindAggregates, newStack);

            //補正の取得
            newStack.Corrections.AddRange(CorrectionCreationUtility.GetAllCorrections(StackManager.Construction.DynamicMasterData.CorrectionMasterData));
            // Correction state is copied after the master list has been added, so every new
            // correction exists to receive it.
            CorrectionsChange(oldStack.Corrections, newStack.Corrections);
            newStack.UnitPriceCorrection = oldStack.UnitPriceCorrection.Clone();

            return (oldStack, newStack, null);
        }

        /// <summary>
        /// Builds the candidate's stack and branches on its type. Basic unit prices, registration
        /// basic unit prices, sundry expenses, rate details and memos give a direct (old, new,
        /// null) tuple with the PDF source copied on. Yardsticks, machine operations and
        /// construction packages go through PriceTableConditionSetting and return the manager's top
        /// stack together with the manager. Only unit price and price table PDF sources are copied.
        /// </summary>
        private (IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager) CreateStackByCandidate(IStack oldStack, IPDFCandidate candidate, IPDFSource pdfSource, IEnumerable<StackNodeEntity> oldDescendants = null)
        {
            // Built with the shared pool, like every candidate stack in this class.
            var newStack = candidate.CreateStackByPDFCandidate(StackManager, BasicUnitPriceDBConnectionPool);

            switch (newStack.StackType.Value)
            {
                case Types.StackType.BasicUnitPrice:
                case Types.StackType.RegistrationBasicUnitPrice:
                    {
                        BasicUnitPriceStackEntity newBasicUnitPriceStackEntity = (BasicUnitPriceStackEntity)(newStack);

                        // A null source, or one of any other type, leaves the new stack's PDF
                        // source as the candidate built it.
                        if (pdfSource != null)
                        {
                            if (pdfSource is UnitPricePDFSourceEntity unitPricePDFSourceEntity)
                                newBasicUnitPriceStackEntity.PDFSource = new UnitPricePDFSourceEntity(unitPricePDFSourceEntity);
                            else if (pdfSource is PriceTablePDFSourceEntity priceTablePDFSourceEntity)
                                newBasicUnitPriceStackEntity.PDFSource = new PriceTablePDFSourceEntity(priceTablePDFSourceEntity);
                        }

                        return (oldStack, newBasicUnitPriceStackEntity, null);
                    }
                case StackType.Yardstick:
                    {
                        var newYardstickStackEntity = (YardstickStackEntity)(newStack);
                        // The old stack's conditions, and those of its descendants, are replayed
                        // onto a new selection tree. The PDF source is then set on the manager's
                        // top stack.
                        var newPriceTableSelectionManager = PriceTableConditionSetting(oldStack, oldDescendants, newYardstickStackEntity, pdfSource);

                        if (pdfSource != null)
                        {
                            if (pdfSource is UnitPricePDFSourceEntity unitPricePDFSourceEntity)
                                newPriceTableSelectionManager.GetTopStack().PDFSource = new UnitPricePDFSourceEntity(unitPricePDFSourceEntity);
                            else if (pdfSource is PriceTablePDFSourceEntity priceTablePDFSourceEntity)
                                newPriceTableSelectionManager.GetTopStack().PDFSource = new PriceTablePDFSourceEntity(priceTablePDFSourceEntity);
                        }

                        // Because the manager is non-null, the final loop rebuilds from the
                        // manager and does not use this top stack directly.
                        return (oldStack, newPriceTableSelectionManager.GetTopStack(), newPriceTableSelectionManager);
                    }
                case StackType.MachineOperation:
                    {
                        var newMachineOperationStackEntity = (MachineOperationStackEntity)(newStack);
                        var newPriceTableSelectionManager = PriceTableConditionSetting(oldStack, oldDescendants, newMachineOperationStackEntity, pdfSource);

                        if (pdfSource != null)
                        {
                            if (pdfSource is UnitPricePDFSourceEntity unitPricePDFSourceEntity)
                                newPriceTableSelectionManager.GetTopStack().PDFSource = new UnitPricePDFSourceEntity(unitPricePDFSourceEntity);
                            else if (pdfSource is PriceTablePDFSourceEntity priceTablePDFSourceEntity)
                                newPriceTableSelectionManager.GetTopStack().PDFSource = new PriceTablePDFSourceEntity(priceTablePDFSourceEntity);
                        }

                        return (oldStack, newPriceTableSelectionManager.GetTopStack(), newPriceTableSelectionManager);
                    }
                case StackType.ConstructionPackage:
                    {
                        var newConstructionPackageStackEntity = (ConstructionPackageStackEntity)(newStack);
                        var newPriceTableSelectionManager = PriceTableConditionSetting(oldStack, oldDescendants, newConstructionPackageStackEntity, pdfSource);

                        if (pdfSource != null)
                        {
                            if (pdfSource is UnitPricePDFSourceEntity unitPricePDFSourceEntity)
                                newPriceTableSelectionManager.GetTopStack().PDFSource = new UnitPricePDFSourceEntity(unitPricePDFSourceEntity);
                            else if (pdfSource is PriceTablePDFSourceEntity priceTablePDFSourceEntity)
                                newPriceTableSelectionManager.GetTopStack().PDFSource = new PriceTablePDFSourceEntity(priceTablePDFSourceEntity);
                        }

                        return (oldStack, newPriceTableSelectionManager.GetTopStack(), newPriceTableSelectionManager);
                    }
                // Expense-type results need no condition replay and are swapped in as built.
                case StackType.SundryExpense:
                    {
                        var newSundryExpenseStackEntity = (SundryExpenseStackEntity)(newStack);

                        if (pdfSource != null)
                        {
                            if (pdfSource is UnitPricePDFSourceEntity unitPricePDFSourceEntity)
                                newSundryExpenseStackEntity.PDFSource = new UnitPricePDFSourceEntity(unitPricePDFSourceEntity);
                            else if (pdfSource is PriceTablePDFSourceEntity priceTablePDFSourceEntity)
                                newSundryExpenseStackEntity.PDFSource = new PriceTablePDFSourceEntity(priceTablePDFSourceEntity);
                        }

                        return (oldStack, newSundryExpenseStackEntity, null);
                    }
                case StackType.RateDetail:
                    {
                        var newRateDetailStackEntity = (RateDetailStackEntity)(newStack);

                        if (pdfSource != null)
                        {
                            if (pdfSource is UnitPricePDFSourceEntity unitPricePDFSourceEntity)
                                newRateDetailStackEntity.PDFSource = new UnitPricePDFSourceEntity(unitPricePDFSourceEntity);
                            else if (pdfSource is PriceTablePDFSourceEntity priceTablePDFSourceEntity)
                                newRateDetailStackEntity.PDFSource = new PriceTablePDFSourceEntity(priceTablePDFSourceEntity);
                        }

                        return (oldStack, newRateDetailStackEntity, null);
                    }
                case StackType.Memo:
                    {
                        var newMemoStackEntity = (MemoStackEntity)(newStack);

                        if (pdfSource != null)
                        {
                            if (pdfSource is UnitPricePDFSourceEntity unitPricePDFSourceEntity)
                                newMemoStackEntity.PDFSource = new UnitPricePDFSourceEntity(unitPricePDFSourceEntity);
                            else if (pdfSource is PriceTablePDFSourceEntity priceTablePDFSourceEntity)
                                newMemoStackEntity.PDFSource = new PriceTablePDFSourceEntity(priceTablePDFSourceEntity);
                        }

                        return (oldStack, newMemoStackEntity, null);
                    }
                default:
                    // Any other built type throws NotSupportedException.
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Accepts the candidate for a special construction package only when all of these hold: it
        /// builds a ConstructionPackage; the replayed conditions leave the root not temporary and
        /// committed; and the new package has the same number of rate details and standard unit
        /// price details as the old one, with estimate-area details of the same types in the same
        /// order. On success it returns (old, null, manager); every other outcome gives an unknown
        /// stack.
        /// </summary>
        private (IStack OldStack, IStack NewStack, PriceTableSelectionManager PriceTableSelectionManager) CreateStackByCandidateSpecialConstructionPackage(SpecialConstructionPackageStackEntity oldStack, IPDFCandidate candidate, IPDFSource pdfSource, IEnumerable<StackNodeEntity> oldDescendants)
        {
            var newStack = candidate.CreateStackByPDFCandidate(StackManager, BasicUnitPriceDBConnectionPool);

            var isFloatedStacks = IsInPDFFloatedStackNodes(oldStack);

            // A code match that builds some other type is treated as no match.
            if (newStack.StackType.Value != StackType.ConstructionPackage)
                return CreateUnknownStack(oldStack, oldStack.PDFSource, isFloatedStacks);

            var newConstructionPackageStackEntity = (ConstructionPackageStackEntity)(newStack);
            // Conditions are replayed from the old stack's Source, the package it wraps, and not
            // from the special stack itself.
            var newPriceTableSelectionManager = PriceTableConditionSetting(oldStack.Source, oldDescendants, newConstructionPackageStackEntity, pdfSource);

            var newPriceTableSelectionRootStack = newPriceTableSelectionManager.GetTopNode();

            if (newPriceTableSelectionRootStack == null)
                throw new NotSupportedException();

            var newPriceTableSelectionRootPriceTableStack = (newPriceTableSelectionRootStack.Stack as PriceTablePriceTableSelectionEntity) ?? throw new InvalidCastException("代価表にキャスト不可");

            RegistrationInheritence registrationInheritence = new RegistrationInheritence(RegistrationInheritationReason.Stack, oldStack, StackManager);
            // The root is resolved here only to read IsTemporary; the result is discarded, and
            // UpdateSpecialConstructionPackageStackEntity resolves it again.
            if (!newPriceTableSelectionRootPriceTableStack.ResolveAsDocumentOfPriceTableRoot(registrationInheritence, "0").IsTemporary.Value && newPriceTableSelectionRootPriceTableStack.ConditionManager.IsConditionCommitted.Value)
            {
                //本登録可

                //旧データと変更予定
                var oldChildren = (isFloatedStacks ? PDFFloatedStackNodes : StackNodes).GetChildStacks(oldStack.StackId);

                // The old children are taken from the tree holding the package and split by
                // detail class for the structural comparison.
                var oldPackageDetailRateStacks = oldChildren.OfType<ConstructionPackageDetailRateStackEntity>();
                var oldPackageDetailStandardUnitPriceStacks = oldChildren.OfType<ConstructionPackageDetailStandardUnitPriceStackEntity>();

                var oldPackageDetailEstimateAreaUnitPriceStacks = oldChildren.OfType<IConstructionPackageDetailEstimateAreaUnitPriceStack>();
                // The new side is the manager's top-level children, filtered by selection class
                // the same way.
                var newPackageDetailEstimateAreaUnitPriceStacks = newPriceTableSelectionManager.GetPriceTableChildren(newPriceTableSelectionRootStack.Stack.StackId);

                var newPackageDetailRateStacks = newPackageDetailEstimateAreaUnitPriceStacks.OfType<ConstructionPackageDetailRatePriceTableSelectionEntity>();
                var newPackageDetailStandardUnitPriceStacks = newPackageDetailEstimateAreaUnitPriceStacks.OfType<ConstructionPackageDetailStandardUnitPricePriceTableSelectionEntity>();

                var newPackageDetailEstimateAreaUnitPriceStacks1 = newPackageDetailEstimateAreaUnitPriceStacks.OfType<ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity>();

                // Compares estimate-area details position by position on
                // ConstructionPackageDetailType, and different lengths fail at once. Example: old
                // [A, B] passes against new [A, B] but fails against [B, A] or [A].
                bool IsEqualConstructionPackageDetail(IConstructionPackageDetailEstimateAreaUnitPriceStack[] oldEstimateAreaUnitPrices, ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity[] newEstimateAreaUnitPricePriceTableSelections)
                {
                    if (oldEstimateAreaUnitPrices.Count() != newEstimateAreaUnitPricePriceTableSelections.Count())
                        return false;

                    for (int i = 0; i < oldEstimateAreaUnitPrices.Count(); i++)
                    {
                        var oldEstimateAreaUnitPrice = oldEstimateAreaUnitPrices[i];
                        var newEstimateAreaUnitPricePriceTableSelection = newEstimateAreaUnitPricePriceTableSelections[i];

                        if (oldEstimateAreaUnitPrice.ConstructionPackageDetailType.Value != newEstimateAreaUnitPricePriceTableSelection.ConstructionPackageDetailType.Value)
                            return false;
                    }

                    return true;
                }

                // Rate and standard unit price details are compared by count only; estimate-area
                // details are compared by type and order.
                if (oldPackageDetailStandardUnitPriceStacks.Count() == newPackageDetailStandardUnitPriceStacks.Count() &&
                    oldPackageDetailRateStacks.Count() == newPackageDetailRateStacks.Count() &&
                    IsEqualConstructionPackageDetail(oldPackageDetailEstimateAreaUnitPriceStacks.ToArray(), newPackageDetailEstimateAreaUnitPriceStacks1.ToArray())
                    )
                {
                    //基本工事詳細単価を同じ順番で積んであれば、変換可能とみなす。

                    //NOTE 今回の代価表化で、当該部分は旧データを優先することで決着した。
                    //あらたに、差異があるように見える部分は、代価表側でパッケージ内代価表を登録順に積んでおかなかったというのが理由のため、このまま上書きはしない

                    return (oldStack, null, newPriceTableSelectionManager);
                }

                // The structure differs, so the package becomes unknown instead of being updated
                // with mismatched details.
                return CreateUnknownStack(oldStack, oldStack.PDFSource, isFloatedStacks);
            }

            // A temporary root or uncommitted conditions also give an unknown stack.
            return CreateUnknownStack(oldStack, oldStack.PDFSource, isFloatedStacks);
        }

        /// <summary>
        /// Manegerの初期設定
        /// 子供以降の代価表に関しては、追加をしない。
        /// </summary>
        private PriceTableSelectionManager PriceTableConditionSetting(IStack oldStack, IEnumerable<StackNodeEntity> oldDescendants, IPriceTableStack newStack, IPDFSource pdfSource)
        {
            // Only the three price table kinds can be seeded; any other new type throws
            // NotSupportedException.
            if (newStack.StackType.Value != StackType.Yardstick && newStack.StackType.Value != StackType.MachineOperation && newStack.StackType.Value != StackType.ConstructionPackage)
                throw new NotSupportedException();

            // From a yardstick, machine operation or construction package, conditions are replayed
            // from the old stack and its descendants. From an unknown stack they are matched
            // against the PDF grid when a unit price or price table source exists, and left unset
            // when there is no source. Any other old type returns null.
            switch (oldStack.StackType.Value)
            {
                case StackType.Yardstick:
                case StackType.MachineOperation:
                case StackType.ConstructionPackage:
                    {
                        var replacePriceTableStackSelection = new PriceTableSelectionManager(StackManager);
                        replacePriceTableStackSelection.CreateNewPriceTableBySourcePriceTable(newStack, null, true);
                        var targetPriceTable = replacePriceTableStackSelection.GetTopStack();
                        // A manager without a top price table throws.
                        if (targetPriceTable == null)
                            throw new Exception();

                        //条件を再帰的に判別して、条件を追加しながら再帰的に過去の引継ぎを実施
                        RecursionPriceTableConditionsSetting(oldStack, oldDescendants, replacePriceTableStackSelection, targetPriceTable);

                        // Returned whether or not the replay left errors;
                        // RecursionPriceTableConditionsSetting marks the top stack when it did.
                        return replacePriceTableStackSelection;
                    }
                case StackType.Unknown:
                    {
                        if (pdfSource != null)
                        {
                            if (pdfSource is UnitPricePDFSourceEntity unitPricePDFSourceEntity)
                            {
                                // A unit price source supplies only grid contents, so no price
                                // table entity is passed.
                                PriceTableConditionMatching priceTableConditionMatching = new PriceTableConditionMatching(newStack, unitPricePDFSourceEntity.GridContentsCoreFromParent, StackManager, null);
                                PriceTableSelectionManager newPriceTableSelectionManager = new PriceTableSelectionManager(StackManager);
                                return priceTableConditionMatching.MatchingStack(newPriceTableSelectionManager);
                            }
                            else if (pdfSource is PriceTablePDFSourceEntity priceTablePDFSourceEntity)
                            {
                                // A price table source also supplies its DaikahyouEntity to the
                                // matcher.
                                PriceTableConditionMatching priceTableConditionMatching = new PriceTableConditionMatching(newStack, priceTablePDFSourceEntity.GridContentsCoreFromParent, StackManager, priceTablePDFSourceEntity.DaikahyouEntity);
                                PriceTableSelectionManager newPriceTableSelectionManager = new PriceTableSelectionManager(StackManager);
                                return priceTableConditionMatching.MatchingStack(newPriceTableSelectionManager);
                            }

                            // A PDF source of any other type yields null.
                            return null;
                        }

                        // No PDF source: the new price table is created without any conditions
                        // replayed.
                        var replacePriceTableStackSelection = new PriceTableSelectionManager(StackManager);
                        replacePriceTableStackSelection.CreateNewPriceTableBySourcePriceTable(newStack, null, true);
                        return replacePriceTableStackSelection;
                    }
                default:
                    // Any other old stack type returns null.
                    return null;
            }
        }

        /// <summary>
        /// 古い単価を元に再帰的に条件を突き合わせて、新しい単価のスタック作成と条件作成を進める。
        /// </summary>
        /// <param name="oldStack"></param>
        /// <param name="priceTableSelectionManager">作成途中の代価表スタックを管理するマネージャ。</param>
        /// <param name="currentPriceTable">作成途中の代価表スタック</param>
        private void RecursionPriceTableConditionsSetting(IStack oldStack, IEnumerable<StackNodeEntity> oldDescendants, PriceTableSelectionManager priceTableSelectionManager, PriceTablePriceTableSelectionEntity currentPriceTable)
        {
            //条件がなければ処理をしない
            if (!currentPriceTable.ConditionManager.HasAnyConditions)
                return;

            // Copies the old stack's choices onto currentPriceTable. Without errors, the manager
            // builds the details, and each visible child yardstick, machine operation or
            // construction package still in error is paired with its one old counterpart and
            // processed the same way. With errors, the top stack's LatestCalculationReason becomes
            // TemporaryRegist. Price tables without conditions return before this.
            OldPriceTableConditionsToNewPriceTableConditions(oldStack as IPriceTableStack, currentPriceTable);

            // Details are built only from a condition set without errors; otherwise the tree stays
            // at this level.
            if (!currentPriceTable.ConditionManager.ConditionHasError())
            {
                //一度出来た単価であれば、子供の構築
                priceTableSelectionManager.CreatePriceTableDetails(currentPriceTable, false, true, true);

                //再度設定し必要があれば継承条件の追加
                {
                    // Only children that still have an error after the details were built are
                    // revisited; a child that resolves on its defaults keeps them.
                    var children = priceTableSelectionManager.GetPriceTableChildren(currentPriceTable.StackId).Where(x => !x.IsHidden.Value && (x.StackType.Value == StackType.Yardstick || x.StackType.Value == StackType.MachineOperation || x.StackType.Value == StackType.ConstructionPackage) && x.HasError.Value);
                    // The old children are the descendants whose ParentStackId is the current old
                    // stack, so each recursion walks one level down the old tree.
                    var targetChildren = oldDescendants.Where(x => x.ParentStackId.Value == oldStack.StackId.Value);

                    foreach (var item in children)
                    {
                        if (item.StackType.Value == StackType.Yardstick)
                        {
                            var newCurrentPriceTable = item as YardstickPriceTableSelectionEntity;
                            if (newCurrentPriceTable != null)
                            {
                                var sameOldPriceTable = targetChildren.Where(x => (x.Stack as YardstickStackEntity) is var dm && dm != null && dm.YardstickCode.Value == newCurrentPriceTable.YardstickCode.Value);
                                // Zero or several old children with the same code leave this
                                // branch on its new defaults.
                                if (sameOldPriceTable.Count() != 1)
                                    continue;
                                RecursionPriceTableConditionsSetting(sameOldPriceTable.First().Stack as YardstickStackEntity, oldDescendants, priceTableSelectionManager, newCurrentPriceTable);
                            }
                        }
                        else if (item.StackType.Value == StackType.MachineOperation)
                        {
                            var newCurrentPriceTable = item as MachineOperationPriceTableSelectionEntity;
                            if (newCurrentPriceTable != null)
                            {
                                var sameOldPriceTable = targetChildren.Where(x => (x.Stack as MachineOperationStackEntity) is var dm && dm != null && dm.MachineOperationCode.Value == newCurrentPriceTable.MachineOperationCode.Value);
                                if (sameOldPriceTable.Count() != 1)
                                    continue;
                                RecursionPriceTableConditionsSetting(sameOldPriceTable.First().Stack as MachineOperationStackEntity, oldDescendants, priceTableSelectionManager, newCurrentPriceTable);
                            }
                        }
                        else if (item.StackType.Value == StackType.ConstructionPackage)
                        {
                            var newCurrentPriceTable = item as ConstructionPackagePriceTableSelectionEntity;
                            if (newCurrentPriceTable != null)
                            {
                                //過去データの同じものを取得
                                var sameOldPriceTable = targetChildren.Where(x => (x.Stack as ConstructionPackageStackEntity) is var dm && dm != null && dm.ConstructionPackageCode.Value == newCurrentPriceTable.ConstructionPackageCode.Value);
                                // As with yardsticks: without exactly one old package of the same
                                // code, the child is skipped.
                                if (sameOldPriceTable.Count() != 1)
                                    continue;//パッケージ同じ代価表は同じものが無ければスルー
                                RecursionPriceTableConditionsSetting(sameOldPriceTable.First().Stack as ConstructionPackageStackEntity, oldDescendants, priceTableSelectionManager, newCurrentPriceTable);
                            }
                        }
                    }
                }
            }
            else
            {
                (priceTableSelectionManager.GetTopStack() ?? throw new Exception()).LatestCalculationReason = PriceTableCalculationReasonType.TemporaryRegist;
            }
        }

        /// <summary>
        /// 古い単価を基に代価表の内容をマッチングさせて条件を決めていく。
        /// </summary>
        private void OldPriceTableConditionsToNewPriceTableConditions(IPriceTableStack oldStack, PriceTablePriceTableSelectionEntity newPriceTableSelectionItem)
        {
            //最上位の条件がなければ処理をしない
            if (oldStack.Condition == null || !oldStack.Condition.Conditions.Any(x => x.IsSelected.Value))
                return;

            //最上位の選択は必ず選ぶ
            newPriceTableSelectionItem.ConditionManager.DeselectAllConditions();//一度クリア
            // After all selections are cleared, each visible, enabled level-0 condition of the new
            // table is paired by normalised title with the old level-0 conditions (ParentNode 0).
            // A unique match is selected and followed down the tree; no match, or an ambiguity
            // that stays unresolved, leaves that condition unselected. The method returns before
            // this when the old stack has no selected condition.
            var newPriceTableLevel0Conditions = newPriceTableSelectionItem.ConditionManager.GetLevel0Conditions();
            foreach (var newPriceTableLevel0Condition in newPriceTableLevel0Conditions)
            {
                //最上位の条件対象があれば、ツリーに沿って条件設定を行う。
                if (newPriceTableLevel0Condition.IsVisible.Value && newPriceTableLevel0Condition.IsEnabled.Value)
                {
                    // Old candidates include every old level-0 condition, selected or not.
                    var targetOldStackLevel0Candidates = oldStack.Condition.Conditions.Where(x => x.ParentNode.Value == 0);

                    // Titles are compared after ReplacePrivizoFormatStringExRemoveComma on both
                    // sides.
                    var targetOldStackLevel0Candidates2 = targetOldStackLevel0Candidates.Where(x => x.ConditionTitle.Value.ReplacePrivizoFormatStringExRemoveComma() == newPriceTableLevel0Condition.ConditionTitle.ReplacePrivizoFormatStringExRemoveComma());

                    if (targetOldStackLevel0Candidates2.Any())
                    {
                        // Several old conditions share the title, so IdentifyInDetail narrows them
                        // using the title of the condition just before each one.
                        if (targetOldStackLevel0Candidates2.Count() > 1)
                            targetOldStackLevel0Candidates2 = IdentifyInDetail(targetOldStackLevel0Candidates.ToArray(), newPriceTableLevel0Conditions.ToArray(), newPriceTableLevel0Condition, targetOldStackLevel0Candidates2);

                        // Only one remaining candidate is selected; otherwise the condition stays
                        // cleared.
                        if (targetOldStackLevel0Candidates2.Count() == 1)
                        {
                            SelectConditionItem(newPriceTableLevel0Condition, newPriceTableSelectionItem.ConditionManager, targetOldStackLevel0Candidates2.First());
                            RecursionSelectOldStackConditionItemNameMatching(newPriceTableLevel0Condition, newPriceTableLevel0Condition, newPriceTableSelectionItem.ConditionManager, oldStack, targetOldStackLevel0Candidates2.First());
                        }
                    }
                }
            }

            // Keeps the old candidates whose preceding level-0 condition has the same normalised
            // title, or alias, as the condition before i in the new list. A candidate in first
            // position is kept only when i is first too. Example: for new [Size, Type, Length]
            // with i = Length, an old Length that follows Type is kept, and one that follows Size
            // is not.
            IEnumerable<ConditionEntity> IdentifyInDetail(ConditionEntity[] oldStackLevel0Conditions, PriceTableConditionEntity[] newPriceTableLevel0Conditions, PriceTableConditionEntity i, IEnumerable<ConditionEntity> targetOldStackLevel0Candidates)
            {
                List<ConditionEntity> matchTargets = new List<ConditionEntity>();

                int newIndex = 0;
                // Finds i's position in the new list by ConditionCode.
                for (newIndex = 0; newIndex < newPriceTableLevel0Conditions.Count(); newIndex++)
                {
                    if (newPriceTableLevel0Conditions[newIndex].ConditionCode.Value == i.ConditionCode.Value)
                        break;
                }

                foreach (var oldStackLevel0Condition in targetOldStackLevel0Candidates)
                {
                    int targetIndex;
                    // Each candidate's position in the old level-0 list, also found by
                    // ConditionCode.
                    for (targetIndex = 0; targetIndex < oldStackLevel0Conditions.Count(); targetIndex++)
                    {
                        if (oldStackLevel0Conditions[targetIndex].ConditionCode.Value == oldStackLevel0Condition.ConditionCode.Value)
                            break;
                    }

                    if (targetIndex == 0)
                    {
                        if (newIndex == 0)
                            matchTargets.Add(oldStackLevel0Condition);
                    }
                    else
                    {
                        if (newIndex != 0)
                        {
                            // The old predecessor's title is compared with both the title and the
                            // alias of the new predecessor.
                            if (oldStackLevel0Conditions[targetIndex - 1].ConditionTitle.Value.ReplacePrivizoFormatStringExRemoveComma() == newPriceTableLevel0Conditions[newIndex - 1].ConditionTitle.ReplacePrivizoFormatStringExRemoveComma() ||
                                oldStackLevel0Conditions[targetIndex - 1].ConditionTitle.Value.ReplacePrivizoFormatStringExRemoveComma() == newPriceTableLevel0Conditions[newIndex - 1].ConditionTitleAlias.ReplacePrivizoFormatStringExRemoveComma())
                            {
                                matchTargets.Add(oldStackLevel0Condition);
                            }
                        }
                    }
                }

                return matchTargets;
            }
        }

        /// <summary>
        /// 古い単価の再帰的な先を予見して、名前が一致するものを追加していく。
        /// </summary>
        /// <param name="level0Item">直近の一番上の条件項目</param>
        /// <param name="currentItem">現在進行中の項目</param>
        /// <param name="conditionManager"></param>
        /// <param name="oldStackCurrentItem">古い単価の現在進行の条件</param>
        private void RecursionSelectOldStackConditionItemNameMatching(PriceTableConditionEntity level0Item, PriceTableConditionEntity currentItem, ConditionManager conditionManager, IPriceTableStack oldStack, ConditionEntity oldCurrentItem)
        {
            // The choices one level down: visible, enabled new conditions in level0Item's group
            // whose ParentNode is currentItem's node. With none, the method returns.
            var childrenItem = conditionManager.Conditions.Where(x => x.ConditionCode.Value == level0Item.ConditionCode.Value && x.ParentNode.Value == currentItem.Node.Value && x.IsVisible.Value && x.IsEnabled.Value).ToArray();

            if (childrenItem == null || !childrenItem.Any())
                return;

            //条件のタイトル名称が見合うものの数をカウント
            var oldChildrenConditions = oldStack.Condition.Conditions.Where(x => x.ConditionCode.Value == oldCurrentItem.ConditionCode.Value && x.ParentNode.Value == oldCurrentItem.Node.Value && x.IsSelected.Value);
            // Continues only when exactly one selected old condition sits under oldCurrentItem in
            // the same group; none or several stop the descent.
            if (!oldChildrenConditions.Any() || oldChildrenConditions.Count() != 1)
                return;

            var resultSet = ChildrenItemMatching(childrenItem, conditionManager, oldChildrenConditions.First());
            if (resultSet.IsReturn)
            {
                // This lookup drops the code filter and again requires exactly one selected old
                // condition under oldCurrentItem; that condition becomes the old current item
                // paired with the matched new item for the next level.
                var twoAfterChildren = oldStack.Condition.Conditions.Where(x => x.ParentNode.Value == oldCurrentItem.Node.Value && x.IsSelected.Value);
                if (twoAfterChildren.Count() == 1)
                    RecursionSelectOldStackConditionItemNameMatching(level0Item, resultSet.Current, conditionManager, oldStack, twoAfterChildren.First());
                return;
            }
        }

        /// <summary>
        /// 存在するデータを一致チェックして、一致したら、返す。
        /// </summary>
        /// <param name="childrenItem"></param>
        /// <param name="conditionManager"></param>
        /// <param name="oldStackCurrentCondition"></param>
        /// <returns></returns>
        private (bool IsReturn, PriceTableConditionEntity Current) ChildrenItemMatching(IEnumerable<PriceTableConditionEntity> childrenItem, ConditionManager conditionManager, ConditionEntity oldStackCurrentCondition)
        {
            // Picks the new child whose InputType equals the old condition's and selects it with
            // the old values. Selection children must match the old title or alias after
            // normalisation. For Input, Reference and ReferenceQuantityInput, a lone child of that
            // type is taken even without a title match, and several are narrowed by title.
            // Example: an old Input titled Length with one new Input titled Span selects Span.
            switch (oldStackCurrentCondition.InputType.Value)
            {
                case ConditionInputType.Selection:
                    {
                        if (childrenItem.Where(x => x.InputType == ConditionInputType.Selection).Any(x => x.ConditionTitle.ReplacePrivizoFormatStringExRemoveComma() == oldStackCurrentCondition.ConditionTitle.Value.ReplacePrivizoFormatStringExRemoveComma() || x.ConditionTitleAlias.ReplacePrivizoFormatStringExRemoveComma() == oldStackCurrentCondition.ConditionTitle.Value.ReplacePrivizoFormatStringExRemoveComma()))
                        {
                            // If several selection children match the title, the first one is
                            // taken.
                            var current = childrenItem.Where(x => x.InputType == ConditionInputType.Selection).First(x => x.ConditionTitle.ReplacePrivizoFormatStringExRemoveComma() == oldStackCurrentCondition.ConditionTitle.Value.ReplacePrivizoFormatStringExRemoveComma() || x.ConditionTitleAlias.ReplacePrivizoFormatStringExRemoveComma() == oldStackCurrentCondition.ConditionTitle.Value.ReplacePrivizoFormatStringExRemoveComma());

                            var selectResult = SelectConditionItem(current, conditionManager, oldStackCurrentCondition);
                            if (selectResult)
                            {
                                return (selectResult, current);
                            }
                            else
                            {
                                return (false, null);
                            }
                        }
                        else
                        {
                            return (false, null);
                        }
                    }
                case ConditionInputType.Input:
                    {
                        // The input type is accepted when there is exactly one Input child, or
                        // when some Input child matches by title or alias.
                        if (childrenItem.Count(x => x.InputType == ConditionInputType.Input) == 1 || childrenItem.Where(x => x.InputType == ConditionInputType.Input).Any(x => x.ConditionTitle.ReplacePrivizoFormatStringExRemoveComma() == oldStackCurrentCondition.ConditionTitle.Value.ReplacePrivizoFormatStringExRemoveComma() || x.ConditionTitleAlias.ReplacePrivizoFormatStringExRemoveComma() == oldStackCurrentCondition.ConditionTitle.Value.ReplacePrivizoFormatStringExRemoveComma()))
                        {
                            var target = childrenItem.Where(x => x.InputType == ConditionInputType.Input);

                            PriceTableConditionEntity current;

                            // With several Input children, the title decides; with none matching,
                            // nothing is selected.
                            if (target.Count() > 1)
                            {
                                current = target.FirstOrDefault(x => x.ConditionTitle.ReplacePrivizoFormatStringExRemoveComma() == oldStackCurrentCondition.ConditionTitle.Value.ReplacePrivizoFormatStringExRemoveComma() || x.ConditionTitleAlias.ReplacePrivizoFormatStringExRemoveComma() == oldStackCurrentCondition.ConditionTitle.Value.ReplacePrivizoFormatStringExRemoveComma());
                                if (current == null)
                                    return (false, null);
                            }
                            else
                            {
                                current = target.First();
                            }

                            var selectResult = SelectConditionItem(current, conditionManager, oldStackCurrentCondition);

                            if (selectResult)
                            {
                                return (selectResult, current);
                            }
                            else
                            {
                                return (false, null);
                            }
                        }
                        else
                        {
                            return (false, null);
                        }
                    }
                case ConditionInputType.Reference:
                    {
                        // The same rule as for Input, applied to Reference children.
                        if (childrenItem.Count(x => x.InputType == ConditionInputType.Reference) == 1 || childrenItem.Where(x => x.InputType == ConditionInputType.Reference).Any(x => x.ConditionTitle.ReplacePrivizoFormatStringExRemoveComma() == oldStackCurrentCondition.ConditionTitle.Value.ReplacePrivizoFormatStringExRemoveComma() || x.ConditionTitleAlias.ReplacePrivizoFormatStringExRemoveComma() == oldStackCurrentCondition.ConditionTitle.Value.ReplacePrivizoFormatStringExRemoveComma()))
                        {
                            var target = childrenItem.Where(x => x.InputType == ConditionInputType.Reference);

                            PriceTableConditionEntity current;

                            if (target.Count() > 1)
                            {
                                current = target.FirstOrDefault(x => x.ConditionTitle.ReplacePrivizoFormatStringExRemoveComma() == oldStackCurrentCondition.ConditionTitle.Value.ReplacePrivizoFormatStringExRemoveComma() || x.ConditionTitleAlias.ReplacePrivizoFormatStringExRemoveComma() == oldStackCurrentCondition.ConditionTitle.Value.ReplacePrivizoFormatStringExRemoveComma());
                                if (current == null)
                                    return (false, null);
                            }
                            else
                            {
                                current = target.First();
                            }

                            var selectResult = SelectConditionItem(current, conditionManager, oldStackCurrentCondition);
                            if (selectResult)
                            {
                                return (selectResult, current);
                            }
                            else
                            {
                                return (false, null);
                            }
                        }
                        else
                        {
                            return (false, null);
                        }
                    }
                case ConditionInputType.ReferenceQuantityInput:
                    {
                        // The same rule again, for ReferenceQuantityInput children.
                        if (childrenItem.Count(x => x.InputType == ConditionInputType.ReferenceQuantityInput) == 1 || childrenItem.Where(x => x.InputType == ConditionInputType.ReferenceQuantityInput).Any(x => x.ConditionTitle.ReplacePrivizoFormatStringExRemoveComma() == oldStackCurrentCondition.ConditionTitle.Value.ReplacePrivizoFormatStringExRemoveComma() || x.ConditionTitleAlias.ReplacePrivizoFormatStringExRemoveComma() == oldStackCurrentCondition.ConditionTitle.Value.ReplacePrivizoFormatStringExRemoveComma()))
                        {
                            var target = childrenItem.Where(x => x.InputType == ConditionInputType.ReferenceQuantityInput);

                            PriceTableConditionEntity current;

                            if (target.Count() > 1)
                            {

                                current = target.FirstOrDefault(x => x.ConditionTitle.ReplacePrivizoFormatStringExRemoveComma() == oldStackCurrentCondition.ConditionTitle.Value.ReplacePrivizoFormatStringExRemoveComma() || x.ConditionTitleAlias.ReplacePrivizoFormatStringExRemoveComma() == oldStackCurrentCondition.ConditionTitle.Value.ReplacePrivizoFormatStringExRemoveComma());
                                if (current == null)
                                    return (false, null);
                            }
                            else
                            {
                                current = target.First();
                            }

                            var selectResult = SelectConditionItem(current, conditionManager, oldStackCurrentCondition);
                            if (selectResult)
                            {
                                return (selectResult, current);
                            }
                            else
                            {
                                return (false, null);
                            }
                        }
                        else
                        {
                            return (false, null);

                        }
                    }
                default:
                    // Any other old input type throws NotSupportedException.
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// 現在の選択項目に、古い単価の内容を流し込む。
        /// </summary>
        /// <param name="newCurrentItem">新しい単価の現在の選択項目</param>
        /// <param name="conditionManager"></param>
        /// <param name="oldStackCurrentCondition">古い単価の現在の選択状態</param>
        /// <returns>選択成功ならtrue</returns>
        private bool SelectConditionItem(PriceTableConditionEntity newCurrentItem, ConditionManager conditionManager, ConditionEntity oldStackCurrentCondition)
        {
            // A null, hidden or disabled item is refused without touching the manager.
            if (newCurrentItem == null || !newCurrentItem.IsVisible.Value || !newCurrentItem.IsEnabled.Value)
                return false;

            // The item is selected with the old ConditionSelectionFactor first. The value step
            // then depends on the new item's InputType: Selection sets its initial value; Input
            // sets the old ConditionItemValue with true; Reference and ReferenceQuantityInput look
            // up a material through GetMaterial.
            conditionManager.SelectCondition(newCurrentItem, false, oldStackCurrentCondition.ConditionSelectionFactor.Value);

            //入力や資材が存在するタイプは、追加処理を試行する
            if (newCurrentItem.InputType == ConditionInputType.Selection)
            {
                //代価表の条件が、選択状態の場合は、初回値をセット
                conditionManager.SetSelectionValue(newCurrentItem);
            }
            else if (newCurrentItem.InputType == ConditionInputType.Input)
            {
                //代価表の条件が、入力状態ならば値をセットする。
                //超過などは適応しない
                conditionManager.SetInputValue(newCurrentItem, oldStackCurrentCondition.ConditionItemValue.Value, true);
            }
            else if (newCurrentItem.InputType == ConditionInputType.Reference)
            {
                //基本単価だが、当該参照させるものがない場合がある条件を追加したので、基本単価を過去の状態に再作成(名前などから探索する)
                var t = GetMaterial(newCurrentItem, conditionManager, oldStackCurrentCondition);
                // When no material is found, the reference is left unset.
                if (t != null)
                    conditionManager.SetReferenceValue(newCurrentItem, t);
            }
            else if (newCurrentItem.InputType == ConditionInputType.ReferenceQuantityInput)
            {
                //基本単価数量だが、当該参照させるものがない場合がある条件を追加したので、基本単価を過去の状態に再作成(名前などから探索する)
                var t = GetMaterial(newCurrentItem, conditionManager, oldStackCurrentCondition);
                if (t != null)
                    conditionManager.SetReferenceValue(newCurrentItem, t);
            }

            //条件の変更を一旦反映させて明示的にスタック側に変更処理を呼んで、
            //子以降の代価表の条件向上など計算を行う。
            conditionManager.ResolveConditionChange(true);

            // Success means the item has no error after ResolveConditionChange. A failed selection
            // is not undone here.
            return !newCurrentItem.HasError;
        }

        /// <summary>
        /// Finds the material for a reference condition among its material selections, trying three
        /// steps in turn: the same BasicUnitPriceCode; then the same non-empty display code; then
        /// name (or alias or kana) and standard name containment after normalisation. Each step
        /// needs exactly one hit, and null is returned when all three fail. A quantity is carried
        /// only for ReferenceQuantityInput conditions.
        /// </summary>
        private SelectedMaterialEntity GetMaterial(PriceTableConditionEntity newCurrentItem, ConditionManager conditionManager, ConditionEntity oldStackCurrentCondition)
        {
            List<PriceTableConditionMaterialSelectionExtensionEntity> candidates = new List<PriceTableConditionMaterialSelectionExtensionEntity>();
            candidates.AddRange(conditionManager.GetConditionMaterialSelections(newCurrentItem));


            // The first step is an exact match on the basic unit price code.
            var sameK = candidates.Where(x => x.BasicUnitPriceCode == oldStackCurrentCondition.MaterialCode.Value);

            //コードが一致したならば
            if (sameK.Count() == 1)
            {
                var target = sameK.First();
                // isTarget marks estimated unit prices and is passed to SelectedMaterialEntity.
                var isTarget = target.UnitPriceType == UnitPriceType.EstimatedUnitPrice;

                // Plain reference conditions carry no quantity; only ReferenceQuantityInput takes
                // MaterialQuantity from the old condition.
                var qty = string.Empty;
                if (oldStackCurrentCondition.InputType.Value == ConditionInputType.ReferenceQuantityInput)
                {
                    qty = oldStackCurrentCondition.MaterialQuantity.Value;
                }

                // Non-estimated materials take their name, standard name, unit and price from the
                // new selection. Estimated ones keep the old condition's name, standard name, unit
                // and unit price, so the estimate matches exactly as before.
                if (target.UnitPriceType != UnitPriceType.EstimatedUnitPrice)
                {
                    return new SelectedMaterialEntity(
                        target.BasicUnitPriceCode,
                        target.BasicUnitPriceDisplayCode,
                        target.BasicUnitPriceDisplaySubCode,
                        target.BasicUnitPriceName,
                        target.BasicUnitPriceStandardName,
                        qty,
                        target.Unit,
                        target.UnitPrice,
                        isTarget, false
                    );
                }
                else
                {
                    //見積の場合は、完全一致をさせる。

                    return new SelectedMaterialEntity(
                        target.BasicUnitPriceCode,
                        target.BasicUnitPriceDisplayCode,
                        target.BasicUnitPriceDisplaySubCode,
                        oldStackCurrentCondition.MaterialName.Value,
                        oldStackCurrentCondition.MaterialStandardName.Value,
                        qty,
                        oldStackCurrentCondition.MaterialUnit.Value,
                        oldStackCurrentCondition.MaterialUnitPrice.Value,
                        isTarget, false
                    );
                }
            }
            else
            {
                // Computed before the empty check. When the old display code is empty, this step
                // is skipped even if candidates share it.
                var sameDiC = candidates.Where(x => x.DisplayCode == oldStackCurrentCondition.MaterialDisplayCode.Value).ToArray();

                //登録が入る余地がある
                if (!string.IsNullOrEmpty(oldStackCurrentCondition.MaterialDisplayCode.Value) && sameDiC.Count() == 1)
                {
                    var target = sameDiC.First();
                    var isTarget = target.UnitPriceType == UnitPriceType.EstimatedUnitPrice;

                    var qty = string.Empty;
                    if (oldStackCurrentCondition.InputType.Value == ConditionInputType.ReferenceQuantityInput)
                    {
                        qty = oldStackCurrentCondition.MaterialQuantity.Value;
                    }

                    if (target.UnitPriceType != UnitPriceType.EstimatedUnitPrice)
                    {
                        return new SelectedMaterialEntity(
                            target.BasicUnitPriceCode,
                            target.BasicUnitPriceDisplayCode,
                            target.BasicUnitPriceDisplaySubCode,
                            target.BasicUnitPriceName,
                            target.BasicUnitPriceStandardName,
                            qty,
                            target.Unit,
                            target.UnitPrice,
                            isTarget, false
                        );
                    }
                    else
                    {
                        //見積の場合は、完全一致をさせる。

                        return new SelectedMaterialEntity(
                            target.BasicUnitPriceCode,
                            target.BasicUnitPriceDisplayCode,
                            target.BasicUnitPriceDisplaySubCode,
                            oldStackCurrentCondition.MaterialName.Value,
                            oldStackCurrentCondition.MaterialStandardName.Value,
                            qty,
                            oldStackCurrentCondition.MaterialUnit.Value,
                            oldStackCurrentCondition.MaterialUnitPrice.Value,
                            isTarget, false
                        );
                    }
                }
                else
                {
                    // Containment, not equality: the candidate's name, alias or kana must contain
                    // the old name, and its standard name must contain the old standard name.
                    // Example: old Pipe with standard 100 matches a candidate Steel Pipe 100A, but
                    // two such candidates mean no match.
                    var contains = candidates.Where(x =>
                    (x.BasicUnitPriceName.ReplacePrivizoFormatStringExRemoveComma().Contains(oldStackCurrentCondition.MaterialName.Value.ReplacePrivizoFormatStringExRemoveComma())
                    || x.BasicUnitPriceNameAlias.ReplacePrivizoFormatStringExRemoveComma().Contains(oldStackCurrentCondition.MaterialName.Value.ReplacePrivizoFormatStringExRemoveComma())
                    || x.BasicUnitPriceNameKana.ReplacePrivizoFormatStringExRemoveComma().Contains(oldStackCurrentCondition.MaterialName.Value.ReplacePrivizoFormatStringExRemoveComma()))
                    && x.BasicUnitPriceStandardName.ReplacePrivizoFormatStringExRemoveComma().Contains(oldStackCurrentCondition.MaterialStandardName.Value.ReplacePrivizoFormatStringExRemoveComma()));


                    //登録が入る余地がある
                    if (contains.Count() == 1)
                    {
                        var target = contains.First();
                        // The same estimate rule as in the earlier steps applies to a match found
                        // by name.
                        var isTarget = target.UnitPriceType == UnitPriceType.EstimatedUnitPrice;
                        var qty = string.Empty;
                        if (oldStackCurrentCondition.InputType.Value == ConditionInputType.ReferenceQuantityInput)
                        {
                            qty = oldStackCurrentCondition.MaterialQuantity.Value;
                        }

                        if (target.UnitPriceType != UnitPriceType.EstimatedUnitPrice)
                        {
                            return new SelectedMaterialEntity(
                            target.BasicUnitPriceCode,
                            target.BasicUnitPriceDisplayCode,
                            target.BasicUnitPriceDisplaySubCode,
                            target.BasicUnitPriceName,
                            target.BasicUnitPriceStandardName,
                            qty,
                            target.Unit,
                            target.UnitPrice,
                            isTarget, false
                        );
                        }
                        else
                        {
                            //見積の場合は、完全一致をさせる。
                            return new SelectedMaterialEntity(
                            target.BasicUnitPriceCode,
                            target.BasicUnitPriceDisplayCode,
                            target.BasicUnitPriceDisplaySubCode,
                            oldStackCurrentCondition.MaterialName.Value,
                            oldStackCurrentCondition.MaterialStandardName.Value,
                            qty,
                            oldStackCurrentCondition.MaterialUnit.Value,
                            oldStackCurrentCondition.MaterialUnitPrice.Value,
                            isTarget, false
                        );
                        }

                    }
                }
            }

            // Reached when no step found exactly one candidate.
            return null;
        }
    }
}
