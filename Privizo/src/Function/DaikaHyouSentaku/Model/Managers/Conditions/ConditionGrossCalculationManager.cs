/*
 * Gathers every formula attached to a price table's disable conditions, conditions and material
 * selections into one numbered list, evaluates that list in a single call to the calculation
 * manager, and maps each result back to its source by row number. Each Add method appends its
 * formulas to the shared list, numbering rows from the list's current count plus one, and returns
 * each source entity paired with its row so the parsing blocks in ForceCalculate can find its
 * result. Formulas whose value is known without calculation are written straight onto the entities
 * and never sent. Calculated values are written both onto the entities' reactive properties and
 * into the read-only result arrays. An IsCalculated flag lets Calculate skip work until
 * SetUncalculated marks the results stale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Common.Calculator.Entities;
using Privizo.Elements;
using Privizo.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationResults;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.DisableConditions;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.MaterialSelections;
using Privizo.Function.DaikaHyouSentaku.Model.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions
{
    public class ConditionGrossCalculationManager
    {
        #region Properties

        /// <summary>
        /// Each of these arrays is replaced, never changed in place, by ForceCalculate, and
        /// ClearCalculationResults resets them to empty arrays, so readers never see null. Only
        /// rows that went through the calculator and came back without error appear here; values
        /// settled without calculation are written only onto the entities.
        /// </summary>
        public IEnumerable<DisableConditionCalculationResultEntity> DisableConditionCalculationResults { get; private set; }

        public IEnumerable<RecommendCalculationResultEntity> RecommendCalculationResults { get; private set; }

        public IEnumerable<DefaultInputValueCalculationResultEntity> DefaultInputValueCalculationResults { get; private set; }
        
        public IEnumerable<PlaceHolderValueCalculationResultEntity> PlaceHolderValueCalculationResults { get; private set; }

        public IEnumerable<InputCheckCalculationResultEntity> InputCheckCalculationResults { get; private set; }

        public IEnumerable<MaterialSelectionRecommendCalculationResultEntity> MaterialSelectionRecommendCalculationResults { get; private set; }
        
        #endregion

        #region Field

        /// <summary>
        /// Supplies the price table, the condition variables and the source collections that every
        /// Add method reads.
        /// </summary>
        private ConditionManager ConditionManager { get; set; }

        /// <summary>
        /// Taken from the price table's selection manager at construction and used for the single
        /// batch call in ForceCalculate.
        /// </summary>
        private CalculationManager CalculationManager { get; set; }

        /// <summary>
        /// Set true at the end of ForceCalculate, including the early exit when there is nothing to
        /// calculate; set false only by the constructor and SetUncalculated.
        /// </summary>
        private bool IsCalculated { get; set; }

        #endregion

        #region Constructors

        public ConditionGrossCalculationManager(ConditionManager conditionManager)
        {
            // A null manager throws here at once, so the null-conditional chain below guards only
            // the links from the price table onward.
            ConditionManager = (conditionManager ?? throw new ArgumentNullException());

            var calculationManager = ConditionManager?.PriceTable?.PriceTableSelectionManager?.CalculationManager;

            // Construction fails with a plain Exception when any link from the price table to its
            // calculation manager is missing, so a built instance always has a calculator.
            if (calculationManager == null)
            {
                throw new Exception();
            }

            CalculationManager = calculationManager;

            // Starting from empty arrays makes the result properties readable before the first
            // calculation.
            ClearCalculationResults();

            IsCalculated = false;
        }

        #endregion

        #region Public Methods
        
        /// <summary>
        /// 計算が必要になったことを示す
        /// 再計算が行われるタイミングを遅らせるAPI
        /// </summary>
        public void SetUncalculated()
        {
            // Only the flag changes; the current results stay readable until the next Calculate
            // rebuilds them.
            IsCalculated = false;
        }

        /// <summary>
        /// まだ計算実施していない場合のみ、計算を実行する
        /// 前回実行からの値に変更がなければ結果不変
        /// </summary>
        /// <param name="isLogEnabled">ログを表示するかどうか</param>
        public void Calculate(bool isLogEnabled = true)
        {
            // Results stay as the last ForceCalculate left them until SetUncalculated clears this
            // flag.
            if (IsCalculated)
            {
                return;
            }

            ForceCalculate(isLogEnabled);
        }
        
        /// <summary>
        /// 計算を実行する
        /// 前回実行からの値に変更がなければ結果不変
        /// </summary>
        /// <param name="isLogEnabled">ログを表示するかどうか</param>
        public void ForceCalculate(bool isLogEnabled = true)
        {
            // Clearing first means that if the batch call below throws, readers see empty result
            // arrays rather than a mix of old and new results.
            ClearCalculationResults();

            // The Add calls below must keep this order and share this list, because each numbers
            // its rows from the list's count at the time of the call, so rows run on across
            // categories. For example, 3 disable conditions take rows 1 to 3; if 2 recommend
            // formulas then need calculation they take rows 4 and 5, and the first default input
            // formula takes row 6.
            var grossFormulas = new List<FormulaEntity>();

            // 釣合条件の組み立て
            var disableConditionSources = AddDisableConditionFormulas(grossFormulas);

            // 推奨セルの組み立て
            var recommendSources = AddRecommendFormulas(grossFormulas);

            // 初期入力値セルの組み立て
            var defaultInputValueSources = AddDefaultInputValueFormulas(grossFormulas);
            
            // プレースホルダセルの組み立て
            var placeHolderValueSources = AddPlaceHolderValueFormulas(grossFormulas);

            // 入力チェックセルの組み立て
            var inputCheckSources = AddInputCheckFormulas(grossFormulas);

            // 材種選定推奨セルの組み立て
            var materialSelectionRecommendSources = AddMaterialSelectionRecommendFormulas(grossFormulas);

            // 計算する式が一つもなかった場合は計算終了
            if (grossFormulas.Count() == 0)
            {
                // The values settled without calculation are already on the entities, so the run
                // counts as done and the result arrays stay empty.
                IsCalculated = true;
                
                return;
            }
            
            // 計算の実行
            var grossCalculateResults = CalculationManager.CalculateComposite(grossFormulas, ConditionManager.PriceTable, ConditionManager.GetConditionVariables(), isLogEnabled);

            // 釣合チェックのパース
            {
                // Each block below keeps only error-free results whose row belongs to its own
                // category, so a formula that fails adds no result entity and leaves its entity's
                // value as it stood before this run.
                var disableConditionRows = disableConditionSources.Select(s => s.Item2).ToArray();
                var disableConditionResults = grossCalculateResults.Where(r => (r.HasError == false) && disableConditionRows.Contains(r.RowNumber.Value)).ToArray();
                // Unlike the blocks below, this one walks the results rather than the sources and
                // looks up the source by row each time; row numbers are unique, so First finds
                // exactly the entity that the row was assigned to.
                DisableConditionCalculationResults = 
                    disableConditionResults.Select(r => 
                        new DisableConditionCalculationResultEntity(
                            disableConditionSources.Where(s => s.Item2 == r.RowNumber.Value).First().Item1.DisableConditionCode,
                            disableConditionSources.Where(s => s.Item2 == r.RowNumber.Value).First().Item1.DisableConditionItemCode,
                            GetDisableConditionType(r.CalculationResult.Value))
                    ).ToArray();
            }

            // 推奨のパース
            {
                var recommendRows = recommendSources.Select(s => s.Item2).ToArray();
                var recommendResults = grossCalculateResults.Where(r => (r.HasError == false) && recommendRows.Contains(r.RowNumber.Value)).ToArray();

                var calculationResult = new List<RecommendCalculationResultEntity>();
                
                foreach (var s in recommendSources)
                {
                    var entity = s.Item1;
                    var rowNumber = s.Item2;

                    // FirstOrDefault gives null when this row's formula errored or returned no
                    // result, and that source is then skipped.
                    var matchedResult = recommendResults.FirstOrDefault(r => r.RowNumber.Value == rowNumber);

                    if (matchedResult != null)
                    {
                        // ParseBool turns any text other than the recognised true forms into
                        // false, so a result of "2" counts as not recommended.
                        var isRecommend = ParseBool(matchedResult.CalculationResult.Value);
                        
                        // Writing onto the condition entity as well as into the array keeps both
                        // in step after each run.
                        entity.Recommend.Value = isRecommend;

                        calculationResult.Add(new RecommendCalculationResultEntity(entity.PriceTableCode.Value, entity.ConditionCode.Value, entity.Node.Value, isRecommend));
                    }
                }

                RecommendCalculationResults = calculationResult.ToArray();
            }
            
            // 初期入力値のパース
            {
                var defaultInputRows = defaultInputValueSources.Select(s => s.Item2).ToArray();
                var defaultInputResults = grossCalculateResults.Where(r => (r.HasError == false) && defaultInputRows.Contains(r.RowNumber.Value)).ToArray();

                var calculationResult = new List<DefaultInputValueCalculationResultEntity>();

                foreach (var s in defaultInputValueSources)
                {
                    var entity = s.Item1;
                    var rowNumber = s.Item2;

                    var matchedResult = defaultInputResults.FirstOrDefault(r => r.RowNumber.Value == rowNumber);

                    if (matchedResult != null)
                    {
                        // The calculated text is stored as returned, with no conversion to a
                        // number.
                        entity.DefaultInputValue.Value = matchedResult.CalculationResult.Value;

                        calculationResult.Add(new DefaultInputValueCalculationResultEntity(entity.PriceTableCode.Value, entity.ConditionCode.Value, entity.Node.Value, matchedResult.CalculationResult.Value));
                    }
                }

                DefaultInputValueCalculationResults = calculationResult.ToArray();
            }

            // プレースホルダのパース
            {
                var placeHolderRows = placeHolderValueSources.Select(s => s.Item2).ToArray();
                var placeHolderResults = grossCalculateResults.Where(r => (r.HasError == false) && placeHolderRows.Contains(r.RowNumber.Value)).ToArray();

                var calculationResult = new List<PlaceHolderValueCalculationResultEntity>();

                foreach (var s in placeHolderValueSources)
                {
                    var entity = s.Item1;
                    var rowNumber = s.Item2;

                    var matchedResult = placeHolderResults.FirstOrDefault(r => r.RowNumber.Value == rowNumber);

                    if (matchedResult != null)
                    {
                        // The calculated text becomes the placeholder as returned.
                        entity.PlaceHolderValue.Value = matchedResult.CalculationResult.Value;

                        calculationResult.Add(new PlaceHolderValueCalculationResultEntity(entity.PriceTableCode.Value, entity.ConditionCode.Value, entity.Node.Value, matchedResult.CalculationResult.Value));
                    }
                }

                PlaceHolderValueCalculationResults = calculationResult.ToArray();
            }

            // 入力チェックのパース
            {
                var inputCheckRows = inputCheckSources.Select(s => s.Item2).ToArray();
                var inputCheckResults = grossCalculateResults.Where(r => (r.HasError == false) && inputCheckRows.Contains(r.RowNumber.Value)).ToArray();

                var calculationResult = new List<InputCheckCalculationResultEntity>();

                foreach (var s in inputCheckSources)
                {
                    var entity = s.Item1;
                    var rowNumber = s.Item2;

                    var matchedResult = inputCheckResults.FirstOrDefault(r => r.RowNumber.Value == rowNumber);

                    if (matchedResult != null)
                    {
                        // The input check keeps the calculator's text as returned, without
                        // interpreting it here.
                        entity.InputCheck.Value = matchedResult.CalculationResult.Value;

                        calculationResult.Add(new InputCheckCalculationResultEntity(entity.PriceTableCode.Value, entity.ConditionCode.Value, entity.Node.Value, matchedResult.CalculationResult.Value));
                    }
                }

                InputCheckCalculationResults = calculationResult.ToArray();
            }

            // 材種選定推奨のパース
            {
                var materialSelectionRecommendRows = materialSelectionRecommendSources.Select(s => s.Item2).ToArray();
                var materialSelectionRecommendResults = grossCalculateResults.Where(r => (r.HasError == false) && materialSelectionRecommendRows.Contains(r.RowNumber.Value)).ToArray();

                var calculationResult = new List<MaterialSelectionRecommendCalculationResultEntity>();

                foreach (var s in materialSelectionRecommendSources)
                {
                    var entity = s.Item1;
                    var rowNumber = s.Item2;

                    var matchedResult = materialSelectionRecommendResults.FirstOrDefault(r => r.RowNumber.Value == rowNumber);

                    if (matchedResult != null)
                    {
                        // Same bool reduction as for condition recommends, so any unrecognised
                        // text counts as false.
                        var isRecommend = ParseBool(matchedResult.CalculationResult.Value);

                        entity.Recommend.Value = isRecommend;

                        // Material selection entities expose their codes as plain values, so no
                        // .Value is read here, unlike the condition entities above.
                        calculationResult.Add(new MaterialSelectionRecommendCalculationResultEntity(entity.PriceTableCode, entity.ConditionCode, entity.ConditionItemCode, entity.BasicUnitPriceCode, isRecommend));
                    }
                }

                MaterialSelectionRecommendCalculationResults = calculationResult.ToArray();
            }

            // Reached only after every block has replaced its array, so a true flag means all six
            // arrays come from this run.
            IsCalculated = true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Each array is replaced by a new empty one, so arrays handed out earlier keep their old
        /// contents.
        /// </summary>
        private void ClearCalculationResults()
        {
            DisableConditionCalculationResults = new DisableConditionCalculationResultEntity[0];

            RecommendCalculationResults = new RecommendCalculationResultEntity[0];

            DefaultInputValueCalculationResults = new DefaultInputValueCalculationResultEntity[0];            

            PlaceHolderValueCalculationResults = new PlaceHolderValueCalculationResultEntity[0];

            InputCheckCalculationResults = new InputCheckCalculationResultEntity[0];

            MaterialSelectionRecommendCalculationResults = new MaterialSelectionRecommendCalculationResultEntity[0];
        }

        /// <summary>
        /// Returns an empty array and adds nothing when the disable conditions are null or empty;
        /// otherwise every disable condition is sent, with no shortcut for constant formulas.
        /// </summary>
        private IEnumerable<(PriceTableDisableConditionEntity, int)> AddDisableConditionFormulas(List<FormulaEntity> grossFormulas)
        {
            var sources = ConditionManager.DisableConditions;
            
            if (sources == null || sources.Count() == 0)
            {
                return new (PriceTableDisableConditionEntity, int)[0];
            }

            // Numbering starts after the formulas already in the list; as the first call in
            // ForceCalculate, this one starts at row 1.
            var sourceRowNumber = grossFormulas.Count() + 1;

            // The lambda captures the counter and advances it once per element; ToArray runs it
            // exactly once, so the numbers stay fixed. Left lazy, every later enumeration would
            // hand out new, higher numbers and rows would stop matching their formulas.
            var disableConditionSources = sources.Select(x => (x, sourceRowNumber++)).ToArray();

            // Every formula entity pairs the row number with the formula text and the same "{0}"
            // element.
            var disableConditionFormulas = disableConditionSources.Select(x => new FormulaEntity(new RowNumberElement(x.Item2), new FormulaElement(x.Item1.DisableConditionFormula), new FormulaElement("{0}"))).ToArray();

            grossFormulas.AddRange(disableConditionFormulas);

            return disableConditionSources;
        }

        /// <summary>
        /// Each condition's recommend formula is either settled here or sent: a null, empty, "0" or
        /// "false" formula sets Recommend false, a "1" or "true" formula sets it true, and only the
        /// rest get rows.
        /// </summary>
        private IEnumerable<(PriceTableConditionEntity, int)> AddRecommendFormulas(List<FormulaEntity> grossFormulas)
        {
            var sources = ConditionManager.Conditions;

            // 絶対的にfalseな値になる推奨式の場合は、計算に出さずに.Recommendに即座に値を反映
            foreach (var x in sources.Where(x => IsAbsolutelyFalse(x.RecommendFormula)).ToArray())
            {
                x.Recommend.Value = false;
            }

            // 絶対的にtrueな値になる推奨式の場合は、計算に出さずに.Recommendに即座に値を反映
            foreach (var x in sources.Where(x => IsAbsolutelyTrue(x.RecommendFormula)).ToArray())
            {
                x.Recommend.Value = true;
            }

            // それ以外を計算対象に
            var sourceRowNumber = grossFormulas.Count() + 1;

            // This filter is the exact complement of the two loops above, so each condition is
            // either settled or sent, never both.
            var recommendConditionSources = sources.
                Where(x => !IsAbsolutelyFalse(x.RecommendFormula) && !IsAbsolutelyTrue(x.RecommendFormula))
                .Select(x => (x, sourceRowNumber++)).ToArray();

            var recommendConditionFormulas = recommendConditionSources.
                Select(x => new FormulaEntity(new RowNumberElement(x.Item2), new FormulaElement(x.Item1.RecommendFormula), new FormulaElement("{0}"))).ToArray();

            grossFormulas.AddRange(recommendConditionFormulas);

            return recommendConditionSources;
        }

        /// <summary>
        /// Empty formulas set DefaultInputValue to an empty string; formulas that parse as a
        /// decimal are copied as text, so "12.5" stays "12.5" without calculation; everything else
        /// gets a row.
        /// </summary>
        private IEnumerable<(PriceTableConditionEntity, int)> AddDefaultInputValueFormulas(List<FormulaEntity> grossFormulas)
        {
            var sources = ConditionManager.Conditions;

            // 空文字もしくはnullになる初期入力値の場合は、計算に出さずに.DefaultInputValueに即座に空文字を反映
            foreach (var x in sources.Where(x => string.IsNullOrEmpty(x.DefaultInputValueFormula)).ToArray())
            {
                x.DefaultInputValue.Value = string.Empty;
            }

            // 絶対的に数値になる場合は、計算に出さずに.DefaultInputValueに即座に値を反映
            foreach (var x in sources.Where(x => IsAbsolutelyNumeric(x.DefaultInputValueFormula)).ToArray())
            {
                x.DefaultInputValue.Value = x.DefaultInputValueFormula;
            }

            // それ以外を計算対象に
            var sourceRowNumber = grossFormulas.Count() + 1;

            var targetConditionSources = sources.
                Where(x=> !string.IsNullOrEmpty(x.DefaultInputValueFormula) && !IsAbsolutelyNumeric(x.DefaultInputValueFormula))
                .Select(x => (x, sourceRowNumber++)).ToArray();

            var targetConditionFormulas = targetConditionSources.
                Select(x => new FormulaEntity(new RowNumberElement(x.Item2), new FormulaElement(x.Item1.DefaultInputValueFormula), new FormulaElement("{0}"))).ToArray();

            grossFormulas.AddRange(targetConditionFormulas);

            return targetConditionSources;
        }

        /// <summary>
        /// Only empty formulas are settled here; any other text, even a constant, goes through the
        /// calculator.
        /// </summary>
        private IEnumerable<(PriceTableConditionEntity, int)> AddPlaceHolderValueFormulas(List<FormulaEntity> grossFormulas)
        {
            var sources = ConditionManager.Conditions;

            // 空文字もしくはnullになるプレースホルダの場合は、計算に出さずに.PlaceHolderValueに即座に空文字を反映
            foreach (var x in sources.Where(x => string.IsNullOrEmpty(x.PlaceHolderValueFormula)).ToArray())
            {
                x.PlaceHolderValue.Value = string.Empty;
            }

            // それ以外を計算対象に
            var sourceRowNumber = grossFormulas.Count() + 1;

            var targetConditionSources = sources.
                Where(x => !string.IsNullOrEmpty(x.PlaceHolderValueFormula))
                .Select(x => (x, sourceRowNumber++)).ToArray();

            var targetConditionFormulas = targetConditionSources.
                Select(x => new FormulaEntity(new RowNumberElement(x.Item2), new FormulaElement(x.Item1.PlaceHolderValueFormula), new FormulaElement("{0}"))).ToArray();

            grossFormulas.AddRange(targetConditionFormulas);

            return targetConditionSources;
        }

        /// <summary>
        /// As with placeholders, only empty formulas are settled here, with an empty string, and
        /// every other check formula gets a row.
        /// </summary>
        private IEnumerable<(PriceTableConditionEntity, int)> AddInputCheckFormulas(List<FormulaEntity> grossFormulas)
        {
            var sources = ConditionManager.Conditions;

            // 空文字もしくはnullになる入力チェックの場合は、計算に出さずに.InputCheckに即座に空文字を反映
            foreach (var x in sources.Where(x => string.IsNullOrEmpty(x.InputCheckFormula)).ToArray())
            {
                x.InputCheck.Value = string.Empty;
            }

            // それ以外を計算対象に
            var sourceRowNumber = grossFormulas.Count() + 1;

            var targetConditionSources = sources.
                Where(x => !string.IsNullOrEmpty(x.InputCheckFormula))
                .Select(x => (x, sourceRowNumber++)).ToArray();

            var targetConditionFormulas = targetConditionSources.
                Select(x => new FormulaEntity(new RowNumberElement(x.Item2), new FormulaElement(x.Item1.InputCheckFormula), new FormulaElement("{0}"))).ToArray();

            grossFormulas.AddRange(targetConditionFormulas);

            return targetConditionSources;
        }

        /// <summary>
        /// Same rule as for condition recommends, applied to the material selections: constant
        /// false or true formulas set Recommend at once, and only the rest get rows.
        /// </summary>
        private IEnumerable<(PriceTableConditionMaterialSelectionEntity, int)> AddMaterialSelectionRecommendFormulas(List<FormulaEntity> grossFormulas)
        {
            var sources = ConditionManager.MaterialSelections;

            // 絶対的にfalseな値になる推奨式の場合は、計算に出さずに.Recommendに即座に値を反映
            foreach (var x in sources.Where(x => IsAbsolutelyFalse(x.RecommendFormula)).ToArray())
            {
                x.Recommend.Value = false;
            }

            // 絶対的にtrueな値になる推奨式の場合は、計算に出さずに.Recommendに即座に値を反映
            foreach (var x in sources.Where(x => IsAbsolutelyTrue(x.RecommendFormula)).ToArray())
            {
                x.Recommend.Value = true;
            }

            // それ以外を計算対象に
            var sourceRowNumber = grossFormulas.Count() + 1;

            var recommendConditionSources = sources.
                Where(x => !IsAbsolutelyFalse(x.RecommendFormula) && !IsAbsolutelyTrue(x.RecommendFormula))
                .Select(x => (x, sourceRowNumber++)).ToArray();

            var recommendConditionFormulas = recommendConditionSources.
                Select(x => new FormulaEntity(new RowNumberElement(x.Item2), new FormulaElement(x.Item1.RecommendFormula), new FormulaElement("{0}"))).ToArray();

            grossFormulas.AddRange(recommendConditionFormulas);

            return recommendConditionSources;
        }

        /// <summary>
        /// Builds bracketed row-number pairs shifted by offset: rowCount 3 with offset 10 gives
        /// "[1]" to "[11]", "[2]" to "[12]" and "[3]" to "[13]"; a rowCount of zero gives an empty
        /// array.
        /// </summary>
        private static IEnumerable<(string, string)> CreateRowNumberMacroReplaceList(int rowCount, int offset)
        {
            var replaceList = new List<(string, string)>();

            if (rowCount == 0)
            {
                return replaceList.ToArray();
            }

            for (var i = 1; i <= rowCount; i++)
            {
                replaceList.Add(("[" + i.ToString() + "]", "[" + (i + offset).ToString() + "]"));
            }

            return replaceList.ToArray();
        }

        /// <summary>
        /// Applies each pair as a plain string replacement in list order, each working on the text
        /// left by the one before.
        /// </summary>
        private static string ReplaceRowNumberMacro(string formula, IEnumerable<(string, string)> replaceList)
        {
            foreach (var r in replaceList)
            {
                var before = r.Item1;
                var after = r.Item2;

                formula = formula.Replace(before, after);
            }

            return formula;
        }

        /// <summary>
        /// Only exact text is recognised: "0", or "false" in any letter case. Null or empty also
        /// counts as false, while "0.0" or " 0" does not and would be sent for calculation.
        /// </summary>
        private static bool IsAbsolutelyFalse(string formula)
        {
            if (string.IsNullOrEmpty(formula))
            {
                return true;
            }

            if ((formula == "0") || (formula.ToLower() == "false"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Null or empty is never true; only "1", or "true" in any letter case, is.
        /// </summary>
        private static bool IsAbsolutelyTrue(string formula)
        {
            if (string.IsNullOrEmpty(formula))
            {
                return false;
            }

            if ((formula == "1") || (formula.ToLower() == "true"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// decimal.TryParse uses the current culture and allows surrounding spaces and thousands
        /// separators, so " 1,000 " counts as numeric and is copied with those characters; null
        /// gives false.
        /// </summary>
        private static bool IsAbsolutelyNumeric(string formula)
        {
            decimal value;

            if (decimal.TryParse(formula, out value))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Any text not read as true is false: "1" and "TRUE" give true, while "", "0", "2" and
        /// "yes" all give false.
        /// </summary>
        private static bool ParseBool(string calculationResult)
        {
            if (IsAbsolutelyFalse(calculationResult))
            {
                return false;
            }

            if (IsAbsolutelyTrue(calculationResult))
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Text that is not a whole number in the short range, such as "abc", "1.5" or "40000",
        /// maps to None; a valid number goes to DisableConditionType, which picks the type.
        /// </summary>
        private static DisableConditionType.Types GetDisableConditionType(string value)
        {
            if (short.TryParse(value, out short typeNumber))
            {
                return new DisableConditionType(typeNumber).Type;
            }
            else
            {
                return DisableConditionType.Types.None;
            }
        }

        #endregion
    }
}
