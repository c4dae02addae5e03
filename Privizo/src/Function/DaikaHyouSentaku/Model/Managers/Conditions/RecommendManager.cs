/*
 * Walks the top-level conditions of a price-table item in display order and fills each one's
 * option tree automatically, returning the condition where the walk stopped. For each tree, the
 * path implied by recommended leaves is used only when exactly one such path remains and every
 * recommended branch lies on it. Otherwise recommended branches are used when their paths share a
 * prefix, and otherwise only options that are the sole visible, enabled child are selected. All
 * reads and writes go through the shared ConditionManager, and ResolveConditionChange(true) is
 * called again after each filled tree so later checks see the new state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.MaterialSelections;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions {
    public class RecommendManager {
        public RecommendManager(ConditionManager conditionManager) {
            // Every query and selection in this class goes through this manager, so it must be
            // present.
            ConditionManager = conditionManager ?? throw new ArgumentNullException();
        }

        private ConditionManager ConditionManager { get; set; }

        /// <summary>
        /// Returns the first visible, enabled condition at or after the upper one that reports no
        /// error, or the condition whose tree could not be filled, or the last one resolved when
        /// the final condition is skipped, or the last top-level condition when the loop ends.
        /// </summary>
        public PriceTableConditionEntity ApplyRecommend(PriceTableConditionEntity selectedUpperCondition, PriceTableConditionEntity selectedLowerCondition, PriceTableRecommendLearningType recommendLearningType) {
            //UpperCondition未選択時は推奨条件を出さない
            if (selectedUpperCondition == null)
                return null;

            // Called before the loop and after each filled tree, so every flag read below follows
            // the last round of selections.
            ConditionManager.ResolveConditionChange(true);
            PriceTableConditionEntity lastValidCondition = null;
            // Snapshot taken once; the last element is used to tell when a skipped condition ends
            // the walk.
            var assert = ConditionManager.GetLevel0Conditions().ToArray();
            foreach (var con in assert) {
                if (!con.IsVisible.Value || !con.IsEnabled.Value) {
                    // Compared by ConditionCode; returns null when nothing has been filled yet.
                    if (con.ConditionCode.Value == assert.Last().ConditionCode.Value)
                        return lastValidCondition;
                    continue;
                }

                //Upper条件としてControlView側で選択された条件と同じかそのorder以下であればUpper条件向けの推奨条件を適応する
                //ならないならすでに推奨判定済み
                if (selectedUpperCondition != null && selectedUpperCondition.DisplayOrder > con.DisplayOrder)
                    continue;

                // A condition without error ends the walk at once, and later conditions are not
                // touched.
                if (!ConditionManager.Level0ConditionHasError(con))
                    return con;

                //errorがはじめのものについて起きた場合は
                //Upper再選択後にUnder推奨の場合にerrorの枝を適応するまでとする
                if (selectedUpperCondition != null && selectedUpperCondition.ConditionCode.Value == con.ConditionCode.Value && selectedLowerCondition != null) {
                    // For the upper condition with a chosen lower option, only the subtree under
                    // that option is filled, and an error on any of its ancestors stops the walk
                    // here.
                    if (HasParentsError(selectedLowerCondition))
                        return con;
                    var conditionTree1 = ConditionManager.GetConditionTree(selectedLowerCondition);
                    // On success the walk continues with the next condition; on failure this
                    // condition is returned.
                    var result1 = ResolveRecommend(conditionTree1, recommendLearningType);
                    if (result1) {
                        lastValidCondition = con;
                        ConditionManager.ResolveConditionChange(true);
                    } else
                        return con;
                    continue;
                }

                // Conditions after the upper one get their whole tree filled.
                var conditionTree = ConditionManager.GetConditionTree(con);
                var result = ResolveRecommend(conditionTree, recommendLearningType);
                if (!result)
                    return con;

                ConditionManager.ResolveConditionChange(true);
                lastValidCondition = con;
            }

            // Reached only when every condition was skipped or filled; this reads a fresh list
            // rather than the snapshot.
            return ConditionManager.GetLevel0Conditions().Last();
        }

        /// <summary>
        /// Returns true when the tree was filled and the selected conditions report no error.
        /// Example: two recommended leaves with clear routes give a count of two, so only single
        /// options are selected; one route is applied only if no recommended branch lies off it.
        /// </summary>
        private bool ResolveRecommend(IEnumerable<PriceTableConditionEntity> conditionTree, PriceTableRecommendLearningType priceTableRecommendLearningType) {
            //学習無しの推奨選択
            if (priceTableRecommendLearningType == PriceTableRecommendLearningType.NotUseRecommend)
                return SelectOnlyConditions(conditionTree.FirstOrDefault());

            //LearningToolで設定された推奨条件を取得する
            var conditions = GetRecommendedLeafConditions(conditionTree);

            //リーフである推奨選択を使用して推奨する処理
            //リーフにより推奨される枝を推奨する
            var applyRecommendTree = new List<IEnumerable<PriceTableConditionEntity>>();
            foreach (var condition in conditions) {
                // Null when a node on the way up has another selected sibling, so leaves under an
                // option other than the chosen one are dropped.
                var route = GetRoutes(conditionTree, condition);
                if (route != null)
                    applyRecommendTree.Add(route);
            }

            // Leaves disagree on the path, so recommendations are not applied.
            if (applyRecommendTree.Count() > 1)
                return SelectOnlyConditions(conditionTree.FirstOrDefault());

            // No usable leaf route, so recommended branches decide instead.
            if (applyRecommendTree.Count() == 0)
                return ResolveRecommendOnlyBranch(conditionTree);
            // Exactly one route remains at this point, ordered root first.
            var longestBranch = applyRecommendTree.First();

            var branchConditions = GetRecommendedBranchConditions(conditionTree);
            //リーフと枝が別の枝を推奨している場合不完全であるためOnly推奨
            foreach (var branch in branchConditions) {
                // Nodes are matched by Node value; a recommended branch missing from the leaf's
                // route means the two disagree.
                if (longestBranch.FirstOrDefault(x => x.Node.Value == branch.Node.Value) == null)
                    return SelectOnlyConditions(conditionTree.FirstOrDefault());
            }

            // Stops at the first selection that fails or leaves an error, and the partial
            // selections stay in place.
            foreach (var recommendCondition in longestBranch) {
                var selectResult = SelectCondition(recommendCondition, SelectionFactorType.Recomenndation);
                if (!selectResult)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Picks the longest route among recommended branches, provided all routes agree node by
        /// node over their common length, then continues with single options below its end.
        /// </summary>
        private bool ResolveRecommendOnlyBranch(IEnumerable<PriceTableConditionEntity> conditionTree) {
            //リーフが存在しない場合Branch推奨
            var branchConditions = GetRecommendedBranchConditions(conditionTree);
            // Without recommended branches the tree falls back to single-option selection from its
            // root.
            if (!branchConditions.Any())
                return SelectOnlyConditions(conditionTree.FirstOrDefault());

            //すべてのBranch内で最長ルートが大きいもの左右がちがえばOnlyにする
            IEnumerable<PriceTableConditionEntity> longestRouteBranch = null;
            // Example: routes [r,a,b] and [r,a,b,c] agree on three nodes, so the longer one is
            // kept; a route [r,x] differs at index 1 and makes the whole tree fall back to single
            // options.
            foreach (var branch in branchConditions) {
                var routes = GetRoutes(conditionTree, branch);
                if (routes == null)
                    continue;
                if (longestRouteBranch == null) {
                    longestRouteBranch = routes;
                    continue;
                }

                var count1 = longestRouteBranch.Count();
                var count2 = routes.Count();
                for (var i = 0; i < count1; ++i) {
                    // Only the shared prefix is compared; a shorter route can still agree.
                    if (i > count2 - 1)
                        break;

                    //Conditionが左右で異なる科を検証
                    if (longestRouteBranch.ElementAt(i).Node.Value != routes.ElementAt(i).Node.Value)
                        return SelectOnlyConditions(conditionTree.FirstOrDefault());
                }

                // On equal length the later route replaces the current one.
                if (count2 >= count1)
                    longestRouteBranch = routes;
            }

            // When every route was null nothing is selected here, and the call below receives null
            // and returns false.
            foreach (var recommendCondition in longestRouteBranch ?? Enumerable.Empty<PriceTableConditionEntity>()) {
                var selectResult = SelectCondition(recommendCondition, SelectionFactorType.Recomenndation);
                if (!selectResult)
                    return false;
            }
            //最後の条件はOnly推奨とする
            return SelectOnlyConditions(longestRouteBranch?.LastOrDefault());
        }

        /// <summary>
        /// Descends from the given node while exactly one visible, enabled child exists, selecting
        /// each as an Only choice; false on null, hidden or disabled input, or when a level offers
        /// zero or several options.
        /// </summary>
        private bool SelectOnlyConditions(PriceTableConditionEntity evaluationRoot) {
            //エラーしている条件はOnlyにしない
            if (evaluationRoot == null ||
                !evaluationRoot.IsVisible.Value ||
                !evaluationRoot.IsEnabled.Value)
                return false;

            //IsSelection) && !evaluationRoot.HasChildの枝であればActionもしくはErrorのtargetなのでfalse
            if (!evaluationRoot.HasChild)
                return !evaluationRoot.HasError;

            // Children are looked up within this subtree by matching ParentNode to the parent's
            // Node.
            var conditionTree = ConditionManager.GetConditionTree(evaluationRoot);

            bool RecursiveSelectLowerOnlyCondition(PriceTableConditionEntity parent) {
                var onlySelectionCondition = conditionTree
                    .Where(x => x.ParentNode.Value == parent.Node.Value && x.IsVisible.Value && x.IsEnabled.Value)
                    .ToArray();
                // Zero or several candidates stop the descent with false, which makes the caller
                // stop at this condition.
                if (onlySelectionCondition.Count() != 1)
                    return false;

                var onlyCondition = onlySelectionCondition.First();
                var selectResult = SelectCondition(onlyCondition, SelectionFactorType.Only);

                // Descent continues only below a successful selection that has children.
                if (selectResult && onlyCondition.HasChild)
                    return RecursiveSelectLowerOnlyCondition(onlyCondition);
                return selectResult;
            }

            return RecursiveSelectLowerOnlyCondition(evaluationRoot);
        }

        private static IEnumerable<PriceTableConditionEntity> GetRecommendedLeafConditions(IEnumerable<PriceTableConditionEntity> conditionTree) {
            // Recommended, visible, enabled nodes without children; materialized so repeated
            // enumeration does not query again.
            return conditionTree.Where(x => !x.HasChild && x.IsVisible.Value && x.IsEnabled.Value && x.Recommend.Value).ToArray();
        }

        private static IEnumerable<PriceTableConditionEntity> GetRecommendedBranchConditions(IEnumerable<PriceTableConditionEntity> conditionTree) {
            //Commonは推奨対象ではないので除外する
            var rootNode = conditionTree.First().Node.Value;
            return conditionTree.Where(x => x.HasChild && x.IsVisible.Value && x.IsEnabled.Value && x.Recommend.Value && x.Node.Value != rootNode).ToArray();
        }

        /// <param name="conditionTree">ツリー</param>
        /// <param name="leafCondition">分岐の末端となる条件</param>
        /// <returns>ブランチに存在する条件。leafConditionがない場合にnull</returns>
        private static IEnumerable<PriceTableConditionEntity> GetRoutes(IEnumerable<PriceTableConditionEntity> conditionTree, PriceTableConditionEntity leafCondition) {
            // Collects the path from the given condition up to the tree's first element by
            // following ParentNode, and returns it root first.
            var routes = new List<PriceTableConditionEntity>();

            var root = conditionTree.First();
            var condition = leafCondition;
            do {
                var brotherOrSisterSelectedCondition =
                    conditionTree.Count(
                        x =>
                            x.ParentNode.Value == condition.ParentNode.Value &&
                            x.IsSelected.Value &&
                            x.Node.Value != condition.Node.Value);

                // Any other selected node under the same parent means this path conflicts with a
                // choice already made.
                if (brotherOrSisterSelectedCondition > 0)
                    return null;

                routes.Add(condition);
                // Reaching the tree's first element ends the walk and includes it.
                if (root.Node.Value == condition.Node.Value)
                    return routes.AsEnumerable().Reverse().ToArray();

                // Throws if the parent is not in the tree; when this ancestor's ParentNode is 0
                // the loop ends without adding it.
                condition = conditionTree.First(x => x.Node.Value == condition.ParentNode.Value);
            } while (condition.ParentNode.Value != 0);

            return routes.AsEnumerable().Reverse().ToArray();
        }

        /// <summary>条件自動設定用テンプレートの条件値設定ロジック</summary>
        /// <param name="target">対象の条件</param>
        /// <param name="selectionFactorType">設定される条件と同じ選択肢の時に９箇所と１箇所設定値が違うのでその判定向けの変数</param>
        /// <returns>選択肢があった場合はtrueを返却</returns>
        private bool SelectCondition(PriceTableConditionEntity target, SelectionFactorType selectionFactorType) {
            // A node with ParentNode 0 is treated as success without being changed.
            if (target.ParentNode.Value == 0)
                return true;

            // An already selected option is kept, and the result only reports its error state.
            if (target.IsSelected.Value)
                return !target.HasError;

            // Looked up before the guards below so the reference actions can capture it.
            SelectedMaterialEntity material = null;
            if (IsReference(target))
                material = GetRecommendMaterial(target);

            //前提条件>>処理がSelectionInputで同じだが、それぞれExceptionが違うので共通化不可
            if (IsInputValue(target))
                throw new Exception("推奨判定時点ですでに条件に入力値が設定されている");
            // An unselected condition that already carries an input value or material throws
            // instead of being overwritten.
            if (HasMaterial(target))
                throw new Exception("推奨判定時点ですでに条件に材料が設定されている");

            (PriceTableConditionSelectionFactorType factorType, Predicate<PriceTableConditionEntity> action) action;
            // Each case pairs the factor type recorded on selection with the action that writes
            // the value; the action's result becomes this method's result.
            switch (selectionFactorType) {
                case SelectionFactorType.Recomenndation:
                    if (IsSelection(target)) {
                        action = (PriceTableConditionSelectionFactorType.Recommendation, condition => {
                            ConditionManager.SetSelectionValue(condition);
                            return true;
                        });
                        break;
                    }

                    if (IsInput(target) && HasDefaultInputValue(target)) {
                        action = (PriceTableConditionSelectionFactorType.Recommendation, condition => {
                            ConditionManager.SetInputValue(condition, condition.DefaultInputValue.Value, true);
                            return true;
                        });
                        break;
                    }

                    if (IsInput(target)) {
                        // No default exists, so the condition is selected but SetNothing makes the
                        // result false and the walk stops here.
                        action = (PriceTableConditionSelectionFactorType.OnlyDefaultValue, SetNothing);
                        break;
                    }

                    if (IsReference(target) && material != null) {
                        action = (PriceTableConditionSelectionFactorType.Recommendation, condition => {
                            ConditionManager.SetReferenceValue(condition, material ?? throw new Exception());
                            return true;
                        });
                        break;
                    }

                    if (IsReference(target)) {
                        action = (PriceTableConditionSelectionFactorType.OnlyDefaultValue, SetNothing);
                        break;
                    }

                    // Input types other than Selection, Input and Reference are not handled.
                    throw new NotSupportedException();
                case SelectionFactorType.Only:
                    if (IsSelection(target)) {
                        action = (PriceTableConditionSelectionFactorType.Only, condition => {
                            ConditionManager.SetSelectionValue(condition);
                            return true;
                        });
                        break;
                    }

                    if (IsInput(target) && HasDefaultInputValue(target)) {
                        action = (PriceTableConditionSelectionFactorType.Only, condition => {
                            ConditionManager.SetInputValue(condition, condition.DefaultInputValue.Value, true);
                            return true;
                        });
                        break;
                    }

                    if (IsInput(target)) {
                        // Records Recommendation here, while the matching case above records
                        // OnlyDefaultValue.
                        action = (PriceTableConditionSelectionFactorType.Recommendation, SetNothing);
                        break;
                    }

                    if (IsReference(target) && material != null) {
                        action = (PriceTableConditionSelectionFactorType.Only, condition => {
                            ConditionManager.SetReferenceValue(condition, material ?? throw new Exception());
                            return true;
                        });
                        break;
                    }

                    if (IsReference(target)) {
                        action = (PriceTableConditionSelectionFactorType.Recommendation, SetNothing);
                        break;
                    }

                    throw new NotSupportedException();
                default:
                    throw new NotSupportedException();
            }

            // The condition is selected first and its value written afterwards, so the action sees
            // a selected condition.
            ConditionManager.SelectCondition(target, false, action.factorType);
            // The error state is read after the action, so a value that puts the condition in
            // error yields false.
            return action.action(target) && !target.HasError;
        }

        private SelectedMaterialEntity GetRecommendMaterial(PriceTableConditionEntity target) {
            // Exactly one recommended material matching the price table, condition and item codes
            // is required; none or several give null.
            var selectedMaterial = ConditionManager.MaterialSelections.Where(x => x.PriceTableCode == target.PriceTableCode.Value && x.ConditionCode == target.ConditionCode.Value && x.ConditionItemCode == target.ConditionItemCode.Value && x.Recommend.Value).ToArray();

            if (selectedMaterial.Count() != 1)
                return null;
            var select = selectedMaterial.First();
            var material = ConditionManager.GetConditionMaterialSelection(select);
            // Materials priced as estimated unit prices are never set automatically.
            if (material == null || material.UnitPriceType == UnitPriceType.EstimatedUnitPrice)
                return null;
            return new SelectedMaterialEntity(material);
        }

        /// <summary>
        /// True when the given condition or any ancestor within the same ConditionCode has an
        /// error; nodes with Node 1 or less are not checked.
        /// </summary>
        private bool HasParentsError(PriceTableConditionEntity target) {
            var list = new List<PriceTableConditionEntity>();

            void AddList(PriceTableConditionEntity condition) {
                if (condition == null || condition.Node.Value <= 1)
                    return;
                list.Add(condition);
                // Parents are searched in all conditions, matched by ConditionCode and ParentNode;
                // a missing parent ends the chain.
                var parent = ConditionManager.Conditions.FirstOrDefault(x => x.ConditionCode.Value == condition.ConditionCode.Value && x.Node.Value == condition.ParentNode.Value);
                AddList(parent);
            }

            AddList(target);
            return list.Any(x => x.HasError);
        }

        private static bool IsSelection(PriceTableConditionEntity condition) {
            return condition.InputType == ConditionInputType.Selection;
        }

        private static bool IsInput(PriceTableConditionEntity condition) {
            return condition.InputType == ConditionInputType.Input;
        }

        private static bool IsReference(PriceTableConditionEntity condition) {
            return condition.InputType == ConditionInputType.Reference;
        }

        private static bool IsInputValue(PriceTableConditionEntity condition) {
            // A condition counts as having a value when its item value is non-empty.
            return !string.IsNullOrEmpty(condition.ConditionItemValue.Value);
        }

        private static bool HasDefaultInputValue(PriceTableConditionEntity condition) {
            return !string.IsNullOrEmpty(condition.DefaultInputValue.Value);
        }

        private static bool HasMaterial(PriceTableConditionEntity condition) {
            return condition.SelectedMaterial != null;
        }

        /// <summary>SelectedMaterial, SelectedValue設定しない時のやつ</summary>
        private bool SetNothing(PriceTableConditionEntity h) {
            // Always false, so conditions given this action are selected but reported as failed.
            return false;
        }

        /// <summary>
        /// Chooses which branch of SelectCondition applies: recommendation paths or single-option
        /// descent.
        /// </summary>
        private enum SelectionFactorType {
            /// <summary>推奨時に使用する</summary>
            Recomenndation,

            /// <summary>1選択肢時</summary>
            Only,
        }
    }
}
