/*
 * Copies the conditions chosen on a parent price table onto the target table's ConditionManager.
 * DeployConditions finds the parent header through the selection manager using the target's
 * StackId. It keeps the parent's ConditionDeployments aimed at this table's code and stack type.
 * For each level-0 condition with matching sources, it deselects that condition and then hands the
 * sources to ConditionUtility.RecursiveSelectConditions with GetNext as the matcher.
 * isUseOriginalMaterial is passed through unchanged.
 */
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.MaterialSelections;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions
{
    public class DeploymentManager
    {
        private ConditionManager TargetConditionManager { get; }
        private PriceTablePriceTableSelectionEntity PriceTable { get; }

        public DeploymentManager(ConditionManager targetConditionManager)
        {
            this.TargetConditionManager = targetConditionManager ?? throw new ArgumentNullException();
            // Cached from the target manager, so it is the same table whose StackId locates the
            // parent.
            this.PriceTable = this.TargetConditionManager.PriceTable;
        }

        /// <summary>
        /// 親代表で選定された条件を現在の代表に展開する
        /// </summary>
        /// <param name="isUseOriginalMaterial">素材を独自採用するか</param>
        public void DeployConditions(bool isUseOriginalMaterial)
        {
            //親代表の条件管理マネージャを取得
            var conditionManager = this.PriceTable.PriceTableSelectionManager?.GetParentPriceTableAsHeader(this.TargetConditionManager.PriceTable.StackId)?.ConditionManager;
            // The null-conditional chain returns here silently when there is no selection manager,
            // no parent header, or no parent condition manager.
            if (conditionManager == null) { return; }

            //親代表から展開条件を取得
            var sources = conditionManager.ConditionDeployments.Where(x => x.TargetPriceTableCode == this.PriceTable.PriceTableCode.Value && x.TargetStackType == this.PriceTable.StackType.Value).ToArray();
            // With no deployments aimed at this table, nothing is deselected or changed.
            if (!sources.Any()) { return; }

            //代表の各0階層条件を順に展開
            foreach (var targetLevel0Item in this.TargetConditionManager.GetLevel0Conditions())
            {
                //対象の0階層条件の展開条件を取得
                var conds = sources.Where(x => x.TargetConditionCode == targetLevel0Item.ConditionCode.Value).Select(x => new PriceTableConditionSource(x)).ToArray();
                // Level-0 conditions without deployment sources keep their current selection; only
                // those with sources are cleared and reselected.
                if (conds.Any())
                {
                    //一旦階層0の対象条件を非選択（親から順に選択するため、子が選択済みだと検索で引っかかり無限ループに陥る）
                    this.TargetConditionManager.DeselectCondition(targetLevel0Item);
                    //条件を展開する
                    Model.Conditions.ConditionUtility.RecursiveSelectConditions(conds, targetLevel0Item, this.TargetConditionManager, GetNext, Model.Conditions.ConditionUtility.GetMaterial, isUseOriginalMaterial);
                }
            }
        }

        /// <summary>
        /// 展開情報と代表条件から条件・素材コードのタプルを取得
        /// </summary>
        /// <param name="sources">展開情報</param>
        /// <param name="targets">代表条件</param>
        private static (PriceTableConditionSource, PriceTableConditionEntity) GetNext(IEnumerable<PriceTableConditionSource> sources, IEnumerable<PriceTableConditionEntity> targets)
        {
            // Pairs sources and targets by condition item code. No match gives a default tuple of
            // two nulls. More than one pair makes SingleOrDefault throw. For example, one source
            // "01" against targets "01" and "02" yields the single pair for "01".
            return sources.Join(targets, s => s.ConditionItemCode, t => t.ConditionItemCode.Value, (s, t) => (s, t)).SingleOrDefault();
        }
    }
}
