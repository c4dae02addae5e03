/*
 * Holds one price table's header, its detail rows and one calculation wrapper per row, and passes
 * data between them and a formula evaluator. Get methods build numbered FormulaEntity lists. The
 * matching Set methods take the evaluator's CalculationResultEntity list back, skip errored
 * results, and write values onto the rows and wrappers. Each row gets one formula row number per
 * PriceTableCalculationType, laid out in blocks of MaxConstitutionSequence, and correction
 * formulas sit in further blocks after them. Results are appended to the shared Variables list
 * under keys such as [Q.n], [U.n] and [P.n], so a Set call must run before any Get call whose
 * formulas read those keys.
 */
using Privizo.Common.Calculator.Entities;
using Privizo.Core.Entities;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Elements;
using Privizo.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities.Details;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationResults;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities
{
    /// <summary>
    /// Instances are mutable: Set methods write into the detail rows, the header and Variables.
    /// Rows are found with linear FirstOrDefault searches, so when two rows share a sequence only
    /// the first one found is updated.
    /// </summary>
    public class PriceTableCalculationDataSet
    {
        #region Properties

        /// <summary>
        /// 丸め設定
        /// </summary>
        RoundSettingEntity RoundSetting { get; }

        /// <summary>
        /// 価格表選択ヘッダ情報プロパティです。
        /// </summary>
		public PriceTablePriceTableSelectionEntity PriceTableSelectionHeader { get; private set; }

        /// <summary>
        /// 価格表選択明細情報プロパティです。
        /// </summary>
		public IEnumerable<PriceTableSelectionEntity> PriceTableSelectionDetails { get; private set; }

        /// <summary>
        /// 価格表ヘッダ計算情報プロパティです。
        /// </summary>
		public BasePriceTableHeaderCalculationEntity PriceTableHeaderCalculationInformation { get; private set; }

        /// <summary>
        /// 価格表明細計算情報プロパティです。
        /// </summary>
		public IEnumerable<BasePriceTableDetailCalculationEntity> PriceTableDetailCalculationInformations { get; private set; }

        /// <summary>
        /// 係数表明細計算情報プロパティです。
        /// </summary>
		public IEnumerable<SystemUnitPriceCalculationInformation> SystemUnitPriceInformations { get; private set; }

        /// <summary>
        /// 変数リストプロパティです。
        /// </summary>
		public List<VariableEntity> Variables { get; private set; }

        /// <summary>
        /// 構成No最大値
        /// </summary>
        int MaxConstitutionSequence { get; }
        
        /// <summary>
        /// 単価追補補正算式の行番号のオフセット値
        /// </summary>
        int CorrectionFormulaRowNumberOffset { get; }
        
        #endregion
        
        #region Constractors

        /// <summary>
        /// 標準指標用のコンストラクタ
        /// </summary>
        public PriceTableCalculationDataSet(RoundSettingEntity roundSetting, YardstickPriceTableSelectionEntity header, IEnumerable<PriceTableSelectionEntity> details, IEnumerable<VariableEntity> variables, YardstickRoundSettingEntity yardstickRoundSetting)
        {
            // Each argument is checked before any wrapper is built, so a null input throws
            // ArgumentNullException before anything is assigned to the wrappers; the exception
            // carries no parameter name.
            RoundSetting = roundSetting ?? throw new ArgumentNullException();
            PriceTableSelectionHeader = header ?? throw new ArgumentNullException();
            PriceTableSelectionDetails = details ?? throw new ArgumentNullException();

            // The yardstick rounding setting is not stored on this class; it reaches the header
            // wrapper and every detail wrapper only through their constructors.
            if (yardstickRoundSetting == null) throw new ArgumentNullException();
            PriceTableHeaderCalculationInformation = new YardstickHeaderCalculationEntity(header, yardstickRoundSetting);
            // Every detail, adjustment-price rows included, gets a wrapper here, unlike in the
            // copy constructor. ToArray creates the wrappers once, so later Set calls change the
            // same objects that the Get calls read.
            PriceTableDetailCalculationInformations = PriceTableSelectionDetails.Select(x => new YardstickDetailCalculationEntity(x, yardstickRoundSetting)).ToArray();

            // The incoming variables are copied into a new list, so results appended by the Set
            // methods never change the caller's collection; null starts an empty list.
            if (variables == null) Variables = new List<VariableEntity>();
            else Variables = new List<VariableEntity>(variables);
            // MaxConstitutionSequence is the width of one row-number block. It must be computed
            // after the wrappers exist, because GetMaxConstitutionSequence reads them.
            MaxConstitutionSequence = GetMaxConstitutionSequence();
            // Correction formulas are numbered from this offset upward, after every main
            // calculation-type block, so it must be derived from the block width just computed.
            CorrectionFormulaRowNumberOffset = GetUnitPriceCorrectionRowNumberOffset(MaxConstitutionSequence);
        }

        /// <summary>
        /// 設備稼働指標用のコンストラクタ
        /// </summary>
        public PriceTableCalculationDataSet(RoundSettingEntity roundSetting, MachineOperationPriceTableSelectionEntity header, IEnumerable<PriceTableSelectionEntity> details, IEnumerable<VariableEntity> variables, MachineOperationRoundSettingEntity machineOperationRoundSetting)
        {
            // Same validation order as the yardstick constructor, with the machine-operation
            // rounding setting in its place.
            RoundSetting = roundSetting ?? throw new ArgumentNullException();
            PriceTableSelectionHeader = header ?? throw new ArgumentNullException();
            PriceTableSelectionDetails = details ?? throw new ArgumentNullException();

            if (machineOperationRoundSetting == null) throw new ArgumentNullException();
            PriceTableHeaderCalculationInformation = new MachineOperationHeaderCalculationEntity(header, machineOperationRoundSetting);
            // Each detail wrapper receives the same machine-operation rounding setting as the
            // header wrapper, and ToArray fixes the wrapper instances for the rest of the
            // instance's life.
            PriceTableDetailCalculationInformations = PriceTableSelectionDetails.Select(x => new MachineOperationDetailCalculationEntity(x, machineOperationRoundSetting)).ToArray();
            
            if (variables == null) Variables = new List<VariableEntity>();
            else Variables = new List<VariableEntity>(variables);
            // Recomputed from this instance's own wrappers, so the block width and correction
            // offset belong to this instance alone.
            MaxConstitutionSequence = GetMaxConstitutionSequence();
            CorrectionFormulaRowNumberOffset = GetUnitPriceCorrectionRowNumberOffset(MaxConstitutionSequence);
        }
        
        /// <summary>
        /// 価格表選択明細情報のみ置換するためのコンストラクタ
        /// </summary>
        public PriceTableCalculationDataSet(PriceTableCalculationDataSet value, IEnumerable<PriceTableSelectionEntity> details)
        {
            // Reuses the source instance's round setting, header and header wrapper, so header
            // results written through either instance land on the same objects; value must not be
            // null.
            RoundSetting = value.RoundSetting;
            PriceTableSelectionHeader = value.PriceTableSelectionHeader;
            PriceTableSelectionDetails = details ?? throw new ArgumentNullException();
            PriceTableHeaderCalculationInformation = value.PriceTableHeaderCalculationInformation;

            // The runtime type of the header wrapper decides which detail wrapper type and
            // rounding setting the new rows get; any other header wrapper type throws
            // ArgumentException.
            switch (PriceTableHeaderCalculationInformation)
            {
                case YardstickHeaderCalculationEntity yardstick:
                    // Rows whose StackType is AdjustmentPrice stay in PriceTableSelectionDetails,
                    // so they are still cleared and searched by sequence. They get no wrapper, so
                    // they produce no formulas and no variables in this instance.
                    PriceTableDetailCalculationInformations = PriceTableSelectionDetails.Where(x => x.StackType.Value != StackType.AdjustmentPrice)
                        .Select(x => new YardstickDetailCalculationEntity(x, yardstick.YardstickRoundSetting)).ToArray();
                    break;

                case MachineOperationHeaderCalculationEntity machine:
                    PriceTableDetailCalculationInformations = PriceTableSelectionDetails.Where(x => x.StackType.Value != StackType.AdjustmentPrice)
                        .Select(x => new MachineOperationDetailCalculationEntity(x, machine.MachineOperationRoundSetting)).ToArray();
                    break;

                default:
                    throw new ArgumentException();
            }
            // Variables is shared by reference with the source instance, not copied, so results
            // appended through either instance are visible to both.
            Variables = value.Variables;
            // The block width is recomputed from the filtered wrappers. With adjustment rows
            // dropped it can be smaller than the source's, so row numbers and variable keys for
            // the same sequence can differ between the two instances.
            MaxConstitutionSequence = GetMaxConstitutionSequence();
            CorrectionFormulaRowNumberOffset = GetUnitPriceCorrectionRowNumberOffset(MaxConstitutionSequence);
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// 構成明細の計算結果をクリアする。
        /// </summary>
        public void ClearDetailCalculationResults()
        {
            // Walks every detail, including rows without a wrapper, and lets
            // CalculatorUtility.ClearCalculationResult reset each one; results held on the
            // wrappers are not touched here.
            foreach(var x in PriceTableSelectionDetails)
            {
                CalculatorUtility.ClearCalculationResult(x);
            }
        }

        /// <summary>
        /// ヘッダの計算結果をクリアする。
        /// </summary>
        public void ClearHeaderCalculationResults()
        {
            // The survey values go back to empty text and the round formula back to the {0}
            // template, which IsRoundFormulaCalculationTarget treats as needing no evaluation.
            PriceTableSelectionHeader.SourceSurveyUnitPrice.Value = string.Empty;
            PriceTableSelectionHeader.SurveyUnitPrice.Value = string.Empty;
            PriceTableSelectionHeader.SurveyUnitPriceRoundFormula.Value = "{0}";
            PriceTableSelectionHeader.SurveyQuantity.Value = string.Empty;
            PriceTableSelectionHeader.TotalPrice.Value = string.Empty;
        }

        /// <summary>
        /// '基礎単価集計部分〜'を算出できなくなった行の'買損選択'を外す。
        /// </summary>
        public void ResolveFreeLoanMachinesDueToBasicUnitPriceAggregate()
        {
            // Visits wrapped rows only and hands each underlying detail to
            // CalculatorUtility.ResolveFreeLoanMachineDueToBasicUnitPriceAggregate, so rows
            // without a wrapper keep their selections.
            foreach(var x in PriceTableDetailCalculationInformations)
            {
                CalculatorUtility.ResolveFreeLoanMachineDueToBasicUnitPriceAggregate(x.PriceTableDetail);
            }
        }

        /// <summary>
        /// 買損選択の結果を踏まえて補正率を見直す
        /// </summary>
        public void ResolveCorrectionRateDueToFreeLoanMachines()
        {
            // Each wrapper revises its own correction rate through
            // ResolveCorrectionRateDueToFreeLoanMachine; this loop neither reads nor writes the
            // details directly.
            foreach(var x in PriceTableDetailCalculationInformations)
            {
                x.ResolveCorrectionRateDueToFreeLoanMachine();
            }
        }

        #region 係数表計算

        /// <summary>
        /// Clears the four price fields of every collected system unit price row. Before
        /// SetSystemUnitPriceCalcutationInfos has run the list is null, and the call returns
        /// without doing anything.
        /// </summary>
        public void ClearSystemUnitPriceCalculationResults()
        {
            if (SystemUnitPriceInformations == null) return;
            foreach (var x in SystemUnitPriceInformations)
            {
                x.SystemUnitPrice.SourceUnitPrice.Value = string.Empty;
                x.SystemUnitPrice.UnitPrice.Value = string.Empty;
                x.SystemUnitPrice.SourcePrice.Value = string.Empty;
                x.SystemUnitPrice.Price.Value = string.Empty;
            }
        }

        /// <summary>
        /// Collects the SystemUnitPriceCalculateSelectionEntity details that
        /// CalculatorUtility.IsSystemUnitPriceAsCalculationTarget accepts. Each one is paired with
        /// the wrapper whose sequence equals its UnitPriceTableConstitution.ConstitutionSequence.
        /// First throws InvalidOperationException when no wrapper has that sequence.
        /// </summary>
        public void SetSystemUnitPriceCalcutationInfos()
        {
            SystemUnitPriceInformations = PriceTableSelectionDetails.OfType<SystemUnitPriceCalculateSelectionEntity>()
                .Where(x => CalculatorUtility.IsSystemUnitPriceAsCalculationTarget(x))
                .Select(x => new SystemUnitPriceCalculationInformation(RoundSetting, x, PriceTableSelectionDetails, PriceTableDetailCalculationInformations.First(y => y.ConstitutionSequence == x.UnitPriceTableConstitution.ConstitutionSequence), false)).ToArray();
        }

        /// <summary>
        /// Writes one computed value into the system unit price row and into the detail wrapper for
        /// the given sequence, and skips whichever lookup finds nothing.
        /// SetSystemUnitPriceCalcutationInfos must have run first, because this reads
        /// SystemUnitPriceInformations.
        /// </summary>
        public void SetSystemUnitPriceCalculationResultValue(int constitutionSequence, decimal value)
        {
            var info = SystemUnitPriceInformations.FirstOrDefault(x => x.ConstitutionSequence == constitutionSequence);
            if (info != null)
            {
                // The same text fills the source and final unit price and price, so no rounding or
                // quantity step is applied to this value; decimal.ToString formats with the
                // current culture.
                info.SystemUnitPrice.SourceUnitPrice.Value = value.ToString();
                info.SystemUnitPrice.UnitPrice.Value = value.ToString();
                info.SystemUnitPrice.SourcePrice.Value = value.ToString();
                info.SystemUnitPrice.Price.Value = value.ToString();
            }
            
            var detail = PriceTableDetailCalculationInformations.FirstOrDefault(x => x.ConstitutionSequence == constitutionSequence);
            if (detail != null)
            {
                // The wrapper's unit price and price results receive the same text as the row
                // fields, keeping both views of the row in step.
                detail.UnitPriceCalculationResult = value.ToString();
                detail.PriceCalculationResult = value.ToString();
            }
        }

        #endregion
        
        #region 構成名算

        /// <summary>
        /// 構成名算の数式を取得する
        /// </summary>
        public IEnumerable<FormulaEntity> GetConstitutionNameFormulas()
        {
            // Only wrappers flagged IsConstitutionNameCalculationTarget contribute a formula. Each
            // builds its own FormulaEntity, whose row number SetConstitutionNameCalculationResults
            // later matches against the sequence.
            return PriceTableDetailCalculationInformations.Where(x => x.IsConstitutionNameCalculationTarget).Select(x => x.GetConstitutionNameFormulaEntity()).ToArray();
        }

        /// <summary>
        /// 構成名算の算式に渡す変数を取得する
        /// </summary>
        public IEnumerable<VariableEntity> GetConstitutionNameVariables()
        {
            // Builds a fresh list on every call, so the default names added below exist only for
            // this evaluation and never enter Variables.
            var vars = new List<VariableEntity>();
            vars.AddRange(Variables);
            // Default names are resolved from the detail rows through a CalculatorUtility
            // predicate rather than the wrapper flag, so rows without a wrapper can still
            // contribute a name variable.
            vars.AddRange(CalculatorUtility.ResolveDefaultConstitutionNames(PriceTableSelectionDetails.Where(x => CalculatorUtility.IsConstitutionNameCalculationTarget(x))));
            return vars;
        }

        /// <summary>
        /// 構成名算の算式計算結果を各行情報と構成明細に設定する
        /// </summary>
        /// <param name="calcResults">計算結果</param>
        public void SetConstitutionNameCalculationResults(IEnumerable<CalculationResultEntity> calcResults)
        {
            // Errored results are dropped first, so a failed formula leaves the row's Name and the
            // wrapper's result as they were.
            var rs = calcResults.Where(x => !x.HasError).ToArray();
            for (var i = 0; i < rs.Length; i++)
            {
                var calcResult = rs[i];
                // The detail and the wrapper are looked up separately, and a result whose row
                // number matches neither is ignored.
                var detail = PriceTableSelectionDetails.FirstOrDefault(x => CalculatorUtility.IsEqualSequence(x, calcResult.RowNumber.Value));
                if (detail != null) detail.Name.Value = calcResult.CalculationResult.Value;
                var info = PriceTableDetailCalculationInformations.FirstOrDefault(x => CalculatorUtility.IsEqualSequence(x, calcResult.RowNumber.Value));
                if (info != null) info.ConstitutionNameCalculationResult = calcResult.CalculationResult.Value;
            }
        }

        #endregion

        #region 標準構成名算

        /// <summary>
        /// 標準構成名算の数式を取得する
        /// </summary>
        public IEnumerable<FormulaEntity> GetConstitutionStandardNameFormulas()
        {
            // Same pattern as the name formulas, but filtered by
            // IsConstitutionStandardNameCalculationTarget, so a row can take part in one, both or
            // neither.
            return PriceTableDetailCalculationInformations.Where(x => x.IsConstitutionStandardNameCalculationTarget).Select(x => x.GetConstitutionStandardNameFormulaEntity()).ToArray();
        }

        /// <summary>
        /// 構成名算の算式に渡す変数を取得する
        /// </summary>
        public IEnumerable<VariableEntity> GetConstitutionStandardNameVariables()
        {
            var vars = new List<VariableEntity>();
            vars.AddRange(Variables);
            // The default names here come from rows that pass the standard-name predicate, so this
            // list can differ from the constitution-name list built from the same Variables.
            vars.AddRange(CalculatorUtility.ResolveDefaultConstitutionNames(PriceTableSelectionDetails.Where(x => CalculatorUtility.IsConstitutionStandardNameCalculationTarget(x))));
            return vars;
        }

        /// <summary>
        /// 標準構成名算の算式計算結果を各行情報と構成明細に設定する
        /// </summary>
        /// <param name="calcResults">計算結果</param>
        public void SetConstitutionStandardNameCalculationResults(IEnumerable<CalculationResultEntity> calcResults)
        {
            // Errored results are skipped; each successful one goes to StandardName on the row and
            // to the wrapper's standard-name result.
            var rs = calcResults.Where(x => !x.HasError).ToArray();
            for (var i = 0; i < rs.Length; i++)
            {
                var calcResult = rs[i];
                var detail = PriceTableSelectionDetails.FirstOrDefault(x => CalculatorUtility.IsEqualSequence(x, calcResult.RowNumber.Value));
                if (detail != null) detail.StandardName.Value = calcResult.CalculationResult.Value;
                var info = PriceTableDetailCalculationInformations.FirstOrDefault(x => CalculatorUtility.IsEqualSequence(x, calcResult.RowNumber.Value));
                if (info != null) info.ConstitutionStandardNameCalculationResult = calcResult.CalculationResult.Value;
            }
        }

        #endregion

        #region 単位計算

        /// <summary>
        /// 単位算の数式を取得する
        /// </summary>
        public IEnumerable<FormulaEntity> GetUnitFormulas()
        {
            // One unit formula per wrapper flagged IsUnitCalculationTarget. The result is text and
            // no variable is created for it, so later formulas cannot reach it through Variables.
            return PriceTableDetailCalculationInformations.Where(x => x.IsUnitCalculationTarget).Select(x => x.GetUnitFormulaEntity()).ToArray();
        }

        /// <summary>
        /// 単位算の算式計算結果を各行情報と構成明細に設定する
        /// </summary>
        /// <param name="calcResults">計算結果</param>
        public void SetUnitCalculationResults(IEnumerable<CalculationResultEntity> calcResults)
        {
            // Same write-back as the name results, but into the row's Unit and the wrapper's
            // UnitCalculationResult; errored results leave both unchanged.
            var rs = calcResults.Where(x => !x.HasError).ToArray();
            for (var i = 0; i < rs.Length; i++)
            {
                var calcResult = rs[i];
                var detail = PriceTableSelectionDetails.FirstOrDefault(x => CalculatorUtility.IsEqualSequence(x, calcResult.RowNumber.Value));
                if (detail != null) detail.Unit.Value = calcResult.CalculationResult.Value;
                var info = PriceTableDetailCalculationInformations.FirstOrDefault(x => CalculatorUtility.IsEqualSequence(x, calcResult.RowNumber.Value));
                if (info != null) info.UnitCalculationResult = calcResult.CalculationResult.Value;
            }
        }

        #endregion

        #region 合計算

        #region 合計正構成丸め算

        /// <summary>
        /// 合計正構成丸め算の数式を取得する
        /// </summary>
        public IEnumerable<FormulaEntity> GetCaluculationRateRoundFormulas()
        {
            // A rate row gets a rounding formula only when its SourceRateRoundFormula needs
            // evaluation. Brace-wrapped templates such as {0}, and empty values, are not sent.
            return PriceTableDetailCalculationInformations
                .Where(x => x.IsRateCalculationTarget && IsRoundFormulaCalculationTarget(x.SourceRateRoundFormula))
                .Select(x => x.GetCalculationRateRoundFormula()).ToArray();
        }

        /// <summary>
        /// 合計正構成丸め算の数式計算結果を各行情報に設定する
        /// </summary>
        /// <param name="calcResults">計算結果</param>
        public void SetRateRoundFormulaCalculationResults(IEnumerable<CalculationResultEntity> calcResults)
        {
            // Only the wrapper's RateRoundFormula is updated; the empty final action means nothing
            // is copied back to the detail row for rates.
            SetRoundFormulaCalculationResults(calcResults
                , info => info.IsRateCalculationTarget, (info, result) => info.RateRoundFormula = result, a => { });
        }

        #endregion

        #region 合計正構成丸め算の補正

        /// <summary>
        /// 合計算の数式内の参照行を適切な値に書き換える
        /// </summary>
        public void AdjustRateRoundFormulas()
        {
            // Every rate wrapper whose RateRoundFormula does not begin with {2 is reset to the
            // plain {0} template, whether the formula came from the source or from a rounding
            // result. Only formulas starting with {2 keep their rounding.
            foreach (var info in PriceTableDetailCalculationInformations.Where(x => x.IsRateCalculationTarget).ToArray())
            {
                if (!info.RateRoundFormula.StartsWith("{2"))
                    info.RateRoundFormula = "{0}";
            }
        }

        #endregion

        #region 合計算

        /// <summary>
        /// 合計算の数式を取得する
        /// </summary>
        public IEnumerable<FormulaEntity> GetRateFormulas()
        {
            // One formula per rate target, numbered by its wrapper. Unlike quantity, unit price
            // and price, rates get no per-calculation-type blocks and no correction rows.
            return PriceTableDetailCalculationInformations.Where(x => x.IsRateCalculationTarget).Select(x => x.GetRateFormulaEntity()).ToArray();
        }

        /// <summary>
        /// 合計算の計算結果を構成明細に設定する
        /// </summary>
        /// <param name="calcResults">計算結果</param>
        public void SetRateCalculationResults(IEnumerable<CalculationResultEntity> calcResults)
        {
            // Errored results are skipped here and are also left out of the R variables created at
            // the end.
            var rs = calcResults.Where(x => !x.HasError).ToArray();
            foreach (var calcResult in rs)
            {
                var detail = PriceTableSelectionDetails.FirstOrDefault(x => CalculatorUtility.IsEqualSequence(x, calcResult.RowNumber.Value));
                // Only system unit price rows have a Rate field. Other matching details are left
                // unchanged, and only their wrapper records the rate.
                if(detail is SystemUnitPriceCalculateSelectionEntity systemUnitPriceCalculateSelectionEntity)
                {
                    systemUnitPriceCalculateSelectionEntity.Rate.Value = calcResult.CalculationResult.Value;
                }
                var info = PriceTableDetailCalculationInformations.FirstOrDefault(x => CalculatorUtility.IsEqualSequence(x, calcResult.RowNumber.Value));
                if (info != null) info.RateCalculationResult = calcResult.CalculationResult.Value;
            }
            // Each rate becomes [R.n] under every calculation type's offset. For example, with
            // MaxConstitutionSequence 10, a result on row 3 and types whose integer values are 0,
            // 1 and 2, the same value is stored as [R.3], [R.13] and [R.23].
            Variables.AddRange(CreateCalculationResultVariables(rs, "R"));
        }

        #endregion
        #endregion

        #region 数量計算

        #region 数量丸め算

        /// <summary>
        /// 数量丸め算の数式を取得する
        /// </summary>
        public IEnumerable<FormulaEntity> GetCalculationQuantityRoundFormulas()
        {
            // Quantity rows need a rounding formula only when QuantityRoundFormula is non-empty
            // and not a brace-wrapped template.
            return PriceTableDetailCalculationInformations
                .Where(x => x.IsQuantityCalculationTarget && IsRoundFormulaCalculationTarget(x.QuantityRoundFormula))
                .Select(x => x.GetCalculationQuantityRoundFormula()).ToArray();
        }

        /// <summary>
        /// 数量丸め算の数式計算結果を各行情報に設定する
        /// </summary>
        /// <param name="calcResults">計算結果</param>
        public void SetQuantityRoundFormulaCalculationResults(IEnumerable<CalculationResultEntity> calcResults)
        {
            // Unlike the rate variant, the final action runs for every quantity target. Each
            // detail gets a new QuantityRoundSettingEntity built from the wrapper's
            // QuantityRoundFormula, whether or not a rounding result arrived.
            SetRoundFormulaCalculationResults(calcResults
                , info => info.IsQuantityCalculationTarget, (info, result) => info.QuantityRoundFormula = result
                , info =>
                {
                    // 数量丸め算が適切に設定されていれば、表示先の数量丸め設定に反映する
                    info.PriceTableDetail.IndividualQuantityRoundSetting = new QuantityRoundSettingEntity(info.QuantityRoundFormula);
                });
        }

        #endregion

        #region 数量算

        /// <summary>
        /// 数量算の数式を取得する
        /// </summary>
        public IEnumerable<FormulaEntity> GetQuantityFormulas()
        {
            // Each quantity wrapper emits several formulas, numbered through GetFormulaRowNumber
            // for the calculation-type blocks and GetCorrectionFormulaRowNumber for correction
            // rows. Sorting by row number orders them block by block, then by sequence.
            return PriceTableDetailCalculationInformations
                .Where(x => x.IsQuantityCalculationTarget)
                .SelectMany(x => x.GetQuantityFormulaEntities(GetFormulaRowNumber, GetCorrectionFormulaRowNumber))
                .OrderBy(x => x.RowNumber.Value).ToArray();
        }

        /// <summary>
        /// 計算処理で評価する行番号リストを取得する
        /// </summary>
        public IEnumerable<int> GetQuantityEvaluateTargetRowNums(PriceTableCalculationType priceTableCalculationType)
        {
            // Returns, for one calculation type, the row number each quantity target uses in that
            // type's block, so the caller evaluates and reads back exactly those rows.
            return PriceTableDetailCalculationInformations.Where(x => x.IsQuantityCalculationTarget).Select(x => GetFormulaRowNumber(priceTableCalculationType, x)).ToArray();
        }

        /// <summary>
        /// 数量算の算式計算結果を各行情報と構成明細に設定する
        /// </summary>
        /// <param name="calcResults">計算結果</param>
        public void SetQuantityCalculationResults(IEnumerable<CalculationResultEntity> calcResults)
        {
            // GetCalculationResults regroups the flat results per row, with one entry for each
            // calculation type that produced a result; rows without any result are absent.
            var results = GetCalculationResults(calcResults).ToArray();
            // [Q.n] holds the rounded quantity and [QE.n] the primary one, each under every
            // calculation type's offset, so a formula in any block can reach the row's quantity
            // using that block's row number.
            Variables.AddRange(CreateCalculationResultVariables(results, "Q", x => x.GetRoundedResult()));
            Variables.AddRange(CreateCalculationResultVariables(results, "QE", x => x.GetPrimaryResult()));

            foreach (var result in results)
            {
                var detail = PriceTableSelectionDetails.FirstOrDefault(x => CalculatorUtility.IsEqualSequence(x, result.ConstitutionSequence));
                if(detail != null) 
                {
                    // Both the DataRounded and the CorrectionAndRounded results are needed. If
                    // either is missing, continue skips the whole row, so the wrapper's
                    // QuantityCalculationResultEntity is not set either, although the variables
                    // above were already added.
                    if (!result.TryGetResult(PriceTableCalculationType.DataRounded, out var source)) continue;
                    if (!result.TryGetResult(PriceTableCalculationType.CorrectionAndRounded, out var quantity)) continue;
                    // SourceQuantity keeps the data-rounded value and Quantity the corrected and
                    // rounded one.
                    detail.SourceQuantity.Value = source;
                    detail.Quantity.Value = quantity;
                }

                // A result without a matching detail row is still stored on its wrapper.
                var info = PriceTableDetailCalculationInformations.FirstOrDefault(x => CalculatorUtility.IsEqualSequence(x, result.ConstitutionSequence));
                if (info != null) info.QuantityCalculationResultEntity = result;
            }
        }

        #endregion
        #endregion

        #region 単価計算

        #region 単価丸め算

        /// <summary>
        /// 単価丸め算の数式を取得する
        /// </summary>
        public IEnumerable<FormulaEntity> GetCalculationUnitPriceRoundFormulas()
        {
            // Same rule as the other rounding formulas: only a non-empty
            // SourceUnitPriceRoundFormula that is not brace-wrapped is sent for evaluation.
            return PriceTableDetailCalculationInformations
                .Where(x => x.IsUnitPriceCalculationTarget && IsRoundFormulaCalculationTarget(x.SourceUnitPriceRoundFormula))
                .Select(x => x.GetCalculationUnitPriceRoundFormula()).ToArray();
        }

        /// <summary>
        /// 単価丸め算の数式計算結果を各行情報に設定する
        /// </summary>
        /// <param name="calcResults">計算結果</param>
        public void SetUnitPriceRoundFormulaCalculationResults(IEnumerable<CalculationResultEntity> calcResults)
        {
            // The final action copies the wrapper's UnitPriceRoundFormula to the detail for every
            // unit price target, so a row without a rounding result gets whatever formula its
            // wrapper already held.
            SetRoundFormulaCalculationResults(calcResults
                , info => info.IsUnitPriceCalculationTarget, (info, result) => info.UnitPriceRoundFormula = result, info => info.PriceTableDetail.UnitPriceRoundFormula.Value = info.UnitPriceRoundFormula);
        }

        #endregion

        #region 単価算

        /// <summary>
        /// 単価算の数式を取得する
        /// </summary>
        public IEnumerable<FormulaEntity> GetUnitPriceFormulas()
        {
            // Unit price formulas are numbered like quantity formulas, with calculation-type
            // blocks plus correction rows, and are sorted by row number.
            return PriceTableDetailCalculationInformations
                .Where(x => x.IsUnitPriceCalculationTarget)
                .SelectMany(x => x.GetUnitPriceFormulaEntities(GetFormulaRowNumber, GetCorrectionFormulaRowNumber))
                .OrderBy(x => x.RowNumber.Value).ToArray();
        }

        /// <summary>
        /// 計算処理で評価する行番号リストを取得する
        /// </summary>
        public IEnumerable<int> GetUnitPriceEvaluateTargetRowNums(PriceTableCalculationType priceTableCalculationType)
        {
            // One row number per unit price target, taken from the requested type's block.
            return PriceTableDetailCalculationInformations.Where(x => x.IsUnitPriceCalculationTarget).Select(x => GetFormulaRowNumber(priceTableCalculationType, x)).ToArray();
        }

        /// <summary>
        /// 単価算の算式計算結果を各行情報に設定する
        /// </summary>
        /// <param name="calcResults">計算結果</param>
        public void SetUnitPriceCalculationResults(IEnumerable<CalculationResultEntity> calcResults)
        {
            // [U.n] and [UE.n] are added for every row with results before any row is written.
            // SetFreeLoanMachineUnitPriceCalculationResults may later replace them for free-loan
            // rows.
            var results = GetCalculationResults(calcResults).ToArray();
            Variables.AddRange(CreateCalculationResultVariables(results, "U", x => x.GetRoundedResult()));
            Variables.AddRange(CreateCalculationResultVariables(results, "UE", x => x.GetPrimaryResult()));

            foreach (var result in results)
            {
                var detail = PriceTableSelectionDetails.FirstOrDefault(x => CalculatorUtility.IsEqualSequence(x, result.ConstitutionSequence));
                // CalculatorUtility.SetUnitPrice writes the row's unit price fields from the
                // grouped result. Unlike quantity and price, nothing here skips a row when one
                // type's result is missing.
                if (detail != null) CalculatorUtility.SetUnitPrice(detail, result, false);
                var info = PriceTableDetailCalculationInformations.FirstOrDefault(x => CalculatorUtility.IsEqualSequence(x, result.ConstitutionSequence));
                // The wrapper keeps the whole grouped result, with all of its calculation types,
                // for this row.
                if (info != null) info.UnitPriceCalculationResultEntity = result;
            }
        }

        #endregion

        #region 買損選択算

        /// <summary>
        /// 買損選択算の数式を取得する
        /// </summary>
        public IEnumerable<FormulaEntity> GetFreeLoanMachineSelectionFormulas()
        {
            // One selection formula per wrapper flagged
            // IsFreeLoanMachineSelectionCalculationTarget.
            return PriceTableDetailCalculationInformations.Where(x => x.IsFreeLoanMachineSelectionCalculationTarget).Select(x => x.GetFreeLoanMachineSelectionFormulaEntity()).ToArray();
        }

        /// <summary>
        /// 買損選択算の算式計算結果を各行情報と構成明細に設定する
        /// </summary>
        /// <param name="calcResults">計算結果</param>
        public void SetFreeLoanMachineSelectionCalculationResults(IEnumerable<CalculationResultEntity> calcResults)
        {
            // Errored results are skipped, so a failed selection leaves the aggregate's IsSelected
            // and the wrapper's result unchanged.
            var rs = calcResults.Where(x => !x.HasError).ToArray();
            for (var i = 0; i < rs.Length; i++)
            {
                var calcResult = rs[i];
                var detail = PriceTableSelectionDetails.FirstOrDefault(x => CalculatorUtility.IsEqualSequence(x, calcResult.RowNumber.Value));
                var info = PriceTableDetailCalculationInformations.FirstOrDefault(x => CalculatorUtility.IsEqualSequence(x, calcResult.RowNumber.Value));
                // Both the detail and its wrapper must exist; a row missing either gets neither
                // the selection nor the stored result.
                if (detail != null && info != null)
                {
                    // The aggregate is the free-loan machine entry whose code equals the wrapper's
                    // FreeLoanMachineExpenseKindAggregateCode. If ExpenseKindAggregates is null or
                    // no code matches, the selection is untouched, but the wrapper still records
                    // the raw result.
                    var expense = detail.ExpenseKindAggregates?.FirstOrDefault(x => x.ExpenseKindAggregateType.Value == ExpenseKindAggregateType.FreeLoanMachine && x.ExpenseKindAggregateCode.Value == info.FreeLoanMachineExpenseKindAggregateCode);
                    if (expense != null)
                    {
                        // Exactly 1, or true in any letter case, selects the entry; any other
                        // value, such as 0, 1.0 or yes, deselects it.
                        var value = calcResult.CalculationResult.Value == "1" || calcResult.CalculationResult.Value.ToLower() == "true";
                        expense.IsSelected.Value = value;
                    }
                    info.FreeLoanMachineSelectionCalculationResult = calcResult.CalculationResult.Value;
                }
            }
        }

        #endregion

        #region 買損単価算

        #region 買損単価丸め算

        /// <summary>
        /// 買損単価丸め算の数式を取得する
        /// </summary>
        public IEnumerable<FormulaEntity> GetCalculationFreeLoanMachineUnitPriceRoundFormulas()
        {
            // Free-loan unit price rows are rounded only when their
            // SourceFreeLoanMachineUnitPriceRoundFormula is non-empty and not brace-wrapped.
            return PriceTableDetailCalculationInformations
                .Where(x => x.IsFreeLoanMachineUnitPriceCalculationTarget && IsRoundFormulaCalculationTarget(x.SourceFreeLoanMachineUnitPriceRoundFormula))
                .Select(x => x.GetCalculationFreeLoanMachineUnitPriceRoundFormula()).ToArray();
        }

        /// <summary>
        /// 買損単価丸め算の数式計算結果を各行情報に設定する
        /// </summary>
        /// <param name="calcResults">計算結果</param>
        public void SetFreeLoanMachineUnitPriceRoundFormulaCalculationResults(IEnumerable<CalculationResultEntity> calcResults)
        {
            // Only the wrapper's FreeLoanMachineUnitPriceRoundFormula changes; nothing is copied
            // back to the detail row.
            SetRoundFormulaCalculationResults(calcResults
                , info => info.IsFreeLoanMachineUnitPriceCalculationTarget, (info, result) => info.FreeLoanMachineUnitPriceRoundFormula = result, a => { });
        }

        #endregion

        #region 買損単価算

        /// <summary>
        /// 買損単価算の数式を取得する
        /// </summary>
        public IEnumerable<FormulaEntity> GetFreeLoanMachineUnitPriceFormulas()
        {
            // Numbered through GetFormulaRowNumber only, so free-loan unit prices have no
            // correction rows, unlike quantity, unit price and price.
            return PriceTableDetailCalculationInformations
                .Where(x => x.IsFreeLoanMachineUnitPriceCalculationTarget)
                .SelectMany(x => x.GetFreeLoanMachineUnitPriceFormulaEntities(GetFormulaRowNumber))
                .OrderBy(x => x.RowNumber.Value).ToArray();
        }

        /// <summary>
        /// 買損単価算の算式計算結果を各行情報と構成明細に設定する
        /// </summary>
        /// <param name="calcResults">計算結果</param>
        public void SetFreeLoanMachineUnitPriceCalculationResults(IEnumerable<CalculationResultEntity> calcResults)
        {
            // These results use the same block layout as the ordinary unit price, so each one
            // lines up with the row's existing [U.n] and [UE.n] keys.
            var results = GetCalculationResults(calcResults).ToArray();
            foreach (var result in results)
            {
                var target = PriceTableSelectionDetails.FirstOrDefault(x => CalculatorUtility.IsEqualSequence(x, result.ConstitutionSequence));
                var info = PriceTableDetailCalculationInformations.FirstOrDefault(x => CalculatorUtility.IsEqualSequence(x, result.ConstitutionSequence));
                // The row must exist, have a wrapper and have IsFreeLoanMachineTarget set; all
                // other rows keep their ordinary unit price and variables.
                if (target != null && info != null && target.IsFreeLoanMachineTarget)
                {
                    // Runs before the variables are built, so the GU variable below reads
                    // UnitPrice as it stands after this call.
                    CalculatorUtility.SetFreeLoanMachineUnitPrice(target, result);

                    // 通常単価の値を削除し、買損単価の値で上書きする
                    foreach (var type in CalculatorUtility.PriceTableCalculationTypes)
                    {
                        // Removes this row's ordinary U and UE entries at each calculation type's
                        // offset, so the entries re-added below are the only ones with these keys.
                        // For example, with width 10 and row 4, a type of integer value 1 maps to
                        // 14.
                        CalculatorUtility.RemoveVariable(Variables, "U", result.ConstitutionSequence + GetFormulaRowNumberOffset(type));
                        CalculatorUtility.RemoveVariable(Variables, "UE", result.ConstitutionSequence + GetFormulaRowNumberOffset(type));
                    }
                    // [GU.n] is registered at every type offset with the row's UnitPrice text, the
                    // same for all types, next to fresh [U.n] and [UE.n] built from this result.
                    Variables.AddRange(CreateCalculationResultVariables(new[] { result }, "GU", _ => target.UnitPrice.Value));
                    Variables.AddRange(CreateCalculationResultVariables(new[] { result }, "U", x => x.GetRoundedResult()));
                    Variables.AddRange(CreateCalculationResultVariables(new[] { result }, "UE", x => x.GetPrimaryResult()));

                    // The wrapper keeps the free-loan result in its own slot and leaves
                    // UnitPriceCalculationResultEntity unchanged.
                    info.FreeLoanMachineUnitPriceCalculationResult = result;
                }
            }
        }
        #endregion
        #endregion
        #endregion

        #region 価格計算

        #region 供給品明細選択算

        /// <summary>
        /// Flattens each flagged wrapper's supplied goods into (sequence, name, formula) tuples and
        /// numbers them 1, 2, 3 in that order, regardless of sequence. ToArray runs the counter
        /// once, so the numbers are fixed when returned, and callers must pass these same infos
        /// back.
        /// </summary>
        public IEnumerable<SuppliedGoodsCalculationInfo> GetSuppliedGoodsSelectionFormulas()
        {
            var formulas = PriceTableDetailCalculationInformations.Where(x => x.IsSuppliedGoodsSelectionCalculationTarget).SelectMany(x => x.SuppliedGoods.Select(y => (x.ConstitutionSequence, y.Name, y.Formula)));
            int rowNumber = 0;
            return formulas.Select(x => new SuppliedGoodsCalculationInfo(x.ConstitutionSequence, x.Name, new FormulaEntity(++rowNumber, x.Formula, "{0}"))).ToArray();
        }

        /// <summary>
        /// Pairs each info with the result whose row number equals its formula's row number; an
        /// info with no result or an errored one changes no selection.
        /// </summary>
        public void SetSuppliedGoodsSelectionCalculationResults(IEnumerable<SuppliedGoodsCalculationInfo> calcInfos, IEnumerable<CalculationResultEntity> calcResults)
        {
            var source = calcInfos.Select(x => (Info: x, Result: calcResults.FirstOrDefault(y => y.RowNumber.Value == x.Formula.RowNumber.Value)));
            foreach (var (Info, Result) in source)
            {
                if (Result == null || Result.HasError) continue;
                var detail = PriceTableSelectionDetails.FirstOrDefault(x => CalculatorUtility.IsEqualSequence(x, Info.ConstitutionSequence));
                if (detail != null)
                {
                    // The aggregate is the supplied-goods entry whose code equals the info's
                    // ExpenseKindAggregateCode; a row without aggregates or without that code is
                    // left as it is.
                    var expense = detail.ExpenseKindAggregates?.FirstOrDefault(x => x.ExpenseKindAggregateType.Value == ExpenseKindAggregateType.SuppliedGoods && x.ExpenseKindAggregateCode.Value == Info.ExpenseKindAggregateCode);
                    if (expense != null)
                    {
                        // Same rule as the free-loan selection: exactly 1, or true in any letter
                        // case, selects; anything else deselects.
                        var value = Result.CalculationResult.Value == "1" || Result.CalculationResult.Value.ToLower() == "true";
                        expense.IsSelected.Value = value;
                    }
                }
            }
            // Re-enumerating source pairs each info with its result again. Grouping by sequence
            // hands each wrapper all of its supplied goods at once.
            var src2 = source.GroupBy(x => x.Info.ConstitutionSequence);
            foreach (var constitution in src2)
            {
                // The wrapper receives a (code, raw value) pair for every supplied good, with null
                // where no result arrived and the raw text even for errored results. A wrapper
                // with that sequence must exist, which holds for infos from
                // GetSuppliedGoodsSelectionFormulas.
                PriceTableDetailCalculationInformations.FirstOrDefault(x => CalculatorUtility.IsEqualSequence(x, constitution.First().Info.ConstitutionSequence)).SuppliedGoodsSelectionCalculationResult = constitution.Select(x => (x.Info.ExpenseKindAggregateCode, x.Result?.CalculationResult.Value));
            }
        }

        #endregion

        #region 価格丸め算

        /// <summary>
        /// 価格丸め算の数式を取得する
        /// </summary>
        public IEnumerable<FormulaEntity> GetCalculationPriceRoundFormulas()
        {
            // Price rows are rounded only when SourcePriceRoundFormula is non-empty and not
            // brace-wrapped.
            return PriceTableDetailCalculationInformations
                .Where(x => x.IsPriceCalculationTarget && IsRoundFormulaCalculationTarget(x.SourcePriceRoundFormula))
                .Select(x => x.GetCalculationPriceRoundFormula()).ToArray();
        }

        /// <summary>
        /// 価格丸め算の数式計算結果を各行情報に設定する
        /// </summary>
        /// <param name="calcResults">計算結果</param>
        public void SetPriceRoundFormulaCalculationResults(IEnumerable<CalculationResultEntity> calcResults)
        {
            // As with unit prices, every price target's PriceRoundFormula is copied to the detail
            // afterwards, whether or not a result arrived.
            SetRoundFormulaCalculationResults(calcResults
                , info => info.IsPriceCalculationTarget, (info, result) => info.PriceRoundFormula = result, info => info.PriceTableDetail.PriceRoundFormula.Value = info.PriceRoundFormula);
        }

        #endregion

        #region 価格算

        /// <summary>
        /// 価格算の数式を取得する
        /// </summary>
        public IEnumerable<FormulaEntity> GetPriceFormulas()
        {
            // Price formulas use the same block and correction numbering as quantity and unit
            // price, and are sorted by row number.
            return PriceTableDetailCalculationInformations
                .Where(x => x.IsPriceCalculationTarget)
                .SelectMany(x => x.GetPriceFormulaEntities(GetFormulaRowNumber, GetCorrectionFormulaRowNumber))
                .OrderBy(x => x.RowNumber.Value).ToArray();
        }

        /// <summary>
        /// 計算処理で評価する行番号リストを取得する
        /// </summary>
        public IEnumerable<int> GetPriceEvaluateTargetRowNums(PriceTableCalculationType priceTableCalculationType)
        {
            // One row number per price target, taken from the requested type's block.
            return PriceTableDetailCalculationInformations.Where(x => x.IsPriceCalculationTarget).Select(x => GetFormulaRowNumber(priceTableCalculationType, x)).ToArray();
        }

        /// <summary>
        /// 価格算の算式計算結果を各行情報と構成明細に設定する
        /// </summary>
        /// <param name="calcResults">計算結果</param>
        public void SetPriceCalculationResults(IEnumerable<CalculationResultEntity> calcResults)
        {
            // [P.n] holds the rounded price and [PE.n] the primary one, under every type offset,
            // and both are added before any row is written.
            var results = GetCalculationResults(calcResults).ToArray();
            Variables.AddRange(CreateCalculationResultVariables(results, "P", x => x.GetRoundedResult()));
            Variables.AddRange(CreateCalculationResultVariables(results, "PE", x => x.GetPrimaryResult()));

            foreach (var result in results)
            {
                var detail = PriceTableSelectionDetails.FirstOrDefault(x => CalculatorUtility.IsEqualSequence(x, result.ConstitutionSequence));
                if (detail != null) 
                {
                    // As with quantities, a missing DataRounded or CorrectionAndRounded result
                    // skips the whole row, wrapper included. Otherwise SourcePrice gets the
                    // data-rounded value and Price the corrected and rounded one.
                    if (!result.TryGetResult(PriceTableCalculationType.DataRounded, out var source)) continue;
                    if (!result.TryGetResult(PriceTableCalculationType.CorrectionAndRounded, out var price)) continue;
                    detail.SourcePrice.Value = source;
                    detail.Price.Value = price;
                }

                var info = PriceTableDetailCalculationInformations.FirstOrDefault(x => CalculatorUtility.IsEqualSequence(x, result.ConstitutionSequence));
                if (info != null) info.PriceCalculationResultEntity = result;
            }
        }

        #endregion

        #region 非表示算

        /// <summary>
        /// 非表示算の数式を取得する
        /// </summary>
        public IEnumerable<FormulaEntity> GetHiddenFormulas()
        {
            // One hidden formula per wrapper flagged IsHiddenCalculationTarget.
            return PriceTableDetailCalculationInformations.Where(x => x.IsHiddenCalculationTarget).Select(x => x.GetHiddenFormulaEntity()).ToArray();
        }

        /// <summary>
        /// 非表示算の算式計算結果を各行情報と構成明細に設定する
        /// </summary>
        /// <param name="calcResults">計算結果</param>
        public void SetHiddenCalculationResults(IEnumerable<CalculationResultEntity> calcResults)
        {
            // Errored results are skipped, so a failed formula leaves IsHidden as it was.
            var rs = calcResults.Where(x => !x.HasError).ToArray();
            for (var i = 0; i < rs.Length; i++)
            {
                var calcResult = rs[i];
                var detail = PriceTableSelectionDetails.FirstOrDefault(x => CalculatorUtility.IsEqualSequence(x, calcResult.RowNumber.Value));
                if (detail != null) 
                {
                    // Only a converted value of exactly 1 hides the row; 0 and every other value
                    // show it.
                    switch (CalculatorUtility.ToResultValue(calcResult))
                    {
                        case "1":
                            detail.IsHidden.Value = true;
                            break;

                        case "0":
                        default:
                            detail.IsHidden.Value = false;
                            break;
                    }
                }
                var info = PriceTableDetailCalculationInformations.FirstOrDefault(x => CalculatorUtility.IsEqualSequence(x, calcResult.RowNumber.Value));
                // The wrapper stores the raw result text, not the value converted by
                // CalculatorUtility.ToResultValue above.
                if (info != null) info.HiddenCalculationResult = calcResult.CalculationResult.Value;
            }
        }

        #endregion
        #endregion

        #region 合計計算

        /// <summary>
        /// 合計計算の計算結果をヘッダに設定する
        /// </summary>
        /// <param name="totalPrice">合計計算の算出結果</param>
        public void SetTotalPriceCalculationResult(decimal totalPrice)
        {
            // The total is passed in already computed and stored as decimal.ToString text, which
            // keeps the decimal's scale: 1234.50m is stored as 1234.50 in a culture that uses a
            // dot separator.
            PriceTableSelectionHeader.TotalPrice.Value = totalPrice.ToString();
        }

        #endregion

        #region 数量総括表

        /// <summary>
        /// 数量総括表算の算式計算結果をヘッダに設定する
        /// </summary>
        /// <param name="calcResult">計算結果</param>
        public void SetSurveyQuantityCalculationResult(CalculationResultEntity calcResult)
        {
            // A null or errored result leaves the header's SurveyQuantity as it was.
            if(calcResult != null && !calcResult.HasError)
            {
                PriceTableSelectionHeader.SurveyQuantity.Value = calcResult.CalculationResult.Value;
            }
        }

        /// <summary>
        /// 数量総括表丸め算の数式を取得する
        /// </summary>
        public FormulaEntity GetCalculationSurveyUnitPriceRoundFormula()
        {
            // Returns null when the header's source round formula is empty or brace-wrapped, so
            // the caller must treat null as nothing to evaluate;
            // SetSurveyUnitPriceRoundFormulaCalculationResult accepts that null.
            if (IsRoundFormulaCalculationTarget(PriceTableHeaderCalculationInformation.SourceSurveyUnitPriceRoundFormula))
                return PriceTableHeaderCalculationInformation.GetCalculationSurveyUnitPriceRoundFormula();
            else
                return null;
        }

        /// <summary>
        /// 数量総括表丸め算の数式計算結果をヘッダに設定する
        /// </summary>
        /// <param name="calcResult">計算結果</param>
        public void SetSurveyUnitPriceRoundFormulaCalculationResult(CalculationResultEntity calcResult)
        {
            // A valid result replaces the wrapper's formula; otherwise the wrapper keeps its
            // current one.
            if(calcResult != null && !calcResult.HasError)
            {
                PriceTableHeaderCalculationInformation.SurveyUnitPriceRoundFormula = calcResult.CalculationResult.Value;
            }

            // Runs even for a null or errored result, so the header always ends up showing the
            // wrapper's current formula.
            PriceTableSelectionHeader.SurveyUnitPriceRoundFormula.Value = PriceTableHeaderCalculationInformation.SurveyUnitPriceRoundFormula;
        }

        /// <summary>
        /// 数量総括表算の数式を取得する
        /// </summary>
        /// <param name="unitPrice">単価総括表で出力された数量総括表算の計算結果</param>
        public IEnumerable<FormulaEntity> GetSurveyUnitPriceFormulas(decimal unitPrice)
        {
            // The header wrapper builds these formulas from the unit price passed in; this class
            // only forwards the call.
            return PriceTableHeaderCalculationInformation.GetSurveyUnitPriceFormulas(unitPrice);
        }

        /// <summary>
        /// 数量総括表算の算式計算結果をヘッダに設定する
        /// </summary>
        /// <param name="calcResult">計算結果</param>
        public void SetSurveyUnitPriceCalculationResult(CalculationResultEntity calcResult)
        {
            // A null or errored result leaves both survey unit price fields unchanged; a valid one
            // sets the source value and the displayed value to the same text.
            if (calcResult != null && !calcResult.HasError)
            {
                PriceTableSelectionHeader.SourceSurveyUnitPrice.Value = calcResult.CalculationResult.Value;
                PriceTableSelectionHeader.SurveyUnitPrice.Value = calcResult.CalculationResult.Value;
            }
        }

        #endregion

        /// <summary>
        /// 指定した計算種別の構成番号オフセット値を取得
        /// </summary>
        int GetFormulaRowNumberOffset(PriceTableCalculationType type)
        {
            // Start of a calculation type's block, equal to the type's integer value times
            // MaxConstitutionSequence; for example value 2 with width 10 gives 20.
            return (int)type * MaxConstitutionSequence;
        }

        /// <summary>
        /// 指定した計算種別、価格表行情報の算式番号を取得
        /// </summary>
        int GetFormulaRowNumber(PriceTableCalculationType type, BasePriceTableDetailCalculationEntity detail)
        {
            // Adds the row's sequence to the block start: with width 10, type value 2 and sequence
            // 4 the formula row is 24.
            return GetFormulaRowNumberOffset(type) + detail.ConstitutionSequence;
        }

        /// <summary>
        /// 指定した計算種別、価格表行情報の追補補正算式番号を取得
        /// </summary>
        int GetCorrectionFormulaRowNumber(CoefficientRoundCalculationType type, BasePriceTableDetailCalculationEntity detail)
        {
            // Correction rows begin after all calculation-type blocks. With width 10 and three
            // calculation types the offset is 30, so correction type value 1 and sequence 4 give
            // 30 + 10 + 4 = 44.
            return CorrectionFormulaRowNumberOffset + (int)type * MaxConstitutionSequence + detail.ConstitutionSequence;
        }

        /// <summary>
        /// 計算結果リストから算式計算、追補補正丸め算が行われた結果を取得する
        /// </summary>
        IEnumerable<PriceTableCalculationResult> GetCalculationResults(IEnumerable<CalculationResultEntity> calcResults)
        {
            // A lazy iterator in wrapper order, which callers turn into an array with ToArray
            // before using it more than once. For each row it searches the flat results linearly
            // at that row's number in every calculation type's block.
            foreach (var informationDetail in PriceTableDetailCalculationInformations)
            {
                var results = new List<(PriceTableCalculationType, CalculationResultEntity)>();
                foreach (var priceTableCalculationType in CalculatorUtility.PriceTableCalculationTypes)
                {
                    var rowNumber = GetFormulaRowNumber(priceTableCalculationType, informationDetail);
                    var calcResult = calcResults.FirstOrDefault(x => x.RowNumber.Value == rowNumber);
                    // Types with no result at that row are left out, so a grouped result can hold
                    // fewer types than PriceTableCalculationTypes.
                    if (calcResult == null) continue;
                    results.Add((priceTableCalculationType, calcResult));
                }

                // Rows with no result in any block yield nothing, so the Set methods add no
                // variables for them and leave their fields alone.
                if (results.Any())
                {
                    yield return new PriceTableCalculationResult(informationDetail.ConstitutionSequence, results);
                }
            }
        }

        /// <summary>
        /// 構成最大値取得
        /// </summary>
        int GetMaxConstitutionSequence()
        {
            // Highest sequence among the wrappers, or 0 when there are none.
            int val1 = PriceTableDetailCalculationInformations.Any() ? PriceTableDetailCalculationInformations.Max(x => x.ConstitutionSequence) : 0;
            int val2 = PriceTableDetailCalculationInformations.Count();
            // Taking the larger of the highest sequence and the row count makes every block at
            // least as wide as the number of rows. For sequences 0 to 4 the highest is 4 but the
            // count is 5, so sequence 0 of the next block lands on 5 rather than on sequence 4.
            // With no wrappers the width is 0 and every offset is 0.
            return Math.Max(val1, val2);
        }

        /// <summary>
        /// 単価追補補正算式の行番号のオフセット値を取得
        /// </summary>
        static int GetUnitPriceCorrectionRowNumberOffset(int maxConstitutionSequence)
        {
            // Counts PriceTableCalculationTypes on each call, so the correction offset is one full
            // block past every calculation type; a width of 0 gives an offset of 0.
            int typeCount = CalculatorUtility.PriceTableCalculationTypes.Count();
            return maxConstitutionSequence * typeCount;
        }

        /// <summary>
        /// 指定した丸め算式が丸め算の計算対象かどうかを判定
        /// </summary>
        static bool IsRoundFormulaCalculationTarget(string sourceRoundFormula)
        {
            // A formula needs evaluation only if it is not null or empty and not both starting
            // with { and ending with }. So {0} returns false and is used as a template as it is,
            // while text such as {0 returns true.
            return !string.IsNullOrEmpty(sourceRoundFormula) && (!(sourceRoundFormula.StartsWith("{") && sourceRoundFormula.EndsWith("}")));
        }

        /// <summary>
        /// 各行情報及びXMLに丸め算の計算結果を設定する
        /// </summary>
        /// <param name="calcResults">計算結果</param>
        /// <param name="isCalculationTargetRow">丸算計算対象行の場合 trueを返却するメソッド</param>
        /// <param name="reflectToCalcInfo">計算結果を計算情報へ反映するメソッド</param>
        /// <param name="refrectToStack">計算結果を内部データに反映するメソッド</param>
        void SetRoundFormulaCalculationResults(IEnumerable<CalculationResultEntity> calcResults
            , Predicate<BasePriceTableDetailCalculationEntity> isCalculationTargetRow
            , Action<BasePriceTableDetailCalculationEntity, string> reflectToCalcInfo
            , Action<BasePriceTableDetailCalculationEntity> refrectToStack)
        {
            // Errored results are discarded up front. Only wrappers that pass the predicate are
            // visited, each matched to the first remaining result whose row number fits its
            // sequence.
            var rs = calcResults.Where(x => !x.HasError).ToArray();
            var infos = PriceTableDetailCalculationInformations.Where(x => isCalculationTargetRow(x)).ToArray();
            for (var i = 0; i < infos.Length; i++)
            {
                var info = infos[i];
                var res = rs.FirstOrDefault(x => CalculatorUtility.IsEqualSequence(info, x.RowNumber.Value));
                if (res != null)
                {
                    // Only a found result updates the wrapper; otherwise the wrapper keeps its
                    // earlier formula.
                    reflectToCalcInfo(info, res.CalculationResult.Value);
                }
                // Runs for every visited wrapper, with or without a result, so the detail always
                // mirrors the wrapper's current formula.
                refrectToStack(info);
            }
        }

        /// <summary>
        /// 算式の計算結果の変数を作る
        /// </summary>
        /// <param name="results">算式の計算結果</param>
        /// <param name="key">キー</param>
        IEnumerable<VariableEntity> CreateCalculationResultVariables(IEnumerable<CalculationResultEntity> results, string key)
        {
            // Used for rate results, where the result's row number stands for the row. Each raw
            // result text is registered under every type offset, so the same value appears once
            // per calculation type.
            var vars = new List<VariableEntity>();
            foreach (var priceTableCalculationType in CalculatorUtility.PriceTableCalculationTypes)
            {
                vars.AddRange(results.Select(x => new VariableEntity(new VariableElement($"[{key}.{x.RowNumber.Value + GetFormulaRowNumberOffset(priceTableCalculationType)}]"), new VariableValueElement(x.CalculationResult.Value))));
            }
            return vars.ToArray();
        }

        /// <summary>
        /// 算式の結果の変数を作る
        /// </summary>
        /// <param name="results">算式の計算結果</param>
        /// <param name="key">キー</param>
        /// <param name="getResultValue">変数にセットする値を取得するメソッド</param>
        IEnumerable<VariableEntity> CreateCalculationResultVariables(IEnumerable<PriceTableCalculationResult> results, string key, Func<PriceTableCalculationResult, string> getResultValue)
        {
            // getResultValue is called once per row, before the loop over types, so every type
            // offset gets the same value. For example, a rounded quantity of 12.5 on sequence 3
            // with width 10 becomes [Q.3] and, for a type of value 1, [Q.13], both 12.5.
            var vars = new List<VariableEntity>();
            var values = results.Select(x => (x.ConstitutionSequence, getResultValue(x))).ToArray();
            foreach (var priceTableCalculationType in CalculatorUtility.PriceTableCalculationTypes)
            {
                // Keys here use the row's sequence plus the type offset rather than a result row
                // number, so they line up with GetFormulaRowNumber.
                vars.AddRange(values.Select(x => new VariableEntity(new VariableElement($"[{key}.{(x.ConstitutionSequence + GetFormulaRowNumberOffset(priceTableCalculationType))}]"), new VariableValueElement(x.Item2))));
            }
            return vars.ToArray();
        }
        #endregion
    }
}
