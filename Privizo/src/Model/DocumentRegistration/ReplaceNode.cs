/*
 * Replaces one node of the estimate tree with a source stack and records each change as an
 * undoable step. NodeExchanger takes the target node when it is built, and every public Exchange
 * method runs through ExchangeStack. A price table source goes through PriceTableSelectionManager
 * and returns early. Any other source first receives the target's codes, quantities, notes, sundry
 * expense number and inherited settings, and then StackManager.Replace swaps it in. Undo steps
 * registered after each replacement rebuild a surrounding estimate-area parent, sync unit prices
 * and recalculate the totals and errors above the new node. PriceTableConditionMatcher tries to
 * match a new price table's conditions against the target's PDF source.
 */
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.ClassificationSummary;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.PDFSource;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Inheritences;
using Privizo.Core.Interfaces.PDFSource;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.Core.StackData;
using Privizo.Core.UndoRedo;
using Privizo.Core.Util;
using Privizo.Function.ConditionLink.Model.Manager;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.NewCreatePDFExcel.Model;
using Privizo.Types;
using System;
using System.Linq;
using XMLParserLibrary.Entities;

namespace Privizo.Model.DocumentRegistration
{
    /// <summary>
    /// Works on one target fixed in the constructor, so each replacement needs a new instance.
    /// </summary>
    public class NodeExchanger
    {
        /// <summary>
        /// Read from CoreContext on every access, so it always reflects the current construction
        /// rather than the one at construction time.
        /// </summary>
        private ConstructionEntity Construction { get { return CoreContext.Construction; } }
        private StackManager StackManager { get { return CoreContext.StackManager; } }

        //変更対象ノード
        private StackNodeEntity ExchangeTargetStackNode { get; } = null;
        /// <summary>
        /// The stack of the resolved target node. The constructor guarantees it is a StackEntity,
        /// so it is never null after construction.
        /// </summary>
        private StackEntity ExchangeTargetStack { get; } = null;

        /// <summary>
        /// Throws ArgumentNullException for a null node and ArgumentException when the resolved
        /// node's stack is not a StackEntity.
        /// </summary>
        public NodeExchanger(StackNodeEntity targetStackNode)
        {
            // The resolved node can differ from the one passed in: a construction package detail
            // is swapped for its first child.
            this.ExchangeTargetStackNode = this.GetTargetStackNode(targetStackNode ?? throw new ArgumentNullException(nameof(targetStackNode)));
            this.ExchangeTargetStack = this.ExchangeTargetStackNode.Stack as StackEntity ?? throw new ArgumentException("置換対象がStackEntityではない");
        }

        //以下置換
        public StackIdElement Exchange(IStack sourceStack)
        {
            return this.ExchangeStack(sourceStack, null);
        }

        /// <summary>
        /// Full replacement with isCallUnknownListView set, which turns on name copying in
        /// ReplaceNames and is also passed to the selection manager and RegistrationInheritence.
        /// </summary>
        public StackIdElement ExchangeInheritPDFSource(IStack sourceStack)
        {
            return this.ExchangeStack(sourceStack, null, false, true);
        }

        public StackIdElement ExchangeToConditionedPriceTable(IPriceTableStack sourcePriceTable, IBranchStack conditionSourceBranch)
        {
            return this.ExchangeStack(sourcePriceTable, conditionSourceBranch);
        }

        /// <summary>
        /// Sets isRootPriceTableReplaceOnly, so only the price table header is replaced and lower
        /// price tables may be unrooted afterwards.
        /// </summary>
        public StackIdElement ExchangeOnlyPriceTableHeader(IPriceTableStack sourcePriceTable, IBranchStack conditionSourceBranch)
        {
            return this.ExchangeStack(sourcePriceTable, conditionSourceBranch, true);
        }

        /// <summary>
        /// First throws if the construction package detail has no child nodes. ExchangeStack
        /// mirrors this step by returning the parent's id when the new node sits under such a
        /// stack.
        /// </summary>
        private StackNodeEntity GetTargetStackNode(StackNodeEntity stackNode)
        {
            if (stackNode.Stack is IConstructionPackageDetailStack)
            {
                return this.Construction.StackNodes.GetChildStackNodes(stackNode.Stack.StackId).First();
            }

            return stackNode;
        }

        //以下対象ノードへの置換(within class)
        private StackIdElement ExchangeStack(IStack sourceStack, IBranchStack conditionSourceBranch = null, bool isRootPriceTableReplaceOnly = false, bool isCallUnknownListView = false)
        {
            // Each AddUndo pair gives the forward action first and its reversal second. This pair
            // does nothing going forward, and on undo it recalculates the totals and errors above
            // the target's parent.
            UndoRedo.AddUndo(() => { }, () =>
            {
                this.StackManager.CalculateUpper(this.ExchangeTargetStackNode.ParentStackId, false);
                this.StackManager.EvaluateUpperErrors(this.ExchangeTargetStackNode.ParentStackId, true, false);
            });

            // Stays true unless the target is an unknown stack. An unknown target keeps it only
            // when the source is one of the four special types and the parent is an estimate-area
            // unit price stack.
            var isSpecialEstimateAreaAliveStack = true;

            //専門機能子見積エリアから　通常項目へ の置換は不可
            if (this.ExchangeTargetStack is UnknownStackEntity)
            {
                if (this.IsSpecialChildEstimateArea(sourceStack) && this.Construction.StackNodes.GetStack(this.ExchangeTargetStackNode.ParentStackId) is IConstructionPackageDetailEstimateAreaUnitPriceStack)
                {
                    isSpecialEstimateAreaAliveStack = true;
                }
                else
                {
                    isSpecialEstimateAreaAliveStack = false;
                }
            }

            if (isSpecialEstimateAreaAliveStack)
            {
                // Built only for its constructor's effect on the parent node, and only when the
                // flag above is true.
                new SpecialNodeReplacer(this.ExchangeTargetStackNode.ParentStackId);
            }

            // Price tables take their own path and return inside this block. The quantity, code
            // and note copying below is never applied to them.
            if (sourceStack is PriceTableStackEntity sourcePriceTable)
            {
                var priceTableConditionLinkManager = new ConditionLinkManager(this.StackManager);
                // Condition links on the target are removed before the new price table is built
                // from the source.
                priceTableConditionLinkManager.RemoveLink(this.ExchangeTargetStack);

                using (var priceTableSelectionManager = new PriceTableSelectionManager(this.StackManager))
                {
                    priceTableSelectionManager.CreateNewPriceTableBySourcePriceTable(sourcePriceTable, conditionSourceBranch, true);

                    //条件の一致を判定する
                    new PriceTableConditionMatcher(priceTableSelectionManager, this.ExchangeTargetStack);

                    StackIdElement priceTableResult;

                    if (isRootPriceTableReplaceOnly)
                    {
                        // Both replace calls throw when the manager returns null, so
                        // priceTableResult is never null afterwards.
                        priceTableResult = priceTableSelectionManager.ReplaceDocumentOnlyHeader(this.ExchangeTargetStack, isCallUnknownListView) ?? throw new Exception();
                    }
                    else
                    {
                        priceTableResult = priceTableSelectionManager.ReplaceDocument(this.ExchangeTargetStack, isCallUnknownListView) ?? throw new Exception();
                    }

                    // Runs after the replacement. It rebuilds a surrounding estimate area, unroots
                    // lower price tables only for a header-only replacement of an original price
                    // table, then copies names.
                    UndoRedo.AddUndo(() =>
                    {
                        this.RestoreConstructionPackageDetail(priceTableResult);

                        var priceTable = (IPriceTableStack)this.Construction.StackNodes.GetStack(priceTableResult);
                        
                        if (isRootPriceTableReplaceOnly && priceTable.StackType.Value.IsOriginalPriceTable())
                        {
                            this.UnrootLowerPriceTables(priceTable);
                        }

                        ReplaceNames(priceTable);
                    }, () => { });

                    // Returning inside the using block disposes the selection manager after the
                    // result is taken.
                    return priceTableResult;
                }
            }

            if (sourceStack.StackType.Value == StackType.RegistrationBasicUnitPrice)
            {
                // A registered basic unit price keeps the target's notation code instead of its
                // own.
                sourceStack.NotationCode.Value = this.ExchangeTargetStack.NotationCode.Value;
            }

            // Does nothing unless isCallUnknownListView is set. It copies Name and StandardName
            // from the target for the allowed stack types. A registered or original basic unit
            // price keeps its own names, and a special basic unit price qualifies only under an
            // estimate-area unit price parent. Any type not listed is left unchanged.
            void ReplaceNames(IStack stack)
            {
                if (!isCallUnknownListView)
                {
                    return;
                }

                var canReplaceTypeName = false;

                //型名のある親が対象
                if (stack is BasicUnitPriceStackEntity basicUnitPrice)
                {
                    //登録済み項目が対象
                    if (stack.StackType.Value == StackType.RegistrationBasicUnitPrice || stack.StackType.Value == StackType.OriginalBasicUnitPrice)
                    {
                        canReplaceTypeName = false;
                    }
                    else//登録済みの項目以外は置換可能
                    { 
                        canReplaceTypeName = true;
                    }
                }
                else if (stack is SpecialBasicUnitPriceStackEntity specialStack && this.Construction.StackNodes.GetStack(this.ExchangeTargetStackNode.ParentStackId) is IConstructionPackageDetailEstimateAreaUnitPriceStack)
                {
                    canReplaceTypeName = true;
                }
                else if (stack is SundryExpenseStackEntity || stack is MemoStackEntity || stack is RateDetailStackEntity)
                {
                    canReplaceTypeName = true;
                }
                else if (stack is PriceTableStackEntity)
                {
                    canReplaceTypeName = true;
                }

                if (canReplaceTypeName)
                {
                    var exchangeTargetGridContentsCore = PDFSourceUtility.GetGridContentsCoreFromParent(this.ExchangeTargetStack);
                    stack.Name.Value = this.ExchangeTargetStack.Name.Value;
                    stack.StandardName.Value = this.ExchangeTargetStack.StandardName.Value;

                    // The notation code is taken from the target's parent grid contents only when
                    // there is one and the stack's display code differs from its NameSpaceCode.
                    if (exchangeTargetGridContentsCore != null)
                    {
                        if (stack.DisplayCode.Value != exchangeTargetGridContentsCore.NameSpaceCode)
                        {
                            stack.NotationCode.Value = exchangeTargetGridContentsCore.NameSpaceCode;
                        }
                    }
                }
            }

            ReplaceNames(sourceStack);

            // Reuses the target's number when the target is a sundry expense or rate detail.
            // Otherwise it asks StackManager for a number still usable under the target's parent.
            int GetSundryExpenseNumber()
            {
                if (this.ExchangeTargetStack is SundryExpenseStackEntity sundryExpense)
                {
                    return sundryExpense.SundryExpenseNumber.Value;
                }
                else if (this.ExchangeTargetStack is RateDetailStackEntity rateDetail)
                {
                    return rateDetail.SundryExpenseNumber.Value;
                }

                return this.StackManager.GetUsableSundryExpenseNumber(this.ExchangeTargetStackNode.ParentStackId);
            }

            // Runs before any fields are copied. Only basic unit price cores are affected.
            this.ResolveSiteClosingCorrection(sourceStack);
            
            // A sundry expense source takes the number and, from a sundry expense target, the
            // rate. Any other source instead clears the sundry expense kind selection tied to the
            // target.
            if (sourceStack is SundryExpenseStackEntity sourceSundryExpense)
            {
                sourceSundryExpense.SundryExpenseNumber.Value = GetSundryExpenseNumber();

                if (this.ExchangeTargetStack is SundryExpenseStackEntity targetSundryExpense)
                {
                    sourceSundryExpense.Rate.Value = targetSundryExpense.Rate.Value;
                }
            }
            else
            {
                DocumentRegistrationUtility.RemoveSundryExpenseKindSelection(this.Construction, this.ExchangeTargetStack);
            }

            if (sourceStack is RateDetailStackEntity sourceRateDetail)
            {
                sourceRateDetail.SundryExpenseNumber.Value = GetSundryExpenseNumber();
            }

            // System unit price stacks always get quantity "1" in place of the target's
            // quantities. For example, a target quantity of "12.5" becomes "1".
            var isSystemStack = sourceStack is ISystemUnitPriceStack;

            sourceStack.DisplaySubCode.Value = this.ExchangeTargetStack.DisplaySubCode.Value;
            sourceStack.SourceQuantity.Value = isSystemStack ? "1" : this.ExchangeTargetStack.SourceQuantity.Value;
            sourceStack.Quantity.Value = isSystemStack ? "1" : this.ExchangeTargetStack.Quantity.Value;
            sourceStack.Summary.Value = this.ExchangeTargetStack.Summary.Value;
            sourceStack.Memo.Value = this.ExchangeTargetStack.Memo.Value;
            sourceStack.Remarks.Value = this.ExchangeTargetStack.Remarks.Value;
            sourceStack.IsSundryExpenseTargets.CopyFrom(this.ExchangeTargetStack.IsSundryExpenseTargets);

            // Copies the remaining replace-time settings from the target onto the source before
            // the source enters the tree.
            new RegistrationInheritence(RegistrationInheritationReason.Replace, this.ExchangeTargetStack, this.StackManager, isCallUnknownListView).Inherit(sourceStack);

            var conditionLinkManager = new ConditionLinkManager(this.StackManager);

            // Built from App.SettingsData by direct casts, so a missing entry or one of another
            // type throws for the int, bool and enum values.
            var classificationSummaryConditions = new ClassificationSummaryConditionsEntity((string)App.SettingsData["SetClassificationToSummarySetting_ForwardSentence"],
                                                                                            (string)App.SettingsData["SetClassificationToSummarySetting_BackwardSentence"],
                                                                                            (int)App.SettingsData["SetClassificationToSummarySetting_SelectedDigitIndex"],
                                                                                            (bool)App.SettingsData["SetClassificationToSummarySetting_CheckBoxIsChecked"],
                                                                                            (ReWriteSummaryType)App.SettingsData["SetClassificationToSummarySetting_ReWriteSummaryType"],
                                                                                            (string)App.SettingsData["SetLowerClassificationToSummarySetting_ForwardSentence"],
                                                                                            (string)App.SettingsData["SetLowerClassificationToSummarySetting_BackwardSentence"],
                                                                                            (int)App.SettingsData["SetLowerClassificationToSummarySetting_SelectedDigitIndex"],
                                                                                            (bool)App.SettingsData["SetLowerClassificationToSummarySetting_CheckBoxIsChecked"],
                                                                                            (ReWriteSummaryType)App.SettingsData["SetLowerClassificationToSummarySetting_ReWriteSummaryType"]);

            // The callback removes the condition links of each child node Replace passes to it.
            // The returned id is the new node's, which later steps use to look it up.
            var result = this.StackManager.Replace(this.ExchangeTargetStack.StackId, sourceStack, childStackNode => conditionLinkManager.RemoveLink(childStackNode.Stack), classificationSummaryConditions);

            UndoRedo.AddUndo(() =>
            {
                // A classification at the boundary level with an empty summary gets one made from
                // the forward sentence, the lowest free summary number for the selected digit, and
                // the backward sentence. These values come from Properties.Settings.Default, not
                // App.SettingsData.
                if (sourceStack.StackType.Value.Equals(StackType.Classification) &&
                    this.StackManager.IsBoundaryStack((ClassificationStackEntity)this.Construction.StackNodes.GetStack(result), this.Construction.StackFixLevel.Value) &&
                    string.IsNullOrEmpty(sourceStack.Summary.Value))
                {
                    ((ClassificationStackEntity)this.Construction.StackNodes.GetStack(result)).Summary.Value = Properties.Settings.Default.SetClassificationToSummarySetting_ForwardSentence +
                                                                                                   this.StackManager.GetMinClassificationSummaryNumber(Properties.Settings.Default.SetClassificationToSummarySetting_SelectedDigitIndex)
                                                                                                   + Properties.Settings.Default.SetClassificationToSummarySetting_BackwardSentence;
                }

                // Order matters: the estimate area is rebuilt and unit prices synced before the
                // correction and upper totals are recalculated.
                this.RestoreConstructionPackageDetail(result);

                this.SetBasicUnitPriceAggregateSetting(result);

                this.StackManager.CalculateCorrection(result);

                // Throws if the new node has no parent. The replaced node is never the root.
                StackIdElement parentStackId = this.StackManager.Construction.StackNodes.GetParentStackId(result) ?? throw new InvalidOperationException("Rootを置換することはない");

                this.StackManager.CalculateUpper(parentStackId, false);
                this.StackManager.EvaluateUpperErrors(result, true, false);
            }, () => { });

            // When the new node sits under a construction package detail, the caller gets that
            // parent's id, matching the constructor's step down to the first child.
            if (this.Construction.StackNodes.GetParentStack(result) is IConstructionPackageDetailStack cpStack)
            {
                return cpStack.StackId;
            }

            return result;
        }

        private void ResolveSiteClosingCorrection(IStack stack)
        {
            if (!(stack is IBasicUnitPriceCore basciUnitPriceCoreStack))
            {
                return;
            }

            // Throws when the target has no parent stack.
            var parentStack = this.Construction.StackNodes.GetParentStack(this.ExchangeTargetStack.StackId) ?? throw new Exception();
            this.StackManager.ResolveStackSiteClosingCorrection(basciUnitPriceCoreStack, parentStack);
        }

        //積算用の設定を制御
        private void RestoreConstructionPackageDetail(StackIdElement stackId)
        {
            // Only acts when the replaced node's parent is an estimate-area unit price stack. That
            // parent is rebuilt as a special or plain estimate area according to whether the new
            // child is one of the special types.
            var priceTableStackNode = this.Construction.StackNodes.GetStackNode(stackId);
            var priceTableParentStackNode = this.Construction.StackNodes.GetStackNode(priceTableStackNode.ParentStackId);

            if (!(priceTableParentStackNode.Stack is IConstructionPackageDetailEstimateAreaUnitPriceStack cpDetailEstimateArea))
            {
                return;
            }

            // A separate id instance holding the old value. It is assigned to the new estimate
            // area so child nodes, which refer to their parent by id, stay attached.
            var oldCpDetailEstimateStackId = new StackIdElement(cpDetailEstimateArea.StackId.Value);

            // A special estimate area is unwrapped to its Source first, so the new area is built
            // from the inner stack rather than the wrapper.
            var cpDetailEstimateAreaSource = cpDetailEstimateArea is SpecialConstructionPackageDetailEstimateAreaUnitPriceStackEntity special ? special.Source : cpDetailEstimateArea;

            BaseStackEntity newEstimateArea;

            if (this.IsSpecialChildEstimateArea(priceTableStackNode.Stack))
            {
                newEstimateArea = new SpecialConstructionPackageDetailEstimateAreaUnitPriceStackEntity(new ConstructionPackageDetailEstimateAreaUnitPriceStackEntity(cpDetailEstimateAreaSource));
            }
            else
            {
                newEstimateArea = new ConstructionPackageDetailEstimateAreaUnitPriceStackEntity(cpDetailEstimateAreaSource);
            }

            var cpParent = this.Construction.StackNodes.GetStack(priceTableParentStackNode.ParentStackId);
            var constructionPackageDetailNode = StackNodeEntity.Create(cpParent.StackId, newEstimateArea);
            // Index and count are read before the old node is removed, so the count still includes
            // it.
            var stackIndex = this.StackManager.GetIndex(cpDetailEstimateArea.StackId);
            var count = this.StackManager.Construction.StackNodes.Count();

            UndoRedo.AddUndo(() =>
            {
                this.Construction.StackNodes.Remove(priceTableParentStackNode);
            }, () =>
            {
                this.StackManager.Construction.StackNodes.Insert(stackIndex, priceTableParentStackNode);
            });

            newEstimateArea.StackId = oldCpDetailEstimateStackId;

            // If the old node was last, Add appends the new one at the end. Otherwise Insert puts
            // it back at the same index. For example, with 5 nodes, index 4 uses Add and index 2
            // uses Insert(2).
            if (stackIndex == count - 1)
            {
                UndoRedo.AddUndo(() =>
                {
                    this.StackManager.Construction.StackNodes.Add(constructionPackageDetailNode);
                }, () =>
                {
                    this.StackManager.Construction.StackNodes.Remove(constructionPackageDetailNode);
                });
            }
            else
            {
                UndoRedo.AddUndo(() =>
                {
                    this.StackManager.Construction.StackNodes.Insert(stackIndex, constructionPackageDetailNode);
                }, () =>
                {
                    this.StackManager.Construction.StackNodes.Remove(constructionPackageDetailNode);
                });
            }
        }

        private void SetBasicUnitPriceAggregateSetting(StackIdElement stackId)
        {
            if (this.Construction.StackNodes.GetStack(stackId) is IBasicUnitPriceCore basicUnitPrice)
            {
                CoreContext.BasicUnitPriceAggregateManager.SyncUnitPrice(basicUnitPrice);
            }
        }

        /// <summary>
        /// Walks every descendant of the given price table, not only direct children, and sets
        /// IsRootPriceTable to false on each price table found. The given table itself is left
        /// unchanged.
        /// </summary>
        private void UnrootLowerPriceTables(IPriceTableStack parentPriceTable)
        {
            void UnrootLower(IBaseStack baseStack)
            {
                // The child list is copied with ToArray before the walk, so changes made during it
                // do not affect this loop.
                foreach (var childStack in this.Construction.StackNodes.GetChildStacks(baseStack.StackId).ToArray())
                {
                    if (childStack is IPriceTableStack priceTable)
                    {
                        // The old value is captured per table so undo restores exactly what each
                        // one had.
                        var beforeIsRootPriceTableValue = priceTable.IsRootPriceTable.Value;

                        UndoRedo.AddUndo(() =>
                        {
                            priceTable.IsRootPriceTable.Value = false;
                        }, () =>
                        {
                            priceTable.IsRootPriceTable.Value = beforeIsRootPriceTableValue;
                        });
                    }

                    UnrootLower(childStack);
                }
            }

            UnrootLower(parentPriceTable);
        }

        /// <summary>
        /// True only for the four special stack types. These decide both whether an unknown target
        /// keeps its special node and which estimate-area class is rebuilt.
        /// </summary>
        private bool IsSpecialChildEstimateArea(IBaseStack stack)
        {
            switch (stack.StackType.Value)
            {
                case StackType.SpecialBasicUnitPrice: return true;
                case StackType.SpecialYardstick: return true;
                case StackType.SpecialMachineOperation: return true;
                case StackType.SpecialConstructionPackage: return true;
                default: return false;
            }
        }
    }

    /// <summary>
    /// Result stays false whenever any of the lookups below fails, and is otherwise whatever
    /// TryConditionMatching returns.
    /// </summary>
    public class PriceTableConditionMatcher
    {
        public bool Result { get; } = false;

        public PriceTableConditionMatcher(PriceTableSelectionManager manager, BaseStackEntity targetStack)
        {
            if (manager == null)
            {
                throw new ArgumentNullException();
            }

            if (targetStack == null)
            {
                throw new ArgumentNullException();
            }

            // With no PDF source on the target there is nothing to match against, so the
            // constructor returns early.
            var pdfSource = PDFSourceUtility.GetPDFSourceFromStack(targetStack);

            if (pdfSource == null)
            {
                return;
            }

            if (PDFSourceUtility.GetGridContentsCoreFromParent(pdfSource) is GridContentsCoreEntity parentGridContentsCore)
            {
                if (manager.GetTopStack() is PriceTablePriceTableSelectionEntity stack)
                {
                    // Matching runs with only condition matching enabled, an empty id and an
                    // empty Daikahyou list. It uses the source's DaikahyouEntity only when the PDF
                    // source is a PriceTablePDFSourceEntity, and passes null otherwise.
                    this.Result = new PriceTableConditionMatching(new StackIdElement(Guid.Empty), stack, parentGridContentsCore, Enumerable.Empty<DaikahyouEntity>(), manager.StackManager, new PDFImportingOption(false, false, true, false, false, false, false), (pdfSource as PriceTablePDFSourceEntity)?.DaikahyouEntity).TryConditionMatching(manager);
                }
            }
        }
    }
}
