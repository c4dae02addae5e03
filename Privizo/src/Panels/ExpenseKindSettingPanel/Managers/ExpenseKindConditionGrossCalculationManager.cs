/*
 * Gathers every formula the expense-kind conditions need into one list, evaluates it in a single
 * Executor run, and routes each result back to its source by row number. The variables come from
 * the common tables and from the current condition selections. The Add*Formulas methods run in a
 * fixed order, and each one numbers its formulas after those already in the list, so no two
 * formulas share a row. Formulas whose value is already constant are resolved directly and never
 * reach the executor. ForceCalculate writes the results onto the conditions, fills the result
 * arrays and then sets the input error messages; Calculate reuses those results until
 * SetUncalculated is called.
 */
using Privizo.Common.Calculator;
using Privizo.Common.Calculator.Entities;
using Privizo.Elements;
using Privizo.Entities;
using Privizo.Panels.ExpenseKindSettingPanel.Entities;
using Privizo.Panels.ExpenseKindSettingPanel.Model.CalculationResults;
using Privizo.Panels.ExpenseKindSettingPanel.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Panels.ExpenseKindSettingPanel.Managers
{
    public class ExpenseKindConditionGrossCalculationManager
    {
        /// <summary>
        /// Converted once in the constructor, so changes to the common tables after construction
        /// are not seen by later calculations.
        /// </summary>
        public IEnumerable<VariableEntity> CommonTableVariables { get; private set; }
        public IEnumerable<Core.Entities.Expenses.ExpenseKindConditionDisableConditionEntity> DisableConditions { get; private set; }
        public IEnumerable<ExpenseKindConditionExtensionEntity> Conditions { get; private set; }
        /// <summary>
        /// The five result arrays are replaced on every ForceCalculate run and reset to empty
        /// arrays first, so a run that evaluates nothing leaves them empty rather than null.
        /// </summary>
        public IEnumerable<DisableConditionCalculationResultEntity> DisableConditionCalculationResults { get; private set; }
        public IEnumerable<RecommendCalculationResultEntity> RecommendCalculationResults { get; private set; }
        public IEnumerable<DefaultInputValueCalculationResultEntity> DefaultInputValueCalculationResults { get; private set; }
        public IEnumerable<PlaceHolderValueCalculationResultEntity> PlaceHolderValueCalculationResults { get; private set; }
        public IEnumerable<InputCheckCalculationResultEntity> InputCheckCalculationResults { get; private set; }
        /// <summary>
        /// Set only at the end of a successful ForceCalculate run and cleared by SetUncalculated;
        /// Calculate uses it to skip repeated runs.
        /// </summary>
        private bool IsCalculated { get; set; }
        public ExpenseKindConditionGrossCalculationManager(
            IEnumerable<Core.Entities.Expenses.ExpenseKindCommonTableEntity> commonTables,
            IEnumerable<Core.Entities.Expenses.ExpenseKindConditionDisableConditionEntity> disableConditions,
            IEnumerable<ExpenseKindConditionExtensionEntity> conditions
        )
        {
            // The common tables are checked before GetCommonTableVariables enumerates them, so a
            // null argument throws here rather than inside that loop.
            if (commonTables == null)
            {
                throw new ArgumentNullException();
            }

            this.CommonTableVariables = this.GetCommonTableVariables(commonTables);
            this.DisableConditions = disableConditions ?? throw new ArgumentNullException();
            this.Conditions = conditions ?? throw new ArgumentNullException();

            // Starts the result properties as empty arrays so callers can enumerate them before
            // any calculation has run.
            this.ClearCalculationResults();

            this.IsCalculated = false;
        }
        /// <summary>
        /// Condition variables are read only when a calculation runs, so this must be called after
        /// a selection or item value changes; otherwise the next Calculate returns without
        /// recomputing.
        /// </summary>
        public void SetUncalculated()
        {
            this.IsCalculated = false;
        }
        public void Calculate(bool isLogEnabled = true)
        {
            if (this.IsCalculated) { return; }
            this.ForceCalculate(isLogEnabled);
        }
        /// <summary>
        /// Always recomputes, ignoring IsCalculated; the other Calculate overload calls it only
        /// when nothing has been computed yet.
        /// </summary>
        public void ForceCalculate(bool isLogEnabled = true)
        {
            this.ClearCalculationResults();

            var grossFormulas = new List<FormulaEntity>();

            // The call order fixes the row numbers: with 2 disable conditions and 3 calculated
            // recommend formulas, the disable rows are 1–2 and the recommend rows are 3–5, and
            // default-value rows start at 6.
            var disableConditionSources = this.AddDisableConditionFormulas(grossFormulas);
            var recommendSources = this.AddRecommendFormulas(grossFormulas);
            var defaultInputValueSources = this.AddDefaultInputValueFormulas(grossFormulas);
            var placeHolderValueSources = this.AddPlaceHolderValueFormulas(grossFormulas);
            var inputCheckSources = this.AddInputCheckFormulas(grossFormulas);

            // When every value was constant or empty, the Add methods have already set it on the
            // conditions, so no executor run is needed and the result arrays stay empty.
            if (grossFormulas.Count() == 0) //計算要素がない場合は、計算正常扱い
            {
                this.DoInputCheck();
                this.IsCalculated = true;
                return;
            }

            // A single run over all groups; each result carries the row number of the formula it
            // came from.
            var calculateResults = this.Calculate(grossFormulas, isLogEnabled);

            #region 契約・グループ非表示条件
            // Results with HasError are dropped in every group, so a formula that fails produces
            // no result entity and leaves its condition's value as it was before this run.
            var disableRows = disableConditionSources.Select(s => s.Item2).ToArray();
            var disableResults = calculateResults
                .Where(r => !r.HasError && disableRows.Contains(r.RowNumber.Value))
                .ToArray();

            // Row numbers within a group are unique, so First always finds the one source for a
            // result; the result is turned into a type through GetDisableConditionType.
            this.DisableConditionCalculationResults =
                disableResults.Select(r => new DisableConditionCalculationResultEntity(
                    disableConditionSources.Where(s => s.Item2 == r.RowNumber.Value).First().Item1.DisableConditionCode,
                    disableConditionSources.Where(s => s.Item2 == r.RowNumber.Value).First().Item1.DisableConditionItemCode,
                    GetDisableConditionType(r.CalculationResult.Value)
                )).ToArray();
            #endregion

            #region お勧めチェック
            var recommendRows = recommendSources.Select(s => s.Item2).ToArray();

            var recommendResults1 = calculateResults
                .Where(r => !r.HasError && recommendRows.Contains(r.RowNumber.Value))
                .ToArray();

            // Only calculated formulas produce recommend result entities; conditions set to
            // constant true or false in AddRecommendFormulas are not included here.
            var recommendResults2 = new List<RecommendCalculationResultEntity>();
            foreach (var source in recommendSources)
            {
                var (condition, RowNumber) = source;
                // Each source is looked up by its own row number, so the result list follows the
                // order of the conditions rather than the order of the executor output.
                var r = recommendResults1.FirstOrDefault(x => x.RowNumber.Value == RowNumber);
                if (r != null)
                {
                    // Only "0", "false" or empty gives false and only "1" or "true" gives true;
                    // any other value, such as "2", also gives false.
                    var v = ParseBool(r.CalculationResult.Value);
                    condition.Recommend.Value = v;
                    recommendResults2.Add(new RecommendCalculationResultEntity(
                        condition.ExpenseKindCode,
                        condition.ConditionCode,
                        condition.Node,
                        v
                    ));
                }
            }
            this.RecommendCalculationResults = recommendResults2.ToArray();
            #endregion

            #region デフォルト入力値
            var defaultInputRows = defaultInputValueSources.Select(s => s.Item2).ToArray();

            var defaultInputResults = calculateResults
                .Where(r => !r.HasError && defaultInputRows.Contains(r.RowNumber.Value))
                .ToArray();

            // As with recommend, conditions whose default was empty or a plain number were set
            // directly and get no result entity.
            var defaultInputResults2 = new List<DefaultInputValueCalculationResultEntity>();
            foreach (var source in defaultInputValueSources)
            {
                var (condition, RowNumber) = source;
                var r = defaultInputResults.FirstOrDefault(x => x.RowNumber.Value == RowNumber);
                if (r != null)
                {
                    // The raw calculation text is stored unchanged; it is not parsed or converted.
                    condition.DefaultInputValue.Value = r.CalculationResult.Value;
                    defaultInputResults2.Add(new DefaultInputValueCalculationResultEntity(
                        condition.ExpenseKindCode,
                        condition.ConditionCode,
                        condition.Node,
                        r.CalculationResult.Value
                    ));
                }
            }
            this.DefaultInputValueCalculationResults = defaultInputResults2.ToArray();
            #endregion
            #region プレースホルダ入力値
            var placeHolderRows = placeHolderValueSources.Select(s => s.Item2).ToArray();

            var placeHolderInputResults = calculateResults
                .Where(r => !r.HasError && placeHolderRows.Contains(r.RowNumber.Value))
                .ToArray();

            // Every non-empty placeholder formula is evaluated, including plain numbers, because
            // there is no numeric shortcut for this group.
            var placeHolderInputResults2 = new List<PlaceHolderValueCalculationResultEntity>();
            foreach (var source in placeHolderValueSources)
            {
                var (condition, RowNumber) = source;
                var r = placeHolderInputResults.FirstOrDefault(x => x.RowNumber.Value == RowNumber);
                if (r != null)
                {
                    condition.PlaceHolderValue.Value = r.CalculationResult.Value;
                    placeHolderInputResults2.Add(new PlaceHolderValueCalculationResultEntity(
                        condition.ExpenseKindCode,
                        condition.ConditionCode,
                        condition.Node,
                        r.CalculationResult.Value
                    ));
                }
            }
            this.PlaceHolderValueCalculationResults = placeHolderInputResults2.ToArray();
            #endregion
            #region 入力チェック
            var inputCheckRows = inputCheckSources.Select(s => s.Item2).ToArray();

            var inputCheckResults = calculateResults
                .Where(r => !r.HasError && inputCheckRows.Contains(r.RowNumber.Value))
                .ToArray();

            // The stored check value is compared with "1" in DoInputCheck to decide whether an
            // entry is out of range.
            var inputCheckResults2 = new List<InputCheckCalculationResultEntity>();
            foreach (var source in inputCheckSources)
            {
                var (condition, RowNumber) = source;
                var r = inputCheckResults.FirstOrDefault(x => x.RowNumber.Value == RowNumber);
                if (r != null)
                {
                    condition.InputCheck.Value = r.CalculationResult.Value;
                    inputCheckResults2.Add(new InputCheckCalculationResultEntity(
                        condition.ExpenseKindCode,
                        condition.ConditionCode,
                        condition.Node,
                        r.CalculationResult.Value
                    ));
                }
            }
            this.InputCheckCalculationResults = inputCheckResults2.ToArray();
            #endregion

            // Must follow the input-check block above, because DoInputCheck reads the InputCheck
            // values written there.
            this.DoInputCheck();

            this.IsCalculated = true;
        }
        /// <summary>
        /// Returns each source paired with its row number so ForceCalculate can match results back
        /// to disable conditions.
        /// </summary>
        private IEnumerable<(Core.Entities.Expenses.ExpenseKindConditionDisableConditionEntity, int)> AddDisableConditionFormulas(List<FormulaEntity> grossFormulas)
        {
            if (this.DisableConditions == null || this.DisableConditions.Count() == 0)
            {
                return new (Core.Entities.Expenses.ExpenseKindConditionDisableConditionEntity, int)[0];
            }

            // Numbering continues from the current list length, so this group's rows follow any
            // formulas already added.
            var RowNumber = grossFormulas.Count() + 1;
            // RowNumber is a captured local that is incremented as Select runs; ToArray runs the
            // lambda exactly once, so the numbers are fixed before they are used for both the
            // formulas and the returned sources.
            var sources = this.DisableConditions.Select(x => (x, RowNumber++)).ToArray();

            var expressions = sources.Select(x => new FormulaEntity(
                new RowNumberElement(x.Item2),
                new FormulaElement(x.Item1.DisableConditionFormula),
                new FormulaElement("{0}")
            )).ToArray();

            grossFormulas.AddRange(expressions);

            return sources;
        }
        /// <summary>
        /// Formulas that are constant false (null, empty, "0", "false") or constant true ("1",
        /// "true") are applied directly; only the rest get rows.
        /// </summary>
        private IEnumerable<(ExpenseKindConditionExtensionEntity, int)> AddRecommendFormulas(List<FormulaEntity> grossFormulas)
        {
            //オールゼロならfalse
            foreach (var condition in this.Conditions.Where(x => IsAbsolutelyFalse(x.RecommendFormula)).ToArray())
            {
                // An empty recommend formula counts as false, because IsAbsolutelyFalse treats
                // null or empty as false.
                condition.Recommend.Value = false;
            }
            //オールワンならtrue
            foreach (var condition in this.Conditions.Where(x => IsAbsolutelyTrue(x.RecommendFormula)).ToArray())
            {
                condition.Recommend.Value = true;
            }

            var RowNumber = grossFormulas.Count() + 1;
            var sources = this.Conditions
                .Where(x => !IsAbsolutelyFalse(x.RecommendFormula) && !IsAbsolutelyTrue(x.RecommendFormula))
                .Select(x => (x, RowNumber++)).ToArray();

            var expressions = sources.Select(x => new FormulaEntity(
                new RowNumberElement(x.Item2),
                new FormulaElement(x.Item1.RecommendFormula),
                new FormulaElement("{0}")
            )).ToArray();

            grossFormulas.AddRange(expressions);

            return sources;
        }
        /// <summary>
        /// An empty formula clears the default value, a formula that parses as a decimal is copied
        /// as the value, and all others are evaluated.
        /// </summary>
        private IEnumerable<(ExpenseKindConditionExtensionEntity, int)> AddDefaultInputValueFormulas(List<FormulaEntity> grossFormulas)
        {
            //empty
            foreach (var condition in this.Conditions.Where(x => string.IsNullOrEmpty(x.DefaultInputValueFormula)).ToArray())
            {
                condition.DefaultInputValue.Value = string.Empty;
            }

            //any numeric
            foreach (var condition in this.Conditions.Where(x => IsAbsolutelyNumeric(x.DefaultInputValueFormula)).ToArray())
            {
                // For example, a formula "100" sets DefaultInputValue to "100" without a row being
                // added; decimal.TryParse uses the current culture.
                condition.DefaultInputValue.Value = condition.DefaultInputValueFormula;
            }


            var RowNumber = grossFormulas.Count() + 1;
            var sources = this.Conditions
                .Where(x => !string.IsNullOrEmpty(x.DefaultInputValueFormula) && !IsAbsolutelyNumeric(x.DefaultInputValueFormula))
                .Select(x => (x, RowNumber++)).ToArray();

            var expressions = sources.Select(x => new FormulaEntity(
                new RowNumberElement(x.Item2),
                new FormulaElement(x.Item1.DefaultInputValueFormula),
                new FormulaElement("{0}")
            )).ToArray();

            grossFormulas.AddRange(expressions);

            return sources;
        }
        /// <summary>
        /// Empty formulas clear the placeholder value and all others are evaluated; numbering
        /// continues after the default-value rows.
        /// </summary>
        private IEnumerable<(ExpenseKindConditionExtensionEntity, int)> AddPlaceHolderValueFormulas(List<FormulaEntity> grossFormulas)
        {
            //empty
            foreach (var condition in this.Conditions.Where(x => string.IsNullOrEmpty(x.PlaceHolderValueFormula)).ToArray())
            {
                condition.PlaceHolderValue.Value = string.Empty;
            }

            var RowNumber = grossFormulas.Count() + 1;
            var sources = this.Conditions
                .Where(x => !string.IsNullOrEmpty(x.PlaceHolderValueFormula))
                .Select(x => (x, RowNumber++)).ToArray();

            var expressions = sources.Select(x => new FormulaEntity(
                new RowNumberElement(x.Item2),
                new FormulaElement(x.Item1.PlaceHolderValueFormula),
                new FormulaElement("{0}")
            )).ToArray();

            grossFormulas.AddRange(expressions);

            return sources;
        }
        /// <summary>
        /// Added last, so check formulas take the highest row numbers; empty formulas clear
        /// InputCheck, which DoInputCheck then never treats as out of range.
        /// </summary>
        private IEnumerable<(ExpenseKindConditionExtensionEntity, int)> AddInputCheckFormulas(List<FormulaEntity> grossFormulas)
        {
            //empty
            foreach (var condition in this.Conditions.Where(x => string.IsNullOrEmpty(x.InputCheckFormula)).ToArray())
            {
                condition.InputCheck.Value = string.Empty;
            }

            var RowNumber = grossFormulas.Count() + 1;
            var sources = this.Conditions
                .Where(x => !string.IsNullOrEmpty(x.InputCheckFormula))
                .Select(x => (x, RowNumber++)).ToArray();

            var expressions = sources.Select(x => new FormulaEntity(
                new RowNumberElement(x.Item2),
                new FormulaElement(x.Item1.InputCheckFormula),
                new FormulaElement("{0}")
            )).ToArray();

            grossFormulas.AddRange(expressions);

            return sources;
        }
        private void ClearCalculationResults()
        {
            this.DisableConditionCalculationResults = new DisableConditionCalculationResultEntity[0];
            this.RecommendCalculationResults = new RecommendCalculationResultEntity[0];
            this.DefaultInputValueCalculationResults = new DefaultInputValueCalculationResultEntity[0];
            this.PlaceHolderValueCalculationResults = new PlaceHolderValueCalculationResultEntity[0];
            this.InputCheckCalculationResults = new InputCheckCalculationResultEntity[0];
        }
        /// <summary>
        /// Null or empty counts as false. "FALSE" matches because of ToLower, but "0.0" does not,
        /// because "0" is compared as exact text.
        /// </summary>
        private static bool IsAbsolutelyFalse(string formula)
        {
            if (string.IsNullOrEmpty(formula))
            {
                return true;
            }
            if (formula == "0" || formula.ToLower() == "false")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Null or empty is never true, which keeps this disjoint from IsAbsolutelyFalse so no
        /// formula is classed as both.
        /// </summary>
        private static bool IsAbsolutelyTrue(string formula)
        {
            if (string.IsNullOrEmpty(formula))
            {
                return false;
            }
            if (formula == "1" || formula.ToLower() == "true")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Any text decimal.TryParse accepts counts, such as "12.5" or " 3 "; null fails parsing
        /// and returns false.
        /// </summary>
        private static bool IsAbsolutelyNumeric(string formula)
        {
            if (decimal.TryParse(formula, out decimal result))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// IsAbsolutelyFalse is tested first, so empty text gives false before the true test runs.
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
        /// Text that is not a valid short, such as "abc" or "40000", gives Types.None; any parsed
        /// short is passed to DisableConditionType.
        /// </summary>
        private static DisableConditionType.Types GetDisableConditionType(string value)
        {
            if (short.TryParse(value, out short result))
            {
                return new DisableConditionType(result).Type;
            }

            return DisableConditionType.Types.None;
        }
        private static IEnumerable<Tuple<string, string>> CreateRowNumberMacroReplaceList(int rowCount, int offset)
        {
            var rtn = new List<Tuple<string, string>>();

            if (rowCount == 0)
            {
                return rtn.ToArray();
            }

            for (var i = 1; i <= rowCount; ++i)
            {
                rtn.Add(Tuple.Create("[" + i.ToString() + "]", "[" + (i + offset).ToString() + "]"));
            }

            return rtn.ToArray();
        }
        private static string ReplaceRowNumberMacro(string formula, IEnumerable<Tuple<string, string>> replaceList)
        {
            foreach (var item in replaceList)
            {
                formula = formula.Replace(item.Item1, item.Item2);
            }
            return formula;
        }
        /// <summary>
        /// A common table whose ToVariable returns null adds no variable.
        /// </summary>
        private IEnumerable<VariableEntity> GetCommonTableVariables(IEnumerable<Core.Entities.Expenses.ExpenseKindCommonTableEntity> commonTables)
        {
            var rtn = new List<VariableEntity>();
            foreach (var entity in commonTables)
            {
                var variable = entity.ToVariable();
                if (variable != null)
                {
                    rtn.Add(variable);
                }
            }
            return rtn.ToArray();
        }
        /// <summary>
        /// Only conditions with a non-zero ParentNode become variables; each one gives three
        /// variables read at the moment of the call.
        /// </summary>
        private IEnumerable<VariableEntity> GetConditionVariables()
        {
            var rtn = new List<VariableEntity>();

            foreach (var condition in this.Conditions.Where(x => x.ParentNode != 0).ToArray())
            {
                // The plain and ".1" names both carry "1" when the item is selected and "0"
                // otherwise; for code A, item 3, selected with value "50", the variables are
                // [J.A.3]=1, [J.A.3.1]=1 and [J.A.3.2]=50.
                rtn.Add(new VariableEntity(
                    new VariableElement($"[J.{condition.ConditionCode}.{condition.ConditionItemCode}]"),
                    new VariableValueElement(condition.IsSelected.Value ? "1" : "0")
                ));

                rtn.Add(new VariableEntity(
                    new VariableElement($"[J.{condition.ConditionCode}.{condition.ConditionItemCode}.1]"),
                    new VariableValueElement(condition.IsSelected.Value ? "1" : "0")
                ));

                rtn.Add(new VariableEntity(
                    new VariableElement($"[J.{condition.ConditionCode}.{condition.ConditionItemCode}.2]"),
                    new VariableValueElement(condition.ConditionItemValue.Value)
                ));
            }
            return rtn.ToArray();
        }
        /// <summary>
        /// Common table variables come first, followed by the condition variables rebuilt from the
        /// current selections on each call.
        /// </summary>
        private IEnumerable<VariableEntity> GetVariables()
        {
            var rtn = new List<VariableEntity>();
            rtn.AddRange(this.CommonTableVariables);
            rtn.AddRange(this.GetConditionVariables());
            return rtn;
        }
        /// <summary>
        /// A new Executor is built for every run, so no variables or results carry over from an
        /// earlier calculation.
        /// </summary>
        private IEnumerable<CalculationResultEntity> Calculate(IEnumerable<FormulaEntity> formulas, bool isLogEnabled = true)
        {
            var executor = new Executor()
            {
                Variables = this.GetVariables(),
                Formulas = formulas,
            };
            executor.Execute(isLogEnabled);
            return executor.CalculationResults;
        }
        /// <summary>
        /// Only Input-type conditions are touched; messages on conditions of other input types are
        /// never changed here.
        /// </summary>
        private void DoInputCheck()
        {
            foreach (var condition in this.Conditions.Where(x =>
                x.InputType.Type == ExpenseKindConditionInputType.Types.Input && !string.IsNullOrEmpty(x.InputValueErrorMassage)
            ).ToArray())
            {
                // Clears every earlier message first, so a condition that is now valid or no
                // longer selected ends up without one.
                condition.InputValueErrorMassage = string.Empty;
            }

            foreach (var condition in this.Conditions.Where(x =>
                x.InputType.Type == ExpenseKindConditionInputType.Types.Input && x.IsSelected.Value
            ).ToArray())
            {
                // The tests run in order and the first match wins: empty gives the missing-value
                // message, non-numeric text gives the number message, and otherwise an InputCheck
                // of exactly "1" gives the out-of-range message.
                if (string.IsNullOrEmpty(condition.ConditionItemValue.Value))
                {
                    condition.InputValueErrorMassage = "入力してください";
                }
                else if (!decimal.TryParse(condition.ConditionItemValue.Value, out decimal result))
                {
                    condition.InputValueErrorMassage = "数値を入力してください";
                }
                else if (condition.InputCheck.Value == "1")
                {
                    condition.InputValueErrorMassage = "入力が範囲外です";
                }
            }
        }
    }
}
