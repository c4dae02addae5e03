/*
 * Collects error and warning statuses for the rows of a price table and then copies them onto the
 * row entities for display. A caller first calls InitAsHeader or InitAsDetails. Either one builds
 * ErrorEvaluations, with one PriceTableError per row keyed by sequence. The caller then runs any
 * of the Evaluate and Set methods, which only add statuses to those entries. Finally a Settle
 * method clears each entity's Status, refills it from the matching entry and sets HasError and
 * HasErrorOrWarning. Calling any evaluation before an Init method fails on the null
 * ErrorEvaluations list.
 */
using Privizo.Common.Calculator.Entities;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Utility;
using Privizo.Function.DaikaHyouSentaku.Model.Errors;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Properties;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Common.Utility;

namespace Privizo.Function.DaikaHyouSentaku.Model.Managers
{

    /// <summary>
    /// 代価表エラー管理クラス。
    /// </summary>
    public class PriceTableErrorManager
    {
        /// <summary>
        /// 代価表一括選択画面管理クラス。
        /// </summary>
        public PriceTableSelectionManager PriceTableSelectionManager { get; }

        /// <summary>
        /// ラウンド設定。
        /// </summary>
        RoundSettingEntity RoundSetting { get; }

        /// <summary>
        /// 代価表明細のエンティティリスト。
        /// </summary>
        public IEnumerable<BasePriceTableSelectionEntity> PriceTableDetails { get; private set; }

        /// <summary>
        /// 代価表エラー情報のリスト。
        /// </summary>
        public List<PriceTableError> ErrorEvaluations { get; private set; }



        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="priceTableSelectionManager">代価表一括選択画面管理クラス。</param>
        public PriceTableErrorManager(PriceTableSelectionManager priceTableSelectionManager)
        {
            // Throws for a null manager before the next line dereferences it, so the round-setting
            // lookup never runs on a null manager.
            PriceTableSelectionManager = priceTableSelectionManager ?? throw new ArgumentNullException();
            // The round setting is read once here and kept for the life of this object.
            // EvaluateOthersAsSystemUnitPrices later uses it to decide how each sundry expense row
            // is processed.
            RoundSetting = priceTableSelectionManager.CalculationManager.LatestRoundSetting ?? throw new ArgumentNullException();
        }

        /// <summary>
        /// 代価表ヘッダのエンティティで初期化。
        /// </summary>
        /// <param name="header">代価表ヘッダのエンティティ。</param>
        public void InitAsHeader(PriceTablePriceTableSelectionEntity header)
        {
            // Header mode works on exactly one entity. A null header would leave nothing for the
            // header-level checks to read.
            if (header == null)
                throw new ArgumentNullException();

            // Stores the header as the only element, so PriceTableDetails.Count() is 1.
            // EvaluateOthersAsHeader and SettleHeaderEvaluationResult test for that count.
            PriceTableDetails = new BasePriceTableSelectionEntity[] { header }.ToArray();
            // Rebuilt on every call, so statuses from an earlier Init or evaluation pass are
            // discarded.
            ErrorEvaluations = new List<PriceTableError>();

            // Only visible children contribute their statuses to the header. Hidden children are
            // filtered out here.
            var children = PriceTableSelectionManager.GetPriceTableChildren(header.StackId).Where(x => x.IsHidden.Value == false).ToArray();
            // A header without a constitution record is keyed as sequence 1. Otherwise it uses its
            // own ConstitutionSequence.
            var constitutionSequence = header.UnitPriceTableConstitution == null ? (short)1 : header.UnitPriceTableConstitution.ConstitutionSequence;
            // Starts from the statuses already set on the child rows. The header's single entry
            // therefore begins with every visible child's status, before any header check adds its
            // own.
            var status = new ObservableCollection<StatusEntity>();
            foreach (var child in children)
                status.AddRange(child.Status);

            // This is the only entry in header mode. Every ErrorEvaluations.First() call in the
            // header-level setters writes to it.
            ErrorEvaluations.Add(new PriceTableError(constitutionSequence, status));
        }

        /// <summary>
        /// 代価表明細のエンティティで初期化。
        /// </summary>
        /// <param name="details">代価表明細のエンティティリスト。</param>
        public void InitAsDetails(IEnumerable<BasePriceTableSelectionEntity> details)
        {
            // Details mode keeps the given sequence as is and enumerates it again in later
            // Evaluate and Settle calls.
            PriceTableDetails = details ?? throw new ArgumentNullException();
            // Rebuilt on every call, so a second InitAsDetails starts with no statuses.
            ErrorEvaluations = new List<PriceTableError>();


            // Makes one entry per detail, in the given order. With an empty sequence the list
            // stays empty, and the methods that call ErrorEvaluations.First() then throw.
            foreach (var detail in PriceTableDetails)
            {
                ErrorEvaluations.Add(CreatePriceTableErrorObject(detail));
            }

        }

        /// <summary>
        /// 代価表明細から代価表エラー情報リストのオブジェクトを生成する。
        /// </summary>
        /// <param name="detail">代価表明細。</param>
        /// <returns>代価表エラー情報。</returns>
        PriceTableError CreatePriceTableErrorObject(BasePriceTableSelectionEntity detail)
        {
            // The type checks run in order and the first match wins. The general
            // PriceTableSelectionEntity branch therefore comes last, after the more specific row
            // types.
            var priceTablePriceTable = detail as PriceTablePriceTableSelectionEntity;
            if (priceTablePriceTable != null)
            {
                // A price-table row uses its constitution sequence as the key and starts with a
                // copy of the row's current statuses.
                var constitutionSequence = priceTablePriceTable.UnitPriceTableConstitution.ConstitutionSequence;
                var status = new ObservableCollection<StatusEntity>(priceTablePriceTable.Status);
                return new PriceTableError(constitutionSequence, status);
            }
            if (detail is ConstructionPackageDetailStandardUnitPricePriceTableSelectionEntity)
            {
                // The standard unit price row of a construction package always uses sequence 0.
                // EvaluateOthersAsConstructionPackageDetails and
                // SettleConstructionPackageDetailEvaluationResults look it up by that number.
                return new PriceTableError(0);
            }

            var constructionPackageDetailRatePriceTableSelection = detail as ConstructionPackageDetailRatePriceTableSelectionEntity;
            if (constructionPackageDetailRatePriceTableSelection != null)
            {
                // Rate rows of a construction package are keyed by their rate item's DisplayOrder,
                // narrowed to short, and start with no statuses.
                var constitutionSequence = (short)constructionPackageDetailRatePriceTableSelection.ContitutionRateItem.DisplayOrder;
                return new PriceTableError(constitutionSequence);
            }
            var constructionPackageDetailRateUnitPrice = detail as ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity;
            if (constructionPackageDetailRateUnitPrice != null)
            {
                // Estimate-area rows are also keyed by DisplayOrder. The kind of EstimateArea
                // object decides whether they start with statuses.
                var constitutionSequence = (short)constructionPackageDetailRateUnitPrice.ContitutionRateItem.DisplayOrder;
                if (constructionPackageDetailRateUnitPrice.EstimateArea != null)
                {
                    // When the estimate area is itself a price-table row, its statuses are carried
                    // over. The package row then starts with the errors already found in the
                    // referenced table.
                    if (constructionPackageDetailRateUnitPrice.EstimateArea is PriceTablePriceTableSelectionEntity)
                    {
                        var status = new ObservableCollection<StatusEntity>(constructionPackageDetailRateUnitPrice.EstimateArea.Status);
                        return new PriceTableError(constitutionSequence, status);
                    }
                    var basicUnitPrice = constructionPackageDetailRateUnitPrice.EstimateArea as BasicUnitPricePriceTableSelectionEntity;
                    if (basicUnitPrice != null)
                    {
                        // When the estimate area is a basic unit price, its statuses and both
                        // flags are reset here, and the row gets an empty entry.
                        basicUnitPrice.Status.Clear();
                        basicUnitPrice.HasError.Value = false;
                        basicUnitPrice.HasErrorOrWarning.Value = false;
                    }
                }
                return new PriceTableError(constitutionSequence);
            }

            var priceTableSelection = detail as PriceTableSelectionEntity;
            if (priceTableSelection != null)
            {
                // Any other price-table selection gets an empty entry under its constitution
                // sequence.
                var constitutionSequence = priceTableSelection.UnitPriceTableConstitution.ConstitutionSequence;
                return new PriceTableError(constitutionSequence);
            }

            // A detail type that none of the branches recognise stops initialisation, rather than
            // leaving a row without an entry.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 計算式を評価する。
        /// </summary>
        /// <param name="formulas">代価表の計算式のリスト。</param>
        /// <param name="results">計算結果のリスト。</param>
        /// <param name="getEvaluateTargetRowNums">対象行を算出する関数。</param>
        /// <param name="errorCode">エラーコード。</param>
        void EvaluateCalculations(IEnumerable<FormulaEntity> formulas, IEnumerable<CalculationResultEntity> results, Func<PriceTableCalculationType, IEnumerable<int>> getEvaluateTargetRowNums, string errorCode)
        {
            // Only the rows the callback returns for the Primary calculation type are checked. For
            // example, targets {2, 5} with formulas on rows 1, 2 and 5 check only rows 2 and 5.
            var evaluateTargetRows = getEvaluateTargetRowNums(PriceTableCalculationType.Primary).ToArray();
            // Formulas and results are filtered by the same row set, so a result on a non-target
            // row cannot satisfy a target formula.
            var formulaArray = formulas.Where(x => evaluateTargetRows.Contains(x.RowNumber.Value)).ToArray();
            var resultArray = results.Where(x => evaluateTargetRows.Contains(x.RowNumber.Value)).ToArray();

            EvaluateCalculations(formulaArray, resultArray, errorCode);
        }

        /// <summary>
        /// 計算式を評価する。
        /// </summary>
        /// <param name="formulas">代価表の計算式のリスト。</param>
        /// <param name="results">計算結果のリスト。</param>
        /// <param name="errorCode">エラーコード。</param>
        void EvaluateCalculations(IEnumerable<FormulaEntity> formulas, IEnumerable<CalculationResultEntity> results, string errorCode)
        {
            // No formulas means nothing to check and no status is added.
            if (formulas == null || formulas.Count() == 0)
                return;
            // If formulas exist but no results do, every formula row is marked as an error with
            // the given code.
            if (results == null || results.Count() == 0)
            {
                // The formula's RowNumber is used directly as the constitution sequence. Each
                // formula row must therefore match an entry in ErrorEvaluations, or
                // GetPriceTableError throws.
                foreach (var formula in formulas)
                    GetPriceTableError((short)formula.RowNumber.Value).SetStatus(StatusType.EnumStatusType.Error, errorCode);
                return;
            }

            foreach (var formula in formulas)
            {
                // A formula passes only when a result exists on the same row, with HasError false
                // and a value other than "ERROR". For example, a formula on row 3 whose only
                // result has HasError true finds no match, so sequence 3 gets the error.
                var result = results.Where(x => x.RowNumber.Value == formula.RowNumber.Value && !x.HasError).FirstOrDefault();
                if (result == null || result.CalculationResult.Value == "ERROR")
                    GetPriceTableError((short)formula.RowNumber.Value).SetStatus(StatusType.EnumStatusType.Error, errorCode);
            }

        }

        /// <summary>
        /// 計算式を評価する。
        /// </summary>
        /// <param name="formulaTuples">代価表の計算式のリストのタプル。</param>
        /// <param name="results">計算結果のリスト。</param>
        /// <param name="errorCode">エラーコード。</param>
        void EvaluateCalculations(IEnumerable<(int, FormulaEntity)> formulaTuples, IEnumerable<CalculationResultEntity> results, string errorCode)
        {
            // Each tuple pairs the sequence to flag (Item1) with a formula whose RowNumber is
            // matched against the results.
            if (formulaTuples == null || formulaTuples.Count() == 0)
                return;
            if (results == null || results.Count() == 0)
            {
                // With no results, every distinct sequence is flagged once, however many formulas
                // it has.
                foreach (var formulaTuple in formulaTuples.GroupBy(x => x.Item1))
                    GetPriceTableError((short)formulaTuple.First().Item1).SetStatus(StatusType.EnumStatusType.Error, errorCode);
                return;
            }

            // Pairs each tuple with the first result on the formula's row. Unlike the plain
            // overload, a result counts as found here whatever its HasError value.
            var resultTuples = formulaTuples.Select(x => (x, results.FirstOrDefault(y => y.RowNumber.Value == x.Item2.RowNumber.Value)));

            // Grouping by sequence flags each sequence once. For example, tuples (4, A) and (4, B)
            // where only B's result is "ERROR" still give one status on sequence 4.
            foreach (var resultTuple in resultTuples.Where(x => x.Item2 == null || x.Item2.CalculationResult.Value == "ERROR").GroupBy(x => x.Item1.Item1))
                GetPriceTableError((short)resultTuple.First().Item1.Item1).SetStatus(StatusType.EnumStatusType.Error, errorCode);

        }


        /// <summary>
        /// 計算結果を評価する。
        /// </summary>
        /// <param name="results">計算結果。</param>
        /// <param name="errorCode">エラーコード。</param>
        /// <returns>エラーがなければtrue。</returns>
        bool EvaluateCalculations(IEnumerable<CalculationResultEntity> results, string errorCode)
        {
            // Fails when results is null, when any result has HasError, or when any result's value
            // is "ERROR". An empty sequence passes.
            if (results == null || results.Any(x => x.HasError || results.Any(a => a.CalculationResult.Value == "ERROR")))
            {
                // All failures of this kind go to the first entry, which is the header in header
                // mode or the first row in details mode.
                ErrorEvaluations.First().SetStatus(StatusType.EnumStatusType.Error, errorCode);
                // Returns false so the caller can tell that this check failed.
                return false;
            }
            return true;
        }

        /// <summary>
        /// 指定シーケンスの代価表エラー情報を返す。
        /// </summary>
        /// <param name="sequence">構成シーケンス。</param>
        /// <returns>代価表エラー情報。</returns>
        PriceTableError GetPriceTableError(short sequence)
        {
            // Picks the first entry with the sequence. An unknown sequence throws, so every row an
            // evaluation addresses must have been given an entry by the Init method.
            return ErrorEvaluations.Where(x => x.Sequence == sequence).FirstOrDefault() ?? throw new Exception();
        }


        /// <summary>
        /// 代価表単価品名が計算できない場合のエラー。
        /// </summary>
        public void SetNotCalculatedError()
        {
            // Marks the first entry, whatever the rows are.
            ErrorEvaluations.First().SetStatus(StatusType.EnumStatusType.Error, "SP03001");
        }

        /// <summary>
        /// 代価表単価明細が計算できない場合のエラー。
        /// </summary>
        /// <param name="detail">代価表詳細エンティティ。</param>
        public void SetNotCalculatedError(PriceTableSelectionEntity detail)
        {
            // Marks only the given row, found by its constitution sequence.
            GetPriceTableError(detail.UnitPriceTableConstitution.ConstitutionSequence).SetStatus(StatusType.EnumStatusType.Error, ErrorMessageResource.SP03001);
        }

        /// <summary>
        /// 代価表構成パッケージ歩掛表が存在しない場合のエラー。
        /// </summary>
        public void SetNoConstructionPackageRateTableError()
        {
            // Marks the first entry.
            ErrorEvaluations.First().SetStatus(StatusType.EnumStatusType.Error, "SP03003");
        }

        /// <summary>
        /// 非表示行のエラー情報を評価する。
        /// </summary>
        /// <param name="formulas">計算式リスト。</param>
        /// <param name="results">計算結果。</param>
        public void EvaluateIsHiddenCalculations(IEnumerable<FormulaEntity> formulas, IEnumerable<CalculationResultEntity> results)
        {
            // The public Evaluate methods that take formulas and results each pass one fixed code
            // to the shared formula check. They differ only in which code ends up on the failing
            // rows.
            EvaluateCalculations(formulas, results, "C00002");
        }

        /// <summary>
        /// 名称のエラー情報を評価する。
        /// </summary>
        /// <param name="formulas">計算式リスト。</param>
        /// <param name="results">計算結果。</param>
        public void EvaluateConstitutionNameCalculations(IEnumerable<FormulaEntity> formulas, IEnumerable<CalculationResultEntity> results)
        {
            // Missing or failed name formula results are recorded under this code.
            EvaluateCalculations(formulas, results, "C00003");
        }

        /// <summary>
        /// 規格名称のエラー情報を評価する。
        /// </summary>
        /// <param name="formulas">計算式リスト。</param>
        /// <param name="results">計算結果。</param>
        public void EvaluateConstitutionStandardNameCalculations(IEnumerable<FormulaEntity> formulas, IEnumerable<CalculationResultEntity> results)
        {
            // Same check as above, for standard-name formulas.
            EvaluateCalculations(formulas, results, "C00004");
        }

        /// <summary>
        /// 単位のエラー情報を評価する。
        /// </summary>
        /// <param name="formulas">計算式リスト。</param>
        /// <param name="results">計算結果。</param>
        public void EvaluateUnitCalculations(IEnumerable<FormulaEntity> formulas, IEnumerable<CalculationResultEntity> results)
        {
            // Same check, for unit formulas.
            EvaluateCalculations(formulas, results, "C00005");
        }

        /// <summary>
        /// 歩掛端数処理のエラー情報を評価する。
        /// </summary>
        /// <param name="formulas">計算式リスト。</param>
        /// <param name="results">計算結果。</param>
        public void EvaluateRateRoundFormulaCalculations(IEnumerable<FormulaEntity> formulas, IEnumerable<CalculationResultEntity> results)
        {
            // Same check, for the rounding formulas of the rate.
            EvaluateCalculations(formulas, results, "C00032");
        }

        /// <summary>
        /// 歩掛のエラー情報を評価する。
        /// </summary>
        /// <param name="formulas">計算式リスト。</param>
        /// <param name="results">計算結果。</param>
        public void EvaluateRateCalculations(IEnumerable<FormulaEntity> formulas, IEnumerable<CalculationResultEntity> results)
        {
            // Same check, for rate formulas.
            EvaluateCalculations(formulas, results, "C00006");
        }

        /// <summary>
        /// 数量の端数処理のエラー情報を評価する。
        /// </summary>
        /// <param name="formulas">計算式リスト。</param>
        /// <param name="results">計算結果。</param>
        public void EvaluateQuantityRoundFormulaCalculations(IEnumerable<FormulaEntity> formulas, IEnumerable<CalculationResultEntity> results)
        {
            // Same check, for the rounding formulas of quantity.
            EvaluateCalculations(formulas, results, "C00033");
        }

        /// <summary>
        /// 数量のエラー情報を評価する。
        /// </summary>
        /// <param name="formulas">計算式リスト。</param>
        /// <param name="results">計算結果。</param>
        /// <param name="getEvaluateTargetRowNums">対象行を算出する関数。</param>
        public void EvaluateQuantityCalculations(IEnumerable<FormulaEntity> formulas, IEnumerable<CalculationResultEntity> results, Func<PriceTableCalculationType, IEnumerable<int>> getEvaluateTargetRowNums)
        {
            // Quantity is checked only on the Primary target rows that the callback returns.
            EvaluateCalculations(formulas, results, getEvaluateTargetRowNums, "C00007");
        }


        /// <summary>
        /// 単価の端数処理のエラー情報を評価する。
        /// </summary>
        /// <param name="formulas">計算式リスト。</param>
        /// <param name="results">計算結果。</param>
        public void EvaluateUnitPriceRoundFormulaCalculations(IEnumerable<FormulaEntity> formulas, IEnumerable<CalculationResultEntity> results)
        {
            // Same check as the other rounding formulas, here for unit price.
            EvaluateCalculations(formulas, results, "C00034");
        }

        /// <summary>
        /// 単価のエラー情報を評価する。
        /// </summary>
        /// <param name="formulas">計算式リスト。</param>
        /// <param name="results">計算結果。</param>
        /// <param name="getEvaluateTargetRowNums">対象行を算出する関数。</param>
        public void EvaluateUnitPriceCalculations(IEnumerable<FormulaEntity> formulas, IEnumerable<CalculationResultEntity> results, Func<PriceTableCalculationType, IEnumerable<int>> getEvaluateTargetRowNums)
        {
            // Unit price is checked only on the Primary target rows that the callback returns.
            EvaluateCalculations(formulas, results, getEvaluateTargetRowNums, "C00008");
        }

        /// <summary>
        /// 価格の端数処理のエラー情報を評価する。
        /// </summary>
        /// <param name="formulas">計算式リスト。</param>
        /// <param name="results">計算結果。</param>
        public void EvaluatePriceRoundFormulaCalculations(IEnumerable<FormulaEntity> formulas, IEnumerable<CalculationResultEntity> results)
        {
            // Same check, for the rounding formulas of price.
            EvaluateCalculations(formulas, results, "C00036");
        }

        /// <summary>
        /// 価格のエラー情報を評価する。
        /// </summary>
        /// <param name="formulas">計算式リスト。</param>
        /// <param name="results">計算結果。</param>
        /// <param name="getEvaluateTargetRowNums">対象行を算出する関数。</param>
        public void EvaluatePriceCalculations(IEnumerable<FormulaEntity> formulas, IEnumerable<CalculationResultEntity> results, Func<PriceTableCalculationType, IEnumerable<int>> getEvaluateTargetRowNums)
        {
            // Price is checked only on the Primary target rows that the callback returns.
            EvaluateCalculations(formulas, results, getEvaluateTargetRowNums, "C00009");
        }

        /// <summary>
        /// 経費率 直接工事費以外（無償貸機械損料選択）のエラー情報を評価する。
        /// </summary>
        /// <param name="formulas">計算式リスト。</param>
        /// <param name="results">計算結果。</param>
        public void EvaluateFreeLoanMachineLossSelectionCalculations(IEnumerable<FormulaEntity> formulas, IEnumerable<CalculationResultEntity> results)
        {
            // Same check, for the free-loan machine loss selection formulas.
            EvaluateCalculations(formulas, results, "C00023");
        }


        /// <summary>
        /// 経費率 直接工事費以外（無償貸機械損料）の単価の端数処理のエラー情報を評価する。
        /// </summary>
        /// <param name="formulas">計算式リスト。</param>
        /// <param name="results">計算結果。</param>
        public void EvaluateFreeLoanMachineLossUnitPriceRoundFormulaCalculations(IEnumerable<FormulaEntity> formulas, IEnumerable<CalculationResultEntity> results)
        {
            // Same check, for the free-loan machine loss unit-price rounding formulas.
            EvaluateCalculations(formulas, results, "C00035");
        }

        /// <summary>
        /// 経費率 直接工事費以外（無償貸機械損料）の単価のエラー情報を評価する。
        /// </summary>
        /// <param name="formulas">計算式リスト。</param>
        /// <param name="results">計算結果。</param>
        public void EvaluateFreeLoanMachineLossUnitPriceCalculations(IEnumerable<FormulaEntity> formulas, IEnumerable<CalculationResultEntity> results)
        {
            // Same check, for the free-loan machine loss unit-price formulas.
            EvaluateCalculations(formulas, results, "C00024");
        }

        /// <summary>
        /// 経費率 支給品対象（支給品選択）のエラー情報を評価する。
        /// </summary>
        /// <param name="formulaTuples">計算式リストのタプル。</param>
        /// <param name="results">計算結果。</param>
        public void EvaluateSuppliedGoodsSelectionCalculations(IEnumerable<(int, FormulaEntity)> formulaTuples, IEnumerable<CalculationResultEntity> results)
        {
            // Uses the tuple overload, so the sequences to flag come from the caller rather than
            // from the formula rows.
            EvaluateCalculations(formulaTuples, results, "C00025");
        }

        /// <summary>
        /// 価格のエラー情報を評価する。
        /// </summary>
        /// <param name="price">価格。</param>
        public void EvaluateTotalPriceCalculation(PriceElement price)
        {
            // A missing price object or an empty price text marks the first entry.
            if (price == null || string.IsNullOrEmpty(price.Value))
                ErrorEvaluations.First().SetStatus(StatusType.EnumStatusType.Error, "C00010");
        }

        /// <summary>
        /// 調査数量のエラー情報を評価する。
        /// </summary>
        /// <param name="result">計算結果。</param>
        public void EvaluateSurveyQuantityCalculation(CalculationResultEntity result)
        {
            // A missing or failed result gets C00011 and the zero check is skipped, so a row never
            // gets both codes from this method.
            if (result == null || result.HasError)
            {
                ErrorEvaluations.First().SetStatus(StatusType.EnumStatusType.Error, "C00011");
                return;
            }
            // Only the exact text "0" counts as zero here. A value written differently is not
            // caught by this string compare.
            if (result.CalculationResult.Value == "0")
            {
                ErrorEvaluations.First().SetStatus(StatusType.EnumStatusType.Error, "C00022");
            }
        }

        /// <summary>
        /// 調査単価の端数処理のエラー情報を評価する。
        /// </summary>
        /// <param name="result">計算結果。</param>
        public void EvaluateSurveyUnitPriceRoundFormulaCalculation(CalculationResultEntity result)
        {
            // Marks the first entry when the rounding result is missing or failed.
            if (result == null || result.HasError)
                ErrorEvaluations.First().SetStatus(StatusType.EnumStatusType.Error, "C00037");
        }

        /// <summary>
        /// 調査単価のエラー情報を評価する。
        /// </summary>
        /// <param name="result">計算結果。</param>
        public void EvaluateSurveyUnitPriceCalculation(CalculationResultEntity result)
        {
            // Marks the first entry when the survey unit-price result is missing or failed.
            if (result == null || result.HasError)
                ErrorEvaluations.First().SetStatus(StatusType.EnumStatusType.Error, "C00012");
        }

        /// <summary>
        /// 経費率 直接工事費以外（計算方法が２重計算解消の経費）のエラー情報を評価する。
        /// </summary>
        /// <param name="detail">代価表明細情報</param>
        public void SetSundryExpenseMultiRoundingRowsError(PriceTableSelectionEntity detail)
        {
            // The setters from here to the rate-detail one mark the given row by its constitution
            // sequence. The caller decides when the condition holds.
            GetPriceTableError(detail.UnitPriceTableConstitution.ConstitutionSequence).SetStatus(StatusType.EnumStatusType.Error, "C00013");
        }

        /// <summary>
        /// 経費率 直接工事費以外（経費）の循環計算のエラー情報を評価する。
        /// </summary>
        /// <param name="detail">代価表明細情報</param>
        public void SetSundryExpenseCirculateCalculationError(PriceTableSelectionEntity detail)
        {
            // Marks the given row for a circular calculation.
            GetPriceTableError(detail.UnitPriceTableConstitution.ConstitutionSequence).SetStatus(StatusType.EnumStatusType.Error, "C00014");
        }

        /// <summary>
        /// 経費率 直接工事費以外（経費）の計算エラーのエラー情報を評価する。
        /// </summary>
        /// <param name="detail">代価表明細情報</param>
        public void SetSundryExpenseCalculationError(PriceTableSelectionEntity detail)
        {
            // Marks the given row for a calculation error.
            GetPriceTableError(detail.UnitPriceTableConstitution.ConstitutionSequence).SetStatus(StatusType.EnumStatusType.Error, "C00015");
        }


        /// <summary>
        /// 歩掛明細情報欄（計算方法が２重計算解消の計算）のエラー情報を評価する。
        /// </summary>
        /// <param name="detail">代価表明細情報</param>
        public void SetRateDetailCalculationError(PriceTableSelectionEntity detail)
        {
            // Marks the given row for a rate-detail calculation error.
            GetPriceTableError(detail.UnitPriceTableConstitution.ConstitutionSequence).SetStatus(StatusType.EnumStatusType.Error, "C00031");
        }

        /// <summary>
        /// 標準単価のエラー情報を評価する。
        /// </summary>
        /// <param name="formulas">計算式リスト。</param>
        /// <param name="results">計算結果。</param>
        public void EvaluateStandardUnitPriceCalculations(IEnumerable<FormulaEntity> formulas, IEnumerable<CalculationResultEntity> results)
        {
            // Same formula check, for standard unit-price formulas.
            EvaluateCalculations(formulas, results, "C00016");
        }

        /// <summary>
        /// 施工単価のエラー情報を評価する。
        /// </summary>
        /// <param name="formulas">計算式リスト。</param>
        /// <param name="results">計算結果。</param>
        /// <param name="getEvaluateTargetRowNums">対象行を算出する関数。</param>
        public void EvaluateEstimateUnitPriceCalculations(IEnumerable<FormulaEntity> formulas, IEnumerable<CalculationResultEntity> results, Func<PriceTableCalculationType, IEnumerable<int>> getEvaluateTargetRowNums)
        {
            // Estimate unit price is checked only on the Primary target rows that the callback
            // returns.
            EvaluateCalculations(formulas, results, getEvaluateTargetRowNums, "C00017");
        }

        /// <summary>
        /// 経費率 直接工事費以外（無償貸機械損料選択）のエラー情報を評価する。
        /// </summary>
        /// <param name="formulaTuples">計算式リストのタプル。</param>
        /// <param name="results">計算結果。</param>
        public void EvaluateFreeLoanMachineSelectionCalculations(IEnumerable<(int, FormulaEntity)> formulaTuples, IEnumerable<CalculationResultEntity> results)
        {
            // Uses the tuple overload with its own code for the free-loan machine selection.
            EvaluateCalculations(formulaTuples, results, "C00026");
        }

        /// <summary>
        /// 経費率 支給品対象（支給品）のエラー情報を評価する。
        /// </summary>
        /// <param name="results">計算結果。</param>
        /// <returns>エラーがなければtrue。</returns>
        public bool EvaluateSuppliedGoodsCalculations(IEnumerable<CalculationResultEntity> results)
        {
            // Returns the outcome of the shared results check, so the caller can stop on false.
            return EvaluateCalculations(results, "C00027");
        }

        /// <summary>
        /// 経費率 支給品対象を含む（支給品）のエラー情報を評価する。
        /// </summary>
        /// <param name="results">計算結果。</param>
        /// <returns>エラーがなければtrue。</returns>
        public bool EvaluateSuppliedGoodsForExpenseCalculations(IEnumerable<CalculationResultEntity> results)
        {
            // Same results check with a different code, for the expense case.
            return EvaluateCalculations(results, "C00028");
        }

        /// <summary>
        /// 支給品の価格のエラー情報を評価する。
        /// </summary>
        /// <param name="result">計算結果。</param>
        /// <returns>エラーがなければtrue。</returns>
        public bool EvaluateSuppliedGoodsCalculation(CalculationResultEntity result)
        {
            // A single supplied-goods result fails when it is missing, has HasError, or holds
            // "ERROR". It uses the same code as the collection check.
            if (result == null || result.HasError || result.CalculationResult.Value == "ERROR")
            {
                // Marks the first entry, like the collection version.
                ErrorEvaluations.First().SetStatus(StatusType.EnumStatusType.Error, "C00027");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 経費率 直接工事費以外（計算方法が２重計算解消の経費）の無償貸機械損料のエラー情報を評価する。
        /// </summary>
        /// <param name="results">計算結果。</param>
        /// <returns>エラーがなければtrue。</returns>
        public bool EvaluateFreeLoanMachineCalculation(IEnumerable<CalculationResultEntity> results)
        {
            // Returns the results check outcome for free-loan machine results.
            return EvaluateCalculations(results, "C00029");
        }

        /// <summary>
        /// 代価表構成パッケージ歩掛表 単価のエラー情報を評価する。
        /// </summary>
        /// <param name="results">計算結果。</param>
        public void EvaluateConstructionPackageUnitPriceCalculation(IEnumerable<CalculationResultEntity> results)
        {
            // Runs the same results check but ignores its return value, so only the status is
            // recorded.
            EvaluateCalculations(results, "C00018");
        }


        /// <summary>
        /// 代価表明細エンティティがない場合のエラー情報を評価する。
        /// </summary>
        public void SetNoPriceTableDetailsError()
        {
            // Marks the first entry.
            ErrorEvaluations.First().SetStatus(StatusType.EnumStatusType.Error, "C00021");
        }

        /// <summary>
        /// ヘッダのみ（明細なし）のエラー情報を評価する。
        /// </summary>
        public void EvaluateOthersAsHeader()
        {
            // Header checks apply only in header mode, meaning one entry. With zero entries the
            // First() call below throws.
            if (PriceTableDetails.Count() > 1)
                return;

            var header = PriceTableDetails.First() as PriceTablePriceTableSelectionEntity;
            // A single entry that is not a price-table header gets no header checks.
            if (header == null)
                return;

            // 名称未入力
            if (string.IsNullOrEmpty(header.Name.Value))
            {
                // A blank header name is only a warning here, while the same code is an error on
                // detail rows.
                ErrorEvaluations.First().SetStatus(StatusType.EnumStatusType.Warning, "C00019");
            }

            // 明細なし
            var children = PriceTableSelectionManager.GetPriceTableChildren(header.StackId);
            // Counts every child, hidden ones included, unlike the status gathering in
            // InitAsHeader.
            if (children.Count() == 0)
            {
                ErrorEvaluations.First().SetStatus(StatusType.EnumStatusType.Warning, "C00020");
            }

            // 調査単価が0
            decimal value;
            // The zero check and the blank check are separate. Text that does not parse, such as
            // "abc", gets neither warning.
            if (Decimal.TryParse(header.SurveyUnitPrice.Value, out value))
            {
                if (value == 0)
                {
                    // Adds a warning when the survey unit price parses to zero.
                    ErrorEvaluations.First().SetStatus(StatusType.EnumStatusType.Warning, "C01008");
                }
            }

            // 調査単価が未入力
            if (string.IsNullOrEmpty(header.SurveyUnitPrice.Value))
            {
                // Adds a warning when the survey unit price is blank.
                ErrorEvaluations.First().SetStatus(StatusType.EnumStatusType.Warning, "C01009");
            }

            // 単位が入力なし
            if (string.IsNullOrEmpty(header.Unit.Value))
            {
                // Adds a warning when the unit is blank.
                ErrorEvaluations.First().SetStatus(StatusType.EnumStatusType.Warning, "C01012");
            }
        }

        /// <summary>
        /// 諸経費以外（明細）のエラー情報を評価する。
        /// </summary>
        public void EvaluateOthersAsDetailsOmittingSystemUnitPrice()
        {
            // Goes through the price-table selections that are not system unit prices. ToArray
            // takes a fixed list before any statuses are added.
            foreach (var detail in PriceTableUtility.ToPriceTableSelections(PriceTableDetails).Where(x => !CalculatorUtility.IsSystemUnitPrice(x)).ToArray())
            {
                // Hidden rows are skipped entirely, so they never get these statuses.
                if (!detail.IsHidden.Value)
                {

                    // 種別が指定されていない場合
                    if (detail.UnitPriceTableConstitution.ReferenceType == UnitPriceTableReferenceType.None && !detail.IsHidden.Value)
                    {
                        // A row with no reference type is an error and not only a warning.
                        GetPriceTableError(detail.UnitPriceTableConstitution.ConstitutionSequence).
                            SetStatus(StatusType.EnumStatusType.Error, "SP03002");
                    }

                    // 名称欄が入力なしの場合
                    if (string.IsNullOrEmpty(detail.Name.Value))
                    {
                        // On detail rows a blank name is an error.
                        GetPriceTableError(detail.UnitPriceTableConstitution.ConstitutionSequence).
                            SetStatus(StatusType.EnumStatusType.Error, "C00019");
                    }

                    // 歩掛が0のときの警告
                    decimal value;
                    // Each numeric field gets two independent checks: parsed zero, and blank. For
                    // example, SourceQuantity "0" gives C01002, "" gives C01003, and unparsable
                    // text gives neither.
                    if (Decimal.TryParse(detail.SourceQuantity.Value, out value))
                    {
                        if (value == 0)
                        {
                            GetPriceTableError(detail.UnitPriceTableConstitution.ConstitutionSequence).
                                SetStatus(StatusType.EnumStatusType.Warning, "C01002");
                        }
                    }

                    // 歩掛が未入力
                    if (string.IsNullOrEmpty(detail.SourceQuantity.Value))
                    {
                        GetPriceTableError(detail.UnitPriceTableConstitution.ConstitutionSequence).
                            SetStatus(StatusType.EnumStatusType.Warning, "C01003");
                    }

                    // 単価が0
                    decimal value2;
                    // Same zero and blank pair as above, for the unit price.
                    if (Decimal.TryParse(detail.UnitPrice.Value, out value2))
                    {
                        if (value2 == 0)
                        {
                            GetPriceTableError(detail.UnitPriceTableConstitution.ConstitutionSequence).
                                SetStatus(StatusType.EnumStatusType.Warning, "C01004");
                        }
                    }

                    // 単価が未入力
                    if (string.IsNullOrEmpty(detail.UnitPrice.Value))
                    {
                        GetPriceTableError(detail.UnitPriceTableConstitution.ConstitutionSequence).
                            SetStatus(StatusType.EnumStatusType.Warning, "C01005");
                    }

                    // 価格が0
                    decimal value3;
                    // Same zero and blank pair, for the price.
                    if (Decimal.TryParse(detail.Price.Value, out value3))
                    {
                        if (value3 == 0)
                        {
                            GetPriceTableError(detail.UnitPriceTableConstitution.ConstitutionSequence).
                                SetStatus(StatusType.EnumStatusType.Warning, "C01006");
                        }
                    }

                    // 価格が未入力
                    if (string.IsNullOrEmpty(detail.Price.Value))
                    {
                        GetPriceTableError(detail.UnitPriceTableConstitution.ConstitutionSequence).
                            SetStatus(StatusType.EnumStatusType.Warning, "C01007");
                    }

                    // 単位が入力なし
                    if (string.IsNullOrEmpty(detail.Unit.Value))
                    {
                        // A blank unit is a warning, the same as on the header.
                        GetPriceTableError(detail.UnitPriceTableConstitution.ConstitutionSequence).
                            SetStatus(StatusType.EnumStatusType.Warning, "C01012");
                    }
                }
            }
        }

        /// <summary>
        /// 諸経費明細のエラー情報を評価する。
        /// </summary>
        public void EvaluateOthersAsSystemUnitPrices()
        {
            // Goes through only the system unit price rows, the opposite of the filter in the
            // previous method.
            foreach (var detail in PriceTableUtility.ToPriceTableSelections(PriceTableDetails).Where(x => CalculatorUtility.IsSystemUnitPrice(x)).ToArray())
            {
                // Hidden rows are skipped.
                if (!detail.IsHidden.Value)
                {
                    // 種別が指定されていない場合
                    if (detail.UnitPriceTableConstitution.ReferenceType == UnitPriceTableReferenceType.None && !detail.IsHidden.Value)
                    {
                        // A row with no reference type is an error here too.
                        GetPriceTableError(detail.UnitPriceTableConstitution.ConstitutionSequence).
                            SetStatus(StatusType.EnumStatusType.Error, "SP03002");
                    }

                    // 名称欄が入力なしの場合
                    if (string.IsNullOrEmpty(detail.Name.Value))
                    {
                        // A blank name on a system unit price row is an error.
                        GetPriceTableError(detail.UnitPriceTableConstitution.ConstitutionSequence).
                            SetStatus(StatusType.EnumStatusType.Error, "C00019");
                    }

                    // 単位が入力なし
                    if (string.IsNullOrEmpty(detail.Unit.Value))
                    {
                        // A blank unit is a warning.
                        GetPriceTableError(detail.UnitPriceTableConstitution.ConstitutionSequence).
                            SetStatus(StatusType.EnumStatusType.Warning, "C01012");
                    }

                    // Only rows that carry a rate get the rate checks below.
                    var systemUnitPriceCalculate = detail as SystemUnitPriceCalculateSelectionEntity;
                    if (systemUnitPriceCalculate != null)
                    {
                        // Rows that are not sundry expenses are treated as Rate, so their rate is
                        // always checked.
                        var sundryExpenseProcessType = SundryExpenseProcessType.Rate;
                        var sundryExpense = systemUnitPriceCalculate as SundryExpensePriceTableSelectionEntity;
                        // For a sundry expense, the stored process type is resolved through the
                        // round setting captured in the constructor.
                        if (sundryExpense != null) 
                            sundryExpenseProcessType = RoundSetting.Other.GetApplySundryExpenseProcessType(sundryExpense.SundryExpenseProcessType.Value);

                        // 経費かつ計算対象
                        if (sundryExpenseProcessType == SundryExpenseProcessType.Rate
                            || sundryExpenseProcessType == SundryExpenseProcessType.RateRound)
                        {
                            // 率が0
                            if (systemUnitPriceCalculate.Rate != null && TrimZero(systemUnitPriceCalculate.Rate.Value) == "0")
                            {
                                // Adds a warning when the rate is zero in any written form.
                                // TrimZero turns "0.00" into "0", so it matches the compare.
                                GetPriceTableError(detail.UnitPriceTableConstitution.ConstitutionSequence).
                                    SetStatus(StatusType.EnumStatusType.Warning, "C01013");
                            }

                            // 率が未入力
                            if (systemUnitPriceCalculate.Rate == null || string.IsNullOrEmpty(systemUnitPriceCalculate.Rate.Value))
                            {
                                // A missing rate object or blank rate text is a warning.
                                GetPriceTableError(detail.UnitPriceTableConstitution.ConstitutionSequence).
                                    SetStatus(StatusType.EnumStatusType.Warning, "C01014");
                            }
                        }
                    }

                }
            }
        }

        static string TrimZero(string value)
        {
            // Text that does not parse comes back unchanged, so it never equals "0" unless it
            // already was "0".
            if (!Privizo.Common.Utility.Utility.TryParseRoundDecimal(value, out var dValue))
                return value;
            // Formats with up to fourteen decimals and no trailing zeros. For example, 0.000
            // becomes "0" and 1.50 becomes "1.5".
            return dValue.ToString("0." + new string('#', 14));
        }

        /// <summary>
        /// 代価表構成パッケージ歩掛表のヘッダにおけるエラー情報を評価する。
        /// </summary>
        public void EvaluateOthersAsConstructionPackageHeader()
        {
            // A construction package header gets the same checks as a price-table header.
            EvaluateOthersAsHeader();
        }

        /// <summary>
        /// 代価表構成パッケージ歩掛表の明細におけるエラー情報を評価する。
        /// </summary>
        public void EvaluateOthersAsConstructionPackageDetails()
        {
            // The standard unit price row, if present, is checked under the fixed sequence 0 given
            // to it during initialisation.
            var details = PriceTableUtility.ToConstructionPackageDetailStandardUnitPrice(PriceTableDetails);
            if (details != null)
            {
                // A blank value skips the zero test, and the blank check below covers it.
                if (!string.IsNullOrEmpty(details.StandardUnitPrice.Value))
                {
                    // 標準単価が0
                    decimal value;
                    if (Decimal.TryParse(details.StandardUnitPrice.Value, out value))
                    {
                        if (value == 0)
                        {
                            // Adds a warning when the standard unit price parses to zero.
                            GetPriceTableError(0).SetStatus(StatusType.EnumStatusType.Warning, "C01008");
                        }
                    }
                }

                // 標準単価が未入力
                if (string.IsNullOrEmpty(details.StandardUnitPrice.Value))
                {
                    // Adds a warning when the standard unit price is blank.
                    GetPriceTableError(0).SetStatus(StatusType.EnumStatusType.Warning, "C01009");
                }
            }

            foreach (var detail in PriceTableUtility.ToConstructionPackageDetailEstimateAreaUnitPrices(PriceTableDetails))
            {
                // The standard-area checks run only when the rate item has a standard-area
                // reference formula.
                if (!string.IsNullOrEmpty(detail.ContitutionRateItem.StandardAreaReferenceCodeFormula))
                {
                    // 標準単価が0
                    decimal value;
                    // With no StandardArea, the null-conditional gives null and TryParse fails, so
                    // no zero warning is added. The blank check below still fires.
                    if (Decimal.TryParse(detail.StandardArea?.StandardUnitPrice.Value, out value))
                    {
                        if (value == 0)
                        {
                            // Rows are addressed by DisplayOrder, the same key used when their
                            // entries were created.
                            GetPriceTableError((short)detail.ContitutionRateItem.DisplayOrder).SetStatus(StatusType.EnumStatusType.Warning, "C01008");
                        }
                    }

                    // 標準単価が未入力
                    if (!string.IsNullOrEmpty(detail.ContitutionRateItem.StandardAreaReferenceCodeFormula))
                    {
                        // A missing StandardArea counts as blank and gets the
                        // missing-standard-price warning.
                        if (string.IsNullOrEmpty(detail.StandardArea?.StandardUnitPrice.Value))
                            GetPriceTableError((short)detail.ContitutionRateItem.DisplayOrder).SetStatus(StatusType.EnumStatusType.Warning, "C01009");
                    }
                }

                // The estimate-area checks run only when an estimate-area reference formula is
                // set.
                if (!string.IsNullOrEmpty(detail.ContitutionRateItem.EstimateAreaReferenceCodeFormula))
                {
                    // 施工単価が0
                    decimal value;
                    // A null EstimateArea gives null here, so it gets only the blank warning below
                    // and not the zero warning.
                    if (Decimal.TryParse(detail.EstimateArea?.UnitPrice.Value, out value))
                    {
                        if (value == 0)
                        {
                            // Adds a warning when the estimate-area unit price parses to zero.
                            GetPriceTableError((short)detail.ContitutionRateItem.DisplayOrder).SetStatus(StatusType.EnumStatusType.Warning, "C01010");
                        }
                    }

                    // 施工単価が未入力
                    if (!string.IsNullOrEmpty(detail.ContitutionRateItem.EstimateAreaReferenceCodeFormula))
                    {
                        // A missing EstimateArea or a blank unit price gets this warning.
                        if (string.IsNullOrEmpty(detail.EstimateArea?.UnitPrice.Value))
                            GetPriceTableError((short)detail.ContitutionRateItem.DisplayOrder).SetStatus(StatusType.EnumStatusType.Warning, "C01011");
                    }
                }

            }
        }

        /// <summary>
        /// 代価表ヘッダのエラー情報を整備する。
        /// </summary>
        public void SettleHeaderEvaluationResult()
        {
            // Settles only in header mode, the same single-entry test as EvaluateOthersAsHeader.
            if (PriceTableDetails.Count() > 1)
                return;

            // Copies the header's single entry onto the header entity.
            if (PriceTableDetails.First() is PriceTablePriceTableSelectionEntity)
                SettleEvaluation(PriceTableDetails.First(), ErrorEvaluations.First());
        }

        /// <summary>
        /// 明細詳細のエラー情報を整備する。
        /// </summary>
        public void SettleDetailEvaluationResultsOmittingSystemUnitPrices()
        {
            // Settles the same non-system rows that EvaluateOthersAsDetailsOmittingSystemUnitPrice
            // checks.
            var details = PriceTableUtility.ToPriceTableSelections(PriceTableDetails).Where(x => !CalculatorUtility.IsSystemUnitPrice(x)).ToArray();
            // Each row finds its entry by constitution sequence. A row without one throws.
            SettleEvaluations(details);
        }

        /// <summary>
        /// 諸経費明細詳細のエラー情報を整備する。
        /// </summary>
        public void SettleSystemUnitPriceEvaluateResults()
        {
            // Settles the system unit price rows, mirroring EvaluateOthersAsSystemUnitPrices.
            var details = PriceTableUtility.ToPriceTableSelections(PriceTableDetails).Where(x => CalculatorUtility.IsSystemUnitPrice(x)).ToArray();
            SettleEvaluations(details);
        }

        /// <summary>
        /// 代価表構成パッケージ歩掛表明細詳細のエラー情報を整備する。
        /// </summary>
        public void SettleConstructionPackageDetailEvaluationResults()
        {
            // Each package row is matched to its entry by the same key CreatePriceTableErrorObject
            // used. Rows of any other type are left unchanged.
            foreach (var detail in PriceTableDetails)
            {
                if (detail is ConstructionPackageDetailStandardUnitPricePriceTableSelectionEntity)
                {
                    // The standard unit price row always uses sequence 0.
                    var evaluation = GetPriceTableError(0);
                    SettleEvaluation(detail, evaluation);
                    continue;
                }

                if (detail is ConstructionPackageDetailRatePriceTableSelectionEntity constructionPackageDetailRate)
                {
                    // A rate row uses its DisplayOrder.
                    var evaluation = GetPriceTableError((short)constructionPackageDetailRate.ContitutionRateItem.DisplayOrder);
                    SettleEvaluation(detail, evaluation);
                    continue;
                }
                if (detail is ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity constructionPackageDetailUnitPrice)
                {
                    // An estimate-area row uses its DisplayOrder as well.
                    var evaluation = GetPriceTableError((short)constructionPackageDetailUnitPrice.ContitutionRateItem.DisplayOrder);
                    SettleEvaluation(detail, evaluation);
                    // After the row is settled, its StandardArea loses its statuses and HasError.
                    // HasErrorOrWarning is reset here as well.
                    if(constructionPackageDetailUnitPrice.StandardArea != null)
                    {
                        // 歩掛項目のエラーはクリアする
                        constructionPackageDetailUnitPrice.StandardArea.Status.Clear();
                        constructionPackageDetailUnitPrice.StandardArea.HasError.Value = false;
                        constructionPackageDetailUnitPrice.StandardArea.HasErrorOrWarning.Value = false;
                    }
                    continue;
                }
            }
        }

        /// <summary>
        /// エラーを整備する。
        /// </summary>
        /// <param name="details">詳細情報。</param>
        void SettleEvaluations(IEnumerable<PriceTableSelectionEntity> details)
        {
            foreach (var detail in details)
            {
                // A row whose sequence has no entry makes GetPriceTableError throw.
                var evaluation = GetPriceTableError(detail.UnitPriceTableConstitution.ConstitutionSequence);
                SettleEvaluation(detail, evaluation);
            }
        }

        /// <summary>
        /// エラーを整備する。
        /// </summary>
        /// <param name="detail">詳細情報。</param>
        /// <param name="evaluation">エラー情報。</param>
        void SettleEvaluation(BasePriceTableSelectionEntity detail, PriceTableError evaluation)
        {
            // Clearing first means statuses left on the entity from an earlier settle are
            // replaced, not added to.
            detail.Status.Clear();
            // The statuses come only from the entry, so the entity ends up showing exactly what
            // the evaluations recorded.
            foreach (var status in evaluation.ToStatus())
            {
                detail.Status.Add(status);
            }

            // Errors take priority over warnings. For example, one warning and one error give
            // HasError true and HasErrorOrWarning true.
            if (detail.Status.Where(x => x.StatusType.Value == StatusType.EnumStatusType.Error).Count() > 0)
            {
                detail.HasError.Value = true;
                detail.HasErrorOrWarning.Value = true;
            }
            else if (detail.Status.Where(x => x.StatusType.Value == StatusType.EnumStatusType.Warning).Count() > 0)
            {
                // Warnings alone set only HasErrorOrWarning.
                detail.HasError.Value = false;
                detail.HasErrorOrWarning.Value = true;
            }
            else
            {
                // With no error or warning statuses, both flags are cleared, including any left
                // from an earlier settle.
                detail.HasError.Value = false;
                detail.HasErrorOrWarning.Value = false;
            }
        }
    }
}
