/*
 * Remembers and restores the conditions a user picked for each price table, keyed by the table's
 * primary key through LearningDBUtility. On load, LoadLearnings reads the condition manager's
 * learning type. Under Learning it fetches that table's saved conditions and gives each level-0
 * condition the saved entries sharing its code. ConditionUtility.RecursiveSelectConditions then
 * uses GetNext to pair saved entries with current condition entities by node. On save, the code
 * walks the tree held by the shared PriceTableSelectionManager from its top node, writing each
 * qualifying table's mode and then either its conditions or their removal. It optimizes the store
 * once, at the end.
 */
using Privizo.Function.DaikaHyouSentaku.Model.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.DbModel;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Learnings;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.MaterialSelections;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Nodes;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions
{
    /// <summary>
    /// 単価表の条件学習管理クラス
    /// </summary>
    public class LearningManager
    {
        /// <summary>
        /// 単価表を階層管理するクラスを取得します
        /// </summary>
        public PriceTableSelectionManager PriceTableSelectionManager { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="priceTableSelectionManager">単価表を階層管理するクラス</param>
        public LearningManager(PriceTableSelectionManager priceTableSelectionManager)
        {
            // Every save walk reads the price table tree through this manager, so a null one is
            // rejected here instead of failing later in SaveLearnings.
            this.PriceTableSelectionManager = priceTableSelectionManager ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// 条件学習機能の利用方法を取得します
        /// </summary>
        /// <param name="priceTable">単価表</param>
        /// <returns>条件学習機能の利用方法</returns>
        public PriceTableLearningModeEntity GetLearningMode(PriceTablePriceTableSelectionEntity priceTable)
        {
            // This uses the same primary key that SaveLearningConditions writes under, so a loaded
            // mode always belongs to the same table it was saved for.
            return LearningDBUtility.GetPriceTableLearningMode(priceTable.GetPrimaryKey());
        }

        /// <summary>
        /// 条件学習内容を読み込みます
        /// </summary>
        /// <param name="conditionManager">単価表の条件設定を管理するクラス</param>
        public void LoadLearnings(ConditionManager conditionManager)
        {
            // Clear applies nothing and leaves the current selections as they are. Any learning
            // type other than Clear or Learning throws, so a new enum value must be handled here.
            switch (conditionManager.LearningType)
            {
                case PriceTableLearningType.Clear:
                    return;
                case PriceTableLearningType.Learning:
                    ApplyLearning(conditionManager);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// 条件学習内容を保存します
        /// </summary>
        public void SaveLearnings()
        {
            // Saving needs a root to walk from, so a missing top node throws before anything is
            // written.
            var topNode = this.PriceTableSelectionManager.GetTopNode() ?? throw new Exception();

            SaveLearningConditions(topNode);

            // Optimization runs once, after the whole tree has been written, not once per table.
            LearningDBUtility.OptimizePriceTableLearning();
        }

        /// <summary>
        /// 条件学習内容を適用します
        /// </summary>
        /// <param name="conditionManager">単価表の条件設定を管理するクラス</param>
        private void ApplyLearning(ConditionManager conditionManager)
        {
            var sources = LearningDBUtility.GetPriceTableLearningConditions(conditionManager.PriceTable.GetPrimaryKey());
            // With no saved conditions the method returns early and leaves the current selection
            // untouched.
            if (sources.Count() == 0)
            {
                return;
            }

            // Each level-0 condition receives only the saved entries whose condition code equals
            // its own, wrapped as PriceTableConditionSource. GetNext and
            // ConditionUtility.GetMaterial are passed as callbacks for the recursive selection.
            foreach (var level0Item in conditionManager.GetLevel0Conditions())
            {
                ConditionUtility.RecursiveSelectConditions(
                    sources.Where(x => x.ConditionCode == level0Item.ConditionCode.Value).Select(x => new PriceTableConditionSource(x)).ToArray(),
                    level0Item,
                    conditionManager,
                    GetNext,
                    ConditionUtility.GetMaterial,
                    true
                    );
            }
        }

        /// <summary>
        /// 現在選択済みの条件項目の次の条件項目を取得するのに使用します
        /// </summary>
        /// <param name="sources">条件学習して保存した条件のリスト</param>
        /// <param name="targets">現在選択済みの条件項目</param>
        /// <returns>次に選択状態にする条件項目</returns>
        private static (PriceTableConditionSource, PriceTableConditionEntity) GetNext(
            IEnumerable<PriceTableConditionSource> sources,
            IEnumerable<PriceTableConditionEntity> targets)
        {
            // This is an inner join of saved sources and current targets on node value. When
            // nothing matches, SingleOrDefault gives the default tuple with both parts null. If
            // two pairs match, for example two targets sharing a node, it throws.
            return sources
                .Join(
                    targets,
                    s => s.Node,
                    t => t.Node.Value,
                    (t, c) => (t, c)
                ).SingleOrDefault();
        }

        /// <summary>
        /// 条件学習内容を保存を実行します
        /// </summary>
        /// <param name="node">再帰参照する条件学習用の単価表情報構造データのツリー</param>
        private void SaveLearningConditions(PriceTableDetailNodeEntity node)
        {
            // Only visible price tables with at least one condition are written. Hidden or
            // condition-less tables are skipped, but their children are still visited below.
            if (node.Stack is PriceTablePriceTableSelectionEntity priceTable && !priceTable.IsHidden.Value && priceTable.ConditionManager.HasAnyConditions)
            {
                var simplePriceTableStack = priceTable.GetPrimaryKey();
                var conditionManager = priceTable.ConditionManager;

                LearningDBUtility.SavePriceTableLearningMode(
                    simplePriceTableStack,
                    conditionManager.LearningType,
                    conditionManager.RecommendLearningType
                );

                // Under Learning the current conditions are persisted. Otherwise, for example
                // under Clear, the stored ones are removed so a later load cannot apply stale
                // choices.
                if (conditionManager.LearningType == PriceTableLearningType.Learning)
                {
                    LearningDBUtility.SavePriceTableLearningConditions(
                        simplePriceTableStack,
                        conditionManager.ToLearningConditions()
                    );
                }
                else
                {
                    LearningDBUtility.RemovePriceTableLearningConditions(simplePriceTableStack);
                }
            }

            // The walk is depth-first, parent before children. Recursion happens whether or not
            // this node was saved.
            var childNodes = this.PriceTableSelectionManager.GetPriceTableChildrenNodes(node.Stack.StackId);
            foreach (var childNode in childNodes)
            {
                SaveLearningConditions(childNode);
            }
        }
    }
}
