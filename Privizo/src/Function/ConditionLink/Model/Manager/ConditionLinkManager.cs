/*
 * Manages condition links among the price-table entries in the current construction's stack nodes.
 * Manual linking in SetConditionLink runs as one undo transaction. The paste and move handlers
 * re-point links from the old entries to their copies or moved counterparts, and RemoveLink takes
 * an entry out of its group. All of these go through the private ReplaceConditionLinkSetting. It
 * finds every other entry that shares the same ConditionLinkStackId, then either inserts the
 * source's conditions into those entries or releases the whole group when fewer than two members
 * remain. AutoConditionLinkSetting groups entries by code and matching conditions: first under
 * special price tables, then optionally across the whole construction.
 */
using Privizo.Core.Entities.PDFSource;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Managers;
using Privizo.Core.UndoRedo;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Model.Notifiers;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.ConditionLink.Model.Manager
{
    public sealed class ConditionLinkManager
    {
        /// <summary>
        /// A link needs at least two members: the source plus one or more entries pointing at it. A
        /// smaller group is released instead of kept.
        /// </summary>
        private const int RequiredCountForLink = 2;
        private StackManager StackManager { get; }

        /// <summary>
        /// This is read again on every access from StackManager's current construction, so every
        /// lookup in this class sees the live node collection.
        /// </summary>
        private Core.Entities.Stack.StackNodeCollection StackNodes => StackManager.Construction.StackNodes;

        /// <summary>
        /// Every ConditionLinkManager instance creates its own notifier. Notify is raised after
        /// link changes, once per public operation.
        /// </summary>
        private ConditionLinkNotifer ConditionLinkNotifer { get; } = new ConditionLinkNotifer();

        public ConditionLinkManager(StackManager stackManager)
        {
            this.StackManager = stackManager;
        }

        /// <summary>
        /// 条件リンクを設定する。
        /// </summary>
        /// <param name="linkSouce">リンク元。</param>
        /// <param name="LinkTargetStackIdList">リンク先。</param>
        public void SetConditionLink(PriceTableStackEntity linkSouce, IEnumerable<Core.Elements.StackIdElement> LinkTargetStackIdList, IEnumerable<Core.Elements.StackIdElement> LinkOffTargetStackIdList)
        {
            // Linking targets, releasing entries and the final re-sync all happen between
            // StartTransactionMode and ExitTransactionMode, so they are recorded as one undoable
            // step.
            var transactionId = UndoRedo.StartTransactionMode();
            foreach (var id in LinkTargetStackIdList)
            {
                // An id that no longer resolves to a node, or that resolves to a stack which is
                // not a price table, is skipped. Each lookup is a linear scan of StackNodes.
                if (StackNodes.FirstOrDefault(x => x.Stack.StackId.Value == id.Value)?.Stack is PriceTableStackEntity target)
                {
                    target.SetConditionLinkSource(linkSouce);
                }
            }

            // リンク元のみで条件の組み合わせを設定していた場合を想定
            if (LinkTargetStackIdList.Any() == false) 
            {
                // With no targets, the source's own setting is released before the group re-sync
                // below.
                linkSouce.ReleaseConditionLinkSetting();
            }

            // Releases run after linking, so an id that appears in both lists ends up released.
            foreach (var id in LinkOffTargetStackIdList)
            {
                if (StackNodes.FirstOrDefault(x => x.Stack.StackId.Value == id.Value)?.Stack is PriceTableStackEntity target)
                {
                    target.ReleaseConditionLinkSetting();
                }
            }

            // Passing the source as both before and changed gathers every other entry that carries
            // its link id, inserts its conditions into them, or releases the group if it has fewer
            // than two members. Notification fires once here.
            ReplaceConditionLinkSetting(linkSouce, linkSouce, isNotification: true, isAuto: false);

            // The undo entry is tagged with the ConditionLink reason and a view built from the
            // current document view type.
            UndoRedo.ExitTransactionMode(transactionId, AddUndoStackReasonType.ConditionLink, new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value));
        }

        /// <summary>
        /// 条件リンク貼り付け。
        /// </summary>
        /// <param name="beforeNodes">元データ。</param>
        /// <param name="copiedNodes">コピーしたデータ。</param>
        public void PasteConditionLinkStack(IEnumerable<Core.Entities.Stack.StackNodeEntity> beforeNodes, IEnumerable<Core.Entities.Stack.StackNodeEntity> copiedNodes)
        {
            // Only root price tables take part. These queries are deferred, so every Count and
            // ElementAt call below enumerates them again.
            var beforePriceTables = beforeNodes
                .Select(x => x.Stack)
                .OfType<PriceTableStackEntity>()
                .Where(x => x.IsRootPriceTable.Value);

            var copiedPriceTables = copiedNodes
                .Select(x => x.Stack)
                .OfType<PriceTableStackEntity>()
                .Where(x => x.IsRootPriceTable.Value);

            // Originals and copies are paired by position, so when the counts differ there is no
            // pairing and nothing is linked.
            if (beforePriceTables.Count() != copiedPriceTables.Count())
            {
                return;
            }

            for (var i = 0; i < beforePriceTables.Count(); i++)
            {
                var beforePriceTable = beforePriceTables.ElementAt(i);
                var copiedPriceTable = copiedPriceTables.ElementAt(i);
                // Only link sources and unlinked tables are carried over. For example, a copy of
                // source S joins S's group. A copy of an unlinked table U becomes linked to U,
                // after U is updated as a source. A copy of a non-source member is left as it is.
                if (beforePriceTable.IsConditionLinkSource.Value || beforePriceTable.IsConditionLink() == false)
                {
                    beforePriceTable.UpdateConditionLinkSource();
                    copiedPriceTable.SetConditionLinkSource(beforePriceTable);
                }
            }

            ConditionLinkNotifer.Notify();
        }

        /// <summary>
        /// 条件リンク移動。
        /// </summary>
        /// <param name="beforeNodes">移動前。</param>
        /// <param name="movedNodes">移動後。</param>
        public void MoveConditionLinkStack(IEnumerable<StackNodeEntity> beforeNodes, IEnumerable<StackNodeEntity> movedNodes)
        {
            // Unlike paste, all price tables are considered here, not only root ones.
            var beforePriceTables = beforeNodes
                .Select(x => x.Stack)
                .OfType<PriceTableStackEntity>();

            var movedPriceTables = movedNodes
                .Select(x => x.Stack)
                .OfType<PriceTableStackEntity>();

            // When the counts differ, the move is treated as unmatched and links are left
            // untouched.
            if (beforePriceTables.Count() != movedPriceTables.Count())
            {
                return;
            }

            // Sources are matched by code and conditions, not by position. A source with code X
            // pairs with the first moved source that has code X and no differing conditions. A
            // source with no match is skipped.
            var beofrePriceTableLinkSources = beforePriceTables.Where(x => x.IsConditionLinkSource.Value);
            var movedPriceTableLinkSources = movedPriceTables.Where(x => x.IsConditionLinkSource.Value);
            for (var i = 0; i < beofrePriceTableLinkSources.Count(); i++)
            {
                var before = beofrePriceTableLinkSources.ElementAt(i);
                var beforeCode = GetPriceTableCode(before);
                var moved = movedPriceTableLinkSources.FirstOrDefault(x => GetPriceTableCode(x) == beforeCode && !ConditionDifferentChecker.IsDifferentConditions(before.Condition, x.Condition));

                if (moved is not null)
                {
                    // Re-syncs with moved as the group's source: members still carrying before's
                    // link id get moved's conditions or are re-pointed to it. Notification is
                    // suppressed so that it fires once after the loop.
                    ReplaceConditionLinkSetting(before, moved, isNotification: false, isAuto: false);
                }
            }

            //条件を割り当てるとき用に変更通知
            ConditionLinkNotifer.Notify();
        }

        /// <summary>
        /// 条件リンク移動。
        /// </summary>
        /// <param name="beforeNodes">移動前。</param>
        /// <param name="movedIds">移動後のID。</param>
        public void MoveConditionLinkStack(IEnumerable<StackNodeEntity> beforeNodes, IEnumerable<Core.Elements.StackIdElement> movedIds)
        {
            // The select is lazy, so each id is resolved through GetStackNode only when the
            // overload enumerates movedNodes.
            var movedNodes = movedIds.Select(StackNodes.GetStackNode);
            MoveConditionLinkStack(beforeNodes, movedNodes);
        }

        /// <summary>
        /// 条件の紐付けを再設定する。
        /// </summary>
        /// <param name="source">変更前</param>
        public void ReplaceConditionLinkSetting(PriceTableStackEntity source)
        {
            // Re-syncs the group around source, with source kept as its own representative, and
            // notifies listeners.
            ReplaceConditionLinkSetting(source, source, isNotification: true, isAuto: false);
        }

        /// <summary>
        /// 条件の紐付けを再設定する。
        /// </summary>
        /// <param name="before">変更前</param>
        private void ReplaceConditionLinkSetting(PriceTableStackEntity before, PriceTableStackEntity changed, bool isNotification, bool isAuto)
        {
            // before must not be null. changed may be null, which means before is leaving its
            // group (see RemoveLink).
            if (before == null)
            {
                throw new ArgumentNullException();
            }

            // An unlinked entry has no group, so there is nothing to update and no notification is
            // sent.
            if (before.IsConditionLink() == false)
            {
                return;
            }

            // The entry excluded from the group search is changed when it is given, otherwise
            // before.
            var selfId = changed?.StackId.Value ?? before.StackId.Value;

            // The group is every other price table whose ConditionLinkStackId equals before's.
            // ToArray fixes the group before anything in it is modified.
            var conditionLinks = StackNodes
                .Select(x => x.Stack)
                .OfType<PriceTableStackEntity>()
                .Where(x => x.StackId.Value != selfId && before.ConditionLinkStackId.Value == x.ConditionLinkStackId.Value)
                .ToArray();

            // With no new source given, the first remaining member is promoted to source and
            // dropped from the member list. If no member remains, the list is emptied.
            if (changed == null)
            {
                changed = conditionLinks.FirstOrDefault();
                if (changed != null)
                {
                    conditionLinks = conditionLinks.Where(x => x.StackId.Value != changed.StackId.Value).ToArray();
                }
                else
                {
                    conditionLinks = Array.Empty<PriceTableStackEntity>();
                }
            }

            // The count includes changed. For example, removing one entry of a linked pair
            // promotes the other, leaves zero members, gives a count of 1, and so releases the
            // promoted entry.
            var count = conditionLinks.Count() + 1;

            if (changed != null && count >= RequiredCountForLink)
            {
                //条件の差込み
                switch (changed.StackType.Value)
                {
                    case StackType.Yardstick:
                    case StackType.MachineOperation:
                    case StackType.ConstructionPackage:
                        {
                            // The using declaration disposes the selection manager when this case
                            // block ends.
                            using var manager = new PriceTableSelectionManager(StackManager);
                            // changed is updated as a link source before any member is replaced or
                            // re-pointed to it.
                            changed.UpdateConditionLinkSource();
                            for (var i = 0; i < conditionLinks.Length; i++)
                            {
                                var conditionLink = conditionLinks[i];
                                // A member whose conditions differ from changed gets its price
                                // table replaced through the selection manager, but only when
                                // changed's conditions still match before's. Otherwise the member
                                // is just pointed at changed.
                                if (ConditionDifferentChecker.IsDifferentConditions(changed.Condition, conditionLink.Condition)
                                    && !ConditionDifferentChecker.IsDifferentConditions(before.Condition, changed.Condition))
                                {
                                    manager.ReplacePriceTableByConditionLink(changed, conditionLink, isAutoLink: isAuto);
                                }
                                else
                                {
                                    conditionLink.SetConditionLinkSource(changed);
                                }
                            }

                            break;
                        }
                    default:
                        // Only the yardstick, machine-operation and construction-package types can
                        // carry links. Any other stack type throws.
                        throw new NotSupportedException();
                }
            }
            else
            {
                //紐付け解除
                changed?.ReleaseConditionLinkSetting();
                // Releases every remaining member as well as changed, so no entry is left pointing
                // at a group that was dissolved.
                foreach (var conditionLink in conditionLinks)
                {
                    conditionLink.ReleaseConditionLinkSetting();
                }
            }

            // Callers that batch several re-syncs pass false and notify once themselves.
            if (isNotification)
            {
                ConditionLinkNotifer.Notify();
            }
        }

        /// <summary>
        /// 自動での条件リンク設定。
        /// </summary>
        /// <param name="isSameConditionSetConditionLink"></param>
        public void AutoConditionLinkSetting(bool isSameConditionSetConditionLink)
        {
            // 特殊積算基準業種単位のグループ化。
            foreach (var group in StackNodes.Select(x => x.Stack).OfType<SpecialYardstickStackEntity>().Where(x => x.IsPDFSpecialPriceTable.Value).GroupBy(x => x.DisplayCode.Value))
            {
                // Collects the linkable children of every special table that shares this display
                // code, so entries under different tables with the same code can be linked
                // together.
                var stacks = new List<PriceTableStackEntity>();
                // 特殊積算基準単位のグループ化。
                foreach (var priceTableStack in group)
                {
                    // 対象の特殊積算基準に紐づくスタックを取得。
                    var childStacks = StackNodes.GetChildStacks(priceTableStack.StackId)
                        .OfType<PriceTableStackEntity>()
                        .Where(x => IsAutoConditionLinkTarget(x));
                    stacks.AddRange(childStacks);
                }

                // 特殊積算基準下に紐づく積算基準の条件リンク設定。
                SetPDFSpecialYardstickLowerConditionLink(stacks);
                stacks.Clear();
            }

            // Local functions declared here run only from the code after them: the special-table
            // loop above and the optional pass at the end.
            void SetPriceTableConditionLink(IEnumerable<PriceTableStackEntity> priceTableStacks)
            {
                SameConditionLinkSetting(priceTableStacks.Where(x => x is YardstickStackEntity), false);
                SameConditionLinkSetting(priceTableStacks.Where(x => x is MachineOperationStackEntity), false);
                SameConditionLinkSetting(priceTableStacks.Where(x => x is ConstructionPackageStackEntity), false);
            }

            /// <summary>
            /// 条件が同一の積算基準の条件リンク設定。
            /// </summary>
            /// <param name="priceTableStacks">積算基準。</param>
            /// <param name="isPDFSpecialPriceTableLowerCondition">特殊積算基準下がりの条件リンクであるか。</param>
            void SameConditionLinkSetting(IEnumerable<PriceTableStackEntity> priceTableStacks, bool isPDFSpecialPriceTableLowerCondition)
            {
                // Works on a copy. Each pass takes the first remaining entry that has conditions
                // as the source and links every entry with the same code and matching PDF
                // conditions. For example, A(code X), B(code X, same conditions) and C(code Y)
                // give A and B linked with A as source, and C then removed alone. The loop stops
                // once no remaining entry has conditions.
                var list = priceTableStacks.ToList();
                while (list.Any())
                {
                    PriceTableStackEntity linkSoucePriceTableStackEntity = null;
                    // 条件リンク元条件になるものを取得。
                    if (isPDFSpecialPriceTableLowerCondition)
                    {
                        linkSoucePriceTableStackEntity = list.FirstOrDefault(x => IsPDFSpecialPriceTableCondition(x));
                    }
                    else
                    {
                        linkSoucePriceTableStackEntity = list.FirstOrDefault(x => IsConditionLinkSourceOfConditionLinkSimpleSettingCandidate(x));
                    }
                    if (linkSoucePriceTableStackEntity is null)
                    {
                        break;
                    }

                    var currentCode = GetPriceTableCode(linkSoucePriceTableStackEntity);
                    // The candidates are drawn from the working list, which still contains the
                    // source, and the source is counted towards RequiredCountForLink.
                    var conditionLinks = list.Where(x => GetPriceTableCode(x) == currentCode && !IsDifferentConditionForAutoConditionLinkSetting(linkSoucePriceTableStackEntity, x)).ToArray();

                    if (conditionLinks.Length >= RequiredCountForLink)
                    {
                        // 条件リンクを割り当てる。
                        for (var i = 0; i < conditionLinks.Length; i++)
                        {
                            var conditionLink = conditionLinks[i];
                            conditionLink.SetConditionLinkSource(linkSoucePriceTableStackEntity);
                            // Linked entries leave the working list, so each entry joins at most
                            // one group per call.
                            list.Remove(conditionLink);
                        }
                        // 条件差込みを行う。
                        ReplaceConditionLinkSetting(linkSoucePriceTableStackEntity, linkSoucePriceTableStackEntity, isNotification: false, isAuto: true);
                    }
                    else
                    {
                        // A source without a partner is dropped so that the next pass picks a
                        // different candidate. Without this, the loop would pick it forever.
                        list.Remove(linkSoucePriceTableStackEntity);
                    }
                }
                list.Clear();
            }

            /// <summary>
            /// PDFの特殊積算基準下がり用の条件リンク設定。
            /// </summary>
            /// <param name="priceTableStacks">対象の積算基準リスト。</param>
            void SetPDFSpecialYardstickLowerConditionLink(IEnumerable<PriceTableStackEntity> priceTableStacks)
            {
                SameConditionLinkSetting(priceTableStacks.Where(x => x is YardstickStackEntity), true);
                SameConditionLinkSetting(priceTableStacks.Where(x => x is MachineOperationStackEntity), true);
                SameConditionLinkSetting(priceTableStacks.Where(x => x is ConstructionPackageStackEntity), true);
            }

            // 自動条件リンクの対象となる積算基準であるか。
            // 登録済みの基礎単価に該当するものは対象外とする。
            bool IsAutoConditionLinkTarget(PriceTableStackEntity stack)
            {
                // Only root price tables can be linked automatically.
                if (stack.IsRootPriceTable.Value == false)
                {
                    return false;
                }

                var displaySubCode = stack.DisplaySubCode?.Value;
                // An entry is excluded when a registered basic unit price has the same non-empty
                // display sub-code.
                if (!string.IsNullOrEmpty(displaySubCode) && StackManager.Construction.RegistrationBasicUnitPrices.Any(x => x.UsedRegistrationBasicUnitPrice.DisplaySubCode.Value == displaySubCode))
                {
                    return false;
                }

                // An entry is also excluded when any grid row in its PDF source matches a
                // registered basic unit price by code and serial number. A missing PDF source or
                // grid counts as not registered.
                var isRegisteredBasicUnitPrice = (stack.PDFSource as PriceTablePDFSourceEntity)?.DaikahyouEntity?.GridContentsEntity?.GridContentsCoreEntities
                    .Any(x => StackManager.Construction.RegistrationBasicUnitPrices.Any(y => y.UsedRegistrationBasicUnitPrice.DisplayCode.Value == x.NameSpaceCode && y.UsedRegistrationBasicUnitPrice.DisplaySubCode.Value == x.NameSpaceSerialNumber)) ?? false;

                return isRegisteredBasicUnitPrice == false;
            }

            // 条件が設定されている積算基準であるか。
            bool IsConditionLinkSourceOfConditionLinkSimpleSettingCandidate(PriceTableStackEntity priceTableStack)
            {
                // A null condition counts as having no conditions, so such an entry never becomes
                // a source.
                return priceTableStack.Condition?.Conditions.Any() ?? false;
            }

            // 特殊積算基準下がりの条件リンク元になり得る、条件が設定されている積算基準であるか。
            bool IsPDFSpecialPriceTableCondition(PriceTableStackEntity priceTableStack)
            {
                return priceTableStack.Condition?.Conditions.Any() ?? false;
            }

            // 自動条件リンク設定用に、PDFの条件が異なるかを判定する。
            bool IsDifferentConditionForAutoConditionLinkSetting(PriceTableStackEntity source, PriceTableStackEntity destination)
            {
                // The automatic pass compares only PDF conditions through a checker instance,
                // unlike the static IsDifferentConditions used in the move and re-sync paths.
                var checker = new ConditionDifferentChecker(source, destination);
                return checker.IsDifferentPDFConditions();
            }

            // オプションで条件が同一の場合、条件リンクを割り当てる。
            if (isSameConditionSetConditionLink)
            {
                // Runs after the special-table pass. Entries already linked there are not
                // excluded, so this pass can link them again by code across the whole
                // construction.
                var priceTableStacks = StackNodes.Select(x => x.Stack).OfType<PriceTableStackEntity>().Where(x => IsAutoConditionLinkTarget(x));
                SetPriceTableConditionLink(priceTableStacks);
            }

            ConditionLinkNotifer.Notify();
        }

        /// <summary>
        /// 積算基準のコードを取得。
        /// </summary>
        /// <param name="priceTableStack">積算基準</param>
        /// <returns></returns>
        public string GetPriceTableCode(PriceTableStackEntity priceTableStack)
        {
            // The code used for matching comes from the type-specific code property. Any other
            // price-table type yields string.Empty.
            return priceTableStack switch
            {
                YardstickStackEntity x => x.YardstickCode.Value,
                MachineOperationStackEntity y => y.MachineOperationCode.Value,
                ConstructionPackageStackEntity z => z.ConstructionPackageCode.Value,
                _ => string.Empty,
            };
        }



        /// <summary>
        /// リンクを除去する
        /// </summary>
        /// <param name="baseStack"></param>
        public void RemoveLink(Core.Interfaces.Stack.IBaseStack baseStack)
        {
            // Stacks that are not price tables have no condition link, so they are ignored.
            if (baseStack is not PriceTableStackEntity priceTableStack)
            {
                return;
            }

            // A null changed makes the re-sync promote the first remaining member to source, or
            // release that member when it is the only one left.
            ReplaceConditionLinkSetting(priceTableStack, null, isNotification: true, isAuto: false);
        }
    }
}
