/*
 * Inserts the price table chosen in PriceTableSelectionManager into the estimate's stack tree,
 * either by appending it under the displayed stack, overwriting or replacing an existing row, or
 * attaching it under a normal or PDF-floated stack. Each public path builds a root entry with
 * ResolveAsDocumentOfPriceTableRoot from a RegistrationInheritence that carries context from the
 * target. It adds that root through the shared StackManager and, when the table's conditions are
 * committed, recursively adds the child rows with RegistNode. Most paths record UndoRedo entries
 * around the change so that UpdateConstruction recomputes totals, aggregates and error flags
 * whether the change is applied or reverted.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Prism.Mvvm;
using Prism.Commands;

using ActiproSoftware.Windows.Controls.Docking;

using Privizo.Types;
using Privizo.Common;
using Privizo.Core.UndoRedo;
using Privizo.Core.Managers;
using Privizo.Core.Elements;
using Privizo.Core.StackData;

using Privizo.Core.Inheritences;
using Privizo.Core.Interfaces.Stack;

using Privizo.Core.Entities.Stack;
using Privizo.Core.Entities.ClassificationSummary;

using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Nodes;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.ConditionLink.Model.Manager;
using Privizo.Core.Entities.Construction;
using Privizo.Model.DocumentRegistration;

namespace Privizo.Function.DaikaHyouSentaku.Model.Managers
{
    /// <summary>
    /// 代価表積上マネージャ
    /// </summary>
    public class DocumentRegistManager
    {
        /// <summary>
        /// 代価表選定マネージャ
        /// </summary>
        private PriceTableSelectionManager PriceTableSelectionManager { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="priceTableSelectionManager">代価表選定マネージャ</param>
        public DocumentRegistManager(PriceTableSelectionManager priceTableSelectionManager)
        {
            // Every method reaches StackManager, Construction and the selected table through this
            // reference, so a null argument is rejected with ArgumentNullException.
            this.PriceTableSelectionManager = priceTableSelectionManager ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// 積上書に登録する
        /// </summary>
        /// <param name="isOverwrite">上書登録か否か</param>
        /// <param name="overwriteTargetStackId">上書対象積上ID</param>
        /// <param name="selectedItemIndex">選択時項目インデックス</param>
        /// <returns>登録した積上</returns>
        public IStack RegistToDocument(bool isOverwrite, StackIdElement overwriteTargetStackId = null, int selectedItemIndex = 0)
        {
            // The manager and construction are read once, so every step below works against the
            // same stack tree.
            var stackManager = this.PriceTableSelectionManager.StackManager;
            var construction = this.PriceTableSelectionManager.Construction;
            // The displayed stack is captured before anything changes, so the recalculation
            // delegate at 75 refers to the pre-registration parent.
            var displayStackId = construction.RpDisplayStackId.Value;
            var displayStack = construction.StackNodes.GetStack(displayStackId);

            // The first delegate applies and the second reverts, as the selection entry at 131
            // shows. This entry recalculates only on revert, and the entry at 139 recalculates
            // only on apply, so totals are refreshed in both directions around the registration.
            UndoRedo.AddUndo(
                () => {},
                () => UpdateConstruction(displayStack, displayStackId)
            );

            // 施工パッケージの中にある明細には積上不可
            if (
                displayStack is IConstructionPackageStackCore ||
                construction.StackNodes.GetStack(construction.RpSelectedStackId.Value) is IConstructionPackageDetailStack
            ) throw new Exception("施工パッケージ明細に代価表積上不可");

            // The inheritance context uses reason Stack with the displayed stack as its source.
            // The last argument is the flag that ReplaceDocument passes as isCallUnknownListView,
            // fixed to false here.
            var inheritationRootStack = new RegistrationInheritence(RegistrationInheritationReason.Stack, displayStack, PriceTableSelectionManager.StackManager, false);
            
            // When no price table is selected the method returns null, after the entry at 75 has
            // already been recorded.
            var priceTableNode = this.PriceTableSelectionManager.GetTopNode();
            if (priceTableNode == null) return null;

            // The top node must hold a PriceTablePriceTableSelectionEntity; any other entity type
            // throws InvalidCastException.
            var priceTable = (priceTableNode.Stack as PriceTablePriceTableSelectionEntity) ?? throw new InvalidCastException("代価表にキャスト不可");

            // 単価積上伝達エントリを設定
            var rootStack = priceTable.ResolveAsDocumentOfPriceTableRoot(inheritationRootStack, App.SettingsData["StackDefaultPriceTableQuantitySetting"].ToString());

            // The placeholder id is always replaced by one of the two branches below.
            var registedStackId = new StackIdElement();
            // Index 0 is the default. It gates both the SpecialNodeReplacer run and the focus
            // change at 126. The replacer instance is discarded, so only its constructor's work
            // takes effect.
            if (selectedItemIndex == 0)
            {
                // 附属名称を置き換える
                new SpecialNodeReplacer(displayStackId, false);
            }

            // Overwrite needs both the flag and a target id. isOverwrite true with a null id falls
            // through to the append branch.
            if (isOverwrite && overwriteTargetStackId != null)
            {
                // 数量を残して積上書の内容を置き換える

                var nodeR = new NodeExchanger(PriceTableSelectionManager.Construction.StackNodes.GetStackNode(overwriteTargetStackId));

                // The existing node is exchanged in place and the returned id becomes the
                // registered id. No child rows are added in this branch.
                registedStackId = nodeR.ExchangeToConditionedPriceTable(rootStack, rootStack);
            }
            else
            {
                // 積上書末尾に自動選択代価表を追加する
                stackManager.Add(displayStackId, rootStack);
                // After Add, the root's own id is the registered id used for focus, selection and
                // lookup.
                registedStackId = rootStack.StackId;

                // Children are copied only for a non-temporary root whose table has committed
                // conditions. Otherwise only the root row is added.
                if (rootStack.IsTemporary.Value == false && priceTable.ConditionManager.IsConditionCommitted.Value)
                {
                    // Each direct child node of the selected table goes through RegistNode, which
                    // recurses into deeper levels.
                    foreach (var item in this.PriceTableSelectionManager.GetPriceTableChildrenNodes(priceTableNode.Stack.StackId))
                    {
                        // Every child shares the same inheritance context as the root.
                        RegistNode(registedStackId, inheritationRootStack, item);
                    }
                }
            }

            // Focus and selection move to the new row only when the insert came from item index 0.
            if (selectedItemIndex == 0)
            {
                // 代価表の単価欄で挿入完了時のみ、新しい代価表の単価にフォーカスを切り替える
                FocusRequestIdStore.Set(registedStackId);
                // The current selection is cloned before the change, so the revert delegate
                // restores the earlier id rather than a live reference.
                var beforeSelectedStackIdValue = construction.RpSelectedStackId.Clone().Value;
                // Applying selects the new row and reverting restores the previous selection.
                UndoRedo.AddUndo(
                    () => construction.RpSelectedStackId.Value = registedStackId,
                    () => construction.RpSelectedStackId.Value = beforeSelectedStackIdValue
                );
            }

            // 積上の構成を更新する
            var registedStack = (PriceTableStackEntity)this.PriceTableSelectionManager.Construction.StackNodes.GetStack(registedStackId);
            // The stack is looked up after insertion, so the recalculation runs on the row as it
            // now sits in the tree. The cast to PriceTableStackEntity throws if the registered row
            // is of another type.
            UndoRedo.AddUndo(
                () => UpdateConstruction(registedStack, displayStackId),
                () => { }
                );

            // The caller receives the entity itself, not just its id.
            return registedStack;
        }

        /// <summary>
        /// PDFを積上書に登録する
        /// </summary>
        /// <param name="addTargetStackId">PDF登録対象積上ID</param>
        /// <param name="isFloatStack">フロート積上か否か</param>
        /// <returns>登録した積上ID</returns>
        public StackIdElement RegistPDFToDocument(StackIdElement addTargetStackId, bool isFloatStack = false)
        {
            // This path records no undo entries and does no recalculation, unlike
            // RegistToDocument.
            var stackManager = this.PriceTableSelectionManager.StackManager;
            var construction = this.PriceTableSelectionManager.Construction;

            // isFloatStack chooses which tree holds the target: PDFFloatedStackNodes or the main
            // StackNodes.
            var baseAddTargetStack = isFloatStack ? construction.PDFFloatedStackNodes.GetStack(addTargetStackId) : construction.StackNodes.GetStack(addTargetStackId);


            // 施工パッケージの中にある明細には積上不可
            if (baseAddTargetStack is IConstructionPackageDetailStack) throw new Exception("施工パッケージ明細に代価表積上不可");


            // The target stack is the inheritance source, with reason Stack and the flag false as
            // in RegistToDocument.
            var inheritItem = new RegistrationInheritence(RegistrationInheritationReason.Stack, baseAddTargetStack, PriceTableSelectionManager.StackManager, false);


            // GetTopStack returns the table entity directly. When it is null, nothing is added and
            // null is returned.
            var priceTable = PriceTableSelectionManager.GetTopStack();
            if (priceTable == null) return null;

            // 単価エントリを設定
            // 触らないので 0
            var rootStack = priceTable.ResolveAsDocumentOfPriceTableRoot(inheritItem, "0");

            // The root goes into the same tree that the target was read from at 158.
            if (isFloatStack)
            {
                // フロート積上
                stackManager.AddPDFFloatedStackNodes(addTargetStackId, rootStack);
            }
            else
            {
                // In the normal case the root is appended under the target in the main tree.
                stackManager.Add(addTargetStackId, rootStack);
            }

            // Child rows follow only when the table's conditions are committed.
            if (priceTable.ConditionManager.IsConditionCommitted.Value)
            {
                foreach (var item in this.PriceTableSelectionManager.GetPriceTableChildrenNodes(priceTable.StackId))
                {
                    // isFloatStack is passed down so the whole subtree lands in the same tree as
                    // its root.
                    this.RegistNode(rootStack.StackId, inheritItem, item, isFloatStack);
                }
            }

            // The new root's id is returned whether or not children were added.
            return rootStack.StackId;
        }

        /// <summary>
        /// 積上書を置き換える
        /// </summary>
        /// <param name="targetBaseStackEntity">登録対象積上エントリ</param>
        /// <param name="isInherit">継承するか否か</param>
        /// <param name="isRootReplaceOnly">ルート代価表のみを置換するか否か</param>
        /// <param name="linkSource">条件設定リンク元代価表エントリ</param>
        /// <param name="isCallUnknownListView">【置き換え時】未登録資材名一覧から呼ばれたか否か</param>
        /// <returns>置き換えたエントリ</returns>
        public StackIdElement ReplaceDocument(BaseStackEntity targetBaseStackEntity, bool isInherit, bool isRootReplaceOnly, PriceTableStackEntity linkSource = null, bool isCallUnknownListView = false)
        {
            // 施工パッケージの中にある明細には積上不可
            if (targetBaseStackEntity is IConstructionPackageDetailStack) throw new Exception("施工パッケージ明細に代価表積上不可");

            // Returning null here happens before any undo entry or state change.
            var priceTableNode = this.PriceTableSelectionManager.GetTopNode();
            if (priceTableNode == null) return null;

            // On revert, totals are recomputed for the target under its parent. When
            // GetParentStackId yields null, the target's own id is used as the upper-aggregation
            // start.
            UndoRedo.AddUndo(
                () => {},
                () => UpdateConstruction(targetBaseStackEntity, PriceTableSelectionManager.StackManager.Construction.StackNodes.GetParentStackId(targetBaseStackEntity.StackId) ?? targetBaseStackEntity.StackId)
                );
            // The selected top node must be a PriceTablePriceTableSelectionEntity, otherwise
            // InvalidCastException is thrown.
            var selectedPriceTable = (priceTableNode.Stack as PriceTablePriceTableSelectionEntity) ?? throw new InvalidCastException("代価表明細にキャスト不可");

            // Both utility calls run before the root is resolved at 238, so whatever they change
            // on selectedPriceTable or the construction is in place when the root is built.
            DocumentRegistrationUtility.CopySundryExpenseFlags(targetBaseStackEntity, selectedPriceTable);
            DocumentRegistrationUtility.RemoveSundryExpenseKindSelection(this.PriceTableSelectionManager.Construction, targetBaseStackEntity);
            
            // Reason Replace carries the target as the source. isCallUnknownListView is passed
            // through only on this path.
            var inheritItem = new RegistrationInheritence(RegistrationInheritationReason.Replace, targetBaseStackEntity, PriceTableSelectionManager.StackManager, isCallUnknownListView);
            // Only a StackEntity target can supply a quantity and content. For any other type the
            // quantity stays "0" and nothing is copied.
            var baseFillown = targetBaseStackEntity as StackEntity;
            string fillDown = "0";

            // 置き換え対象積上書にある数量を単価積上伝達エントリに伝達する
            if (isInherit && baseFillown != null)
            {
                // With inheritance on, the target's quantity string becomes the root's quantity.
                // For example, "12.5" on the old row becomes 12.5 on the new root.
                fillDown = baseFillown.Quantity.Value;
            }

            // 特定明細の場合は調査数量に数量算出式を設定する
            if (OriginalPriceTableExtension.IsOriginalPriceTable(selectedPriceTable.StackType.Value))
            {
                // For original price tables, the survey quantity is set to the table's formula
                // before resolving, so the root is built from it.
                selectedPriceTable.SurveyQuantity.Value = selectedPriceTable.QuantitySurveyFormula;
            }

            // fillDown is either the inherited quantity or "0".
            var rootStack = selectedPriceTable.ResolveAsDocumentOfPriceTableRoot(inheritItem, fillDown);
            
            // 置き換え対象積上書からコンテンツを伝達する
            if (baseFillown != null)
            {
                // Sub-code, summary, sundry-expense targets and memo always survive the
                // replacement.
                rootStack.DisplaySubCode.Value = baseFillown.DisplaySubCode.Value;
                rootStack.Summary.Value = baseFillown.Summary.Value;
                rootStack.IsSundryExpenseTargets.CopyFrom(baseFillown.IsSundryExpenseTargets);
                rootStack.Memo.Value = baseFillown.Memo.Value;
                // 条件設定リンクで選択された代価表に置き換える場合には、選択項目と単価更新元を伝達する
                if (linkSource != null)
                {
                    // Notation code, name and the link source are carried over only when replacing
                    // from a condition-setting link.
                    rootStack.NotationCode.Value = baseFillown.NotationCode.Value;
                    rootStack.Name.Value = baseFillown.Name.Value;
                    rootStack.SetConditionLinkSource(linkSource);
                }
                // PDFSource is copied through a cast chosen by StackType. A type not listed here
                // leaves the root's PDFSource as resolved. A stack whose runtime type does not
                // match its StackType would throw InvalidCastException.
                switch (baseFillown.StackType.Value)
                {
                    case StackType.Classification:
                        rootStack.PDFSource = ((ClassificationStackEntity)baseFillown).PDFSource;
                        break;

                    case StackType.BasicUnitPrice:
                        rootStack.PDFSource = ((BasicUnitPriceStackEntity)baseFillown).PDFSource;
                        break;

                    case StackType.Yardstick:
                    case StackType.MachineOperation:
                    case StackType.ConstructionPackage:
                        rootStack.PDFSource = ((PriceTableStackEntity)baseFillown).PDFSource;
                        break;

                    case StackType.SpecialBasicUnitPrice:
                        rootStack.PDFSource = ((SpecialBasicUnitPriceStackEntity)baseFillown).PDFSource;
                        break;

                    case StackType.SpecialYardstick:
                        rootStack.PDFSource = ((SpecialYardstickStackEntity)baseFillown).PDFSource;
                        break;

                    case StackType.SpecialMachineOperation:
                        rootStack.PDFSource = ((SpecialMachineOperationStackEntity)baseFillown).PDFSource;
                        break;

                    case StackType.SpecialConstructionPackage:
                        rootStack.PDFSource = ((SpecialConstructionPackageStackEntity)baseFillown).PDFSource;
                        break;

                    case StackType.SundryExpense:
                    case StackType.RateDetail:
                    case StackType.Memo:
                        rootStack.PDFSource = ((SystemUnitPriceStackEntity)baseFillown).PDFSource;
                        break;

                    case StackType.Unknown:
                        rootStack.PDFSource = ((UnknownStackEntity)baseFillown).PDFSource;
                        break;
                }
            }

            // Both branches return the id that later child registration and recalculation use.
            StackIdElement replacedRootStackId;
            // Root-only replacement calls ReplaceAsSameId; the full replacement calls Replace, and
            // then child rows are added below.
            if (isRootReplaceOnly)
            {
                // 親エントリ内にある該当積上IDのエントリを置き換える
                replacedRootStackId = this.PriceTableSelectionManager.StackManager.ReplaceAsSameId(targetBaseStackEntity.StackId, rootStack);
            }
            else
            { 
                // 親エントリ内にある該当積上IDのエントリを置き換える
                replacedRootStackId = this.PriceTableSelectionManager.StackManager.Replace(targetBaseStackEntity.StackId, rootStack);
            }

            // 積上の構成を更新する
            // 置き換えた代価表が条件指定済み代価表のときのみ、条件指定済み代価表明細と置き換える
            // 代価名称や条件指定の内容を変更しただけのときは、子の置き換えを行わない
            if (isRootReplaceOnly == false && selectedPriceTable.ConditionManager.IsConditionCommitted.Value)
            {
                // Children are re-added only for a full replacement with committed conditions.
                // Renaming or condition edits alone leave existing children untouched.
                foreach (var item in this.PriceTableSelectionManager.GetPriceTableChildrenNodes(priceTableNode.Stack.StackId))
                {
                    // Children attach under the id returned by the replace call.
                    this.RegistNode(replacedRootStackId, inheritItem, item);
                }
            }

            // The apply delegate resolves the parent at execution time from rootStack's id, then
            // recalculates from the new root upward.
            UndoRedo.AddUndo(
                () =>
                {
                    var parentStackId = PriceTableSelectionManager.Construction.StackNodes.GetStackNode(rootStack.StackId).ParentStackId;
                    UpdateConstruction(rootStack, parentStackId);
                },
                () => { }
                );

            // The returned id is the replaced root's id, which may differ from the target's id.
            return replacedRootStackId;
        }

        /// <summary>
        /// 細手間代価表に置き換えた積上書に差し替える
        /// </summary>
        /// <returns>置き換えた積上ID</returns>
        public StackIdElement ReplaceSaisetteiDocument()
        {
            // Without a selected price table, null is returned before any change.
            var priceTableNode = this.PriceTableSelectionManager.GetTopNode();
            if (priceTableNode == null) return null;

            // The top node must be a PriceTablePriceTableSelectionEntity, otherwise
            // InvalidCastException is thrown.
            var selectedPriceTable = (priceTableNode.Stack as PriceTablePriceTableSelectionEntity) ?? throw new InvalidCastException("代価表明細にキャスト不可");

            // 置き換え対象の積上書を保持
            var StackGetPriceTableStack = PriceTableSelectionManager.Construction.StackNodes.GetStack(PriceTableSelectionManager.Construction.RpSelectedStackId.Value) as PriceTableStackEntity;
            // The currently selected row must itself be a price table, otherwise the replacement
            // is refused.
            if (StackGetPriceTableStack == null) throw new Exception("選択行が代価表ではありません");

            // A parent is required because the revert recalculation at 371 starts from it. A
            // root-level row throws.
            var selectedPriceTableParent = PriceTableSelectionManager.Construction.StackNodes.GetParentStack(StackGetPriceTableStack.StackId) ?? throw new Exception();

            // These two calls run before resolving, so their effects are in place when the root is
            // built.
            DocumentRegistrationUtility.CopySundryExpenseFlags(StackGetPriceTableStack, selectedPriceTable);
            DocumentRegistrationUtility.RemoveSundryExpenseKindSelection(this.PriceTableSelectionManager.Construction, StackGetPriceTableStack);

            // 数量を伝搬するエントリを作成
            var inheritationRootStack = new RegistrationInheritence(RegistrationInheritationReason.Replace, StackGetPriceTableStack, PriceTableSelectionManager.StackManager, false);

            // 単価積上伝達エントリを設定
            var rootStack = selectedPriceTable.ResolveAsDocumentOfPriceTableRoot(inheritationRootStack, StackGetPriceTableStack.SourceQuantity.Value);

            // Unlike ReplaceDocument, every display field including NotationCode and PDFSource is
            // always copied from the old row.
            rootStack.NotationCode.Value = StackGetPriceTableStack.NotationCode.Value;
            rootStack.DisplaySubCode.Value = StackGetPriceTableStack.DisplaySubCode.Value;
            rootStack.Summary.Value = StackGetPriceTableStack.Summary.Value;
            rootStack.IsSundryExpenseTargets.CopyFrom(StackGetPriceTableStack.IsSundryExpenseTargets);
            rootStack.Memo.Value = StackGetPriceTableStack.Memo.Value;
            rootStack.PDFSource = StackGetPriceTableStack.PDFSource;

            // The id is assigned only by the Replace call at 377.
            StackIdElement replacedRootStackId = null;
            // This entry is recorded before Replace and captures the old stack and its parent, so
            // reverting recalculates the restored original row.
            UndoRedo.AddUndo(
                () => { },
                () => 
                {
                    // Recalculation starts at the old row and aggregates upward from its parent.
                    UpdateConstruction(StackGetPriceTableStack, selectedPriceTableParent.StackId);
                }
            );

            // 親エントリ内にある該当積上IDのエントリを置き換える
            replacedRootStackId = this.PriceTableSelectionManager.StackManager.Replace(StackGetPriceTableStack.StackId, rootStack);

            // Child rows follow only when the selected table's conditions are committed.
            if (selectedPriceTable.ConditionManager.IsConditionCommitted.Value)
            {
                foreach (var item in this.PriceTableSelectionManager.GetPriceTableChildrenNodes(priceTableNode.Stack.StackId))
                {
                    // Children attach under the new root and share its inheritance context.
                    RegistNode(replacedRootStackId, inheritationRootStack, item);
                }
            }

            // On apply, the new node is looked up, its totals are refreshed, and then the
            // selection moves to it.
            UndoRedo.AddUndo(() =>
            {
                // The node is read when the delegate runs, so its current parent is used.
                var replacedNode = PriceTableSelectionManager.Construction.StackNodes.GetStackNode(replacedRootStackId);
                UpdateConstruction((PriceTableStackEntity)replacedNode.Stack, replacedNode.ParentStackId);

                (PriceTableSelectionManager.Construction.RpSelectedStackId.Value) = replacedRootStackId ?? throw new Exception();
                // When the new root is linked by condition, the link settings are replaced through
                // a fresh ConditionLinkManager on the same StackManager.
                if (rootStack.IsConditionLink() == true)
                {
                    ConditionLinkManager conditionLinkManager = new ConditionLinkManager(PriceTableSelectionManager.StackManager);
                    conditionLinkManager.ReplaceConditionLinkSetting(rootStack);
                }
            },
            () => { }
            );

            return replacedRootStackId;
        }

        /// <summary>
        /// 子供代価表積上登録
        /// </summary>
        /// <param name="parentStackId">親積上ID</param>
        /// <param name="inheritItem">継承エントリ</param>
        /// <param name="current">対象代価表ノードエントリ</param>
        /// <param name="isFloatStack">フロート積上時に真</param>
        private void RegistNode(StackIdElement parentStackId, RegistrationInheritence inheritItem, PriceTableDetailNodeEntity current, bool isFloatStack = false)
        {
            // Every child node must hold a BasePriceTableSelectionEntity, otherwise a plain
            // Exception is thrown.
            var selected = (current.Stack as BasePriceTableSelectionEntity) ?? throw new Exception();
            // A hidden row is skipped along with its entire subtree.
            if (selected.IsHidden.Value) return;

            var stackManager = this.PriceTableSelectionManager.StackManager;

            // A nested price table is added and then recurses into its own children, but only if
            // its conditions are committed.
            if (selected is PriceTablePriceTableSelectionEntity priceTableSelected)
            {
                // 単価積上伝達エントリを設定
                var baseStack = priceTableSelected.ResolveAsDocument(inheritItem);

                // isFloatStack keeps every level in the same tree as the root.
                if (isFloatStack)
                {
                    // フロート積上
                    stackManager.AddPDFFloatedStackNodes(parentStackId, baseStack);
                }
                else
                {
                    stackManager.Add(parentStackId, baseStack);
                }

                // Each nested table's own commit state decides whether its children are copied,
                // independent of its parent's.
                if (priceTableSelected.ConditionManager.IsConditionCommitted.Value)
                {
                    foreach (var item in this.PriceTableSelectionManager.GetPriceTableChildrenNodes(priceTableSelected.StackId))
                    {
                        this.RegistNode(baseStack.StackId, inheritItem, item, isFloatStack);
                    }
                }
            }
            else
            {
                // A construction-package detail row is added, and then only its first child is
                // followed.
                if (selected is ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity materialPriceTableSelected)
                {
                    var baseMaterial = materialPriceTableSelected.ResolveAsDocument(inheritItem);
                    if (isFloatStack)
                    {
                        // フロート積上
                        stackManager.AddPDFFloatedStackNodes(parentStackId, baseMaterial);
                    }
                    else
                    {
                        stackManager.Add(parentStackId, baseMaterial);
                    }

                    // FirstOrDefault means extra children of this row are ignored. When there are
                    // none, the recursion stops.
                    var child = this.PriceTableSelectionManager.GetPriceTableChildrenNodes(materialPriceTableSelected.StackId).FirstOrDefault();
                    if (child != null)
                    {
                        RegistNode(baseMaterial.StackId, inheritItem, child, isFloatStack);
                        // This return leaves the method, which would end here in any case.
                        return;
                    }
                }
                else
                {
                    // Any other row type is added as a leaf, with no recursion.
                    var otherStack = selected.ResolveAsDocument(inheritItem);
                    if(isFloatStack)
                    {
                        stackManager.AddPDFFloatedStackNodes(parentStackId, otherStack);
                        // The early return prevents a second insertion into the main tree.
                        return;
                    }
                    stackManager.Add(parentStackId, otherStack);
                }
            }
        }

        /// <summary>
        /// 積上の構成を更新
        /// </summary>
        /// <param name="rootStack">表積上エントリ</param>
        /// <param name="parentStackId">積上ID</param>
        private void UpdateConstruction(BaseStackEntity rootStack, StackIdElement parentStackId)
        {
            // Order matters. Lower amounts and aggregates are computed under the root first, then
            // totals are rolled up from the parent, and only then are errors evaluated on the
            // settled values.
            var stackManager = this.PriceTableSelectionManager.StackManager;
            // 積上金額∨小計の下位集計
            stackManager.CalculateLower(rootStack.StackId);
            // 単価∨数量の下位集計
            stackManager.AggregateLower(rootStack.StackId);

            // 積上金額∨小計の上位集計
            stackManager.CalculateUpper(parentStackId);

            // 特定明細の誤差チェック
            if (OriginalPriceTableExtension.IsOriginalPriceTable(rootStack.StackType.Value))
            {
                // Lower-level error checks run only for original price tables. Upper error checks
                // at 500 run for every root.
                stackManager.EvaluateLowerErrors(rootStack);
            }

            // 登録が成される積上すべてに対して論理エラーをチェックする
            stackManager.EvaluateUpperErrors(rootStack.StackId);

            // 代価表の場合は最新更新アイコンの表示を更新する
            if (rootStack is PriceTableStackEntity rootPriceTableStack)
            {
                // The latest-update icon is shown when the utility reports the table as updatable.
                // The id list it returns through out is not used here.
                rootPriceTableStack.IsVisibleLatestUpdateIcon.Value = DocumentRegistrationUtility.IsUpdateLatestStack(rootPriceTableStack, out List<BaseStackEntity> ids);
            }
        }
    }
}
