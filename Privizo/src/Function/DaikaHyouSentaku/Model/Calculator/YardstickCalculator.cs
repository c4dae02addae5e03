/*
 * Calculates one standard-measure price table entirely in the constructor of YardstickCalculator.
 * It copies the header, its details turned into price table selections, the variables and the
 * table's round setting into a single PriceTableCalculationDataSet. A detail pass then fills
 * per-row results and errors and finishes with system unit prices. A summary pass uses the outcome
 * of the detail pass to decide whether totals and survey figures can be computed. A last step
 * writes a stack round setting built from YardstickRoundSetting onto the header. The three steps
 * share only the data set, the ErrorManager and the inherited ConditionManager.
 */
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Entities;


using Privizo.Function.DaikaHyouSentaku.Model.Calculator;
using System;
using System.Collections.Generic;
using System.Linq;


using Privizo.Entities;

using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Utility;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities;
using Privizo.Core.Entities.Master;
using Privizo.Core.Elements;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator.SystemUnitPrice;
using Privizo.Core.Entities.StackRoundSetting;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Common.Calculator.Entities;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator
{
    /// <summary>
    /// Holds no logic beyond the three steps called from the constructor. Creating an instance both
    /// computes the table and changes the header passed in.
    /// </summary>
    public class YardstickCalculator : BasePriceTableCalculator
    {

        /// <summary>
        /// May be replaced once during the detail pass. Any later reader sees the replacement, not
        /// the set built in the constructor.
        /// </summary>
        public CalculationEntities.PriceTableCalculationDataSet PriceTableCalculationDataSet { get; private set; }

        /// <summary>
        /// Must be non-null at construction. It is also stored in the data set, and at the end it
        /// is wrapped in a new YardstickStackRoundSettingEntity on the header.
        /// </summary>
        public YardstickRoundSettingEntity YardstickRoundSetting { get; }


        #region 算出結果（Summary）

        /// <summary>
        /// Each summary result is set only by its detail step. If the table has no details or its
        /// condition is not committed, every one of them stays null.
        /// </summary>
        public IEnumerable<CalculationResultEntity> RateRoundFormulaCalculationResults { get; private set; }
        public IEnumerable<CalculationResultEntity> RateCalculationResults { get; private set; }
        public IEnumerable<CalculationResultEntity> QuantityRoundFormulaCalculationResults { get; private set; }
        public IEnumerable<CalculationResultEntity> QuantityCalculationResults { get; private set; }
        public IEnumerable<CalculationResultEntity> UnitPriceRoundFormulaCalculationResults { get; private set; }
        public IEnumerable<CalculationResultEntity> UnitPriceCalculationResults { get; private set; }
        public IEnumerable<CalculationResultEntity> PriceRoundFormulaCalculationResults { get; private set; }
        public IEnumerable<CalculationResultEntity> PriceCalculationResults { get; private set; }

        public IEnumerable<CalculationResultEntity> HiddenCalculationResults { get; private set; }
        public IEnumerable<CalculationResultEntity> FreeLoanMachineSelectionCalculationResults { get; private set; }

        /// <summary>
        /// The free-loan unit price results are computed after the ordinary unit prices and before
        /// the price steps, so they sit between those two groups.
        /// </summary>
        public IEnumerable<CalculationResultEntity> FreeLoanMachineUnitPriceRoundFormulaCalculationResults { get; private set; }
        public IEnumerable<CalculationResultEntity> FreeLoanMachineUnitPriceCalculationResults { get; private set; }
        public IEnumerable<CalculationResultEntity> SuppliedGoodsSelectionCalculationResults { get; private set; }


        #endregion

        #region 算出結果（Detail）

        /// <summary>
        /// The total is a string, unlike the other summary results. It and the survey results stay
        /// null whenever the summary pass takes one of its error branches.
        /// </summary>
        public String TotalPriceCalculationResult { get; private set; }
        public CalculationResultEntity SurveyQuantityCalculationResult { get; private set; }
        public CalculationResultEntity SurveyUnitPriceRoundFormulaCalculationResult { get; private set; }
        public CalculationResultEntity SurveyUnitPriceCalculationResult { get; private set; }
        #endregion


        /// <summary>
        /// The base constructor receives the header and details first. The body below reads them
        /// back through the inherited Header and Details members.
        /// </summary>
        public YardstickCalculator(CalculationManager calculationManager, IEnumerable<VariableEntity> commonTableVariables,
            YardstickPriceTableSelectionEntity yardstickHeader, IEnumerable<BasePriceTableSelectionEntity> yardstickDetails,
            YardstickRoundSettingEntity yardstickRoundSetting,
            Boolean isLogEnabled = true) : base(calculationManager, commonTableVariables, yardstickHeader, yardstickDetails,isLogEnabled)
        {
            YardstickRoundSetting = yardstickRoundSetting ?? throw new Exception();

            // The argument checks run in order: a missing LatestRoundSetting throws
            // ArgumentNullException, then a header that is not a
            // YardstickPriceTableSelectionEntity throws ArgumentException because the as-cast
            // gives null.
            PriceTableCalculationDataSet = new CalculationEntities.PriceTableCalculationDataSet(

            calculationManager.LatestRoundSetting ?? throw new ArgumentNullException(),
            (Header as YardstickPriceTableSelectionEntity) ?? throw new ArgumentException(),
            this.Details.ToPriceTableSelections(),
            Variables, YardstickRoundSetting
            );
            // The detail pass must come first. The summary pass inspects the details and their
            // errors left in the data set, and the final step runs whatever the passes found.
            ExecuteDetailCalculation();
            ExecuteHeaderCalculation();
            ReflectRoundSettings();
        }


        #region 明細計算
        /// <summary>
        /// 明細計算
        /// </summary>
        private void ExecuteDetailCalculation()
        {
            // Both tests use the data set's own detail list. For example, five details with a
            // condition that is not committed still skip all detail steps.
            if (PriceTableCalculationDataSet.PriceTableSelectionDetails.Count() == 0 || !this.ConditionManager.IsConditionCommitted.Value)
            {
                // The first decimal argument is 0 and the second is 1. When the call returns
                // false, the method simply returns with nothing recalculated.
                if (this.ApplyOriginalPriceTableFixedSurveyUnitPrice(this.PriceTableCalculationDataSet, decimal.Zero, decimal.One))
                {
                    // The header's manager and StackId are taken from the data set's header, which
                    // is the same entity as Header cast to the table type.
                    PriceTableSelectionManager priceTableSelectionManager = this.PriceTableCalculationDataSet.PriceTableSelectionHeader.PriceTableSelectionManager;
                    StackIdElement headerStackId = this.PriceTableCalculationDataSet.PriceTableSelectionHeader.StackId;
                    // Loads the header's children afresh and converts them with the same
                    // ToPriceTableSelections used in the constructor.
                    var newDetails = priceTableSelectionManager.GetPriceTableChildren(headerStackId).ToPriceTableSelections();

                    // The old data set is passed in together with the reloaded children, and the
                    // result replaces the property. The summary pass then tests the new list, so a
                    // table that had 0 details here can show some there.
                    this.PriceTableCalculationDataSet = new PriceTableCalculationDataSet(this.PriceTableCalculationDataSet, newDetails);
                }
                // No detail errors are initialised, evaluated or settled on this path. Only the
                // summary pass records errors for such a table.
                return;
            }

            // Resets error tracking for exactly the details being calculated, before their
            // previous results are cleared on the next line.
            this.ErrorManager.InitAsDetails(this.PriceTableCalculationDataSet.PriceTableSelectionDetails);

            // Clearing happens before the constituent values are computed, so every step after it
            // starts from empty detail results.
            this.PriceTableCalculationDataSet.ClearDetailCalculationResults();

            //構成要素値計算
            this.CalculateConstitutionValues(this.PriceTableCalculationDataSet);
            //無償貸付機械選択計算
            this.FreeLoanMachineSelectionCalculationResults = this.CalculateFreeLoanMachineSelection(this.PriceTableCalculationDataSet);
            //支給品選択計算
            this.SuppliedGoodsSelectionCalculationResults = this.CalculateSuppliedGoodsSelection(this.PriceTableCalculationDataSet);

            // 基礎単価積み上げによる無償貸付機械の解決、無償貸付機械による補正率の解決
            this.PriceTableCalculationDataSet.ResolveFreeLoanMachinesDueToBasicUnitPriceAggregate();
            // The free-loan machine selection must already be computed before these two calls, and
            // the rate round-formula step runs only after them.
            this.PriceTableCalculationDataSet.ResolveCorrectionRateDueToFreeLoanMachines();

            //補正率丸め式計算
            this.RateRoundFormulaCalculationResults = this.CalculateRateRoundFormulas(this.PriceTableCalculationDataSet);

            //補正率計算
            this.RateCalculationResults = this.CalculateRate(this.PriceTableCalculationDataSet);

            //数量丸め式計算
            this.QuantityRoundFormulaCalculationResults = this.CalculateQuantityRoundFormulas(this.PriceTableCalculationDataSet);

            //数量計算
            this.QuantityCalculationResults = CalculateQuantity(this.PriceTableCalculationDataSet);

            //単価丸め式計算
            this.UnitPriceRoundFormulaCalculationResults = this.CalculateUnitPriceRoundFormulas(this.PriceTableCalculationDataSet);

            //単価計算
            this.UnitPriceCalculationResults = this.CalculateUnitPrice(this.PriceTableCalculationDataSet);


            //無償貸付機械単価丸め式計算
            this.FreeLoanMachineUnitPriceRoundFormulaCalculationResults = this.CalculateFreeLoanMachineUnitPriceRoundFormulas(this.PriceTableCalculationDataSet);

            //無償貸付機械単価計算
            this.FreeLoanMachineUnitPriceCalculationResults = this.CalculateFreeLoanMachineUnitPrice(this.PriceTableCalculationDataSet);


            //金額丸め式計算
            this.PriceRoundFormulaCalculationResults = this.CalculatePriceRoundFormulas(this.PriceTableCalculationDataSet);

            //金額計算
            this.PriceCalculationResults = CalculatePrice(this.PriceTableCalculationDataSet);

            //非表示項目計算
            this.HiddenCalculationResults = CalculateHidden(this.PriceTableCalculationDataSet);

            // Errors are evaluated and settled for the details while leaving out system unit
            // prices. These are produced only afterwards, on the same data set.
            this.ErrorManager.EvaluateOthersAsDetailsOmittingSystemUnitPrice();


            this.ErrorManager.SettleDetailEvaluationResultsOmittingSystemUnitPrices();


            // Built from the calculation manager and the current data set, and run at once.
            // Nothing in this class reads it afterwards.
            SystemUnitPriceCalculator commonCalculator = new SystemUnitPriceCalculator(
                this.CalculationManager, this.PriceTableCalculationDataSet
                );
            commonCalculator.ExeculteCalculate();
        }

        #endregion

        #region 総括計算
        /// <summary>
        /// 総括計算
        /// </summary>
        private void ExecuteHeaderCalculation()
        {
            // Header error tracking is set up and header results cleared on every branch,
            // including when the detail pass returned early.
            this.ErrorManager.InitAsHeader(this.PriceTableCalculationDataSet.PriceTableSelectionHeader);

            this.PriceTableCalculationDataSet.ClearHeaderCalculationResults();

            // This local hides the inherited Details member and may hold children reloaded by the
            // detail pass.
            var Details = this.PriceTableCalculationDataSet.PriceTableSelectionDetails;

            // For example, zero details with no condition error give only the no-details error. An
            // uncommitted condition that has an error gives both the not-calculated error and the
            // no-details error.
            if (Details.Count() == 0 || !this.ConditionManager.IsConditionCommitted.Value)
            {
                // Only a condition with an error adds the not-calculated error. Either way the
                // table is also flagged as having no details.
                if (this.ConditionManager.ConditionHasError())
                {
                    this.ErrorManager.SetNotCalculatedError();
                    this.ErrorManager.SetNoPriceTableDetailsError();
                }
                else
                {
                    this.ErrorManager.SetNoPriceTableDetailsError();
                }

            }
            else if (Details.Any(x => CalculatorUtility.IsVisibleAndHasErrorDetail(x)))
            {
                // 明細にエラーがある場合は総括計算しない
                this.ErrorManager.SetNotCalculatedError();
            }
            else
            {
                //総金額計算
                this.TotalPriceCalculationResult = this.CalculateTotalPrice(this.PriceTableCalculationDataSet);

                //調査数量計算
                this.SurveyQuantityCalculationResult = this.CalculateSurveyQuantity(this.PriceTableCalculationDataSet);


                //調査単価丸め式計算
                this.SurveyUnitPriceRoundFormulaCalculationResult = CalculateSurveyUnitPriceRoundFormula(this.PriceTableCalculationDataSet);


                //調査単価計算
                this.SurveyUnitPriceCalculationResult = this.CalculateSurveyUnitPrice(this.PriceTableCalculationDataSet);

                // Header errors beyond the not-calculated and no-details ones are evaluated only
                // after the survey unit price has been computed.
                this.ErrorManager.EvaluateOthersAsHeader();
            }
            // Settles whichever header errors were set, on all three branches.
            this.ErrorManager.SettleHeaderEvaluationResult();
        }
        #endregion


        #region 丸め設定反映

        /// <summary>
        /// 丸め設定の反映
        /// </summary>
        private void ReflectRoundSettings()
        {
            (Header as YardstickPriceTableSelectionEntity ?? throw new InvalidCastException()).RoundSetting =
                new YardstickStackRoundSettingEntity(YardstickRoundSetting
                );

        }
        #endregion

    }
}
