/*
 * Fills a price-table condition tree automatically, one level at a time, starting from a given
 * parent. At each level a caller-supplied getNext picks one child and the source that should fill
 * it. SelectConditionItem then selects that child and sets its selection, input or reference
 * value, and the walk recurses into that child only while filling succeeds. The walk ends when a
 * node has no children, nothing is picked or a fill fails; the manager's Level0ConditionHasError
 * on the parent at that depth is then returned. The inheritance variants take a source and a
 * target manager but write only into the target, and GetMaterial is a ready-made material lookup
 * for the reference case.
 */
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.MaterialSelections;
using Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.DaikaHyouSentaku.Model.Conditions
{
    public static class ConditionUtility
    {
        /// <summary>
        /// Puts the condition back to an unselected state: empty text value, no error message, no
        /// material, IsSelected false and the selection factor back to Default. Only entity fields
        /// change; no ConditionManager is told about it.
        /// </summary>
        public static void ClearValue(this PriceTableConditionEntity condition)
        {
            condition.ConditionItemValue.Value = String.Empty;
            condition.InputValueErrorMassage = null;
            condition.SelectedMaterial = null;
            condition.IsSelected.Value = false;
            condition.ConditionSelectionFactor.Value = PriceTableConditionSelectionFactorType.Default;
        }

        /// <summary>
        /// All seven fields must match under their == operators; strings compare by content. A null
        /// material or value throws NullReferenceException on the first field read.
        /// </summary>
        public static Boolean IsEqual(this SelectedMaterialEntity material, SelectedMaterialEntity value)
        {
            // 材料の外観的なデータが一致するかどうかのみを比較する。
            // 完璧に比較するにはPriceTableConditionMaterialSelectionExtensionEntityまで必要だが、あまり意味はない。
            if (material.BasicUnitPriceCode == value.BasicUnitPriceCode &&
                material.BasicUnitPriceDisplayCode == value.BasicUnitPriceDisplayCode &&
                material.BasicUnitPriceName == value.BasicUnitPriceName &&
                material.BasicUnitPriceStandardName == value.BasicUnitPriceStandardName &&
                material.Quantity == value.Quantity &&
                material.Unit == value.Unit &&
                material.UnitPrice == value.UnitPrice)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Each call descends at most one child, so recursion depth equals the depth of the chosen
        /// path. Example: parent A has children B1 and B2, and getNext returns (s, B2). If B2 fills
        /// without error, the call recurses with B2 as parent, and a childless B2 yields
        /// Level0ConditionHasError(B2). If filling B2 fails, the result is
        /// Level0ConditionHasError(A), checked on the parent rather than the failed child.
        /// </summary>
        public static Boolean RecursiveSelectConditions(
            IEnumerable<PriceTableConditionSource> sources,
            PriceTableConditionEntity parent,
            ConditionManager conditionManager,
            Func<IEnumerable<PriceTableConditionSource>, IEnumerable<PriceTableConditionEntity>, (PriceTableConditionSource source, PriceTableConditionEntity target)> getNext,
            Func<PriceTableConditionSource, PriceTableConditionEntity, ConditionManager, bool, SelectedMaterialEntity> getMaterial,
            bool isUseOriginalMaterial
            )
        {
            // A child must share the parent's ConditionCode and have a ParentNode equal to the
            // parent's Node. ToArray gives getNext a fixed snapshot, which matters because the
            // manager's state changes while the chosen child is filled.
            var children = conditionManager.Conditions.Where(x => x.ConditionCode.Value == parent.ConditionCode.Value && x.ParentNode.Value == parent.Node.Value).ToArray();
            if (children.Any())
            {
                // Returning null for either element of the pair stops the walk at this parent.
                var (source, target) = getNext(sources, children);

                if (source != null && target != null)
                {
                    // Recursion happens only on success; on failure control falls through to the
                    // error check on the current parent.
                    if (SelectConditionItem(source, target, conditionManager, getMaterial, isUseOriginalMaterial))
                    {
                        return RecursiveSelectConditions(sources, target, conditionManager, getNext, getMaterial, isUseOriginalMaterial);
                    }
                }
            }
            return conditionManager.Level0ConditionHasError(parent);
        }

        // RecursiveSelectConditionsと同じコードが2つある。
        // 実質的にはConditionManagerが2つの引数になっただけ。ConditionManagerManagerなどという気色の悪い物出てこない。
        public static Boolean RecursiveSelectConditionsForInheritManager(
            IEnumerable<PriceTableConditionSource> sources,
            PriceTableConditionEntity parent,
            ConditionManager sourceConditionManager,
            ConditionManager targetConditionManager,
            Func<IEnumerable<PriceTableConditionSource>, IEnumerable<PriceTableConditionEntity>, ConditionManager, ConditionManager, (PriceTableConditionSource source, PriceTableConditionEntity target)> getNext,
            Func<PriceTableConditionSource, PriceTableConditionEntity, ConditionManager, SelectedMaterialEntity> getMaterialForInheritation
            )
        {
            // Children come from the target manager only; the source manager is used only when
            // getNext picks the next pair.
            var children = targetConditionManager.Conditions.Where(x => x.ConditionCode.Value == parent.ConditionCode.Value && x.ParentNode.Value == parent.Node.Value).ToArray();
            if (children.Any())
            {
                var (source, target) = getNext(sources, children, sourceConditionManager, targetConditionManager);

                if (source != null && target != null)
                {
                    if (SelectConditionItemForInheritation(source, target, targetConditionManager, getMaterialForInheritation))
                    {
                        return RecursiveSelectConditionsForInheritManager(sources, target, sourceConditionManager, targetConditionManager, getNext, getMaterialForInheritation);
                    }
                }
            }
            return targetConditionManager.Level0ConditionHasError(parent);
        }

        /// <summary>
        /// The steps run in a fixed order: a visibility and enabled gate, SelectCondition, then a
        /// value set according to InputType. Because InputType holds one value, at most one of the
        /// three branches runs. The method returns false when the condition is hidden or disabled,
        /// or when no material is found. Otherwise it returns the inverse of HasError as it stands
        /// after the value is set.
        /// </summary>
        public static Boolean SelectConditionItem(
            PriceTableConditionSource source,
            PriceTableConditionEntity current,
            ConditionManager conditionManager,
            Func<PriceTableConditionSource, PriceTableConditionEntity, ConditionManager, bool, SelectedMaterialEntity> getMaterial,
            Boolean isUseOriginalMaterial = true
            )
        {
            // 大工などと紐づけられていて、選ばれない/不可視の時は、かえってFaslse。「紐づけられていて」と言うのは、ErrorレベルがNoだったら、Reccurenceで全て、ここでFalseが返って来る場合があるため。
            if (!current.IsVisible.Value || !current.IsEnabled.Value)
            {
                return false;
            }

            // This runs before any value is set. It passes on the source's learning flag and
            // selection factor.
            conditionManager.SelectCondition(current, source.IsAppliedLearning, source.ConditionSelectionFactor);

            if (current.InputType == ConditionInputType.Selection)
            {
                conditionManager.SetSelectionValue(current);
            }

            if (current.InputType == ConditionInputType.Input)
            {
                conditionManager.SetInputValue(current, source.TextInputValue, true);
            }

            if (current.InputType == ConditionInputType.Reference)
            {
                var material = getMaterial(source, current, conditionManager, isUseOriginalMaterial); // currentを渡す理由は過去に満たす建価表区分を探る時に必要だから。
                // When no material is found, the condition stays selected through the call above
                // but gets no reference value, and the walk stops here.
                if (material != null)
                {
                    conditionManager.SetReferenceValue(current, material);
                }
                else
                {
                    return false;
                }
            }

            // エラーチェックを行い、エラーがあるかどうか。エラーがあるならもう進まない。
            return !current.HasError;
        }

        /// <summary>
        /// Follows the same steps as SelectConditionItem, but the material delegate takes no
        /// isUseOriginalMaterial flag.
        /// </summary>
        public static Boolean SelectConditionItemForInheritation(
            PriceTableConditionSource source,
            PriceTableConditionEntity current,
            ConditionManager conditionManager,
            Func<PriceTableConditionSource, PriceTableConditionEntity, ConditionManager, SelectedMaterialEntity> getMaterialForInheritation
            )
        {
            // 大工などと紐づけられていて、選ばれない/不可視の時は、かえってFaslse。「紐づけられていて」と言うのは、ErrorレベルがNoだったら、Reccurenceで全て、ここでFalseが返って来る場合があるため。
            if (!current.IsVisible.Value || !current.IsEnabled.Value)
            {
                return false;
            }

            conditionManager.SelectCondition(current, source.IsAppliedLearning, source.ConditionSelectionFactor);

            if (current.InputType == ConditionInputType.Selection)
            {
                conditionManager.SetSelectionValue(current);
            }

            if (current.InputType == ConditionInputType.Input)
            {
                conditionManager.SetInputValue(current, source.TextInputValue, true);
            }

            if (current.InputType == ConditionInputType.Reference)
            {
                // 引数が減ったわけではない。代わりにconditionManagerを2つ使っているので、1つ分の引数が無くなっただけ。
                var material = getMaterialForInheritation(source, current, conditionManager); // currentを渡す理由は過去に満たす建価表区分を探る時に必要だから。
                if (material != null)
                {
                    conditionManager.SetReferenceValue(current, material);
                }
                else
                {
                    return false;
                }
            }

            // エラーチェックを行い、エラーがあるかどうか。エラーがあるならもう進まない。
            return !current.HasError;
        }

        /// <summary>
        /// Candidates come from the current table, plus the original-material list when requested,
        /// and are filtered by BasicUnitPriceCode equal to source.MaterialCode. Example: candidate
        /// codes [X, Y, X] with MaterialCode X give two matches, so the result is null, while [X,
        /// Y] gives one match and a new entity. A code present in both lists counts twice, so
        /// turning on isUseOriginalMaterial can turn a single match into none.
        /// </summary>
        public static SelectedMaterialEntity GetMaterial(PriceTableConditionSource source, PriceTableConditionEntity target, ConditionManager conditionManager, Boolean isUseOriginalMaterial)
        {
            List<PriceTableConditionMaterialSelectionExtensionEntity> materialSelections = new List<PriceTableConditionMaterialSelectionExtensionEntity>();
            materialSelections.AddRange(conditionManager.GetConditionMaterialSelections(target));  // 現在の建価表から検索

            if (isUseOriginalMaterial)
            {
                materialSelections.AddRange(conditionManager.GetConditionOriginalMaterialSelections(target)); // 設計労務単価の参照から検索
            }

            // ms is a deferred query over the finished list, so Count and First each scan it again
            // and see the same contents.
            var ms = materialSelections.Where(x => x.BasicUnitPriceCode == source.MaterialCode);

            // 2つ以上ヒットしたら、見つからなかった事にする。
            if (ms.Count() == 1)
            {
                return new SelectedMaterialEntity(ms.First(), source);
            }
            return null;
        }
    }
}
