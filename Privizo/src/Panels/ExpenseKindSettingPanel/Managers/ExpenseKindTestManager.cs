/*
 * Loads a cost category's hierarchy, common table cells, conditions and disable conditions through
 * the SQLite libraries, and runs an exhaustive selection test on a background task. Excute stores
 * the year, category and row in static fields. ExpenseKindGenerateTest then builds a
 * gross-calculation manager and an input manager over the filtered conditions and starts the
 * recursive ExpenseKindConditionCheck. That method selects each visible child under each visible
 * root in turn, recalculates after every choice, and once past the last root calls
 * GenerateExpenseKindTest to build the entity. All run state is static and shared, and Reset
 * clears it before and after a run. StopOrRestart and Cancel steer the loop from another thread
 * through IsWaitTask and the cancellation token.
 */
using Reactive.Bindings;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.Function.Panels.DebugPanel.ViewModel;
using Privizo.Panels.ExpenseKindSettingPanel.Entities;
using Privizo.Panels.ExpenseKindSettingPanel.Types;
using Privizo.Panels.ExpenseKindSettingPanel.ViewModel;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Privizo.Common.Utility;
using Privizo.Common.Manager;

namespace Privizo.Panels.ExpenseKindSettingPanel.Managers
{
    public static class ExpenseKindTestManager
    {
        #region イベント
        /// <summary>
        /// Raised with the condition description just before each entity build, with a null sender.
        /// It is invoked without a null check, so a handler must be attached before Excute runs.
        /// </summary>
        public static event EventHandler<string> ChangedTestDataName;

        /// <summary>
        /// Raised only when the run ends without cancellation, so a cancelled test never reports
        /// completion.
        /// </summary>
        public static event EventHandler FinishedDataTest;

        /// <summary>
        /// Carries the resolution, input and build failure messages. The run keeps going after each
        /// one, so one test can raise it many times.
        /// </summary>
        public static event EventHandler<string> OccurredError;
        #endregion

        #region プロパティ
        /// <summary>
        /// Its Node is written into every generated entity. Excute sets it and Reset clears it.
        /// </summary>
        private static ExpenseKindHierarchyCategoryNodeViewModel CurrentExpenseKindCategory;

        /// <summary>
        /// Holds the running task. Nothing here awaits it, and Reset sets it to null.
        /// </summary>
        private static Task TestTask { get; set; }

        /// <summary>
        /// Created anew for each run. The recursion treats a null source as cancelled (?? true), so
        /// it only proceeds while a run owns a token.
        /// </summary>
        private static CancellationTokenSource Cancellation { get; set; }

        private static ExpenseKindUnitPriceKindEntity CurrentExpenseKindYears { get; set; }

        private static ExpenseKindGridRowViewModel CurrentExpenseKind { get; set; }

        private static ExpenseKindConditionGrossCalculationManager CurrentConditionGrossCalculationManager { get; set; }

        private static InputManager CurrentInputManager { get; set; }

        /// <summary>
        /// Pause flag that the recursion polls once a second at the start of every step.
        /// StopOrRestart toggles it, and Cancel and Reset clear it.
        /// </summary>
        public static bool IsWaitTask { get; private set; } = false;
        #endregion

        #region 取得系
        /// <summary>
        /// 経費区分分類階層情報取得
        /// </summary>
        /// <param name="expenseKindYears">経費区分年度情報</param>
        /// <returns>経費区分分類階層情報コレクション</returns>
        public static IEnumerable<ExpenseKindHierarchyCategoryNodeViewModel> GetExpenseKindHierarchyCategories(ExpenseKindUnitPriceKindEntity expenseKindYears)
        {
            // The library is keyed on year, month, revision and category code. The tree is fully
            // built before the using block disposes it, because generator materialises each level
            // with ToArray.
            using (var expenseKindDBLibrary = new ExpenseKindDBLibrary(
                expenseKindYears.ExpenseKindYear.Value,
                expenseKindYears.ExpenseKindMonth.Value,
                expenseKindYears.ExpenseKindRevision.Value,
                expenseKindYears.ExpenseKindCategoryCode.Value))
            {
                // All hierarchy rows are read once, and the recursion below only filters this list
                // in memory.
                var list = expenseKindDBLibrary.SelectHierarchy();
                // For the given parent, picks the rows whose ParentNode matches and gives each one
                // the Children built from its own Node. For example, rows (node 1, parent 0) and
                // (node 2, parent 1) yield root 1 holding child 2, which has no children.
                ExpenseKindHierarchyCategoryNodeViewModel[] generator(long parentNode)
                {
                    return list
                        .Where(x => x.ParentNode == parentNode)
                        .Select(x => new ExpenseKindHierarchyCategoryNodeViewModel(x.Node, x.CategoryName) { Children = generator(x.Node) })
                        .ToArray();
                }
                // Parent node 0 marks the top level, so the tree starts there.
                return generator(0);
            }
        }

        /// <summary>
        /// 経費区分共通テーブル情報取得
        /// </summary>
        /// <param name="expenseKindYears">経費区分年度情報</param>
        /// <returns>経費区分共通テーブル情報コレクション</returns>
        public static IEnumerable<ExpenseKindCommonTableEntity> GetExpenseKindCommonTable(ExpenseKindUnitPriceKindEntity expenseKindYears)
        {
            using (var commonTableCell = new ExpenseKindCommonTableCellDBLibrary(
                expenseKindYears.ExpenseKindYear.Value,
                expenseKindYears.ExpenseKindMonth.Value,
                expenseKindYears.ExpenseKindRevision.Value,
                expenseKindYears.ExpenseKindCategoryCode.Value))
            {
                // ToArray forces the read before the library is disposed, and each cell becomes an
                // entity of code, cell and value.
                return commonTableCell.Select()
                    .Select(x => new ExpenseKindCommonTableEntity(x.CommonTableCode, x.CommonTableCell, x.CommonTableCellValue))
                    .ToArray();
            }
        }

        /// <summary>
        /// 経費区分情報取得
        /// </summary>
        /// <param name="node">経費区分分類階層ノード</param>
        /// <param name="expenseKindYears">経費区分年度情報</param>
        /// <returns>経費区分グリッド行表示用ビューモデルコレクション</returns>
        public static IEnumerable<ExpenseKindGridRowViewModel> GetExpenseKinds(long node, ExpenseKindUnitPriceKindEntity expenseKindYears)
        {
            // The four key values are unpacked for the static SelectExpenseKindNodes, so no
            // library instance is opened or disposed here.
            string expenseKindYear = expenseKindYears.ExpenseKindYear.Value;
            string expenseKindMonth = expenseKindYears.ExpenseKindMonth.Value;
            short expenseKindRevision = expenseKindYears.ExpenseKindRevision.Value;
            string expenseKindCategoryCode = expenseKindYears.ExpenseKindCategoryCode.Value;
            return ExpenseKindDBLibrary.SelectExpenseKindNodes(
                expenseKindYear,
                expenseKindMonth,
                expenseKindRevision,
                expenseKindCategoryCode,
                node)
                .Select(x => new ExpenseKindGridRowViewModel(x))
                .ToList();
        }

        /// <summary>
        /// 経費区分条件情報情報取得
        /// </summary>
        /// <param name="expenseKindYears">経費区分年度情報</param>
        /// <param name="expenseKind">経費区分グリッド行表示用ビューモデル</param>
        /// <returns>経費区分条件拡張エンティティクラスコレクション</returns>
        public static IEnumerable<ExpenseKindConditionExtensionEntity> GetExpenseKindConditions(ExpenseKindUnitPriceKindEntity expenseKindYears, ExpenseKindGridRowViewModel expenseKind)
        {
            IEnumerable<ExpenseKindConditionExtensionDBEntity> dbEntities;
            // Unlike the other getters, the category code here comes from the grid row rather than
            // from expenseKindYears.
            using (var expenseKindDBLibrary = new ExpenseKindDBLibrary(
                expenseKindYears.ExpenseKindYear.Value,
                expenseKindYears.ExpenseKindMonth.Value,
                expenseKindYears.ExpenseKindRevision.Value,
                expenseKind.ExpenseKindCategoryCode))
            {
                dbEntities = expenseKindDBLibrary.SelectCondition(expenseKind.ExpenseKindCode);
                // HasChild is true when any row with the same ConditionCode has this row's Node as
                // its ParentNode. For example, with A (node 5, parent 0) and B (node 7, parent 5)
                // under one code, A gets true and B gets false.
                return dbEntities.Select(x => new ExpenseKindConditionExtensionEntity(x, dbEntities.Any(y => y.ConditionCode == x.ConditionCode && y.ParentNode == x.Node)))
                    .ToArray();
            }
        }

        /// <summary>
        /// 経費区分条件による項目非活用化リスト情報情報取得
        /// </summary>
        /// <param name="expenseKindYears">経費区分年度情報</param>
        /// <param name="expenseKind">経費区分グリッド行表示用ビューモデル</param>
        /// <returns>経費区分条件による項目非活用化リストコレクション</returns>
        public static IEnumerable<ExpenseKindConditionDisableConditionEntity> GetExpenseKindConditionDisableConditions(ExpenseKindUnitPriceKindEntity expenseKindYears, ExpenseKindGridRowViewModel expenseKind)
        {
            using (var expenseKindDBLibrary = new ExpenseKindDBLibrary(
                expenseKindYears.ExpenseKindYear.Value,
                expenseKindYears.ExpenseKindMonth.Value,
                expenseKindYears.ExpenseKindRevision.Value,
                expenseKindYears.ExpenseKindCategoryCode.Value))
            {
                // Each row keeps only its formula, its condition code and its item code. ToArray
                // runs before the library is disposed.
                return expenseKindDBLibrary.SelectDisableCondition(expenseKind.ExpenseKindCode)
                    .Select(x => new ExpenseKindConditionDisableConditionEntity(x.DisableConditionFormula, x.DisableConditionCode, x.DisableConditionItemCode))
                    .ToArray();
            }
        }
        #endregion

        #region 操作系
        /// <summary>
        /// テスト実行
        /// </summary>
        /// <param name="expenseKindYears">経費区分年度情報</param>
        /// <param name="expenseKindCategory">経費区分分類階層表示用ビューモデル</param>
        /// <param name="expenseKind">経費区分グリッド行表示用ビューモデル</param>
        /// <param name="skipItemList">スキップ対象項目コレクション</param>
        /// <param name="sendSlackFlg">Slack通知をするか</param>
        public static void Excute(ExpenseKindUnitPriceKindEntity expenseKindYears, ExpenseKindHierarchyCategoryNodeViewModel expenseKindCategory, ExpenseKindGridRowViewModel expenseKind, IEnumerable<ExpenseSkipListItemViewModel> skipItemList, bool sendSlackFlg)
        {
            /// リセット
            Reset();

            /// キャンセレーショントークン取得
            Cancellation = new CancellationTokenSource();

            // The test runs on the thread pool, so Excute returns at once. Progress and results
            // arrive only through the events.
            TestTask = Task.Run(() =>
            {
                try
                {
                    // The run's context goes into static fields, which the recursion and the
                    // message builders read without parameters.
                    CurrentExpenseKindYears = expenseKindYears;
                    CurrentExpenseKindCategory = expenseKindCategory;
                    CurrentExpenseKind = expenseKind;

                    // The common table is read fresh for each run. The chat message is sent only
                    // when the test reported at least one error and sendSlackFlg is set.
                    if (ExpenseKindGenerateTest(GetExpenseKindCommonTable(expenseKindYears), skipItemList) && sendSlackFlg)
                    {
                        SendSlackManager.Send("Privizo", $"[エラー発生] [{expenseKind.ExpenseKindCode}:{expenseKind.ExpenseKindName}]");
                    }

                    // A null token counts as not finished (?? false), so FinishedDataTest is
                    // skipped both after Cancel and when the token is already gone.
                    if (!Cancellation?.Token.IsCancellationRequested ?? false)
                    {
                        FinishedDataTest(null, null);
                    }
                }
                finally
                {
                    // Runs in finally, so the token is disposed and the shared fields are cleared
                    // even when the test throws.
                    Reset();
                }
            });
        }
        #endregion

        #region 内部利用処理
        /// <summary>
        /// 経費区分生成テスト処理
        /// </summary>
        /// <param name="commonTables">経費区分共通テーブルエンティティクラスコレクション</param>
        /// <param name="skipItemList">スキップ対象項目コレクション</param>
        /// <returns>エラー判定</returns>
        private static bool ExpenseKindGenerateTest(IEnumerable<ExpenseKindCommonTableEntity> commonTables, IEnumerable<ExpenseSkipListItemViewModel> skipItemList)
        {
            var isError = false;
            // Conditions are read once per run, and every later step filters this same set.
            var conditions = GetExpenseKindConditions(CurrentExpenseKindYears, CurrentExpenseKind);

            /// スキップ対象項目のおすすめ項目を除外する。
            foreach (var skip in skipItemList)
            {
                // Keeps roots, conditions of other codes, and only the recommended item of each
                // skipped code. For example, skipping code C with recommendation X removes every
                // non-root row of C except X, which leaves one choice. The Where calls stack
                // lazily and are evaluated on each enumeration.
                conditions = conditions.Where(x => x.ParentNode == 0 || x.ConditionCode != skip.ConditionCode || x.ConditionItemCode == skip.RecomendChildCode);
            }

            var conditionDisableConditions = GetExpenseKindConditionDisableConditions(CurrentExpenseKindYears, CurrentExpenseKind);
            // The calculation manager and the input manager share the filtered conditions. Both
            // are stored statically so the recursion can recalculate after every selection.
            CurrentConditionGrossCalculationManager = new ExpenseKindConditionGrossCalculationManager(
                commonTables, conditionDisableConditions, conditions);
            CurrentInputManager = new InputManager(CurrentConditionGrossCalculationManager, conditions);
            // A full first pass, run before the root view models exist, so they start from
            // calculated visibility and amounts.
            CurrentConditionGrossCalculationManager.Calculate(true);

            var rootConditions = new ObservableCollection<RootConditionListItemViewModel>();
            rootConditions.AddRange(CreateRootConditions(CurrentConditionGrossCalculationManager, conditions));

            /// 表示対象のルート条件作成
            var visibleRootConditions = rootConditions.Where(x => x.RpIsVisible.Value);

            /// 全部コンボボックスの選択状態を変更し、経費区分組み合わせテスト実施
            if (visibleRootConditions.Any())
            {
                ExpenseKindConditionCheck(0, rootConditions, visibleRootConditions, conditions, null, 0, 0, ref isError);
            }

            // The managers are dropped once the recursion returns, so they do not outlive the run.
            CurrentConditionGrossCalculationManager = null;
            CurrentInputManager = null;
            // True when any combination failed to resolve, validate or build.
            return isError;
        }

        // 経費区分情報の条件作成
        private static IEnumerable<RootConditionListItemViewModel> CreateRootConditions(ExpenseKindConditionGrossCalculationManager conditionGrossCalculationManager,
            IEnumerable<ExpenseKindConditionExtensionEntity> conditions)
        {
            // Roots are the ParentNode 0 rows ordered by DisplayOrder. The iterator is lazy, so
            // each enumeration creates new view models.
            foreach (var condition in conditions.Where(x => x.ParentNode == 0).OrderBy(x => x.DisplayOrder).ToArray())
            {
                /// ルートのコンボボックス情報作成
                var rootCondition = new RootConditionListItemViewModel(conditionGrossCalculationManager, condition);
                yield return rootCondition;
            }
        }

        // ルートコンボボックスビューモデルコレクションの経費区分条件選択情報生成(ネスト再帰処理)
        private static void ExpenseKindConditionCheck(long parentNode,
            ObservableCollection<RootConditionListItemViewModel> rootConditions,
            IEnumerable<RootConditionListItemViewModel> visibleRootConditions,
            IEnumerable<ExpenseKindConditionExtensionEntity> conditions,
            IEnumerable<ExpenseKindConditionExtensionEntity> childConditions,
            int index,
            int rootIndex,
            ref bool isError)
        {
            // Blocks this thread-pool thread in one-second steps while paused. Cancel clears the
            // flag, so a paused run can still stop.
            while (IsWaitTask)
            {
                Task.Delay(1000).Wait();
            }

            /// キャンセルされた場合はテストを抜ける
            if (Cancellation?.Token.IsCancellationRequested ?? true)
            {
                // Returning here lets every caller finish. Each later call also returns at this
                // check, so the whole recursion unwinds quickly.
                return;
            }

            // visibleRootConditions is a lazy query, so root visibility changed by earlier
            // selections is applied when it is read here.
            var rootCondition = visibleRootConditions.ElementAt(rootIndex);

            {
                // Zero means a new root level has started, so the root's own node becomes the
                // parent whose direct children are tried.
                if (parentNode == 0)
                {
                    parentNode = rootCondition.Node;
                }

                // Null on the first call for a level. The same lazy sequence is then passed to the
                // sibling calls, so index walks through one list.
                if (childConditions == null)
                {
                    /// 表示対象の子条件を取得する
                    childConditions = conditions.Where(x => x.IsVisible.Value
                        && x.ConditionCode == rootCondition.ConditionCode
                        && x.ParentNode == parentNode);
                }

                // Null when index is past the visible children. A root with no visible children at
                // that level therefore ends this path without building an entity.
                var childCondition = childConditions.ElementAtOrDefault(index);
                if (childCondition != null)
                {
                    // The selection is recorded on the root so that later roots, the input check
                    // and the error texts see the whole current combination.
                    rootCondition.SelectedConditions.Add(childCondition);

                    /// 選択状態にして
                    childCondition.IsSelected.Value = true;

                    /// 入力値をリセットする
                    switch (childCondition.InputType.Type)
                    {
                        case Types.ExpenseKindConditionInputType.Types.Selection:
                            // Selection items start with an empty value.
                            childCondition.ConditionItemValue.Value = string.Empty;
                            break;
                        case Types.ExpenseKindConditionInputType.Types.Input:
                            // Input items take their default value, or "1" when none is set, so
                            // the amount calculation has a number to work with.
                            var inputValue = !string.IsNullOrEmpty(childCondition.DefaultInputValue.Value) ? childCondition.DefaultInputValue.Value : "1";
                            childCondition.ConditionItemValue.Value = inputValue;
                            break;
                    }

                    try
                    {
                        /// 経費区分共通テーブルに選択情報を入れて経費区分金額計算
                        CurrentConditionGrossCalculationManager.SetUncalculated();
                        // Everything is marked uncalculated and recalculated after each single
                        // choice. The disables and the root update then reflect this selection
                        // before deeper levels are chosen.
                        CurrentConditionGrossCalculationManager.Calculate();
                        CurrentInputManager.ResolveConditionsDisable(rootConditions);
                        rootCondition.Update();
                    }
                    catch (Exception ex)
                    {
                        // The message lists every selection across all roots. The recursion
                        // continues with the same selection after recording the error.
                        var allSelected = rootConditions.SelectMany(x => x.SelectedConditions);
                        OccurredError(null, "[選択状態の解決]失敗 ⇒ " + GetHandleExpenseKindName() + " " + GetCurrentCondition(allSelected) + ex.Message);
                        isError = true;
                    }

                    // A chosen node that has children is refined first, depth-first at index 0
                    // under the same root, before the next root is tried.
                    if (childCondition.HasChild && conditions.Any(x => x.ConditionCode == childCondition.ConditionCode && x.ParentNode == childCondition.Node))
                    {
                        /// 子テーブルが存在する場合は、再帰処理を回す(正しい条件が作成されるまで再帰処理で行う)
                        ExpenseKindConditionCheck(childCondition.Node, rootConditions, visibleRootConditions, conditions, null, 0, rootIndex, ref isError);
                    }
                    else
                    {
                        var nextIndex = rootIndex + 1;
                        // Root visibility is queried again after this selection, because choosing
                        // here can show or hide later roots.
                        var nextVisibleRootConditions = rootConditions.Where(x => x.RpIsVisible.Value);
                        // For example, root R1 with children a and b and root R2 with c and d give
                        // the combinations (a,c), (a,d), (b,c) and (b,d), so four builds run.
                        if (nextIndex < nextVisibleRootConditions.Count())
                        {
                            /// 次のルートコンボボックスが存在する場合は次のルートコンボボックスの再帰処理を行う。
                            ExpenseKindConditionCheck(0, rootConditions, nextVisibleRootConditions, conditions, null, 0, nextIndex, ref isError);
                        }
                        else
                        {
                            /// 存在しない場合は生成処理経費区分生成テストを行う
                            if (GenerateExpenseKindTest(rootConditions))
                            {
                                isError = true;
                            }
                        }
                    }
                    // The choice is undone after all deeper combinations are done, so the next
                    // sibling starts from this level's cleared state. Recalculation waits until
                    // the next selection.
                    rootCondition.SelectedConditions.Remove(childCondition);
                    childCondition.IsSelected.Value = false;
                    childCondition.ConditionItemValue.Value = string.Empty;
                }

                // Siblings are handled by another recursive call rather than a loop, so the stack
                // depth grows with the number of choices.
                var nextChildIndex = index + 1;
                if (nextChildIndex < childConditions.Count())
                {
                    /// 別の選択肢が存在する場合は再帰処理をして選択肢の組み合わせ分処理を行う。
                    ExpenseKindConditionCheck(parentNode, rootConditions, visibleRootConditions, conditions, childConditions, nextChildIndex, rootIndex, ref isError);
                }
            }
        }

        /// <summary>
        /// 経費区分生成処理
        /// </summary>
        /// <param name="rootConditions">条件ルートコンボボックスビューモデルコレクション</param>
        /// <returns>エラー判定値</returns>
        private static bool GenerateExpenseKindTest(ObservableCollection<RootConditionListItemViewModel> rootConditions)
        {
            var isError = false;
            // Only selected Input items with a non-empty validation message are reported, and one
            // message is raised per root.
            foreach (var rootCondition in rootConditions)
            {
                /// 入力チェック
                var inputErrorMassage = rootCondition.SelectedConditions
                    .Where(x => x.InputType.Type == ExpenseKindConditionInputType.Types.Input && !string.IsNullOrEmpty(x.InputValueErrorMassage))
                    .Select(x => $"[{x.ConditionItemCode}]:[{x.ConditionTitle}] = {x.InputValueErrorMassage}")
                    .ToArray();

                // For example, two bad inputs become "[I1]:[T1] = msg1" and ",[I2]:[T2] = msg2",
                // joined by a newline and a comma.
                var errorString = string.Join($"{Environment.NewLine}," , inputErrorMassage);
                if (!string.IsNullOrEmpty(errorString))
                {
                    OccurredError(null, "[入力値]エラー ⇒ " + GetHandleExpenseKindName() + " " + errorString);
                    isError = true;
                }
            }

            var selected = rootConditions
                .SelectMany(x => x.SelectedConditions);

            // The description is built once and used for both the progress event and the failure
            // message.
            var currentCondition = GetCurrentCondition(selected);

            try
            {
                // The event is inside the try block, so a handler that throws is also reported as
                // a build failure.
                ChangedTestDataName(null, currentCondition);
                // The entity is built only to show that construction succeeds, and its result is
                // discarded here.
                CreateExpenseKindEntity(selected);
            }
            catch
            {
                // The exception text is not included, unlike the resolution error above.
                OccurredError(null, "[経費区分生成]失敗 ⇒ " + GetHandleExpenseKindName() + " " + currentCondition);
                isError = true;
            }

            return isError;
        }

        /// <summary>
        /// 選択項目コレクションから経費区分エンティティクラスを作成する
        /// </summary>
        /// <param name="selected">選択項目コレクション</param>
        /// <returns>経費区分エンティティクラス</returns>
        public static ExpenseKindEntity CreateExpenseKindEntity(IEnumerable<ExpenseKindConditionExtensionEntity> selected)
        {
            // Each selection becomes a plain condition entity. The input type is converted to
            // ConditionInputType by its numeric value.
            var expenseKindConditions = selected.Select(x => new ExpenseKindConditionEntity(
                    x.ConditionCode,
                    x.ParentNode,
                    x.Node,
                    x.ConditionItemCode,
                    (ConditionInputType)x.InputType.Type,
                    x.ConditionTitle,
                    x.ConditionItemValue.Value,
                    x.ConditionSelectionFactor.Value
                   )).ToArray();

            /// 条件付けが出来たら経費区分作成完了
            var generatedExpenseKind = new ExpenseKindEntity(
                CurrentExpenseKindYears.ExpenseKindYear.Value,
                CurrentExpenseKindYears.ExpenseKindMonth.Value,
                CurrentExpenseKindYears.ExpenseKindRevision.Value,
                CurrentExpenseKind.ExpenseKindCategoryCode,
                CurrentExpenseKind.ExpenseKindCode,
                CurrentExpenseKindCategory.Node,
                null, expenseKindConditions, ExpenseKindConditionStateType.Valid);


            // Built from the static run fields, so it works only while a test is running.
            return generatedExpenseKind;
        }

        /// <summary>
        /// Builds the skip list. Each root gets the first visible recommended item directly under
        /// it, and roots without a recommended item are left out. It uses its own calculation
        /// manager and no static state, so it can run outside a test.
        /// </summary>
        public static List<ExpenseSkipListItemViewModel> CreateRootConditionsWithRecomendChild(ExpenseKindUnitPriceKindEntity expenseKindYears, ExpenseKindGridRowViewModel expenseKind, ReactiveProperty<bool> rpIsEnabled)
        {
            var result = new List<ExpenseSkipListItemViewModel>();
            /// 共通テーブル取得
            var commonTableCell = GetExpenseKindCommonTable(expenseKindYears);
            /// 条件マスター取得
            var conditions = GetExpenseKindConditions(expenseKindYears, expenseKind);

            var conditionDisableConditions = GetExpenseKindConditionDisableConditions(expenseKindYears, expenseKind);
            /// 経費区分条件金額計算管理クラス
            var conditionGrossCalculationManager = new ExpenseKindConditionGrossCalculationManager(commonTableCell, conditionDisableConditions, conditions);
            // Visibility is only meaningful after this first full calculation, and the query below
            // filters on it.
            conditionGrossCalculationManager.Calculate(true);
            // 経費区分 ルート条件作成
            foreach (var rootCondition in CreateRootConditions(conditionGrossCalculationManager, conditions))
            {
                var recomend = conditions
                    .Where(x => x.IsVisible.Value && x.ConditionCode == rootCondition.ConditionCode && x.ParentNode == rootCondition.Node)
                    .FirstOrDefault(x => x.Recommend.Value);


                if (recomend != null)
                {
                    // rpIsEnabled is passed through to each item so that one property controls
                    // every entry.
                    result.Add(new ExpenseSkipListItemViewModel(rootCondition.Condition, recomend.ConditionItemCode, rpIsEnabled));
                }
            }
            return result;
        }

        private static string GetHandleExpenseKindName()
        {
            string year = CurrentExpenseKindYears.ExpenseKindYear.Value;
            string month = CurrentExpenseKindYears.ExpenseKindMonth.Value;
            short revision = CurrentExpenseKindYears.ExpenseKindRevision.Value;
            string categoryCode = CurrentExpenseKindYears.ExpenseKindCategoryCode.Value;

            // For example, year Y, month M, revision 3 and category C give
            // "[Y/M-Revision:3]【[C]:[name]】".
            return $"[{year}/{month}-Revision:{revision}]【[{categoryCode}]:[{CurrentExpenseKind.ExpenseKindName}]】";
        }

        private static string GetCurrentCondition(IEnumerable<ExpenseKindConditionExtensionEntity> selected)
        {
            // Roots are left out. Input items add their value, as in "[C1:Size=(1)]", while
            // selection items show only the code and the title.
            var strings = selected.Where(x => x.ParentNode > 0)
                 .Select(x => $"[{x.ConditionCode}:{x.ConditionTitle}{(x.InputType.Type == ExpenseKindConditionInputType.Types.Input ? "=(" + x.ConditionItemValue.Value + ")" : string.Empty)}]")
                 .ToArray();

            // Wraps the parts in 条件【...】, joined by commas. No selections give 条件【】.
            return $"条件【{string.Join(",", strings)}】";
        }

        public static void StopOrRestart()
        {
            // The pause or resume is applied at the recursion's next entry, not in the middle of a
            // calculation.
            IsWaitTask = !IsWaitTask;
        }

        public static void Cancel()
        {
            /// キャンセルトークンを取得
            Cancellation?.Cancel();
            // The pause is cleared as well, so a paused loop wakes up and sees the cancellation.
            IsWaitTask = false;
        }

        private static void Reset()
        {
            // The run fields are cleared only when a token exists. IsWaitTask below is cleared
            // every time.
            if (Cancellation != null)
            {
                Cancellation.Dispose();
                Cancellation = null;
                TestTask = null;

                CurrentExpenseKindYears = null;
                CurrentExpenseKindCategory = null;
                CurrentExpenseKind = null;

                CurrentConditionGrossCalculationManager = null;
                CurrentInputManager = null;
            }

            IsWaitTask = false;
        }
        #endregion
    }
}
