/*
 * Holds the formula strings and rounding templates for one row of a unit-price table, and turns
 * them into numbered FormulaEntity rows for the calculator. SetParameters is protected, so only a
 * derived class can run it; it copies formulas from the row's constitution data, or puts in a
 * reference or survey price for fixed-value rows, and sets a calculation-target flag for each
 * part. The Get...FormulaEntity methods then number their rows through caller-supplied callbacks.
 * The result properties have public setters so that evaluated values can be stored back on the
 * same instance.
 */
using Privizo.Core;
using Privizo.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationResults;
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Core.Entities;
using Privizo.Common.Utility;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities.Details
{
    /// <summary>
    /// Each instance wraps one PriceTableSelectionEntity, which cannot be null. Every formula
    /// property starts empty or as the bare "{0}" template until SetParameters fills it in.
    /// </summary>
    public abstract class BasePriceTableDetailCalculationEntity
    {
        /// <summary>
        /// This method and the next are public abstract, so derived rows must supply the rounding
        /// settings of their parent sundry-expense row, while the round-formula getters below are
        /// only used internally.
        /// </summary>
        public abstract PriceRoundSettingEntity GetParentSundryExpenseRoundRoundSetting();

        public abstract PriceRoundSettingEntity GetParentSundryExpenseRateRoundRoundSetting();

        /// <summary>
        /// The Set*Parameters methods call these getters while SetParameters is still running, so
        /// an override runs on a partly filled entity. For example, GetQuantityRoundFormula is
        /// called before any unit-price or price field has been set.
        /// </summary>
        protected abstract string GetQuantityRoundFormula();
        protected abstract string GetQuantityCommonRoundFormula();

        protected abstract string GetUnitPriceRoundFormula();
        protected abstract string GetUnitPriceCommonRoundFormula();

        protected abstract string GetFreeLoanMachineUnitPriceRoundFormula();

        protected abstract string GetPriceRoundFormula();
        protected abstract string GetPriceCommonRoundFormula();

        #region プロパティ


        /// <summary>
        /// Every other value in the class is read from this entity. The constructor sets it once,
        /// and only derived classes can replace it.
        /// </summary>
        public PriceTableSelectionEntity PriceTableDetail { get; protected set; }

        //要求される単価表構成情報
        protected UnitPriceTableConstitutionEntity UnitPriceTableConstitution => PriceTableDetail.UnitPriceTableConstitution ?? throw new Exception("単価表構成情報がありません");
        #endregion

        #region 計算用その他プロパティ(計算以外では使用厳禁)
        /// <summary>
        /// Copied from the constitution in SetParameters, and used as the row number for every
        /// single-row formula entity: name, unit, rate, hidden, the selection formulas and the
        /// round-template rows.
        /// </summary>
        public int ConstitutionSequence { get; protected set; }

        //単価表構成情報から取得可能なプロパティ
        public bool IsSundryExpense { get; protected set; } = false;

        //初期の計算対象判定プロパティ
        public bool IsConstitutionNameCalculationTarget { get; protected set; } = false;
        public bool IsConstitutionStandardNameCalculationTarget { get; protected set; } = false;
        public bool IsUnitCalculationTarget { get; protected set; } = false;
        public bool IsRateCalculationTarget { get; protected set; } = false;
        public bool IsQuantityCalculationTarget { get; protected set; } = false;
        public bool IsUnitPriceCalculationTarget { get; protected set; } = false;
        public bool IsFreeLoanMachineSelectionCalculationTarget { get; protected set; } = false;
        public bool IsFreeLoanMachineUnitPriceCalculationTarget { get; protected set; } = false;
        /// <summary>
        /// This is computed, not stored. It is true only when SetSuppliedGoodsParameters kept at
        /// least one pair with both a code and a selection formula.
        /// </summary>
        public bool IsSuppliedGoodsSelectionCalculationTarget
        {
            get
            {

                return SuppliedGoods.Any();
            }
        }
        public bool IsPriceCalculationTarget { get; protected set; } = false;
        public bool IsHiddenCalculationTarget { get; protected set; } = false;

        //計算で参照する計算式プロパティ
        public string ConstitutionNameFormula { get; protected set; } = string.Empty;
        public string ConstitutionStandardNameFormula { get; protected set; } = string.Empty;

        //数量などの計算後に代入するためプロパティ名と計算要に作ったプロパティは別になる
        public string ConstitutionNameCalculationResult { get; set; } = string.Empty;
        public string ConstitutionStandardNameCalculationResult { get; set; } = string.Empty;

        public string UnitFormula { get; protected set; } = string.Empty;
        public string UnitCalculationResult { get; set; } = string.Empty;

        public string RateFormula { get; protected set; } = string.Empty;
        /// <summary>
        /// This keeps the constitution's original rate round template and can only be set inside
        /// the class. GetCalculationRateRoundFormula uses it, while the publicly settable
        /// RateRoundFormula below is what GetRateFormulaEntity applies.
        /// </summary>
        public string SourceRateRoundFormula { get; protected set; } = "{0}";
        public string RateRoundFormula { get; set; } = "{0}";
        public string RateCalculationResult { get; set; } = string.Empty;



        public string QuantityFormula { get; protected set; } = string.Empty;
        /// <summary>
        /// This is publicly settable and is read only when GetQuantityFormulaEntities runs, so a
        /// template assigned after SetParameters takes effect in the rows it builds.
        /// </summary>
        public string QuantityRoundFormula { get; set; } = "{0}";
        public string QuantityCommonRoundFormula { get; protected set; } = "{0}";
        /// <summary>
        /// These are the correction records that GetQuantityFormulaEntities turns into correction
        /// rows ahead of the three quantity rows. ResolveCorrectionRateDueToFreeLoanMachine can
        /// reload them.
        /// </summary>
        public IEnumerable<CorrectionFormulaRecord> QuantityCorrctionFormulaSources { get; protected set; } = Enumerable.Empty<CorrectionFormulaRecord>();
        public PriceTableCalculationResult QuantityCalculationResultEntity { get; set; }


        public string UnitPriceFormula { get; protected set; } = string.Empty;
        /// <summary>
        /// This starts out holding the same template as UnitPriceRoundFormula; the Source copy
        /// cannot be changed from outside, so the initial value stays available.
        /// </summary>
        public string SourceUnitPriceRoundFormula { get; protected set; } = "{0}";
        public string UnitPriceRoundFormula { get; set; } = "{0}";
        public string UnitPriceCommonRoundFormula { get; protected set; } = string.Empty;
        public string UnitPriceCalculationResult { get; set; } = string.Empty;
        public IEnumerable<CorrectionFormulaRecord> UnitPriceCorrctionFormulaSources { get; protected set; } = Enumerable.Empty<CorrectionFormulaRecord>();
        public PriceTableCalculationResult UnitPriceCalculationResultEntity { get; set; }


        public string FreeLoanMachineSelectionFormula { get; protected set; } = string.Empty;
        public string FreeLoanMachineSelectionCalculationResult { get; set; } = string.Empty;
        /// <summary>
        /// This is filled in only alongside FreeLoanMachineSelectionFormula, from the same
        /// constitution, and otherwise stays empty.
        /// </summary>
        public string FreeLoanMachineExpenseKindAggregateCode { get; protected set; } = string.Empty;


        public string FreeLoanMachineUnitPriceFormula { get; protected set; } = string.Empty;
        /// <summary>
        /// Both templates stay "{0}" unless one of the two free-loan-machine unit-price branches in
        /// SetFreeLoanMachineParameters runs.
        /// </summary>
        public string SourceFreeLoanMachineUnitPriceRoundFormula { get; protected set; } = "{0}";
        public string FreeLoanMachineUnitPriceRoundFormula { get; set; } = "{0}";
        public PriceTableCalculationResult FreeLoanMachineUnitPriceCalculationResult { get; set; }


        /// <summary>
        /// Each pair holds a supplied-goods expense-kind aggregate code and its selection formula,
        /// in the constitution's order. SetSuppliedGoodsParameters stores an array, so later
        /// changes to the constitution's list do not show up here.
        /// </summary>
        public IEnumerable<(string Name, string Formula)> SuppliedGoods { get; protected set; } = Enumerable.Empty<(string Name, string Formula)>();
        public IEnumerable<(string itemGroupName, string selectionCalculationResult)> SuppliedGoodsSelectionCalculationResult { get; set; } = Enumerable.Empty<(string itemGroupName, string selectionCalculationResult)>();

        public string PriceFormula { get; protected set; } = string.Empty;
        /// <summary>
        /// The price templates follow the same Source/working split as the rate and unit-price
        /// ones. PriceCommonRoundFormula feeds the second, common-rounded price row.
        /// </summary>
        public string SourcePriceRoundFormula { get; protected set; } = "{0}";
        public string PriceRoundFormula { get; set; } = "{0}";
        public string PriceCommonRoundFormula { get; protected set; } = string.Empty;
        public string PriceCalculationResult { get; set; } = string.Empty;
        public IEnumerable<CorrectionFormulaRecord> PriceCorrctionFormulaSources { get; protected set; } = Enumerable.Empty<CorrectionFormulaRecord>();
        public PriceTableCalculationResult PriceCalculationResultEntity { get; set; }

        public string HiddenFormula { get; protected set; } = string.Empty;
        public string HiddenCalculationResult { get; set; } = string.Empty;


        #endregion

        /// <summary>
        /// A null detail throws at once, so PriceTableDetail is never null afterwards. The
        /// constitution is not checked here; a missing constitution only throws when
        /// UnitPriceTableConstitution is first read.
        /// </summary>
        protected BasePriceTableDetailCalculationEntity(PriceTableSelectionEntity detail)
        {
            if (detail is null)
            {
                throw new ArgumentNullException();
            }
            PriceTableDetail = detail;
        }

        #region 計算式作成部

        /// <summary>
        /// Names, standard names, units and the hidden flag are passed with an empty round formula,
        /// so no rounding template goes with these rows.
        /// </summary>
        public FormulaEntity GetConstitutionNameFormulaEntity()
        {
            return CalculatorUtility.CreateFormulaEntity(ConstitutionSequence, ConstitutionNameFormula, string.Empty);
        }

        public FormulaEntity GetConstitutionStandardNameFormulaEntity()
        {
            return CalculatorUtility.CreateFormulaEntity(ConstitutionSequence, ConstitutionStandardNameFormula, string.Empty);
        }

        public FormulaEntity GetUnitFormulaEntity()
        {
            return CalculatorUtility.CreateFormulaEntity(ConstitutionSequence, UnitFormula, string.Empty);
        }

        /// <summary>
        /// The row's expression is the original round template itself, checked against the bare
        /// "{0}" template and numbered by ConstitutionSequence. The unit-price, price and
        /// free-loan-machine versions below follow the same pattern with their own Source
        /// templates.
        /// </summary>
        public FormulaEntity GetCalculationRateRoundFormula()
        {
            return CalculatorUtility.CreateFormulaEntity(ConstitutionSequence, SourceRateRoundFormula, CalculatorUtility.EscapeRoundFormula("{0}", SourceRateRoundFormula));
        }

        /// <summary>
        /// This pairs the rate formula with the working RateRoundFormula, so a template replaced
        /// from outside is used here, while GetCalculationRateRoundFormula still uses the original.
        /// </summary>
        public FormulaEntity GetRateFormulaEntity()
        {
            return CalculatorUtility.CreateFormulaEntity(ConstitutionSequence, RateFormula, CalculatorUtility.EscapeRoundFormula(RateRoundFormula, RateFormula));
        }

        /// <summary>
        /// The quantity formula is both the expression and the text checked by EscapeRoundFormula
        /// against "{0}". The row uses ConstitutionSequence, not a number from the row callbacks.
        /// </summary>
        public FormulaEntity GetCalculationQuantityRoundFormula()
        {
            return CalculatorUtility.CreateFormulaEntity(ConstitutionSequence, QuantityFormula, CalculatorUtility.EscapeRoundFormula("{0}", QuantityFormula));
        }

        /// <summary>
        /// Builds the correction rows first, then three quantity rows whose numbers come from
        /// getRowNumber. The same callback is called twice for Primary: once to number that row and
        /// once to build the "[n]" reference in the second row, so it must return the same number
        /// both times.
        /// </summary>
        public IEnumerable<FormulaEntity> GetQuantityFormulaEntities(
            Func<PriceTableCalculationType, BasePriceTableDetailCalculationEntity, int> getRowNumber,
            Func<CoefficientRoundCalculationType, BasePriceTableDetailCalculationEntity, int> getCorrectionRowNumber
        )
        {
            List<FormulaEntity> formulas = new List<FormulaEntity>();

            (IEnumerable<FormulaEntity> correctionFormulas, string correctedFormula) = CalculatorUtility.GetCorrectionFormulas(QuantityCorrctionFormulaSources, (x) =>
            {
                return getCorrectionRowNumber(x, this);
            }
            );


            // The correction rows go first in the returned array, before the rows that use
            // correctedFormula.
            formulas.AddRange(correctionFormulas);

            (string roundFormula, string commonRoundFormula) = Privizo.Common.Utility.Utility.ResolveRoundFormulas(QuantityRoundFormula, QuantityCommonRoundFormula);

            // The Primary row evaluates the quantity formula merged with the correction result and
            // rounds it with the row's own template.
            formulas.Add(
                CalculatorUtility.CreateFormulaEntity(
                    getRowNumber(PriceTableCalculationType.Primary, this),
                    CalculatorUtility.CreateCorrectedFormulaString(QuantityFormula, correctedFormula),
                    CalculatorUtility.EscapeRoundFormula(roundFormula, QuantityFormula)
                )
            );

            // Second row: if Primary is numbered 120, this row's expression is "[120]", so it
            // rounds the already corrected and rounded Primary value again with the common
            // template.
            formulas.Add(
                CalculatorUtility.CreateFormulaEntity(
                    getRowNumber(PriceTableCalculationType.CorrectionAndRounded, this),
                    //補正と丸め１行目を参照
                    $"[{getRowNumber(PriceTableCalculationType.Primary, this)}]",
                    CalculatorUtility.EscapeRoundFormula(commonRoundFormula, QuantityFormula)
                )
            );

            // Third row: this uses the raw QuantityFormula without corrections, rounded only with
            // the row's own template, so it gives the uncorrected rounded value next to the
            // corrected ones.
            formulas.Add(
                CalculatorUtility.CreateFormulaEntity(
                    getRowNumber(PriceTableCalculationType.DataRounded, this),
                    QuantityFormula,
                    CalculatorUtility.EscapeRoundFormula(roundFormula, QuantityFormula)
                )
            );

            return formulas.ToArray();
        }


        public FormulaEntity GetCalculationUnitPriceRoundFormula()
        {
            return CalculatorUtility.CreateFormulaEntity(ConstitutionSequence, SourceUnitPriceRoundFormula, CalculatorUtility.EscapeRoundFormula("{0}", SourceUnitPriceRoundFormula));
        }

        /// <summary>
        /// Delegates the whole row layout to CalculatorUtility.GetUnitPriceFormulas. Corrections,
        /// row numbers and the selection entity are passed as callbacks, so the correction rows are
        /// built only when that utility invokes them.
        /// </summary>
        public IEnumerable<FormulaEntity> GetUnitPriceFormulaEntities(
            Func<PriceTableCalculationType, BasePriceTableDetailCalculationEntity, int> getRowNumber,
            Func<CoefficientRoundCalculationType, BasePriceTableDetailCalculationEntity, int> getCorrectionRowNumber
        )
        {
            return CalculatorUtility.GetUnitPriceFormulas(
                UnitPriceFormula,
                UnitPriceRoundFormula,
                UnitPriceCommonRoundFormula,
                () =>
                {
                    return CalculatorUtility.GetCorrectionFormulas(UnitPriceCorrctionFormulaSources, (x) =>
                    {
                        return getCorrectionRowNumber(x, this);
                    }
                    );
                },
                (x) =>
                {
                    return getRowNumber(x, this);
                },
                () =>
                {
                    // The as-cast gives null when the detail is not a
                    // BasicUnitPricePriceTableSelectionEntity, so the utility receives null for
                    // other stack types.
                    return this.PriceTableDetail as BasicUnitPricePriceTableSelectionEntity;
                }
            );
        }

        public FormulaEntity GetCalculationPriceRoundFormula()
        {
            return CalculatorUtility.CreateFormulaEntity(ConstitutionSequence, SourcePriceRoundFormula, CalculatorUtility.EscapeRoundFormula("{0}", SourcePriceRoundFormula));
        }

        /// <summary>
        /// Same four-part layout as the quantity rows, applied to PriceFormula, the price templates
        /// and the price correction sources. When the row is not a price target, PriceFormula is
        /// still an empty string here.
        /// </summary>
        public IEnumerable<FormulaEntity> GetPriceFormulaEntities(
            Func<PriceTableCalculationType, BasePriceTableDetailCalculationEntity, int> getRowNumber,
            Func<CoefficientRoundCalculationType, BasePriceTableDetailCalculationEntity, int> getCorrectionRownumber
        )
        {
            var formulas = new List<FormulaEntity>();


            (IEnumerable<FormulaEntity> correctionFormulas, string correctedFormula) = CalculatorUtility.GetCorrectionFormulas(PriceCorrctionFormulaSources, (x) =>
            {
                return getCorrectionRownumber(x, this);
            }
            );

            formulas.AddRange(correctionFormulas);


            (string roundFormula, string commonRoundFormula) = Privizo.Common.Utility.Utility.ResolveRoundFormulas(PriceRoundFormula, PriceCommonRoundFormula);

            // Primary price row: the corrected price formula, rounded with the row's own template.
            formulas.Add(
                CalculatorUtility.CreateFormulaEntity(
                    getRowNumber(PriceTableCalculationType.Primary, this),
                    CalculatorUtility.CreateCorrectedFormulaString(PriceFormula, correctedFormula),
                    CalculatorUtility.EscapeRoundFormula(roundFormula, PriceFormula)
                )
            );

            // References the Primary price row by number and applies the common price rounding on
            // top of it.
            formulas.Add(
                CalculatorUtility.CreateFormulaEntity(
                   getRowNumber(PriceTableCalculationType.CorrectionAndRounded, this),
                   //補正と丸め１行目を参照
                   $"[{getRowNumber(PriceTableCalculationType.Primary, this)}]",
                   CalculatorUtility.EscapeRoundFormula(commonRoundFormula, PriceFormula)
                )
            );

            // Uncorrected price formula with only the row's own rounding.
            formulas.Add(
                CalculatorUtility.CreateFormulaEntity(
                    getRowNumber(PriceTableCalculationType.DataRounded, this),
                    PriceFormula,
                    CalculatorUtility.EscapeRoundFormula(roundFormula, PriceFormula)
                )
            );

            return formulas.ToArray();
        }

        public FormulaEntity GetHiddenFormulaEntity()
        {
            return CalculatorUtility.CreateFormulaEntity(ConstitutionSequence, HiddenFormula, string.Empty);
        }

        /// <summary>
        /// Unlike the name and hidden rows, the selection row is given the bare "{0}" template
        /// instead of an empty round formula.
        /// </summary>
        public FormulaEntity GetFreeLoanMachineSelectionFormulaEntity()
        {
            return CalculatorUtility.CreateFormulaEntity(ConstitutionSequence, FreeLoanMachineSelectionFormula, "{0}");
        }

        public FormulaEntity GetCalculationFreeLoanMachineUnitPriceRoundFormula()
        {
            return CalculatorUtility.CreateFormulaEntity(ConstitutionSequence, SourceFreeLoanMachineUnitPriceRoundFormula, CalculatorUtility.EscapeRoundFormula("{0}", SourceFreeLoanMachineUnitPriceRoundFormula));
        }

        /// <summary>
        /// This is an iterator, so nothing runs until the result is enumerated. Round formulas are
        /// resolved on the first MoveNext, which means a template assigned in between is picked up.
        /// The common template is UnitPriceCommonRoundFormula, because this class has no separate
        /// common template for free-loan-machine prices.
        /// </summary>
        public IEnumerable<FormulaEntity> GetFreeLoanMachineUnitPriceFormulaEntities(
            Func<PriceTableCalculationType, BasePriceTableDetailCalculationEntity, int> getRowNumber
        )
        {
            (string roundFormula, string commonRoundFormula) = Privizo.Common.Utility.Utility.ResolveRoundFormulas(FreeLoanMachineUnitPriceRoundFormula, UnitPriceCommonRoundFormula);
            //１行目
            yield return
                 CalculatorUtility.CreateFormulaEntity(
                     getRowNumber(PriceTableCalculationType.Primary, this),
                     FreeLoanMachineUnitPriceFormula,
                     CalculatorUtility.EscapeRoundFormula(roundFormula, FreeLoanMachineUnitPriceFormula)
                 );

            //２行目
            yield return
                CalculatorUtility.CreateFormulaEntity(
                    getRowNumber(PriceTableCalculationType.CorrectionAndRounded, this),
                    //補正と丸め１行目を参照
                    $"[{getRowNumber(PriceTableCalculationType.Primary, this)}]",
                     CalculatorUtility.EscapeRoundFormula(commonRoundFormula, FreeLoanMachineUnitPriceFormula)
                );

            //３行目
            yield return
                 CalculatorUtility.CreateFormulaEntity(
                     getRowNumber(PriceTableCalculationType.DataRounded, this),
                     FreeLoanMachineUnitPriceFormula,
                     CalculatorUtility.EscapeRoundFormula(roundFormula, FreeLoanMachineUnitPriceFormula)
                 );
        }

        /// <summary>
        /// This reloads all three correction-source lists from the detail's current state, but only
        /// when it is a free-loan-machine target; otherwise the lists set during SetParameters stay
        /// as they were.
        /// </summary>
        public void ResolveCorrectionRateDueToFreeLoanMachine()
        {
            if (PriceTableDetail.IsFreeLoanMachineTarget)
            {
                QuantityCorrctionFormulaSources = CalculatorUtility.GetCorrectionFormulaSources(PriceTableDetail, CorrectionTargetType.Quantity);
                UnitPriceCorrctionFormulaSources = CalculatorUtility.GetCorrectionFormulaSources(PriceTableDetail, CorrectionTargetType.UnitPrice);
                PriceCorrctionFormulaSources = CalculatorUtility.GetCorrectionFormulaSources(PriceTableDetail, CorrectionTargetType.Price);
            }
        }
        #endregion

        #region 計算式作成の初期化
        /// <summary>
        /// Each step reads UnitPriceTableConstitution, so a detail without a constitution throws on
        /// the first line. The free-loan-machine step runs before the unit-price step, so the
        /// unit-price fields are still at their defaults while it runs.
        /// </summary>
        protected void SetParameters()
        {
            ConstitutionSequence = UnitPriceTableConstitution.ConstitutionSequence;

            // IsSundryExpense is only ever set to true here, so calling this again after the stack
            // type changes never clears it.
            if (PriceTableDetail.StackType.Value == StackType.SundryExpense)
            {
                IsSundryExpense = true;
            }

            SetNamesParameters();

            SetFreeLoanMachineParameters();

            SetSuppliedGoodsParameters();

            SetRateParameters();

            SetQuantityParameters();

            SetUnitPriceParameters();

            SetPriceParameters();

            SetHiddenParameters();
        }

        /// <summary>
        /// Each of the three formulas is copied only when its own target check passes; otherwise it
        /// stays an empty string and its flag stays false.
        /// </summary>
        private void SetNamesParameters()
        {
            if (CalculatorUtility.IsConstitutionNameCalculationTarget(PriceTableDetail))
            {
                ConstitutionNameFormula = UnitPriceTableConstitution.ConstitutionNameFormula;
                IsConstitutionNameCalculationTarget = true;
            }
            if (CalculatorUtility.IsConstitutionStandardNameCalculationTarget(PriceTableDetail))
            {
                ConstitutionStandardNameFormula = UnitPriceTableConstitution.ConstitutionStandardNameFormula;
                IsConstitutionStandardNameCalculationTarget = true;
            }
            if (CalculatorUtility.IsUnitCalculationTarget(PriceTableDetail))
            {
                UnitFormula = UnitPriceTableConstitution.UnitFormula;
                IsUnitCalculationTarget = true;
            }
        }

        /// <summary>
        /// The flag depends on the target check, but RateFormula and both rate round templates are
        /// copied from the constitution either way.
        /// </summary>
        private void SetRateParameters()
        {
            if (CalculatorUtility.IsRateCalculationTarget(PriceTableDetail))
            {
                IsRateCalculationTarget = true;
            }

            RateFormula = UnitPriceTableConstitution.RateFormula;

            RateRoundFormula = UnitPriceTableConstitution.RateRoundFormula;

            //参照計算時用に初期値を保持しておく
            SourceRateRoundFormula = UnitPriceTableConstitution.RateRoundFormula;

        }

        /// <summary>
        /// Three possible outcomes: the constitution's own quantity formula; a fixed value taken
        /// from the selection for reference-type rows; or no formula at all, leaving
        /// QuantityFormula empty and the flag false.
        /// </summary>
        private void SetQuantityParameters()
        {
            if (CalculatorUtility.IsQuantityCalculationTarget(PriceTableDetail))
            {
                QuantityFormula = UnitPriceTableConstitution.QuantityFormula;
                IsQuantityCalculationTarget = true;
            }
            //以下は固定値計算のみ
            else if (CalculatorUtility.IsQuantityTypeReference(PriceTableDetail))
            {
                // Basic-unit-price types give the reference unit price as text, and yardstick,
                // machine-operation and construction-package types give the survey unit price
                // string. Any stack type not listed here throws NotSupportedException.
                switch (PriceTableDetail.StackType.Value)
                {
                    case StackType.BasicUnitPrice:
                    case StackType.OriginalBasicUnitPrice:
                    case StackType.RegistrationBasicUnitPrice:
                        // If the detail is not of the expected derived type, the cast gives null
                        // and a plain Exception is thrown.
                        var basicUnitPricePriceTableSelectionEntity = this.PriceTableDetail as BasicUnitPricePriceTableSelectionEntity ?? throw new Exception();
                        QuantityFormula = basicUnitPricePriceTableSelectionEntity.ReferenceUnitPrice.ToString();
                        break;
                    case StackType.Yardstick:
                    case StackType.MachineOperation:
                    case StackType.ConstructionPackage:
                        var priceTablePriceTableSelectionEntity = this.PriceTableDetail as PriceTablePriceTableSelectionEntity ?? throw new Exception();
                        QuantityFormula = priceTablePriceTableSelectionEntity.SurveyUnitPrice.Value;
                        break;
                    case StackType.None:
                        // Stack type None gives the constant "0" as the quantity.
                        QuantityFormula = "0";
                        break;
                    default:
                        throw new NotSupportedException();
                }

                IsQuantityCalculationTarget = true;
            }

            //以下はすべての構成に基づいて単価表を作成する際に必要なもの
            QuantityRoundFormula = GetQuantityRoundFormula();
            // The round templates and correction sources are set whichever branch above ran,
            // including when none did.
            QuantityCommonRoundFormula = GetQuantityCommonRoundFormula();
            QuantityCorrctionFormulaSources = CalculatorUtility.GetCorrectionFormulaSources(PriceTableDetail, CorrectionTargetType.Quantity);

        }

        /// <summary>
        /// The branches are tried in order and the first match wins: a numeric original unit-price
        /// formula, then the constitution's own formula, then a fixed reference value. Whatever the
        /// outcome, round templates and correction sources are set afterwards.
        /// </summary>
        private void SetUnitPriceParameters()
        {
            // If the constitution's unit-price formula contains "[U]", every occurrence is
            // replaced with the reference price: "[U]*1.05" with 1200 becomes "1200*1.05". Without
            // "[U]" the reference price alone becomes the formula.
            void ResolveReferenceUnitPriceFormula(string referenceUnitPrice)
            {
                //雑費の場合は単価補正式に[U]がある場合とない場合がある(単価の式を参照する場合は単価に[U]はいらない)
                if (UnitPriceTableConstitution.UnitPriceFormula.Contains("[U]"))
                {
                    UnitPriceFormula = UnitPriceTableConstitution.UnitPriceFormula.Replace("[U]", referenceUnitPrice);
                }
                else
                {
                    UnitPriceFormula = referenceUnitPrice;
                }
            }

            // This branch is taken only when the original formula parses as a decimal with the
            // current culture: "1500" matches, while "[3]*2" or null falls through to the next
            // check.
            if (this.UnitPriceTableConstitution is OriginalUnitPriceTableConstitutionEntity originalUnitPriceTableConstitutionEntity && decimal.TryParse(originalUnitPriceTableConstitutionEntity.OriginalUnitPriceFormula, out _))
            {
                UnitPriceFormula = originalUnitPriceTableConstitutionEntity.OriginalUnitPriceFormula;

                // For this branch, only stack type BasicUnitPrice triggers the site-closing
                // correction, and the cast throws if the detail is not that type.
                if (this.PriceTableDetail.StackType.Value == StackType.BasicUnitPrice)
                {
                    ((this.PriceTableDetail as BasicUnitPricePriceTableSelectionEntity) ?? throw new Exception()).ResolveSiteClosingCorrection();
                }

                IsUnitPriceCalculationTarget = true;
            }
            else if (CalculatorUtility.IsUnitPriceCalculationTarget(PriceTableDetail))
            {
                UnitPriceFormula = UnitPriceTableConstitution.UnitPriceFormula;
                IsUnitPriceCalculationTarget = true;
            }
            //以下は固定値計算のみ
            else if (CalculatorUtility.IsUnitPriceTypeReference(PriceTableDetail))
            {
                // The stack types listed here are wider than in the quantity switch: special and
                // original variants are included, and Unknown maps to "0".
                switch (PriceTableDetail.StackType.Value)
                {
                    case StackType.BasicUnitPrice:
                        var basicUnitPricePriceTableSelectionEntity = this.PriceTableDetail as BasicUnitPricePriceTableSelectionEntity ?? throw new Exception();
                        //単価に参照する基本単価が現場閉め調整された値の時にその値を利用するかを決定する(状態により参照元の値参照から閉め調整値参照に切り替わる)
                        basicUnitPricePriceTableSelectionEntity.ResolveReferenceUnitPriceByStandardUnitPriceState();

                        // The state check has to run first, because it decides which reference
                        // value ReferenceUnitPrice returns before that value is converted to text
                        // and merged with "[U]".
                        ResolveReferenceUnitPriceFormula(basicUnitPricePriceTableSelectionEntity.ReferenceUnitPrice.ToString());
                        break;
                    case StackType.SpecialBasicUnitPrice:
                    case StackType.OriginalBasicUnitPrice:
                    case StackType.RegistrationBasicUnitPrice:
                        var basicUnitPricePriceTableSelectionEntity2 = this.PriceTableDetail as BasicUnitPricePriceTableSelectionEntity ?? throw new Exception();

                        // The special, original and registration basic types use the reference
                        // price directly, without the "[U]" substitution.
                        UnitPriceFormula = basicUnitPricePriceTableSelectionEntity2.ReferenceUnitPrice.ToString();
                        break;
                    case StackType.Yardstick:
                    case StackType.SpecialYardstick:
                    case StackType.OriginalYardstick:
                    case StackType.MachineOperation:
                    case StackType.SpecialMachineOperation:
                    case StackType.OriginalMachineOperation:

                    case StackType.ConstructionPackage:
                    case StackType.SpecialConstructionPackage:
                    case StackType.OriginalConstructionPackage:
                        var priceTablePriceTableSelectionEntity = this.PriceTableDetail as PriceTablePriceTableSelectionEntity ?? throw new Exception();
                        UnitPriceFormula = priceTablePriceTableSelectionEntity.SurveyUnitPrice.Value;
                        break;
                    case StackType.None:
                    case StackType.Unknown:
                        UnitPriceFormula = "0";
                        break;
                    default:
                        throw new NotSupportedException();
                }


                IsUnitPriceCalculationTarget = true;
            }
            // Every basic-unit-price detail gets the site-closing correction here, whichever
            // branch above ran or whether one ran at all.
            if (this.PriceTableDetail is BasicUnitPricePriceTableSelectionEntity selectionEntity)
            {
                selectionEntity.ResolveSiteClosingCorrection();
            }

            //以下はすべての構成に基づいて単価表を作成する際に必要なもの
            SourceUnitPriceRoundFormula = GetUnitPriceRoundFormula();

            // The working template starts equal to the Source copy, and only the working one can
            // be replaced from outside.
            UnitPriceRoundFormula = SourceUnitPriceRoundFormula;

            UnitPriceCommonRoundFormula = GetUnitPriceCommonRoundFormula();

            // These are the correction sources for the unit-price rows;
            // GetUnitPriceFormulaEntities reads them through a callback.
            UnitPriceCorrctionFormulaSources = CalculatorUtility.GetCorrectionFormulaSources(PriceTableDetail, CorrectionTargetType.UnitPrice);
        }

        /// <summary>
        /// Selection and unit price are checked separately, so a row can get a free-loan-machine
        /// selection formula, a unit-price formula, both or neither.
        /// </summary>
        private void SetFreeLoanMachineParameters()
        {
            //損料機械用(機械の場合構成による単価の計算と損料機械単価の計算と使い分けがある)
            if (CalculatorUtility.IsFreeLoanMachineSelectionCalculationTarget(PriceTableDetail))
            {
                FreeLoanMachineSelectionFormula = UnitPriceTableConstitution.FreeLoanMachineSelectionFormula;

                FreeLoanMachineExpenseKindAggregateCode = UnitPriceTableConstitution.FreeLoanMachineExpenseKindAggregateCode;

                IsFreeLoanMachineSelectionCalculationTarget = true;
            }
            // Here the unit-price formula comes from the constitution's FreeLoanMachineFormula.
            // The round templates are set only in this branch and the fixed-value branch below, so
            // otherwise they stay "{0}".
            if (CalculatorUtility.IsFreeLoanMachieUnitPriceCalculationTarget(PriceTableDetail))
            {
                FreeLoanMachineUnitPriceFormula = UnitPriceTableConstitution.FreeLoanMachineFormula;

                SourceFreeLoanMachineUnitPriceRoundFormula = GetFreeLoanMachineUnitPriceRoundFormula();

                FreeLoanMachineUnitPriceRoundFormula = SourceFreeLoanMachineUnitPriceRoundFormula;

                IsFreeLoanMachineUnitPriceCalculationTarget = true;
            }
            //以下は固定値計算のみ
            else if (CalculatorUtility.IsFreeLoanMachieUnitPriceTypeReference(PriceTableDetail))
            {
                // The switch is on the runtime type of the detail, not on StackType: basic types
                // give the reference price, price-table types give the survey price, and any other
                // type throws.
                switch (PriceTableDetail)
                {
                    case BasicUnitPricePriceTableSelectionEntity basicUnitPricePriceTableSelectionEntity:
                        FreeLoanMachineUnitPriceFormula = basicUnitPricePriceTableSelectionEntity.ReferenceUnitPrice.ToString();
                        break;
                    case PriceTablePriceTableSelectionEntity priceTablePriceTableSelectionEntity:
                        FreeLoanMachineUnitPriceFormula = priceTablePriceTableSelectionEntity.SurveyUnitPrice.Value;
                        break;
                    // An unknown selection entity gives the constant "0".
                    case UnknownPriceTableSelectionEntity _:
                        FreeLoanMachineUnitPriceFormula = "0";
                        break;
                    default:
                        throw new NotSupportedException();
                }

                //以下はすべての構成に基づいて単価表を作成する際に必要なもの
                SourceFreeLoanMachineUnitPriceRoundFormula = GetFreeLoanMachineUnitPriceRoundFormula();

                // As in the target branch, the working template starts as a copy of the Source
                // template.
                FreeLoanMachineUnitPriceRoundFormula = SourceFreeLoanMachineUnitPriceRoundFormula;

                IsFreeLoanMachineUnitPriceCalculationTarget = true;
            }
        }

        /// <summary>
        /// Builds the supplied-goods pairs from the constitution's selections.
        /// </summary>
        private void SetSuppliedGoodsParameters()
        {
            var suppliedGoods = new List<(string itemGroupName, string selectionFormula)>();
            foreach (var item in UnitPriceTableConstitution.SuppliedGoodsSelections)
            {
                // Entries missing either the aggregate code or the selection formula are dropped.
                // Three selections, one with an empty formula, leave two pairs.
                if (!string.IsNullOrEmpty(item.ExpenseKindAggregateCode) && !string.IsNullOrEmpty(item.SelectionFormula))
                {
                    suppliedGoods.Add((item.ExpenseKindAggregateCode, item.SelectionFormula));
                }
            }


            // An empty result leaves SuppliedGoods empty, so
            // IsSuppliedGoodsSelectionCalculationTarget reads false.
            SuppliedGoods = suppliedGoods.ToArray();

        }

        /// <summary>
        /// PriceFormula is copied only when the row has its own price formula; otherwise it stays
        /// empty. The templates and correction sources are set either way.
        /// </summary>
        private void SetPriceParameters()
        {
            //専用計算式がある場合
            if (CalculatorUtility.IsPriceCalculationTarget(PriceTableDetail))
            {
                PriceFormula = UnitPriceTableConstitution.PriceFormula;
                IsPriceCalculationTarget = true;
            }

            //以下はすべての構成に基づいて単価表を作成する際に必要なもの
            SourcePriceRoundFormula = GetPriceRoundFormula();

            // The working price template starts as a copy of the Source template and can later be
            // replaced through its public setter.
            PriceRoundFormula = SourcePriceRoundFormula;

            PriceCommonRoundFormula = GetPriceCommonRoundFormula();

            // These feed the correction rows at the start of GetPriceFormulaEntities.
            PriceCorrctionFormulaSources = CalculatorUtility.GetCorrectionFormulaSources(PriceTableDetail, CorrectionTargetType.Price);
        }

        /// <summary>
        /// HiddenFormula is copied only for hidden-calculation targets; otherwise it stays empty,
        /// and GetHiddenFormulaEntity then builds a row with an empty expression.
        /// </summary>
        private void SetHiddenParameters()
        {
            if (CalculatorUtility.IsHiddenCalculationTarget(PriceTableDetail))
            {
                HiddenFormula = UnitPriceTableConstitution.HiddenFormula;
                IsHiddenCalculationTarget = true;
            }
        }
        #endregion
    }
}
