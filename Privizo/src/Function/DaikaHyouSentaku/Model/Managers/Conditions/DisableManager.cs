/*
 * Recomputes the enabled and visible flags of every condition in one ConditionManager and clears
 * selections that become unavailable. ResolveConditionsDisable fetches the calculation results
 * once, then walks each level-0 tree depth-first. At each node it picks one matching result by
 * priority, sets the flags, and deselects the owning level-0 condition when the node loses a flag
 * while it is a root or selected. Children are entities with the same condition code whose
 * ParentNode equals the current Node.
 */
using Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationResults;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions
{
    public class DisableManager
    {
        private ConditionManager ConditionManager { get; set; }

        public DisableManager(ConditionManager conditionManager)
        {
            this.ConditionManager = conditionManager ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// 活性・不活性情報を解決する
        /// </summary>
        public void ResolveConditionsDisable()
        {
            // Fetched once before the walk, so every node is checked against the same result set.
            var calcResults = CalculateConditions();
            //代表の各0階層条件を順に解決していく（1階層目の解決の中で再帰的に解決していくので子条件は解決する必要がない）
            foreach (var level0Item in this.ConditionManager.GetLevel0Conditions())
            {
                RecursiveResolveDisable(calcResults, level0Item, level0Item);
            }
        }

        private IEnumerable<DisableConditionCalculationResultEntity> CalculateConditions()
        {
            return this.ConditionManager.GetDisableConditionCalculationResults();
        }

        /// <summary>
        /// Disable outranks Invisible, which outranks any other type, and among equal types the
        /// first in sequence wins. For example, [Invisible, Disable] returns the Disable entry.
        /// Null or empty input gives null.
        /// </summary>
        private DisableConditionCalculationResultEntity ResolveConditionsConflict(IEnumerable<DisableConditionCalculationResultEntity> results)
        {
            if (results == null || results.Count() == 0) { return null; }
            var fRes = results.First();
            if (results.Any(x => x.DisableCondtionType == DisableConditionType.Types.Disable))
            {
                return results.Where(x => x.DisableCondtionType == DisableConditionType.Types.Disable).First();
            }
            if (results.Any(x => x.DisableCondtionType == DisableConditionType.Types.Invisible))
            {
                return results.Where(x => x.DisableCondtionType == DisableConditionType.Types.Invisible).First();
            }
            return results.First();
        }

        /// <summary>
        /// level0Item is carried unchanged down the recursion, so any deselection always targets
        /// the root of the tree being walked.
        /// </summary>
        private void RecursiveResolveDisable(IEnumerable<DisableConditionCalculationResultEntity> calcResults, PriceTableConditionEntity level0Item, PriceTableConditionEntity current)
        {
            //親子で条件コードを同じに設定されているケースで、 子の条件が見つかったらその子条件を採用する
            var conds = string.IsNullOrEmpty(current.ConditionItemCode.Value)
                ? calcResults.Where(x => x.DisableConditionCode == current.ConditionCode.Value && string.IsNullOrEmpty(x.DisableConditionItemCode)).ToArray()
                : calcResults.Where(x => x.DisableConditionCode == current.ConditionCode.Value && x.DisableConditionItemCode == current.ConditionItemCode.Value).ToArray();
            // Results are matched by condition code and item code; a node with no item code
            // matches only results that also have none, treating null and empty alike.
            var calcResult = this.ResolveConditionsConflict(conds);
            // The old flags are kept, so deselection happens only when a flag changes from true to
            // false, not when a node was already disabled or hidden.
            var enabled = current.IsEnabled.Value;
            var visible = current.IsVisible.Value;
            if (calcResult != null)
            {
                // Disable clears only IsEnabled and Invisible clears only IsVisible; any other
                // type leaves both true.
                current.IsEnabled.Value = calcResult.DisableCondtionType != DisableConditionType.Types.Disable; ;
                current.IsVisible.Value = calcResult.DisableCondtionType != DisableConditionType.Types.Invisible;
            }
            else
            {
                // A node with no matching result is restored to enabled and visible.
                current.IsEnabled.Value = true;
                current.IsVisible.Value = true;
            }
            //不活性・不可視かつノードルート項目または選択中の場合は選択解除
            if (enabled && !current.IsEnabled.Value || visible && !current.IsVisible.Value)
            {
                // The whole level-0 condition is deselected, not just this node, so a selected
                // child that becomes unavailable clears its root's selection.
                if (current.ParentNode.Value == 0 || current.IsSelected.Value)
                {
                    this.ConditionManager.DeselectCondition(level0Item);
                }
            }

            //子条件を再帰的に解決
            if (current.HasChild)
            {
                // The walk continues after a deselection, so every descendant's flags are still
                // updated.
                foreach (var child in this.ConditionManager.Conditions.Where(x => x.ConditionCode.Value == current.ConditionCode.Value && x.ParentNode.Value == current.Node.Value).ToArray())
                {
                    RecursiveResolveDisable(calcResults, level0Item, child);
                }
            }
        }
    }
}
