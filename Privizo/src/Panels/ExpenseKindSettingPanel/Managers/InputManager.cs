/*
 * Fills in a tree of expense conditions on its own, using either the recommended choice or the
 * single choice left, and keeps each condition's visible and enabled state in step with the shared
 * calculation results. ApplyRecommend walks the root condition view models in order. Before each
 * step it recalculates and reapplies the disable rules, then resolves that root's condition tree
 * through ResolveRecommend, ResolveRecommendOnlyBranch and SelectOnlyConditions, which all end in
 * SelectCondition. It stops at the first root that still needs the user. Every selection marks the
 * calculation manager stale, so the state that later steps read depends on the recalculation
 * order.
 */
using System;
using Privizo.Entities;
using Privizo.Types;
using System.Linq;
using Privizo.Panels.ExpenseKindSettingPanel.Entities;
using System.Collections.ObjectModel;
using Privizo.Panels.ExpenseKindSettingPanel.ViewModel;
using System.Collections.Generic;
using Privizo.Panels.ExpenseKindSettingPanel.Model;
using Privizo.Panels.ExpenseKindSettingPanel.Model.CalculationResults;
using Privizo.Panels.ExpenseKindSettingPanel.Types;

namespace Privizo.Panels.ExpenseKindSettingPanel.Managers
{
    /// <summary>
    /// Keeps no selection state of its own: every choice is written into the shared condition
    /// entities and the root view models' SelectedConditions, so all callers see it at once.
    /// </summary>
    public class InputManager
    {
        /// <summary>
        /// 条件確定演算マネージャー
        /// </summary>
        private ExpenseKindConditionGrossCalculationManager ConditionGrossCalculationManager { get; }

        /// <summary>
        /// 条件のコレクション
        /// </summary>
        private IEnumerable<ExpenseKindConditionExtensionEntity> Conditions { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="conditionGrossCalculationManager">条件確定演算マネージャー</param>
        /// <param name="conditions">対象とする条件のコレクション</param>
        public InputManager(ExpenseKindConditionGrossCalculationManager conditionGrossCalculationManager, IEnumerable<ExpenseKindConditionExtensionEntity> conditions)
        {
            // The same manager instance is recalculated, marked stale and read for disable results
            // by several methods, so callers and this class share one calculation state.
            this.ConditionGrossCalculationManager = conditionGrossCalculationManager;
            // Holds the conditions of every condition code in one flat list; trees are rebuilt on
            // demand by matching ConditionCode and linking ParentNode to Node, and a ParentNode of
            // default marks a top node.
            this.Conditions = conditions;
        }

        /// <summary>
        /// 選択条件
        /// </summary>
        private enum SelectionFactorType
        {
            /// <summary>
            /// 推奨
            /// </summary>
            Recomenndation = 0,

            /// <summary>
            /// お任せ
            /// </summary>
            Only = 1,      
        }

        /// <summary>
        /// 推奨、または、お任せを適用し、次の入力選択肢VMを返す
        /// </summary>
        /// <param name="rootConditions">大条件リストの表示用VMのコレクション</param>
        /// <param name="selectedRootCondition">選択されている大条件リストの表示用VM</param>
        /// <param name="selectedLowerCondition">選択されている小条件エンティティ</param>
        /// <param name="recommendLearningType">推奨学習タイプ</param>
        /// <returns>次の入力選択肢VM</returns>
        public RootConditionListItemViewModel ApplyRecommend(
            ObservableCollection<RootConditionListItemViewModel> rootConditions,
            RootConditionListItemViewModel selectedRootCondition,
            ExpenseKindConditionExtensionEntity selectedLowerCondition,
            ExpenseKindRecommendLearningType recommendLearningType)
        {
            // Fails fast on an empty list, because the final LastOrDefault would otherwise reach
            // the generic exception with less context.
            if (rootConditions.Count() == 0)
            {
                throw new InvalidOperationException("条件リストがないのにこのメソッドを呼び出せるパターンはありません。");
            }

            // Visits roots in the collection's own order, not sorted, and skips those whose
            // DisplayOrder is below the selected root's, so roots before the user's position are
            // never changed.
            foreach (var currentRootCondition in rootConditions.Where(x => selectedRootCondition.DisplayOrder <= x.DisplayOrder))
            {
                // 最新の表示状態を計算しておく
                ConditionGrossCalculationManager.ForceCalculate(true);

                // Recalculating and reapplying the disable rules on every pass is needed because
                // the previous root's automatic choices can hide or disable this one; with stale
                // state a hidden root could be returned or resolved.
                ResolveConditionsDisable(rootConditions);
                // Hidden or disabled roots are passed over without resolving and without stopping
                // the walk.
                if (currentRootCondition.RpIsVisible.Value && currentRootCondition.RpIsEnabled.Value)
                {
                    // ボタンアクションを促す必要のある条件VMは返す。
                    if (!currentRootCondition.RpHasError.Value)
                    {
                        // The first visible, enabled root that reports no error ends the walk, so
                        // only roots that still report an error are filled in automatically.
                        return currentRootCondition;
                    }
                    // By default resolution starts at the root's own condition; it moves down only
                    // for the root the user is on.
                    var targetCondition = currentRootCondition.Condition;
                    // The lower condition applies only when this root is the one the user selected
                    // and a lower condition was actually given; later roots always start from
                    // their top.
                    if (selectedRootCondition.ConditionCode == currentRootCondition.ConditionCode &&
                        selectedLowerCondition != null)
                    {
                        // 直下条件エンティティのエラーを先に消化する
                        if (HasParentsError(selectedLowerCondition))
                        {
                            // An error on the lower condition or on one of its ancestors stops
                            // here, so that the user deals with it before anything below is filled
                            // in.
                            return currentRootCondition;
                        }

                        // ポインター移動をしてボタンアクションのない条件VMは指定下位条件から解決を始める。
                        // ex)　１：土日祝か平日か、２：日付、がある条件を「土日祝」、「無選択」の状態でユーザーが検索ボタンをクリックしたとき
                        // ex)　１：一つのみ、２－１：その地域にある×（ボタンアクション）、２－２、その他
                        // ex)　荷役条件：なし、荷役条件：分類、把握方法：任意、把握方法－１、把握方法－２
                        targetCondition = selectedLowerCondition;
                    }
                    // The tree's first element is taken as its head by GetRoutes and
                    // GetRecommendBranchConditions.
                    var conditionTree =  GetConditionTree(targetCondition);
                    // A failed resolution leaves this root as the next input; a successful one
                    // lets the loop go on to the following root.
                    if (!ResolveRecommend(currentRootCondition, conditionTree, recommendLearningType))
                    {
                        return currentRootCondition;
                    }
                }

            }
            // Reached only when every visited root was resolved; returns the last visible, enabled
            // root in the whole collection and throws if every root is hidden or disabled.
            return rootConditions.LastOrDefault(x => x.RpIsVisible.Value && x.RpIsEnabled.Value) ?? throw new Exception();
        }

        /// <summary>
        /// 対象条件をルートに条件ツリーを作る。
        /// </summary>
        /// <param name="root">ルートにしたい条件</param>
        /// <returns>条件ツリーのコレクション</returns>
        private IEnumerable<ExpenseKindConditionExtensionEntity> GetConditionTree(ExpenseKindConditionExtensionEntity root)
        {
            // A top node (ParentNode default) yields every condition with the same code in the
            // list's order, not in depth-first order.
            if (root.ParentNode == default)
            {
                return this.Conditions.Where(x => x.ConditionCode == root.ConditionCode).ToArray();
            }

            // For a lower node the tree is built depth first, in pre-order, so the given node
            // always comes first and each parent comes before its children.
            var resultList = new List<ExpenseKindConditionExtensionEntity>();

            void AddList(ExpenseKindConditionExtensionEntity parent)
            {
                resultList.Add(parent);
                // Children are ordered by DisplayOrder. For example, a parent with children of
                // order 2 then 1 gives parent, child 1, child 1's subtree, child 2.
                foreach (var child in this.Conditions.Where(x => x.ConditionCode == parent.ConditionCode && x.ParentNode == parent.Node).OrderBy(x => x.DisplayOrder))
                {
                    AddList(child);
                }
            }
            AddList(root);
            return resultList.ToArray();
        }

        /// <summary>
        /// 推奨解決をする
        /// </summary>
        /// <param name="rootConditionListItem">解決対象の大分類条件VM</param>
        /// <param name="conditionTree">解決対象の小分類条件VM</param>
        /// <param name="recommendLearningType">推奨学習タイプ</param>
        /// <returns>true:解決成功、false:解決不備</returns>
        private bool ResolveRecommend(
            RootConditionListItemViewModel rootConditionListItem,
            IEnumerable<ExpenseKindConditionExtensionEntity> conditionTree,
            ExpenseKindRecommendLearningType recommendLearningType)
        {
            // 推奨学習を使わない場合
            if (recommendLearningType == ExpenseKindRecommendLearningType.NotUseRecommend)
            {
                // Without recommendation learning, only single remaining choices are filled in,
                // starting from the head of the tree.
                return SelectOnlyConditions(rootConditionListItem, conditionTree.FirstOrDefault());
            }

            // 対象条件ツリーの推奨VMを収集
            var recommendLeafConditions = GetRecommendLeafConditions(conditionTree);

            // 推奨VMの解決ツリーパスのリストを作る。
            // 解決にとってツリーにはツリーとして孤立している条件は含まれない。
            var routesList = new List<IEnumerable<ExpenseKindConditionExtensionEntity>>();
            // Each recommended leaf whose path to the head does not run into a sibling the user
            // already chose gives one candidate route.
            foreach (var leafCondition in recommendLeafConditions)
            {
                var resolveTree = GetRoutes(conditionTree, leafCondition);
                if (resolveTree != null)
                {
                    routesList.Add(resolveTree);
                }
            }
            // パスが二つ以上ある推奨条件で解決不可能なものが存在する場合は推奨解決しない。
            if (routesList.Count() > 1)
            {
                // Two or more usable recommended leaves are ambiguous, so the code falls back to
                // filling in only single choices.
                return SelectOnlyConditions(rootConditionListItem, conditionTree.FirstOrDefault());
            }
            // 推奨条件がユーザー要求選択条件より深いレベル（荷役 > ありか無し）にあり、ユーザー要求選択しかない場合
            else if (routesList.Count() == 0)
            {
                // With no usable recommended leaf, recommended branch conditions may still settle
                // the part of the path above them.
                return ResolveRecommendOnlyBranch(rootConditionListItem, conditionTree);
            }

            // 推奨パスを獲得できたので解決を開始する。
            var route = routesList.First();

            // お任せ条件が、推奨に含まれていない場合はお任せ解決する。
            foreach (var branch in GetRecommendBranchConditions(conditionTree))
            {
                // Every recommended branch must lie on the single route; a recommended branch
                // outside it means the recommendations point two ways, so only single choices are
                // filled in.
                if (route.FirstOrDefault(x => x.Node == branch.Node) == null)
                {
                    return SelectOnlyConditions(rootConditionListItem, conditionTree.FirstOrDefault());
                }
            }

            // 解決する
            foreach (var current in route)
            {
                // Selects head first down to the leaf; stopping at the first failure leaves the
                // rest unselected for the user.
                var result = SelectCondition(rootConditionListItem, current, SelectionFactorType.Recomenndation);
                if (!result)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 推奨条件がユーザー要求選択条件よりも深い条件にあり、ユーザー選択条件しかない場合はユーザー要求選択条件を解決後に確定演算をし小条件ツリーを再取得し推奨解決をする。
        /// </summary>
        /// <param name="rootConditionListItem">対象の大分類条件VM</param>
        /// <param name="conditionTree">解決対象の小条件ツリーのコレクション</param>
        /// <returns>true:解決成功、false:解決不備</returns>
        private bool ResolveRecommendOnlyBranch(RootConditionListItemViewModel rootConditionListItem, IEnumerable<ExpenseKindConditionExtensionEntity> conditionTree)
        {
            // ユーザー選択VMを収集
            var branchConditions = GetRecommendBranchConditions(conditionTree);

            // ユーザー要求VMがなければユーザー解決をして終了。
            if (!branchConditions.Any())
            {
                // With no recommended branch either, this behaves exactly like the non-recommend
                // case.
                return SelectOnlyConditions(rootConditionListItem, conditionTree.FirstOrDefault());
            }

            // パスが長い物を用意しておく。
            // ユーザー選択が複数ある場合は、複数の条件は、上下で一つでも切れていなければ解決可能
            IEnumerable<ExpenseKindConditionExtensionEntity> longestRoute = null;
            // Branches whose route runs into an already selected sibling give null and are
            // ignored.
            foreach (var branch in branchConditions)
            {
                var resolveTree = GetRoutes(conditionTree, branch);
                if (resolveTree != null)
                {
                    if (longestRoute == null)
                    {
                        longestRoute = resolveTree;
                    }
                    else
                    {
                        // パスの長さが同じまたは長い場合も、頂点ノードが一つでも違っていた場合は、推奨以外の解決をし終了
                        var targetRouteCount = longestRoute.Count();
                        var comparerRouteCount = resolveTree.Count();

                        // Compares the two routes node by node over their shared prefix. For
                        // example, [A,B] and [A,B,C] agree, while [A,B] and [A,D] differ at index
                        // 1 and cause the fallback.
                        for (var i = 0; i < targetRouteCount; i++)
                        {
                            // 比較先のパスの長さを超えたらループを抜ける
                            if (i > comparerRouteCount - 1)
                            {
                                break;
                            }

                            var targetBranch = longestRoute.ElementAt(i);
                            var comparerBranch = resolveTree.ElementAt(i);
                            if (targetBranch.Node != comparerBranch.Node)
                            {
                                return SelectOnlyConditions(rootConditionListItem, conditionTree.FirstOrDefault());
                            }
                        }

                        // On equal or greater length the newer route replaces the kept one, so the
                        // deepest of the agreeing routes is the one used.
                        if (comparerRouteCount >= targetRouteCount)
                        {
                            longestRoute = resolveTree;
                        }
                    }
                    
                }
            }
            // longestRoute stays null when every branch route was blocked, and then nothing is
            // selected here.
            if (longestRoute != null)
            {
                // Selects the kept route in order from head to branch, with the recommendation
                // factor.
                foreach (var current in longestRoute)
                {
                    var result = SelectCondition(rootConditionListItem, current, SelectionFactorType.Recomenndation);
                    if (!result)
                    {
                        return false;
                    }
                }
            }

            // Continues below the deepest recommended branch with single choices; a null route
            // passes null, which SelectOnlyConditions reports as failure.
            return SelectOnlyConditions(rootConditionListItem, longestRoute?.LastOrDefault());
        }

        /// <summary>
        /// 第２解決。評価ルートの子が複数ある場合は子条件で左端の条件を選択し収集条件は解決する。子条件が一つの場合は親を解決し同じことを繰り返し収束させる。
        /// </summary>
        /// <param name="rootConditionListItem">評価ルートの大条件VM</param>
        /// <param name="evaluationRoot">評価ルートに設定したい評価エンティティ</param>
        /// <returns>true:解決成功、false:解決不備</returns>
        private bool SelectOnlyConditions(RootConditionListItemViewModel rootConditionListItem, ExpenseKindConditionExtensionEntity evaluationRoot)
        {
            // 評価ルートが見えなければ終了。
            if (evaluationRoot == null || !evaluationRoot.IsVisible.Value || !evaluationRoot.IsEnabled.Value)
            {
                // A missing, hidden or disabled start cannot be resolved, so the root is left for
                // the user.
                return false;
            }

            // 評価ルートが末端の場合は、選択状態で終了させる
            if (!evaluationRoot.HasChild)
            {
                // A leaf start is not selected here; the result only reports whether it is already
                // free of errors.
                return !evaluationRoot.HasError;
            }

            // Uses the subtree under the start, so GetConditionTree's pre-order makes the start
            // node the first element.
            var conditionTree = GetConditionTree(evaluationRoot);

            bool RecursiveSelectLowerOnlyCondition(ExpenseKindConditionExtensionEntity parent)
            {
                // Only visible, enabled children count as choices; hidden or disabled siblings do
                // not stop a single remaining child from being chosen.
                var visibleConditions = conditionTree.Where(x => x.ParentNode == parent.Node && x.IsVisible.Value && x.IsEnabled.Value).ToArray();

                // 末端に達した場合:処理終了
                if (visibleConditions.Count() != 1)
                {
                    // Zero or several choices cannot be settled automatically, so the descent
                    // stops and reports failure.
                    return false;
                }

                // 次の条件を解決する : 条件のパターンによっては表示される条件がないことがある
                var nextCondition = visibleConditions.First();
                // Picks the single remaining child with the Only factor and descends through it
                // while it has children; a leaf ends the descent with its own result.
                var result = SelectCondition(rootConditionListItem, nextCondition, SelectionFactorType.Only);
                if (result && nextCondition.HasChild)
                {
                    return RecursiveSelectLowerOnlyCondition(nextCondition);
                }
                return result;
            }

            return RecursiveSelectLowerOnlyCondition(evaluationRoot);
        }

        /// <summary>
        /// 推奨の葉の条件を取得する
        /// </summary>
        /// <param name="conditionTree">推奨を取得する条件ツリーのコレクション</param>
        /// <returns>推奨の葉の条件のコレクション</returns>
        private static IEnumerable<ExpenseKindConditionExtensionEntity> GetRecommendLeafConditions(IEnumerable<ExpenseKindConditionExtensionEntity> conditionTree)
        {
            // Only visible, enabled leaves flagged as recommended count; recommended nodes that
            // have children are handled as branches instead.
            return conditionTree
                .Where(x => !x.HasChild && x.IsVisible.Value && x.IsEnabled.Value && x.Recommend.Value).ToArray();
        }

        /// <summary>
        /// 分岐の推奨条件を取得する
        /// </summary>
        /// <param name="conditionTree">分岐のあたる推奨条件を取得する条件ツリーのコレクション</param>
        /// <returns>条件ツリーから分岐の推奨が当たる条件</returns>
        private static IEnumerable<ExpenseKindConditionExtensionEntity> GetRecommendBranchConditions(IEnumerable<ExpenseKindConditionExtensionEntity> conditionTree)
        {
            // Takes the head from the first element, so an empty tree throws; the head is excluded
            // because it is always part of any route.
            var rootNode = conditionTree.First().Node;
            return conditionTree.Where(x => x.HasChild && x.IsVisible.Value && x.IsEnabled.Value && x.Recommend.Value && x.Node != rootNode).ToArray();
        }

        /// <summary>
        /// 推奨可能なルートを取得する。途中に分岐がある場合は、分岐で選択状態になっている条件を再度選択したもののみ含むルートを取得する。nullのときは不推奨判定。
        /// </summary>
        /// <param name="conditionTree">ルート検索対象の条件ツリー</param>
        /// <param name="leafCondition">葉の条件エンティティ</param>
        /// <returns>ルート</returns>
        private static IEnumerable<ExpenseKindConditionExtensionEntity> GetRoutes(IEnumerable<ExpenseKindConditionExtensionEntity> conditionTree, ExpenseKindConditionExtensionEntity leafCondition)
        {
            // Walks upward from the given node to the head and collects the path in reverse.
            var routeList = new List<ExpenseKindConditionExtensionEntity>();
            var head = conditionTree.First();
            var move = leafCondition;
            do
            {
                // すでにユーザー選択条件が別の子条件で選択されている場合は解決しない
                if (conditionTree.Count(x => x.ParentNode == move.ParentNode && x.IsSelected.Value && x.Node != move.Node) > 0)
                {
                    return null;
                }

                routeList.Add(move);
                // Reaching the head adds it and returns the path head first.
                if (head.Node == move.Node)
                {
                    // リストを反転で順番を整えて終了
                    return routeList.AsEnumerable().Reverse().ToArray();
                }

                // Throws if the parent is not in the tree, so the walk assumes every step stays
                // inside the given tree.
                move = conditionTree.First(x => x.Node == move.ParentNode);
            }
            while (move.ParentNode != default);

            // The loop ends once it has moved to a node whose ParentNode is default; that node is
            // not added to the returned path.
            return routeList.AsEnumerable().Reverse().ToArray();
        }

        /// <summary>
        /// 選択条件セット。選択状態を設定して、選択状態にあわせた実値を適用する
        /// </summary>
        /// <param name="rootConditionListItem">選択対象の条件が属する大条件のVM</param>
        /// <param name="target">条件エンティティ</param>
        /// <param name="selectionFactorType">選択条件タイプ</param>
        /// <returns>true:成功、false:失敗</returns>
        private bool SelectCondition(RootConditionListItemViewModel rootConditionListItem, ExpenseKindConditionExtensionEntity target, SelectionFactorType selectionFactorType)
        {
            // 選択したい条件と階層が違う場合は無視。このパターンは、にありか無しの推奨だけ起こり得る。
            if (rootConditionListItem.SelectedConditions.Where(x => x.ParentNode == target.ParentNode).Any(x => x.IsSelectedPDFFactor()))
            {
                // A condition under the same parent that is already selected and passes
                // IsSelectedPDFFactor blocks this selection, and the caller treats the false
                // result as unresolved.
                return false;
            }

            bool IsSelection(ExpenseKindConditionExtensionEntity condition) => condition.InputType.Type == ExpenseKindConditionInputType.Types.Selection;
            bool IsInput(ExpenseKindConditionExtensionEntity condition) => condition.InputType.Type == ExpenseKindConditionInputType.Types.Input;
            bool IsInputValue(ExpenseKindConditionExtensionEntity condition) => !string.IsNullOrEmpty(condition.ConditionItemValue.Value);
            bool HasDefaultInputValue(ExpenseKindConditionExtensionEntity condition) => !string.IsNullOrEmpty(condition.DefaultInputValue.Value);
            bool SetSelectionValue(ExpenseKindConditionExtensionEntity condition)
            {
                condition.ConditionItemValue.Value = condition.SelectionValue;
                return true;
            }
            // Returning false makes an input condition with no default stop the resolution, so the
            // user has to type its value.
            bool SetNothing(ExpenseKindConditionExtensionEntity set) => false;

            // Marks the shared results stale so that the next Calculate call recomputes them with
            // this selection.
            this.ConditionGrossCalculationManager.SetUncalculated();
            // Registers the target in the root's selections before any early return or throw,
            // keyed by condition code plus item code so that repeated calls add no duplicates.
            if (rootConditionListItem.SelectedConditions.FirstOrDefault(x => x.ConditionCode == target.ConditionCode && x.ConditionItemCode == target.ConditionItemCode) == null)
            {
                rootConditionListItem.SelectedConditions.Add(target);
            }

            // An already selected condition keeps its value and factor; only its error state
            // decides the result.
            if (target.IsSelected.Value)
            {
                return !target.HasError;
            }

            (ExpenseKindConditionSelectionFactorType factorType, Predicate<ExpenseKindConditionExtensionEntity> valueSet) factorTypeAndValueSetFunc;
            // A value entered before selection points to an inconsistent state, so an exception is
            // thrown instead of overwriting it.
            if (IsInputValue(target))
            {
                throw new Exception("推奨判定時点ですでに入力値が設定されている");
            }

            // Recommendation and Only are the same except that an Only input with no default
            // records factor None instead of Only.
            switch (selectionFactorType)
            {
                case SelectionFactorType.Recomenndation:
                    if (IsSelection(target))
                    {
                        factorTypeAndValueSetFunc = (ExpenseKindConditionSelectionFactorType.Recommendation, SetSelectionValue);
                    }
                    else if (IsInput(target) && HasDefaultInputValue(target))
                    {
                        // Writing a default input value changes what the calculations depend on,
                        // so the results are recomputed at once.
                        factorTypeAndValueSetFunc = (ExpenseKindConditionSelectionFactorType.Recommendation, condition =>
                        {
                            condition.ConditionItemValue.Value = condition.DefaultInputValue.Value;
                            this.ConditionGrossCalculationManager.ForceCalculate(true);
                            return true;
                        });
                    }
                    else if (IsInput(target))
                    {
                        factorTypeAndValueSetFunc = (ExpenseKindConditionSelectionFactorType.Recommendation, SetNothing);
                    }
                    else
                    {
                        throw new NotSupportedException();
                    }
                    break;
                case SelectionFactorType.Only:
                    if (IsSelection(target))
                    {
                        factorTypeAndValueSetFunc = (ExpenseKindConditionSelectionFactorType.Only, SetSelectionValue);
                    }
                    else if (IsInput(target) && HasDefaultInputValue(target))
                    {
                        factorTypeAndValueSetFunc = (ExpenseKindConditionSelectionFactorType.Only, condition =>
                        {
                            condition.ConditionItemValue.Value = condition.DefaultInputValue.Value;
                            this.ConditionGrossCalculationManager.ForceCalculate(true);
                            return true;
                        });
                    }
                    else if (IsInput(target))
                    {
                        factorTypeAndValueSetFunc = (ExpenseKindConditionSelectionFactorType.None, SetNothing);
                    }
                    else
                    {
                        throw new NotSupportedException();
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }

            var (factorType, valueSet) = factorTypeAndValueSetFunc;

            // The flag and factor are set before the value, so even a SetNothing target ends up
            // selected while the method returns false.
            target.IsSelected.Value = true;
            target.ConditionSelectionFactor.Value = factorType;

            // The result is true only when a value was written and the target reports no error
            // afterwards.
            return valueSet(target) && !target.HasError;
        }

        /// <summary>
        /// 直系の先祖に選択不可能な解決をもっている、孤立した条件がありかを判定する
        /// </summary>
        /// <param name="target">対象の孤立している条件エンティティ</param>
        /// <returns>true:直系に選択不可能な解決をもっている、false:選択可能な解決をもっている</returns>
        private bool HasParentsError(ExpenseKindConditionExtensionEntity target)
        {
            // 選択状態を満たすエラーチェーンを作る
            var list = new List<ExpenseKindConditionExtensionEntity>();
            void AddList(ExpenseKindConditionExtensionEntity condition)
            {
                // The climb stops at a missing parent or at a node whose Node is 1 or less, and
                // that node is not added to the chain.
                if (condition == null || condition.Node <= 1)
                {
                    return;
                }
                list.Add(condition);
                
                // Parents are looked up in the full list within the same condition code, so the
                // chain follows ParentNode links to the top.
                var parent = Conditions.FirstOrDefault(x => x.ConditionCode == condition.ConditionCode && x.Node == condition.ParentNode);
                AddList(parent);
            }
            AddList(target);

            // The target itself is part of the chain, so its own error is enough to return true.
            return list.Any(x => x.HasError);
        }

        /// <summary>
        /// 任意条件リスト全体の表示状態を走査して再計算させて反映する
        /// </summary>
        /// <param name="rootConditionListItems">大条件リストのVM</param>
        public void ResolveConditionsDisable(ObservableCollection<RootConditionListItemViewModel> rootConditionListItems)
        {
            // 表示用の演算結果が存在しなければ、演算
            this.ConditionGrossCalculationManager.Calculate(true);

            // 再帰走査し、選択状態を解消
            foreach (var rootConditionListItem in rootConditionListItems)
            {
                // Passing the view model lets conditions that get hidden or disabled clear that
                // root's selections.
                RecursiveResolveDisable(rootConditionListItem);
            }
        }

        /// <summary>
        /// 任意条件リスト全体の表示状態を走査して再計算させて反映する
        /// </summary>
        /// <param name="items">条件エンティティのコレクション</param>
        public void ResolveConditionsDisable(IEnumerable<ExpenseKindConditionExtensionEntity> items)
        {
            // 表示用の演算結果が存在しなければ、演算
            this.ConditionGrossCalculationManager.Calculate(true);

            // 再帰走査し、選択状態を解消
            foreach (var item in items)
            {
                // With no view model, visibility and enablement are updated but no selection is
                // cleared.
                RecursiveResolveDisable(null, item);
            }
        }

        /// <summary>
        /// 条件の表示・非表示状態の再帰解消を開始する
        /// </summary>
        /// <param name="rootConditionListItem">大条件VM、未指定の場合は使用できない場合もある</param>
        /// <param name="current">条件の表示状態を解消したい自信エンティティ、未指定はrootConditionListItemの条件エンティティ</param>
        private void RecursiveResolveDisable(RootConditionListItemViewModel rootConditionListItem, ExpenseKindConditionExtensionEntity current = null)
        {
            if (rootConditionListItem == null && current == null)
            {
                throw new ArgumentException("ルートVMとエンティティ両方nullはダメです。");
            }

            if (current == null)
            {
                // When no entity is given the walk starts at the root view model's own condition.
                current = rootConditionListItem.Condition;
            }

            // 自分の条件に該当する無効化条件
            IEnumerable<DisableConditionCalculationResultEntity> conditions;

            // 自信がアイテムではない場合はアイテムに対する条件までみる
            if (string.IsNullOrEmpty(current.ConditionItemCode))
            {
                // A condition without an item code matches only rules aimed at the whole
                // condition, never rules aimed at one of its items.
                conditions = ConditionGrossCalculationManager.DisableConditionCalculationResults.Where(x => x.DisableConditionCode == current.ConditionCode && string.IsNullOrEmpty(x.DisableConditionItemCode)).ToArray();
            }
            else
            {
                // A condition with an item code matches only rules with the same condition code
                // and item code.
                conditions = ConditionGrossCalculationManager.DisableConditionCalculationResults.Where(x => x.DisableConditionCode == current.ConditionCode && x.DisableConditionItemCode == current.ConditionItemCode).ToArray();
            }

            var result = ResolveConditionConflict(conditions);

            // The previous state is kept so that only a change from enabled to disabled, or from
            // visible to hidden, clears selections.
            bool isEnabled = current.IsEnabled.Value;
            bool isVisible = current.IsVisible.Value;

            if (result != null)
            {
                // A Disable result leaves the condition visible but disabled, and an Invisible
                // result leaves it enabled but hidden; any other type leaves it visible and
                // enabled.
                current.IsEnabled.Value = result.DisableCondtionType != DisableConditionType.Types.Disable;
                current.IsVisible.Value = result.DisableCondtionType != DisableConditionType.Types.Invisible;
            }
            else
            {
                // 解決可能な無効化条件がなければ、解除する。
                current.IsEnabled.Value = true;
                // With no matching rule a condition that was earlier hidden or disabled becomes
                // visible and enabled again.
                current.IsVisible.Value = true;
            }

            if (isEnabled && !current.IsEnabled.Value || isVisible && !current.IsVisible.Value)
            {
                if (rootConditionListItem != null)
                {
                    // Only a top node or a selected node losing availability clears the root's
                    // selections, because hiding an unselected lower option leaves the user's
                    // choices valid.
                    if (current.ParentNode == default || current.IsSelected.Value)
                    {
                        // This clears the whole root's selection, not just the one condition that
                        // lost availability.
                        rootConditionListItem.UnselectConditions();
                    }
                }
            }


            // エンティティをおどってvisibleでないエンティティは配列化して演算できるようにしておく
            if (current.HasChild)
            {
                // Recurses into children even when the parent was hidden, so each child's own
                // flags are still updated from its own rules.
                foreach (var lower in Conditions.Where(x => x.ConditionCode == current.ConditionCode && x.ParentNode == current.Node).ToArray())
                {
                    RecursiveResolveDisable(rootConditionListItem, lower);
                }
            }
        }

        /// <summary>
        /// 競合する無効条件を解消する
        /// 制限有りを最優先にDisapble
        /// それがなければ制限無が有りを最優先にInvisible
        /// </summary>
        /// <param name="results"></param>
        /// <returns></returns>
        private DisableConditionCalculationResultEntity ResolveConditionConflict(IEnumerable<DisableConditionCalculationResultEntity> results)
        {
            if (results == null || results.Count() == 0)
            {
                return null;
            }

            // Disable wins over Invisible: for example, results of type Invisible then Disable
            // return the Disable one, so the condition is shown but disabled.
            if (results.Any(x => x.DisableCondtionType == DisableConditionType.Types.Disable))
            {
                return results.First(x => x.DisableCondtionType == DisableConditionType.Types.Disable);
            }
            else if (results.Any(x => x.DisableCondtionType == DisableConditionType.Types.Invisible))
            {
                return results.First(x => x.DisableCondtionType == DisableConditionType.Types.Invisible);
            }
            else
            {
                // With neither type present the first result is returned, and the caller then
                // leaves the condition visible and enabled.
                return results.First();
            }
        }
    }
}
