/*
 * Runs an automated creation test over a slice of price tables on a background task and reports
 * every problem through static events. Excute builds a stack for each table.
 * PriceTableGenerateTest then has PriceTableConditionCheck walk every combination of visible
 * conditions depth first, filling in selections, defaults or derived test numbers. On each
 * complete combination the detail lines are generated and those carrying errors (or warnings) are
 * reported, while child price tables found among them are tested recursively. The pause flag,
 * cancellation source, held input values and connection pool are all static and shared, so a
 * second Excute replaces the state of the first run.
 */
using Privizo.Common.Manager;
using Privizo.Common.Utility;
using Privizo.Core;
using Privizo.Core.Entities;
using Privizo.Core.StackData;
using Privizo.Function.DaikaHyouSentaku.Model.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.MaterialSelections;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Function.DaikaHyouSentaku.Model.Managers
{
    /// <summary>
    /// 代価表テスト用マネージャー
    /// </summary>
    public static class PriceTableTestManager
    {
        #region //フィールド
        /// <summary>
        /// Handle of the background run started by Excute; Reset clears it together with the
        /// cancellation source.
        /// </summary>
        private static Task TestTask { get; set; }

        /// <summary>
        /// Shared by every loop and recursion level; a null value is read as cancelled, so once
        /// Reset has run all pending checks stop.
        /// </summary>
        private static CancellationTokenSource Cancellation { get; set; }
        #endregion

        #region //プロパティ
        /// <summary>
        /// Pause flag polled once per second at the start of each table and each condition step;
        /// toggled by StopOrRestart and cleared by Cancel and Reset.
        /// </summary>
        public static bool IsWaitTask { get; private set; }
        /// <summary>
        /// When true, details with warnings are treated like those with errors, both when choosing
        /// which detail lines to inspect and when deciding whether to output them.
        /// </summary>
        public static bool IsOutputWarning { get; set; }
        /// <summary>
        /// 条件入力値(テスト用)
        /// </summary>
        private static string ConditionInputTestValue { get; set; }
        /// <summary>
        /// 使用した入力値保持ディクショナリー
        /// </summary>
        private static Dictionary<string, decimal> UseInputHoldValueDic { get; } = new Dictionary<string, decimal>();
        private static readonly object UseInputHoldValueLock = new object();
        #endregion

        #region //定数
        /// <summary>
        /// Substituted into handle names when the display code or name is empty, so every log line
        /// keeps the same bracket shape.
        /// </summary>
        private const string NoDisplayCodeHandleName = "NoDisplayCode";
        private const string NoNameHandleName = "NoName";
        #endregion

        /// <summary>
        /// Opened per run in Excute and passed to detail generation; Reset disposes the previous
        /// run's pool before a new one is created.
        /// </summary>
        private static BasicUnitPriceDBConnectionPool BasicUnitPriceDBConnectionPool;

        /// <summary>
        /// 指定範囲の代価表に対して作成テストを実行します。
        /// </summary>
        /// <param name="endIndex">終了インデックス</param>
        /// <param name="stardIndex">開始インデックス</param>
        /// <param name="conditionInputValue">条件入力値</param>
        /// <param name="standard">規格</param>
        /// <param name="standardCategory">規格区分</param>
        /// <param name="sendSlackFlg">slack送信flg</param>
        public static void Excute(int stardIndex, int endIndex, double conditionInputValue, PriceTableStandardEntity standard, StandardCategoryEntity standardCategory, bool sendSlackFlg)
        {
            // The manager lists the tables and builds the stack for each one inside the background
            // task below, which reaches it through the closure, and is released when that task ends,
            // fails or is cancelled before it starts.
            var priceTableSelectionManager = new PriceTableSelectionManager(CoreContext.StackManager);
            // Fallback value typed into input conditions that have no default, formatted with
            // the current culture.
            ConditionInputTestValue = conditionInputValue.ToString();
            lock (UseInputHoldValueLock) { UseInputHoldValueDic.Clear(); }
            // Must run before the new token source is created, because it disposes and nulls
            // whatever source a previous run left behind.
            Reset();
            Cancellation = new CancellationTokenSource();
            var runCancellation = Cancellation;
            //仮積マスタ用
            BasicUnitPriceDBConnectionPool = new BasicUnitPriceDBConnectionPool(CoreContext.Construction.UnitPriceKind.BasicUnitPrices);
            // Runs detached, so Excute returns at once and progress, errors and completion
            // reach the caller only through the static events; passing the token keeps the
            // task from starting at all if cancelled first.
            TestTask = Task.Run(() =>
            {
                var priceTables = priceTableSelectionManager.Construction.PriceTableAccessor.GetPriceTableList(standard.ToPriceTableStandardCore(), standardCategory, 0);
                // Original yardstick, machine operation and construction package tables are
                // excluded before slicing. Take then Skip keeps zero-based positions
                // stardIndex to endIndex-1, e.g. start 10 and end 20 test the eleventh to
                // twentieth remaining tables, and an end at or below the start tests nothing.
                foreach (var priceTable in priceTables.Where(x => x.ElementType != PriceTableElementType.OriginalYardstick && x.ElementType != PriceTableElementType.OriginalMachineOperation && x.ElementType != PriceTableElementType.OriginalConstructionPackage).ToArray().Take(endIndex).Skip(stardIndex))
                {
                    // Waits in one-second steps while paused; Cancel clears the flag so a
                    // paused run can reach the cancellation check below.
                    while (IsWaitTask)
                    {
                        Task.Delay(1000).Wait();
                    }
                    // Stops the whole run without the finished event once cancelled, or once
                    // Reset has nulled the source.
                    if (Cancellation?.Token.IsCancellationRequested ?? true)
                    {
                        break;
                    }
                    // Any exception, whether from stack creation or from the recursive
                    // condition test, lands in the catch below and is reported as a creation
                    // failure for this table, after which the loop moves on.
                    try
                    {
                        //積上作成
                        if (priceTableSelectionManager.CreateNewPriceTableByDebugExecuting(priceTable, standard, standardCategory).Stack is PriceTablePriceTableSelectionEntity priceTableSelectionEntity)
                        {
                            //通知
                            var handleName = GetHandleStackName(priceTableSelectionEntity);
                            // Tells listeners, by handle name, which table is now under test.
                            ChangedTestDataName(null, handleName);
                            //代価表作成テスト
                            var isError = PriceTableGenerateTest(priceTableSelectionEntity, false);
                            // ⇒異常有のときSlack通知
                            if (isError && sendSlackFlg)
                            {
                                // Sent only for tables whose walk reported at least one
                                // condition, stage or detail problem.
                                SendSlackManager.Send("Privizo", $"[エラー発生] {handleName}");
                            }
                        }
                        else
                        {
                            // Routes a stack that is not a price table selection into the same
                            // failure report as a creation exception.
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        // Built from the list entry rather than the stack, because no usable
                        // stack exists at this point.
                        var displayCode = string.IsNullOrEmpty(priceTable.DisplayCode) ? NoDisplayCodeHandleName : priceTable.DisplayCode;
                        var name = string.IsNullOrEmpty(priceTable.Name) ? NoNameHandleName : priceTable.Name;
                        OccurredError(null, $"[積上生成]失敗 ⇒ {priceTable.PriceTableCode}【[{displayCode}]:[{name}]】");
                        // ⇒Slack通知
                        if (sendSlackFlg)
                        {
                            SendSlackManager.Send("Privizo", $"[エラー発生] {priceTable.PriceTableCode}【[{displayCode}]:[{name}]】");
                        }
                    }
                    // Progress is raised once per processed table, failed ones included,
                    // unless the run was cancelled meanwhile.
                    if (!(Cancellation?.Token.IsCancellationRequested ?? true))
                    {
                        ProgressDataTest(null, null);
                    }
                }
                if (!(Cancellation?.Token.IsCancellationRequested ?? true))
                {
                    // Raised only when the loop ended without cancellation, so listeners can
                    // tell a completed run from a stopped one.
                    FinishedDataTest(null, null);
                }
                // Releases the token source and connection pool at the end of every run,
                // cancelled or not, unless a newer run has already replaced them.
                if (Cancellation == runCancellation)
                {
                    Reset();
                }
            }, Cancellation.Token).ContinueWith(_ => priceTableSelectionManager.Dispose());
        }

        #region //子代価表テストメソッド
        /// <summary>
        /// 代価表作成テスト
        /// </summary>
        /// <param name="headerStack">ヘッダースタック</param>
        /// <param name="isChildPriceTable">親代価表テストから呼び出されたか</param>
        private static bool PriceTableGenerateTest(PriceTablePriceTableSelectionEntity headerStack, bool isChildPriceTable)
        {
            // Same pause and cancel gate as the outer loop, because child table tests enter here
            // directly.
            while (IsWaitTask)
            {
                Task.Delay(1000).Wait();
            }
            if (Cancellation?.Token.IsCancellationRequested ?? true)
            {
                // Returning false means a cancelled test never counts as an error.
                return false;
            }

            //条件読込み
            var conditionManager = headerStack.ConditionManager;
            // A table without conditions is treated as passing, and no details are generated for
            // it.
            if (conditionManager.HasAnyConditions)
            {
                var level0conditions = conditionManager.GetLevel0Conditions().Where(x => x.IsVisible.Value);
                if (level0conditions.Any())
                {
                    //子代価表由来の場合は前回状態を戻す
                    if (isChildPriceTable)
                    {
                        // Clears every condition currently selected on this child's manager so the
                        // walk starts from blank values.
                        foreach (var childCondition in conditionManager.Conditions.Where(x => x.IsSelected.Value))
                        {
                            ConditionUtility.ClearValue(childCondition);
                        }
                    }

                    // These three lists live for one header test only and stop the same condition
                    // error, child table or detail error from being handled twice while
                    // combinations are walked.
                    var errorOutputedConditionList = new List<string>();
                    var testedChildPriceTableList = new List<string>();
                    var errorOutputedDetailCodeList = new List<string>();

                    // The held input values are static, so starting a child test here also drops
                    // the values the parent walk was holding; the parent recomputes them the next
                    // time it visits the same key.
                    lock (UseInputHoldValueLock) { UseInputHoldValueDic.Clear(); }
                    var isError = false;
                    // The walk starts at the first option of the first level-0 condition with no
                    // parent, and any problem reported anywhere in it sets isError.
                    PriceTableConditionCheck(conditionManager, headerStack, null, level0conditions, null, 0, 0, testedChildPriceTableList, errorOutputedConditionList, errorOutputedDetailCodeList, ref isError);
                    return isError;
                }
                else
                {
                    // Conditions exist but none is visible at level 0, so no walk is possible and the
                    // table counts as failed.
                    OccurredError(null, $"[条件レべル０]未設定 ⇒ {GetHandleStackName(headerStack)}");
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 代価表条件チェック
        /// </summary>
        /// <param name="conditionManager">条件マネージャー</param>
        /// <param name="headerStack">ヘッダースタック</param>
        /// <param name="parentLevel">親条件</param>
        /// <param name="level0conditions">レベル0条件</param>
        /// <param name="childConditions">子条件</param>
        /// <param name="index">インデックス</param>
        /// <param name="level0Index">レベル0条件のインデックス</param>
        /// <param name="testedChildPriceTableList">テスト済み子代価表リスト</param>
        private static void PriceTableConditionCheck(ConditionManager conditionManager, PriceTablePriceTableSelectionEntity headerStack, PriceTableConditionEntity parentLevel, IEnumerable<PriceTableConditionEntity> level0conditions, IEnumerable<PriceTableConditionEntity> childConditions, int index, int level0Index, List<string> testedChildPriceTableList, List<string> errorOutputedConditionList, List<string> errorOutputedDetailCodeList, ref bool isError)
        {
            // Checked on every step, because the walk recurses once per option and per level and
            // must still respond to pause and cancel.
            while (IsWaitTask)
            {
                Task.Delay(1000).Wait();
            }
            if (Cancellation?.Token.IsCancellationRequested ?? true)
            {
                return;
            }
            // Without a parent, the level-0 condition at level0Index is the parent whose options
            // are enumerated.
            var parent = parentLevel ?? level0conditions.ElementAt(level0Index);
            if (childConditions is null)
            {
                // Options are fetched by the parent's code and node, keeping only visible ones;
                // since this is a lazy query, each sibling call that receives it reads it again by
                // position.
                childConditions = conditionManager.GetConditions(parent.ConditionCode.Value, parent.Node.Value).Where(x => x.IsVisible.Value);
            }
            // Null when index runs past the options, for example on an empty option list; the step
            // then only checks for a next sibling.
            var selectEntity = childConditions.ElementAtOrDefault(index);
            // 代入対象が無かった場合は何もしない
            if (selectEntity != null)
            {
                //エラー判定
                var isLocalError = false;
                // 代入対象の条件を選択状態にする

                conditionManager.SelectCondition(selectEntity, false);
                #region //入力タイプ毎に処理を変更
                // 選択肢
                switch (selectEntity.InputType)
                {
                    // Selection options take the manager's default choice, and no error check is
                    // made for them.
                    case ConditionInputType.Selection:
                        // デフォルトを選択
                        conditionManager.SetSelectionValue(selectEntity);
                        break;
                    // 入力
                    case ConditionInputType.Input:
                        // A default entered on the condition wins over the run's test value.
                        var inputValue = !string.IsNullOrEmpty(selectEntity.DefaultInputValue.Value) ?
                            selectEntity.DefaultInputValue.Value : ConditionInputTestValue;
                        conditionManager.SetInputValue(selectEntity, inputValue, false);
                        #region //入力値チェック あり時
                        // Derived values are only computed when the condition has both a check
                        // formula and an error message.
                        if (!string.IsNullOrEmpty(selectEntity.InputCheckFormula) && !string.IsNullOrEmpty(selectEntity.InputValueErrorMassage))
                        {
                            var placeHolderValue = selectEntity.PlaceHolderValue.Value;
                            // The key combines condition code, node, item code and placeholder
                            // text, so repeated visits to the same input across combinations reuse
                            // one value within a header test.
                            var inputHoldValueKey = $"{selectEntity.ConditionCode.Value}.{selectEntity.Node}.{selectEntity.ConditionItemCode}:{placeHolderValue}";
                            // Defaults to 0; if no numbers are found below, 0 is what gets stored
                            // and entered.
                            var useInputHoldValue = (decimal)0;
                            bool hasInputHoldValue;
                            lock (UseInputHoldValueLock)
                            {
                                hasInputHoldValue = UseInputHoldValueDic.TryGetValue(inputHoldValueKey, out useInputHoldValue);
                            }
                            //同じ入力による条件チェックに対して、すでに入力された場合は値を取得
                            if (!hasInputHoldValue)
                            {
                                var formula = selectEntity.InputCheckFormula;
                                // With a placeholder, the numbers shared by placeholder and
                                // formula are used; otherwise only the formula's own numbers.
                                var numbers = !string.IsNullOrEmpty(placeHolderValue) ?
                                    GetHolderNum(placeHolderValue, formula) : GetInputCheckFormulaNum(formula);
                                if (numbers.Any())
                                {
                                    // For an OR formula a value is derived from the first and last
                                    // numbers, whichever order they come in.
                                    if (formula.Contains("OR"))
                                    {
                                        var max = Math.Max(numbers.FirstOrDefault(), numbers.LastOrDefault());
                                        var min = Math.Min(numbers.FirstOrDefault(), numbers.LastOrDefault());
                                        //区切り単位がflgの場合
                                        if (placeHolderValue?.Contains("#") == true)
                                        {
                                            // When the placeholder contains #, the value goes
                                            // above the range: numbers 10 and 20 give 20 + max(1,
                                            // 10) = 30.
                                            useInputHoldValue = max + Math.Max(1, min);
                                        }
                                        else
                                        {
                                            // Otherwise the value lies a tenth of the way into the
                                            // range and at least 0.1 above the low end: 10 and 20
                                            // give 10 + 10 × 0.1 = 11, while 3 and 3 give 3 + 1 ×
                                            // 0.1 = 3.1.
                                            useInputHoldValue = Utility.AddDecimal(min, Utility.MultiplyDecimal(Math.Max((decimal)1, Utility.SubtractDecimal(max, min)), (decimal)0.1));
                                        }
                                    }
                                    else
                                    {
                                        // Uses the first number, which is the smallest when the
                                        // list comes straight from the formula, since that list is
                                        // sorted.
                                        var num = numbers.FirstOrDefault();
                                        // The step is 1 for numbers above 1 and 0.1 otherwise, so
                                        // the derived value stays close to small limits.
                                        var addValue = num > 1 ? 1 : (decimal)0.1;
                                        // For ＜ the value is stepped up from the number, e.g. 5
                                        // gives 6 and 0.5 gives 0.6; for ＞ it is stepped down,
                                        // e.g. 5 gives 4; any other formula uses the number as it
                                        // is.
                                        if (formula.Contains("＜") || formula.Contains("<"))
                                        {
                                            //より小さい(<)
                                            useInputHoldValue = Utility.AddDecimal(num, addValue);
                                        }
                                        else if (formula.Contains("＞") || formula.Contains(">"))
                                        {
                                            //より大きい(＞)
                                            useInputHoldValue = Utility.SubtractDecimal(num, addValue);
                                        }
                                        else
                                        {
                                            useInputHoldValue = num;
                                        }
                                    }
                                }
                                // The derived value is held so that every later visit with the
                                // same key enters the identical number.
                                inputValue = useInputHoldValue.ToString();
                                lock (UseInputHoldValueLock) { UseInputHoldValueDic.Add(inputHoldValueKey, useInputHoldValue); }
                                // Overwrites the default or test value entered above.
                                conditionManager.SetInputValue(selectEntity, inputValue, false);
                            }
                            //同じ条件に対して入力値は一致するはず
                            else
                            {
                                conditionManager.SetInputValue(selectEntity, useInputHoldValue.ToString(), false);
                            }
                        }
                        #endregion
                        //エラー時は異常を出力する
                        if (!string.IsNullOrEmpty(selectEntity.InputValueErrorMassage))
                        {
                            // isLocalError stops this option from being resolved or descended
                            // into, while isError marks the whole header test as failed.
                            isLocalError = true;
                            isError = true;
                            //エラー出力
                            var errorInfo = $"{selectEntity.InputValueErrorMassage} ⇒ 入力値[{inputValue}]";
                            // Reported at most once per condition key per header test, through the
                            // local helper below.
                            OccurredErrorMethod("[入力値]不正", errorInfo);
                        }
                        break;

                    // 材料情報
                    case ConditionInputType.Reference:
                        // Only the first material candidate is tried; when there is none, the
                        // option counts as an error.
                        var material = conditionManager.GetConditionMaterialSelections(selectEntity).FirstOrDefault();
                        if (material != null)
                        {
                            selectEntity.IsSelected.Value = true;
                            //積上の場合は基準数量１の単価情報として返す
                            if (material.UnitPriceType == UnitPriceType.EstimatedUnitPrice)
                            {
                                conditionManager.SetReferenceValue(selectEntity, new SelectedMaterialEntity(material.BasicUnitPriceCode, material.BasicUnitPriceDisplayCode, material.BasicUnitPriceDisplaySubCode, material.BasicUnitPriceName, material.BasicUnitPriceStandardName, @"1", material.Unit, "100", true));
                            }
                            else
                            {
                                conditionManager.SetReferenceValue(selectEntity, new SelectedMaterialEntity(material));
                            }
                        }
                        else
                        {
                            isLocalError = true;
                            isError = true;
                            OccurredErrorMethod("[材料情報]未設定", string.Empty);
                        }
                        break;
                }
                #endregion
                // A failed option is cleared and its subtree is not walked, but the sibling
                // options after it are still tried below.
                if (isLocalError)
                {
                    ConditionUtility.ClearValue(selectEntity);
                }
                //エラー以外の場合
                else
                {
                    try
                    {
                        // Applies the new selection to dependent conditions; a failure is
                        // reported, and the walk still continues into children or the next level.
                        conditionManager.ResolveConditionChange(false);
                    }
                    catch (Exception ex)
                    {
                        OccurredError(null,
                        $"[選択状態の解決]失敗 ⇒ {GetHandleStackName(headerStack)} {getSelectedCondition()}{ex.Message}");
                        isError = true;
                    }

                    // ---- 子要素進行！(選択先の候補がある場合も同様!) ----
                    if (selectEntity.HasChild)
                    {
                        // 子要素の条件をクリアする
                        foreach (var childCondition in conditionManager.Conditions.Where(x => x.IsSelected.Value && x.ConditionCode.Value == selectEntity.ConditionCode.Value && x.Node.Value > selectEntity.Node.Value))
                        {
                            // Clears deeper-node selections of the same condition code left over
                            // from a previous option before descending.
                            ConditionUtility.ClearValue(childCondition);
                        }
                        // Descends to the first option under the chosen one, keeping the same
                        // level-0 position; the walk moves on to the next level-0 condition only
                        // from a leaf.
                        PriceTableConditionCheck(conditionManager, headerStack, selectEntity, level0conditions, null, 0, level0Index, testedChildPriceTableList, errorOutputedConditionList, errorOutputedDetailCodeList, ref isError);
                    }
                    else
                    {
                        // 次のレベル0条件を進める
                        var visibleLevel0Conditions = conditionManager.GetLevel0Conditions().Where(x => x.IsVisible.Value);
                        // Visible level-0 conditions are re-read after resolving, so the next
                        // position is counted among those visible now.
                        if ((level0Index + 1) < visibleLevel0Conditions.Count())
                        {
                            var nextconditions = visibleLevel0Conditions.Skip(level0Index + 1);

                            var nextLevelCodes = nextconditions?.Select(x => x.ConditionCode.Value) ?? Enumerable.Empty<string>();
                            if (nextLevelCodes.Any())
                            {
                                // 同条件コードで引き継がれている項目をクリアする
                                foreach (var childCondition in conditionManager.Conditions.Where(x => x.IsSelected.Value && nextLevelCodes.Contains(x.ConditionCode.Value)))
                                {
                                    // Selections already held under the remaining level-0 codes
                                    // are cleared, so each combination of the earlier levels
                                    // starts the later levels blank.
                                    ConditionUtility.ClearValue(childCondition);
                                }
                            }
                            // Passes the fresh visible list as level0conditions, so later steps
                            // and error heads index into it.
                            PriceTableConditionCheck(conditionManager, headerStack, null, visibleLevel0Conditions, null, 0, level0Index + 1, testedChildPriceTableList, errorOutputedConditionList, errorOutputedDetailCodeList, ref isError);
                        }
                        else
                        {
                            // 最後の条件まで進めたら補正及び数量算内容を表示していく
                            if (!conditionManager.IsConditionCommitted.Value)
                            {
                                // The three nested stages each catch on their own, so the report
                                // names the stage that failed and the later stages are skipped.
                                try
                                {
                                    // 選択されている条件に対し、条件補正パターンの条件を再度考慮する必要がある
                                    conditionManager.ResolveCorrectionConditions(false);
                                    try
                                    {
                                        // ヘッダー補正を抽出する
                                        conditionManager.SetHeaderCorrections();
                                        try
                                        {
                                            //条件表示
                                            var currentCondition = getSelectedCondition();
                                            // Listeners see the full combination under test, with
                                            // entered values shown for input conditions.
                                            ChangedConditionName(null, currentCondition);
                                            // 明細を取得する
                                            conditionManager.PriceTable.PriceTableSelectionManager.CreatePriceTableDetails(
                                                conditionManager.PriceTable,BasicUnitPriceDBConnectionPool
                                                , false);
                                            // Only visible detail stacks directly under the header
                                            // are inspected.
                                            var detailStacks = headerStack.PriceTableSelectionManager.GetPriceTableChildrenNodes(headerStack.StackId).Select(x => x.Stack).OfType<BasePriceTableSelectionEntity>().Where(x => !x.IsHidden.Value);
                                            // Set by each child table check: true when that child
                                            // had already been tested in this header test, and
                                            // while it is true small sundry expense lines are
                                            // skipped.
                                            var isEmergencyExecute = false;
                                            foreach (var childStack in detailStacks)
                                            {
                                                #region //エラー抽出
                                                // エラー設定されている場合は必ず異常扱いとする かつ 未出力の異常の場合のみ出力する
                                                if (IsOutputWarning ? childStack.HasErrorOrWarning.Value : childStack.HasError.Value)
                                                {
                                                    #region //個別明細テスト
                                                    // 子代価表の場合
                                                    if (childStack is PriceTablePriceTableSelectionEntity childPriceTableStack)
                                                    {
                                                        var childHandleName = GetHandleChildStackName(childPriceTableStack);
                                                        // Each child table is walked once per header test,
                                                        // and its own detail status is reported after its
                                                        // walk.
                                                        isEmergencyExecute = executeChildPriceTableTest(childPriceTableStack, childHandleName, currentCondition, ref isError);
                                                        continue;
                                                    }
                                                    //常駐作業員
                                                    if (childStack is ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity standingWorkerStack)
                                                    {
                                                        var childHandleName = GetHandleChildStackName(standingWorkerStack);
                                                        //参照種別が代価表の場合
                                                        if (standingWorkerStack.ContitutionRateItem.ReferenceType.IsPriceTable())
                                                        {
                                                            // A standing worker line whose reference is a price
                                                            // table tests the first table under it like a child
                                                            // table.
                                                            var priceTableStack = standingWorkerStack.PriceTableSelectionManager.GetPriceTableChildrenNodes(standingWorkerStack.StackId).FirstOrDefault();
                                                            if (priceTableStack != null)
                                                            {
                                                                var priceTableDetail = standingWorkerStack.PriceTableSelectionManager.GetPriceTableDetail(priceTableStack.Stack.StackId);
                                                                if (priceTableDetail is PriceTablePriceTableSelectionEntity priceTableSelectionEntity)
                                                                {
                                                                    isEmergencyExecute = executeChildPriceTableTest(priceTableSelectionEntity, childHandleName, currentCondition, ref isError);
                                                                    continue;
                                                                }
                                                            }
                                                        }
                                                        // Reached when the reference is not a price table or
                                                        // no child price table was found, so the line's own
                                                        // status is reported.
                                                        displayError(childHandleName, headerStack, standingWorkerStack, currentCondition, ref isError);
                                                        continue;
                                                    }
                                                    //選択への挿入以外エラー
                                                    if (childStack is PriceTableSelectionEntity priceTableStack2)
                                                    {
                                                        // 積上時 小額雑費用をスキップ
                                                        if (isEmergencyExecute && priceTableStack2.StackType.Value is StackType.SundryExpense)
                                                        {
                                                            // Skipped only while the most recent child table
                                                            // check found an already tested table.
                                                            continue;
                                                        }
                                                        var childHandleName = GetHandleChildStackName(priceTableStack2);
                                                        displayError(childHandleName, headerStack, priceTableStack2, currentCondition, ref isError);
                                                        continue;
                                                    }
                                                    // Any other stack type is named by its display type
                                                    // and class name.
                                                    var otherHandleName = $"【[{EnumExtension.GetDisplayName(childStack.StackType.Value)}]:[{childStack.GetType().Name}]】";
                                                    displayError(otherHandleName, headerStack, childStack, currentCondition, ref isError);
                                                    #endregion
                                                }
                                                #endregion
                                            }
                                        }
                                        catch
                                        {
                                            // Covers detail creation and the inspection loop,
                                            // including exceptions thrown from nested child table
                                            // tests.
                                            OccurredError(null, $"[明細作成]失敗 ⇒ {GetHandleStackName(headerStack)} {getSelectedCondition()}");
                                            isError = true;
                                        }

                                    }
                                    catch
                                    {
                                        OccurredError(null, $"[補正リスト設定]失敗 ⇒ {GetHandleStackName(headerStack)} {getSelectedCondition()}");
                                        isError = true;
                                    }

                                }
                                catch
                                {
                                    OccurredError(null, $"[補正値算出]失敗 ⇒ {GetHandleStackName(headerStack)} {getSelectedCondition()}");
                                    isError = true;
                                }
                            }
                        }
                    }

                    // Clears this option after its whole subtree is done, so the next sibling is
                    // tried without it.
                    ConditionUtility.ClearValue(selectEntity);
                }
                #region //ローカル関数
                /// <summary>
                /// 異常出力
                /// </summary>
                /// <param name="errorTitle">エラータイトル</param>
                /// <param name="errorInfo">エラー情報</param>
                void OccurredErrorMethod(string errorTitle, string errorInfo)
                {
                    //親条件にキーを持たせる
                    var conditionKey = $"{selectEntity.ConditionCode.Value}.{selectEntity.Node}.{selectEntity.ConditionItemCode}";
                    // The key uses the option's code, node and item code, so an input error is
                    // logged once per option even though the walk revisits it in many
                    // combinations.
                    if (!errorOutputedConditionList.Contains(conditionKey))
                    {
                        //条件コード
                        var selectCondition = parentLevel != null ? (level0conditions.ElementAt(level0Index)) : parent;
                        // The head always names the current level-0 condition: with a parent it is
                        // read from level0conditions, and without one, parent already is that
                        // condition.
                        var conditionHead = $"【[{selectCondition.ConditionCode.Value}:{selectCondition.ConditionTitle}]" + $" select=[{selectCondition.ConditionCode.Value}.{selectEntity.Node}.{selectEntity.ConditionItemCode.Value}:{selectEntity.ConditionTitle}]】";
                        var outErrorInfo = $"{errorTitle} ⇒ {GetHandleStackName(headerStack)}{conditionHead} {errorInfo}";
                        OccurredError(null, outErrorInfo);
                        //エラー出力済みのものを追加
                        errorOutputedConditionList.Add(conditionKey);
                    }
                }
                /// <summary>
                /// 選択中条件情報取得
                /// </summary>
                string getSelectedCondition()
                {
                    // Lists every selected condition in manager order and adds the entered value
                    // for input types, e.g. [C1:Width=(1.5)].
                    var list = conditionManager.Conditions.Where(x => x.IsSelected.Value)
                        .Select(x => $"[{x.ConditionCode.Value}:{x.ConditionTitle}{(x.InputType is ConditionInputType.Input ? $"=({x.ConditionItemValue.Value})" : string.Empty)}]");
                    return $"条件【{string.Join(",", list)}】";
                }
                /// <summary>
                /// 個別明細テスト
                /// </summary>
                /// <param name="handleName">ハンドル名</param>
                /// <returns>テスト済か</returns>
                bool executeChildPriceTableTest(PriceTablePriceTableSelectionEntity childPriceTableStack, string handleName, string currentCondition, ref bool isError)
                {
                    // Keyed by price table code, so a child reached from several combinations or
                    // detail lines is walked only once.
                    if (!testedChildPriceTableList.Contains(childPriceTableStack.PriceTableCode.Value))
                    {
                        OccurredError(null, $"--子代価表テスト[{GetHandleStackName(headerStack)}] ⇒ [{GetHandleStackName(childPriceTableStack)}]--");
                        //代価表作成テスト
                        testedChildPriceTableList.Add(childPriceTableStack.PriceTableCode.Value);
                        // The code is recorded before recursing, so a child that reaches itself
                        // again is not re-entered; the parent's error flag is kept if the child
                        // passes.
                        isError = PriceTableGenerateTest(childPriceTableStack, true) || isError;
                        displayError(handleName, headerStack, childPriceTableStack, currentCondition, ref isError);
                        // false means the child was tested just now; true means it had been tested
                        // before, which the caller uses to skip sundry expense lines.
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                /// <summary>
                /// エラー出力
                /// </summary>
                /// <param name="handleName">ハンドル名</param>
                void displayError(string handleName, PriceTablePriceTableSelectionEntity headerStack, BasePriceTableSelectionEntity childStack, string currentCondition, ref bool isError)
                {
                    //明細Codeと状態Code
                    var statusCodes = childStack.Status.Select(x => x.StatusCode.Value);
                    // The key joins the header code, handle name and status codes, so the same
                    // detail problem seen in many combinations is logged once per header test.
                    var detailKey = $"{headerStack.PriceTableCode.Value}{handleName}{string.Join(",", statusCodes)}";
                    // Outputs only details that still show a problem and have not yet been logged
                    // under this key.
                    if ((IsOutputWarning ? childStack.HasErrorOrWarning.Value : childStack.HasError.Value) && !errorOutputedDetailCodeList.Contains(detailKey))
                    {
                        //エラーが無ければ出力しない(警告もはいる)
                        var statusCodeDisplayValues = string.Join(",",
                            statusCodes.Select(x => Privizo.Properties.ErrorMessageResource.ResourceManager.GetString(x) ?? x));
                        OccurredError(null, "[明細状態エラー]" + Environment.NewLine + $" ⇒ {GetHandleStackName(headerStack)} {currentCondition}" + Environment.NewLine + $" ⇒ {handleName} {statusCodeDisplayValues}");
                        //エラー出力済みのものを追加
                        errorOutputedDetailCodeList.Add(detailKey);
                        isError = true;
                    }
                }
                #endregion
            }

            // Siblings are tried after the current option's subtree, giving depth-first order;
            // each sibling adds a recursion level, so the depth grows with the number of options.
            var index2 = index + 1;
            if (index2 < childConditions.Count())
            {
                PriceTableConditionCheck(conditionManager, headerStack, parent, level0conditions, childConditions, index2, level0Index, testedChildPriceTableList, errorOutputedConditionList, errorOutputedDetailCodeList, ref isError);
            }
        }

        /// <summary>
        /// 代価表ハンドル名取得
        /// </summary>
        /// <param name="headerStack">スタック情報</param>
        /// <returns>ハンドル名</returns>
        private static string GetHandleStackName(PriceTablePriceTableSelectionEntity headerStack)
        {
            // For example, code P001 with an empty display code and the name Pump gives
            // P001【[NoDisplayCode]:[Pump]】.
            var displayCode = string.IsNullOrEmpty(headerStack.DisplayCode.Value) ? NoDisplayCodeHandleName : headerStack.DisplayCode.Value;
            var name = string.IsNullOrEmpty(headerStack.Name.Value) ? NoNameHandleName : headerStack.Name.Value;
            return headerStack.PriceTableCode.Value + "【[" + displayCode + "]:[" + name + "]】";
        }
        /// <summary>
        /// 代価表ハンドル名取得
        /// </summary>
        /// <param name="headerStack">スタック情報</param>
        /// <returns>ハンドル名</returns>
        private static string GetHandleChildStackName(PriceTableSelectionEntity headerStack)
        {
            var displayCode = string.IsNullOrEmpty(headerStack.DisplayCode.Value) ? NoDisplayCodeHandleName : headerStack.DisplayCode.Value;
            var name = string.IsNullOrEmpty(headerStack.Name.Value) ? NoNameHandleName : headerStack.Name.Value;
            // Same bracket form as GetHandleStackName, but without the price table code.
            return "【[" + displayCode + "]:[" + name + "]】";
        }
        /// <summary>
        /// 代価表ハンドル名取得
        /// </summary>
        /// <param name="headerStack">スタック情報</param>
        /// <returns>ハンドル名</returns>
        private static string GetHandleChildStackName(ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity headerStack)
        {
            var displayCode = string.IsNullOrEmpty(headerStack.DisplayCode.Value) ? NoDisplayCodeHandleName : headerStack.DisplayCode.Value;
            // The name comes from the estimate area, and a missing area falls back to NoName just
            // as an empty name does.
            var name = string.IsNullOrEmpty(headerStack.EstimateArea?.Name.Value) ? NoNameHandleName : headerStack.EstimateArea?.Name.Value;
            return "【[" + displayCode + "]:[" + name + "]】";
        }

        /// <summary>
        /// 入力チェック式の値を抽出します
        /// </summary>
        /// <param name="inputCheckFormula">入力チェック式</param>
        /// <returns>数値リスト</returns>
        private static List<decimal> GetInputCheckFormulaNum(string inputCheckFormula)
        {
            // 変数の値を抽出する事は出来ない為記号付き数値だけを抽出するしか出来ない
            // そのため計算式に記号が付いていない変数値が就線項目に用いられた場合は対象外とする
            var symbolNumbers = Regex.Matches(inputCheckFormula, @"([><=＜＞][0-9]+(\.[0-9]*)?)|([0-9]+(\.[0-9]*)?[><=＜＞])").Cast<Match>().Select(x=>x.Value);
            // 記号付き数値から数値だけのリストにする。
            var numberList = Regex.Matches(string.Join(",", symbolNumbers), @"[+-]?[0-9]+(\.[0-9]*)?([eE][+-]?[0-9]+)?")
                .Cast<Match>().Select(m => Utility.ConvertToRoundDecimal(m.Value)).Distinct().ToList();
            //値をソート
            numberList.Sort();
            // The list is distinct and ascending, so FirstOrDefault in the one-sided branch yields
            // the smallest number from the formula.
            return numberList;
        }

        /// <summary>
        /// 指定したフォーマットで値取得
        /// </summary>
        /// <param name="holderText">保持テキスト</param>
        /// <param name="inputCheckFormula">入力チェック式</param>
        /// <returns></returns>
        private static List<decimal> GetHolderNum(string holderText, string inputCheckFormula)
        {
            //英小文字と数字の組を除去する
            holderText = Regex.Replace(holderText, @"([a-z]+[0-9]+)", string.Empty);
            // Groups of lowercase letters followed by digits were removed first so their digits
            // are not read; the remaining numbers come out in text order, unsorted.
            var numList = Regex.Matches(holderText, @"[+-]?[0-9]+(\.[0-9]*)?([eE][+-]?[0-9]+)?")
                .Cast<Match>().Select(m => Utility.ConvertToRoundDecimal(m.Value)).ToList();
            //入力チェック式の値を取得
            var checkValueList = GetInputCheckFormulaNum(inputCheckFormula);
            var inputTargetList = new List<decimal>();
            //入力チェック式の値が存在する場合格納
            foreach (var num in numList)
            {
                // Keeps only placeholder numbers that also occur in the formula, e.g. placeholder
                // 10～20 with formula numbers 10, 20 and 30 keeps 10 and 20.
                if (checkValueList.Contains(num))
                {
                    inputTargetList.Add(num);
                }
            }
            //入力ターゲットリストが無ければ入力チェック式の値をスタッキング
            if (!inputTargetList.Any())
            {
                // With no overlap, the formula's sorted numbers are used instead, so an unrelated
                // placeholder behaves as if it were absent.
                inputTargetList = checkValueList;
            }
            return inputTargetList;
        }
        #endregion
        /// <summary>
        /// 停止または再開処理を実行します。
        /// </summary>
        public static void StopOrRestart()
        {
            // Toggles pause; the running task notices within a second at its next gate.
            IsWaitTask = !IsWaitTask;
        }

        /// <summary>
        /// 処理を停止します。
        /// </summary>
        public static void Cancel()
        {
            if (Cancellation != null)
            {
                // Does not wait for the task, which stops at its next gate without raising the
                // finished event.
                Cancellation.Cancel();
            }

            lock (UseInputHoldValueLock) { UseInputHoldValueDic.Clear(); }
            // Clearing the pause lets a paused task leave its wait loop and see the cancellation.
            IsWaitTask = false;
        }

        /// <summary>
        /// リセットを実行します。
        /// </summary>
        private static void Reset()
        {
            if (Cancellation != null)
            {
                // Disposing and nulling the source makes every null-tolerant check read as
                // cancelled.
                Cancellation.Dispose();
                Cancellation = null;

                TestTask = null;
            }

            lock (UseInputHoldValueLock) { UseInputHoldValueDic.Clear(); }
            // Disposes the pool at the end of a run and before a new run opens its own.
            BasicUnitPriceDBConnectionPool?.Dispose();
            IsWaitTask = false;
        }

        #region //エラー系処理通知
        /// <summary>
        /// The events are raised with a null sender and invoked directly, so subscribers must be
        /// attached before Excute; with none attached, raising throws on the background task.
        /// </summary>
        public static event EventHandler<string> ChangedTestDataName;
        public static event EventHandler<string> ChangedConditionName;
        public static event EventHandler ProgressDataTest;
        public static event EventHandler FinishedDataTest;
        /// <summary>
        /// Carries every failure and every child table separator line as preformatted text.
        /// </summary>
        public static event EventHandler<string> OccurredError;
        #endregion
    }
}
