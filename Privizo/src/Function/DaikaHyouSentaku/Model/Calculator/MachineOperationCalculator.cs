/*
 * Runs the whole calculation for one machine-operation price table inside the constructor. It
 * packs the header, the converted details, the variables and both round settings into one
 * PriceTableCalculationDataSet, then runs the detail pass, the summary pass, and finally puts the
 * round setting on the header. Every step reads and writes that one data set. Each pass that gets
 * past its skip test initialises, feeds and settles the ErrorManager itself. Result properties
 * have private setters and no initialiser, so any step that did not run leaves its property null.
 */
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using System;
using System.Collections.Generic;
using System.Linq;


using Privizo.Core.Entities.Master;
using Privizo.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Utility;
using Privizo.Common.Calculator.Entities;
using Privizo.Core.Elements;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator.SystemUnitPrice;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Core.Entities.StackRoundSetting;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator
{
    /// <summary>
    /// All work happens during construction. Callers read the outcome from the properties below and
    /// from the header entity, whose RoundSetting this class replaces.
    /// </summary>
    public class MachineOperationCalculator : BasePriceTableCalculator
    {
        /// <summary>
        /// The setter is private but not read-only because the detail pass may swap in a new data
        /// set built from reloaded children. The summary pass then works on that replacement.
        /// </summary>
        public CalculationEntities.PriceTableCalculationDataSet PriceTableCalculationDataSet { get; private set; }

        /// <summary>
        /// Required: a null argument throws in the constructor. At the end of construction it is
        /// wrapped into the header's stack round setting.
        /// </summary>
        public MachineOperationRoundSettingEntity MachineOperationRoundSetting { get; }

        #region 算出結果（Summary）

        /// <summary>
        /// Each summary result is assigned once, by its matching detail step. All of them stay null
        /// when the detail pass returns early because there are no details or the condition is not
        /// committed.
        /// </summary>
        public IEnumerable<CalculationResultEntity> RateRoundFormulaCalculationResults { get; private set; }
        public IEnumerable<CalculationResultEntity> RateCalculationResults { get; private set; }
        public IEnumerable<CalculationResultEntity> QuantityRoundFormulaCalculationResults { get; private set; }
        public IEnumerable<CalculationResultEntity> QuantityCalculationResults { get; private set; }
        public IEnumerable<CalculationResultEntity> UnitPriceRoundFormulaCalculationResults { get; private set; }
        public IEnumerable<CalculationResultEntity> UnitPriceCalculationResults { get; private set; }
        public IEnumerable<CalculationResultEntity> PriceRoundFormulaCalculationResults { get; private set; }
        public IEnumerable<CalculationResultEntity> PriceCalculationResults { get; private set; }
        public IEnumerable<CalculationResultEntity> HiddenCalculationResults{ get; private set; }
        public IEnumerable<CalculationResultEntity> FreeLoanMachineSelectionCalculationResults { get; private set; }

        public IEnumerable<CalculationResultEntity> FreeLoanMachineUnitPriceRoundFormulaCalculationResults { get; private set; }
        public IEnumerable<CalculationResultEntity> FreeLoanMachineUnitPriceCalculationResults { get; private set; }
        public IEnumerable<CalculationResultEntity> SuppliedGoodsSelectionCalculationResults { get; private set; }


        #endregion

        #region 算出結果（Detail）

        /// <summary>
        /// The total is held as a string, not a CalculationResultEntity. Like the three survey
        /// results below, it is assigned only when the condition is committed, at least one detail
        /// exists and no visible detail has an error.
        /// </summary>
        public String TotalPriceCalculationResult { get; private set; }
        public CalculationResultEntity SurveyQuantityCalculationResult { get; private set; }
        public CalculationResultEntity SurveyUnitPriceRoundFormulaCalculationResult { get; private set; }
        public CalculationResultEntity SurveyUnitPriceCalculationResult { get; private set; }
        #endregion

        public MachineOperationCalculator(CalculationManager calculationManager, IEnumerable<VariableEntity> commonTableVariables, MachineOperationPriceTableSelectionEntity machineOperationHeader, IEnumerable<BasePriceTableSelectionEntity> machineOperationDetails, MachineOperationRoundSettingEntity machineOperationRoundSetting, Boolean isLogEnabled = true) : base(calculationManager, commonTableVariables, machineOperationHeader, machineOperationDetails, isLogEnabled)
        {
            MachineOperationRoundSetting = machineOperationRoundSetting ?? throw new Exception();
            // A null LatestRoundSetting throws ArgumentNullException. A header of another type
            // also throws ArgumentNullException rather than a cast error, because the as-cast
            // yields null.
            PriceTableCalculationDataSet = new CalculationEntities.PriceTableCalculationDataSet(
                calculationManager.LatestRoundSetting ?? throw new ArgumentNullException("calculationManager.LatestRoundSetting"),
                Header as MachineOperationPriceTableSelectionEntity ?? throw new ArgumentNullException(nameof(Header)),
                Details.ToPriceTableSelections(),
                this.Variables, MachineOperationRoundSetting);


            // The order is needed: the summary pass reads the detail list and the per-detail error
            // state that the detail pass leaves behind. ReflectRoundSettings runs last and always
            // runs, so the header gets its round setting even when both passes stop early.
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
            // A condition that is not committed sends even a non-empty table down this path,
            // skipping every detail step.
            if (PriceTableCalculationDataSet.PriceTableSelectionDetails.Count() == 0 || !this.ConditionManager.IsConditionCommitted.Value)
            {
                // The two decimal arguments are passed as 0 and 1. Only a true result triggers the
                // reload of the details below.
                if (this.ApplyOriginalPriceTableFixedSurveyUnitPrice(this.PriceTableCalculationDataSet,decimal.Zero, decimal.One))
                {
                    PriceTableSelectionManager priceTableSelectionManager = this.PriceTableCalculationDataSet.PriceTableSelectionHeader.PriceTableSelectionManager;
                    StackIdElement headerStackId = this.PriceTableCalculationDataSet.PriceTableSelectionHeader.StackId;
                    // Fetches the header's current children from its PriceTableSelectionManager by
                    // the header's StackId. They are converted the same way the constructor
                    // converted Details.
                    var newDetails = priceTableSelectionManager.GetPriceTableChildren(headerStackId).ToPriceTableSelections();

                    // The new data set is built from the old one plus the reloaded details. The
                    // summary pass counts and error-checks these new details, not the ones passed
                    // to the constructor.
                    this.PriceTableCalculationDataSet = new PriceTableCalculationDataSet(this.PriceTableCalculationDataSet, newDetails);
                }
                // Returns on both branches, so no summary result is assigned and no detail errors
                // are initialised or settled.
                return;
            }

            // Detail error tracking is reset for each detail, and old detail results are cleared
            // next, before any calculation step runs.
            this.ErrorManager.InitAsDetails(this.PriceTableCalculationDataSet.PriceTableSelectionDetails);

            this.PriceTableCalculationDataSet.ClearDetailCalculationResults();

            //構成要素値計算
            this.CalculateConstitutionValues(this.PriceTableCalculationDataSet);
            //無償貸付機械選択計算
            this.FreeLoanMachineSelectionCalculationResults = this.CalculateFreeLoanMachineSelection(this.PriceTableCalculationDataSet);
            //支給品選択計算
            this.SuppliedGoodsSelectionCalculationResults = this.CalculateSuppliedGoodsSelection(this.PriceTableCalculationDataSet);

            // 基礎単価積み上げによる無償貸付機械の解決、無償貸付機械による補正率の解決
            this.PriceTableCalculationDataSet.ResolveFreeLoanMachinesDueToBasicUnitPriceAggregate();
            // The two resolutions run after the selection steps and before the rate steps. From
            // here on, each round-formula step runs directly before the value step of the same
            // kind (rate, quantity, unit price, free-loan unit price, price), all on the same data
            // set.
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



            // Both evaluation and settling leave out system unit prices. Those are calculated only
            // after settling, by SystemUnitPriceCalculator below.
            this.ErrorManager.EvaluateOthersAsDetailsOmittingSystemUnitPrice();


            this.ErrorManager.SettleDetailEvaluationResultsOmittingSystemUnitPrices();


            // Works on the same data set instance and is the last step of the detail pass.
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
            // Unlike the detail pass, the summary pass always resets header errors and clears
            // header results, whichever branch follows.
            this.ErrorManager.InitAsHeader(this.PriceTableCalculationDataSet.PriceTableSelectionHeader);

            this.PriceTableCalculationDataSet.ClearHeaderCalculationResults();

            // This local hides the inherited Details and holds the data set's details. These may
            // be the reloaded children rather than the constructor's input.
            var Details = this.PriceTableCalculationDataSet.PriceTableSelectionDetails;

            // Same test as the detail pass, applied to the possibly reloaded details. An
            // uncommitted condition sets the no-details error even for a table with, say, three
            // details.
            if (Details.Count() == 0 || !this.ConditionManager.IsConditionCommitted.Value)
            {
                // A condition with its own error also marks the header as not calculated, on top
                // of the no-details error.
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

                // Other header errors are evaluated only when all four summary values were
                // computed.
                this.ErrorManager.EvaluateOthersAsHeader();
            }
            // Settling runs on every branch, so the errors set above take effect even when no
            // summary value was calculated.
            this.ErrorManager.SettleHeaderEvaluationResult();
        }
        #endregion


        #region 丸め設定反映

        /// <summary>
        /// 丸め設定の反映
        /// </summary>
        private void ReflectRoundSettings()
        {
            (Header as MachineOperationPriceTableSelectionEntity ?? throw new InvalidCastException()).RoundSetting =
                new MachineOperationStackRoundSettingEntity(this.MachineOperationRoundSetting
                );

        }
        #endregion
    }
}
