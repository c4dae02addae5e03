/*
 * Keeps one tree of price-table selection nodes per estimate and drives it through creation,
 * condition handling, recalculation and registration into the construction's structure document.
 * Each CreateNewPriceTable entry point first resets the shared standard, categories-and-kinds and
 * common table, then hands the tree build to DetailItemCreationManager. Calculation, learning,
 * screen-layer and document registration are delegated to sub-managers that each receive this
 * instance. Tree navigation is done only through ParentStackId links in the flat
 * PriceTableDetailNodes collection, where a node whose ParentStackId is Guid.Empty is the root.
 * Registration methods recalculate the last screen-layer table once before writing, and
 * condition-link replacement copies a source stack's condition choices into a freshly built tree
 * before it replaces the target.
 */
using Privizo.Common;
using Privizo.Core.Entities;
using Privizo.Core.Entities.BasicUnitPriceAggregates;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.Core.Managers;
using Privizo.Core.StackData;
using Privizo.Entities;
using Privizo.Function.Common.ViewModel;
using Privizo.Function.DaikaHyouSentaku.Model.CommonTable;
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Learnings;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Nodes;
using Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Function.DaikaHyouSentaku.ViewModel;
using Privizo.Model.DocumentRegistration;
using Privizo.Types;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PriceTableStandardEntity = Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableStandardEntity;

namespace Privizo.Function.DaikaHyouSentaku.Model.Managers
{
    /// <summary>
    /// Owns the node tree and its per-tree context, which is the standard, categories-and-kinds and
    /// common table. Disposing it disposes every selection entity that can be reached from the
    /// root.
    /// </summary>
    public class PriceTableSelectionManager : IDisposable
    {
        public StackManager StackManager { get; private set; }

        /// <summary>
        /// Read by the lookups for machine loss, standard category and price-table kind. It is
        /// replaced together with StackManager by ExchangeConstructionReference.
        /// </summary>
        public Core.Entities.Construction.ConstructionEntity Construction { get; private set; }

        public ScreenLayerManager ScreenLayerManager { get; }

        public CalculationManager CalculationManager { get; }

        /// <summary>
        /// Built once in the constructor from the construction's machine-loss unit price kind.
        /// Because the property is get-only, it keeps that value even after
        /// ExchangeConstructionReference swaps the construction.
        /// </summary>
        public MachineLossPrimaryKeyEntity MachineLossPrimaryKeyEntity { get; }

        /// <summary>
        /// 表明細フォームの再作成履歴保存・適用フラグ状態
        /// NotifyErrorChangedProperty継承相当
        /// </summary>
        public Core.Elements.HasErrorElement TemporaryHasError { get; }

        /// <summary>
        /// 表の選択前/選択以後判別用。
        /// 要素が新規追加された直後、エラーが存在しても再選択活性化しないための措置。
        /// </summary>
        public bool IsReselectCondition { get; set; }

        /// <summary>
        /// 代価表規格
        /// </summary>
        public PriceTableStandardEntity PriceTableStandard { get; private set; } = new PriceTableStandardEntity();

        /// <summary>
        /// 代価表ツリー
        /// 
        /// contextは構成図ドキュメント
        /// </summary>
        public ObservableCollection<PriceTableDetailNodeEntity> PriceTableDetailNodes { get; } = new ObservableCollection<PriceTableDetailNodeEntity>();

        /// <summary>
        /// 歩掛表分類・種別
        /// </summary>
        public PriceTableCategoriesAndKinds PriceTableCategoriesAndKinds { get; private set; } = new PriceTableCategoriesAndKinds();

        /// <summary>
        /// 代価表共通表
        /// </summary>
        public CommonTableStore CommonTable { get; } = new CommonTableStore();

        private LearningManager LearningManager { get; }

        private DetailItemCreationManager DetailItemCreationManager { get; }

        private DocumentRegistManager DocumentRegistManager { get; }

        /// <summary>
        /// The order matters: StackManager and Construction are set first because
        /// GetMachineLossPrimaryKeyEntity reads Construction.UnitPriceKind at the end. A null
        /// stackManager throws ArgumentNullException before anything is built.
        /// </summary>
        public PriceTableSelectionManager(StackManager stackManager)
        {
            StackManager = stackManager ?? throw new ArgumentNullException();
            Construction = StackManager.Construction;
            // The error holder starts in its true state.
            TemporaryHasError = new Core.Elements.HasErrorElement(true);

            // Each sub-manager is given this instance, so the five of them work against the same
            // node collection and the same per-tree context.
            CalculationManager = new CalculationManager(this);
            ScreenLayerManager = new ScreenLayerManager(this);
            LearningManager = new LearningManager(this);
            DocumentRegistManager = new DocumentRegistManager(this);
            DetailItemCreationManager = new DetailItemCreationManager(this);

            MachineLossPrimaryKeyEntity = GetMachineLossPrimaryKeyEntity();
        }

        /// <summary>
        /// ドキュメントパス差し替え時のリンク対応
        /// </summary>
        public void ExchangeConstructionReference(StackManager stackManager)
        {
            // Only the two references are swapped. The node tree, the standard and
            // MachineLossPrimaryKeyEntity are left as they are.
            StackManager = stackManager;
            Construction = StackManager.Construction;
        }

        /// <summary>
        /// The root is the single node whose ParentStackId is Guid.Empty. An empty tree returns
        /// null, and a tree with two such nodes makes SingleOrDefault throw
        /// InvalidOperationException.
        /// </summary>
        public PriceTableDetailNodeEntity GetTopNode()
        {
            return PriceTableDetailNodes.SingleOrDefault(x => x.ParentStackId.Value == Guid.Empty);
        }

        public PriceTablePriceTableSelectionEntity GetTopStack()
        {
            return GetTopNode()?.Stack as PriceTablePriceTableSelectionEntity;
        }

        /// <summary>
        /// Uses Single, so an id that is not in the tree, or that is present twice, throws
        /// InvalidOperationException instead of returning null.
        /// </summary>
        public PriceTableDetailNodeEntity GetPriceTableDetailNode(Core.Elements.StackIdElement stackId)
        {
            return PriceTableDetailNodes.Single(x => x.Stack.StackId.Value == stackId.Value);
        }

        /// <summary>
        /// Returns only direct children, and returns them as an array snapshot. That lets callers
        /// such as RemoveChild and DisposePriceTable change the collection while they iterate.
        /// </summary>
        public IEnumerable<PriceTableDetailNodeEntity> GetPriceTableChildrenNodes(Core.Elements.StackIdElement stackId)
        { 
            return PriceTableDetailNodes.Where(x => x.ParentStackId.Value == stackId.Value).ToArray();
        }

        /// <summary>
        /// The cast throws InvalidCastException if the node's stack is not a
        /// BasePriceTableSelectionEntity.
        /// </summary>
        public BasePriceTableSelectionEntity GetPriceTableDetail(Core.Elements.StackIdElement stackId)
        {
            return (BasePriceTableSelectionEntity)GetPriceTableDetailNode(stackId).Stack;
        }

        /// <summary>
        /// Unlike GetPriceTableChildrenNodes, this drops any child stack that is not a
        /// BasePriceTableSelectionEntity. It is the view used by the condition checks and by the
        /// condition copy.
        /// </summary>
        public IEnumerable<BasePriceTableSelectionEntity> GetPriceTableChildren(Core.Elements.StackIdElement stackId)
        {
            return PriceTableDetailNodes.Where(x => x.ParentStackId.Value == stackId.Value).Select(x => x.Stack).OfType<BasePriceTableSelectionEntity>().ToArray();
        }

        /// <summary>
        /// Returns null for the root. Otherwise it looks the parent up by the node's ParentStackId,
        /// and both lookups throw if the id is missing.
        /// </summary>
        public PriceTableDetailNodeEntity GetParentPriceTableNode(Core.Elements.StackIdElement stackId)
        {
            var self = PriceTableDetailNodes.Single(x => x.Stack.StackId.Value == stackId.Value);

            if (self.ParentStackId.Value == Guid.Empty)
            {
                return null;
            }

            return PriceTableDetailNodes.Single(x => x.Stack.StackId.Value == self.ParentStackId.Value);
        }

        /// <summary>
        /// Walks upward until it reaches a header node. For example, a detail under an
        /// estimate-area unit price node under a header returns that header, because estimate-area
        /// nodes are skipped.
        /// </summary>
        public PriceTablePriceTableSelectionEntity GetParentPriceTableAsHeader(Core.Elements.StackIdElement stackId)
        {
            var parentNode = GetParentPriceTableNode(stackId);

            if (parentNode != null)
            {
                var headerEntity = parentNode.Stack as PriceTablePriceTableSelectionEntity;

                if (headerEntity != null)
                {
                    return headerEntity;
                }

                // Estimate-area unit price nodes sit between a header and its child tables, so the
                // search continues from the parent. Any other non-header parent ends the search
                // with null.
                if (parentNode.Stack is ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity)
                {
                    return GetParentPriceTableAsHeader(parentNode.Stack.StackId);
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Wraps the stack in a new node under parentStackId and returns the stack's own id. No
        /// check is made that the parent exists or that the id is new.
        /// </summary>
        public Core.Elements.StackIdElement Add(Core.Elements.StackIdElement parentStackId, Core.Interfaces.Stack.IBaseStack stack)
        {
            var added = new PriceTableDetailNodeEntity(parentStackId, stack);
            PriceTableDetailNodes.Add(added);

            return added.Stack.StackId;
        }

        /// <summary>
        /// Deletion is post-order. RemoveChild removes the whole subtree first, then this node's
        /// entity is disposed and the node is dropped, so a node never stays behind without its
        /// parent.
        /// </summary>
        public void Remove(Core.Elements.StackIdElement selectedStackId)
        {
            RemoveChild(selectedStackId);

            var node = GetPriceTableDetailNode(selectedStackId);

            (node.Stack as BasePriceTableSelectionEntity)?.Dispose();

            PriceTableDetailNodes.Remove(node);
        }

        /// <summary>
        /// Recurses through Remove, which calls back into RemoveChild for each child. Deleting a
        /// leaf therefore simply removes it, and a deep tree is emptied from the bottom up.
        /// </summary>
        public void RemoveChild(Core.Elements.StackIdElement selectedStackId)
        {
            foreach (var dNode in GetPriceTableChildrenNodes(selectedStackId).ToArray())
            {
                Remove(dNode.Stack.StackId);
            }
        }

        /// <summary>
        /// Disposes only the entities that can be reached from the root, children before parents,
        /// and then empties the collection. With no root nothing is disposed, but the collection is
        /// still cleared.
        /// </summary>
        public void Clear()
        {
            DisposePriceTable(GetTopNode());
            PriceTableDetailNodes.Clear();
        }

        /// <summary>
        /// Builds a fresh tree from a list entry, applies learned choices, and passes through the
        /// entry's node value.
        /// </summary>
        public PriceTableDetailNodeEntity CreateNewPriceTable(PriceTableStandardEntity priceTableStandard, StandardCategoryEntity priceTableStandardCategory, PriceTableListValueEntity priceTable, bool isLogEnabled = true)
        {
            return CreateNewPriceTable(priceTableStandard, priceTableStandardCategory, priceTable.PriceTableCode, priceTable.ElementType, priceTable.Node, isApplyLearning: true, isLogEnabled: isLogEnabled);
        }

        /// <summary>
        /// Same as CreateNewPriceTable, except that learned choices are not applied. Used for
        /// temporary multi-registration, where each selected entry is built in turn.
        /// </summary>
        public PriceTableDetailNodeEntity CreateNewPriceTableWithoutApplingLearning(PriceTableStandardEntity priceTableStandard, StandardCategoryEntity priceTableStandardCategory, PriceTableListValueEntity priceTable, bool isLogEnabled = true)
        {
            return CreateNewPriceTable(priceTableStandard, priceTableStandardCategory, priceTable.PriceTableCode, priceTable.ElementType, priceTable.Node, isApplyLearning: false, isLogEnabled: isLogEnabled);
        }

        /// <summary>
        /// Rebuilds a tree from a stack that is already registered. The standard and category are
        /// resolved from the construction, and GetCodeAndType supplies the code and element type,
        /// so only the six stack kinds that GetCodeAndType handles are accepted.
        /// </summary>
        public PriceTableDetailNodeEntity CreateNewPriceTableBySourcePriceTable(Core.Interfaces.Stack.IPriceTableStack source, Core.Interfaces.Stack.IBranchStack conditionSourceBranch = null, bool isUseOriginalMaterial = true)
        {
            if (source == null)
            {
                throw new ArgumentNullException();
            }

            var (standard, standardCategory) = DocumentRegistrationUtility.GetStandardAndStandardCategory(Construction, source);

            var (code, type) = GetCodeAndType(source);

            // This overload uses node 0 and always logs. Learning is never applied here, and
            // conditionSourceBranch and isUseOriginalMaterial are passed through.
            return CreateNewPriceTable(new PriceTableStandardEntity(standard), standardCategory, code, type, isApplyLearning: false, branch: conditionSourceBranch, isUseOriginalMaterial: isUseOriginalMaterial);
        }

        /// <summary>
        /// Used after a condition edit. Learning is applied only when the source has no PDFSource,
        /// and the source itself is passed as the branch.
        /// </summary>
        public PriceTableDetailNodeEntity CreateNewPriceTableWithApplingConditionsDueToConditionEdit(Core.Interfaces.Stack.IPriceTableStack source)
        {
            if (source == null)
            {
                throw new ArgumentNullException();
            }

            var (standard, standardCategory) = DocumentRegistrationUtility.GetStandardAndStandardCategory(Construction, source);

            var (code, type) = GetCodeAndType(source);

            return CreateNewPriceTable(new PriceTableStandardEntity(standard), standardCategory, code, type, isApplyLearning: source.PDFSource is null, branch: source, isUseOriginalMaterial: true);
        }

        /// <summary>
        /// Builds the tree used by a condition link, with no learning and no branch. The conditions
        /// are copied in afterwards by RecursiveCopyConditionsByConditionLink.
        /// </summary>
        private PriceTableDetailNodeEntity CreateNewPriceTableByConditionLink(Core.Interfaces.Stack.IPriceTableStack changed)
        {
            if (changed is null)
            {
                throw new ArgumentNullException();
            }

            var (standard, standardCategory) = DocumentRegistrationUtility.GetStandardAndStandardCategory(Construction, changed);

            var (code, type) = GetCodeAndType(changed);

            return CreateNewPriceTable(new PriceTableStandardEntity(standard), standardCategory, code, type, isApplyLearning: false, branch: null, isUseOriginalMaterial: true);            
        }

        /// <summary>
        /// Takes its code, type and node from a header, with learning and logging both off. All
        /// three arguments are required.
        /// </summary>
        public PriceTableDetailNodeEntity CreateNewPriceTableByDebugExecuting(PriceTableHeaderEntity header, PriceTableStandardEntity standard, StandardCategoryEntity standardCategory)
        {
            if (header is null || standard is null || standardCategory is null)
            {
                throw new ArgumentNullException();
            }

            return CreateNewPriceTable(standard, standardCategory, header.PriceTableCode, header.ElementType, header.Node, isApplyLearning: false, isLogEnabled: false);
        }

        /// <summary>
        /// Resets the per-tree context in a fixed order: the standard is replaced, categories and
        /// kinds are rebuilt, and the common table is cleared before the details are built. A null
        /// or empty code throws before any state changes.
        /// </summary>
        private PriceTableDetailNodeEntity CreateNewPriceTable(PriceTableStandardEntity priceTableStandard, StandardCategoryEntity priceTableStandardCategory, string priceTableCode, PriceTableElementType priceTableType, long node, bool isApplyLearning, bool isLogEnabled = true)
        {
            if (string.IsNullOrEmpty(priceTableCode))
            {
                throw new ArgumentNullException();
            }

            // A null standard throws here, after the code check but before the categories and the
            // common table are touched.
            PriceTableStandard = priceTableStandard ?? throw new ArgumentNullException();

            PriceTableCategoriesAndKinds = GetPriceTableCategoriesAndKinds(priceTableStandardCategory);

            CommonTable.Clear();

            // The node value is passed through, but the branch is always null and original
            // material is always used.
            return DetailItemCreationManager.CreateNewPriceTable(
                priceTableCode,
                priceTableType,
                node,
                isApplyLearning,
                branch: null,
                isLogEnabled,
                isUseOriginalMaterial: true
            );
        }

        /// <summary>
        /// Same reset sequence as the node-taking overload, but node is always 0 and logging is
        /// always on. The caller's branch and original-material choice are forwarded.
        /// </summary>
        private PriceTableDetailNodeEntity CreateNewPriceTable(PriceTableStandardEntity priceTableStandard, StandardCategoryEntity priceTableStandardCategory, string priceTableCode, PriceTableElementType priceTableType, bool isApplyLearning, Core.Interfaces.Stack.IBranchStack branch = null, bool isUseOriginalMaterial = true)
        {
            if (string.IsNullOrEmpty(priceTableCode))
            {
                throw new ArgumentNullException();
            }

            PriceTableStandard = priceTableStandard ?? throw new ArgumentNullException();

            PriceTableCategoriesAndKinds = GetPriceTableCategoriesAndKinds(priceTableStandardCategory);

            CommonTable.Clear();

            return DetailItemCreationManager.CreateNewPriceTable(
                priceTableCode,
                priceTableType,
                node: 0L,
                isApplyLearning: isApplyLearning,
                branch: branch,
                isLogEnabled: true,
                isUseOriginalMaterial: isUseOriginalMaterial
            );
        }

        /// <summary>
        /// Builds the detail children under an existing header, and the flags are forwarded
        /// unchanged.
        /// </summary>
        public void CreatePriceTableDetails(PriceTablePriceTableSelectionEntity parent, bool isApplyLearning, bool isLogEnabled = true, bool isUseOriginalMaterial = true)
        {
            DetailItemCreationManager.CreatePriceTableDetails(parent, isApplyLearning, isLogEnabled, isUseOriginalMaterial);
        }

        /// <summary>
        /// This overload takes a basic-unit-price connection pool in place of the learning and
        /// material flags.
        /// </summary>
        public void CreatePriceTableDetails(PriceTablePriceTableSelectionEntity parent, BasicUnitPriceDBConnectionPool pool, bool isLogEnabled = true)
        {
            DetailItemCreationManager.CreatePriceTableDetails(parent, pool, isLogEnabled);
        }

        /// <summary>
        /// Recalculates one table with round-down on and forced logging off.
        /// </summary>
        public void CalculateUpper(
            PriceTablePriceTableSelectionEntity priceTable,
            bool isLogEnabled = true)
        {
            CalculationManager.CalculatePriceTable(priceTable, true, false, isLogEnabled: isLogEnabled);
        }

        /// <summary>
        /// 材料追加に伴う再計算 (条件変更時は使用しない)
        /// </summary>
        public void CalculateAllByEditedBasicUnitPriceAggregates(ItemGroupKey key, bool isLogEnabled = true)
        {
            // An empty tree has nothing to calculate, so it returns before CalculateAll.
            if (PriceTableDetailNodes.Count() == 0)
            {
                return;
            }

            var createdPriceTables = PriceTableDetailNodes.Select(x => x.Stack).OfType<BasicUnitPricePriceTableSelectionEntity>();

            if (createdPriceTables.Any(x => key.IsEqualKey(x)))
            {
                CalculationManager.CalculateAll(isLogEnabled: isLogEnabled);
            }
        }

        /// <summary>
        /// Skips the calculation when the tree is empty, otherwise recalculates every table.
        /// </summary>
        public void CalculateAllByRefreshBasicUnitPriceAggregates(bool isLogEnabled = true)
        {
            if (PriceTableDetailNodes.Count() == 0)
            {
                return;
            }

            CalculationManager.CalculateAll(isLogEnabled: isLogEnabled);
        }

        public void CalculateAllByRefresh(bool isLogEnabled = true)
        {
            if (PriceTableDetailNodes.Count() == 0)
            {
                return;
            }

            CalculationManager.CalculateAll(isLogEnabled: isLogEnabled);
        }

        /// <summary>
        /// Same empty-tree guard as the other CalculateAll entry points, but logging is always on.
        /// </summary>
        public void CalculateAllBySiteClosingCorrctionSetting()
        {
            if (PriceTableDetailNodes.Count() == 0)
            {
                return;
            }

            CalculationManager.CalculateAll(isLogEnabled: true);
        }

        /// <summary>
        /// Copies the four machine-loss key values of the construction's unit price kind into new
        /// element objects.
        /// </summary>
        private MachineLossPrimaryKeyEntity GetMachineLossPrimaryKeyEntity()
        {
            MachineLossUnitPriceKindEntity master = Construction.UnitPriceKind.MachineLoss;

            return new MachineLossPrimaryKeyEntity(
                new Privizo.Core.Elements.MachineLossYearElement(master.MachineLossYear.Value),
                new Privizo.Core.Elements.MachineLossMonthElement(master.MachineLossMonth.Value),
                new Privizo.Core.Elements.MachineLossRevisionElement(master.MachineLossRevision.Value),
                new Privizo.Core.Elements.MachineLossCategoryCodeElement(master.MachineLossCategoryCode.Value)
            );
        }

        /// <summary>
        /// An original standard is built from the category alone. For any other standard, the
        /// matching price-table kind of the construction is paired with the category.
        /// </summary>
        private PriceTableCategoriesAndKinds GetPriceTableCategoriesAndKinds(StandardCategoryEntity priceTableStandardCategory)
        {
            if (priceTableStandardCategory.IsOriginalPriceTableStandard())
            {
                return new PriceTableCategoriesAndKinds(priceTableStandardCategory);
            }

            // The kind must match the category on year, month, revision and orderer category code.
            // If none does, First throws InvalidOperationException.
            return new PriceTableCategoriesAndKinds(
                Construction.UnitPriceKind.PriceTables.First(x => x.PriceTableYear.Value == priceTableStandardCategory.Year && x.PriceTableMonth.Value == priceTableStandardCategory.Month && x.PriceTableRevision.Value == priceTableStandardCategory.Revision && x.PriceTableOrdererCategoryCode.Value == priceTableStandardCategory.OrdererCategoryCode),
                priceTableStandardCategory
            );
        }

        /// <summary>
        /// Both the runtime type and StackType decide the result. A YardstickStackEntity with
        /// StackType.OriginalYardstick, for example, yields its YardstickCode with
        /// PriceTableElementType.OriginalYardstick.
        /// </summary>
        private (string code, PriceTableElementType type) GetCodeAndType(Core.Interfaces.Stack.IPriceTableStack source)
        {
            switch (source)
            {
                case YardstickStackEntity yardstick when yardstick.StackType.Value == Privizo.Types.StackType.Yardstick:
                    return (yardstick.YardstickCode.Value, PriceTableElementType.Yardstick);

                case YardstickStackEntity originalYardstick when originalYardstick.StackType.Value == Privizo.Types.StackType.OriginalYardstick:
                    return (originalYardstick.YardstickCode.Value, PriceTableElementType.OriginalYardstick);

                case MachineOperationStackEntity machineOperation when machineOperation.StackType.Value == Privizo.Types.StackType.MachineOperation:
                    return (machineOperation.MachineOperationCode.Value, PriceTableElementType.MachineOperation);

                case MachineOperationStackEntity originalMachineOperation when originalMachineOperation.StackType.Value == Privizo.Types.StackType.OriginalMachineOperation:
                    return (originalMachineOperation.MachineOperationCode.Value, PriceTableElementType.OriginalMachineOperation);

                case ConstructionPackageStackEntity constructionPackage when constructionPackage.StackType.Value == Privizo.Types.StackType.ConstructionPackage:
                    return (constructionPackage.ConstructionPackageCode.Value, PriceTableElementType.ConstructionPackage);

                case ConstructionPackageStackEntity originalConstructionPackage when originalConstructionPackage.StackType.Value == Privizo.Types.StackType.OriginalConstructionPackage:
                    return (originalConstructionPackage.ConstructionPackageCode.Value, PriceTableElementType.OriginalConstructionPackage);

                // Any other stack type, or a known entity class carrying a StackType not listed
                // here, throws NotSupportedException.
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// True only when every visible header in the subtree from targetRoot has committed
        /// conditions and no condition error. Hidden children and everything below them are
        /// skipped.
        /// </summary>
        public bool IsFixedLowerConditions(PriceTablePriceTableSelectionEntity targetRoot)
        {
            // Non-header nodes, such as details or estimate-area nodes, are not checked
            // themselves. They only pass the check on to their children.
            bool RecursiveIsFixedConditions(Core.Interfaces.Stack.IBaseStack stack)
            {
                if (stack is PriceTablePriceTableSelectionEntity header)
                {
                    // The error check applies only to headers that have conditions, but the commit
                    // check below applies to every header.
                    if (header.ConditionManager.HasAnyConditions && header.ConditionManager.ConditionHasError())
                    {
                        return false;
                    }

                    if (!header.ConditionManager.IsConditionCommitted.Value)
                    {
                        return false;
                    }
                }

                // Stops at the first failing descendant.
                foreach (var child in GetPriceTableChildren(stack.StackId).Where(x => !x.IsHidden.Value).ToArray())
                {
                    if (!RecursiveIsFixedConditions(child))
                    {
                        return false;
                    }
                }

                return true;
            }

            // An empty tree throws instead of returning true.
            if (!PriceTableDetailNodes.Any())
            {
                throw new Exception("代価表ツリー要素が無いため判定不可");
            }

            return RecursiveIsFixedConditions(targetRoot);
        }

        /// <summary>
        /// Static and driven by the two delegates, so it can build a tree from any hierarchy. Each
        /// level keeps the source stack's ConstitutionSequence as a read-only element, its
        /// current-level conditions and one subtree per price-table child.
        /// </summary>
        public static Core.Entities.ConditionTree CreateConditionTree(Func<Core.Elements.StackIdElement, IEnumerable<Core.Interfaces.Stack.IBaseStack>> getChildren, Func<Core.Interfaces.Stack.IStack, IEnumerable<ConditionEntity>> getCurrentLevelConditions, Core.Interfaces.Stack.IStack conditionSourceStack)
        {
            var list = new List<Core.Entities.ConditionTree>();

            // Children that are neither price-table stacks nor estimate-area unit price stacks add
            // nothing.
            foreach (var child in getChildren(conditionSourceStack.StackId))
            {
                switch (child)
                {
                    case Core.Interfaces.Stack.IPriceTableStack priceTableChild:

                        list.Add(
                            CreateConditionTree(getChildren, getCurrentLevelConditions, priceTableChild)
                            );

                        break;
                    // Under an estimate-area node only the first child is used, and only if it is
                    // a price-table stack. Otherwise the branch is left out.
                    case Core.Interfaces.Stack.IConstructionPackageDetailEstimateAreaUnitPriceStack constructionPackageDetailEstimateAreaUnitPriceStack:

                        // NOTE コンストラクションパッケージの積上げの子代価表には、条件系は1階層下にしか無い
                        var priceTableChildByEstimateArea = getChildren(constructionPackageDetailEstimateAreaUnitPriceStack.StackId).FirstOrDefault() as Core.Interfaces.Stack.IPriceTableStack;

                        if (priceTableChildByEstimateArea != null)
                        {
                            list.Add(
                                CreateConditionTree(getChildren, getCurrentLevelConditions, priceTableChildByEstimateArea)
                            );
                        }

                        break;
                }
            }

            // For a leaf source the children array is empty, but its own conditions are still
            // included.
            return new Core.Entities.ConditionTree(new Core.Elements.ReadOnlyElement<short>(conditionSourceStack.ConstitutionSequence.Value)
                    , getCurrentLevelConditions(conditionSourceStack), list.ToArray()
            );
        }

        /// <summary>
        /// Lazily yields ancestors from the nearest parent up to the root, and leaves the child
        /// itself out. For a depth-2 detail, for example, it yields its header and then the root.
        /// </summary>
        public IEnumerable<BasePriceTableSelectionEntity> GetAncestors(BasePriceTableSelectionEntity child)
        {
            var current = child;

            while (true)
            {
                // The child must be in the tree. Otherwise GetParentPriceTableNode throws when the
                // sequence is enumerated.
                var node = GetParentPriceTableNode(current.StackId);

                if (node == null)
                {
                    break;
                }

                // Throws InvalidCastException if an ancestor's stack is not a
                // BasePriceTableSelectionEntity.
                current = (BasePriceTableSelectionEntity)node.Stack;

                yield return current;
            }
        }

        /// <summary>
        /// These three methods only forward to LearningManager.
        /// </summary>
        public PriceTableLearningModeEntity GetLearningMode(PriceTablePriceTableSelectionEntity priceTable)
        {
            return LearningManager.GetLearningMode(priceTable);
        }

        public void LoadLearnings(ConditionManager conditionManager)
        {
            LearningManager.LoadLearnings(conditionManager);
        }

        public void SaveLearnings()
        {
            LearningManager.SaveLearnings();
        }

        /// <summary>
        /// 帳票に反映することで構成図に登録
        /// 再作成反映後は参照不要
        /// </summary>
        public Core.Interfaces.Stack.IStack RegistToDocument(bool isOverwrite)
        {
            // Registers against the stack currently selected in the construction, at position
            // index 0.
            return DocumentRegistManager.RegistToDocument(isOverwrite, StackManager.Construction.RpSelectedStackId.Value, 0);
        }

        public Core.Elements.StackIdElement RegistPDFToDocument(Core.Elements.StackIdElement addTargetStackId, bool isFloatStack)
        {
            return DocumentRegistManager.RegistPDFToDocument(addTargetStackId, isFloatStack);
        }

        /// <summary>
        /// Builds and registers one tree for each selected list entry. Starting at the selected
        /// stack, entries either overwrite consecutive siblings or are added as new stacks. A null
        /// or empty selection returns an empty sequence and changes nothing.
        /// </summary>
        public IEnumerable<Core.Interfaces.Stack.IStack> TemporaryMultiRegistToDocument(Function.Common.ViewModel.YearMonthRevisionListItemViewModel yearsList, PriceTableListItemViewModel[] selectedItems, StackEditMode stackEditMode, bool isLogEnabled = true)
        {
            if (selectedItems == null || !selectedItems.Any())
            {
                return Enumerable.Empty<Core.Interfaces.Stack.IStack>();
            }

            // The target is read once, before the loop, from the stack being displayed. It is used
            // only by the construction-package check inside the loop.
            var addTargetStackId = StackManager.Construction.RpDisplayStackId.Value;

            var constructionEntity = Construction.StackNodes.GetStack(addTargetStackId);

            var selectedStackId = StackManager.Construction.RpSelectedStackId.Value;
            var selectedStackEntity = Construction.StackNodes.GetStack(selectedStackId);

            // The siblings list and the index of the selected stack are taken once. Stacks
            // registered inside the loop therefore do not shift the positions used for later
            // entries.
            var siblingStacks = StackManager.Construction.StackNodes.GetSiblings(selectedStackEntity.StackId).ToList();
            var siblingCount = siblingStacks.Count();
            var selectedItemIndex = siblingStacks.IndexOf(selectedStackEntity);

            var returnValues = new List<Core.Interfaces.Stack.IStack>();

            // Each pass rebuilds the whole tree, because CreateNewPriceTable resets the standard,
            // the categories and the common table for every entry.
            for (int i = 0; i < selectedItems.Count(); i++)
            {
                var p = selectedItems[i];

                // Only these nine element types are accepted. Any other type throws
                // NotSupportedException before a tree is built for that entry.
                switch (p.ElementType)
                {
                    case Privizo.Types.PriceTableElementType.Yardstick:
                    case Privizo.Types.PriceTableElementType.MachineOperation:
                    case Privizo.Types.PriceTableElementType.ConstructionPackage:
                    case Privizo.Types.PriceTableElementType.SpecialYardstick:
                    case Privizo.Types.PriceTableElementType.SpecialMachineOperation:
                    case Privizo.Types.PriceTableElementType.SpecialConstructionPackage:
                    case Privizo.Types.PriceTableElementType.OriginalYardstick:
                    case Privizo.Types.PriceTableElementType.OriginalMachineOperation:
                    case Privizo.Types.PriceTableElementType.OriginalConstructionPackage:

                        break;

                    default:
                        throw new NotSupportedException();
                }

                // The standard comes from the year list and is shared by every entry. The standard
                // category and the list value come from the entry itself.
                var node = CreateNewPriceTableWithoutApplingLearning(new PriceTableStandardEntity(yearsList), p.ToStandardCategoryEntity(), p.ToPriceTableListValueEntity(), isLogEnabled: isLogEnabled);

                if (node == null)
                {
                    throw new ArgumentNullException();
                }

                // When the displayed stack is a construction package, NotSupportedException is
                // thrown after the tree has been built.
                if (constructionEntity is Core.Interfaces.Stack.IConstructionPackageStackCore)
                {
                    throw new NotSupportedException();
                }

                //--直前に計算されている歩掛表レイヤーが存在するなら計算する
                    var pageStackId = ScreenLayerManager.GetLastPriceTableStackId();

                // The most recent screen-layer table is recalculated only once. Setting its reason
                // to TemporaryRegist makes later passes, and later temporary registrations, skip
                // CalculateUpper.
                if (pageStackId is Core.Elements.StackIdElement lastPriceTableStackId)
                {
                    var lastPriceTableStackEntity = GetPriceTableDetail(lastPriceTableStackId) as PriceTablePriceTableSelectionEntity ?? throw new Exception();

                    if (lastPriceTableStackEntity.LatestCalculationReason != PriceTableCalculationReasonType.TemporaryRegist)
                    {
                        CalculateUpper(
                            lastPriceTableStackEntity
                            , isLogEnabled: isLogEnabled
                        );

                        lastPriceTableStackEntity.LatestCalculationReason = PriceTableCalculationReasonType.TemporaryRegist;
                    }
                }

                //-- 構成図データへ更新
                var registTargetIndex = selectedItemIndex + i;

                // Registration slots follow the selection. For example, with selected index 2,
                // three siblings, two entries and Overwrite mode, entry 0 overwrites sibling 2 and
                // entry 1 (slot 3) is added as a new stack. In insert mode every entry is added.
                if (siblingCount > registTargetIndex && stackEditMode == StackEditMode.Overwrite)
                {
                    var registed = DocumentRegistManager.RegistToDocument(isOverwrite: true, siblingStacks[registTargetIndex].StackId, i);

                    if (registed != null)
                    {
                        returnValues.Add(registed);
                    }
                }
                else
                {
                    // Null results from registration are left out, so the returned list can be
                    // shorter than selectedItems.
                    var registed = DocumentRegistManager.RegistToDocument(isOverwrite: false, overwriteTargetStackId: null, i);

                    if (registed != null)
                    {
                        returnValues.Add(registed);
                    }
                }
            }

            // Returns the registered stacks in the order of selectedItems.
            return returnValues;
        }

        /// <summary>
        /// Recalculates the last screen-layer table unless the TemporaryRegist marker shows this
        /// was already done. It then overwrites the selected stack or inserts beside it, depending
        /// on stackEditMode.
        /// </summary>
        public Core.Interfaces.Stack.IStack TemporarySingleRegistToDocument(StackEditMode stackEditMode, bool isLogEnabled = true)
        {
            var lastPriceTableStackId = ScreenLayerManager.GetLastPriceTableStackId();

            // When no layer is recorded, registration goes ahead without any recalculation.
            if (lastPriceTableStackId != null)
            {
                var lastPriceTableStackEntity = GetPriceTableDetail(lastPriceTableStackId) as PriceTablePriceTableSelectionEntity ?? throw new Exception();

                if (lastPriceTableStackEntity.LatestCalculationReason != PriceTableCalculationReasonType.TemporaryRegist)
                {
                    CalculateUpper(
                        lastPriceTableStackEntity
                        , isLogEnabled: isLogEnabled
                    );

                    lastPriceTableStackEntity.LatestCalculationReason = PriceTableCalculationReasonType.TemporaryRegist;
                }
            }

            //--構成図データへ更新
            return DocumentRegistManager.RegistToDocument(isOverwrite: stackEditMode == StackEditMode.Overwrite, StackManager.Construction.RpSelectedStackId.Value, 0);
        }

        /// <summary>
        /// Full replacement, with reference mode off and no posted condition source.
        /// </summary>
        public Core.Elements.StackIdElement ReplaceDocument(BaseStackEntity targetBaseStackEntity,bool isCallUnknownListView)
        {
            return DocumentRegistManager.ReplaceDocument(targetBaseStackEntity, isInherit: true, isRootReplaceOnly: false, linkSource: null, isCallUnknownListView: isCallUnknownListView);
        }

        /// <summary>
        /// Differs from ReplaceDocument only in that reference mode is on.
        /// </summary>
        public Core.Elements.StackIdElement ReplaceDocumentOnlyHeader(BaseStackEntity targetBaseStackEntity, bool isCallUnknownListView)
        {
            return DocumentRegistManager.ReplaceDocument(targetBaseStackEntity, isInherit: true, isRootReplaceOnly: true, linkSource: null, isCallUnknownListView: isCallUnknownListView);
        }

        /// <summary>
        /// Forwards to DocumentRegistManager.ReplaceSaisetteiDocument.
        /// </summary>
        public Core.Elements.StackIdElement ReplaceSaisetteiDocument()
        {
            return DocumentRegistManager.ReplaceSaisetteiDocument();
        }

        /// <summary>
        /// Replaces replaceTarget using source as the posted condition source. When no tree exists
        /// yet, one is first built from source and given source's condition choices.
        /// </summary>
        public void ReplacePriceTableByConditionLink(PriceTableStackEntity source, PriceTableStackEntity replaceTarget, bool isAutoLink)
        {
            if (source == null)
            {
                throw new ArgumentNullException();
            }

            // Source and target must be distinct instances, checked by reference equality.
            if (source == replaceTarget)
            {
                throw new Exception("リンク元とリンク先が同一インスタンスのため条件リンクによる置換ができません");
            }

            // When the construction has no unit-price-kind database, the method returns before
            // anything is built or replaced.
            if (Construction.ExistsUnitPriceKindDB.Value == false)
            {
                //--予定工事では選択中ツリーが1つも作られていない可能性
                return;
            }

            // An existing tree is kept as it is and used for the replacement. Only an empty tree
            // causes a new build and the condition copy.
            if (GetTopNode() == null)
            {
                //--代価表複数選択サポート追加後
                //--条件リンクは「1回の」処理でツリー1つのみ作られるため、代価表複数はサポートされない
                //--複数を想定した処理は省略可能

                var createdTree = (PriceTablePriceTableSelectionEntity)CreateNewPriceTableByConditionLink(source).Stack;

                RecursiveCopyConditionsByConditionLink(source, createdTree, isAutoLink);
            }

            // Runs in both cases, with the unknown-list view always off.
            DocumentRegistManager.ReplaceDocument(replaceTarget, isInherit: true, isRootReplaceOnly: false, linkSource: source, isCallUnknownListView: false);
        }

        /// <summary>
        /// Walks the source stack tree and the newly built tree together. Each header receives the
        /// source's condition selections, its details are built, and the walk then continues into
        /// matching children.
        /// </summary>
        private void RecursiveCopyConditionsByConditionLink(Core.Interfaces.Stack.IBaseStack source, BasePriceTableSelectionEntity created, bool isAutoLink)
        {
            // Only a source header paired with a created header receives the condition work. Other
            // pairs go straight to the child matching.
            if (source is PriceTableStackEntity sourceHeader)
            {
                if (created is PriceTablePriceTableSelectionEntity createdHeader)
                {
                    var conditionManager = createdHeader.ConditionManager;

                    if (conditionManager != null)
                    {
                        // Every condition is deselected first, so that only the source's
                        // conditions end up selected.
                        if (conditionManager.HasAnyConditions)
                        {
                            conditionManager.DeselectAllConditions();

                            //--生成元の条件選択状態を代価表へ反映
                            foreach (var condition in sourceHeader.Condition.Conditions)
                            {
                                // Targets are matched on both the condition code and the item
                                // code. A source condition with no such target makes First throw
                                // InvalidOperationException.
                                var target = conditionManager.Conditions.First(x => x.ConditionCode.Value == condition.ConditionCode.Value && x.ConditionItemCode.Value == condition.ConditionItemCode.Value);

                                // Changes are resolved after each link so that later links see the
                                // codes propagated by earlier ones. The correction conditions are
                                // resolved once, after all links are done.
                                conditionManager.LinkCondition(condition, target, isAutoLink);

                                //--関連する条件コードが附番変更時伝播
                                conditionManager.ResolveConditionChange(isLogEnabled: true); //--条件状態配列として機能(逐次)
                            }

                            //--関連する条件コードが附番変更時伝播
                            conditionManager.ResolveCorrectionConditions(isLogEnabled: true); //--補正状態配列として機能(一括)
                        }

                        //--施工パッケージ詳細
                        conditionManager.SetHeaderCorrections();

                        // Details are built only for a source that is not temporary, with learning
                        // off. This has to happen before the child snapshot below, otherwise there
                        // would be no created children to match against.
                        if (!sourceHeader.IsTemporary.Value)
                        {
                            CreatePriceTableDetails(createdHeader, isApplyLearning: false, isLogEnabled: true);
                        }
                    }
                }
            }

            // A source with no children ends the walk here, after its own header work is done.
            var sourceChildStacks = Construction.StackNodes.GetChildStacks(source.StackId).ToArray();

            if (sourceChildStacks.Any() == false)
            {
                return;
            }

            // The snapshot is taken after the details are built, so it holds the newly created
            // children.
            var createdChildStacks = GetPriceTableChildren(created.StackId).ToArray(); //--比較および除外用にキャッシュ

            //--子要素への条件生成元指定再開
            foreach (var sourceChildStack in sourceChildStacks)
            {
                switch (sourceChildStack)
                {
                    // Plain stack children are paired with created selection entities by
                    // ConstitutionSequence. A source child with no partner is skipped, and two
                    // partners with the same sequence make SingleOrDefault throw.
                    case StackEntity sourceChildStack_:

                        var createdChildStack = createdChildStacks.OfType<PriceTableSelectionEntity>().SingleOrDefault(x => x.ConstitutionSequence.Value == sourceChildStack_.ConstitutionSequence.Value);

                        if (createdChildStack != null)
                        {
                            RecursiveCopyConditionsByConditionLink(sourceChildStack_, createdChildStack, isAutoLink);
                        }

                        break;

                    // Estimate-area children are paired by ConstructionPackageDetailType instead
                    // of by sequence.
                    case Core.Interfaces.Stack.IConstructionPackageDetailEstimateAreaUnitPriceStack estimate:

                        var createdChildStackByEstimate = createdChildStacks.OfType<ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity>().SingleOrDefault(x => x.ConstructionPackageDetailType.Value == estimate.ConstructionPackageDetailType.Value);

                        if (createdChildStackByEstimate != null)
                        {
                            RecursiveCopyConditionsByConditionLink(estimate, createdChildStackByEstimate, isAutoLink);
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Disposes the subtree depth-first, children before their parent. The nodes stay in the
        /// collection, which Clear empties afterwards.
        /// </summary>
        private void DisposePriceTable(PriceTableDetailNodeEntity node)
        {
            if (node == null)
            {
                return;
            }

            foreach (PriceTableDetailNodeEntity child in GetPriceTableChildrenNodes(node.Stack.StackId))
            {
                DisposePriceTable(child);
            }

            (node.Stack as BasePriceTableSelectionEntity)?.Dispose();
        }

        #region IDisposable Support

        /// <summary>
        /// Only the disposing path does any work, and it empties the tree through Clear. Unmanaged
        /// cleanup is not part of this path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Clear();
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion IDisposable Support
    }
}
