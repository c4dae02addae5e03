/*
 * Gathers the lookup data an overhead-expense formula run needs and flattens it into a dictionary
 * that maps bracketed variable names to string values. The public constructor reads every table
 * from SQLite libraries keyed by the expense's year, month, revision and category. The JSON
 * constructor rebuilds the same state from serialized data without touching the database.
 * GetValiables fills the dictionary in a fixed order, and each converter uses its own key prefix
 * (C, J, E and S, B, Z, and the adjustment keys), so Dictionary.Add can only collide on repeats
 * within one source. When the aggregate tree holds any user-entered total, the existing E and S
 * keys are then overwritten from the tree.
 */
using Newtonsoft.Json;
using Privizo.Common.Calculator.Formulas;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.SiteClosingCorrections;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.CalculationModels.ExpenseKind
{
    /// <summary>
    /// 経費算出時の経費算出パラメーターデータモデル
    /// </summary>
    [JsonObject("expenseKindCalculationParameterDataModel")]
    public class ExpenseKindCalculationParameterDataModel
    {
        /// <summary>
        /// 経費共通表セルエンティティ
        /// </summary>
        [JsonProperty(PropertyName = "expenseKindCommonTableCells")]
        public IEnumerable<ExpenseKindCommonTableEntity> ExpenseKindCommonTableCells { get; }

        /// <summary>
        /// 経費条件エンティティ
        /// </summary>
        [JsonProperty(PropertyName = "expenseKindConditions")]
        public IEnumerable<ExpenseKindConditionEntity> ExpenseKindConditions { get; }

        /// <summary>
        /// 経費の要素
        /// </summary>
        [JsonProperty(PropertyName = "expenseKindsToExpenseKindAggregates")]
        public IEnumerable<ExpenseKindToExpenseKindAggregateEntity> ExpenseKindsToExpenseKindAggregates { get; }

        /// <summary>
        /// 経費構成エンティティ
        /// </summary>
        [JsonProperty(PropertyName = "expenseKindConstitutions")]
        public IEnumerable<ExpenseKindConstitutionEntity> ExpenseKindConstitutions { get; }

        /// <summary>
        /// 経費基礎単価エンティティ
        /// </summary>
        [JsonProperty(PropertyName = "expenseKindBasicUnitPrices")]
        public IEnumerable<ExpenseKindBasicUnitPriceEntity> ExpenseKindBasicUnitPrices { get; }

        /// <summary>
        /// 経費調整補助エンティティ
        /// </summary>
        [JsonProperty(PropertyName = "expenseKindAdjustmentSupport")]
        public ExpenseKindAdjustmentSupportEntity ExpenseKindAdjustmentSupport { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="expenseKindCommonTableCells">キャッシュで使用する経費共通表セル</param>
        /// <param name="expenseKindConditions">キャッシュで使用する経費条件</param>
        /// <param name="expenseKindsToExpenseKindAggregates">経費の要素</param>
        /// <param name="expenseKindConstitutions">キャッシュで使用する経費構成</param>
        /// <param name="expenseKindBasicUnitPrices">キャッシュで使用する経費基礎単価</param>
        /// <param name="expenseKindAdjustmentSupport">経費調整補助エンティティ</param>
        [JsonConstructor]
        private ExpenseKindCalculationParameterDataModel(IEnumerable<ExpenseKindCommonTableEntity> expenseKindCommonTableCells,
            IEnumerable<ExpenseKindConditionEntity> expenseKindConditions,
            IEnumerable<ExpenseKindToExpenseKindAggregateEntity> expenseKindsToExpenseKindAggregates,
            IEnumerable<ExpenseKindConstitutionEntity> expenseKindConstitutions,
            IEnumerable<ExpenseKindBasicUnitPriceEntity> expenseKindBasicUnitPrices,
            ExpenseKindAdjustmentSupportEntity expenseKindAdjustmentSupport)
        {
            // Json.NET uses this constructor and the collections are stored exactly as given;
            // unlike the adjustment entity below, a collection missing from the JSON stays null
            // and the conversion loops would then throw when they enumerate it.
            this.ExpenseKindCommonTableCells = expenseKindCommonTableCells;
            this.ExpenseKindConditions = expenseKindConditions;
            this.ExpenseKindsToExpenseKindAggregates = expenseKindsToExpenseKindAggregates;
            this.ExpenseKindConstitutions = expenseKindConstitutions;
            this.ExpenseKindBasicUnitPrices = expenseKindBasicUnitPrices;
            // A missing adjustment entity is replaced by a default instance, so later reads of
            // ExpenseKindAdjustmentSupport never dereference a null entity.
            this.ExpenseKindAdjustmentSupport = expenseKindAdjustmentSupport ?? new ExpenseKindAdjustmentSupportEntity();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="expenseKind">経費</param>
        /// <param name="basicUnitPriceKinds">基礎単価種別エンティティ</param>
        public ExpenseKindCalculationParameterDataModel(ExpenseKindEntity expenseKind, IEnumerable<BasicUnitPriceUnitPriceKindEntity> basicUnitPriceKinds)
        {
            // Both arguments are required, and the thrown exceptions carry no parameter name.
            if (expenseKind == null) throw new ArgumentNullException();
            if (basicUnitPriceKinds == null) throw new ArgumentNullException();

            // Each getter opens its own database library, reads its rows and materializes them
            // with ToArray before the library is disposed.
            this.ExpenseKindCommonTableCells = this.GetExpenseKindCommonTableCells(expenseKind);
            this.ExpenseKindConditions = this.GetExpenseKindConditions(expenseKind);
            this.ExpenseKindsToExpenseKindAggregates = this.GetExpenseKindsToExpenseKindAggregates(expenseKind);
            // Constitutions must be loaded before the basic unit prices, because
            // GetExpenseKindBasicUnitPrices scans the constitution formulas for B variables; with
            // the order swapped it would read a null collection.
            this.ExpenseKindConstitutions = this.GetExpenseKindConstitutions(expenseKind);
            this.ExpenseKindBasicUnitPrices = this.GetExpenseKindBasicUnitPrices(basicUnitPriceKinds);
            this.ExpenseKindAdjustmentSupport = this.GetExpenseKindAdjustmentSupport(expenseKind);
        }

        /// <summary>
        /// 計算で使用する変数を取得する
        /// </summary>
        /// <param name="expenseKind">経費マスタ</param>
        /// <param name="stackAreas">スタック区画</param>
        /// <param name="stackExpenseKindAggregateItems">スタック経費区画明細</param>
        /// <param name="siteClosingCorrectionState">現場閉所補正情報</param>
        /// <param name="aggregateRoot">集計結果ルート</param>
        /// <returns>変数集合</returns>
        public Dictionary<string, string> GetValiables(ExpenseKindEntity expenseKind,
            IEnumerable<StackAreaEntity> stackAreas,
            IEnumerable<StackExpenseKindAggregateItemEntity> stackExpenseKindAggregateItems,
            SiteClosingCorrectionStateEntity siteClosingCorrectionState,
            AggregateTreeListItem aggregateRoot)
        {
            // The converters below fill one shared dictionary; those that use Add throw
            // ArgumentException on a key that repeats, while the condition and aggregate
            // converters overwrite their own defaults through the indexer.
            var variables = new Dictionary<string, string>();
            ConvertVariableFromExpenseKindCommonTableCells(variables);
            ConvertVariableFromExpenseKindConditions(variables, expenseKind);
            // Only keys from this step can be replaced later, because CreateKeyValuePair builds
            // nothing but E and S keys.
            ConvertVariableFromExpenseKindAggregateItems(variables, stackAreas, stackExpenseKindAggregateItems);
            ConvertVariableFromBasicUnitPriceDetailUnitPrice(variables);
            ConvertVariableFromSiteClosingCorrectionSettings(variables, siteClosingCorrectionState);
            // When no user input exists, the dictionary built here is returned itself; otherwise a
            // modified copy is returned.
            ConvertVariableFromExpenseKindAdjustmentSupport(variables);
            // 集計結果が無い場合もしくは集計結果に入力値が1件も存在しない場合
            if (aggregateRoot == null ||
                !aggregateRoot.Decendants.Any(x => x.InputAggregatePrice.Value != null))
                return variables;
            // 変数を上書き
            return GetOverwrittenVariables(variables, aggregateRoot);
        }

        /// <summary>
        /// 経費要素の工種構成エンティティを取得する
        /// </summary>
        /// <param name="targetItems">対象の経費明細</param>
        /// <returns>経費要素の工種構成エンティティ</returns>
        public IEnumerable<ExpenseKindConstitutionEntity> GetExpenseKindConstitutions(IEnumerable<ExpenseItemEntity> targetItems)
        {
            // 対象の経費明細が一件以上存在
            if (targetItems != null && targetItems.Any())
            {
                // 経費構成に存在しない構成シーケンスが存在する場合はエラー
                var errors = targetItems.Where(x => !this.ExpenseKindConstitutions.Any(y => y.ConstitutionSequence == x.ConstitutionSequence));
                // Validation runs before any result is built, so one unknown sequence rejects the
                // whole call; the message names only the first offender.
                if (errors.Any())
                {
                    // エラーをスローする
                    throw new ArgumentException(string.Format("構成シーケンス{0}が見つかりませんでした。", errors.First().ConstitutionSequence));
                }
                // Results follow the order of the stored constitutions, not the order of
                // targetItems, and every stored constitution appears once.
                var result = new List<ExpenseKindConstitutionEntity>();
                foreach (var constitution in this.ExpenseKindConstitutions)
                {
                    // SingleOrDefault throws InvalidOperationException when two items share a
                    // constitution sequence, so each sequence may appear at most once in
                    // targetItems.
                    var item = targetItems.SingleOrDefault(x => x.ConstitutionSequence == constitution.ConstitutionSequence);
                    if (item != null)
                    {
                        // The matched item's price becomes the formula text, as a string, and its
                        // flags are carried over; the rounding formula always stays the stored
                        // one.
                        result.Add(new ExpenseKindConstitutionEntity(
                            constitution,
                            item.Price.ToString(),
                            constitution.RoundFormula,
                            item.IsCombinedArea,
                            item.IsChanged,
                            item.IsRebated,
                            item.IsConstructionPriceRebated));
                    }
                    else
                        result.Add(new ExpenseKindConstitutionEntity(constitution));
                }
                // An array is returned, so callers get a snapshot and later changes to this model
                // do not show through.
                return result.ToArray();
            }
            else
            {
                // With null or empty input, each stored constitution is cloned so that callers
                // cannot alter this model's entries.
                return this.ExpenseKindConstitutions.Select(x => x.Clone()).ToArray();
            }
        }

        /// <summary>
        /// 上書きされた変数を取得する
        /// </summary>
        /// <param name="variables">変数集合</param>
        /// <param name="aggregateRoot">集計結果ルート</param>
        /// <returns>上書きされた変数</returns>
        private static Dictionary<string, string> GetOverwrittenVariables(IDictionary<string, string> variables, AggregateTreeListItem aggregateRoot)
        {
            // ToArray evaluates every descendant before any filtering, so a descendant with
            // neither code makes CreateKeyValuePair throw even when its key would have been
            // discarded.
            var overwriteTargets =
                 aggregateRoot.Decendants.Select(CreateKeyValuePair).ToArray();
            // 返却用の変数
            var results = new Dictionary<string, string>(variables);
            // Only names the converters already produced are replaced, and tree keys with no
            // matching variable are dropped. Descendants without user input still overwrite with
            // their computed AggregatePrice, and when two descendants yield the same key the later
            // one wins. Example: "[E.X.Y]" built as "0" becomes "1200" when that node's input is
            // 1200.
            foreach (var overwriteTarget in overwriteTargets.Where(
                p => results.ContainsKey(p.Key)))
            {
                // decimal.ToString uses the current culture, so the formula text follows that
                // culture's decimal separator.
                results[overwriteTarget.Key] = overwriteTarget.Value.ToString();
            }

            // A new dictionary is returned, and the one passed in is left unchanged.
            return results;
        }

        /// <summary>
        /// キーバリュー形式の変数リストを作成する
        /// </summary>
        /// <param name="value">値</param>
        /// <returns>キーバリュー一つ</returns>
        private static KeyValuePair<string, decimal> CreateKeyValuePair(AggregateTreeListItem value)
        {
            // Precedence: both codes give "[E.agg.area]", only the aggregate code gives "[E.agg]",
            // and only the area code gives "[S.area]". In each case user input wins over the
            // computed AggregatePrice; for example, input null and AggregatePrice 300 yields 300.
            if (!string.IsNullOrEmpty(value.StackAreaCode) && !string.IsNullOrEmpty(value.ExpenseKindAggregateCode))
            {
                return new KeyValuePair<string, decimal>(
                    $"[E.{value.ExpenseKindAggregateCode}.{value.StackAreaCode}]",
                    (value.InputAggregatePrice.Value != null) ? value.InputAggregatePrice.Value.Value : value.AggregatePrice);
            }
            else if (!string.IsNullOrEmpty(value.ExpenseKindAggregateCode))
            {
                return new KeyValuePair<string, decimal>(
                    $"[E.{value.ExpenseKindAggregateCode}]",
                    (value.InputAggregatePrice.Value != null) ? value.InputAggregatePrice.Value.Value : value.AggregatePrice);
            }
            else if (!string.IsNullOrEmpty(value.StackAreaCode))
            {
                return new KeyValuePair<string, decimal>(
                    $"[S.{value.StackAreaCode}]",
                    (value.InputAggregatePrice.Value != null) ? value.InputAggregatePrice.Value.Value : value.AggregatePrice);
            }
            else
            {
                // A node with neither code cannot be named as a variable, so it aborts the whole
                // overwrite.
                throw new Exception();
            }
        }

        /// <summary>
        /// 経費共通表セルエンティティを取得する
        /// </summary>
        /// <param name="expenseKind">経費</param>
        /// <returns>経費共通表セルエンティティ</returns>
        private IEnumerable<ExpenseKindCommonTableEntity> GetExpenseKindCommonTableCells(ExpenseKindEntity expenseKind)
        {
            // Rows are materialized with ToArray inside the using block; without it the lazy
            // Select would run after the library had been disposed.
            using (var db = new ExpenseKindCommonTableCellDBLibrary(expenseKind.ExpenseKindYear, expenseKind.ExpenseKindMonth, expenseKind.ExpenseKindRevision, expenseKind.ExpenseKindCategoryCode))
            {
                return db.Select().Select(x => new ExpenseKindCommonTableEntity(x.CommonTableCode, x.CommonTableCell, x.CommonTableCellValue)).ToArray();
            }
        }

        /// <summary>
        /// 経費条件エンティティを取得する
        /// </summary>
        /// <param name="expenseKind">経費</param>
        /// <returns>経費条件エンティティ</returns>
        private IEnumerable<ExpenseKindConditionEntity> GetExpenseKindConditions(ExpenseKindEntity expenseKind)
        {
            using (var db = new ExpenseKindConditionDBLibrary(expenseKind.ExpenseKindYear, expenseKind.ExpenseKindMonth, expenseKind.ExpenseKindRevision, expenseKind.ExpenseKindCategoryCode))
            {
                // Only the conditions of this expense code are read. The entity gets an empty
                // value and an Unspecified selection factor, and ConditionInputType.String is
                // passed to ToEnum.
                return db.Select(expenseKind.ExpenseKindCode).Select(x => new ExpenseKindConditionEntity(
                    x.ConditionCode, x.ParentNode, x.Node, x.ConditionItemCode, x.InputType.ToEnum(ConditionInputType.String), x.ConditionTitle, string.Empty, ExpenseKindConditionSelectionFactorType.Unspecified)).ToArray();
            }
        }

        /// <summary>
        /// 経費の要素エンティティを取得する
        /// </summary>
        /// <param name="expenseKind">経費</param>
        /// <returns>経費の要素エンティティ</returns>
        private IEnumerable<ExpenseKindToExpenseKindAggregateEntity> GetExpenseKindsToExpenseKindAggregates(ExpenseKindEntity expenseKind)
        {
            using (var db = new ExpenseKindToExpenseKindAggregateDBLibrary(expenseKind.ExpenseKindYear, expenseKind.ExpenseKindMonth, expenseKind.ExpenseKindRevision, expenseKind.ExpenseKindCategoryCode))
            {
                // The links from this expense code to its aggregate codes later decide which E
                // keys exist.
                return db.Select(expenseKind.ExpenseKindCode).Select(x =>
                new ExpenseKindToExpenseKindAggregateEntity(x.ExpenseKindCode, x.ExpenseKindAggregateCode)).ToArray();
            }
        }

        /// <summary>
        /// 経費構成エンティティを取得する
        /// </summary>
        /// <param name="expenseKind">経費</param>
        /// <returns>経費構成エンティティ</returns>
        private IEnumerable<ExpenseKindConstitutionEntity> GetExpenseKindConstitutions(ExpenseKindEntity expenseKind)
        {
            using (var db = new ExpenseKindConstitutionDBLibrary(expenseKind.ExpenseKindYear, expenseKind.ExpenseKindMonth, expenseKind.ExpenseKindRevision, expenseKind.ExpenseKindCategoryCode))
            {
                // Each database row is wrapped as it is read, and ToArray runs before the library
                // is disposed.
                return db.Select(expenseKind.ExpenseKindCode).Select(x => new ExpenseKindConstitutionEntity(x)).ToArray();
            }
        }

        /// <summary>
        /// 経費基礎単価エンティティを取得する
        /// </summary>
        /// <param name="basicUnitPriceKinds">基礎単価種別エンティティ</param>
        /// <returns>経費基礎単価エンティティ</returns>
        private IEnumerable<ExpenseKindBasicUnitPriceEntity> GetExpenseKindBasicUnitPrices(IEnumerable<BasicUnitPriceUnitPriceKindEntity> basicUnitPriceKinds)
        {
            // 算出規則と構成
            var rule = new FormulaSet(this.ExpenseKindConstitutions.Select(x => new PartialFormula(
                $"[{x.ConstitutionSequence}]", x.Formula, x.RoundFormula, true, false)));

            // 変数名から基礎単価変数を抽出
            var basicUnitPriceVariables = new List<string>();
            // The formula set is built only to list the variable names used across all
            // constitution formulas; the results themselves are not computed here.
            foreach (var varName in rule.VariableNames)
            {
                string code;
                // Only names in the "[B.code]" form are kept, and their inner code is collected.
                if (BasicUnitPriceVariable.TryParse(varName, out code))
                {
                    basicUnitPriceVariables.Add(code);
                }
            }

            // なにも算出規則に定義されていない場合に空を返却
            if (!basicUnitPriceVariables.Any())
            {
                // Without any B variable the database is never opened.
                return Enumerable.Empty<ExpenseKindBasicUnitPriceEntity>();
            }

            // One library is created per basic unit price kind, and the libraries are searched in
            // the order the kinds are given.
            var db = basicUnitPriceKinds.Select(x => new BasicUnitPriceDetailDBLibrary(x.BasicUnitPriceYear.Value, x.BasicUnitPriceMonth.Value, x.BasicUnitPriceRevision.Value, x.BasicUnitPriceCategoryCode.Value)).ToArray();

            try
            {
                var results = new List<ExpenseKindBasicUnitPriceEntity>();
                // Each code resolves to the first kind whose detail table contains it, so earlier
                // kinds take priority over later ones.
                foreach (var bp in basicUnitPriceVariables)
                {
                    BasicUnitPriceDetailDBEntity basicUnitPriceDetail = null;
                    foreach (var d in db)
                    {
                        basicUnitPriceDetail = d.Select(bp).FirstOrDefault();
                        if (basicUnitPriceDetail != null)
                            break;
                    }
                    // Any code that no kind can resolve aborts loading with an exception naming
                    // that code.
                    if (basicUnitPriceDetail == null)
                        throw new Exception("基礎単価変数" + bp + "が基礎単価詳細マスタに存在しません。");
                    // The stored code and unit price later become "[B.code]" variables in
                    // ConvertVariableFromBasicUnitPriceDetailUnitPrice.
                    results.Add(new ExpenseKindBasicUnitPriceEntity(basicUnitPriceDetail.BasicUnitPriceCode, basicUnitPriceDetail.UnitPrice));
                }

                return results;
            }
            finally
            {
                foreach (var dis in db)
                {
                    dis.Dispose();
                }
            }
        }

        /// <summary>
        /// 経費調整補助エンティティを生成する
        /// </summary>
        /// <param name="expenseKind">経費</param>
        /// <returns>経費調整補助エンティティ</returns>
        private ExpenseKindAdjustmentSupportEntity GetExpenseKindAdjustmentSupport(ExpenseKindEntity expenseKind)
        {
            using (var dbLibrary = new ExpenseKindRandomCoefficientDBLibrary(expenseKind.ExpenseKindYear, expenseKind.ExpenseKindMonth, expenseKind.ExpenseKindRevision, expenseKind.ExpenseKindCategoryCode))
            {
                // Every random coefficient row of this expense code is read. Their maximum and
                // minimum later become RMAX and RMIN.
                var dbEntities = dbLibrary.Select(expenseKind.ExpenseKindCode);
                using (var limitDbLibrary = new ExpenseKindLimitPriceRoundFormulaDBLibrary(expenseKind.ExpenseKindYear, expenseKind.ExpenseKindMonth, expenseKind.ExpenseKindRevision, expenseKind.ExpenseKindCategoryCode))
                {
                    var limitRoundFormulaEntity = limitDbLibrary.Select(expenseKind.ExpenseKindCode);
                    // A missing limit-price rounding row passes a null formula through, and the
                    // adjustment converter maps it to an empty LROUND.
                    return new ExpenseKindAdjustmentSupportEntity(dbEntities.Select(x => x.Coefficient).ToArray(), limitRoundFormulaEntity?.RoundFormula);
                }
            }
        }

        /// <summary>
        /// 基礎単価詳細マスタの単価を変数用に変換する
        /// </summary>
        /// <param name="variables">変数集合</param>
        private void ConvertVariableFromBasicUnitPriceDetailUnitPrice(Dictionary<string, string> variables)
        {
            foreach (var expenseKindBasicUnitPrice in this.ExpenseKindBasicUnitPrices)
            {
                // BasicUnitPriceVariable.Create turns code "X1" into "[B.X1]", the same form that
                // TryParse extracted from the formulas.
                var key = BasicUnitPriceVariable.Create(expenseKindBasicUnitPrice.BasicUnitPriceCode);
                var value = expenseKindBasicUnitPrice.UnitPrice.ToString();
                // Add throws if two loaded entries share a code.
                variables.Add(key, value);
            }
        }

        /// <summary>
        /// 経費共通表セルを変数用に変換する
        /// </summary>
        /// <param name="variables">変数集合</param>
        private void ConvertVariableFromExpenseKindCommonTableCells(Dictionary<string, string> variables)
        {
            foreach (var commonTableCell in this.ExpenseKindCommonTableCells)
            {
                // The key combines table code and cell, for example table T and cell 3 become
                // "[C.T.3]"; the cell value is stored as given.
                var key = $"[C.{commonTableCell.CommonTableCode}.{commonTableCell.CommonTableCell}]";
                var value = commonTableCell.CommonTableCellValue;
                variables.Add(key, value);
            }
        }

        /// <summary>
        /// Sets "[Z]" to tell formulas whether site-closure correction applies. When it does, the
        /// method also adds a flag for each accomplishment and its correction rates, each keyed
        /// both by accomplishment code and by accomplishment order.
        /// </summary>
        private void ConvertVariableFromSiteClosingCorrectionSettings(Dictionary<string, string> variables, SiteClosingCorrectionStateEntity siteClosingCorrectionState)
        {
            // 経費指定情報でない、データが対象外もしくは、現場閉所補正が存在しない場合
            if (siteClosingCorrectionState == null || siteClosingCorrectionState.IsTarget.Value == false || siteClosingCorrectionState.HasSiteClosingCorrectionData.Value == false)
            {
                // あてはまらない
                variables.Add("[Z]", "false");
                // Returning early means that no per-accomplishment Z keys exist, so formulas can
                // rely only on "[Z]" here.
                return;
            }
            var siteClosingCorrectionExpense = siteClosingCorrectionState.GetCurrentExpenseValues();
            // A state marked as targeted and having data must still yield current expense values;
            // otherwise the calculation is refused.
            if (!siteClosingCorrectionExpense.Any())
                throw new Exception("経費計算を行う際に現場閉所補正データが無い");
            variables.Add("[Z]", "true");
            // Example: with current order 2 and pairs (A,1) and (B,2), the keys [Z.A]=false,
            // [Z.1]=false, [Z.B]=true and [Z.2]=true are set.
            var currentOrder = siteClosingCorrectionState.CurrentAccomlishOrder.Value;
            // Distinct removes repeated code and order pairs. Add still throws if one code appears
            // with two orders, or if two codes share an order.
            foreach (var accomplish in siteClosingCorrectionExpense.Select(x => new { x.AccomplishCode, x.AccomplishOrder }).Distinct().ToArray())
            {
                if (accomplish.AccomplishOrder == currentOrder)
                {
                    variables.Add("[Z." + accomplish.AccomplishCode + "]", "true");
                    variables.Add(string.Format("[Z.{0}]", accomplish.AccomplishOrder), "true");
                }
                else
                {
                    variables.Add("[Z." + accomplish.AccomplishCode + "]", "false");
                    variables.Add(string.Format("[Z.{0}]", accomplish.AccomplishOrder), "false");
                }
            }
            foreach (var expense in siteClosingCorrectionExpense)
            {
                // Each rate is reachable both as [Z.code.param] and as [Z.order.param], so every
                // code and parameter pair must be unique.
                variables.Add("[Z." + expense.AccomplishCode + "." + expense.FormulaParameter + "]", expense.CorrectionRate.ToString());
                variables.Add(string.Format("[Z.{0}.{1}]", expense.AccomplishOrder, expense.FormulaParameter), expense.CorrectionRate.ToString());
            }
        }

        /// <summary>
        /// 経費調整補助を変数に変換する
        /// </summary>
        /// <param name="variables">変数</param>
        private void ConvertVariableFromExpenseKindAdjustmentSupport(Dictionary<string, string> variables)
        {
            // ランダム係数に存在しなければ何もしない
            if (this.ExpenseKindAdjustmentSupport.RandomCoefficients.Any() == false)
                return;
            // Both limits come from the same coefficient set, so RMIN is never greater than RMAX;
            // the interpolation formats them with the current culture.
            variables.Add("[RMAX]", $"{this.ExpenseKindAdjustmentSupport.RandomCoefficients.Max()}");
            variables.Add("[RMIN]", $"{this.ExpenseKindAdjustmentSupport.RandomCoefficients.Min()}");

            // LROUND is only added when coefficients exist, and a null rounding formula becomes an
            // empty string.
            variables.Add("[LROUND]", this.ExpenseKindAdjustmentSupport.MinimumLimitPriceRoundFormula ?? "");
        }

        /// <summary>
        /// 経費条件を変数用に変換する
        /// </summary>
        /// <param name="variables">変数集合</param>
        private void ConvertVariableFromExpenseKindConditions(Dictionary<string, string> variables, ExpenseKindEntity expenseKind)
        {
            // 基礎の条件値にfalseを設定する
            foreach (var condition in this.ExpenseKindConditions)
            {
                // Each condition item gets three defaults: the flag, a ".1" flag and a ".2" value
                // slot, all reading as unselected. Items with an empty item code are skipped.
                if (condition.ConditionItemCode != "")
                {
                    var key = $"[J.{condition.ConditionCode}.{condition.ConditionItemCode}]";
                    var value = "false";
                    variables.Add(key, value);

                    var key1 = $"[J.{condition.ConditionCode}.{condition.ConditionItemCode}.1]";
                    var value1 = "false";
                    variables.Add(key1, value1);

                    var key2 = $"[J.{condition.ConditionCode}.{condition.ConditionItemCode}.2]";
                    var value2 = string.Empty;
                    variables.Add(key2, value2);
                }
            }
            // Selected conditions overwrite the defaults through the indexer. A selection absent
            // from the master therefore adds new keys instead of failing.
            foreach (var condition in expenseKind.SelectedConditions)
            {
                var key = $"[J.{condition.ConditionCode}.{condition.ConditionItemCode}]";
                var value = "true";
                variables[key] = value;

                var key1 = $"[J.{condition.ConditionCode}.{condition.ConditionItemCode}.1]";
                var value1 = "true";
                variables[key1] = value1;

                var key2 = $"[J.{condition.ConditionCode}.{condition.ConditionItemCode}.2]";
                // Example: selecting item 01 of condition K with value 5 sets [J.K.01]=true,
                // [J.K.01.1]=true and [J.K.01.2]=5.
                var value2 = condition.ConditionItemValue;
                variables[key2] = value2;
            }
        }

        /// <summary>
        /// 経費区画明細を変数用に変換する
        /// </summary>
        /// <param name="variables">変数集合</param>
        /// <param name="stackAreas">現場平場順</param>
        /// <param name="stackExpenseKindAggregateItems">スタック経費区画明細リスト</param>
        private void ConvertVariableFromExpenseKindAggregateItems(Dictionary<string, string> variables,
            IEnumerable<StackAreaEntity> stackAreas,
            IEnumerable<StackExpenseKindAggregateItemEntity> stackExpenseKindAggregateItems)
        {
            // 経費の要素
            foreach (var expensesKindAggregate in this.ExpenseKindsToExpenseKindAggregates)
            {
                // Every aggregate code starts at "0", so formulas can reference it even when it
                // has no detail row.
                var key = $"[E.{expensesKindAggregate.ExpenseKindAggregateCode}]";
                var value = "0";
                variables.Add(key, value);
            }

            // 区画
            foreach (var stackArea in stackAreas)
            {
                // Each stack area starts at "0"; Add throws if an area code repeats.
                var key = $"[S.{stackArea.StackAreaCode}]";
                var value = "0";
                variables.Add(key, value);
            }

            // 区画x経費の要素
            foreach (var expensesKindAggregate in this.ExpenseKindsToExpenseKindAggregates)
            {
                foreach (var stackArea in stackAreas)
                {
                    // Every aggregate and area pair gets a zero default; for example, 2 aggregates
                    // and 3 areas add 6 combined keys.
                    var key = $"[E.{expensesKindAggregate.ExpenseKindAggregateCode}.{stackArea.StackAreaCode}]";
                    var value = "0";
                    variables.Add(key, value);
                }
            }

            // The detail rows replace defaults through the indexer, so a row for an unknown code
            // adds a new key and a later row for the same key wins.
            foreach (var item in stackExpenseKindAggregateItems)
            {
                // A row with only an area code fills the area total, and a row with only an
                // aggregate code fills the aggregate total.
                if (!string.IsNullOrEmpty(item.StackAreaCode) && string.IsNullOrEmpty(item.ExpenseKindAggregateCode))
                {
                    var key = $"[S.{item.StackAreaCode}]";
                    var value = item.AggregatePrice.ToString();
                    variables[key] = value;
                }
                else if (string.IsNullOrEmpty(item.StackAreaCode) && !string.IsNullOrEmpty(item.ExpenseKindAggregateCode))
                {
                    var key = $"[E.{item.ExpenseKindAggregateCode}]";
                    var value = item.AggregatePrice.ToString();
                    variables[key] = value;
                }
                else
                {
                    // Every other row, including one with both codes blank, writes the combined
                    // key; with both blank that key is "[E..]".
                    var key = $"[E.{item.ExpenseKindAggregateCode}.{item.StackAreaCode}]";
                    var value = item.AggregatePrice.ToString();
                    variables[key] = value;
                }
            }
        }

        /// <summary>
        /// Converts between the "[B.code]" variable form and the bare basic unit price code.
        /// </summary>
        private class BasicUnitPriceVariable
        {
            public static bool TryParse(string input, out string code)
            {
                // The match is unanchored, so the first "[B.…]" anywhere in the name counts.
                var m = VarRegex.Match(input);
                if (m.Success)
                {
                    // The lazy group stops at the first "]", so "[B.X1]" yields "X1".
                    code = m.Groups["code"].Value;
                    return true;
                }
                else
                {
                    code = null;
                    return false;
                }
            }
            
            /// <summary>
            /// This is the inverse of TryParse: a code read from a formula maps back to the same
            /// variable name.
            /// </summary>
            public static string Create(string code)
            {
                return "[B." + code + "]";
            }

            /// <summary>
            /// The pattern is compiled once and shared by every call.
            /// </summary>
            private static readonly System.Text.RegularExpressions.Regex VarRegex = new System.Text.RegularExpressions.Regex(@"\[B\.(?<code>.*?)\]");
        }
    }
}
