/*
 * Resolves one correction coefficient applied to a column of a price table into a decimal value.
 * The value starts at 1 and is replaced only when the correction master data or a later price
 * table yields a number. The first constructor splits an optional availability flag off the
 * correction code, finds the code's correction type in the master data and reads the value
 * according to that type. An unknown code instead marks the result incomplete and keeps the raw
 * value text. The second constructor takes such an incomplete result and resolves it against the
 * corrections of a price table selection, producing a complete entity.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities.Master.Corrections;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions;
using System;
using System.Linq;
using Privizo.Types;
using Privizo.Core.Entities;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.Corrections
{
    /// <summary>
    /// 単価表補正係数の適用結果を保持する
    /// </summary>
    public sealed class PriceTableCorrectionApplicationEntity
    {
        /// <summary>
        /// Set only by constructors; the first always leaves it null, the second copies it from its
        /// source.
        /// </summary>
        private readonly short? inputSelectionSequence;

        /// <summary>
        /// 補正対象列番号
        /// </summary>
        public short CorrectionTargetConstitutionSequence { get; }

        /// <summary>
        /// 補正係数コード
        /// </summary>
        public string CorrectionCode { get; }

        /// <summary>
        /// 対象要素科目コード
        /// </summary>
        public string TargetBasicUnitPriceCode { get; }

        /// <summary>
        /// 補正値
        /// </summary>
        public decimal CorrectionValue { get; }

        /// <summary>
        /// 選択肢連番
        /// </summary>
        public short SelectionSequence { get; }

        /// <summary>
        /// 入力インデックス
        /// </summary>
        public short? InputSelectionSequence => inputSelectionSequence;

        /// <summary>
        /// セル参照位置
        /// </summary>
        public string Cell { get; } = string.Empty;

        /// <summary>
        /// 有効設定
        /// </summary>
        public bool IsAvailableCorrection { get; }

        /// <summary>
        /// 未解決値の一時保管用
        /// </summary>
        public string IncompleteCorrectionValue { get; } = string.Empty;

        /// <summary>
        /// 条件定義で指定された一時処理用。
        /// 条件により確定した補正処理を実行して未解決の状態
        /// 別の単価表で再度条件判定して解決する必要がある
        /// </summary>
        public bool IsIncomplete { get; }

        public PriceTableCorrectionApplicationEntity(
            CorrectionManager correctionManager,
            short correctionTargetConstitutionSequence,
            string correctionCodeArgs,
            string correctionValue,
            string targetBasicUnitPriceCode)
        {
            if (correctionManager == null)
            {
                throw new ArgumentNullException();
            }

            if (correctionCodeArgs == null)
            {
                throw new ArgumentNullException();
            }

            CorrectionTargetConstitutionSequence = correctionTargetConstitutionSequence;
            // Defaults kept whenever a lookup or parse below fails: value 1, selection sequence 0,
            // no input selection, and Cell stays empty. For example, an Input correction with
            // value text "abc" ends with CorrectionValue 1.
            CorrectionValue = decimal.One;
            SelectionSequence = 0;
            inputSelectionSequence = null;

            // A code argument such as "A:false" gives code "A" with the correction marked
            // unavailable; see GetCorrectionCodeAndAvailability.
            var (code, isAvailable) = GetCorrectionCodeAndAvailability(correctionCodeArgs);
            CorrectionCode = code;
            IsAvailableCorrection = isAvailable;
            TargetBasicUnitPriceCode = targetBasicUnitPriceCode;

            // A missing DynamicMasterData or CorrectionMasterData throws a plain Exception; the
            // earlier links in the chain have no null check.
            var correctionMasterData = correctionManager
                .PriceTableSelectionManager
                .Construction
                .DynamicMasterData
                ?.CorrectionMasterData
                ?? throw new Exception();

            // The first master correction with an equal code decides the type; no match leaves the
            // type null.
            var correctionType = correctionMasterData
                .Corrections
                .FirstOrDefault(x => x.CorrectionCode.Value == CorrectionCode)
                ?.CorrectionType;

            if (correctionType == null)
            {
                //--------------------------------------
                // 対象補正係数の種類が無い場合は特殊事例
                // 更新処理で解決する仕組みが必要のため現在値を保持する

                IsIncomplete = true;
                // Only this path sets IsIncomplete. The unparsed value text is kept so the second
                // constructor can read it, and CorrectionValue stays 1.
                IncompleteCorrectionValue = correctionValue;
                return;
            }

            switch (correctionType.Value)
            {
                case CorrectionType.Constant:
                    // Constant ignores correctionValue and takes the master constant for the code;
                    // a missing or non-numeric constant leaves 1.
                    var constantValue = correctionMasterData
                     .CorrectionConstantValues
                     .FirstOrDefault(x => x.CorrectionCode.Value == CorrectionCode)?
                     .ConstantValue?.Value;

                    if (decimal.TryParse(constantValue, out var cv))
                    {
                        CorrectionValue = cv;
                    }
                    break;

                case CorrectionType.Input:
                    if (decimal.TryParse(correctionValue, out var dcv))
                    {
                        CorrectionValue = dcv;
                    }
                    break;

                case CorrectionType.Select:
                    // For Select the value text is a selection sequence number: "2" picks the
                    // selection row with this code and sequence 2. Text that is not a short leaves
                    // the defaults.
                    if (!short.TryParse(correctionValue, out var s))
                    {
                        break;
                    }

                    var selectionValue = correctionMasterData
                        .CorrectionSelectionValues
                        .FirstOrDefault(x => x.CorrectionCode.Value == CorrectionCode && x.SelectionSequence.Value == s);

                    // decimal.TryParse returns false for a null string, so a missing selection row
                    // leaves value 1 and sequence 0; on success selectionValue is known to be
                    // non-null.
                    if (decimal.TryParse(selectionValue?.SelectionValue.Value, out var sv))
                    {
                        CorrectionValue = sv;
                        SelectionSequence = selectionValue.SelectionSequence.Value;
                    }
                    break;

                case CorrectionType.InputSelect:
                    if (decimal.TryParse(correctionValue, out var isv))
                    {
                        CorrectionValue = isv;
                        inputSelectionSequence = null;
                    }
                    break;

                case CorrectionType.TableSelect:
                    // For TableSelect the value text is the cell reference itself, compared by
                    // exact string equality, and the matched cell's value becomes the coefficient.
                    var t = correctionMasterData
                        .CorrectionTableSelectionValues
                        .FirstOrDefault(x => x.CorrectionCode.Value == CorrectionCode && x.Cell.Value == correctionValue);

                    if (decimal.TryParse(t?.CellValue.Value, out var tv))
                    {
                        CorrectionValue = tv;
                        Cell = t.Cell.Value;
                    }
                    break;

                case CorrectionType.AdditionRate:
                    throw new NotSupportedException();

                // Switch returns with value 1 and is not marked incomplete.
                case CorrectionType.Switch:
                    return;

                default:
                    throw new NotSupportedException();
            }
        }

        public PriceTableCorrectionApplicationEntity(
            PriceTableCorrectionApplicationEntity source,
            PriceTableSelectionEntity detail)
        {
            if (source == null)
            {
                throw new ArgumentNullException();
            }

            if (detail == null)
            {
                throw new ArgumentNullException();
            }

            // Only an incomplete source is accepted. The new entity leaves IsIncomplete false, and
            // IncompleteCorrectionValue and Cell empty, because this constructor never sets them.
            if (!source.IsIncomplete)
            {
                throw new NotSupportedException("補正値未解決のみ処理対象");
            }

            CorrectionTargetConstitutionSequence = source.CorrectionTargetConstitutionSequence;
            CorrectionValue = decimal.One;
            SelectionSequence = source.SelectionSequence;
            inputSelectionSequence = source.InputSelectionSequence;

            CorrectionCode = source.CorrectionCode;
            IsAvailableCorrection = source.IsAvailableCorrection;
            TargetBasicUnitPriceCode = source.TargetBasicUnitPriceCode;

            // SingleOrDefault throws if the selection holds two corrections with this code; if
            // none is found the constructor returns with value 1.
            var correction = detail.PriceTableCorrections.SingleOrDefault(x => x.CorrectionCode == CorrectionCode);
            if (correction == null)
            {
                return;
            }

            switch (correction.CorrectionType)
            {
                case CorrectionType.Constant:
                    CorrectionValue = correction.InputValue;
                    break;

                // Input reuses the text kept by the first constructor, not the selection's
                // InputValue. Unlike in the first constructor, a non-numeric text throws.
                case CorrectionType.Input:
                    if (decimal.TryParse(source.IncompleteCorrectionValue, out var cv))
                    {
                        CorrectionValue = cv;
                    }
                    else
                    {
                        throw new Exception("条件で解決した補正値が数値変換できない");
                    }
                    break;

                case CorrectionType.Select:
                    throw new NotSupportedException();

                case CorrectionType.InputSelect:
                    throw new NotSupportedException();

                case CorrectionType.TableSelect:
                    throw new NotSupportedException();

                case CorrectionType.Switch:
                    throw new NotSupportedException();

                // AdditionRate, rejected by the first constructor, is resolved here from the
                // selection's InputValue, like Constant.
                case CorrectionType.AdditionRate:
                    CorrectionValue = correction.InputValue;
                    break;

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Splits on ':' into code and availability. For example, null or "" gives ("", true), "A"
        /// gives ("A", true), "A:False" gives ("A", false), and "A:x" gives ("A", true) because the
        /// flag does not parse. Segments after the second are ignored.
        /// </summary>
        private (string, bool) GetCorrectionCodeAndAvailability(string correctionCodeArgs)
        {
            var isAvailable = true;

            if (string.IsNullOrEmpty(correctionCodeArgs))
            {
                return (string.Empty, isAvailable);
            }

            if (!correctionCodeArgs.Contains(':'))
            {
                return (correctionCodeArgs, isAvailable);
            }

            var split = correctionCodeArgs.Split(new[] { ':' });

            if (bool.TryParse(split[1], out var isEnable))
            {
                isAvailable = isEnable;
            }

            return (split[0], isAvailable);
        }
    }

}
