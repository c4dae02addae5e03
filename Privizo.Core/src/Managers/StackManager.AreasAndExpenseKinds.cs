/*
 * Resolves site-closing corrections on basic unit price stacks, and decides and applies changes to
 * the expense target area and the two construction sections (stack areas 1 and 2) of a stack and
 * its descendants. Area changes and inheritance go through IsStackAreaConfigurable, which blocks
 * any stack that has a construction package detail ancestor. The IsCanChange checks gate edits by
 * stack type, tree level and parent. Expense-kind aggregation and free-loan machine calls are
 * forwarded to ExpenseKindAggregateManager. The round-setting getters choose between a per-stack
 * setting and the general one. Every method reads the shared Construction state, including its
 * stack node trees and Expense entity.
 */
using Privizo.Core.Entities;
using Privizo.Core.Entities.Correction;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.SiteClosingCorrections;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.RoundSetting;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Interfaces.StackRoundSetting;
using Privizo.Core.Elements;
using Privizo.Core.UndoRedo;
using static Privizo.Core.UndoRedo.UndoRedoHistoryAction;
using Privizo.Types;
using Privizo.SQLite;
using Prism.Mvvm;
using Privizo.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using DBEntities = Privizo.SQLite.DBEntities;
using Expenses = Privizo.Core.Entities.Expenses;
using RoundSetting = Privizo.Core.Entities.RoundSetting;
using System.Data.SQLite;

namespace Privizo.Core.Managers
{
    /// <summary>
    /// 構成要素を生成または取得するためのクラスです。
    /// </summary>
    public sealed partial class StackManager : BaseManager
    {
        /// <summary>
        /// 歩掛の現場最終補正とそれに関連する処理を解決する。
        /// </summary>
        /// <param name="baseStack">歩掛のスタックです。</param>
        /// <returns>更新があった場合は<see langword="true"/>。</returns>
        bool ResolveStackSiteClosingCorrection(IBaseStack baseStack)
        {
            // Stays false unless the stack is a basic unit price stack, so any other stack type
            // returns false without touching any correction.
            bool isUpdated = false;

            /// <summary>
            /// 基本単価のスタックを解決する。
            /// </summary>
            /// <param name="basicUnitPriceStack"></param>
            bool ResolveBasicUnitPriceStack(IBasicUnitPriceCore basicUnitPriceStack)
            {
                // Set when any selection state, selection sequence or input value differs from
                // what was stored, and returned to the outer method as its result.
                bool isUpdated = false;
                // Supplies the target selection state, rates, accomplish order and accomplish code
                // that every correction below is compared against and overwritten with.
                var commo = Construction.SiteClosingCorrectionAccesser;
                // Becomes true when any correction whose origin is exactly the basic unit price
                // flag ends up selected; the master and stock loops below then force their
                // corrections off, so the first loop must run before them.
                bool isUpdatedUnitPriceSet = false;

                // Only corrections whose origin carries the basic unit price site-closing flag
                // pass; the later HasFlag filters therefore see only items with that flag plus
                // their own. A null Corrections list yields an empty sequence and a result of
                // false.
                var corrections = basicUnitPriceStack.Corrections?.Where(x => x.CorrectionOrigin.Value.HasFlag(CorrectionOriginType.SiteClosingCorrectionForBasicUnitPrice)) ?? Enumerable.Empty<CorrectionEntity>();

                // 「現場最終補正による基本単価の値」および「現場最終補正による基本単価の選択状態」を更新する。
                {
                    // Exact equality keeps corrections whose origin is only the basic unit price
                    // flag, so items combined with the master or stock flags are handled by the
                    // later loops; ToArray fixes the set before the items are mutated.
                    foreach (var item in corrections.Where(x => x.CorrectionOrigin.Value == CorrectionOriginType.SiteClosingCorrectionForBasicUnitPrice).ToArray())
                    {
                        bool isSelected = item.IsSelected.Value;
                        bool toBeIselected = commo.GetToBeBasicUnitPriceSelected(item.CorrectionCode.Value, basicUnitPriceStack);

                        if (toBeIselected != isSelected) // 選択状態に違いがあったら更新と判断する。
                        {
                            isUpdated = true;
                        }

                        if (toBeIselected == true) // "true"になっているものがひとつでもあったらセットが更新されたと見なす。
                        {
                            isUpdatedUnitPriceSet = true;
                        }
                        
                        // The target state is written even when unchanged; isUpdated alone records
                        // whether anything differed.
                        item.IsSelected.Value = toBeIselected;

                        // Selection corrections take the accomplish order as their sequence and
                        // the basic unit price rate as their value; only a sequence difference
                        // sets isUpdated, so a changed rate with the same order is written without
                        // marking an update.
                        if (item is CorrectionSelectionEntity correctionSelection)
                        {
                            var recordedSelectionSequence = correctionSelection.SelectionSequence.Value;
                            var accomplishOrder = commo.GetAccomplishOrder();
                            var correctionValue = commo.GetBasicUnitPriceRate(item.CorrectionCode.Value);

                            if (accomplishOrder != recordedSelectionSequence) { isUpdated = true; }

                            correctionSelection.SelectionSequence.Value = accomplishOrder;
                            correctionSelection.CorrectionValue.Value = correctionValue;
                        }

                        // Input corrections take the rate as their value; for example, a stored
                        // 1.00 against a rate of 1.05 sets isUpdated and stores 1.05.
                        if (item is CorrectionInputEntity correctionInput)
                        {
                            var beforeCorrectionValue = correctionInput.CorrectionValue.Value;
                            var correctionValue = commo.GetBasicUnitPriceRate(item.CorrectionCode.Value);

                            if (correctionValue != beforeCorrectionValue) { isUpdated = true; }

                            correctionInput.CorrectionValue.Value = correctionValue;
                        }
                    }
                }

                // 「現場最終補正による単価マスタの値」および「現場最終補正による単価マスタの選択状態」を更新する。
                if (basicUnitPriceStack is IBasicUnitPriceStack basicUnitPriceStackCore)
                {
                    // Unit price master corrections are handled only for IBasicUnitPriceStack,
                    // because their value comes from that type's
                    // MarketUnitPriceSiteClosingCoefficients.
                    foreach (var item in corrections.Where(x => x.CorrectionOrigin.Value.HasFlag(CorrectionOriginType.SiteClosingCorrectionForUnitPriceMaster)).ToArray())
                    {
                        bool isSelected = item.IsSelected.Value;
                        // Selected only when the accessor selects the market price and no
                        // basic-unit-price-only correction was selected above; if even one of
                        // those became true, every master correction here becomes false.
                        bool toBeIselected = commo.GetToBeMarketUnitPriceSelected(item.CorrectionCode.Value) && isUpdatedUnitPriceSet == false;

                        if (toBeIselected != isSelected) // 選択状態に違いがあったら更新と判断する。
                        {
                            isUpdated = true;
                        }

                        item.IsSelected.Value = toBeIselected;

                        if (item is CorrectionInputEntity correctionInput)
                        {
                            var beforeCorrectionValue = correctionInput.CorrectionValue.Value;
                            var accomplishCode = commo.GetAccomplishCode();
                            // Uses the coefficient whose AccomplishCode matches the accessor's
                            // code, or 1 when none matches; SingleOrDefault throws if two
                            // coefficients share that code.
                            var correctionValue = basicUnitPriceStackCore.MarketUnitPriceSiteClosingCoefficients.SingleOrDefault(x => x.AccomplishCode == accomplishCode)?.Coefficient ?? 1m;

                            if (correctionValue != beforeCorrectionValue) { isUpdated = true; }

                            correctionInput.CorrectionValue.Value = correctionValue;
                        }
                    }
                }

                // 「現場最終補正による積上単価の選択状態」を更新する。
                foreach (var item in corrections.Where(x => x.CorrectionOrigin.Value.HasFlag(CorrectionOriginType.SiteClosingCorrectionForUnitPriceStock)).ToArray())
                {
                    bool isSelected = item.IsSelected.Value;
                    // Unit price stock corrections follow the same suppression as master
                    // corrections, but only their selection state is updated; their values are
                    // left as they are.
                    bool toBeIselected = commo.GetToBeStandardUnitPriceSelected(item.CorrectionCode.Value) && isUpdatedUnitPriceSet == false;

                    if (toBeIselected != isSelected) // 選択状態に違いがあったら更新と判断する。
                    {
                        isUpdated = true;
                    }

                    item.IsSelected.Value = toBeIselected;
                }

                return isUpdated;
            }

            // Other stack types carry no site-closing corrections here and leave the result false.
            if (baseStack is IBasicUnitPriceCore basicUnitPriceStack)
            {
                isUpdated = ResolveBasicUnitPriceStack(basicUnitPriceStack);
            };

            return isUpdated;
        }

        /// <summary>
        /// 経費対象エリアを変更可能なスタックか判断します。
        /// </summary>
        /// <param name="stackIdElement">判断対象のスタックIDです。</param>
        /// <returns></returns>
        public bool IsCanChangeExpenseTargetArea(StackIdElement stackIdElement)
        {
            // A stack without a parent can never change its expense target area.
            var stack = Construction.StackNodes.GetStackNode(stackIdElement);

            if (stack.ParentStackId == null) { return false; }

            // Only direct children of a DetailsExpense stack qualify; the parent's type is read
            // through its ParentStackId, so deeper descendants of a DetailsExpense stack return
            // false.
            if (Construction.StackNodes.GetStackNode(stack.ParentStackId).Stack.StackType.Value == StackType.DetailsExpense)
            {
                // The same fifteen types appear in IsCanChangeStackArea1 and
                // IsCanChangeStackArea2, so adding a type here without adding it there would make
                // the checks disagree.
                if (stack.Stack.StackType.Value == StackType.ReferenceResourceUnitPrice
                    || stack.Stack.StackType.Value == StackType.FreeLoanMachine
                    || stack.Stack.StackType.Value == StackType.WorkPatterned
                    || stack.Stack.StackType.Value == StackType.WorkMansDayRate
                    || stack.Stack.StackType.Value == StackType.WorkMansReconAggregate
                    || stack.Stack.StackType.Value == StackType.MachineOperationPatterned
                    || stack.Stack.StackType.Value == StackType.MachineOperationMachineWorkAggregate
                    || stack.Stack.StackType.Value == StackType.MachineOperationMachineReconMachineIndirectCostAggregate
                    || stack.Stack.StackType.Value == StackType.MachineOperationUnitTimePatterned
                    || stack.Stack.StackType.Value == StackType.MachineOperationCalculatedInAdvance
                    || stack.Stack.StackType.Value == StackType.MachineOperationCalculatedInAdvanceRental
                    || stack.Stack.StackType.Value == StackType.MaterialUnitWeightPatterned
                    || stack.Stack.StackType.Value == StackType.MaterialWeightPatterned
                    || stack.Stack.StackType.Value == StackType.MaterialUnitPatterned
                    || stack.Stack.StackType.Value == StackType.MaterialReconAggregate
                    ) { return true; } else { return false; }
            }
            else { return false; }
        }

        /// <summary>
        /// 経費項目に経費対象エリアを更新します。
        /// </summary>
        /// <param name="stack">対象の組み合わせセットです。</param>
        /// <param name="area">新しい経費対象エリアです。</param>
        public void UpdateExpenseTargetArea(StackEntity stack, ExpenseTargetAreaEntity area)
        {
            // 影響を与えるところを先に記録
            UndoRedo.UndoRedo.AddUndo(new RecordableAction(() => { }), new RecordableAction(() => { Construction.Expense.UpdateStatus(); }));

            // 自身とその子を対象に経費対象エリアを変更
            foreach (var item in new StackEntity[] { stack }.Concat(Construction.StackNodes.GetDescendants(stack).OfType<StackEntity>()))
            {
                // The AddUndo call before this loop has an empty redo and an UpdateStatus undo,
                // and the one after it has the reverse, so an Expense status update is attached on
                // both sides of the area changes. Eligibility is checked per item, so the root and
                // each descendant are judged by their own ancestors.
                if (IsStackAreaConfigurable(item, Construction.Expense)) // 変更可能な場合のみ
                {
                    // Eligible items take the given area through CopyFrom; ineligible items keep
                    // their current area.
                    item.ExpenseTargetArea.CopyFrom(area);
                }
            }

            // 影響を与え終えた後に記録
            UndoRedo.UndoRedo.AddUndo(new RecordableAction(() => { Construction.Expense.UpdateStatus(); }), new RecordableAction(() => { }));
        }

        /// <summary>
        /// レベル0の工事区画を取得します。
        /// </summary>
        /// <returns>レベル0の工事区画情報を列挙可能なコレクションとして返します。</returns>
        public IEnumerable<StackAreaEntity> GetStackAreaLevel0Items()
        {
            // A ParentNode of 0 marks a top-level area; the same 0 node value is treated as "no
            // area 2" in IsCanChangeStackArea2.
            return Construction.Expense.StackAreas.Where(x => x.ParentNode.Value == 0);
        }

        /// <summary>
        /// 指定した親工事区画の配下にある工事区画を取得します。
        /// </summary>
        /// <param name="stackAreaNode">親工事区画のノードです。</param>
        /// <returns></returns>
        public IEnumerable<StackAreaEntity> GetStackAreaLevel1Items(long stackAreaNode)
        {
            // Returns the areas whose ParentNode equals the given node; passing 0 returns the
            // level 0 areas.
            return Construction.Expense.StackAreas.Where(x => x.ParentNode.Value == stackAreaNode);
        }

        /// <summary>
        /// 工事区画を変更可能なスタックか判断します。
        /// </summary>
        /// <param name="stackIdElement">判断対象のスタックIDです。</param>
        /// <returns><see langword="true"/>の場合は変更可能です。</returns>
        public bool IsCanChangeStackArea(StackIdElement stackIdElement)
        {
            // True when either section can be edited, so a level 1 stack can pass through area 2
            // alone.
            return IsCanChangeStackArea1(stackIdElement) || IsCanChangeStackArea2(stackIdElement);
        }

        /// <summary>
        /// 工事区画1を変更可能なスタックか判断します。
        /// </summary>
        /// <param name="stackIdElement">判断対象のスタックIDです。</param>
        /// <returns><see langword="true"/>の場合は変更可能です。</returns>
        public bool IsCanChangeStackArea1(StackIdElement stackIdElement)
        {
            // Area 1 is editable only on stacks whose GetLevel is 0.
            if (GetLevel(stackIdElement) != 0) { return false; }

            var stackNode = Construction.StackNodes.GetStackNode(stackIdElement);

            // Type whitelist shared with IsCanChangeExpenseTargetArea and IsCanChangeStackArea2.
            if (stackNode.Stack.StackType.Value == StackType.ReferenceResourceUnitPrice
                || stackNode.Stack.StackType.Value == StackType.FreeLoanMachine
                || stackNode.Stack.StackType.Value == StackType.WorkPatterned
                || stackNode.Stack.StackType.Value == StackType.WorkMansDayRate
                || stackNode.Stack.StackType.Value == StackType.WorkMansReconAggregate
                || stackNode.Stack.StackType.Value == StackType.MachineOperationPatterned
                || stackNode.Stack.StackType.Value == StackType.MachineOperationMachineWorkAggregate
                || stackNode.Stack.StackType.Value == StackType.MachineOperationMachineReconMachineIndirectCostAggregate
                || stackNode.Stack.StackType.Value == StackType.MachineOperationUnitTimePatterned
                || stackNode.Stack.StackType.Value == StackType.MachineOperationCalculatedInAdvance
                || stackNode.Stack.StackType.Value == StackType.MachineOperationCalculatedInAdvanceRental
                || stackNode.Stack.StackType.Value == StackType.MaterialUnitWeightPatterned
                || stackNode.Stack.StackType.Value == StackType.MaterialWeightPatterned
                || stackNode.Stack.StackType.Value == StackType.MaterialUnitPatterned
                || stackNode.Stack.StackType.Value == StackType.MaterialReconAggregate
                ) { return true; } else { return false; }
        }

        /// <summary>
        /// 工事区画2を変更可能なスタックか判断します。
        /// </summary>
        /// <param name="stackIdElement">判断対象のスタックIDです。</param>
        /// <returns><see langword="true"/>の場合は変更可能です。</returns>
        public bool IsCanChangeStackArea2(StackIdElement stackIdElement)
        {
            var level = GetLevel(stackIdElement);

            // Area 2 is editable at levels 0 and 1 only; deeper stacks return false before any
            // type check.
            if (level != 0 && level != 1) { return false; }

            var stackNode = Construction.StackNodes.GetStackNode(stackIdElement);

            if (stackNode.Stack.StackType.Value == StackType.ReferenceResourceUnitPrice
                || stackNode.Stack.StackType.Value == StackType.FreeLoanMachine
                || stackNode.Stack.StackType.Value == StackType.WorkPatterned
                || stackNode.Stack.StackType.Value == StackType.WorkMansDayRate
                || stackNode.Stack.StackType.Value == StackType.WorkMansReconAggregate
                || stackNode.Stack.StackType.Value == StackType.MachineOperationPatterned
                || stackNode.Stack.StackType.Value == StackType.MachineOperationMachineWorkAggregate
                || stackNode.Stack.StackType.Value == StackType.MachineOperationMachineReconMachineIndirectCostAggregate
                || stackNode.Stack.StackType.Value == StackType.MachineOperationUnitTimePatterned
                || stackNode.Stack.StackType.Value == StackType.MachineOperationCalculatedInAdvance
                || stackNode.Stack.StackType.Value == StackType.MachineOperationCalculatedInAdvanceRental
                || stackNode.Stack.StackType.Value == StackType.MaterialUnitWeightPatterned
                || stackNode.Stack.StackType.Value == StackType.MaterialWeightPatterned
                || stackNode.Stack.StackType.Value == StackType.MaterialUnitPatterned
                || stackNode.Stack.StackType.Value == StackType.MaterialReconAggregate)
            {
                // A top-level stack of an allowed type is always editable.
                if (level == 0) { return true; }

                // At level 1 the decision depends on the parent, looked up by ParentStackId.
                var parent = Construction.StackNodes.GetStackNode(stackNode.ParentStackId);

                // Work and machine operation composite parents lock area 2 on their children; any
                // other parent type, such as a material or classification stack, can allow it.
                if (parent.Stack.StackType.Value != StackType.WorkPatterned
                    && parent.Stack.StackType.Value != StackType.WorkMansDayRate
                    && parent.Stack.StackType.Value != StackType.WorkMansReconAggregate
                    && parent.Stack.StackType.Value != StackType.MachineOperationPatterned
                    && parent.Stack.StackType.Value != StackType.MachineOperationMachineWorkAggregate
                    && parent.Stack.StackType.Value != StackType.MachineOperationMachineReconMachineIndirectCostAggregate
                    && parent.Stack.StackType.Value != StackType.MachineOperationUnitTimePatterned
                    && parent.Stack.StackType.Value != StackType.MachineOperationCalculatedInAdvance
                    && parent.Stack.StackType.Value != StackType.MachineOperationCalculatedInAdvanceRental)
                {
                    if (parent.Stack is StackEntity parentStack)
                    {
                        // The parent must be a StackEntity with no area 2, meaning null or node 0.
                        // For example, a classification parent whose area 2 has node 0 lets its
                        // child choose area 2, while a parent that has its own area 2 set locks
                        // it.
                        if (parentStack.StackArea2 == null || parentStack.StackArea2.Node.Value == 0) { return true; }
                    }
                }

                // Reached by excluded parent types, parents that are not StackEntity, and parents
                // that already have an area 2.
                return false;
            }
            else { return false; }
        }

        /// <summary>
        /// 工事区画を更新します。
        /// </summary>
        /// <param name="stack">対象の組み合わせセットです。</param>
        /// <param name="stackArea1">新しい工事区画1です。</param>
        /// <param name="stackArea2">新しい工事区画2です。</param>
        public void UpdateStackArea(StackEntity stack, StackAreaEntity stackArea1, StackAreaEntity stackArea2)
        {
            // Classification stacks are renamed after the chosen section: area 2's name when area
            // 2 is set, otherwise area 1's name unless area 1 is Unspecified, in which case the
            // name is kept.
            if (stack is ClassificationStackEntity classification)
            {
                // Area 2 counts as unset when its code equals the code of StackAreaEntity.Empty.
                if (stackArea2.StackAreaCode.Value == StackAreaEntity.Empty.StackAreaCode.Value)
                {
                    if (stackArea1.StackAreaType.Value != StackAreaType.Unspecified)
                    {
                        // string.Copy throws on a null name, so a classification must have a
                        // non-null Name before it can be renamed; the copy is what the undo action
                        // restores.
                        var beforeNameValue = string.Copy(classification.Name.Value);
                        UndoRedo.UndoRedo.AddUndo(new RecordableAction(() => { classification.Name.Value = stackArea1.StackAreaName.Value; }), new RecordableAction(() => { classification.Name.Value = beforeNameValue; }));
                    }
                }
                else
                {
                    // Same rename as above, using area 2's name, with the previous name kept for
                    // undo.
                    var beforeNameValue = string.Copy(classification.Name.Value);
                    UndoRedo.UndoRedo.AddUndo(new RecordableAction(() => { classification.Name.Value = stackArea2.StackAreaName.Value; }), new RecordableAction(() => { classification.Name.Value = beforeNameValue; }));
                }
            }

            // 自身とその子を対象に工事区画を変更
            foreach (var item in new StackEntity[] { stack }.Concat(Construction.StackNodes.GetDescendants(stack).ToArray().OfType<StackEntity>()))
            {
                // ToArray fixes the descendant list before any area is changed; items under a
                // construction package detail are skipped.
                if (IsStackAreaConfigurable(item, Construction.Expense)) // 変更可能な場合のみ
                {
                    // Both current areas are rebuilt field by field into new entities, so the undo
                    // action has its own before values to copy back from.
                    var beforeStackArea1Value = new StackAreaEntity(item.StackArea1.Node.Value, item.StackArea1.ParentNode.Value, item.StackArea1.StackAreaCode.Value, item.StackArea1.StackAreaName.Value, item.StackArea1.StackAreaType.Value);
                    var beforeStackArea2Value = new StackAreaEntity(item.StackArea2.Node.Value, item.StackArea2.ParentNode.Value, item.StackArea2.StackAreaCode.Value, item.StackArea2.StackAreaName.Value, item.StackArea2.StackAreaType.Value);
                    // Both sections are always set together, so passing StackAreaEntity.Empty as
                    // stackArea2 clears area 2 on every eligible item; undo restores both
                    // snapshots.
                    UndoRedo.UndoRedo.AddUndo(new RecordableAction(() => { item.StackArea1.CopyFrom(stackArea1); item.StackArea2.CopyFrom(stackArea2); }), new RecordableAction(() => { item.StackArea1.CopyFrom(beforeStackArea1Value); item.StackArea2.CopyFrom(beforeStackArea2Value); }));
                }
            }
        }

        /// <summary>
        /// 親子関係にある自身の子を工事区画の値を親から継承します。
        /// </summary>
        /// <param name="parent">親です。</param>
        /// <param name="child">子です。</param>
        public void InheritStackArea(IBaseStack parent, StackEntity child)
        {
            // When the parent is under a construction package detail, the child keeps its own
            // values unchanged.
            if (!IsStackAreaConfigurable(parent, Construction.Expense)) { return; } // 構成要素内訳配下にある場合

            if (parent is StackEntity parentCore)
            {
                // A StackEntity parent passes its expense target area and both sections to the
                // child.
                child.ExpenseTargetArea.CopyFrom(parentCore.ExpenseTargetArea);
                child.StackArea1.CopyFrom(parentCore.StackArea1);
                child.StackArea2.CopyFrom(parentCore.StackArea2);
            }
            else if (parent is RootStackEntity)
            {
                // Under the root, the child gets the first expense target area (First throws if
                // there is none), the direct construction cost area or Empty for area 1, and Empty
                // for area 2; any other parent kind changes nothing.
                child.ExpenseTargetArea.CopyFrom(Construction.Expense.ExpenseTargetAreas.First());
                child.StackArea1.CopyFrom(Construction.Expense.DirectConstructionCostStackArea ?? StackAreaEntity.Empty);
                child.StackArea2.CopyFrom(StackAreaEntity.Empty);
            }
        }

        /// <summary>
        /// 工事区画を設定可能判断します。
        /// </summary>
        /// <param name="stack">判断対象の構成要素です。</param>
        /// <param name="expenseEntity">判断対象経費です。</param>
        /// <returns><see langword="true"/>ならば設定可能。</returns>
        public bool IsStackAreaConfigurable(IBaseStack stack, ExpenseEntity expenseEntity)
        {
            // Uses the Construction of the given expense entity, not this manager's, and returns
            // true only when no ancestor is a construction package detail.
            var ancestors = expenseEntity.Construction.StackNodes.GetAncestors(stack).ToArray();

            return !ancestors.OfType<IConstructionPackageDetailStack>().Any();
        }

        /// <summary>
        /// 経費区分集計単価配列を取得します。
        /// </summary>
        /// <param name="settings">経費区分集計単価設定を設定します。</param>
        /// <param name="isExistsUpperConstructionPackageDetail">構成要素内訳より上位に要素が存在するか示す値です。</param>
        /// <returns></returns>
        public IEnumerable<Privizo.Core.Entities.Expenses.ExpenseKindAggregateEntity> GetExpenseKindAggregates(IEnumerable<DBEntities.ExpenseKindAggregateSettingDBEntity> settings, bool isExistsUpperConstructionPackageDetail)
        {
            // Forwards to ExpenseKindAggregateManager with the settings and the package detail
            // flag unchanged.
            return ExpenseKindAggregateManager.GetExpenseKindAggregates(settings, isExistsUpperConstructionPackageDetail);
        }

        /// <summary>
        /// 経費区分集計単価配列を取得します。
        /// </summary>
        /// <param name="isExistsUpperConstructionPackageDetail">構成要素内訳より上位に要素が存在するか示す値です。</param>
        /// <returns></returns>
        public IEnumerable<Privizo.Core.Entities.Expenses.ExpenseKindAggregateEntity> GetAllExpenseKindAggregates(bool isExistsUpperConstructionPackageDetail = false)
        {
            // Same forwarding as above, with no explicit settings.
            return ExpenseKindAggregateManager.GetAllExpenseKindAggregates(isExistsUpperConstructionPackageDetail);
        }

        /// <summary>
        /// 構成要素内訳の経費区分集計単価配列を取得します。
        /// </summary>
        /// <param name="constructionPackageDetailType">構成要素内訳区分を指定します。</param>
        /// <returns></returns>
        public IEnumerable<Privizo.Core.Entities.Expenses.ExpenseKindAggregateEntity> GetExpenseKindAggregates(ConstructionPackageDetailType constructionPackageDetailType)
        {
            // Forwards the package detail type to the package-detail variant of the aggregate
            // lookup.
            return ExpenseKindAggregateManager.GetConstructionPackageDetailExpenseKindAggregates(constructionPackageDetailType);
        }

        /// <summary>
        /// 表示単価登録に存在する基本単価要素の経費区分集計単価配列を取得します。
        /// </summary>
        /// <param name="basicUnitPriceCode">基本単価要素の基本単価コードを指定します。</param>
        /// <returns></returns>
        public IEnumerable<ExpenseKindAggregateEntity> GetRegistrationBasicUnitPriceExpenseKindAggregates(string basicUnitPriceCode)
        {
            // Item1 of each registration holds the basic unit price; Single throws when no
            // registration or more than one has the given code.
            return Construction.RegistrationBasicUnitPrices.Select(x => x.Item1).Single(x => x.BasicUnitPriceCode.Value == basicUnitPriceCode).ExpenseKindAggregates.Clone();
        }

        /// <summary>
        /// 単価の単価を単価に変換します。
        /// </summary>
        /// <param name="stackId">対象の構成要素IDを設定します。</param>
        public void GeneralUnitPriceToUnitPrice(StackIdElement stackId)
        {
            // Always passes false as the second argument; GeneralUnitPriceToUnitPriceForStack is
            // the overload that takes the stack itself.
            ExpenseKindAggregateManager.GeneralUnitPriceToUnitPrice(stackId, false);
        }

        /// <summary>
        /// 単価の単価を単価に変換します。
        /// </summary>
        /// <param name="stack">対象の構成要素を設定します。</param>
        public void GeneralUnitPriceToUnitPriceForStack(IBasicUnitPriceCore stack)
        {
            ExpenseKindAggregateManager.GeneralUnitPriceToUnitPriceForStack(stack);
        }

        /// <summary>
        /// 構成要素内訳要素がスタックに存在しているか確認する。
        /// </summary>
        /// <param name="stackId">確認するスタックIDを設定します。</param>
        /// <param name="isFloatStack">指定のスタック情報がPDF情報表示要素なら<see langword="true"/>。</param>
        public bool IsExistsUpperConstructionPackageDetail(StackIdElement stackId, bool isFloatStack = false)
        {
            // Walks up one parent per call: returns false at null or the root, and true at the
            // first package detail. For example, item → classification → package detail: the
            // item's parent is the classification, so the walk recurses and then finds the package
            // detail.
            bool ExistsUpper(StackIdElement stackId, bool isFloatStack)
            {
                // The isFloatStack flag must match the tree that stackId belongs to, because each
                // tree resolves parents on its own.
                var parent = isFloatStack ? Construction.PDFFloatedStackNodes.GetParentStack(stackId) : Construction.StackNodes.GetParentStack(stackId);

                if (parent == null || parent is RootStackEntity) { return false; }
                if (parent is IConstructionPackageDetailStack) { return true; }

                return ExistsUpper(parent.StackId, isFloatStack);
            }

            // A stack that is itself a package detail counts as having one above it.
            if ((isFloatStack ? Construction.PDFFloatedStackNodes.GetStack(stackId) : Construction.StackNodes.GetStack(stackId)) is IConstructionPackageDetailStack) { return true; }

            return ExistsUpper(stackId, isFloatStack);
        }

        /// <summary>
        /// 次の設定を構成要素内訳を取得します。
        /// ・経費区分集計単価設定
        /// ・表示単価設定
        /// </summary>
        /// <param name="stackId">確認するスタックIDを設定します。</param>
        /// <param name="isFloatStack">指定のスタック情報がPDF情報表示要素なら<see langword="true"/>。</param>
        public IConstructionPackageDetailStack GetUpperConstructionPackageDetail(StackIdElement stackId, bool isFloatStack = false)
        {
            var stack = isFloatStack ? Construction.PDFFloatedStackNodes.GetStack(stackId) : Construction.StackNodes.GetStack(stackId);

            // Returns the stack itself when it is a package detail; otherwise
            // GetUpperConstructionPackageDetailCore searches above it.
            if (stack is IConstructionPackageDetailStack constructionPackageDetail) { return constructionPackageDetail; }
            return GetUpperConstructionPackageDetailCore(stackId, isFloatStack);
        }

        /// <summary>
        /// 指定した要素より下のルートにある無償貸機設定を無効にします。
        /// </summary>
        /// <param name="stackId">スタックを指定。</param>
        /// <param name="isFloatStack">指定のスタック情報がPDF情報表示要素なら<see langword="true"/>。</param>
        /// <param name="cancelCalculate"><see langword="true"/>の場合は計算を行わずに無償貸機を無効にします。</param>
        public void TurnOffFreeLoanMachine(StackIdElement stackId, bool cancelCalculate = false, bool isFloatStack = false)
        {
            // Forwards all three arguments unchanged.
            ExpenseKindAggregateManager.TurnOffFreeLoanMachine(stackId, cancelCalculate, isFloatStack);
        }

        /// <summary>
        /// 指定した要素より下のルートにある無償貸機設定を指定した数だけ無効にします。
        /// </summary>
        /// <param name="stackId">スタックを指定。</param>
        /// <param name="cancelCalculate"><see langword="true"/>の場合は計算を行わずに無償貸機を無効にします。</param>
        public void TurnOffSpecificLevelFreeLoanMachine(StackIdElement stackId, bool cancelCalculate = false)
        {
            // Forwards to the specific-level variant; this overload takes no isFloatStack
            // argument.
            ExpenseKindAggregateManager.TurnOffSpecificLevelFreeLoanMachine(stackId, cancelCalculate);
        }

        /// <summary>
        /// 指定した要素より下のルートにある無償貸機設定が有効で、無償貸機の値が0より大きい値が存在するかチェックする。
        /// </summary>
        /// <param name="stackId">スタックを指定。</param>
        /// <param name="isFloatStack">指定のスタック情報がPDF情報表示要素なら<see langword="true"/>。</param>
        /// <returns></returns>
        public bool IsExistsLowerValidFreeLoanMachine(StackIdElement stackId, bool isFloatStack = false)
        {
            // Forwards to the manager, which checks for an enabled free-loan machine with a value
            // greater than 0 below the stack.
            return ExpenseKindAggregateManager.IsExistsLowerValidFreeLoanMachine(stackId, isFloatStack);
        }

        /// <summary>
        /// <see cref="Project.StackRoundSetting"/>または、<see cref="Project.RoundSetting"/>から雑工事費の計に対応するTimFormula文字列を取得します。
        /// </summary>
        /// <param name="stack">指定の要素。</param>
        /// <returns></returns>
        internal string GetSundryExpenseRoundRoundFormula(BaseStackEntity stack)
        {
            // The per-stack setting wins only when its individual flag for the sundry expense
            // total is set; otherwise the general round setting is used. A null stack, or a stack
            // with neither setting, throws NotSupportedException.
            switch (stack)
            {
                case { } when GetStackRoundSetting(stack) is { } stackRoundSetting && stackRoundSetting.IsIndividualRoundSettingTitleSundryExpenseRound.Value:
                    return stackRoundSetting.TitleSundryExpenseRoundRoundSetting.ToString();
                case { } when GetRoundSetting(stack) is { } roundSetting:
                    return roundSetting.TitleSundryExpenseRoundRoundSetting.ToString();
                default: throw new NotSupportedException();
            }
        }

        /// <summary>
        /// <see cref="Project.StackRoundSetting"/>または、<see cref="Project.RoundSetting"/>から雑工事費率に対応するTimFormula文字列を取得します。
        /// </summary>
        /// <param name="stack"></param>
        /// <returns></returns>
        internal string GetSundryExpenseRateRoundRoundFormula(BaseStackEntity stack)
        {
            // Same order as the sundry expense total, but it checks the individual flag and
            // setting for the sundry expense rate.
            switch (stack)
            {
                case { } when GetStackRoundSetting(stack) is { } stackRoundSetting && stackRoundSetting.IsIndividualRoundSettingTitleSundryExpenseRateRound.Value:
                    return stackRoundSetting.TitleSundryExpenseRateRoundRoundSetting.ToString();
                case { } when GetRoundSetting(stack) is { } roundSetting:
                    return roundSetting.TitleSundryExpenseRateRoundRoundSetting.ToString();
                default: throw new NotSupportedException();
            }
        }

        /// <summary>
        /// <see cref="Project.StackRoundSetting"/>または、<see cref="Project.RoundSetting"/>から単価に対応するTimFormula文字列を取得します。
        /// </summary>
        /// <param name="parentStack">指定の要素。</param>
        /// <returns></returns>
        internal string GetUnitPriceRoundFormula(BaseStackEntity parentStack)
        {
            // Same precedence as the sundry expense methods, but a missing setting or a null stack
            // returns "{0}" instead of throwing; the package detail case returns the same string
            // as the default.
            switch (parentStack)
            {
                case { } when GetStackRoundSetting(parentStack) is { } stackRoundSetting && stackRoundSetting.IsIndividualRoundSettingDetailsUnitPrice.Value:
                    return stackRoundSetting.DetailsUnitPriceRoundSetting.ToString();
                case { } when GetRoundSetting(parentStack) is { } roundSetting:
                    return roundSetting.DetailsUnitPriceRoundSetting.ToString();
                case ConstructionPackageDetailStackEntity _:
                    return "{0}";
                default:
                    return "{0}";
            }
        }

        /// <summary>
        /// <see cref="Project.StackRoundSetting"/>または、<see cref="Project.RoundSetting"/>から数量に対応する<see cref="QuantityRoundSettingEntity"/>を取得する。
        /// </summary>
        /// <param name="parent">指定の要素。</param>
        /// <param name="currentConvertToQuantityCalculationTargetStack">数量歩掛を子要素に持取得する場合は、子の要素を指定する。機械損料を取得する場合はnullを指定する。</param>
        /// <returns></returns>
        public QuantityRoundSettingEntity GetQuantityRoundSetting(BaseStackEntity parent, IStack currentConvertToQuantityCalculationTargetStack)
        {
            // The fallback is a round length of 0 with RoundMethodType.Round.
            var defaultRoundSetting = new QuantityRoundSettingEntity(new RoundLengthElement(0), new RoundMethodElement(RoundMethodType.Round));

            switch (parent)
            {
                // A yardstick parent uses its own RoundSetting and PriceTableType once a child is
                // given; the child itself is not passed on.
                case IYardstickStackCore yardStick when currentConvertToQuantityCalculationTargetStack is { } stack1:
                    return GetYardstickChildRoundSetting(yardStick.RoundSetting, yardStick.PriceTableType.Value);
                // A machine operation parent also passes the child to the lookup.
                case IMachineOperationStackCore machineIndirectCost when currentConvertToQuantityCalculationTargetStack is { } stack2:
                    return GetMachineOperationChildRoundSetting(machineIndirectCost.RoundSetting, machineIndirectCost.PriceTableType.Value, stack2);
                // A null child, as for machine loss, or any other parent type gets the fallback.
                default:
                    return defaultRoundSetting;
            }
        }
    
        /// <summary>The nearest construction package detail above a row; null when there is none.</summary>
        private IConstructionPackageDetailStack GetUpperConstructionPackageDetailCore(StackIdElement stackId, bool isFloatStack)
        {
            var stackNodes = isFloatStack ? Construction.PDFFloatedStackNodes : Construction.StackNodes;
            return stackNodes.GetAncestorStackNodes(stackId).Select(x => x.Stack).OfType<IConstructionPackageDetailStack>().FirstOrDefault();
        }
}
}
