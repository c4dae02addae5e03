/*
 * Computes the figures of a price breakdown table by passing each column's formulas to
 * CalculationManager, having PriceTableErrorManager record failures, and storing results back into
 * the PriceTableCalculationDataSet given to every step. Subclasses call the protected steps in
 * their own order, and each step reads whatever earlier steps have left in the dataset and its
 * header. Most column steps follow one pattern: fetch formulas, return null if there are none,
 * evaluate them as a batch, record errors, then store the results. The unit price step also
 * records, on nodes held by PriceTableSelectionManager, which registration basic unit price codes
 * each root row depends on. The survey unit price step may add, update or remove an adjustment row
 * so the total matches a fixed reference price.
 */
using Privizo.Common.Calculator.Entities;
using Privizo.Common.Utility;
using Privizo.Core.Elements;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities.Details;
using Privizo.Function.DaikaHyouSentaku.Model.DbModel;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Nodes;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator
{
    /// <summary>
    /// Holds the inputs shared by every step and exposes the steps as protected methods; it keeps
    /// no per-calculation state apart from the three constitution result lists.
    /// </summary>
    public abstract class BasePriceTableCalculator
    {
        #region - Property -
        public CalculationManager CalculationManager { get; }
        /// <summary>
        /// Snapshot of the manager's LatestRoundSetting taken at construction; a null setting makes
        /// construction fail.
        /// </summary>
        private Privizo.Core.Entities.RoundSetting.RoundSettingEntity RoundSetting { get; }
        /// <summary>
        /// Read once from the header's ConditionManager at construction and also appended to
        /// Variables.
        /// </summary>
        public IEnumerable<VariableEntity> ConditionVariables { get; }
        /// <summary>
        /// Common table variables first, then condition variables, in that order; duplicates
        /// between the two sets are kept as they are.
        /// </summary>
        public IEnumerable<VariableEntity> Variables { get; }
        public PriceTablePriceTableSelectionEntity Header { get; }
        public IEnumerable<BasePriceTableSelectionEntity> Details { get; }
        /// <summary>
        /// One error manager for the calculator's lifetime, so errors from every Evaluate call
        /// gather in the same place.
        /// </summary>
        protected PriceTableErrorManager ErrorManager { get; }

        /// <summary>
        /// Set only by CalculateConstitutionValues; stays null before that call or when the table
        /// has no constitution name formulas.
        /// </summary>
        public IEnumerable<CalculationResultEntity> ConstitutionNameCalculationResults { get; private set; }
        public IEnumerable<CalculationResultEntity> ConstitutionStandardNameCalculationResults { get; private set; }
        public IEnumerable<CalculationResultEntity> UnitCalculationResults { get; private set; }

        /// <summary>
        /// A header without a ConditionManager throws a plain Exception; since the constructor
        /// reads this property, such a header fails construction.
        /// </summary>
        protected ConditionManager ConditionManager => Header.ConditionManager ?? throw new Exception();
        /// <summary>
        /// Forwarded to every CalculateComposite and CalculateSingle call.
        /// </summary>
        protected bool IsLogEnabled { get; set; }
        #endregion - Property -
        #region - Constructor -
        protected BasePriceTableCalculator(
            CalculationManager calculationManager,
            IEnumerable<VariableEntity> commonTableVariables,
            PriceTablePriceTableSelectionEntity priceTableHeader,
            IEnumerable<BasePriceTableSelectionEntity> priceTableDetails,
            bool isLogEnabled)
        {
            // A null manager or a manager with no LatestRoundSetting throws ArgumentNullException
            // before any other field is set.
            CalculationManager = calculationManager ?? throw new ArgumentNullException();
            RoundSetting = calculationManager.LatestRoundSetting ?? throw new ArgumentNullException();
            Header = priceTableHeader ?? throw new ArgumentNullException();
            // Header must be assigned first, because ConditionManager reads it.
            ConditionVariables = ConditionManager.GetConditionVariables();
            // A null detail list becomes an empty array, so later enumerations need no null check.
            Details = priceTableDetails ?? new List<BasePriceTableSelectionEntity>().ToArray();
            IsLogEnabled = isLogEnabled;

            var variables = new List<VariableEntity>();
            // A null commonTableVariables throws here, after the earlier properties have already
            // been assigned.
            variables.AddRange(commonTableVariables ?? throw new ArgumentNullException());
            variables.AddRange(ConditionVariables);
            Variables = variables;

            // The error manager gets the same PriceTableSelectionManager the calculation manager
            // works with.
            ErrorManager = new PriceTableErrorManager(
                CalculationManager.PriceTableSelectionManager);
        }
        #endregion - Constructor -
        #region - Method -
        /// <summary>
        /// Runs name, standard name and unit in that order and keeps each result on this object;
        /// any of the three can be null when that column has no formulas.
        /// </summary>
        protected void CalculateConstitutionValues(PriceTableCalculationDataSet dataSet)
        {
            ConstitutionNameCalculationResults = CalculateConstitutionName(dataSet);
            ConstitutionStandardNameCalculationResults = CalculateConstitutionStandardName(dataSet);
            UnitCalculationResults = CalculateUnit(dataSet);
        }

        /// <summary>
        /// Unlike the other round-formula steps, this one also calls AdjustRateRoundFormulas after
        /// the results are stored, and does so even when there were no formulas and an empty set
        /// was stored.
        /// </summary>
        protected IEnumerable<CalculationResultEntity> CalculateRateRoundFormulas(PriceTableCalculationDataSet dataSet)
        {
            var results = CalculateRoundFormulas(
                getFormulas: dataSet.GetCaluculationRateRoundFormulas,
                variables: dataSet.Variables,
                evaluateErrors: ErrorManager.EvaluateRateRoundFormulaCalculations,
                setValues: dataSet.SetRateRoundFormulaCalculationResults);
            dataSet.AdjustRateRoundFormulas();
            return results;
        }

        /// <summary>
        /// Returns null without touching the dataset when there are no rate formulas; otherwise
        /// results are stored even when the error manager records failures for some of them.
        /// </summary>
        protected IEnumerable<CalculationResultEntity> CalculateRate(PriceTableCalculationDataSet dataSet)
        {
            var formulas = dataSet.GetRateFormulas();
            if (formulas.Count() == 0) return null;
            var results = CalculationManager.CalculateComposite(
                formulas: formulas,
                variables: dataSet.Variables,
                isLogEnabled: IsLogEnabled);
            
            ErrorManager.EvaluateRateCalculations(
                formulas: formulas,
                results: results);

            dataSet.SetRateCalculationResults(results);
            return results;
        }
        protected IEnumerable<CalculationResultEntity> CalculateQuantityRoundFormulas(PriceTableCalculationDataSet dataSet)
        {
            return CalculateRoundFormulas(
                getFormulas: dataSet.GetCalculationQuantityRoundFormulas,
                variables: dataSet.Variables,
                evaluateErrors: ErrorManager.EvaluateQuantityRoundFormulaCalculations,
                setValues: dataSet.SetQuantityRoundFormulaCalculationResults);
        }
        /// <summary>
        /// The error check gets GetQuantityEvaluateTargetRowNums, so the dataset decides which
        /// rows' quantity results are checked.
        /// </summary>
        protected IEnumerable<CalculationResultEntity> CalculateQuantity(PriceTableCalculationDataSet dataSet)
        {
            var formulas = dataSet.GetQuantityFormulas();
            if (formulas.Count() == 0) return null;
            var results = CalculationManager.CalculateComposite(
                formulas: formulas,
                variables: dataSet.Variables,
                isLogEnabled: IsLogEnabled);

            ErrorManager.EvaluateQuantityCalculations(
                formulas: formulas,
                results: results,
                getEvaluateTargetRowNums: dataSet.GetQuantityEvaluateTargetRowNums);

            dataSet.SetQuantityCalculationResults(results);
            return results;
        }
        protected IEnumerable<CalculationResultEntity> CalculateUnitPriceRoundFormulas(PriceTableCalculationDataSet dataSet)
        {
            return CalculateRoundFormulas(
                getFormulas: dataSet.GetCalculationUnitPriceRoundFormulas,
                variables: dataSet.Variables,
                evaluateErrors: ErrorManager.EvaluateUnitPriceRoundFormulaCalculations,
                setValues: dataSet.SetUnitPriceRoundFormulaCalculationResults);
        }
        /// <summary>
        /// Besides the usual evaluate, check and store, this step records which registration basic
        /// unit price rows each root row depends on through the bracketed row numbers in unit price
        /// formulas.
        /// </summary>
        protected IEnumerable<CalculationResultEntity> CalculateUnitPrice(PriceTableCalculationDataSet dataSet)
        {
            var formulas = dataSet.GetUnitPriceFormulas();
            if (formulas.Count() == 0) return null;
            var results = CalculationManager.CalculateComposite(
                formulas: formulas,
                variables: dataSet.Variables,
                isLogEnabled: IsLogEnabled);

            ErrorManager.EvaluateUnitPriceCalculations(
                formulas: formulas,
                results: results,
                getEvaluateTargetRowNums: dataSet.GetUnitPriceEvaluateTargetRowNums);

            #region - 1コードで複数行計算式が存在する行の補正 -
            // One entry per root row, matched by reference, with the registration rows reached
            // from it.
            var calculatedByRegistration = new List<(PriceTableSelectionEntity root, List<PriceTableSelectionEntity> children)>();
            // The dependency pass runs only if at least one row is a RegistrationBasicUnitPrice
            // row.
            if (dataSet.PriceTableSelectionDetails.Any(x => x.StackType.Value == StackType.RegistrationBasicUnitPrice))
            {
                // For example, rows 1 to 3 where row 1 is a registration row, row 2's formula
                // holds "[1]" and row 3's holds "[2]" give lists {}, {1}, {2}; walking up from row
                // 1 reaches row 2, which row 3 references, so row 3 is the only root and row 1 is
                // recorded under it.
                var datas = GetRowNumsInUnitPriceFormula(dataSet);
                foreach (var data in datas)
                {
                    foreach (var rowNum in data.rowNum)
                    {
                        // 参照している行がBasicUnitPriceの行のとき
                        if (dataSet.PriceTableSelectionDetails.ToList()[rowNum - 1].StackType.Value == StackType.RegistrationBasicUnitPrice)
                        {
                            // Collects the rows that depend on this registration row, directly or
                            // through other rows, and that no other row references.
                            var usedRoots = GetReadDataTree(datas, dataSet.PriceTableSelectionDetails.ToList()[rowNum - 1], new List<PriceTableSelectionEntity>());
                            foreach (var usedRoot in usedRoots)
                            {
                                // The same root can come back from several walks, so an entry is
                                // created only the first time it appears.
                                if (!calculatedByRegistration.Any(x => x.root == usedRoot))
                                {
                                    calculatedByRegistration.Add((usedRoot, new List<PriceTableSelectionEntity>()));
                                }
                                calculatedByRegistration.First(x => x.root == usedRoot).children.Add(dataSet.PriceTableSelectionDetails.ToList()[rowNum - 1]);
                            }
                        }
                    }
                }
                // Deferred query over the manager's nodes, evaluated again on each Any and First
                // below.
                var registrationBasicUnitPriceSelections = CalculationManager.PriceTableSelectionManager.PriceTableDetailNodes.Select(x => x.Stack).OfType<BasicUnitPricePriceTableSelectionEntity>();
                foreach (var caluculatedByRegistration in calculatedByRegistration)
                {
                    // Roots are matched to manager nodes by StackId value; roots with no matching
                    // BasicUnitPricePriceTableSelectionEntity node are skipped.
                    if (registrationBasicUnitPriceSelections.Any(x => x.StackId.Value == caluculatedByRegistration.root.StackId.Value))
                    {
                        var usedRegistrationBasicUnitPriceCodes = new List<BasicUnitPriceCodeElement>();
                        foreach (var child in caluculatedByRegistration.children)
                        {
                            // Each recorded child is cast to
                            // BasicUnitPricePriceTableSelectionEntity, so registration rows must
                            // be of that type or the cast throws.
                            usedRegistrationBasicUnitPriceCodes.Add(((BasicUnitPricePriceTableSelectionEntity)child).BasicUnitPriceCode);
                        }
                        // Replaces any list the node held before with the codes gathered in this
                        // pass.
                        registrationBasicUnitPriceSelections.First(x => x.StackId.Value == caluculatedByRegistration.root.StackId.Value).UsedRegistrationBasicUnitPriceCodes = usedRegistrationBasicUnitPriceCodes.AsEnumerable();
                    }
                }
            }
            #endregion

            // Results are stored only after the dependency pass, which does not read them.
            dataSet.SetUnitPriceCalculationResults(results);
            return results;
        }

        protected IEnumerable<CalculationResultEntity> CalculatePriceRoundFormulas(PriceTableCalculationDataSet dataSet)
        {
            return CalculateRoundFormulas(
                getFormulas: dataSet.GetCalculationPriceRoundFormulas,
                variables: dataSet.Variables,
                evaluateErrors: ErrorManager.EvaluatePriceRoundFormulaCalculations,
                setValues: dataSet.SetPriceRoundFormulaCalculationResults);
        }
        protected IEnumerable<CalculationResultEntity> CalculatePrice(PriceTableCalculationDataSet dataSet)
        {
            var formulas = dataSet.GetPriceFormulas();
            if (formulas.Count() == 0) return null;
            var results = CalculationManager.CalculateComposite(
                formulas: formulas,
                variables: dataSet.Variables,
                isLogEnabled: IsLogEnabled);
            
            ErrorManager.EvaluatePriceCalculations(
                formulas: formulas,
                results: results,
                getEvaluateTargetRowNums: dataSet.GetPriceEvaluateTargetRowNums);

            dataSet.SetPriceCalculationResults(results);
            return results;
        }
        protected IEnumerable<CalculationResultEntity> CalculateHidden(PriceTableCalculationDataSet dataSet)
        {
            var formulas = dataSet.GetHiddenFormulas();
            if (formulas.Count() == 0) return null;
            var results = CalculationManager.CalculateComposite(
                formulas: formulas,
                variables: dataSet.Variables,
                isLogEnabled: IsLogEnabled);

            ErrorManager.EvaluateIsHiddenCalculations(
                formulas: formulas,
                results: results);

            dataSet.SetHiddenCalculationResults(results);
            return results;
        }
        /// <summary>
        /// Evaluated against the dataset's dedicated constitution name variables, not against
        /// dataSet.Variables.
        /// </summary>
        protected IEnumerable<CalculationResultEntity> CalculateConstitutionName(PriceTableCalculationDataSet dataSet)
        {
            var formulas = dataSet.GetConstitutionNameFormulas();
            if (formulas.Count() == 0) return null;
            var variables = dataSet.GetConstitutionNameVariables();
            var results = CalculationManager.CalculateComposite(
                formulas: formulas,
                variables: variables,
                isLogEnabled: IsLogEnabled);

            ErrorManager.EvaluateConstitutionNameCalculations(
                formulas: formulas,
                results: results);

            dataSet.SetConstitutionNameCalculationResults(results);
            return results;
        }
        protected IEnumerable<CalculationResultEntity> CalculateConstitutionStandardName(PriceTableCalculationDataSet dataSet)
        {
            var formulas = dataSet.GetConstitutionStandardNameFormulas();
            if (formulas.Count() == 0) return null;
            // Also uses its own variable set from the dataset instead of dataSet.Variables.
            var variables = dataSet.GetConstitutionStandardNameVariables();
            var results = CalculationManager.CalculateComposite(
                formulas: formulas,
                variables: variables,
                isLogEnabled: IsLogEnabled);

            ErrorManager.EvaluateConstitutionStandardNameCalculations(
               formulas: formulas,
               results: results);

            dataSet.SetConstitutionStandardNameCalculationResults(results);
            return results;
        }
        protected IEnumerable<CalculationResultEntity> CalculateUnit(PriceTableCalculationDataSet dataSet)
        {
            var formulas = dataSet.GetUnitFormulas();
            if (formulas.Count() == 0) return null;
            var results = CalculationManager.CalculateComposite(
                formulas: formulas,
                variables: dataSet.Variables,
                isLogEnabled: IsLogEnabled);

            ErrorManager.EvaluateUnitCalculations(
                formulas: formulas,
                results: results);

            dataSet.SetUnitCalculationResults(results);
            return results;
        }
        /// <summary>
        /// Returns an empty string and stores nothing when there are no rows; otherwise sums only
        /// rows that have a price, are not hidden and are not supplied goods targets.
        /// </summary>
        protected string CalculateTotalPrice(PriceTableCalculationDataSet dataSet)
        {
            if (dataSet.PriceTableSelectionDetails == null ||
                dataSet.PriceTableSelectionDetails.Count() == 0) return string.Empty;

            // For example, prices 100, 250 (hidden) and 30 (supplied goods target) give 100; the
            // IsHidden values read here are whatever the rows hold at this moment.
            var totalPriceValue = Utility.SumDecimal(
                dataSet.PriceTableSelectionDetails.Where(x => x.Price != null && !x.IsHidden.Value)
                    .Where(x => !x.IsSuppliedGoodsTarget)
                    .Select(x => x.Price.ToDecimal()));

            dataSet.SetTotalPriceCalculationResult(totalPriceValue);

            // Errors are checked against the header's TotalPrice, read after the sum has been
            // stored.
            ErrorManager.EvaluateTotalPriceCalculation(dataSet.PriceTableSelectionHeader.TotalPrice);

            return totalPriceValue.ToString();
        }
        protected IEnumerable<CalculationResultEntity> CalculateFreeLoanMachineSelection(PriceTableCalculationDataSet dataSet)
        {
            var formulas = dataSet.GetFreeLoanMachineSelectionFormulas();
            if (formulas.Count() == 0) return null;
            var results = CalculationManager.CalculateComposite(
                formulas: formulas,
                variables: dataSet.Variables,
                isLogEnabled: IsLogEnabled);

            ErrorManager.EvaluateFreeLoanMachineLossSelectionCalculations(
                formulas: formulas,
                results: results);

            dataSet.SetFreeLoanMachineSelectionCalculationResults(results);
            return results;
        }
        protected IEnumerable<CalculationResultEntity> CalculateFreeLoanMachineUnitPriceRoundFormulas(PriceTableCalculationDataSet dataSet)
        {
            return CalculateRoundFormulas(
                getFormulas: dataSet.GetCalculationFreeLoanMachineUnitPriceRoundFormulas,
                variables: dataSet.Variables,
                evaluateErrors: ErrorManager.EvaluateFreeLoanMachineLossUnitPriceRoundFormulaCalculations,
                setValues: dataSet.SetFreeLoanMachineUnitPriceRoundFormulaCalculationResults);
        }
        protected IEnumerable<CalculationResultEntity> CalculateFreeLoanMachineUnitPrice(PriceTableCalculationDataSet dataSet)
        {
            var formulas = dataSet.GetFreeLoanMachineUnitPriceFormulas();
            if (formulas.Count() == 0) return null;
            var results = CalculationManager.CalculateComposite(
                formulas: formulas,
                variables: dataSet.Variables,
                isLogEnabled: IsLogEnabled);

            ErrorManager.EvaluateFreeLoanMachineLossUnitPriceCalculations(
                formulas: formulas,
                results: results);

            dataSet.SetFreeLoanMachineUnitPriceCalculationResults(results);
            return results;
        }
        /// <summary>
        /// Each dataset entry pairs a ConstitutionSequence with its formula.
        /// </summary>
        protected IEnumerable<CalculationResultEntity> CalculateSuppliedGoodsSelection(PriceTableCalculationDataSet dataSet)
        {
            var datasets = dataSet.GetSuppliedGoodsSelectionFormulas();
            if (datasets.Count() == 0) return null;

            // The formula array keeps the order of the entries, so results line up by position
            // with the entries passed to the error check and the store.
            var formulas = datasets.Select(x => x.Formula).ToArray();
            var results = CalculationManager.CalculateComposite(
                formulas: formulas,
                variables: dataSet.Variables,
                isLogEnabled: IsLogEnabled);

            ErrorManager.EvaluateSuppliedGoodsSelectionCalculations(
                datasets.Select(x => (x.ConstitutionSequence, x.Formula)),
                results);

            dataSet.SetSuppliedGoodsSelectionCalculationResults(datasets, results);

            return results;
        }
        /// <summary>
        /// Runs the header's single survey quantity formula with no empty check, and always stores
        /// the result.
        /// </summary>
        protected CalculationResultEntity CalculateSurveyQuantity(PriceTableCalculationDataSet dataSet)
        {
            var result = CalculationManager.CalculateSingle(
                variables: dataSet.Variables,
                formulaString: dataSet.PriceTableHeaderCalculationInformation.SurveyQuantityFormula,
                isLogEnabled: IsLogEnabled);

            ErrorManager.EvaluateSurveyQuantityCalculation(result);

            dataSet.SetSurveyQuantityCalculationResult(result);

            return result;
        }
        protected CalculationResultEntity CalculateSurveyUnitPriceRoundFormula(PriceTableCalculationDataSet dataSet)
        {
            var formula = dataSet.GetCalculationSurveyUnitPriceRoundFormula();
            // With no round formula the stored result is cleared to null, so a value from an
            // earlier run does not remain.
            if (formula == null)
            {
                dataSet.SetSurveyUnitPriceRoundFormulaCalculationResult(null);
                return null;
            }

            var result = CalculationManager.CalculateSingle(
                formula: formula,
                variables: dataSet.Variables,
                isLogEnabled: IsLogEnabled);

            ErrorManager.EvaluateSurveyUnitPriceRoundFormulaCalculation(result);

            dataSet.SetSurveyUnitPriceRoundFormulaCalculationResult(result);
            return result;
        }
        protected CalculationResultEntity CalculateSurveyUnitPrice(PriceTableCalculationDataSet dataSet)
        {
            // Returns null while the header has no TotalPrice, no SurveyQuantity, a quantity equal
            // to the string "0", or either value not parsing as a decimal.
            var totalPrice = dataSet.PriceTableSelectionHeader.TotalPrice;
            if (totalPrice == null) return null;
            var surveyQuantity = dataSet.PriceTableSelectionHeader.SurveyQuantity;
            if (surveyQuantity == null || surveyQuantity.Value == "0") return null;
            if (!decimal.TryParse(totalPrice.Value, out decimal totalPriceValue)) return null;
            if (!decimal.TryParse(surveyQuantity.Value, out decimal surveyQuantityValue)) return null;

            // For example, a total of 12000 over a survey quantity of 4 gives 3000, which the
            // dataset turns into the survey unit price formulas.
            var surveyUnitPriveValue = Utility.DividDecimal(totalPriceValue, surveyQuantityValue);

            var formulas = dataSet.GetSurveyUnitPriceFormulas(surveyUnitPriveValue).ToArray();

            // The formulas are evaluated as a chain and only the last result is kept as the survey
            // unit price, so the dataset must return at least one formula or Last throws.
            var result = CalculationManager.CalculateComposite(
                formulas: formulas,
                variables: dataSet.Variables,
                isLogEnabled: IsLogEnabled).Last();

            ErrorManager.EvaluateSurveyUnitPriceCalculation(result);

            dataSet.SetSurveyUnitPriceCalculationResult(result);

            // 原単位計算表固定値が存在するとき
            ApplyOriginalPriceTableFixedSurveyUnitPrice(
                dataSet: dataSet,
                totalPriceValue: totalPriceValue,
                surveyQuantityValue: surveyQuantityValue);

            return result;
        }
        #endregion - Method -

        #region - Private Methodss -
        /// <summary>
        /// When there are no formulas, an empty result set is stored so that earlier round results
        /// are cleared, and null is returned; otherwise it follows the usual evaluate, check and
        /// store order.
        /// </summary>
        private IEnumerable<CalculationResultEntity> CalculateRoundFormulas(
            Func<IEnumerable<FormulaEntity>> getFormulas,
            IEnumerable<VariableEntity> variables,
            Action<IEnumerable<FormulaEntity>, IEnumerable<CalculationResultEntity>> evaluateErrors,
            Action<IEnumerable<CalculationResultEntity>> setValues)
        {
            var formulas = getFormulas();
            if (!formulas.Any())
            {
                setValues(Enumerable.Empty<CalculationResultEntity>());
                return null;
            }

            var results = CalculationManager.CalculateComposite(
                formulas: formulas,
                variables: variables,
                isLogEnabled: IsLogEnabled);

            evaluateErrors(formulas, results);

            setValues(results);
            return results;
        }

        /// <summary>
        /// [基準価格表固定]時の補正
        /// </summary>
        /// <param name="dataSet"></param>
        /// <param name="totalPriceValue"></param>
        /// <param name="surveyQuantityValue"></param>
        protected bool ApplyOriginalPriceTableFixedSurveyUnitPrice(
            PriceTableCalculationDataSet dataSet,
            decimal totalPriceValue,
            decimal surveyQuantityValue)
        {
            // Only the four yardstick and machine operation stack types are adjusted; any other
            // type returns false and changes nothing.
            var stackType = dataSet.PriceTableSelectionHeader.StackType.Value;
            var priceTableHeader = dataSet.PriceTableSelectionHeader;

            // 基準価格表であるとき
            if (stackType == StackType.OriginalYardstick ||
                stackType == StackType.OriginalMachineOperation ||
                stackType == StackType.SpecialYardstick ||
                stackType == StackType.SpecialMachineOperation)
            {
                // 基準価格表固定値が存在するとき
                var fixedPrice = PriceTableDBUtility.GetOriginalPriceTableFixedSurveyUnitPrice(priceTableHeader.PriceTableCode.Value);
                // A fixed price that does not parse as a decimal leaves the table unchanged and
                // returns false.
                if (decimal.TryParse(fixedPrice, out decimal fixedPriceValue))
                {
                    var priceTableSelectionManager = dataSet.PriceTableSelectionHeader.PriceTableSelectionManager;
                    var children = priceTableSelectionManager.GetPriceTableChildren(priceTableHeader.StackId).OfType<PriceTableSelectionEntity>();
                    var adjustmentLine = children.FirstOrDefault(x => x is AdjustmentPricePriceTableSelectionEntity);
                    // An existing adjustment row's price is taken off the total, so an earlier
                    // adjustment does not count toward the base being balanced.
                    if (adjustmentLine != null)
                    {
                        totalPriceValue = Utility.SubtractDecimal(
                           totalPriceValue,
                           adjustmentLine.Price.ToDecimal());
                    }

                    // For example, a fixed price of 500 and a survey quantity of 10 give 5000; a
                    // total of 4800 that includes a 100 adjustment becomes 4700, so the adjustment
                    // becomes 300.
                    var adjustmentPrice = Utility.MultiplyDecimal(fixedPriceValue, surveyQuantityValue);
                    var finallyAdjustmentPrice = Utility.SubtractDecimal(
                        adjustmentPrice,
                        totalPriceValue).ToString(); ;
                    // A difference that prints as "0" means the rows already add up to the fixed
                    // total.
                    var isZero = finallyAdjustmentPrice == "0";

                    if (adjustmentLine == null)
                    {
                        // With no adjustment row and nothing to balance, it returns false and
                        // leaves IsUserInputUnitPrice as it was.
                        if (isZero)
                        {
                            return false;
                        }
                        else
                        {
                            // The new row is placed one sequence past the current highest child,
                            // or at 1 when there are no children.
                            var max = children.Any() ? children.Max(x => x.ConstitutionSequence.Value) : (short)0;
                            max++;
                            priceTableSelectionManager.Add(
                                parentStackId: priceTableHeader.StackId,
                                stack: new AdjustmentPricePriceTableSelectionEntity(
                                    priceTableSelectionManager: priceTableSelectionManager,
                                    unitPrice: finallyAdjustmentPrice,
                                    constitutionSequence: max));
                        }
                    }
                    else
                    {
                        if (isZero)
                        {
                            // A zero difference removes the old adjustment row, and the header
                            // totals below are left as they are.
                            priceTableSelectionManager.Remove(adjustmentLine.StackId);
                        }
                        else
                        {
                            // An adjustment row has unit price equal to price, so both take the
                            // new difference.
                            adjustmentLine.UnitPrice.Value = finallyAdjustmentPrice;
                            adjustmentLine.Price.Value = finallyAdjustmentPrice;
                        }
                    }

                    // True while an adjustment row balances the table, false once it has been
                    // removed.
                    priceTableHeader.IsUserInputUnitPrice.Value = !isZero;

                    if (!isZero)
                    {
                        // The header total becomes fixed price times survey quantity, and both
                        // survey unit prices take the fixed price string as read from the
                        // database.
                        priceTableHeader.TotalPrice.Value = adjustmentPrice.ToString();
                        priceTableHeader.SourceSurveyUnitPrice.Value = fixedPrice;
                        priceTableHeader.SurveyUnitPrice.Value = fixedPrice;
                    }

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds one entry per detail row, in row order, so an entry's list index plus one equals
        /// its row number; each entry lists the integers found in brackets in that row's unit price
        /// formula.
        /// </summary>
        private List<(PriceTableSelectionEntity pt, List<int> rowNum)> GetRowNumsInUnitPriceFormula(PriceTableCalculationDataSet dataSet)
        {
            var readDatas = new List<(PriceTableSelectionEntity pt, List<int> rowNum)>();

            foreach (var priceTableSelection in dataSet.PriceTableSelectionDetails)
            {
                // Lazy match of the text between '[' and ']', so "[2]*[5]" yields "2" and "5";
                // bracketed text that is not an integer, such as "[abc]", is dropped.
                var regex = @"(?<=[\[]).*?(?=[\]])";
                // A row with a null UnitPriceFormula makes Regex.Matches throw
                // ArgumentNullException.
                var matches = Regex.Matches(input: priceTableSelection.UnitPriceTableConstitution.UnitPriceFormula, pattern: regex).Cast<Match>().Select(x => x.Value).ToArray();

                var rowNum = new List<int>();
                foreach (var match in matches)
                {
                    var num = -1;
                    if (int.TryParse(match, out num))
                    {
                        rowNum.Add(num); // 1始まり
                    }
                }

                readDatas.Add((priceTableSelection, rowNum));
            }
            return readDatas;
        }

        /// <summary>
        /// Walks upward from target to the rows that reference it, recursing through rows that are
        /// themselves referenced, and adds every row no other row references to rootList; a root
        /// reached by two paths is added twice, and a target nobody references adds nothing.
        /// </summary>
        private static List<PriceTableSelectionEntity> GetReadDataTree(List<(PriceTableSelectionEntity pt, List<int> rowNum)> readDatas, PriceTableSelectionEntity target, List<PriceTableSelectionEntity> rootList)
        {
            foreach (var target2 in GetUsedTarget(target, readDatas))
            {
                if (IsRoot(target2, readDatas))
                {
                    rootList.Add(target2);
                }
                else
                {
                    GetReadDataTree(readDatas, target2, rootList);
                }
            }
            return rootList;
        }

        /// <summary>
        /// A row is a root when no row's bracket list contains its 1-based number; the row must be
        /// in readDatas, matched by reference, or First throws.
        /// </summary>
        private static bool IsRoot(PriceTableSelectionEntity target, List<(PriceTableSelectionEntity pt, List<int> rowNum)> readDatas)
        {
            var targetIndex = readDatas.IndexOf(readDatas.First(x => x.pt == target)) + 1;
            if (readDatas.Any(x => x.rowNum.Any(y => y == targetIndex)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the rows whose unit price formulas reference target's 1-based row number, in row
        /// order.
        /// </summary>
        private static List<PriceTableSelectionEntity> GetUsedTarget(PriceTableSelectionEntity target, List<(PriceTableSelectionEntity pt, List<int> rowNum)> readDatas)
        {
            var usedTargets = new List<PriceTableSelectionEntity>();

            var targetIndex = readDatas.IndexOf(readDatas.First(x => x.pt == target)) + 1;
            foreach (var readData in readDatas)
            {
                if (readData.rowNum.Any(x => x == targetIndex))
                {
                    usedTargets.Add(readData.pt);
                }
            }

            return usedTargets;
        }
        #endregion - Private Methods -
    }
}
