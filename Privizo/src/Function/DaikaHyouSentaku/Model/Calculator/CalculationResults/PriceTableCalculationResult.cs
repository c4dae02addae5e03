/*
 * Holds all calculation results of one price-table row, identified by its constitution sequence,
 * in a dictionary keyed by calculation type. The constructor copies the given (type, result) pairs
 * into that dictionary. TryGetResult turns a stored CalculationResultEntity into its string form
 * through CalculatorUtility.ToResultValue. The three getters call it for one fixed type each and
 * throw KeyNotFoundException when that type was never supplied.
 */
using Privizo.Common.Calculator.Entities;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationResults
{
    /// <summary>
    /// 単価表計算結果
    /// </summary>
    public class PriceTableCalculationResult
    {
        /// <summary>
        /// 構成順
        /// </summary>
        public int ConstitutionSequence { get; }

        /// <summary>
        /// 計算結果辞書
        /// </summary>
        private Dictionary<PriceTableCalculationType, CalculationResultEntity> ResultDictionary { get; }

        /// <summary>
        /// 初期化する。
        /// </summary>
        public PriceTableCalculationResult(int constitutionSequence, IEnumerable<(PriceTableCalculationType, CalculationResultEntity)> results)
        {
            ConstitutionSequence = constitutionSequence;
            // ToDictionary throws ArgumentException if the same calculation type appears twice, so
            // each type may be supplied at most once per row.
            ResultDictionary = results.ToDictionary(x => x.Item1, y => y.Item2);
        }

        /// <summary>
        /// 計算結果を試みて取得する。
        /// </summary>
        public bool TryGetResult(PriceTableCalculationType type, out string result)
        {
            if (ResultDictionary.TryGetValue(type, out var calculationResult))
            {
                result = CalculatorUtility.ToResultValue(calculationResult);
                return true;
            }

            // A missing type yields false and an empty string instead of an exception; only the
            // getters below throw.
            result = string.Empty;
            return false;
        }

        /// <summary>
        /// 補正・端数処理済み計算結果を取得する。
        /// </summary>
        public string GetRoundedResult()
        {
            if (TryGetResult(PriceTableCalculationType.CorrectionAndRounded, out var result)) return result;
            else throw new KeyNotFoundException("補正・端数処理済み計算結果が無い");
        }

        /// <summary>
        /// 他行参照計算結果を取得する
        /// </summary>
        public string GetPrimaryResult()
        {
            if (TryGetResult(PriceTableCalculationType.Primary, out var result)) return result;
            else throw new KeyNotFoundException("他行参照計算結果が無い");

        }

        /// <summary>
        /// 補正計算未実行、データ入力端数処理結果を取得する。
        /// </summary>
        public string GetNotRoundedResult()
        {
            if (TryGetResult(PriceTableCalculationType.DataRounded, out var result)) return result;
            else throw new KeyNotFoundException("補正計算未実行、データ入力端数処理結果が無い");
        }
    }
}
